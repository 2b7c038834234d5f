using Altevex.SharedCore.Entities;
using System;
using System.IO;
using System.Linq;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    /// <summary>
    /// Builds file URIs for action images stored under the local application data folder.
    /// </summary>
    public static class UpdateOverviewActionImage
    {
        /// <summary>
        /// This function is returning an URI for an physical image, inside Altevex that contains an action is needed information for the user. 
        /// This function return value is NOT necessarily an valid URI. 
        /// Use the image path "Altevex/Assets/UpdateOverview/Actions/{imageName}" when providing URIs from this function.
        /// </summary>
        /// <param name="type">The Type of the action is specifying which action image type was chosen.</param>
        /// <returns>Returns an URI containing an possible path to an action. 
        /// It's not guaranteed that this URI is valid if the path to the image doesn't exist.</returns>
        public static Uri ImageUriWithType(ActionImageType type)
        {
            string imageName;
            switch (type)
            {
                case ActionImageType.ConnectHeadset:
                    imageName = "plug_in-headset.png";
                    break;
                case ActionImageType.ReplugDongle:
                    imageName = "re_plug-dongle.png";
                    break;
                case ActionImageType.ReplugMouse:
                    imageName = "re_plug_mouse.png";
                    break;
                default:
                    // Any type without an image name, including values added to the enum later,
                    // gives null.
                    return null;
            }

            var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var assetsPath = Path.Combine(appDataFolder, "Altevex", "Assets");
            // This mixes forward slashes into a Windows path; the Uri constructor normalises them.
            var actionImagesPath = Path.Combine(assetsPath,$"UpdateOverview/Actions/{imageName}");

            // The path is rooted, so it becomes a file: URI. The file is not checked for
            // existence.
            var uri = new Uri(actionImagesPath, UriKind.Absolute);

            return uri;
        }
        /// <summary>
        /// This function will return an URI based an the product family that was provided.
        /// </summary>
        /// <param name="deviceFamily">The device family that was provided.</param>
        /// <returns>An URI containing a possible path to a picture that normally contains a device that needs to be replugged by the user.</returns>
        public static Uri GetReplugImage(DeviceFamily deviceFamily)
        {
            // Only Mouse gets the mouse image. Every other family falls back to the dongle image,
            // including headsets.
            switch (deviceFamily)
            {
                case DeviceFamily.Mouse:
                    return ImageUriWithType(ActionImageType.ReplugMouse);
                default:
                    return ImageUriWithType(ActionImageType.ReplugDongle);
            }
        }
    }
}
