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
        /// <summary>
        /// A mode of its own for the mousepad cooling-link light: the ReadopusCoolingLink effect
        /// is applied and colour, speed and intensity are not sent.
        /// </summary>
        Readopus = 3,
        /// <summary>
        /// Names the lighting code uses for the modes above. Undefined is Unknown; Default,
        /// Standard, Normal, Static and Custom are the custom light settings (a firmware effect
        /// other than Aimo); Individual, Gaming and AimoSync are the Aimo effect taking over.
        /// </summary>
        Undefined = Unknown,
        Default = CustomLight,
        Standard = CustomLight,
        Normal = CustomLight,
        Static = CustomLight,
        Custom = CustomLight,
        Individual = Aimo,
        Gaming = Aimo,
        AimoSync = Aimo,
    }
}
