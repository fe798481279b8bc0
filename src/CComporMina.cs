// ----------------------------------------------------------------------------------------
// class CComporMina
// ----------------------------------------------------------------------------------------

public class CComporMina : CCompor {

    /// <summary>
    /// The bicho announced by MSG_NO_ME_EXPLOTES_QUE_VOY_A_DESARMARTE, or null. A collision with it
    /// never sets a pending explosion.
    /// </summary>
    CBicho m_pBichoQueMeDesarma;
    const float VOL_SONIDOS = 0.75f;

    /// <summary>
    /// Animator sequences: DesarmaMina sets ROTA and ArmaMina sets BASE.
    /// </summary>
    const string SEC_DESARMADA = "ROTA";
    const string SEC_ARMADA = "BASE";

    const string CAD_TROZOS = "TROZOS";

    // PARAMETROS DE INICIALIZACIÓN
    const string C_RADIOINI = "RADIOINI";
    /// <summary>
    /// Every key from RADIOINI to NUM_TROZOS is required. A missing one makes Init return 1.
    /// </summary>
    const string C_RADIOFIN = "RADIOFIN";
    const string C_ALTURA = "ALTURA";
    const string C_VELEXPANSION = "VELEXPANSION";
    const string C_DURACION = "DURACION";
    const string C_NUM_BRAZOS = "NUM_BRAZOS";
    const string C_NUM_TROZOS = "NUM_TROZOS";


    string m_szTrozos;
    

    /// <summary>
    /// m_bDeboExplosionar is the pending explosion that Run consumes. m_bMeHaPuestoUnAleman selects
    /// which bando a collision can trigger for. m_bExplotaYPunto forces Run to explode.
    /// m_bHeLanzadoEvento keeps the event to one launch.
    /// </summary>
    bool m_bDeboExplosionar;
    bool m_bMeHaPuestoUnAleman;
    bool m_bExplotaYPunto;
    bool m_bHeLanzadoEvento;

    /// <summary>
    /// These values are filled by Init from the required keys and written by Serialise.
    /// </summary>
    float m_fRadioIni;
    float m_fAltura;
    float m_fVelExpansion;

    uint m_uDuracion;
    uint m_uNumBrazos;
    uint m_uNumTrozos;

    /// <summary>
    /// Holds the activated, detected and exploded state, the unit count, the radius and the trap
    /// bicho. It is registered on the bicho with SetTipoBicho.
    /// </summary>
    TBombaInfo m_Info = new TBombaInfo();


    public CComporMina ()
        : base()
    {
        m_bOk = false;
    }

    // Inicialización de un tipo

    public override int Init (CMsb pMsb)
    {
	    // Pongo todo a cero
	    BorraVars();

	    // Reinicializo este comportamiento
	    End();

	    // Init del padre
	    int iRes = base.Init (pMsb);

        // RADIO INICIAL
        if (iRes == 0) {
        	// Each block runs only while iRes is still 0. The first missing key therefore leaves
        	// every later field at the zero BorraVars gave it: missing ALTURA leaves VELEXPANSION,
        	// DURACION, NUM_BRAZOS and NUM_TROZOS at 0.
        	CMsb pRadioIni = pMsb.FindKey (C_RADIOINI);
            if (pRadioIni != null) {
                m_fRadioIni = pRadioIni.GetFloat();
            }
            else {
                iRes = 1;
                m_fRadioIni = 0;
            }
        }

        // RADIO FINAL
        float fRadioFin = 0;
        if (iRes == 0) {
        	CMsb pRadioFin = pMsb.FindKey (C_RADIOFIN);
            if (pRadioFin != null) {
                fRadioFin = pRadioFin.GetFloat();
            }
            else {
                iRes = 1;
                fRadioFin = 0;
            }
        }
        // Runs even after a failure, in which case the radius is 0.
        m_Info.SetRadio(fRadioFin);

        // ALTURA
        if (iRes == 0) {
        	CMsb pAltura = pMsb.FindKey (C_ALTURA);
            if (pAltura != null) {
                m_fAltura = pAltura.GetFloat();
            }
            else {
                m_fAltura = 0;
                iRes = 1;
            }
        }

        // VELOCIDAD DE EXPANSIÓN
        if (iRes == 0) {
            CMsb pVelExpansion = pMsb.FindKey(C_VELEXPANSION);
            if (pVelExpansion != null) {
                m_fVelExpansion = pVelExpansion.GetFloat();
            }
            else {
                m_fVelExpansion = 0;
                iRes = 1;
            }
        }

        // DURACIÓN
        if (iRes == 0) {
            CMsb pDuracion = pMsb.FindKey(C_DURACION);
            if (pDuracion != null) {
                m_uDuracion = (uint)pDuracion.GetInt();
            }
            else {
                m_uDuracion = 0;
                iRes = 1;
            }
        }

        // Nª DE BRAZOS
        if (iRes == 0) {
            CMsb pNumBrazos = pMsb.FindKey(C_NUM_BRAZOS);
            if (pNumBrazos != null) {
                m_uNumBrazos = (uint)pNumBrazos.GetInt();
            }
            else {
                m_uNumBrazos = 0;
                iRes = 1;
            }
        }

        // Nª DE TROZOS
        if (iRes == 0) {
            CMsb pNumTrozos = pMsb.FindKey(C_NUM_TROZOS);
            if (pNumTrozos != null) {
                m_uNumTrozos = (uint)pNumTrozos.GetInt();
            }
            else {
                m_uNumTrozos = 0;
                iRes = 1;
            }
        }

        // TROZOS
        CMsb.INIT_STR (pMsb, CAD_TROZOS, out m_szTrozos, "");

        // Read whatever iRes is, defaulting to 1. PostInit clamps it.
        m_Info.SetNumUnidades((uint)pMsb.FindKeyedInt("NUMUNIDADES", 1));

	    if (iRes != 0) {
		    LiberaVars();
	    }
	    
	    return iRes;
    }

    public override void End ()
    {
        // Unlike the weapon, base.End is called even when IsOk is false.
        if (IsOk()) {
		    LiberaVars();
	    }
	    base.End();
    }

    // Intenta pegar a su contenedor lógico «pBicho» con el comportamiento 
    // apropiado, devolviendo un código indicativo de si lo ha conseguido
    // o no
    public override int Attach (CBicho pBicho)
    {
        // The result of base.Attach is not checked and 0 is always returned. The mine is
        // registered as TPB_MINA, hidden and armed at once.
        base.Attach(pBicho);

        // Marco el tipo de bicho que soy
        m_pBicho.SetTipoBicho (TipoBicho.TPB_MINA, m_Info);

        m_pBicho.SetPintable(false);

        ArmaMina();

        return 0;
    }

    // «De-attachea» el comportamiento de su contenedor lógico

    public override void Detach ()
    {
        // Disarming first undoes the bomb list entry and the flags while m_pBicho is still set.
        DesarmaMina();
        base.Detach();
    }

    public override void Run ()
    {
        // A pending explosion fires only while armed and not yet exploded, but m_bExplotaYPunto
        // fires regardless. Explosiona checks GetExplosionada itself, so later frames do nothing.
        if((m_bDeboExplosionar && PuedoExplosionar()) || m_bExplotaYPunto) {
            Explosiona();
        } // if
    }
    

    public override void RecibeMensaje (int iMsg, object objParam)
    {
        TMensaje eTipoMsg = (TMensaje)iMsg;

        switch (eTipoMsg){
        	case TMensaje.MSG_TE_HE_DETECTADO:
                // Only the first detection acts: list 1, visible, marked detected.
                if (!m_Info.GetDetectada())
                {
                    Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 1u, true);
                    m_pBicho.SetPintable(true);
                    m_Info.SetDetectada();
                }
                break;
            case TMensaje.MSG_NO_ME_EXPLOTES_QUE_VOY_A_DESARMARTE:
                m_pBichoQueMeDesarma = (CBicho) objParam;
                break;
            case TMensaje.MSG_PUEDES_EXPLOTARME_QUE_NO_VOY_A_DESARMARTE:
                m_pBichoQueMeDesarma = null;
                break;
            case TMensaje.MSG_ACTIVA_EXPLOSIVO:
                ArmaMina();
                break;
            case TMensaje.MSG_DESACTIVA_EXPLOSIVO:
                // The event is shared with Explosiona, so whichever happens first launches it, and
                // only once.
                if (!m_bHeLanzadoEvento)
                {
                    Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('F', 'D', 'M', 'T'));
                    m_bHeLanzadoEvento = true;
                }
                DesarmaMina();
                break;
            case TMensaje.MSG_COLISION_DINAMICA:
            {
                // Collisions count only while armed and with no explosion already pending.
                if (m_Info.GetActivada() && !m_bDeboExplosionar)
                {
                    CBicho pBicho = (CBicho)objParam;

                    uint uTipoCol = pBicho.GetTipoColision();

                    // Vehicles always trigger. Other bichos depend on their initial bando. Bando 1
                    // triggers a mine not placed by a German, and bando 0 triggers one that was,
                    // except ID_WHISKY. In both cases the disarmer and the trap bicho are
                    // excluded. Any other bando leaves the flag false.
                    if (pBicho.GetTipoBicho() == TipoBicho.TPB_VEHICULO || pBicho.GetTipoBicho() == TipoBicho.TPB_VEHICULO_INTERIOR)
                    {

                        m_bDeboExplosionar = true;
                    } // if
                    else
                    {

                        uint uTipoBando = pBicho.GetTipoBandoInicial();

                        if (uTipoBando == 1)
                        {
                            m_bDeboExplosionar = (m_pBichoQueMeDesarma != pBicho)
                                && (m_Info.GetBichoTrampa() != pBicho)
                                && (m_bMeHaPuestoUnAleman == false);
                        } // if
                        else if (uTipoBando == 0)
                        {
                            m_bDeboExplosionar = (m_pBichoQueMeDesarma != pBicho)
                                && (m_Info.GetBichoTrampa() != pBicho)
                                && (m_bMeHaPuestoUnAleman == true)
                                && (IdAliado.GetIdAliadoPorBicho(pBicho) != IdAliado.Val.ID_WHISKY);
                        } // else if
                    } // else
                    // A pending explosion puts the bicho in list 64. A linked trap bicho is told
                    // MSG_TE_ACTIVARE.
                    if (m_bDeboExplosionar)
                    {
                        Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 64u, true);
                    } // if

                    if ((m_bDeboExplosionar) && (m_Info.GetBichoTrampa() != null))
                    {
                        m_Info.GetBichoTrampa().RecibeMensaje((int)TMensaje.MSG_TE_ACTIVARE, null);
                    }
                } // if
            }
            break;
            case TMensaje.MSG_EXPLOTA_BOMBA_EXPLOTA:
            {
                // Forced explosion: Run ignores the activation state for this flag.
                m_bExplotaYPunto = true;
                Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 64u, true);
            }
            break;
            case TMensaje.MSG_ERES_IMPACTADO:
            {
                TMsgImpacto msg = (TMsgImpacto)objParam;
                // With |= an impact can set but never clear a pending explosion. Unlike a
                // collision, this is not gated by activation, though Run still requires
                // PuedoExplosionar.
                m_bDeboExplosionar |= Misc.TestDebeExplosionarPorImpacto(m_pBicho, msg);

                if (m_bDeboExplosionar)
                {
                    Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 64u, true);
                } // if

                if (m_bDeboExplosionar && (m_Info.GetBichoTrampa() != null))
                {
                    m_Info.GetBichoTrampa().RecibeMensaje((int)TMensaje.MSG_TE_ACTIVARE, null);
                } // if
            }
            break;
            case TMensaje.MSG_ENTRADA_EN_CONTENEDOR:
            {
                m_bMeHaPuestoUnAleman = false;
            }
            break;
            case TMensaje.MSG_SALIDA_DE_CONTENEDOR:
            {
                // After leaving a container, the selection zone moves to the new position. List 1
                // is joined only if its bit is not already set. Marking the mine detected stops
                // the smell messages from hiding it again.
                m_bMeHaPuestoUnAleman = false;

                ActualizaZonaSeleccion();
                if ((m_pBicho.GetFlagsListas() & 1u) == 0)
                {
                    Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 1u, true);
                } // if
                m_Info.SetDetectada();
            }
            break;
            case TMensaje.MSG_TE_PONGO_EN_TRAMPA:
            {
                m_Info.SetBichoTrampa((CBicho)objParam);
            }
            break;

            case TMensaje.MSG_TE_ESTOY_OLIENDO:
                // Smell toggles visibility and list 1 membership only for undetected mines. Once
                // detected, a mine stays visible.
                if (!m_Info.GetDetectada())
                {
                    m_pBicho.SetPintable(true);
                    if ((m_pBicho.GetFlagsListas() & 1u) == 0)
                    {
                        Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 1u, true);
                    } // if
                }
                break;
            case TMensaje.MSG_NO_TE_ESTOY_OLIENDO:
                if (!m_Info.GetDetectada())
                {
                    m_pBicho.SetPintable(false);
                    if ((m_pBicho.GetFlagsListas() & 1u) != 0)
                    {
                        Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 1u, true);
                    } // if
                } // if
                break;

            default:
            break;
        }
    } // RecibeMensaje


    public override bool GetFraseNumeritoEnCuad (ref string pszNum, int iLongSz)
    {
        // Units over the fusion maximum, e.g. 2 of 3 gives "2/3".
        pszNum = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:D}/{1:D}",
            m_Info.GetNumUnidades(),
            TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_MINA));
        return true;
    }

    // Inicializaciones que deben hacerse al final de todos
    public override void PostInit ()
    {
    	// Unit clamping works as in the weapon: 0 becomes 1 and values above the maximum are cut
    	// to it.
    	ActualizaZonaSeleccion();

        if (m_Info.GetNumUnidades() > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_MINA))
        {
            m_Info.SetNumUnidades(TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_MINA));
        }

        if (m_Info.GetNumUnidades() <= 0)
        {
            m_Info.SetNumUnidades(1);
        }

        // With no container, the mine lies in the world as a German placement: hidden, with the
        // sector informed. Inside a container it is disarmed instead.
        if (m_pBicho.GetBichoContenedorEnElQueEsta() == null)
        {
            // MINA PUESTA POR UN ALEMAN
            m_bMeHaPuestoUnAleman = true;
            m_pBicho.SetPintable(false);
            m_pBicho.InformaASectorQuePongoUnaMina();
        }
        else
        {
            m_bMeHaPuestoUnAleman = false;
            DesarmaMina();
        }

        m_pBicho.GetAnimador2d().GetSpriteInstance().ChangeCursorMode(SpriteInstance.CursorMode.DroppedObject_DepthTest);
    } // PostInit

    public override void PostCarga()
    {
        m_pBicho.GetAnimador2d().GetSpriteInstance().ChangeCursorMode(SpriteInstance.CursorMode.DroppedObject_DepthTest);
    } // PostCarga

    public override void PreparaFusion ()
    {
        // Removes the mine from the bomb list only. Its activation state is left as is.
        Globals.g_pMundo.SacaBombaDeLista (m_pBicho) ;
    }

    // Funciones privadas
    
    
    void BorraVars()
    {
        m_pBichoQueMeDesarma = null;

	    m_uDuracion = 0;
	    m_uNumBrazos = 0;
	    m_uNumTrozos = 0;
	    m_szTrozos = "";

	    m_fRadioIni = 0;
	    m_fAltura = 0;
	    m_fVelExpansion = 0;

        // m_Info is reset too, clearing activated, detected and exploded.
        m_Info.BorraVars();

	    m_bDeboExplosionar = false;
	    m_bMeHaPuestoUnAleman = false;
        m_bExplotaYPunto = false;
        m_bHeLanzadoEvento = false;
    }
    
    void LiberaVars ()
    {
    }


    void Explosiona ()
    {
        // Runs once per mine. The explosion, graphic and removal from all its lists happen before
        // it is marked exploded, and DesarmaMina then undoes the armed state.
        if (!m_Info.GetExplosionada()) {
            Globals.g_pMundo.InsertaExplosion (m_pBicho.GetPos(),m_pBicho.GetSector(),TTipoExplosion.EXPLO_MINA_ANTIPERSONAL,m_pBicho);
            TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo (m_pBicho.GetPos(),m_pBicho.GetSector(),TTipoExplosionGrafica.EXPLO_GRA_MINA_ANTIPERSONAL, true);

            // Sacamos de las listas que me corresponden...
            Globals.g_pMundo.SacaBichoDeListas (m_pBicho, m_pBicho.GetFlagsListas(), true);

            PonSonidoExplosion();

            m_pBicho.SetPintable(false);

            m_Info.SetExplosionada();
            
		    DesarmaMina();

            // Clearing the forced flag stops Run from calling again.
            m_bExplotaYPunto = false;

            if(!m_bHeLanzadoEvento)
            {
                Globals.g_pMundo.GetIntendencia().LanzarEvento (Base.STR2FLI('F', 'D', 'M', 'T'));
                m_bHeLanzadoEvento = true;
            } // if
        } // if
    } // Explosiona
    
    void PonSonidoExplosion()
    {
        // --- Mina
        PrimSonidos.PlaySonidoFisicoPos(
            Base.STR2FLI('E', 'X', 'B', '1'),
            m_pBicho.GetpPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), VOL_SONIDOS
        );

        PrimSonidos.PlaySonidoLogico(
            Base.STR2FLI('E', 'X', 'P', 'L'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho
        );
    } // PonSonidoExplosion

    bool PuedoExplosionar () 
    {
	return m_Info.GetActivada() && (!m_Info.GetExplosionada());
    }
    void ArmaMina ()
    {
        // Registration happens only on the first call. A pending explosion is always cancelled, so
        // MSG_ACTIVA_EXPLOSIVO also cancels one.
        if (!m_Info.GetActivada())
        {
            Globals.g_pMundo.MeteBombaEnLista(m_pBicho);
            m_pBicho.GetFlagsCursor().Set(2u);
            if (m_bMeHaPuestoUnAleman)
            {
                m_pBicho.GetFlagsCogible().Clear(4096u);
            } // if

	        m_Info.SetActivada();

	        m_pBicho.GetAnimador2d().SetSecuencia(SEC_ARMADA, 0f);
	    }

        m_bDeboExplosionar = false;
    } // ArmaMina

    void DesarmaMina ()
    {
        if (m_Info.GetActivada())
        {
            // Only German-placed mines told the sector in PostInit, so only they report removal.
            if (m_bMeHaPuestoUnAleman)
            {
                m_pBicho.InformaASectorQueQuitoUnaMina();
            } // if

            m_pBicho.GetFlagsCursor().Clear(2u);

            m_pBicho.GetFlagsCogible().Set(4096u);

            Globals.g_pMundo.SacaBombaDeLista (m_pBicho) ;

            m_Info.ClrActivada();

            m_pBicho.GetAnimador2d().SetSecuencia(SEC_DESARMADA, 0f);

            // Clearing the flag means a later ArmaMina will not clear cogible bit 4096.
            m_bMeHaPuestoUnAleman = false;
        } // if

        m_bDeboExplosionar = false;
    } // DesarmaMina

    void ActualizaZonaSeleccion ()
    {
    	// Actualizo los modelos del cazador
        float fAltura = 0.0f;
        // Height falls back to 0 without a collision volume.
        CVolColision pVolCollision = m_pBicho.GetVolColision();
        if (pVolCollision != null)
        {
            fAltura = pVolCollision.GetAltura();
        }

        CZonaSeleccion pZonaSeleccion = m_pBicho.GetZonaSeleccion();
        if (pZonaSeleccion != null)
        {
            pZonaSeleccion.SetPos(m_pBicho.GetPos(), fAltura);
            pZonaSeleccion.SetAng(m_pBicho.GetAngulo());
            pZonaSeleccion.SetEscenario (m_pBicho.m_nEscenario);
        } // if
    } // ActualizaZonaSeleccion

    public override int Serialise (ISavRW _pRW)
    {
        // The read and the write go through the same sequence of fields, so their order must stay
        // identical for old saves to load.
        if (_pRW.IsReading ()) {
      	    BorraVars ();
        }
        base.Serialise(_pRW);
        
        if (IsOk ()) {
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

            if (_pRW.IsReading()) {
                m_pBicho.SetTipoBicho (
                    TipoBicho.TPB_MINA,
                    m_Info);
            } // if
        } // if
		return 0;
    } // Serialise

} // CComporMina
