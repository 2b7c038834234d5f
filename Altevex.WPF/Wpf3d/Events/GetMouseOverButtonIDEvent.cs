/*
 * Prism event whose payload is only a callback taking an int, named for mouse-over button IDs.
 */
using Prism.Events;
using System;

namespace Altevex.WPF.Wpf3d.Events
{
    public class GetMouseOverButtonIDEventArgs
    {
        public Action<int> MouseOverCallBack { get; set; }
    }

    public class GetMouseOverButtonIDEvent : PubSubEvent<GetMouseOverButtonIDEventArgs>
    {
    }
}
