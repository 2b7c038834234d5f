/*
 * Shows the update overview overlay and drives its step sequence. OnNavigatedTo takes an
 * UpdateOverviewPageModel from the navigation parameters, wires two commands into it and calls
 * Start. OnNextStep turns a step into a navigation to that step's view by its NavigationKey,
 * passing the step along. OnLastPageReached leaves the overlay. A page-visit notification is
 * published on every navigation, whether or not a model arrived.
 */
using System.Windows;
using System.Windows.Controls;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.Abstractions;
using Altevex.WPF.GlobalPages.DriverInstallation.Models;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Regions;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Altevex.WPF.GlobalPages.DriverInstallation
{
    /// <summary>
    /// Interaction logic for UpdateOverviewPage.xaml
    /// </summary>
    public partial class UpdateOverviewPage : UserControl
    {
        public UpdateOverviewPage()
        {
            InitializeComponent();
        }
    }

    public class UpdateOverviewPageViewModel : BindableBase, INavigationAware
    {
        #region Fields

        private MediatR.IMediator _mediator;
        private INavigationCoordinator _navigationCoordinator;
        private UpdateOverviewPageModel _updateOverviewPageModel;

        #endregion

        #region Properties

        public UpdateOverviewPageModel UpdateOverviewPageModel
        {
            get => _updateOverviewPageModel;
            set => SetProperty(ref _updateOverviewPageModel, value);
        }

        #endregion

        public UpdateOverviewPageViewModel(MediatR.IMediator mediator, INavigationCoordinator navigationCoordinator)
        {
            _mediator = mediator;
            _navigationCoordinator = navigationCoordinator;
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance when the page is shown again, so
        /// OnNavigatedTo runs again on the same view model.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var success = navigationContext.Parameters.TryGetValue("UpdateOverviewPageModelParameter", out UpdateOverviewPageModel overviewModel);

            // Without a model, the commands are not wired and Start is not called, and any model
            // mapped on an earlier visit stays in place.
            if (success && overviewModel != null)
            {
                MapOverviewModel(overviewModel);
            }

            _mediator.Publish(new PageVisitNotification("UpdateOverviewPage", null));
        }

        private void MapOverviewModel(UpdateOverviewPageModel overviewModel)
        {
            UpdateOverviewPageModel = overviewModel;
            
            UpdateOverviewPageModel.OnNextStep = new DelegateCommand<UpdateOverviewStepModel>((step) =>
            {
                ShowStep(step);
            });

            UpdateOverviewPageModel.OnLastPageReached = new DelegateCommand((() =>
            {
                CloseOverlay();
            }));

            // Both commands are assigned before Start, so they are already in place once the model
            // is started.
            UpdateOverviewPageModel.Start();
        }

        private void ShowStep(UpdateOverviewStepModel step)
        {
            _navigationCoordinator.NavigateToUpdateOverviewStep(step.NavigationKey, step);
        }

        private void CloseOverlay()
        {
            _navigationCoordinator.NavigateAwayFromOverlay();
        }
    }
}
