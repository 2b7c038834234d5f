/*
 * Prism pub/sub event whose payload is a single bare boolean.
 */
using Prism.Events;

namespace Altevex.WPF.Wpf3d.Events
{
    public class FocusChangeEvent : PubSubEvent<bool>
    {
    }
}
