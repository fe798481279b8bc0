/// <summary>
/// Works out where a game visual shows this frame, as the bit set the engine-side instances
/// (AbiInstance, ...) compare against their last one:
/// 16 and 512 are carried from the instance's defaults (no door mask, always placed in 3D);
/// 32 shown in the main view, 64 its scenario is 3D, 128 shown in the pip, 256 shown in the pip
/// as an interior. The default flags also hold the level's "disabled in view" bits, one per camera
/// view, tested against the view being drawn.
/// </summary>
public static class VisualDinamicHelper
{
    /// <summary>
    /// Bit of the main camera's map view (1 &lt;&lt; view index), 0 in a 3D scenario.
    /// </summary>
    public static int s_cameraViewFlag;
    /// <summary>
    /// Bit of the map view the pip camera is drawing, 0 for an interior pip.
    /// </summary>
    public static uint s_pipCameraViewFlag;

    private const uint CARRIED_DEFAULTS = 16u | 512u;

    public static uint GetFlags(CVisualDinamico aVisual, uint aDefaultFlags)
    {
        uint flags = aDefaultFlags & CARRIED_DEFAULTS;
        if (aVisual == null)
        {
            return flags;
        }

        int scenario = (int)aVisual.m_uEscenario;
        bool shown = !aVisual.IsHidden();
        bool is3D = OriginalGame.IsScenario3D(scenario);
        if (is3D)
        {
            flags |= 64u;
        }
        if (shown && OriginalGame.IsScenarioVisibleSafe(scenario) && (aDefaultFlags & (uint)s_cameraViewFlag) == 0)
        {
            flags |= 32u;
        }
        if (shown && scenario >= 0 && scenario < OriginalGame.s_pipScenarioEnabled.Length && OriginalGame.IsPipEnabled(scenario)
            && (aDefaultFlags & s_pipCameraViewFlag) == 0)
        {
            flags |= 128u;
            if (is3D)
            {
                flags |= 256u;
            }
        }
        return flags;
    }
}
