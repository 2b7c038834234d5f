/*
 * Holds one button overlay of a device image: two outline strings, an ID and a pixel position.
 */
namespace Altevex.WPF.Wpf3d.Model
{
    public class Device3DButtonLayer
    {
        public string SingleOutline { get; set; }
        public string FilledOutline { get; set; }

        public int ID { get; set; }

        public int PosX { get; set; }
        public int PosY { get; set; }
    }
}
