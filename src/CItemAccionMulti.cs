/*
 * Multiselection item that fires one order at the whole selection and then deactivates at once.
 * Init keeps a single action verb on top of CItemMulti's data. IniciaActivacion turns the toggle
 * verb V_AGACHA_LEVANTA into V_AGACHATE or V_LEVANTATE by counting the selection. It then sends
 * the same order to each selected bicho that Misc allows to take orders in multiselection, and
 * ends by calling Desactiva. Serialise appends the verb after the base data.
 */
using System.Runtime.CompilerServices;

public class CItemAccionMulti : CItemMulti
{
    private TOrdenUsuario.Verbo.Val m_nVerboAccion;
    /// <summary>
    /// Shared iterator, set and ended twice within one IniciaActivacion call.
    /// </summary>
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter =
        new CLinkedListPtrIterator<CBicho>();

    public CItemAccionMulti()
    {
    }
    public int Init(CSubInterfaz _pSubInterfaz,
                           string _pszToken,
                           TOrdenUsuario.Verbo.Val _VerboAccion,
                           IdItemMulti.Val _IdItem,
                           IdElem.Val _IdElem)
    {
        BorraVars();
        // This four-argument call resolves to CItemMulti.Init; the verb is stored only when that
        // call succeeds.
        if (Init(_pSubInterfaz, _pszToken, _IdItem, _IdElem) == 0)
        {
            m_nVerboAccion = _VerboAccion;
        }
        else
        {
            End();
        }
        if (!IsOk())
        {
            return 1; // error
        }
        return 0; // ok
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
        // A local copy, so resolving the toggle never changes the stored verb and the next
        // activation toggles again.
        TOrdenUsuario.Verbo.Val nVerboAccion = m_nVerboAccion;
        if (nVerboAccion != TOrdenUsuario.Verbo.Val.V_NULO && m_pSubInterfazMulti != null)
        {
            TOrdenUsuario Orden;

            if (nVerboAccion == TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA)
            {
                // Bichos whose IdAliado is ID_WHISKY are left out of both counts.
                uint uCongelados = 0, uNoCongelados = 0;

                CLinkedListPtr<CBicho> pBichosManejados = m_pSubInterfazMulti.GetListaBichosSeleccionados();
                if (pBichosManejados != null)
                {
                    m_CBicho_Iter.Set(pBichosManejados, true);
                    for (; !m_CBicho_Iter.IsAtEnd; m_CBicho_Iter++)
                    {
                        CBicho pTmpBicho = (CBicho)(m_CBicho_Iter);
                        if (IdAliado.GetIdAliadoPorBicho(pTmpBicho) != IdAliado.Val.ID_WHISKY)
                        {
                            if (pTmpBicho.EstaPreferentementeAgachado())
                            {
                                uCongelados++;
                            }
                            else
                            {
                                uNoCongelados++;
                            }
                        }
                    }
                    m_CBicho_Iter.End();
                }
                // Examples: 3 crouched and 1 not gives V_AGACHATE; 0 crouched gives V_AGACHATE,
                // including an empty selection; 2 crouched and 0 not gives V_LEVANTATE; 1 and 1
                // gives V_LEVANTATE because 1 > 1 is false.
                nVerboAccion = ((uCongelados == 0 || (uNoCongelados > 0 && uCongelados > uNoCongelados)) ? TOrdenUsuario.Verbo.Val.V_AGACHATE : TOrdenUsuario.Verbo.Val.V_LEVANTATE);
            }
            Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = nVerboAccion;

            // Sent bicho by bicho instead of through MandaOrden, so bichos that fail the Misc
            // check are skipped individually while the rest still get the order.
            m_CBicho_Iter.Set(m_pSubInterfazMulti.GetListaBichosSeleccionados(), true);
            for (; !m_CBicho_Iter.IsAtEnd; m_CBicho_Iter++)
            {
                CBicho pTmpBicho = (CBicho)(m_CBicho_Iter);
                if (Misc.AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion(pTmpBicho))
                {
                    m_pSubInterfazMulti.MandaOrdenABichoSeleccionado(Orden, pTmpBicho);
                }
            }
            m_CBicho_Iter.End();
        }
        // Runs whether or not an order was sent. m_bActivo is never set true here, so the item
        // acts once and stays inactive.
        Desactiva();
    }
    public override void Desactiva()
    {
        m_bActivo = false;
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
            // Stored as a short after the base data, only when the base pass left IsOk true.
            m_nVerboAccion = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_nVerboAccion);
        }
        return nError;
    }
    private void BorraVars()
    {
        m_nVerboAccion = TOrdenUsuario.Verbo.Val.V_NULO;
    }
    private void LiberaVars()
    { }
}
