/*
 * Holds the bindable state of the contact form: four input field models plus send and clear
 * commands, all on top of the shared Title. Every setter goes through Prism's SetProperty, so the
 * view is notified only when a different instance is assigned. The form's owner fills these
 * properties in and wires their behaviour; this class only stores them. Its private email check
 * just passes the string to the string extension of the same name.
 */
using Altevex.WPF.GlobalPages.GlobalSettings.Controls;

using Prism.Commands;

namespace Altevex.WPF.GlobalPages.GlobalSettings.Models
{
    public class GlobalSettingsContactModel : GlobalSettingsModel
    {
        #region Fields

        /// <summary>
        /// Each of these four fields holds one form input: name, email, subject and message text.
        /// </summary>
        private InputFieldControlModel _inputFieldNameModel;
        private InputFieldControlModel _inputFieldEmailModel;
        private InputFieldControlModel _inputFieldSubjectModel;
        private InputFieldControlModel _inputFieldMessageModel;
        /// <summary>
        /// The owner supplies both commands; this class does not decide what sending or clearing
        /// does.
        /// </summary>
        private DelegateCommand _onSendMessage;
        private DelegateCommand _onClearMessage;

        #endregion

        #region Construtor

        public GlobalSettingsContactModel()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// If a new field model is assigned, handlers attached to the old one are not moved to it.
        /// </summary>
        public InputFieldControlModel InputFieldNameModel
        {
            get { return _inputFieldNameModel; }
            set { SetProperty(ref _inputFieldNameModel, value); }
        }

        public InputFieldControlModel InputFieldEmailModel
        {
            get { return _inputFieldEmailModel; }
            set { SetProperty(ref _inputFieldEmailModel, value); }
        }

        public InputFieldControlModel InputFieldSubjectModel
        {
            get { return _inputFieldSubjectModel; }
            set { SetProperty(ref _inputFieldSubjectModel, value); }
        }

        public InputFieldControlModel InputFieldMessageModel
        {
            get { return _inputFieldMessageModel; }
            set { SetProperty(ref _inputFieldMessageModel, value); }
        }
        
        public DelegateCommand OnSendMessage
        {
            get { return _onSendMessage; }
            set { SetProperty(ref _onSendMessage, value); }
        }

        public DelegateCommand OnClearMessage
        {
            get { return _onClearMessage; }
            set { SetProperty(ref _onClearMessage, value); }
        }

        #endregion

        #region Methods

        private bool IsValidEmailAddress(string data)
        {
            return data.IsValidEmailAddress();
        }

        #endregion
    }
}
