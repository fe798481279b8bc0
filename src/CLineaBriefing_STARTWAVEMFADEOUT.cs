using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

/// <summary>
/// Lowers the volume of the last looping music from the current music preference down to 0, then
/// stops that music.
/// </summary>
public class CLineaBriefing_STARTWAVEMFADEOUT : CLineaBriefing_STARTGENERICO
{
    private float m_fVolumenActual;

    private CLineaBriefing_STARTWAVE m_pUltimoSTARTWAVEM;

    public CLineaBriefing_STARTWAVEMFADEOUT ( )
    {
    }
    public override int Init ( CBriefing pBriefing , CMsb pMsb , CBriefing.TTipoStart TipoStart )
    {
        End();

        BorraVars();

        if ( ( base.Init(pBriefing, pMsb, TipoStart) != 0 ) )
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
        m_fVolumenActual = Globals.g_pPreferencias.GetVolumenMusicaJuego();
        // This is null if no WAVEM line has run before, and RunBackGround then ends at once.
        m_pUltimoSTARTWAVEM = m_pBriefing.GetUltimoSTARTWAVEM();

        base.NotificaPrimerRun();
    }

    public override void NotificaUltimoRunBackGroung ( )
    {
        //////////////////
    }

    public override void RunBackGround ( )
    {
        if ( m_pUltimoSTARTWAVEM == null )
        {
            SetHasAcabadoBackGround(true);
            return;
        }

        // SI NO HAY MUSICA, ELIMINO ESTO
        if ( m_fVolumenActual <= 0f )
        {
            SetHasAcabadoBackGround(true);
            m_pUltimoSTARTWAVEM.StopMusica();

        }
        else
        {
            // 0.025 per tick: starting from a volume of 1.0, the fade takes 40 ticks to reach 0,
            // plus one more tick to stop.
            const float K_CTE_BAJADA = 2.5f / 100;   // un 2,5 x 100
            m_fVolumenActual = m_fVolumenActual - K_CTE_BAJADA;
            if ( m_fVolumenActual < 0f )
            {
                m_fVolumenActual = 0f;
            }
            m_pUltimoSTARTWAVEM.SetVolumenMusica(m_fVolumenActual);
            SetHasAcabadoBackGround(false);
        }
    }

    private void BorraVars ( )
    {
        m_fVolumenActual = 0f;
        m_pUltimoSTARTWAVEM = null;
    }


    private void LiberaVars ( )
    {
    }
}
