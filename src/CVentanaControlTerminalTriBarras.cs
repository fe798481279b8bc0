/*
 * Tracks three bars (Oxigeno, Esfuerzo, Resistencia) for a terminal control window, each with a
 * 0–100 level, a weight and an availability flag. Init reads an offset and bitmap names from a
 * CMsb node, then hands the library name to InsertaGRL. It then looks up the plate, the three bar
 * bitmaps and "CRISTAL" before calling the base Init; a missing bitmap makes it return 1 and tear
 * the window down. Callers then push values through SetBarrita, SetPeso and SetDisponible. Width
 * and height come from the plate bitmap, so they are only valid after a successful Init.
 */
using UnityEngine;

public class CVentanaControlTerminalTriBarras : CVentanaControlTerminal
{
	private CBitmap m_pBitmapChapa;

	private CBitmap m_pBitmapBarraOxigeno;

	private CBitmap m_pBitmapBarraEsfuerzo;

	private CBitmap m_pBitmapBarraResistencia;

	private CBitmap m_pBitmapCristal;

	/// <summary>
	/// Read from the OFFSET key in Init; when the key is absent it falls back to zero.
	/// </summary>
	private TVectorI2 m_v2OffsetBarra;

	/// <summary>
	/// SetBarrita clamps the level fields to 0..100, and BorraVars starts them at 100.
	/// </summary>
	private int m_iBOxigeno;

	private int m_iBEsfuerzo;

	private int m_iBResistencia;

	/// <summary>
	/// SetPeso stores the weight fields as given, with no clamping; BorraVars starts them at 0.
	/// </summary>
	private int m_iPOxigeno;

	private int m_iPEsfuerzo;

	private int m_iPResistencia;

	private bool m_bDisponibleOxigeno;

	private bool m_bDisponibleResistencia;

	private bool m_bDisponibleEsfuerzo;

	private bool m_bGrupoPrincipalIntefazActivo;

	private IdElem.Val m_IdElem;

	public CVentanaControlTerminalTriBarras()
	{
	}

	/// <summary>
	/// Returns 0 on success, 1 if any required bitmap is missing, or the base Init's error; each
	/// later step runs only while result is still 0, so the first failure stops the rest.
	/// </summary>
	public override int Init(CControlTerminal pControlTerminal, CMsb pMsb)
	{
		int result = 0;
		// End runs first so re-initialising a live window releases it before BorraVars wipes the
		// fields; on a window that is not OK it does nothing.
		End();
		BorraVars();
		if (result == 0)
		{
			CMsb cMsb = pMsb.FindKey("OFFSET");
			if (cMsb != null)
			{
				cMsb.GetVectorI2(ref m_v2OffsetBarra);
			}
			else
			{
				m_v2OffsetBarra = TVectorI2.Zero;
			}
		}
		// The library name goes to InsertaGRL before any FindBitmap call. The same variable is
		// then reused for each bitmap name, and a missing key reads as the given default.
		string ms_szLibreria;
		CMsb.INIT_STR(pMsb, "LIBRERIA", out ms_szLibreria, "");
		InsertaGRL(ms_szLibreria);
		CMsb.INIT_STR(pMsb, "NOMBRECHAPA", out ms_szLibreria, "");
		if (result == 0)
		{
			m_pBitmapChapa = FindBitmap(ms_szLibreria);
			// A null lookup sets result to 1, so every later lookup and the base Init are skipped,
			// though the remaining INIT_STR reads still run.
			result = ((m_pBitmapChapa != null) ? 0 : 1);
		}
		CMsb.INIT_STR(pMsb, "NOMBREBARRAOXIGENO", out ms_szLibreria, "");
		if (result == 0)
		{
			m_pBitmapBarraOxigeno = FindBitmap(ms_szLibreria);
			result = ((m_pBitmapBarraOxigeno != null) ? 0 : 1);
		}
		CMsb.INIT_STR(pMsb, "NOMBREBARRAESFUERZO", out ms_szLibreria, "");
		if (result == 0)
		{
			m_pBitmapBarraEsfuerzo = FindBitmap(ms_szLibreria);
			result = ((m_pBitmapBarraEsfuerzo != null) ? 0 : 1);
		}
		CMsb.INIT_STR(pMsb, "NOMBREBARRARESISTENCIA", out ms_szLibreria, "");
		if (result == 0)
		{
			m_pBitmapBarraResistencia = FindBitmap(ms_szLibreria);
			result = ((m_pBitmapBarraResistencia != null) ? 0 : 1);
		}
		if (result == 0)
		{
			// This bitmap name is fixed rather than read from pMsb.
			m_pBitmapCristal = FindBitmap("CRISTAL");
			result = ((m_pBitmapCristal != null) ? 0 : 1);
		}
		if (result == 0)
		{
			result = base.Init(pControlTerminal, pMsb);
		}
		// On any failure, the window releases its fields and ends the base, so it is not left
		// half-initialised.
		if (result != 0)
		{
			LiberaVars();
			base.End();
		}
		return result;
	}

	public override void End()
	{
		// Because of the IsOk guard, a second End, or End on a window that never initialised, has
		// no effect.
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override void Draw(CRenderContext prc)
	{
	}

	/// <summary>
	/// Each level is clamped on its own; for example (-5, 50, 130) is stored as 0, 50, 100.
	/// </summary>
	public void SetBarrita(int iBOxigeno, int iBEsfuerzo, int iBResistencia)
	{
		m_iBOxigeno = iBOxigeno;
		if (m_iBOxigeno < 0)
		{
			m_iBOxigeno = 0;
		}
		if (m_iBOxigeno > 100)
		{
			m_iBOxigeno = 100;
		}
		m_iBEsfuerzo = iBEsfuerzo;
		if (m_iBEsfuerzo < 0)
		{
			m_iBEsfuerzo = 0;
		}
		if (m_iBEsfuerzo > 100)
		{
			m_iBEsfuerzo = 100;
		}
		m_iBResistencia = iBResistencia;
		if (m_iBResistencia < 0)
		{
			m_iBResistencia = 0;
		}
		if (m_iBResistencia > 100)
		{
			m_iBResistencia = 100;
		}
	}

	public void SetPeso(int iPOxigeno, int iPEsfuerzo, int iPResistencia)
	{
		m_iPOxigeno = iPOxigeno;
		m_iPEsfuerzo = iPEsfuerzo;
		m_iPResistencia = iPResistencia;
	}

	public void SetDisponible(bool bOxigeno, bool bEsfuerzo, bool bResistencia, bool bGrupoPrincipalIntefazActivo)
	{
		m_bDisponibleOxigeno = bOxigeno;
		m_bDisponibleEsfuerzo = bEsfuerzo;
		m_bDisponibleResistencia = bResistencia;
		m_bGrupoPrincipalIntefazActivo = bGrupoPrincipalIntefazActivo;
	}

	public override void SetIdElem(IdElem.Val IdElem)
	{
		m_IdElem = IdElem;
	}

	public override void GetTextoAyuda(ref string szCadena)
	{
		// szCadena is overwritten only when the lookup returns non-null; otherwise the caller's
		// text is kept.
		if (AyudaBichos.ObtenerAyudaElem(m_IdElem) != null)
		{
			szCadena = AyudaBichos.ObtenerAyudaElem(m_IdElem);
		}
	}

	protected override uint GetWidth()
	{
		// The plate bitmap is null until Init succeeds, so this requires a successful Init first.
		return m_pBitmapChapa.GetWidth();
	}

	protected override uint GetHeight()
	{
		return m_pBitmapChapa.GetHeight();
	}

	/// <summary>
	/// Sets the pre-Init defaults: no bitmaps, full levels at 100, weights at 0, nothing available.
	/// </summary>
	private void BorraVars()
	{
		m_pBitmapChapa = null;
		m_pBitmapBarraOxigeno = null;
		m_pBitmapBarraEsfuerzo = null;
		m_pBitmapBarraResistencia = null;
		m_pBitmapCristal = null;
		m_iBOxigeno = 100;
		m_iBEsfuerzo = 100;
		m_iBResistencia = 100;
		m_iPOxigeno = 0;
		m_iPEsfuerzo = 0;
		m_iPResistencia = 0;
		m_bDisponibleOxigeno = false;
		m_bDisponibleEsfuerzo = false;
		m_bDisponibleResistencia = false;
		m_bGrupoPrincipalIntefazActivo = false;
	}

	private void LiberaVars()
	{
	}

	private void DibujaBarra(CBitmap pBitmap, CRenderContext RcLocal, TVectorI2 vOffset, int iBarra, bool bCristal)
	{
	}
}
