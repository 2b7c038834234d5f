namespace Altevex.WPF.WpfApplication.Localization
{
    /// <summary>
    /// Texts of the key assignment pages (the macro manager), in English.
    /// </summary>
    public static class Assignments
    {
        public static string MacroManager_MacroRecorder_Name_Hint => "Enter a name for the macro to start recording.";

        public static string MacroManager_MacroRecorder_StartRecordingButton => "Start recording";

        public static string MacroManager_MacroRecorder_StopRecordingButton => "Stop recording";

        public static string MacroManager_NoMacroMenu_MacroNameInUse => "A macro with this name already exists.";
    }
}
