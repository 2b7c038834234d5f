/*
 * Width, height and base path shared by every device render model.
 */
namespace Altevex.WPF.Wpf3d.Model
{
    public class Device3DRenderModelBase
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public string BasePath { get; set; }
    }
}
