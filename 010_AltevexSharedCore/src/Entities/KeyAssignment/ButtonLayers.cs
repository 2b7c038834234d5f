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
        GameMode = 3
    }
}
