using System;
using System.Threading.Tasks;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Altevex.WPF.GlobalPages.Notification
{
    /// <summary>
    /// View model for the notification bar. While the bar is shown it shows each info flag that is
    /// published, until the flag is closed or, when it has a duration, until that has passed.
    /// </summary>
    public class NotificationBarViewModel : BindableBase, INavigationAware
    {
        private readonly IEventAggregator _eventAggregator;

        private InfoFlagDetails _shownFlag;
        private string _title;
        private string _message;
        private bool _isVisible;

        public NotificationBarViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            CloseCommand = new DelegateCommand(Close);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public DelegateCommand CloseCommand { get; }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _eventAggregator.GetEvent<ShowInfoFlagEvent>().Unsubscribe(ShowInfoFlag);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _eventAggregator.GetEvent<ShowInfoFlagEvent>().Subscribe(ShowInfoFlag, ThreadOption.UIThread);
        }

        /// <summary>
        /// A newer flag replaces the one shown; the duration of the replaced one then no longer
        /// closes anything.
        /// </summary>
        private async void ShowInfoFlag(InfoFlagDetails infoFlag)
        {
            _shownFlag = infoFlag;
            Title = infoFlag.Title;
            Message = infoFlag.Message;
            IsVisible = true;

            if (infoFlag.Duration.HasValue)
            {
                await Task.Delay(infoFlag.Duration.Value).ConfigureAwait(true);
                if (_shownFlag == infoFlag)
                {
                    Close();
                }
            }
        }

        private void Close()
        {
            _shownFlag = null;
            IsVisible = false;
        }
    }
}
