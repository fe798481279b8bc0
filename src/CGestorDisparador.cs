using UnityEngine;

public class CGestorDisparador : ISavRWSerialise
{
    private const float MIN_MOD2VEL_PARA_DECIDIR_QUE_SE_ESTA_MOVIENDO = .1f;

    private const string GD_STR_NOSELECCIONADO = "NoSeleccionado";

    private bool m_bOk;

    private CBicho
        m_pBicho; // Es el portador. El arma en sí estará en el arma, y el cargador en el cargador.

    // Para los enums controlarían mejor las asignaciones si sólo
    // pudiesen cambiar desde dentro de la propia clase
    public enum TEstado
    {
        ST_SIN_HACER_NADA = 0,
        ST_EJECUTANDO,
        ST_CUMPLIDO,
        ST_EJEC_ENFUNDA,
        ST_CUMP_ENFUNDA,
        ST_EJEC_DESENFUNDA,
        ST_CUMP_DESENFUNDA,
        ST_FALLADO,
    }

    private CGestorDisparador.TEstado m_uEstado;

    private CGestorAnimDisparador m_AnimDisparador =
        new CGestorAnimDisparador();

    private bool m_bArmaCargadaSeleccionada;

    private CGestorArmamento m_GestorArmamento =
        new CGestorArmamento();

    //-----------------------.
    // VARIABLES DE DISPARO: |
    //-----------------------'

    private bool m_bDebeHacerEfectoDeDisparoFogueo;

    // Variables asociadas al target
    private enum TTargetTipo
    {
        TT_NINGUNO = 0,
        TT_FOGUEO,
        TT_FOGUEOPOSICION,
        TT_BICHO,
        TT_DUMMY,
        TT_FALLADO,
        TT_POSICION,
    }

    private CGestorDisparador.TTargetTipo m_uTargetTipo;
    CBicho m_pBichoTarget;
    CDummy m_pDummyTarget;
    TDescriptorPosicion m_DescriptorPosTarget = new TDescriptorPosicion();
    TVector3 m_PosicionDisparoElevado;

    // Para intentar eliminar los desenfundes que se hacen mal
    bool m_bArma_LogicoDesenfundada;
    CTiemposDisparador m_TiemposDisparador = new CTiemposDisparador();

    // Variables para la vista compartida (comandante)
    private bool m_bVistaCompartida;
    private DATOS_CH m_pDCH;

    private TArmaCargada m_ArmaCargadaSeleccionada =
        new TArmaCargada();

    private IdArma.Val m_TipoUltimaArma; // Tipo de la última arma activa que ha tenido el bicho.

    public CGestorDisparador()
    {
        m_bOk = false;
        BorraVars();
    }

    public int Init(CMsb pMsb)
    {
        // DATOS
        int iError = 0;
        // Init first tears down any earlier state. A null CMsb leaves the manager not OK and
        // returns 1.
        End();
        BorraVars();
        if (pMsb == null)
        {
            iError = 1;
        }

        //resultado
        m_bOk = iError == 0;
        if (iError != 0)
            return 1;

        return 0;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public void End()
    {
        // LLAMA A LA LIBERADORA
        LiberaVars();

        // PUESTA A NULOS
        m_bOk = false;
    }

    public void BorraVars()
    {
        // DATOS
        m_pBicho = null;

        // VARIABLES DE CONTROL
        m_uTargetTipo = TTargetTipo.TT_NINGUNO;
        m_pBichoTarget = null;
        m_pDummyTarget = null;

        // POSICIONAMIENTOS INICIALES
        m_DescriptorPosTarget.pSector = null;
        m_PosicionDisparoElevado = TVector3.Zero;
        m_uEstado = TEstado.ST_SIN_HACER_NADA;
        m_bArmaCargadaSeleccionada = false;
        m_bArma_LogicoDesenfundada = false;
        m_bDebeHacerEfectoDeDisparoFogueo = false;
        m_bVistaCompartida = false;
        m_pDCH = null;
        m_TipoUltimaArma = IdArma.Val.ARMA_NULO;
    }

    public void LiberaVars()
    {
        m_AnimDisparador.End();
    }

    public int Attach(CBicho pBicho,
        string pszAniName, TipoBicho uTipoBichoArmaDefecto = 0)
    {
        int iError = 0;
        m_pBicho = pBicho;
        m_AnimDisparador.Init(pBicho, pszAniName);
        m_GestorArmamento.Init(pBicho);
        m_TiemposDisparador.Init();

        // A default weapon type of 0 (TPB_NULL) means no default weapon is set up.
        if (uTipoBichoArmaDefecto != TipoBicho.TPB_NULL)
        {
            m_GestorArmamento.SetArmaPorDefecto(
                uTipoBichoArmaDefecto,
                pBicho
            );
        }

        // The best weapon is chosen right after attaching, so a character starts armed whenever it
        // can be.
        SeleccionaArmaOptima();
        if (iError != 0)
            return 1;

        return 0;
    }

    public void Run()
    {
        // Each tick keeps the GEL weapon type in step with the active weapon before the
        // sub-managers run.
        if (m_pBicho.GetGEL() != null && m_bArmaCargadaSeleccionada && GetArmaActiva() != null && GetArmaActiva().GetTipo() != IdArma.Val.ARMA_NULO)
        {
            m_pBicho.GetGEL().SetArma(GetArmaActiva().GetTipo());
        }

        // GESTOR DE CAMBIO DE ARMA
        m_GestorArmamento.Run();

        // GESTOR DE ARMA ACTIVA
        RunArma();

        // ANIMACION DE DISPARADOR
        RunAnimDisparador();

        // Gestores de cuentas de tiempo
        m_TiemposDisparador.Run();

        // Máquina de estados
        RunEstados();
    }

    public void RecibeMensaje(int iMensaje, object objParam)
    {
        switch ((TMensaje)iMensaje)
        {
            default:
                break;
            case TMensaje.MSG_TE_QUITO_BICHO:
            {
                CBicho pBichoQuitado = (CBicho)objParam;
                // Only items with bit 16 set in their pickup flags change the weapon inventory.
                // Other items are ignored.
                if (pBichoQuitado != null && pBichoQuitado.GetFlagsCogible().IsSet(16u))
                {
                    // Si nos quitan el arma que llevamos seleccionada, la deseleccionamos
                    if (EstaArmado() && GetArmaActiva() != null &&
                        pBichoQuitado == GetArmaActiva().GetBichoArma())
                    {
                        DeseleccionaArma();
                    }
                    m_GestorArmamento.Actualiza(true);
                }
                break;
            }
            case TMensaje.MSG_TE_PONGO_BICHO:
            {
                CBicho pBichoPuesto = (CBicho)objParam;
                if (pBichoPuesto != null && pBichoPuesto.GetFlagsCogible().IsSet(16u))
                {
                    m_GestorArmamento.Actualiza(true);
                }
                break;
            }
            case TMensaje.MSG_TE_MUEVO_BICHO:
            {
                CBicho pBichoMovido = (CBicho)objParam;
                if (pBichoMovido != null && pBichoMovido.GetFlagsCogible().IsSet(16u))
                {
                    // A moved weapon is deselected only when CompruebaHayArmaValidaParaChusma
                    // reports no valid weapon. Taking a weapon away always deselects it.
                    if (!m_pBicho.CompruebaHayArmaValidaParaChusma() && EstaArmado() && GetArmaActiva() != null &&
                        pBichoMovido == GetArmaActiva().GetBichoArma())
                    {
                        DeseleccionaArma();
                    }
                    m_GestorArmamento.Actualiza(true);
                }
                break;
            }
        }
    }

    public void Detach()
    {
        m_TiemposDisparador.End();
        m_GestorArmamento.End();
        m_AnimDisparador.End();
        m_pBicho = null;
    }

    // Esta función debe de ser llamada cada vez que se desee enfundar el arma.
    public void EnfundaArmaConAnimacion()
    {
        PonST_Enfunda();
    }

    public bool DesenfundaArma()
    {
        // Si no está seleccionada la arma,.. no la podemos desenfundar, ¿no?
        bool bDesenfundada = false;
        // Drawing needs a selected weapon. Without one, the state and flag stay unchanged and
        // false is returned.
        if (m_bArmaCargadaSeleccionada)
        {
            PonST_Desenfunda();
            bDesenfundada = true;
        }
        return bDesenfundada;
    }

    /// <summary>
    /// Sets only the finished state. It neither sets the logical drawn flag nor checks that a
    /// weapon is selected.
    /// </summary>
    public void DesenfundaArmaSinAnimacion()
    {
        PonST_DesenfundaCumplido();
    }

    /// <summary>
    /// Moves straight to the holstered state. It stops the animation and leaves the window, but it
    /// does not clear the logical drawn flag.
    /// </summary>
    public void EnfundaArma()
    {
        PonST_EnfundaCumplido();
    }

    public bool EnfundaArmaSiNecesario()
    {
        // Holsters only when the logical flag says the weapon is drawn, so repeated calls do not
        // restart the animation.
        bool bRes = !TestEstaEnfundandoOEnfundado();
        if (bRes)
        {
            EnfundaArmaConAnimacion();
        }
        return bRes;
    }

    public bool DesenfundaArmaSiNecesario()
    {
        bool bRes = !TestEstaDesenfundandoODesenfundado();
        if (bRes)
        {
            DesenfundaArma();
        }
        return bRes;
    }

    // SETTERS PARA EL DISPARO:
    // Devuelve true si ha realizado el pedido de disparo.
    public bool Disparo(CBicho pTarget)
    {
        // En el caso de no tener nada que disparar
        // pues no se hará caso a esta nueva petición.
        bool bRes = false;
        // Trying to spend a round comes before the target is stored. DecrementaCargadorActivo
        // returns true only when a weapon that needs a magazine has no rounds left, so a false
        // result lets the shot go ahead.
        if (m_bArmaCargadaSeleccionada && !DecrementaCargadorActivo() &&
            GetArmaActiva().GetShootArma() != null)
        {
            // Primero se dice que el target es un bicho y quien es y después
            // se actualiza la posición del objetivo
            m_uTargetTipo = TTargetTipo.TT_BICHO;
            m_pBichoTarget = pTarget;
            ActualizaTarget();
            // Una vez actualizado, se puede iniciar el comportamiento.
            PonST_Ejecutando();
            bRes = true;
        }
        return bRes;
    }

    public bool Disparo(TDescriptorPosicion DescPos)
    {
        // Funciona igual que el anterior, pero con la petición hacia una posición
        bool bRes = false;
        if (m_bArmaCargadaSeleccionada && !DecrementaCargadorActivo() &&
            GetArmaActiva().GetShootArma() != null)
        {
            m_uTargetTipo = TTargetTipo.TT_POSICION;
            m_DescriptorPosTarget.CopyFrom(DescPos);
            m_PosicionDisparoElevado = DescPos.Posicion;
            ActualizaTarget();
            PonST_Ejecutando();
            bRes = true;
        }
        return bRes;
    }

    // Disparo fogueo, que hacemos si queremos que se ejecute el disparo como siempre,
    // pero sin gastar munición.
    public bool DisparoFogueo()
    {
        bool bRes = false;
        if (m_bArmaCargadaSeleccionada && GetArmaActiva().GetShootArma() != null)
        {
            m_uTargetTipo = TTargetTipo.TT_FOGUEO;
            ActualizaTarget();
            PonST_Ejecutando();
            bRes = true;
        }
        return bRes;
    }

    public bool DisparoFogueo(TDescriptorPosicion DescPos)
    {
        // Este disparo no hace daño, sólo va hacia la posición deseada.
        bool bRes = false;
        if (m_bArmaCargadaSeleccionada)
        {
            // Blank shots at a position fire the effect right away, and the state machine then
            // runs with TT_FOGUEOPOSICION as well.
            CShoot pDisparador = GetArmaActiva().GetShootArma();
            if (pDisparador != null)
            {
                int iEscenarioTarget = DescPos.pSector.GetIndiceEscenario();
                if (m_pBicho.m_nEscenario != iEscenarioTarget)
                {
                    // Lo tengo que tratar de forma especial.
                    pDisparador.DisparaPosFogueoDeOtroEscenario(DescPos.Posicion, iEscenarioTarget);
                }
                else
                {
                    pDisparador.DisparaPosFogueo(DescPos.Posicion);
                }
                m_uTargetTipo = TTargetTipo.TT_FOGUEOPOSICION;
                m_DescriptorPosTarget.CopyFrom(DescPos);
                m_PosicionDisparoElevado = DescPos.Posicion;
                ActualizaTarget();
                PonST_Ejecutando();
                bRes = true;
            }
        }
        return bRes;
    }

    // Disparo que falla hacia una posición, en el mismo escenario o en otro.
    public bool DisparoFallado(TDescriptorPosicion DescPos)
    {
        bool bRes = false;
        if (m_bArmaCargadaSeleccionada)
        {
            // Lanzamos el efecto de forma inmediata
            CShoot pDisparador = GetArmaActiva().GetShootArma();
            if (pDisparador != null)
            {
                int iEscenarioTarget = DescPos.pSector.GetIndiceEscenario();
                if (m_pBicho.m_nEscenario != iEscenarioTarget)
                {
                    pDisparador.DisparoFalladoEnOtroEscenario(DescPos);
                }
                else
                {
                    pDisparador.DisparoFallado(DescPos);
                }

                // Luego para poder controlar bien que animación poner en caso de fallo y otros temas entramos al caso que toca
                m_uTargetTipo = TTargetTipo.TT_FALLADO;
                m_DescriptorPosTarget.CopyFrom(DescPos);
                m_PosicionDisparoElevado = DescPos.Posicion;
                ActualizaTarget();
                PonST_Ejecutando();
                bRes = true;
            }
        }
        return bRes;
    }

    public bool DisparoADummy(CDummy pTarget)
    {
        bool bRes = false;
        if (m_bArmaCargadaSeleccionada && !DecrementaCargadorActivo() &&
            GetArmaActiva().GetShootArma() != null)
        {
            m_uTargetTipo = TTargetTipo.TT_DUMMY;
            m_pDummyTarget = pTarget;
            ActualizaTarget();
            PonST_Ejecutando();
            bRes = true;
        }
        return bRes;
    }

    public bool DisparoATarget(CTargetVisto pTarget)
    {
        bool bRes = false;
        switch (pTarget.GetTipo())
        {
            default:
            case CTargetVisto.TTipoTarget.TARG_NINGUNO:
                break;
            case CTargetVisto.TTipoTarget.TARG_DUMMY:
                bRes = DisparoADummy(pTarget.GetDummy());
                break;
            case CTargetVisto.TTipoTarget.TARG_BICHO:
                bRes = Disparo(pTarget.GetBicho());
                break;
        }
        return bRes;
    }

    public void SetHacerEfectoDeDisparoFogueo(bool bDebeHacerEfectoDeDisparoFogueo)
    {
        m_bDebeHacerEfectoDeDisparoFogueo = bDebeHacerEfectoDeDisparoFogueo;
    }

    public bool SeleccionaArmaTipo(IdArma.Val _anIdArma)
    {
        ActualizaGestorArmamento();
        m_bArmaCargadaSeleccionada =
            m_GestorArmamento.GetArmaTipo(_anIdArma, m_ArmaCargadaSeleccionada);
        if (m_bArmaCargadaSeleccionada)
        {
            // The last weapon type is recorded so GetNombreNodoUltimaArma keeps working after the
            // weapon is deselected.
            m_TipoUltimaArma = m_ArmaCargadaSeleccionada.pArmaGestionada != null ? m_ArmaCargadaSeleccionada.pArmaGestionada.GetTipo() : IdArma.Val.ARMA_NULO;
            m_pBicho.GetGEL().SetArma(GetArmaActiva().GetTipo());
        }
        return m_bArmaCargadaSeleccionada;
    }

    public bool SeleccionaArmaOptima()
    {
        ActualizaGestorArmamento();
        m_bArmaCargadaSeleccionada =
            m_GestorArmamento.GetArmaOptima(m_ArmaCargadaSeleccionada);
        if (m_bArmaCargadaSeleccionada)
        {
            m_TipoUltimaArma = m_ArmaCargadaSeleccionada.pArmaGestionada != null ? m_ArmaCargadaSeleccionada.pArmaGestionada.GetTipo() : IdArma.Val.ARMA_NULO;
            m_pBicho.GetGEL().SetArma(GetArmaActiva().GetTipo());
        }
        return m_bArmaCargadaSeleccionada;
    }

    public bool EstaArmado()
    {
        TArmaCargada Optima = new TArmaCargada();
        // This call has side effects. It updates the inventory, and if the current selection is
        // empty or no longer valid, it is replaced by the optimal weapon. The result says whether
        // an optimal weapon exists, not whether the current one is still held.
        m_GestorArmamento.Actualiza();
        bool bArmaCargadaOptima = m_GestorArmamento.GetArmaOptima(Optima);
        if (m_ArmaCargadaSeleccionada.pArmaGestionada == null ||
            !m_GestorArmamento.CheckArmaValida(m_ArmaCargadaSeleccionada))
        {
            m_ArmaCargadaSeleccionada.CopyFrom(Optima);
            m_bArmaCargadaSeleccionada = bArmaCargadaOptima;
        }
        return bArmaCargadaOptima;
    }

    public void DeseleccionaArma()
    {
        m_bArmaCargadaSeleccionada = false;
    }

    public bool CheckArmaConBalas()
    {
        return m_GestorArmamento.CheckArmaConBalas(m_ArmaCargadaSeleccionada);
    }

    public bool CheckArmaConBalas(IdArma.Val IdArma)
    {
        TArmaCargada ArmaCargada = new TArmaCargada();
        bool bArmaCheckeada = false;
        ActualizaGestorArmamento();
        if (m_GestorArmamento.GetArmaTipo(IdArma, ArmaCargada))
        {
            bArmaCheckeada = m_GestorArmamento.CheckArmaConBalas(ArmaCargada);
        }
        return bArmaCheckeada;
    }

    // GETTERS Y TESTERS:

    public IdArma.Val GetTipoArmaSeleccionada()
    {
        IdArma.Val _tIdArma = IdArma.Val.ARMA_NULO;
        if (m_bArmaCargadaSeleccionada)
        {
            _tIdArma = GetArmaActiva().GetTipo();
        }
        return _tIdArma;
    }

    public string GetNombreArma()
    {
        string szNombreArma = GD_STR_NOSELECCIONADO;
        if (m_bArmaCargadaSeleccionada)
        {
            szNombreArma = CNomAnimArmas.GetNombreArmaPorId(GetArmaActiva().GetTipo());
        }
        return szNombreArma;
    }

    public void GetNombreNodoUltimaArma(ref string pszNombreNodo)
    {
        // Maps the last active weapon type to a node name. Types not listed, including ARMA_NULO,
        // give an empty string.
        switch (m_TipoUltimaArma)
        {
            case IdArma.Val.ARMA_ALEMAN_Z:
            case IdArma.Val.ARMA_CHUSMA_METRALLETA:
                pszNombreNodo = "subfusil";
                break;
            case IdArma.Val.ARMA_ALEMAN_PISTOLA:
            case IdArma.Val.ARMA_COMANDO_PISTOLAS:
            case IdArma.Val.ARMA_ALIADO_PISTOLA:
            case IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA:
            case IdArma.Val.ARMA_CHUSMA_PISTOLA:
                pszNombreNodo = "pistola";
                break;
            case IdArma.Val.ARMA_ALEMAN_FUSIL:
            case IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO:
            case IdArma.Val.ARMA_ALIADO_FUSIL:
            case IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL:
            case IdArma.Val.ARMA_CHUSMA_FUSIL:
            case IdArma.Val.ARMA_CHUSMA_RIFLEFRANCO:
                pszNombreNodo = "fusil";
                break;
            case IdArma.Val.ARMA_ALIADO_BAZOOKA:
            case IdArma.Val.ARMA_CHUSMA_BAZOOKA:
                pszNombreNodo = "bazooka";
                break;
            case IdArma.Val.ARMA_ALEMAN_ARPON:
            case IdArma.Val.ARMA_ALIADO_ARPON:
            case IdArma.Val.ARMA_CHUSMA_ARPON:
                pszNombreNodo = "arpon";
                break;
            default:
                pszNombreNodo = "";
                break;
        }
    }

    public CTiemposDisparador.TTiempo GetTiempoDisparo()
    {
        return m_TiemposDisparador.GetTiempoPreparandoApuntar();
    }

    /// <summary>
    /// Lowers the aiming time one step: LARGO to MEDIO, MEDIO to CORTO. CORTO stays CORTO, and
    /// other values are left unchanged.
    /// </summary>
    public void DecrTiempoDisparo()
    {
        switch (GetTiempoDisparo())
        {
            case CTiemposDisparador.TTiempo.TM_CORTO:
                m_TiemposDisparador.SetTiempoPreparandoApuntar(
                    CTiemposDisparador.TTiempo.TM_CORTO);
                break;
            case CTiemposDisparador.TTiempo.TM_MEDIO:
                m_TiemposDisparador.SetTiempoPreparandoApuntar(
                    CTiemposDisparador.TTiempo.TM_CORTO);
                break;
            case CTiemposDisparador.TTiempo.TM_LARGO:
                m_TiemposDisparador.SetTiempoPreparandoApuntar(
                    CTiemposDisparador.TTiempo.TM_MEDIO);
                break;
            default:
                break;
        }
    }

    public void SetMaxTiempoDisparo()
    {
        m_TiemposDisparador.SetTiempoPreparandoApuntar(
            CTiemposDisparador.TTiempo.TM_LARGO);
    }

    public void SetTiempoDisparo(CTiemposDisparador.TTiempo Tiempo)
    {
        m_TiemposDisparador.SetTiempoPreparandoApuntar(Tiempo);
    }

    // Hace una parada en seco
    public void Para()
    {
        m_AnimDisparador.Stop();
        m_bArma_LogicoDesenfundada = false;
        m_uEstado = TEstado.ST_CUMPLIDO;
        SetBichoSiEnVentana(false);
    }

    // Realiza una pausa al final, pero sin hacer ningún comportamiento.
    public void Pausa()
    {
        m_uEstado = TEstado.ST_CUMPLIDO;
    }

    public TEstado GetEstado()
    {
        return m_uEstado;
    }

    public bool EstaSinHacerNada()
    {
        return GetEstado() == TEstado.ST_SIN_HACER_NADA;
    }

    public bool EstaDisparando()
    {
        return GetEstado() == TEstado.ST_EJECUTANDO;
    }

    public bool EstaEnfundando()
    {
        return GetEstado() == TEstado.ST_EJEC_ENFUNDA;
    }

    public bool EstaDesenfundando()
    {
        return GetEstado() == TEstado.ST_EJEC_DESENFUNDA;
    }

    public bool EstaFallado()
    {
        return GetEstado() == TEstado.ST_FALLADO;
    }

    public bool EstaYaDisparado()
    {
        return GetEstado() == TEstado.ST_CUMPLIDO;
    }

    /// <summary>
    /// All the enfundado and desenfundado tests read only the logical flag. That flag changes as
    /// soon as an animation starts, so "drawing" already counts as drawn and "holstering" already
    /// counts as holstered.
    /// </summary>
    public bool EstaYaEnfundado()
    {
        return !m_bArma_LogicoDesenfundada;
    }

    public bool EstaYaDesenfundado()
    {
        return m_bArma_LogicoDesenfundada;
    }

    public bool EstaEjecutando()
    {
        return EstaDisparando() || EstaEnfundando() || EstaDesenfundando();
    }

    public bool TestArmaDesenfundada()
    {
        return m_bArma_LogicoDesenfundada;
    }

    public bool TestEstaDesenfundandoODesenfundado()
    {
        return m_bArma_LogicoDesenfundada;
    }

    public bool TestArmaEnfundada()
    {
        return !m_bArma_LogicoDesenfundada;
    }

    public bool TestEstaEnfundandoOEnfundado()
    {
        return !m_bArma_LogicoDesenfundada;
    }

    // SERIALIZACION
    public int Serialise(ISavRW _pRW)
    {
        // Reading starts from cleared variables so no old target or pointer survives a load.
        // Fields must be read and written in exactly this order.
        if (_pRW.IsReading())
        {
            // lo primero es volver a poner todo a nulo
            BorraVars();
        }
        // Only a manager that was OK saves the rest. An object that was not initialised writes
        // just this flag.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            // datos
            m_pBicho = _pRW.savPtr(m_pBicho);

            // comportamiento de disparo
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_AnimDisparador.Serialise(_pRW);
            m_GestorArmamento.Serialise(_pRW);

            // Target y en caso de que el target sea otro bicho su tipo
            m_uTargetTipo = (TTargetTipo)_pRW.savType((byte)m_uTargetTipo);
            m_pBichoTarget = _pRW.savPtr(m_pBichoTarget);
            m_pDummyTarget = _pRW.savPtr(m_pDummyTarget);
            m_DescriptorPosTarget.Serialise(_pRW);
            m_PosicionDisparoElevado = _pRW.savType(m_PosicionDisparoElevado);

            // The selection flag is saved here and again inside MiSav. When reading, MiSav's value
            // and weapon handles take priority.
            m_bArmaCargadaSeleccionada = _pRW.savType(m_bArmaCargadaSeleccionada);
            m_TiemposDisparador.Serialise(_pRW);

            {
                m_bArma_LogicoDesenfundada = _pRW.savType(m_bArma_LogicoDesenfundada);
                m_bDebeHacerEfectoDeDisparoFogueo =
                    _pRW.savType(m_bDebeHacerEfectoDeDisparoFogueo);
                m_TipoUltimaArma = (IdArma.Val)_pRW.savType((byte)m_TipoUltimaArma);

                MiSav(_pRW);
            }
        }
        return 0;
    }

    public int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsWriting())
        {
            // Forces an inventory update before writing, so the handles that get saved point to
            // weapons that are really held.
            ActualizaGestorArmamento(true);
            _pRW.savType(m_bArmaCargadaSeleccionada);
            TArmaCargadaHandler Handl = new TArmaCargadaHandler();
            if (m_bArmaCargadaSeleccionada)
            {
                Handl.CopyFrom(m_GestorArmamento.GetArmaCargadaHandler(m_ArmaCargadaSeleccionada));
            }
            // All four pointers are always written, as empty handles when nothing is selected.
            // Reading always takes four pointers, so both sides stay in step.
            _pRW.savPtr(Handl.hArma.pBichoPortador);
            _pRW.savPtr(Handl.hArma.pBichoArma);
            _pRW.savPtr(Handl.hCargador.pBichoCargador);
            _pRW.savPtr(Handl.hCargador.pBichoPortador);
        }
        else
        {
            m_bArmaCargadaSeleccionada = _pRW.savType(m_bArmaCargadaSeleccionada);
            TArmaCargadaHandler Handl = new TArmaCargadaHandler();
            Handl.hArma.pBichoPortador = _pRW.savPtr(Handl.hArma.pBichoPortador);
            Handl.hArma.pBichoArma = _pRW.savPtr(Handl.hArma.pBichoArma);
            Handl.hCargador.pBichoCargador = _pRW.savPtr(Handl.hCargador.pBichoCargador);
            Handl.hCargador.pBichoPortador = _pRW.savPtr(Handl.hCargador.pBichoPortador);
            if (m_bArmaCargadaSeleccionada)
            {
                TArmaCargada pArmaCargada;
                // If the saved weapon and magazine handles no longer resolve, the selection is
                // dropped and an empty TArmaCargada is stored.
                pArmaCargada = m_GestorArmamento.GetArmaCargadaPorHandler(Handl);
                if (pArmaCargada == null)
                {
                    m_bArmaCargadaSeleccionada = false;
                    pArmaCargada = new TArmaCargada();
                }
                m_ArmaCargadaSeleccionada.CopyFrom(pArmaCargada);
            }
            else
            {
                m_ArmaCargadaSeleccionada = new TArmaCargada();
            }
        }
        return 0;
    }

    //
    // OTRAS FUNCIONES
    //

    public void SetVistaCompartida(bool _bVC, DATOS_CH _pDCH)
    {
        m_bVistaCompartida = _bVC;
        m_pDCH = _pDCH;
    }


    // MÁQUINA DE ESTADOS
    void RunEstados()
    {
        // Only the three running states do work each tick. The finished, idle and failed states
        // wait for a new request.
        switch (GetEstado())
        {
            default:
            case TEstado.ST_SIN_HACER_NADA:
            case TEstado.ST_CUMPLIDO:
            case TEstado.ST_CUMP_ENFUNDA:
            case TEstado.ST_CUMP_DESENFUNDA:
            case TEstado.ST_FALLADO:
                break;
            case TEstado.ST_EJECUTANDO:
                RunST_Ejecutando();
                break;
            case TEstado.ST_EJEC_ENFUNDA:
                RunST_Enfunda();
                break;
            case TEstado.ST_EJEC_DESENFUNDA:
                RunST_Desenfunda();
                break;
        }
    }

    void RunArma()
    {
        // Si tiene una arma seleccionada y además tiene que hacer algo.
        if (m_bArmaCargadaSeleccionada &&
            GetArmaActiva() != null &&
            GetArmaActiva().GetShootArma() != null)
        {
            GetArmaActiva().GetShootArma().Run();
        }
    }

    void RunAnimDisparador()
    {
        IdArma.Val tIdArma = IdArma.Val.ARMA_NULO;
        if (m_bArmaCargadaSeleccionada)
        {
            tIdArma = GetArmaActiva().GetTipo();
        }
        m_AnimDisparador.Run(
            m_bArmaCargadaSeleccionada, tIdArma, m_PosicionDisparoElevado
        );
    }

    // Funciones privadas para obtener información del estado
    // del arma seleccionada.
    CArmaGestionada GetArmaActiva()
    {
        return m_ArmaCargadaSeleccionada.pArmaGestionada;
    }

    CCargadorGestionado GetCargadorActivo()
    {
        return m_ArmaCargadaSeleccionada.pCargadorGestionado;
    }

    /// <summary>
    /// Returns true ("gastada") only when the held weapon needs a magazine and its TInfoArma is
    /// missing or holds zero rounds. Otherwise it takes one round and returns false. Weapons that
    /// need no magazine never use ammunition here.
    /// </summary>
    private bool DecrementaCargadorActivo()
    {
        bool bGastada = false;
        // The weapon is checked again first, so the round is taken from the weapon that is
        // selected now. If that weapon is gone, no round is taken and the result stays false.
        if (ActualizaGestorArmamento())
        {
            // Si requiere cargador, gasta una bala.
            if (GetArmaActiva().RequiereCargador())
            {
                TInfoArma pInfoArma = (TInfoArma)GetArmaActiva().GetBichoArma().GetInfoEspecial();
                // The zero check keeps the unsigned count from wrapping below zero. For example, 1
                // round becomes 0, and the next call returns true.
                if (pInfoArma != null && pInfoArma.uNumBalas != 0)
                {
                    pInfoArma.uNumBalas -= 1;
                }
                else
                { //  En caso de que no tenga pues estará agotada.
                    bGastada = true;
                }
            }
            else
            {
                bGastada = false;
            }
        }
        return bGastada;
    }

    private void ActualizaTargetDummy(CDummy pDummyTarget)
    {
        m_DescriptorPosTarget.CopyFrom(pDummyTarget.GetDescPos());
        m_PosicionDisparoElevado = pDummyTarget.GetDescPos().Posicion;
    }

    private void ActualizaTargetBicho(CBicho pBichoTarget)
    {
        // The aim point is built from the stored creature target, which is the same one
        // ActualizaTarget passes in.
        m_DescriptorPosTarget.CopyFrom(m_pBichoTarget.GetDescPos_INSTANCE());
        m_PosicionDisparoElevado = m_pBichoTarget.GetpDescPos().Posicion;
        // Apuntamos a media altura del bicho.
        m_PosicionDisparoElevado.z += m_pBichoTarget.GetVolColision().GetAltura() * .5f;
    }

    private void ActualizaTarget()
    {
        switch (m_uTargetTipo)
        {
            default:
            case TTargetTipo.TT_NINGUNO:
            case TTargetTipo.TT_FOGUEO:
            case TTargetTipo.TT_FOGUEOPOSICION:
            case TTargetTipo.TT_FALLADO:
            case TTargetTipo.TT_POSICION:
                break;
            case TTargetTipo.TT_BICHO:
                ActualizaTargetBicho(m_pBichoTarget);
                break;
            case TTargetTipo.TT_DUMMY:
                ActualizaTargetDummy(m_pDummyTarget);
                break;

        }
    }

    private int SetArmaPorDefecto(TipoBicho uTipoBichoArma, CBicho pBichoPortador)
    {
        return m_GestorArmamento.SetArmaPorDefecto(uTipoBichoArma, pBichoPortador);
    }

    // Devuelve false si se ha perdido el arma que estaba seleccionada
    bool ActualizaGestorArmamento(bool bForzada = false)
    {
        // Returns false only when a weapon was selected and no weapon of that type is left. In
        // that case the selection is cleared. With no selection it only updates the inventory and
        // returns true.
        bool bCambio = true;
        if (m_bArmaCargadaSeleccionada)
        {
            // Creíamos que teníamos la última arma cargada válida, comprobamos de nuevo,...
            IdArma.Val ArmaAnterior = m_ArmaCargadaSeleccionada.pArmaGestionada.GetTipo();
            m_GestorArmamento.Actualiza(bForzada);
            // Se intenta tomar un arma del mismo tipo que se llevaba seleccionada,...
            if (!m_GestorArmamento.GetArmaTipo(ArmaAnterior, m_ArmaCargadaSeleccionada))
            {
                // No queda arma de ese tipo
                bCambio = false;
                DeseleccionaArma();
            }
            else
            {
                m_TipoUltimaArma = m_ArmaCargadaSeleccionada.pArmaGestionada != null ? m_ArmaCargadaSeleccionada.pArmaGestionada.GetTipo() : IdArma.Val.ARMA_NULO;
            }
            // En caso de que sea la misma sí que lo deja como está...
        }
        else
        {
            // Si no llevábamos un arma cargada válida no sucede nada
            m_GestorArmamento.Actualiza(bForzada);
        }
        return bCambio;
    }

    // Caso específico para el disparo, que ejecuta las tareas asociadas
    // al disparo, cosa que debe de hacer el arma...
    bool EfectuaDisparo()
    {

        bool bRes = false;
        if (m_uTargetTipo != TTargetTipo.TT_NINGUNO)
        {
            // Si podemos ver el target realmente se dispara al target, si no el disparo falla
            if (TestVeoTarget())
            {
                // The blank-shot flag overrides every target type. A target that can be seen then
                // gets only the blank effect and no damage.
                if (m_bDebeHacerEfectoDeDisparoFogueo)
                {
                    EfectuaDisparoFogueo();
                    bRes = true;
                }
                else
                {
                    // Realizamos el disparo definitivo, dependiendo del tipo de target...
                    switch (m_uTargetTipo)
                    {
                        default:
                        case TTargetTipo.TT_NINGUNO:
                            bRes = false;
                            break;
                        case TTargetTipo.TT_BICHO:
                            EfectuaDisparoBicho(m_pBichoTarget);
                            bRes = true;
                            break;
                        case TTargetTipo.TT_DUMMY:
                            EfectuaDisparoDummy(m_pDummyTarget);
                            bRes = true;
                            break;
                        case TTargetTipo.TT_POSICION:
                            EfectuaDisparoPosicion(m_DescriptorPosTarget);
                            bRes = true;
                            break;
                        case TTargetTipo.TT_FOGUEOPOSICION:
                            EfectuaDisparoFogueoPosicion(m_DescriptorPosTarget);
                            bRes = true;
                            break;
                        case TTargetTipo.TT_FOGUEO:
                            EfectuaDisparoFogueo();
                            bRes = true;
                            break;
                        case TTargetTipo.TT_FALLADO:
                            EfectuaDisparoFallido(m_DescriptorPosTarget);
                            bRes = true;
                            break;
                    } // switch
                } // m_bDebeHacerEfectoDeDisparoFogueo
            } // TestVeoTarget
            else if (m_DescriptorPosTarget.pSector != null)
            {
                EfectuaDisparoFallido(m_DescriptorPosTarget);
                bRes = true;
            }
        }

        return bRes;
    }

    void EfectuaDisparoFallido(TDescriptorPosicion DescriptorPosTarget)
    {
        CShoot pDisparador = GetArmaActiva().GetShootArma();
        if (pDisparador != null)
        {
            int iEscenarioTarget = DescriptorPosTarget.pSector.GetIndiceEscenario();
            // A miss aimed at another scenario happens only while the shooter is looking out of a
            // window. Otherwise nothing is fired.
            if (m_pBicho.m_nEscenario != iEscenarioTarget)
            {
                // Si está asomado
                if (m_pBicho.CompruebaEstaMirandoPorVentana())
                {
                    // Lo tengo que tratar de forma especial.
                    pDisparador.DisparoFalladoEnOtroEscenario(m_DescriptorPosTarget);
                }
            }
            else
            {
                pDisparador.DisparoFallado(m_DescriptorPosTarget);
            }
        }
    }

    void EfectuaDisparoBicho(CBicho pBichoTarget)
    {
        CShoot pDisparador = GetArmaActiva().GetShootArma();
        if (pDisparador != null)
        {
            int iEscenarioTarget = pBichoTarget.m_nEscenario;
            if (m_pBicho.m_nEscenario != iEscenarioTarget)
            {
                // Lo tengo que tratar de forma especial.
                pDisparador.DisparaBichoDeOtroEscenario(pBichoTarget, m_DescriptorPosTarget);
            }
            else
            {
                pDisparador.DisparaBicho(pBichoTarget, m_DescriptorPosTarget);
            }
        }
    }

    void EfectuaDisparoDummy(CDummy pDummyTarget)
    {
        CShoot pDisparador = GetArmaActiva().GetShootArma();
        if (pDisparador != null)
        {
            int iEscenarioTarget = pDummyTarget.GetEscenario();
            if (m_pBicho.m_nEscenario != iEscenarioTarget)
            {
                // Lo tengo que tratar de forma especial.
                pDisparador.DisparaDummyDeOtroEscenario(pDummyTarget, m_DescriptorPosTarget);
            }
            else
            {
                pDisparador.DisparaDummy(pDummyTarget, m_DescriptorPosTarget);
            }
        }
    }

    void EfectuaDisparoPosicion(TDescriptorPosicion DescriptorPosTarget)
    {
        CShoot pDisparador = GetArmaActiva().GetShootArma();
        if (pDisparador != null)
        {
            int iEscenarioTarget = DescriptorPosTarget.pSector.GetIndiceEscenario();
            if (m_pBicho.m_nEscenario != iEscenarioTarget)
            {
                // Lo tengo que tratar de forma especial.
                pDisparador.DisparaPosDeOtroEscenario(DescriptorPosTarget.Posicion, iEscenarioTarget);
            }
            else
            {
                pDisparador.DisparaPos(DescriptorPosTarget.Posicion);
            }
        }
    }

    void EfectuaDisparoFogueo()
    {
        CShoot pDisparador = GetArmaActiva().GetShootArma();
        if (pDisparador != null)
        {
            pDisparador.DisparaFogueo();
        }
    }

    void EfectuaDisparoFogueoPosicion(TDescriptorPosicion DescriptorPosTarget)
    {
        CShoot pDisparador = GetArmaActiva().GetShootArma();
        if (pDisparador != null)
        {
            int iEscenarioTarget = DescriptorPosTarget.pSector.GetIndiceEscenario();
            if (m_pBicho.m_nEscenario != iEscenarioTarget)
            {
                // Lo tengo que tratar de forma especial.
                pDisparador.DisparaPosFogueoDeOtroEscenario(DescriptorPosTarget.Posicion, iEscenarioTarget);
            }
            else
            {
                // No tiene por qué ser una posición afuera, puede ser una posición dentro del propio
                // escenario en el que se está...
                pDisparador.DisparaPosFogueo(DescriptorPosTarget.Posicion);
            }
        }
    }

    /// <summary>
    /// Tells whether the target creature is moving toward or away from the shooter. It is used to
    /// keep correcting the aim during the pre-shot stage.
    /// </summary>
    private bool TargetSeMueveEnLaDireccionALaQueApunto()
    {
        bool bSeMueve = false;
        if (m_pBichoTarget != null)
        {
            // With no motor the speed stays zero, so the target never counts as moving.
            TVector2 VecVelTarget = default(TVector2);
            VecVelTarget.x = VecVelTarget.y = 0f;
            if (m_pBichoTarget.GetMotor() != null)
            {
                VecVelTarget = m_pBichoTarget.GetMotor().GetVecVel();
            }
            // Test de si efectivamente se está moviendo.
            if (GlobalMembers.Mod2Vector(VecVelTarget) > MIN_MOD2VEL_PARA_DECIDIR_QUE_SE_ESTA_MOVIENDO)
            {
                // Si se está moviendo, vamos a comprobar que el vector de velocidad sea de
                // la misma dirección (o la opuesta) que el vector entre el target y el bicho...
                TVector3 VecTargAPosBicho = default(TVector3);
                GlobalMembers.SubVector(ref VecTargAPosBicho,
                    m_pBicho.GetPos(),
                    m_pBichoTarget.GetPos());
                TAngulo AngTarg = new TAngulo();
                TAngulo AngVel = new TAngulo();
                AngTarg.SetFromVector(VecTargAPosBicho.x, VecTargAPosBicho.y);
                AngVel.SetFromVector(VecVelTarget.x, VecVelTarget.y);
                TAngulo AngDif = AngTarg.GetDistancia(AngVel);
                // The target counts as moving along the line of fire when its velocity is within
                // 10 degrees of the target-to-shooter direction. The 180 degree step also accepts
                // movement straight away from the shooter.
                bSeMueve = AngDif.EsMenorQue(TAngulo.c_10_Ang);
                if (!bSeMueve)
                {
                    AngTarg.SetSuma(AngTarg, TAngulo.c_180_Ang);
                    bSeMueve = AngTarg.GetDistancia(AngVel).EsMenorQue(TAngulo.c_10_Ang);
                }
            }
        }
        return bSeMueve;
    }

    bool TargetEstaADistanciaDeDisparoHisterico()
    {
        bool bEstaADistancia = false;
        // Grenade throwers never use the close-range instant shot.
        if (GetTipoArmaSeleccionada() != IdArma.Val.ARMA_CHUSMA_GRANADA_GRANADERO)
        {
            if (m_pBichoTarget != null)
            {
                TVector3 VecTargAPosBicho = default(TVector3);
                GlobalMembers.SubVector(ref VecTargAPosBicho,
                    m_pBichoTarget.GetPos(),
                    m_pBicho.GetPos());

                // Mod2Vector gives the squared length, so 10000 means the target is closer than
                // 100 units. Inside that distance the shot skips the normal aiming time (the
                // "histérico" shot).
                bEstaADistancia = GlobalMembers.Mod2Vector(VecTargAPosBicho) < 10000f;
            }
        }
        return bEstaADistancia;
    }

    //////////////////////
    // VISIBILIDAD      //
    private bool TestVeoTarget()
    {
        bool bRes = false;
        // Weapons that work by visibility check for obstacles in the way. The others use the
        // character's own view. Position and blank targets always count as seen.
        if (GetArmaActiva().FuncionaPorVisibilidad())
        {
            bRes = TestVeoTarget_Visibilidad();
        }
        else
        {
            bRes = TestVeoTarget_VistaBicho();
        }

        // Vista compartida de otro bicho
        if (!bRes && m_bVistaCompartida && m_pDCH != null && m_pDCH.TV.Asignado())
        {
            if ((m_pBichoTarget != null && m_pBichoTarget == m_pDCH.TV.GetBicho()) ||
                (m_pDummyTarget != null && m_pDummyTarget == m_pDCH.TV.GetDummy()))
            {
                bRes = true;
            }
        }

        return bRes;
    }

    bool TestVeoTarget_VistaBicho()
    {
        bool bRes = false;

        switch (m_uTargetTipo)
        {
            default:
            case TTargetTipo.TT_NINGUNO:
            case TTargetTipo.TT_FOGUEO:
            case TTargetTipo.TT_FOGUEOPOSICION:
            case TTargetTipo.TT_FALLADO:
            case TTargetTipo.TT_POSICION:
                bRes = true;
                break;
            case TTargetTipo.TT_BICHO:
                // Both checks must pass: the character lists the target as seen, and its view
                // confirms it is really visible.
                bRes = m_pBicho.TestVeoBicho(m_pBichoTarget) && m_pBicho.GetVista().VeoRealmenteABicho(m_pBichoTarget);
                break;
            case TTargetTipo.TT_DUMMY:
                bRes = m_pBicho.TestVeoDummy(m_pDummyTarget);
                break;

        }

        return bRes;
    }

    bool TestVeoTarget_Visibilidad()
    {
        bool bRes = false;

        switch (m_uTargetTipo)
        {
            default:
            case TTargetTipo.TT_NINGUNO:
            case TTargetTipo.TT_FOGUEO:
            case TTargetTipo.TT_FOGUEOPOSICION:
            case TTargetTipo.TT_FALLADO:
            case TTargetTipo.TT_POSICION:
                bRes = true;
                break;
            case TTargetTipo.TT_BICHO:
                bRes = TestVisibilidadBicho(m_pBichoTarget);
                break;
            case TTargetTipo.TT_DUMMY:
                bRes = TestVisibilidadDummy(m_pDummyTarget);
                break;

        }

        return bRes;
    }

    //////////////////////////////////////////////////////////////////////
    // Descripción  : Test visibilidad.
    //			  	  	  	tiene que comprobar que no haya obstáculos por en medio.
    // Parámetros   : pBicho.
    // Resultado    : true en caso de poder
    //////////////////////////////////////////////////////////////////////
    private bool TestVisibilidadBicho(CBicho pBicho)
    {
        CTargetVisto TargetVisto = new CTargetVisto();
        TargetVisto.Asigna(pBicho);
        return TestVisibilidad.TestVisibilidadTarget(m_pBicho, TargetVisto);
    }

    //////////////////////////////////////////////////////////////////////
    // Descripción  : Test visibilidad.
    //			  	  	  	tiene que comprobar que no haya obstáculos por en medio.
    // Parámetros   : pDummy.
    // Resultado    : true en caso de poder
    //////////////////////////////////////////////////////////////////////
    private bool TestVisibilidadDummy(CDummy pDummy)
    {
        CTargetVisto TargetVisto = new CTargetVisto();
        TargetVisto.Asigna(pDummy);
        return TestVisibilidad.TestVisibilidadTarget(m_pBicho, TargetVisto);
    }

    // Control de ventanas
    void SetBichoSiEnVentana(bool bPonEnVentana)
    {
        // The window is changed only for characters whose GEL says they are at a window. Drawing
        // makes them lean out; holstering pulls them back in only if they were leaning out.
        if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
        {
            // Lo tenemos que poner para que se asome, si no estaba asomado sería una incongruencia.
            if (bPonEnVentana)
            {
                m_pBicho.SetMirandoPorVentana(m_pBicho.GetGEL().GetBichoAsociado(), true);
            }
            else // Lo sacamos de la ventana, si estaba asomado
            {
                if (m_pBicho.CompruebaEstaMirandoPorVentana())
                {
                    m_pBicho.QuitaDeLaVentana();
                }
            }
        }
    }

    //////////////////////
    // MAQUINAS ESTADOS //
    //////////////////////

    // ESTADO 0: Es el comportamiento por defecto, es decir, no se hace caso a nada,
    //			 tampoco se llevan cuentas de tiempo.
    void PonST_SinHacerNada()
    {
        m_AnimDisparador.Stop();
        m_uEstado = TEstado.ST_SIN_HACER_NADA;
    }

    // ESTADO 1: Empieza a ejecutarse el disparo y se libera el tiempo, entonces si tenemos algo a
    //			 lo que dispara, va derechito a ello.
    //			 Se inicializa según le pidan iniciar un comportamiento...
    void PonST_Ejecutando()
    {
        // Starts the shot timers for the active weapon's type. A weapon must be selected before
        // this is called.
        m_TiemposDisparador.Disparo(GetArmaActiva().GetTipo());
        m_uEstado = TEstado.ST_EJECUTANDO;
        // Running the state once right away lets a close target, or a timer that is already in the
        // right state, fire in this same call instead of on the next Run.
        RunST_Ejecutando(); // Conseguimos así actualizar inmediatamente el estado
    }

    // ESTADO 2 (CUMPLIDO): Es el estado de descanso después de haber ejecutado.
    //						Es el último estado en el proceso de ejecución...
    void PonST_EjecutandoCumplido()
    {
        m_uEstado = TEstado.ST_CUMPLIDO;
    }

    // ESTADO 3: Es el comportamiento cuando realmente quiere enfundar el arma.
    void PonST_Enfunda()
    {
        m_AnimDisparador.Play(CGestorAnimDisparador.TAnimacion.AN_ENFUNDAR);
        m_bArma_LogicoDesenfundada = false;
        SetBichoSiEnVentana(false);
        m_uEstado = TEstado.ST_EJEC_ENFUNDA;
    }

    // ESTADO 4: Cumple el estado anterior.
    void PonST_EnfundaCumplido()
    {
        m_AnimDisparador.Stop();
        SetBichoSiEnVentana(false);
        m_uEstado = TEstado.ST_CUMP_ENFUNDA;
    }

    // ESTADO 5: Inicio desenfunda
    void PonST_Desenfunda()
    {
        m_AnimDisparador.Play(CGestorAnimDisparador.TAnimacion.AN_DESENFUNDAR);
        m_bArma_LogicoDesenfundada = true;
        SetBichoSiEnVentana(true);
        m_uEstado = TEstado.ST_EJEC_DESENFUNDA;
    }

    // ESTADO 6: cumplió de desenfundar
    void PonST_DesenfundaCumplido()
    {
        m_uEstado = TEstado.ST_CUMP_DESENFUNDA;
    }

    /// <summary>
    /// FALLADO plays the aiming animation. RunEstados does nothing in this state, so it stays until
    /// a new request comes in.
    /// </summary>
    void PonST_Fallado()
    {
        m_AnimDisparador.Play(CGestorAnimDisparador.TAnimacion.AN_APUNTAR);
        m_uEstado = TEstado.ST_FALLADO;
    }

    void RunST_Ejecutando()
    {
        bool bActualizar = true;

        //comprobamos si el blanco está a una distancia tal que
        //el disparo sea automático (disparo histérico)
        if (TargetEstaADistanciaDeDisparoHisterico())
        {
            // Close targets fire as soon as the timer is past PREPARADO, as long as it is not
            // reloading. Clearing bActualizar stops the normal switch below from handling the same
            // tick a second time.
            switch (m_TiemposDisparador.GetEstado())
            {
                case CTiemposDisparador.TEstado.ST_PREPARADO:
                    OnTiemposDisparador_Preparado();
                    break;
                // Con tal de que no se esté recargando, procede a disparar de manera inmediata.
                case CTiemposDisparador.TEstado.ST_APUNTANDO:
                case CTiemposDisparador.TEstado.ST_PREDISPARO:
                case CTiemposDisparador.TEstado.ST_DISPARANDO:
                    if (!m_TiemposDisparador.EstaRecargando())
                    {
                        bActualizar = false;
                        OnTiemposDisparador_Disparando();
                    }
                    break;
            }   //switch
        }

        if (bActualizar)
        {
            switch (m_TiemposDisparador.GetEstado())
            {
                default:
                    break;
                case CTiemposDisparador.TEstado.ST_PREPARADO:
                    // Esperando a que llegue la hora, mientras que apunta al punto.
                    OnTiemposDisparador_Preparado();
                    break;
                case CTiemposDisparador.TEstado.ST_APUNTANDO:
                    // Si se está apuntando, corregimos la dirección a la que apunta si se ve el target...
                    OnTiemposDisparador_Apuntando();
                    break;
                case CTiemposDisparador.TEstado.ST_PREDISPARO:
                    // Mientras que esté preparado el predisparo, comprobamos si el enemigo se mueve,
                    // corrigiendo automáticamente la posible variación, en caso de que se haya detectado...
                    OnTiemposDisparador_Predisparo();
                    break;
                case CTiemposDisparador.TEstado.ST_DISPARANDO:
                    OnTiemposDisparador_Disparando();
                    break;
            }   //switch
        }
    }

    void RunST_Enfunda()
    {
        // Si se cumplió la animación de enfundado...
        if (m_AnimDisparador.CheckAnimEnFinal())
        {
            m_AnimDisparador.Stop();
            PonST_EnfundaCumplido();
        }
    }

    /// <summary>
    /// Drawing counts as finished as soon as it is asked for, without waiting for the animation.
    /// </summary>
    void RunST_Desenfunda()
    {
        // Nada más lanzar la petición, la damos por buena...
        PonST_DesenfundaCumplido();
    }

    // Control de fin de tiempo
    void OnTiemposDisparador_Preparado()
    {
        // Reaching PREPARADO means the timer has run out without a shot, so the request ends as
        // completed.
        PonST_EjecutandoCumplido();
    }

    void OnTiemposDisparador_Apuntando()
    {
        // While aiming, the aim point follows the target only while it can be seen. Losing sight
        // of it fails the request.
        if (TestVeoTarget())
        {
            ActualizaTarget();
        }
        else
        {
            PonST_Fallado();
        }
    }

    void OnTiemposDisparador_Predisparo()
    {
        // In the pre-shot stage the aim is corrected only for targets moving along the line of
        // fire.
        if (TargetSeMueveEnLaDireccionALaQueApunto() && TestVeoTarget())
        {
            ActualizaTarget();
        }
    }

    void OnTiemposDisparador_Disparando()
    {
        bool bDebeDisparar = EfectuaDisparo();
        if (bDebeDisparar)
        {
            m_AnimDisparador.Stop();
            m_AnimDisparador.Play(CGestorAnimDisparador.TAnimacion.AN_DISPARAR);
            // No se dispare más si no es necesario.
            m_uTargetTipo = TTargetTipo.TT_NINGUNO;
        }
    }

}
