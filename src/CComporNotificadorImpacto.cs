/*
 * Lets an entity pass a hit or action on to another entity: on either message it looks up the
 * entity whose token was configured and sends it an activate message. Init reads that token and
 * three boolean options into a bit mask. Attach then turns the mask into the host's crouched state
 * and cursor flags, so Init must run before Attach.
 */
using UnityEngine;

public class CComporNotificadorImpacto : CCompor {
    private string m_szTokenBicho;
    private uint m_uFlags;

    public CComporNotificadorImpacto() {
    }

    public override int Init(CMsb pMsb) {
        // End runs first so that a repeated Init starts from a cleared token and mask instead of
        // adding bits to the old ones.
        End();
        int returnValue = base.Init(pMsb);

        m_szTokenBicho = pMsb.FindKeyedStr("BICHO_A_NOTIFICAR", "");
        
        // Each true key sets one bit; for example, BAJITO and ATENAZABLE true gives 1 | 4 = 5.
        if(pMsb.FindKeyedBool("BAJITO", false))
            m_uFlags |= (uint)Flags.FL_BAJITO;
        if(pMsb.FindKeyedBool("ACUCHILLABLE", false))
            m_uFlags |= (uint)Flags.FL_ACUCHILLABLE;
        if(pMsb.FindKeyedBool("ATENAZABLE", false))
            m_uFlags |= (uint)Flags.FL_ATENAZABLE;
        
        return returnValue;
    }

    public override void End() {
        if(IsOk()) {
            LiberaVars();
            base.End();
        }
        BorraVars();
    }

    public override void Run() {
        
    }

    public override void RecibeMensaje(int iMensaje, object objParam) {
        switch ((TMensaje)iMensaje)
        {
           
            case TMensaje.MSG_ERES_IMPACTADO:
                // The lookup runs for each message, and a null result means nothing is sent.
                CBicho pBicho = Globals.g_pMundo.GetBichoPorToken(m_szTokenBicho, true);
                if (pBicho != null)
                    pBicho.RecibeMensaje((int)TMensaje.MSG_ACTIVATE, null);
                break;
            case TMensaje.MSG_ACTUASOBRE:
            {
                var pBicho2 = Globals.g_pMundo.GetBichoPorToken(m_szTokenBicho, true);
                if (pBicho2 != null)
                    pBicho2.RecibeMensaje((int)TMensaje.MSG_ACTIVATE, null);
            }
                break;
              
        }
    }

    public override int Attach(CBicho pBicho) {
        int returnValue = base.Attach(pBicho);
        if(returnValue == Base.RET_OK) {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_NOTIFICADOR_IMPACTO, null);
            // The host is always marked interactable, while the other cursor flags follow the
            // mask.
            m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_INTERACTUABLE);
            if((m_uFlags & (uint)Flags.FL_BAJITO) != 0)
                m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_AGACHADO);
            if((m_uFlags & (uint)Flags.FL_ACUCHILLABLE) != 0)
                m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_ACUCHILLABLE);
            if((m_uFlags & (uint)Flags.FL_ATENAZABLE) != 0)
                m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_TENAZAS);
        }
        return returnValue;
    }

    public override void Detach() {
        m_pBicho = null;
    }

    public void BorraVars() {
        m_uFlags = 0;
        m_szTokenBicho = "";
    }

    public void LiberaVars() {

    }

    public override int Serialise(ISavRW _pRW) {
        // Clearing before a read leaves both fields at their defaults if the base leaves the
        // component not ok.
        if(_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);
        if(IsOk()) {
            // Token then mask: reads must follow the order in which they were written.
            m_szTokenBicho = _pRW.savStandardSerialise(m_szTokenBicho);
            m_uFlags = _pRW.savType(m_uFlags);
        }

        return 0;
    }

    enum Flags {
        FL_BAJITO           =   1 << 0,
        FL_ACUCHILLABLE     =   1 << 1,
        FL_ATENAZABLE       =   1 << 2
    }
}
