/*
 * Single-selection item that sends an action verb when activated and a deactivation verb when
 * deactivated, and reports a CLS cursor. Unlike the multi version it holds no sub-interface. Each
 * order goes to whichever sub-interface Globals.g_pJuego's supra-interface reports as active at
 * that moment, and only when a bicho is passed in. Desactiva also holds back its order while that
 * bicho is in one of the physical states listed in its switch, yet still clears the active flag.
 * Serialise adds the three fields after CItemSimple's data.
 */
using System.Runtime.CompilerServices;

public class CItemAVOSimple : CItemSimple
{
    private TOrdenUsuario.Verbo.Val m_nVerboAccion;
    private TOrdenUsuario.Verbo.Val m_nVerboDesactivacion;
    private CLS.Val m_nCursorLogico;

    public CItemAVOSimple()
    {
    }

    public int Init(
        string _pszToken = null,
        TOrdenUsuario.Verbo.Val _VerboAccion = TOrdenUsuario.Verbo.Val.V_NULO,
        TOrdenUsuario.Verbo.Val _VerboDesactivacion = TOrdenUsuario.Verbo.Val.V_NULO,
        CLS.Val _CursorLogicoSimple = CLS.Val.CUR_NULO_S,
        IdItemSimple.Val _IdItem = IdItemSimple.Val.IT_NULO_S,
        IdElem.Val _IdElem = IdElem.Val.ELEM_NULO)
    {
        // Fields are reset before base Init, so a failure leaves them at V_NULO and CUR_NULO_S;
        // the result is 0 on success, 1 otherwise.
        BorraVars();
        int nError = 1; // error
        if (base.Init(_pszToken, _IdItem, _IdElem) == 0)
        {
            m_nVerboAccion = _VerboAccion;
            m_nVerboDesactivacion = _VerboDesactivacion;
            m_nCursorLogico = _CursorLogicoSimple;
            nError = 0; // ok
        }
        if (nError != 0)
        {
            End();
        }
        return nError;
    }

    public override void End()
    {
        if (IsOk())
        {
            base.End();
        }
    }

    public override void IniciaActivacion(CBicho pBichoManejable)
    {
        // Set even when no order follows, for example with a null bicho or a V_NULO action verb.
        m_bActivo = true;
        if ((m_nVerboAccion != TOrdenUsuario.Verbo.Val.V_NULO) &&
            (pBichoManejable != null))
        {
            TOrdenUsuario Orden = new TOrdenUsuario();

            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = m_nVerboAccion;
            // Looked up on every call, so the order reaches whichever sub-interface is active now;
            // with none active the order is dropped.
            CSubInterfaz pSubInterfazActivo = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
            if (pSubInterfazActivo != null)
            {
                pSubInterfazActivo.MandaOrden(Orden, false);
            }
        }
    }
    public override void Desactiva(CBicho pBichoManejable)
    {
        if ((m_nVerboDesactivacion != TOrdenUsuario.Verbo.Val.V_NULO) &&
            (pBichoManejable != null))
        {
            TOrdenUsuario Orden = new TOrdenUsuario();

            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = m_nVerboDesactivacion;
            CSubInterfaz pSubInterfazActivo = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
            // Starts true; the switch turns it off for the listed FST_ states, and any other state
            // keeps it.
            bool bMandaOrden = true;
            // Example: a bicho in FST_NADANDO gets no deactivation order, while a bicho in a state
            // missing from this list does.
            switch (pBichoManejable.GetEstadoFisico())
            {
                case CBicho.TEstadoFisico.FST_ESCALANDO:
                case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
                case CBicho.TEstadoFisico.FST_NADANDO:
                case CBicho.TEstadoFisico.FST_BUCEANDO:
                case CBicho.TEstadoFisico.FST_ENHABITACULO:
                case CBicho.TEstadoFisico.FST_CAYENDO:
                case CBicho.TEstadoFisico.FST_SALTANDO_VALLA:
                case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
                case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
                case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
                case CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER:
                case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
                case CBicho.TEstadoFisico.FST_SALTANDO:
                case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
                case CBicho.TEstadoFisico.FST_COGIENDO_MURO:
                case CBicho.TEstadoFisico.FST_SOLTANDO_MURO:
                case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
                case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
                case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
                case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
                case CBicho.TEstadoFisico.FST_EN_PARACAIDAS:
                case CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO:
                    bMandaOrden = false;
                    break;
            }
            // The order needs both a state outside the list and an active sub-interface.
            if (bMandaOrden && pSubInterfazActivo != null)
            {
                pSubInterfazActivo.MandaOrden(Orden, false);
            }
        }
        // Reached on every path, so the item never stays active after Desactiva.
        m_bActivo = false;
    }
    public override CLS.Val GetCursorLogico()
    {
        return m_nCursorLogico;
    }

    /// <summary>
    /// Same layout as CItemAVOMulti: base data first, then the two verbs as shorts and the cursor
    /// as a byte. The last three are handled only when IsOk holds after the base pass.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int nError = 0;

        if (_pRW.IsReading())
        {
            BorraVars();
        }
        nError = base.Serialise(_pRW);
        if (IsOk() && nError == 0)
        {
            m_nVerboAccion = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_nVerboAccion);
            m_nVerboDesactivacion = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_nVerboDesactivacion);
            m_nCursorLogico = (CLS.Val)_pRW.savType((byte)m_nCursorLogico);
        }
        return nError;
    }
    private void BorraVars()
    {
        m_nVerboAccion = TOrdenUsuario.Verbo.Val.V_NULO;
        m_nVerboDesactivacion = TOrdenUsuario.Verbo.Val.V_NULO;
        m_nCursorLogico = CLS.Val.CUR_NULO_S;
    }
    private void LiberaVars()
    { }
}
