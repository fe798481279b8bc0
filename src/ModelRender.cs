/*
 * Controls how one model is drawn through the Renderer found in its children: it picks a mask
 * shader from outline, alpha-blend and 3D-camera flags, and keeps one MaterialPropertyBlock of
 * shadow strength, outline and mask values. Setters record flags or write block values. Update,
 * while the model is visible, animates the fade and the outline. Then, on this instance's
 * one-in-eight frame, it refreshes the mask list, swaps shaders and pushes the block to the
 * renderer. Init, run from Awake, must come before any setter that uses the block or the renderer.
 */
using UnityEngine;

public class ModelRender : MonoBehaviour, OutlineRenderObject
{
	/// <summary>
	/// Holds up to 16 mask values, m_count of them in use, sent as _MaskArray and _MaskArrayLength,
	/// together with the view they were computed for.
	/// </summary>
	public class MaskList
	{
		public const int MASK_LIST_SIZE = 16;

		public const int INVALID_CAMERA = 1000000000;

		public float[] m_masks = new float[16];

		public CVisorMundo m_view;

		public int m_count;

		public TVector3 m_oldPos;

		public float m_oldHeight;

		public int m_oldCamera;

		/// <summary>
		/// Copies only the count and the first m_count values, not m_view; a source count above 16
		/// would run past the array.
		/// </summary>
		public void CopyFrom(MaskList aSrc)
		{
			m_count = aSrc.m_count;
			for (int i = 0; i < m_count; i++)
			{
				m_masks[i] = aSrc.m_masks[i];
			}
		}

		public void Invalidate()
		{
			m_count = 0;
			m_oldCamera = 1000000000;
		}
	}

	[System.Serializable]
	public struct PreGeneratedMaskListArray
	{
		public float[] m_array;
	}

	[System.Serializable]
	public class PreGeneratedMaskList
	{
		public string m_bichoName;

		public int m_scenario;

		public int m_longestListIndex;

		public PreGeneratedMaskListArray[] m_lists;
	}

	/// <summary>
	/// Each finished Init takes the next value, and the low three bits of that value pick which of
	/// eight loop indices the instance refreshes on.
	/// </summary>
	private static int s_instanceIndex;

	private int m_myInstanceIndex;

	private bool m_alphaBlendFlag;

	private bool m_lastAlphaBlendFlag;

	private bool m_useFlagOutlineShader;

	private OutlineType m_outlineType;

	private bool m_outLineFlag;

	private bool m_lastOutlineFlag;

	private bool m_shadersDirty;

	/// <summary>
	/// A negative value means the outline animation is paused; otherwise it is a phase in [0, 1)
	/// sent as _OutlineLerp.
	/// </summary>
	private float m_outlineTimer;

	private const float OUTLINE_SIZE = 0.02f;

	private Renderer m_renderer;

	private MaterialPropertyBlock m_properties;

	private bool m_propertiesDirty;

	private MaskList m_maskList;

	private PreGeneratedMaskList m_preGeneratedMaskList;

	private bool m_maskRefreshPending;

	private float m_shadowStrengthPrev;

	private float m_shadowStrength;

	private ShadowFade m_shadowFadeState;

	private Texture m_lastLookupTextureSet;

	private bool m_cameraIs3D;

	public bool m_disableShadowCasting;

	private bool m_dontUpdateShaders;

	public int m_defaultLayer;

	public int m_overrideLayer = -1;

	private Color m_outlineColor;

	/// <summary>
	/// Main loop index on which m_overrideMaskListInstance's list is copied instead of asking the
	/// view.
	/// </summary>
	public uint m_overrideMaskListUpdate;

	public ModelRender m_overrideMaskListInstance;

	public AbiInstance m_abiInstance;

	public CVisualDinamico m_visualDinamico;

	public CControladorAnimacion3d m_anim3D;

	public bool isVisible { get; set; }

	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// Setup runs only while m_renderer is null; without a child Renderer, every call repeats it
	/// and takes a new instance index.
	/// </summary>
	public void Init()
	{
		if (!(m_renderer != null))
		{
			InitialiseShaders();
			InitialisePropertyBlock();
			m_alphaBlendFlag = (m_lastAlphaBlendFlag = false);
			m_outLineFlag = (m_lastOutlineFlag = false);
			m_outlineTimer = 0f;
			if (m_defaultLayer == 0)
			{
				m_defaultLayer = World.layerMaskModel;
			}
			m_shadowFadeState = ShadowFade.NONE;
			m_shadowStrengthPrev = (m_shadowStrength = 1f);
			m_myInstanceIndex = s_instanceIndex++;
		}
	}

	/// <summary>
	/// Edits the shared materials, so every renderer using those assets gets the base mask shader;
	/// shaders whose name starts with Custom/ModelMaskRenderTexture are kept.
	/// </summary>
	private void InitialiseShaders()
	{
		m_renderer = GetComponentInChildren<Renderer>();
		if (!(m_renderer != null))
		{
			return;
		}
		Shader maskShader = World.Instance().m_maskShader;
		bool changed = false;
		Material[] sharedMaterials = m_renderer.sharedMaterials;
		for (int i = 0; i < sharedMaterials.Length; i++)
		{
			if (!(sharedMaterials[i] == null) && !sharedMaterials[i].shader.name.StartsWith("Custom/ModelMaskRenderTexture"))
			{
				changed = true;
				sharedMaterials[i].shader = maskShader;
			}
		}
		if (changed)
		{
			m_renderer.sharedMaterials = sharedMaterials;
		}
	}

	/// <summary>
	/// Returns false when there is no renderer or SetShaders has locked shaders, which leaves
	/// m_shadersDirty set in Update; otherwise it returns true even if nothing changed.
	/// </summary>
	private bool UpdateShaders()
	{
		if (m_renderer == null)
		{
			return false;
		}
		if (m_dontUpdateShaders)
		{
			return false;
		}
		// Outline takes precedence over alpha blend. The camera mode only matters for a non-flat
		// outline, which uses the plain outline shader in 2D and the interior one with a 3D
		// camera.
		Shader shader = ((!m_cameraIs3D) ? ((!m_outLineFlag) ? (m_alphaBlendFlag ? World.Instance().m_maskAlphaBlendShader : World.Instance().m_maskShader) : (m_useFlagOutlineShader ? World.Instance().m_maskOutlineFlatShader : World.Instance().m_maskOutlineShader)) : ((!m_outLineFlag) ? (m_alphaBlendFlag ? World.Instance().m_maskAlphaBlendShader : World.Instance().m_maskShader) : (m_useFlagOutlineShader ? World.Instance().m_maskOutlineFlatShader : World.Instance().m_maskOutlineInteriorShader)));
		Shader maskAlphaBlendNoZShader = World.Instance().m_maskAlphaBlendNoZShader;
		bool changed = false;
		// Renderer.materials gives this renderer its own material copies, so only this model
		// changes; materials on the no-Z alpha-blend shader are left alone.
		Material[] materials = m_renderer.materials;
		for (int i = 0; i < materials.Length; i++)
		{
			if (!(materials[i] == null) && !(materials[i].shader == shader) && !(materials[i].shader == maskAlphaBlendNoZShader))
			{
				changed = true;
				materials[i].shader = shader;
			}
		}
		if (changed)
		{
			m_renderer.materials = materials;
			m_maskList.Invalidate();
		}
		return true;
	}

	/// <summary>
	/// A non-null shader goes on every material and locks out flag-driven selection; null unlocks
	/// it and reapplies that selection at once.
	/// </summary>
	public void SetShaders(Shader aShader)
	{
		if (aShader != null)
		{
			SetDontUpdateShaders(true);
			Material[] materials = m_renderer.materials;
			for (int i = 0; i < materials.Length; i++)
			{
				if (materials[i] != null)
				{
					materials[i].shader = aShader;
				}
			}
			m_renderer.materials = materials;
			m_maskList.Invalidate();
		}
		else
		{
			SetDontUpdateShaders(false);
			UpdateShaders();
		}
	}

	/// <summary>
	/// An outline scale of 0 hides any outline until a setter sizes it. A fresh list has no view
	/// yet, so UpdateMaskListProperties only empties it here.
	/// </summary>
	private void InitialisePropertyBlock()
	{
		m_properties = new MaterialPropertyBlock();
		m_properties.SetFloat("_ShadowStrength", 1f);
		m_properties.SetFloat("_OutlineScale", 0f);
		m_properties.SetColor("_OutlineColor1", Color.white);
		m_properties.SetColor("_OutlineColor2", Color.white);
		RenderTexture screenRenderTexture = MapCamera.screenRenderTexture;
		m_properties.SetTexture("_MaskTex", screenRenderTexture);
		if (m_maskList == null)
		{
			m_maskList = new MaskList();
		}
		UpdateMaskListProperties();
		m_propertiesDirty = true;
	}

	public MaterialPropertyBlock GetProperties()
	{
		return m_properties;
	}

	private void Update()
	{
		if (!isVisible)
		{
			return;
		}
		if (m_shadowFadeState != 0)
		{
			UpdateShadowFade();
		}
		if (m_outLineFlag)
		{
			UpdateOutline();
		}
		if (m_alphaBlendFlag != m_lastAlphaBlendFlag)
		{
			m_lastAlphaBlendFlag = m_alphaBlendFlag;
			m_shadersDirty = true;
		}
		if (m_outLineFlag != m_lastOutlineFlag)
		{
			m_lastOutlineFlag = m_outLineFlag;
			m_shadersDirty = true;
		}
		m_maskRefreshPending = true;
		// Instance index 13 gives 13 & 7 = 5, so it refreshes at loop indices 5, 13, 21 and so on;
		// a view invalidation makes every visible instance refresh.
		bool refreshThisFrame = (OriginalGame.s_mainLoopUpdateIndex & 7) == (m_myInstanceIndex & 7) || OriginalGame.HasViewBeenInvalidated();
		if (m_cameraIs3D)
		{
			if (m_maskList != null && m_maskList.m_count != 0)
			{
				m_maskList.Invalidate();
				m_propertiesDirty = true;
			}
		}
		else if (refreshThisFrame && Globals.g_pJuego != null)
		{
			RefreshMaskList(Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo());
		}
		// On other frames, shader swaps and block pushes wait, so fade and outline values reach
		// the renderer on the next refresh frame.
		if (!refreshThisFrame)
		{
			return;
		}
		if (m_shadersDirty && UpdateShaders())
		{
			m_shadersDirty = false;
			m_propertiesDirty = true;
		}
		if (m_propertiesDirty)
		{
			m_renderer.SetPropertyBlock(m_properties);
			m_propertiesDirty = false;
		}
	}

	/// <summary>
	/// IN rises at 1 per second up to 1, and any other state falls at 0.5 per second down to 0, so
	/// a full fade out takes 2 s and a full fade in takes 1 s. The block is only dirtied while the
	/// value still changes.
	/// </summary>
	public void UpdateShadowFade()
	{
		if (m_shadowFadeState == ShadowFade.IN)
		{
			m_shadowStrength = Mathf.Min(m_shadowStrength + Time.deltaTime * 1f, 1f);
		}
		else
		{
			m_shadowStrength = Mathf.Max(m_shadowStrength - Time.deltaTime * 0.5f, 0f);
		}
		if (m_shadowStrength != m_shadowStrengthPrev)
		{
			m_shadowStrengthPrev = m_shadowStrength;
			m_properties.SetFloat("_ShadowStrength", m_shadowStrength);
			m_propertiesDirty = true;
		}
	}

	/// <summary>
	/// The phase grows at 2 per second and wraps, giving one cycle per half second: 0.99 plus a
	/// 0.02 s frame gives 1.03, which wraps to 0.03.
	/// </summary>
	public void UpdateOutline()
	{
		if (m_outlineTimer >= 0f)
		{
			float lerpSpeed = 2f;
			m_outlineTimer += Time.deltaTime * lerpSpeed;
			if (m_outlineTimer >= 1f)
			{
				m_outlineTimer -= 1f;
			}
			m_properties.SetFloat("_OutlineLerp", m_outlineTimer);
			m_propertiesDirty = true;
		}
	}

	/// <summary>
	/// The count and array are written only when the view's camera has a lookup texture, and that
	/// texture is rebound only when it changes. Without a renderer, a view or a texture, the list
	/// is emptied instead.
	/// </summary>
	public void UpdateMaskListProperties()
	{
		if (m_renderer != null && m_maskList.m_view != null)
		{
			Texture maskLookupTexture = MapManager.Instance().GetMaskLookupTexture((int)m_maskList.m_view.GetCamara().GetNumCamara());
			if (maskLookupTexture != null)
			{
				m_properties.SetInt("_MaskArrayLength", m_maskList.m_count);
				m_properties.SetFloatArray("_MaskArray", m_maskList.m_masks);
				if (m_lastLookupTextureSet != maskLookupTexture)
				{
					m_lastLookupTextureSet = maskLookupTexture;
					m_properties.SetTexture("_LookupTex", maskLookupTexture);
				}
				m_propertiesDirty = true;
			}
			else
			{
				m_maskList.Invalidate();
			}
		}
		else
		{
			m_maskList.Invalidate();
		}
	}

	public MaskList GetMaskList()
	{
		return m_maskList;
	}

	public void SetMaskList(MaskList aMaskList)
	{
		if (m_maskList == null)
		{
			m_maskList = new MaskList();
		}
		m_maskList.CopyFrom(aMaskList);
	}

	public void SetCameraIs3D(bool aSetting)
	{
		m_cameraIs3D = aSetting;
	}

	/// <summary>
	/// Only drives the _ShadowStrength fade: true fades it out and false fades it in; the shadow
	/// casting mode is untouched.
	/// </summary>
	public void SetDisableShadowCastingWithFade(bool aSetting)
	{
		m_shadowFadeState = ((!aSetting) ? ShadowFade.IN : ShadowFade.OUT);
	}

	/// <summary>
	/// Shadow casting changes at once, while the flat outline flag only counts the next time
	/// UpdateShaders picks a shader.
	/// </summary>
	public void SetDisableShadowCasting(bool aSetting, bool aUseFlatOutlineShaderFlag)
	{
		m_disableShadowCasting = aSetting;
		m_useFlagOutlineShader = aUseFlatOutlineShaderFlag;
		m_renderer.shadowCastingMode = ((!aSetting) ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off);
	}

	public void SetDontUpdateShaders(bool aSetting)
	{
		m_dontUpdateShaders = aSetting;
	}

	public void SetMoveToDepthLayer(bool aSetting)
	{
		SetOverriderLayer(aSetting ? World.layerMaskDepthTest : (-1));
	}

	public void SetOverriderLayer(int aLayer)
	{
		m_overrideLayer = aLayer;
		base.gameObject.layer = ((m_overrideLayer >= 0) ? m_overrideLayer : m_defaultLayer);
	}

	public void SetDefaultLayer(int aDefaultLayer)
	{
		m_defaultLayer = aDefaultLayer;
		base.gameObject.layer = ((m_overrideLayer >= 0) ? m_overrideLayer : m_defaultLayer);
	}

	/// <summary>
	/// Alpha is written only when the blend state flips. The block is not dirtied here: the flag
	/// change makes Update swap shaders, and a successful swap dirties the block.
	/// </summary>
	public void SetAlphaBlended(bool aState, float aAlpha)
	{
		if (aState != m_alphaBlendFlag)
		{
			if (aState)
			{
				m_alphaBlendFlag = true;
				m_properties.SetColor("_Color", new Color(1f, 1f, 1f, aAlpha));
			}
			else
			{
				m_alphaBlendFlag = false;
				m_properties.SetColor("_Color", Color.white);
			}
		}
	}

	/// <summary>
	/// Any type other than NONE enables the outline, but with the phase paused and the scale at
	/// zero it stays hidden until a gradient or strength is set.
	/// </summary>
	public void SetOutline(OutlineType aSetting)
	{
		m_outLineFlag = aSetting != OutlineType.NONE;
		m_outlineType = aSetting;
		m_outlineTimer = -1f;
		m_properties.SetFloat("_OutlineScale", 0f);
	}

	/// <summary>
	/// Height/64 ramps up to full at 64, holds there, then above 1.9 fades to zero at 128: 32 gives
	/// 0.5, 100 gives 1, and 124 gives (2 − 1.9375) × 10 = 0.625. This factor scales both the
	/// outline size and the colour alpha.
	/// </summary>
	public void SetOutlineGradient(int aHeight)
	{
		m_outlineTimer = Mathf.Max(m_outlineTimer, 0f);
		m_propertiesDirty = true;
		float scale = aHeight / 64f;
		if (scale > 1.9f)
		{
			scale = (2f - Mathf.Min(scale, 2f)) * 10f;
		}
		else if (scale > 1f)
		{
			scale = 1f;
		}
		m_properties.SetFloat("_OutlineScale", 0.015f * scale);
		scale *= OriginalGameOptions.OutlineAlpha;
		m_properties.SetColor("_OutlineColor1", new Color(1f, 1f, 0f, scale));
		m_properties.SetColor("_OutlineColor2", new Color(1f, 0.5f, 0f, scale));
	}

	/// <summary>
	/// The scale is 0.015 × aStrength. The colours are reset to full option alpha only when
	/// aStrength is above 0.5; otherwise they are left as they were.
	/// </summary>
	public void SetOutlineStrength(float aStrength)
	{
		m_propertiesDirty = true;
		m_properties.SetFloat("_OutlineScale", 0.02f * aStrength * 0.75f);
		if (aStrength > 0.5f)
		{
			float a = 1f * OriginalGameOptions.OutlineAlpha;
			m_outlineColor.a = a;
			m_properties.SetColor("_OutlineColor1", m_outlineColor);
			m_properties.SetColor("_OutlineColor2", m_outlineColor);
		}
	}

	/// <summary>
	/// Each channel is doubled, so 0.5 becomes 1.0.
	/// </summary>
	public void SetOutlineColor(float aR, float aG, float aB)
	{
		m_propertiesDirty = true;
		m_outlineColor.r = aR * 2f;
		m_outlineColor.g = aG * 2f;
		m_outlineColor.b = aB * 2f;
		m_outlineColor.a = 1f * OriginalGameOptions.OutlineAlpha;
		m_properties.SetColor("_OutlineColor1", m_outlineColor);
		m_properties.SetColor("_OutlineColor2", m_outlineColor);
	}

	public void RefreshMaskList(CVisorMundo pVisor)
	{
		if (pVisor == null || (!m_renderer.isVisible && !PipRenderTarget.isLocked))
		{
			return;
		}
		// The view's own list is rebuilt at most once per main loop index, by whichever instance
		// arrives first.
		if (pVisor.m_viewMaskLastUpdate != OriginalGame.s_mainLoopUpdateIndex)
		{
			pVisor.RefreshViewMaskList();
		}
		// On the override index, the other instance's values, count and view are copied. The block
		// is updated only if something differed or the view was invalidated.
		if (m_overrideMaskListUpdate == OriginalGame.s_mainLoopUpdateIndex && m_overrideMaskListInstance != null)
		{
			MaskList maskList = m_overrideMaskListInstance.GetMaskList();
			bool changed = maskList.m_count != m_maskList.m_count;
			for (int i = 0; i < maskList.m_count; i++)
			{
				if (m_maskList.m_masks[i] != maskList.m_masks[i])
				{
					changed = true;
					m_maskList.m_masks[i] = maskList.m_masks[i];
				}
			}
			m_maskList.m_count = maskList.m_count;
			m_maskList.m_view = maskList.m_view;
			if (changed || OriginalGame.HasViewBeenInvalidated())
			{
				UpdateMaskListProperties();
			}
		}
		else if (pVisor.GetMaskList(m_maskList, m_visualDinamico) || OriginalGame.HasViewBeenInvalidated())
		{
			UpdateMaskListProperties();
		}
	}

	public void SetPreGeneratedMaskList(PreGeneratedMaskList aMaskList)
	{
		m_preGeneratedMaskList = aMaskList;
	}

	/// <summary>
	/// Advances the animation by a 1/60 s step and flushes pending node updates as the model comes
	/// into view.
	/// </summary>
	private void OnBecameVisible()
	{
		isVisible = true;
		if (m_anim3D != null)
		{
			m_anim3D.RefreshAnim(0.016666668f);
		}
		if (m_abiInstance != null)
		{
			m_abiInstance.FlushNodeUpdates();
		}
	}

	private void OnBecameInvisible()
	{
		isVisible = false;
	}
}
