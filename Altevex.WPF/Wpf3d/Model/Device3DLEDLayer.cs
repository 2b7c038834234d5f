/*
 * One LED overlay of a device image: a layer string, an ID and a pixel position.
 */
namespace Altevex.WPF.Wpf3d.Model
{
    public class Device3DLEDLayer
    {
        public string Layer { get; set; }
        public int ID { get; set; }

        public int PosX { get; set; }
        public int PosY { get; set; }
    }
}
