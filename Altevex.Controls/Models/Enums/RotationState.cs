/*
 * Names rotation states: Main and three sides, four views, and Default.
 */
namespace Altevex.Controls.Models.Enums
{
    public enum RotationState
    {
        Main,
        Left,
        Right,
        Bottom,
        MainView,
        SubViewOne,
        SubViewTwo,
        SubViewThree,
        Default
    }
}
