/// <summary>
/// Static lookup tables turn a selected item or an interaction target into a cursor graphic, a
/// user-order verb and an availability check, and the file also holds the check predicates those
/// tables point at. Weapon rows map an item id to a cursor flag and three targeted verbs (creature,
/// dummy, position). Usable rows map cursor, pickup and use flag masks to a cursor graphic, a verb
/// and an optional predicate. Item rows tie an item id to situation bits, a verb and a fill style.
/// Every lookup scans its array from the front and stops at the first hit, so row order is part of
/// the behaviour. Several predicates read global invulnerability state, and KeyBoi can also open an
/// on-screen message.
/// </summary>
public static class TablasConsolas
{
	/// <summary>
	/// Weapon table of 15 rows, read by the four Get*PorIdElem helpers below. FlagsCursor takes
	/// only the values 0, 2, 4 or 8 here. V_NULO in a verb slot means that kind of target is not
	/// offered: the knife, badge and lipstick work only on a creature, and the grenade, gas bomb
	/// and tobacco launcher work only on a position.
	/// </summary>
	public static TInfoArmas[] s_aTInfoArmas = new TInfoArmas[15]
	{
		new TInfoArmas
		{
			// Each IdElem appears once in this table, so the first-hit lookups give one answer per
			// item.
			IdElem = IdElem.Val.ELEM_PISTOLA,
			FlagsCursor = 2u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_DUMMY,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_POSICION
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_METRALLETA,
			FlagsCursor = 2u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_DUMMY,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_POSICION
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_RIFLECORTO,
			FlagsCursor = 2u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_DUMMY,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_POSICION
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_DISPARAR_ARPON,
			FlagsCursor = 2u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_DUMMY,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_POSICION
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_RIFLE,
			FlagsCursor = 2u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_DUMMY,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_POSICION
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_CUCHILLO,
			FlagsCursor = 4u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_ACUCHILLA,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_NULO
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_INSIGNIA,
			FlagsCursor = 8u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_DISTRAE_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_NULO
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_PINTALABIOS,
			FlagsCursor = 8u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_DISTRAE_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_NULO
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_BAZOOKA,
			FlagsCursor = 2u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_DUMMY,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_POSICION
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_GRANADA,
			FlagsCursor = 0u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_BOMBA_GAS,
			FlagsCursor = 0u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_LANZARTABACO,
			FlagsCursor = 0u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_LANZARTABACO
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_PEGARSE_A_BICHO,
			FlagsCursor = 4u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_PEGATE_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_NULO
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_GOLPEAR,
			FlagsCursor = 4u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_ATONTA,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_NULO,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_NULO
		},
		new TInfoArmas
		{
			IdElem = IdElem.Val.ELEM_CUCHILLO_LANZABLE,
			FlagsCursor = 2u,
			VerboBicho = TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_BICHO,
			VerboDummy = TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_DUMMY,
			VerboPosicion = TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_POS
		}
	};

	/// <summary>
	/// Interaction table of 49 rows. A row matches a target when any of its three masks shares a
	/// bit with the caller's matching mask. Rows whose masks are all zero can never match by flags
	/// and are reached only by index, where their predicate alone decides. Several rows share a
	/// mask: FlagsUsar 4 appears on the transfer, key, diving, door-peek, lock-forcing, torch and
	/// door-smash rows. The flag scans therefore always return the earliest of these rows, and
	/// reaching the others needs an index walk that runs each predicate.
	/// </summary>
	public static TInfoUsable[] s_aTInfoUsables = new TInfoUsable[49]
	{
		new TInfoUsable
		{
			// Some rows carry a null pnfChequea (ladder access, whisky, radio, switch, fence jump,
			// interact). Any code that invokes pnfChequea has to skip null, because invoking a
			// null delegate throws.
			CursorGrafico = CursorGrafico.Val.PUERTA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 4u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER,
			pnfChequea = NoEstaBuceandoNiCerrada
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.PUERTA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 4u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE,
			pnfChequea = KeyBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.SALTVEN,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 32u,
			Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_TRANSFER,
			pnfChequea = PuedeSaltarDesdeAqui
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.SALTVEN,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 8u,
			Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_EN_PARED,
			pnfChequea = EstaEnFachadaYEsVentanaAsociada
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.SALTVEN,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 8u,
			Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER,
			pnfChequea = PuedeColarse
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.SALTVEN,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CABLE,
			pnfChequea = EstaEnCableYEsVentanaAsociada
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.COGER,
			FlagsCursor = 0u,
			FlagsCoger = 4292804606u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_COGE_BICHO,
			pnfChequea = PickUpObjects
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR_ESCALA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 64u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_ESCALA_CON_PAD,
			pnfChequea = NoEstoyYaEscalando
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR_ESCALA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 2097152u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA,
			pnfChequea = null
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.COGER,
			FlagsCursor = 0u,
			FlagsCoger = 1u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_COGE_CADAVER,
			pnfChequea = PickUpBody
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.COGER,
			FlagsCursor = 0u,
			FlagsCoger = 2097152u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_COGE_A_WHISKY,
			pnfChequea = null
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.COGER,
			FlagsCursor = 0u,
			FlagsCoger = 65536u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_TRANSPORTA_OBJETO,
			pnfChequea = PickUpObjects
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR_VEHICAGUA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 4u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_SUMERGIDO,
			pnfChequea = EstaBuceandoYNoCerrada
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.ASOMAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 8u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER,
			pnfChequea = PuedeMirarPorVentana
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.ASOMAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 4u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER,
			pnfChequea = PuedeMirarPorPuerta
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.ASOMAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 64u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_ESCALA,
			pnfChequea = PuedeMirarPorEscala
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.ASOMAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 2097152u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER,
			pnfChequea = PuedeMirarPorAccesoAEscala
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.ASOMAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_CABLE,
			pnfChequea = PuedeMirarPorVentanaDesdeCable
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.GANZUA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 2048u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CAJA_FUERTE,
			pnfChequea = LlevaGanzua
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_ASCENSOR,
			pnfChequea = LiftBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.GANZUA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 4u,
			Verbo = TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA,
			pnfChequea = PuertaCerradaYLlevaGanzua
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.GANZUA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 134217728u,
			Verbo = TOrdenUsuario.Verbo.Val.V_FUERZA_CAJA,
			pnfChequea = CajaCerradaYLlevaGanzua
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.ESCONDERSE,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 524288u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ESCONDETE,
			pnfChequea = HideBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.TENAZAS,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 268435456u,
			Verbo = TOrdenUsuario.Verbo.Val.V_CORTA_ALAMBRADA,
			pnfChequea = LlevaTenazas
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.SOPLETE,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 4u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CON_SOPLETE,
			pnfChequea = LlevaSopleteYEstaSellada
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.PUERTA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 4194304u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR,
			pnfChequea = EsPuertaInteriorCerrada
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.PUERTA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 4194304u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR,
			pnfChequea = EsPuertaInteriorAbierta
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 8388608u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_RADIO,
			pnfChequea = null
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 67108864u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_INTERRUPTOR,
			pnfChequea = null
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.TREPAR_POSTE,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 16777216u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE_CON_PAD,
			pnfChequea = PuedeUsarCables
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR_VEHICT,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO,
			pnfChequea = PuedoUsarVehiculoTerrestre
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR_VEHICAGUA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO,
			pnfChequea = EsVehiculoAcuatico
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR_VEHICAGUA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 2147483780u,
			Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO,
			pnfChequea = EsVehiculoAcuatico
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.SALTAR_VALLA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 256u,
			Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_VALLA,
			pnfChequea = null
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.ESCALAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED,
			pnfChequea = PuedeTreparPorFachada
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.AMORDAZAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_AMORDAZA,
			pnfChequea = PuedeAmordazarABicho
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.EMUERTO,
			FlagsCursor = 16u,
			FlagsCoger = 1u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO,
			pnfChequea = ExamineBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.INTERACTUAR,
			FlagsCursor = 2048u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_INTERACTUO_CONTIGO,
			pnfChequea = null
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.DESACTIVAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_DESACTIVA_EXPLOSIVO,
			pnfChequea = PuedeDesactivarExplosivo
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 128u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_TELEFONO,
			pnfChequea = PhoneBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 131072u,
			Verbo = TOrdenUsuario.Verbo.Val.V_DESACTIVA_MINA_MARINA,
			pnfChequea = AquaMineBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.INTERACTUAR,
			FlagsCursor = 256u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_LIBERACHUSMA,
			pnfChequea = FreeBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_ARMA_ESTATICA,
			pnfChequea = GunBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.USAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ACTUAR_SOBRE,
			pnfChequea = RandomThingsYouCanInteractWithInVerySpecificSituationsIHateThisGame
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.TENAZAS,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 0u,
			Verbo = TOrdenUsuario.Verbo.Val.V_DESACTIVA_DETONADOR,
			pnfChequea = DetonatorBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.ESCALAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 1073741824u,
			Verbo = TOrdenUsuario.Verbo.Val.V_USA_GARFIO,
			pnfChequea = NoEstoyYaEscalando
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.APVEN,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 8u,
			Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_EN_VENTANA,
			pnfChequea = RifleWindowBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.PUERTA,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 4u,
			Verbo = TOrdenUsuario.Verbo.Val.V_DERRIBAR_PUERTA,
			pnfChequea = SmashDoorBoi
		},
		new TInfoUsable
		{
			CursorGrafico = CursorGrafico.Val.ASOMAR,
			FlagsCursor = 0u,
			FlagsCoger = 0u,
			FlagsUsar = 8u,
			Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_PARED,
			pnfChequea = WallWindowBoi
		}
	};

	/// <summary>
	/// Items offered from an ally's inventory, 25 rows, read by GetInfoItemSiDisponible and
	/// GetVerboPorIdElem. The combination flags are tested against the situation mask from
	/// Misc.SeleccionaCombinacionDeItemsDisponibles. The trailing one-argument predicate
	/// (HaySenueloEncendido, PuedeEmerger, PuedeSumergirse, PuedeLadrar or null) is stored in the
	/// row, but neither lookup here calls it. Rows holding V_NULO (knife, grenade, gas bomb, punch,
	/// tobacco launcher) make GetVerboPorIdElem answer as if the item were absent.
	/// </summary>
	public static TInfoItemDisponible[] s_aTInfoItemsDisponibles = new TInfoItemDisponible[25]
	{
		new TInfoItemDisponible(IdElem.Val.ELEM_PISTOLA, TFlagsCombinacionesDisponible.FL_SIEMPRE_COMBAT_Y_ARMAS, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLA, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 6u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_METRALLETA, TFlagsCombinacionesDisponible.FL_SIEMPRE_COMBAT_Y_ARMAS, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_METRALLETA, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 41u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_RIFLECORTO, TFlagsCombinacionesDisponible.FL_SIEMPRE_COMBAT_Y_ARMAS, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLECORTO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 42u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_BAZOOKA, TFlagsCombinacionesDisponible.FL_SIEMPRE_COMBAT_Y_ARMAS, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_BAZOOKA, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 24u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_RIFLE, TFlagsCombinacionesDisponible.FL_SIEMPRE_COMBAT_Y_NADANDO, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLE, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 8u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_SENUELO, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_JUEGO, TInfoItemDisponible.TFormaRelleno.SOLTAR, TipoBicho.TPB_SENUELO, 4u, aArm: false, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_CUCHILLO, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_NULO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 7u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_SENUELOON, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_DESACTIVA_SENUELO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 0u, aArm: false, HaySenueloEncendido),
		new TInfoItemDisponible(IdElem.Val.ELEM_SENUELOOFF, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_ACTIVA_SENUELO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 0u, aArm: false, HaySenueloApagado),
		new TInfoItemDisponible(IdElem.Val.ELEM_GRANADA, TFlagsCombinacionesDisponible.FL_SIEMPRE_COMBAT_Y_ARMAS, TOrdenUsuario.Verbo.Val.V_NULO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 23u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_BOMBA_GAS, TFlagsCombinacionesDisponible.FL_SIEMPRE_COMBAT_Y_ARMAS, TOrdenUsuario.Verbo.Val.V_NULO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 61u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_SILBATO, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_USA_SILBATO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 27u, aArm: false, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_BOMBA_ACT, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_PON_BOMBA_ACT_EN_POSICION, TInfoItemDisponible.TFormaRelleno.CON_POSICION, TipoBicho.TPB_BOMBA_ACT, 2u, aArm: false, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_BOMBA, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_PON_BOMBA_TIEMPO_EN_POSICION, TInfoItemDisponible.TFormaRelleno.CON_POSICION, TipoBicho.TPB_BOMBA, 1u, aArm: false, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_MINA, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_PON_MINA_EN_POSICION, TInfoItemDisponible.TFormaRelleno.CON_POSICION, TipoBicho.TPB_MINA, 28u, aArm: false, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_MINACONTRACARRO, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_PON_MINACONTRACARRO_EN_POSICION, TInfoItemDisponible.TFormaRelleno.CON_POSICION, TipoBicho.TPB_MINACONTRACARRO, 29u, aArm: false, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_PONER_TRAJE_BUZO, TFlagsCombinacionesDisponible.FL_DISP_NADANDO | TFlagsCombinacionesDisponible.FL_DISP_EMERGIDO, TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_BUZO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 32u, aArm: false, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_QUITAR_TRAJE_BUZO, TFlagsCombinacionesDisponible.FL_DISP_NADANDO | TFlagsCombinacionesDisponible.FL_DISP_EMERGIDO, TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 0u, aArm: false, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_GOLPEAR, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_NULO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 0u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_LANZARTABACO, TFlagsCombinacionesDisponible.FL_SIEMPRE_COMBAT_Y_ARMAS, TOrdenUsuario.Verbo.Val.V_NULO, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 38u, aArm: true, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_EMERGER, TFlagsCombinacionesDisponible.FL_DISP_BUCEANDO, TOrdenUsuario.Verbo.Val.V_EMERGE, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 0u, aArm: false, PuedeEmerger),
		new TInfoItemDisponible(IdElem.Val.ELEM_SUMERGIR, TFlagsCombinacionesDisponible.FL_DISP_NADANDO, TOrdenUsuario.Verbo.Val.V_SUMERGETE, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 0u, aArm: false, PuedeSumergirse),
		new TInfoItemDisponible(IdElem.Val.ELEM_DETECTOR, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_DETECTA_EXPLOSIVOS, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 26u, aArm: false, null),
		new TInfoItemDisponible(IdElem.Val.ELEM_LADRAR_DISTRAER, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_LADRA_DISTRAE, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 0u, aArm: false, PuedeLadrar),
		new TInfoItemDisponible(IdElem.Val.ELEM_SOLTAR_A_WHISKY, TFlagsCombinacionesDisponible.FL_TODOS_DISP, TOrdenUsuario.Verbo.Val.V_SUELTA_A_WHISKY, TInfoItemDisponible.TFormaRelleno.SOLO_VERBO, TipoBicho.TPB_NULL, 60u, aArm: false, null)
	};

	/// <summary>
	/// Returns the FlagsCursor of the first weapon row whose IdElem matches, or 0 when none does.
	/// Example: ELEM_CUCHILLO is the sixth row, so the scan stops right after it and returns 4.
	/// </summary>
	public static uint GetFlagsCursorPorIdElem(IdElem.Val IdElem)
	{
		uint result = 0u;
		// The result == 0 test doubles as the found marker. A matching row that stores 0 (grenade,
		// gas bomb, tobacco launcher) therefore lets the scan keep running, and the answer is
		// still 0.
		for (int i = 0; i < s_aTInfoArmas.Length && result == 0; i++)
		{
			if (IdElem == s_aTInfoArmas[i].IdElem)
			{
				result = s_aTInfoArmas[i].FlagsCursor;
			}
		}
		return result;
	}

	/// <summary>
	/// Creature-targeted verb for a weapon item, or V_NULO when the item is missing or has no
	/// creature action. V_NULO is also the loop's found marker, so for ELEM_GRANADA the scan runs
	/// past its row and still ends with V_NULO. ELEM_INSIGNIA and ELEM_PINTALABIOS both give
	/// V_DISTRAE_A_BICHO.
	/// </summary>
	public static TOrdenUsuario.Verbo.Val GetVerboBichoPorIdElem(IdElem.Val IdElem)
	{
		TOrdenUsuario.Verbo.Val result = TOrdenUsuario.Verbo.Val.V_NULO;
		for (int i = 0; i < s_aTInfoArmas.Length && result == TOrdenUsuario.Verbo.Val.V_NULO; i++)
		{
			if (IdElem == s_aTInfoArmas[i].IdElem)
			{
				result = s_aTInfoArmas[i].VerboBicho;
			}
		}
		return result;
	}

	/// <summary>
	/// Dummy-target verb, found the same way. Only the firearm rows and the throwing knife have
	/// one, so melee and distraction items return V_NULO.
	/// </summary>
	public static TOrdenUsuario.Verbo.Val GetVerboDummyPorIdElem(IdElem.Val IdElem)
	{
		TOrdenUsuario.Verbo.Val result = TOrdenUsuario.Verbo.Val.V_NULO;
		for (int i = 0; i < s_aTInfoArmas.Length && result == TOrdenUsuario.Verbo.Val.V_NULO; i++)
		{
			if (IdElem == s_aTInfoArmas[i].IdElem)
			{
				result = s_aTInfoArmas[i].VerboDummy;
			}
		}
		return result;
	}

	/// <summary>
	/// Position-target verb. The grenade, gas bomb and tobacco launcher rows have only this verb,
	/// so this is the one weapon lookup that gives them an action.
	/// </summary>
	public static TOrdenUsuario.Verbo.Val GetVerboPosicionPorIdElem(IdElem.Val IdElem)
	{
		TOrdenUsuario.Verbo.Val result = TOrdenUsuario.Verbo.Val.V_NULO;
		for (int i = 0; i < s_aTInfoArmas.Length && result == TOrdenUsuario.Verbo.Val.V_NULO; i++)
		{
			if (IdElem == s_aTInfoArmas[i].IdElem)
			{
				result = s_aTInfoArmas[i].VerboPosicion;
			}
		}
		return result;
	}

	/// <summary>
	/// Picks the cursor graphic for a target described by three masks. The first usable row sharing
	/// any bit in any mask wins, and DEFECTO comes back when none does. Predicates are not
	/// consulted, so the graphic can differ from the row that a predicate-aware index walk would
	/// pick. Example: FlagsUsar 8 passes the first three rows (use masks 4, 4 and 32) and stops at
	/// the fourth, giving SALTVEN, not ASOMAR. All-zero input always gives DEFECTO.
	/// </summary>
	public static CursorGrafico.Val GetCursorGraficoPorFlags(uint FlagsCursor, uint FlagsCoger, uint FlagsUsar)
	{
		CursorGrafico.Val result = CursorGrafico.Val.DEFECTO;
		// No row stores DEFECTO, so it serves as the not-found marker.
		for (int i = 0; i < s_aTInfoUsables.Length && result == CursorGrafico.Val.DEFECTO; i++)
		{
			if ((s_aTInfoUsables[i].FlagsCursor & FlagsCursor) != 0 || (s_aTInfoUsables[i].FlagsCoger & FlagsCoger) != 0 || (s_aTInfoUsables[i].FlagsUsar & FlagsUsar) != 0)
			{
				result = s_aTInfoUsables[i].CursorGrafico;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the row at iIndice if it applies to the given masks, else null. A row with all three
	/// masks zero counts as flag-independent and is always returned, leaving the decision to its
	/// pnfChequea. Any other row needs at least one shared bit. Example: the fifth-index
	/// cable-window row comes back for any masks, while the first row needs bit 4 in FlagsUsar.
	/// iIndice must lie in 0..GetNumPosiblesUsables()-1, because the array is indexed directly and
	/// an out-of-range index throws.
	/// </summary>
	public static TInfoUsable GetInfoUsableSiValidoPorIndice(int iIndice, uint FlagsCursor, uint FlagsCoger, uint FlagsUsar)
	{
		TInfoUsable result = null;
		if (s_aTInfoUsables[iIndice].FlagsCursor == 0 && s_aTInfoUsables[iIndice].FlagsCoger == 0 && s_aTInfoUsables[iIndice].FlagsUsar == 0)
		{
			result = s_aTInfoUsables[iIndice];
		}
		else if ((s_aTInfoUsables[iIndice].FlagsCursor & FlagsCursor) != 0 || (s_aTInfoUsables[iIndice].FlagsCoger & FlagsCoger) != 0 || (s_aTInfoUsables[iIndice].FlagsUsar & FlagsUsar) != 0)
		{
			result = s_aTInfoUsables[iIndice];
		}
		return result;
	}

	/// <summary>
	/// Flag-only counterpart of the index walk: it returns the first row with any shared bit, or
	/// null, and rows with all-zero masks are never found this way. Example with FlagsCoger: the
	/// V_COGE_BICHO row's mask has every bit set except 1, 65536 and 2097152. Any other pickup bit
	/// stops the scan there, while exactly those three bits fall through to the body, whisky and
	/// carry rows. FlagsCoger 1 would also match the later V_EXAMINA_BICHO row, but the body row
	/// comes first.
	/// </summary>
	public static TInfoUsable GetInfoUsablePorFlags(uint FlagsCursor, uint FlagsCoger, uint FlagsUsar)
	{
		TInfoUsable result = null;
		for (int i = 0; i < s_aTInfoUsables.Length && result == null; i++)
		{
			if ((s_aTInfoUsables[i].FlagsCursor & FlagsCursor) != 0 || (s_aTInfoUsables[i].FlagsCoger & FlagsCoger) != 0 || (s_aTInfoUsables[i].FlagsUsar & FlagsUsar) != 0)
			{
				result = s_aTInfoUsables[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Row count of s_aTInfoUsables, 49, which is the bound for index walks with
	/// GetInfoUsableSiValidoPorIndice.
	/// </summary>
	public static int GetNumPosiblesUsables()
	{
		return s_aTInfoUsables.Length;
	}

	/// <summary>
	/// Finds the first item row for IdElem that is allowed in the creature's current situation and
	/// whose carry flag, if any, is set on the ally. Returns null when no row qualifies. The row's
	/// own predicate is not evaluated here.
	/// </summary>
	public static TInfoItemDisponible GetInfoItemSiDisponible(CBicho pBicho, IdElem.Val IdElem)
	{
		// Situation bitmask for the creature. A row passes when its uCombinacionesDisponible
		// shares at least one bit with it; for example, the diving-suit rows need FL_DISP_NADANDO
		// or FL_DISP_EMERGIDO.
		uint mascaraSituacion = (uint)Misc.SeleccionaCombinacionDeItemsDisponibles(pBicho);
		TInfoAliado infoAliado = pBicho.GetInfoAliado();
		TInfoItemDisponible result = null;
		for (int i = 0; i < s_aTInfoItemsDisponibles.Length && result == null; i++)
		{
			// FlagLleva 0 means no carry requirement and short-circuits before infoAliado is read,
			// so infoAliado is only dereferenced for rows with a non-zero FlagLleva.
			if (s_aTInfoItemsDisponibles[i].IdElem == IdElem && (s_aTInfoItemsDisponibles[i].uCombinacionesDisponible & mascaraSituacion) != 0 && (s_aTInfoItemsDisponibles[i].FlagLleva == 0 || infoAliado.FlagsLleva.IsSetFlagNum(s_aTInfoItemsDisponibles[i].FlagLleva)))
			{
				result = s_aTInfoItemsDisponibles[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Verb for an item, ignoring situation and carried flags. Because V_NULO is the not-found
	/// marker, ELEM_CUCHILLO or ELEM_GOLPEAR return V_NULO exactly as an unknown item would.
	/// </summary>
	public static TOrdenUsuario.Verbo.Val GetVerboPorIdElem(IdElem.Val IdElem)
	{
		TOrdenUsuario.Verbo.Val result = TOrdenUsuario.Verbo.Val.V_NULO;
		for (int i = 0; i < s_aTInfoItemsDisponibles.Length && result == TOrdenUsuario.Verbo.Val.V_NULO; i++)
		{
			if (s_aTInfoItemsDisponibles[i].IdElem == IdElem)
			{
				result = s_aTInfoItemsDisponibles[i].Verbo;
			}
		}
		return result;
	}

	/// <summary>
	/// Sneak-through-window check. It is refused while the actor hangs from a cable or is on a
	/// facade, which have their own rows; otherwise Misc.CompruebaPuedeColarsePorVentana decides,
	/// with the target passed first.
	/// </summary>
	public static bool PuedeColarse(CBicho pBichoSel, CBicho pBichoTarget, CFachada pFachada)
	{
		bool result = false;
		if (pBichoSel.GetEstadoFisico() != CBicho.TEstadoFisico.FST_PASANDO_CABLE && pBichoSel.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENFACHADA)
		{
			result = Misc.CompruebaPuedeColarsePorVentana(pBichoTarget, pBichoSel);
		}
		return result;
	}

	/// <summary>
	/// Plain door use out of the water; diving actors get false and are handled by the
	/// V_USA_TRANSFER_SUMERGIDO row instead. The target's special info must be a TInfoPuerta or
	/// null because of the direct cast, and null gives false.
	/// </summary>
	public static bool NoEstaBuceandoNiCerrada(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO)
		{
			TInfoPuerta tInfoPuerta = (TInfoPuerta)pTarget.GetInfoEspecial();
			if (tInfoPuerta != null)
			{
				// Under global or protagonist invulnerability any door passes. Otherwise a
				// key-locked, padlocked or sealed door is refused.
				result = ((!Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas()) ? (!tInfoPuerta.bCerradaConLLave && !tInfoPuerta.bCandada && !tInfoPuerta.bSellada) : true);
			}
		}
		return result;
	}

	/// <summary>
	/// Key-opening check with a side effect. An ally carrying flag 48 gets true for a key-locked or
	/// padlocked door, or for any door under invulnerability. Without that flag, a locked or sealed
	/// door that Misc.CompruebaPuertaEsUsable rejects opens the console overlay with the localized
	/// DOOR_LOCKED or DOOR_SEALED text. The method still returns false, so each call repeats the
	/// message.
	/// </summary>
	public static bool KeyBoi(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO)
		{
			TInfoPuerta tInfoPuerta = (TInfoPuerta)pTarget.GetInfoEspecial();
			if (pBicho.GetInfoAliado().FlagsLleva.IsSetFlagNum(48u))
			{
				if (tInfoPuerta != null)
				{
					result = ((!Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas()) ? (tInfoPuerta.bCerradaConLLave || tInfoPuerta.bCandada) : true);
				}
			}
			else if (tInfoPuerta.bCerradaConLLave || tInfoPuerta.bCandada)
			{
				if (!Misc.CompruebaPuertaEsUsable(pTarget, pBicho))
				{
					TOrdenUsuario tOrdenUsuario = new TOrdenUsuario();
					tOrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
					ConsoleInteractionHandler.Instance.OpenActionOverlay(I2.Loc.LocalizationManager.GetTranslation("Additionals/DOOR_LOCKED"), tOrdenUsuario);
				}
			}
			else if (tInfoPuerta.bSellada && !Misc.CompruebaPuertaEsUsable(pTarget, pBicho))
			{
				TOrdenUsuario tOrdenUsuario2 = new TOrdenUsuario();
				tOrdenUsuario2.m_Verbo = TOrdenUsuario.Verbo.Val.V_NULO;
				ConsoleInteractionHandler.Instance.OpenActionOverlay(I2.Loc.LocalizationManager.GetTranslation("Additionals/DOOR_SEALED"), tOrdenUsuario2);
			}
		}
		return result;
	}

	/// <summary>
	/// Window-watch row, open only to TPB_CHUSMA actors whose general flag 1048576 is set. A
	/// missing ally info counts as not set. The final false argument is passed through to
	/// Misc.CompruebaPuedeApuntarPorVentana.
	/// </summary>
	public static bool RifleWindowBoi(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (pBicho.GetTipoBicho() != TipoBicho.TPB_CHUSMA)
		{
			return false;
		}
		TInfoAliado infoAliado = pBicho.GetInfoAliado();
		bool puedeVigilarVentana = false;
		if (infoAliado != null)
		{
			puedeVigilarVentana = infoAliado.FlagsGenerales.IsSet(1048576u);
		}
		if (!puedeVigilarVentana)
		{
			return false;
		}
		return Misc.CompruebaPuedeApuntarPorVentana(pTarget, pBicho, false);
	}

	/// <summary>
	/// Relies wholly on Misc.CompruebaBichoEsPuertaDerribable, with the target passed first.
	/// </summary>
	public static bool SmashDoorBoi(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		return Misc.CompruebaBichoEsPuertaDerribable(pTarget, pBicho);
	}

	/// <summary>
	/// Peek from a facade, allowed only while FST_ENFACHADA. PuedeMirarPorVentana excludes that
	/// same state, so for any actor state at most one of the two window-peek rows can pass.
	/// </summary>
	public static bool WallWindowBoi(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA)
		{
			return Misc.CompruebaPuedeMirarPorVentana(pTarget, pBicho);
		}
		return false;
	}

	/// <summary>
	/// Hiding spots marked for small creatures accept only actors flagged FL_BICHO_CANIJO, and only
	/// while a free place remains. Every other target returns true, including one with no hiding
	/// info at all. Example: a small-only spot with 0 free places gives false even for a small
	/// actor.
	/// </summary>
	public static bool HideBoi(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		// Both lookups use 'as', so an info object of another type just yields null instead of
		// throwing.
		TInfoEscondite tInfoEscondite = pTarget.GetInfoEspecial() as TInfoEscondite;
		TInfoEsconditeFosa tInfoEsconditeFosa = pTarget.GetInfoEspecial() as TInfoEsconditeFosa;
		if ((tInfoEscondite != null && tInfoEscondite.EsParaCanijos()) || (tInfoEsconditeFosa != null && tInfoEsconditeFosa.EsParaCanijos()))
		{
			result = pBicho.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_CANIJO);
			if (tInfoEscondite != null && tInfoEscondite.GetNumSitiosLibres() == 0)
			{
				result = false;
			}
			if (tInfoEsconditeFosa != null && tInfoEsconditeFosa.GetNumSitiosLibres() == 0)
			{
				result = false;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Static-weapon use is limited to ID_ARTIFICIERO. The target's cabin must be of type TANQUE or
	/// ESCUPIDOR, the target must not be a TPB_ASIENTOESCONDITE, and the cabin must either have
	/// CalcNumAlemanes equal to 0 or be flagged boardable anyway.
	/// </summary>
	public static bool GunBoi(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (IdAliado.GetIdAliadoPorBicho(pBicho) == IdAliado.Val.ID_ARTIFICIERO)
		{
			CHabitaculo habitaculo = pTarget.GetHabitaculo();
			if (habitaculo != null && pTarget.GetTipoBicho() != TipoBicho.TPB_ASIENTOESCONDITE && (habitaculo.CalcNumAlemanes() == 0 || habitaculo.EsMontableAunHabiendoAlemanes()))
			{
				switch (habitaculo.GetTipo())
				{
				case CHabitaculo.TType.TANQUE:
				case CHabitaculo.TType.ESCUPIDOR:
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A null target gives false; otherwise Misc.CompruebaBichoEsDesactivable decides.
	/// </summary>
	public static bool DetonatorBoi(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (pTarget == null)
		{
			return false;
		}
		return Misc.CompruebaBichoEsDesactivable(pTarget, pBicho);
	}

	/// <summary>
	/// Jump-through is offered only for TPB_VENTANA targets. pTarget is read first, so it must be
	/// non-null.
	/// </summary>
	public static bool PuedeSaltarDesdeAqui(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pTarget.GetTipoBicho() == TipoBicho.TPB_VENTANA)
		{
			result = Misc.CompruebaPuedeSaltarPorVentana(pTarget, pBicho);
		}
		return result;
	}

	/// <summary>
	/// Underwater counterpart of NoEstaBuceandoNiCerrada. It requires FST_BUCEANDO, refuses doors
	/// that report key-locked or sealed, and has no invulnerability bypass.
	/// </summary>
	public static bool EstaBuceandoYNoCerrada(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
		{
			TInfoPuerta tInfoPuerta = (TInfoPuerta)pTarget.GetInfoEspecial();
			if (tInfoPuerta != null)
			{
				result = !tInfoPuerta.EstaCerradaConLLave() && !tInfoPuerta.EstaSellada();
			}
		}
		return result;
	}

	/// <summary>
	/// True if the ally may use cables (FlagsPuedo bit 1024) or is already on a cable. The second
	/// test still works without ally info.
	/// </summary>
	public static bool PuedeUsarCables(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		TInfoAliado infoAliado = pBicho.GetInfoAliado();
		if (infoAliado != null && infoAliado.FlagsPuedo.IsSet(1024u))
		{
			result = true;
		}
		if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Ordinary window peek for non-chusma actors that are neither on a cable nor on a facade;
	/// Misc.CompruebaPuedeMirarPorVentana makes the final call.
	/// </summary>
	public static bool PuedeMirarPorVentana(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
		{
			return false;
		}
		bool result = false;
		if (pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_PASANDO_CABLE && pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENFACHADA)
		{
			result = Misc.CompruebaPuedeMirarPorVentana(pTarget, pBicho);
		}
		return result;
	}

	/// <summary>
	/// Peek from a cable, for a non-chusma actor in FST_PASANDO_CABLE whose ally info names the
	/// cable it hangs from. That cable is handed to Misc.CompruebaPuedeMirarDesdeCable. Ally info
	/// is read without a null test in this state.
	/// </summary>
	public static bool PuedeMirarPorVentanaDesdeCable(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
		{
			return false;
		}
		bool result = false;
		if (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
		{
			TInfoAliado infoAliado = pBicho.GetInfoAliado();
			if (infoAliado.pCableDelQueCuelgo != null && Misc.CompruebaPuedeMirarDesdeCable(pTarget, infoAliado.pCableDelQueCuelgo, pBicho))
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Door peek refuses chusma actors and leaves the rest to Misc.CompruebaPuedeMirarPorPuerta.
	/// </summary>
	public static bool PuedeMirarPorPuerta(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
		{
			return false;
		}
		return Misc.CompruebaPuedeMirarPorPuerta(pTarget, pBicho);
	}

	public static bool PuedeMirarPorEscala(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
		{
			return false;
		}
		return Misc.CompruebaPuedeMirarPorEscala(pTarget, pBicho);
	}

	/// <summary>
	/// Unlike the other peek checks, this one has no chusma test.
	/// </summary>
	public static bool PuedeMirarPorAccesoAEscala(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		return Misc.CompruebaPuedeMirarPorAccesoEscala(pTarget, pBicho);
	}

	/// <summary>
	/// Lockpick check: the ally carries flag 30. PuertaCerradaYLlevaGanzua reuses it.
	/// </summary>
	public static bool LlevaGanzua(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		TInfoAliado infoAliado = pBicho.GetInfoAliado();
		if (infoAliado != null)
		{
			result = infoAliado.FlagsLleva.IsSetFlagNum(30u);
		}
		return result;
	}

	/// <summary>
	/// Forcing a lock needs the lockpick and a door that is both key-locked and forceable. The
	/// direct cast assumes the target info is a TInfoPuerta.
	/// </summary>
	public static bool PuertaCerradaYLlevaGanzua(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (LlevaGanzua(pBicho, pTarget, pFachada))
		{
			TInfoPuerta tInfoPuerta = (TInfoPuerta)pTarget.GetInfoEspecial();
			if (tInfoPuerta.EstaCerradaConLLave() && tInfoPuerta.EsForzable())
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Safe-box variant. It repeats the flag-30 test inline and returns false when the box info is
	/// null.
	/// </summary>
	public static bool CajaCerradaYLlevaGanzua(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		TInfoAliado infoAliado = pBicho.GetInfoAliado();
		if (infoAliado != null && infoAliado.FlagsLleva.IsSetFlagNum(30u))
		{
			TInfoCaja tInfoCaja = (TInfoCaja)pTarget.GetInfoEspecial();
			if (tInfoCaja != null && tInfoCaja.EstaCerradaConLlaves())
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Wire cutters (flag 20) serve two kinds of target: an uncut wire fence, or, when the target
	/// has no TInfoAlambrada, a TPB_TIMON_ZERO_SABOTEABLE.
	/// </summary>
	public static bool LlevaTenazas(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		TInfoAliado infoAliado = pBicho.GetInfoAliado();
		if (infoAliado != null)
		{
			TInfoAlambrada tInfoAlambrada = pTarget.GetInfoEspecial() as TInfoAlambrada;
			if (tInfoAlambrada != null)
			{
				result = infoAliado.FlagsLleva.IsSetFlagNum(20u) && !tInfoAlambrada.bCortada;
			}
			else
			{
				result = infoAliado.FlagsLleva.IsSetFlagNum(20u) && pTarget.GetTipoBicho() == TipoBicho.TPB_TIMON_ZERO_SABOTEABLE;
			}
		}
		return result;
	}

	/// <summary>
	/// True for any ally whose target door is sealed. This method tests no carried-item flag, only
	/// that ally info is present.
	/// </summary>
	public static bool LlevaSopleteYEstaSellada(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pBicho.GetInfoAliado() != null)
		{
			TInfoPuerta tInfoPuerta = (TInfoPuerta)pTarget.GetInfoEspecial();
			if (tInfoPuerta != null)
			{
				result = tInfoPuerta.EstaSellada();
			}
		}
		return result;
	}

	/// <summary>
	/// A closed interior door may be opened when it is not blocked, or in any case under
	/// invulnerability. EsPuertaInteriorAbierta mirrors this for open doors. Both table rows share
	/// mask 4194304 and the same verb, so for a given door at most one of the pair passes.
	/// </summary>
	public static bool EsPuertaInteriorCerrada(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		TInfoPuertaSector tInfoPuertaSector = (TInfoPuertaSector)pTarget.GetInfoEspecial();
		if (tInfoPuertaSector != null && !tInfoPuertaSector.EstaAbierta())
		{
			result = ((!Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas()) ? (!tInfoPuertaSector.EstaBloqueada()) : true);
		}
		return result;
	}

	public static bool EsPuertaInteriorAbierta(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		TInfoPuertaSector tInfoPuertaSector = (TInfoPuertaSector)pTarget.GetInfoEspecial();
		if (tInfoPuertaSector != null && tInfoPuertaSector.EstaAbierta())
		{
			result = ((!Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas()) ? (!tInfoPuertaSector.EstaBloqueada()) : true);
		}
		return result;
	}

	/// <summary>
	/// Mounting check for land rides. A null target gives false.
	/// </summary>
	public static bool PuedoUsarVehiculoTerrestre(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pTarget == null)
		{
			return false;
		}
		// Balloons and seats pass with no driving checks, except a seat whose token is
		// CARCEL_COLGANTE.
		if (pTarget.GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO || (pTarget.GetTipoBicho() == TipoBicho.TPB_ASIENTO && pTarget.GetToken() != "CARCEL_COLGANTE"))
		{
			return true;
		}
		if (pTarget.GetTipoBicho() == TipoBicho.TPB_VEHICULO || pTarget.GetTipoBicho() == TipoBicho.TPB_ANIMAL)
		{
			CFlags flagsConducible = pTarget.GetFlagsConducible();
			CFlags flagsPuedeConducir = pBicho.GetInfoAliado().FlagsPuedeConducir;
			CHabitaculo habitaculo = pTarget.GetHabitaculo();
			// Vehicles and animals need a cabin that is empty per CalcNumAlemanes or boardable
			// anyway, plus two non-zero driving masks that overlap. For example, a conducible mask
			// of 6 and a can-drive mask of 2 share bit 2 and pass, while 6 and 1 do not. Cabin
			// types other than the five listed leave the result false.
			if (habitaculo != null && (habitaculo.CalcNumAlemanes() == 0 || habitaculo.EsMontableAunHabiendoAlemanes()) && flagsConducible.GetVal() != 0 && flagsPuedeConducir.GetVal() != 0 && flagsPuedeConducir.IsAnySet(flagsConducible.GetVal()))
			{
				switch (habitaculo.GetTipo())
				{
				case CHabitaculo.TType.ASIENTO:
				case CHabitaculo.TType.COCHE1:
				case CHabitaculo.TType.COCHE2:
				case CHabitaculo.TType.COCHE3:
				case CHabitaculo.TType.ELEFANTE:
					result = true;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Water vehicle means a cabin whose nFlags has bit 0x20 set. Two table rows use this check,
	/// one with all-zero masks and one with a FlagsUsar mask.
	/// </summary>
	public static bool EsVehiculoAcuatico(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pTarget == null)
		{
			return false;
		}
		CHabitaculo habitaculo = pTarget.GetHabitaculo();
		if (habitaculo != null && (habitaculo.GetnFlags() & 0x20) != 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Entering through a window from a cable is allowed only when the target is the start or end
	/// window of the cable the actor hangs from.
	/// </summary>
	public static bool EstaEnCableYEsVentanaAsociada(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pTarget != null && pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PASANDO_CABLE)
		{
			TInfoAliado infoAliado = pBicho.GetInfoAliado();
			if (infoAliado.pCableDelQueCuelgo != null && (pTarget == infoAliado.pCableDelQueCuelgo.GetVentanaFinal() || pTarget == infoAliado.pCableDelQueCuelgo.GetVentanaInicial()))
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Facade entry for ID_RATERO while on a facade, aimed at any TPB_VENTANA target. This method
	/// checks no link between facade and window.
	/// </summary>
	public static bool EstaEnFachadaYEsVentanaAsociada(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pTarget != null && pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA && IdAliado.GetIdAliadoPorBicho(pBicho) == IdAliado.Val.ID_RATERO && pTarget.GetTipoBicho() == TipoBicho.TPB_VENTANA)
		{
			return true;
		}
		return result;
	}

	/// <summary>
	/// Only the facade argument and the actor are used; the target is ignored.
	/// </summary>
	public static bool PuedeTreparPorFachada(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		return Misc.CompruebaPuedeTreparPorFachada(pFachada, pBicho);
	}

	/// <summary>
	/// Gagging needs ally permission bit 262144 and a stunned target. A null actor or null target
	/// gives false.
	/// </summary>
	public static bool PuedeAmordazarABicho(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pBicho != null && pTarget != null)
		{
			TInfoAliado infoAliado = pBicho.GetInfoAliado();
			if (infoAliado != null && infoAliado.FlagsPuedo.IsSet(262144u) && pTarget.EstaAtontado())
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Picking up a body needs only that the actor is on a grid cell and is not chusma; the target
	/// is not inspected.
	/// </summary>
	public static bool PickUpBody(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (pBicho.GetCuadricula() == null || pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Pickup succeeds when the target's pickup mask and the ally's can-pick-up mask are both
	/// non-zero and share a bit. For example, 5 and 4 pass, and 5 and 2 do not.
	/// </summary>
	public static bool PickUpObjects(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		CFlags flagsCogible = pTarget.GetFlagsCogible();
		CFlags flagsPuedeCoger = pBicho.GetInfoAliado().FlagsPuedeCoger;
		if (flagsCogible.GetVal() != 0 && flagsPuedeCoger.GetVal() != 0 && flagsPuedeCoger.IsAnySet(flagsCogible.GetVal()))
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Examining needs a non-chusma actor and a target that is on a grid cell and not in the middle
	/// of dying.
	/// </summary>
	public static bool ExamineBoi(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
		{
			return false;
		}
		if (pTarget.GetCuadricula() == null || pTarget.EstaMuriendo())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// On map index 14, a target with Yippee flag 2 is handled as a ladder whose info is cast to
	/// TInfoEscala; it can be acted on only while not yet deployed. Any other target is left to
	/// Misc.EsBichoActivable.
	/// </summary>
	public static bool RandomThingsYouCanInteractWithInVerySpecificSituationsIHateThisGame(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (MapData.Instance().GetMapIndex() == 14 && pTarget != null && pTarget.FlagsYippee_IsSet(2u))
		{
			return !((TInfoEscala)pTarget.GetInfoEspecial()).EstaDesplegada();
		}
		if (Misc.EsBichoActivable(pTarget, pBicho))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shared by the ladder-with-pad row and the grappling-hook row; both are refused while the
	/// actor is already climbing.
	/// </summary>
	public static bool NoEstoyYaEscalando(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ESCALANDO)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Defusing needs ally info, carried flag 26, a positive Misc.CompruebaPuedeDesactivarBomba and
	/// a target not flagged FC_MINA, so mines never pass this row.
	/// </summary>
	public static bool PuedeDesactivarExplosivo(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		bool result = false;
		if (pBicho.GetInfoAliado() != null && pBicho.GetInfoAliado().FlagsLleva.IsSetFlagNum(26u) && Misc.CompruebaPuedeDesactivarBomba(pTarget, pBicho) && !pTarget.GetFlagsCogible().IsSet(CBicho.TFlagsCoger.FC_MINA))
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The telephone is offered to ID_NATACHA only.
	/// </summary>
	public static bool PhoneBoi(CBicho pBicho, CBicho pTarget, CFachada pFachada)
	{
		if (IdAliado.GetIdAliadoPorBicho(pBicho) == IdAliado.Val.ID_NATACHA)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Refused only while the target's behaviour is a CAliadoScript running an animation
	/// (STE_EJECUTANDO). Targets with another behaviour type, or none, pass.
	/// </summary>
	public static bool FreeBoi(CBicho pBicho, CBicho target, CFachada pFachada)
	{
		CAliadoScript cAliadoScript = target.GetCompor() as CAliadoScript;
		if (cAliadoScript != null && cAliadoScript.GetEstadoAnimacion() == CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sea-mine defusing is offered to ID_LANCHERO only.
	/// </summary>
	public static bool AquaMineBoi(CBicho pBicho, CBicho target, CFachada pFachada)
	{
		if (IdAliado.GetIdAliadoPorBicho(pBicho) == IdAliado.Val.ID_LANCHERO)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Lift use is offered for both lift types, and a null target gives false.
	/// </summary>
	public static bool LiftBoi(CBicho pBicho, CBicho target, CFachada pFachada)
	{
		if (target != null)
		{
			if (target.GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS || target.GetTipoBicho() == TipoBicho.TPB_ASCENSOR)
			{
				return true;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Item-row predicates take only the actor and read ally info without a null test. Decoy state
	/// lives in general flags 4 (on) and 8 (off).
	/// </summary>
	public static bool HaySenueloEncendido(CBicho pBicho)
	{
		return pBicho.GetInfoAliado().FlagsGenerales.IsSet(4u);
	}

	public static bool HaySenueloApagado(CBicho pBicho)
	{
		return pBicho.GetInfoAliado().FlagsGenerales.IsSet(8u);
	}

	/// <summary>
	/// Suit tests compare the ally's TipoTraje with the diving and snow suits.
	/// </summary>
	public static bool VaDeBuzo(CBicho pBicho)
	{
		return pBicho.GetInfoAliado().TipoTraje == TTipoTraje.TRAJEBUZO;
	}

	public static bool LlevaTrajeNieve(CBicho pBicho)
	{
		return pBicho.GetInfoAliado().TipoTraje == TTipoTraje.TRAJENIEVE;
	}

	/// <summary>
	/// FlagsPuedo bits 64 and 128 gate the emerge and submerge item rows.
	/// </summary>
	public static bool PuedeEmerger(CBicho pBicho)
	{
		return pBicho.GetInfoAliado().FlagsPuedo.IsSet(64u);
	}

	public static bool PuedeSumergirse(CBicho pBicho)
	{
		return pBicho.GetInfoAliado().FlagsPuedo.IsSet(128u);
	}

	/// <summary>
	/// The bark-distraction item is offered to ID_WHISKY only.
	/// </summary>
	public static bool PuedeLadrar(CBicho pBicho)
	{
		bool result = false;
		if (IdAliado.GetIdAliadoPorBicho(pBicho) == IdAliado.Val.ID_WHISKY)
		{
			result = true;
		}
		return result;
	}
}
