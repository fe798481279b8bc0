/*
 * Runs a Fire-type particle system at a given position and direction in a scenario for a limited
 * number of ticks. It also registers a dynamic visual in that scenario that draws the particles.
 * Init discards any previous state, stores its arguments and calls CreaFuego. Run counts the
 * duration down and switches the system off at zero, and HaTerminado reports done once the system
 * itself finishes. Saving stores only the parameters; loading rebuilds the system and the visual
 * through MiSav.
 */
using UnityEngine;

public class CChumi_Fuego : CChuminada
{
	public CChumi_Fuego()
	{
		this.m_bOk = false;
	}

	public virtual int Init(int iEscenario, TVector3 vPos, uint uDuracion, uint uRadio, uint nParticulas, TVector3 vDir)
	{
		// End runs first so that a fire already set up on this object has its visual removed
		// before BorraVars clears the fields that point to it.
		this.End();
		this.BorraVars();
		bool fallo = base.Init() == 1;
		if (!fallo)
		{
			this.m_iEscenario = iEscenario;
			this.m_uDuracion = uDuracion;
			this.m_uRadio = uRadio;
			this.m_nParticulas = nParticulas;
			this.m_Direccion = vDir;
			this.m_Posicion = vPos;
			this.m_bOk = this.CreaFuego();
			if (!this.m_bOk)
			{
				this.LiberaVars();
			}
		}
		bool bOk = this.IsOk();
		int result;
		if (bOk)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	public override void Run()
	{
		// The duration is counted down once per Run call: with 3 the system is deactivated on the
		// third call, and with 0 on the first. The system keeps running after deactivation so that
		// the existing particles can play out.
		if (this.m_uDuracion > 0u)
		{
			this.m_uDuracion -= 1u;
		}
		if (this.m_uDuracion == 0u)
		{
			this.m_pSystem.DesactivarSistema();
		}
		this.m_pSystem.Run();
	}

	public override bool HaTerminado()
	{
		return this.m_pSystem.IsFinished();
	}

	public void LiberaVars()
	{
		// The visual is removed from the scenario's EMV only when both the scenario description
		// and its EMV exist.
		this.m_pSystem = null;
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(this.m_iEscenario);
		if (descEscenario != null && descEscenario.GetEmv() != null)
		{
			descEscenario.GetEmv().BorrarVisualDinamico(this.m_pVisualDinamico);
		}
	}

	public void BorraVars()
	{
		this.m_iEscenario = 0;
		this.m_uDuracion = 0u;
		this.m_pSystem = null;
		this.m_pVisualDinamico = null;
	}

	public int MiSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.CreaFuego();
		}
		return 0;
	}

	private bool CreaFuego()
	{
		CBitmap[] panimaciones = new CBitmap[]
		{
			Globals.g_RecursosEfectosEspeciales.GetBitmapByName("Lanzallamas01")
		};
		if (panimaciones != null)
		{
			this.m_pSystem = new CPSystemLanzaLLamas();
			this.m_pSystem.Init(GameToUnity.ParticleSystem.Fire, this.m_Posicion, this.m_Direccion, this.m_iEscenario);
			this.m_pSystem.ActivarSistema(false);
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(this.m_iEscenario);
			// The dynamic visual gets a single graphic slot holding a CVisualParticulas3D bound to
			// m_pSystem, a 10 by 30 cylinder volume, the fire's position and a zero angle.
			this.m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
			this.m_pVisualDinamico.SetNumVisualesGraficos(1u);
			this.m_pVisualDinamico.GetVolume().InitCylinder(10f, 30f);
			CVisualParticulas3D cvisualParticulas3D = new CVisualParticulas3D();
			cvisualParticulas3D.Init(this.m_pSystem);
			this.m_pVisualDinamico.SetVisualGrafico(cvisualParticulas3D, 0u);
			this.m_pVisualDinamico.SetPos(this.m_Posicion);
			this.m_pVisualDinamico.SetAngle(TAngulo.c_ZeroAng);
			this.m_pVisualDinamico.SetEsVolEspecial(true);
		}
		return panimaciones != null;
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
			this.m_iEscenario = _pRW.savType(this.m_iEscenario);
			this.m_uRadio = _pRW.savType(this.m_uRadio);
			this.m_nParticulas = _pRW.savType(this.m_nParticulas);
			this.m_uDuracion = _pRW.savType(this.m_uDuracion);
			this.m_Direccion = _pRW.savType(this.m_Direccion);
			this.m_Posicion = _pRW.savType(this.m_Posicion);
			this.MiSav(_pRW);
		}
		return 0;
	}

	private int m_iEscenario;

	private uint m_uRadio;

	private uint m_nParticulas;

	private uint m_uDuracion;

	private TVector3 m_Direccion;

	private TVector3 m_Posicion;

	private CPSystemLanzaLLamas m_pSystem;

	private CVisualDinamico m_pVisualDinamico;
}
