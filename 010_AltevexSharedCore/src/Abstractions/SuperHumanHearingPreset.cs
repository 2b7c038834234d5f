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
    }
}
