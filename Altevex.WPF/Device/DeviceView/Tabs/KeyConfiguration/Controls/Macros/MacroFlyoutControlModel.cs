/*
 * Bindable entry for a flyout item, holding its caption, icon and click command; each setter
 * raises change notification through SetProperty so bound views refresh.
 */
using Prism.Commands;
using Prism.Mvvm;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros
{
    public class MacroFlyoutControlModel : BindableBase
    {
        private string _caption;
        private string _icon;
        private DelegateCommand _itemClickCommand;

        #region Public

        public string Caption
        {
            get => _caption;
            set => SetProperty(ref _caption, value);
        }

        public string Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        /// <summary>
        /// SetProperty raises no notification when the same command is assigned again.
        /// </summary>
        public DelegateCommand ItemClickCommand
        {
            get => _itemClickCommand;
            set => SetProperty(ref _itemClickCommand, value);
        }

        #endregion
    
    }
}
