/*
 * Shows the thank-you tab after a successful contact submission. It records a page visit, waits
 * three seconds, then navigates back to the contact tab. Because PersistInHistory returns false,
 * Prism leaves this tab out of the navigation journal.
 */
using MediatR;

using Altevex.AltevexApplication.Messaging.Models;
using Altevex.WPF.Abstractions;

using Prism.Mvvm;
using Prism.Regions;

using System;
using System.Threading.Tasks;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Contact
{
    public class ThankYouMessageTabViewModel : BindableBase, INavigationAware, IJournalAware
    {
        #region Fields

        private readonly INavigationCoordinator _navigationCoordinator;
        private readonly IMediator _mediator;

        #endregion

        #region Constructors

        public ThankYouMessageTabViewModel(INavigationCoordinator navigationCoordinator, IMediator mediator)
        {
            _navigationCoordinator = navigationCoordinator;
            _mediator = mediator;
        }

        #endregion

        #region Properties

        #endregion

        #region INavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// This is async void, so Prism does not wait for it. The three-second delay runs after the
        /// visit notification completes, and the navigation back to the contact tab happens
        /// afterwards even if the user has already moved elsewhere.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            await _mediator.Publish(new PageVisitNotification("GlobalSettingsPage", "GlobalSettingsThankYouMessageTab"));

            await Task.Delay(TimeSpan.FromSeconds(3));
            _navigationCoordinator.NavigateToGlobalSettingsTab("GlobalSettingsContactTab");
        }

        #endregion

        #region IJournalAware

        public bool PersistInHistory()
        {
            return false;
        }

        #endregion
    }
}
