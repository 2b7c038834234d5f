/*
 * Defines a ToggleButton that adds a ToggleIcon string as a dependency property, so styles and
 * bindings can supply the icon, with no further behavior.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Altevex.Controls.Atoms.Expander
{
    public class AltevexExpanderToggleButton : ToggleButton
    {
        public string ToggleIcon
        {
            get => (string)GetValue(ToggleIconProperty);
            set => SetValue(ToggleIconProperty, value);
        }
        public static readonly DependencyProperty ToggleIconProperty = DependencyProperty.Register
        (
            "ToggleIcon",
            typeof(string),
            typeof(AltevexExpanderToggleButton)
        );

        public AltevexExpanderToggleButton() { }

        static AltevexExpanderToggleButton()
        {
            // Without this override the control would fall back to the plain ToggleButton style
            // instead of its own default style.
            DefaultStyleKeyProperty.OverrideMetadata
            (
                typeof(AltevexExpanderToggleButton),
                new FrameworkPropertyMetadata(typeof(AltevexExpanderToggleButton))
            );
        }
    }
}
