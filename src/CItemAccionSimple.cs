/*
 * Single-selection item that sends one action order through the active sub-interface and then
 * deactivates straight away. For V_SUELTA_BICHO_DESDE_JUEGO it also fills the order's InfoSoltar.
 * The owner is the bicho being handled, and the object is the first bicho in that bicho's
 * container whose type number matches the one chosen for this item's id. Init and Serialise add
 * only the action verb to CItemSimple's data.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class CItemAccionSimple : CItemSimple
{
    private TOrdenUsuario.Verbo.Val m_nVerboAccion;
    private CLinkedListPtrIterator<TInfoBichoContenido> m_TInfoBichoContenido_Iter = new CLinkedListPtrIterator<TInfoBichoContenido>();

    public CItemAccionSimple()
    {
    }

    public int Init(string _pszToken,
             TOrdenUsuario.Verbo.Val _VerboAccion,
             IdItemSimple.Val _IdItem,
             IdElem.Val _IdElem)
    {
        BorraVars();
        // Resolves to CItemSimple.Init; returns 0 when IsOk holds afterwards, 1 otherwise.
        if (Init(_pszToken, _IdItem, _IdElem) == 0)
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
            LiberaVars();
            base.End();
        }
    }
    public override void IniciaActivacion(CBicho pBichoManejable)
    {
        // Set here and cleared by the Desactiva call at the end, so the item never stays active.
        m_bActivo = true;
        if ((m_nVerboAccion != TOrdenUsuario.Verbo.Val.V_NULO) &&
            (pBichoManejable != null))
        {
            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();

            Orden.m_Verbo = m_nVerboAccion;

            if (m_nVerboAccion == TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_JUEGO)
            {
                // Stays 0 for any item id outside the switch below.
                int nTipoBichoSolicitado = 0;

                // El bicho que se ordene soltar del objetivo será el primero que se encuentre según el cometido.
                CContenedor pContenedorBicho = pBichoManejable.GetContenedor();

                // Recupero el bicho a partir de su cometido.
                switch (m_IdItem)
                {
                    case IdItemSimple.Val.IT_BOMBA_ACT_S: nTipoBichoSolicitado = 7; break;
                    case IdItemSimple.Val.IT_BOMBA_TIEMPO_S: nTipoBichoSolicitado = 6; break;
                    case IdItemSimple.Val.IT_SENUELO_S: nTipoBichoSolicitado = 5; break;
                    case IdItemSimple.Val.IT_ZODIAK_S: nTipoBichoSolicitado = 23; break;
                    case IdItemSimple.Val.IT_MINA_S: nTipoBichoSolicitado = 39; break;
                    case IdItemSimple.Val.IT_MINACONTRACARRO_S: nTipoBichoSolicitado = 40; break;
                }

                // Busco dicho bicho entre los contenidos en el contenedor.
                CLinkedListPtr<TInfoBichoContenido> pListaContenidos = pContenedorBicho.GetListaBichosContenidos();
                m_TInfoBichoContenido_Iter.Set(pListaContenidos, true);
                CBicho pBichoContenido = null;
                // Stops at the first match, so when several contained bichos share the type, the
                // earliest in the container list is chosen.
                while (!m_TInfoBichoContenido_Iter.IsAtEnd && pBichoContenido == null)
                {
                    TInfoBichoContenido pInfoBichoContenido = (TInfoBichoContenido)m_TInfoBichoContenido_Iter;
                    if (((int)pInfoBichoContenido.pBicho.GetTipoBicho()) == nTipoBichoSolicitado)
                    {
                        pBichoContenido = pInfoBichoContenido.pBicho;
                    }
                    m_TInfoBichoContenido_Iter++;
                }
                m_TInfoBichoContenido_Iter.End();

                // Null when no contained bicho matched; the order is still sent.
                Orden.u.InfoSoltar.pObjeto = pBichoContenido;
                Orden.u.InfoSoltar.pBichoDueno = pBichoManejable;
            }
            
            // Looked up at send time; with no active sub-interface the order is dropped.
            CSubInterfaz pSubInterfazActivo = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
            if (pSubInterfazActivo != null)
            {
                pSubInterfazActivo.MandaOrden(Orden, false);
            }
        }
        Desactiva(pBichoManejable);
    }
    public override void Desactiva(CBicho pBichoManejable)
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
        // Only the verb, as a short, follows the base fields, and only when IsOk holds after the
        // base pass.
        if (IsOk() && nError == 0)
        {
            m_nVerboAccion = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_nVerboAccion);
        }
        return nError;
    }
    private void BorraVars()
    {
        m_nVerboAccion = TOrdenUsuario.Verbo.Val.V_NULO;
    }
    private void LiberaVars()
    {
    }
}
