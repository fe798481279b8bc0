/*
 * Drives a hidden explosive entity that is armed on attach and stays undrawn until a detection
 * message reveals it. It blows up when a vehicle collides with it or when an impact passes
 * Misc.TestDebeExplosionarPorImpacto. Message handlers only set m_bDeboExplosionar or
 * m_bExplotaYPunto and queue the entity in the execution list. The blast itself happens in a later
 * Run through Explosiona, which fires once because of the explosionada flag in m_Info.
 * ArmaMinaContraCarro and DesarmaMinaContraCarro switch the activated flag, the world bomb list,
 * the cursor and pick-up flags and the animation sequence, and both clear any pending explosion.
 */
using UnityEngine;

public class CComporMinaContraCarro : CCompor
{
    private const float VOL_SONIDOS = 0.75f;
    /// <summary>
    /// Animation sequence names set on the 2D animator when the entity is disarmed and when it is
    /// armed.
    /// </summary>
    private const string SEC_DESARMADA = "ROTA";
    private const string SEC_ARMADA = "BASE";

    private CBicho m_pBichoQueMeDesarma;
    private string m_szTrozos;
    private bool m_bDeboExplosionar;
    /// <summary>
    /// True when PostInit found the entity outside any container. While it is true, arming clears
    /// the FC_MINA pick-up flag. Entering or leaving a container, and disarming, reset it to false.
    /// </summary>
    private bool m_bMeHaPuestoUnAleman;
    private bool m_bExplotaYPunto; //para cuando has matado a un bicho dentro de una tumbona con una bomba ya explotada para que no se explote dos veces
    /// <summary>
    /// Makes the FDMT event fire at most once, whether it is raised by the deactivation message or
    /// by the explosion.
    /// </summary>
    private bool m_bHeLanzadoEvento;

    /// <summary>
    /// Tuning values read by Init from RADIOINI, ALTURA, VELEXPANSION, DURACION, NUM_BRAZOS and
    /// NUM_TROZOS, stored here and saved by Serialise.
    /// </summary>
    private float m_fRadioIni;
    private float m_fAltura;
    private float m_fVelExpansion;
    private uint m_uDuracion;
    private uint m_uNumBrazos;
    private uint m_uNumTrozos;
    /// <summary>
    /// Type info handed to the entity through SetTipoBicho. It holds the activated, detected and
    /// explosionada flags, the radius, the unit count and the trap entity.
    /// </summary>
    private TBombaInfo m_Info = new TBombaInfo();

    public CComporMinaContraCarro()
    {
        // Starts not ok, so the End call at the top of Init skips LiberaVars on a fresh instance.
        m_bOk = false;
    }

    /// <summary>
    /// Resets state, then reads each required key in order. The first missing key sets RET_FAIL,
    /// and every later required read is skipped, leaving those fields at zero. Example: with
    /// RADIOINI present but RADIOFIN absent, fRadio stays 0, SetRadio(0) is still called, and
    /// ALTURA through NUM_TROZOS are never looked up. TROZOS and NUMUNIDADES are read whatever the
    /// result.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        BorraVars();
        End();

        int iRes = Base.RET_OK;
        if (iRes == Base.RET_OK)
        {
            iRes = base.Init(pMsb);
        }
        if (iRes == Base.RET_OK)
        {
            CMsb pPar = pMsb.FindKey("RADIOINI");
            if (pPar != null)
            {
                m_fRadioIni = pPar.GetFloat();
            }
            else
            {
                m_fRadioIni = 0.0f;
                iRes = Base.RET_FAIL;
            }
        }
        // RADIOFIN goes into m_Info rather than a field, and SetRadio below runs even when an
        // earlier key failed.
        float fRadio = 0f;
        if (iRes == Base.RET_OK)
        {
            CMsb pPar = pMsb.FindKey("RADIOFIN");
            if (pPar != null)
            {
                fRadio = (float)pPar.GetFloat();
            }
            else
            {
                fRadio = 0.0f;
                iRes = Base.RET_FAIL;
            }
        }
        m_Info.SetRadio(fRadio);
        if (iRes == Base.RET_OK)
        {
            CMsb pPar = pMsb.FindKey("ALTURA");
            if (pPar != null)
            {
                m_fAltura = pPar.GetFloat();
            }
            else
            {
                m_fAltura = 0.0f;
                iRes = Base.RET_FAIL;
            }
        }
        if (iRes == Base.RET_OK)
        {
            CMsb pPar = pMsb.FindKey("VELEXPANSION");
            if (pPar != null)
            {
                m_fVelExpansion = pPar.GetFloat();
            }
            else
            {
                m_fVelExpansion = 0.0f;
                iRes = Base.RET_FAIL;
            }
        }
        if (iRes == Base.RET_OK)
        {
            CMsb pPar = pMsb.FindKey("DURACION");
            if (pPar != null)
            {
                m_uDuracion = (uint)pPar.GetInt();
            }
            else
            {
                m_uDuracion = 0;
                iRes = Base.RET_FAIL;
            }
        }
        if (iRes == Base.RET_OK)
        {
            CMsb pPar = pMsb.FindKey("NUM_BRAZOS");
            if (pPar != null)
            {
                m_uNumBrazos = (uint)pPar.GetInt();
            }
            else
            {
                m_uNumBrazos = 0;
                iRes = Base.RET_FAIL;
            }
        }
        if (iRes == Base.RET_OK)
        {
            CMsb pPar = pMsb.FindKey("NUM_TROZOS");
            if (pPar != null)
            {
                m_uNumTrozos = (uint)pPar.GetInt();
            }
            else
            {
                m_uNumTrozos = 0;
                iRes = Base.RET_FAIL;
            }
        }

        CMsb.INIT_STR(pMsb, "TROZOS", out m_szTrozos, "");

        // NUMUNIDADES is optional and defaults to 1. PostInit later clamps it.
        m_Info.SetNumUnidades((uint)pMsb.FindKeyedInt("NUMUNIDADES", 1));
        if (iRes != Base.RET_OK)
        {
            LiberaVars();
        }
        return (iRes);
    }

    /// <summary>
    /// Releases only when the component was initialised, then always calls the base End.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
        }
        base.End();
    }

    /// <summary>
    /// Registers the type and m_Info on the entity, hides it and arms it at once. Returns RET_OK
    /// whatever the base Attach returned.
    /// </summary>
    public override int Attach(CBicho pBicho)
    {
        base.Attach(pBicho);

        m_pBicho.SetTipoBicho(TipoBicho.TPB_MINACONTRACARRO, m_Info);
        // The entity starts undrawn. A detection or smell message makes it drawable.
        m_pBicho.SetPintable(false);

        // Arming puts the entity in the world bomb list, marks it deactivatable for the cursor and
        // switches the animation to BASE.
        ArmaMinaContraCarro();

        SetRenderingOrder();

        return Base.RET_OK;
    }

    /// <summary>
    /// Disarms first, so the entity leaves the bomb list and loses its cursor flag before the base
    /// detaches it.
    /// </summary>
    public override void Detach()
    {
        DesarmaMinaContraCarro();

        base.Detach();
    }

    /// <summary>
    /// Explodes when an explosion is pending and PuedoExplosionar holds, or unconditionally when
    /// MSG_EXPLOTA_BOMBA_EXPLOTA set m_bExplotaYPunto. Explosiona still refuses a second blast.
    /// </summary>
    public override void Run()
    {
        //Entra en la lista de explosiones en este run, con lo cual recibo mensajes
        if ((m_bDeboExplosionar && PuedoExplosionar()) || m_bExplotaYPunto)
        {
            Explosiona();
        }
    }

    /// <summary>
    /// No handler explodes directly. They set flags and queue the entity in the execution list, so
    /// the blast waits for Run.
    /// </summary>
    public override void RecibeMensaje(int iMsg, object objParam)
    {
        TMensaje msg = (TMensaje)iMsg;
        switch (msg)
        {
            case TMensaje.MSG_TE_HE_DETECTADO:
                // Detection is one-way. The first time, the entity joins the visible list and
                // becomes drawable, and later messages do nothing.
                if (m_Info.GetDetectada() == false)
                {
                    Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI, true);
                    m_pBicho.SetPintable(true);

                    m_Info.SetDetectada();
                }
                break;
            case TMensaje.MSG_NO_ME_EXPLOTES_QUE_VOY_A_DESARMARTE:
                m_pBichoQueMeDesarma = (CBicho)objParam;
                break;
            case TMensaje.MSG_PUEDES_EXPLOTARME_QUE_NO_VOY_A_DESARMARTE:
                m_pBichoQueMeDesarma = null;
                break;
            case TMensaje.MSG_ACTIVA_EXPLOSIVO:
                // Re-arming also cancels any pending explosion, because ArmaMinaContraCarro clears
                // m_bDeboExplosionar.
                ArmaMinaContraCarro();
                break;
            case TMensaje.MSG_DESACTIVA_EXPLOSIVO:
                // The FDMT event is raised once over the component's life. Explosiona shares the
                // same guard through m_bHeLanzadoEvento.
                if (!m_bHeLanzadoEvento)
                {
                    Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('F', 'D', 'M', 'T'));
                    m_bHeLanzadoEvento = true;
                }

                DesarmaMinaContraCarro();
                break;
            case TMensaje.MSG_COLISION_DINAMICA:
                if (m_Info.GetActivada()) //esto lo hago porque si no, se queda pillada una explosion 
                {
                    // Only vehicle types set the flag. A collision with any other entity leaves an
                    // earlier pending explosion as it was, since the flag is never cleared here.
                    CBicho pBichoAtacante = (CBicho)objParam;
                    if (pBichoAtacante.GetTipoBicho() == TipoBicho.TPB_VEHICULO || pBichoAtacante.GetTipoBicho() == TipoBicho.TPB_VEHICULO_INTERIOR)
                        m_bDeboExplosionar = true;
                    if (m_bDeboExplosionar)
                    {
                        // Queues the entity in the execution list so that a later Run carries out
                        // the pending explosion.
                        Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC, true);
                    }
                    if (m_bDeboExplosionar && m_Info.GetBichoTrampa() != null)
                    {
                        m_Info.GetBichoTrampa().RecibeMensaje((int)TMensaje.MSG_EXPLOTA_YA_O_ANTEZ_DE_DESARMARLO_SI_ERES_COGIBLE, null);
                    }
                }
                break;

            case TMensaje.MSG_EXPLOTA_BOMBA_EXPLOTA:
                {
                    // Forces an explosion in the next Run even when the entity is not armed,
                    // because this path bypasses PuedoExplosionar.
                    m_bExplotaYPunto = true;
                    //explosiona en la proxima pasada y desaparece
                    Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC, true);
                    break;
                }

            case TMensaje.MSG_ERES_IMPACTADO:
                {
                    CBicho pBicho = m_pBicho;
                    // The OR assignment means an impact that does not qualify never cancels a
                    // pending explosion. Unlike collisions, this path does not require activation
                    // here, although Run still checks PuedoExplosionar.
                    m_bDeboExplosionar |= Misc.TestDebeExplosionarPorImpacto(pBicho, (TMsgImpacto)objParam);

                    if (m_bDeboExplosionar)
                    {
                        Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC, true);
                    }
                    if (m_bDeboExplosionar && m_Info.GetBichoTrampa() != null)
                    {
                        m_Info.GetBichoTrampa().RecibeMensaje((int)TMensaje.MSG_EXPLOTA_YA_O_ANTEZ_DE_DESARMARLO_SI_ERES_COGIBLE, null);
                    }
                    break;
                }
            case TMensaje.MSG_ENTRADA_EN_CONTENEDOR:
                m_bMeHaPuestoUnAleman = false;
                break;
            case TMensaje.MSG_SALIDA_DE_CONTENEDOR:
                // Leaving a container updates the selection zone to the new position, adds the
                // entity to the visible list if its FL_LISTA_VISI bit is clear, makes it
                // pick-up-able as a mine and marks it detected.
                ActualizaZonaSeleccion();
                m_bMeHaPuestoUnAleman = false;
                if ((m_pBicho.GetFlagsListas() & (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI) == 0)
                {
                    Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI, true);
                }
                m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_MINA);
                m_Info.SetDetectada();
                break;
            case TMensaje.MSG_TE_PONGO_EN_TRAMPA:
                m_Info.SetBichoTrampa((CBicho)objParam);
                break;
            case TMensaje.MSG_TE_ESTOY_OLIENDO:
                // Smell toggles drawing only while the entity is undetected. After detection it
                // stays drawn.
                if (m_Info.GetDetectada() == false)
                {
                    m_pBicho.SetPintable(true);
                }
                break;
            case TMensaje.MSG_NO_TE_ESTOY_OLIENDO:
                if (m_Info.GetDetectada() == false)
                {
                    m_pBicho.SetPintable(false);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Formats the unit count against the TPB_MINACONTRACARRO fusion maximum with invariant
    /// culture. For example, 2 units and a maximum of 5 give "2/5".
    /// </summary>
    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        pszNum = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_Info.GetNumUnidades(), TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_MINACONTRACARRO));

        return (true);
    }

    /// <summary>
    /// Clamps the unit count into the range 1 to the TPB_MINA fusion maximum. Example: with a
    /// maximum of 5, NUMUNIDADES 9 becomes 5 and 0 becomes 1.
    /// </summary>
    public override void PostInit()
    {
        ActualizaZonaSeleccion();
        if (m_Info.GetNumUnidades() > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_MINA))
        {
            m_Info.SetNumUnidades(TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_MINA));
        }
        if (m_Info.GetNumUnidades() <= 0)
        {
            m_Info.SetNumUnidades(1);
        }

        // An entity that starts outside any container keeps the armed state from Attach and stays
        // hidden. One that starts inside a container is disarmed.
        if (m_pBicho.GetBichoContenedorEnElQueEsta() == null)
        {
            m_bMeHaPuestoUnAleman = true;
            m_pBicho.SetPintable(false);
        }
        else
        {
            m_bMeHaPuestoUnAleman = false;
            DesarmaMinaContraCarro();
        }
    }
    /// <summary>
    /// Only takes the entity out of the bomb list before fusion. The activated flag, cursor and
    /// animation are left as they are.
    /// </summary>
    public override void PreparaFusion()
    {
        Globals.g_pMundo.SacaBombaDeLista(m_pBicho);
    }
    /// <summary>
    /// Returns every field and m_Info to defaults. It runs in Init and before reading a save, so
    /// stale values do not carry over.
    /// </summary>
    private void BorraVars()
    {
        m_pBichoQueMeDesarma = null;
        m_uDuracion = 0;
        m_uNumBrazos = 0;
        m_uNumTrozos = 0;
        m_szTrozos = "";
        m_fRadioIni = 0.0f;
        m_fAltura = 0.0f;
        m_fVelExpansion = 0.0f;
        m_Info.BorraVars();


        m_bDeboExplosionar = false;
        m_bMeHaPuestoUnAleman = false;
        m_bExplotaYPunto = false;
        m_bHeLanzadoEvento = false;
    }

    private void LiberaVars()
    {
    }
    /// <summary>
    /// Acts only once, because of the explosionada check. It inserts the gameplay and graphic
    /// explosions, removes the entity from every list in its current flags, plays the sounds, hides
    /// it, marks it exploded, then disarms it, which also leaves the bomb list and clears
    /// m_bDeboExplosionar.
    /// </summary>
    private void Explosiona()
    {
        if (m_Info.GetExplosionada() == false)
        {
            Globals.g_pMundo.InsertaExplosion(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosion.EXPLO_MINA_ANTICARRO, m_pBicho);
            TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_BOMBA, true);

            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_pBicho.GetFlagsListas(), true);
            PonSonidoExplosion();

            m_pBicho.SetPintable(false);
            m_Info.SetExplosionada();
            DesarmaMinaContraCarro();
            // Clearing this stops the forced path in Run from firing again.
            m_bExplotaYPunto = false;

            if (!m_bHeLanzadoEvento)
            {
                Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('F', 'D', 'M', 'T'));
                m_bHeLanzadoEvento = true;
            }
        }
    }
    /// <summary>
    /// Plays a positional physical sound and a logical sound at the entity. The logical sound
    /// passes the entity itself as the source.
    /// </summary>
    private void PonSonidoExplosion()
    {
        PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '1'), m_pBicho.GetpPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), 0.75f);
        PrimSonidos.PlaySonidoLogico(Base.STR2FLI('E', 'X', 'P', 'L'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
    }
    /// <summary>
    /// True only while the entity is armed and not yet exploded. Run uses it for the collision and
    /// impact paths.
    /// </summary>
    private bool PuedoExplosionar()
    {
        return (m_Info.GetActivada() && m_Info.GetExplosionada() == false);
    }
    /// <summary>
    /// The list, cursor and animation work runs only when the entity is not yet activated, but a
    /// pending explosion is cleared on every call. When m_bMeHaPuestoUnAleman is true, the entity
    /// also stops being pick-up-able as a mine.
    /// </summary>
    private void ArmaMinaContraCarro()
    {
        if (m_Info.GetActivada() == false)
        {
            Globals.g_pMundo.MeteBombaEnLista(m_pBicho);
            m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DESACTIVABLE);
            if (m_bMeHaPuestoUnAleman)
            {
                m_pBicho.GetFlagsCogible().Clear(CBicho.TFlagsCoger.FC_MINA);
            }
            m_Info.SetActivada();
            m_pBicho.GetAnimador2d().SetSecuencia(SEC_ARMADA);
        }
        m_bDeboExplosionar = false;
    }
    /// <summary>
    /// Reverses arming only when the entity is activated. It becomes pick-up-able, leaves the bomb
    /// list and shows ROTA. The pending explosion flag is cleared in every case.
    /// </summary>
    private void DesarmaMinaContraCarro()
    {
        if (m_Info.GetActivada() == true)
        {
            m_pBicho.GetFlagsCursor().Clear(CBicho.TFlagsCursor.FL_CUR_DESACTIVABLE);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_MINA);
            Globals.g_pMundo.SacaBombaDeLista(m_pBicho);
            m_Info.ClrActivada();
            m_pBicho.GetAnimador2d().SetSecuencia(SEC_DESARMADA);
            m_bMeHaPuestoUnAleman = false;
        }
        m_bDeboExplosionar = false;
    }
    /// <summary>
    /// Moves the selection zone to the entity's position, angle and scenario. The height comes from
    /// the collision volume, or 0 when there is none.
    /// </summary>
    private void ActualizaZonaSeleccion()
    {
        float fAltura = 0f;
        CVolColision pVolColision = m_pBicho.GetVolColision();
        if (pVolColision != null)
        {
            fAltura = pVolColision.GetAltura();

        }
        CZonaSeleccion pZonaSeleccion = m_pBicho.GetZonaSeleccion();
        if (pZonaSeleccion != null)
        {
            pZonaSeleccion.SetPos(m_pBicho.GetPos(), fAltura);
            pZonaSeleccion.SetAng(m_pBicho.GetAngulo());
            pZonaSeleccion.SetEscenario(m_pBicho.m_nEscenario);
        }

    }
    /// <summary>
    /// On read, fields are reset first so a load starts from defaults. The field order must match
    /// between writing and reading. After loading, the type and m_Info are registered on the entity
    /// again, and the cursor mode is reapplied on both read and write.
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

            m_pBichoQueMeDesarma = _pRW.savPtr(m_pBichoQueMeDesarma);
            m_szTrozos = _pRW.savStandardSerialise(m_szTrozos);

            m_bDeboExplosionar = _pRW.savType(m_bDeboExplosionar);
            m_bMeHaPuestoUnAleman = _pRW.savType(m_bMeHaPuestoUnAleman);
            m_bExplotaYPunto = _pRW.savType(m_bExplotaYPunto);
            m_bHeLanzadoEvento = _pRW.savType(m_bHeLanzadoEvento);

            m_fRadioIni = _pRW.savType(m_fRadioIni);
            m_fAltura = _pRW.savType(m_fAltura);
            m_fVelExpansion = _pRW.savType(m_fVelExpansion);
            m_uDuracion = _pRW.savType(m_uDuracion);
            m_uNumBrazos = _pRW.savType(m_uNumBrazos);
            m_uNumTrozos = _pRW.savType(m_uNumTrozos);

            if (_pRW.IsReading())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_MINACONTRACARRO, m_Info);
            }

            SetRenderingOrder();
        }

        return (Base.RET_OK);
    }

    /// <summary>
    /// Sets the sprite to DroppedObject_DepthTest cursor mode. Called from Attach and from
    /// Serialise.
    /// </summary>
    private void SetRenderingOrder()
    {
        m_pBicho.GetAnimador2d().GetSpriteInstance().ChangeCursorMode(SpriteInstance.CursorMode.DroppedObject_DepthTest);
    }
}
