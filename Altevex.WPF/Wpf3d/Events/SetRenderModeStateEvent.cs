/*
 * Prism event whose payload carries one DeviceRenderModeState value, a type nested in
 * Wpf3DDeviceViewBase.
 */
namespace Altevex.WPF.Wpf3d.Events
{
    public class SetRenderModeStateEventArgs
    {
        public Wpf3DDeviceViewBase.DeviceRenderModeState RenderModeState { get; set; }
    }

    public class SetRenderModeStateEvent : Prism.Events.PubSubEvent<SetRenderModeStateEventArgs>
    {
    }
}
