using System;
using UnityEngine;


/// <summary>
/// Selects whether a shadow is fading in, fading out or holding steady; NONE is the zero value, so
/// a default-initialized field means no fade.
/// </summary>
public enum ShadowFade
{
	NONE,
	IN,
	OUT,
}

/// <summary>
/// Shot kinds. TO_NULO is the zero value, so an unset shot kind reads as no shot.
/// </summary>
public enum TAUT_TipoDisparo
{
	TO_NULO,
	TO_BICHO,
	TO_DUMMY,
	TO_POSICION,
	TO_FOGUEO_CONDESTINO,
	TO_FOGUEO_SINDESTINO,
	TO_FALLADO,
}

public enum TEnmAccionPiloto
{
	AP_MOVIMIENTO,
	AP_MOVIMIENTO_TURBO,
	AP_MOVIMIENTO_SUPERTURBO,
	AP_PARADA,
	AP_PAUSA,
	AP_DESPAUSA,
}

public enum TEstadoSalud
{
	NORMAL,
	DEBIL,
	INERTE,
}

/// <summary>
/// Progress of a path follower: stopped, running, done or failed. FPF_PARADO is zero, so a fresh
/// value reads as stopped.
/// </summary>
public enum TEstadoFachadaPathFollower
{
	FPF_PARADO,
	FPF_EJECUTANDO,
	FPF_CUMPLIDO,
	FPF_FALLADO,
}

/// <summary>
/// TAVD_ALTURA_MAX equals 4, the count of real heights, and can size arrays indexed by the heights
/// before it.
/// </summary>
public enum TAlturasVisionDummysVentana
{
	TAVD_ALTURA_0,
	TAVD_ALTURA_1,
	TAVD_ALTURA_2,
	TAVD_ALTURA_3,
	TAVD_ALTURA_MAX,
};

public enum TEstadoFacial {
	F_NORMAL, 
	F_HABLANDO, 
	F_AFIRMANDO, 
	F_ESFORZANDOSE, 
	F_HERIDO, 
	F_NEGANDO, 
	F_SIGILOSO,
	F_CADAVER};

/// <summary>
/// Movement states of a vehicle, including the inflate, deflate and puncture states used by
/// inflatable craft.
/// </summary>
public enum TEstadoMovVehiculo { ST_INACTIVO, ST_ARRANCANDO, ST_RALENTI, ST_MOVIENDOSE, ST_MOVIENDOSE_RAPIDO, ST_MOVIENDOSE_SUPER_RAPIDO, ST_APAGANDO, ST_INFLANDOSE, ST_DESINFLANDOSE, ST_PINCHANDOSE  };

public enum TAspectoFacial	{F_ASP_NORMAL,F_ASP_AHOGADO,F_ASP_CONGELADO,F_ASP_HERIDO,F_ASP_MUY_HERIDO} ;

/// <summary>
/// Each face look keeps the same integer as its TAspectoFacial entry, so casts between the two
/// enums keep the same look. A new TAspectoFacial entry needs a matching entry here before
/// ASPECTO_ULTIMO.
/// </summary>
public enum TAspectosCaras3D
{
	ASPECTO_CARA_NORMAL = TAspectoFacial.F_ASP_NORMAL,
	ASPECTO_CARA_AHOGADO = TAspectoFacial.F_ASP_AHOGADO,
	ASPECTO_CARA_CONGELADO = TAspectoFacial.F_ASP_CONGELADO,
	ASPECTO_CARA_HERIDO = TAspectoFacial.F_ASP_HERIDO,
	ASPECTO_CARA_MUY_HERIDO = TAspectoFacial.F_ASP_MUY_HERIDO,

	/// <summary>
	/// Takes the value after ASPECTO_CARA_MUY_HERIDO, so it equals 5, the count of face looks.
	/// </summary>
	ASPECTO_ULTIMO ,


	/// <summary>
	/// English aliases that share values with the entries above. NUM_FACE_APPEARANCES follows
	/// VERY_INJURED_FACE_APPEARANCE and so also equals 5, the same as ASPECTO_ULTIMO.
	/// </summary>
	NORMAL_FACE_APPEARANCE = ASPECTO_CARA_NORMAL,
	DROWNED_FACE_APPEARANCE = ASPECTO_CARA_AHOGADO,
	FROZEN_FACE_APPEARANCE = ASPECTO_CARA_CONGELADO,
	INJURED_FACE_APPEARANCE = ASPECTO_CARA_HERIDO,
	VERY_INJURED_FACE_APPEARANCE = ASPECTO_CARA_MUY_HERIDO,
	NUM_FACE_APPEARANCES,

};

public enum TEstadoInternoGloboAerostatico { E_GA_INACTIVO, E_GA_SUBIENDO, E_GA_BAJANDO, E_GA_FLOTANDO, E_GA_YENDO, ASPAS_ROTAS_Y_NO_LE_VEN_BICHO, ASPAS_ROTAS_Y_ME_ACABAN_DE_VER, ATADO_Y_ME_ACABAN_DE_VER, CONTINUO_ME_NECESITA_VISIBLE };

public enum TEstadoPublicoGloboAerostatico { E_ACTIVO, E_CUMPLIDO, E_FALLADO };




/// <summary>
/// Backed by uint so that TAS_INDEFINIDO can hold 0xFFFFFFFF; the named attitudes run from 0 to 9.
/// </summary>
public enum TActitudScript : uint
{
	TAS_DISPARANDO_APOSTADO,
	TAS_ESPERANDO_PARA_APOSTARSE,
	TAS_CORRIENDO_Y_DISPARANDO,
	TAS_ACERCANDO,
	TAS_APOSTADO,
	TAS_CORRIENDO,
	TAS_ANDANDO_TRANQUILO,
	TAS_TUMBADO_ASUSTADO,
	TAS_DISPARANDO,
	TAS_RESERVA,
	TAS_INDEFINIDO=0xFFFFFFFF
};


/// <summary>
/// Callback type that receives a game event together with a CMsb.
/// </summary>
public delegate void TFuncionEvento(TEvento pEvento, CMsb pMsb);

/// <summary>
/// Bit flags, so values can be OR-ed together; FL_FLASH_NINGUNO is the empty set.
/// </summary>
public enum TFlagsFlash
{
	FL_FLASH_NINGUNO = 0,
	FL_FLASH_OBJETOS_MUNDO = 0x0001,
	FL_FLASH_OBJETOS_LIBRETA = 0x0002,
	FL_FLASH_ENEMIGOS = 0x0004,
	FL_FLASH_ENEMIGOS_POR_CAMBIO_ESCENARIO = 0x0008,
};

public enum TClipRes
{
	QL_CLIP_TOTOUT ,
	QL_CLIP,
	QL_TOTIN
};

/// <summary>
/// FL_MOVIMIENTO_A_PECHO and FL_FACHADA_USA_TODO share the value 1, so a value of 1 cannot tell
/// them apart.
/// </summary>
public enum TFachadaPathToolFlags
{
	FL_MOVIMIENTO_A_PECHO = 0x0001	,
	FL_FACHADA_USA_NADA = 0x0000,	
	FL_FACHADA_USA_TODO = 0x0001

};

/// <summary>
/// FC_INVERTIR and FC_O_SINSCRIPT use the two top bits, which is why the enum is backed by UInt32.
/// Every default is FC_VIVOS (4), except the one for TC_CON_SCRIPT, which is 1 | 4 = 5.
/// </summary>
public enum TFlagsCriSelBi : System.UInt32
{
	FC_DISPONIBLES   = 0x00000001 ,
	FC_SINSCRIPT     = 0x00000002 ,
	FC_VIVOS         = 0x00000004 ,
	FC_INVERTIR   	 = 0x40000000,
	FC_O_SINSCRIPT   = 0x80000000,
	FC_POR_DEFECTO	= FC_VIVOS,
	FC_POR_DEFECTO__TC_BICHO = FC_POR_DEFECTO,
	FC_POR_DEFECTO__TC_MIEMBRO = FC_POR_DEFECTO,
	FC_POR_DEFECTO__TC_CUALQUIERA = FC_POR_DEFECTO,
	FC_POR_DEFECTO__TC_CON_SCRIPT = FC_DISPONIBLES | FC_POR_DEFECTO,
	FC_POR_DEFECTO__TC_OCUPA_POSPREDEF= FC_POR_DEFECTO
} ;

public enum TJVKey
{
	JVK_SCROLLYZOOM_RAPIDO,
	JVK_SCROLLYZOOM_LENTO,
	JVK_ZOOM_IN,
	JVK_ZOOM_OUT,
	JVK_ZOOM_NORMAL,
	JVK_SCROLL_UP,
	JVK_SCROLL_DOWN,
	JVK_SCROLL_LEFT,
	JVK_SCROLL_RIGHT,
	JVK_CAMARA_LEFT,
	JVK_CAMARA_RIGHT,
	JVK_CAMARA_UP,
	JVK_CAMARA_DOWN,
	JVK_TOGGLE_INTERFAZ,
	JVK_CURSOR_SENSIBLE,
	JVK_CURSOR_ARMAS,
	JVK_CURSOR_VISTA_A,
	JVK_CURSOR_VISTA_B,
	JVK_CURSOR_CAMARA,
	JVK_CURSOR_GIRA_INTERIOR,
	JVK_CURSOR_CAMARA_LEFT,
	JVK_CURSOR_CAMARA_RIGHT,
	JVK_DESACTIVAR_CHIVATO,
	JVK_ACTIVAR_CHIVATO,
	JVK_QUITAPONUNO_MULTISELECCION,
	JVK_DESACTIVAR_CURSOR_ACTIVO,
	JVK_SELECCIONAR_BICHO,
	JVK_USAR_CURSOR_ACTIVO,
	JVK_OJO,
	JVK_BRUJULA,
	JVK_CAMARA,
	JVK_MAPA,
	JVK_INTERROGACION,
	JVK_FLASHEAR_OBJETOS,
	JVK_FLASHEAR_ENEMIGOS,
	JVK_BOTON_SALIR,
	JVK_BOTON_SENUELO,
	JVK_BOTON_SENUELOON,
	JVK_BOTON_SENUELOOFF,
	JVK_BOTON_TECLADOON,
	JVK_BOTON_TECLADOOFF,
	JVK_BOTON_ZODIAK,
	JVK_BOTON_MANO,
	JVK_BOTON_INSIGNIA,
	JVK_BOTON_ESPIAMIRAR,
	JVK_BOTON_ESPIAIRA,
	JVK_BOTON_SUMERGIR,
	JVK_BOTON_EMERGER,
	JVK_BOTON_EXAMINAR,
	JVK_BOTON_REPARAR,
	JVK_BOTON_GRANADA,
	JVK_BOTON_MINA,
	JVK_BOTON_MINACONTRACARRO,
	JVK_BOTON_SILBATO,
	JVK_BOTON_BOTIQUIN,
	JVK_BOTON_PONER_TRAJENIEVE,
	JVK_BOTON_QUITAR_TRAJENIEVE,
	JVK_BOTON_ASOMAR,
	JVK_BOTON_APUNTARVENTANA,
	JVK_BOTON_INT_EXT_VEHICULO,
	JVK_BOTON_ACTIVADOR,
	JVK_BOTON_TENAZAS,
	JVK_BOTON_SOPLETE,
	JVK_BOTON_DETECTOR,
	JVK_BOTON_PRISMATICOS,
	JVK_BOTON_BOMBA_ACT,
	JVK_BOTON_BOMBA,
	JVK_BOTON_CABLETRAMPA,
	JVK_BOTON_CEPO,
	JVK_BOTON_PALA,
	JVK_BOTON_PISTOLA,
	JVK_BOTON_LANZALLAMAS,
	JVK_BOTON_BAZOOKA,
	JVK_BOTON_RIFLE,
	JVK_BOTON_METRALLETA,
	JVK_BOTON_RIFLECORTO,
	JVK_BOTON_ROMPER_CUELLO,
	JVK_BOTON_CUCHILLO,
	JVK_BOTON_ARPON,
	JVK_BOTON_PINTALABIOS,
	JVK_BOTON_LADRARDISTRAER,
	JVK_BOTON_BOTELLA,
	JVK_BOTON_INTERROGAR,
	JVK_BOTON_DISFRAZSOLDADO,
	JVK_BOTON_DISFRAZPATRULLERO,
	JVK_BOTON_DISFRAZCABO,
	JVK_BOTON_DISFRAZOFICIAL,
	JVK_BOTON_ATONTAR,
	JVK_BOTON_GOLPEAR_PARED,
	JVK_BOTON_AMORDAZAR,
	JVK_BOTON_PONER_TRAJE_BUZO,
	JVK_BOTON_QUITAR_TRAJE_BUZO,
	JVK_BOTON_PONER_VESTIDONATACHA,
	JVK_BOTON_QUITAR_VESTIDONATACHA,
	JVK_BOTON_SALTAR_ZODIAK,
	JVK_BOTON_GANZUA,
	JVK_BOTON_JERINGUILLA,
	JVK_BOTON_ENTERRARSE,
	JVK_BOTON_EMPUJAR,
	JVK_BOTON_NOATACAR,
	JVK_BOTON_ATACAR,
	JVK_BOTON_AP_DEPIE,
	JVK_BOTON_AP_TUMBADO,
	JVK_BOTON_AP_ARRODILLADO,
	JVK_BOTON_AP_ALIADO,
	JVK_BOTON_APVEN,
	JVK_BOTON_SIGUEME,
	JVK_BOTON_QUEDATE,
	JVK_BOTON_LLAVE,
	JVK_BOTON_TIRACHINAS,
	JVK_BOTON_PONER_TRAJEPRESO,
	JVK_BOTON_QUITAR_TRAJEPRESO,
	JVK_BOTON_MUNECO,
	JVK_BOTON_TABACO,
	JVK_BOTON_PEGARSE_BICHO,
	JVK_BOTON_ESCALA,
	JVK_BOTON_ESCALA_SABANAS,
	JVK_BOTON_LATA_COMIDA,
	JVK_BOTON_BOMBA_GAS,
	JVK_BOTON_AGACHARSE,
	JVK_BOTON_LEVANTARSE_NORMAL,
	JVK_BOTON_BOMBAHUMO,
	JVK_BOTON_GOLPEAR_CON_BOTELLA,
	JVK_BOTON_NARCOTICOS,
	JVK_BOTON_GARFIO,
	JVK_BOTON_COGER_ZODIAK,
	JVK_BOTON_COMIDAPERRO,
	JVK_BOTON_BOTELLA_NARCOTIZADA,
	JVK_BOTON_DESPEGAR,
	JVK_BOTON_ATERRIZAR,
	JVK_BOTON_SOLTAR_A_WHISKY,
	JVK_BOTON_ASOMAR_BUCEANDO,
	JVK_BOTON_DESASOMAR_BUCEANDO,
	JVK_BOTON_COMIDAPECES,
	JVK_BOTON_COMIDAPERRO_NARCOTIZADA,
	JVK_BOTON_DISFRAZCIVIL,
	JVK_BOTON_MOLOTOV,
	JVK_BOTON_LEVANTARSEM,
	JVK_BOTON_AGACHARSEM,
	JVK_BOTON_ATACAR_MULTI,
	JVK_BOTON_NOATACAR_MULTI,
	JVK_VEHICULO_LEFT,
	JVK_VEHICULO_RIGHT,
	JVK_VEHICULO_UP,
	JVK_VEHICULO_DOWN,
	JVK_VEHICULO_TURBO,
	JVK_VEHICULO_SUPERTURBO,
	JVK_EMERGER,
	JVK_SUMERGIR,
	JVK_AGACHARSE_LEVANTARSE,
	JVK_BOTON_FLAUTA,
	JVK_DESELECCIONAR_INTERFACES,
	JVK_SELECCIONAR_ALIADO_1,
	JVK_SELECCIONAR_ALIADO_2,
	JVK_SELECCIONAR_ALIADO_3,
	JVK_SELECCIONAR_ALIADO_4,
	JVK_SELECCIONAR_ALIADO_5,
	JVK_SELECCIONAR_ALIADO_6,
	JVK_SELECCIONAR_ALIADO_7,
	JVK_SELECCIONAR_ALIADO_8,
	JVK_SELECCIONAR_ALIADO_9,
	JVK_SELECCIONAR_ALIADO_MULTIPLE_1,
	JVK_SELECCIONAR_ALIADO_MULTIPLE_2,
	JVK_SELECCIONAR_ALIADO_MULTIPLE_3,
	JVK_SELECCIONAR_ALIADO_MULTIPLE_4,
	JVK_SELECCIONAR_ALIADO_MULTIPLE_5,
	JVK_SELECCIONAR_ALIADO_MULTIPLE_6,
	JVK_SELECCIONAR_ALIADO_MULTIPLE_7,
	JVK_SELECCIONAR_ALIADO_MULTIPLE_8,
	JVK_SELECCIONAR_ALIADO_MULTIPLE_9,
	JVK_SELECCIONAR_SIGUIENTE_CHUSMA,
	JVK_SELECCIONAR_ANTERIOR_CHUSMA,

	JVK_CREAR_GRUPO_1,
	JVK_CREAR_GRUPO_2,
	JVK_CREAR_GRUPO_3,
	JVK_CREAR_GRUPO_4,
	JVK_CREAR_GRUPO_5,
	JVK_CREAR_GRUPO_6,
	JVK_CREAR_GRUPO_7,
	JVK_CREAR_GRUPO_8,
	JVK_CREAR_GRUPO_9,

	JVK_SELECCIONAR_GRUPO_1,
	JVK_SELECCIONAR_GRUPO_2,
	JVK_SELECCIONAR_GRUPO_3,
	JVK_SELECCIONAR_GRUPO_4,
	JVK_SELECCIONAR_GRUPO_5,
	JVK_SELECCIONAR_GRUPO_6,
	JVK_SELECCIONAR_GRUPO_7,
	JVK_SELECCIONAR_GRUPO_8,
	JVK_SELECCIONAR_GRUPO_9,
	
	JVK_QUICK_SAVE,
	JVK_QUICK_LOAD,		
	JVK_IR_A_MENU,
	JVK_PAUSA,
	JVK_FULL_SCREEN,
	JVK_PINTAR_SONIDOS,
	JVK_VIDEO_640X480,		
	JVK_VIDEO_800X600,
	JVK_VIDEO_1024X768,
	JVK_VIDEO_1280X720,
    JVK_FORMATO_ESCRITORIO_1,
    JVK_FORMATO_ESCRITORIO_2,
    JVK_FORMATO_ESCRITORIO_3,
    JVK_FORMATO_ESCRITORIO_4,
    JVK_FORMATO_ESCRITORIO_5,
    JVK_FORMATO_ESCRITORIO_6,
    JVK_AYUDA,
    JVK_TECLEAR_CHAT,
	/// <summary>
	/// Takes the value after the last key and so counts the keys. It must stay at or below
	/// MAX_CANT_POSIBLE_JVKEYS (254), which leaves room below the 255 marker.
	/// </summary>
	CANT_JVKEYS,
	MAX_CANT_POSIBLE_JVKEYS=254,
	/// <summary>
	/// JVK_NINGUNA and JVK_DESCONOCIDA both equal 255, so no key and an unknown key cannot be told
	/// apart.
	/// </summary>
	JVK_NINGUNA=255,
	JVK_DESCONOCIDA=255
};



/// <summary>
/// Bit flags. STX_TODOS is 1 | 2 | 4 = 7, so a new flag must also be added to STX_TODOS.
/// </summary>
public enum TEstadoExtra
{
	STX_GIRATORRETA =0x0001,
	STX_INCLINACANION =0x0002,
	STX_DERRAPANDO =0x0004,
	STX_TODOS =0x0007,
	STX_NINGUNO =0x0000
};




public enum TGiroPermitido { AMBOS_GIROS, SOLO_GIRO_CLOCKWISE, SOLO_GIRO_ANTICLOCKWISE };
public enum TLadosBox { LADO_ARRIBA, LADO_ABAJO, LADO_DERECHO, LADO_IZQUIERDO, LADO_NINGUNO };


/// <summary>
/// Flags usados en TrazaLinea para indicar lo que nos apetece recibir.
/// </summary>
public enum TFlagsPeticionTrazaLinea
{
	/// <summary>
	/// Pueden devolver null
	/// </summary>
	FL_TL_MAS_CERCANO = 0x0001,
	/// <summary>
	/// Reservado para uso del sistema visual
	/// </summary>
	FL_TL_OCLUSOR = 0x0002,
	/// <summary>
	/// Bit flags, so requests can be OR-ed together; each new flag needs its own free bit.
	/// </summary>
	FL_TL_OCLUSOR_EXPLOSIONES = 0x0004,
	/// <summary>
	/// Solo tiene sentido cuando no exista FL_TL_MAS_CERCANO(o no se encuentre)
	/// </summary>
	FL_TL_VISITADOS = 0x0008,
	/// <summary>
	/// Normalmente siempre se dispara sobre la carcasa solida del objeto, este flag lo permite directamente con el cursor.
	/// </summary>
	FL_TL_CURSOR = 0x0010,

	/// <summary>
	/// Es para dispararle a objetos que pueden superponerse aunque estan en capas distintas, como es el caso en Commandos del poste de telegrafos y una pared.
	/// IMPORTANTE : no funciona con los bichos y con el flag FL_TL_CURSOR
	/// </summary>
	FL_TL_SUPERPUESTOS = 0x0020,

	/// <summary>
	/// Each flag takes its own bit up to 0x40, so the next free bit is 0x80.
	/// </summary>
	FL_TL_PAREDES_A_NULL = 0x0040
};

public enum TBotonCodeMouse
{
	MOU_BLEFT,
	MOU_BMIDDLE,
	MOU_BRIGHT,
	MOU_DOBLE_BLEFT,
	MOU_DOBLE_BRIGHT
};

public enum TIdSecuencia3D
{
	IDS_PRIMERA,
	IDS_CARACOMANDO,
	IDS_CARAFRANCOTIRADOR,
	IDS_CARACONDUCTOR,
	IDS_CARAARTIFICIERO,
	IDS_CARAESPIA,
	IDS_CARALANCHERO,
	IDS_CARANATACHA,
	IDS_CARARATERO,
	IDS_CARAWHISKY,
	IDS_CARAWILSON,
	IDS_CARACALAVERA,
	IDS_ULTIMA,
	/// <summary>
	/// Set one past IDS_ULTIMA, so IDS_INVALID never matches a real sequence id.
	/// </summary>
	IDS_INVALID = IDS_ULTIMA+1
};

/// <summary>
/// Bit flags; FLG_MOV_NINGUNO is the empty set.
/// </summary>
public enum TFlagsMovilidades
{
	FLG_MOV_NINGUNO = 0x0000,
	FLG_MOV_INMERSION = 0x0001,
	FLG_MOV_PASA_POR_DEBAJO_DE_PUERTAS = 0x0002,
	FLG_MOV_ESPECIAL_TEST = 0x0004,
};

public enum TInfoDocsColditzFlags
{
	FL_CODE_BOOK = 0x0001,
	FL_DOC_REF = 0x0002,
	FL_DOC_MAP = 0x0004,
};


/// <summary>
/// Bit flags. FL_DISP_FUERA_DE_RANGO is 0x10000, one bit above the lower 16, so the set does not
/// fit in 16 bits.
/// </summary>
public enum TFlagsCombinacionesDisponible
{
	FL_NO_INICIALIZADO = 0x0001,
	FL_NINGUNO_DISP_DESACTIVANDO = 0x0002,
	FL_NINGUNO_DISP_SINDESACTIVAR = 0x0004,
	FL_TODOS_DISP = 0x0008,
	FL_DISP_DISTRAYENDO = 0x0010,
	FL_DISP_EN_HABITACULO = 0x0020,
	FL_DISP_NADANDO = 0x0040,
	FL_DISP_BUCEANDO = 0x0080,
	FL_DISP_ASOMADO_A_VENTANA_INTERIOR = 0x0100,
	FL_DISP_ASOMADO_A_VENTANA_EXTERIOR = 0x0200,
	FL_DISP_APUNTANDO_POR_VENTANA = 0x0400,
	FL_DISP_ESCONDIDO = 0x0800,
	FL_DISP_EN_POSTE = 0x1000,
	FL_DISP_EN_FACHADA = 0x2000,
	FL_DISP_PASANDO_CABLE = 0x4000,
	FL_DISP_ESCALANDO = 0x8000,
	FL_DISP_FUERA_DE_RANGO = 0x10000,
	// Situation masks the console item table (TablasConsolas) combines: weapons in the normal
	// situation, the rifle swimming too, and out of the water for the diving suit.
	FL_SIEMPRE_COMBAT_Y_ARMAS = FL_TODOS_DISP,
	FL_SIEMPRE_COMBAT_Y_NADANDO = FL_TODOS_DISP | FL_DISP_NADANDO,
	FL_DISP_EMERGIDO = FL_TODOS_DISP,
};

// Funciones de script invocables. Se identifican por un ID del tipo enum y se incluyen en la tabla
// de instrucciones y en el árbol diseño del LOE y sucesivas actualizaciones pasan a estar disponibles en nuestros juegos (ver FactoriaDeArbol.colocarNodoFuncion y FactoriaDeArbol.colocarNodoParametroAFuncion).
// Cada función espera un grupo y devuelve un grupo procesado de acuerdo a sus parámetros de entrada, por tanto sólo son objetos del tipo TClaseParScript = CPS_LISTA_PAR.
public enum TEnumFuncionScript : uint
{
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_PosDisparo(g)
	/// </summary>
	FS_GET_POS_DISPARO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_NumPosPredef_LibreUOcupada(g)
	/// </summary>
	FS_GET_NUM_POS_PREDEF_LIBRE_U_OCUPADA,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_OcupantePosPreDef(g)
	/// </summary>
	FS_GET_OCUPANTE_POSPREDEF,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_NumGrupo(g)
	/// </summary>
	FS_GET_NUM_GRUPO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_NumScript(g)
	/// </summary>
	FS_GET_NUM_SCRIPT,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_GrupoDeMiembro(g)
	/// </summary>
	FS_GET_GRUPO_DE_MIEMBRO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_angEntrePos(g)
	/// </summary>
	FS_GET_ANGULO_ENTRE_POS,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_angEntreMiembros(g)
	/// </summary>
	FS_GET_ANGULO_ENTRE_MIEMBROS,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_PosBicho(g)
	/// </summary>
	FS_GET_POS_BICHO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_PosMiembro(g)
	/// </summary>
	FS_GET_POS_MIEMBRO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_MiembroMasCercano(g)
	/// </summary>
	FS_GET_MIEMBRO_MAS_CERCANO_A_MIEMBRO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_nPos_qEstaMasCercanaAMiembro(g)
	/// </summary>
	FS_GET_NPOS_MAS_CERCANA_A_MIEMBRO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_get_NumEscenario(g)
	/// </summary>
	FS_GET_NUM_ESCENARIO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_get_NomEscenario(g)
	/// </summary>
	FS_GET_NOMBRE_ESCENARIO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_get_NumEscenarioPos(g)
	/// </summary>
	FS_GET_NUM_ESCENARIO_POS,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_NumZona(g)
	/// </summary>
	FS_GET_NUM_ZONA,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_IsMiembroEnZona(g)
	/// </summary>
	FS_IS_MIEMBRO_EN_ZONA,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_IsBichoEnZona(g)
	/// </summary>
	FS_IS_BICHO_EN_ZONA,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_IsBichoEnZonaInt(g)
	/// </summary>
	FS_IS_BICHO_EN_ZONAINT,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_EstaDisponibleParaScript(g)
	/// </summary>
	FS_ESTA_DISPONIBLE_PARA_SCRIPT,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_angEntreMiembrosAPosPred(g)
	/// </summary>
	FS_GET_ANG_POSPREDEF_MIEMBRO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_angEntreMiembros(g)
	/// </summary>
	FS_GET_ANG_MIEMBRO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_CantElementosLista(g)
	/// </summary>
	FS_GET_CANT_ELEMENTOS_LISTA,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_IndiceCadena(g)
	/// </summary>
	FS_GET_INDICE_CADENA,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_IsMiembroEnZona(g)
	/// </summary>
	FS_ESTA_MIEMBRO_EN_ZONAINTSZ,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_Long_Lista(g)
	/// </summary>
	FS_GET_LONG_LISTA,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_GetPosPredef_Miembro(g)
	/// </summary>
	FS_GET_POSPREDEF_MIEMBRO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_TokenNodoInvasionMasCercano(g)
	/// </summary>
	FS_GET_TOKEN_NODO_INVASION_MAS_CERCANO,
	/// <summary>
	/// Es equivalente a la invocación a SCPT_Get_Dificultad(g)
	/// </summary>
	FS_GET_DIFICULTAD,

	/// <summary>
	/// Indica el número total de funciones de script disponibles.
	/// </summary>
	FS_CANT_FUNCIONES_SCRIPT,

	/// <summary>
	/// Kept outside the valid range; the entries before FS_CANT_FUNCIONES_SCRIPT run from 0 to
	/// FS_CANT_FUNCIONES_SCRIPT - 1.
	/// </summary>
	FS_INDEFINIDO = 0xFFFFFFFF
};

public enum TClaseParScript : uint
{
	/// <summary>
	/// En el LOE todas las constantes son númericas, luego siempre estaremos hablando de cantidades.
	/// </summary>
	CPS_CONSTANTE,
	/// <summary>
	/// En el LOE hay inicialmente 26 variables identificadas por una letra de la A a la Z.
	/// Por cada script ejecutado cada elemento del miembro ejecutor del mismo, dispone de un bloque independiente de variables donde escribir y
	/// leer, localizadas en CCnjListaVariables del CNodoScript.
	/// </summary>
	CPS_VARIABLE, // Bloque variables
	/// <summary>
	/// Son las invocaciones a las instrucciones disponibles, cada una descrita por un ID del tipo enum TEnumFuncionScript.
	/// </summary>
	CPS_FUNCION,
	/// <summary>
	/// Se usa en comparaciones.
	/// </summary>
	CPS_CONDICION,
	/// <summary>
	/// Variable con índice
	/// </summary>
	CPS_VARIABLE_INDICE,
	/// <summary>
	/// Lista de pares
	/// </summary>
	CPS_LISTA_PAR, // Bloque provisional. No se usa en el LOE
	/// <summary>
	/// Backed by uint so that the undefined marker can be 0xFFFFFFFF, outside the range of the real
	/// parameter kinds.
	/// </summary>
	CPS_INDEFINIDO = 0xFFFFFFFF
};
