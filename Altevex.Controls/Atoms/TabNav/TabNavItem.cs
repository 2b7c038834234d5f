using System.Windows.Controls;

namespace Altevex.Controls.Atoms.TabNav
{
    /// <summary>
    /// One tab of a TabNav. Checking it raises the Checked event that TabNav turns into its
    /// NavItemChanged event; being a radio button, checking one tab unchecks the others of its group.
    /// </summary>
    public class TabNavItem : RadioButton
    {
    }
}
