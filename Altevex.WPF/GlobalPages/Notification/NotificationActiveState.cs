/*
 * Three notification states, with Update kept apart from plain Active.
 */
namespace Altevex.WPF.GlobalPages.Notification
{
    public enum NotificationActiveState
    {
        Inactive,
        Active,
        Update
    }
}
