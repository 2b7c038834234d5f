/*
 * View model for the preparing step. Prism calls OnNavigatedTo, which takes the step model from
 * the navigation parameters and publishes a page-visit notification through MediatR;
 * OnNavigatedFrom does nothing.
 */
using MediatR;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Steps
{
    public class UpdateOverviewPreparingStepViewModel : BindableBase, INavigationAware, IJournalAware
    {
        private UpdateOverviewPreparingStepModel _stepModel;
        private readonly IMediator _mediator;        

        public UpdateOverviewPreparingStepViewModel(IMediator mediator)
        {
            _mediator = mediator;
        }

        public UpdateOverviewPreparingStepModel StepModel
        {
            get => _stepModel;
            set => SetProperty(ref _stepModel, value);
        }

        /// <summary>
        /// Returning false makes Prism create a new instance for each navigation to this view
        /// instead of reusing this one.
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

            // The as cast leaves StepModel null instead of throwing when the parameter holds a
            // different step type.
            StepModel = parameters["UpdateOverviewStepModelParameter"] as UpdateOverviewPreparingStepModel;

            // The task returned by Publish is not awaited, so navigation continues without waiting
            // for the handlers.
            _mediator.Publish(new PageVisitNotification("UpdateOverviewPage", "UpdateOverviewPreparing"));
        }

        /// <summary>
        /// False keeps this step out of the navigation journal, so navigating back does not return
        /// to it.
        /// </summary>
        public bool PersistInHistory()
        {
            return false;
        }
    }
}
