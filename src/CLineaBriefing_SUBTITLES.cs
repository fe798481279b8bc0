/*
 * Shows a subtitle chosen by a SUB key for as long as a tick countdown stays positive. On every
 * tick Run passes the key, and a text part taken from it, to the UI. The countdown is loaded
 * through SetTimer and zeroed by TerminaEjecucionForzosamente.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

public class CLineaBriefing_SUBTITLES : CLineaBriefing
{
    private string m_subKey;

    private bool m_bOk;

    private int m_iTimerMax;

    private int m_iTimerActual;

    private bool m_bNotificadoPrimerRun;

    public CLineaBriefing_SUBTITLES ( )
    {
        m_bOk = false;
    }
    public override int Init ( CBriefing pBriefing , CMsb pmsbLinea )
    {
        int L_iRet = 0;
        End();

        BorraVars();

        m_pBriefing = pBriefing;

        string pszSub = pmsbLinea.FindKeyedStr("SUB", "");
        // The key is kept as given; an empty SUB splits into one part and shows the key alone.
        m_subKey = pszSub;

        if ( pmsbLinea != null )
        {
            m_iTimerMax = pmsbLinea.FindKeyedInt("TIMER", 0);
        }

        if ( L_iRet == 0 )
        {
            m_bOk = true;
        }
        else
        {
            LiberaVars();
            L_iRet = Base.RET_FAIL_TRAP();
        }

        return L_iRet;
    }

    public override void End ( )
    {
        if ( m_bOk )
        {
            LiberaVars();

            m_bOk = false;
        }
    }

    public override bool Run ( )
    {
        // The key is split on underscores. A key with fewer than three parts is shown without
        // subtitle text.
        string[] keyParts = m_subKey.Split('_');
        // For example, BRF_01_05 splits into three parts and sends 01 as text; BRF_01_05_A has
        // four parts and sends 05; BRF_01_00 has 00 as its third part and sends the key alone.
        if (keyParts.Length > 2 && keyParts[2] != "00")
        {
            string subtitleText;
            if (keyParts.Length == 4)
            {
                string parts = keyParts[2];
                subtitleText = parts;
            }
            else
            {
                var parts = keyParts[1];
                subtitleText = parts;
            }
            GameUIManager.SetSubtitleText(m_subKey, subtitleText);
        }
        else
        {
            GameUIManager.SetSubtitleText(m_subKey);
        }

        // Same countdown as the clearing line: after SetTimer(2) the calls return true and then
        // false, and from 0 the first call returns false.
        m_iTimerActual--;
        if ( m_iTimerActual > 0 )
        {
            return true;
        }

        return false;
    }

    public override void Draw ( CRenderContext prc )
    {
    }

    public override void NotificaPrimerRun ( )
    {
    }

    public override void NotificaMensajeTextoRecibido ( string pszMensaje )
    {
    }

    public override void NotificaEventoRecibido ( uint uEv )
    {
    }

    public override void NotificaUltimoRunAntesDePasarASiguienteLinea ( )
    {
    }

    public override bool ContinuarEjecutandoMismoFrame ( )
    {

        // True when TIMER was absent or 0.
        return m_iTimerMax == 0;

    }

    public override void SetTimer ( int iNumTicks )
    {
        m_iTimerActual = iNumTicks;
    }

    public override void TerminaEjecucionForzosamente ( )
    {
        SetTimer(0);
    }

    private void BorraVars ( )
    {
        m_iTimerMax = 0;
        m_iTimerActual = 0;

        m_bNotificadoPrimerRun = false;
    }


    private void LiberaVars ( )
    {
    }
}
