namespace Altevex.SharedCore.Abstractions
{
    public enum SuperHumanHearingPreset
    {
        /// <summary>
        /// Members without a value follow in order: Footsteps is 1 and Gunshots is 2.
        /// </summary>
        Default = 0,
        Footsteps,
        Gunshots,
        Stealth = 3,
        Manual = 4,
        /// <summary>
        /// Other names: Legacy and Indoor are Default, FootSteps is Footsteps.
        /// </summary>
        Legacy = Default,
        Indoor = Default,
        FootSteps = Footsteps,
    }
}
