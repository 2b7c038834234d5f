using System;
using System.Windows.Media;

namespace Altevex.Controls.AltevexColors.Utils
{
    /// <summary>
    /// Calls an update once per rendered WPF frame with the seconds since the previous frame, from
    /// Start until Stop or until the update returns false. Start it on the UI thread: the frames
    /// are those of the dispatcher of the thread that starts it.
    /// </summary>
    public class RenderUpdate
    {
        private readonly Func<float, bool> _update;
        private TimeSpan _lastRenderingTime;
        private bool _running;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderUpdate"/> class.
        /// </summary>
        /// <param name="update">Called each frame with the elapsed seconds; returning false stops the updates.</param>
        public RenderUpdate(Func<float, bool> update)
        {
            _update = update;
        }

        /// <summary>
        /// Starts the frame updates. The first frame after a start passes 0 seconds. A second
        /// Start while running does nothing.
        /// </summary>
        public void Start()
        {
            if (_running)
                return;

            _running = true;
            _lastRenderingTime = TimeSpan.Zero;
            CompositionTarget.Rendering += OnRendering;
        }

        /// <summary>
        /// Stops the frame updates. Stop while stopped does nothing.
        /// </summary>
        public void Stop()
        {
            if (!_running)
                return;

            _running = false;
            CompositionTarget.Rendering -= OnRendering;
        }

        private void OnRendering(object sender, EventArgs e)
        {
            TimeSpan renderingTime = ((RenderingEventArgs)e).RenderingTime;
            // Rendering can be raised more than once for the same frame; only the first call counts.
            if (renderingTime == _lastRenderingTime)
                return;

            float deltaTime = _lastRenderingTime == TimeSpan.Zero ? 0f : (float)(renderingTime - _lastRenderingTime).TotalSeconds;
            _lastRenderingTime = renderingTime;

            if (!_update(deltaTime))
            {
                Stop();
            }
        }
    }
}
