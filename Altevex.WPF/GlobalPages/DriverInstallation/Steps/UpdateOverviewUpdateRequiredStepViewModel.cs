/*
 * View model for the update-required step. On navigation it takes an
 * UpdateOverviewUpdateRequiredStepModel from the parameter keyed UpdateOverviewStepModelParameter,
 * exposes it for binding through StepModel, and publishes a page visit tagged
 * UpdateOverviewStepUpdateRequired. Prism creates a new instance on each visit, and the step is
 * never recorded in the navigation journal.
 */
using MediatR;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Steps
{
    public class UpdateOverviewUpdateRequiredStepViewModel : BindableBase, INavigationAware, IJournalAware
    {
        private IMediator _mediator;

        private UpdateOverviewUpdateRequiredStepModel _stepModel;
        public UpdateOverviewUpdateRequiredStepViewModel(IMediator mediator)
        {
            _mediator = mediator;
        }

        public UpdateOverviewUpdateRequiredStepModel StepModel
        {
            get => _stepModel;
            set => SetProperty(ref _stepModel, value);
        }

        /// <summary>
        /// Always false, so Prism never reuses this instance for a later navigation.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var parameters = navigationContext.Parameters;
            
            // A parameter of another step type gives null through the as cast rather than an
            // exception.
            StepModel = parameters["UpdateOverviewStepModelParameter"] as UpdateOverviewUpdateRequiredStepModel;

            // Not awaited, so any handler failure does not surface in this method.
            _mediator.Publish(new PageVisitNotification("UpdateOverviewPage", "UpdateOverviewStepUpdateRequired"));
        }

        /// <summary>
        /// False keeps the step out of back navigation.
        /// </summary>
        public bool PersistInHistory()
        {
            return false;
        }
    }
}
