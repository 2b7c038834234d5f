/*
 * Seven states for an update status icon, from Downloading through Invalid.
 */
namespace Altevex.Controls.Molecules
{
    public enum UpdateStatusIconState
    {
        Downloading,
        Idle,
        Inactive,
        Installing,
        Done,
        Error,
        Invalid
    }
}
