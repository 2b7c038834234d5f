using System.Windows.Controls;

namespace Altevex.WPF.Device.ProfileOperator
{
    /// <summary>
    /// The profile operator overlay: the profile's name and its devices.
    /// </summary>
    public partial class ProfileOperatorPage : UserControl
    {
        public ProfileOperatorPage()
        {
            InitializeComponent();
        }
    }
}
