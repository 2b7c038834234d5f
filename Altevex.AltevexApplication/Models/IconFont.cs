/*
 * Maps action, key, device and interface names to int code points of an icon font, held as
 * constants in one stateless static class. Callers pick a constant by name and pass it to
 * ToUnicode, which turns it into text with char.ConvertFromUtf32. Every value here lies between
 * 0xe900 and 0xe99f, inside the Basic Multilingual Plane, so each call returns a one-char string
 * and never hits the surrogate range that would make ConvertFromUtf32 throw. Because these are
 * const fields, their values are copied into calling assemblies at compile time, so a changed
 * value takes effect there only after those callers are rebuilt.
 */
namespace Altevex.AltevexApplication.Models
{
    /// <summary>
    /// Glyph code points in an icon font, used to draw labels for actions, keys and devices. Values
    /// are in the Unicode private use area from 0xE000.
    /// </summary>
    public static class IconFont
    {
		//Multimedia
	    public const int MicMute = 0xe932;
	    /// <summary>
	    /// Many names share one code point, for example 0xe912 or 0xe94e, so a code point cannot be
	    /// mapped back to a single name. Compare names, not values.
	    /// </summary>
	    public const int MuteAlt = 0xe933;
	    /// <summary>
	    /// Mute, MuteAlt and MuteSmall at 193 are three distinct glyphs, so pick the variant by
	    /// name.
	    /// </summary>
	    public const int Mute = 0xe934;
	    public const int VolDownAlt = 0xe935;
	    public const int VolDown = 0xe936;
	    public const int VolUpAlt = 0xe937;
	    public const int VolUp = 0xe938;
	    /// <summary>
	    /// The open actions take the lowest values in the table, 0xe900 to 0xe903, in declaration
	    /// order.
	    /// </summary>
	    public const int OpenApp = 0xe900;
	    public const int OpenDoc = 0xe901;
	    public const int OpenFolder = 0xe902;
	    public const int OpenWebsite = 0xe903;
	    /// <summary>
	    /// The browser glyphs fill 0xe96c to 0xe971, but declaration order is not numeric order:
	    /// BrowserNewTab is 0xe96f, between Search and Stop, so do not step through them by adding
	    /// one.
	    /// </summary>
	    public const int OpenBrowser = 0xe96c;
	    public const int BrowserFavorites = 0xe96d;
	    public const int BrowserSearch = 0xe96e;
	    public const int BrowserStop = 0xe970;
	    public const int BrowserReload = 0xe971;
	    public const int BrowserNewTab = 0xe96f;
	    public const int OpenPlayer = 0xe958;
	    /// <summary>
	    /// The transport glyphs are contiguous in a different order from their declarations:
	    /// PrevTrack 0xe960, Stop 0xe961, PlayPause 0xe962, NextTrack 0xe963.
	    /// </summary>
	    public const int PlayPause = 0xe962;
	    public const int Stop = 0xe961;
	    public const int NextTrack = 0xe963;
	    public const int PrevTrack = 0xe960;
	    /// <summary>
	    /// The small volume glyphs sit at 0xe985 to 0xe987, with VolUpSmall above VolDownSmall. The
	    /// larger pair runs the same way: VolDown 0xe936, VolUp 0xe938.
	    /// </summary>
	    public const int MuteSmall = 0xe985;
	    public const int VolUpSmall = 0xe987;
	    public const int VolDownSmall = 0xe986;
	    /// <summary>
	    /// Window actions use 0xe972 and 0xe977 to 0xe97a. The editing actions that follow fill the
	    /// gap from 0xe973 to 0xe976.
	    /// </summary>
	    public const int CloseApp = 0xe972;
	    public const int EnterFullscreen = 0xe979;
	    public const int ExpandWindow = 0xe977;
	    public const int HideWindow = 0xe97a;
	    public const int MinimizeWindow = 0xe978;
	    public const int Save = 0xe984;
	    public const int ToggleApps = 0xe983;
	    /// <summary>
	    /// Copy 0xe973, Cut 0xe974 and Paste 0xe975 are consecutive even though Cut is declared
	    /// last.
	    /// </summary>
	    public const int Copy = 0xe973;
	    public const int Paste = 0xe975;
	    public const int Cut = 0xe974;
	    public const int SelectAll = 0xe976;
	    public const int NewDocument = 0xe97b;
	    public const int Redo = 0xe981;
	    public const int Undo = 0xe982;
	    public const int BoldText = 0xe97c;
	    public const int ItalicText = 0xe97d;
	    public const int UnderlineText = 0xe97e;
	    public const int CreateHyperlink = 0xe97f;
	    public const int InsertPagebreak = 0xe980;
	    /// <summary>
	    /// The three click actions all use 0xe94e, the same glyph as Mouse.
	    /// </summary>
	    public const int PrimaryClick = 0xe94e;
	    public const int SecondaryClick = 0xe94e;
	    public const int DoubleClick = 0xe94e;
	    /// <summary>
	    /// Every entry that holds 0xe912 draws the same glyph as None.
	    /// </summary>
	    public const int UniversalScrolling = 0xe912;
	    /// <summary>
	    /// Scrolling runs downward: ScrollDown 0xe994 is one below ScrollUp 0xe995. The tilts take
	    /// 0xe99e and 0xe99f.
	    /// </summary>
	    public const int ScrollUp = 0xe995;
	    public const int ScrollDown = 0xe994;
	    public const int TiltLeft = 0xe99e;
	    public const int TiltRight = 0xe99f;
	    /// <summary>
	    /// Forward and Backward share 0xe91d, which is also DottedArrowLeft.
	    /// </summary>
	    public const int Forward = 0xe91d;
	    public const int Backward = 0xe91d;
	    /// <summary>
	    /// The cursor key glyphs 0xe959 to 0xe95c run Up, Down, Left, Right. They are separate from
	    /// the ArrowUp group further down, which uses other values in another order.
	    /// </summary>
	    public const int KeyUp = 0xe959;
	    public const int KeyDown = 0xe95a;
	    public const int KeyLeft = 0xe95b;
	    public const int KeyRight = 0xe95c;
	    public const int Backspace = 0xe98a;
	    public const int CapsLock = 0xe989;
	    public const int Shift = 0xe964;
	    public const int Tab = 0xe966;
	    public const int Return = 0xe965;
	    public const int Space = 0xe998;
	    public const int PgUp = 0xe98c;
	    public const int PgDown = 0xe98b;
	    /// <summary>
	    /// KeyPlus and KeyMinus, 0xe95d and 0xe95e, are distinct glyphs from the Plus 0xe92a and
	    /// Minus 0xe929 icons lower in the class.
	    /// </summary>
	    public const int KeyPlus = 0xe95d;
	    public const int KeyMinus = 0xe95e;
	    public const int Multiply = 0xe95f;
	    public const int Divide = 0xe988;
	    public const int ContextMenu = 0xe967;
	    public const int Windows = 0xe968;
	    public const int Print = 0xe98d;
	    /// <summary>
	    /// Home has its own glyph, 0xe969, while Roll and End fall back to 0xe912.
	    /// </summary>
	    public const int Roll = 0xe912;
	    public const int Home = 0xe969;
	    public const int End = 0xe912;
	    /// <summary>
	    /// The brightness glyphs are 0xe991 for down, 0xe992 for up and 0xe993 for toggle.
	    /// </summary>
	    public const int BrightnessUp = 0xe992;
	    public const int BrightnessDown = 0xe991;
	    public const int BrightnessToggle = 0xe993;
	    /// <summary>
	    /// The profile and macro keys from here all carry 0xe912. Giving one of them its own glyph
	    /// means changing only that constant and rebuilding every assembly that reads it.
	    /// </summary>
	    public const int KeyEasyShift = 0xe912;
	    public const int KeyGameMode = 0xe912;
	    public const int KeyProfile1 = 0xe912;
	    public const int KeyProfile2 = 0xe912;
	    public const int KeyProfile3 = 0xe912;
	    public const int KeyProfile4 = 0xe912;
	    public const int KeyMacro1 = 0xe912;
	    public const int KeyMacro2 = 0xe912;
	    public const int KeyMacro3 = 0xe912;
	    public const int KeyMacro4 = 0xe912;
	    public const int KeyMacro5 = 0xe912;
	    public const int KeyMacro6 = 0xe912;
	    /// <summary>
	    /// Uses the same glyph as OpenBrowser.
	    /// </summary>
	    public const int KeyBrowser = 0xe96c;
	    /// <summary>
	    /// Calculator 0xe98e, Desktop 0xe98f and Mail 0xe990 are consecutive, in a different order
	    /// from their declarations.
	    /// </summary>
	    public const int Desktop = 0xe98f;
	    public const int Mail = 0xe990;
	    public const int Calculator = 0xe98e;
	    public const int ProfileCycleVirtual = 0xe912;
	    public const int OnboardSlotCycle = 0xe912;
	    public const int OnboardSlot1 = 0xe912;
	    public const int OnboardSlot2 = 0xe912;
	    public const int OnboardSlot3 = 0xe912;
	    public const int OnboardSlot4 = 0xe912;
	    public const int OnboardSlot5 = 0xe912;
	    public const int EasyShift = 0xe912;
	    public const int EasyShiftAll = 0xe912;
	    public const int EasyShiftLink = 0xe912;
	    public const int MouseSensitivity = 0xe912;
	    public const int ToggleDPI = 0xe912;
	    public const int VolumeControl = 0xe912;
	    public const int BrightnessControl = 0xe912;
	    /// <summary>
	    /// Uses the same glyph as ToggleApps.
	    /// </summary>
	    public const int ToggleOpenApps = 0xe983;
	    /// <summary>
	    /// Unlike ToggleOpenApps just above, the 3D variant has no glyph of its own.
	    /// </summary>
	    public const int ToggleOpenApps3D = 0xe912;
	    public const int EasyAIM = 0xe912;
	    public const int DPICycle = 0xe912;
	    public const int DPIUp = 0xe912;
	    public const int DPIDown = 0xe912;
	    public const int DPIPreset1 = 0xe912;
	    public const int DPIPreset2 = 0xe912;
	    public const int DPIPreset3 = 0xe912;
	    public const int DPIPreset4 = 0xe912;
	    public const int DPIPreset5 = 0xe912;
	    public const int MouseShifting = 0xe912;
	    public const int NavigateBack = 0xe912;
	    public const int NavigateUp = 0xe912;
	    public const int NavigateDown = 0xe912;
	    public const int NavigateLeft = 0xe912;
	    public const int NavigateRight = 0xe912;
	    public const int NavigateEnter = 0xe912;
	    public const int NextSlide = 0xe912;
	    public const int PrevSlide = 0xe912;
	    public const int NextTab = 0xe912;
	    public const int PrevTab = 0xe912;
	    public const int WinSearch = 0xe912;
	    public const int SwitchPresets = 0xe912;
	    public const int SwitchToHome = 0xe912;
	    public const int TaskCycle = 0xe912;
	    public const int OpenAdminPanel = 0xe912;
	    public const int OpenCommandLine = 0xe912;
	    public const int OpenControlPanel = 0xe912;
	    public const int OpenDateTime = 0xe912;
	    public const int OpenDXDiag = 0xe912;
	    public const int OpenEventMonitor = 0xe912;
	    public const int OpenExplorer = 0xe912;
	    public const int OpenFonts = 0xe912;
	    public const int OpenInternetSettings = 0xe912;
	    public const int OpenMyDocs = 0xe912;
	    public const int OpenMyDownloads = 0xe912;
	    public const int OpenMyMusic = 0xe912;
	    public const int OpenMyPics = 0xe912;
	    public const int OpenNetwork = 0xe912;
	    public const int OpenPerformanceMonitor = 0xe912;
	    public const int OpenPrinters = 0xe912;
	    public const int OpenRegEdit = 0xe912;
	    public const int OpenScreenSaver = 0xe912;
	    public const int OpenSoundSettings = 0xe912;
	    public const int OpenSysFolder = 0xe912;
	    public const int OpenSysPanel = 0xe912;
	    public const int OpenTaskManager = 0xe912;
	    public const int OpenThemes = 0xe912;
	    public const int OpenFirewall = 0xe912;
	    public const int Hibernate = 0xe912;
	    public const int Reboot = 0xe912;
	    public const int Lock = 0xe912;
	    public const int LogOff = 0xe912;
	    /// <summary>
	    /// The five sound-effect glyphs take the consecutive values 0xe999 to 0xe99d in declaration
	    /// order.
	    /// </summary>
	    public const int Car = 0xe999;
	    public const int Explosions = 0xe99a;
	    public const int Rumble = 0xe99b;
	    public const int Vocals = 0xe99c;
	    public const int WindLeaves = 0xe99d;
	    /// <summary>
	    /// Device pictures use 0xe94a to 0xe950 and 0xe955. Mouse, 0xe94e, is also the value of the
	    /// three click actions.
	    /// </summary>
	    public const int Headset = 0xe94c;
	    public const int Mouse = 0xe94e;
	    public const int Microphone = 0xe94d;
	    public const int KeyboardFullsize = 0xe94b;
	    public const int KeyboardTKL = 0xe950;
	    public const int Mousepad = 0xe94f;
	    public const int Computer = 0xe955;
	    public const int Dongle = 0xe94a;
	    public const int Waves = 0xe96b;
	    /// <summary>
	    /// Cross and LargeCross are different glyphs, as are Checkmark and LargeCheckmark. Pick the
	    /// size by name.
	    /// </summary>
	    public const int Cross = 0xe939;
	    public const int LargeCross = 0xe91a;
	    public const int Checkmark = 0xe92b;
	    public const int LargeCheckmark = 0xe91b;
	    /// <summary>
	    /// The arrow, dotted arrow and chevron groups each number their members Down, Left, Right,
	    /// Up. For example, ArrowDown is 0xe920 and ArrowUp is 0xe923, so the base of a group plus
	    /// an offset follows that order, not the declaration order.
	    /// </summary>
	    public const int ArrowUp = 0xe923;
	    public const int ArrowDown = 0xe920;
	    public const int ArrowLeft = 0xe921;
	    public const int ArrowRight = 0xe922;
	    public const int DottedArrowUp = 0xe91f;
	    public const int DottedArrowDown = 0xe91c;
	    public const int DottedArrowLeft = 0xe91d;
	    public const int DottedArrowRight = 0xe91e;
	    public const int ChevUp = 0xe92f;
	    public const int ChevDown = 0xe92c;
	    public const int ChevLeft = 0xe92d;
	    public const int ChevRight = 0xe92e;
	    public const int Plus = 0xe92a;
	    public const int Minus = 0xe929;
	    public const int Edit = 0xe93f;
	    public const int EditAlt = 0xe93e;
	    public const int Search = 0xe93d;
	    /// <summary>
	    /// Settings 0xe93b and SmallSettings 0xe930 are separate glyphs, not one glyph drawn at two
	    /// sizes.
	    /// </summary>
	    public const int Settings = 0xe93b;
	    public const int SmallSettings = 0xe930;
	    public const int Power = 0xe931;
	    public const int Retry = 0xe93c;
	    /// <summary>
	    /// Reset is written with capital hex digits. C# hex literals ignore case, so it is the same
	    /// kind of value as the others.
	    /// </summary>
	    public const int Reset = 0xE928;
	    public const int SendMessage = 0xe948;
        /// <summary>
        /// Profile and ProfileAlt are consecutive, 0xe996 and 0xe997, and differ from the 0xe912
        /// that KeyProfile1 to KeyProfile4 carry.
        /// </summary>
        public const int Profile = 0xe996;
        public const int ProfileAlt = 0xe997;
		/// <summary>
		/// None is 0xe912, the value many actions above also carry.
		/// </summary>
		public const int None = 0xe912;

		/// <summary>
		/// The glyph of a code point as text, e.g. for a label drawn in the icon font.
		/// </summary>
		public static string ToUnicode(int codePoint) => char.ConvertFromUtf32(codePoint);
	}
}
