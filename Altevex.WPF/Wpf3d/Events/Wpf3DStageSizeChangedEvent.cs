using System.Windows;

namespace Altevex.WPF.Wpf3d.Events
{
    /// <summary>
    /// Forwards WPF's own size-change data unchanged.
    /// </summary>
    public class Wpf3DStageSizeChangedEventArgs
    {
        public SizeChangedEventArgs SizeChangedEventArgs { get; set; }
    }

    /// <summary>
    /// This event gets triggered when the Grid in the Designer Window changes its size.
    /// E.g. when the window gets maximized.
    /// </summary>
    public class Wpf3DStageSizeChangedEvent : Prism.Events.PubSubEvent<Wpf3DStageSizeChangedEventArgs>
    {
    }
}
