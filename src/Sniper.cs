/*
 * Parameterless settings for the Custom/Sniper effect, rendered by SniperRenderer before the
 * stack.
 */
using UnityEngine.Rendering.PostProcessing;

[System.Serializable]
[PostProcess(typeof(SniperRenderer), PostProcessEvent.BeforeStack, "Custom/Sniper", true)]
public class Sniper : PostProcessEffectSettings
{
}
