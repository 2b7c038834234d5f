using System.Windows.Input;

namespace Altevex.Controls.Molecules
{
    /// <summary>
    /// Supporting class for the Settings Flyout Control stuff,
    /// which can be used in numerous forms and circumstances.
    /// </summary>
    public class SettingsFlyoutControlModel : ISettingsFlyoutControlModel
    {
        /// <summary>
        /// Fields are plain backing stores; setters raise no change notification, so bindings read
        /// the values only once unless the owner resets the whole model.
        /// </summary>
        private string _title;
        /// <summary>
        /// Typed as object so any settings type can be shown; nothing here checks or copies it, and
        /// null is kept as given.
        /// </summary>
        private object _configuration;
        /// <summary>
        /// May stay null; callers invoking it must check for null before calling Execute.
        /// </summary>
        private ICommand _closeBoxCommand;
        /// <summary>
        /// Exposed as ChangedSettingCommand although the field name differs; renaming one does not
        /// rename the other.
        /// </summary>
        private ICommand _settingChangedCommand;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
            }
        }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public object Configuration
        {
            get
            {
                return _configuration;
            }

            set
            {
                _configuration = value;
            }
        }

        /// <summary>
        /// Gets or sets the close box command.
        /// </summary>
        /// <value>The close box command to be called on closing.</value>
        public ICommand CloseBoxCommand
        {
            get
            {
                return _closeBoxCommand;
            }

            set
            {
                _closeBoxCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the changed setting command.
        /// </summary>
        /// <value>The command to invoke when a setting has been changed.</value>
        public ICommand ChangedSettingCommand
        {
            get
            {
                return _settingChangedCommand;
            }

            set
            {
                _settingChangedCommand = value;
            }
        }
    }
}
