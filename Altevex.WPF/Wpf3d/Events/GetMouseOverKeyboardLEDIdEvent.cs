/*
 * Prism event whose payload is only a callback taking an int, named for the keyboard LED under the
 * mouse.
 */
using System;
using Prism.Events;

namespace Altevex.WPF.Wpf3d.Events
{
    public class GetMouseOverKeyboardLEDIdEventArgs
    {
        public Action<int> MouseOverKeyboardLEDCallBack { get; set; }
    }

    public class GetMouseOverKeyboardLEDIdEvent : PubSubEvent<GetMouseOverKeyboardLEDIdEventArgs>
    {
    }
}
