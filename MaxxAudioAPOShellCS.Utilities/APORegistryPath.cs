/*
 * Maps each EAPOType to relative registry subkey paths in three forms: the type's root key, its
 * Endpoints child, and either its General child or a numbered Stream child. No path names a hive;
 * the RegistryKeyHelper getters open such paths under HKEY_LOCAL_MACHINE. The three methods repeat
 * the same type-to-folder table in three separate switches, so a type added to one must be added
 * to every switch to stay consistent. A type with no case yields an empty string. The
 * RegistryKeyHelper getters treat that as no path and return their defaults without touching the
 * registry.
 */
using MaxxAudioAPOShellCS.Common;

namespace MaxxAudioAPOShellCS.Utilities
{
    /// <summary>
    /// Holds no state: every result depends only on the arguments, so repeated calls with the same
    /// type and index give the same string.
    /// </summary>
    public static class APORegistryPath
    {
        // Path of the registry position for the settings on root.
        public static string GetRegistryPath_Root(EAPOType nAPOType)
        {
            // Stays empty for any EAPOType value without a case below, including integers cast to
            // the enum that match no named member.
            string strPath = "";

            // Each case sets one fixed string and breaks. Stacked labels are the only way two
            // types share a path.
            switch (nAPOType)
            {
                // APO_MA_RENDER_GFX and APO_EXTERNAL share one label set, so both types resolve to
                // the same root key. Settings written for one are read back by the other, and
                // editing this string moves both.
                case EAPOType.APO_MA_RENDER_GFX:
                case EAPOType.APO_EXTERNAL:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio";
                    break;
                case EAPOType.APO_MA_RENDER_DOCK_A:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockA";
                    break;
                case EAPOType.APO_MA_RENDER_DOCK_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockB";
                    break;
                case EAPOType.APO_MA_RENDER_DOCK_C:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockC";
                    break;
                case EAPOType.APO_MA_RENDER_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_B";
                    break;
                case EAPOType.APO_MA_RENDER_C:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_C";
                    break;
                case EAPOType.APO_MA_RENDER_APP_A:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_A";
                    break;
                case EAPOType.APO_MA_RENDER_APP_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_B";
                    break;
                case EAPOType.APO_MA_RENDER_APP_C:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_C";
                    break;
                case EAPOType.APO_VSD_RENDER_GFX:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVolumeSD";
                    break;
                case EAPOType.APO_MV_CAPTURE_LFX:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice";
                    break;
                case EAPOType.APO_MV_CAPTURE_TYPE_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_B";
                    break;
                case EAPOType.APO_MS_CAPTURE_LFX:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxSpeech";
                    break;
                case EAPOType.APO_MV_CAPTURE_DOCK_A:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_Dock_A";
                    break;
                case EAPOType.APO_MV_CAPTURE_DOCK_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_Dock_B";
                    break;
                case EAPOType.APO_MV_CAPTURE_PSS:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_PSS";
                    break;
                case EAPOType.APO_MV_CAPTURE_PSS2:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_PSS2";
                    break;
                // From here to the end of the switch, the four TB types sit under a separate
                // top-level folder under SOFTWARE. Some of their child names match children used
                // above, such as the _B and _C render keys, but the different parent keeps those
                // keys apart.
                case EAPOType.APO_MA_RENDER_TB_A:
                    strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_A";
                    break;
                case EAPOType.APO_MA_RENDER_TB_B:
                    strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_B";
                    break;
                case EAPOType.APO_MA_RENDER_TB_C:
                    strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_C";
                    break;
                case EAPOType.APO_MA_CAPTURE_TB_A:
                    strPath = "SOFTWARE\\Waves Audio TB\\MaxxVoice_A";
                    break;
            }

            // An empty string is the only signal that the type had no case. No exception is thrown
            // for an unknown type.
            return strPath;
        }

        // Path of the registry position for the endpoint settings.
        public static string GetRegistryPath_Stream(EAPOType nAPOType)
        {
            // Same as the root path plus an Endpoints child. This holds for every case below, so a
            // path edited in GetRegistryPath_Root needs the same edit here. For example,
            // APO_MA_RENDER_DOCK_B gives its root path followed by \Endpoints.
            string strPath = "";

            // Uses the same labels as the root switch, so a type has an Endpoints path exactly
            // when it has a root path.
            switch (nAPOType)
            {
                // This shared label pair mirrors the root table, so APO_MA_RENDER_GFX and
                // APO_EXTERNAL also share one Endpoints key.
                case EAPOType.APO_MA_RENDER_GFX:
                case EAPOType.APO_EXTERNAL:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_DOCK_A:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockA\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_DOCK_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockB\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_DOCK_C:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockC\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_B\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_C:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_C\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_APP_A:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_A\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_APP_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_B\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_APP_C:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_C\\Endpoints";
                    break;
                case EAPOType.APO_VSD_RENDER_GFX:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVolumeSD\\Endpoints";
                    break;
                case EAPOType.APO_MV_CAPTURE_LFX:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice\\Endpoints";
                    break;
                case EAPOType.APO_MV_CAPTURE_TYPE_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_B\\Endpoints";
                    break;
                case EAPOType.APO_MS_CAPTURE_LFX:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxSpeech\\Endpoints";
                    break;
                case EAPOType.APO_MV_CAPTURE_DOCK_A:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_Dock_A\\Endpoints";
                    break;
                case EAPOType.APO_MV_CAPTURE_DOCK_B:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_Dock_B\\Endpoints";
                    break;
                case EAPOType.APO_MV_CAPTURE_PSS:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_PSS\\Endpoints";
                    break;
                case EAPOType.APO_MV_CAPTURE_PSS2:
                    strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_PSS2\\Endpoints";
                    break;
                // The TB types keep their separate parent folder in this table too, so their
                // Endpoints keys never collide with the similarly named keys above.
                case EAPOType.APO_MA_RENDER_TB_A:
                    strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_A\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_TB_B:
                    strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_B\\Endpoints";
                    break;
                case EAPOType.APO_MA_RENDER_TB_C:
                    strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_C\\Endpoints";
                    break;
                case EAPOType.APO_MA_CAPTURE_TB_A:
                    strPath = "SOFTWARE\\Waves Audio TB\\MaxxVoice_A\\Endpoints";
                    break;
            }

            // Empty when the type has no case, exactly as in GetRegistryPath_Root.
            return strPath;
        }

        // Path of registry position for the active checkbox.
        public static string GetRegistryPath_Active(EAPOType nAPOType, int nStreamIndex)
        {
            // Stays empty for an unknown type, whichever branch below runs.
            string strPath = "";

            // Index 0 selects the type's General child. Any other value, negative included,
            // selects a child named Stream followed by the index, so no call ever produces a
            // Stream0 key. For example, APO_MV_CAPTURE_LFX with index 3 gives its root path plus
            // \Stream3, and with index 0 its root path plus \General.
            if (nStreamIndex == 0)
                switch (nAPOType)
                {
                    // Case order differs a little from the other two methods: APO_MS_CAPTURE_LFX
                    // follows the dock capture types here. This has no effect on the result
                    // because each label maps to exactly one string.
                    case EAPOType.APO_MA_RENDER_GFX:
                    case EAPOType.APO_EXTERNAL:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_DOCK_A:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockA\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_DOCK_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockB\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_DOCK_C:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockC\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_B\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_C:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_C\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_APP_A:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_A\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_APP_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_B\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_APP_C:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_C\\General";
                        break;
                    case EAPOType.APO_VSD_RENDER_GFX:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVolumeSD\\General";
                        break;
                    case EAPOType.APO_MV_CAPTURE_LFX:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice\\General";
                        break;
                    case EAPOType.APO_MV_CAPTURE_TYPE_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_B\\General";
                        break;
                    case EAPOType.APO_MV_CAPTURE_DOCK_A:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_Dock_A\\General";
                        break;
                    case EAPOType.APO_MV_CAPTURE_DOCK_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_Dock_B\\General";
                        break;
                    case EAPOType.APO_MS_CAPTURE_LFX:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxSpeech\\General";
                        break;
                    case EAPOType.APO_MV_CAPTURE_PSS:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_PSS\\General";
                        break;
                    case EAPOType.APO_MV_CAPTURE_PSS2:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_PSS2\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_TB_A:
                        strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_A\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_TB_B:
                        strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_B\\General";
                        break;
                    case EAPOType.APO_MA_RENDER_TB_C:
                        strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_C\\General";
                        break;
                    case EAPOType.APO_MA_CAPTURE_TB_A:
                        strPath = "SOFTWARE\\Waves Audio TB\\MaxxVoice_A\\General";
                        break;
                }
            else
                switch (nAPOType)
                {
                    // Covers the same labels as the index-0 switch, so a type has either both a
                    // General path and Stream paths or neither.
                    case EAPOType.APO_MA_RENDER_GFX:
                    case EAPOType.APO_EXTERNAL:
                        // The index is appended with int.ToString(), so a non-negative value
                        // becomes plain decimal digits, for example 12 gives Stream12. Each index
                        // gets its own sibling key beside General.
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_DOCK_A:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockA\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_DOCK_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockB\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_DOCK_C:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_DockC\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_B\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_C:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_C\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_APP_A:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_A\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_APP_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_B\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_APP_C:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxAudio_APP_C\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_VSD_RENDER_GFX:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVolumeSD\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MV_CAPTURE_LFX:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MV_CAPTURE_TYPE_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_B\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MS_CAPTURE_LFX:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxSpeech\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MV_CAPTURE_DOCK_A:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_Dock_A\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MV_CAPTURE_DOCK_B:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_Dock_B\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MV_CAPTURE_PSS:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_PSS\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MV_CAPTURE_PSS2:
                        strPath = "SOFTWARE\\Waves Audio\\MaxxVoice_PSS2\\Stream" + nStreamIndex.ToString();
                        break;
                    // The TB types use their separate parent folder for the Stream keys as well,
                    // matching the root and Endpoints tables.
                    case EAPOType.APO_MA_RENDER_TB_A:
                        strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_A\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_TB_B:
                        strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_B\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_RENDER_TB_C:
                        strPath = "SOFTWARE\\Waves Audio TB\\MaxxAudio_C\\Stream" + nStreamIndex.ToString();
                        break;
                    case EAPOType.APO_MA_CAPTURE_TB_A:
                        strPath = "SOFTWARE\\Waves Audio TB\\MaxxVoice_A\\Stream" + nStreamIndex.ToString();
                        break;
                }
            // The result is empty only when the type had no case in whichever switch ran; the
            // index never affects that.
            return strPath;
        }
    }
}
