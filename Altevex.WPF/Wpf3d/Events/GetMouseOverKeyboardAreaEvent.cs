/*
 * Prism event whose payload is only a callback taking a boolean, named for mouse-over of the
 * keyboard area.
 */
using System;
using Prism.Events;

namespace Altevex.WPF.Wpf3d.Events
{
    public class GetMouseOverKeyboardAreaEventArgs
    {
        public Action<bool> MouseOverKeyboardAreaCallBack { get; set; }
    }

    public class GetMouseOverKeyboardAreaEvent : PubSubEvent<GetMouseOverKeyboardAreaEventArgs>
    {
    }
}
