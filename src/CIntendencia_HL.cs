using UnityEngine;

/// <summary>
/// Mission logic that starts the plane scene on event TOCO and takes the bomb-disposal ghost out of
/// play after a fixed time.
/// </summary>
public class CIntendencia_HL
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

        // The scene is built here and found again by its id, because the id is what gets saved.
        m_pChumiAvion = (CChumi_AvionetaHielo)RegistroChumis.CreaChuminada("AVIONETA_HIELO");

        if ((m_pChumiAvion != null) && (iRes == Base.RET_OK))
        {
            iRes = m_pChumiAvion.Init();
            
            if (iRes == Base.RET_OK)
            {
                m_iIDChumiAvion = m_pChumiAvion.GetID();
                // Esta chuminada es de 3D... que narices tiene que ser pintada por la capa 2D?
                Globals.g_pMundo.Inserta_Chuminada(m_pChumiAvion);
            }
        }

        if (iRes == Base.RET_OK)
        {
            Init();
        }
        
        // Runs even when Init fails, and runs again after loading because sector flags are not
        // part of the save.
        BodgeSectors();

        return iRes;
    } //de la funci�n Init(...)
    
    // --------------------------------------

    void BodgeSectors()
    {
        // HACK: due to the crappy sector mechanism unable to support complex 3D stuff we can't have 
        // simultaneous floor_wide layers, so we actually want to not differentiate sector terms here.
        
        CMundoSectores sectors = Globals.g_pMundo.GetMundoSectores();
        uint[] sectorsToBodgeSeaWater = 
        {
            894, 895, 896, 898, 899, 921
        };

        for (int i = 0; i < sectorsToBodgeSeaWater.Length; i++ ) 
        {
            // Map 0 is used directly; these sector numbers belong to that map.
            sectors.GetMapa(0).GetSector(sectorsToBodgeSeaWater[i]).m_waterBodgeFlag = true;
        }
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
        return 3;
    }

    // --------------------------------------

    public override void Run()
    {
        // Peque�o Hack "Hielo Recargado"
        if (Globals.g_pJuego.GetVueltaPartida() > 1100)
        {
            DesactivarGhostArtificiero();
        }

        base.Run();
    }

    // --------------------------------------

    public override void AntesPrimerRun()
    {
        m_pGhostArtificiero = Globals.g_pMundo.GetBichoPorToken(TOKEN_GHOST_ARTIFICIERO, true);
        // Calls base.Run, not base.AntesPrimerRun.
        base.Run();
    }

    // --------------------------------------

    public override void RecibeEvento(uint Ev)
    {
        // NOTIFICACIONES!!!
        // @ evento: TOCO
        if(Ev == TOCO)
        {  
            // The pointer is found again from the saved id, since after a load only the id is
            // still valid.
            m_pChumiAvion = (CChumi_AvionetaHielo) Globals.g_pMundo.GetChuminadaPorID(m_iIDChumiAvion);
            if (m_pChumiAvion != null) 
            {
                m_pChumiAvion.PonerEnMarcha();
            }
            return;
        }

        // @ evento: CHAC (chuminada acabada)
        if(Ev == CHAC)
        {
            m_pChumiAvion = null;
            Globals.g_pGestorAplicacion.NotificaMensajeTexto(MSG_FIN_CHUMI_AVION);
            return;
        }
    
    } //de la funci�n RecibeEvento(...)

    // --------------------------------------

    public override void PostCargaBichos()
    {
        m_pGhostArtificiero = Globals.g_pMundo.GetBichoPorToken(TOKEN_GHOST_ARTIFICIERO, true);

        // On load the ghost is always taken out, whatever the game turn.
        DesactivarGhostArtificiero();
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
            m_iIDChumiAvion = _pRW.savType(m_iIDChumiAvion);
        }

        if (_pRW.IsReading() == true)
        {
            BodgeSectors();
        }

        //Par�metros pasados por m�sb no serializables

        return Base.RET_OK;
    } //de la funci�n Serialise(...)




    // ==============================
    // function --- PRIVATE
    // ==============================

    void BorraVars()
    {
        m_pChumiAvion = null;
        m_iIDChumiAvion = 0;

        m_pGhostArtificiero = null;
    }

    // --------------------------------------

    void LiberaVars()
    {
    }

    // --------------------------------------
    
    private void DesactivarGhostArtificiero()
    {
        // Skipped if the ghost is missing or already marked TF_MATA, so repeat calls do nothing.
        if (m_pGhostArtificiero != null && (m_pGhostArtificiero.GetFlags().IsSet( CBicho.TFlags.FL_BICHO_MUERTO ) == false))
        {
            // Lo puse as� ya que me parece m�s intuitivo
            m_pGhostArtificiero.GetVista().GetFlagsAQuienVeo().Clear(1);
            Globals.g_pMundo.SacaBichoDeListas(m_pGhostArtificiero, 8, true);
            m_pGhostArtificiero.SetPintable(false);
        }
    } //de la funci�n DesactivarGhostArtificiero()




    // ==============================
    // ATRIBUTOS --- PRIVATE
    // ==============================

    private const string MSG_FIN_CHUMI_AVION     = "AVION_HA_TERMINADO";
    private const string TOKEN_GHOST_ARTIFICIERO = "GHOST_ARTIFICIERO";

    private static readonly uint TOCO = Base.STR2FLI('T', 'O', 'C', 'O'); // ID del evento se asocia con el token TOKEN_PARAM_A_TOCADO
    private static readonly uint CHAC = Base.STR2FLI('C', 'H', 'A', 'C'); // ID del evento se asocia con el token TOKEN_EVENTO_CHUMI_ACABADA 

    // --------------------------------------

    private CChumi_AvionetaHielo m_pChumiAvion;
    private int                  m_iIDChumiAvion;

    private CBicho m_pGhostArtificiero;

} //de la clase CIntendencia_HL
