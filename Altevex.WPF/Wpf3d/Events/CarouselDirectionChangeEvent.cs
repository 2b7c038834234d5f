/*
 * Prism pub/sub event whose payload carries one boolean, DirectionChange, to carousel subscribers.
 */
namespace Altevex.WPF.Wpf3d.Events
{
    public class CarouselDirectionChangeEvent : Prism.Events.PubSubEvent<CarouselDirectionChangeEventArgs>
    {
    }

    public class CarouselDirectionChangeEventArgs
    {
        public bool DirectionChange { get; set; }
    }
}
