/*
 * Holds the view and view model for the action-needed step of the update overview. On each
 * navigation, OnNavigatedTo reads the step's model from the "UpdateOverviewStepModelParameter"
 * entry into the bindable StepModel. It then publishes a page-visit notification through MediatR.
 * IsNavigationTarget returns false, so Prism never reuses an existing instance. PersistInHistory
 * returns false, so the step never enters the navigation journal.
 */
using Prism.Mvvm;
using Prism.Regions;
using System.Windows.Controls;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Steps
{
    /// <summary>
    /// Interaction logic for UpdateOverviewActionNeededStep.xaml
    /// </summary>
    public partial class UpdateOverviewActionNeededStep : UserControl
    {
        public UpdateOverviewActionNeededStep()
        {
            InitializeComponent();
        }
    }

    public class UpdateOverviewActionNeededStepViewModel : BindableBase, INavigationAware, IJournalAware
    {
        private MediatR.IMediator _mediator;
        private UpdateOverviewActionNeededStepModel _stepModel;

        public UpdateOverviewActionNeededStepViewModel(MediatR.IMediator mediator)
        {
            _mediator = mediator;
        }

        public UpdateOverviewActionNeededStepModel StepModel
        {
            get => _stepModel;
            set => SetProperty(ref _stepModel, value);
        }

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

            // If this entry holds a different model type, the as cast gives a null StepModel
            // instead of throwing.
            StepModel = parameters["UpdateOverviewStepModelParameter"] as UpdateOverviewActionNeededStepModel;

            _mediator.Publish(new PageVisitNotification("UpdateOverviewPage", "UpdateOverviewStepDownload"));
        }

        public bool PersistInHistory()
        {
            return false;
        }
    }
}
