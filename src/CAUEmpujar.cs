/*
 * Runs a push action as a state machine. The push order records the enemy, checks that it can be
 * pushed, walks to it and holds it in place. Each Run call then polls movement or animation to go
 * from walking to facing to playing the push sequence. puedoEmpujar is checked again before facing
 * and before pushing, and every exit goes through IniciaDesactivacion, which releases the enemy
 * and resets the fields.
 */
using System;

using UnityEngine;

public class CAUEmpujar : CAcUsuario
{

  /// <summary>
  /// Values stored in the Int32 m_uEstado and cast back in Run; EMPUJANDO blocks deactivation.
  /// </summary>
  private enum Estados
  {
    INACTIVO      = 0,
    YENDO         = 1,
    ENCARANDO     = 2,
    EMPUJANDO     = 3  //NOTE: secuencia
  }

  private Int32                  m_uEstado        = 0;
  /// <summary>
  /// Enemy chosen by the last push order; it is released with MSG_DEJA_QUIETO_PARA_GENTE on exit or
  /// when a new push order replaces it.
  /// </summary>
  private CBicho                 m_pEnemigo       = null;
  
  public CAUEmpujar  ()
  {
   
  }
  
  public override void End()
  {
    if ( IsOk() )
    {
      LiberaVars();
      base.End();
    }
  }
  
  public override Int32 Init ( CMsb pMsb )
  {
    BorraVars();
    return ( base.Init ( pMsb ) );
  }
  
  
  public override Int32 Attach  ( CBicho pBicho, CComporUsuario pComporUsuario )
  {
    return ( base.Attach ( pBicho, pComporUsuario ) );
  }

  public override void Run ()
  {
    base.Run();
    switch ( (Estados)m_uEstado )
    {
      case Estados.YENDO        : runYendo(); break;
      case Estados.ENCARANDO    : runEncarando(); break;
      case Estados.EMPUJANDO    : runEmpujando(); break;
    }
  }
  
  /// <summary>
  /// A null order returns true without doing anything; verbs not listed return false.
  /// </summary>
  public override bool    RecibeOrdenUsuario ( TOrdenUsuario pOrdenUsuario )
  {
    bool bRet = true;
    if ( pOrdenUsuario != null )
    {
		  switch ( pOrdenUsuario.m_Verbo )
		  {
		    case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
		    {
		      ordenDejarDeIr ( pOrdenUsuario );
		    }
		    break;
	      case TOrdenUsuario.Verbo.Val.V_EMPUJA:
		    {
		      ordenIrAEmpujar ( pOrdenUsuario );
		    }
		    break;
		    default: bRet = false; break;
      }
    }
    return bRet;
  }
  
  public override void    IniciaActivacionPorOrdenUsuario ( TOrdenUsuario pOrdenUsuario )
  {
    RecibeOrdenUsuario( pOrdenUsuario );
  }

  /// <summary>
  /// The sequence is removed only for a reason other than FIN_ACCION. Then the enemy, if any, is
  /// released, the character's own initiative is turned off, movement stops and the fields are
  /// reset.
  /// </summary>
  public override void IniciaDesactivacion ( TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION )
  {
    if ( motivo != TMotivoDesactivacion.FIN_ACCION ) 
    {
      m_pComporUsuario.QuitaSecuencia();
    }
    
    if ( m_pEnemigo != null )
    {
      m_pEnemigo.RecibeMensaje( (Int32)TMensaje.MSG_DEJA_QUIETO_PARA_GENTE, null );
    }
    m_pComporUsuario.ActivaIniciativaPropia(false);

    m_pComporUsuario.Para();
    BorraVars();
  }
  
  public override bool CompruebaEstasActiva()
  {
    return( m_uEstado != (Int32)Estados.INACTIVO );
  }
  
  public override bool CompruebaPuedesSerDesactivada()
  {
    // The action refuses deactivation while the push sequence is playing.
    return( m_uEstado != (Int32)Estados.EMPUJANDO );
  }
  
  public override void                            RellenaInfoAliado ( TInfoAliado pInfoAliado )
  {
    base.RellenaInfoAliado( pInfoAliado );
    pInfoAliado.FlagsLleva.SetFlagNum ( TInfoAliado.FL_LLEVA_EMPUJAR );
  }
  
  public override IdAU.Val GetId()
  {
    return ( IdAU.Val.ID_AU_EMPUJAR);
  }
  
  /// <summary>
  /// On read, fields are reset first; the state and the enemy must be read in the order written.
  /// Always returns 0.
  /// </summary>
  public override Int32 Serialise ( ISavRW _pRW )
  {
    if ( _pRW.IsReading() )
    {
      BorraVars();
    }
    
    base.Serialise ( _pRW );
    
    if ( IsOk() )
    {
      // Variables internas
      m_uEstado = _pRW.savType ( m_uEstado );
      m_pEnemigo  = _pRW.savPtr ( m_pEnemigo ) as CBicho;
    }
    
    return ( 0 );
  }
  
  //-- private
  private void runYendo()
  {
    // Walking to the enemy: it must still have cursor flag 4u set, the same test as puedoEmpujar,
    // or the action ends. Completed movement starts the turn; failed movement ends the action.
    bool bEnemigoOk = ( m_pEnemigo.GetFlagsCursor().IsSet( 4u ) );
    if ( bEnemigoOk )
    {
	    switch ( m_pComporUsuario.GetEstadoMovimiento () )
		  {
        case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
        { 
          ordenEncarar();
        }
        break;
        case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
		    {
		      IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
		    }
		    break;
    	}
		}
		else
		{
		  IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
		}
  }

  private void runEncarando()
  {
	  // A completed turn starts the push; a failed turn ends the action.
	  switch ( m_pComporUsuario.GetEstadoMovimiento () )
		{
      case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
      { 
        ordenEmpujar ();
      }
		  break;
      case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
		  {
		    IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
		  }
		  break;
    }
	}
  private void runEmpujando ()
  {
	  // Ends once the push animation stops executing.
	  if ( m_pComporUsuario.GetEstadoAnim () != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO )
	  {
      m_uEstado = (Int32)Estados.INACTIVO;
      IniciaDesactivacion ( TMotivoDesactivacion.FIN_ACCION );
    }
  }

  //--
  private void ordenIrAEmpujar ( TOrdenUsuario pOrdenUsuario )
  {
    // An enemy from an earlier order is released before the new one is taken. On a successful
    // approach the character takes its own initiative, the enemy is sent MSG_NO_ME_PUEDO_MOVER and
    // the affirmation effect plays. A target that cannot be pushed plays the negation effect
    // instead.
    if ( m_pEnemigo != null )
    {
      m_pEnemigo.RecibeMensaje( (Int32)TMensaje.MSG_DEJA_QUIETO_PARA_GENTE, null );
    }
    m_pEnemigo = pOrdenUsuario.u.pBicho;
    if ( puedoEmpujar() )
    {
      bool correr = false;
      if ( pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE )
      {
        correr = true;
      }
      CGestorEstadosLogicos.TEstadoLogico eLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
      int retVeteA = m_pComporUsuario.VeteABicho( m_pEnemigo, correr, eLogico, TTipoUso.USO_APROXIMAR );
		
		  if ( retVeteA == TInfoAccionUsuario.TRetVeteA.OK_VETE_A )
		  {
        m_pComporUsuario.ActivaIniciativaPropia ( true );
		    m_uEstado = (Int32)Estados.YENDO;
        m_pEnemigo.RecibeMensaje( (Int32)TMensaje.MSG_NO_ME_PUEDO_MOVER, null );
		    PonerEfectoAfirmacion( m_pBicho, TTiposSonidos.TS_EMPEZAR );
      }
      else
      {
        IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
      }
    }
    else
    {
		  PonerEfectoNegacion( m_pBicho, TTiposSonidos.TS_NEGACION );
      IniciaDesactivacion	( TMotivoDesactivacion.FIN_ACCION );
    }
  }
  
  private void ordenDejarDeIr ( TOrdenUsuario pOrdenUsuario )
  {
    // Stopping ends the action with the default FIN_ACCION reason, so no sequence is removed.
    IniciaDesactivacion();
  }

  //--
  private void ordenEncarar ()
  {
    // Turns towards the enemy's current position after the walk, or ends the action if the enemy
    // can no longer be pushed.
    if ( puedoEmpujar() )
    {
      TDescriptorPosicion posEnemigo = m_pEnemigo.GetDescPos_INSTANCE();
      m_pComporUsuario.EncaraHaciaPosicion( posEnemigo );
      m_uEstado = (Int32)Estados.ENCARANDO;
    }
    else
    {
      IniciaDesactivacion();
    }
  }
  
  private void ordenEmpujar ()
  {
    if ( puedoEmpujar() )
    {
      // The push sequence starts and the enemy is sent MSG_DEJA_QUIETO_YA; runEmpujando then waits
      // for the animation.
      m_pComporUsuario.PonSecuencia ( (uint)EIds.TLPC_EMPUJAR_AHI );
      m_pEnemigo.RecibeMensaje( (Int32)TMensaje.MSG_DEJA_QUIETO_YA, null );
      m_uEstado = (Int32)Estados.EMPUJANDO;
    }
    else
    {
      IniciaDesactivacion();
    }
  }


  //--
  private bool puedoEmpujar ()
  {
    // An enemy can be pushed when one is set and it has cursor flag 4u.
    return( m_pEnemigo != null && m_pEnemigo.GetFlagsCursor().IsSet( 4u ) );
  }

  private void BorraVars()
  {
    // Reset used by Init, loading and every deactivation.
    m_uEstado = (Int32)Estados.INACTIVO;
    m_pEnemigo = null;
  }

  private void LiberaVars()
  {
  }
}
