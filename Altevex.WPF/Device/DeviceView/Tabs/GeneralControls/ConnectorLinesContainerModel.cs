using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// The info elements with their connector lines over the device image, and the command a
    /// drop on one of them runs.
    /// </summary>
    public class ConnectorLinesContainerModel : BindableBase
    {
        private ObservableCollection<ConnectorLineInfoElementModel> _connectorLineInfoElementModels;
        private DelegateCommand<ConnectorLineInfoElementDropModel> _dropOnInfoElementCommand;
        private bool _isVisible;

        public ObservableCollection<ConnectorLineInfoElementModel> ConnectorLineInfoElementModels
        {
            get => _connectorLineInfoElementModels;
            set => SetProperty(ref _connectorLineInfoElementModels, value);
        }

        public DelegateCommand<ConnectorLineInfoElementDropModel> DropOnInfoElementCommand
        {
            get => _dropOnInfoElementCommand;
            set => SetProperty(ref _dropOnInfoElementCommand, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }
}
