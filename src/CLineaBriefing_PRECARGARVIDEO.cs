using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

/// <summary>
/// Creates a video early, stops it, and hands it to the briefing for a later PRECARGADO video line.
/// </summary>
public class CLineaBriefing_PRECARGARVIDEO : CLineaBriefing
{
    private string m_pszFile;
    private TVectorI2 m_vPos;
    private int m_iTamX;
    private int m_iTamY;



    public CLineaBriefing_PRECARGARVIDEO ( )
    {
    }
    public override int Init ( CBriefing pBriefing , CMsb pMsbLinea )
    {
        int L_iRet;
        End();

        BorraVars();

        L_iRet = base.Init(pBriefing, pMsbLinea);
        if ( L_iRet == 0 )
        {
            // The resize flag is read but ignored; a preloaded video is always created without
            // resizing.
            bool bDummy = false; // esto aqui no se para que cojones te sirve, lo hago para reutilizar la funcion initmsbvideo
            L_iRet = CPeliculaVideo.InitMsbVideo(pMsbLinea, ref m_pszFile, ref m_vPos.x, ref m_vPos.y, ref m_iTamX, ref m_iTamY, ref bDummy);
        }

        if ( L_iRet != 0 )
        {
            LiberaVars();
            base.End();  // llamo al padre de la clase, en este caso ya esta hecho
        }

        return L_iRet;  // hay que devolver [M:USE_OF_RET_INT0]
    }

    public override void End ( )
    {
        if ( IsOk() )
        {
            LiberaVars();

            base.End();  // llamo al padre de la clase, en este caso ya esta hecho
        }
    }

    private void BorraVars ( )
    {
        m_pszFile = null;
        m_vPos = TVectorI2.Zero;
        m_iTamX = 0;
        m_iTamY = 0;
    }


    private void LiberaVars ( )
    {
        m_pszFile = null;
    }

    public override void NotificaPrimerRun ( )
    {
        if ( IsOk() )
        {
            CPeliculaVideo pVideo;
            // Stop right after creation so it does not play before its video line runs.
            pVideo = CPeliculaVideo.InitVideo(m_pszFile, m_vPos.x, m_vPos.y, m_iTamX, m_iTamY, false);
            if ( pVideo != null )
            {
                pVideo.Stop();
            }
            // It is handed over even when null, so the later line then sees no video.
            m_pBriefing.TomaVideoPrecargado(pVideo);
        }
    }
}
