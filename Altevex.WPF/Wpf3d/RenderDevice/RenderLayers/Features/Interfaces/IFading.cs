namespace Altevex.WPF.Wpf3d.RenderDevice.RenderLayers.Features.Interfaces
{
    /// <summary>
    /// A layer that fades through its Fader; each render tick advances the fade.
    /// </summary>
    public interface IFading
    {
        Fader Fader { get; }

        /// <summary>
        /// Returns true while the fade is still moving.
        /// </summary>
        bool UpdateFade(float deltaTime);
    }
}
