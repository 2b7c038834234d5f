/*
 * Prism event payload that names a button by integer ID and gives two DeviceButtonState values,
 * one for normal display and one for mouse-over.
 */
namespace Altevex.WPF.Wpf3d.Events
{
    public class SetButtonStateEventArgs
    {
        public int ButtonID { get; set; }
        public RenderDevice.DeviceButtonState NormalState { get; set; }
        public RenderDevice.DeviceButtonState MouseOverState { get; set; }
    }

    public class SetButtonStateEvent : Prism.Events.PubSubEvent<SetButtonStateEventArgs>
    {
    }
}
