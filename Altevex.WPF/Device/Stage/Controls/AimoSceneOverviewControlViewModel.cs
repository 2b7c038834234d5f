/*
 * Holds a theme identifier and a scene image URI as bindable properties; each setter goes through
 * SetProperty, which raises change notification only when the value differs.
 */
using System;
using Prism.Mvvm;

namespace Altevex.WPF.Device.Stage.Controls
{
    public class AimoSceneOverviewControlViewModel : BindableBase
    {
        private Guid _themeId;
        public Guid ThemeId
        {
            get => _themeId;
            set => SetProperty(ref _themeId, value);
        }

        private string _aimoSceneImageUri;
        public string AimoSceneImageUri
        {
            get => _aimoSceneImageUri;
            set => SetProperty(ref _aimoSceneImageUri, value);
        }
    }
}
