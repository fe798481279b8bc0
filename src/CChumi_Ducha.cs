/*
 * Places a looping particle effect at a fixed position in one scenario. The position and scenario
 * come either from a CMsb record (keys "POS" and "ESC") or from explicit arguments. Both Init
 * overloads run base initialisation, store the scenario and position, then call CreaParticulas.
 * Its success becomes m_bOk, and Init returns 0 on success and 1 on failure. Run animates the
 * particles only while the scenario is visible, and HaTerminado always returns false, so the
 * effect never ends by itself.
 */
using UnityEngine;

public class CChumi_Ducha : CChuminada
{
	public CChumi_Ducha()
	{
		this.BorraVars();
	}

	public override int Init(CMsb pMsb)
	{
		bool falloBase = base.Init() == 1;
		if (!falloBase)
		{
			pMsb.FindKeyedVector3("POS", ref this.m_vPos);
			this.m_iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pMsb.FindKey("ESC").GetStr());
			this.m_bOk = this.CreaParticulas();
			if (!this.m_bOk)
			{
				this.LiberaVars();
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

	public virtual int Init(int iEscenario, TVector3 vPos)
	{
		bool falloBase = base.Init() == 1;
		if (!falloBase)
		{
			this.m_iEscenario = iEscenario;
			this.m_vPos = vPos;
			this.m_bOk = this.CreaParticulas();
			if (!this.m_bOk)
			{
				this.LiberaVars();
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
		if (this.m_pParticulas != null)
		{
			if (Globals.g_pMundo.EsVisibleEscenario(this.m_iEscenario))
			{
				this.m_pParticulas.Run();
				this.m_pParticulas.ActivaParticulas();
			}
			else
			{
				this.m_pParticulas.DesactivaParticulas();
			}
		}
	}

	public override bool HaTerminado()
	{
		return false;
	}

	public void LiberaVars()
	{
		this.m_pParticulas = null;
	}

	public void BorraVars()
	{
		this.m_pParticulas = null;
	}

	private bool CreaParticulas()
	{
		bool result = false;
		this.m_pParticulas = null;
		this.m_pParticulas = new CGestorParticulas();
		if (this.m_pParticulas != null)
		{
			TVector3 pos = this.m_vPos;
			// The manager is initialised 50 units below the stored position, so a z of 100 gives
			// 50, while the particle itself is placed at the unshifted m_vPos.
			pos.z -= 50f;
			if (this.m_pParticulas.Init((uint)this.m_iEscenario, pos, TAngulo.c_ZeroAng, 1u, 20f, 50f, false) == 0)
			{
				this.m_pParticulas.SetParticula(0, 4, this.m_vPos, new TVector3(0f, 0f, 0.3f), 0, -1);
				result = true;
			}
		}
		return result;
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
			this.m_vPos = _pRW.savType(this.m_vPos);
			// Only the scenario and position are stored, so on load the particle manager is
			// rebuilt from them rather than read from the stream.
			if (_pRW.IsReading())
			{
				this.CreaParticulas();
			}
		}
		return 0;
	}

	private CGestorParticulas m_pParticulas;

	private int m_iEscenario;

	private TVector3 m_vPos;
}
