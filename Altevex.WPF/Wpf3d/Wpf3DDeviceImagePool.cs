using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace Altevex.WPF.Wpf3d
{
    /// <summary>
    /// Loads the images of one device view from its asset folder, each file once: asking again for
    /// the same file returns the entity loaded first.
    /// </summary>
    public class Wpf3DDeviceImagePool
    {
        private readonly Dictionary<string, DeviceImagePoolEntity> _entities = new Dictionary<string, DeviceImagePoolEntity>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns the image <paramref name="imageName"/> of the folder <paramref name="basePath"/>
        /// (a null folder takes the name as the whole path). A missing file throws.
        /// </summary>
        public DeviceImagePoolEntity FetchEntity(string basePath, string imageName)
        {
            var path = Path.GetFullPath(Path.Combine(basePath ?? string.Empty, imageName));

            if (!_entities.TryGetValue(path, out var entity))
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // Read the whole file now, so the file is not held open by the image.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.UriSource = new Uri(path, UriKind.Absolute);
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                entity = new DeviceImagePoolEntity(bitmapImage);
                _entities.Add(path, entity);
            }

            return entity;
        }
    }
}
