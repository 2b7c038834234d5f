/*
 * Translates between stored function assignments and the key assignment descriptions in the
 * injected collection. Converting to a description reads the top byte of the function code to pick
 * a category, then searches the collection for the matching entry and returns an
 * UnknownKeyAssignment when none matches; macros are instead built from the assignment's extra
 * argument. The reverse direction only copies the code, adding the macro id for macros.
 */
using System.Linq;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.SimplePresets;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services
{
    /// <summary>
    /// Converts backend function assignments <see cref="FunctionAssignment"/> to frontend descriptions <see cref="IKeyAssignment"/>
    /// </summary>
    public class FunctionAssignmentConverter : IFunctionAssignmentConverter
    {
        /// <summary>
        /// Source of every lookup; each conversion enumerates its All list.
        /// </summary>
        private readonly IKeyAssignmentCollection _keyAssignmentCollection;


        public FunctionAssignmentConverter(IKeyAssignmentCollection assignments)
        {
            _keyAssignmentCollection = assignments;
        }

        /// <inheritdoc/>
        public IKeyAssignment GetClientAssignmentFromFunctionAssignment(FunctionAssignment functionAssignment)
        {
            return ConvertFunctionAssignmentToKeyAssignment(functionAssignment);
        }

        public FunctionAssignment GetFunctionAssignmentFromKeyAssignment(int buttonId, ButtonLayers layer, IKeyAssignment keyAssignment)
        {
            // For a Macro the macro id is stored as the additional argument; every other
            // assignment keeps only its code.
            var keyMacro = keyAssignment as Macro;
            if (keyMacro != null)
                return new FunctionAssignment(buttonId, layer, new AssignmentFunction(keyAssignment.Code, keyMacro.MacroId.ToString()));

            return new FunctionAssignment(buttonId, layer, new AssignmentFunction(keyAssignment.Code));

        }


        #region helpers
        /// <summary>
        /// Gets the <paramref name="functionAssignment"></paramref> that represents an assignment corresponding to a key in the key assignments
        /// </summary>
        /// <param name="functionAssignment"></param>
        /// <returns></returns>
        private IKeyAssignment ConvertFunctionAssignmentToKeyAssignment(FunctionAssignment functionAssignment)
        {
            var functionCode = functionAssignment.Function.FunctionCode;
            IKeyAssignment client;

            // Must be checked before the plain shortcut test, because every code it accepts also
            // has top byte 6 and would otherwise be compared as a shortcut.
            if (CodeRepresentsKeyboardKeyMaskedAsShortcut(functionCode))
            {
                //keyboard function are formatted same as shortcuts...
                client = _keyAssignmentCollection.All.SingleOrDefault(x =>
                                x.Type == Altevex.SharedCore.Entities.KeyAssignment.KeyAssignmentType.Function
                                && x is KeyboardFunction
                                && x.Code == KeyboardKeyShortCutToSimpleKeyAssignment(functionCode));

                return client ?? new UnknownKeyAssignment();
            }

            if (CodeRepresentsShortcut(functionCode))
            {
                // Matches on the upper three bytes only, so the lowest byte of the stored code
                // does not affect which shortcut is found.
                var test = _keyAssignmentCollection.All.Where(x => x.Type == Altevex.SharedCore.Entities.KeyAssignment.KeyAssignmentType.Shortcut)
                                                       .Where(sc =>sc is Shortcut ? ShortcutCodesRepresentSameShortcut(((Shortcut)sc).Code, functionCode) : false)
                                                       .SingleOrDefault();

                return test ?? new UnknownKeyAssignment();
            }

            if (CodeRepresentsSoftwareFunction(functionCode))
            {
                client = _keyAssignmentCollection.All.SingleOrDefault(x =>
                x.Type == Altevex.SharedCore.Entities.KeyAssignment.KeyAssignmentType.SoftwareFunction
                && x is SoftwareFunction
                && ((SoftwareFunction)x).Code == functionCode);

                return client ?? new UnknownKeyAssignment();
            }
            
            if(CodeRepresentsMacro(functionCode))
            {
                // Only the text after the last '/' is kept, e.g. "a/b/name" becomes "name"; a null
                // argument makes Split throw.
                string macroName = functionAssignment.Function.AdditionalFunctionArgument;
                macroName = macroName.Split('/').ToList().Last();
                return new Macro { FunctionName = macroName};
            }

            // Codes in no recognised category fall through to an exact code match against the
            // simple presets.
            client = _keyAssignmentCollection.All.SingleOrDefault(x =>
                                 x.Type == Altevex.SharedCore.Entities.KeyAssignment.KeyAssignmentType.Function
                                 && x is ISimplePreset
                                 && ((ISimplePreset)x).Code == functionCode);

            return client ?? new UnknownKeyAssignment();

        }

        /// <summary>
        /// Considers two keys to be equal is modifiers (first 3 most significiant bytes are equal)
        /// </summary>
        /// <param name="code1">The left key</param>
        /// <param name="code2">The right key</param>
        /// <returns>If the keys are the same or not</returns>
        private bool ShortcutCodesRepresentSameShortcut(int code1, int code2)
        {
            // The mask keeps bits 8 to 31, e.g. 0x06010400 and 0x060104FF match while 0x06020400
            // does not.
            return (code1 & 0xFFFFFF00) == (code2 & 0xFFFFFF00); ;
        }

        private bool CodeRepresentsKeyboardKeyMaskedAsShortcut(int shortcutCode)
        {
            if (!CodeRepresentsShortcut(shortcutCode))
            {
                return false;
            }
            // A shortcut whose second byte is zero is treated as a plain keyboard key, e.g.
            // 0x06002A00 passes while 0x06012A00 does not.
            return (shortcutCode & 0x00FF0000) >> 16 == 0;
        }

        private bool CodeRepresentsShortcut(int keyAssignmentCode)
        {
            int functionTypeMask = 0xFF;
            // The shift binds tighter than &, so this reads the top byte; the mask also removes
            // the sign bits that a negative code would shift in.
            return (keyAssignmentCode >> 24 & functionTypeMask) == 6;
        }

        private bool CodeRepresentsSoftwareFunction(int keyAssignmentCode)
        {
            return (keyAssignmentCode >> 24 & 0xFF) == 11; //0xFF is 8 bits,  11 is the second part of the software function identifier (see command in ABI)
        }

        private bool CodeRepresentsMacro(int keyAssignmentCode)
        {
            return (keyAssignmentCode >> 24 & 0xFF) == 7; //0xFF is 8 bits,  7 is the second part of the macro identifier (see command in ABI)
        }

        private int KeyboardKeyShortCutToSimpleKeyAssignment(int shortcutCode)
        {
            // Takes the key from bits 8 to 15, e.g. 0x2A from 0x06002A00, and rebuilds it as a
            // keyboard-keys preset code so it can be compared with KeyboardFunction codes.
            return SimplePreset.CreateKeyCodeSequence((int)EasySwitchKeyGroupId.KeyboardKeys, (byte)((shortcutCode & 0xFF00) >> 8));
        }

        #endregion

    }

}
