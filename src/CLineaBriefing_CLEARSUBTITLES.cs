/*
 * Clears the on-screen subtitle on every tick and keeps its briefing line running while a tick
 * countdown stays positive. Init only reads a TIMER value. The countdown itself is loaded through
 * SetTimer, and TerminaEjecucionForzosamente zeroes it so the next Run ends the line.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

public class CLineaBriefing_CLEARSUBTITLES : CLineaBriefing
{
    private bool m_bOk;

    private int m_iTimerMax;

    private int m_iTimerActual;

    private bool m_bNotificadoPrimerRun;

    public CLineaBriefing_CLEARSUBTITLES ( )
    {
        m_bOk = false;
    }

    public override int Init ( CBriefing pBriefing , CMsb pmsbLinea )
    {
        int L_iRet = 0;

        End();

        BorraVars();

        m_pBriefing = pBriefing;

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

    /// <summary>
    /// Calls SetSubtitleText with no arguments, then decrements the countdown and returns true
    /// while it is still above zero. From the 0 that BorraVars leaves, the first call returns
    /// false; after SetTimer(3) the calls return true, true, false.
    /// </summary>
    public override bool Run ( )
    {
        GameUIManager.SetSubtitleText();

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

        // True only when the line had no TIMER value or had TIMER 0.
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
