using UnityEngine;

//=============================================================
// Clase	: CGestorGiros
//=============================================================
public class CGestorGiros : ISavRWSerialise
{
	//=== Variables del Componente
	private bool m_bOk;
	private CGestorGiros.TState	   m_enmState;
	private TAngulo				       m_angAnguloRel;
	private TAngulo				       m_angVelActual;
	private bool					       m_bDecelerando;
	private float					       m_fUmbral;

	private TAngulo				 m_angDestAngle;	
	private TAngulo				 m_angVelAngular;
	private TAngulo				 m_angAcelAngular;
	private bool					m_bInc;


	// Parte variable.
	private bool					m_bPararEnElSiguienteRun;

	public enum TState
	{
		ST_PARADO,
		ST_GIRANDO,
		ST_GIRANDO_UNITARIO,
		// Stopped, under the name the tank's turret code uses.
		GI_QUIETO = ST_PARADO
	}


	public CGestorGiros()
	{
		m_bOk = false;
	}

	//==========================================================================================
	// Public methods
	//==========================================================================================
	///<summary>Inicializa el Componente</summary>
	public int Init(TAngulo Ang)
	{
		int			iRes = 0;

		End();
		BorraVars();
		m_angAnguloRel.Set(Ang);

		m_bOk = true;

		return iRes;
	}
	public int Init()
	{
		return Init(TAngulo.c_ZeroAng);
	}
	public void End()
	{
		if (IsOk())
		{
			LiberaVars();

			m_bOk = false;
		}
	}
	public bool IsOk()
	{
		return m_bOk;
	}

	//***************************************************************
	// METODOS
	//***************************************************************
	public int	Config(TAngulo AngRelInicial,float fVelAngular,float fAcelAngular,float fUmbral)
	{
		m_angAnguloRel.CopyFrom(AngRelInicial);
		m_angVelAngular.SetGrados(fVelAngular);
		m_angAcelAngular.SetGrados(fAcelAngular);
		m_fUmbral = fUmbral;

		return 0;
	}

	public void	SetAnguloRel(TAngulo Ang)
	{
		m_angAnguloRel.Set(Ang);
	}

	//==========================================================================================
	// Avisa al gestor de que quiero girar hasta el 'Angulo'
	//==========================================================================================
	public void Gira(TMsgPilotoGira pGira,bool bHacerElGiroCorto = true)
	{
		TAngulo    angDif = default;

		// Already within m_fUmbral of the target in either direction: nothing to turn, so stop
		// without touching the destination or the direction.
		if (
			m_angAnguloRel.GetDistancia(pGira.angAngulo).GetGrados() <= m_fUmbral ||
			pGira.angAngulo.GetDistancia(m_angAnguloRel).GetGrados() <= m_fUmbral
		)
		{
			m_enmState = CGestorGiros.TState.ST_PARADO;
			return;
		}

		m_angDestAngle.CopyFrom(pGira.angAngulo);

		// Determino la nueva direccion del giro
		angDif.SetResta(pGira.angAngulo,m_angAnguloRel);
		bool b =m_bInc;
		// With bHacerElGiroCorto false the sign is inverted so the unit takes the long way round.
		m_bInc = bHacerElGiroCorto ? angDif.EsPositivo() : !angDif.EsPositivo();

		// Si estaba girando flagueo el cambio de direccion. Si no estaba girando seteo la velocidad a la de 'Acelacion'
		// para que no arranque suavecito.
		if (m_enmState == CGestorGiros.TState.ST_GIRANDO)
			m_bDecelerando = !(b == m_bInc);
		else
			m_angVelActual.Set(m_angAcelAngular);	// La velocidad actual sera la de inicio.

		m_enmState = CGestorGiros.TState.ST_GIRANDO;

	}

	//==========================================================================================
	// Avisa al gestor de que quiero pararme
	//==========================================================================================
	public void Para()
	{
		m_enmState = CGestorGiros.TState.ST_PARADO;
	}


	//==========================================================================================
	// Avisa al gestor para que gire una unidad a derechas
	//==========================================================================================
	public void GiraClockWise()
	{
		bool	bAux = m_bInc;

		// Determino la nueva direccion del giro
		m_bInc = false;	// Giro Clockwise -->> parte negativa

		// Si estaba girando flagueo el cambio de direccion. Si no estaba girando seteo la velocidad a la de 'Acelacion'
		// para que no arranque suavecito.
		if (m_enmState == CGestorGiros.TState.ST_GIRANDO || m_enmState == CGestorGiros.TState.ST_GIRANDO_UNITARIO)
			m_bDecelerando = !(bAux == m_bInc);
		else
			m_angVelActual.Set(m_angAcelAngular);	// La velocidad actual sera la de inicio.

		m_bPararEnElSiguienteRun = false;

		m_enmState = CGestorGiros.TState.ST_GIRANDO_UNITARIO;
	}

	///<summary>Avisa al gestor para que gire una unidad a Izquierdas</summary>
	public void GiraNonClockWise()
	{
		bool	bAux = m_bInc;

		// Determino la nueva direccion del giro
		m_bInc = true;	// Giro NonClockwise -->> parte positiva

		// Si estaba girando flagueo el cambio de direccion. Si no estaba girando seteo la velocidad a la de 'Acelacion'
		// para que no arranque suavecito.
		if (m_enmState == CGestorGiros.TState.ST_GIRANDO || m_enmState == CGestorGiros.TState.ST_GIRANDO_UNITARIO)
			m_bDecelerando = !(bAux == m_bInc);
		else
			m_angVelActual.Set(m_angAcelAngular);	// La velocidad actual sera la de inicio.

		m_bPararEnElSiguienteRun = false;
			
		m_enmState = CGestorGiros.TState.ST_GIRANDO_UNITARIO;
	}

	/////////////////////////////////////////////////////////////////
	//	                         Run                               //
	/////////////////////////////////////////////////////////////////

	public void Run()
	{
		if (m_enmState == CGestorGiros.TState.ST_GIRANDO)
			Run_Girando();
		else if (m_enmState == CGestorGiros.TState.ST_GIRANDO_UNITARIO)
			Run_GirandoUnitario();
	}

	//===============================
	// Get
	//===============================

	public TAngulo	GetAnguloDestino()
	{
		return m_angDestAngle;
	}

	public TAngulo GetAnguloRel()
	{
		return m_angAnguloRel;
	}

	public CGestorGiros.TState GetEstado()
	{
		return m_enmState;
	}

	public TAngulo GetVelAngular()
	{
		return m_angVelActual;
	}

	/// <summary>
	/// Sign follows the direction the heading is actually moving: while decelerating after a
	/// reversal it still moves the old way, so the sign flips against m_bInc.
	/// </summary>
	public TAngulo GetVelAngularSigned()
	{
		var ang = new TAngulo();

		ang.CopyFrom(m_angVelActual);

		if(m_bDecelerando ? m_bInc : !m_bInc)
		{
			ang.SetNegate();
		}

		return ang;
	}

	public bool IsGiroClockWise()
	{
		return !m_bInc;
	}

	public bool EstaGirando()
	{
		return m_enmState == CGestorGiros.TState.ST_GIRANDO;
	}


	public int	Serialise(ISavRW _pRW)
	{
		if(_pRW.IsReading())
		{
			// On read the fields are reset first so a saved m_bOk of false leaves a clean stopped
			// state.
			BorraVars();
		}

		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk) {
			// The state is stored as a byte; the TState values must stay within byte range and
			// keep their order for old saves to load.
			m_enmState = (CGestorGiros.TState)(_pRW.savType((byte)m_enmState));
			m_angAnguloRel = _pRW.savType(m_angAnguloRel);
			m_angVelActual = _pRW.savType(m_angVelActual);
			m_bDecelerando = _pRW.savType(m_bDecelerando);
			m_fUmbral = _pRW.savType(m_fUmbral);
			m_angDestAngle = _pRW.savType(m_angDestAngle);
			m_angVelAngular = _pRW.savType(m_angVelAngular);
			m_angAcelAngular = _pRW.savType(m_angAcelAngular);
			m_bInc = _pRW.savType(m_bInc);
			m_bPararEnElSiguienteRun = _pRW.savType(m_bPararEnElSiguienteRun);
		}

		return 0;
	}

	
	//==========================================================================================
	// Private methods
	//==========================================================================================
	///<summary>Pone correctamente las variables</summary>
	private void BorraVars()
	{
		m_enmState = CGestorGiros.TState.ST_PARADO;
		m_angAnguloRel.SetZero();
		m_angVelActual.SetZero();
		m_bDecelerando = false;

		m_angDestAngle.SetZero();
		m_angVelAngular.SetZero();
		m_angAcelAngular.SetZero();
		// With the angular speed just zeroed this gives a default threshold of 1 degree; Config
		// overwrites it.
		m_fUmbral = m_angVelAngular.GetGrados() + 1.0f;	
		m_bInc= true;

		m_bPararEnElSiguienteRun = false;
	}

	///<summary>Libera los recursos tomados</summary>
	private void LiberaVars()
	{
		return;	// (por ahora)
	}


	///***************************************************************
	///** Modificadores
	// ***************************************************************
	private void Run_Girando()
	{
		// Distance is tested both ways round because GetDistancia may not be symmetric; the turn
		// continues while either measure is at or above m_fUmbral.
		if (
		   m_angAnguloRel.GetDistancia(m_angDestAngle).GetGrados() >= m_fUmbral ||  
		   m_angDestAngle.GetDistancia(m_angAnguloRel).GetGrados() >= m_fUmbral
			)
		{
			// After a direction change the heading keeps moving the old way (opposite to m_bInc)
			// while speed drops by one acceleration step per Run; once speed goes negative it
			// restarts at the acceleration value in the new direction.
			if (m_bDecelerando)
			{
				if (!m_bInc)
				{
					m_angAnguloRel.SetSuma(m_angAnguloRel,m_angVelActual);

				}
				else
				{
					m_angAnguloRel.SetResta(m_angAnguloRel,m_angVelActual);
				}

				if (m_angVelActual.EsNegativo())
				{
					m_bDecelerando = false;
					m_angVelActual.Set(m_angAcelAngular);
				}
				else
				{
					m_angVelActual.SetResta(m_angVelActual,m_angAcelAngular);
				}
			}
			else
			{
				if (m_bInc)
				{
					 m_angAnguloRel.SetSuma(m_angAnguloRel,m_angVelActual);

				}
				else
				{
					m_angAnguloRel.SetResta(m_angAnguloRel,m_angVelActual);
				}

				// Speed grows by one acceleration step per Run until it is no longer below
				// m_angVelAngular, so it can end up to one step above it.
				if(m_angVelActual.EsMenorQue(m_angVelAngular))
				{
					m_angVelActual.SetSuma(m_angVelActual,m_angAcelAngular);
				}
			}
		}
		else
		{
			// Inside the threshold the heading snaps exactly onto the destination, so small
			// overshoots from the last step are discarded.
			m_enmState = CGestorGiros.TState.ST_PARADO;
			m_angAnguloRel.CopyFrom(m_angDestAngle);
		}
	}



	private void Run_GirandoUnitario()
	{
		if (m_bDecelerando)
		{
			if (!m_bInc)
			{
				m_angAnguloRel.SetSuma(m_angAnguloRel,m_angVelActual);

			}
			else
			{
				m_angAnguloRel.SetResta(m_angAnguloRel,m_angVelActual);
			}

			if (m_angVelActual.EsNegativo())
			{
				m_bDecelerando = false;
				m_angVelActual.Set(m_angAcelAngular);
			}
			else
			{
				m_angVelActual.SetResta(m_angVelActual,m_angAcelAngular);
			}

		}
		else
		{
			if (m_bInc)
			{
				m_angAnguloRel.SetSuma(m_angAnguloRel,m_angVelActual);

			}
			else
			{
				m_angAnguloRel.SetResta(m_angAnguloRel,m_angVelActual);
			}

			if (m_angVelActual.EsMenorQue(m_angVelAngular))
			{
				m_angVelActual.SetSuma(m_angVelActual,m_angAcelAngular);
			}
		}

		// A unit turn lasts two Run calls: the first sets the flag, the second clears it and
		// stops. GiraClockWise and GiraNonClockWise reset the flag, so repeated input keeps the
		// turn going.
		if (m_bPararEnElSiguienteRun)
		{
			m_bPararEnElSiguienteRun = false;
			m_enmState = CGestorGiros.TState.ST_PARADO;
		}
		else
		{
			m_bPararEnElSiguienteRun = true;
		}
	}
}
