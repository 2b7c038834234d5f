namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// How a key's info element looks: normal, or offering itself as a drop target while an
    /// assignment is dragged.
    /// </summary>
    public enum ConnectorLineInfoElementState
    {
        NormalState,
        OfferState
    }
}
