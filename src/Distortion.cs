/*
 * Settings for a custom post-processing effect listed as Custom/Distortion, rendered by
 * DistortionRenderer before the stack and allowed in the scene view; they hold a magnitude in 0 to
 * 1 (default 1), a down-scale factor in 0 to 4 (default 0) and a debug-view switch.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[System.Serializable]
[PostProcess(typeof(DistortionRenderer), PostProcessEvent.BeforeStack, "Custom/Distortion", true)]
public class Distortion : PostProcessEffectSettings
{
    [Range(0f, 1f), Tooltip("The magnitude in texels of distortion fx.")]
    public FloatParameter Magnitude = new FloatParameter { value = 1 };

    [Range(0, 4), Tooltip("The down-scale factor to apply to the generated texture.")]
    public IntParameter DownScaleFactor = new IntParameter { value = 0 };

    [Tooltip("Displays the Distortion Effects in debug view.")]
    public BoolParameter DebugView = new BoolParameter { value = false };
}
