/*
 * Backs a user control for one delay step in a macro, with two dependency properties, DelayValue
 * and IsGroupDelay, for its markup to bind to. The constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.Controls.Molecules.Macros
{
    /// <summary>
    /// Interaction logic for MacroDelay.xaml
    /// </summary>
    public partial class MacroDelay : UserControl
    {
        #region Public dependency properties
        /// <summary>
        /// No metadata is passed, so an unset DelayValue is null, IsGroupDelay is false, and
        /// bindings to either default to one-way.
        /// </summary>
        public static readonly DependencyProperty DelayValueProperty = DependencyProperty.Register("DelayValue", typeof(string), typeof(MacroDelay));
        public string DelayValue
        {
            get { return (string)GetValue(DelayValueProperty); }
            set { SetValue(DelayValueProperty, value); }
        }

        public static readonly DependencyProperty IsGroupDelayProperty =
            DependencyProperty.Register("IsGroupDelay", typeof(bool), typeof(MacroDelay));
        public bool IsGroupDelay
        {
            get { return (bool)GetValue(IsGroupDelayProperty); }
            set { SetValue(IsGroupDelayProperty, value); }
        }
        #endregion

        public MacroDelay()
        {
            InitializeComponent();
        }
    }
}
