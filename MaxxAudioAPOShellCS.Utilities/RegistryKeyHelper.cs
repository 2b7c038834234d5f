/*
 * Reads HKEY_LOCAL_MACHINE values at relative paths such as those built by APORegistryPath,
 * returning a caller-given default, or an empty array, instead of failing. Each getter follows the
 * same steps: reject an empty path or entry name, open the subkey read-only, fetch and convert the
 * value, and let a catch-all swallow any exception so the default survives.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace MaxxAudioAPOShellCS.Utilities
{
    public static class RegistryKeyHelper
    {
        public static string GetStringValueFromBinary(string strRegPath, string strEntry, string strDefaultValue = "")
        {
            string strVal = strDefaultValue;

            if (!string.IsNullOrEmpty(strRegPath) && !string.IsNullOrEmpty(strEntry))
            {
                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(strRegPath);
                    if (key != null)
                    {
                        // If the entry is missing, GetValue returns the string default and the
                        // byte[] cast throws. The catch then leaves strVal at the default, and a
                        // value stored in any non-binary form ends the same way. Stored bytes are
                        // decoded as UTF-8.
                        byte[] value = (byte[])key.GetValue(strEntry, strDefaultValue);

                        if (value != null)
                            strVal = System.Text.Encoding.UTF8.GetString(value);
                    }
                }
                catch
                {
                }
            }

            return strVal;
        }

        public static string GetStringValue(string strRegPath, string strEntry, string strDefaultValue = "")
        {
            string strVal = strDefaultValue;

            if (!string.IsNullOrEmpty(strRegPath) && !string.IsNullOrEmpty(strEntry))
            {
                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(strRegPath);
                    if (key != null)
                    {
                        // Any stored kind becomes text through ToString, so a DWORD holding 5
                        // comes back as "5".
                        strVal = key.GetValue(strEntry, strDefaultValue).ToString();
                    }
                }
                catch
                {
                }
            }

            return strVal;
        }

        public static string[] GetMultiStringValue(string strRegPath, string strEntry)
        {
            string[] strVal = new string[0];

            if(!String.IsNullOrEmpty(strRegPath) && !String.IsNullOrEmpty(strEntry))
            {
                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(strRegPath);
                    if( key != null )
                    {
                        object value = key.GetValue(strEntry);
                        if (value != null )
                        {
                            // A value of any other kind fails this cast, and the method returns
                            // the empty array.
                            strVal = (string[])value;
                        }
                    }
                }
                catch
                {
                }
            }

            return strVal;
        }

        public static int GetIntegerValue(string strRegPath, string strEntry, int nDefaultValue = 0)
        {
            int nVal = nDefaultValue;

            if (!String.IsNullOrEmpty(strRegPath) && !String.IsNullOrEmpty(strEntry))
            {
                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(strRegPath);
                    if( key != null)
                    {
                        // Only a value that GetValue returns as an int passes this cast. Text or a
                        // 64-bit value throws and leaves nDefaultValue.
                        nVal = (int)key.GetValue(strEntry, nDefaultValue);
                    }
                }
                catch
                {

                }
            }
            return nVal;
        }
    }
}
