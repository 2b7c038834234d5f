/*
 * Contract turning a USB HID key code byte into a localized name.
 */
namespace Altevex.SharedCore.Abstractions
{
    public interface IUsbHidCodeLocalizer
    {
        string GetLocalizedNameForHidKeyCode(byte hidKeycode);
    }
}
