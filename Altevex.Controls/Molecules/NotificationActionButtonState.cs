/*
 * Eight notification action button states, including hover variants of ReadyToInstall and Error.
 */
namespace Altevex.Controls.Molecules
{
    public enum NotificationActionButtonState
    {
        Downloading,
        ReadyToInstall,
        ReadyToInstallHover,
        Installing,
        Done,
        Error,
        ErrorHover,
        Invalid
    }
}
