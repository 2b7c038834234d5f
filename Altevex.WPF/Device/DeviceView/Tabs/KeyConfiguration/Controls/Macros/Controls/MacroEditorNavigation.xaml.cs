/*
 * Drives the two-tab header ("My Macros" and "Editor") above the macro editor's main region. The
 * view exposes its model as a dependency property. The model keeps one active tab in two ways:
 * clicking a tab runs NavigateCommand, which asks the region to navigate and marks that tab
 * active. Navigation from elsewhere is caught through the region's Navigated event, which
 * re-selects the matching tab.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Altevex.WPF.Device.DeviceView.Controls;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.Device.DeviceView.Tabs.KeyConfiguration.Controls.Macros.Controls
{
    /// <summary>
    /// Interaction logic for MacroEditorNavigation.xaml
    /// </summary>
    public partial class MacroEditorNavigation : UserControl
    {
        public static readonly DependencyProperty MacroEditorNavigationControlModelProperty =
            DependencyProperty.Register(
                "MacroEditorNavigationControlModel",
                typeof(MacroEditorNavigationControlModel),
                typeof(MacroEditorNavigation));

        public MacroEditorNavigation()
        {
            InitializeComponent();
        }

        public MacroEditorNavigationControlModel MacroEditorNavigationControlModel
        {
            get => (MacroEditorNavigationControlModel)GetValue(MacroEditorNavigationControlModelProperty);
            set => SetValue(MacroEditorNavigationControlModelProperty, value);
        }
    }

    public class MacroEditorNavigationControlModel : BindableBase
    {
        private readonly IRegionManager _regionManager;
        private DelegateCommand<TabNavigationButtonModel> _navigateCommand;

        private BindingList<TabNavigationButtonModel> _navigationTabs;

        public MacroEditorNavigationControlModel(
            IRegionManager regionManager,
            string navigationTarget = "MacroEditor")
        {
            _regionManager = regionManager;

            // If the region manager is null or the region is not registered yet, nothing is
            // subscribed, and the tabs then change only through this model's own Navigate calls.
            var macroEditorRegion = _regionManager?.Regions?.FirstOrDefault(r => r.Name == "MacroEditorMainRegion");
            if (macroEditorRegion != null)
                macroEditorRegion.NavigationService.Navigated += MacroEditorRegionNavigated;

            NavigateCommand = new DelegateCommand<TabNavigationButtonModel>(Navigate);


            // The order matters: index 1 is assumed to be the Editor tab and index 0 My Macros,
            // both here and in the navigation handler.
            NavigationTabs = new BindingList<TabNavigationButtonModel>
            {
                new TabNavigationButtonModel("MyMacros", "My Macros"),
                new TabNavigationButtonModel("MacroEditor", "Editor")
            };

            // Only the exact string "MacroEditor" selects Editor; any other value, such as
            // "MyMacros" or a misspelling, falls back to My Macros.
            SetActiveTab(NavigationTabs[navigationTarget == "MacroEditor" ? 1 : 0]);
        }

        private void MacroEditorRegionNavigated(object sender, RegionNavigationEventArgs e)
        {
            // Every navigation result other than the editor target, including unknown views, marks
            // My Macros as active.
            if (e.Uri.Equals("MacroEditor"))
            {
                SetActiveTab(NavigationTabs[1]);
            }
            else
            {
                SetActiveTab(NavigationTabs[0]);
            }
        }

        /// <summary>
        /// Sets only the tab matching by == to active and turns off only tabs that are currently
        /// on, so untouched tabs raise no change. If the tab is not in the list, every tab ends up
        /// inactive.
        /// </summary>
        public void SetActiveTab(TabNavigationButtonModel tab)
        {
            foreach (var navButton in NavigationTabs)
                if (navButton == tab)
                {
                    navButton.IsActive = true;
                }
                else if (navButton.IsActive)
                {
                    navButton.IsActive = false;
                }
        }

        private void Navigate(TabNavigationButtonModel tabNavigationButton)
        {
            // Clicking the tab that is already active does not request navigation again.
            if (tabNavigationButton.IsActive)
                return;

            _regionManager.RequestNavigate(
                "MacroEditorMainRegion",
                tabNavigationButton.NavigationKey);
            // The tab is marked right after the request. When the region then raises Navigated,
            // the handler may set the same tab again, which changes nothing.
            SetActiveTab(tabNavigationButton);
        }

        public DelegateCommand<TabNavigationButtonModel> NavigateCommand
        {
            get => _navigateCommand;

            set => SetProperty(ref _navigateCommand, value);
        }

        public BindingList<TabNavigationButtonModel> NavigationTabs
        {
            get => _navigationTabs;
            set => SetProperty(ref _navigationTabs, value);
        }
    }
}
