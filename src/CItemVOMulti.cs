/*
 * Multiselection item that shows a CLM cursor while active and sends an order only on
 * deactivation. IniciaActivacion just sets the active flag. Desactiva sends the deactivation verb
 * through the stored sub-interface when both are present, then clears the flag. Serialise adds the
 * cursor and the verb after CItemMulti's data.
 */
using System.Runtime.CompilerServices;

public class CItemVOMulti : CItemMulti
{
    private CLM.Val m_nCursorLogico;
    private TOrdenUsuario.Verbo.Val m_nVerboDesactivacion;

    public CItemVOMulti()
    {
    }

    public int Init(CSubInterfaz _pSubInterfaz = null, string _pszToken = null,
        CLM.Val _CursorLogico = CLM.Val.CUR_NULO_M,
        TOrdenUsuario.Verbo.Val _VerboDesactivacion = TOrdenUsuario.Verbo.Val.V_NULO,
        IdItemMulti.Val _IdItem = IdItemMulti.Val.IT_NULO_M,
        IdElem.Val _IdElem = IdElem.Val.ELEM_NULO)
    {
        // Uses End rather than BorraVars before base Init; End only tears down an item that was
        // already ok.
        End();
        if (base.Init(_pSubInterfaz, _pszToken, _IdItem, _IdElem) == 0)
        {
            m_nCursorLogico = _CursorLogico;
            m_nVerboDesactivacion = _VerboDesactivacion;
        }
        // 0 when the base accepted both ids, else 1.
        if (!IsOk())
        {
            return 1;
        }
        return 0;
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
    }
    public override void Desactiva()
    {
        if ((m_pSubInterfazMulti != null) && m_nVerboDesactivacion != TOrdenUsuario.Verbo.Val.V_NULO)
        {
            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();

            Orden.m_Verbo = m_nVerboDesactivacion;
            m_pSubInterfazMulti.MandaOrden(Orden, false);
        }
        // Cleared even when no order was sent.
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
        nError = base.Serialise(_pRW);
        if (IsOk() && nError == 0)
        {
            // Cursor as a byte, then verb as a short; this is the reverse of CItemAVOMulti's
            // order, so the two save layouts differ.
            m_nCursorLogico = (CLM.Val)_pRW.savType((byte)m_nCursorLogico);
            m_nVerboDesactivacion = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_nVerboDesactivacion);
        }
        return nError;
    }
    private void BorraVars()
    {
        m_nCursorLogico = CLM.Val.CUR_NULO_M;
        m_nVerboDesactivacion = TOrdenUsuario.Verbo.Val.V_NULO;
    }
    private void LiberaVars()
    { }
}
