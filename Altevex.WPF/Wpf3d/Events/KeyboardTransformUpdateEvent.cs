/*
 * Prism event that carries integer X and Y positions plus a float scale factor as one payload.
 */
namespace Altevex.WPF.Wpf3d.Events
{
    public class KeyboardTransformUpdateEventArgs
    {
        public int PosX { get; set; }
        public int PosY { get; set; }
        public float Scale { get; set; }
    }

    public class KeyboardTransformUpdateEvent : Prism.Events.PubSubEvent<KeyboardTransformUpdateEventArgs>
    {

    }
}
