using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Altevex.WPF.Wpf3d
{
    /// <summary>
    /// One loaded device image and the brush that paints it; layers built from the same image
    /// share both.
    /// </summary>
    public class DeviceImagePoolEntity
    {
        public DeviceImagePoolEntity(BitmapImage bitmapImage)
        {
            BitmapImage = bitmapImage;
            ImageBrush = new ImageBrush(bitmapImage);
        }

        public BitmapImage BitmapImage { get; }

        public ImageBrush ImageBrush { get; }
    }
}
