namespace MaxxAudioAPOShellCS.Common
{
    /// <summary>
    /// The audio processing effect types whose settings APORegistryPath maps to registry keys:
    /// the main render family (GFX, dock, B/C and app variants), the volume, voice and speech
    /// capture effects, the external type, and the TB render/capture connections. Members have
    /// implicit values in declaration order; callers only compare them.
    /// </summary>
    public enum EAPOType
    {
        APO_MA_RENDER_GFX,
        APO_MA_RENDER_DOCK_A,
        APO_MA_RENDER_DOCK_B,
        APO_MA_RENDER_DOCK_C,
        APO_MA_RENDER_B,
        APO_MA_RENDER_C,
        APO_MA_RENDER_APP_A,
        APO_MA_RENDER_APP_B,
        APO_MA_RENDER_APP_C,
        APO_VSD_RENDER_GFX,
        APO_MV_CAPTURE_LFX,
        APO_MV_CAPTURE_TYPE_B,
        APO_MS_CAPTURE_LFX,
        APO_MV_CAPTURE_DOCK_A,
        APO_MV_CAPTURE_DOCK_B,
        APO_MV_CAPTURE_PSS,
        APO_MV_CAPTURE_PSS2,
        APO_MA_RENDER_TB_A,
        APO_MA_RENDER_TB_B,
        APO_MA_RENDER_TB_C,
        APO_MA_CAPTURE_TB_A,
        APO_EXTERNAL
    }
}
