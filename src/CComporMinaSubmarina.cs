/*
 * Drives an underwater explosive paired with a dummy placed on the surface scenario above it,
 * found through the world's dive exit destination. Impacts and collisions reported through the
 * dummy only set flags, and Run performs the explosion at both the entity and its dummy, then
 * hides and deactivates both. Deactivation instead marks m_Info, may raise a configured event, may
 * send the entity drifting toward a configured position, and starts a falling chain effect. While
 * drifting, Run keeps the dummy above the entity and passes the entity to SentenciaBicho once its
 * motor finishes or fails.
 */
using UnityEngine;

/// <summary>
/// State shared with the entity through SetTipoBicho. Either flag stops Run from exploding the
/// entity.
/// </summary>
public class TInfoMinaSubmarina
{
    public bool bDesactivada;
    public bool bExplotada;

    /// <summary>
    /// Reads or writes both flags in a fixed order and always returns 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        bDesactivada = _pRW.savType(bDesactivada);
        bExplotada = _pRW.savType(bExplotada);

        return (0);
    }
}

public class CComporMinaSubmarina : CCompor
{
    public const float VOL_SONIDOS = 1.0f;
    /// <summary>
    /// Speed passed to GotoMina when the entity drifts after deactivation.
    /// </summary>
    public const float VEL_MINA = 2.0f;
		
    /// <summary>
    /// Size and animation file for the falling chain effect created on deactivation.
    /// </summary>
    public const float RADIO_EFECTO = 80.0f;
    public const float ALTURA_EFECTO = 80.0f;
    public const string EFECTO = "CABLEMINA.AN2";

    /// <summary>
    /// Sequence shown after deactivation when a drift target sector exists.
    /// </summary>
    public const string SEC_DESACTIVADA = "DESACTIVADA";

    /// <summary>
    /// Only the deactivation step does work: it removes the entity from the visible list.
    /// Activation just sets the flag.
    /// </summary>
    bool m_bActiva;
    bool m_bDummyActivo;
    /// <summary>
    /// Set by the impact and collision handlers and read in Run. m_bImpactada stays set until
    /// reset, while m_bColisionada is overwritten by every collision message.
    /// </summary>
    bool m_bImpactada;
    bool m_bColisionada;
    /// <summary>
    /// Entity that announced it will disarm. Collisions from it do not count.
    /// </summary>
    CBicho m_pBichoArtificiero;
    /// <summary>
    /// Event code raised on deactivation and on explosion. 0 means none.
    /// </summary>
    uint m_uEventoAlDesactivar;
    TInfoMinaSubmarina m_Info = new TInfoMinaSubmarina();
    /// <summary>
    /// Where the entity drifts after deactivation. It is used only when a sector was found for it.
    /// </summary>
    TDescriptorPosicion m_DescPosIrTrasDesactivar = new TDescriptorPosicion();
    CChumi_Anim2d m_pCadenaCayendo;
    bool m_bMinaALaDeriva;
    /// <summary>
    /// Particle system created by Explota, or null if its Init failed.
    /// </summary>
    CPSystemSmoke pParticula;

    public CComporMinaSubmarina()
    {
        m_bOk = false;
        End();
    }
    /// <summary>
    /// Reads an optional event name and an optional drift target. The target sector is looked up
    /// only when ESC names a scenario; otherwise pSector stays null and deactivation does not
    /// drift. Sets ok even when the base Init fails, while still returning that result.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();
        int iRes = base.Init(pMsb);
        if (iRes == Base.RET_OK)
        {
            string szEvento = pMsb.FindKeyedStr("EVENTO_AL_DESACTIVAR", "");
            if (szEvento.Length != 0)
            {
                m_uEventoAlDesactivar = Base.Str2Fli(szEvento);
            }
            CMsb pMsbPosIrTrasDesactivar = pMsb.FindKey("POSIRTRASDESACTIVAR");
            if (pMsbPosIrTrasDesactivar != null)
            {
                string szEscenario = pMsbPosIrTrasDesactivar.FindKeyedStr("ESC", "");
                // XYZ is read before the scenario lookup, so FindSector3D searches with the loaded
                // position.
                pMsbPosIrTrasDesactivar.FindKeyedVector3("XYZ", ref m_DescPosIrTrasDesactivar.Posicion);
                if (szEscenario.Length != 0)
                {
                    int iEsc = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenario);
                    CMapa pMapaBuscado = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEsc);
                    m_DescPosIrTrasDesactivar.pSector = pMapaBuscado.FindSector3D(m_DescPosIrTrasDesactivar.Posicion);
                }
            }
        }
        m_bOk = true;
        return (iRes);
    }
    /// <summary>
    /// Works only while ok. It ends the chain effect, runs LiberaVars and the base End, and clears
    /// ok so a repeat call does nothing.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            if (m_pCadenaCayendo != null)
            {
                m_pCadenaCayendo.End();
            }
            LiberaVars();
            base.End();
            m_bOk = false;
        }
    }
    /// <summary>
    /// After a successful base attach, registers the type, makes the entity deactivatable and
    /// usable, positions the dummy on the surface and makes the entity drawable. Returns RET_FAIL
    /// when the scenario has no dive exit destination, after this setup has already run.
    /// </summary>
    public override int Attach(CBicho pBicho)
    {
        int iRes = base.Attach(pBicho);
        if (iRes == Base.RET_OK)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_MINA_SUBMARINA, m_Info);
            m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DESACTIVABLE);
            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_MINA_SUBMARINA);
            ActivaMina();
            ActivaDummy();
            Visible(true);
            iRes = CheckEscenarioValido() ? Base.RET_OK : Base.RET_FAIL;
        }
        return (iRes);
    }
    /// <summary>
    /// Clears the type and cursor flag, removes the entity from the visible list and deactivates
    /// the dummy. Each step is guarded by its own flag.
    /// </summary>
    public override void Detach()
    {
        base.Detach();

        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);
        m_pBicho.GetFlagsCursor().Clear(CBicho.TFlagsCursor.FL_CUR_DESACTIVABLE);
        DesactivaMina();
        DesactivaDummy();
    }
    /// <summary>
    /// Advances the chain effect and the drift, then explodes if the entity was impacted or
    /// collided while neither exploded nor deactivated. A deactivated entity therefore never
    /// explodes.
    /// </summary>
    public override void Run()
    {
        if (m_pCadenaCayendo != null)
            m_pCadenaCayendo.Run();
        if (m_bMinaALaDeriva)
        {
            Run_MinaALaDeriva();
        }

        if (m_bImpactada || m_bColisionada)
        {
            if ((m_Info.bExplotada == false) && (m_Info.bDesactivada == false))
            {
                Explota();
            }
        }
    }
    /// <summary>
    /// Each handled message goes to its own handler. All others are ignored.
    /// </summary>
    public override void RecibeMensaje(int iMsg, object objParam)
    {
        switch ((TMensaje)iMsg)
        {
            case TMensaje.MSG_COLISION_DINAMICA_DE_MI_DUMMY:
                OnColisionDinamica((CBicho)objParam);
                break;
            case TMensaje.MSG_ERES_IMPACTADO:
                OnImpacto((TMsgImpacto)objParam);
                break;
            case TMensaje.MSG_NO_ME_EXPLOTES_QUE_VOY_A_DESARMARTE:
                OnNoMeExplotesQueVoyADesarmarte((CBicho)objParam);
                break;
            case TMensaje.MSG_PUEDES_EXPLOTARME_QUE_NO_VOY_A_DESARMARTE:
                OnPuedesExplotarmeQueNoVoyADesarmarte((CBicho)objParam);
                break;
            case TMensaje.MSG_DESACTIVA_EXPLOSIVO:
                OnDesactivaExplosivo();
                break;
            default:
                break;
        }
    }

    public void BorraVars()
    {
        m_Info.bDesactivada = false;
        m_Info.bExplotada = false;
        m_bActiva = false;
        m_bDummyActivo = false;
        m_bImpactada = false;
        m_bColisionada = false;
        m_pBichoArtificiero = null;
        m_uEventoAlDesactivar = 0;

        m_DescPosIrTrasDesactivar.DP_NULL();
        m_pCadenaCayendo = null;
        m_bMinaALaDeriva = false;
    }
    public void LiberaVars()
    {
        DestruyeCadenaCayendo();
    }
    /// <summary>
    /// Saves or restores the falling chain instance. Serialise calls it after all other fields.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance(ref m_pCadenaCayendo);
        return (Base.RET_OK);
    }
    /// <summary>
    /// On read, resets fields first. The field order must match between writing and reading. After
    /// loading, the type and m_Info are registered on the entity again before the chain effect is
    /// restored.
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
            m_pBichoArtificiero = _pRW.savPtr(m_pBichoArtificiero);
            m_bActiva = _pRW.savType(m_bActiva);
            m_bDummyActivo = _pRW.savType(m_bDummyActivo);
            m_bImpactada = _pRW.savType(m_bImpactada);
            m_bColisionada = _pRW.savType(m_bColisionada);
            m_uEventoAlDesactivar = _pRW.savType(m_uEventoAlDesactivar);
            m_bMinaALaDeriva = _pRW.savType(m_bMinaALaDeriva);
            m_Info.Serialise(_pRW);
            m_DescPosIrTrasDesactivar.Serialise(_pRW);

            if (_pRW.IsReading())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_MINA_SUBMARINA, m_Info);
            }
            MiSav(_pRW);
        }

        return (Base.RET_OK);
    }

    /// <summary>
    /// True when the world reports a dive exit destination of 0 or more for the entity's scenario,
    /// the same test GetSalidaEnSuperficie uses.
    /// </summary>
    bool CheckEscenarioValido()
    {
        return (Globals.g_pMundo.GetDestinoSalidaBuceo(m_pBicho.m_nEscenario) < 0) == false;
    }
    void ActivaMina()
    {
        if (m_bActiva == false)
        {
            m_bActiva = true;
        }
    }
    /// <summary>
    /// Activates the dummy in the world. When a surface position exists, it moves the dummy there
    /// and makes it not selectable. The flag is set even when no surface position was found.
    /// </summary>
    void ActivaDummy()
    {
        if (m_bDummyActivo == false)
        {
            CDummy pDummy = m_pBicho.GetDummy();
            Globals.g_pMundo.ActivaDummy(pDummy);
            TDescriptorPosicion pDesPos = new TDescriptorPosicion();
            if (GetSalidaEnSuperficie(m_pBicho, pDesPos))
            {
                TAngulo pAngulo = m_pBicho.GetAngulo();
                pDummy.ReposicionaEnPosicion(pDesPos, pAngulo);
                pDummy.SetSeleccionable(false);
            }

            m_bDummyActivo = true;
        }
    }
    void Visible(bool bVisible)
    {
        m_pBicho.SetPintable(bVisible);
    }
    void DesactivaMina()
    {
        if (m_bActiva == true)
        {
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI, true);
            m_bActiva = false;
        }
    }
    void DesactivaDummy()
    {
        if (m_bDummyActivo == true)
        {
            CDummy pDummy = m_pBicho.GetDummy();
            Globals.g_pMundo.DesactivaDummy(pDummy);
            m_bDummyActivo = false;
        }
    }
    /// <summary>
    /// Keeps the entity's x and y, finds the normal sector at that point in the destination
    /// scenario and takes its height as z. Example: an entity at (100, 40, -12) over a sector of
    /// height 5 gives (100, 40, 5). Returns false and leaves pDescPos untouched when there is no
    /// destination or no sector. The scenario comes from m_pBicho, and both callers pass m_pBicho.
    /// </summary>
    bool GetSalidaEnSuperficie(CBicho pBicho, TDescriptorPosicion pDescPos)
    {
        bool bOk = false;

        int iEscenarioSuperficie = Globals.g_pMundo.GetDestinoSalidaBuceo(m_pBicho.m_nEscenario);
        if (iEscenarioSuperficie >= 0)
        {
            CMapa pMapaSuperficie = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEscenarioSuperficie);
            TVector3 vPosS = pBicho.GetPos();
            TSector pSectorS = pMapaSuperficie.FindSectorNormal(vPosS.x, vPosS.y);
            if (pSectorS != null)
            {
                vPosS.z = pSectorS.GetAltura(vPosS.x, vPosS.y);
                pDescPos.Posicion = vPosS;
                pDescPos.pSector = pSectorS;
                bOk = true;
            }
        }
        return (bOk);
    }

    /// <summary>
    /// Only impacts that pass Misc.TestDebeExplosionarPorImpacto count.
    /// </summary>
    void OnImpacto(TMsgImpacto pImpactoMsg)
    {
        if (Misc.TestDebeExplosionarPorImpacto(m_pBicho, pImpactoMsg))
        {
            m_bImpactada = true;
		}
    }
    /// <summary>
    /// Each collision overwrites the flag. It is true only for a non-ally that is not the announced
    /// disarming entity, so an ally bumping the dummy sets it false.
    /// </summary>
    void OnColisionDinamica(CBicho pColisionDatos)
    {
        m_bColisionada = (m_pBichoArtificiero != pColisionDatos) && (pColisionDatos.GetTipoBando() != TipoBando.TBA_ALIADO);
    }
    /// <summary>
    /// Keeps the first announced disarming entity. Later announcements are ignored until it
    /// withdraws.
    /// </summary>
    void OnNoMeExplotesQueVoyADesarmarte(CBicho pBichoArtificiero)
    {
        if (m_pBichoArtificiero == null)
        {
            m_pBichoArtificiero = pBichoArtificiero;
        }
    }
    /// <summary>
    /// Only the entity that announced can withdraw.
    /// </summary>
    void OnPuedesExplotarmeQueNoVoyADesarmarte(CBicho pBichoArtificiero)
    {
        if (m_pBichoArtificiero == pBichoArtificiero)
        {
            m_pBichoArtificiero = null;
        }
    }
    /// <summary>
    /// Marks the entity deactivated, which blocks explosion in Run, and raises the event if one is
    /// configured. With a drift target sector, it shows DESACTIVADA, sends the motor toward the
    /// target and disables child renderers named cable. The chain effect starts in every case.
    /// </summary>
    void OnDesactivaExplosivo()
    {
        m_Info.bDesactivada = true;
        if (m_uEventoAlDesactivar != 0)
        {
            Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoAlDesactivar);
        }
        if (m_DescPosIrTrasDesactivar.pSector != null)
        {
            m_pBicho.GetAnimador2d().SetSecuencia(SEC_DESACTIVADA);
            m_pBicho.GetMotor().GotoMina(m_DescPosIrTrasDesactivar.Posicion, VEL_MINA);
            m_bMinaALaDeriva = true;

            GameObject pGo = m_pBicho.GetAnimador2d().GetGameObject();
            if (pGo != null)
            {
                Renderer[] Renderers = pGo.GetComponentsInChildren<Renderer>();
                for (int index = 0; index < Renderers.Length; index++)
                {
                    if (Renderers[index].name == "cable")
                        Renderers[index].enabled = false;

                }
            }


        }

        PonCadenaCayendo();
    }
    /// <summary>
    /// Inserts a gameplay and a graphic explosion at both the entity and its dummy, and plays one
    /// sound at the dummy. Then it spawns water particles, hides both, marks the entity exploded so
    /// Run stops, deactivates the entity and the dummy, and raises the configured event.
    /// </summary>
    void Explota()
    {
        Globals.g_pMundo.InsertaExplosion(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosion.EXPLO_MINA_SUBMARINA, m_pBicho);
        Globals.g_pMundo.InsertaExplosion(m_pBicho.GetDummy().GetPos(), m_pBicho.GetDummy().GetSector(), TTipoExplosion.EXPLO_MINA_SUBMARINA, m_pBicho);
        Globals.g_pMundo.InsertaExplosionGrafica(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_GRANADA);
        Globals.g_pMundo.InsertaExplosionGrafica(m_pBicho.GetDummy().GetPos(), m_pBicho.GetDummy().GetSector(), TTipoExplosionGrafica.EXPLO_GRA_GRANADA);
        TVector3 pPosSonido = m_pBicho.GetDummy().GetPos();
        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '1'), pPosSonido, m_pBicho.GetDummy().GetEscenario(), m_pBicho.GetToken(), VOL_SONIDOS);

        pParticula = new CPSystemSmoke();
        // If the particle Init fails, the reference is dropped. Otherwise the system is started
        // with ActivarSistema(false) and given a visual.
        if (pParticula.Init(GameToUnity.ParticleSystem.WaterMine, m_pBicho.GetPos(), TVector3.Zero, m_pBicho.m_nEscenario) != Base.RET_FAIL)
        {
            pParticula.ActivarSistema(false);

            CVisualParticulas3D pVisualParticulas3D = new CVisualParticulas3D();
            pVisualParticulas3D.Init(pParticula);
        }
        else
        {
            pParticula = null;
        }

        Visible(false);
        m_pBicho.GetDummy().SetInvisible();
        m_Info.bExplotada = true;
        DesactivaMina();
        DesactivaDummy();
        if (m_uEventoAlDesactivar != 0)
        {
            Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEventoAlDesactivar);
        }
    }

    /// <summary>
    /// Creates the chain effect at the entity with the RADIO_EFECTO and ALTURA_EFECTO sizes. If its
    /// Init fails, it is ended and cleared at once.
    /// </summary>
    void PonCadenaCayendo()
    {
        m_pCadenaCayendo = new CChumi_Anim2d();
        if ((m_pCadenaCayendo != null) && (m_pCadenaCayendo.Init(m_pBicho.m_nEscenario, m_pBicho.GetPos(), m_pBicho.GetAngulo(), RADIO_EFECTO, ALTURA_EFECTO, 0.0f, EFECTO) != Base.RET_OK))
        {
            DestruyeCadenaCayendo();
        }
    }

    /// <summary>
    /// Ends and nulls the effect. Does nothing when none exists.
    /// </summary>
    void DestruyeCadenaCayendo()
    {
        if (m_pCadenaCayendo != null)
        {
            m_pCadenaCayendo.End();
            m_pCadenaCayendo = null;
        }
    }

    /// <summary>
    /// On each Run while drifting, keeps the dummy on the surface above the moving entity. On
    /// ST_FALLADO or ST_CUMPLIDO, it hides the entity and dummy, makes the dummy selectable again
    /// and deactivates it, passes the entity to SentenciaBicho and stops drifting.
    /// </summary>
    void Run_MinaALaDeriva()
    {
        TDescriptorPosicion pDesPos = new TDescriptorPosicion();
        if (GetSalidaEnSuperficie(m_pBicho, pDesPos))
        {
            m_pBicho.GetDummy().ReposicionaEnPosicion(pDesPos, m_pBicho.GetAngulo());
        }

        CMotor.TEstado eEstado = m_pBicho.GetMotor().GetEstado();
        if ((eEstado == CMotor.TEstado.ST_FALLADO) || (eEstado == CMotor.TEstado.ST_CUMPLIDO))
        {
            m_pBicho.SetPintable(false);
            m_pBicho.GetDummy().SetInvisible();
            m_pBicho.GetDummy().SetSeleccionable(true);
            Globals.g_pMundo.DesactivaDummy(m_pBicho.GetDummy());
            Globals.g_pMundo.SentenciaBicho(m_pBicho);
            m_bMinaALaDeriva = false;
        }
    }
}
