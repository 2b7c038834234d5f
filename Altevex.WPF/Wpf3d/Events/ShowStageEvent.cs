/*
 * Prism event payload that carries a Prism DelegateCommand and a plain callback, both taking a
 * nullable Guid, so either can be given null.
 */
using System;
using Prism.Commands;

namespace Altevex.WPF.Wpf3d.Events
{
    public class ShowStageEventArgs
    {
        public DelegateCommand<Guid?> DeviceSelectedCommand { get; set; }
        public Action<Guid?> DeviceFocusChange { get; set; }
    }

    public class ShowStageEvent : Prism.Events.PubSubEvent<ShowStageEventArgs>
    {
    }
}
