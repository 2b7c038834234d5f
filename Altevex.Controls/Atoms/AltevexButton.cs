using System.Windows.Controls;

namespace Altevex.Controls.Atoms
{
    /// <summary>
    /// Base button of the control library. The molecule of the same name derives from it and adds
    /// its type, icon and title as dependency properties.
    /// </summary>
    public class AltevexButton : Button
    {
    }
}
