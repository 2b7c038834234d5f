namespace Altevex.Controls.Models.TabNav
{
    /// <summary>
    /// Data of one tab shown by a TabNav. Plain properties with no change notification, like the
    /// other models of this library; the tab writes IsChecked back when the user checks it.
    /// </summary>
    public class TabNavItemModel
    {
        /// <summary>
        /// Gets or sets the text shown on the tab.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this tab is the checked one.
        /// </summary>
        public bool IsChecked { get; set; }
    }
}
