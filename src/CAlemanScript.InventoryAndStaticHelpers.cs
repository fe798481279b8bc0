using UnityEngine;

public partial class CAlemanScript : CCompor
{
    private bool EnEstadoNervioso()
    {
        bool invasion = (m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_INVASION);
        bool indep = (m_EstadoGl == CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE);
        bool nervioso = false;

        switch (m_EstadoIn)
        {
            case CAlemanScript.TEstadoIndep.STI_DISPARANDO:
            case CAlemanScript.TEstadoIndep.STI_DISPARANDO_MATA:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENEMIGO_AGACHADO:
            case CAlemanScript.TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS:
            case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA:
            case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_GRUPO:
            case CAlemanScript.TEstadoIndep.STI_GRANADERO_ATACA_POS_DESDE_POS:
            case CAlemanScript.TEstadoIndep.STI_DISPARANDO_QUIETO:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_HAB:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_EXPLOSION:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_DISPARO:
            case CAlemanScript.TEstadoIndep.STI_DISPARANDO_VIGIA:
            case CAlemanScript.TEstadoIndep.STI_DISPARANDO_FRANCOTIRADOR:
            case CAlemanScript.TEstadoIndep.STI_ATACAR_A_LECHES:
                nervioso = true;
                break;
            // These states are attention states that deliberately leave the guard calm, so they
            // fall through with nervioso still false.
            case CAlemanScript.TEstadoIndep.STI_DISTRAIDO:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ALEMAN_ATONTADO:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_VICTIMA:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_CADAVER:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_HAB_VACIO:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_PISADAS:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_YENDO_A_SONIDO:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_ENCARANDO_SONIDO:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_SENUELO:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_NINO_VISTO:
            case CAlemanScript.TEstadoIndep.STI_ATENDIENDO_MISIONERO:
                break;
            // States not listed in either group fall here; among them only the raw values 40 and
            // 41 count as nervous, so renumbering the enum changes which states are alert.
            default:
                int iEstado = (int)m_EstadoIn;
                nervioso = (iEstado == 40 || iEstado == 41);
                break;
        }

        // A guard counts as alert whenever the global state is invasion, whatever its individual
        // state; in independent mode only the states set to nervous above count. Any other global
        // state is never alert.
        return (invasion || (indep && nervioso));
    }

    /// <summary>
    /// De bastante alto nivel de abstracción.
    /// </summary>
    /// <param name="pBichoACoger"></param>
    private void Pri_MeteBichoEnInventario(CBicho pBichoACoger)
    {
        // A soldier with no container has nowhere to keep items, so nothing is picked up at all.
        if (m_pBicho.GetContenedor() != null)
        {
            bool intentaFusiona = false, intentaMete = false;
            if (Misc.EsDeTipoFusionable(pBichoACoger)) // Si se puede fusionar con algo, lo intenta
            {
                CBicho pBichoDelInventarioAFusionar = m_pBicho.GetBichoEnInventarioFusionableConBicho(pBichoACoger);
                if (pBichoDelInventarioAFusionar != null)
                {
                    // An inventory item may be found as a candidate yet still refuse the merge;
                    // then neither flag is set and the item stays on the ground.
                    if (Misc.BichoEsFusionableConBicho(pBichoDelInventarioAFusionar, pBichoACoger))
                        intentaFusiona = true;
                }
                else
                    intentaMete = true;
            }
            else // Si no se puede fusionar,
                intentaMete = true; //lo intenta meter.

            if (intentaMete)
            {
                TipoBicho TpB = pBichoACoger.GetTipoBicho();

                // Caso especial de la caja de granadas
                if (TpB == TipoBicho.TPB_CAJA_GRANADAS)
                {
                    // Intenta meter las que puedas de la caja.
                    pBichoACoger.TransfiereTodoLoQuePuedasAOtroInventario(m_pBicho);

                    // Al final, si ya no queda nada (debido a que todo lo que había en la caja ha cabido, o simplemente porque la caja estaba vacía),
                    // saca este bicho para siempre jamás.
                    if (pBichoACoger.GetNumBichosContenidos() == 0)
                    {
                        pBichoACoger.SetPintable(false);
                        // An emptied box, or one that was empty from the start, is hidden and
                        // removed for good; this call passes 1u, unlike the other removals in this
                        // method that use the default.
                        Globals.g_pMundo.SacaBichoDeListas(pBichoACoger, 1u);
                    }
                }
                else
                {
                    // Items that do not fit are silently left where they are.
                    if (m_pBicho.CompruebaSiCabeEnInventario(pBichoACoger))
                        m_pBicho.InsertaEnInventario(pBichoACoger, false);
                }

            } // fin if (intentaMete)
            else // si no, intenta fusionar.
            {
                if (intentaFusiona)
                {
                    CBicho pBichoFus = m_pBicho.FusionaEnInventario(pBichoACoger);
                    // Si el puntero devuelto es el mismo bicho que el que se ha mandado, es que es un nuevo bicho en el inventario.
                    if (pBichoFus != null)
                    {
                        // When the merge hands back the picked-up item itself, the inventory kept
                        // it as the merged result, so only its world copy is hidden and removed.
                        if (pBichoFus == pBichoACoger)
                        {
                            pBichoFus.SetPintable(false);
                            Globals.g_pMundo.SacaBichoDeListas(pBichoFus, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_TODAS); // por defecto: Las saca todas.
                        }
                        else
                        {
                            // Otherwise the returned inventory item is the one that dies: it
                            // leaves the inventory and the world, and the picked-up item takes its
                            // slot.
                            m_pBicho.SacaDeInventarioSinPintar(pBichoFus);
                            Globals.g_pMundo.SacaBichoDeListas(pBichoFus, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_TODAS);
                            m_pBicho.InsertaEnInventario(pBichoACoger, false);
                        }
                        // Whichever item lost the merge is prepared and then sentenced, so it must
                        // already be out of the world lists at this point.
                        pBichoFus.PreparaFusion();
                        Globals.g_pMundo.SentenciaBicho(pBichoFus);
                    }
                }
            } // fin else (intentaMete)
        }
    }

    private bool PuedoCogerBicho(CBicho pBichoACoger)
    {
        bool ConfirmaPuedo = false;
        if (pBichoACoger != null)
        {
            // Dead or dying items, and items already inside another container, can never be taken.
            ConfirmaPuedo = !pBichoACoger.EstaMuertoOMuriendo() && pBichoACoger.GetBichoContenedorEnElQueEsta() == null;
            if (ConfirmaPuedo) // Si el bicho está vivo y libre
            {
                CBicho pBichoFus       = m_pBicho.GetBichoEnInventarioFusionableConBicho(pBichoACoger);
                bool   bIntentaMeter   = m_pBicho.CompruebaSiCabeEnInventario(pBichoACoger);

                // Taking is possible if the item fits, or if a merge partner exists and accepts
                // it; the arguments here are in the opposite order to the call in
                // Pri_MeteBichoEnInventario.
                ConfirmaPuedo = bIntentaMeter || (pBichoFus != null && Misc.BichoEsFusionableConBicho(pBichoACoger, pBichoFus));
            }
        }
        return ConfirmaPuedo;
    }

    /// <summary>
    /// Only the four weapon types listed can match; any other type always gives false.
    /// </summary>
    private bool EsArmaTipoPrincipal(TipoBicho TpB)
    {
        bool Confirma = false;
        switch (TpB)
        {
            case TipoBicho.TPB_METRALLETA:
                Confirma = (m_ArmaPrincipal == IdArma.Val.ARMA_ALEMAN_Z);
                break;
            case TipoBicho.TPB_RIFLE:
                Confirma = (m_ArmaPrincipal == IdArma.Val.ARMA_ALEMAN_FUSIL);
                break;
            case TipoBicho.TPB_RIFLEFRANCO:
                Confirma = (m_ArmaPrincipal == IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO);
                break;
            case TipoBicho.TPB_ARPON:
                Confirma = (m_ArmaPrincipal == IdArma.Val.ARMA_ALEMAN_ARPON);
                break;
        }
        return Confirma;
    }

    /// <summary>
    /// Responsable de guardar el contenido en un TGrabador dado.
    /// </summary>
    /// <param name="_pRW"></param>
    private int miSav(ISavRW _pRW)
    {
        // The order of these calls fixes the save layout; reading and writing must keep the same
        // sequence, so reordering or inserting a field breaks older saves.
        _pRW.savSerialiseInstance<CMuerte>(ref m_pMuerte);
        _pRW.savSerialiseInstance<CGestorDisparador>(ref m_pDisparador);
        _pRW.savSerialiseInstance<CVigilador>(ref m_pVigilador);
        _pRW.savSerialiseInstance<CSigueScript>(ref m_pSigueScript);
        _pRW.savSerialiseInstance<TStScript>(ref m_pStScript);
        _pRW.savSerialiseInstance<CGestorAnimPeaton>(ref m_pGestorAnimPeaton);
        _pRW.savSerialiseInstance<CRandom>(ref m_pRandom);
        _pRW.savSerialiseInstance<CInvasion.TOperacion>(ref m_pOpeAtenIvInv);

        _pRW.savSerialiseInstance<CVigilador.TParametrosVista>(ref m_pParametrosVistaInicial);
        _pRW.savSerialiseInstance<CVigilador.TParametrosVista>(ref m_pParametrosVistaEspecial);

        // After loading, the links between components are not part of the save and are rebuilt
        // here, along with the torch looked up by token and the vigilance tick counter reset to
        // zero.
        if (_pRW.IsReading())
        {
            m_pVigilador.LigaGestorMovimiento(m_pGMov);
            m_pMuerte.LigaGestorMovimiento(m_pGMov);
            m_pGMov.LigaDisparador(m_pDisparador);

            m_pLinterna = Globals.g_pMundo.GetFocoPorToken(m_pBicho.GetToken());
            m_iTicksSinRunVigilador = 0;
        }
        return 0;
    }

    /// <summary>
    /// Añade a _pConjuntoDestinosAIP los puntos interesantes y las puertas del escenario de _pBicho.
    /// </summary>
    /// <param name="_pBicho"></param>
    /// <param name="_pConjuntoDestinosAIP"></param>
    /// <returns></returns>
    private static bool BuscaPuntosInteresantes(CBicho _pBicho, CDynamicSet<TDescriptorPosicion> _pConjuntoDestinosAIP)
    {
        bool ConfirmaEncontrado = false;

        if (_pBicho != null && _pConjuntoDestinosAIP != null)
        {
            // Busca en los puntos interesantes del escenario en el que está
            CDescEscenario pDescripcion = Globals.g_pMundo.GetDescEscenario(_pBicho.GetSector().GetIndiceEscenario());
            CDynamicSet<TDescriptorPosicion> puntosInteresantes = pDescripcion.GetPuntosInteresantes();

            for (int i = 0; i < puntosInteresantes.Cuenta(); i++)
            {
                TDescriptorPosicion pDPI = puntosInteresantes.GetElem(i);
                bool es3D = pDescripcion.Is3D();
                // In 3D scenes every point of interest is taken; otherwise only those within 400
                // units, since 160000 is the squared distance, 400 × 400.
                if (es3D || (GlobalMembers.Dist2Vector(pDPI.Posicion, _pBicho.GetPos()) < 160000f))
                {
                    // A copy is inserted so the caller can remove entries without touching the
                    // scene's own list.
                    _pConjuntoDestinosAIP.Inserta(new TDescriptorPosicion(pDPI));
                    ConfirmaEncontrado = true;
                }
            }

            // Solo se buscan puertas si estamos en un escenario 3D. En escenario 2D puede haber puertas, pero puertas sin hermano, y no son válidas.
            if (pDescripcion.Is3D())
            {
                // Añade puertas como destinos
                for (System.Collections.Generic.LinkedListNode<CBicho> pNode = pDescripcion.GetListaBichosPuerta().realList.First; pNode != null; pNode = pNode.Next)
                {
                    TInfoPuerta pInfo = (TInfoPuerta)pNode.Value.GetInfoEspecial();
                    // Only doors whose sibling exists and lies in a sector are usable; the
                    // sibling's position is the destination.
                    if (pInfo.GetHermano() != null && pInfo.GetHermano().GetpDescPos().pSector != null)
                    {
                        _pConjuntoDestinosAIP.Inserta(new TDescriptorPosicion(pInfo.GetHermano().GetpDescPos()));
                        ConfirmaEncontrado = true;
                    }
                }
            }
        }
        return ConfirmaEncontrado;
    }

    /// <summary>
    /// Se le pasa un conjunto de TDescriptorPosicion.
    /// Busca el más cercano a _pBicho.
    /// Lo saca del conjunto, y lo devuelve.
    /// </summary>
    /// <param name="_pConjuntoDestinosAIP"></param>
    /// <param name="_pBicho"></param>
    /// <returns></returns>
    public static TDescriptorPosicion SeleccionaYSacaPosicion(CDynamicSet<TDescriptorPosicion> _pConjuntoDestinosAIP, CBicho _pBicho)
    {
        // With a null or empty set, or with no entry placed in a sector, the result is the cleared
        // descriptor and nothing is removed.
        TDescriptorPosicion pDestinoFinal = new TDescriptorPosicion();
        float DistMin = 1e18f;
        pDestinoFinal.DP_NULL();
        int id = -1;

        if (_pConjuntoDestinosAIP != null)
        {
            TDescriptorPosicion[] paElementos = _pConjuntoDestinosAIP.m_paElementos;
            for (int i = 0, c = _pConjuntoDestinosAIP.Cuenta(); i < c; i++)
            {
                TDescriptorPosicion ptrDP = paElementos[i];
                if (ptrDP.pSector != null)
                {
                    float Dist;
                    // Points in another scene get a fixed 1e12, so they lose to any point in the
                    // same scene but can still be chosen when nothing closer exists, which is
                    // below the 1e18 starting value.
                    if (ptrDP.pSector.GetIndiceEscenario() != _pBicho.GetpDescPos().pSector.GetIndiceEscenario())
                        Dist = 1e12f;//valor muy alto
                    else
                        Dist = Misc.Dist2DescPos(ptrDP, _pBicho.GetpDescPos());

                    if (Dist < DistMin)
                    {
                        DistMin = Dist;
                        pDestinoFinal.CopyFrom(ptrDP);
                        id = i;
                    }
                }
            }

            if (id != -1)
            {
                // Only the winning entry is removed, so repeated calls hand back the points from
                // nearest to farthest.
                _pConjuntoDestinosAIP.RemoveIndex(id, false);
            }
        }

        return pDestinoFinal;
    }

    /// <summary>
    /// Responsable de marcar los cadáveres de los alrededores de pBichoCentro como cadaveres en la lista de sentidos pSentidos.
    /// Habría más elegante.
    /// </summary>
    /// <param name="pSentidos"></param>
    /// <param name="pBichoCentro"></param>
    public static void Pri_MarcaCadaveres(CASSentidos pSentidos, CBicho pBichoCentro)
    {
        if (pSentidos != null && pBichoCentro != null)
        {
            //. recorre los cadáveres de la lista y
            for (System.Collections.Generic.LinkedListNode<CBicho> pNode = Globals.g_pMundo.GetListaBichosVisibles().realList.First; pNode != null; pNode = pNode.Next)
            {
                CBicho pCadaver = pNode.Value;
                if (pCadaver.EstaMuertoOMuriendo())
                {
                    // Corpses count when they are in the same scene and within 40 units, since
                    // 1600 is the squared distance.
                    if ((pCadaver.GetSector().GetIndiceEscenario() == pBichoCentro.GetSector().GetIndiceEscenario())
                        && (GlobalMembers.Dist2Vector(pCadaver.GetPos(), pBichoCentro.GetPos()) < 1600f))
                    {
                        // Si se cumplen las dos condiciones anteriores, se añade el cadáver a la lista de cadáveres posibles.
                        pCadaver.RecibeMensaje((int)TMensaje.TMSG_ALEMAN_HEMOS_LLEGADO_A_CADAVER, new MsgTypeContainer((int)CCadaver.TEstado.TE_PDE_SER_ATENDIDO));
                        pSentidos.SetCadaverAtendido(pCadaver);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Busca el francotirador vivo más cercano a _pDP.
    /// </summary>
    /// <param name="_pDP"></param>
    /// <param name="_iEscenario"></param>
    /// <returns></returns>
    public static CBicho BuscaFrancotiradorCercano(TDescriptorPosicion _pDP, int _iEscenario)
    {
        CBicho pBicho = null;

        if (_pDP != null)
        {
            bool bPrimero = true;
            float fDistMinima = 0;

            for (System.Collections.Generic.LinkedListNode<CBicho> pNodo = Globals.g_pMundo.GetListaBichosChocables().realList.First; pNodo != null; pNodo = pNodo.Next)
            {
                CBicho pBichoLista = pNodo.Value;
                if (pBichoLista != null && !pBichoLista.EstaMuertoOMuriendo() && pBichoLista.GetFlags().IsSet(CBicho.TFlags.FL_FRANCOTIRADOR_ALEMAN))
                {
                    // The distance is a plain straight line that ignores scene; the scene index
                    // parameter is not used here.
                    float fDist = CalcDist(pBichoLista.GetpDescPos(), _pDP);
                    // The first living sniper found sets the starting distance; after that, ties
                    // keep the earlier one. Null is returned when no living sniper exists or the
                    // position is null.
                    if (bPrimero || fDist < fDistMinima)
                    {
                        bPrimero = false;
                        pBicho = pBichoLista;
                        fDistMinima = fDist;
                    }
                }
            }
        }

        return pBicho;
    }

    /// <summary>
    /// Para el francotirador en el estado STI_DISPARANDO_FRANCOTIRADOR.
    /// </summary>
    /// <param name="_pDP_Destino"></param>
    /// <param name="_pDP_Origen"></param>
    /// <returns></returns>
    public static float CalcDist(TDescriptorPosicion _pDP_Destino, TDescriptorPosicion _pDP_Origen)
    {
        return GlobalMembers.DistVector(_pDP_Destino.Posicion, _pDP_Origen.Posicion); /* Física */
    }
}
