using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Altevex.WPF.Wpf3d
{
    /// <summary>
    /// The alpha channel of an image placed at a pixel offset on the device image, so hit tests
    /// count only the visible parts of a layer. Coordinates are device image pixels.
    /// </summary>
    public class AlphaCheckBitmap
    {
        private readonly byte[] _alpha;
        private readonly int _width;
        private readonly int _height;
        private readonly int _posX;
        private readonly int _posY;

        public AlphaCheckBitmap(BitmapSource bitmap, int posX, int posY)
        {
            _posX = posX;
            _posY = posY;

            var bgra = new FormatConvertedBitmap(bitmap, PixelFormats.Bgra32, null, 0);
            _width = bgra.PixelWidth;
            _height = bgra.PixelHeight;

            var pixels = new byte[_width * _height * 4];
            bgra.CopyPixels(pixels, _width * 4, 0);

            _alpha = new byte[_width * _height];
            for (int i = 0; i < _alpha.Length; i++)
            {
                _alpha[i] = pixels[i * 4 + 3];
            }
        }

        /// <summary>
        /// The image's alpha at the point; 0 outside the image.
        /// </summary>
        public byte AlphaInsideCheck(int x, int y)
        {
            int localX = x - _posX;
            int localY = y - _posY;

            if (localX < 0 || localY < 0 || localX >= _width || localY >= _height)
            {
                return 0;
            }

            return _alpha[localY * _width + localX];
        }

        /// <summary>
        /// True when the image's alpha at the point is above the threshold.
        /// </summary>
        public bool InsideCheck(int x, int y, byte alphaThreshold)
        {
            return AlphaInsideCheck(x, y) > alphaThreshold;
        }
    }
}
