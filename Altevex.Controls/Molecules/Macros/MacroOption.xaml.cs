/*
 * Backs a user control for a toggleable macro option: a toggle label, a description title and its
 * values, a string value and an activated flag, each a dependency property the markup can bind to.
 * The class registers no change callbacks, so setting a property only updates the stored value and
 * any bindings to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.Controls.Molecules.Macros
{
    /// <summary>
    /// Interaction logic for MacroOption.xaml
    /// </summary>
    public partial class MacroOption : UserControl
    {
        #region General properties
        /// <summary>
        /// No metadata is given, so all four string properties default to null when unset.
        /// </summary>
        public static readonly DependencyProperty ToggleLabelProperty = DependencyProperty.Register("ToggleLabel", typeof(string), typeof(MacroOption));
        public string ToggleLabel
        {
            get { return (string)GetValue(ToggleLabelProperty); }
            set { SetValue(ToggleLabelProperty, value); }
        }

        public static readonly DependencyProperty DescriptionTitleProperty = DependencyProperty.Register("DescriptionTitle", typeof(string), typeof(MacroOption));
        public string DescriptionTitle
        {
            get { return (string)GetValue(DescriptionTitleProperty); }
            set { SetValue(DescriptionTitleProperty, value); }
        }

        public static readonly DependencyProperty DescriptionValuesProperty = DependencyProperty.Register("DescriptionValues", typeof(string), typeof(MacroOption));
        public string DescriptionValues
        {
            get { return (string)GetValue(DescriptionValuesProperty); }
            set { SetValue(DescriptionValuesProperty, value); }
        }

        /// <summary>
        /// Value is held as a string rather than a number, so this class does no parsing or range
        /// checking of it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(MacroOption));
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// IsActivated defaults to false. Its registration lacks the BindsTwoWayByDefault flag, so
        /// a binding that must write toggles back needs Mode=TwoWay set explicitly.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(MacroOption));
        public bool IsActivated
        {
            get { return (bool)GetValue(IsActivatedProperty); }
            set { SetValue(IsActivatedProperty, value); }
        }
        #endregion

        public MacroOption()
        {
            InitializeComponent();
        }
    }
}
