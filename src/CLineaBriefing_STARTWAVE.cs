/*
 * Plays a sound stream for a briefing line and can show an animated face while it plays. Init
 * requires a FILE and reads the optional face keys. The first run starts the stream. For WAVEM it
 * plays as looping music and the line is also registered with the briefing as its last STARTWAVEM;
 * for other types it plays once as a briefing stream. A stream id of 0 means nothing is playing,
 * and the background step then finishes; the WAVEM fade-out line uses StopMusica to reach that
 * state. The last background run, End and LiberaVars each stop the stream with the call that
 * matches its type.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

public class CLineaBriefing_STARTWAVE : CLineaBriefing_STARTGENERICO
{
    /// <summary>
    /// Default for TIME_MANTENER_CARA, passed to the briefing in NotificaUltimoRunBackGroung as the
    /// face's remaining timer.
    /// </summary>
    private const int TIMER_DEFECTO_MANTENER_ANIM = 20;

    /// <summary>
    /// Stream id as returned by the sound manager and cast to int; 0 means no stream.
    /// </summary>
    private int m_idMusicaJuego;

    private string m_pszFile;

    private uint m_IdSecuenciaCara;
    private int m_iIndiceSecuencia;
    private bool m_bConSecuencia3D;
    private int m_iIndiceSecuenciaMantener;
    private int m_iTimerMantenerAnim;

    public CLineaBriefing_STARTWAVE ( )
    {
    }
    public override int Init ( CBriefing pBriefing , CMsb pmsbLinea , CBriefing.TTipoStart TipoStart )
    {
        int L_iRet = 0;
        End();

        BorraVars();

        if ( base.Init(pBriefing, pmsbLinea, TipoStart) == 0 )
        {
            string pszFile = pmsbLinea.FindKeyedStr("FILE", "");

            string pszEsp = "";  // meto las esp para el wave del briefing
            CMsb pmsbEsp = pmsbLinea.FindKey("ESP");
            if ( pmsbEsp != null )
            {
                string pszPal = pmsbEsp.GetStr();
                pszEsp = GetDirEspBriefing(pszPal);
            }

            if ( L_iRet == 0 )
            {
                L_iRet = Init_AnimCaras(pmsbLinea);
            }

            // An empty or missing FILE fails the whole line, so every STARTWAVE must name a file.
            if ( pszFile.Length == 0 )
            {
                L_iRet = 1;
            }
            else
            {
                m_pszFile = pszFile;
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

    /// <summary>
    /// Linear, case-insensitive search of CSigueScript.st_DatEsp that returns the directory of the
    /// first matching entry, or an empty string when none matches.
    /// </summary>
    private string GetDirEspBriefing ( string pszEsp )
    {
        string pszDir = "";

        bool bEncontrado = false;
        for ( uint n = 0 ; ( n < CSigueScript.st_DatEsp.Length ) && ( !bEncontrado ) ; n++ )
        {
            if ( Base.EqualStringNoCase(CSigueScript.st_DatEsp[n].pszEsp, pszEsp) )
            {
                bEncontrado = true;
                pszDir = CSigueScript.st_DatEsp[n].pszDir;
            }
        }

        return pszDir;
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
        CGestorSonidosFisicos pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();

        //////////////////////////
        // WAVE
        if ( m_pszFile != null )
        {
            // The type decides both how the stream plays and which stop call later ends it:
            // looping music under the music volume for WAVEM, a single play under the briefing
            // volume otherwise.
            if ( m_TipoStart == CBriefing.TTipoStart.WAVEM )
            {
                m_idMusicaJuego = (int)pSonidosFisicos.PlayStreamLoop(m_pszFile, OriginalGame.VolumeType.Music);    // aqui va el fichero
                m_pBriefing.SetUltimoSTARTWAVEM(this);
            }
            else
            {
                m_idMusicaJuego = (int)pSonidosFisicos.PlayStream(m_pszFile, OriginalGame.VolumeType.Briefing);    // aqui va el fichero
            }
            // The face is shown only when a file was set and Init_AnimCaras found a face sequence.
            if ( m_bConSecuencia3D )
            {
                m_pBriefing.PonerCaraAnimada((int)m_IdSecuenciaCara, m_iIndiceSecuencia, m_iIndiceSecuenciaMantener);
            }
        }

        base.NotificaPrimerRun();
    }

    public override void NotificaUltimoRunBackGroung ( )
    {
        //////////////////
        if ( m_idMusicaJuego != 0 )
        {
            if ( Globals.g_pMundo != null )
            {
                CGestorSonidosFisicos pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();
                if ( pSonidosFisicos != null )
                {
                    // Stops the stream with the call that matches how it was started. The id is
                    // cleared only when the world exists, so without a world it stays set.
                    if ( m_TipoStart == CBriefing.TTipoStart.WAVEM )
                    {
                        pSonidosFisicos.StopStream((uint)m_idMusicaJuego);
                    }
                    else
                    {
                        pSonidosFisicos.StopStreamNoBuclado((uint)m_idMusicaJuego);
                    }
                }
                m_idMusicaJuego = 0;
            }
        }

        // A nonzero timer, including the -1 from MANTENER_CARA, is handed to the briefing to keep
        // the face; a timer of 0 removes the face at once.
        if ( m_bConSecuencia3D )
        {
            if ( m_iTimerMantenerAnim != 0 )
            {
                m_pBriefing.SetTimerRestanteCaraAnim(m_iTimerMantenerAnim);
            }
            else
            {
                m_pBriefing.QuitarCaraAnimadaAct();
            }
        }

    }

    public override void RunBackGround ( )
    {
        SetHasAcabadoBackGround(false);

        CGestorSonidosFisicos pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();

        // SI NO HAY MUSICA, ELIMINO ESTO
        if ( m_idMusicaJuego == 0 )
        {
            SetHasAcabadoBackGround(true);
        }
        else   // si se ha acabado el wav (solo si no es en buche)
        {
            // Only a one-shot stream ends the step by falling silent; a WAVEM stream keeps the
            // step active until its id becomes 0, for example after StopMusica.
            if ( m_TipoStart != CBriefing.TTipoStart.WAVEM )
            {
                if ( pSonidosFisicos.SonandoStreamNoBuclado((uint)m_idMusicaJuego) == false )
                {
                    SetHasAcabadoBackGround(true);
                }
            }           
        }
    }

    public override void DrawBackGround ( CRenderContext prc )
    {
    }

    public override void Pausar ( )
    {
        if ( m_idMusicaJuego != 0 )
        {
            // Looping music is paused through the world's physical sound manager, and other
            // streams through the global stream manager g_pGestorSonidosStream.
            if ( m_TipoStart == CBriefing.TTipoStart.WAVEM )
            {
                Globals.g_pMundo.GetpSonidosFisicos().PauseStream((uint)m_idMusicaJuego);
            }
            else
            {
                Globals.g_pGestorSonidosStream.Pause((uint)m_idMusicaJuego);
            }
        }
    }

    public override void Despausar ( )
    {
        if ( m_idMusicaJuego != 0 )
        {
            if ( m_TipoStart == CBriefing.TTipoStart.WAVEM )
            {
                Globals.g_pMundo.GetpSonidosFisicos().UnpauseStream((uint)m_idMusicaJuego);
            }
            else
            {
                Globals.g_pGestorSonidosStream.UnPause((uint)m_idMusicaJuego);
            }
        }
    }

    /// <summary>
    /// Called by the fade-out line. Stops only WAVEM music and clears the id, so the next
    /// RunBackGround marks this step finished.
    /// </summary>
    public void StopMusica ( )
    {
        if ( m_TipoStart == CBriefing.TTipoStart.WAVEM )
        {
            if ( m_idMusicaJuego != 0 )
            {
                Globals.g_pMundo.GetpSonidosFisicos().StopStream((uint)m_idMusicaJuego);
                m_idMusicaJuego = 0;
            }
        }
    }

    public void SetVolumenMusica ( float fVol )
    {
        if ( m_TipoStart == CBriefing.TTipoStart.WAVEM )
        {
            if ( m_idMusicaJuego != 0 )
            {
                // While the briefing runs inside the game, the volume is set on the stream id.
                // Otherwise it is set by file name through g_pGestorStream, which needs m_pszFile
                // still set.
                if ( m_pBriefing.GetRunJuego() )
                {
                    Globals.g_pMundo.GetpSonidosFisicos().SetVolStream((uint)m_idMusicaJuego, fVol);
                }
                else
                {                    
                    Globals.g_pGestorStream.SetVolumen(m_pszFile, fVol);
                }
            }
        }
    }

    private void BorraVars ( )
    {
        m_idMusicaJuego = 0;

        m_pszFile = null;

        m_bConSecuencia3D = false;
        // -1 marks no sequence index; 12 is the face id that Init_AnimCaras treats as no face.
        m_iIndiceSecuencia = -1;
        m_IdSecuenciaCara = 12;
        m_iIndiceSecuenciaMantener = -1;
        m_iTimerMantenerAnim = 0;
    }

    private void LiberaVars ( )
    {
        m_pszFile = null;
        // Stops any stream still playing, in the same way as NotificaUltimoRunBackGroung, so End
        // also silences the line.
        if ( m_idMusicaJuego != 0 )
        {
            if ( Globals.g_pMundo != null )
            {
                CGestorSonidosFisicos pSonidosFisicos = Globals.g_pMundo.GetpSonidosFisicos();
                if ( pSonidosFisicos != null )
                {
                    if ( m_TipoStart == CBriefing.TTipoStart.WAVEM )
                    {
                        pSonidosFisicos.StopStream((uint)m_idMusicaJuego);
                    }
                    else
                    {
                        pSonidosFisicos.StopStreamNoBuclado((uint)m_idMusicaJuego);
                    }
                }
                m_idMusicaJuego = 0;
            }
        }
    }

    private int Init_AnimCaras ( CMsb pMsb )
    {
        CGestorGeneralSecuencias3D pGestorSec = Globals.g_pJuego.m_pGestorGeneralSecuencias3DCaras;

        int L_iRet = 0;

        CMsb pMsbAnimSec = pMsb.FindKey("ANIM_CARA");
        if ( pMsbAnimSec != null )
        {
            CMsb pMsbSecAnim = pMsb.FindKey("ANIM_SEC");
            CMsb pMsbSecAnimMantener = pMsb.FindKey("ANIM_SEC_MANTENER");

            ///////////////////
            string pszPalabra = pMsbAnimSec.GetStr();
            // ANIM_CARA names the face. Its sequence indices start from the SEC_POR_DEFECTO
            // defaults, and ANIM_SEC and ANIM_SEC_MANTENER, when present, replace them by name.
            m_IdSecuenciaCara = (uint)TablaSecuencias3D.GetIdSecuencia3DPorToken(pszPalabra);

            m_iIndiceSecuencia = pGestorSec.Get_IdSecuencia3D((int)m_IdSecuenciaCara, SEC_POR_DEFECTO_ANIM_CARAS3D);
            m_iIndiceSecuenciaMantener = pGestorSec.Get_IdSecuencia3D((int)m_IdSecuenciaCara, SEC_POR_DEFECTO_MANTENER_ANIM_CARAS3D);
            m_iTimerMantenerAnim = pMsb.FindKeyedInt("TIME_MANTENER_CARA", TIMER_DEFECTO_MANTENER_ANIM);
            //////////
            // por si quieren que se mantenga indefinidamente la animacion
            if ( pMsb.FindKeyedBool("MANTENER_CARA", false) )
            {
                // -1 keeps the face indefinitely: since it is nonzero, the last background run
                // passes it to SetTimerRestanteCaraAnim instead of removing the face.
                m_iTimerMantenerAnim = -1;
            }

            //////////

            if ( pMsbSecAnim != null )
            {
                if ( L_iRet == 0 )
                {
                    pszPalabra = pMsbSecAnim.GetStr();
                    m_iIndiceSecuencia = pGestorSec.Get_IdSecuencia3D((int)m_IdSecuenciaCara, pszPalabra);
                }
            }

            if ( pMsbSecAnimMantener != null )
            {
                if ( L_iRet == 0 )
                {
                    pszPalabra = pMsbSecAnimMantener.GetStr();
                    m_iIndiceSecuenciaMantener = pGestorSec.Get_IdSecuencia3D((int)m_IdSecuenciaCara, pszPalabra);
                }
            }
        }

        // A face id still equal to 12 after the lookup, as when ANIM_CARA is absent, leaves the
        // face off.
        m_bConSecuencia3D = ( L_iRet == 0 ) && ( m_IdSecuenciaCara != 12 );

        return L_iRet;
    }
}
