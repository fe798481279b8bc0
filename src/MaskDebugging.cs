using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// THIS CLASS IS FOR DEBUGGING THE SIMULATION MASKING AT RUNTIME
/// IT WILL SHOW YOU EACH MASK SAMPLED WHEN YOUR MOUSE HOVERS OVER THEM
/// AND SHOW YOU THE ACTUAL MASK LOOK UP TEXTURE TO SEE WHATS WRONG
/// </summary>
public class MaskDebugging : MonoBehaviour
{
    public bool m_isEanbled = false;
    /// <summary>
    /// Side length, in pixels, of the area sampled around the mouse.
    /// </summary>
    private int debugMouseDetectSize = 32; // this has to work with all textures we want to view
    public bool m_debugShadowExcludeds = true;

    public Text debugText;
    public Shader m_ForegroundShaderDebug;
    public Shader m_shadowTestShader; // shader to view shadow mask in debug
    public Shader m_regularForegroundShader;

    Texture2D debugTextureLookup;
    Texture2D debugTexture;

    RenderTexture m_debugMaskLookupRenderTexture;
    bool m_debugMaskingReady = false;
    /// <summary>
    /// Initial capacity 16; the list still grows past that if needed.
    /// </summary>
    List<float>m_maskList = new List<float>(16);

    bool m_debugMaskListFirstSend = true;

}
