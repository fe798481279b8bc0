internal static partial class DefineConstants
{
	/// <summary>
	/// The three frame counts 49, 100 and 225 are exactly 7², 10² and 15².
	/// </summary>
	public const int NUM_FRAMES_PREGIRO_TUMBADO_2 = 49;

	public const int NUM_FRAMES_PREGIRO_TUMBADO_ANDANDO_2 = 100;

	public const int NUM_FRAMES_PREFRENANDO_2 = 225;

	/// <summary>
	/// At 4, far tighter than the Pathfinder go-to thresholds of 50 to 300 in the same partial
	/// class.
	/// </summary>
	public const float UMBRAL_CERCANIA_GOTO_CORRIENDO = 4f;

	/// <summary>
	/// Twice DISTANCIA_PEGADO_PARED below, 0.2 against 0.1.
	/// </summary>
	public const float DISTANCIA_REBASAR_PARED = 0.2f;

	public const float DISTANCIA_PEGADO_PARED = 0.1f;

	public const float VELOCIDAD_PEGADO_PARED = 1f;

	/// <summary>
	/// Starting from zero, ten additions of ACELERACION_ASCENSO_BUCEO (0.2) reach this 2.0 cap.
	/// </summary>
	public const float VELOCIDAD_ASCENSO_BUCEO = 2f;

	public const float ACELERACION_ASCENSO_BUCEO = 0.2f;

	public const float UMBRAL_VELOCIDAD_MINIMA_BRACEO_BUCEAR = 1f;

	public const float Z_SOBRE_FONDO = 1f;

	public const float VELOCIDAD_HUNDIENDO = 1.3f;

	/// <summary>
	/// Sits 0.5 above UMBRAL_VELOCIDAD_MINIMA_ATROPELLADO (4), so this speed already clears that
	/// threshold.
	/// </summary>
	public const float VELOCIDAD_ATROPELLADO = 4.5f;

	public const float UMBRAL_VELOCIDAD_MINIMA_ATROPELLADO = 4f;

	/// <summary>
	/// The four inertia factors here all lie strictly between 0 and 1; multiplying a value by 0.6
	/// twice, for example, leaves 0.6 × 0.6 = 0.36 of it.
	/// </summary>
	public const float FACTOR_INERCIA_GOTOVEL = 0.6f;

	public const float FACTOR_INERCIA_GOTOBUSC = 0.7f;

	public const float FACTOR_INERCIA_GOTOBUSCESQUIV = 0.6f;

	public const float FACTOR_INERCIA_PITCH = 0.9f;

	public const float VELOCIDAD_RESBALANDO_HUNDIRSE = 0.5f;

	/// <summary>
	/// Crouched collision radius 15 is larger than RAD_PEATON_ESTANDAR (12) but smaller than
	/// RAD_PEATON_AGACHADO (18).
	/// </summary>
	public const float RADIO_CHOQUE_PEATON_AGACHADO = 15f;

	/// <summary>
	/// Negative offset that goes with the crouched radius above.
	/// </summary>
	public const float OFFSET_CHOQUE_PEATON_AGACHADO = -2f;

	public const float ALTURA_COLISION_AGACHADO = 1f;

	public const float GRADOS_PARA_TUMBARSE = 15f;

	/// <summary>
	/// Three times the no-animation time that follows, 60 against 20.
	/// </summary>
	public const int TIEMPO_DE_AGACHADO_A_NADANDO = 60;

	public const int TIEMPO_DE_AGACHADO_A_NADANDO_SIN_ANIM = 20;

	/// <summary>
	/// 45 falls inside the RANGO_MINIMO_ENCARAMARSE to RANGO_MAXIMO_ENCARAMARSE span of 35 to 50.
	/// </summary>
	public const float ALTURA_MURO_ENCARAMABLE = 45f;

	/// <summary>
	/// Braking on foot: applying the increment once per duration step from the initial speed gives
	/// 4.27 + 20 × (−0.16) = 1.07, still positive; the start threshold 5.5 is above the initial
	/// speed 4.27.
	/// </summary>
	public const int DURACION_DE_FRENADO = 20;

	public const float UMBRAL_DE_VELOCIDAD_MINIMA_PARA_FRENAR = 5.5f;

	public const float VELOCIDAD_INICIAL_DE_FRENADO = 4.27f;

	public const float INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO = -0.16f;

	/// <summary>
	/// Swimming variant: 3 + 20 × (−0.12) = 0.6, and here the threshold and initial speed are both
	/// 3.
	/// </summary>
	public const int DURACION_DE_FRENADO_NADANDO = 20;

	public const float UMBRAL_DE_VELOCIDAD_MINIMA_PARA_FRENAR_NADANDO = 3f;

	public const float VELOCIDAD_INICIAL_DE_FRENADO_NADANDO = 3f;

	public const float INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO_NADANDO = -0.12f;

	/// <summary>
	/// Front and rear offsets are symmetric, +10 and −10.
	/// </summary>
	public const float OFFSET_PARA_CALCULO_INCLINACION_DELANTE = 10f;

	public const float OFFSET_PARA_CALCULO_INCLINACION_ATRAS = -10f;

	/// <summary>
	/// 30, equal to ALTURA_VALLA_OCLUSORA but not to ALTURA_VALLA (35.99) further down.
	/// </summary>
	public const float ALTURA_DEFECTO_VALLA = 30f;

	/// <summary>
	/// The puddle radius is three times the cylinder radius, 30 against 10; RADIO_CILINDRO later is
	/// also 10, but an int.
	/// </summary>
	public const float RADIO_CHARCO_PEATON_DEFECTO = 30f;

	public const float RADIO_CILINDRO_PEATON_DEFECTO = 10f;

	/// <summary>
	/// Adding ACEL_CAIDA_MUERTO_EN_AGUA (−0.05) from rest reaches this −1.5 limit after 30
	/// additions.
	/// </summary>
	public const float VEL_MAX_CAIDA_MUERTO_EN_AGUA = -1.5f;

	public const float ACEL_CAIDA_MUERTO_EN_AGUA = -0.05f;

	/// <summary>
	/// A factor below 1: multiplying by 0.92 three times leaves about 0.78 of the value.
	/// </summary>
	public const float FACTOR_RESTRICCION_VELOCIDAD = 0.92f;

	/// <summary>
	/// Twice N_CELDAS_RADIO_CERCANIA (5).
	/// </summary>
	public const int N_CELDAS_RADIO_SIGILO = 10;

	public const int TICKS_ESQUIV_PEATONES = 4;

	public const int TICKS_ACCION_RECIENTE = 2;

	/// <summary>
	/// Both sound intervals are 75.
	/// </summary>
	public const int TIEMPO_ENTRE_SONIDOS_BUCEO = 75;

	public const int TIEMPO_ENTRE_SONIDOS_CABLE = 75;

	public const float VELOCIDAD_PASA_CABLE = 2f;

	public const float VELOCIDAD_TREPADA = 2f;

	public const float UMBRAL_CERCANIA_VENTANA = 2f;

	/// <summary>
	/// Both release Z adjustments are −40; being negative, they lower Z.
	/// </summary>
	public const float AJUSTE_Z_SUELTA_CANALON = -40f;

	public const float AJUSTE_Z_SUELTA_DE_PARED = -40f;

	public const float DISTANCIA_ALEJARSE_POSTESCALADO = 10f;

	/// <summary>
	/// Equal to DISTANCIA_MAXIMA_SOLTARSE_FACHADA_POSICION_VALIDA, both 80.
	/// </summary>
	public const float DISTANCIA_MAXIMA_SOLTARSE_CABLE_POSICION_VALIDA = 80f;

	public const float UMBRAL_CERCANIA_ESCALADA = 2f;

	public const float VELOCIDAD_ESCALADA = 2f;

	/// <summary>
	/// Shares its −67.82 value with VAR_Z_TRAS_DESENCARAMANDOSE_POR_GANCHO_A_TRAVES_DE_VALLA.
	/// </summary>
	public const float VAR_Z_TRAS_DESENCARAMANDOSE_POR_ESCALA_A_TRAVES_DE_VALLA = -67.82f;

	public const float DISTANCIA_CUADRE_ANIMACION_ESCALAR = 12f;

	/// <summary>
	/// This, RADIO_VOLRENDER_ESCALADA_GANCHO and the four fachada render radii are all 8;
	/// RADIO_VOL_RENDER_EN_FACHADA stands apart at 12.
	/// </summary>
	public const float RADIO_VOLRENDER_ESCALADA = 8f;

	public const float ALEJADO_ENCARAMARSE_ESCALAR_DEFECTO = 22f;

	public const float VAR_Z_TRAS_DESENCARAMANDOSE_POR_GANCHO_A_TRAVES_DE_VALLA = -67.82f;

	public const float RADIO_VOLRENDER_ESCALADA_GANCHO = 8f;

	public const float ACELERACION_LINEAL_CONTROLPAD = 0.8f;

	/// <summary>
	/// Control-pad braking lasts 25 steps from 5.27: 5.27 + 25 × (−0.16) = 1.27, using the same
	/// −0.16 step as braking on foot.
	/// </summary>
	public const int DURACION_DE_FRENADO_CONTROL_PAD = 25;

	public const float VELOCIDAD_INICIAL_DE_FRENADO_CONTROL_PAD = 5.27f;

	public const float INCREMENTO_DE_VELOCIDAD_DURANTE_FRENADO_CONTROL_PAD = -0.16f;

	/// <summary>
	/// Same 12 as SEPARACION_DE_PARED_DE_FACHADAS and the many other 12-unit separations in this
	/// class.
	/// </summary>
	public const float SEPARACION_DE_BASE_DE_FACHADA = 12f;

	public const float VEL_FACHADA = 0.81f;

	public const float UMBRAL_CERCANIA_GOTO_FACHADA = 2f;

	public const float EPSILON_INSERCION_EN_FACHADA = 1.5f;

	public const float RADIO_VOL_RENDER_ENCARAMANDOSE_A_VALLA_POR_FACHADA = 8f;

	public const float RADIO_VOL_RENDER_SALIR_DE_FACHADA_POR_ARRIBA = 8f;

	public const float RADIO_VOL_RENDER_ENTRADA_A_FACHADA_POR_ARRIBA = 8f;

	public const float RADIO_VOL_RENDER_ENTRADA_A_FACHADA_POR_VALLA = 8f;

	public const float DISTANCIA_MAXIMA_SOLTARSE_FACHADA_POSICION_VALIDA = 80f;

	/// <summary>
	/// Equal to TICKS_SOLTADO_VENTANA_PRIMER_TICK (3) among the time constants.
	/// </summary>
	public const int TICKS_SALTANDO_VENTANA_PRIMER_TICK = 3;

	/// <summary>
	/// The long impulsed jump advances frames at 0.1, a seventh of the 0.7 used by the regular
	/// impulsed jump.
	/// </summary>
	public const float AVANCE_FRAMES_SALTO_VENTANA_IMPULSADO_LARGO = 0.1f;

	public const float AVANCE_FRAMES_SALTO_VENTANA_IMPULSADO = 0.7f;

	public const float VEL_INCLINACION_CORRIENDO = 0.2f;

	/// <summary>
	/// Distances before and after the small jump differ: 5 before, 19.7757 after.
	/// </summary>
	public const float DIST_PRE_SALTITO = 5f;

	public const float DIST_POST_SALTITO = 19.7757f;

	public const float DIST_PRE_ENCARAMARSE = 12f;

	public const float DIST_POST_ENCARAMARSE = 10f;

	public const float SALTO_AL_AGUA_DE_CABEZA = 50f;

	public const float OFFZ_SALTO_AL_AGUA_DESDE_CABLE = -82.87f;

	/// <summary>
	/// Negative, unlike the positive 22.15 separations used for passing from a fence to a ladder or
	/// a facade.
	/// </summary>
	public const float DIST_PRE_VALLA = -22.14f;

	/// <summary>
	/// Horizontal and extra fence-jump distances are both 42.7.
	/// </summary>
	public const float DIST_HORIZONTAL_SALTO_VALLA = 42.7f;

	public const float DIST_EXTRA_SALTO_VALLA = 42.7f;

	/// <summary>
	/// End-of-railing-jump pair: a negative Z velocity of −14.3671 and a much smaller XY speed of
	/// 2.0333.
	/// </summary>
	public const float VELZ_FIN_SALTO_BARANDA_T2 = -14.3671f;

	public const float VELXY_FIN_SALTO_BARANDA_T2 = 2.0333f;

	/// <summary>
	/// 35.99, close to but distinct from ALTURA_DEFECTO_VALLA (30).
	/// </summary>
	public const float ALTURA_VALLA = 35.99f;

	/// <summary>
	/// Ladder separations are 12 upward and 10 downward from the wall; the final advance is 22 in
	/// both directions.
	/// </summary>
	public const float SEPARACION_PARED_COMIENZO_ESCALAR_HACIA_ARRIBA = 12f;

	public const float SEPARACION_VENTANA_COMIENZO_DESENROLLAR_ESCALA = 12f;

	public const float SEPARACION_ESCALA_ESCALANDO = 12f;

	public const float DIST_AVANCE_FINAL_ESCALAR_HACIA_ARRIBA = 22f;

	public const float DIST_AVANCE_FINAL_ESCALAR_HACIA_ABAJO = 22f;

	public const float SEPARACION_PARED_COMIENZO_ESCALAR_HACIA_ABAJO = 10f;

	public const float SEPARACION_LATERAL_PARED_PARA_SOLTAR_ESCALA = 10f;

	/// <summary>
	/// The ladder height is the same 817.63 from the ground and from a fence.
	/// </summary>
	public const float ALTURA_ESCALA_PORTATIL = 817.63f;

	public const float ALTURA_ESCALA_PORTATIL_VALLA = 817.63f;

	public const float ALTURA_DE_PARTE_SUPERIOR_DE_ESCALA_PARA_ASOMARSE = 50f;

	/// <summary>
	/// The −50 Z change is shared with VAR_Z_TRAS_PEGARSE_A_GANCHO_POR_VENTANA, while the fence
	/// case drops only 31.28.
	/// </summary>
	public const float VAR_Z_TRAS_PEGARSE_A_ESCALA_POR_VENTANA = -50f;

	public const float VAR_Z_TRAS_PEGARSE_A_ESCALA_POR_VALLA = -31.28f;

	public const float SEPARACION_DE_VALLA_AL_IR_A_PASAR_A_UNA_ESCALA = 22.15f;

	/// <summary>
	/// Hook constants mirror the ladder ones: 12 for window and hold separations, 10 downward and
	/// 12 upward from the wall, 22 final advance; the lateral gap is 6 instead of 10.
	/// </summary>
	public const float SEPARACION_VENTANA_COMIENZO_COLGAR_GANCHO = 12f;

	public const float SEPARACION_GANCHO_ESCALANDO = 12f;

	public const float VAR_Z_TRAS_PEGARSE_A_GANCHO_POR_VENTANA = -50f;

	public const float SEPARACION_LATERAL_PARED_PARA_PONER_GANCHO = 6f;

	public const float SEPARACION_PARED_COMIENZO_ESCALAR_GANCHO_HACIA_ABAJO = 10f;

	public const float SEPARACION_PARED_COMIENZO_ESCALAR_GANCHO_HACIA_ARRIBA = 12f;

	public const float DIST_AVANCE_FINAL_ESCALAR_GANCHO_HACIA_ARRIBA = 22f;

	/// <summary>
	/// ALTURA_GANCHO, ALTURA_GANCHO_VALLA and LONGITUD_MAXIMA_GANCHO are all 314.
	/// </summary>
	public const float ALTURA_GANCHO = 314f;

	public const float ALTURA_GANCHO_VALLA = 314f;

	/// <summary>
	/// Both hanging animation Z additions are 17.
	/// </summary>
	public const float ADD_Z_ANIM_GANCHO_COLGANDOSE = 17f;

	public const float ADD_Z_ANIM_GANCHO_COLGADO = 17f;

	public const float DISTANCIA_SALTO_POR_TRANSFER = 32.72f;

	public const float OFFSET_Z_COLARSE_DESDE_FACHADA = -29.9f;

	/// <summary>
	/// Its magnitude 44.29 equals DIF_Z_BAJO_BORDE_SUPERIOR_FACHADA, with the opposite sign.
	/// </summary>
	public const float OFFSET_Z_SALIR_DE_VENTANA_A_FACHADA = -44.29f;

	public const float OFFSETZ_POSTE_A_CABLE = -24.38f;

	public const float DISTANCIA_CABLE_MIRAR_VENTANA = 12f;

	public const float DISTANCIA_POSTE_SUBIR = 18f;

	public const float OFFSETZ_SUBIR_POSTE_HASTA_ARRIBA = 20f;

	public const float SEPARACION_DE_PARED_DE_FACHADAS = 12f;

	public const float SALTITO_Z_TRAS_PEGARSE_A_FACHADA_DESDE_SUELO = 21.32f;

	public const float DIF_Z_DE_VALLA_SOBRE_FACHADA = 24.42f;

	/// <summary>
	/// The two fence-from-facade distances differ by 1.24: 28.92 at the start of the jump, 27.68
	/// after the climb.
	/// </summary>
	public const float ALEJADO_AL_COMENZAR_A_SALTAR_LA_VALLA_DESDE_FACHADA = 28.92f;

	public const float ALEJADO_AL_TERMINAR_DE_SUBIR_POR_VALLA_DE_FACHADA = 27.68f;

	public const float HOLGURA_PARTE_BAJA_FACHADA_PAD = 30f;

	public const float RADIO_VOL_RENDER_EN_FACHADA = 12f;

	public const float ALEJADO_AL_BAJAR_POR_FACHADA_A_PELO = 12f;

	public const float DIF_Z_BAJO_BORDE_SUPERIOR_FACHADA = 44.29f;

	/// <summary>
	/// Same 22.15 as SEPARACION_DE_VALLA_AL_IR_A_PASAR_A_UNA_ESCALA.
	/// </summary>
	public const float SEPARACION_DE_VALLA_AL_IR_A_PASAR_A_UNA_FACHADA = 22.15f;

	/// <summary>
	/// Approaching to attach uses 12; leaving uses 13.18.
	/// </summary>
	public const float SEPARACION_DE_SALIDA_SUPERIOR_FACHADA_AL_IR_A_PEGARSE = 12f;

	public const float SEPARACION_DE_SALIDA_SUPERIOR_FACHADA_AL_SALIR = 13.18f;

	public const float DIF_Z_CAMBIO_ANIM_CAER_FACHADA_T1_T2 = 12.73f;

	/// <summary>
	/// Forcing and opening a door both keep a 12-unit separation.
	/// </summary>
	public const float SEPARACION_DE_PUERTA_PARA_FORZARLA = 12f;

	public const float SEPARACION_DE_PUERTA_PARA_ABRIRLA = 12f;

	public const float DESPLAZAMIENTO_SALTANDO_VENTANA_IMPULSADO = 38.5f;

	public const float DESPLAZAMIENTO_Z_SALTANDO_VENTANA_IMPULSADO = -5f;

	/// <summary>
	/// 12 before the cliff jump, 18.2 after.
	/// </summary>
	public const float SEPARACION_ANTES_DE_SALTAR_ACANTILADO = 12f;

	public const float SEPARACION_DESPUES_DE_SALTAR_ACANTILADO = 18.2f;

	public const float LONGITUD_MAXIMA_GANCHO = 314f;

	/// <summary>
	/// Flash colours come as red, green and blue triples; each component lies in 0 to 255, so each
	/// fits in one byte.
	/// </summary>
	public const int ROJO_TARGET_FLASHEABLE = 80;

	public const int VERDE_TARGET_FLASHEABLE = 0;

	public const int AZUL_TARGET_FLASHEABLE = 0;

	/// <summary>
	/// Enemy red 200 is brighter than the target red 80, with green and blue at 0 in both.
	/// </summary>
	public const int ROJO_ENEMIGO_FLASHEABLE = 200;

	public const int VERDE_ENEMIGO_FLASHEABLE = 0;

	public const int AZUL_ENEMIGO_FLASHEABLE = 0;

	/// <summary>
	/// The object colour (250, 200, 8) becomes the darker (90, 60, 0) in its seen form.
	/// </summary>
	public const int ROJO_OBJETO_FLASHEABLE = 250;

	public const int VERDE_OBJETO_FLASHEABLE = 200;

	public const int AZUL_OBJETO_FLASHEABLE = 8;

	public const int ROJO_OBJETO_FLASHEABLE_VISTO = 90;

	public const int VERDE_OBJETO_FLASHEABLE_VISTO = 60;

	public const int AZUL_OBJETO_FLASHEABLE_VISTO = 0;

	/// <summary>
	/// Click, binoculars and sniper flashes share the triple (216, 24, 8).
	/// </summary>
	public const int ROJO_FLASH_CLICK = 216;

	public const int VERDE_FLASH_CLICK = 24;

	public const int AZUL_FLASH_CLICK = 8;

	public const int ROJO_FLASH_PRISMATICOS = 216;

	public const int VERDE_FLASH_PRISMATICOS = 24;

	public const int AZUL_FLASH_PRISMATICOS = 8;

	public const int ROJO_FLASH_FRANCOTIRADOR = 216;

	public const int VERDE_FLASH_FRANCOTIRADOR = 24;

	public const int AZUL_FLASH_FRANCOTIRADOR = 8;

	/// <summary>
	/// Detection flash is the only triple with zero red: (0, 176, 176).
	/// </summary>
	public const int ROJO_FLASH_DETEC = 0;

	public const int VERDE_FLASH_DETEC = 176;

	public const int AZUL_FLASH_DETEC = 176;

	public const int ROJO_FLASH_SELECCION = 248;

	public const int VERDE_FLASH_SELECCION = 184;

	public const int AZUL_FLASH_SELECCION = 0;

	/// <summary>
	/// Click and detection flash times are both 10, ten times the container flash time of 1.
	/// </summary>
	public const int TIEMPO_FLASHEO_POR_CLICK = 10;

	public const int TIEMPO_FLASHEO_POR_DETECCION = 10;

	public const int TIEMPO_FLASHEO_POR_CONTENEDOR = 1;

	public const string DUMMY_SILUETA_VIRTUAL = "SILUETAVOID.AN2";

	public const int N_CELDAS_RADIO_CERCANIA = 5;

	public const int NUM_CHISPAS_SIMULTANEAS = 10;

	public const float RADIO_PARTICULA_AVISO_ELECTRICIDAD = 20f;

	public const float ALTURA_PARTICULA_AVISO_ELECTRICIDAD = 15f;

	public const int NUM_PARTICULAS_POR_SISTEMA = 10;

	/// <summary>
	/// The wait for a new spark ranges from 5 to 25 and spark life from 3 to 7, each minimum below
	/// its maximum.
	/// </summary>
	public const int MIN_TIEMPO_ESPERA_NUEVA_CHISPA = 5;

	public const int MAX_TIEMPO_ESPERA_NUEVA_CHISPA = 25;

	public const int VIDA_MIN = 3;

	public const int VIDA_MAX = 7;

	/// <summary>
	/// Spark lengths rise from 3.5 to 5 to 10 across these three constants.
	/// </summary>
	public const float LONGITUD_CHISPA = 3.5f;

	public const float LONGITUD_CHISPAZO_MENOR = 5f;

	public const float LONGITUD_CHISPAZO_MAYOR = 10f;

	public const int VERTICES_CABLE = 2;

	public const int MAX_NUM_ENTRADAS_CACHE = 50;

	public const string MSBKEY_ALIADOS = "ALIADOS";

	public const int SEQ2D_MAXNAMELEN = 32;

	public const float DEF_VELAVANCE = 1f;

	/// <summary>
	/// Each locomotion kind has an up and a down jump limit, and down is at least up in every pair:
	/// animals 10/15, pedestrians 10/10, tracks, wheels and rails 15/20, both boats 1/1.
	/// </summary>
	public const float MAX_SALTO_ANIMAL_SUBIDA = 10f;

	public const float MAX_SALTO_ANIMAL_BAJADA = 15f;

	public const float MAX_SALTO_PEATON_SUBIDA = 10f;

	public const float MAX_SALTO_PEATON_BAJADA = 10f;

	public const float MAX_SALTO_ORUGAS_SUBIDA = 15f;

	public const float MAX_SALTO_ORUGAS_BAJADA = 20f;

	public const float MAX_SALTO_RUEDAS_SUBIDA = 15f;

	public const float MAX_SALTO_RUEDAS_BAJADA = 20f;

	public const float MAX_SALTO_RAILES_SUBIDA = 15f;

	public const float MAX_SALTO_RAILES_BAJADA = 20f;

	public const float MAX_SALTO_ZODIAC_SUBIDA = 1f;

	public const float MAX_SALTO_ZODIAC_BAJADA = 1f;

	public const float MAX_SALTO_LANCHAMOTORA_SUBIDA = 1f;

	public const float MAX_SALTO_LANCHAMOTORA_BAJADA = 1f;

	public const float UMBRAL_CERCANIA_SUELO = 3f;

	/// <summary>
	/// Falling in water uses a third of the on-foot acceleration, −1 against −3.
	/// </summary>
	public const float ACEL_CAIDA_PEATON = -3f;

	public const float ACEL_CAIDA_PEATON_AGUA = -1f;

	/// <summary>
	/// All three logic velocity thresholds are 0.5.
	/// </summary>
	public const float UMBRAL_VEL_VEHICULOS_PA_LOS_DE_LOGICA = 0.5f;

	public const float UMBRAL_VEL_ANG_VEHICULOS_PA_LOS_DE_LOGICA = 0.5f;

	public const float UMBRAL_VEL_ANIMALES_PA_LOS_DE_LOGICA = 0.5f;

	/// <summary>
	/// Climbing range spans 35 to 50.
	/// </summary>
	public const float RANGO_MINIMO_ENCARAMARSE = 35f;

	public const float RANGO_MAXIMO_ENCARAMARSE = 50f;

	/// <summary>
	/// Two distinct int codes, 0 and 1.
	/// </summary>
	public const int FIRMABIN = 0;

	public const int FIRMABIN_HASH = 1;

	/// <summary>
	/// Ladder and hook wall thresholds are 60; the water ladder case is lower at 40.
	/// </summary>
	public const int UMBRAL_ALTURA_PARED_ESCALA_DESPLEGABLE = 60;

	public const int UMBRAL_ALTURA_PARED_ESCALA_AGUA_DESPLEGABLE = 40;

	public const int UMBRAL_ALTURA_PARED_GANCHO = 60;

	public const int TICKS_ALIVE = 100;

	public const float VELOCIDAD_BURBUJAS_ARPON = 25f;

	public const int BURBUJAS_POR_TICK = 8;

	/// <summary>
	/// One propeller here against NUM_HELICES (4).
	/// </summary>
	public const int NUM_HELICES_AVIONETA = 1;

	/// <summary>
	/// Adding 0.025 forty times reaches 1.0.
	/// </summary>
	public const float INCR_VEL_GIRO_HELICE = 0.025f;

	/// <summary>
	/// Both aircraft scenario names are the same string "EXTERIOR".
	/// </summary>
	public const string ESCENARIO_AVIONETA = "EXTERIOR";

	public const int TICKS_ESPERA_ACABAR = 100;

	public const int NUM_HELICES = 4;

	/// <summary>
	/// Backward walking lasts 250 ticks and forward 400.
	/// </summary>
	public const int NUM_TICKS_ANDAR_HACIA_ATRAS = 250;

	public const int NUM_TICKS_ANDAR_HACIA_DELANTE = 400;

	/// <summary>
	/// Lower than ALTURA_VOLRENDER_HELICE (125).
	/// </summary>
	public const float ALTURA_VOLRENDER_AVION = 100f;

	public const string ESCENARIO_HIDROAVION = "EXTERIOR";

	public const int ALTURA_VUELO = 600;

	/// <summary>
	/// Stepping by 0.01 from zero takes 400 steps to reach the manoeuvre speed of 4; the flying
	/// speed of 20 is five times that.
	/// </summary>
	public const float INCR_VELOCIDAD_MANIOBRAS = 0.01f;

	public const float VELOCIDAD_MANIOBRAS = 4f;

	public const float VELOCIDAD_VOLANDO = 20f;

	/// <summary>
	/// Four .AN2 animation file names.
	/// </summary>
	public const string ANIM_HIDROAVION_AGUA = "HIDROAVION_AGUA.AN2";

	public const string ANIM_HIDROAVION_AGUA_ALA = "HIDROAVION_AGUA_ALA.AN2";

	public const string ANIM_SOMBRA_HIDROAVION_AGUA = "HIDROAVION_SOMBRA_AGUA.AN2";

	public const string ANIM_HIDROAVION_AIRE = "HIDROAVION_AIRE.AN2";

	/// <summary>
	/// MAX_LONG_NOMBRE and MAX_LONG_TEXTO are both 16; file names get 64.
	/// </summary>
	public const int MAX_LONG_NOMBRE = 16;

	public const int MAX_LONG_NOMBRE_FICHERO = 64;

	/// <summary>
	/// Previous and next buttons share y = 325 and sit 400 apart in x, at 25 and 425.
	/// </summary>
	public const int B_ANTERIOR_X = 25;

	public const int B_ANTERIOR_Y = 325;

	public const int B_SIGUIENTE_X = 425;

	public const int B_SIGUIENTE_Y = 325;

	public const int OFF_CADENA = 40;

	public const int MAX_LONG_TEXTO = 16;

	public const int TAM_NOM_SEC3D = 25;

	public const int DESPLAZAMIENTO_FLECHA_IZQ_COORD_X_CARA_3D = 12;

	public const int MAX_TIEMPO_SIN_CURSOR = 8;

	public const int NUM_PREVISTO_PAREDES_AFECTADAS = 200;

	public const int NUM_MAX_RESTRICCIONES_POR_GRUPO = 10;

	public const int MAXTRAMOSPARED = 100;

	public const float SEPARACION = 12f;

	public const float SEPARACION_DE_VERTICE = 2f;

	public const int FLOOD_MAX_EXPANSION = 10;

	/// <summary>
	/// A 70 by 100 box.
	/// </summary>
	public const int ANCHO_V_CARA = 70;

	public const int ALTO_V_CARA = 100;

	/// <summary>
	/// Two increments, 1.8 and 1.3; the first is the larger.
	/// </summary>
	public const float INCREMENTO_CANALES_P1 = 1.8f;

	public const float INCREMENTO_CANALES_P2 = 1.3f;

	public const int COORDX_VIDA = 54;

	public const int COORDY_MARCOCARA = 45;

	public const int COORDX_CARA = 6;

	/// <summary>
	/// Left and right squares share y = 145 and are 300 apart in x (2 and 302); each square is 50
	/// by 50, starting at offset (15, 18).
	/// </summary>
	public const int COORXCUADIZQ = 2;

	public const int COORYCUADIZQ = 145;

	public const int COORXCUADDCHA = 302;

	public const int COORYCUADDCHA = 145;

	public const int INICIOXCUAD = 15;

	public const int INICIOYCUAD = 18;

	public const int ANCHOCUAD = 50;

	public const int ALTOCUAD = 50;

	/// <summary>
	/// All five buttons sit at y = 100; SOLTAR and USAR share the point (143, 100), while EXAMINAR,
	/// INTERCAMBIAR and SALIR step down by 45 in x: 98, 53, 8.
	/// </summary>
	public const int COORDX_BOTON_SOLTAR = 143;

	public const int COORDY_BOTON_SOLTAR = 100;

	public const int COORDX_BOTON_EXAMINAR = 98;

	public const int COORDY_BOTON_EXAMINAR = 100;

	public const int COORDX_BOTON_INTERCAMBIAR = 53;

	public const int COORDY_BOTON_INTERCAMBIAR = 100;

	public const int COORDX_BOTON_SALIR = 8;

	public const int COORDY_BOTON_SALIR = 100;

	public const int COORDX_BOTON_USAR = 143;

	public const int COORDY_BOTON_USAR = 100;

	public const int COORDENADA_Y_BOTON_LIBRETA = 80;

	/// <summary>
	/// Starting step and distance threshold are both 0.1; the iteration cap 4000 is declared float
	/// rather than int.
	/// </summary>
	public const float INITIAL_INC_T = 0.1f;

	public const float UMBRAL_DISTANCIA = 0.1f;

	public const float MAX_NUM_ITERACIONES = 4000f;

	/// <summary>
	/// Standing, kneeling and lying heights 50, 35 and 20 match AP_DE_PIE, AP_ARRODILLADO and
	/// AP_TUMBADO; the render-low lying height is half of 20, at 10.
	/// </summary>
	public const float ALT_TUMBADO_ALTO = 20f;

	public const float ALT_ARRODILLADO_ALTO = 35f;

	public const float ALT_DE_PIE_ALTO = 50f;

	public const float ALT_TUMBADO_BAJO_RENDER = 10f;

	/// <summary>
	/// Standard radius 12 matches RADIO_CHOQUE_PEATON and the TMOV_ radii; crouched and lying both
	/// use 18, swimming 17.
	/// </summary>
	public const float RAD_PEATON_ESTANDAR = 12f;

	public const float RAD_PEATON_AGACHADO = 18f;

	public const float RAD_PEATON_TUMBADO = 18f;

	public const float RAD_PEATON_NADANDO = 17f;

	/// <summary>
	/// Initial capacities: 500 for the general set, 300 each for the two non-pedestrian sets, 50
	/// for the large collidable set.
	/// </summary>
	public const int TAMANIO_INICIAL_CONJUNTO_BICHOS = 500;

	public const int TAMANIO_INICIAL_CONJUNTO_NO_PEATONES = 300;

	public const int TAMANIO_INICIAL_CONJUNTO_NO_PEATONES_PARALITICOS = 300;

	public const int TAMANIO_INICIAL_CONJUNTO_BICHOS_CHOCABLES_GRANDES = 50;

	public const float DET_RADIO_DERR = 60f;

	/// <summary>
	/// Dummy defaults: radius 15, height 25, and 22 for a window dummy.
	/// </summary>
	public const float RADIO_DUMMY_DEFECTO = 15f;

	public const float ALTURA_DUMMY_DEFECTO = 25f;

	public const float ALTURA_DUMMY_VENTANA = 22f;

	public const float RANGO_PICO_OBELISCO_INTERESANTES = 20f;

	/// <summary>
	/// Valla and fachada edge distances are both 12.
	/// </summary>
	public const float DIST_DE_BORDE_DE_VALLA = 12f;

	public const float DIST_DE_BORDE_DE_FACHADA = 12f;

	public const float MAX_DIF_ALTURA_PARA_USAR_UNA_VALLA = 10f;

	public const int VIDAMEDIAALIADOS = 200;

	/// <summary>
	/// Another uint.MaxValue marker, the same value as NUM_INVALIDO_VAR_SCRIPT and the other
	/// invalid ids.
	/// </summary>
	public const uint NUM_INVALIDO_ID = uint.MaxValue;

	public const float MAX_DISTANCIA_ENTRE_FACHADAS = 5f;

	public const float DIFF_Z_SAL_MURO_POR_VALLA = 66.44f;

	public const float EXTRA_DIST_TG = 1f;

	public const float EXTRA_DIST_SEP = 0.1f;

	public const float MAX_DISTANCIA_PERMITIDA_SOBRE_FACHADA = 100f;

	public const float DISTANCIA_ESTANDAR_PIES_PECHO = 26.58f;

	public const int INIT_NUM_SEGMENTOS_FACHADA = 10;

	public const float DELTA_TIRA_HACIA_FACHADA = 0.4f;

	/// <summary>
	/// One .ANI and three .ABI names for the parts of the lamp.
	/// </summary>
	public const string ANI_FAROL = "FAROLA_FAROL.ANI";

	public const string ABI_FAROL = "FAROLA_FAROL.ABI";

	public const string ABI_POSTE = "FAROLA_POSTE.ABI";

	public const string ABI_PIE = "FAROLA_PIE.ABI";

	/// <summary>
	/// The mast base offset 10 equals ALTURA_PIE; the lantern base sits at 70.
	/// </summary>
	public const float OFFSET_BASE_MASTIL = 10f;

	public const float OFFSET_BASE_FAROL = 70f;

	public const int RESIST_IMPACTO = 40;

	public const float ALTURA_PIE = 10f;

	public const float RADIO_FAROLA = 8f;

	/// <summary>
	/// Skeleton node name strings; several models reuse the same text, such as "carroceria",
	/// "torreta" and "Dummy01", so these constants have different names but compare equal.
	/// </summary>
	public const string ESQ_WILLIS_CARROCERIA = "CARROCERIA";

	public const string ESQ_WILLIS_RUEDAFL = "RuedaFL";

	public const string ESQ_WILLIS_RUEDAFR = "RuedaFR";

	public const string ESQ_WILLIS_RUEDARL = "RuedaBL";

	public const string ESQ_WILLIS_RUEDARR = "RuedaBR";

	public const string ESQ_CAMION_L3000_CARROCERIA = "LP_MERCEDES_L3000";

	public const string ESQ_CAMION_L3000_RUEDAFL = "RUEDA_DEQUALENEX_IZDA";

	public const string ESQ_CAMION_L3000_RUEDAFR = "RUEDA_DEQUALENEX_DCHA";

	public const string ESQ_CAMION_L3000_RUEDARL = "RUEDA_TRASERA_IZDA";

	public const string ESQ_CAMION_L3000_RUEDARR = "RUEDA_TRASERA_DCHA";

	/// <summary>
	/// Six wheel names, R1 to R6, matching NUM_RUEDAS_CAMION_JAPO (6).
	/// </summary>
	public const string ESQ_CAMION_JAPO_CARROCERIA = "CAMION JAP";

	public const string ESQ_CAMION_JAPO_R1 = "CAMION JAP R1";

	public const string ESQ_CAMION_JAPO_R2 = "CAMION JAP R2";

	public const string ESQ_CAMION_JAPO_R3 = "CAMION JAP R3";

	public const string ESQ_CAMION_JAPO_R4 = "CAMION JAP R4";

	public const string ESQ_CAMION_JAPO_R5 = "CAMION JAP R5";

	public const string ESQ_CAMION_JAPO_R6 = "CAMION JAP R6";

	/// <summary>
	/// Panzer3 lists a base wheel name and six numbered ones per side, seven in all, plus four
	/// tractora names.
	/// </summary>
	public const string ESQ_PANZER3_CARROCERIA = "carroceria";

	public const string ESQ_PANZER3_TORRETA = "torreta";

	public const string ESQ_PANZER3_CANON = "cannon_base";

	public const string ESQ_PANZER3_TUBO = "cannon_tubo";

	public const string ESQ_PANZER3_TRAMPILLAL = "trampilla_izd";

	public const string ESQ_PANZER3_TRAMPILLAR = "trampilla_drh";

	public const string ESQ_PANZER3_RUEDAR = "rueda_drh";

	public const string ESQ_PANZER3_RUEDAR1 = "rueda_drh01";

	public const string ESQ_PANZER3_RUEDAR2 = "rueda_drh02";

	public const string ESQ_PANZER3_RUEDAR3 = "rueda_drh03";

	public const string ESQ_PANZER3_RUEDAR4 = "rueda_drh04";

	public const string ESQ_PANZER3_RUEDAR5 = "rueda_drh05";

	public const string ESQ_PANZER3_RUEDAR6 = "rueda_drh06";

	public const string ESQ_PANZER3_RUEDAL = "rueda_izq";

	public const string ESQ_PANZER3_RUEDAL1 = "rueda_izq01";

	public const string ESQ_PANZER3_RUEDAL2 = "rueda_izq02";

	public const string ESQ_PANZER3_RUEDAL3 = "rueda_izq03";

	public const string ESQ_PANZER3_RUEDAL4 = "rueda_izq04";

	public const string ESQ_PANZER3_RUEDAL5 = "rueda_izq05";

	public const string ESQ_PANZER3_RUEDAL6 = "rueda_izq06";

	public const string ESQ_PANZER3_TRACTORAFL = "tractora_izq01";

	public const string ESQ_PANZER3_TRACTORAFR = "tractora_drh01";

	public const string ESQ_PANZER3_TRACTORARL = "tractora_izq02";

	public const string ESQ_PANZER3_TRACTORARR = "tractora_drh02";

	public const string ESQ_PANZER3_RAIZ = "Dummy01";

	/// <summary>
	/// Tiger has a base name and five numbered wheel names per side, six per side.
	/// </summary>
	public const string ESQ_TIGER_CARROCERIA = "carroceria";

	public const string ESQ_TIGER_TORRETA = "torreta";

	public const string ESQ_TIGER_CANON = "cannon_base";

	public const string ESQ_TIGER_TUBO = "cannon_tubo";

	public const string ESQ_TIGER_TRAMPILLA = "trampilla";

	public const string ESQ_TIGER_RUEDAR = "rueda_drh";

	public const string ESQ_TIGER_RUEDAR1 = "rueda_drh01";

	public const string ESQ_TIGER_RUEDAR2 = "rueda_drh02";

	public const string ESQ_TIGER_RUEDAR3 = "rueda_drh03";

	public const string ESQ_TIGER_RUEDAR4 = "rueda_drh04";

	public const string ESQ_TIGER_RUEDAR5 = "rueda_drh05";

	public const string ESQ_TIGER_RUEDAL = "rueda_izq";

	public const string ESQ_TIGER_RUEDAL1 = "rueda_izq01";

	public const string ESQ_TIGER_RUEDAL2 = "rueda_izq02";

	public const string ESQ_TIGER_RUEDAL3 = "rueda_izq03";

	public const string ESQ_TIGER_RUEDAL4 = "rueda_izq04";

	public const string ESQ_TIGER_RUEDAL5 = "rueda_izq05";

	public const string ESQ_TIGER_TRACTORAFL = "tractora_izq01";

	public const string ESQ_TIGER_TRACTORAFR = "tractora_drh01";

	public const string ESQ_TIGER_TRACTORARL = "tractora_izq02";

	public const string ESQ_TIGER_TRACTORARR = "tractora_drh02";

	public const string ESQ_TIGER_RAIZ = "Dummy01";

	/// <summary>
	/// The amphibian's root is "Dummy central", not the "Dummy01" used by Panzer3, Tiger, Tanke97
	/// and T18.
	/// </summary>
	public const string ESQ_ANFIBIO_CARROCERIA = "carroceria";

	public const string ESQ_ANFIBIO_TRAMPILLAL = "trampilla_izq";

	public const string ESQ_ANFIBIO_TRAMPILLAR = "trampilla_drh";

	public const string ESQ_ANFIBIO_RUEDAR = "rueda_drh";

	public const string ESQ_ANFIBIO_RUEDAR1 = "rueda_drh01";

	public const string ESQ_ANFIBIO_RUEDAR2 = "rueda_drh02";

	public const string ESQ_ANFIBIO_RUEDAR3 = "rueda_drh03";

	public const string ESQ_ANFIBIO_RUEDAR4 = "rueda_drh04";

	public const string ESQ_ANFIBIO_RUEDAR5 = "rueda_drh05";

	public const string ESQ_ANFIBIO_RUEDAR6 = "rueda_drh06";

	public const string ESQ_ANFIBIO_RUEDAL = "rueda_izq";

	public const string ESQ_ANFIBIO_RUEDAL1 = "rueda_izq01";

	public const string ESQ_ANFIBIO_RUEDAL2 = "rueda_izq02";

	public const string ESQ_ANFIBIO_RUEDAL3 = "rueda_izq03";

	public const string ESQ_ANFIBIO_RUEDAL4 = "rueda_izq04";

	public const string ESQ_ANFIBIO_RUEDAL5 = "rueda_izq05";

	public const string ESQ_ANFIBIO_RUEDAL6 = "rueda_izq06";

	public const string ESQ_ANFIBIO_TRACTORAFL = "tractora_izq01";

	public const string ESQ_ANFIBIO_TRACTORAFR = "tractora_drh01";

	public const string ESQ_ANFIBIO_TRACTORARL = "tractora_izq02";

	public const string ESQ_ANFIBIO_TRACTORARR = "tractora_drh02";

	public const string ESQ_ANFIBIO_RAIZ = "Dummy central";

	public const string ESQ_TANKE97_CARROCERIA = "carroceria";

	public const string ESQ_TANKE97_TORRETA = "torreta";

	public const string ESQ_TANKE97_CANON = "cannon_tubo";

	public const string ESQ_TANKE97_TRAMPILLAL = "trampilla_izd";

	public const string ESQ_TANKE97_TRAMPILLAR = "trampilla_drh";

	public const string ESQ_TANKE97_RUEDAR = "rueda_drh";

	public const string ESQ_TANKE97_RUEDAR1 = "rueda_drh01";

	public const string ESQ_TANKE97_RUEDAR2 = "rueda_drh02";

	public const string ESQ_TANKE97_RUEDAR3 = "rueda_drh03";

	public const string ESQ_TANKE97_RUEDAR4 = "rueda_drh04";

	public const string ESQ_TANKE97_RUEDAR5 = "rueda_drh05";

	public const string ESQ_TANKE97_RUEDAR6 = "rueda_drh06";

	public const string ESQ_TANKE97_RUEDAL = "rueda_izq";

	public const string ESQ_TANKE97_RUEDAL1 = "rueda_izq01";

	public const string ESQ_TANKE97_RUEDAL2 = "rueda_izq02";

	public const string ESQ_TANKE97_RUEDAL3 = "rueda_izq03";

	public const string ESQ_TANKE97_RUEDAL4 = "rueda_izq04";

	public const string ESQ_TANKE97_RUEDAL5 = "rueda_izq05";

	public const string ESQ_TANKE97_RUEDAL6 = "rueda_izq06";

	public const string ESQ_TANKE97_TRACTORAFL = "tractora_izq01";

	public const string ESQ_TANKE97_TRACTORAFR = "tractora_drh01";

	public const string ESQ_TANKE97_TRACTORARL = "tractora_izq02";

	public const string ESQ_TANKE97_TRACTORARR = "tractora_drh02";

	public const string ESQ_TANKE97_RAIZ = "Dummy01";

	/// <summary>
	/// For SDK, ESQ_SDK_CARROCERIA and ESQ_SDK_RAIZ are the same string "SDK", and its right wheel
	/// names use "dch" where other models use "drh".
	/// </summary>
	public const string ESQ_SDK_CARROCERIA = "SDK";

	public const string ESQ_SDK_TORRETA = "torreta";

	public const string ESQ_SDK_ESCOTILLA_TORRETA = "escotilla_torreta";

	public const string ESQ_SDK_ESCOTILLA_TRASERA_DCH = "escotilla_trasera_dch";

	public const string ESQ_SDK_ESCOTILLA_TRASERA_IZQ = "escotilla_trasera_izq";

	public const string ESQ_SDK_CANON = "cannon_base";

	public const string ESQ_SDK_TUBO = "cannon_tubo";

	public const string ESQ_SDK_RUEDAR = "rueda_dch";

	public const string ESQ_SDK_RUEDAR1 = "rueda_dch01";

	public const string ESQ_SDK_RUEDAR2 = "rueda_dch02";

	public const string ESQ_SDK_RUEDAR3 = "rueda_dch03";

	public const string ESQ_SDK_RUEDAR4 = "rueda_dch04";

	public const string ESQ_SDK_RUEDAL = "rueda_izq";

	public const string ESQ_SDK_RUEDAL1 = "rueda_izq01";

	public const string ESQ_SDK_RUEDAL2 = "rueda_izq02";

	public const string ESQ_SDK_RUEDAL3 = "rueda_izq03";

	public const string ESQ_SDK_RUEDAL4 = "rueda_izq04";

	public const string ESQ_SDK_RAIZ = "SDK";

	public const string ESQ_T18_CARROCERIA = "carroceria";

	public const string ESQ_T18_TORRETA = "torreta";

	public const string ESQ_T18_CANON = "cannon_base";

	public const string ESQ_T18_TUBO = "cannon_tubo";

	public const string ESQ_T18_TRAMPILLA = "trampilla";

	public const string ESQ_T18_RUEDAR = "rueda_drh";

	public const string ESQ_T18_RUEDAR1 = "rueda_drh01";

	public const string ESQ_T18_RUEDAR2 = "rueda_drh02";

	public const string ESQ_T18_RUEDAR3 = "rueda_drh03";

	public const string ESQ_T18_RUEDAR4 = "rueda_drh04";

	public const string ESQ_T18_RUEDAR5 = "rueda_drh05";

	public const string ESQ_T18_RUEDAR6 = "rueda_drh06";

	public const string ESQ_T18_RUEDAL = "rueda_izq";

	public const string ESQ_T18_RUEDAL1 = "rueda_izq01";

	public const string ESQ_T18_RUEDAL2 = "rueda_izq02";

	public const string ESQ_T18_RUEDAL3 = "rueda_izq03";

	public const string ESQ_T18_RUEDAL4 = "rueda_izq04";

	public const string ESQ_T18_RUEDAL5 = "rueda_izq05";

	public const string ESQ_T18_RUEDAL6 = "rueda_izq06";

	public const string ESQ_T18_TRACTORAFL = "tractora_izq01";

	public const string ESQ_T18_TRACTORAFR = "tractora_drh01";

	public const string ESQ_T18_TRACTORARL = "tractora_izq02";

	public const string ESQ_T18_TRACTORARR = "tractora_drh02";

	public const string ESQ_T18_RAIZ = "Dummy01";

	public const string ESQ_PATRULLERA_RAIZ = "Casco";

	public const string ESQ_PATRULLERA_TORRETA = "Torreta";

	public const string ESQ_PATRULLERA_FOGONAZO1 = "Fogonazo1";

	public const string ESQ_PATRULLERA_FOGONAZO2 = "Fogonazo2";

	public const string ESQ_BARCAZA_RAIZ = "Root";

	public const string ESQ_TIBURON_RAIZ = "Bone tibu";

	public const string ESQ_TIBURON_CABEZA = "Bone Cabeza tibu";

	public const string ESQ_TIBURON_DORSAL = "Bone Dorsal tibu";

	public const string ESQ_TIBURON_ANTECOLA = "Bone Antecola tibu";

	public const string ESQ_TIBURON_COLA = "Bone Cola tibu";

	public const string ESQ_MORSA_RAIZ = "M Centro";

	public const string ESQ_MORSA_COLA1 = "M Cola1";

	public const string ESQ_MORSA_COLA2 = "M Cola2";

	public const string ESQ_MORSA_COLA3 = "M Cola3";

	public const string ESQ_MORSA_COLA4 = "M Cola4";

	public const string ESQ_MORSA_PECHO = "M Pecho";

	public const string ESQ_MORSA_CUELLO = "M Cuello";

	public const string ESQ_COCODRILO_RAIZ = "Bip03 PELVIS";

	public const string ESQ_COCODRILO_COLA1 = "Bip03 Tail";

	public const string ESQ_COCODRILO_COLA2 = "Bip03 Tail1";

	public const string ESQ_COCODRILO_COLA3 = "Bip03 Tail2";

	public const string ESQ_COCODRILO_COLA4 = "Bip03 Tail3";

	public const string ESQ_COCODRILO_PECHO = "Bip03 Spine1";

	public const string ESQ_COCODRILO_CUELLO = "Bip03 Neck";

	public const string ESQ_FOCO_LAMPARA = "FOCO";

	public const string ESQ_ZODIAK_RAIZ = "RAIZ";

	public const string ESQ_LANCHA_MOTORA_RAIZ = "LANCHA";

	public const string ESQ_ASCENSOR = "ASCENSOR";

	public const string ESQ_ASCENSOR_PUERTA_IZ = "PUERTA_IZ";

	public const string ESQ_ASCENSOR_PUERTA_DER = "PUERTA_DER";

	public const int NUM_RUEDAS_CAMION_JAPO = 6;

	public const float ZONA_INTERPOLA_SOMBRA = 40f;

	public const float MAX_ELONGACION_SOMBRA = 2f;

	public const float VAL_MIN = 0.001f;

	public const int TRAMOS_CIRCULO_ZONASELECCION = 20;

	/// <summary>
	/// 32767 is 0x7FFF: ANDing a 16-bit value with it clears bit 15 and keeps the other 15 bits.
	/// </summary>
	public const int COLORSPACE_565_ALPHA_MASK_INV = 32767;

	public const int VEL_GRADIENTE = 6;

	public const int UMBRAL_GRADIENTE = 16;

	public const int VEL_ALFA_FADE = 4;

	/// <summary>
	/// Per-posture offsets: 0 standing, −6 crouched and lying, −5 swimming.
	/// </summary>
	public const float OFF_ESTANDAR = 0f;

	public const float OFF_AGACHADO = -6f;

	public const float OFF_TUMBADO = -6f;

	public const float OFF_NADANDO = -5f;

	public const float ANGULO_SOMBRA_DEFECTO = 160f;

	public const float ELONG_SOMBRA_DEFECTO = 0.5f;

	public const int MAX_Y64NAME_LEN = 16;

	public const int RADIO_CILINDRO = 10;

	public const int RAD_CHARCO_TUMB = 20;

	/// <summary>
	/// WSIZE is 32768, that is 2^15; the match range 3 to 258 holds 256 lengths, so a length minus
	/// MIN_MATCH fits in one byte (0 to 255).
	/// </summary>
	public const int WSIZE = 32768;

	public const int MIN_MATCH = 3;

	public const int MAX_MATCH = 258;

	public const int NODOS_INTENSIDAD = 40;

	public const int NODOS_VIENTO = 80;

	public const int PRIMER_TICK_LOOPS = 1;

	public const int PRIMER_TICK_LLUVIA = 5250;

	public const int TICKS_SUBIENDO_VOLUMEN_LLUVIA = 150;

	public const int TRUENOS_PRE_LLUVIA = 5;

	/// <summary>
	/// Base plus full range gives a frequency span of 0.7 to 1.3 and a volume span of 0.7 to 1.0.
	/// </summary>
	public const float BASE_FREQ_SONIDO_LLUVIA = 0.7f;

	public const float RANGO_FREQ_SONIDO_LLUVIA = 0.6f;

	public const float BASE_VOL_SONIDO_LLUVIA = 0.7f;

	public const float RANGO_VOL_SONIDO_LLUVIA = 0.3f;

	public const string WAV_MUSICA_POR_DEFECTO = "M_DEFECT.WAV";

	public const string NOMBRE_MUSICA_POR_DEFECTO = "DEFECTO";

	public const string ANI_PARED_ROTA = "PARED_ROTA.ANI";

	public const int MODELOS_PARED_ROTA = 5;

	public const int NMANGUERAS_SMALLFIRE = 3;

	public const int MARGEN_TIEMPO_ENTRE_PARTICULAS = 4;

	/// <summary>
	/// −1 stands apart from any positive life count.
	/// </summary>
	public const int RASTRO_VIDA_INFINITA = -1;

	/// <summary>
	/// 256 is 2^8.
	/// </summary>
	public const int VARIACIONES_VISOR = 256;

	public const int DESPLAZAMIENTOS_VISOR = 4;

	public const string STR_SONIDO_EXPL = "EXPLOSION_EVENTOS";

	public const float VOL_SONIDO_EXPL = 0.8f;

	/// <summary>
	/// Three events per stream against one per static.
	/// </summary>
	public const int EVENTOS_POR_STATIC = 1;

	public const int EVENTOS_POR_STREAM = 3;

	public const float RANGO_AUDIBLE = 800f;

	public const int MAX_NUM_OF_FLIS_PER_TICK = 50;

	public const float PROPORCION_X = 1f;

	/// <summary>
	/// Y is 0.64 of X.
	/// </summary>
	public const float PROPORCION_Y = 0.64f;

	public const int MAXESCENARIOSCONTRAZALASER = 10;

	public const int MAX_VERTICES_TRAZALASER = 4;

	public const int NUM_MAX_COLISIONES_SIMULTANEAS = 2000;

	/// <summary>
	/// Speeds rise from 1.5 slow to 3 walking to 5.5 running; the German soldier values are 3 and
	/// 6.
	/// </summary>
	public const float VEL_SLOW = 1.5f;

	public const float VEL_ANDANDO = 3f;

	public const float VEL_CORRIENDO = 5.5f;

	/// <summary>
	/// Same 15 entries of 200 characters as the patrol history constants; 15 × 200 = 3000
	/// characters in all.
	/// </summary>
	public const int TAMANO_HISTORIAL = 15;

	public const int TICKSINNOTIFICACION = 25;

	public const int TAM_LINEA_HISTORIAL = 200;
}
