namespace Altevex.SharedCore.Entities.KeyAssignment
{
    public enum ButtonLayers
    {
        /// <summary>
        /// The layer number is passed to the firmware key methods.
        /// </summary>
        Standard = 0,
        EasyShift = 1,
        Fn = 2,
        GameMode = 3,
        /// <summary>
        /// Other names for the four layers: the firmware numbers its layers 0 to 3, so each name
        /// maps to one of them. Normal and Primary are Standard; Shift and KeyboardEasyShift are
        /// EasyShift; Extended, Function and FN are Fn; ExtendedShift, Secondary and Gaming are
        /// GameMode. Windows is the application layer's name for Standard.
        /// </summary>
        Normal = Standard,
        Windows = Standard,
        Primary = Standard,
        Shift = EasyShift,
        KeyboardEasyShift = EasyShift,
        Extended = Fn,
        Function = Fn,
        FN = Fn,
        ExtendedShift = GameMode,
        Secondary = GameMode,
        Gaming = GameMode
    }
}
