/*
 * Sequential subtype codes 0 to 16 that select preset variants in the NX, SHH and chat groups.
 */
namespace MaxxAudioTB_API
{
    public class SubPresets
    {
        public const int SUBTYPE_NX_ON_OFF = 0;
        public const int SUBTYPE_NX_GAME = 1;
        public const int SUBTYPE_NX_MOVIE = 2;
        public const int SUBTYPE_NX_MUSIC = 3;
        public const int SUBTYPE_SHH_ON_OFF = 4;
        public const int SUBTYPE_SHH_LEGACY = 5;
        public const int SUBTYPE_SHH_1 = 6;
        public const int SUBTYPE_SHH_2 = 7;
        public const int SUBTYPE_CHAT_BOOST_ON_OFF = 8;
        public const int SUBTYPE_CHAT_BOOST_1 = 9;
        /// <summary>
        /// The NX MFX subtype (10) sits between the chat boost entries, so the groups do not form
        /// contiguous numeric ranges.
        /// </summary>
        public const int SUBTYPE_NX_MFX = 10;
        public const int SUBTYPE_CHAT_BOOST_2 = 11;
        public const int SUBTYPE_CHAT_BOOST_3 = 12;
        public const int SUBTYPE_CHAT_SIGNATURE_SOUND = 13;
        public const int SUBTYPE_CHAT_CLARITY = 14;
        public const int SUBTYPE_CHAT_LOUD = 15;
        public const int SUBTYPE_CHAT_QUIET = 16;
    }
}
