/*
 * Shows a background bitmap from a graphics resource library during a briefing. Init records the
 * LIB and BMP names and the DIRMIS flag. The first run builds the library path, loads the library
 * and hands the named bitmap to Unity as the intro image. The last background run drops the
 * library and clears that image, and the background step never reports itself finished.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

public class CLineaBriefing_STARTBMP : CLineaBriefing_STARTGENERICO
{
    private CGraphicsResourceLibrary m_pResourceLibrary;

    private CBitmap m_pBitmapFondo;

    //  // son unas variables que tengo que liberar a mano cuando hago end
    private string m_pszLibreria;

    private string m_pszGrafico;

    private bool m_bLibEnMision;

    public CLineaBriefing_STARTBMP ( )
    {
    }

    public override int Init ( CBriefing pBriefing , CMsb pmsbLinea , CBriefing.TTipoStart TipoStart )
    {
        int L_iRet = 0;
        End();

        BorraVars();

        if ( base.Init(pBriefing, pmsbLinea, TipoStart) == 0 )
        {
            // An empty LIB or BMP leaves its field null, and NotificaPrimerRun then loads nothing.
            string pszLibreria = pmsbLinea.FindKeyedStr("LIB", "");
            if ( pszLibreria.Length > 0 )
            {
                m_pszLibreria = pszLibreria;
            }

            string pszGrafico = pmsbLinea.FindKeyedStr("BMP", "");
            m_bLibEnMision = pmsbLinea.FindKeyedBool("DIRMIS", false);
            if ( pszGrafico.Length > 0 )
            {
                m_pszGrafico = pszGrafico;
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

    public override void NotificaPrimerRun ( )
    {
        ////////////////////////
        if ( ( m_pszLibreria != null ) && ( m_pszGrafico != null ) )
        {
            if ( Globals.g_pGlobalInfo.GetDirectorio() != null )  // si no estoy en las misiones, no hay dir
            {
                // With DIRMIS set and a mission directory of, say, M01, a LIB of fondo.lib gives
                // DATA\MISIONES\M01\fondo.lib; without DIRMIS it gives DATA\BRIEFING\fondo.lib.
                // The directory check applies in both cases.
                string pszPath = "";
                if ( m_bLibEnMision )
                {
                    pszPath = "DATA\\MISIONES\\";
                    pszPath = pszPath + Globals.g_pGlobalInfo.GetDirectorio();
                    pszPath = pszPath + "\\";
                }
                else
                {
                    pszPath = "DATA\\BRIEFING\\";
                }

                pszPath = pszPath + m_pszLibreria;

                m_pResourceLibrary = new CGraphicsResourceLibrary();

                // Any Init result other than 1 counts as a loaded library. The as-cast passes null
                // to SetIntroBitmap when the bitmap is not a CBitmapUnityTexture.
                if ( m_pResourceLibrary.Init(pszPath) != 1 )
                {
                    m_pBitmapFondo = m_pResourceLibrary.GetBitmapByName(m_pszGrafico);

                    GameToUnity.SetIntroBitmap(m_pBitmapFondo as CBitmapUnityTexture);
                }
            }
        }

        base.NotificaPrimerRun();
    }

    public override void NotificaUltimoRunBackGroung ( )
    {
        // Drops the library and the names and removes the intro image from Unity; the bitmap
        // reference itself is kept until BorraVars.
        m_pResourceLibrary = null;  // esto bien de puta madre

        m_pszLibreria = null;
        m_pszGrafico = null;
        GameToUnity.SetIntroBitmap(null);
    }

    public override void RunBackGround ( )
    {
        // Always false, so this background stays active until the briefing stops it from outside.
        SetHasAcabadoBackGround(false);
    }

    public override void DrawBackGround ( CRenderContext prc )
    {
    }

    private void BorraVars ( )
    {
        m_pResourceLibrary = null;
        m_pBitmapFondo = null;
        m_pszLibreria = null;
        m_pszGrafico = null;

        m_bLibEnMision = false;
    }


    private void LiberaVars ( )
    {
        m_pResourceLibrary = null;
        m_pszLibreria = null;
        m_pszGrafico = null;
    }

}
