/*
 * Prism pub/sub event whose whole payload is one string named Identifier.
 */
namespace Altevex.WPF.Wpf3d.Events
{
    public class SetDeviceViewEventArgs
    {
        public string Identifier { get; set; }
    }

    public class SetDeviceViewEvent : Prism.Events.PubSubEvent<SetDeviceViewEventArgs>
    {
    }
}
