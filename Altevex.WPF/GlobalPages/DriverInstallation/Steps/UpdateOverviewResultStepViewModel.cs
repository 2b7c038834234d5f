/*
 * View model for the result step, structured like the other step view models. When Prism navigates
 * to it, it reads an UpdateOverviewResultStepModel from the parameter keyed
 * UpdateOverviewStepModelParameter and reports the visit as UpdateOverviewStepResult. It asks for
 * a fresh instance on every navigation and keeps itself out of the journal.
 */
using MediatR;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Steps
{
    public class UpdateOverviewResultStepViewModel : BindableBase, INavigationAware, IJournalAware
    {
        private IMediator _mediator;

        private UpdateOverviewResultStepModel _stepModel;
        public UpdateOverviewResultStepModel StepModel
        {
            get => _stepModel;
            set => SetProperty(ref _stepModel, value);
        }       

        public UpdateOverviewResultStepViewModel(IMediator mediator)
        {
            _mediator = mediator;
        }

        /// <summary>
        /// False makes Prism build a new view model instead of reusing this one.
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

            // If the parameter holds another step type, the as cast yields null, and the view
            // binds to no model.
            StepModel = parameters["UpdateOverviewStepModelParameter"] as UpdateOverviewResultStepModel;

            // Publish is fire-and-forget here because its task is not awaited.
            _mediator.Publish(new PageVisitNotification("UpdateOverviewPage", "UpdateOverviewStepResult"));
        }

        /// <summary>
        /// Excluded from the journal, so back navigation skips the result step.
        /// </summary>
        public bool PersistInHistory()
        {
            return false;
        }
    }
}
