/*
 * Enumerates the event kinds known to the legacy Aimo effect, from mute to scroll.
 */
namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect
{
    public enum EventType
    {
        Mute,
        Dpi,
        Timeout,
        Application_Start,
        Volume,
        Base,
        Click,
        Mouse,
        Easy_Shift,
        Scroll
    }
}
