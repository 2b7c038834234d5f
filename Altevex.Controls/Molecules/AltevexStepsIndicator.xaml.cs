/*
 * Turns two integers, a step count and the active step, into a list of flags with one entry per
 * step. Only the entry for the active step is true, and the list is exposed as Steps for display.
 * Both integer properties share one change callback, so changing either one rebuilds the list.
 * Steps is written only by that callback in this code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Altevex.Controls.Molecules
{
    /// <summary>
    /// Interaction logic for AltevexStepsIndicator.xaml
    /// </summary>
    public partial class AltevexStepsIndicator : UserControl
    {
        public static readonly DependencyProperty StepCountProperty = DependencyProperty.Register(
            nameof(StepCount), typeof(int), typeof(AltevexStepsIndicator), new PropertyMetadata(0, new PropertyChangedCallback(OnStepsChanged)));

        public static readonly DependencyProperty ActiveStepProperty = DependencyProperty.Register(
            nameof(ActiveStep), typeof(int), typeof(AltevexStepsIndicator), new PropertyMetadata(0, new PropertyChangedCallback(OnStepsChanged)));

        public static readonly DependencyProperty StepsProperty = DependencyProperty.Register(
            nameof(Steps), typeof(List<bool>), typeof(AltevexStepsIndicator), new PropertyMetadata(new List<bool>()));

        public int StepCount
        {
            get { return (int)GetValue(StepCountProperty); }
            set { SetValue(StepCountProperty, value); }
        }

        public int ActiveStep
        {
            get { return (int)GetValue(ActiveStepProperty); }
            set { SetValue(ActiveStepProperty, value); }
        }

        public List<bool> Steps
        {
            get { return (List<bool>)GetValue(StepsProperty); }
            set { SetValue(StepsProperty, value); }
        }

        /// <summary>
        /// Runs after either StepCount or ActiveStep changes and reads the current values of both,
        /// so the list comes out the same whichever of the two is set first.
        /// </summary>
        private static void OnStepsChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var stepsDisplay = depObj as AltevexStepsIndicator;
            // A count of zero or less leaves Steps as it was, which may be the empty default list.
            if (stepsDisplay != null && stepsDisplay.StepCount > 0)
            {
                // With StepCount 4 and ActiveStep 2 this gives [false, false, true, false].
                var steps = new List<bool>(Enumerable.Repeat(false, stepsDisplay.StepCount));
                // An ActiveStep outside 0..StepCount-1, such as 4 with a count of 4, leaves every
                // entry false instead of throwing.
                if (stepsDisplay.ActiveStep >= 0 && stepsDisplay.ActiveStep < stepsDisplay.StepCount)
                {
                    steps[stepsDisplay.ActiveStep] = true;
                }
                // A new list is assigned each time, so the property value really changes and
                // anything bound to Steps is notified.
                stepsDisplay.Steps = steps;
            }
        }

        public AltevexStepsIndicator()
        {
            InitializeComponent();
        }
    }
}
