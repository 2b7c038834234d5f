/*
 * Holds the view and view model for the install step of the update overview. The mediator arrives
 * through the constructor. OnNavigatedTo then pulls an UpdateOverviewInstallStepModel from the
 * shared "UpdateOverviewStepModelParameter" key into the bindable StepModel and publishes a page
 * visit with the step name "UpdateOverviewStepInstall". Both IsNavigationTarget and
 * PersistInHistory return false, which means a fresh instance on each visit and no journal entry.
 */
using Prism.Mvvm;
using Prism.Regions;
using System.Windows.Controls;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;

namespace Altevex.WPF.GlobalPages.DriverInstallation.Steps
{
    /// <summary>
    /// Interaction logic for UpdateOverviewInstallStep.xaml
    /// </summary>
    public partial class UpdateOverviewInstallStep : UserControl
    {
        public UpdateOverviewInstallStep()
        {
            InitializeComponent();
        }
    }

    public class UpdateOverviewInstallStepViewModel : BindableBase, INavigationAware, IJournalAware
    {
        private MediatR.IMediator _mediator;
        private UpdateOverviewInstallStepModel _stepModel;

        public UpdateOverviewInstallStepModel StepModel
        {
            get => _stepModel;
            set => SetProperty(ref _stepModel, value);
        }

        public UpdateOverviewInstallStepViewModel(MediatR.IMediator mediator)
        {
            _mediator = mediator;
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

            // A value of another type under this key leaves StepModel null rather than raising an
            // exception.
            StepModel = parameters["UpdateOverviewStepModelParameter"] as UpdateOverviewInstallStepModel;

            _mediator.Publish(new PageVisitNotification("UpdateOverviewPage", "UpdateOverviewStepInstall"));
        }

        public bool PersistInHistory()
        {
            return false;
        }
    }
}
