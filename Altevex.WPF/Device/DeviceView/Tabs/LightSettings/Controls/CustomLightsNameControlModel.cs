/*
 * A bindable holder for one name string. It raises PropertyChanged through SetProperty only when
 * the value actually changes.
 */
namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    public class CustomLightsNameControlModel : Prism.Mvvm.BindableBase
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
            }
        }
    }
}
