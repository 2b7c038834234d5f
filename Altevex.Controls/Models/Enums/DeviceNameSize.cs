/*
 * Three size steps for a device name: Small, Medium and Large.
 */
namespace Altevex.Controls.Models.Enums
{
    public enum DeviceNameSize
    {
        Small,
        Medium,
        Large
    }
}
