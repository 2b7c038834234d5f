/*
 * Settings flyout model contract: a title, a configuration object, and close and setting-changed
 * commands.
 */
using System.Windows.Input;

namespace Altevex.Controls.Molecules
{
    public interface ISettingsFlyoutControlModel
    {
        string Title { get; set; }
        object Configuration { get; set; }
        ICommand CloseBoxCommand { get; set; }
        ICommand ChangedSettingCommand { get; set; }
    }
}
