/*
 * Drives a two-stage seaplane escape and sends a configured pilot to where allies are lost. Init
 * reads the pilot's token, a zone name and the plane's tick settings, creates the escape
 * chuminada, registers it with the world and optionally reads debug switches. RecibeEvento waits
 * for TOCO, or for EVU4 when a debug switch allows it, to start the escape, then waits for CHAC,
 * which reports that the plane has left. Only the chuminada's ID is kept across saves. The pilot
 * pointer is resolved again by token before the first run and after each load.
 */
using UnityEngine;
 
public class CIntendencia_IS
: CIntendenciaLocal
{
    // ==============================
    // function --- PUBLIC
    // ==============================

    public override int Init(CMsb pMsb)
    {
        int iRes = Base.RET_OK;

        End();

        BorraVars();

        string pSzAux;

        // El piloto de la lancha
        CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "PILOTO_LANCHA", out pSzAux,"" ,"ERR: falta el par�metro PILOTO_LANCHA en Intendencia local.\n" );

        // Only the token is stored here; BuscaPuntero finds the pilot creature later.
        m_PilotoLancha.SetToken(pSzAux);

        // La zona de donde manda al Pepe a por la lancha
        CMsb.INIT_STR_OBLIGATORIO_FMT( pMsb, "ZONA_MANDAR_LANCHA", out pSzAux,"" ,"ERR: falta el par�metro ZONA_MANDAR_LANCHA en Intendencia local.\n" );
		// The zone name is turned into a zone number here; until then BorraVars leaves it at -1.
		int zona = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona( pSzAux, true );
        m_uZonaMandarLancha = zona;

        // Both tick counts default to 0 when their keys are missing and are passed to the
        // chuminada as uint.
        int iTicksRetroceder = pMsb.FindKeyedInt( MSBKEY_TICKS_RETROCEDER_AVION, 0 );
        int iTicksAvanzar    = pMsb.FindKeyedInt( MSBKEY_TICKS_AVANZAR_AVION, 0);

        m_pChumiAvion = (CChumi_HuidaHidroavion)RegistroChumis.CreaChuminada("HUIDA_HIDROAVION");
        // If the chuminada cannot be created, this block is skipped and Init still succeeds with
        // ID 0. If the chuminada's own Init fails, iRes fails and the base Init() below is not
        // run.
        if ((m_pChumiAvion != null) && (iRes == Base.RET_OK))
        {
			iRes = m_pChumiAvion.Init((uint)iTicksRetroceder, (uint)iTicksAvanzar);
            if (iRes == Base.RET_OK)
            {
			   // The ID, not the reference, is kept and saved, and RecibeEvento fetches the
			   // chuminada again by this ID.
			   m_iIDChumiAvion = m_pChumiAvion.GetID();
                
                // Esta chuminada es de 3D... que narices tiene que ser pintada por la capa 2D?
                Globals.g_pMundo.Inserta_Chuminada(m_pChumiAvion);
            }
        }

        if (iRes == Base.RET_OK)
        {
            // The DEPURACION block is optional; Init fails only when the block is present and
            // reading it fails.
            CMsb pMsbDepuracion     = pMsb.FindKey( "DEPURACION" );
            int  iResDepuracion     = Base.RET_OK;

            //NOTA, dejamos aqui la posibilidad de no tener MSBs de depuraci�n
            if (pMsbDepuracion != null)
            {
                iResDepuracion = Init_Depuracion(pMsbDepuracion);
            }

            if (pMsbDepuracion != null && iResDepuracion != Base.RET_OK)
            {
                iRes = Base.RET_FAIL;
            }
        }

        if (iRes == Base.RET_OK)
        {
            Init();
        }

        return iRes;
    }

    // --------------------------------------

    public override void End()
    {
        if (IsOk() == true)
        {
            LiberaVars();
        }
    }

    // --------------------------------------

    public override uint GetId()
    {
        return 4;
    }

    // --------------------------------------

    public override void EVI_PerdidoAliado(CBicho pBicho, TDescriptorPosicion DPos)
    {
        // The pilot must have been resolved, and the lost ally's sector must lie in the configured
        // zone. The pilot is then sent to the position where the ally was lost.
        if (    m_PilotoLancha.pBicho != null
                && DPos.pSector != null
                && Globals.g_pMundo.GetIntendencia().GetZonas().EstaSectorEnZona(DPos.pSector, (uint)m_uZonaMandarLancha) == true
            )
        {
            m_PilotoLancha.pBicho.RecibeMensaje(TMensaje.MSG_TE_MANDO_A_PUNTO, DPos);
        }
    } //de la funci�n EVI_PerdidoAliado(...)

    // --------------------------------------

    public override void RecibeEvento(uint Ev)
    {
        switch (m_EstadoMision)
        {
            case TEstadoMision.EM_ESPERANDO_TODO_CONSEGUIDO: {
                // TOCO always starts the escape. EVU4 starts it only when bTodoConseguidoConEVU4
                // was set to true.
                if ( ((Ev == Base.STR2FLI('E','V','U','4') ) && m_Depuracion.bTodoConseguidoConEVU4 == true)
                   || Ev == Base.STR2FLI('T','O','C','O') )
                {
                    m_pChumiAvion = (CChumi_HuidaHidroavion)Globals.g_pMundo.GetChuminadaPorID(m_iIDChumiAvion);
                    if (m_pChumiAvion != null)
                    {
                        m_pChumiAvion.EmpiezaHuida();
                    }
                    // The state advances even if the chuminada is no longer found, so the escape
                    // can be triggered only once.
                    m_EstadoMision = TEstadoMision.EM_ESPERANDO_AVION_HUIDO;
                }
                
                break;
            }
            case TEstadoMision.EM_ESPERANDO_AVION_HUIDO:
            {
                // CHAC drops the reference and shows the end message. The state does not change,
                // so another CHAC shows the message again.
                if(Ev == Base.STR2FLI('C','H','A','C'))
                {
					m_pChumiAvion = null;
					Globals.g_pGestorAplicacion.NotificaMensajeTexto(MSG_FIN_CHUMI_HIDROAVION);
                }
                break;
            }
            
        } //del switch

    } //de la funci�n RecibeEvento(...)

    // --------------------------------------

    public override void Draw(CRenderContext _pRC)
    {
    }

    // --------------------------------------

    public override void Run()
    {
        base.Run();
    }

    // --------------------------------------

    public override void AntesPrimerRun()
    {
        // Resolves the pilot creature from its token; EVI_PerdidoAliado does nothing while the
        // pilot is unresolved.
        m_PilotoLancha.BuscaPuntero(true);
    }

    // --------------------------------------

    public override void PostCargaBichos()
    {
        m_PilotoLancha.BuscaPuntero(true);
    }

    // --------------------------------------

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading() == true)
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk() == true)
        {
            // Fields are written and read in this fixed order after the base data; changing the
            // order breaks existing saves.
            m_PilotoLancha              .Serialise(_pRW);
            // The mission state is stored as a byte.
            m_EstadoMision              = (TEstadoMision)_pRW.savType((byte)(m_EstadoMision));
            m_uZonaMandarLancha         = _pRW.savType(m_uZonaMandarLancha);
            m_iIDChumiAvion             = _pRW.savType(m_iIDChumiAvion);
            m_Depuracion                .Serialise(_pRW);
            miSav(_pRW);
        }

        return Base.RET_OK;
    }




    // ==============================
    // function --- PRIVATE
    // ==============================

    private void BorraVars()
    {
        m_PilotoLancha.BorraVars();
        // -1 marks the zone as not yet read from the configuration.
        m_uZonaMandarLancha         = -1;
        m_EstadoMision              = TEstadoMision.EM_ESPERANDO_TODO_CONSEGUIDO;
        m_pChumiAvion               = null;
        m_iIDChumiAvion             = 0;
        m_Depuracion.BorraVars();
    }

    // --------------------------------------

    private void LiberaVars()
    {
        //NO_HAY_NADA_QUE_HACER
    }

    // --------------------------------------

    private int miSav(ISavRW _pRW)
    {
        return Base.RET_OK;
    }

    // --------------------------------------

    private string GetLitEstadoMision()
    {
        // Fallback text for any state without a named case, EM_MISION_CUMPLIDA included.
        string szLitEstado = "ESTADO_DESCONOCIDO";

        switch (m_EstadoMision)
        {
            case TEstadoMision.EM_ESPERANDO_TODO_CONSEGUIDO:
                szLitEstado = "ESPERANDO_TODO_CONSEGUIDO";
                break;

            case TEstadoMision.EM_ESPERANDO_AVION_HUIDO:
                szLitEstado = "ESPERANDO_AVION_HUIDO";
                break;
        } //del switch

        return szLitEstado;
    }

    // --------------------------------------

    private int Init_Depuracion(CMsb pMsb)
    {
        int iRes = Base.RET_OK;

        if (Base.RET_OK == Base.RET_OK)
        {
            CMsb pMsbActivarAvioConEVU3 = pMsb.FindKey( MSBKEY_ACTIVAR_AVION_CON_EVU3 );

            if(pMsbActivarAvioConEVU3 != null)            
            {
                m_Depuracion.bActivarAvionConEVU3 = pMsbActivarAvioConEVU3.GetBool();
            }
            else
            {
                m_Depuracion.bActivarAvionConEVU3 = false;
            }
        }

        //EXPLICACI�N DEL TRUCO DE ENGA�O
        //En vez de ir a por (EVU4 || TOCO) vamos a hacer (EVU4 && m_Depuracion == true) || TOCO
        //si hemos seteado a false.
        if (iRes == Base.RET_OK)
        {
            // Defaults to false, so EVU4 never starts the escape unless the key explicitly enables
            // it.
            m_Depuracion.bTodoConseguidoConEVU4 = false;

            CMsb pMsbTodoConseguidoConEVU4 = pMsb.FindKey( MSBKEY_TODO_CONSEGUIDO_CON_EVU4 );

            if (pMsbTodoConseguidoConEVU4 != null)
            {
                m_Depuracion.bTodoConseguidoConEVU4 = pMsbTodoConseguidoConEVU4.GetBool();
            }
            else
            {
                m_Depuracion.bTodoConseguidoConEVU4 = false;
            }
        }

        return iRes;
    } //de la funci�n Init_Depuracion(CMsb pMsb)




    // ==============================
    // ENUMS --- PRIVATE
    // ==============================

    private enum TEstadoMision
    {
        EM_ESPERANDO_TODO_CONSEGUIDO,
        EM_ESPERANDO_AVION_HUIDO,
        EM_MISION_CUMPLIDA
    } //de la enumeraci�n TEstadoMision




    // ==============================
    // CLASS --- CIntendencia_IS::TDepuracion
    // ==============================

    private class TDepuracion
    {
        /// <summary>
        /// Both switches start false, so a mission without a DEPURACION block behaves as if no
        /// debug option were set.
        /// </summary>
        public TDepuracion()
        {
            BorraVars();
        }

        // --------------------------------------

        public void BorraVars() {
            bActivarAvionConEVU3        = false;
            bTodoConseguidoConEVU4      = false;
        }

        // --------------------------------------

        public int Serialise(ISavRW _pRW)
        {
            bActivarAvionConEVU3        = _pRW.savType(bActivarAvionConEVU3);
            bTodoConseguidoConEVU4      = _pRW.savType(bTodoConseguidoConEVU4);
            
            return Base.RET_OK;
        }

        // --------------------------------------
    
        public bool bActivarAvionConEVU3;
        public bool bTodoConseguidoConEVU4;

    } //de la clase CIntendencia_IS::TDepuracion




    // ==============================
    // ATRIBUTOS --- PRIVATE
    // ==============================

    private const string MSBKEY_ACTIVAR_AVION_CON_EVU3   = "ACTIVAR_HELICES_CON_EVU3";
    private const string MSBKEY_TODO_CONSEGUIDO_CON_EVU4 = "ACTIVAR_HUIDA_CON_EVU4";
    private const string MSBKEY_TICKS_RETROCEDER_AVION   = "TICKS_RETROCEDER_AVION";
    private const string MSBKEY_TICKS_AVANZAR_AVION      = "TICKS_AVANZAR_AVION";

    // ---------------------------------------------
    
    private TBichoToken          m_PilotoLancha             = new TBichoToken();
    /// <summary>
    /// Debug switches read from the optional DEPURACION block and saved together with the mission
    /// state.
    /// </summary>
    private CIntendencia_IS.TDepuracion m_Depuracion = new CIntendencia_IS.TDepuracion();

    private CIntendencia_IS.TEstadoMision     m_EstadoMision;
    /// <summary>
    /// Zone number from ZONA_MANDAR_LANCHA, or -1 before configuration; it is cast to uint when a
    /// sector is checked against it.
    /// </summary>
    private int                  m_uZonaMandarLancha;
    private int                  m_iIDChumiAvion;

    private CChumi_HuidaHidroavion  m_pChumiAvion;

    // --------------------------------------

    private const string MSG_FIN_CHUMI_HIDROAVION = "MSG_HIDROAVION_SE_HA_IDO";

} //de la clase CIntendencia_IS
