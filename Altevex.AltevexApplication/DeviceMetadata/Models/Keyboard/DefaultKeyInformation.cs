namespace Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard
{
    /// <summary>Size of a key whose own width or height is not given, in raw units (where 100 = 1u).</summary>
    public class DefaultKeyInformation
    {
        public DefaultKeyInformation()
        {
        }

        public DefaultKeyInformation(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }
}
