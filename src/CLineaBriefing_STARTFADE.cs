/*
 * Counts out a fade over a number of ticks as a briefing background step. Init reads the tick
 * count, the start and end levels, an optional RGB colour and the MANTENER flag. The first run
 * resets the tick counter, and each background run advances it.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

public class CLineaBriefing_STARTFADE : CLineaBriefing_STARTGENERICO
{

    private float m_fIni;
    private float m_fFin;

    private int m_iTicksFade;
    private int m_iTicksHechos;

    private uint m_r;
    private uint m_g;
    private uint m_b;

    private bool m_bMantener;

    public CLineaBriefing_STARTFADE ( )
    {
    }
    public override int Init ( CBriefing pBriefing , CMsb pMsb , CBriefing.TTipoStart TipoStart )
    {
        End();

        BorraVars();

        int L_iRet = base.Init(pBriefing, pMsb, TipoStart);

        if ( L_iRet == 0 )
        {
            m_iTicksFade = pMsb.FindKeyedInt("TICKS", 30);  // 1 segundo y medio
            m_fIni = pMsb.FindKeyedFloat("INI", 0f);
            m_fFin = pMsb.FindKeyedFloat("FIN", 1f);

            m_bMantener = pMsb.FindKeyedBool("MANTENER", false);

            // Keeps the levels within 0 to 1, with start not above end: INI -0.5 becomes 0, FIN
            // 1.2 becomes 1, and INI 0.8 with FIN 0.5 sets INI to 0.5.
            if ( m_fIni < 0f )
            {
                m_fIni = 0f;
            }
            if ( m_fFin > 1f )
            {
                m_fFin = 1f;
            }
            if ( m_fIni > m_fFin )
            {
                m_fIni = m_fFin;
            }

            // opcionales
            CMsb pmsbRGB = pMsb.FindKey("RGB");
            if ( pmsbRGB != null )
            {
                // RGB is read as three indexed integers; without the key the colour stays 0, 0, 0
                // from BorraVars.
                m_r = (uint)pmsbRGB.GetByIndex(0).GetInt();
                m_g = (uint)pmsbRGB.GetByIndex(1).GetInt();
                m_b = (uint)pmsbRGB.GetByIndex(2).GetInt();
            }
        }

        if ( ( L_iRet != 0 ) )
        {
            LiberaVars();
            base.End();  // llamo al padre de la clase, en este caso ya esta hecho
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

    public override void NotificaPrimerRun ( )
    {
        // Restarts the count so a rerun line fades again from the start.
        m_iTicksHechos = 0;

        base.NotificaPrimerRun();
    }

    public override void NotificaUltimoRunBackGroung ( )
    {
        /////////////
    }

    public override void RunBackGround ( )
    {
        SetHasAcabadoBackGround(false);    // hasta que se demuestre lo contrario

        // With TICKS 30, the 30th call reaches the limit and marks the background finished, unless
        // MANTENER is set, in which case it stays active. A TICKS of 0 or less never enters this
        // branch, so the step never finishes by itself.
        if ( m_iTicksHechos < m_iTicksFade )
        {
            m_iTicksHechos++;
            if ( m_iTicksHechos >= m_iTicksFade )
            {
                if ( m_bMantener == false )
                {
                    SetHasAcabadoBackGround(true);
                }
            }
        }
    }

    public override void DrawBackGround ( CRenderContext prc )
    {
    }

    private void BorraVars ( )
    {
        m_iTicksFade = 0;
        m_iTicksHechos = 0;
        m_r = 0;
        m_g = 0;
        m_b = 0;
        m_fIni = 0f;
        m_fFin = 0f;

        m_bMantener = false;
    }


    private void LiberaVars ( )
    {
    }
}
