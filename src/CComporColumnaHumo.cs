/*
 * A smoke column. Init reads its position, amount, duration, size, radius and darkness. PostInit
 * and PostCarga then build a dynamic visual with a smoke particle system and a Unity particle
 * preset chosen from those values. Run shows the preset and runs the base behaviour only while its
 * scenario is visible, and hides and stops the preset otherwise.
 */
using UnityEngine;

public class CComporColumnaHumo : CCompor
{
	public CComporColumnaHumo()
	{
	}

	public override int Init(CMsb pMsb)
	{
		this.End();
		int result = base.Init(pMsb);
		this.BorraVars();
		if (result == 0)
		{
			pMsb.FindKeyedVector3("POSICION", ref this.m_vPosicion, TVector3.Zero);
			this.m_nCantidad = (uint)pMsb.FindKeyedInt("CANTIDAD", 0);
			this.m_nDuracion = (uint)pMsb.FindKeyedInt("DURACION", 40);
			this.m_uTamano = (uint)pMsb.FindKeyedInt("TAMANO", 7);
			this.m_uRadio = (uint)pMsb.FindKeyedInt("RADIO", 15);
			this.m_bOscuro = pMsb.FindKeyedBool("OSCURO", false);
			// A size outside 1 to 7 becomes 7. One is then subtracted so the value indexes
			// s_TablaSmokes, for example TAMANO 3 gives index 2. The saved value is the index, not
			// the key value.
			if (this.m_uTamano < 1U || this.m_uTamano > 7U)
			{
				this.m_uTamano = 7U;
			}
			this.m_uTamano -= 1U;
		}
		return result;
	}

	public override void PostInit()
	{
		this.m_pBicho.SetTipoBicho(TipoBicho.TPB_COLUMNAHUMO, null);
		this.CreaHumo();
	}

	public override void PostCarga()
	{
		this.CreaHumo();
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override void Run()
	{
		// Visibility is checked every tick, so the preset is switched on or off as the scenario
		// becomes visible or not.
		if (Globals.g_pMundo.EsVisibleEscenario(this.m_pBicho.m_nEscenario))
		{
			if (this.pParticula != null)
			{
				this.pParticula.ActivarSistema(false);
				this.pParticula.EnableParticleObjects(true);
			}
			base.Run();
			return;
		}
		if (this.pParticula != null)
		{
			this.pParticula.EnableParticleObjects(false);
			this.pParticula.DesactivarSistema();
		}
	}

	public override int Attach(CBicho pBicho)
	{
		return base.Attach(pBicho);
	}

	public override void Detach()
	{
	}

	public void BorraVars()
	{
		// pParticula is not cleared here, and CreaHumo replaces it when it runs again.
		this.m_pVisualDinamico = null;
		this.m_pHumo = null;
	}

	public void LiberaVars()
	{
		this.m_pHumo = null;
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (this.IsOk())
		{
			this.m_nCantidad = _pRW.savType(this.m_nCantidad);
			this.m_nDuracion = _pRW.savType(this.m_nDuracion);
			this.m_uTamano = _pRW.savType(this.m_uTamano);
			this.m_uRadio = _pRW.savType(this.m_uRadio);
			this.m_bOscuro = _pRW.savType(this.m_bOscuro);
			this.m_vPosicion = _pRW.savType(this.m_vPosicion);
			this.m_fCounter = _pRW.savType(this.m_fCounter);
			this.m_fParticulasPorFrame = _pRW.savType(this.m_fParticulasPorFrame);
		}
		return 0;
	}

	private bool CreaHumo()
	{
		bool result = false;
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(this.m_pBicho.m_nEscenario);
		if (descEscenario != null && descEscenario.GetEmv() != null)
		{
			// Returns true only when the scenario, its visual manager and a non-zero amount with a
			// found bitmap all allow the smoke to be built.
			CBitmap bitmapByName = Globals.g_RecursosEfectosEspeciales.GetBitmapByName(CComporColumnaHumo.s_TablaSmokes[(int)this.m_uTamano]);
			this.m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
			this.m_pVisualDinamico.SetNumVisualesGraficos(1U);
			this.m_pVisualDinamico.GetVolume().InitCylinder(30f, this.m_nDuracion);
			this.m_pVisualDinamico.SetPos(this.m_vPosicion);
			this.m_pVisualDinamico.SetEsVolEspecial(true);
			if (this.m_nCantidad > 0U && bitmapByName != null)
			{
				CVisualParticulas3D cvisualParticulas3D = new CVisualParticulas3D();
				this.m_pHumo = new CPSystemSmoke();
				// A return of 1 from these Init calls is treated as failure.
				if (cvisualParticulas3D.Init(this.m_pHumo) != 1)
				{
					this.m_pVisualDinamico.SetVisualGrafico(cvisualParticulas3D, 0U);
					this.m_pHumo.Init(this.m_nCantidad, 0U, bitmapByName, 150U);
					this.m_pHumo.SetPos(this.m_vPosicion);
					this.m_pHumo.SetDark(this.m_bOscuro);
					this.m_pHumo.ActivarSistema(false);
					// The rate is the amount spread over the duration. For example, CANTIDAD 20
					// with DURACION 40 gives 0.5 particles per frame, and the counter starts at
					// one step.
					this.m_fParticulasPorFrame = (float)this.m_nCantidad / (float)this.m_nDuracion;
					this.m_fCounter = this.m_fParticulasPorFrame;
					bool esFuego = false;
					bool esVapor = false;
					// Exact parameter sets pick the preset. Amount, duration and radius of 1, 100,
					// 1 or 10, 9, 20 give steam, and 3, 10, 5 give fire. Any other set gives dark
					// or light chimney smoke, depending on OSCURO.
					if ((this.m_nCantidad == 1U && this.m_nDuracion == 100U && this.m_uRadio == 1U) || (this.m_nCantidad == 10U && this.m_nDuracion == 9U && this.m_uRadio == 20U))
					{
						esVapor = true;
					}
					if (this.m_nCantidad == 3U && this.m_nDuracion == 10U && this.m_uRadio == 5U)
					{
						esFuego = true;
					}
					GameToUnity.ParticleSystem particleSystem = GameToUnity.ParticleSystem.SmokeChimneyLight;
					if (!esFuego && !esVapor)
					{
						particleSystem = (this.m_bOscuro ? GameToUnity.ParticleSystem.SmokeChimneyDark : GameToUnity.ParticleSystem.SmokeChimneyLight);
					}
					else if (esFuego)
					{
						particleSystem = GameToUnity.ParticleSystem.FireBBQ;
					}
					else if (esVapor)
					{
						particleSystem = GameToUnity.ParticleSystem.SteamConstant;
					}
					this.pParticula = new CPSystemHumillo();
					if (this.pParticula.Init(particleSystem, this.m_vPosicion, TVector3.Zero, this.m_pBicho.m_nEscenario) != 1)
					{
						this.pParticula.ActivarSistema(false);
						CVisualParticulas3D cvisualParticulas3D2 = new CVisualParticulas3D();
						cvisualParticulas3D2.Init(this.pParticula);
					}
					else
					{
						// If the preset fails to start, pParticula is null and Run skips it.
						this.pParticula = null;
					}
					result = true;
				}
			}
		}
		return result;
	}

	private const uint TAMANO_MIN = 1U;

	private const uint TAMANO_MAX = 7U;

	private static readonly string[] s_TablaSmokes = new string[]
	{
		"Smoke10",
		"Smoke15",
		"Smoke20",
		"Smoke25",
		"Smoke30",
		"Smoke35",
		"Smoke"
	};

	private CPSystemHumillo pParticula;

	private uint m_nCantidad;

	private uint m_nDuracion;

	private uint m_uTamano;

	private uint m_uRadio;

	private bool m_bOscuro;

	private TVector3 m_vPosicion;

	private float m_fCounter;

	private float m_fParticulasPorFrame;

	private CVisualDinamico m_pVisualDinamico;

	private CPSystemSmoke m_pHumo;
}
