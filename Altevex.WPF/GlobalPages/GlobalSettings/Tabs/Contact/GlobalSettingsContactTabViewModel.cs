/*
 * Runs the contact form tab. Each navigation to it builds a fresh form model, wires the validators
 * and value-change handlers, and starts a background query for device firmware versions. Entering
 * text recomputes CanSend. Sending publishes telemetry, submits the form through the submission
 * client with the firmware text appended, and on success clears the fields and publishes
 * ShowThankYouMessageEvent. The subscription to that event navigates to the thank-you tab.
 * Device-connected events refresh the firmware text, but only while the tab is the navigation
 * target, because that subscription is removed on navigating away.
 */
using MediatR;

using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.SharedCore.Entities.DeviceState;
using Altevex.WPF.Abstractions;
using Altevex.WPF.GlobalPages.GlobalSettings.Models;
using Altevex.WPF.WpfApplication.UiEvents;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Tabs.Contact
{
    public class GlobalSettingsContactTabViewModel : BindableBase, INavigationAware
    {
        #region Fields

        private DelegateCommand _onSendMessageCommand;

        private GlobalSettingsContactModel _settingsContact;

        /// <summary>
        /// Holds the text returned by the last submission, whether it succeeded or failed. It is
        /// reset to empty on each navigation.
        /// </summary>
        private string _userMessage;

        private string _altevexProductVersion;

        /// <summary>
        /// Builds up the firmware summary that is appended to every sent message. It is empty until
        /// the background query writes to it.
        /// </summary>
        private string _firmwareVersion;

        /// <summary>
        /// This flag is true only while HandleOnSend is running.
        /// </summary>
        private bool _isSending;

        /// <summary>
        /// True only when all four fields contain non-whitespace text. ValueChanged recomputes it.
        /// </summary>
        private bool _canSend;

        private readonly IMediator _mediator;

        private readonly IContactFormSubmissionClient _formSubmissionClient;

        private readonly IDeviceStateCollection _deviceStateCollections;

        private readonly INavigationCoordinator _navigationCoordinator;

        private readonly IEventAggregator _eventAggregator;

        private readonly IDeviceInformationInterface _deviceInformation;

        #endregion

        #region Constructors

        /// <summary>
        /// The application version is read once, here, and not on every navigation.
        /// </summary>
        public GlobalSettingsContactTabViewModel(IMediator mediator, IContactFormSubmissionClient formSubmissionClient, IDeviceStateCollection deviceStateCollections, INavigationCoordinator navigationCoordinator, IEventAggregator eventAggregator, IApplicationVersionProvider versionProvider, IDeviceInformationInterface deviceInformation)
        {
            _mediator = mediator;
            _formSubmissionClient = formSubmissionClient;
            _deviceStateCollections = deviceStateCollections;
            _navigationCoordinator = navigationCoordinator;
            _eventAggregator = eventAggregator;
            _deviceInformation = deviceInformation;
            AltevexProductVersion = versionProvider.GetApplicationVersion();
        }

        #endregion

        #region Properties

        public DelegateCommand OnSendMessageCommand
        {
            get { return _onSendMessageCommand; }
            set { SetProperty(ref _onSendMessageCommand, value); }
        }

        public GlobalSettingsContactModel SettingsContact
        {
            get { return _settingsContact; }
            set { SetProperty(ref _settingsContact, value); }
        }

        public string UserMessage
        {
            get { return _userMessage; }
            set { SetProperty(ref _userMessage, value); }
        }

        public string AltevexProductVersion
        {
            get { return _altevexProductVersion; }
            set { SetProperty(ref _altevexProductVersion, value); }
        }

        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
            set { SetProperty(ref _firmwareVersion, value); }
        }

        public bool IsSending
        {
            get { return _isSending; }
            set { SetProperty(ref _isSending, value); }
        }

        public bool CanSend
        {
            get { return _canSend; }
            set { SetProperty(ref _canSend, value); }
        }

        #endregion

        #region INavigationAware

        /// <summary>
        /// Returning true lets Prism reuse this instance on later navigations, so these fields
        /// outlive a single visit.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Removes the handler so device connections no longer refresh FirmwareVersion while
        /// another tab is shown. OnNavigatedTo adds it back.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _eventAggregator.GetEvent<DeviceConnectedUiEvent>().Unsubscribe(DeviceConnectedHandler);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Both handlers run on the UI thread, so the navigation and the property updates they
            // cause happen on the dispatcher.
            _eventAggregator.GetEvent<ShowThankYouMessageEvent>().Subscribe(ShowThankYouMessage, ThreadOption.UIThread);
            _eventAggregator.GetEvent<DeviceConnectedUiEvent>().Subscribe(DeviceConnectedHandler, ThreadOption.UIThread);

            NavigationParameters parameters = navigationContext.Parameters;

            // Each visit replaces the whole form model, so earlier input is discarded.
            // IsValidRequired has only the (string, out string) signature, so the Validate
            // delegate type must match it, and that in turn picks the out-message overload of
            // IsValidEmailAddress. The send lambda wraps the Task-returning HandleOnSend inside
            // the command's synchronous action.
            SettingsContact = new GlobalSettingsContactModel
            {
                Title = "Contact us",
                InputFieldNameModel = new Controls.InputFieldControlModel
                {
                    PlaceHolderTitle = "Your name*",
                    MaxTextSize = 200,
                    MaxLines = 1,
                    Validate = ValidatorExtensions.IsValidRequired,
                    FixedErrorMessage = "Required"
                },
                InputFieldEmailModel = new Controls.InputFieldControlModel
                {
                    PlaceHolderTitle = "Your email*",
                    MaxTextSize = 256,
                    MaxLines = 1,
                    Validate = ValidatorExtensions.IsValidEmailAddress,
                    FixedErrorMessage = "Oh, it seems like that is not a valid email"
                },
                InputFieldSubjectModel = new Controls.InputFieldControlModel
                {
                    PlaceHolderTitle = "Subject*",
                    MaxTextSize = 200,
                    MaxLines = 1,
                    Validate = ValidatorExtensions.IsValidRequired,
                    FixedErrorMessage = "Required"
                },
                InputFieldMessageModel = new Controls.InputFieldControlModel
                {
                    PlaceHolderTitle = "Details of your issue/feedback*",
                    MaxTextSize = 8000,
                    MaxLines = 8,
                    Validate = ValidatorExtensions.IsValidRequired,
                    FixedErrorMessage = "Required"
                },
                OnClearMessage = new DelegateCommand(OnClearMessage),
                OnSendMessage = new DelegateCommand(async () => await HandleOnSend())
            };

            UserMessage = "";

            // All four fields share one handler, so a change in any of them reevaluates CanSend
            // against all four.
            SettingsContact.InputFieldEmailModel.ValueChanged += ValueChanged;
            SettingsContact.InputFieldMessageModel.ValueChanged += ValueChanged;
            SettingsContact.InputFieldNameModel.ValueChanged += ValueChanged;
            SettingsContact.InputFieldSubjectModel.ValueChanged += ValueChanged;

            // The version text is cleared and then queried again on every visit.
            ShowFirmwareVersions();

            // The visit notification is not awaited, so navigation carries on without waiting for
            // it.
            _mediator.Publish(new PageVisitNotification("GlobalSettingsPage", "GlobalSettingsContactTab"));
        }

        /// <summary>
        /// This async void method adapts the synchronous event callback to the Task-based
        /// OnDeviceConnected.
        /// </summary>
        private async void DeviceConnectedHandler(Guid deviceId)
        {
            await OnDeviceConnected(deviceId);
        }

        private async Task OnDeviceConnected(Guid deviceId)
        {
            // Only a connected device with the same identifier that is queried for the first
            // (dongle) version triggers a refresh. Other devices leave the text unchanged.
            string physicalDeviceId = await _deviceStateCollections.GetPidStringFromDeviceId(deviceId);

            if (physicalDeviceId == "3a3b")
            {
                ShowFirmwareVersions();
            }
        }

        /// <summary>
        /// FirmwareVersion is emptied synchronously, and then both queries run on a thread-pool
        /// task and append to it. The two try blocks are independent: if the first query throws,
        /// the second part is still attempted. Any failure is swallowed and leaves whatever text
        /// was already appended. For example, if the headset version is 0, the first line ends with
        /// "not connected". If the third device reports version 0, no second line is added.
        /// </summary>
        private void ShowFirmwareVersions()
        {
            FirmwareVersion = "";
            Task.Run(async () =>
            {
                try
                {
                    FirmwareVersion versionDongle = await _deviceInformation.GetPhysicalDeviceFirmwareVersion("3a3b");
                    FirmwareVersion versionHeadset = await _deviceInformation.GetPhysicalDeviceFirmwareVersion("3a3d");

                    string headsetVersionText = versionHeadset.Version > 0 ? $"{versionHeadset.Version}" : "not connected";

                    FirmwareVersion += $"Syn Pro Dongle: {versionDongle.Version} | Headset: {headsetVersionText}";
                }
                catch { }

                try
                {
                    FirmwareVersion versionKoneXP = await _deviceInformation.GetPhysicalDeviceFirmwareVersion("2c8b");

                    if (versionKoneXP.Version > 0)
                    {
                        FirmwareVersion += $"{Environment.NewLine}Kone XP: {versionKoneXP.Version}";
                    }
                }
                catch { }
            });
        }

        #endregion

        private void ShowThankYouMessage()
        {
            _navigationCoordinator.NavigateToGlobalSettingsTab("GlobalSettingsThankYouMessageTab");
        }

        /// <summary>
        /// The text argument is ignored, and all four current values are read again. Only emptiness
        /// is checked here; format checks are done by each field's Validate delegate.
        /// </summary>
        private void ValueChanged(string text)
        {
            CanSend =
                !string.IsNullOrWhiteSpace(SettingsContact.InputFieldEmailModel.Value) &&
                !string.IsNullOrWhiteSpace(SettingsContact.InputFieldNameModel.Value) &&
                !string.IsNullOrWhiteSpace(SettingsContact.InputFieldMessageModel.Value) &&
                !string.IsNullOrWhiteSpace(SettingsContact.InputFieldSubjectModel.Value);
        }

        private void OnClearMessage()
        {
            SettingsContact.InputFieldEmailModel.Value = "";
            SettingsContact.InputFieldNameModel.Value = "";
            SettingsContact.InputFieldMessageModel.Value = "";
            SettingsContact.InputFieldSubjectModel.Value = "";
        }

        public bool PersistInHistory()
        {
            return false;
        }

        #region Commands Handling
        /// <summary>
        /// The message body is the user's text, then a newline, then the current FirmwareVersion.
        /// If the firmware text is still empty, the body just ends with a newline. Telemetry is
        /// published before the submission is attempted. On success, the fields are cleared through
        /// the model's command and the thank-you event is raised, which leads to
        /// ShowThankYouMessage. In every case that returns normally, UserMessage is then set to the
        /// result's message and IsSending drops back to false.
        /// </summary>
        private async Task HandleOnSend()
        {
            IsSending = true;

            string name = SettingsContact.InputFieldNameModel.Value;
            string email = SettingsContact.InputFieldEmailModel.Value;
            string subject = SettingsContact.InputFieldSubjectModel.Value;
            string message = SettingsContact.InputFieldMessageModel.Value + Environment.NewLine + FirmwareVersion;

            await _mediator.Publish(new EventTelemetryNotification("user_settings_contact_submit"));
            SubmissionResult submissionResult = await _formSubmissionClient.Submit(name, email, subject, message);
            if (submissionResult.Success)
            {
                SettingsContact.OnClearMessage.Execute();
                _eventAggregator.GetEvent<ShowThankYouMessageEvent>().Publish();
            }

            UserMessage = submissionResult.Message;

            IsSending = false;
        }

        private void InputFieldsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion
    }

    /// <summary>
    /// An event with no payload that carries a successful send over to the navigation to the
    /// thank-you tab.
    /// </summary>
    public class ShowThankYouMessageEvent : PubSubEvent
    {

    }
}
