/*
 * Holds the briefing script at this line until a condition clears. For SOLO_TIMER it counts down
 * its own TIMER value. For any other start type it waits while the briefing still runs a
 * background step of that type.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

public class CLineaBriefing_WAIT : CLineaBriefing
{
    private CBriefing.TTipoStart m_TipoStart;
    private int m_iTimer;   // solo para el SOLO_TIMER


    public CLineaBriefing_WAIT ( )
    {
    }

    public int Init ( CBriefing pBriefing , CMsb pmsbLinea , CBriefing.TTipoStart TipoStart )
    {
        int L_iRet = 0;
        End();

        BorraVars();
        // aqui nada

        if ( base.Init(pBriefing, pmsbLinea) == 0 )
        {
            if ( pmsbLinea != null )
            {
                // TIMER is read for every type but counted only under SOLO_TIMER.
                m_iTimer = pmsbLinea.FindKeyedInt("TIMER", 0);
            }

            m_TipoStart = TipoStart;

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

    public override void SetTimer ( int iNumTicks )  // solo para el solo timer
    {
        // Loads the local countdown and also forwards the count to the base timer.
        m_iTimer = iNumTicks;
        base.SetTimer(iNumTicks);
    }

    private void BorraVars ( )
    {
        m_TipoStart = CBriefing.TTipoStart.UNDEF;
        m_iTimer = 0;
    }


    private void LiberaVars ( )
    {
    }

    public override bool Run ( )
    {
        bool bRunLinea = false;

        bool HaSidoUnSoloTimer = false;
        if ( m_TipoStart == CBriefing.TTipoStart.SOLO_TIMER )
        {
            HaSidoUnSoloTimer = true;
            //////
            m_iTimer--;
            // With TIMER 3 the calls return true, true, false as the count goes from 3 to 2, from
            // 2 to 1 and from 1 to 0; a TIMER of 0 or less ends on the first call.
            if ( m_iTimer > 0 )
            {
                bRunLinea = true;
            }
        }

        if ( HaSidoUnSoloTimer == false )
        {
            // For other types the line stays while the briefing reports that a background of the
            // same type, such as WAVE or VIDEO, is still running.
            if ( m_pBriefing.IsEjecutingBackGround(m_TipoStart) )
            {
                bRunLinea = true;
            }
        }

        return bRunLinea;
    }

    private bool EsWaitDeRed ( )
    {
        return ( ( m_TipoStart == CBriefing.TTipoStart.WAVE ) || ( m_TipoStart == CBriefing.TTipoStart.WAVE1 ) || ( m_TipoStart == CBriefing.TTipoStart.WAVE2 ) || ( m_TipoStart == CBriefing.TTipoStart.WAVE3 ) || ( m_TipoStart == CBriefing.TTipoStart.VIDEO ) );
    }
}
