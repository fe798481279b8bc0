/*
 * Holds what every action subclass shares: the bicho and its CComporUsuario after Attach, an ok
 * flag set by Init and cleared by End, and the wounded and facial-expression state. Subclasses
 * override the order, activation and deactivation hooks. This class supplies hit handling in
 * RecibeMensaje, the Run_Herido check called from Run, and the sound and facial-effect helpers.
 * Saving goes through SavEx, which serialises and then restores the CComporUsuario from its
 * caller, since Serialise does not store it. RegistroName and RegistroCreate convert between
 * actions and names through RegistroAcUsuario.
 */
using static UnityEngine.UI.GridLayoutGroup;
using System;

public class CAcUsuario
{
  /// <summary>
  /// Set by Init, cleared by End, and saved first by Serialise. When it loads as false, no other
  /// field is read.
  /// </summary>
  bool m_bOk;
  protected CBicho m_pBicho;
  protected CComporUsuario m_pComporUsuario;
  /// <summary>
  /// Set on MSG_ERES_IMPACTADO and cleared by Run_Herido once GetEstadoMuerte reports
  /// ST_MUERTE_CUMPLIDO. While it is set, PlaySonidoESA stays silent.
  /// </summary>
  protected bool m_bEstoySiendoHerido;
  protected TEstadoFacial m_EstadoFacialAPoner;
  /// <summary>
  /// A pending one-shot facial state, queued by PonerEfectoAfirmacion or PonerEfectoNegacion and
  /// consumed by the next RellenaInfoAliado.
  /// </summary>
  protected bool m_bHayQuePonerEstadoFacial;

  //-------------------
  //interfaz publica  -
  //-------------------
   public CAcUsuario()
    {
    m_bOk = false;
    }

  public virtual void End()
    {
    LiberaVars();
    m_bOk= false;
    }

  public virtual int Init(CMsb pMsb)
    {
    BorraVars();
    m_bOk = true;
    return 0;
    }

  public bool IsOk()
    {
    return m_bOk;
    }

  public virtual int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
    int iRes = 0;

    // State is cleared first. If either argument is null, both pointers stay null and 1 is
    // returned; otherwise 0 is returned.
    BorraVars();

    if ((pBicho != null) && (pComporUsuario != null))
    {
      m_pBicho = pBicho;
      m_pComporUsuario = pComporUsuario;
    }
    else
      iRes = 1;
    
    return iRes;
    }
  public virtual void Detach()
    {
    m_pBicho = null;
    m_pComporUsuario = null;
    }

  public virtual void Run()
    {
    Run_Herido();
    }
  //recibe orden usuario 
  public virtual bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        return false;
    }

  //recibe msg
  public virtual bool RecibeMensaje(int iMensaje, System.Object Param)
    {
    bool bContestado = true;
    TMensaje uMensaje = (TMensaje)iMensaje;

    if (TMensaje.MSG_ERES_IMPACTADO == uMensaje)
      {
        int iDanyo = 0;
        CMuerte.TModoMuerte uModoMuerte = CMuerte.TModoMuerte.M_NORMAL;
        // For MSG_ERES_IMPACTADO, Param is cast to TMsgImpacto. A hit reporting zero damage
        // deactivates the action with reason MUERTE. Every hit is then passed to RecibidoImpacto
        // and marked in both m_bEstoySiendoHerido and the FL_ESTOY_SIENDO_HERIDO flag.
        m_pComporUsuario.GetMuerte().GetDatosImpacto((TMsgImpacto)Param, ref iDanyo, ref uModoMuerte);
        if (iDanyo == 0)
        {
          IniciaDesactivacion(TMotivoDesactivacion.MUERTE);
        }

        m_pComporUsuario.RecibidoImpacto((TMsgImpacto)Param);

        m_bEstoySiendoHerido = true;

        m_pBicho.GetInfoAliado().FlagsGenerales2.Set(TInfoAliado.FL_ESTOY_SIENDO_HERIDO);

      }
    else    bContestado = false;

    return (bContestado);
    }
  //inicia activacion
  public virtual void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
    
    }
  public virtual void IniciaActivacionPorMensaje(int iMensaje, System.Object uParam)
    {

    }
  //inicia desactivacion
  public virtual void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
    
    }
  //pregunta estado
  public virtual bool CompruebaEstasActiva()
    {
    return true;
    }
  public virtual bool CompruebaPuedesSerDesactivada()
    {
    return true;
    }
  public virtual bool CompruebaPuedesSerDesactivadaPorGoto()
    {
    return false;
    }
  public virtual bool CompruebaPermitesTeletransporte()
    {
    return false;
    }
  public virtual void HasSidoTeletransportado()
    {
    }

  public virtual void PlaySonidoESA(CBicho pBicho, TTiposSonidos TipoSonido)
    {
    // Sounds are suppressed while the bicho is being hurt, and also when no bicho is given.
    if( pBicho != null && !m_bEstoySiendoHerido )
        Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(pBicho, TipoSonido);
    }

  //devuelve el id
  public virtual IdAU.Val GetId()
    {
    return (IdAU.Val.ID_AU_NULO);
    }
  public virtual void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        //pongo estado facial puntual sólo si no se ha usado ya en este ciclo
        if( m_bHayQuePonerEstadoFacial )
        {
            m_bHayQuePonerEstadoFacial = false;

            pInfoAliado.EstadoFacialPuntual = m_EstadoFacialAPoner;

        }

    }

  //cargar grabar.
  public virtual int SavEx(ISavRW _pRW,CComporUsuario pComporUsuario)
      {
        // Serialise must run first, because reading resets m_pComporUsuario to null through
        // BorraVars; the caller's CComporUsuario is assigned afterward.
        Serialise(_pRW);
        if (_pRW.IsReading())
        {
            m_pComporUsuario = pComporUsuario;
        }
      return 0;
      }

  public virtual void PostCarga()
    { 
    }
  public virtual void PostInit()
    {  
    }
  public virtual int Serialise(ISavRW _pRW)
      {
      if (_pRW.IsReading())
          BorraVars();
              
      // The field order is fixed: ok flag, bicho pointer, wounded flag, facial state as a Byte,
      // then the pending flag.
      m_bOk = _pRW.savType(m_bOk);
      if (m_bOk)
          {
          m_pBicho= _pRW.savPtr(m_pBicho);
          m_bEstoySiendoHerido = _pRW.savType(m_bEstoySiendoHerido);
          m_EstadoFacialAPoner = (TEstadoFacial)_pRW.savType((Byte)m_EstadoFacialAPoner);
          m_bHayQuePonerEstadoFacial = _pRW.savType(m_bHayQuePonerEstadoFacial);

        }

      return 0;
      }
  //--------------------
  //interfaz privada  --
  //--------------------
  void BorraVars()
    {
        m_pBicho = null;
        m_pComporUsuario = null;
        m_EstadoFacialAPoner = TEstadoFacial.F_NORMAL;
        m_bHayQuePonerEstadoFacial = false;
        m_bEstoySiendoHerido = false;
    }
  void LiberaVars()
    {
    m_pBicho = null;
    m_pComporUsuario =  null;
     }

  protected void PonerEfectoAfirmacion(CBicho pBicho, TTiposSonidos TipoSonido)
    {
      CMuerte pMuerte = m_pComporUsuario.GetMuerte();

      // The sound plays only while GetMuerte reports ST_SIN_HACER_NADA, but the facial state is
      // queued in every case.
      if (pBicho != null && pMuerte.GetEstado() == CMuerte.TEstado.ST_SIN_HACER_NADA)
        {
            Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(pBicho, TipoSonido);
        }


      m_bHayQuePonerEstadoFacial = true;
      m_EstadoFacialAPoner = TEstadoFacial.F_AFIRMANDO;
    }

  protected void PonerEfectoNegacion(CBicho pBicho, TTiposSonidos TipoSonido)
    {
      CMuerte pMuerte = m_pComporUsuario.GetMuerte();

      if (pBicho != null && pMuerte.GetEstado() == CMuerte.TEstado.ST_SIN_HACER_NADA)
        {
            Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESA(pBicho, TipoSonido);
        }

      m_bHayQuePonerEstadoFacial = true;
      m_EstadoFacialAPoner = TEstadoFacial.F_NEGANDO;

    }
  protected virtual void Run_Herido()
    {

    // Clears the wounded mark in both places once the hit or death handling reports
    // ST_MUERTE_CUMPLIDO, which re-enables PlaySonidoESA.
    if( m_bEstoySiendoHerido && m_pComporUsuario.GetEstadoMuerte()== CComporUsuario.TEstadoMuerte.ST_MUERTE_CUMPLIDO)
      {
      m_bEstoySiendoHerido = false;

      m_pBicho.GetInfoAliado().FlagsGenerales2.Clear(TInfoAliado.FL_ESTOY_SIENDO_HERIDO);
      }
    }

  public static string RegistroName(CAcUsuario pObj)
    {
    return (RegistroAcUsuario.GetTipoAcUsuario(pObj));
    }
  public static CAcUsuario RegistroCreate(string pszNombre)
    {
    return (RegistroAcUsuario.CreaAcUsuario(pszNombre));
    }
};
