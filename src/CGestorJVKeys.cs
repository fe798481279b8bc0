/// <summary>
/// Keeps one static table, indexed by TJVKey value, that pairs each key action with a text name and
/// a boolean flag. InicializarTablaJVKeys fills the table through InitElemento. After that,
/// GetEnumJVKey and its wrappers turn a name into an enum value by a linear scan, and
/// GetNombreJVKey and GetEsConsultableDirectamenteJVKey read an entry back by enum value. All state
/// lives in the single static array, which every caller shares. Name lookups can only find names
/// that InicializarTablaJVKeys has already written, so it must run before them.
/// </summary>
public class CGestorJVKeys
{
	/// <summary>
	/// The constructor has no body; every field and method here is static, so no instance is needed
	/// to use the table.
	/// </summary>
	public CGestorJVKeys()
	{
	}

	/// <summary>
	/// Makes one InitElemento call per action, 208 in all, which equals the table length. Each call
	/// writes the slot whose index is the enum value, so the order of the calls below does not
	/// decide where an entry lands. A missing call leaves that slot's name unset, and a repeated
	/// enum value makes the later call overwrite the earlier one. Running the method again writes
	/// the same values over themselves.
	/// </summary>
	public static void InicializarTablaJVKeys()
	{
		// The third argument sets the flag that GetEsConsultableDirectamenteJVKey reads back; it
		// is true for the scroll, zoom and camera entries in this block.
		CGestorJVKeys.InitElemento(TJVKey.JVK_SCROLLYZOOM_RAPIDO, "SCROLLYZOOM_RAPIDO", true);
		// Each literal is the exact text that GetEnumJVKey compares against, so changing a string
		// here changes which input name resolves to that action.
		CGestorJVKeys.InitElemento(TJVKey.JVK_SCROLLYZOOM_LENTO, "SCROLLYZOOM_LENTO", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_ZOOM_IN, "ZOOM_IN", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_ZOOM_OUT, "ZOOM_OUT", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_ZOOM_NORMAL, "ZOOM_NORMAL", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SCROLL_UP, "SCROLL_UP", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SCROLL_DOWN, "SCROLL_DOWN", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SCROLL_LEFT, "SCROLL_LEFT", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SCROLL_RIGHT, "SCROLL_RIGHT", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CAMARA_LEFT, "CAMARA_LEFT", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CAMARA_RIGHT, "CAMARA_RIGHT", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CAMARA_UP, "CAMARA_UP", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CAMARA_DOWN, "CAMARA_DOWN", true);
		// TOGGLE_INTERFAZ is the first entry to pass false; OJO through INTERROGACION below also
		// pass false, while the cursor and FLASHEAR entries pass true.
		CGestorJVKeys.InitElemento(TJVKey.JVK_TOGGLE_INTERFAZ, "TOGGLE_INTERFAZ", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CURSOR_SENSIBLE, "CURSOR_SENSIBLE", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CURSOR_ARMAS, "CURSOR_ARMAS", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CURSOR_VISTA_A, "CURSOR_VISTA_A", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CURSOR_VISTA_B, "CURSOR_VISTA_B", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CURSOR_CAMARA, "CURSOR_CAMARA", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CURSOR_GIRA_INTERIOR, "CURSOR_GIRA_INTERIOR", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CURSOR_CAMARA_LEFT, "CURSOR_CAMARA_LEFT", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CURSOR_CAMARA_RIGHT, "CURSOR_CAMARA_RIGHT", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_DESACTIVAR_CHIVATO, "DESACTIVAR_CHIVATO", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_ACTIVAR_CHIVATO, "ACTIVAR_CHIVATO", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_QUITAPONUNO_MULTISELECCION, "QUITAPONUNO_MULTISELECCION", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_DESACTIVAR_CURSOR_ACTIVO, "DESACTIVAR_CURSOR_ACTIVO", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_BICHO, "SELECCIONAR_BICHO", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_USAR_CURSOR_ACTIVO, "USAR_CURSOR_ACTIVO", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_OJO, "OJO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BRUJULA, "BRUJULA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CAMARA, "CAMARA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_MAPA, "MAPA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_INTERROGACION, "INTERROGACION", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_FLASHEAR_OBJETOS, "FLASHEAR_OBJETOS", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_FLASHEAR_ENEMIGOS, "FLASHEAR_ENEMIGOS", true);
		// From here on, every BOTON_ entry passes false, up to the vehicle block.
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SALIR, "BOTON_SALIR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SENUELO, "BOTON_SENUELO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SENUELOON, "BOTON_SENUELOON", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SENUELOOFF, "BOTON_SENUELOOFF", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_TECLADOON, "BOTON_TECLADOON", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_TECLADOOFF, "BOTON_TECLADOOFF", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ZODIAK, "BOTON_ZODIAK", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_MANO, "BOTON_MANO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_INSIGNIA, "BOTON_INSIGNIA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ESPIAMIRAR, "BOTON_ESPIAMIRAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ESPIAIRA, "BOTON_ESPIAIRA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SUMERGIR, "BOTON_SUMERGIR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_EMERGER, "BOTON_EMERGER", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_EXAMINAR, "BOTON_EXAMINAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_REPARAR, "BOTON_REPARAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_GRANADA, "BOTON_GRANADA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_MINA, "BOTON_MINA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_MINACONTRACARRO, "BOTON_MINACONTRACARRO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SILBATO, "BOTON_SILBATO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_BOTIQUIN, "BOTON_BOTIQUIN", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_PONER_TRAJENIEVE, "BOTON_PONER_TRAJENIEVE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_QUITAR_TRAJENIEVE, "BOTON_QUITAR_TRAJENIEVE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ASOMAR, "BOTON_ASOMAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_APUNTARVENTANA, "BOTON_APUNTARVENTANA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_INT_EXT_VEHICULO, "BOTON_INT_EXT_VEHICULO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ACTIVADOR, "BOTON_ACTIVADOR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_TENAZAS, "BOTON_TENAZAS", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SOPLETE, "BOTON_SOPLETE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_DETECTOR, "BOTON_DETECTOR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_PRISMATICOS, "BOTON_PRISMATICOS", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_BOMBA_ACT, "BOTON_BOMBA_ACT", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_BOMBA, "BOTON_BOMBA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_CABLETRAMPA, "BOTON_CABLETRAMPA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_CEPO, "BOTON_CEPO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_PALA, "BOTON_PALA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_PISTOLA, "BOTON_PISTOLA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_LANZALLAMAS, "BOTON_LANZALLAMAS", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_BAZOOKA, "BOTON_BAZOOKA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_RIFLE, "BOTON_RIFLE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_METRALLETA, "BOTON_METRALLETA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_RIFLECORTO, "BOTON_RIFLECORTO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ROMPER_CUELLO, "BOTON_ROMPER_CUELLO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_CUCHILLO, "BOTON_CUCHILLO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ARPON, "BOTON_ARPON", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_PINTALABIOS, "BOTON_PINTALABIOS", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_LADRARDISTRAER, "BOTON_LADRARDISTRAER", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_BOTELLA, "BOTON_BOTELLA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_INTERROGAR, "BOTON_INTERROGAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_DISFRAZSOLDADO, "BOTON_DISFRAZSOLDADO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_DISFRAZPATRULLERO, "BOTON_DISFRAZPATRULLERO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_DISFRAZCABO, "BOTON_DISFRAZCABO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_DISFRAZOFICIAL, "BOTON_DISFRAZOFICIAL", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ATONTAR, "BOTON_ATONTAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_GOLPEAR_PARED, "BOTON_GOLPEAR_PARED", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_AMORDAZAR, "BOTON_AMORDAZAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_PONER_TRAJE_BUZO, "BOTON_PONER_TRAJE_BUZO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_QUITAR_TRAJE_BUZO, "BOTON_QUITAR_TRAJE_BUZO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_PONER_VESTIDONATACHA, "BOTON_PONER_VESTIDONATACHA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_QUITAR_VESTIDONATACHA, "BOTON_QUITAR_VESTIDONATACHA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SALTAR_ZODIAK, "BOTON_SALTAR_ZODIAK", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_GANZUA, "BOTON_GANZUA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_JERINGUILLA, "BOTON_JERINGUILLA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ENTERRARSE, "BOTON_ENTERRARSE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_EMPUJAR, "BOTON_EMPUJAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_NOATACAR, "BOTON_NOATACAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ATACAR, "BOTON_ATACAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_AP_DEPIE, "BOTON_AP_DEPIE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_AP_TUMBADO, "BOTON_AP_TUMBADO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_AP_ARRODILLADO, "BOTON_AP_ARRODILLADO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_AP_ALIADO, "BOTON_AP_ALIADO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_APVEN, "BOTON_APVEN", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SIGUEME, "BOTON_SIGUEME", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_QUEDATE, "BOTON_QUEDATE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_LLAVE, "BOTON_LLAVE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_TIRACHINAS, "BOTON_TIRACHINAS", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_PONER_TRAJEPRESO, "BOTON_PONER_TRAJEPRESO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_QUITAR_TRAJEPRESO, "BOTON_QUITAR_TRAJEPRESO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_MUNECO, "BOTON_MUNECO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_TABACO, "BOTON_TABACO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_PEGARSE_BICHO, "BOTON_PEGARSE_BICHO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ESCALA, "BOTON_ESCALA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ESCALA_SABANAS, "BOTON_ESCALA_SABANAS", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_LATA_COMIDA, "BOTON_LATA_COMIDA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_BOMBA_GAS, "BOTON_BOMBA_GAS", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_AGACHARSE, "BOTON_AGACHARSE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_LEVANTARSE_NORMAL, "BOTON_LEVANTARSE_NORMAL", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_BOMBAHUMO, "BOTON_BOMBAHUMO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_GOLPEAR_CON_BOTELLA, "BOTON_GOLPEAR_CON_BOTELLA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_NARCOTICOS, "BOTON_NARCOTICOS", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_GARFIO, "BOTON_GARFIO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_COGER_ZODIAK, "BOTON_COGER_ZODIAK", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_COMIDAPERRO, "BOTON_COMIDAPERRO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_BOTELLA_NARCOTIZADA, "BOTON_BOTELLA_NARCOTIZADA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_DESPEGAR, "BOTON_DESPEGAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ATERRIZAR, "BOTON_ATERRIZAR", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_SOLTAR_A_WHISKY, "BOTON_SOLTAR_A_WHISKY", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ASOMAR_BUCEANDO, "BOTON_ASOMAR_BUCEANDO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_DESASOMAR_BUCEANDO, "BOTON_DESASOMAR_BUCEANDO", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_COMIDAPECES, "BOTON_COMIDAPECES", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_COMIDAPERRO_NARCOTIZADA, "BOTON_COMIDAPERRO_NARCOTIZADA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_DISFRAZCIVIL, "BOTON_DISFRAZCIVIL", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_MOLOTOV, "BOTON_MOLOTOV", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_LEVANTARSEM, "BOTON_LEVANTARSEM", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_AGACHARSEM, "BOTON_AGACHARSEM", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_ATACAR_MULTI, "BOTON_ATACAR_MULTI", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_NOATACAR_MULTI, "BOTON_NOATACAR_MULTI", false);
		// The vehicle movement entries and EMERGER, SUMERGIR and AGACHARSE_LEVANTARSE pass true;
		// every entry after them passes false.
		CGestorJVKeys.InitElemento(TJVKey.JVK_VEHICULO_LEFT, "VEHICULO_LEFT", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_VEHICULO_RIGHT, "VEHICULO_RIGHT", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_VEHICULO_UP, "VEHICULO_UP", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_VEHICULO_DOWN, "VEHICULO_DOWN", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_VEHICULO_TURBO, "VEHICULO_TURBO", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_VEHICULO_SUPERTURBO, "VEHICULO_SUPERTURBO", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_EMERGER, "EMERGER", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SUMERGIR, "SUMERGIR", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_AGACHARSE_LEVANTARSE, "AGACHARSE_LEVANTARSE", true);
		CGestorJVKeys.InitElemento(TJVKey.JVK_BOTON_FLAUTA, "BOTON_FLAUTA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_DESELECCIONAR_INTERFACES, "DESELECCIONAR_INTERFACES", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_1, "SELECCIONAR_ALIADO_1", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_2, "SELECCIONAR_ALIADO_2", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_3, "SELECCIONAR_ALIADO_3", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_4, "SELECCIONAR_ALIADO_4", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_5, "SELECCIONAR_ALIADO_5", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_6, "SELECCIONAR_ALIADO_6", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_7, "SELECCIONAR_ALIADO_7", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_8, "SELECCIONAR_ALIADO_8", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_9, "SELECCIONAR_ALIADO_9", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_1, "SELECCIONAR_ALIADO_MULTIPLE_1", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_2, "SELECCIONAR_ALIADO_MULTIPLE_2", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_3, "SELECCIONAR_ALIADO_MULTIPLE_3", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_4, "SELECCIONAR_ALIADO_MULTIPLE_4", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_5, "SELECCIONAR_ALIADO_MULTIPLE_5", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_6, "SELECCIONAR_ALIADO_MULTIPLE_6", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_7, "SELECCIONAR_ALIADO_MULTIPLE_7", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_8, "SELECCIONAR_ALIADO_MULTIPLE_8", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ALIADO_MULTIPLE_9, "SELECCIONAR_ALIADO_MULTIPLE_9", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_SIGUIENTE_CHUSMA, "SELECCIONAR_SIGUIENTE_CHUSMA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_ANTERIOR_CHUSMA, "SELECCIONAR_ANTERIOR_CHUSMA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CREAR_GRUPO_1, "CREAR_GRUPO_1", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CREAR_GRUPO_2, "CREAR_GRUPO_2", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CREAR_GRUPO_3, "CREAR_GRUPO_3", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CREAR_GRUPO_4, "CREAR_GRUPO_4", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CREAR_GRUPO_5, "CREAR_GRUPO_5", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CREAR_GRUPO_6, "CREAR_GRUPO_6", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CREAR_GRUPO_7, "CREAR_GRUPO_7", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CREAR_GRUPO_8, "CREAR_GRUPO_8", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_CREAR_GRUPO_9, "CREAR_GRUPO_9", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_GRUPO_1, "SELECCIONAR_GRUPO_1", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_GRUPO_2, "SELECCIONAR_GRUPO_2", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_GRUPO_3, "SELECCIONAR_GRUPO_3", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_GRUPO_4, "SELECCIONAR_GRUPO_4", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_GRUPO_5, "SELECCIONAR_GRUPO_5", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_GRUPO_6, "SELECCIONAR_GRUPO_6", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_GRUPO_7, "SELECCIONAR_GRUPO_7", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_GRUPO_8, "SELECCIONAR_GRUPO_8", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_SELECCIONAR_GRUPO_9, "SELECCIONAR_GRUPO_9", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_QUICK_SAVE, "QUICK_SAVE", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_QUICK_LOAD, "QUICK_LOAD", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_IR_A_MENU, "IR_A_MENU", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_PAUSA, "PAUSA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_FULL_SCREEN, "FULL_SCREEN", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_PINTAR_SONIDOS, "PINTAR_SONIDOS", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_VIDEO_640X480, "VIDEO_640X480", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_VIDEO_800X600, "VIDEO_800X600", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_VIDEO_1024X768, "VIDEO_1024X768", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_VIDEO_1280X720, "VIDEO_1280X720", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_FORMATO_ESCRITORIO_1, "FORMATO_ESCRITORIO_1", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_FORMATO_ESCRITORIO_2, "FORMATO_ESCRITORIO_2", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_FORMATO_ESCRITORIO_3, "FORMATO_ESCRITORIO_3", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_FORMATO_ESCRITORIO_4, "FORMATO_ESCRITORIO_4", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_FORMATO_ESCRITORIO_5, "FORMATO_ESCRITORIO_5", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_FORMATO_ESCRITORIO_6, "FORMATO_ESCRITORIO_6", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_AYUDA, "AYUDA", false);
		CGestorJVKeys.InitElemento(TJVKey.JVK_TECLEAR_CHAT, "TECLEAR_CHAT", false);
		// Runs after the table is filled; its body is empty, so it leaves the table as it is.
		CGestorJVKeys.AsegurarQueTablaInfoJVKeysEstaCorrecta();
	}

	/// <summary>
	/// Maps a name back to its TJVKey by scanning slots 0 to 207 in order, and returns JVK_NINGUNA
	/// when no slot name matches. Example: for "ZOOM_IN", the scan reaches the slot written for
	/// JVK_ZOOM_IN, Base.EqualStringNoCase reports a match, and that slot index is cast back to
	/// TJVKey, giving JVK_ZOOM_IN.
	/// </summary>
	public static TJVKey GetEnumJVKey(string pszNombre)
	{
		CGestorJVKeys.AsegurarQueTablaInfoJVKeysEstaCorrecta();
		TJVKey tjvkey = TJVKey.JVK_NINGUNA;
		// The bound 208 must match the array length. The second condition ends the scan at the
		// first match, so if two slots held the same name, the lower index would win.
		for (uint i = 0U; i < 208U && tjvkey == TJVKey.JVK_NINGUNA; i += 1U)
		{
			// The stored name comes first and the caller's text second. Slots that InitElemento
			// never wrote keep whatever name they were created with.
			if (Base.EqualStringNoCase(CGestorJVKeys.m_aInfoJVKeys[(int)i].pszNombre, pszNombre))
			{
				// Casting the index back to TJVKey works because InitElemento stores each entry at
				// the index equal to its enum value.
				tjvkey = (TJVKey)i;
			}
		}
		// When nothing matched, this is still the starting JVK_NINGUNA.
		return tjvkey;
	}

	/// <summary>
	/// Does the same lookup but returns the enum's numeric value, which for a found name is also
	/// its table index. An unknown name yields the numeric value of JVK_NINGUNA.
	/// </summary>
	public static uint GetIndJVKey(string pszNombre)
	{
		return (uint)CGestorJVKeys.GetEnumJVKey(pszNombre);
	}

	/// <summary>
	/// Sets pErr to 0 and then does the plain lookup. pErr is 0 on return whether or not the name
	/// matched, so an unknown name shows up only as a JVK_NINGUNA result.
	/// </summary>
	public static TJVKey GetEnumJVKey_Err(string pszNombre, string pszSitio, ref int pErr)
	{
		pErr = 0;
		return CGestorJVKeys.GetEnumJVKey(pszNombre);
	}

	/// <summary>
	/// Numeric form of GetEnumJVKey_Err, with the same pErr behaviour.
	/// </summary>
	public static uint GetIndJVKey_Err(string pszNombre, string pszSitio, ref int pErr)
	{
		return (uint)CGestorJVKeys.GetEnumJVKey_Err(pszNombre, pszSitio, ref pErr);
	}

	/// <summary>
	/// Reads the name straight from the slot at the enum's value, with no range check. A value
	/// below 0 or above 207 throws IndexOutOfRangeException. Before InicializarTablaJVKeys runs,
	/// the result is whatever name the slot was created with.
	/// </summary>
	public static string GetNombreJVKey(TJVKey JVKey)
	{
		return CGestorJVKeys.m_aInfoJVKeys[(int)JVKey].pszNombre;
	}

	/// <summary>
	/// Uses the same direct index as GetNombreJVKey and returns the flag passed as InitElemento's
	/// third argument; for example, JVK_ZOOM_IN gives true and JVK_BOTON_PISTOLA gives false.
	/// </summary>
	public static bool GetEsConsultableDirectamenteJVKey(TJVKey JVKey)
	{
		return CGestorJVKeys.m_aInfoJVKeys[(int)JVKey].bSePuedeConsultarDirectamente;
	}

	/// <summary>
	/// Called after the table is filled and at the start of each GetEnumJVKey; with an empty body,
	/// it changes nothing and checks nothing.
	/// </summary>
	private static void AsegurarQueTablaInfoJVKeysEstaCorrecta()
	{
	}

	/// <summary>
	/// Writes both fields of the entry already at index (int)JVKey instead of storing a new object,
	/// so that slot must already hold an instance. An enum value below 0 or of 208 or more throws
	/// IndexOutOfRangeException.
	/// </summary>
	private static void InitElemento(TJVKey JVKey, string pszLit, bool bSePuedeConsultarDirectamente)
	{
		CGestorJVKeys.m_aInfoJVKeys[(int)JVKey].pszNombre = pszLit;
		CGestorJVKeys.m_aInfoJVKeys[(int)JVKey].bSePuedeConsultarDirectamente = bSePuedeConsultarDirectamente;
	}

	/// <summary>
	/// The static initializer runs before any static member of the class is first used, so the
	/// array exists before InicializarTablaJVKeys. Its length of 208 is repeated as the scan bound
	/// in GetEnumJVKey and equals the number of InitElemento calls, so all three must change
	/// together. Because TInfoJVKey is a class, the array holds references, and InitElemento relies
	/// on Arrays.NewArray having put an instance in every slot.
	/// </summary>
	private static CGestorJVKeys.TInfoJVKey[] m_aInfoJVKeys = Arrays.NewArray<CGestorJVKeys.TInfoJVKey>(208);

	/// <summary>
	/// One table entry. Its position in the array, not any field, ties it to its TJVKey.
	/// </summary>
	private class TInfoJVKey
	{
		/// <summary>
		/// The text that GetEnumJVKey matches and GetNombreJVKey returns.
		/// </summary>
		public string pszNombre;

		/// <summary>
		/// The value returned by GetEsConsultableDirectamenteJVKey.
		/// </summary>
		public bool bSePuedeConsultarDirectamente;
	}
}
