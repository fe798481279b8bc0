/*
 * Plays a video as a briefing background step. Init either parses the video file, position, size
 * and resize flag or, with PRECARGADO set, skips that and on the first run asks the briefing for
 * its preloaded video instead. The step finishes when the video ends or when there is no usable
 * video, and the last background run stops it.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

public class CLineaBriefing_STARTVIDEO : CLineaBriefing_STARTGENERICO
{
    private CPeliculaVideo m_pVideo;

    private string m_pszFile;
    private TVectorI2 m_vPos;
    private int m_iTamX;
    private int m_iTamY;

    // si la voy a usar precargada o no
    private bool m_bUsarPrecargado;

    private bool m_bResizear;


    public CLineaBriefing_STARTVIDEO ( )
    {
    }
    public override int Init ( CBriefing pBriefing , CMsb pmsbLinea , CBriefing.TTipoStart TipoStart )
    {
        int L_iRet = 0;
        End();

        BorraVars();

        L_iRet = base.Init(pBriefing, pmsbLinea, TipoStart);

        // PRECARGADO is read even when the base Init failed; with it set, the file and geometry
        // stay at their BorraVars values.
        m_bUsarPrecargado = pmsbLinea.FindKeyedBool("PRECARGADO", false);
        if ( L_iRet == 0 && !m_bUsarPrecargado)
        {
            L_iRet = CPeliculaVideo.InitMsbVideo(pmsbLinea, ref m_pszFile, ref m_vPos.x, ref m_vPos.y, ref m_iTamX, ref m_iTamY, ref m_bResizear);
        }

        if ( L_iRet != 0 )
        {
            LiberaVars();
            base.End();  // llamo al padre de la clase, en este caso ya esta hecho
        }

        if ( !IsOk() )
        {
            // Failure here returns 1 rather than the RET_FAIL_TRAP value used by the sibling
            // lines.
            return 1;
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
        if ( m_bUsarPrecargado )
        {
            m_pVideo = m_pBriefing.DameVideoPrecargado();
        }
        else
        {
            m_pVideo = CPeliculaVideo.InitVideo(m_pszFile, m_vPos.x, m_vPos.y, m_iTamX, m_iTamY, m_bResizear);
        }

        base.NotificaPrimerRun();
    }

    public override void NotificaUltimoRunBackGroung ( )
    {
        if ( m_pVideo != null )
        {
            if ( m_pVideo.IsOk() )
            {
                m_pVideo.Stop();
            }
        }
    }

    public override void RunBackGround ( )
    {
        // A null video, or one whose IsOk is false, counts as finished, so a video that failed to
        // start does not hold up the briefing.
        if ( m_pVideo != null && m_pVideo.IsOk() )
        {
            SetHasAcabadoBackGround(m_pVideo.IsFinPelicula());
        }
        else
        {
            SetHasAcabadoBackGround(true);  // si no hay libreria o video que reproducir lo ignoro
        }
    }

    public override void DrawBackGround ( CRenderContext prc )
    {
    }

    private void BorraVars ( )
    {
        m_pVideo = null;

        m_pszFile = null;
        m_vPos = TVectorI2.Zero;
        m_iTamX = 0;
        m_iTamY = 0;

        m_bUsarPrecargado = false;
        m_bResizear = false;
    }


    private void LiberaVars ( )
    {
        m_pVideo = null;
        m_pszFile = null;
    }
}
