using System.Runtime.CompilerServices;

/// <summary>
/// A single-unit item with no activation order: pressing it only marks it active and puts its own
/// logical cursor up; deactivating it sends its deactivation order.
/// </summary>
public class CItemVOSimple : CItemSimple
{
    private CLS.Val m_nCursorLogico;
    private TOrdenUsuario.Verbo.Val m_nVerboDesactivacion;

    public CItemVOSimple()
    {
    }

    /// <summary>
    /// The base Init rejects IT_NULO_S and ELEM_NULO. The item then ends and all fields keep their
    /// null values.
    /// </summary>
    public int Init(
        string _pszToken = null,
        CLS.Val _CursorLogicoSimple = CLS.Val.CUR_NULO_S,
        TOrdenUsuario.Verbo.Val _VerboDesactivacion = TOrdenUsuario.Verbo.Val.V_NULO,
        IdItemSimple.Val _IdItem = IdItemSimple.Val.IT_NULO_S,
        IdElem.Val _IdElem = IdElem.Val.ELEM_NULO)
    {
        BorraVars();
        int nError = 1; // error
        if (base.Init(_pszToken, _IdItem, _IdElem) == 0)
        {
            m_nCursorLogico = _CursorLogicoSimple;
            m_nVerboDesactivacion = _VerboDesactivacion;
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
        m_bActivo = true;
    }

    /// <summary>
    /// The deactivation order goes through the active sub-interface when there is a verb and a
    /// unit. The item is cleared either way.
    /// </summary>
    public override void Desactiva(CBicho pBichoManejable)
    {
        if ((m_nVerboDesactivacion != TOrdenUsuario.Verbo.Val.V_NULO) &&
            (pBichoManejable != null))
        {
            TOrdenUsuario Orden = new TOrdenUsuario();

            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = m_nVerboDesactivacion;
            CSubInterfaz pSubInterfazActivo = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
            if (pSubInterfazActivo != null)
            {
                pSubInterfazActivo.MandaOrden(Orden, false);
            }
        }
        m_bActivo = false;
    }

    public override CLS.Val GetCursorLogico()
    {
        return m_nCursorLogico;
    }

    /// <summary>
    /// The cursor is saved before the verb, as in CItemVOMulti.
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
            m_nCursorLogico = (CLS.Val)_pRW.savType((byte)m_nCursorLogico);
            m_nVerboDesactivacion = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_nVerboDesactivacion);
        }
        return nError;
    }
    private void BorraVars()
    {
        m_nCursorLogico = CLS.Val.CUR_NULO_S;
        m_nVerboDesactivacion = TOrdenUsuario.Verbo.Val.V_NULO;
    }
}
