/*
 * Sizes for a setting toggle button, with Large at 0, Medium 4, Small 8.
 */
namespace Altevex.Controls.Atoms
{
    public enum SettingToggleButtonSizes
    {
        Large,
        Medium = 4,
        Small = 8,
    }
}
