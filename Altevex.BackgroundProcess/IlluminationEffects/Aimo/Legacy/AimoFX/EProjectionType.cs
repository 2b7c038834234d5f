namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX
{
    /// <summary>
    /// Determines the projection method, 
    /// 
    /// <para>
    /// Refferes to the way desktop API returns the desktop colors for a specific Devcie Section
    /// </para>
    /// <para>
    /// Section: some portion of desktop
    /// </para>
    /// </summary>
    public enum EProjectionType
    {
        /// <summary>
        /// New members should be appended, because existing values keep their numeric positions.
        /// </summary>
        MiddlePoint,
        TopPoint,
        WeightedAverage,
        Average,
    };
}
