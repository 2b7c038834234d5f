/*
 * Extends the atom-level AltevexButton with four dependency properties: button type, icon
 * placement, icon content and title. They can be set, styled and bound like any WPF property. The
 * class only registers them and wraps each one in a CLR property, and the behaviour comes from the
 * base class and the markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Altevex.Controls.Molecules
{
    /// <summary>
    /// Interaction logic for AltevexButton.xaml
    /// </summary>
    public partial class AltevexButton : Altevex.Controls.Atoms.AltevexButton
    {
        /// <summary>
        /// Defaults to Neutral, so a button declared without a type still has a defined value.
        /// </summary>
        public static readonly DependencyProperty ButtonTypeProperty = DependencyProperty.Register(
           nameof(ButtonType),
           typeof(AltevexButtonType),
           typeof(AltevexButton),
           new PropertyMetadata(AltevexButtonType.Neutral));

        /// <summary>
        /// Defaults to None when no icon placement is set.
        /// </summary>
        public static readonly DependencyProperty IconFloatProperty = DependencyProperty.Register(
          nameof(IconFloat),
          typeof(AltevexButtonIconFloat),
          typeof(AltevexButton),
          new PropertyMetadata(AltevexButtonIconFloat.None));

        /// <summary>
        /// Typed as Object so the icon can be any value, such as a string, an image or an element,
        /// and it is null by default.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon),
            typeof(Object),
            typeof(AltevexButton),
            new PropertyMetadata(null));

        /// <summary>
        /// Null by default rather than an empty string.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
           nameof(Title),
           typeof(String),
           typeof(AltevexButton),
           new PropertyMetadata(null));
        public AltevexButton()
        {
            // InitializeComponent loads the XAML markup that shares this partial class.
            InitializeComponent();
        }

        public AltevexButtonType ButtonType
        {
            get { return (AltevexButtonType)GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty, value); }
        }

        public AltevexButtonIconFloat IconFloat
        {
            get { return (AltevexButtonIconFloat)GetValue(IconFloatProperty); }
            set { SetValue(IconFloatProperty, value); }
        }

        public Object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public String Title
        {
            get { return (String)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

    }
}
