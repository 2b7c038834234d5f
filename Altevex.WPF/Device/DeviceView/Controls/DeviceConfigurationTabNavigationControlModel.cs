using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.ComponentModel;

namespace Altevex.WPF.Device.DeviceView.Controls
{
    /// <summary>
    /// Holding the attributes and behavior of the <see cref="DeviceConfigurationTabNavigationControlModel"/>.
    /// </summary>
    public class DeviceConfigurationTabNavigationControlModel : BindableBase
    {
        /// <summary>
        /// Gets the collection of tabs.
        /// </summary>
        public IList<TabNavigationButtonModel> Tabs { get; } = new BindingList<TabNavigationButtonModel>();

        /// <summary>
        /// Gets the command for changing Views.
        /// </summary>
        public DelegateCommand<TabNavigationButtonModel> NavigateToConfigurationViewCommand { get; set; }

        /// <summary>
        /// Gets the command for navigating back.
        /// </summary>
        public DelegateCommand BackCommand { get; set; }

        /// <summary>
        /// Reports whether any tab exists, so the navigation control can be left out when there is
        /// nothing to show.
        /// </summary>
        public bool HasTabs()
        {
            return this.Tabs.Count > 0;
        }

        /// <summary>
        /// Sets the active tab. Setting another one inactive. 
        /// </summary>
        /// <param name="tab">The tab to set active.</param>
        public void SetActiveTab(TabNavigationButtonModel tab)
        {
            // Tabs are compared by reference; passing a tab not in the list, or null, leaves every
            // tab inactive.
            foreach (var deviceConfigurationTabNavigationControlModel in this.Tabs)
            {
                if (deviceConfigurationTabNavigationControlModel == tab)
                {
                    deviceConfigurationTabNavigationControlModel.IsActive = true;
                }
                else
                {
                    // Only tabs that are active are written, which avoids setting IsActive on tabs
                    // already inactive.
                    if (deviceConfigurationTabNavigationControlModel.IsActive)
                    {
                        deviceConfigurationTabNavigationControlModel.IsActive = false;
                    }
                }
            }
        }
    }
}
