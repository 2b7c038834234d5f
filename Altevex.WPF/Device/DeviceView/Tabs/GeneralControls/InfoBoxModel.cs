namespace Altevex.WPF.Device.DeviceView.Tabs.GeneralControls
{
    /// <summary>
    /// Content of a setting's info box: a title, an explanation and an optional picture.
    /// </summary>
    public class InfoBoxModel
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string ImageUri { get; set; }
    }
}
