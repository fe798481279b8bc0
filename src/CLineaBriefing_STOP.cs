using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

/// <summary>
/// On its first run, ends the background steps of one start type, e.g. looping music or a held
/// fade.
/// </summary>
public class CLineaBriefing_STOP : CLineaBriefing
{
    private CBriefing.TTipoStart m_TipoStart;

    public CLineaBriefing_STOP ( )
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

    private void BorraVars ( )
    {
        m_TipoStart = CBriefing.TTipoStart.UNDEF;
    }


    private void LiberaVars ( )
    {
    }

    /// <summary>
    /// The base first-run handling is not called here.
    /// </summary>
    public override void NotificaPrimerRun ( )
    {
        m_pBriefing.StopEjecutingBackGround(m_TipoStart);
    }
}
