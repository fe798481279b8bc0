/// <summary>
/// Window behaviour: a transfer between two scenarios, paired with the window on the other side
/// (TRANSFERS_HERMANOS, message 77). It fills its TInfoVentana from the mission data, which the
/// motors, cursors and actions then read to look, aim, jump or slip through, to unroll a ladder or
/// hang a hook from it, and to jump to a cable, a gutter or the street. Like a door it remembers
/// for a while who went through, so that those who watch the window can see them.
/// </summary>
public class CComporVentana : CCompor
{
    // Ticks a character that went through stays in the window's list of visibles, as for a door.
    const int TIEMPO_BICHO_VISIBLE = 50;

    // MeteBichoEnListas/SacaBichoDeListas list bits: selectable and runnable.
    const uint LISTA_SELECCIONABLES = 1u;
    const uint LISTA_EJECUTABLES = 64u;

    private TInfoVentana m_Info = new TInfoVentana();
    private string m_szTokenCable;
    private string m_szTokenCanalon;
    private string m_szTokenEscala;
    private string m_szTokenGancho;

    private CLinkedListPtr<TItemHistorial> m_Historial = new CLinkedListPtr<TItemHistorial>();
    private CLinkedListPtrIterator<TItemHistorial> m_TItemHistorial_Iter = new CLinkedListPtrIterator<TItemHistorial>();

    public CComporVentana()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Reads the window's kind (MIRAR, SALTAR, PASAR, SALTAR_CON_IMPULSO, CRISTALES_ROTOS,
    /// TIENE_SUELO, DUMMYS_NO_PINTABLES), its destination on the other side (POS with XYZ and ESC,
    /// ANGULO, MEJOR_ANGULO as a door has them), its frame (MARCO_VENTANA as a door's MARCO_PUERTA),
    /// and the points for jumping, for the gutter, for the ladder and for the hook. Every point
    /// block holds XYZ and ESC. Returns 0 when the base init succeeds.
    /// </summary>
    public override int Init(CMsb _pData)
    {
        End();
        BorraVars();
        int iError = base.Init(_pData);
        if (iError != 1)
        {
            if (_pData.FindKeyedBool("MIRAR", false))
            {
                m_Info.wFlags |= TInfoVentana.FL_MIRAR;
            }
            if (_pData.FindKeyedBool("SALTAR", false))
            {
                m_Info.wFlags |= TInfoVentana.FL_SALTAR;
            }
            if (_pData.FindKeyedBool("PASAR", false))
            {
                m_Info.wFlags |= TInfoVentana.FL_PASAR;
            }
            if (_pData.FindKeyedBool("SALTAR_CON_IMPULSO", false))
            {
                m_Info.wFlags |= TInfoVentana.FL_SALTARIMPULSO;
            }
            if (_pData.FindKeyedBool("CRISTALES_ROTOS", false))
            {
                m_Info.wFlags |= TInfoVentana.FL_CRISTALESROTOS;
            }
            if (_pData.FindKeyedBool("TIENE_SUELO", false))
            {
                m_Info.wFlags |= TInfoVentana.FL_TIENE_SUELO;
            }
            if (_pData.FindKeyedBool("DUMMYS_NO_PINTABLES", false))
            {
                m_Info.wFlags |= TInfoVentana.FL_DUMMY_NO_PINTABLE;
            }

            m_Info.bInterior = _pData.FindKeyedBool("EN_INTERIOR", false);
            m_Info.bSoloCanijos = _pData.FindKeyedBool("SOLO_CANIJOS", false);
            m_Info.bSellada = _pData.FindKeyedBool("SELLADA", false);
            m_Info.bPuedeAlguienColarse = _pData.FindKeyedBool("SE_PUEDE_COLAR", false);
            m_Info.bTieneQuePonerDummy = _pData.FindKeyedBool("PONER_DUMMY", false);
            m_Info.iIndiceTratamientoVisibilidad = _pData.FindKeyedInt("TRATAMIENTO_VISIBILIDAD", 0);

            // Destination on the other side, read as a door reads its own: the sector is searched
            // in 3D first, then in 2D.
            CMsb pMsbPos = _pData.FindKey("POS");
            if (pMsbPos != null)
            {
                pMsbPos.FindKeyedVector3("XYZ", ref m_Info.DestPos, TVector3.Zero);
                m_Info.Escenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pMsbPos.FindKeyedStr("ESC", ""));
                if (m_Info.Escenario >= 0)
                {
                    CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_Info.Escenario);
                    m_Info.pDestSec = pMapa.FindSector3D(m_Info.DestPos);
                    if (m_Info.pDestSec == null)
                    {
                        m_Info.pDestSec = pMapa.FindSector(m_Info.DestPos);
                    }
                }
                m_Info.Angulo.SetGrados(_pData.FindKeyedFloat("ANGULO", 0));
                if (_pData.FindKey("MEJOR_ANGULO") != null)
                {
                    m_Info.bHayAnguloCamara = true;
                    m_Info.bMejorAnguloForzado = _pData.FindKeyedBool("MEJOR_ANGULO_FORZADO", false);
                    m_Info.MejorAnguloCamara.SetGrados(_pData.FindKeyedFloat("MEJOR_ANGULO", 0));
                }
                m_Info.bOk = true;
            }
            // Without a destination there is nothing to look at or slip into.
            if (m_Info.pDestSec == null)
            {
                m_Info.wFlags &= ~TInfoVentana.FL_MIRAR;
            }
            if (m_Info.pDestSec == null || !m_Info.pDestSec.EsTransitable())
            {
                m_Info.bPuedeAlguienColarse = false;
            }

            // The frame is used only when its three keys are there.
            CMsb pMsbMarco = _pData.FindKey("MARCO_VENTANA");
            if (pMsbMarco != null && pMsbMarco.FindKey("MARCO_P1") != null && pMsbMarco.FindKey("MARCO_P2") != null && pMsbMarco.FindKey("ALTURA_MARCO") != null)
            {
                pMsbMarco.FindKeyedVector3("MARCO_P1", ref m_Info.BaseMarcoVentana[0], TVector3.Zero);
                pMsbMarco.FindKeyedVector3("MARCO_P2", ref m_Info.BaseMarcoVentana[1], TVector3.Zero);
                m_Info.fAlturaMarcoVentana = pMsbMarco.FindKeyedFloat("ALTURA_MARCO", 1);
                m_Info.bHayMarcoVentana = true;
            }

            if (_pData.FindKey("POS_REF_ASOMADO") != null)
            {
                _pData.FindKeyedVector3("POS_REF_ASOMADO", ref m_Info.PosRefAsomadoVentana, TVector3.Zero);
                m_Info.bHayPosRefAsomado = true;
            }

            // Jumps: where the jump starts, where a jump to the street lands and where a jump with
            // run-up lands.
            if (_pData.FindKey("INICIO_SALTO") != null)
            {
                _pData.FindKeyedVector3("INICIO_SALTO", ref m_Info.PosEmpiezaSalto, TVector3.Zero);
                m_Info.bHayInicioSalto = true;
            }
            TDescriptorPosicion DescPos = new TDescriptorPosicion();
            TDescriptorPosicion.Init_DPos(_pData.FindKey("DESTINO_SALTO"), DescPos, true, "", false);
            m_Info.DestPosSalto = DescPos.Posicion;
            m_Info.pDestSecSalto = DescPos.pSector;
            TDescriptorPosicion.Init_DPos(_pData.FindKey("DESTINO_SALTO_IMPULSO"), DescPos, true, "", false);
            m_Info.DestPosImpulsado = DescPos.Posicion;
            m_Info.pDestSecImpulsado = DescPos.pSector;

            // Cable and gutter are found by token once every cable exists, in PostInit.
            m_szTokenCable = _pData.FindKeyedStr("CABLE", "");
            m_szTokenCanalon = _pData.FindKeyedStr("CANALON", "");
            TDescriptorPosicion.Init_DPos(_pData.FindKey("AGARRE_CANALON"), DescPos, true, "", false);
            m_Info.PosAgarreCanalon = DescPos.Posicion;
            m_Info.pSectorCanalon = DescPos.pSector;

            // Ladder unrolled from this window: where the character stands to unroll it, where the
            // ladder hangs in the other scenario and where the character ends up on it.
            CMsb pMsbEscala = _pData.FindKey("ESCALA");
            if (pMsbEscala != null)
            {
                TDescriptorPosicion.Init_DPos(pMsbEscala.FindKey("INICIO"), m_Info.DescPosEmpiezaDesenrollarEscala, true, "", false);
                TDescriptorPosicion.Init_DPos(pMsbEscala.FindKey("POS_ESCALA"), m_Info.DescPosEscalaEnOtroEscenario, true, "", false);
                m_Info.aAnguloEscalaEnOtroEscenario.SetGrados(pMsbEscala.FindKeyedFloat("ANGULO_ESCALA", 0));
                TDescriptorPosicion.Init_DPos(pMsbEscala.FindKey("POS_EN_ESCALA"), m_Info.DescPosEnEscala, true, "", false);
                m_Info.AnguloEnEscala.SetGrados(pMsbEscala.FindKeyedFloat("ANGULO_EN_ESCALA", 0));
                m_szTokenEscala = pMsbEscala.FindKeyedStr("TOKEN", "");
                m_Info.bPuedeDesenrollarEscala = true;
            }

            // Hook hung from this window, with the same three points as the ladder.
            CMsb pMsbGancho = _pData.FindKey("GANCHO");
            if (pMsbGancho != null)
            {
                TDescriptorPosicion.Init_DPos(pMsbGancho.FindKey("INICIO"), m_Info.DescPosEmpiezaColgarGancho, true, "", false);
                TDescriptorPosicion.Init_DPos(pMsbGancho.FindKey("POS_GANCHO"), m_Info.DescPosGanchoYaColgado, true, "", false);
                m_Info.aAnguloGanchoYaColgado.SetGrados(pMsbGancho.FindKeyedFloat("ANGULO_GANCHO", 0));
                TDescriptorPosicion.Init_DPos(pMsbGancho.FindKey("POS_EN_GANCHO"), m_Info.DescPosEnGancho, true, "", false);
                m_Info.AnguloEnGancho.SetGrados(pMsbGancho.FindKeyedFloat("ANGULO_EN_GANCHO", 0));
                m_szTokenGancho = pMsbGancho.FindKeyedStr("TOKEN", "");
                m_Info.bPuedeColgarGancho = true;
            }
            iError = 0;
        }
        return iError;
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Registers the creature as a window: in its scenario's window list and with its TInfoVentana
    /// as special info, and seen as a transfer (FL_VIS_TRANSFER, as a door). The usable bits follow
    /// the window's kind (pass 4, look 8, aim 16, jump 32); every window can be aimed through.
    /// </summary>
    public override int Attach(CBicho _pb)
    {
        int iError = base.Attach(_pb);
        if (iError == 0)
        {
            if (Globals.g_pMundo.GetGestorEscenarios() != null)
            {
                CDescEscenario pDesc = Misc.GetDescEscenario(m_pBicho.m_nEscenario);
                if (pDesc != null)
                {
                    pDesc.InsertaBichoVentana(m_pBicho);
                }
            }
            m_Info.pYo = m_pBicho;
            m_pBicho.SetTipoBicho(TipoBicho.TPB_VENTANA, m_Info);
            m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_TRANSFER);
            m_pBicho.GetFlagsUsable().Set(GetFlagsUsables());
        }
        return iError;
    }

    public override void Detach()
    {
        if (Globals.g_pMundo.GetGestorEscenarios() != null)
        {
            CDescEscenario pDesc = Misc.GetDescEscenario(m_pBicho.m_nEscenario);
            if (pDesc != null)
            {
                pDesc.SacaBichoVentana(m_pBicho);
            }
        }
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        m_pBicho.GetFlagsUsable().Clear(GetFlagsUsables());
        m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_TRANSFER);
        Globals.g_pMundo.DesactivaTransfer(m_pBicho);
        m_pBicho = null;
    }

    /// <summary>
    /// By now every creature, cable and sibling exists: the window takes the sibling's seal and
    /// small-only restriction to both sides, finds its cable, gutter, and any ladder or hook already
    /// hung from it, and becomes an active, selectable transfer. The facade links itself to its
    /// windows when it is set up (CFachadaMap.AvisaVentanasDeLaFachadaEnLaQueEstan).
    /// </summary>
    public override void PostInit()
    {
        m_Info.pYo = m_pBicho;
        if (m_Info.pHermano != null)
        {
            TInfoVentana pInfoHermano = m_Info.pHermano.GetInfoEspecial() as TInfoVentana;
            if (pInfoHermano != null)
            {
                if (m_Info.bSellada)
                {
                    pInfoHermano.bSellada = true;
                }
                if (m_Info.bSoloCanijos)
                {
                    pInfoHermano.bSoloCanijos = true;
                }
            }
        }
        if (m_szTokenCable.Length > 0)
        {
            m_Info.pCable = Globals.g_pMundo.FindCablePorToken(m_szTokenCable);
        }
        if (m_szTokenCanalon.Length > 0)
        {
            m_Info.pCanalon = Globals.g_pMundo.FindCablePorToken(m_szTokenCanalon);
        }
        if (m_szTokenEscala.Length > 0)
        {
            m_Info.pEscala = Globals.g_pMundo.GetBichoPorToken(m_szTokenEscala, true);
        }
        if (m_szTokenGancho.Length > 0)
        {
            m_Info.pGancho = Globals.g_pMundo.GetBichoPorToken(m_szTokenGancho, true);
        }
        m_pBicho.SetPintable(true);
        Globals.g_pMundo.ActivaTransfer(m_pBicho);
        if (!m_Info.EstaBloqueado())
        {
            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, LISTA_SELECCIONABLES, true);
        }
    }

    public override void PostCarga()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_VENTANA, m_Info);
    }

    public override void Run()
    {
        run_gestiona_historial();
    }

    public override void RecibeMensaje(int _msg, object _param)
    {
        switch (_msg)
        {
            case 77: /*MSG_ASSIGN_BI_HERMANO*/
            {
                m_Info.pHermano = (CBicho)_param;
            }
            break;
            // A character that went through (76), or a neutral one that passed it (75), stays
            // visible for a while.
            case (int)TMensaje.MSG_TRANSFER_USADO:
            case (int)TMensaje.MSG_ME_HE_METIDO_POR_UN_TRANSFER:
            {
                add_bicho_historial((CBicho)_param);
            }
            break;
            case (int)TMensaje.MSG_TE_ABRO_CON_SOPLETE:
            {
                m_Info.bSellada = false;
                TInfoVentana pInfoHermano = m_Info.pHermano != null ? m_Info.pHermano.GetInfoEspecial() as TInfoVentana : null;
                if (pInfoHermano != null)
                {
                    pInfoHermano.bSellada = false;
                }
            }
            break;
            // An explosion near the window breaks its glass, and its sibling's, once.
            case (int)TMensaje.MSG_ERES_IMPACTADO:
            {
                TMsgImpacto pMsg = (TMsgImpacto)_param;
                if (pMsg != null && pMsg.pImpacto != null && pMsg.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION && !m_Info.TieneCristalesRotos())
                {
                    m_Info.TeRompoLosCristales();
                    TInfoVentana pInfoHermano = m_Info.pHermano != null ? m_Info.pHermano.GetInfoEspecial() as TInfoVentana : null;
                    if (pInfoHermano != null)
                    {
                        pInfoHermano.TeRompoLosCristales();
                    }
                    Globals.g_pMundo.InsertaExplosionGrafica(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_EXPLOSION_VENTANA);
                }
            }
            break;
        }
    }

    private uint GetFlagsUsables()
    {
        uint uFlags = CBicho.TFlagsUsar.FU_TRANSFER_APUNTAR;
        if (m_Info.EsDePasar())
        {
            uFlags |= CBicho.TFlagsUsar.FU_TRANSFER_PASAR;
        }
        if (m_Info.EsDeMirar())
        {
            uFlags |= CBicho.TFlagsUsar.FU_TRANSFER_MIRAR;
        }
        if (m_Info.EsDeSaltar())
        {
            uFlags |= CBicho.TFlagsUsar.FU_TRANSFER_SALTAR;
        }
        return uFlags;
    }

    /// <summary>
    /// A new entry makes the window runnable so the entries age; using it again restarts the
    /// entry's time.
    /// </summary>
    private void add_bicho_historial(CBicho _pb)
    {
        if (_pb == null)
        {
            return;
        }
        TItemHistorial pItem = find_item_historial(_pb);
        if (pItem == null)
        {
            pItem = new TItemHistorial();
            if (m_Historial.Cuenta() == 0)
            {
                Globals.g_pMundo.MeteBichoEnListas(m_pBicho, LISTA_EJECUTABLES, true);
            }
            m_Historial.InsUltimo(pItem);
            m_Info.Visibles.InsUltimo(_pb);
            pItem.pBicho = _pb;
        }
        pItem.iHaceCuanto = 0;
    }

    private TItemHistorial find_item_historial(CBicho _pb)
    {
        TItemHistorial pEncontrado = null;
        m_TItemHistorial_Iter.Set(m_Historial, true);
        while (!m_TItemHistorial_Iter.IsAtEnd && pEncontrado == null)
        {
            TItemHistorial pItem = (TItemHistorial)m_TItemHistorial_Iter;
            if (pItem.pBicho == _pb)
            {
                pEncontrado = pItem;
            }
            m_TItemHistorial_Iter++;
        }
        m_TItemHistorial_Iter.End();
        return pEncontrado;
    }

    /// <summary>
    /// An entry goes after TIEMPO_BICHO_VISIBLE ticks without a new use; with the last one gone the
    /// window stops running.
    /// </summary>
    private void run_gestiona_historial()
    {
        if (m_Historial.Cuenta() != 0)
        {
            m_TItemHistorial_Iter.Set(m_Historial, true);
            while (!m_TItemHistorial_Iter.IsAtEnd)
            {
                TItemHistorial pItem = (TItemHistorial)m_TItemHistorial_Iter;
                if (pItem.iHaceCuanto == TIEMPO_BICHO_VISIBLE)
                {
                    m_Info.Visibles.Saca(pItem.pBicho);
                    m_TItemHistorial_Iter.BorraAct();
                }
                else
                {
                    pItem.iHaceCuanto++;
                    m_TItemHistorial_Iter++;
                }
            }
            m_TItemHistorial_Iter.End();
            if (m_Historial.Cuenta() == 0)
            {
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, LISTA_EJECUTABLES, true);
            }
        }
    }

    public void BorraVars()
    {
        m_szTokenCable = "";
        m_szTokenCanalon = "";
        m_szTokenEscala = "";
        m_szTokenGancho = "";

        m_Info.bOk = false;
        m_Info.wFlags = 0;
        m_Info.bInterior = false;
        m_Info.bHayMarcoVentana = false;
        m_Info.fAlturaMarcoVentana = 0;
        m_Info.BaseMarcoVentana[0] = TVector3.Zero;
        m_Info.BaseMarcoVentana[1] = TVector3.Zero;
        m_Info.bHayPosRefAsomado = false;
        m_Info.PosRefAsomadoVentana = TVector3.Zero;
        m_Info.PosAgarreCanalon = TVector3.Zero;
        m_Info.pSectorCanalon = null;
        m_Info.bHayInicioSalto = false;
        m_Info.PosEmpiezaSalto = TVector3.Zero;
        m_Info.DestPosSalto = TVector3.Zero;
        m_Info.pDestSecSalto = null;
        m_Info.DestPosImpulsado = TVector3.Zero;
        m_Info.pDestSecImpulsado = null;
        m_Info.pCable = null;
        m_Info.pCanalon = null;
        m_Info.bPuedeDesenrollarEscala = false;
        m_Info.DescPosEmpiezaDesenrollarEscala.DP_NULL();
        m_Info.pEscala = null;
        m_Info.DescPosEscalaEnOtroEscenario.DP_NULL();
        m_Info.aAnguloEscalaEnOtroEscenario.SetGrados(0);
        m_Info.DescPosEnEscala.DP_NULL();
        m_Info.AnguloEnEscala.SetGrados(0);
        m_Info.bPuedeColgarGancho = false;
        m_Info.DescPosEmpiezaColgarGancho.DP_NULL();
        m_Info.pGancho = null;
        m_Info.DescPosGanchoYaColgado.DP_NULL();
        m_Info.aAnguloGanchoYaColgado.SetGrados(0);
        m_Info.DescPosEnGancho.DP_NULL();
        m_Info.AnguloEnGancho.SetGrados(0);
        m_Info.pDestSec = null;
        m_Info.DestPos = TVector3.Zero;
        m_Info.Escenario = 0;
        m_Info.Angulo.SetGrados(0);
        m_Info.bBloqueado = false;
        m_Info.bPuedeAlguienColarse = false;
        m_Info.bTieneQuePonerDummy = false;
        m_Info.bSoloCanijos = false;
        m_Info.bSellada = false;
        m_Info.bHayAnguloCamara = false;
        m_Info.bMejorAnguloForzado = false;
        m_Info.MejorAnguloCamara.SetGrados(0);
        m_Info.vEntradaDesdeFachada = TVector3.Zero;
        m_Info.vSalidaAFachada = TVector3.Zero;
        m_Info.iIndiceTratamientoVisibilidad = 0;
        // -1 is "no facade" for TieneFachada.
        m_Info.iIdFachadaAsociada = -1;
        m_Info.pHermano = null;
        m_Info.pYo = null;
    }

    public void LiberaVars()
    {
        m_TItemHistorial_Iter.Set(m_Historial, true);
        while (!m_TItemHistorial_Iter.IsAtEnd)
        {
            TItemHistorial pItem = (TItemHistorial)m_TItemHistorial_Iter;
            m_Info.Visibles.Saca(pItem.pBicho);
            m_TItemHistorial_Iter.BorraAct();
        }
        m_TItemHistorial_Iter.End();
    }

    /// <summary>
    /// Reading resets the fields first; the window's info and its history follow the base, in this
    /// order, which is the save layout. The tokens are only needed until PostInit.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_Info.Serialise(_pRW);
            _pRW.SavSerialiseList(m_Historial);
        }
        return 0;
    }

    class TItemHistorial : ISavRWSerialise
    {
        public int iHaceCuanto;
        public CBicho pBicho;

        public int Serialise(ISavRW _pRW)
        {
            iHaceCuanto = _pRW.savType(iHaceCuanto);
            pBicho = _pRW.savPtr(pBicho);
            return 0;
        }
    }
}
