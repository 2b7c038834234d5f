using System;

namespace Altevex.WPF.Wpf3d.Events
{
    /// <summary>
    /// Lets the publisher continue once the fly-up animation completes.
    /// </summary>
    public class ShowDeviceConfigurationEventArgs
    {
        /// <summary>
        /// called after the animation to fly the device user interface up is finished.
        /// </summary>
        public Action FlyingUpAnimationFinishedCallBack { get; set; }
    }

    public class ShowDeviceConfigurationEvent : Prism.Events.PubSubEvent<ShowDeviceConfigurationEventArgs>
    {
    }
}
