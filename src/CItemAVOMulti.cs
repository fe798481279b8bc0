/*
 * Multiselection item that turns activation and deactivation into user orders. Init stores an
 * action verb, a deactivation verb and a CLM cursor on top of CItemMulti's fields.
 * IniciaActivacion marks the item active and sends the action verb, and Desactiva sends the
 * deactivation verb before clearing the active flag. Orders go through the sub-interface stored by
 * CItemMulti, and a verb set to V_NULO suppresses its order. Serialise appends the three fields
 * after the base data.
 */
using System.Runtime.CompilerServices;

public class CItemAVOMulti : CItemMulti
{
    private TOrdenUsuario.Verbo.Val m_nVerboAccion;
    private TOrdenUsuario.Verbo.Val m_nVerboDesactivacion;
    private CLM.Val m_nCursorLogico;

    public CItemAVOMulti()
    {
    }

    public int Init(
        CSubInterfaz _pSubInterfaz = null,
        string _pszToken = null,
        TOrdenUsuario.Verbo.Val _VerboAccion = TOrdenUsuario.Verbo.Val.V_NULO,
        TOrdenUsuario.Verbo.Val _VerboDesactivacion = TOrdenUsuario.Verbo.Val.V_NULO,
        CLM.Val _CursorLogicoMulti = CLM.Val.CUR_NULO_M,
        IdItemMulti.Val _IdItem = IdItemMulti.Val.IT_NULO_M,
        IdElem.Val _IdElem = IdElem.Val.ELEM_NULO)
    {
        // Resets the three fields first, so a failed base Init leaves them at V_NULO and
        // CUR_NULO_M; the result is 0 on success, 1 otherwise.
        BorraVars();
        int nError = 1; // error
        if (base.Init(_pSubInterfaz, _pszToken, _IdItem, _IdElem) == 0)
        {
            m_nVerboAccion = _VerboAccion;
            m_nVerboDesactivacion = _VerboDesactivacion;
            m_nCursorLogico = _CursorLogicoMulti;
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

    public override void IniciaActivacion()
    {
        m_bActivo = true;
        if ((m_pSubInterfazMulti != null) &&
            (m_nVerboAccion != TOrdenUsuario.Verbo.Val.V_NULO))
        {
            // Each activation builds a fresh order from defaults and overrides only the verb.
            TOrdenUsuario Orden = new TOrdenUsuario();

            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = m_nVerboAccion;
            m_pSubInterfazMulti.MandaOrden(Orden, false);
        }
    }
    public override void Desactiva()
    {
        if ((m_pSubInterfazMulti != null) &&
            (m_nVerboDesactivacion != TOrdenUsuario.Verbo.Val.V_NULO))
        {
            TOrdenUsuario Orden = new TOrdenUsuario();

            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = m_nVerboDesactivacion;
            m_pSubInterfazMulti.MandaOrden(Orden, false);
        }
        // Cleared whether or not an order was sent.
        m_bActivo = false;
    }
    public override CLM.Val GetCursorLogico()
    {
        return m_nCursorLogico;
    }

    public override int Serialise(ISavRW _pRW)
    {
        int nError = 0;

        if (_pRW.IsReading())
        {
            BorraVars();
        }
        // Base fields come first; the three extra fields follow only when the base left IsOk true,
        // which mirrors the base's own m_bOk gate.
        nError = base.Serialise(_pRW);
        if (IsOk() && nError == 0)
        {
            // Each savType call returns the value to keep, so one sequence serves both reading and
            // writing; verbs are stored as shorts and the cursor as a byte, and this order and
            // these widths fix the save layout.
            m_nVerboAccion = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_nVerboAccion);
            m_nVerboDesactivacion = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_nVerboDesactivacion);
            m_nCursorLogico = (CLM.Val)_pRW.savType((byte)m_nCursorLogico);
        }
        return nError;
    }
    private void BorraVars()
    {
        m_nVerboAccion = TOrdenUsuario.Verbo.Val.V_NULO;
        m_nVerboDesactivacion = TOrdenUsuario.Verbo.Val.V_NULO;
        m_nCursorLogico = CLM.Val.CUR_NULO_M;
    }
    private void LiberaVars()
    { }
}
