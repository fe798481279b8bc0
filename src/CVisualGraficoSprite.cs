/*
 * A sprite graphic element paired with a SpriteInstance made at construction. It holds either a
 * single bitmap or a sprite frame with an angle offset, plus a world draw offset. The first sprite
 * frame that is set also picks the instance's cursor mode. End ends the instance and drops both
 * frame sources.
 */
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Transform = UnityEngine.Transform;
using Vector3 = UnityEngine.Vector3;

public class CVisualGraficoSprite : CVisualGrafico {
	private SpriteInstance m_spriteInstance;
	public TAngulo         m_aOffSetAngulo;

	public TVector3 m_vOffSetEnMundo;

	public CBitmap m_pBitmap;

	public CFrameSprite m_pFrameSprite;

	private bool m_hasSetFirstFrame;

	/// <summary>
	/// A null name creates no sprite instance, so the GameObject getter returns null. SetFrameData
	/// then skips setting a cursor mode.
	/// </summary>
	public CVisualGraficoSprite(string aName = "") {
		if (aName != null) {
			m_spriteInstance = new SpriteInstance(this, aName);
		}
	}

	public override GameObject GetGameObject() {
		if (m_spriteInstance != null) {
			return m_spriteInstance.GetGameObject();
		}

		return null;
	}

	public SpriteInstance GetSpriteInstance() {
		return m_spriteInstance;
	}

	public override void End() {
		if (IsOk()) {
			if (m_spriteInstance != null) {
				m_spriteInstance.End();
				m_spriteInstance = null;
			}
			m_pBitmap         = null;
			m_pFrameSprite    = null;
			base.End();
		}
	}

	/// <summary>
	/// This hides the base Init rather than overriding it, so a call through a CVisualGrafico
	/// reference runs the base version. End ends and drops the sprite instance of an initialised
	/// object and nothing here makes a new one, so after a re-Init GetGameObject returns null.
	/// Unlike the base, this zeroes all four fields of every rectangle.
	/// </summary>
	public int Init() {
		End();
		if (base.Init() == 0) {
			m_pBitmap = null;
			m_pFrameSprite = null;
			m_vOffSetEnMundo = TVector3.Zero;
			for (int i = 0; i < 8; i++) {
				m_gfxRect[i].x = 0;
				m_gfxRect[i].y = 0;
				m_gfxRect[i].w = 0;
				m_gfxRect[i].h = 0;
			}

			SetTipoVisualGrafico(TTipoVisualGrafico.VG_SPRITE);
			return 0;
		}

		return 1;
	}

	/// <summary>
	/// The bitmap setter and the frame setter exclude each other: each one clears the field that
	/// the other sets.
	/// </summary>
	public void SetFrameData(CBitmap pBitmap, uint uBaseCurvaAmbiente) {
		m_pBitmap      = pBitmap;
		m_pFrameSprite = null;
	}

	/// <summary>
	/// The cursor mode is chosen only once per object, because m_hasSetFirstFrame is never cleared,
	/// not even by Init. It needs frame bitmap 0 to be a CBitmapUnityTexture with a prefab. The
	/// entry's mode wins over the prefab's, and when both are None the mode is left alone.
	/// </summary>
	public void SetFrameData(CFrameSprite pFrameSprite, TAngulo aOffSetAngulo, uint uBaseCurvaAmbiente) {
		if (!m_hasSetFirstFrame && pFrameSprite != null) {
			m_hasSetFirstFrame = true;
			var firstBitmap = pFrameSprite.GetBitmapSprite(0) as CBitmapUnityTexture;
			if (firstBitmap != null && firstBitmap.GetPrefab() != null && m_spriteInstance != null) {
				if (firstBitmap.GetEntry().m_cursorMode != SpriteInstance.CursorMode.None) {
					m_spriteInstance.ChangeCursorMode(firstBitmap.GetEntry().m_cursorMode);
				} else if (firstBitmap.GetPrefab().m_cursorMode != SpriteInstance.CursorMode.None) {
					m_spriteInstance.ChangeCursorMode(firstBitmap.GetPrefab().m_cursorMode);
				}
			}
		}

		m_pBitmap      = null;
		m_pFrameSprite = pFrameSprite;
		m_aOffSetAngulo.CopyFrom(aOffSetAngulo);
	}

	public void SetDrawOffSet(TVector3 vOffset) {
		m_vOffSetEnMundo = vOffset;
	}

	public TVector3 GetDrawOffSet() {
		return m_vOffSetEnMundo;
	}

	public override void Draw(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras) {}


	public override bool CreateDrawObject(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual Info, CTransformacionVisor trVisor, int iDetail = 0, bool bAdicional = false) {
		return true;
	}

	private void ScaleBitmapRLE(CBitmapRLE pBitmapDest, CBitmapRLE pBitmapOrig, float fZoom) { }
}
