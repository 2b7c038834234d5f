namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// What was dropped (the drag data) on which info element.
    /// </summary>
    public class ConnectorLineInfoElementDropModel
    {
        public object Data { get; set; }

        public ConnectorLineInfoElementModel InfoElement { get; set; }
    }
}
