/// <summary>
/// Runs a character's knife throw at one of three target kinds chosen by the order's verb: a
/// creature, a dummy or a bare position. Each order handler checks that the action is inactive and
/// that a knife is carried, then stores one target and clears the others. It then starts the throw
/// sequence, faces the target and enters ANTES_DE_LANZAR. Run waits for DeboLanzar's throw moment
/// and calls Pri_LanzaCuchillo, which hits a creature or dummy and drops a knife from the inventory
/// at a valid spot. It then waits in DESPUES_DE_LANZAR until animation and movement finish.
/// </summary>
public class CAULanzarCuchillo : CAcUsuario
{
    //-----------
    enum TEstado
    {
        /// <summary>
        /// INACTIVA is the first member and so has value 0, which Pri_CompruebaPuedeLanzarCuchillo
        /// tests as 0x0; Serialise stores the state as a single byte.
        /// </summary>
        INACTIVA,
        ANTES_DE_LANZAR,
        DESPUES_DE_LANZAR
    }

    //----------
    private TEstado m_uEstado;
    /// <summary>
    /// The order handlers null whichever of the dummy and creature targets they are not using.
    /// Pri_LanzaCuchillo checks the dummy first, then the creature, then the position.
    /// </summary>
    private CBicho m_pBichoAcuchillable;
    private CDummy m_pDummyAcuchillable;
    /// <summary>
    /// Volume passed to every knife sound in Pri_LanzaCuchillo.
    /// </summary>
    const float VOL_SONIDOS = 0.75f;
    /// <summary>
    /// Position target; Pri_LanzaCuchillo uses it only when both object targets are null and its
    /// sector is set.
    /// </summary>
    private TDescriptorPosicion m_PosAcuchillable=new TDescriptorPosicion();

    //----------
    public CAULanzarCuchillo()
    {
    }


    //----------
    public override void End()
    {
        if (base.IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    //----------
    public override int Init(CMsb pMsb)
    {
        // Fields are cleared before the base init; the method returns 1 when the base reports
        // failure and 0 otherwise.
        BorraVars();

        base.Init(pMsb);
        if (!base.IsOk())
        {
            return 1;
        }

        return 0;
    }

    //----------
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }

    //----------
    public override void Run()
    {
        // State work runs before base.Run on each tick.
        switch (m_uEstado)
        {
            case TEstado.ANTES_DE_LANZAR:
                Run_AntesDeLanzar();
                break;
            case TEstado.DESPUES_DE_LANZAR:
                Run_DespuesDeLanzar();
                break;
            default: break;
        }

        base.Run();
    }

    //----------
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Each of the three verbs selects a target kind; any other verb returns false so the
        // caller knows the order was not taken.
        bool bAceptada = true;
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_BICHO:
                GestionaOrdenLanzaCuchilloABicho(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_DUMMY:
                GestionaOrdenLanzaCuchilloADummy(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_POS:
                GestionaOrdenLanzaCuchilloAPos(pOrdenUsuario);
                break;
            default:
                bAceptada = false;
                break;
        } //switch
        return bAceptada;
    }

    //----------
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        //poner orden
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    //----------
    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // If the knife has not yet been thrown, it is thrown now at the stored target, so
        // interrupting the order still uses the knife.
        if (m_uEstado != TEstado.DESPUES_DE_LANZAR)
        {
            Pri_LanzaCuchillo();
        }
        //quitar secuencia
        if (TMotivoDesactivacion.FIN_ACCION != Motivo)
        {
            // On a normal FIN_ACCION end the sequence is left to play out; any other reason
            // removes it at once.
            m_pComporUsuario.QuitaSecuencia();
        }

        // INACTIVA is the state Pri_CompruebaPuedeLanzarCuchillo requires, so a new order can be
        // accepted after this.
        m_uEstado = TEstado.INACTIVA;

        //Si estoy manteniendo la iniciativa propia la resetea
        if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO)
        {
            // Own initiative is switched off unless the logic state is crouched.
            m_pComporUsuario.ActivaIniciativaPropia(false);
        }
    }

    //-------------
    override public bool CompruebaEstasActiva()
    {
        return m_uEstado != TEstado.INACTIVA;
    }

    //----------
    override public bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    //----------
    override public void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // The knife count goes into the ally info, and the carry flag is set only when the count
        // is at least one.
        int numCuchillos = (int)m_pBicho.GetNumBichosDeTipo(TipoBicho.TPB_CUCHILLO);
        pInfoAliado.uNumCuchillos = (uint)numCuchillos;
        if (numCuchillos > 0)
        {
            pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_CUCHILLO);
        }
    }

    //-------------
    override public bool CompruebaPermitesTeletransporte()
    {
        return true;
    }

    //----------
    override public IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_LANZAR_CUCHILLO;
    }

    //----------
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The state travels as one byte, and the fields must be read in the same order they
            // were written.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_PosAcuchillable.Serialise(_pRW);
            m_pBichoAcuchillable = _pRW.savPtr(m_pBichoAcuchillable);
            m_pDummyAcuchillable = _pRW.savPtr(m_pDummyAcuchillable);
        }

        return 0;
    }

    //---------
    void BorraVars()
    {
        // Here this runs only on Init and before a load, not on deactivation.
        m_uEstado = TEstado.INACTIVA;
        m_pBichoAcuchillable = null;
        m_pDummyAcuchillable = null;
        m_PosAcuchillable.DP_NULL();
    }
    //----------
    void LiberaVars()
    {
    }

//------privadas    
//----------
     /*--------------------------------------------------------------------------------*/
    void GestionaOrdenLanzaCuchilloABicho(TOrdenUsuario pOrden)
    {
        //empieza la iniciativa que hace que te mantengas en pie mientras haces el lanzamiento
        m_pComporUsuario.ActivaIniciativaPropia(true);
 
	    // The order is accepted only while inactive and carrying at least one knife.
	    if(Pri_CompruebaPuedeLanzarCuchillo())
	        {
             // The dummy target is cleared because Pri_LanzaCuchillo checks the dummy first and
             // would otherwise use it instead of this creature.
             m_pBichoAcuchillable=pOrden.u.pBicho;
             m_pDummyAcuchillable=null;
 
             //Antes de nada ponemos la secuencia. si hay gating, arrancar‡ en el siguiente update
             m_pComporUsuario.PonSecuencia(GetSecuencia());
 
             //orientarse hacia la posicion
             m_pComporUsuario.EncaraHaciaPosicion(m_pBichoAcuchillable.GetpDescPos());
 
             PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
             // Run_AntesDeLanzar takes over from here.
             m_uEstado = TEstado.ANTES_DE_LANZAR;
	        }
	    else
	        {
             // A refused order only plays the denial sound; the state and targets are not changed.
             PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
	        }
    }

    /*--------------------------------------------------------------------------------*/
    void GestionaOrdenLanzaCuchilloADummy(TOrdenUsuario pOrden)
    {
        //empieza la iniciativa que hace que te mantengas en pie mientras haces el lanzamiento
        m_pComporUsuario.ActivaIniciativaPropia(true);

        if (Pri_CompruebaPuedeLanzarCuchillo())
        {
            // The creature target is cleared, and the character turns toward the dummy's own
            // position.
            m_pDummyAcuchillable = pOrden.u.pDummy;
            m_pBichoAcuchillable = null;

            //Antes de nada ponemos la secuencia. si hay gating, arrancar‡ en el siguiente update
            m_pComporUsuario.PonSecuencia(GetSecuencia());

            //orientarse hacia la posicion
            m_pComporUsuario.EncaraHaciaPosicion(m_pDummyAcuchillable.GetDescPos());

            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            m_uEstado = TEstado.ANTES_DE_LANZAR;
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }
    }

    /*--------------------------------------------------------------------------------*/
    void GestionaOrdenLanzaCuchilloAPos(TOrdenUsuario pOrden)
    {
        //empieza la iniciativa que hace que te mantengas en pie mientras haces el lanzamiento
        m_pComporUsuario.ActivaIniciativaPropia(true);

        if (Pri_CompruebaPuedeLanzarCuchillo())
        {
            // Both object targets are nulled so that Pri_LanzaCuchillo falls through to the copied
            // position.
            m_pDummyAcuchillable = null;
            m_pBichoAcuchillable = null;
            m_PosAcuchillable.CopyFrom(pOrden.u.Pos);

            //Antes de nada ponemos la secuencia. si hay gating, arrancar‡ en el siguiente update
            m_pComporUsuario.PonSecuencia(GetSecuencia());

            //orientarse hacia la posicion
            m_pComporUsuario.EncaraHaciaPosicion(pOrden.u.Pos);

            PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            m_uEstado = TEstado.ANTES_DE_LANZAR;
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
        }

    }

    /*--------------------------------------------------------------------------------*/
    void Run_AntesDeLanzar()
    {
        // The knife is thrown once and the state moves on, so later ticks only wait for the end of
        // the action.
        if (DeboLanzar())
        {
            Pri_LanzaCuchillo();
            m_uEstado = TEstado.DESPUES_DE_LANZAR;
        }
    }

    /*--------------------------------------------------------------------------------*/
    void Run_DespuesDeLanzar()
    {
	    // Both the animation state and the movement state must report done before the action ends
	    // with FIN_ACCION, which keeps the sequence.
	    if( ( m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO ) && ( m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO) )
		    {
		    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		    }
    }

    /*--------------------------------------------------------------------------------*/
    bool Pri_CompruebaPuedeLanzarCuchillo()
    {
        bool bRetorno=false;
        // 0x0 is INACTIVA, so orders are refused while a throw is under way.
        if (m_uEstado == 0x0)
	                {
                    //comprobamos si tenemos cuchillos
                    bRetorno = m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_CUCHILLO);
	                }

	    return bRetorno;
    }

    /*--------------------------------------------------------------------------------*/
    void Pri_LanzaCuchillo()
    {
         // Without a knife in the inventory, no target kind does anything.
         if (m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_CUCHILLO) != null)
        {
            if (m_pDummyAcuchillable != null)
            {
                float fAltura;
                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('C','U','C','H'), m_pDummyAcuchillable.GetPos(),
                                        m_pDummyAcuchillable.GetEscenario(), m_pBicho.GetToken(),
                                        VOL_SONIDOS);

                // The dummy's creature receives a knife impact that carries the thrower and the
                // thrower's current position and sector as the origin.
                TMsgImpacto mensaje = new TMsgImpacto();

                CImpacto pImpacto = new CImpacto();
                {
                    pImpacto.Set(CImpacto.TTipoImpacto.CUCHILLO);
                    mensaje.pImpacto = pImpacto;
                    mensaje.pBicho = m_pBicho;
                    mensaje.DescPosOrigen.Posicion = m_pBicho.GetPos();
                    mensaje.DescPosOrigen.pSector = m_pBicho.GetSector();
                    m_pDummyAcuchillable.GetBicho().RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, mensaje);
                }

                // The drop spot starts at the target's position. If the target is a passenger in a
                // vehicle that has a cabin, the passenger's entry position is used instead.
                TDescriptorPosicion pos = m_pDummyAcuchillable.GetBicho().GetDescPos_INSTANCE();

                CBicho pBichoVehiculo;
                if ((pBichoVehiculo = m_pDummyAcuchillable.GetBicho().GetBichoHabitaculoEnElQueEsta()) != null)
                {
                    CHabitaculo pHabitaculo;
                    if ((pHabitaculo = pBichoVehiculo.GetHabitaculo()) != null)
                    {
                        TPasajero pPasajero = pHabitaculo.GetPasajero(m_pDummyAcuchillable.GetBicho());

                        pos.CopyFrom(pPasajero.DescPosEntrada);
                    }
                }

                // If the sector is not valid for the thrower's movement flags, the nearest valid
                // point is searched for. If that search fails, or there is no sector at all, the
                // knife drops at the thrower's own position.
                if (pos.pSector != null)
                {
                    if (!CSEC.SectorEsValido(pos.pSector, m_pBicho, m_pComporUsuario.GetMovilidad(), m_pComporUsuario.GetFlagsMovimiento(true)))
                    {
                        TDescriptorPosicion PosProv = new TDescriptorPosicion();
                        PosProv.DP_NULL();
                        if (CSEC.PuntoValidoMasCercano(pos.Posicion, pos.pSector, m_pBicho,
                                                    ref PosProv.pSector, ref PosProv.Posicion, TTipoMovilidad.TMOV_ALIADO, 0))
                        {
                            pos.CopyFrom(PosProv);
                        }
                        else
                        {
                            pos.CopyFrom(m_pBicho.GetDescPos_INSTANCE());
                        }
                    }
                }
                else
                {
                    pos.CopyFrom(m_pBicho.GetDescPos_INSTANCE());
                }

                // The z coordinate is replaced by the sector's height at x and y. For example, a
                // spot at z 1.8 over ground where GetAltura returns 0 ends at z 0.
                fAltura = pos.pSector.GetAltura(pos.Posicion.x, pos.Posicion.y);
                pos.Posicion.z = fAltura;

                // The knife goes into the scenario of the dummy's creature.
                m_pBicho.SacaDeInventarioEnPos(m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_CUCHILLO),
                                            pos.Posicion,
                                            pos.pSector,
                                            m_pDummyAcuchillable.GetBicho().m_nEscenario);
            } //if(m_pDummyAcuchillable)
            else if( m_pBichoAcuchillable != null)
		    {
			    // A creature target goes through the same steps as the dummy branch: sound, impact
			    // message, passenger entry position, sector check, floor height and drop.
			    float fAltura;
			    PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('C','U','C','H'),m_pBichoAcuchillable.GetPos(), m_pBichoAcuchillable.m_nEscenario, m_pBicho.GetToken(),
				    VOL_SONIDOS);

			    TMsgImpacto mensaje = new TMsgImpacto();

				CImpacto	pImpacto=new CImpacto();
                {
                    pImpacto.Set(CImpacto.TTipoImpacto.CUCHILLO);
                    mensaje.pImpacto = pImpacto;
                    mensaje.pBicho = m_pBicho;
                    mensaje.DescPosOrigen.Posicion = m_pBicho.GetPos();
                    mensaje.DescPosOrigen.pSector = m_pBicho.GetSector();
                    m_pBichoAcuchillable.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, mensaje);
                }

            TDescriptorPosicion pos = m_pBichoAcuchillable.GetDescPos_INSTANCE();

            CBicho pBichoVehiculo;
            if ((pBichoVehiculo = m_pBichoAcuchillable.GetBichoHabitaculoEnElQueEsta()) != null)
            {
                CHabitaculo pHabitaculo;
                if ((pHabitaculo = pBichoVehiculo.GetHabitaculo()) != null)
                {
                    TPasajero pPasajero = pHabitaculo.GetPasajero(m_pBichoAcuchillable);

                    pos.CopyFrom(pPasajero.DescPosEntrada);
                }
            }

            if (pos.pSector != null)
            {
                if (!CSEC.SectorEsValido(pos.pSector, m_pBicho, m_pComporUsuario.GetMovilidad(), m_pComporUsuario.GetFlagsMovimiento(true)))
                {
                    TDescriptorPosicion PosProv = new TDescriptorPosicion();
                    PosProv.DP_NULL();
                    if (CSEC.PuntoValidoMasCercano(pos.Posicion, pos.pSector, m_pBicho,
                                                ref PosProv.pSector, ref PosProv.Posicion, TTipoMovilidad.TMOV_ALIADO, 0))
                    {
                        pos.CopyFrom(PosProv);
                    }
                    else
                    {
                        pos.CopyFrom(m_pBicho.GetDescPos_INSTANCE());
                    }
                }
            }
            else
            {
                pos.CopyFrom(m_pBicho.GetDescPos_INSTANCE());
            }

            fAltura = pos.pSector.GetAltura(pos.Posicion.x, pos.Posicion.y);
            pos.Posicion.z = fAltura;

            m_pBicho.SacaDeInventarioEnPos(m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_CUCHILLO),
                                        pos.Posicion,
                                        pos.pSector,
                                        m_pBichoAcuchillable.m_nEscenario);
            }
		    else if( m_PosAcuchillable.pSector != null)
		    {
                // A bare position gets only the sound and the drop: no impact message, no sector
                // check and no height fix.
                TVector3 PosDest = m_PosAcuchillable.Posicion;
                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('C', 'U', 'C', 'H'), PosDest,
                                            m_PosAcuchillable.pSector.GetIndiceEscenario(), m_pBicho.GetToken(),
                                            VOL_SONIDOS);
                m_pBicho.SacaDeInventarioEnPos(m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_CUCHILLO),
                                            m_PosAcuchillable.Posicion,
                                            m_PosAcuchillable.pSector,
                                            m_PosAcuchillable.pSector.GetIndiceEscenario());
		    }
        }
    }

    /*--------------------------------------------------------------------------------*/
    bool DeboLanzar()
    {
        bool bDeboLanzar = false;
	    //Estamos en una secuencia
        if( m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo( GetSecuencia()))
        {
            // If the sequence has a time mark, the throw waits for that mark; otherwise it fires
            // once the sequence is missing or done.
            bDeboLanzar=m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetSecuencia(), null);
        }
        else
        {
            bDeboLanzar = (( !m_pBicho.Anim_TieneSecuencia(GetSecuencia()) ) ||
                    m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO);
        }
	    return(bDeboLanzar);
    }
    
    //---------
    private uint GetSecuencia()
    {
        uint uSec;
        // The sequence is chosen on every call, so crouching mid-throw changes the sequence that
        // DeboLanzar checks.
        if (m_pBicho.EstaAgachado())
        {
            uSec=TSecuencia.SEC_LANZAR_CUCHILLO_SUELO;
        }
        else
        {
            uSec=TSecuencia.SEC_LANZAR_CUCHILLO;
        }
        return uSec;
    }
}
