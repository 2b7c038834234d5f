/*
 * Backs the device configuration page. On each navigation to it, the view model records a page
 * visit through MediatR, takes the selected device configuration from the navigation parameters
 * and exposes it with a headset flag for binding. Device and IsHeadset raise change notifications
 * through Prism's SetProperty, so the view refreshes when a navigation replaces them.
 */
using MediatR;

using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.Abstractions;
using Altevex.WPF.Device.DeviceView.Models;
using Altevex.WPF.Wpf3d;

using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.DeviceView
{
    public class DeviceConfigurationPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IDevice3DViewController _device3DViewController;
        public const double ConfigMenuMinWidth = 300;
        public const double ConfigMenuMaxWidth = 328;
        private DeviceConfigurationUiModel _device;
        private readonly IMediator _mediator;

        public DeviceConfigurationPageViewModel(INavigationCoordinator navigationCoordinator,
            IDevice3DViewController device3DViewController,
            IMediator mediator)
        {
            _navigationCoordinator = navigationCoordinator;
            _device3DViewController = device3DViewController;
            _mediator = mediator;
        }

        public DeviceConfigurationUiModel Device
        {
            get => _device;
            set => SetProperty(ref _device, value);
        }

        /// <summary>
        /// Returning true makes Prism reuse this existing instance for every navigation to the
        /// page, so OnNavigatedTo overwrites Device and IsHeadset each time.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _mediator.Publish(new PageVisitNotification("DeviceConfigurationPage", null));
            var navigationParameters = navigationContext.Parameters;
            Device = navigationParameters["SelectedDeviceConfiguration"] as DeviceConfigurationUiModel;

            // This is an exact type comparison, so a subclass of HeadsetConfigurationModel gives
            // false. Device must be non-null here, so the parameter has to carry a
            // DeviceConfigurationUiModel.
            IsHeadset = Device.GetType() == typeof(HeadsetConfigurationModel);
        }

        private bool _isHeadset;

        public bool IsHeadset
        {
            get => _isHeadset;
            set => SetProperty(ref _isHeadset, value);
        }
    }
}
