namespace Altevex.SharedCore.Entities.KeyAssignment
{
    /// <summary>
    /// One step of a macro: a key pressed or released, then a delay before the next step.
    /// </summary>
    public class MacroKey
    {
        public KeyActionType ActionType { get; set; }

        public KeyboardCharacter Key { get; set; }

        /// <summary>
        /// Delay after this step, in the macro's time base (milliseconds).
        /// </summary>
        public uint Delay { get; set; }
    }
}
