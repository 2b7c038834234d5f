using System.Collections.Generic;
using System.Text;
using Altevex.Infrastructure.Win64.Firmware;
using Altevex.SharedCore.Abstractions;

namespace Altevex.Infrastructure.Win64.WinServices
{
    /// <summary>
    /// Turns a USB HID usage code into the name the current Windows keyboard layout gives that key.
    /// </summary>
    public class UsbHidCodeLocalizer : IUsbHidCodeLocalizer
    {
        // [scan_code, key_code, shift]
        private static List<(int, int, int)> DefaultScanKey = new()
        {
            (0x94, 0x76 /* VK_EXECUTE */, 0),
            (0x1E, 0x02 /* 1 */, 0),
            (0x1F, 0x03 /* 2 */, 0),
            (0x20, 0x04 /* 3 */, 0),
            (0x21, 0x05 /* 4 */, 0),
            (0x22, 0x06 /* 5 */, 0),
            (0x23, 0x07 /* 6 */, 0),
            (0x24, 0x08 /* 7 */, 0),
            (0x25, 0x09 /* 8 */, 0),
            (0x26, 0x0A /* 9 */, 0),
            (0x27, 0x0B /* 0 and right parenthesis */, 0),
            (0x2D, 0x0C /* hyphen and underscore */, 0),
            (0x2E, 0x0D /* equal and plus */, 0),
            (0x89, 0x7D /* VK_OEM_5 (backslash and pipe (International)) */, 0),
            (0x2A, 0x0E /* backspace */, 0),
            (0x2B, 0x0F /* tab */, 0),
            (0x14, 0x10 /* Q */, 0),
            (0x1A, 0x11 /* W */, 0),
            (0x08, 0x12 /* E */, 0),
            (0x15, 0x13 /* R */, 0),
            (0x17, 0x14 /* T */, 0),
            (0x1C, 0x15 /* Y */, 0),
            (0x18, 0x16 /* U */, 0),
            (0x0C, 0x17 /* I */, 0),
            (0x12, 0x18 /* O */, 0),
            (0x13, 0x19 /* P */, 0),
            (0x2F, 0x1A /* bracket (Left) */, 0),
            (0x30, 0x1B /* closed bracket (Right) */, 0),
            (0x31, 0x2B /* backslash and pipe */, 0),
            (0x39, 0x3A /* caps lock */, 0),
            (0x04, 0x1E /* A */, 0),
            (0x16, 0x1F /* S */, 0),
            (0x07, 0x20 /* D */, 0),
            (0x09, 0x21 /* F */, 0),
            (0x0A, 0x22 /* G */, 0),
            (0x0B, 0x23 /* H */, 0),
            (0x0D, 0x24 /* J */, 0),
            (0x0E, 0x25 /* K */, 0),
            (0x0F, 0x26 /* L */, 0),
            (0x33, 0x27 /* semicolon and colon  */, 0),
            (0x34, 0x28 /* apostrophe and double quote */, 0),
            (0x32, 0x2B /* non-US hash and tilde */, 0),
            (0x28, 0x1C /* Enter */, 0),
            (0xE1, 0x2A /* left shift */, 0),
            (0x64, 0x56 /* < (Mapping for Japanese Keyboards) */, 0),
            (0x1D, 0x2C /* Z */, 0),
            (0x1B, 0x2D /* X */, 0),
            (0x06, 0x2E /* C */, 0),
            (0x19, 0x2F /* V */, 0),
            (0x05, 0x30 /* B */, 0),
            (0x11, 0x31 /* N */, 0),
            (0x10, 0x32 /* M */, 0),
            (0x36, 0x33 /* comma and less  */, 0),
            (0x37, 0x34 /* period and greater  */, 0),
            (0x38, 0x35 /* slash and question */, 0),
            (0x87, 0x73 /* VK_OEM_102 (backslash and underscore) */, 0),
            (0xE5, 0x36 /* right shift */, 1),
            (0xE0, 0x1D /* left control */, 0),
            (0xE6, 0x38 /* right alt */, 0x21),
            (0x2C, 0x39 /* space */, 0),
            (0xE6, 0x38 /* alt gr   */, 1),
            (0xE4, 0x1D /* right control   */, 1),
            (0x49, 0x52 /* insert   */, 1),
            (0x4C, 0x53 /* delete   */, 1),
            (0x50, 0x4B /* left   */, 1),
            (0x4A, 0x47 /* home   */, 1),
            (0x4D, 0x4F /* end   */, 1),
            (0x52, 0x48 /* up arrow   */, 1),
            (0x51, 0x50 /* down arrow   */, 1),
            (0x4B, 0x49 /* page up   */, 1),
            (0x4E, 0x51 /* page down   */, 1),
            (0x4F, 0x4D /* arrow right   */, 1),
            (0x53, 0x45 /* num lock   */, 1),
            (0x5F, 0x47 /* keypad 7   */, 0),
            (0x5C, 0x4B /* keypad 4   */, 0),
            (0x59, 0x4F /* keypad 1   */, 0),
            (0x54, 0x35 /* keypad slash   */, 1),
            (0x60, 0x48 /* keypad 8   */, 0),
            (0x5D, 0x4C /* keypad 5   */, 0),
            (0x5A, 0x50 /* keypad 2   */, 0),
            (0x62, 0x52 /* keypad 0   */, 0),
            (0x55, 0x37 /* keypad asterisk   */, 0),
            (0x61, 0x49 /* keypad 9   */, 0),
            (0x5E, 0x4D /* keypad 6   */, 0),
            (0x5B, 0x51 /* keypad 3   */, 0),
            (0x63, 0x53 /* keypad decimal   */, 0),
            (0x56, 0x4A /* keypad minus   */, 0),
            (0x57, 0x4E /* keypad plus   */, 0),
            (0x58, 0x1C /* keypad enter   */, 1),
            (0x29, 0x01 /* escape   */, 0),
            (0x3A, 0x3B, 0), // F1
            (0x3B, 0x3C, 0), // F2
            (0x3C, 0x3D, 0), // F3
            (0x3D, 0x3E, 0), // F4
            (0x3E, 0x3F, 0), // F5
            (0x3F, 0x40, 0), // F6
            (0x40, 0x41, 0), // F7
            (0x41, 0x42, 0), // F8
            (0x42, 0x43, 0), // F9
            (0x43, 0x44, 0), // F10
            (0x44, 0x57, 0), // F11
            (0x45, 0x58, 0), // F12
            (0x46, 0x37 /* print screen   */, 1),
            (0x47, 0x46 /* scroll lock   */, 0),
            (0x48, 0x45 /* pause   */, 0),
            (0x65, 0x5D /* application   */, 1),
            (0x8B, 0x7B /* international 5   */, 0),
            (0x8A, 0x79 /* international 4   */, 0),
            (0x88, 0x70 /* international 2   */, 0),
            (0x91, 0xF1 /* lang 2   */, 0),
            (0x90, 0xF2 /* lang 1   */, 0),
            (0x67, 0x59 /* keypad equal   */, 0),
            (0x68, 0x5D /* F13   */, 0),
            (0x69, 0x5E /* F14   */, 0),
            (0x6A, 0x5F /* F15   */, 0),
            (0x92, 0x78 /* lang 3   */, 0),
            (0x93, 0x77 /* lang 4   */, 0),
            (0xE2, 0x38 /* left alt   */, 0x20),
            (0xE2, 0x38 /* left alt   */, 0),
            (0xE0, 0x1D /* left control   */, 0x20),
            (0xE3, 0x5B /* left windows   */, 1),
            (0xE7, 0x5C /* right windows   */, 1),
            (0x35, 0x29 /* grave accent and tilde   */, 0)
        };

        public string GetLocalizedNameForHidKeyCode(byte hidKeycode)
        {
            uint lParam = 1;

            // Find returns the first match, so for duplicated HID codes such as 0xE6 and 0xE2 the
            // earlier row wins; an unknown code yields (0, 0, 0), so scan code 0.
            var (_, scanCode, shift) = DefaultScanKey.Find(x => x.Item1 == hidKeycode);

            // lParam layout: repeat count 1 in bit 0, scan code in bits 16-23, extended-key flag
            // in bit 24. For example, HID 0x4C (delete) gives 1 | 0x53<<16 | 1<<24 = 0x01530001.
            lParam |= (uint)(scanCode << 16);
            // Scan code 0x36 is right shift; its row has shift 1, but the extended flag is left
            // off for it.
            if (scanCode != 0x36)
            {
                // Only bit 0 of the third field is used, so 0x21 sets the flag and 0x20 does not.
                lParam |= (uint)((shift & 0x01) << 24);
            }

            var sb = new StringBuilder(512);
            // The buffer capacity matches the 512 passed as its size.
            Kernel32.GetKeyNameText((int)lParam, sb, 512);

            return sb.ToString();
        }
    }
}
