/*
 * Base for briefing lines that act on a world viewer window. Init takes the viewer index first
 * from the caller and then from a VISOR key. The first run resolves that index to a viewer, runs
 * the subclass hook NotificaPrimerRunDeUnaOperacionSobreVisor, and only then runs the base
 * first-run handling.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SocialPlatforms.Impl;

public class CLineaBriefing_STARTGENERICOOPERASOBREVISOR : CLineaBriefing_STARTGENERICO
{
    protected int m_iVisor;

    protected CVentanaVisorMundo m_pVisor;

    public CLineaBriefing_STARTGENERICOOPERASOBREVISOR ( )
    {
    }

    public virtual int Init ( CBriefing pBriefing , CMsb pmsbLinea , CBriefing.TTipoStart TipoStart , int iVisor )
    {
        int L_iRet = 0;
        End();
        BorraVars();
        m_iVisor = iVisor;

        L_iRet = base.Init(pBriefing, pmsbLinea, TipoStart);

        if ( L_iRet == 0 )
        {
            // The caller's iVisor is the default, so VISOR overrides it only when the key is
            // present.
            m_iVisor = pmsbLinea.FindKeyedInt("VISOR", m_iVisor);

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
            base.End();
        }
    }

    private void BorraVars ( )
    {
        m_iVisor = 0;
        m_pVisor = null;
    }

    private void LiberaVars ( )
    {
    }
    protected virtual void NotificaPrimerRunDeUnaOperacionSobreVisor ( )
    {
    }

    public override void NotificaPrimerRun ( )
    {
        CGestorVentanasVisor pGestorVisores = Globals.g_pJuego.GetGestorVentanasVisor();

        if ( pGestorVisores != null )
        {
            // An index below 0, or at or past the count of viewers in the current format, leaves
            // m_pVisor null, and subclasses then see no viewer in the hook.
            if ( ( m_iVisor >= 0 ) && ( m_iVisor < pGestorVisores.GetCantVisoresFormatoActual() ) )
            {
                m_pVisor = pGestorVisores.GetVentanaVisorMundo(m_iVisor);
            }
        }

        NotificaPrimerRunDeUnaOperacionSobreVisor();

        base.NotificaPrimerRun();
    }
}
