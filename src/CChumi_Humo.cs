/// <summary>
/// Runs a smoke particle system at a position for a set number of ticks, optionally with a velocity
/// that decays each tick. Init stores the arguments and calls crea_particulas, whose result becomes
/// m_bOk; Init returns 0 on success and 1 on failure. Run counts the duration down and deactivates
/// the system once, after which HaTerminado waits for the system to report finished. AcabaHumo
/// stops emission early. Saving stores the parameters and the ended flag; loading rebuilds the
/// system through Sav, already deactivated if the smoke had ended.
/// </summary>
public class CChumi_Humo : CChuminada
{
	public CChumi_Humo()
	{
		this.BorraVars();
	}

	public virtual int Init(int _iEscenario, TVector3 _tPos, uint _uNumParticulas, uint _uEsperaCreacion, bool _bDark, uint _uDuracion, TVector3 _pVel)
	{
		bool fallo = base.Init() == 1;
		if (!fallo)
		{
			this.m_iEscenario = _iEscenario;
			this.m_uDuracion = _uDuracion;
			this.m_uNumParticulas = _uNumParticulas;
			this.m_Posicion = _tPos;
			this.m_uEsperaCreacion = _uEsperaCreacion;
			this.m_bDark = _bDark;
			// The velocity is taken, and m_bHayVel set, only when IsValid accepts it; otherwise
			// m_vVel keeps the zero from BorraVars.
			if (_pVel.IsValid())
			{
				this.m_vVel = _pVel;
				this.m_bHayVel = true;
			}
			this.m_bOk = this.crea_particulas();
			if (!this.m_bOk)
			{
				this.dispose_all();
			}
		}
		bool bOk = this.m_bOk;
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
		if (!this.m_bAcabado)
		{
			// With a duration of 2, Run decrements to 1 and then 0 and deactivates on the third
			// call. m_bAcabado keeps this from happening again.
			if (this.m_uDuracion != 0u)
			{
				this.m_uDuracion -= 1u;
			}
			else
			{
				this.m_pSmokeSystem.DesactivarSistema();
				this.m_bAcabado = true;
			}
		}
		if (this.m_bHayVel)
		{
			// With a velocity, each tick raises z by 1 and scales the velocity by 0.88, so after 5
			// ticks it is about 0.53 of its starting size.
			this.m_Posicion.z += 1f;
			GlobalMembers.ScaleVector(ref this.m_vVel, this.m_vVel, 0.88f);
		}
		this.m_pSmokeSystem.Run();
	}

	public override bool HaTerminado()
	{
		return this.m_pSmokeSystem.IsFinished();
	}

	public void AcabaHumo()
	{
		this.m_pSmokeSystem.DesactivarSistema();
	}

	public void LiberaVars()
	{
		if (this.m_pSmokeSystem != null)
		{
			this.m_pSmokeSystem.End();
		}
		this.m_pSmokeSystem = null;
	}

	public void BorraVars()
	{
		this.m_bAcabado = false;
		this.m_iEscenario = 0;
		this.m_pSmokeSystem = null;
		this.m_uDuracion = 0u;
		this.m_vVel = TVector3.Zero;
		this.m_bHayVel = false;
		this.m_uNumParticulas = 0u;
		this.m_uNumParticulasLogicas = 0u;
	}

	public int Sav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.crea_particulas();
		}
		CChumi_Humo.TParticula tparticula = null;
		for (uint i = 0u; i < this.m_uNumParticulasLogicas; i += 1u)
		{
			if (tparticula == null)
			{
				tparticula = new CChumi_Humo.TParticula();
			}
			if (_pRW.IsReading())
			{
				tparticula.pParticula.Init(null);
			}
			tparticula.pParticula.Serialise(_pRW);
		}
		return 0;
	}

	private bool crea_particulas()
	{
		bool result = false;
		this.m_pSmokeSystem = new CPSystemSmoke();
		// Init returns 1 on failure. On success the system is positioned, given the dark flag and
		// activated unless the smoke had already ended, which matters when it is rebuilt after a
		// load.
		if (this.m_pSmokeSystem.Init(this.m_uNumParticulas, this.m_uEsperaCreacion, null, 150u) != 1)
		{
			this.m_pSmokeSystem.SetPos(this.m_Posicion);
			this.m_pSmokeSystem.SetDark(this.m_bDark);
			if (!this.m_bAcabado)
			{
				this.m_pSmokeSystem.ActivarSistema(false);
			}
			else
			{
				this.m_pSmokeSystem.DesactivarSistema();
			}
			result = true;
		}
		return result;
	}

	private void dispose_all()
	{
		this.LiberaVars();
	}

	public override int Serialise(ISavRW _pRW)
	{
		// Fields are reset before reading, then exchanged in a fixed order that must match between
		// save and load; Sav then rebuilds the system.
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (this.IsOk())
		{
			this.m_iEscenario = _pRW.savType(this.m_iEscenario);
			this.m_bAcabado = _pRW.savType(this.m_bAcabado);
			this.m_uDuracion = _pRW.savType(this.m_uDuracion);
			this.m_uNumParticulas = _pRW.savType(this.m_uNumParticulas);
			this.m_uNumParticulasLogicas = _pRW.savType(this.m_uNumParticulasLogicas);
			this.m_uEsperaCreacion = _pRW.savType(this.m_uEsperaCreacion);
			this.m_bDark = _pRW.savType(this.m_bDark);
			this.m_Posicion = _pRW.savType(this.m_Posicion);
			this.m_bHayVel = _pRW.savType(this.m_bHayVel);
			this.m_vVel = _pRW.savType(this.m_vVel);
			this.Sav(_pRW);
		}
		return 0;
	}

	private int m_iEscenario;

	private bool m_bAcabado;

	private uint m_uDuracion;

	private uint m_uNumParticulas;

	private uint m_uNumParticulasLogicas;

	private uint m_uEsperaCreacion;

	private bool m_bDark;

	private TVector3 m_Posicion;

	private bool m_bHayVel;

	private TVector3 m_vVel;

	private CPSystemSmoke m_pSmokeSystem;

	private class TParticula
	{
		public CParticula3D pParticula;

		public TVector3 vJitter;
	}
}
