/// <summary>
/// Keeps the people boarding and leaving one vehicle in step with it: their position, visibility,
/// tilt and animation. Init reads the vehicle type from configuration. Attach or a LigaCon/Assign
/// method then links the vehicle body, its state manager and any of five animation managers, and
/// Run is called each tick. GestionPasajeroEntrando and GestionPasajeroSaliendo either finish a
/// boarding or exit at once or queue it. A queued entry counts down its animation's length in Run,
/// following the vehicle until the count reaches zero. Serialise stores the type, vehicle pointer,
/// both queues and flags, but not the manager links, so those must be set again after loading.
/// </summary>
public class CGestorPasajerosVehiculo : ISavRWSerialise
{
	/// <summary>
	/// Offset, in the vehicle's local frame, of the splash point for a ZODIAC exit.
	/// GestionEspecialSaliendo_Zodiak uses these same two values as literals.
	/// </summary>
	private const float POS_REL_CHAPUZON_X = -23f;

	private const float POS_REL_CHAPUZON_Y = -50f;

	/// <summary>
	/// Set by Init once a configuration object is supplied, and cleared by End. Init sets it even
	/// when Init_Especifico then reports failure.
	/// </summary>
	private bool m_bOk;

	/// <summary>
	/// Chosen by Init from the TIPO key. It decides seat offsets, engine shutdown, the driving
	/// animation and the ZODIAC splash handling.
	/// </summary>
	private TTipoVehiculo m_enmTipoVehiculo;

	/// <summary>
	/// The vehicle body itself. Its habitaculo holds the seats, and its position, angle, sector and
	/// scenario are copied to passengers who are entering or leaving.
	/// </summary>
	private CBicho m_pBicho;

	/// <summary>
	/// Each animation manager below is optional. Every notification checks it for null, so any mix
	/// of them may be linked.
	/// </summary>
	private CGestorAnimVehiculo m_pGestorAnimVehiculo;

	private CGestorAnimTanque m_pGestorAnimTanque;

	private CGestorAnimPatrullera m_pGestorAnimPatrullera;

	private CGestorAnimBarcaza m_pGestorAnimBarcaza;

	private CGestorAnimCanionEstatico m_pGestorAnimCanionEstatico;

	/// <summary>
	/// Only Init and BorraVars clear it. Detach leaves it set, and
	/// GestionPasajeroSaliendo_SiNoEntrando uses it without a null check.
	/// </summary>
	private CGestorEstadosVehiculo m_pGestorEstadosVehiculo;

	/// <summary>
	/// When true, seated passengers are placed at the vehicle origin instead of their seat's
	/// vec3PosDentro. WILLIS and KUBEL still overwrite the offset afterwards in
	/// PonPosLocalPasajero.
	/// </summary>
	private bool m_bPasajerosEnElCentro;

	/// <summary>
	/// False until the first Run. Until then every boarding takes the instant path, so passengers
	/// placed during loading skip their entry animation.
	/// </summary>
	private bool m_bPrimerRunHecho;

	/// <summary>
	/// Boardings still playing their entry sequence. Each entry is removed when its tick count
	/// reaches zero or the boarding is cancelled.
	/// </summary>
	private CLinkedListPtr<TPasajeroEntrando> m_ListaPasajerosEntrando = new CLinkedListPtr<TPasajeroEntrando>();

	/// <summary>
	/// Exits still playing their exit sequence. Run_Saliendo removes each entry once its count
	/// reaches zero.
	/// </summary>
	private CLinkedListPtr<TPasajeroSaliendo> m_ListaPasajerosSaliendo = new CLinkedListPtr<TPasajeroSaliendo>();

	/// <summary>
	/// Member iterators reused by Run_Entrando, Run_Saliendo and LiberaVars. Each pass resets them
	/// with Set and closes them with End.
	/// </summary>
	private CLinkedListPtrIterator<TPasajeroEntrando> m_TPasajeroEntrando_Iter = new CLinkedListPtrIterator<TPasajeroEntrando>();

	private CLinkedListPtrIterator<TPasajeroSaliendo> m_TPasajeroSaliendo_Iter = new CLinkedListPtrIterator<TPasajeroSaliendo>();

	/// <summary>
	/// Static, so every instance shares it. Each ZODIAC exit that starts an exit sequence
	/// overwrites it with that sequence's CHAPUZON frame, and any exit in progress then compares
	/// its tick count against the new value.
	/// </summary>
	private static uint s_uMarcaTiempoChapuzon;

	/// <summary>
	/// Static and shared in the same way. It holds the FUERAANI frame of the last ZODIAC exit
	/// sequence that was started.
	/// </summary>
	private static uint s_uMarcaTiempoFueraAnim;

	public CGestorPasajerosVehiculo()
	{
		this.m_bOk = false;
	}

	/// <summary>
	/// Returns 0 on success and 1 on failure. A null configuration leaves the object not ok and
	/// returns 1.
	/// </summary>
	public int Init(CMsb pMsb)
	{
		// End runs before BorraVars so that a second Init releases the old queues before the links
		// and flags are cleared.
		this.End();
		this.BorraVars();
		int result = 1;
		if (pMsb != null)
		{
			// An unknown TIPO matches none of the branches. BorraVars does not reset the type, so
			// it keeps its previous value, or the enum default on a new object, and
			// Init_Especifico judges that value.
			string pszTipo = pMsb.FindKeyedStr("TIPO", "xxx");
			if (global::Base.strcmp(pszTipo, "WILLIS") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_WILLIS;
			}
			else if (global::Base.strcmp(pszTipo, "KUBEL") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_KUBEL;
			}
			else if (global::Base.strcmp(pszTipo, "SCOUT") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_SCOUT;
			}
			else if (global::Base.strcmp(pszTipo, "TANQUE") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_TANQUE;
			}
			else if (global::Base.strcmp(pszTipo, "CAMION") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_CAMION;
			}
			else if (global::Base.strcmp(pszTipo, "ZODIAC") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_ZODIAC;
			}
			else if (global::Base.strcmp(pszTipo, "LANCHA_MOTORA") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_LANCHA_MOTORA;
			}
			else if (global::Base.strcmp(pszTipo, "CANION_ESTATICO") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_CANION_ESTATICO;
			}
			else if (global::Base.strcmp(pszTipo, "PATRULLERA") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_PATRULLERA;
			}
			else if (global::Base.strcmp(pszTipo, "BARCAZA") == 0)
			{
				this.m_enmTipoVehiculo = TTipoVehiculo.TV_BARCAZA;
			}
			this.m_bPasajerosEnElCentro = pMsb.FindKeyedBool("PASAJEROS_EN_EL_CENTRO", false);
			this.m_bOk = true;
			// m_bOk is already true here, so IsOk reports true even when Init_Especifico returns
			// 1.
			result = this.Init_Especifico();
		}
		// The splash sound used by ZODIAC exits is loaded only after a successful Init.
		if (result == 0)
		{
			PrimSonidos.PreloadSonido(global::Base.STR2FLI('Z', 'A', 'M', 'B'));
		}
		return result;
	}

	/// <summary>
	/// Does nothing unless the object is ok. Calling it twice, or before Init, is harmless.
	/// </summary>
	public void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	/// <summary>
	/// Links the vehicle body and state manager but no animation manager. On any failed check it
	/// returns 1 and leaves the current links untouched.
	/// </summary>
	public int Attach(CBicho pBicho, CGestorEstadosVehiculo pGestorEstados)
	{
		int result = 1;
		// The habitaculo check matters because the run and exit code calls GetHabitaculo() without
		// a null test.
		if (pGestorEstados != null && pBicho != null && pBicho.IsOk() && pBicho.GetHabitaculo() != null)
		{
			this.m_pBicho = pBicho;
			this.m_pGestorEstadosVehiculo = pGestorEstados;
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same checks and return code as Attach, and it also stores the general vehicle animation
	/// manager. That manager alone supplies the tilt angles copied onto passengers in Run_Entrando
	/// and Run_Saliendo.
	/// </summary>
	public int LigaConGestorAnimVehiculo(CBicho pBicho, CGestorAnimVehiculo pAnimadorVehiculo, CGestorEstadosVehiculo pGestorEstados)
	{
		int result = 1;
		if (pGestorEstados != null && pBicho != null && pBicho.IsOk() && pBicho.GetHabitaculo() != null)
		{
			this.m_pBicho = pBicho;
			this.m_pGestorAnimVehiculo = pAnimadorVehiculo;
			this.m_pGestorEstadosVehiculo = pGestorEstados;
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Like Attach, and it also stores the tank animation manager. GestionPasajeroSaliendo tells
	/// this manager about every exit.
	/// </summary>
	public int LigaConGestorAnimTanque(CBicho pBicho, CGestorAnimTanque pAnimadorTanque, CGestorEstadosVehiculo pGestorEstados)
	{
		int result = 1;
		if (pGestorEstados != null && pBicho != null && pBicho.IsOk() && pBicho.GetHabitaculo() != null)
		{
			this.m_pBicho = pBicho;
			this.m_pGestorAnimTanque = pAnimadorTanque;
			this.m_pGestorEstadosVehiculo = pGestorEstados;
			result = 0;
		}
		return result;
	}

	public int LigaConGestorAnimPatrullera(CBicho pBicho, CGestorAnimPatrullera pAnimadorPatrullera, CGestorEstadosVehiculo pGestorEstados)
	{
		int result = 1;
		if (pGestorEstados != null && pBicho != null && pBicho.IsOk() && pBicho.GetHabitaculo() != null)
		{
			this.m_pBicho = pBicho;
			this.m_pGestorAnimPatrullera = pAnimadorPatrullera;
			this.m_pGestorEstadosVehiculo = pGestorEstados;
			result = 0;
		}
		return result;
	}

	public int LigaConGestorAnimBarcaza(CBicho pBicho, CGestorAnimBarcaza pAnimadorBarcaza, CGestorEstadosVehiculo pGestorEstados)
	{
		int result = 1;
		if (pGestorEstados != null && pBicho != null && pBicho.IsOk() && pBicho.GetHabitaculo() != null)
		{
			this.m_pBicho = pBicho;
			this.m_pGestorAnimBarcaza = pAnimadorBarcaza;
			this.m_pGestorEstadosVehiculo = pGestorEstados;
			result = 0;
		}
		return result;
	}

	public int LigaConGestorAnimCanionEstatico(CBicho pBicho, CGestorAnimCanionEstatico pAnimadorCanionEstatico, CGestorEstadosVehiculo pGestorEstados)
	{
		int result = 1;
		if (pGestorEstados != null && pBicho != null && pBicho.IsOk() && pBicho.GetHabitaculo() != null)
		{
			this.m_pBicho = pBicho;
			this.m_pGestorAnimCanionEstatico = pAnimadorCanionEstatico;
			this.m_pGestorEstadosVehiculo = pGestorEstados;
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Clears the body and animation links but keeps the state manager. Run and the passenger
	/// handlers call methods on m_pBicho, so they must not run again until a new Attach or LigaCon
	/// call.
	/// </summary>
	public void Detach()
	{
		this.m_pBicho = null;
		this.m_pGestorAnimVehiculo = null;
		this.m_pGestorAnimTanque = null;
		this.m_pGestorAnimPatrullera = null;
		this.m_pGestorAnimBarcaza = null;
		this.m_pGestorAnimCanionEstatico = null;
	}

	/// <summary>
	/// Processes the entering queue before the exiting queue within one tick. Each queue is skipped
	/// when empty.
	/// </summary>
	public void Run()
	{
		this.m_bPrimerRunHecho = true;
		if (this.HayPasajerosEntrando())
		{
			this.Run_Entrando();
		}
		if (this.HayPasajerosSaliendo())
		{
			this.Run_Saliendo();
		}
	}

	/// <summary>
	/// Accepted only when the passenger is not already entering and has a seat assigned. Otherwise
	/// it returns 1 and nothing changes.
	/// </summary>
	public int GestionPasajeroEntrando(TMsgPasajeroAEntrar pPasajeroAEntrar, bool bPostCarga = false)
	{
		int result = 1;
		if (pPasajeroAEntrar != null && !pPasajeroAEntrar.pPasajero.bEntrando)
		{
			pPasajeroAEntrar.pPasajero.bEntrando = false;
			if (pPasajeroAEntrar.pPasajero.pAsiento != null)
			{
				// An animated boarding needs both a completed first Run and a request for
				// animation. Otherwise the passenger is seated at once, and bPostCarga is passed
				// on to the passenger's own end-of-boarding notice.
				if (this.m_bPrimerRunHecho && pPasajeroAEntrar.bUsarAnimacion)
				{
					result = this.GestionPasajeroEntrando_ConAnim(pPasajeroAEntrar);
				}
				else
				{
					result = this.GestionPasajeroEntrando_SinAnim(pPasajeroAEntrar, bPostCarga);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// pPasajeroSalido must not be null, because its fields are read before either branch runs. A
	/// passenger still boarding has that boarding cancelled. Any other passenger is set down.
	/// </summary>
	public int GestionPasajeroSaliendo(TInfoPasajeroRecienSalido pPasajeroSalido)
	{
		int result;
		if (!pPasajeroSalido.bEstabaEntrando)
		{
			result = this.GestionPasajeroSaliendo_SiNoEntrando(pPasajeroSalido);
		}
		else
		{
			result = this.GestionPasajeroSaliendo_SiEntrando(pPasajeroSalido);
		}
		// These visual resets and the tank notice run whatever result the chosen branch gives.
		pPasajeroSalido.pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
		pPasajeroSalido.pBicho.Anim_QuitaFijarVisualDinamico_Ref();
		if (this.m_pGestorAnimTanque != null)
		{
			this.m_pGestorAnimTanque.AvisaPasajeroSaliendo(pPasajeroSalido);
		}
		return result;
	}

	/// <summary>
	/// True only when both queues are empty.
	/// </summary>
	public bool Quieto()
	{
		return !this.HayPasajerosEntrando() && !this.HayPasajerosSaliendo();
	}

	public bool HayPasajerosEntrando()
	{
		return this.m_ListaPasajerosEntrando.Cuenta() != 0u;
	}

	public bool HayPasajerosSaliendo()
	{
		return this.m_ListaPasajerosSaliendo.Cuenta() != 0u;
	}

	public bool HayPasajerosEntrandoOSaliendo()
	{
		return this.HayPasajerosEntrando() || this.HayPasajerosSaliendo();
	}

	public int MiSav(ISavRW _pRW)
	{
		return 0;
	}

	/// <summary>
	/// Read and write go through the same sequence, so the field order here is the file format. Any
	/// change to it must apply to both directions.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// On read the links and flags are cleared first. The animation and state managers are
			// not part of the save and stay null until they are assigned again.
			this.BorraVars();
		}
		this.m_bOk = _pRW.savType(this.m_bOk);
		// The remaining fields are stored only for an object that was ok. Otherwise reading leaves
		// the cleared values.
		if (this.m_bOk)
		{
			this.m_enmTipoVehiculo = (TTipoVehiculo)_pRW.savType((byte)this.m_enmTipoVehiculo);
			this.m_pBicho = _pRW.savPtr(this.m_pBicho);
			_pRW.SavSerialiseList<TPasajeroEntrando>(this.m_ListaPasajerosEntrando);
			_pRW.SavSerialiseList<TPasajeroSaliendo>(this.m_ListaPasajerosSaliendo);
			this.m_bPasajerosEnElCentro = _pRW.savType(this.m_bPasajerosEnElCentro);
			this.m_bPrimerRunHecho = _pRW.savType(this.m_bPrimerRunHecho);
			this.MiSav(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// Resets links and flags only. The queues and the vehicle type are untouched.
	/// </summary>
	private void BorraVars()
	{
		this.m_pBicho = null;
		this.m_pGestorAnimVehiculo = null;
		this.m_pGestorAnimTanque = null;
		this.m_pGestorAnimPatrullera = null;
		this.m_pGestorAnimBarcaza = null;
		this.m_pGestorAnimCanionEstatico = null;
		this.m_pGestorEstadosVehiculo = null;
		this.m_bPasajerosEnElCentro = false;
		this.m_bPrimerRunHecho = false;
	}

	/// <summary>
	/// Walks each queue to its end and then ends both the iterator and the list, leaving both
	/// queues empty.
	/// </summary>
	private void LiberaVars()
	{
		this.m_TPasajeroEntrando_Iter.Set(this.m_ListaPasajerosEntrando, true);
		while (!this.m_TPasajeroEntrando_Iter.IsAtEnd)
		{
			TPasajeroEntrando tPasajeroEntrando = (TPasajeroEntrando)this.m_TPasajeroEntrando_Iter;
			this.m_TPasajeroEntrando_Iter++;
		}
		this.m_TPasajeroEntrando_Iter.End();
		this.m_ListaPasajerosEntrando.End();
		this.m_TPasajeroSaliendo_Iter.Set(this.m_ListaPasajerosSaliendo, true);
		while (!this.m_TPasajeroSaliendo_Iter.IsAtEnd)
		{
			TPasajeroSaliendo tPasajeroSaliendo = (TPasajeroSaliendo)this.m_TPasajeroSaliendo_Iter;
			this.m_TPasajeroSaliendo_Iter++;
		}
		this.m_TPasajeroSaliendo_Iter.End();
		this.m_ListaPasajerosSaliendo.End();
	}

	/// <summary>
	/// True only when the passenger was driving one of the eight listed types. ZODIAC,
	/// CANION_ESTATICO and any unlisted type give false.
	/// </summary>
	private bool DeboApagarAlSalir(TInfoPasajeroRecienSalido pPasajeroSalido)
	{
		bool result = false;
		switch (this.m_enmTipoVehiculo)
		{
		case TTipoVehiculo.TV_WILLIS:
		case TTipoVehiculo.TV_KUBEL:
		case TTipoVehiculo.TV_SCOUT:
		case TTipoVehiculo.TV_CAMION:
		case TTipoVehiculo.TV_TANQUE:
		case TTipoVehiculo.TV_PATRULLERA:
		case TTipoVehiculo.TV_BARCAZA:
		case TTipoVehiculo.TV_LANCHA_MOTORA:
			if (pPasajeroSalido.bEstabaConduciendo)
			{
				result = true;
			}
			break;
		case TTipoVehiculo.TV_ZODIAC:
		case TTipoVehiculo.TV_CANION_ESTATICO:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// True only when the passenger sits in the driver's seat of one of the eight listed types. The
	/// caller then plays the habitaculo's forward-driving sequence instead of the seat's own
	/// sequence.
	/// </summary>
	private bool DeboPonerLaAnimacionDeConducir(TPasajero pPasajero)
	{
		bool result = false;
		switch (this.m_enmTipoVehiculo)
		{
		case TTipoVehiculo.TV_WILLIS:
		case TTipoVehiculo.TV_KUBEL:
		case TTipoVehiculo.TV_SCOUT:
		case TTipoVehiculo.TV_CAMION:
		case TTipoVehiculo.TV_TANQUE:
		case TTipoVehiculo.TV_PATRULLERA:
		case TTipoVehiculo.TV_BARCAZA:
		case TTipoVehiculo.TV_LANCHA_MOTORA:
			if (pPasajero.pAsiento.bUsadoPorConductor)
			{
				result = true;
			}
			break;
		case TTipoVehiculo.TV_ZODIAC:
		case TTipoVehiculo.TV_CANION_ESTATICO:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// Each entry's passenger is found through its host's habitaculo by seat index, not through a
	/// stored pointer. The seat must therefore still hold that passenger while the entry is queued.
	/// </summary>
	private void Run_Entrando()
	{
		this.m_TPasajeroEntrando_Iter.Set(this.m_ListaPasajerosEntrando, true);
		float fAnguloTransversal = 0f;
		float fAnguloLongitudinal = 0f;
		CFlags cFlags = new CFlags();
		while (!this.m_TPasajeroEntrando_Iter.IsAtEnd)
		{
			TPasajeroEntrando iterator = (TPasajeroEntrando)this.m_TPasajeroEntrando_Iter;
			CHabitaculo habitaculo = iterator.pBichoAnfitrion.GetHabitaculo();
			TAsientoHabitaculo asiento = habitaculo.GetAsiento(iterator.uAsientoPasajero);
			TPasajero pPasajero = asiento.pPasajero;
			cFlags.Set(pPasajero.pBicho.GetFlagsListas());
			cFlags.IsSet(8u);
			// The helper either removes the current entry or steps past it, so this loop has no
			// step of its own.
			this.Run_Entrando_SinEncarar(asiento, iterator, habitaculo, pPasajero, this.m_TPasajeroEntrando_Iter);
			// Copies the vehicle's tilt onto the passenger so the boarding animation leans with
			// the vehicle.
			if (this.m_pGestorAnimVehiculo != null)
			{
				this.m_pGestorAnimVehiculo.GetAngulosTransversalYLongitudinal(ref fAnguloTransversal, ref fAnguloLongitudinal);
				pPasajero.pBicho.Anim_SetInclinacionHumanoEnVehiculo(fAnguloTransversal, fAnguloLongitudinal);
			}
			// While boarding, the passenger follows the vehicle's origin and angle with no sector.
			// A change of scenario needs Teleport rather than SetPos.
			if (pPasajero.pBicho.m_nEscenario != this.m_pBicho.m_nEscenario)
			{
				pPasajero.pBicho.Teleport(this.m_pBicho.GetpPos(), this.m_pBicho.GetAngulo(), (uint)this.m_pBicho.m_nEscenario, this.m_pBicho.GetSector(), true);
				pPasajero.pBicho.SetSector(null);
			}
			else
			{
				pPasajero.pBicho.SetPos(this.m_pBicho.GetPos());
				pPasajero.pBicho.SetAngulo(this.m_pBicho.GetAngulo());
				pPasajero.pBicho.SetSector(null);
			}
		}
		this.m_TPasajeroEntrando_Iter.End();
	}

	/// <summary>
	/// Example: an exit sequence of 3 ticks follows the vehicle on ticks 1 and 2. On tick 3 it
	/// places the passenger at the stored final point and removes the entry.
	/// </summary>
	private void Run_Saliendo()
	{
		this.m_TPasajeroSaliendo_Iter.Set(this.m_ListaPasajerosSaliendo, true);
		float fAnguloTransversal = 0f;
		float fAnguloLongitudinal = 0f;
		while (!this.m_TPasajeroSaliendo_Iter.IsAtEnd)
		{
			TPasajeroSaliendo tPasajeroSaliendo = (TPasajeroSaliendo)this.m_TPasajeroSaliendo_Iter;
			// Runs before the counters change, so on the first pass the ZODIAC marks are compared
			// with a tick count of 0.
			this.GestionEspecialSaliendo(tPasajeroSaliendo);
			tPasajeroSaliendo.uNumTicksPasados += 1u;
			tPasajeroSaliendo.uNumTicksRestante -= 1u;
			if (tPasajeroSaliendo.uNumTicksRestante == 0u)
			{
				// The passenger is moved to the final point only if the vehicle has a sector and a
				// sector is found near that point. The entry is removed either way.
				if (this.m_pBicho.GetSector() != null)
				{
					TSector tSector = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.GetPos(), tPasajeroSaliendo.vec3PosFinal, this.m_pBicho.GetSector());
					if (tSector != null)
					{
						// The final height comes from the ground of the found sector, not from the
						// stored z.
						tPasajeroSaliendo.vec3PosFinal.z = tSector.GetAltura(tPasajeroSaliendo.vec3PosFinal.x, tPasajeroSaliendo.vec3PosFinal.y);
						tPasajeroSaliendo.pBicho.SetSector(tSector);
						tPasajeroSaliendo.pBicho.SetPos(tPasajeroSaliendo.vec3PosFinal);
						tPasajeroSaliendo.pBicho.SetAngulo(tPasajeroSaliendo.angAnguloFinal);
						tPasajeroSaliendo.pBicho.GetUsaHab().AvisaFinSaliendo();
						// The habitaculo frees the seat that the passenger had occupied.
						this.m_pBicho.GetHabitaculo().AvisaFinSaliendo(tPasajeroSaliendo.pBicho, tPasajeroSaliendo.uAsientoQueOcupaba);
						tPasajeroSaliendo.pBicho.Anim_SetInclinacionHumanoEnVehiculo(0f, 0f);
						tPasajeroSaliendo.pBicho.Anim_SetInclinacionHumano(0f);
						tPasajeroSaliendo.pBicho.SetPintable(true);
						// Makes the passenger visible again and disables the animation instance
						// until the next animation is set.
						tPasajeroSaliendo.pBicho.GetAbiInstance().DisableUntilNextAnim();
					}
				}
				tPasajeroSaliendo = null;
				this.m_TPasajeroSaliendo_Iter.BorraAct();
			}
			else
			{
				// Steps the iterator before using the local entry, which still refers to the
				// current passenger.
				this.m_TPasajeroSaliendo_Iter++;
				if (this.m_pGestorAnimVehiculo != null)
				{
					this.m_pGestorAnimVehiculo.GetAngulosTransversalYLongitudinal(ref fAnguloTransversal, ref fAnguloLongitudinal);
					tPasajeroSaliendo.pBicho.Anim_SetInclinacionHumanoEnVehiculo(fAnguloTransversal, fAnguloLongitudinal);
				}
				if (tPasajeroSaliendo.pBicho.m_nEscenario != this.m_pBicho.m_nEscenario)
				{
					tPasajeroSaliendo.pBicho.Teleport(this.m_pBicho.GetpPos(), this.m_pBicho.GetAngulo(), (uint)this.m_pBicho.m_nEscenario, this.m_pBicho.GetSector(), true);
					tPasajeroSaliendo.pBicho.SetSector(null);
				}
				else
				{
					tPasajeroSaliendo.pBicho.SetPos(this.m_pBicho.GetPos());
					tPasajeroSaliendo.pBicho.SetAngulo(this.m_pBicho.GetAngulo());
					tPasajeroSaliendo.pBicho.SetSector(null);
				}
			}
		}
		this.m_TPasajeroSaliendo_Iter.End();
	}

	/// <summary>
	/// Advances one tick for one boarding. On the last tick it seats the passenger and removes the
	/// entry through pIterator. If any argument is null it neither removes the entry nor moves the
	/// iterator.
	/// </summary>
	private void Run_Entrando_SinEncarar(TAsientoHabitaculo pAsiento, TPasajeroEntrando pPasajeroEntrando, CHabitaculo pHabitaculo, TPasajero pPasajero, CLinkedListPtrIterator<TPasajeroEntrando> pIterator)
	{
		if (pAsiento != null && pPasajeroEntrando != null && pHabitaculo != null && pPasajero != null && pIterator != null)
		{
			pPasajeroEntrando.uNumTicksPasados += 1u;
			pPasajeroEntrando.uNumTicksRestante -= 1u;
			// Example: a 20-tick entry sequence reaches zero on the twentieth call.
			if (pPasajeroEntrando.uNumTicksRestante == 0u)
			{
				// The habitaculo and the passenger are told first, then every linked animation
				// manager, with whether the seat is the driver's.
				this.m_pBicho.GetHabitaculo().AvisaFinEntrando(pPasajero);
				pPasajero.pBicho.GetUsaHab().AvisaFinEntrando(false);
				if (this.m_pGestorAnimVehiculo != null)
				{
					this.m_pGestorAnimVehiculo.AvisaFinEntrando(pPasajero.pAsiento.bUsadoPorConductor);
				}
				if (this.m_pGestorAnimTanque != null)
				{
					this.m_pGestorAnimTanque.AvisaFinEntrando(pPasajero.pAsiento.bUsadoPorConductor);
				}
				if (this.m_pGestorAnimPatrullera != null)
				{
					this.m_pGestorAnimPatrullera.AvisaFinEntrando(pPasajero.pAsiento.bUsadoPorConductor);
				}
				if (this.m_pGestorAnimBarcaza != null)
				{
					this.m_pGestorAnimBarcaza.AvisaFinEntrando(pPasajero.pAsiento.bUsadoPorConductor);
				}
				if (this.m_pGestorAnimCanionEstatico != null)
				{
					this.m_pGestorAnimCanionEstatico.AvisaFinEntrando(pPasajero.pAsiento.bUsadoPorConductor);
				}
				// Message 20 goes to the vehicle only for the driver's seat, a vehicle that is not
				// EsFantasma, and a passenger whose initial side value is 0.
				if (pAsiento.bUsadoPorConductor && !this.m_pBicho.EsFantasma() && pPasajero.pBicho.GetTipoBandoInicial() == 0u)
				{
					this.m_pBicho.RecibeMensaje(20, pPasajero.pBicho);
				}
				// Seats that are not pintable hide the passenger. Only pintable seats get a seated
				// animation.
				pPasajeroEntrando.pBichoHuesped.SetPintable(pAsiento.bPintable);
				bool bAnimConducir = this.DeboPonerLaAnimacionDeConducir(pPasajero);
				if (pAsiento.bPintable)
				{
					if (bAnimConducir)
					{
						pPasajero.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
					}
					else
					{
						pPasajero.pBicho.Anim_SetSecLibre(pPasajero.pAsiento.uNumSecDentro, -1f, 1f);
					}
				}
				// Cleared before PonPosLocalPasajero, so the seat offset and seat angle are used
				// instead of the zero ones used during boarding.
				pPasajero.bEntrando = false;
				this.PonPosLocalPasajero(pPasajero);
				pPasajeroEntrando = null;
				pIterator.BorraAct();
			}
			else
			{
				pIterator++;
			}
		}
	}

	/// <summary>
	/// Works out the passenger's world position and angle from a local offset and angle relative to
	/// the vehicle. A passenger still entering uses zero for both. A seated one uses the seat
	/// offset, or zero when passengers sit in the centre, and the seat's angle.
	/// </summary>
	private void PonPosLocalPasajero(TPasajero pPasajero)
	{
		TVector3 zero = TVector3.Zero;
		TVector3 vec3PosMundo = default(TVector3);
		TAngulo angUsar = default(TAngulo);
		TAngulo angAnguloMundo = default(TAngulo);
		TAngulo angAnguloVehiculo = default(TAngulo);
		if (pPasajero.bEntrando)
		{
			zero = TVector3.Zero;
		}
		else
		{
			TAsientoHabitaculo pAsiento = pPasajero.pAsiento;
			if (this.m_bPasajerosEnElCentro)
			{
				zero = TVector3.Zero;
			}
			else
			{
				zero = pAsiento.vec3PosDentro;
			}
		}
		// For WILLIS and KUBEL the seat offset is rewritten from the passenger's index on every
		// call, replacing whatever was chosen above, even while entering.
		switch (this.m_enmTipoVehiculo)
		{
		case TTipoVehiculo.TV_WILLIS:
			switch (pPasajero.nIndice)
			{
			case 0:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000018f, 0f, 15f);
				break;
			case 1:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000017f, 0f, 15f);
				break;
			case 2:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000019f, 10f, 17f);
				break;
			case 3:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000015f, -6f, 15f);
				break;
			default:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000000f, 0f, 0f);
				break;
			}
			zero = pPasajero.pAsiento.vec3PosDentro;
			break;
		case TTipoVehiculo.TV_KUBEL:
			switch (pPasajero.nIndice)
			{
			case 0:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000040f, 0f, 17f);
				break;
			case 1:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000025f, 5f, 0f);
				break;
			case 2:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000025f, -10f, -5f);
				break;
			case 3:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000025f, 0f, -5f);
				break;
			default:
				pPasajero.pAsiento.vec3PosDentro = new TVector3(1000000f, 0f, 0f);
				break;
			}
			zero = pPasajero.pAsiento.vec3PosDentro;
			break;
		}
		// A passenger who is entering keeps the vehicle's own heading. A seated one adds the
		// seat's angle inside the habitaculo.
		angAnguloVehiculo.Set((!pPasajero.bEntrando) ? pPasajero.pAsiento.angAnguloEnHabitaculo : TAngulo.c_ZeroAng);
		angUsar.CopyFrom(this.m_pBicho.GetAngulo());
		UtilVehiculos.UTV_Local2Mundo(zero, angAnguloVehiculo, this.m_pBicho.GetPos(), this.m_pBicho.GetSector(), angUsar, ref vec3PosMundo, ref angAnguloMundo);
		// With no vehicle sector the computed position is thrown away and the passenger is not
		// moved.
		if (this.m_pBicho.GetSector() != null)
		{
			// A passenger in another scenario is teleported into the vehicle's scenario using the
			// sector nearest the target point, then left with no sector.
			if (this.m_pBicho.m_nEscenario != pPasajero.pBicho.m_nEscenario)
			{
				TSector sectorPlantilla = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.GetPos(), vec3PosMundo, this.m_pBicho.GetSector());
				pPasajero.pBicho.Teleport(vec3PosMundo, angAnguloMundo, (uint)this.m_pBicho.m_nEscenario, sectorPlantilla, true);
				pPasajero.pBicho.SetSector(null);
			}
			else
			{
				pPasajero.pBicho.SetPos(vec3PosMundo);
				pPasajero.pBicho.SetAngulo(angAnguloMundo);
			}
		}
	}

	/// <summary>
	/// Has three paths. With an exit sequence that is to be used, the exit is queued for
	/// Run_Saliendo and returns 0. With a sequence that is not used, the passenger is set down at
	/// once and returns 0 only when a sector is found. With no sequence at all, both sides are told
	/// the exit is done without moving the passenger, and the result stays 1.
	/// </summary>
	private int GestionPasajeroSaliendo_SiNoEntrando(TInfoPasajeroRecienSalido pPasajeroSalido)
	{
		int result = 1;
		if (pPasajeroSalido != null)
		{
			// When the driver leaves a listed vehicle whose engine is not inactive, the movement
			// state is switched to shutting down.
			if (this.DeboApagarAlSalir(pPasajeroSalido) && this.m_pGestorEstadosVehiculo.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_INACTIVO)
			{
				this.m_pGestorEstadosVehiculo.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
			}
			if (pPasajeroSalido.bTieneSecSalir)
			{
				if (pPasajeroSalido.bHacerUsoDeSecSalir)
				{
					TPasajeroSaliendo tPasajeroSaliendo = new TPasajeroSaliendo();
					if (tPasajeroSaliendo != null)
					{
						tPasajeroSaliendo.pBicho = pPasajeroSalido.pBicho;
						tPasajeroSaliendo.uAsientoQueOcupaba = pPasajeroSalido.uAsientoQueOcupaba;
						tPasajeroSaliendo.vec3PosFinal = pPasajeroSalido.vec3PosFinSalir;
						tPasajeroSaliendo.angAnguloFinal.Set(pPasajeroSalido.angAnguloFinSalir);
						// The countdown equals the length of the exit sequence, which Run_Saliendo
						// counts down one per tick.
						tPasajeroSaliendo.uNumTicksRestante = (uint)pPasajeroSalido.pBicho.Anim_GetLongitudSecuencia((uint)pPasajeroSalido.iSecSalir);
						tPasajeroSaliendo.uNumTicksPasados = 0u;
						if (this.m_enmTipoVehiculo == TTipoVehiculo.TV_ZODIAC)
						{
							// Frame marks in the exit sequence at which
							// GestionEspecialSaliendo_Zodiak starts the splash and then hides the
							// passenger.
							CGestorPasajerosVehiculo.s_uMarcaTiempoChapuzon = pPasajeroSalido.pBicho.Anim_GetFrameMarcaTiempo((uint)pPasajeroSalido.iSecSalir, "CHAPUZON");
							CGestorPasajerosVehiculo.s_uMarcaTiempoFueraAnim = pPasajeroSalido.pBicho.Anim_GetFrameMarcaTiempo((uint)pPasajeroSalido.iSecSalir, "FUERAANI");
							pPasajeroSalido.pBicho.SetPos(this.m_pBicho.GetPos());
						}
						else
						{
							pPasajeroSalido.pBicho.SetPos(this.m_pBicho.GetPos());
						}
						pPasajeroSalido.pBicho.SetAngulo(this.m_pBicho.GetAngulo());
						pPasajeroSalido.pBicho.Anim_SetSecLibre((uint)pPasajeroSalido.iSecSalir, -1f, 1f);
						pPasajeroSalido.pBicho.Anim_SetInclinacionHumano(0f);
						pPasajeroSalido.pBicho.Anim_SetInclinacionHumanoEnVehiculo(0f, 0f);
						pPasajeroSalido.pBicho.SetPintable(true);
						// The passenger starts at the vehicle origin with the exit sequence
						// playing. The final position is applied only when the countdown ends.
						this.m_ListaPasajerosSaliendo.Inserta(tPasajeroSaliendo);
						result = 0;
					}
				}
				else if (this.m_pBicho.GetSector() != null)
				{
					TVector3 vec3PosFinSalir = pPasajeroSalido.vec3PosFinSalir;
					TSector tSector = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.GetPos(), vec3PosFinSalir, this.m_pBicho.GetSector());
					if (tSector != null)
					{
						// As in Run_Saliendo, the height of the exit point is taken from the
						// ground of the nearest sector.
						vec3PosFinSalir.z = tSector.GetAltura(vec3PosFinSalir.x, vec3PosFinSalir.y);
						pPasajeroSalido.pBicho.SetSector(tSector);
						pPasajeroSalido.pBicho.SetPos(vec3PosFinSalir);
						pPasajeroSalido.pBicho.SetAngulo(pPasajeroSalido.angAnguloFinSalir);
						pPasajeroSalido.pBicho.GetUsaHab().AvisaFinSaliendo();
						this.m_pBicho.GetHabitaculo().AvisaFinSaliendo(pPasajeroSalido.pBicho, pPasajeroSalido.uAsientoQueOcupaba);
						pPasajeroSalido.pBicho.Anim_SetInclinacionHumanoEnVehiculo(0f, 0f);
						pPasajeroSalido.pBicho.Anim_SetInclinacionHumano(0f);
						pPasajeroSalido.pBicho.SetPintable(true);
						result = 0;
					}
				}
			}
			else
			{
				pPasajeroSalido.pBicho.GetUsaHab().AvisaFinSaliendo();
				this.m_pBicho.GetHabitaculo().AvisaFinSaliendo(pPasajeroSalido.pBicho, pPasajeroSalido.uAsientoQueOcupaba);
				pPasajeroSalido.pBicho.Anim_SetInclinacionHumano(0f);
				pPasajeroSalido.pBicho.Anim_SetInclinacionHumanoEnVehiculo(0f, 0f);
				pPasajeroSalido.pBicho.SetPintable(true);
			}
		}
		return result;
	}

	/// <summary>
	/// Cancels a boarding that is still queued. The entry is found by matching its guest body with
	/// the leaving passenger. It returns 1 if no queued entry matches and 0 after removing one.
	/// </summary>
	private int GestionPasajeroSaliendo_SiEntrando(TInfoPasajeroRecienSalido pPasajeroSalido)
	{
		bool bEncontrado = false;
		CLinkedListPtrIterator<TPasajeroEntrando> cLinkedListPtrIterator = new CLinkedListPtrIterator<TPasajeroEntrando>(this.m_ListaPasajerosEntrando, true);
		while (!bEncontrado && !cLinkedListPtrIterator.IsAtEnd)
		{
			bEncontrado = (((TPasajeroEntrando)cLinkedListPtrIterator).pBichoHuesped == pPasajeroSalido.pBicho);
			if (bEncontrado)
			{
				pPasajeroSalido.pBicho.GetUsaHab().AvisaFinSaliendo();
				// The habitaculo is told the entry was cancelled, not that an exit finished.
				this.m_pBicho.GetHabitaculo().AvisaEntradaCancelada(pPasajeroSalido.pBicho, pPasajeroSalido.uAsientoQueOcupaba);
				cLinkedListPtrIterator.BorraAct();
			}
			else
			{
				cLinkedListPtrIterator++;
			}
		}
		if (!bEncontrado)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Only ZODIAC has extra work during an exit. All other listed types, and any unlisted one, do
	/// nothing.
	/// </summary>
	private void GestionEspecialSaliendo(TPasajeroSaliendo pPasajeroSaliendo)
	{
		switch (this.m_enmTipoVehiculo)
		{
		case TTipoVehiculo.TV_WILLIS:
		case TTipoVehiculo.TV_KUBEL:
		case TTipoVehiculo.TV_SCOUT:
		case TTipoVehiculo.TV_CAMION:
		case TTipoVehiculo.TV_CAMION_JAPO:
		case TTipoVehiculo.TV_CAMION_ROTO:
		case TTipoVehiculo.TV_TANQUE:
			break;
		case TTipoVehiculo.TV_ZODIAC:
			this.GestionEspecialSaliendo_Zodiak(pPasajeroSaliendo);
			break;
		case TTipoVehiculo.TV_CANION_ESTATICO:
		case TTipoVehiculo.TV_CANION_ESTATICO_LIGERO:
		case TTipoVehiculo.TV_CANION_ESTATICO_ANTIAEREO:
		case TTipoVehiculo.TV_AMETRALLADORA_ESTATICA:
		case TTipoVehiculo.TV_PATRULLERA:
		case TTipoVehiculo.TV_BARCAZA:
		case TTipoVehiculo.TV_LANCHA_MOTORA:
			break;
		}
	}

	/// <summary>
	/// Called each tick of a ZODIAC exit. It acts only on the two ticks that equal the shared frame
	/// marks.
	/// </summary>
	private void GestionEspecialSaliendo_Zodiak(TPasajeroSaliendo pPasajeroSaliendo)
	{
		if (pPasajeroSaliendo.uNumTicksPasados == CGestorPasajerosVehiculo.s_uMarcaTiempoChapuzon && this.m_pBicho.GetSector() != null)
		{
			CEfectoVPSimple cEfectoVPSimple = new CEfectoVPSimple();
			float fSin;
			float fCos;
			this.m_pBicho.GetAngulo().SinCos(out fSin, out fCos);
			TVector3 vMundo = default(TVector3);
			// The offset (-23, -50) is rotated by the vehicle's angle and added to its position.
			// At angle 0 (sin 0, cos 1) this gives x - 23 and y - 50, at the vehicle's height.
			vMundo.x = -23f * fCos - -50f * fSin + this.m_pBicho.GetPos().x;
			vMundo.y = -23f * fSin + -50f * fCos + this.m_pBicho.GetPos().y;
			vMundo.z = this.m_pBicho.GetPos().z;
			TSector tSector = this.m_pBicho.GetSector().GetMapa().FindSectorCercano(this.m_pBicho.GetPos(), vMundo, this.m_pBicho.GetSector());
			// The effect joins the world only if a nearby sector is found and its Init returns 0.
			// On failure it is dropped and no particle system is started. The sound below still
			// plays in both cases.
			if (tSector != null && cEfectoVPSimple.Init(this.m_pBicho, vMundo, tSector, Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary(), 30f, Globals.g_RecursosEfectosEspeciales.GetGraphicsResourceLibrary().GetBitmapIndex("BuzoSplash01"), 20u, 5u, 1f) == 0)
			{
				CPSystemChapoteo cPSystemChapoteo = new CPSystemChapoteo();
				// The splash particle system is switched on only when its Init does not return 1.
				// The visual effect is started and added to the world in both cases.
				if (cPSystemChapoteo.Init(GameToUnity.ParticleSystem.SplashMedium, GameToUnity.UpdateToBodgedPos(vMundo), TVector3.Zero, ChapoteoType.CHAPOTEO_SUAVE, tSector.GetIndiceEscenario()) != 1)
				{
					cPSystemChapoteo.ActivarSistema(false);
				}
				cEfectoVPSimple.Start();
				Globals.g_pMundo.MeteEfectoEnMundo(cEfectoVPSimple);
			}
			else
			{
				cEfectoVPSimple = null;
			}
			// Plays at the vehicle's position at 0.75 volume whenever the splash tick is reached
			// with a sector, even if no effect was made.
			PrimSonidos.PlaySonidoFisicoPos(global::Base.STR2FLI('Z', 'A', 'M', 'B'), this.m_pBicho.GetPos(), this.m_pBicho.m_nEscenario, null, 0.75f);
		}
		// At this mark the passenger is hidden and untilted, and the vehicle body is told
		// Anim_Quieto(false).
		if (pPasajeroSaliendo.uNumTicksPasados == CGestorPasajerosVehiculo.s_uMarcaTiempoFueraAnim)
		{
			pPasajeroSaliendo.pBicho.Anim_SetInclinacionHumano(0f);
			pPasajeroSaliendo.pBicho.Anim_SetInclinacionHumanoEnVehiculo(0f, 0f);
			pPasajeroSaliendo.pBicho.SetPintable(false);
			this.m_pBicho.Anim_Quieto(false);
		}
	}

	/// <summary>
	/// Seats the passenger at once and returns 0, or 1 for a null message. It is also the fallback
	/// when no entry sequence exists for the entry state.
	/// </summary>
	private int GestionPasajeroEntrando_SinAnim(TMsgPasajeroAEntrar pPasajeroAEntrar, bool bPostCarga = false)
	{
		int result = 1;
		if (pPasajeroAEntrar != null)
		{
			// Decided before the habitaculo is told, while the seat data is as the message
			// delivered it.
			bool bAnimConducir = this.DeboPonerLaAnimacionDeConducir(pPasajeroAEntrar.pPasajero);
			this.m_pBicho.GetHabitaculo().AvisaFinEntrando(pPasajeroAEntrar.pPasajero);
			pPasajeroAEntrar.pPasajero.pBicho.GetUsaHab().AvisaFinEntrando(bPostCarga);
			// Each manager first hears of the boarding, with animation off, and then of its end,
			// just as an animated boarding would report over many ticks.
			if (this.m_pGestorAnimVehiculo != null)
			{
				this.m_pGestorAnimVehiculo.AvisaPasajeroEntrando(bAnimConducir, false);
			}
			if (this.m_pGestorAnimTanque != null)
			{
				this.m_pGestorAnimTanque.AvisaPasajeroEntrando(pPasajeroAEntrar.pPasajero, bAnimConducir, false);
			}
			if (this.m_pGestorAnimPatrullera != null)
			{
				this.m_pGestorAnimPatrullera.AvisaPasajeroEntrando(bAnimConducir, false);
			}
			if (this.m_pGestorAnimBarcaza != null)
			{
				this.m_pGestorAnimBarcaza.AvisaPasajeroEntrando(bAnimConducir, false);
			}
			if (this.m_pGestorAnimCanionEstatico != null)
			{
				this.m_pGestorAnimCanionEstatico.AvisaPasajeroEntrando(bAnimConducir, false);
			}
			if (this.m_pGestorAnimVehiculo != null)
			{
				this.m_pGestorAnimVehiculo.AvisaFinEntrando(pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor);
			}
			if (this.m_pGestorAnimTanque != null)
			{
				this.m_pGestorAnimTanque.AvisaFinEntrando(pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor);
			}
			if (this.m_pGestorAnimPatrullera != null)
			{
				this.m_pGestorAnimPatrullera.AvisaFinEntrando(pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor);
			}
			if (this.m_pGestorAnimBarcaza != null)
			{
				this.m_pGestorAnimBarcaza.AvisaFinEntrando(pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor);
			}
			if (this.m_pGestorAnimCanionEstatico != null)
			{
				this.m_pGestorAnimCanionEstatico.AvisaFinEntrando(pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor);
			}
			// Same condition for message 20 as in Run_Entrando_SinEncarar, with extra null checks
			// on the passenger and seat.
			if (!this.m_pBicho.EsFantasma() && pPasajeroAEntrar.pPasajero != null && pPasajeroAEntrar.pPasajero.pAsiento != null && pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor && pPasajeroAEntrar.pPasajero.pBicho.GetTipoBandoInicial() == 0u)
			{
				this.m_pBicho.RecibeMensaje(20, pPasajeroAEntrar.pPasajero.pBicho);
			}
			pPasajeroAEntrar.pPasajero.pBicho.SetPintable(pPasajeroAEntrar.pPasajero.pAsiento.bPintable);
			if (pPasajeroAEntrar.pPasajero.pAsiento.bPintable)
			{
				if (bAnimConducir)
				{
					pPasajeroAEntrar.pPasajero.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
				}
				else
				{
					pPasajeroAEntrar.pPasajero.pBicho.Anim_SetSecLibre(pPasajeroAEntrar.pPasajero.pAsiento.uNumSecDentro, -1f, 1f);
					AbiInstance abiInstance = pPasajeroAEntrar.pPasajero.pBicho.GetAbiInstance();
					// If the seat sequence did not start a new 3D animation, sequence 6 is set in
					// its place.
					if (abiInstance.m_anim3D != null)
					{
						if (!abiInstance.m_anim3D.HasStartedNewAnim())
						{
							pPasajeroAEntrar.pPasajero.pBicho.Anim_SetSecLibre(6u, -1f, 1f);
						}
					}
				}
			}
			// bEntrando was false when this path was chosen, so the passenger goes straight to the
			// seat position.
			this.PonPosLocalPasajero(pPasajeroAEntrar.pPasajero);
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Queues an animated boarding and returns 0 once the entry is inserted. The seat's
	/// entry-sequence table is indexed by the message's physical entry state, and that state is
	/// stored so later ticks replay the same row.
	/// </summary>
	private int GestionPasajeroEntrando_ConAnim(TMsgPasajeroAEntrar pPasajeroAEntrar)
	{
		int result = 1;
		if (pPasajeroAEntrar != null)
		{
			// With no sequence for this entry state, the passenger is seated at once instead. The
			// result returned here stays 1.
			if (pPasajeroAEntrar.pPasajero.pAsiento.arraySecEntrar[(int)pPasajeroAEntrar.EstadoFisicoEntrada].bSec)
			{
				int nSecEntrar = (int)pPasajeroAEntrar.pPasajero.pAsiento.arraySecEntrar[(int)pPasajeroAEntrar.EstadoFisicoEntrada].uNumSec;
				uint uTicksSecuencia = (uint)pPasajeroAEntrar.pPasajero.pBicho.Anim_GetLongitudSecuencia((uint)nSecEntrar);
				TAngulo angGenSecuencia = pPasajeroAEntrar.pPasajero.pBicho.GetAnimador().GetAngGenSecuencia((uint)nSecEntrar);
				TAngulo angulo = this.m_pBicho.GetAngulo();
				TAngulo angAnguloMundo = default(TAngulo);
				angAnguloMundo.SetSuma(angGenSecuencia, angulo);
				TPasajeroEntrando tPasajeroEntrando = new TPasajeroEntrando();
				if (tPasajeroEntrando != null)
				{
					tPasajeroEntrando.pBichoHuesped = pPasajeroAEntrar.pPasajero.pBicho;
					tPasajeroEntrando.pBichoAnfitrion = this.m_pBicho;
					tPasajeroEntrando.uAsientoPasajero = pPasajeroAEntrar.pPasajero.nIndice;
					tPasajeroEntrando.uNumTicksRestante = uTicksSecuencia;
					tPasajeroEntrando.uNumTicksPasados = 0u;
					tPasajeroEntrando.EstadoFisicoEntrada = pPasajeroAEntrar.EstadoFisicoEntrada;
					// Insertion must succeed before the passenger is marked as entering. After
					// that, PonPosLocalPasajero puts the passenger at the vehicle origin with the
					// vehicle's heading.
					if (this.m_ListaPasajerosEntrando.Inserta(tPasajeroEntrando))
					{
						pPasajeroAEntrar.pPasajero.bEntrando = true;
						result = 0;
						this.PonPosLocalPasajero(pPasajeroAEntrar.pPasajero);
						tPasajeroEntrando.pBichoHuesped.Anim_SetSecLibre(pPasajeroAEntrar.pPasajero.pAsiento.arraySecEntrar[(int)tPasajeroEntrando.EstadoFisicoEntrada].uNumSec, -1f, 1f);
						// The managers are told of an animated boarding only if the passenger's
						// animator really has the entry sequence.
						if (tPasajeroEntrando.pBichoHuesped.Anim_TieneSecuencia(pPasajeroAEntrar.pPasajero.pAsiento.arraySecEntrar[(int)tPasajeroEntrando.EstadoFisicoEntrada].uNumSec))
						{
							if (this.m_pGestorAnimVehiculo != null)
							{
								this.m_pGestorAnimVehiculo.AvisaPasajeroEntrando(pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor, true);
							}
							if (this.m_pGestorAnimTanque != null)
							{
								this.m_pGestorAnimTanque.AvisaPasajeroEntrando(pPasajeroAEntrar.pPasajero, pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor, true);
							}
							if (this.m_pGestorAnimPatrullera != null)
							{
								this.m_pGestorAnimPatrullera.AvisaPasajeroEntrando(pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor, true);
							}
							if (this.m_pGestorAnimBarcaza != null)
							{
								this.m_pGestorAnimBarcaza.AvisaPasajeroEntrando(pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor, true);
							}
							if (this.m_pGestorAnimCanionEstatico != null)
							{
								this.m_pGestorAnimCanionEstatico.AvisaPasajeroEntrando(pPasajeroAEntrar.pPasajero.pAsiento.bUsadoPorConductor, true);
							}
						}
					}
					else
					{
						tPasajeroEntrando = null;
					}
				}
			}
			else
			{
				this.GestionPasajeroEntrando_SinAnim(pPasajeroAEntrar, false);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 0 for the ten types handled by this class and 1 for any other value of the type.
	/// </summary>
	private int Init_Especifico()
	{
		int result = 1;
		switch (this.m_enmTipoVehiculo)
		{
		case TTipoVehiculo.TV_WILLIS:
		case TTipoVehiculo.TV_KUBEL:
		case TTipoVehiculo.TV_SCOUT:
		case TTipoVehiculo.TV_CAMION:
		case TTipoVehiculo.TV_TANQUE:
		case TTipoVehiculo.TV_ZODIAC:
		case TTipoVehiculo.TV_CANION_ESTATICO:
		case TTipoVehiculo.TV_PATRULLERA:
		case TTipoVehiculo.TV_BARCAZA:
		case TTipoVehiculo.TV_LANCHA_MOTORA:
			result = 0;
			break;
		}
		return result;
	}

	/// <summary>
	/// The Assign methods set one link each with no checks. They are how links cleared by loading a
	/// save get restored.
	/// </summary>
	public void AssignGestorAnimVehiculo(CGestorAnimVehiculo pAnimador)
	{
		this.m_pGestorAnimVehiculo = pAnimador;
	}

	public void AssignGestorAnimTanque(CGestorAnimTanque pAnimador)
	{
		this.m_pGestorAnimTanque = pAnimador;
	}

	public void AssignGestorAnimPatrullera(CGestorAnimPatrullera pAnimador)
	{
		this.m_pGestorAnimPatrullera = pAnimador;
	}

	public void AssignGestorAnimBarcaza(CGestorAnimBarcaza pAnimador)
	{
		this.m_pGestorAnimBarcaza = pAnimador;
	}

	public void AssignGestorAnimCanionEstatico(CGestorAnimCanionEstatico pAnimador)
	{
		this.m_pGestorAnimCanionEstatico = pAnimador;
	}

	public void AssignGestorEstadosVehiculo(CGestorEstadosVehiculo pEstados)
	{
		this.m_pGestorEstadosVehiculo = pEstados;
	}
}
