/*
 * Defines two MediatR notifications about external drivers. One reports the outcome of a download;
 * the other announces that a product lacks a driver and gives the URI to obtain it from. Both are
 * immutable once constructed.
 */
using MediatR;

namespace Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Events
{
    public class ResourceExternalDriverDownloadResult : INotification
    {
        /// <summary>
        /// Success defaults to false and the message to null, so a result built from only a product
        /// id and a location reads as a failure.
        /// </summary>
        public ResourceExternalDriverDownloadResult(
            string productId,
            string location,
            bool success = false,
            string message = null)
        {
            ProductId = productId;
            Location = location;
            Success = success;
            ErrorMessage = message;
        }

        public string ProductId { get; }
        public bool Success { get; }
        public string Location { get; }
        public string ErrorMessage { get; }
    }

    public class ResourceMissingExternalDriverNotification : INotification
    {
        /// <summary>
        /// The initializer sets true, but the constructor always overwrites it with the isNecessary
        /// argument, whose default is also true.
        /// </summary>
        public bool IsNecessary { get; } = true;


        /// <param name="location">The location of the resource. Must be an absolute path. SHOULD be an HTTP or similar protocol.</param>
        public ResourceMissingExternalDriverNotification(string productId, string displayName, System.Uri location, bool isNecessary = true)
        {
            ProductId = productId;
            DisplayName = displayName;
            Location = location;
            IsNecessary = isNecessary;
        }

        public string ProductId { get; }
        public string DisplayName { get; }
        public int Version { get; }

        /// <summary>
        /// The location of the external driver. Must be an absolute path. SHOULD be an HTTP or similar protocol.
        /// </summary>
        /// <value>The URI.</value>
        public System.Uri Location { get; }
    }
}
