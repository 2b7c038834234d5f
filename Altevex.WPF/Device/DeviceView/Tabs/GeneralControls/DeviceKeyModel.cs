using Altevex.SharedCore.Entities.KeyAssignment;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// One key of a device in one view (LayerIdentifier names the device image, e.g. "Main"):
    /// its info element, its assignment and whether it may be reassigned.
    /// </summary>
    public class DeviceKeyModel : BindableBase
    {
        private bool _isAssignable;

        public int Id { get; set; }

        public ConnectorLineInfoElementModel ConnectorLineInfoElement { get; set; }

        public bool IsAssignable
        {
            get => _isAssignable;
            set => SetProperty(ref _isAssignable, value);
        }

        public IKeyAssignment KeyAssignment { get; set; }

        public string LayerIdentifier { get; set; }
    }
}
