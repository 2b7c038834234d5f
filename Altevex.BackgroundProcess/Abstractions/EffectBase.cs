/*
 * Holds the shared state and setters for software lighting effects that render into a fixed 48 by
 * 27 grid of colors, while each derived class supplies its Capabilities and its per-frame Update.
 * The Change methods write colors, brightness or speed only when Capabilities marks that setting
 * as configurable; otherwise the call is silently ignored. Event input is refused with an
 * exception for effects that cannot take events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Altevex.SharedCore;

namespace Altevex.BackgroundProcess.Abstractions
{
    public abstract class EffectBase : ISoftwareLightEffect
    {
        public virtual int FrameTime => 33;
        public int NumberOfColors => 2;

        /// <summary>
        /// Allocated by the constructor with FrameSize's dimensions and indexed [x, y], so x runs 0
        /// to 47 and y runs 0 to 26.
        /// </summary>
        public Color[,] ColorFrame { get; protected set; }
        public Size FrameSize => new Size(48, 27);
        public List<Color> EffectColors { get; protected set; } = new List<Color>();
        public double Brightness { get; protected set; } = 1;
        public double Speed { get; protected set; } = 0.5;

        public abstract SoftwareLightEffectConfigurationCapabilities Capabilities { get; }
        public EffectBase() => ColorFrame = new Color[FrameSize.Width, FrameSize.Height];
        public void ChangeAllColors(IEnumerable<Color> colors)
        {
            if (Capabilities.IsColorConfigurable) EffectColors = colors.ToList(); 
        }

        /// <summary>
        /// Replaces the whole list with NumberOfColors copies of one color, so passing red yields
        /// [red, red].
        /// </summary>
        public void ChangeSingleColor(Color color)
        {
            if (Capabilities.IsColorConfigurable)
            {
                EffectColors.Clear();
                for (int i = 0; i < NumberOfColors; i++)
                {
                    EffectColors.Add(color);
                }
            }
        }
        public void ChangeBrightness(double brigthness)
        {
            if (Capabilities.IsBrightnessConfigurable) Brightness = brigthness;   
        }

        public void ChangeSpeed(double speed)
        {
            if (Capabilities.IsSpeedConfigurable) Speed = speed;
        }

        public abstract void Update();

        /// <summary>
        /// Forwards with position (-1, -1) to mark that the input carries no position.
        /// </summary>
        public virtual void SendEventInput(EventType type, object value, params object[] args) =>
            SendEventInput(type, value, new Point(-1, -1), args);

        /// <summary>
        /// The base body only checks the capability; when events are allowed it does nothing, so
        /// derived effects must override this to react to input.
        /// </summary>
        public virtual void SendEventInput(EventType type, object value, Point position, params object[] args)
        {
            if (!Capabilities.CanTakeEvents)
                throw new InvalidOperationException("SendEventInput not defined for thi effect");
        }
    }
    public enum EventType
    {
        Click,
        DpiChange,
        WheelTurn,
        Scroll,
        Mute,
        EasyShift,

    }
}
