/*
 * A bindable model that holds an image, a name, the supported device families, an active flag and
 * two commands. Each setter raises change notification through SetProperty. Setting IsActive also
 * executes SwitchToAimoCommand with the new value, so that command must be assigned before
 * IsActive is set. The constructor avoids this by writing the field directly. Disabled is a shared
 * instance that starts inactive and has no commands.
 */
using Altevex.SharedCore.Entities;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace Altevex.WPF.Device.DeviceView.Tabs.LightSettings.Controls
{
    public class AimoLightSettingsModel : BindableBase
    {
        /// <summary>
        /// A shared static instance that starts inactive with every other member null. The field is
        /// not readonly, so it can be reassigned.
        /// </summary>
        public static AimoLightSettingsModel Disabled = new AimoLightSettingsModel(false);

        private Uri _imageUri;
        private string _name;
        private List<DeviceFamily> _supportedDevices;
        private bool _isActive;
        private DelegateCommand _openAimoCatalgueCommand;
        private DelegateCommand<bool?> _switchToAimoCommand;

        public AimoLightSettingsModel(bool aimoIsActive)
        {
            // This writes the field instead of the IsActive property, so construction does not
            // execute SwitchToAimoCommand, which is still null at this point.
            _isActive = aimoIsActive;
        }

        public Uri ImageUri
        {
            get { return _imageUri; }
            set
            {
                SetProperty(ref _imageUri, value);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        public List<DeviceFamily> SupportedDevices
        {
            get { return _supportedDevices; }
            set
            {
                SetProperty(ref _supportedDevices, value);
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                SetProperty(ref _isActive, value);
                // This runs even when SetProperty found the value unchanged, so setting true twice
                // executes the command twice. If SwitchToAimoCommand is null, this line throws a
                // NullReferenceException.
                SwitchToAimoCommand.Execute(_isActive);
            }
        }

        public DelegateCommand OpenAimoCatalogueCommand
        {
            get { return _openAimoCatalgueCommand; }
            set
            {
                SetProperty(ref _openAimoCatalgueCommand, value);
            }
        }

        public DelegateCommand<bool?> SwitchToAimoCommand
        {
            get { return _switchToAimoCommand; }
            set
            {
                SetProperty(ref _switchToAimoCommand, value);
            }
        }

    }
}
