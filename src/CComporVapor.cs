/*
 * Runs a steam vent through an inactive, growing, holding and shrinking cycle, one state step per
 * Run call. MSG_ENCIENDETE and MSG_APAGATE both set the same request flag. That flag starts a
 * cycle from the inactive state or ends the holding phase early. From the growing phase until the
 * vent is inactive again, dynamic-collision messages queue the touching bichos, and each Run sends
 * every queued bicho a VAPOR impact and empties the queue. While holding on a sector that was
 * transitable on entry, the vent switches TSEC_CP_TOHIS on after FRAMES_PARA_NO_TRANSITABLE frames
 * and off again when it goes inactive.
 */
using static GameToUnity;

public class CComporVapor : CCompor
{
    /// <summary>
    /// States kept in m_uEstado. E_NULO is only the cleared value before Init, and Run has no step
    /// for it.
    /// </summary>
    private const uint E_NULO = 0;
    private const uint E_INACTIVA = 1;
    private const uint E_VAPOR_CRECE = 2;
    private const uint E_VAPOR_MANTIENE = 3;
    private const uint E_VAPOR_DECRECE = 4;

    /// <summary>
    /// Bit flags combined in m_uFlags; entering E_INACTIVA clears all three.
    /// </summary>
    private const uint F_NULO = 0;
    private const uint F_MSJ_INTERRUPTOR_USADO = 1;
    private const uint F_TEST_COLISIONES = 2;
    private const uint F_SECTOR_ERA_TRANSITABLE = 4;

    private const string SEC_2D_INI_VAPOR = "INI";
    private const string SEC_2D_RUN_VAPOR = "RUN";
    private const string SEC_2D_FIN_VAPOR = "END";

    /// <summary>
    /// FRAMES_PARA_NO_TRANSITABLE is how long the holding phase counts before marking the sector.
    /// The other two are used when there is no 2D animator or its sequence reports 0 frames.
    /// </summary>
    private const int FRAMES_PARA_NO_TRANSITABLE = 50;
    private const int FRAMES_INI_VAPOR = 5;
    private const int FRAMES_FIN_VAPOR = 5;

    public CComporVapor()
    {
        BorraVars();
    }

    // Métodos CCompor

    public override int Init(CMsb _pMsb)
    {
        // Returns 0 on success and 1 when the base Init fails, in which case the state stays
        // E_NULO from BorraVars.
        int iRes = 1;

        BorraVars();

        if (base.Init(_pMsb) == 0)
        {
            m_ListaBichosChocados.Init();

            m_uEstado = E_INACTIVA;

            // The hold duration is read once here and copied into m_uTiempoVapor each time the
            // holding state is entered.
            m_uParGlobalTVapor = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_SALIENDO_VAPOR;

            iRes = 0;
        }

        return iRes;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_ListaBichosChocados.End();
            base.End();
        }
    }

    public override int Attach(CBicho _pBicho)
    {
        int iRes = 1;

        if (base.Attach(_pBicho) == 0)
        {
            SetTipoBicho();

            // The vent starts hidden, and SetEstado(E_INACTIVA) hides it again after each cycle.
            _pBicho.SetPintable(false);

            iRes = 0;
        }

        return iRes;
    }

    public override void RecibeMensaje(int _iMensaje, object _uParam)
    {
        TMensaje iMensaje = (TMensaje)_iMensaje;

        switch (iMensaje)
        {
            // Both switch messages only set the request flag; whether that starts or stops the
            // steam depends on which state consumes it in Run.
            case TMensaje.MSG_ENCIENDETE:
                m_uFlags |= F_MSJ_INTERRUPTOR_USADO;
                break;
            case TMensaje.MSG_APAGATE:
                m_uFlags |= F_MSJ_INTERRUPTOR_USADO;
                break;
            case TMensaje.MSG_COLISION_DINAMICA:
                // Collisions are queued only while F_TEST_COLISIONES is set, from entry into
                // E_VAPOR_CRECE until E_INACTIVA; the impacts are sent later from Run.
                if ((m_uFlags & F_TEST_COLISIONES) != 0)
                {
                    CBicho pBicho = (CBicho)_uParam;

                    if (pBicho != null)
                    {
                        m_ListaBichosChocados.InsUltimo(pBicho);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// The state step runs before TestColisiones, so bichos queued in the frame the vent goes
    /// inactive are removed by BorraListaBichos without being hit.
    /// </summary>
    public override void Run()
    {
        switch (m_uEstado)
        {
            case E_INACTIVA:
                RunInactiva();
                break;
            case E_VAPOR_CRECE:
                RunVaporCrece();
                break;
            case E_VAPOR_MANTIENE:
                RunVaporMantiene();
                break;
            case E_VAPOR_DECRECE:
                RunVaporDecrece();
                break;
        }

        if ((m_uFlags & F_TEST_COLISIONES) != 0)
        {
            TestColisiones();
        }
    }

    /// <summary>
    /// Re-applies the TPB_VAPOR type after a load, as Attach does on the first attach.
    /// </summary>
    public override void PostCarga()
    {
        SetTipoBicho();
    }

    public override void PostInit()
    {
    }

    // Private

    private void SetEstado(uint _uEstado)
    {
        // Runs the entry actions of the new state, then stores it in m_uEstado.
        switch (_uEstado)
        {
            case E_INACTIVA:
                // TSEC_CP_TOHIS is switched off only when the holding phase recorded the sector as
                // transitable, the only case in which RunVaporMantiene can have switched it on.
                if ((m_uFlags & F_SECTOR_ERA_TRANSITABLE) != 0)
                {
                    Globals.g_pMundo.GetCambiaSectores().DesactivaFlags(m_pBicho.GetSector(), TSECS.TSEC_CP_TOHIS);
                }
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_ESQU, true);
                m_pBicho.SetPintable(false);
                // Clearing F_MSJ_INTERRUPTOR_USADO here drops a switch message received during the
                // shrinking phase, so that message does not restart the vent.
                m_uFlags = m_uFlags & ~(F_MSJ_INTERRUPTOR_USADO | F_TEST_COLISIONES | F_SECTOR_ERA_TRANSITABLE);
                BorraListaBichos();
                break;
            case E_VAPOR_CRECE:
                Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_ESQU, true);
                m_uFlags |= F_TEST_COLISIONES;
                // Particles are created only if the scenario is visible at this moment. An Init
                // result of 1 leaves pParticula null, so every later particle call tests for null.
                if (Globals.g_pMundo.EsVisibleEscenario(m_pBicho.m_nEscenario))
                {
                    pParticula = new CPSystemSmoke();
                    if (pParticula.Init(ParticleSystem.SteamParticles, m_pBicho.GetPos(), TVector3.Zero, m_pBicho.m_nEscenario) != 1)
                    {
                        pParticula.ActivarSistema(false);
                        CVisualParticulas3D aux = new CVisualParticulas3D();
                        aux.Init(pParticula);
                    }
                    else
                        pParticula = null;
                }
                m_uTimer = FRAMES_INI_VAPOR;
                if (m_pBicho.GetAnimador2d() != null)
                {
                    m_pBicho.GetAnimador2d().SetSecuencia(SEC_2D_INI_VAPOR, 0.0f);
                    // With an animator, the growing phase lasts one step less than the INI
                    // sequence. An 8-frame sequence gives m_uTimer 7, and RunVaporCrece brings it
                    // to 0 on its 7th call.
                    m_uTimer = (m_pBicho.GetAnimador2d().GetNumFramesSecActual() > 0) ? m_pBicho.GetAnimador2d().GetNumFramesSecActual() - 1 : FRAMES_INI_VAPOR;
                }
                break;
            case E_VAPOR_MANTIENE:
                // m_uTimer is reused here as an upward counter toward FRAMES_PARA_NO_TRANSITABLE.
                // If the global tick parameter is 0, the first RunVaporMantiene goes straight to
                // E_VAPOR_DECRECE.
                m_uTimer = 0;
                m_uTiempoVapor = m_uParGlobalTVapor;
                // Only a sector that is transitable on entry gets the delayed TSEC_CP_TOHIS
                // marking.
                if (m_pBicho.GetSector().EsTransitable())
                {
                    m_uFlags |= F_SECTOR_ERA_TRANSITABLE;
                }
                if (m_pBicho.GetAnimador2d() != null)
                {
                    m_pBicho.GetAnimador2d().SetSecuencia(SEC_2D_RUN_VAPOR, 0.0f);
                }
                break;
            case E_VAPOR_DECRECE:
                if (pParticula != null)
                    pParticula.DesactivarSistema();

                m_uTimer = FRAMES_FIN_VAPOR;
                if (m_pBicho.GetAnimador2d() != null)
                {
                    m_pBicho.GetAnimador2d().SetSecuencia(SEC_2D_FIN_VAPOR, 0.0f);
                    // Same timing rule as the growing phase, using the END sequence length or
                    // FRAMES_FIN_VAPOR.
                    m_uTimer = (m_pBicho.GetAnimador2d().GetNumFramesSecActual() > 0) ? m_pBicho.GetAnimador2d().GetNumFramesSecActual() - 1 : FRAMES_FIN_VAPOR;
                }
                break;
        }

        m_uEstado = _uEstado;
    }

    private void RunInactiva()
    {
        // A switch message received while inactive is consumed here and starts the growing phase.
        if ((m_uFlags & F_MSJ_INTERRUPTOR_USADO) != 0)
        {
            m_uFlags &= ~F_MSJ_INTERRUPTOR_USADO;
            SetEstado(E_VAPOR_CRECE);
        }
    }

    private void RunVaporCrece()
    {
        m_uTimer -= 1;
        if (m_uTimer < 1)
        {
            SetEstado(E_VAPOR_MANTIENE);
        }
    }

    private void RunVaporMantiene()
    {
        // While holding, particles are stopped whenever the scenario is not visible, and restarted
        // once they have finished while it is visible.
        if (pParticula != null && Globals.g_pMundo.EsVisibleEscenario(m_pBicho.m_nEscenario) == false)
            pParticula.DesactivarSistema();
        else if (pParticula != null && Globals.g_pMundo.EsVisibleEscenario(m_pBicho.m_nEscenario) == true)
        {
            if (pParticula.IsFinished() == true)
                pParticula.ActivarSistema(false);
        }

        // Counts the hold time down and stops at 0, so the unsigned value does not wrap.
        if (m_uTiempoVapor != 0)
        {
            m_uTiempoVapor -= 1;
        }

        if ((m_uFlags & F_SECTOR_ERA_TRANSITABLE) != 0)
        {
            // Counts up to 50 frames while following the bicho with the particles. If the sector
            // stops being transitable, the flag is cleared and the count stops. Reaching 50
            // switches TSEC_CP_TOHIS on once, after which m_uTimer stays at 50.
            if (m_uTimer < FRAMES_PARA_NO_TRANSITABLE)
            {
                m_uTimer += 1;

                if (pParticula != null && Globals.g_pMundo.EsVisibleEscenario(m_pBicho.m_nEscenario))
                    pParticula.SetPos(m_pBicho.GetPos());

                if (!m_pBicho.GetSector().EsTransitable())
                {
                    m_uFlags &= ~F_SECTOR_ERA_TRANSITABLE;
                }
                if (m_uTimer >= FRAMES_PARA_NO_TRANSITABLE)
                {
                    Globals.g_pMundo.GetCambiaSectores().ActivaFlags(m_pBicho.GetSector(), TSECS.TSEC_CP_TOHIS);
                }
            }
        }

        // The growing phase leaves the request flag set, so a switch message received then or
        // during the hold ends the hold on this step.
        if ((m_uFlags & F_MSJ_INTERRUPTOR_USADO) != 0 || m_uTiempoVapor == 0)
        {
            m_uFlags &= ~F_MSJ_INTERRUPTOR_USADO;
            SetEstado(E_VAPOR_DECRECE);
        }
    }

    private void RunVaporDecrece()
    {
        // Counts the shrinking animation down exactly as the growing phase does, then returns to
        // the inactive state.
        m_uTimer -= 1;
        if (m_uTimer < 1)      
        {
            SetEstado(E_INACTIVA);
        }
    }

    private void TestColisiones()
    {
        // BorraAct is the loop step, so each queued bicho is removed after receiving one VAPOR
        // impact, and the list is empty when the loop ends.
        for (m_CBicho_Iter.Set(m_ListaBichosChocados, true); !m_CBicho_Iter.IsAtEnd; m_CBicho_Iter.BorraAct())
        {
            CBicho pBicho = (CBicho)m_CBicho_Iter;

            if (pBicho != null)
            {
                CImpacto pImpacto = new CImpacto();

                pImpacto.Set(CImpacto.TTipoImpacto.VAPOR);

                TMsgImpacto aMsgInf = new TMsgImpacto();

                aMsgInf.pBicho = m_pBicho;
                aMsgInf.DescPosOrigen.CopyFrom (m_pBicho.GetpDescPos());
                aMsgInf.pImpacto = pImpacto;

                pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, aMsgInf);
            }
        }
        m_CBicho_Iter.End();
    }

    /// <summary>
    /// Walks the list only to remove each entry, emptying it without sending impacts.
    /// </summary>
    void BorraListaBichos()
    {
        for (m_CBicho_Iter.Set(m_ListaBichosChocados, true); !m_CBicho_Iter.IsAtEnd; m_CBicho_Iter.BorraAct())
        {
        }
        m_CBicho_Iter.End();
    }    

    void SetTipoBicho()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_VAPOR, null);
    }

    /// <summary>
    /// Leaves the collision list and pParticula alone; Init and SetEstado(E_INACTIVA) deal with the
    /// list.
    /// </summary>
    void BorraVars()
    {
        m_uEstado = E_NULO;
        m_uTimer = 0;
        m_uTiempoVapor = 0;
        m_uParGlobalTVapor = 0;
        m_uFlags = F_NULO;
    }

    void LiberaVars()
    {
    }

    // Persistencia

    public override int Serialise(ISavRW _pRW)
    {
        // On read, fields are cleared first. The same calls then read or write each value in a
        // fixed order, so this sequence defines the saved layout.
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEstado = _pRW.savType(m_uEstado);
            m_uTimer = _pRW.savType(m_uTimer);
            m_uTiempoVapor = _pRW.savType(m_uTiempoVapor);
            m_uParGlobalTVapor = _pRW.savType(m_uParGlobalTVapor);
            m_uFlags = _pRW.savType(m_uFlags);
            _pRW.SavSerialisePtrList(m_ListaBichosChocados);
        }

        return 0;
    }

    // Variables
    private uint m_uEstado;
    private uint m_uTimer;
    private uint m_uTiempoVapor;
    private uint m_uParGlobalTVapor;
    private uint m_uFlags;
    private CLinkedListPtr<CBicho> m_ListaBichosChocados = new CLinkedListPtr<CBicho>();
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
    private CPSystemSmoke pParticula; // CPSystem_Smoke
}
