using UnityEngine;

/// <summary>
/// The engine-side object of a CVisualGraficoSprite: a quad (SpriteInstanceProxy) made from the
/// masked sprite prefab, showing the sprite's current bitmap at its visual's position. OriginalGame
/// updates it every frame once it is registered; the cursor mode picks its layer and shader.
/// </summary>
public class SpriteInstance : OutlineRenderObject
{
	/// <summary>
	/// None means "not set" in the sprite prefabs, so it never replaces the current mode.
	/// </summary>
	public enum CursorMode
	{
		None,
		Standard,
		Standard2D,
		Standard2D_ReceiveShadows,
		DroppedObject,
		DroppedObject_DepthTest,
		KY_TrainBodge
	}

	/// <summary>
	/// The world cursor sprite; MapData switches it to each new map's cursor mode.
	/// </summary>
	public static SpriteInstance s_currentCursor;

	private const float RENDERER_OFF = 100000000;
	private static readonly Vector3 s_offscreenPos = new Vector3(RENDERER_OFF, RENDERER_OFF, RENDERER_OFF);
	private static readonly int[] s_quadTriangles = new int[] {0, 2, 1, 2, 3, 1};

	private CVisualGraficoSprite m_visualGrafico;
	private string m_name;
	private GameObject m_gameObject;
	private SpriteInstanceProxy m_proxy;
	private Mesh m_mesh;

	private CursorMode m_cursorMode = CursorMode.Standard;
	private bool m_depthTesting = true;
	private bool m_isWater;
	private bool m_visible;
	private bool m_hasScale;
	private Vector3 m_scale;
	private bool m_hasHeightMesh;

	// The last bitmap and position applied, so an unchanged frame rebuilds nothing.
	private CBitmap m_lastBitmap;
	private Vector3 m_position = s_offscreenPos;

	private OutlineType m_outlineType = OutlineType.NONE;
	private Color m_outlineColor = Color.white;
	private float m_outlineScale;

	/// <summary>
	/// The object is made at once from the masked sprite prefab and registered for the game object
	/// update; with no prefab the instance keeps its state and has no object.
	/// </summary>
	public SpriteInstance(CVisualGraficoSprite aVisualGrafico, string aName)
	{
		m_visualGrafico = aVisualGrafico;
		m_name = aName;
		m_gameObject = GameToUnity.InstantiatePrefabInWorld(GameToUnity.GetMaskedSpritePrefab(), "SPRITE");
		if (m_gameObject != null)
		{
			m_gameObject.name = aName;
			m_proxy = m_gameObject.GetComponentInChildren<SpriteInstanceProxy>();
			if (m_proxy != null)
			{
				m_mesh = new Mesh();
				m_proxy.m_mesh.mesh = m_mesh;
			}
			// It starts hidden and off screen; the first update places it. Its local space is in game
			// units (CPuertaGaraje scales it by the world scale, the sniper crosshair sits 90 up).
			m_gameObject.transform.localScale = Vector3.one * OriginalGame.Instance().m_worldScale;
			m_gameObject.transform.localPosition = s_offscreenPos;
			m_gameObject.SetActive(false);
			ApplyCursorMode();
		}
		OriginalGame.Instance().AddGameObjectUpdate(this);
	}

	public GameObject GetGameObject()
	{
		return m_gameObject;
	}

	public string GetName()
	{
		return m_name;
	}

	/// <summary>
	/// Called by the sprite graphic when it ends: the object goes and the update stops.
	/// </summary>
	public void End()
	{
		OriginalGame.Instance().RemoveGameObjectUpdate(this);
		if (s_currentCursor == this)
		{
			s_currentCursor = null;
		}
		if (m_gameObject != null)
		{
			Object.Destroy(m_gameObject);
			m_gameObject = null;
			m_proxy = null;
			m_mesh = null;
		}
		m_visualGrafico = null;
	}

	/// <summary>
	/// The level's objects are destroyed with the world, so only the cursor reference is dropped.
	/// </summary>
	public static void EndLevel()
	{
		s_currentCursor = null;
	}

	// Modes

	/// <summary>
	/// Marks this sprite as the world cursor and gives it the current map's cursor mode.
	/// </summary>
	public void SetCursorMode()
	{
		s_currentCursor = this;
		ChangeCursorMode(MapData.Instance().GetCursorMode());
	}

	public void ChangeCursorMode(CursorMode aMode)
	{
		if (aMode != CursorMode.None)
		{
			m_cursorMode = aMode;
			ApplyCursorMode();
		}
	}

	public CursorMode GetCursorMode()
	{
		return m_cursorMode;
	}

	public void SetDepthTesting(bool aSetting)
	{
		m_depthTesting = aSetting;
		ApplyCursorMode();
	}

	/// <summary>
	/// A sprite over water is tested against the water surface, so it goes to the depth test layer.
	/// </summary>
	public void SetWater(bool aSetting)
	{
		if (m_isWater != aSetting)
		{
			m_isWater = aSetting;
			ApplyCursorMode();
		}
	}

	public void SetScale(Vector3 aScale)
	{
		m_hasScale = true;
		m_scale = aScale;
		if (m_gameObject != null)
		{
			m_gameObject.transform.localScale = aScale;
		}
	}

	/// <summary>
	/// Layer: shadow receivers on the shadow layer, depth-tested drops and water on the depth test
	/// layer, the rest with the models. Shader: no depth when depth testing is off, the offset
	/// shader for dropped objects (drawn under the characters standing on them), else the plain one.
	/// </summary>
	private void ApplyCursorMode()
	{
		if (m_gameObject == null)
		{
			return;
		}
		int layer;
		if (m_cursorMode == CursorMode.Standard2D_ReceiveShadows)
		{
			layer = World.layerMaskShadow;
		}
		else if (m_cursorMode == CursorMode.DroppedObject_DepthTest || m_isWater)
		{
			layer = World.layerMaskDepthTest;
		}
		else
		{
			layer = World.layerMaskModel;
		}
		GameToUnity.SetLayer(m_gameObject, layer);

		if (m_proxy != null && m_proxy.m_normalMaterial != null)
		{
			Shader shader;
			if (!m_depthTesting)
			{
				shader = OriginalGame.Instance().m_spriteShaderNoZ;
			}
			else if (m_cursorMode == CursorMode.DroppedObject || m_cursorMode == CursorMode.DroppedObject_DepthTest)
			{
				shader = OriginalGame.Instance().m_spriteShaderOffset;
			}
			else
			{
				shader = OriginalGame.Instance().m_spriteShader;
			}
			if (shader != null)
			{
				m_proxy.m_normalMaterial.shader = shader;
			}
		}
	}

	// Meshes

	/// <summary>
	/// Replaces the sprite quad with an upright strip aHeight tall and aWidth wide, its texture
	/// repeated once every aWidth up the strip (the dotted line of a marker). Frame updates then
	/// leave the mesh alone.
	/// </summary>
	public void CreateHeightMesh(float aHeight, float aWidth)
	{
		m_hasHeightMesh = true;
		if (m_mesh == null)
		{
			return;
		}
		float halfWidth = aWidth * 0.5f;
		float height = aHeight;
		float repeats = aWidth > 0 ? aHeight / aWidth : 1f;

		m_mesh.Clear();
		m_mesh.vertices = new Vector3[] {
			new Vector3(-halfWidth, 0, 0), new Vector3(halfWidth, 0, 0),
			new Vector3(-halfWidth, height, 0), new Vector3(halfWidth, height, 0)
		};
		m_mesh.uv = new Vector2[] {
			new Vector2(0, 0), new Vector2(1, 0),
			new Vector2(0, repeats), new Vector2(1, repeats)
		};
		m_mesh.triangles = s_quadTriangles;
		m_lastBitmap = null;
	}

	/// <summary>
	/// Quad of the bitmap's size with its hot spot at the origin, in object space (game units; the
	/// object is scaled by the world scale).
	/// </summary>
	private void BuildQuad(CBitmap aBitmap)
	{
		float left = -aBitmap.GetHotSpotX();
		float right = (int)aBitmap.GetWidth() - aBitmap.GetHotSpotX();
		float top = aBitmap.GetHotSpotY();
		float bottom = aBitmap.GetHotSpotY() - (int)aBitmap.GetHeight();

		m_mesh.Clear();
		m_mesh.vertices = new Vector3[] {
			new Vector3(left, bottom, 0), new Vector3(right, bottom, 0),
			new Vector3(left, top, 0), new Vector3(right, top, 0)
		};
		m_mesh.uv = new Vector2[] {
			new Vector2(0, 0), new Vector2(1, 0),
			new Vector2(0, 1), new Vector2(1, 1)
		};
		m_mesh.triangles = s_quadTriangles;
	}

	// Update

	/// <summary>
	/// The bitmap shown: the plain bitmap, or the frame's bitmap for the angle the sprite is seen
	/// at (its visual's angle plus the frame's offset, turned by the view).
	/// </summary>
	private CBitmap GetCurrentBitmap(CVisualDinamico aVisual)
	{
		if (m_visualGrafico.m_pBitmap != null)
		{
			return m_visualGrafico.m_pBitmap;
		}
		CFrameSprite frame = m_visualGrafico.m_pFrameSprite;
		if (frame == null || frame.GetAngulos() == 0)
		{
			return null;
		}
		uint angles = frame.GetAngulos();
		float degrees = aVisual.GetAngle().GetGrados() + m_visualGrafico.m_aOffSetAngulo.GetGrados() + MapManager.Instance().GetViewAngle();
		float step = 360f / angles;
		int index = Mathf.RoundToInt(degrees / step) % (int)angles;
		if (index < 0)
		{
			index += (int)angles;
		}
		return frame.GetBitmapSprite((uint)index);
	}

	public void UpdateGameObject()
	{
		CVisualDinamico visual = m_visualGrafico != null ? m_visualGrafico.GetVisualDinamico() : null;
		// Shown while its visual is shown in the scenario being viewed.
		bool visible = visual != null && !visual.IsHidden() && OriginalGame.IsScenarioVisibleSafe((int)visual.m_uEscenario);
		CBitmap bitmap = visible ? GetCurrentBitmap(visual) : null;
		if (bitmap == null && !m_hasHeightMesh)
		{
			visible = false;
		}
		SetVisible(visible);
		if (!visible)
		{
			return;
		}

		if (bitmap != m_lastBitmap)
		{
			m_lastBitmap = bitmap;
			if (bitmap != null && m_mesh != null)
			{
				if (!m_hasHeightMesh)
				{
					BuildQuad(bitmap);
				}
				CBitmapUnityTexture texture = bitmap as CBitmapUnityTexture;
				if (texture != null && m_proxy != null)
				{
					if (m_proxy.m_normalMaterial != null)
					{
						m_proxy.m_normalMaterial.mainTexture = texture.GetTexture();
					}
					if (m_proxy.m_outlineMaterial != null)
					{
						m_proxy.m_outlineMaterial.mainTexture = texture.GetTexture();
					}
				}
			}
		}

		UpdatePosition(visual);
	}

	/// <summary>
	/// Same placement as the models: game y and z swap for Unity's y-up space, and in a 2D view the
	/// floor height is pushed towards the viewer so the sprite sits on the painted floor. The train
	/// bodge and 3D scenarios keep the real position.
	/// </summary>
	private void UpdatePosition(CVisualDinamico aVisual)
	{
		TVector3 pos = aVisual.GetPos();
		TVector3 offset = m_visualGrafico.GetDrawOffSet();
		pos.x += offset.x;
		pos.y += offset.y;
		pos.z += offset.z;
		float floorHeight = aVisual.GetFloorHeight();
		float worldScale = OriginalGame.s_worldScale;

		if (m_cursorMode == CursorMode.KY_TrainBodge || OriginalGame.IsScenario3D((int)aVisual.m_uEscenario))
		{
			m_position = new Vector3(pos.x, pos.z, pos.y) * worldScale;
		}
		else
		{
			float heightShift = floorHeight * OriginalGame.Instance().m_coordinateHeightScale;
			switch (MapManager.Instance().GetActiveViewIndex())
			{
			default:
				m_position = new Vector3(pos.x, pos.z - floorHeight, pos.y + heightShift) * worldScale;
				break;
			case 1:
				m_position = new Vector3(pos.x - heightShift, pos.z - floorHeight, pos.y) * worldScale;
				break;
			case 2:
				m_position = new Vector3(pos.x, pos.z - floorHeight, pos.y - heightShift) * worldScale;
				break;
			case 3:
				m_position = new Vector3(pos.x + heightShift, pos.z - floorHeight, pos.y) * worldScale;
				break;
			}
		}

		if (m_gameObject != null)
		{
			m_gameObject.transform.localPosition = m_position;
			// The quad faces the view.
			m_gameObject.transform.localEulerAngles = new Vector3(0, MapManager.Instance().GetViewAngle(true), 0);
			if (m_hasScale)
			{
				m_gameObject.transform.localScale = m_scale;
			}
		}
	}

	/// <summary>
	/// With no game running the sprite is simply hidden.
	/// </summary>
	public void UpdateGameObject_NoGame()
	{
		SetVisible(false);
	}

	private void SetVisible(bool aSetting)
	{
		if (m_visible == aSetting)
		{
			return;
		}
		m_visible = aSetting;
		if (m_gameObject != null)
		{
			m_gameObject.SetActive(aSetting);
			if (!aSetting)
			{
				m_gameObject.transform.localPosition = s_offscreenPos;
			}
		}
	}

	public bool IsVisible()
	{
		return m_visible;
	}

	public Vector3 GetPosition()
	{
		return m_position;
	}

	// OutlineRenderObject: the proxy's outline material is swapped in while an outline is set.

	public void SetOutline(OutlineType aSetting)
	{
		m_outlineType = aSetting;
		m_outlineScale = 0f;
		if (m_proxy != null && m_proxy.m_renderer != null)
		{
			Material material = aSetting != OutlineType.NONE && m_proxy.m_outlineMaterial != null ? m_proxy.m_outlineMaterial : m_proxy.m_normalMaterial;
			if (material != null)
			{
				m_proxy.m_renderer.sharedMaterial = material;
			}
		}
		ApplyOutlineProperties();
	}

	public OutlineType GetOutline()
	{
		return m_outlineType;
	}

	/// <summary>
	/// Same curve as the models: full scale from 64 to 121, fading back to none at 128.
	/// </summary>
	public void SetOutlineGradient(int aHeight)
	{
		float scale = aHeight / 64f;
		if (scale > 1.9f)
		{
			scale = (2f - Mathf.Min(scale, 2f)) * 10f;
		}
		else if (scale > 1f)
		{
			scale = 1f;
		}
		m_outlineScale = 0.015f * scale;
		m_outlineColor = new Color(1f, 1f, 0f, scale * OriginalGameOptions.OutlineAlpha);
		ApplyOutlineProperties();
	}

	public void SetOutlineStrength(float aStrength)
	{
		m_outlineScale = 0.02f * aStrength * 0.75f;
		if (aStrength > 0.5f)
		{
			m_outlineColor.a = 1f * OriginalGameOptions.OutlineAlpha;
		}
		ApplyOutlineProperties();
	}

	public void SetOutlineColor(float aR, float aG, float aB)
	{
		m_outlineColor.r = aR * 2f;
		m_outlineColor.g = aG * 2f;
		m_outlineColor.b = aB * 2f;
		m_outlineColor.a = 1f * OriginalGameOptions.OutlineAlpha;
		ApplyOutlineProperties();
	}

	private void ApplyOutlineProperties()
	{
		if (m_proxy != null && m_proxy.m_outlineMaterial != null)
		{
			m_proxy.m_outlineMaterial.SetFloat("_OutlineScale", m_outlineScale);
			m_proxy.m_outlineMaterial.SetColor("_OutlineColor1", m_outlineColor);
			m_proxy.m_outlineMaterial.SetColor("_OutlineColor2", m_outlineColor);
		}
	}
}
