using UnityEngine;

public class CAUDispararArma : CAcUsuario
{
    private enum TEstado { INACTIVA, DESENFUNDANDO, QUIETO_APUNTANDO, ENCARANDO_BICHO, ENCARANDO_DUMMY, ENCARANDO_POSICION, DISPARANDO_BICHO, DISPARANDO_DUMMY, DISPARANDO_POSICION, APUNTANDO_A_POSICION, ESPERANDO_ENFUNDADO, ENFUNDANDO }


    // Variables serializables... (para que no se pierdan en el paso de fase a fase, por ejemplo).
    private const float				MARGEN_ANGULO = 5.0f;

    private TEstado					m_uEstado;
    private bool					m_bPendienteDeEnfundar;
    private CBicho					m_pBichoADisparar;
    private CDummy					m_pDummyADisparar;
    private TDescriptorPosicion		m_PosADisparar = new TDescriptorPosicion();

    // Cositas internas que no vamos a grabar al disco.
    private int						m_iNumTicksAntesEnfundado;
	
	
	public CAUDispararArma()
	{
	}

	
	public override void End()
	{
		if(IsOk())
		{
			LiberaVars();

			base.End();
		}
	}
	
	
	public override int Init(CMsb pMsb)
	{
		// Clear before base.Init, because the parent's logical initialisation reads this class's
		// fields back through Serialise; resetting afterwards would wipe whatever state it loaded.
		BorraVars();		// Borramos ANTES de inicializar nuestras variables... (porque la inicialización lógica del padre cogerá los valores en la serialización).
		
		base.Init(pMsb);
		
		if(!IsOk())
			return 1;
			
		return 0;
	}


    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)	
	{
		return base.Attach(pBicho, pComporUsuario);
	}


	public override void Run()
	{
		base.Run();

		switch(m_uEstado)
		{
			case TEstado.ENCARANDO_BICHO:		Run_EncarandoBicho();			break;
			case TEstado.ENCARANDO_DUMMY:		Run_EncarandoDummy();			break;
			case TEstado.ENCARANDO_POSICION:	Run_EncarandoPosicion();		break;
			case TEstado.DISPARANDO_BICHO:		Run_DisparandoBicho();			break;
			case TEstado.DISPARANDO_DUMMY:		Run_DisparandoDummy();			break;
			case TEstado.DISPARANDO_POSICION:	Run_DisparandoPosicion();		break;
			case TEstado.DESENFUNDANDO:			Run_Desenfundando();			break;
			case TEstado.ENFUNDANDO:			Run_Enfundando();				break;
			case TEstado.APUNTANDO_A_POSICION:	Run_ApuntandoAPosicion();		break;
			case TEstado.ESPERANDO_ENFUNDADO:	Run_EsperandoEnfundado();		break;
		}
	}


    public override bool	RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool				bEntendido = true;
        bool				bRecibida = true;

        // En principio podría entenderse y recibirse, pero si estamos en multisección... ya cambiaremos esto...
        if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple())
        {
            // In multiple selection, orders are refused unless the ally may take orders in that
            // mode, or it is looking through a window at a scene that is not first person.
            bRecibida = false;

            // Si es que sí es un aliado y está echando una mano... pues se le deja, evidentemente...
            if (Misc.AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion(m_pBicho) == true)
                bRecibida = true;
            else if (m_pBicho.CompruebaEstaMirandoPorVentana() == true && Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(m_pBicho.GetEscenarioAlQueMiroPorVentana()) != null)
                bRecibida = true;

            // A swimming character in multiple selection cannot draw. The other orders keep
            // whatever the checks above decided.
            if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
            {
                // No permitimos que nade y dispare al mismo tiempo...
                switch(pOrdenUsuario.m_Verbo)
                {
                    case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLA:
                        {
                            bRecibida = false;
                            break;
                        }
                    default:
                        {
                            // Nada...
                            break;
                        }
                }
            }
        }


        if (bRecibida == true)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLA:
                    {
                        GestionaOrdenDesenfundarPistola();
                        break;
                    }
                case TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_BICHO:
                case TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW:
                    {
                        GestionaOrdenDispararPistolaABicho(pOrdenUsuario.u.pBicho);
                        break;
                    }
                case TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_POSICION:
                case TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW:
                    {
                        GestionaOrdenDispararPistolaAPosicion(pOrdenUsuario.u.Pos);
                        break;
                    }
                case TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_DUMMY:
                    {
                        GestionaOrdenDispararPistolaADummy(pOrdenUsuario.u.pDummy);
                        break;
                    }
                case TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION:
                    {
                        GestionaOrdenApuntarADireccion(pOrdenUsuario.u.Pos);
                        break;
                    }
                case TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARMA:
                    {
                        GestionaOrdenEnfundarArma();
                        break;
                    }
                default:
                    {
                        bEntendido = false;
                        break;
                    }
            }
        }

        // Only an unknown verb returns false. An order refused by the multiple-selection checks
        // still reports as understood.
        return bEntendido;
	}


	/// <summary>
	/// No activation step is needed. The state machine runs from construction, and any order moves
	/// it out of INACTIVA.
	/// </summary>
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Tratamos la orden usuario, pero no nos hace falta activar porque siempre estamos activos (desde la construcción)...
		RecibeOrdenUsuario(pOrdenUsuario);
	}


	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		// Targets are cleared on every path, so no deactivation can leave a pending shot.
		ReseteaValoresDisparo();

		// Acabo de activarme a causa de un 'apuntar' y me mandan activar 'apostarme' no enfundamos la pistola porque acabo de desenfundarla.
		if (m_pComporUsuario.GetIdAUProximaActivacion() == IdAU.Val.ID_AU_APOSTARSE)
		{
			if (m_uEstado == TEstado.ENFUNDANDO)
			{
				m_pComporUsuario.QuitaSecuencia();
				m_pComporUsuario.GDisparoQuitaArma();
			}

			m_uEstado = TEstado.INACTIVA;
			return;
		}

        // Outside ENFUNDANDO, deactivation only starts the holster and returns. The action stays
        // active until Run_Enfundando calls back here. When a holster is already counting down in
        // ESPERANDO_ENFUNDADO, it is not restarted.
        if (m_uEstado != TEstado.ENFUNDANDO)
		{
			// With the targets cleared a facing state has nothing left to face, so it drops to
			// still aiming, as after a shot; that is the state kept if holstering is not allowed.
			if (m_uEstado == TEstado.ENCARANDO_BICHO || m_uEstado == TEstado.ENCARANDO_DUMMY || m_uEstado == TEstado.ENCARANDO_POSICION)
				m_uEstado = TEstado.QUIETO_APUNTANDO;
			if (m_uEstado != TEstado.ESPERANDO_ENFUNDADO)
				Pri_EnfundaArma();
			return;
        }
		else
		{
			// Final stage: the pistol becomes transferable again and the weapon is removed.
			Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_PISTOLA, false);

			m_pComporUsuario.GDisparoQuitaArma();
			// On automatic deactivation the current sequence is left as it is.
			if (Motivo != TMotivoDesactivacion.AUTO_ACTIV)
			{
				m_pComporUsuario.QuitaSecuencia();
				// Si estamos en un supervisor estaremos encarados en el escenario... por lo que si el 'LIMPIAR' que termina todo correctamente es lo primero que se ejecuta correctamente entonces nos salimos de la supervisor y nos encaramos correctamente a la animación en el escenario... 
				if (m_pBicho.CompruebaEstaMirandoPorVentana())
				{
					// When the character is looking through a window, it is put back onto a
					// sequence in the scene.
					m_pComporUsuario.PonSecuencia(336);
					m_pComporUsuario.PonSecuenciaDummy(336);
				}
			}

            m_pComporUsuario.ActivaIniciativaPropia(false);

			m_uEstado = TEstado.INACTIVA;
			m_bPendienteDeEnfundar = false;

            m_pComporUsuario.GDisparoQuitaArma();	// En el auto disparo hemos comprobado que cuando se acaba una fase y es paritido automaticamente desactiva esta accion (y no enfunda el arma).
		}
	}


        public override bool				CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}


	public override bool				CompruebaPuedesSerDesactivada()
	{
		// Siempre se puede activar y desactivar...
		return true;
	}


	public override void	RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);

		if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_PISTOLA) == true)
			pInfoAliado.FlagsLleva.SetFlagNum(6);

		// The general flags report active, drawing and holstering separately; DESENFUNDANDO and
		// ENFUNDANDO set both their own flag and the active one.
		if (m_uEstado != TEstado.INACTIVA)
			pInfoAliado.FlagsGenerales.Set(131072);

		if (m_uEstado == TEstado.DESENFUNDANDO)
			pInfoAliado.FlagsGenerales.Set(32768);

		if (m_uEstado == TEstado.ENFUNDANDO)
			pInfoAliado.FlagsGenerales.Set(65536);
	}

	public override bool	CompruebaPermitesTeletransporte()
	{
		return true;
	}


	public override IdAU.Val	GetId()
	{
		return IdAU.Val.ID_AU_DISPARAR_ARMA;
	}


	public override int			Serialise(ISavRW pRW)
	{
		// When loading, start from the cleared state so that fields not covered by the read keep
		// no leftovers from the current session.
		if(pRW.IsReading())
			BorraVars();	// Si está permitido... quitamos lo que haya.
            
		base.Serialise(pRW);
	
		if(IsOk())
		{
			// The state is stored as a single byte, so TEstado must stay under 256 values, and
			// reordering or inserting values changes how existing saved games are read back.
			m_uEstado = (TEstado)pRW.savType((byte)(int)m_uEstado);
			m_bPendienteDeEnfundar = pRW.savType(m_bPendienteDeEnfundar);
			m_iNumTicksAntesEnfundado = pRW.savType(m_iNumTicksAntesEnfundado);

			// Targets are saved as object pointers through the save system, while the position is
			// saved by value.
			m_pBichoADisparar = pRW.savPtr(m_pBichoADisparar);
			m_pDummyADisparar = pRW.savPtr(m_pDummyADisparar);
			m_PosADisparar.Serialise(pRW);
		}

		return 0;
	}
	
	
	// No podemos hacerlo en el constructor porque no siempre se construye todo de nuevo en el load (p.e. cuando empezamos una fase del todo nueva)...
	private void BorraVars()
	{
		m_uEstado = TEstado.INACTIVA;
		m_bPendienteDeEnfundar = false;
		ReseteaValoresDisparo();
	}
	
	
	private void LiberaVars()
	{
	}


    private void GestionaOrdenDesenfundarPistola()
    {
        ReseteaValoresDisparo();
        // Without a pistol in the inventory, the draw order does nothing, with no sound and no
        // deactivation.
        if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_PISTOLA))
        {
            m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_PISTOLA);
            m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_PISTOLA);
            if (m_pComporUsuario.GDisparoDesenfunda() == 0)
            {
                // While drawn, the pistol is marked not transferable because it is in use. The
                // ENFUNDANDO deactivation branch clears this mark again.
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_PISTOLA, true);
                m_uEstado = TEstado.DESENFUNDANDO;
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                m_pBicho.ActivaIniciativaPropia(true);
            }
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                // A failed draw goes straight to deactivation. Since the state is not ENFUNDANDO,
                // that first starts a holster.
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
    }


    // NOTA: Antes de llamar a esta función se debe haber comprobado que el bicho se puede recibir con un 'CUsableRecogible::RecibeOrdenUsar()' de forma que el comportamiento para saber si es bueno o no recibir la orden usar sea igual para todos...
    private void GestionaOrdenDispararPistolaABicho(CBicho pBicho)
	{
        // Primero limpiamos...
        ReseteaValoresDisparo();

		if (Pri_CompruebaPuedeDisparar())
		{
			m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_PISTOLA);

			// Movida... la estructura de llamada es la siguiente:
			// - Gestiona orden desenfundar --> comprueba si está ya desenfundada, si lo está --> gestiona disparo pasando el bicho correcto, si no está desenfundada --> intenta desenfundar, si lo consigue --> cambia de estado a DESENFUNDANDO, si no lo consigue desactiva la acción y lanza la negación.
			ReseteaValoresDisparo();
			m_pBichoADisparar = pBicho;

			TAngulo uAngulo = new TAngulo();
			uAngulo.SetGrados(MARGEN_ANGULO);

            // The weapon is not drawn and no draw is in progress. The facing state is set before
            // the draw starts, so the turn and the draw run together, and Run_EncarandoBicho fires
            // once the angle is within MARGEN_ANGULO. If the draw call returns non-zero, the
            // action is deactivated instead.
            if (m_pComporUsuario.GDisparoArmaDesenfundada() == false && m_uEstado != TEstado.DESENFUNDANDO)
			{
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_PISTOLA, true);

				m_uEstado = TEstado.ENCARANDO_BICHO;
				// While the character looks through a window transfer, no turn is requested; the
				// facing state then waits on the angle check alone.
				if (m_pBicho.GetTransferPorElQueMiro() == null && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), uAngulo) == false)
					m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
				if (m_pComporUsuario.GDisparoDesenfunda() != 0)
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else
			{
				// Already drawn, or still drawing. If the character is outside the 5-degree
				// margin, it only turns here and the shot is left to Run_EncarandoBicho. Otherwise
				// it shoots at once.
				if (m_pBicho.GetTransferPorElQueMiro() == null && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pBicho.GetDescPos_INSTANCE(), uAngulo) == false)
				{
					// No estamos encarados con la posición que nos han indicado...
					m_pComporUsuario.EncaraHaciaPosicion(pBicho.GetpDescPos());
					m_uEstado = TEstado.ENCARANDO_BICHO;
				}
				else
				{
					// Estamos encarados, y ya está desenfundado, así que, ¡A CURRAR!...
					if (m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar) == 0)
					{
						m_uEstado = TEstado.DISPARANDO_BICHO;
						m_pBicho.ActivaIniciativaPropia(true);
					}
					else
					{
						// A refused shot leaves the pistol out and aimed, with the targets cleared
						// and the refusal sound played.
						m_uEstado = TEstado.QUIETO_APUNTANDO;
						PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
						ReseteaValoresDisparo();
					}
				}
			}
		}
		else
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
	}


    // NOTA: Antes de llamar a esta función se debe haber comprobado QUE LA POSICIÓN ES BUENA con un 'CGestorAU::CompruebaPosicionSectorValida()'... y hay que meterle la posición. No está implementado el parámeetro a NULL.
    private void GestionaOrdenDispararPistolaAPosicion(TDescriptorPosicion Pos)
	{
        // Primero limpiamos...
        ReseteaValoresDisparo();

		if (Pri_CompruebaPuedeDisparar())
		{
			m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_PISTOLA);

			// Movida... la estructura de llamada es la siguiente:
			// - Gestiona orden desenfundar --> comprueba si está ya desenfundada, si lo está --> gestiona disparo pasando el bicho correcto, si no está desenfundada --> intenta desenfundar, si lo consigue --> cambia de estado a DESENFUNDANDO, si no lo consigue desactiva la acción y lanza la negación.
			ReseteaValoresDisparo();
			m_PosADisparar.CopyFrom(Pos);

			TAngulo uAngulo = new TAngulo();
			uAngulo.SetGrados(MARGEN_ANGULO);

            if (m_pComporUsuario.GDisparoArmaDesenfundada() == false && m_uEstado != TEstado.DESENFUNDANDO)
			{
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_PISTOLA, true);

                m_uEstado = TEstado.ENCARANDO_POSICION;
				if (m_pBicho.GetTransferPorElQueMiro() == null && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, uAngulo) == false)
					m_pComporUsuario.EncaraHaciaPosicion(Pos);
				if (m_pComporUsuario.GDisparoDesenfunda() != 0)
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else
			{
				if (m_pBicho.GetTransferPorElQueMiro() == null && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, Pos, uAngulo) == false)
				{
					// No estamos encarados con la posición que nos han indicado...
					m_pComporUsuario.EncaraHaciaPosicion(Pos);
					m_uEstado = TEstado.ENCARANDO_POSICION;
				}
				else
				{
					// Estamos encarados, y ya está desenfundado, así que, ¡A CURRAR!...
					if (m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar) == 0)
					{
						m_uEstado = TEstado.DISPARANDO_POSICION;
						m_pBicho.ActivaIniciativaPropia(true);
					}
					else
					{
						m_uEstado = TEstado.QUIETO_APUNTANDO;
						PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
						ReseteaValoresDisparo();
					}
				}
			}
		}
		else
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
	}


    private void  GestionaOrdenDispararPistolaADummy(CDummy pDummy)
	{
        // Primero limpiamos...
        ReseteaValoresDisparo();

		if (Pri_CompruebaPuedeDisparar())
		{
			m_pComporUsuario.GDisparoSetArma(TTipoArma.ARMA_PISTOLA);

			// Movida... la estructura de llamada es la siguiente:
			// - Gestiona orden desenfundar --> comprueba si está ya desenfundada, si lo está --> gestiona disparo pasando el bicho correcto, si no está desenfundada --> intenta desenfundar, si lo consigue --> cambia de estado a DESENFUNDANDO, si no lo consigue desactiva la acción y lanza la negación.
			ReseteaValoresDisparo();
			m_pDummyADisparar = pDummy;

			TAngulo uAngulo = new TAngulo();
			uAngulo.SetGrados(MARGEN_ANGULO);

            if (m_pComporUsuario.GDisparoArmaDesenfundada() == false && m_uEstado != TEstado.DESENFUNDANDO)
			{
                Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_PISTOLA, true);

				m_uEstado = TEstado.ENCARANDO_DUMMY;
				if (m_pBicho.GetTransferPorElQueMiro() == null && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), uAngulo) == false)
					m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
				if (m_pComporUsuario.GDisparoDesenfunda() != 0)
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else
			{
				if (m_pBicho.GetTransferPorElQueMiro() == null && Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, pDummy.GetDescPos(), uAngulo) == false)
				{
					// No estamos encarados con la posición que nos han indicado...
					m_pComporUsuario.EncaraHaciaPosicion(pDummy.GetDescPos());
					m_uEstado = TEstado.ENCARANDO_DUMMY;
				}
				else
				{
					// Estamos encarados, y ya está desenfundado, así que, ¡A CURRAR!...
					if (m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar) == 0)
					{
						m_uEstado = TEstado.DISPARANDO_DUMMY;
						m_pBicho.ActivaIniciativaPropia(true);
					}
					else
					{
						m_uEstado = TEstado.QUIETO_APUNTANDO;
						PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
						ReseteaValoresDisparo();
					}
				}
			}
		}
		else
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
	}


    // NOTA: Antes de llamar a esta función se debe haber comprobado QUE LA POSICIÓN ES BUENA con un 'CGestorAU::CompruebaPosicionSectorValida()'... y hay que meterle la posición. No está implementado el parámeetro a NULL.
    private void GestionaOrdenApuntarADireccion(TDescriptorPosicion Pos)
	{
        if (Pri_CompruebaPuedeDisparar())
        {
            // Aiming is accepted only while drawing, idle-aiming or already aiming. It is ignored
            // during facing, shooting or holstering.
            switch(m_uEstado)
            {
                case TEstado.DESENFUNDANDO:
                case TEstado.QUIETO_APUNTANDO:
                case TEstado.APUNTANDO_A_POSICION:
                    {
                        // A direction with no sector is ignored, and the state is kept.
                        if (Pos.pSector != null)
                        {
                            ReseteaValoresDisparo();
                            m_pComporUsuario.EncaraHaciaPosicion(Pos);
                            m_uEstado = TEstado.APUNTANDO_A_POSICION;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
	}


    private void GestionaOrdenEnfundarArma()
	{
        // A second holster order while already holstering is ignored.
        if (Pri_CompruebaPuedeDisparar() && m_uEstado != TEstado.ENFUNDANDO)
		{
			ReseteaValoresDisparo();
			// A holster order that arrives mid-draw cannot cut the animation short. It is
			// remembered and carried out when the draw ends, or when the current shot ends.
			if (m_uEstado == TEstado.DESENFUNDANDO)
				m_bPendienteDeEnfundar = true;
			else
				Pri_EnfundaArma();
		}
	}


	private void Run_EncarandoBicho()
	{
		TAngulo uMargenAngulo = new TAngulo();
		uMargenAngulo.SetGrados(MARGEN_ANGULO);

        if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pBichoADisparar.GetDescPos_INSTANCE(), uMargenAngulo))
            DisparaBicho();
	}


	private void Run_EncarandoDummy()
	{
		TAngulo uMargenAngulo = new TAngulo();
		uMargenAngulo.SetGrados(MARGEN_ANGULO);

        if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_pDummyADisparar.GetDescPos(), uMargenAngulo))
            DisparaDummy();
	}


	private void Run_EncarandoPosicion()
	{
		TAngulo uMargenAngulo = new TAngulo();
		uMargenAngulo.SetGrados(MARGEN_ANGULO);
		
        if (Misc.CompruebaEstaEncaradoAPosicion(m_pBicho, m_PosADisparar, uMargenAngulo))
            DisparaPosicion();
	}


	private void Run_DisparandoBicho()
	{
		// While the firing manager reports 1 the shot counts as in progress; any other value ends
		// it and returns to still aiming.
		if (m_pComporUsuario.GDisparoGetEstado() != 1)
		{
			ReseteaValoresDisparo();
			m_uEstado = TEstado.QUIETO_APUNTANDO;
			
			if (m_bPendienteDeEnfundar)
				Pri_EnfundaArma();
		}
	}


	private void Run_DisparandoDummy()
	{
		if (m_pComporUsuario.GDisparoGetEstado() != 1)
		{
			ReseteaValoresDisparo();
			m_uEstado = TEstado.QUIETO_APUNTANDO;
			
			if (m_bPendienteDeEnfundar)
				Pri_EnfundaArma();
        }
	}


	private void Run_DisparandoPosicion()
	{
		if (m_pComporUsuario.GDisparoGetEstado() != 1)
        {
			ReseteaValoresDisparo();
			m_uEstado = TEstado.QUIETO_APUNTANDO;
			if (m_bPendienteDeEnfundar)
				Pri_EnfundaArma();
        }
	}


	private void Run_Desenfundando()
	{
		// The draw is treated as finished only when the firing manager reports 3. A pending
		// holster wins over any stored target. After that the target order is creature, then
		// marker, then position, and with no target the character stays still, aiming.
		if (m_pComporUsuario.GDisparoGetEstado() == 3)
		{
			if (m_bPendienteDeEnfundar)
				Pri_EnfundaArma();
			else if(m_pBichoADisparar != null)
				GestionaOrdenDispararPistolaABicho(m_pBichoADisparar);
			else if (m_pDummyADisparar != null)
				GestionaOrdenDispararPistolaADummy(m_pDummyADisparar);
			else if (m_PosADisparar.pSector != null)
			{
				TDescriptorPosicion PosPendiente = new TDescriptorPosicion();
				PosPendiente.CopyFrom(m_PosADisparar);
				GestionaOrdenDispararPistolaAPosicion(PosPendiente);
			}
            else
                m_uEstado = TEstado.QUIETO_APUNTANDO;
        }
	}


	private void Run_Enfundando()
	{
		// When the holster animation stops reporting 1, the completion sound plays and the action
		// deactivates. That deactivation reaches the ENFUNDANDO branch of IniciaDesactivacion.
		if (m_pComporUsuario.GDisparoGetEstado() != 1)
		{
			PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
	}


	private void Run_ApuntandoAPosicion()
	{
		// Aiming lasts as long as the turn movement is executing; when it stops, the character
		// aims still.
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
			m_uEstado = TEstado.QUIETO_APUNTANDO;
	}
	

	private void Run_EsperandoEnfundado()
	{
		// Pri_EnfundaArma resets the counter to 0, so the state moves to ENFUNDANDO on the fourth
		// Run tick after the holster starts (0→1→2→3, then switch).
		if (m_iNumTicksAntesEnfundado == 3)
			m_uEstado = TEstado.ENFUNDANDO;
		else
			m_iNumTicksAntesEnfundado++;
	}


	private void DisparaBicho()
	{
		if (Pri_CompruebaPuedeDisparar())
		{
			m_uEstado = TEstado.DISPARANDO_BICHO;
			m_pBicho.ActivaIniciativaPropia(true);
			m_pComporUsuario.GDisparoDisparaABicho(m_pBichoADisparar);
			// The target references are dropped straight after the shot, in case the shot destroys
			// the target. The DISPARANDO states therefore poll only the manager and need no
			// target.
			ReseteaValoresDisparo();	// Si lo destruye, fuera todas las referencias...
		}
	}


	private void DisparaDummy()
	{
		if (Pri_CompruebaPuedeDisparar())
		{
			m_uEstado = TEstado.DISPARANDO_DUMMY;
			m_pComporUsuario.GDisparoDisparaADummy(m_pDummyADisparar);
			ReseteaValoresDisparo();	// Si lo destruye, fuera todas las referencias...
		}
	}


	private void DisparaPosicion()
	{
		if (Pri_CompruebaPuedeDisparar())
		{
			m_uEstado = TEstado.DISPARANDO_POSICION;
			m_pComporUsuario.GDisparoDisparaAPosicion(m_PosADisparar);
			ReseteaValoresDisparo();	// Si lo destruye, fuera todas las referencias...
		}
	}


	private bool				Pri_CompruebaPuedeDisparar()
	{
		// Si mete el bicho en el inventario transferible y le dispara no funciona...
		bool					bPuedo = false;
		
		// Shooting is allowed only when the character is not inside a vehicle interior, is walking
		// or crouching, and its own container holds a pistol. A pistol held in the transferable
		// inventory does not count.
		if (m_pBicho.GetBichoHabitaculoEnElQueEsta() == null)
		{
			// No estoy en un escenario principal...
			bool				bSePuede = false;
			
			// NOTA: Si estamos en uno de estos estados es que estamos desenfundando o el movimiento se ha cancelado por otro motivo...
			CBicho.TEstadoFisico	uEstadoFisico = m_pBicho.GetEstadoFisico();
			if (uEstadoFisico == CBicho.TEstadoFisico.FST_ANDANDO || uEstadoFisico == CBicho.TEstadoFisico.FST_AGACHADO)
				bSePuede = true;
			
			if (bSePuede)
			{
				// No nos pueden llegar ordenes con el inventario transferible...
				CContenedor pContenedor = m_pBicho.GetContenedor();
                // Without a container the answer is always false.
                if (pContenedor != null)
				{
					if (pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_PISTOLA) == true)
                        bPuedo = true;
				}
			}
		}

		return bPuedo;
	}


	private void 				Pri_EnfundaArma()
	{
		m_pComporUsuario.ActivaIniciativaPropia(false);
		// Own initiative is switched off even when holstering is not allowed. In that case the
		// state and the pending flag stay unchanged.
		if (Pri_CompruebaPuedeDisparar())
		{
			m_pComporUsuario.GDisparoEnfunda();
			m_bPendienteDeEnfundar = false;
			m_iNumTicksAntesEnfundado = 0;
			m_uEstado = TEstado.ESPERANDO_ENFUNDADO;
		}
	}
	

	private void			ReseteaValoresDisparo()
	{
		m_pBichoADisparar = null;
        m_pDummyADisparar = null;
        
		// An empty position target is marked by a null sector, which Run_Desenfundando checks. The
		// zero vector alone is not the test.
		m_PosADisparar.Posicion = TVector3.Zero;
		m_PosADisparar.pSector = null;
	}
}
