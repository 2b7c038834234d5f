/*
 * Defines device kinds, with Undefined as the zero default, and four color space tags.
 */
namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Devices
{
    public enum DeviceType
    {
        Undefined,
        Mouse,
        Headset,
        Keyboard

    };

    public enum ColorSpace {
        rgb,
        bgr,
        rgby,
        bri
    };

}
