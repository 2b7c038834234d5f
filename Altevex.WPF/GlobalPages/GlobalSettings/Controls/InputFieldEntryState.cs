namespace Altevex.WPF.GlobalPages.GlobalSettings.Controls
{
    public enum InputFieldEntryState
    {
        Idle,
        Hover,
        Input,
        /// <summary>
        /// InputText and IdleText are the text-holding counterparts of Input and Idle.
        /// </summary>
        InputText,
        IdleText,
        Error,
        /// <summary>
        /// Names the input control uses for the text-holding states: resting, and hovered or typed in.
        /// </summary>
        Value = IdleText,
        ValueHover = InputText
    }
}
