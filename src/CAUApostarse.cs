/// <summary>
/// Esta acción de usuario regula lo que ocurre cuando el energúmeno se apuesta.
/// 
/// Estados de la acción
/// --------------------
/// STE_ENCARANDO_A_PUNTO: la secuencia del común encarándose a punto.
/// STE_AGACHANDOSE_LEVANTANDOSE: la secuencia del común agachándose o levantándose.
/// STE_DISPARANDO: se está disparando a los enemigos que se ven.
/// STE_ENFUNDANDO: se está ejecutando la secuencia de enfundado.
/// STE_DESENFUNDANDO: se está ejecutando la secuencia de desenfundado.
/// STE_CAMBIANDO_DE_ARMA: se está cambiando de arma.
/// STE_ESPERANDO_AQUE_ENFUNDES: el arma es necesario enfundarla y es esperar a que el
///		energúmeno ejecute esa orden para que esta acción de usuario de por finalizada.
/// STE_INACTIVA: no es un estado propiamente dicho. Es porque el usuario ya no teine campo visual activo.
/// </summary>
public class CAUApostarse : CAcUsuario
{
	/// <summary>
	/// Estados del común.
	/// </summary>
	private enum State
	{
		ST_ENCARANDO_A_PUNTO,// 0
		ST_AGACHANDO_LEVANTANDO,// 1
		ST_DISPARANDO,// 2
		ST_ENFUNDANDO,// 3
		ST_DESENFUNDANDO,// 4
		ST_CAMBIANDO_DE_ARMA,// 5
		ST_ESPERANDO_PARA_ENFUNDAR,// 6
		ST_INACTIVA,// 7
		ST_ENFUNDANDO_PARA_AGACHARSE_LEVANTARSE,	// 8
		ST_AGACHANDO_LEVANTANDO_DESDE_APOSTADO,// 9
	}
	
	private const float ANGULOMARGEN = 4f;

	private uint m_uEstado;										// Estado en el que está el usuario.

	private TDescriptorPosicion m_PosEnergumenoAPorElQueVoy = new TDescriptorPosicion();
	private CBicho m_pBichoAPorElQueVoy;		// Puntero al bicho por el que voy si vigilando por en lugar por el buscando está mirando un bicho.
	private CDummy m_pDummyAPorElQueVoy;		// Igual, pero de un dummy.
	private CBicho m_pAnimalAtacante;			// Animal que te está atacando justo antes de activarte.
	private CBicho m_pArmaEnUso;				// Arma con la que se dispara. Esto es porque para el control de si un arma es transferible es necesario ponerle poner un flag de que se está usando.
	
	private CVigilador m_pVigilador;				// Motor de acción que va a controlar la vista en este caso.

	private TAngulo m_AnguloOriginal;			// Ángulo aproximado original para volverlo a tener al acabar.

	private bool m_bEncaraDespuesDeDesenfundar;		// true cuando se tiene que encarar a la posición una vez desenfundada.
	private TDescriptorPosicion m_DescPosEncaramiento = new TDescriptorPosicion();		// Posición a encarar según indique la orden de usuario.

	public CAUApostarse()
	{
		BorraVars();
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			BorraVars();
		}
	}

	public override int Init(CMsb pMsb)
	{
		int iResultado = base.Init(pMsb);
		if (iResultado == 0)
		{
			iResultado = 1;
			m_pVigilador = new CVigilador();
			if (m_pVigilador != null)
			{
				CMsb pVigilador = pMsb.FindKey("VIGILADOR");
				iResultado = m_pVigilador.Init(pVigilador);
			}
		}
		return iResultado;
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		int iResultado = base.Attach(pBicho, pComporUsuario);
		if (iResultado == 0 && m_pVigilador.Attach(pBicho) == 0)
		{
			iResultado = m_pVigilador.LigaGestorMovimiento(m_pComporUsuario.GetGestorMovimiento());
		}

		// Es necesario el chequeo de si estamos ya apostados.
		if (iResultado == 0 && m_pBicho.GetVista() != null)
		{
			m_pBicho.GetVista().DesactivaVista();
		}

		return iResultado;
	}

	public override void Detach()
	{
		m_pVigilador.DesligaGestorMovimiento();
		m_pVigilador.Detach();
		base.Detach();
	}

	public override void Run()
	{
		switch ((State)m_uEstado)
		{
			case State.ST_ENCARANDO_A_PUNTO:
				Run_EncarandoAPunto();
				break;
			case State.ST_AGACHANDO_LEVANTANDO:
				Run_AgachandoLevantando();
				break;
			case State.ST_DISPARANDO:
				Run_DisparandoATarget();
				break;
			case State.ST_ENFUNDANDO:
				Run_Enfundando();
				break;
			case State.ST_DESENFUNDANDO:
				Run_Desenfundando();
				break;
			case State.ST_CAMBIANDO_DE_ARMA:
				Run_CambiandoDeArma();
				break;
			case State.ST_ESPERANDO_PARA_ENFUNDAR:
				// Esperar a que la orden de usuario del energúmeno que ordena enfundar sea puesta en marcha.
				Run_EsperandoParaEnfundar();
				break;
			case State.ST_ENFUNDANDO_PARA_AGACHARSE_LEVANTARSE:
				// En este estado se espera a que se enfunde el arma y luego se agache/levante el energúmeno.
				Run_EnfundandoParaAgacharseLevantarse();
				break;
			case State.ST_AGACHANDO_LEVANTANDO_DESDE_APOSTADO:
				// En este estado se espera a que se enfunde luego se agache/levante el energúmeno.
				Run_AgachandoLevantandoDesdeApostado();
				break;
			case State.ST_INACTIVA:
				break;
		}
	}

	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool bResultado = true;

		// The face-after-draw flag is cleared on every order, so only an order that faces a
		// position turns it on again.
		m_bEncaraDespuesDeDesenfundar = false;
		switch (pOrdenUsuario.m_Verbo)
		{
			// Ordenes de apostar.
			// De pie.
			case TOrdenUsuario.Verbo.Val.V_SET_AP_DEPIE:
				GestionaOrdenApostarAliadoDePie(pOrdenUsuario);
				break;
			// Tumbado.
			case TOrdenUsuario.Verbo.Val.V_SET_AP_TUMBADO:
				GestionaOrdenApostarAliadoTumbado(pOrdenUsuario);
				break;
			// Si se apunta a un punto o a una dirección.
			case TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA:
				GestionaOrdenEncararPosicion(pOrdenUsuario);
				break;
			// Ejecuta la orden mirando por la ventana que tenga activada.
			case TOrdenUsuario.Verbo.Val.V_VIGILA_EN_VENTANA:
				GestionaOrdenApostarAliadoEnVentana(pOrdenUsuario);
				break;
			// Ejecuta la orden independientemente de la postura en la que esté el energúmeno.
			case TOrdenUsuario.Verbo.Val.V_VIGILA_COMO_ESTES:
				GestionaOrdenApostarTalCual(pOrdenUsuario);
				break;
			// Desapostarse.
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			case TOrdenUsuario.Verbo.Val.V_DESAPOSTATE:
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				break;
			default:
				bResultado = false;
				break;
		}
		return bResultado;
	}

	public override bool RecibeMensaje(int iMensaje, object objParam)
	{
		bool bResultado = false;
		TMensaje iMsg = (TMensaje)iMensaje;
		switch (iMsg)
		{
			case TMensaje.MSG_TE_VOY_A_ATACAR:
				float fDist = GlobalMembers.Dist2Vector(m_pBicho.GetPos(), ((CBicho)objParam).GetPos());
				// Dist2Vector is compared against 90000 and, going by its name, returns a squared
				// distance, so an attacker is kept only when it is nearer than 300 units. Of
				// several warnings, the nearest one wins.
				if (fDist < 90000)
				{
					if (m_pAnimalAtacante == null || fDist < GlobalMembers.Dist2Vector(m_pBicho.GetPos(), m_pAnimalAtacante.GetPos()))
					{
						m_pAnimalAtacante = (CBicho)objParam;
					}
				}
				bResultado = true;
				break;
			default:
				break;
		}
		// Attack warnings are always reported as handled here, yet the base class still sees every
		// message, because the result is combined with its answer after the switch.
		return bResultado || base.RecibeMensaje(iMensaje, objParam);
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		// Dejamos a esta acción que gestione a esta orden usuario como si estuviera activa del todo.
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		bool bProximaAUEsApostarseArma = false;

		// Calculamos si esta acción será seguida de un apostarse arma (disparar). En tal caso,
		// no interesa desenfundar el arma ni  poner a false el flag de que este bicho está
		// apostado para el resto de clases.
		switch (m_pComporUsuario.GetIdAUProximaActivacion())
		{
			case IdAU.Val.ID_AU_DISPARAR_ARMA:
				if (m_pComporUsuario.GDisparoGetArma() == TTipoArma.ARMA_PISTOLA)
				{
					bProximaAUEsApostarseArma = true;
				}
				break;
			case IdAU.Val.ID_AU_BAZOOKA:
				if (m_pComporUsuario.GDisparoGetArma() == TTipoArma.ARMA_BAZOOKA)
				{
					bProximaAUEsApostarseArma = true;
				}
				break;
			case IdAU.Val.ID_AU_DISPARAR_ARPON:
				if (m_pComporUsuario.GDisparoGetArma() == TTipoArma.ARMA_ARPON)
				{
					bProximaAUEsApostarseArma = true;
				}
				break;
			case IdAU.Val.ID_AU_DISPARARMETRALLETA:
				if (m_pComporUsuario.GDisparoGetArma() == TTipoArma.ARMA_METRALLETA)
				{
					bProximaAUEsApostarseArma = true;
				}
				break;
			case IdAU.Val.ID_AU_DISPARAR_RIFLE:
				if (m_pComporUsuario.GDisparoGetArma() == TTipoArma.ARMA_RIFLE)
				{
					bProximaAUEsApostarseArma = true;
				}
				break;
			case IdAU.Val.ID_AU_DISPARARRIFLECORTO:
				if (m_pComporUsuario.GDisparoGetArma() == TTipoArma.ARMA_RIFLECORTO)
				{
					bProximaAUEsApostarseArma = true;
				}
				break;
			case IdAU.Val.ID_AU_DISPARAR_TIRACHINAS:
				if (m_pComporUsuario.GDisparoGetArma() == TTipoArma.ARMA_TIRACHINAS)
				{
					bProximaAUEsApostarseArma = true;
				}
				break;
			default:
				break;
		}

		if (bProximaAUEsApostarseArma)
		{
			m_uEstado = (uint)State.ST_INACTIVA;
			m_pBicho.QuitaFlagApostado();
			m_pBichoAPorElQueVoy = null;
			m_pDummyAPorElQueVoy = null;
			if (m_pBicho.GetVista() != null)
			{
				m_pBicho.GetVista().DesactivaVista();
			}
		}
		else
		{
			// An urgent deactivation skips the holster animation. It drops the weapon and the
			// sequence immediately.
			if (Motivo == TMotivoDesactivacion.DESACTIVACION_URGENTE)
			{
				// Si la desactivación es urgente tenemos que cancelarlo todo.
				m_pComporUsuario.GDisparoQuitaArma();
				m_pComporUsuario.QuitaSecuencia();
				m_uEstado = (uint)State.ST_INACTIVA;
				if (m_pArmaEnUso != null)
				{
					m_pArmaEnUso.SetNoTransferiblePorUso(false);
					m_pArmaEnUso = null;
				}
				m_pBicho.QuitaFlagApostado();
			}
			else
			{
				// A normal deactivation holsters first when a weapon is drawn, and Run_Enfundando
				// calls this method again once the holster finishes. Because the state is then
				// ST_ENFUNDANDO, that second call takes the final cleanup branch and does not
				// start another holster.
				if (m_uEstado != (uint)State.ST_ENFUNDANDO)
				{
					if (m_pComporUsuario.GDisparoArmaDesenfundada() && m_pComporUsuario.GDisparoEnfunda() == 0)
					{
						m_uEstado = (uint)State.ST_ENFUNDANDO;
					}
					else if (m_pComporUsuario.GDisparoGetEstado() == CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA)
					{
						// Estamos disparando, allí se gestionará la baja de esta acción y no es necesario acción porque la orden no
						// se ha dado aún.
						m_uEstado = (uint)State.ST_ESPERANDO_PARA_ENFUNDAR;
					}
					else
					{
						if (m_pArmaEnUso != null)
						{
							m_pArmaEnUso.SetNoTransferiblePorUso(false);
							m_pArmaEnUso = null;
						}
						// Se quita el arma y se elimina la secuencia de apostarse que pueda haber.
						m_pComporUsuario.GDisparoQuitaArma();
						// The current sequence is kept while looking out of a window, so the
						// character is not pulled out of the window animation.
						if (!m_pBicho.CompruebaEstaMirandoPorVentana())
						{
							m_pComporUsuario.QuitaSecuencia();
						}
						m_uEstado = (uint)State.ST_INACTIVA;
						m_pBicho.QuitaFlagApostado();
					}
				}
				else
				{
					if (m_pArmaEnUso != null)
					{
						m_pArmaEnUso.SetNoTransferiblePorUso(false);
						m_pArmaEnUso = null;
					}
					m_pComporUsuario.GDisparoQuitaArma();
					if (!m_pBicho.CompruebaEstaMirandoPorVentana())
					{
						m_pComporUsuario.QuitaSecuencia();
					}
					m_uEstado = (uint)State.ST_INACTIVA;
					m_pBicho.QuitaFlagApostado();
				}
			}
			if (m_pBicho.GetVista() != null)
			{
				m_pBicho.GetVista().DesactivaVista();
			}
			m_pComporUsuario.ActivaIniciativaPropia(false);
			m_pBicho.SetApartable(true);
			m_pBichoAPorElQueVoy = null;
			m_pDummyAPorElQueVoy = null;
			m_bEncaraDespuesDeDesenfundar = false;
		}
	}

	public override bool CompruebaEstasActiva()
	{
		return m_uEstado != (uint)State.ST_INACTIVA;
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		return true;
	}

	public override IdAU.Val GetId() { return IdAU.Val.ID_AU_APOSTARSE; }

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		// Con una cosa especial, la de que estamos actuando.
		base.RellenaInfoAliado(pInfoAliado);
		if (m_uEstado != (uint)State.ST_INACTIVA)
		{
			// While active, the general flag 1073741824 (bit 30) is set. The "can" flag 16384 is
			// always set, whether active or not.
			pInfoAliado.FlagsGenerales.Set(1073741824u);
		}
		pInfoAliado.FlagsPuedo.Set(16384u);
	}

	public override void PostCarga()
	{
		m_pVigilador.LigaGestorMovimiento(m_pComporUsuario.GetGestorMovimiento());
		// After loading, the view watch flags are not saved with this action, so they are set
		// again. This uses the non-bazooka set even when the bazooka is in hand.
		if (m_pBicho.GetVista() != null)
		{
			CBitArray flags = m_pBicho.GetVista().GetFlagsAQuienVeo();
			flags.Set(0);
			flags.Set(3);
			flags.Set(4);
			flags.Set(28);
			flags.Set(39);
		}
	}

	public override void PostInit()
	{
		if (m_pBicho.GetVista() != null)
		{
			CBitArray flags = m_pBicho.GetVista().GetFlagsAQuienVeo();
			flags.Set(0);
			flags.Set(3);
			flags.Set(4);
			flags.Set(28);
			flags.Set(39);
		}
	}

	public int MiSav(ISavRW _pRW)
	{
		_pRW.savSerialiseInstance(ref m_pVigilador);

		return 0;
	}

	public override int Serialise(ISavRW pRW)
	{
		if (pRW.IsReading())
		{
			// Before reading, fields are reset so nothing left over from before leaks into the
			// loaded state. m_pVigilador is also cleared, and this assumes that
			// savSerialiseInstance in MiSav rebuilds it.
			BorraVars();
		}
		base.Serialise(pRW);
		if (IsOk())
		{
			// The read and write order must match exactly between saving and loading.
			m_uEstado = pRW.savType(m_uEstado);
			m_pBichoAPorElQueVoy = pRW.savPtr(m_pBichoAPorElQueVoy);
			m_pDummyAPorElQueVoy = pRW.savPtr(m_pDummyAPorElQueVoy);
			m_pAnimalAtacante = pRW.savPtr(m_pAnimalAtacante);
			m_pArmaEnUso = pRW.savPtr(m_pArmaEnUso);
			m_PosEnergumenoAPorElQueVoy.Serialise(pRW);
			m_DescPosEncaramiento.Serialise(pRW);
			m_bEncaraDespuesDeDesenfundar = pRW.savType(m_bEncaraDespuesDeDesenfundar);
			m_AnguloOriginal = pRW.savType(m_AnguloOriginal);

			MiSav(pRW);
		}
		return 0;
	}

	// --------------------------------
	// Métodos de gestión de la acción.
	// --------------------------------

	private void RunEventos()
	{
		if (m_pComporUsuario.GDisparoGetArma() == TTipoArma.ARMA_BAZOOKA)
		{
			BuscaVehiculosEnemigos();
		}
		else
		{
			BuscaSoldadosEnemigos();
		}
	}

	private void Run_EncarandoAPunto()
	{
		// Any movement state other than executing counts as finished, and the facing reached
		// becomes the return angle.
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			m_AnguloOriginal.CopyFrom(m_pBicho.GetAngulo());
			m_uEstado = (uint)State.ST_DISPARANDO;
		}
	}

	private void Run_AgachandoLevantando()
	{
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			if (!m_pComporUsuario.GDisparoArmaDesenfundada())
			{
				m_pComporUsuario.GDisparoDesenfunda();
			}
			m_uEstado = (uint)State.ST_DISPARANDO;
		}
	}

	private void Run_DisparandoATarget()
	{
		m_pVigilador.Run(1);		// Refrescamos la lista de vigilados.
		RunEventos();

		// Out of ammunition means holster first. The change of weapon happens in
		// ST_CAMBIANDO_DE_ARMA once the weapon is actually holstered.
		if (!m_pComporUsuario.GDisparoQuedanBalas())	// No le queda munición.
		{
			// A nonzero return means the holster was not accepted this frame, so the check runs
			// again on the next frame.
			if (m_pComporUsuario.GDisparoEnfunda() == 0)
			{
				m_uEstado = (uint)State.ST_CAMBIANDO_DE_ARMA;
			}
		}
		else
		{
			if (m_pBichoAPorElQueVoy != null)
			{
				// Podemos apuntar.
				// Averiguamos los datos del siguiente punto al que hay que encarar.
				m_pVigilador.FijaVistaEnPunto(m_pBichoAPorElQueVoy.GetpDescPos(), 73u);

				// Está agachado o levantado, siempre que no se está disparando se dispara.
				if (m_pComporUsuario.GDisparoGetEstado() != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA && m_pComporUsuario.GDisparoArmaDesenfundada())
				{
					m_pComporUsuario.GDisparoDisparaABicho(m_pBichoAPorElQueVoy);
				}
			}
			else if (m_pDummyAPorElQueVoy != null)
			{
				// Podemos apuntar.
				// Averiguamos los datos del siguiente punto al que hay que encarar.
				m_pVigilador.FijaVistaEnPunto(m_pDummyAPorElQueVoy.GetDescPos(), 73u);

				// Está agachado o levantado, siempre que no se está disparando se dispara.
				if (m_pComporUsuario.GDisparoGetEstado() != CComporUsuario_Disparo.TDisparo_Estado.DISPARO_SECUENCIA && m_pComporUsuario.GDisparoArmaDesenfundada())
				{
					m_pComporUsuario.GDisparoDisparaADummy(m_pDummyAPorElQueVoy);
				}
			}
			else
			{
				TAngulo anguloActual = m_pBicho.GetAngulo();
				anguloActual = anguloActual.GetDistancia(m_AnguloOriginal);
				// With no target, the character turns back toward the angle saved when the stance
				// began. The 4 degree margin keeps it from turning again over small drifts.
				if (anguloActual.EsMayorQue(TAngulo.MakeAnguloGrados(ANGULOMARGEN)))
				{
					m_pComporUsuario.GiraSobreMundo(m_AnguloOriginal);
				}
			}
		}
	}

	// El usuario tenía algún arma desenfundada. Así que primero se nos enfunda.
	private void Run_Enfundando()
	{
		if (!m_pComporUsuario.GDisparoArmaDesenfundada())
		{
			if (m_pBicho.CompruebaEstaMirandoPorVentana())
			{
				// While watching through a window, sequence 336 is put back on both the character
				// and its dummy before deactivating.
				m_pComporUsuario.PonSecuencia(336u);
				m_pComporUsuario.PonSecuenciaDummy(336u);
			}
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	/// <summary>
	/// Se ha ordenado cambiar de arma. Pone el arma, la desenfunda y pasa al estado normal.
	/// </summary>
	private void Run_CambiandoDeArma()
	{
		if (!m_pComporUsuario.GDisparoArmaDesenfundada())
		{
			// A nonzero return means there is no other weapon to change to, so the stance ends.
			// Otherwise the new weapon is drawn and firing resumes.
			if (m_pComporUsuario.GDisparoCambiaArma() != 0)
			{
				// Se ha acabado con el cambio de arma. Si estábamos mirando por una ventana lo reenganchamos.
				if (m_pBicho.CompruebaEstaMirandoPorVentana())
				{
					m_pComporUsuario.PonSecuencia(336u);
					m_pComporUsuario.PonSecuenciaDummy(336u);
				}
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else
			{
				m_pComporUsuario.GDisparoDesenfunda();
				m_uEstado = (uint)State.ST_DISPARANDO;
			}
		}
	}

	/// <summary>
	/// Se ha terminado la secuencia de apostar así que ahora el usuario tiene que estar enfundado.
	/// Este método espera a que se le comunique de que se enfunde y lo indica.
	/// </summary>
	private void Run_EsperandoParaEnfundar()
	{
		// Esperar a que la orden de usuario del energúmeno que ordena enfundar sea puesta en marcha.
		if (m_pComporUsuario.GDisparoEnfunda() == 0)
		{
			m_uEstado = (uint)State.ST_ENFUNDANDO;
		}
	}

	private void Run_Desenfundando()
	{
		if (m_pComporUsuario.GDisparoArmaDesenfundada())
		{
			if (m_bEncaraDespuesDeDesenfundar)
			{
				m_pVigilador.SetCabezaLibre();
				// The return angle is taken from the horizontal vector toward the point to face,
				// so once facing is done, "no target" turns the character back to that point
				// rather than to its old heading.
				m_AnguloOriginal.SetFromVector(m_DescPosEncaramiento.Posicion.x - m_pBicho.GetPos().x, m_DescPosEncaramiento.Posicion.y - m_pBicho.GetPos().y);
				m_pComporUsuario.EncaraHaciaPosicion(m_DescPosEncaramiento);
				m_uEstado = (uint)State.ST_ENCARANDO_A_PUNTO;
			}
			else
			{
				m_uEstado = (uint)State.ST_DISPARANDO;
			}
		}
	}

	private void Run_EnfundandoParaAgacharseLevantarse()
	{
		if (!m_pComporUsuario.GDisparoArmaDesenfundada())
		{
			// This toggles posture. Any posture other than standing goes to standing, and standing
			// goes to crouching.
			if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
			{
				// Tenemos que ponernos de pie.
				m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
			}
			else
			{
				// Ponemos al bicho agachado.
				m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
			}
			m_uEstado = (uint)State.ST_AGACHANDO_LEVANTANDO_DESDE_APOSTADO;
		}
	}

	private void Run_AgachandoLevantandoDesdeApostado()
	{
		if (m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			// Aquí se vuelve a sacar el arma y asunto concluido.
			if (PriPonArma())
			{
				if (!m_pComporUsuario.GDisparoArmaDesenfundada())
				{
					m_pComporUsuario.GDisparoDesenfunda();
				}
				m_uEstado = (uint)State.ST_DISPARANDO;
			}
			else
			{
				// Imposible poner el arma luego pasamos a desactivar la AU.
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	// --------------------
	// rutinas de gestión.
	// --------------------

	private void GestionaOrdenApostarAliadoDePie(TOrdenUsuario pOrdenUsuario)
	{
		m_pVigilador.SetCabezaLibre();
		m_AnguloOriginal.CopyFrom(m_pBicho.GetAngulo());
		m_pBicho.SetApartable(false);
		if (PriPonArma())
		{
			if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
			{
				m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
				m_uEstado = (uint)State.ST_AGACHANDO_LEVANTANDO;
			}
			else
			{
				if (m_uEstado == (uint)State.ST_ENFUNDANDO || !m_pComporUsuario.GDisparoArmaDesenfundada())
				{
					m_pComporUsuario.GDisparoDesenfunda();
					m_uEstado = (uint)State.ST_DESENFUNDANDO;
				}
				else
				{
					m_uEstado = (uint)State.ST_DISPARANDO;
				}
			}
		}
		else
		{
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void GestionaOrdenApostarAliadoTumbado(TOrdenUsuario pOrdenUsuario)
	{
		m_pVigilador.SetCabezaLibre();
		m_AnguloOriginal.CopyFrom(m_pBicho.GetAngulo());
		m_pBicho.SetApartable(false);
		if (PriPonArma())
		{
			if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO)
			{
				// Crouching with the weapon drawn while firing first holsters, then changes
				// posture in ST_ENFUNDANDO_PARA_AGACHARSE_LEVANTARSE, and then draws again.
				if (m_uEstado == (uint)State.ST_DISPARANDO && m_pComporUsuario.GDisparoArmaDesenfundada())
				{
					m_pComporUsuario.GDisparoEnfunda();
					m_uEstado = (uint)State.ST_ENFUNDANDO_PARA_AGACHARSE_LEVANTARSE;
				}
				else
				{
					m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
					m_uEstado = (uint)State.ST_AGACHANDO_LEVANTANDO;
				}
			}
			else
			{
				if (!m_pComporUsuario.GDisparoArmaDesenfundada())
				{
					m_pComporUsuario.GDisparoDesenfunda();
				}
				m_uEstado = (uint)State.ST_DISPARANDO;
			}
		}
		else
		{
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void GestionaOrdenEncararPosicion(TOrdenUsuario pOrdenUsuario)
	{
		if (m_uEstado == (uint)State.ST_INACTIVA)
		{
			PriPonArma();
		}

		// A holstered weapon has to be drawn before facing the point. The point is stored, and
		// Run_Desenfundando faces it after drawing. This must run after
		// GestionaOrdenApostarTalCual, which RecibeOrdenUsuario clears.
		if (m_uEstado == (uint)State.ST_ENFUNDANDO || !m_pComporUsuario.GDisparoArmaDesenfundada())
		{
			GestionaOrdenApostarTalCual(pOrdenUsuario);
			m_bEncaraDespuesDeDesenfundar = true;
			m_DescPosEncaramiento.CopyFrom(pOrdenUsuario.u.Pos);
		}
		else
		{
			m_pVigilador.SetCabezaLibre();
			m_AnguloOriginal.SetFromVector(pOrdenUsuario.u.Pos.Posicion.x - m_pBicho.GetPos().x, pOrdenUsuario.u.Pos.Posicion.y - m_pBicho.GetPos().y);
			m_pComporUsuario.EncaraHaciaPosicion(pOrdenUsuario.u.Pos);
			m_uEstado = (uint)State.ST_ENCARANDO_A_PUNTO;
		}
	}

	private void GestionaOrdenApostarAliadoEnVentana(TOrdenUsuario pOrdenUsuario)
	{
		m_pVigilador.SetCabezaLibre();
		m_AnguloOriginal.CopyFrom(m_pBicho.GetAngulo());
		m_pBicho.SetApartable(false);
		if (PriPonArma())
		{
			if (!m_pComporUsuario.GDisparoArmaDesenfundada())
			{
				m_pComporUsuario.GDisparoDesenfunda();
			}
			m_uEstado = (uint)State.ST_DISPARANDO;
		}
		else
		{
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void GestionaOrdenApostarTalCual(TOrdenUsuario pOrdenUsuario)
	{
		m_pVigilador.SetCabezaLibre();
		m_AnguloOriginal.CopyFrom(m_pBicho.GetAngulo());
		m_pBicho.SetApartable(false);
		// When general ally flag 256 is set, the window stance takes priority over the current
		// posture. A posture that is neither standing nor crouched leaves the order without
		// effect.
		if (m_pBicho.GetInfoAliado().FlagsGenerales.IsSet(256u))
		{
			GestionaOrdenApostarAliadoEnVentana(pOrdenUsuario);
		}
		else if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
		{
			GestionaOrdenApostarAliadoDePie(pOrdenUsuario);
		}
		else if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO)
		{
			GestionaOrdenApostarAliadoTumbado(pOrdenUsuario);
		}
	}

	// Genera las ordenes necesarias a nivel del motor de secuaciones para representar las animaciones
	// de sacar el arma y ponerla en modo fuego, todo ello según la orden usuario que se haya recibido.
	// Devuelve false si no se puede pasar a la postura que se la ha indicado por la razón que sea
	// entonces tendríamos que ejecutar alguna efecto que lo indicara.
	private bool PriPonArma()
	{
		bool bResultado = true;
		bool bPuedoSacarArma = false;

		switch (m_pBicho.GetEstadoFisico())
		{
			case CBicho.TEstadoFisico.FST_ANDANDO:
			case CBicho.TEstadoFisico.FST_AGACHADO:
			case CBicho.TEstadoFisico.FST_TUMBADO:
				bPuedoSacarArma = true;
				break;
			default:
				bResultado = false;
				break;
		}

		if (bPuedoSacarArma)
		{
			// PriPonArma fails only when both the last weapon and a weapon change fail. A zero
			// from either call is taken as success.
			if (m_pComporUsuario.GDisparoPonUltimaArma() != 0 && m_pComporUsuario.GDisparoCambiaArma() != 0)
			{
				bResultado = false;
			}
			// Es importante que esto vaya después de cambiar el arma ya que tenemos que ajustar flags en el sistema de
			// detección de bichos que nos pueden ver. El de la pistola y el del bazooka.
			if (bResultado && m_pComporUsuario.GDisparoGetArma() == TTipoArma.ARMA_BAZOOKA)
			{
				if (m_pBicho.GetVista() != null)
				{
					CBitArray flags = m_pBicho.GetVista().GetFlagsAQuienVeo();
					flags.ClearAll();
					flags.Set(16);
				}
			}
			else
			{
				if (m_pBicho.GetVista() != null)
				{
					CBitArray flags = m_pBicho.GetVista().GetFlagsAQuienVeo();
					flags.ClearAll();
					flags.Set(0);
					flags.Set(3);
					flags.Set(4);
					flags.Set(28);
					flags.Set(39);
				}
			}
			// Si podemos poner el arma activamos el campo visual, el motor de disparo en modo aposta y ponemos la secuencia adecuada.
			if (bResultado)
			{
				ActivaVista();
				// Ahora también tenemos que este arma no es transferible porque se está usando. Si se recupera por la función
				// de que no esté apostado se debe de realizar un Transfiere allí.
				m_pArmaEnUso = m_pBicho.GetContenedor().GetArmaConMunicionIlimitada(m_pComporUsuario.GDisparoGetArma(), null);
				if (m_pArmaEnUso == null)
				{
					m_pArmaEnUso = m_pBicho.GetContenedor().GetArmaConMunicionLimitada(m_pComporUsuario.GDisparoGetArma(), null);
				}
				m_pArmaEnUso.SetNoTransferiblePorUso(true);
			}
		}
		return bResultado;
	}

	private void BuscaSoldadosEnemigos()
	{
		CDynamicSet<TBichoViendose> ConjuntoVistosPeligrosos = m_pVigilador.GetConjuntoBichosViendose();
		CDynamicSet<TDummyViendose> ConjuntoDummysVistos = m_pVigilador.GetConjuntoDummysViendose();
		float fDistAnteriorBicho = 0;
		// Targets are cleared at the start of every scan. When nothing is visible this frame, the
		// firing state turns back toward m_AnguloOriginal instead of aiming at a stale target.
		m_pBichoAPorElQueVoy = null;
		m_pDummyAPorElQueVoy = null;
		m_PosEnergumenoAPorElQueVoy.Posicion = TVector3.Zero;
		m_PosEnergumenoAPorElQueVoy.pSector = null;

		for (int j = 0; j < ConjuntoVistosPeligrosos.Cuenta(); ++j)
		{
			TBichoViendose pElemento = ConjuntoVistosPeligrosos.GetpElem(j);
			CBicho pBicho = pElemento.pBicho;
			TDescriptorPosicion DescPosAux = new TDescriptorPosicion(pElemento.DescPos);

			float fDistNueva = GlobalMembers.Dist2Vector(m_pBicho.GetPos(), DescPosAux.Posicion);

			// Los sanos amordazados no te ven.
			if (!pBicho.EstaAmordazado() && !pBicho.EstaAtontado() && !pBicho.EstaMuerto())
			{
				if (m_pBichoAPorElQueVoy == null || fDistNueva < fDistAnteriorBicho)
				{
					m_pBichoAPorElQueVoy = pBicho;
					fDistAnteriorBicho = fDistNueva;
					m_PosEnergumenoAPorElQueVoy.CopyFrom(DescPosAux);
				}
			}
		}

		for (int j = 0; j < ConjuntoDummysVistos.Cuenta(); ++j)
		{
			TDummyViendose pElemento = ConjuntoDummysVistos.GetpElem(j);
			CDummy pDummy = pElemento.pDummy;
			TDescriptorPosicion DescPosAux = new TDescriptorPosicion(pElemento.DescPos);

			float fDistNueva = GlobalMembers.Dist2Vector(m_pBicho.GetPos(), DescPosAux.Posicion);

			if (!pDummy.GetBicho().EstaAmordazado() && !pDummy.GetBicho().EstaAtontado())
			{
				// This comparison shares fDistAnteriorBicho with the soldier loop, so a dummy only
				// replaces the best soldier's distance when it is nearer. Both a soldier and a
				// dummy can still end up chosen, and the firing code then prefers the soldier.
				if (m_pDummyAPorElQueVoy == null || fDistNueva < fDistAnteriorBicho)
				{
					m_pDummyAPorElQueVoy = pDummy;
					fDistAnteriorBicho = fDistNueva;
					m_PosEnergumenoAPorElQueVoy.CopyFrom(DescPosAux);
				}
			}
		}
		if (m_pAnimalAtacante != null)
		{
			// The attacker outranks the seen targets only when nothing else was chosen or when it
			// is nearer. fDistAnteriorBicho holds the distance of the last target picked, and the
			// dummy loop may have overwritten it.
			if ((m_pBichoAPorElQueVoy == null && m_pDummyAPorElQueVoy == null) || GlobalMembers.Dist2Vector(m_pBicho.GetPos(), m_pAnimalAtacante.GetPos()) < fDistAnteriorBicho)
			{
				m_pBichoAPorElQueVoy = m_pAnimalAtacante;
				m_PosEnergumenoAPorElQueVoy.CopyFrom(m_pAnimalAtacante.GetDescPos_INSTANCE());
			}
		}
		// The attacker is forgotten on every pass. It only counts as a target for the single scan
		// after its warning, and a fresh MSG_TE_VOY_A_ATACAR must arrive for it to count again.
		m_pAnimalAtacante = null;
	}

	private void BuscaVehiculosEnemigos()
	{
		CDynamicSet<TBichoViendose> ConjuntoVistosPeligrosos = m_pVigilador.GetConjuntoBichosViendose();
		CDynamicSet<TDummyViendose> ConjuntoDummysVistos = m_pVigilador.GetConjuntoDummysViendose();
		float fDistAnteriorBicho = 0;
		m_pBichoAPorElQueVoy = null;
		m_pDummyAPorElQueVoy = null;

		// Más adelante, meter vehículo que puedan dañar al energúmeno. Coches o helicópteros por ejemplo.
		// Lo primero es comprobar si nos está rodeando una fuerza hostil.
		for (int j = 0; j < ConjuntoVistosPeligrosos.Cuenta(); ++j)
		{
			TBichoViendose pElemento = ConjuntoVistosPeligrosos.GetpElem(j);
			CBicho pBicho = pElemento.pBicho;
			TDescriptorPosicion DescPosAux = new TDescriptorPosicion(pElemento.DescPos);

			float fDistNueva = GlobalMembers.Dist2Vector(m_pBicho.GetPos(), DescPosAux.Posicion);
			if (m_pBichoAPorElQueVoy == null || fDistNueva < fDistAnteriorBicho)
			{
				m_pBichoAPorElQueVoy = pBicho;
				fDistAnteriorBicho = fDistNueva;
				m_PosEnergumenoAPorElQueVoy.CopyFrom(DescPosAux);
			}
		}
	}

	private void ActivaVista()
	{
		// Primero si tenemos una vista que usar se la activamos (ya está lista con Init de en Attach)
		if (m_pBicho.GetVista() != null)
		{
			m_pBicho.GetVista().ActivaVista();
			// Ahora tenemos que actualizar al sistema de chivatos porque es el momento en que el campo visual queda montado del todo.
			Globals.g_pMundo.ActivaChivato(m_pBicho);

			// Enganchamos el motor de Disparo en modo aposta.
			m_pComporUsuario.GDisparoAposta();
		}

		// Ponemos iniciativa propia
		m_pComporUsuario.ActivaIniciativaPropia(true);

		// Por último metemos el flag de que el bicho ha empezado a apostarse
		m_pBicho.PonFlagApostado();
	}

	// -------------------
	// Funciones privadas.
	// -------------------

	private void BorraVars()
	{
		m_pBichoAPorElQueVoy = null;
		// This resets the action to inactive with no targets. The constructor, End and reading a
		// save all rely on it.
		m_pDummyAPorElQueVoy = null;
		m_pVigilador = null;
		m_pAnimalAtacante = null;
		m_uEstado = (uint)State.ST_INACTIVA;
		m_PosEnergumenoAPorElQueVoy.Posicion = TVector3.Zero;
		m_PosEnergumenoAPorElQueVoy.pSector = null;
		m_AnguloOriginal.SetZero();
		m_pArmaEnUso = null;
		m_bEncaraDespuesDeDesenfundar = false;
		m_DescPosEncaramiento.DP_NULL();
	}

	private void LiberaVars()
	{
		m_pVigilador = null;
	}

}
