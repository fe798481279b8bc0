/*
 * Moves a world viewer so it looks at a point, as a briefing background step. Init reads a target
 * creature or a POS vector, and a VELOCIDAD word. On the first run the inherited hook turns the
 * creature or position into map coordinates and starts the viewer moving. The background step
 * finishes once the viewer stops travelling, or at once when there is no viewer.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

public class CLineaBriefing_STARTGOTO : CLineaBriefing_STARTGENERICOOPERASOBREVISOR
{
    private TVector3 m_Pos;
    private float m_fAccMax;

    private CBicho m_pBicho;  // por si define la posicion a partir de un bicho ["extesiones" : pmsbLinea] se me antoja que hubiera sido mejor poder pasar todo este parseo al pasar el mensaje, pero en las misiones se lee rarete :/

    public CLineaBriefing_STARTGOTO ( )
    {
    }

    public override int Init ( CBriefing pBriefing , CMsb pmsbLinea , CBriefing.TTipoStart TipoStart , int iVisor )
    {
        int L_iRet = 0;
        End();

        BorraVars();

        if ( base.Init(pBriefing, pmsbLinea, TipoStart, iVisor) == 0 )
        {
            // The creature is looked up now, at Init, but its position is read only on the first
            // run, so the viewer aims at where the creature is at that moment.
            CMsb pmsbBicho = pmsbLinea.FindKey("BICHO");
            CMsb pmsbPos = pmsbLinea.FindKey("POS");
            if ( pmsbBicho != null )
            {
                string pszPal = pmsbBicho.GetStr();
                m_pBicho = Globals.g_pMundo.GetBichoPorToken(pszPal, true);
            }
            if ( pmsbPos != null )
            {
                pmsbPos.GetVector3(ref m_Pos);
            }

            const float K_VELOCIDAD_RAP = 80f;
            const float K_VELOCIDAD_LEN = 20f;
            const float K_VELOCIDAD_MULEN = 10f;
            const float K_VELOCIDAD_ULEN = 5f;

            // Matched without regard to case: RAPIDO gives 80, LENTO 20, MUY_LENTO 10 and
            // ULTRA_LENTO 5, while an absent or unknown word keeps the 40 set by BorraVars.
            string pszPalVel = pmsbLinea.FindKeyedStr("VELOCIDAD", "");
            if ( pszPalVel.Length > 0 )
            {
                if ( Base.stricmp(pszPalVel, "RAPIDO") == 0 )
                {
                    m_fAccMax = K_VELOCIDAD_RAP;
                }
                if ( Base.stricmp(pszPalVel, "LENTO") == 0 )
                {
                    m_fAccMax = K_VELOCIDAD_LEN;
                }
                if ( Base.stricmp(pszPalVel, "MUY_LENTO") == 0 )
                {
                    m_fAccMax = K_VELOCIDAD_MULEN;
                }
                if ( Base.stricmp(pszPalVel, "ULTRA_LENTO") == 0 )
                {
                    m_fAccMax = K_VELOCIDAD_ULEN;
                }
            }

            if ( L_iRet != 0 )
            {
                LiberaVars();
                base.End();  // llamo al padre de la clase, en este caso ya esta hecho
            }
        }

        if ( !IsOk() )
        {
            return Base.RET_FAIL_TRAP();
        }

        return 0;  // hay que devolver [M:USE_OF_RET_INT0]
    }

    public override void End ( )
    {
        if ( IsOk() )
        {
            LiberaVars();

            base.End();  // llamo al padre de la clase, en este caso ya esta hecho
        }
    }

    protected override void NotificaPrimerRunDeUnaOperacionSobreVisor ( )
    {
        if ( m_pVisor != null )
        {
            // Turns on smooth camera movement for the game instance; nothing in this class turns
            // it back off.
            OriginalGame.Instance().smoothCamera = true;
            CTransformacionMundo pTransMundo = m_pVisor.GetTransformacionMundo();
            TVector2 vPosVisor = default(TVector2);
            // A creature overrides any POS value, since its position replaces m_Pos here.
            if ( m_pBicho != null )
            {
                m_Pos = m_pBicho.GetPos();
            }
            // Converts the world position into the viewer's map coordinates, then asks the viewer
            // to aim there with a turn rate of 4 and the acceleration limit chosen in Init.
            pTransMundo.MundoAMapa(ref vPosVisor, m_Pos);

            const float K_RAP_GIRO_BUSCA_RADAR = 4f;
            m_pVisor.VisorVeAPunto(vPosVisor, K_RAP_GIRO_BUSCA_RADAR, m_fAccMax);
        }
    }



    public override void NotificaUltimoRunBackGroung ( )
    {
    }

    public override void RunBackGround ( )
    {
        if ( m_pVisor != null )
        {
            if ( m_pVisor.VisorEstaYendoAPunto() == false )
            {
                SetHasAcabadoBackGround(true);
            }
        }
        else
        {
            SetHasAcabadoBackGround(true);  // si no hay visor lo ignoro
        }
    }

    public override void DrawBackGround ( CRenderContext prc )
    {
    }

    private void BorraVars ( )
    {
        m_Pos = TVector3.Zero;
        m_fAccMax = 40f;
        m_pBicho = null;
    }


    private void LiberaVars ( )
    {
    }
}
