namespace Altevex.SharedCore.Entities.LightingConfiguration
{
    public enum LightConfigMode
    {
        /// <summary>
        /// Unknown is 0 and is the default.
        /// </summary>
        Unknown = 0,
        CustomLight = 1,
        Aimo = 2,
    }
}
