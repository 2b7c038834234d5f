using System;
using System.Collections.Generic;
using System.Linq;
using Altevex.Controls.Molecules;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Models
{
    /// <summary>
    /// This model represents an holder for the update page viewmodel
    /// </summary>
    public class UpdateOverviewPageModel : BindableBase
    {
        /// <summary>
        /// When set, the custom step indicator replaces the normal one, and CustomCurrentStep is
        /// moved by hand.
        /// </summary>
        private readonly int? _customStepCount;
        public int StepCount => UpdateOverviewStepModels?.Count ?? 0;
        public int? CustomStepCount => _customStepCount;
        /// <summary>
        /// The normal indicator shows only without a custom count and with more than one step, e.g.
        /// hidden for a single step.
        /// </summary>
        public bool StepIndicatorVisible => _customStepCount != null ? false : StepCount > 1;
        public bool CustomStepIndicatorVisible => _customStepCount != null;

        #region Step management properties

        private int _currentStep;
        public int CurrentStep
        {
            get => _currentStep;
            private set
            {
                // OnLastPageReached fires on every attempt to move past the end, even when already
                // at the end.
                if (value >= StepCount)
                {
                    OnLastPageReached?.Execute();
                }

                // Clamps to 0..StepCount. StepCount itself is allowed and means "past the last
                // step".
                var adjustedValue = Math.Max(Math.Min(value, StepCount), 0);

                // OnNextStep fires even when the index does not change, e.g. PreviousStep at 0
                // re-announces step 0.
                if (adjustedValue < StepCount)
                {
                    OnNextStep?.Execute(UpdateOverviewStepModels[adjustedValue]);
                }

                // Example with 3 steps at index 2: NextStep passes 3, fires OnLastPageReached,
                // skips OnNextStep and stores 3.
                SetProperty(ref _currentStep, adjustedValue);
            }
        }

        private int _customCurrentStep;
        public int CustomCurrentStep
        {
            get => _customCurrentStep;
            set => SetProperty(ref _customCurrentStep, value);
        }

        private DelegateCommand _onLastPageReached;
        public DelegateCommand OnLastPageReached
        {
            get => _onLastPageReached;
            set => SetProperty(ref _onLastPageReached, value);
        }

        private DelegateCommand<UpdateOverviewStepModel> _onNextStep;
        public DelegateCommand<UpdateOverviewStepModel> OnNextStep
        {
            get => _onNextStep;
            set => SetProperty(ref _onNextStep, value);
        }

        private List<UpdateOverviewStepModel> _updateOverviewStepModels;
        public List<UpdateOverviewStepModel> UpdateOverviewStepModels
        {
            get => _updateOverviewStepModels;
            private set
            {
                // Setting the list resets CurrentStep to 0. StepCount and StepIndicatorVisible are
                // raised by hand because they are computed.
                SetProperty(ref _updateOverviewStepModels, value);
                RaisePropertyChanged(nameof(StepCount));
                RaisePropertyChanged(nameof(StepIndicatorVisible));
                CurrentStep = 0;
            }
        }

        #endregion

        #region Construction

        public UpdateOverviewPageModel(List<UpdateOverviewStepModel> updateOverviewStepModels, int? customStepCount = null)
        {
            // The callbacks are still null here, so the reset to 0 invokes nothing. A null or
            // empty list gives StepCount 0.
            UpdateOverviewStepModels = updateOverviewStepModels;
            _customStepCount = customStepCount;
        }

        #endregion

        #region Step Navigation

        /// <summary>
        /// Reset all values to their default.
        /// </summary>
        public void Start()
        {
            // With an empty list, Start fires OnLastPageReached, because 0 >= StepCount.
            CurrentStep = 0;
            CustomCurrentStep = 0;
        }

        /// <summary>
        /// Skips to the next page in the update process. This is a safe routine.
        /// </summary>
        public void NextStep()
        {
            CurrentStep++;
        }

        /// <summary>
        /// Skips to the next custom page in the update process. This is a safe routine.
        /// </summary>
        public void NextCustomStep()
        {
            // Lets CustomCurrentStep reach CustomStepCount itself, e.g. 0..3 for a count of 3.
            // When the count is null, the comparison is false.
            if (CustomCurrentStep >= CustomStepCount)
            {
                return;
            }

            CustomCurrentStep++;
        }

        /// <summary>
        /// Skips to the previous custom page in the update process. This is a safe routine.
        /// </summary>
        public void PreviousCustomStep()
        {
            // Stops at 0 so the custom step never goes negative.
            if (CustomCurrentStep <= 0)
            {
                return;
            }

            CustomCurrentStep--;
        }

        /// <summary>
        /// Returns to a previous step in the update process. This is a safe routine.
        /// </summary>
        public void PreviousStep()
        {
            CurrentStep--;
        }

        #endregion
    }
}
