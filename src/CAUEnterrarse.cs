/*
 * Sends the creature to a point, plays a digging sequence and then a burial sequence, and leaves
 * it buried and drawn at 0.15 alpha until an exit order. Run moves E_YENDO to E_CAVANDO to
 * E_ENTERRADO as the movement and animation states complete. E_FRENANDO waits for a requested
 * stop. m_bVisto latches whether flag 4 was set on the creature during the approach or the
 * digging. If it never was, burial takes the creature out of the world lists with 12u, and
 * deactivation puts it back. IniciaDesactivacion restores opaque drawing and clears every field,
 * so any failure returns to E_INACTIVO.
 */
using UnityEngine;
public class CAUEnterrarse : CAcUsuario
{
	private enum eEstado
	{
		E_INACTIVO = 0,
		E_YENDO,
		E_CAVANDO,
		E_ENTERRADO,
		E_FRENANDO
	}
	
	/// <summary>
	/// Holds an eEstado value as an int. It is cast for each comparison and saved as an int.
	/// </summary>
	private           int m_uEstado;
	/// <summary>
	/// Set when the burial sequence starts. puedoEnterrarme checks it, so a second bury order while
	/// already buried deactivates the action.
	/// </summary>
	private           bool m_bEnterrado;
	/// <summary>
	/// Once true, it stays true until BorraVars or a new accepted bury order clears it.
	/// </summary>
	private           bool m_bVisto;
	private TDescriptorPosicion   m_DescPos = new TDescriptorPosicion();

	public CAUEnterrarse() {}
	
	public override void End()
	{
		if( IsOk() )
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Init( CMsb pMsb )
	{
		BorraVars();
		return base.Init( pMsb );
	}

	public override int Attach( CBicho pBicho, CComporUsuario pComporUsuario )
	{
		return base.Attach( pBicho, pComporUsuario );
	}

	public override void Run()
	{
		base.Run();

		// E_ENTERRADO and E_INACTIVO have no per-tick work. A buried creature stays that way until
		// an order or a deactivation ends the action.
		switch( (eEstado)m_uEstado )
		{
			case eEstado.E_YENDO:    { runYendo();    } break;
			case eEstado.E_CAVANDO:  { runCavando();  } break;
			case eEstado.E_FRENANDO: { runFrenando(); } break;
		}
	}
	
	public override bool RecibeOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		bool    bRes = true;
		if (pOrdenUsuario != null)
		{
			switch (pOrdenUsuario.m_Verbo)
			{
				case TOrdenUsuario.Verbo.Val.V_ENTIERRATE:
					ordenIrAEnterrarse(pOrdenUsuario);
					break;
					
				case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
					ordenDejarDeIr( pOrdenUsuario );
					break;
				
                case TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO:
                // Both exit orders confirm with a sound and deactivate, which unburies the
                // creature and restores its drawing.
                case TOrdenUsuario.Verbo.Val.V_SAL_DEL_HOYO:
					PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);

					IniciaDesactivacion();
					break;
				
				// Unknown verbs return false. A null order returns true without doing anything.
				default:
					bRes = false;
					break;
			}	
		}

		return bRes;
	}
	
	public override void IniciaActivacionPorOrdenUsuario( TOrdenUsuario pOrdenUsuario )
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}
	
	public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// Opacity is restored first, whether or not the creature was ever buried.
		m_pBicho.GetAnimador().GetGameObject().GetComponent<AbiInstance>().GetModelRender().SetAlphaBlended(false, 1f);

		if (motivo != TMotivoDesactivacion.FIN_ACCION)
		{
			m_pComporUsuario.QuitaSecuencia();
		}
            
		// Mirrors the removal in ordenEnterrarse, which happens only when buried and unseen. This
		// check must come before BorraVars, which clears both flags.
		if (m_bEnterrado && !m_bVisto)
		{
			Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 12u, true );
		}
                
		m_pComporUsuario.Para();
		m_pComporUsuario.ActivaIniciativaPropia(false);
		BorraVars();
	}

	public override bool CompruebaEstasActiva()
	{
		return ( m_uEstado != (int)eEstado.E_INACTIVO);
	}
	
	public override bool CompruebaPuedesSerDesactivada()
	{
		// Interruptible only while inactive or walking. Digging, buried and braking all refuse.
		return ( m_uEstado == (int)eEstado.E_INACTIVO || m_uEstado == (int)eEstado.E_YENDO);
	}
	
	public override void RellenaInfoAliado( TInfoAliado pInfoAliado )
	{
		base.RellenaInfoAliado( pInfoAliado );
		if( m_bEnterrado )
		{
			pInfoAliado.FlagsGenerales.Set(524288u);
		}
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_ENTERRARSE;
	}

	public override int Serialise( ISavRW _pRW )
	{
		if( _pRW.IsReading() ) { BorraVars(); }

		base.Serialise( _pRW );

		if( IsOk() )
		{
			// Order on save and load: state, buried, seen, position. Loading a buried creature
			// reapplies the 0.15 alpha that ordenEnterrarse had set.
			m_uEstado                  = _pRW.savType(                   m_uEstado );
			m_bEnterrado               = _pRW.savType(                m_bEnterrado );
			m_bVisto                   = _pRW.savType(                    m_bVisto );
			m_DescPos.Serialise( _pRW );
			if( _pRW.IsReading() && m_bEnterrado )
			{
				m_pBicho.GetAnimador().GetGameObject().GetComponent<AbiInstance>().GetModelRender().SetAlphaBlended(true, 0.15f);
			}
		}

		return 0;
	}
	
	private void runYendo()
	{
		switch( m_pComporUsuario.GetEstadoMovimiento() )
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:	
				// Each tick of walking checks again that burial is still allowed and latches flag
				// 4 into m_bVisto.
				if( puedoEnterrarme() )
				{
					if( !m_bVisto ) { m_bVisto = m_pBicho.GetFlags().IsSet( 4u ); }
				}
				else
				{
					IniciaDesactivacion();
				}
				break;

			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				ordenCavar();
				break;

			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion();
				break;
		}
	}

	private void runCavando()
	{
		switch( m_pComporUsuario.GetEstadoAnim() )
		{
			case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:	
				if( puedoEnterrarme() )
				{
					if( !m_bVisto ) { m_bVisto = m_pBicho.GetFlags().IsSet( 4u ); }
				}
				else
				{
					IniciaDesactivacion();
				}
				break;

			case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
				ordenEnterrarse();
				break;

			// Any animation state other than executing or completed ends the action.
			default:
				IniciaDesactivacion();
				break;

		}
	}

	private void runFrenando()
	{
		// Any movement state other than executing, completed or failed alike, ends the action.
		if( m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO )
		{
			IniciaDesactivacion();
		}
	}

	private void ordenIrAEnterrarse( TOrdenUsuario pOrdenUsuario )
	{
		// The target is stored before the checks. A rejected order is then cleared again by
		// BorraVars inside IniciaDesactivacion.
		m_DescPos.Posicion = pOrdenUsuario.u.Pos.Posicion;
		m_DescPos.pSector = pOrdenUsuario.u.Pos.pSector;

		if( puedoEnterrarme() )
		{
			// A new order while walking retargets. In the digging, buried or braking states it
			// deactivates instead.
			if( m_uEstado==(int)eEstado.E_INACTIVO || 
				m_uEstado==(int)eEstado.E_YENDO)
			{
				bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;

				CGestorEstadosLogicos.TEstadoLogico pEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();

				if( m_pComporUsuario.VeteAPunto( m_DescPos.Posicion, m_DescPos.pSector, bCorre, pEstadoLogico ) == 0 )
				{
					m_pComporUsuario.ActivaIniciativaPropia(true);
					
					m_uEstado           = (int)eEstado.E_YENDO;
					
					// A new approach starts with the creature counted as unseen.
					m_bVisto            = false;
						
					PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
						
				}
				else
				{
					PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);

					IniciaDesactivacion();
				}
			}
			else
			{
				IniciaDesactivacion();
			}
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private void ordenDejarDeIr( TOrdenUsuario pOrdenUsuario )
	{
		if( m_uEstado == (int)eEstado.E_YENDO )
		{
			// Braking is used only in the EL_NORMAL logical state. In any other state the action
			// ends directly.
			if( m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL )
			{
				m_pComporUsuario.Frena();
				m_uEstado = (int)eEstado.E_FRENANDO;
			}
			else
				IniciaDesactivacion();
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private void ordenCavar()
	{
		if( puedoEnterrarme() )
		{
			m_pComporUsuario.PonSecuencia( 729u );
			m_uEstado = (int)eEstado.E_CAVANDO;
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private void ordenEnterrarse()
	{
		if( puedoEnterrarme() )
		{
			m_pComporUsuario.PonSecuencia( 730u );

			m_uEstado = (int)eEstado.E_ENTERRADO;                                           
			m_bEnterrado = true;

			m_pBicho.GetAnimador().GetGameObject().GetComponent<AbiInstance>().GetModelRender().SetAlphaBlended(true, 0.15f);

			if( !m_bVisto ) 
			{ 
				// Only an unseen creature is removed. IniciaDesactivacion reinserts it with the
				// same 12u and true arguments.
				Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 12u, true ); }
		}
		else
		{
			IniciaDesactivacion();
		}
	}

	private bool puedoEnterrarme()
	{
		// The only condition checked is that the creature is not already buried.
		return !m_bEnterrado;
	}

	private void BorraVars()
	{
		m_uEstado          = (int)eEstado.E_INACTIVO;
		m_bEnterrado       = false;
		m_bVisto           = false;
		m_DescPos.Posicion = TVector3.Zero;
		m_DescPos.pSector  = null;
	}
	
	private void LiberaVars()
	{

	}

}
