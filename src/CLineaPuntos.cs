/*
 * Draws a dotted vertical line of a given height at a world position in one scenario, plus a base
 * animation at its foot. Init creates a texture bitmap, a dynamic visual in the scenario's visual
 * world holding one sprite with depth testing off, and the base animator, then builds the sprite
 * mesh. Run rebuilds the mesh on each call and steps the animator, and End removes the visual.
 * SetPos and SetAltura take effect only once the visual and bitmap exist.
 */
using Unity.Mathematics;
using UnityEngine;

public class CLineaPuntos
{
	private const int BITMAP_WIDTH = 4;
	private const int BITMAP_MAX_HEIGHT = 400;
	private bool m_bOk;
	private TVector3 m_vPosMundo;
	private int m_iEscenario;
	private int m_iTick;
	private float m_fAltura;
	private CVisualGraficoSprite m_pSprite;
	private CAnm2D m_pAnimadorBase;
	private CBitmapUnityTexture m_pBitmap;
	private CVisualDinamico m_pVisualDinamico;

	public CLineaPuntos()
	{
		this.m_bOk = false;
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	public int Init(TVector3 vPosMundo, int iEscenario, float fAltura)
	{
		this.End();
		this.BorraVars();
		this.m_vPosMundo = vPosMundo;
		this.m_iEscenario = iEscenario;
		this.m_fAltura = fAltura;
		// Set before the graphics are built, so End can release a partial build when the scenario
		// has no visual world.
		this.m_bOk = true;
		this.CreaDatosGraficos();
		this.ActualizaBitmap();
		return 0;
	}

	public void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	/// <summary>
	/// Needs Init first, since the animator is used without a null check; a height given to
	/// SetAltura reaches the mesh here.
	/// </summary>
	public void Run()
	{
		this.m_iTick -= 2;
		this.ActualizaBitmap();
		this.m_pAnimadorBase.Run(0f);
	}

	public void SetPos(TVector3 vPosMundo)
	{
		// Without a visual the new position is discarded, not stored.
		if (this.m_pVisualDinamico != null && this.m_pBitmap != null)
		{
			this.m_vPosMundo = vPosMundo;
			this.m_pVisualDinamico.SetPos(this.m_vPosMundo);
			this.m_pAnimadorBase.SetPosicion(this.m_vPosMundo, -1);
		}
	}

	public void SetAltura(float fAltura)
	{
		if (this.m_pVisualDinamico != null && this.m_pBitmap != null)
		{
			this.m_fAltura = fAltura;
			// Only the collision volume changes now; the sprite mesh follows on the next Run.
			this.m_pVisualDinamico.GetVolume().SetHeight(this.m_fAltura);
		}
	}

	private void BorraVars()
	{
		this.m_pBitmap = null;
		this.m_pVisualDinamico = null;
		this.m_pAnimadorBase = null;
	}

	private void LiberaVars()
	{
		if (this.m_pVisualDinamico != null)
		{
			CEscenarioMundoVisual emv = Globals.g_pMundo.GetDescEscenario(this.m_iEscenario).GetEmv();
			if (emv != null)
			{
				emv.BorrarVisualDinamico(this.m_pVisualDinamico);
			}
			this.m_pVisualDinamico = null;
		}
		if (this.m_pAnimadorBase != null)
		{
			this.m_pAnimadorBase.End();
		}
		// Sprite and bitmap references are dropped without any End call.
		this.m_pSprite = null;
		this.m_pBitmap = null;
		this.m_pAnimadorBase = null;
	}

	private void CreaDatosGraficos()
	{
		if (this.m_pBitmap == null)
		{
			this.m_pBitmap = new CBitmapUnityTexture();
			this.m_pBitmap.Init(OriginalGame.Instance().m_dottedLineTexture, 16f, 0f);
		}
		if (this.m_pBitmap != null && this.m_pVisualDinamico == null)
		{
			CEscenarioMundoVisual emv = Globals.g_pMundo.GetDescEscenario(this.m_iEscenario).GetEmv();
			// Without a visual world neither visual nor sprite is made, yet the animator below is
			// still created.
			if (emv != null)
			{
				this.m_pVisualDinamico = emv.CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
				this.m_pVisualDinamico.SetPos(this.m_vPosMundo);
				this.m_pVisualDinamico.SetNumVisualesGraficos(1u);
				this.m_pVisualDinamico.GetVolume().InitCylinder(5f, this.m_fAltura);
			}
		}
		if (this.m_pBitmap != null && this.m_pVisualDinamico != null)
		{
			this.m_pSprite = new CVisualGraficoSprite("DOTTED LINE");
			this.m_pSprite.Init();
			this.m_pSprite.SetFrameData(this.m_pBitmap, 0u);
			this.m_pVisualDinamico.SetVisualGrafico(this.m_pSprite, 0u);
			this.m_pSprite.GetSpriteInstance().SetDepthTesting(false);
		}
		this.m_pAnimadorBase = new CAnm2D();
		this.m_pAnimadorBase.Init(this.m_iEscenario, 20f, 0f, "LPBASE.AN2");
		this.m_pAnimadorBase.SetPosicion(this.m_vPosMundo, -1);
		this.m_pAnimadorBase.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_PREFERENTE);
	}

	private void ActualizaBitmap()
	{
		if (this.m_pVisualDinamico != null && this.m_pBitmap != null)
		{
			// 0.69813174 rad is 40 degrees, so the height is scaled by about 0.766; a height of
			// 100 gives a mesh of about 76.6.
			float fAltura = this.m_fAltura * math.cos(0.69813174f);
			this.m_pSprite.GetSpriteInstance().CreateHeightMesh(fAltura, 32f);
		}
	}
}
