/*
 * Notification with the outcome of one firmware download.
 */
using MediatR;

namespace Altevex.AltevexApplication.FirmwareUpdate.Events
{
    public class DeviceFirmwareDownloadResult : INotification
    {
        /// <summary>
        /// Success defaults to false and the message to null, so a result built from only the
        /// product ID and location reads as a failure with no error text.
        /// </summary>
        public DeviceFirmwareDownloadResult(string productId, string location, bool success = false, string message = null)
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
}
