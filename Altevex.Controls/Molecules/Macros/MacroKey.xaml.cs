/*
 * Backs a user control for one key in a macro. It exposes the key's name and three flags, IsKeyUp,
 * HideArrow and IsIcon, as dependency properties for its markup to bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace Altevex.Controls.Molecules.Macros
{
    /// <summary>
    /// Interaction logic for MacroKey.xaml
    /// </summary>
    public partial class MacroKey : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the markup. The static properties below are registered before
        /// any instance exists, so their position relative to the constructor does not matter.
        /// </summary>
        public MacroKey()
        {
            InitializeComponent();
        }

        #region Public dependency properties
        /// <summary>
        /// None of these properties pass metadata, so KeyName defaults to null and each flag
        /// defaults to false until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty KeyNameProperty = DependencyProperty.Register("KeyName", typeof(string), typeof(MacroKey));
        public string KeyName
        {
            get { return (string)GetValue(KeyNameProperty); }
            set { SetValue(KeyNameProperty, value); }
        }

        public static readonly DependencyProperty IsKeyUpProperty =
            DependencyProperty.Register("IsKeyUp", typeof(bool), typeof(MacroKey));
        public bool IsKeyUp
        {
            get { return (bool)GetValue(IsKeyUpProperty); }
            set { SetValue(IsKeyUpProperty, value); }
        }

        public static readonly DependencyProperty HideArrowProperty =
            DependencyProperty.Register("HideArrow", typeof(bool), typeof(MacroKey));
        public bool HideArrow
        {
            get { return (bool)GetValue(HideArrowProperty); }
            set { SetValue(HideArrowProperty, value); }
        }

        public static readonly DependencyProperty IsIconProperty =
            DependencyProperty.Register("IsIcon", typeof(bool), typeof(MacroKey));
        public bool IsIcon
        {
            get { return (bool)GetValue(IsIconProperty); }
            set { SetValue(IsIconProperty, value); }
        }
        #endregion
    }
}
