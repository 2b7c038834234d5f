/*
 * Backs a user control that presents groups of macro records, taken as any non-generic sequence,
 * plus a preview flag. It also turns a delay element's GotFocus into its own bubbling
 * DelayGotFocus routed event, so ancestors can subscribe once on the presenter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Altevex.Controls.Molecules.Macros
{
    /// <summary>
    /// Interaction logic for MacroPresenter.xaml
    /// </summary>
    public partial class MacroPresenter : UserControl
    {
        public MacroPresenter()
        {
            InitializeComponent();
        }

        #region Public dependency properties
        /// <summary>
        /// Typed as plain IEnumerable, so any collection or query can be bound. This class never
        /// enumerates or inspects it.
        /// </summary>
        public static readonly DependencyProperty MacroRecordGroupsProperty = DependencyProperty.Register("MacroRecordGroups", typeof(IEnumerable), typeof(MacroPresenter));
        public IEnumerable MacroRecordGroups
        {
            get { return (IEnumerable)GetValue(MacroRecordGroupsProperty); }
            set { SetValue(MacroRecordGroupsProperty, value); }
        }

        /// <summary>
        /// Unlike the other properties in these controls, the default of false is stated explicitly
        /// in the metadata.
        /// </summary>
        public static readonly DependencyProperty IsPreviewProperty = DependencyProperty.Register("IsPreview", typeof(bool), typeof(MacroPresenter), new UIPropertyMetadata(false));
        public bool IsPreview
        {
            get { return (bool)GetValue(IsPreviewProperty); }
            set { SetValue(IsPreviewProperty, value); }
        }
        #endregion

        #region Locally consumed routed event handlers
        public static readonly RoutedEvent DelayGotFocusEvent = EventManager.RegisterRoutedEvent(
        "DelayGotFocus", RoutingStrategy.Bubble, typeof(DelayGotFocusEventHandler), typeof(MacroPresenter));

        public event DelayGotFocusEventHandler DelayGotFocus
        {
            add { AddHandler(DelayGotFocusEvent, value); }
            remove { RemoveHandler(DelayGotFocusEvent, value); }
        }
        #endregion

        #region Locally raised FocusDelay event
        /// <summary>
        /// Reuses the incoming args object. It retags RoutedEvent and Source and raises the args
        /// again from this control, so DelayGotFocus listeners see the presenter, not the focused
        /// delay element, as Source.
        /// </summary>
        private void Delay_GotFocus(object sender, RoutedEventArgs e)
        {
            // leveraging the raising delay got focus feature to listen for it locally, so we have a chance to know it
            e.RoutedEvent = DelayGotFocusEvent;
            e.Source = this;
            RaiseEvent(e);
        }

        public delegate void DelayGotFocusEventHandler(object sender, RoutedEventArgs e);

        #endregion
    }
}
