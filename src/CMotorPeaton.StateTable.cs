public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Static table with one TRegistroEstados row per entry, each giving an activity type, a motor
    /// state, a set of state flags, a boolean and a SubRunCaller method or null. In every row the
    /// boolean is true exactly when a method is given, and false when the method slot is null, so
    /// keep the two in step when adding a row. Because this is a static field initializer, each
    /// SubRunCaller referenced here must be a static method. The state column is STIN_FALLADO
    /// except in four cable rows, which use STIN_PASANDO_CABLE_DETENIDO, and the final row, the
    /// only one using STIN_NUMESTADOS.
    /// </summary>
    public static TRegistroEstados[] RegistroEstados = new TRegistroEstados[]
    {
new TRegistroEstados(TipoActividad.ACTIVIDAD_NO_ESPECIFICA                , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SIN_INIC_MOV			, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CTRL_FUNERARIA      	, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_MURIENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_MURIENDO_EN_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_MURIENDO_EXPLOS_ATROPELLO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_VOLANDO_POR_LOS_AIRES)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F1)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F2)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_MURIENDO_EN_AGUA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_ESCALANDO_MURIENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_ESCALANDO_MURIENDO_CAYENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CTRL_FUNERARIA      	, true	, SubRunCallerSTIN_ESCALANDO_MURIENDO_CAIDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_TREPANDO_POSTE_MURIENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_TREPANDO_POSTE_MURIENDO_CAYENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CTRL_FUNERARIA      	, true	, SubRunCallerSTIN_TREPANDO_POSTE_MURIENDO_CAIDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_PASANDO_VALLA_MURIENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_PASANDO_VALLA_MURIENDO_CAYENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CTRL_FUNERARIA      	, true	, SubRunCallerSTIN_PASANDO_VALLA_MURIENDO_CAIDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_COLGADO_CABLE_MURIENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_COLGADO_CABLE_MURIENDO_CAYENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CTRL_FUNERARIA      	, true	, SubRunCallerSTIN_COLGADO_CABLE_MURIENDO_CAIDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_CAYENDO_MUERTO_POR_VENTANA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FUNERARIA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ES_FUNERARIO   			, true	, SubRunCallerSTIN_CAYENDO_MUERTO_POR_VENTANA_SUELO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ESPALDANDO_ESQUINA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESQUINA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROLABLE_SOBRE_EST	, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESQUINA               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROLABLE_SOBRE_EST	, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true		, SubRunCallerSTIN_APOSTANDOSE_ESQUINA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true		, SubRunCallerSTIN_ASOMANDOSE_ESQUINA)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL_DE_LADO      , EstadosMotorPeaton.STIN_FALLADO									, 0											, true	, SubRunCallerSTIN_ANDANDO_DE_LADO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_3DFREE                  , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_3D						, true	, SubRunCallerSTIN_SUMERGIENDOSE_PARA_EMERGER)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_3DFREE                  , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_3D						, true	, SubRunCallerSTIN_KEYCONTROLLED_3DFREE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_3DFREE                  , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_3D						, true	, SubRunCallerSTIN_GOTO3D)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_3DFREE                  , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_3D						, true	, SubRunCallerSTIN_GOTOBUSCADOR3D)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_3DFREE                  , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_3D						, true	, SubRunCallerSTIN_HUNDIENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_3DFREE                  , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_3D						, true	, SubRunCallerSTIN_EMERGIENDO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_GOTOVEL)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_GOTOBUSCADOR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_RESTRINGIR_VELOCIDAD	, true	, SubRunCallerSTIN_GOTOVEL)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_RESTRINGIR_VELOCIDAD	, true	, SubRunCallerSTIN_GOTOBUSCADOR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true	, SubRunCallerSTIN_FRENANDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true	, SubRunCallerSTIN_FRENANDO_FINGOTOVEL)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true	, SubRunCallerSTIN_FRENANDO_FINGOTOVEL_NADANDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_GOTOVEL_ESQUIV)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_GOTOBUSC_ESQUIV)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_RESTRINGIR_VELOCIDAD	, true	, SubRunCallerSTIN_GOTOVEL_ESQUIV)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_RESTRINGIR_VELOCIDAD	, true	, SubRunCallerSTIN_GOTOBUSC_ESQUIV)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_NO_ESPECIFICA              , EstadosMotorPeaton.STIN_FALLADO								, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_GIRANDO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_EXTERIOR_HABITACULO     , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_GIRANDO_EN_HAB_HASTA_ENCARAR_POS)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_EXTERIOR_HABITACULO     , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_GIRANDO_EN_HAB)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_ESCALAR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_DESPEGADO_SUELO		, true	, SubRunCallerSTIN_ESCALANDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_DESPEGADO_SUELO		, true	, SubRunCallerSTIN_ESCALANDO_PARA_ASOMARSE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_EXTERIOR_HAB	, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_ASOMADO , true	, SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_ASOMADO , true	, SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_ASOMADO , true	, SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR_VALLA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_INCOMODO      , true	, SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_INCOMODO      , true	, SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR_POR_VALLA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_INCOMODO      , true	, SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR_OTRO_ESCENARIO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true	, SubRunCallerSTIN_INCORPORANDOSE_ESCALAR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true	, SubRunCallerSTIN_INCORPORANDOSE_ESCALAR_OTRO_ESCENARIO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true	, SubRunCallerSTIN_DESINCORPORANDOSE_ESCALAR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true	, SubRunCallerSTIN_DESINCORPORANDOSE_ESCALAR_OTRO_ESCENARIO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_ACCESO_ESCALA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_ESCALA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO               , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_ESCALA_T2)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_ESCALAR_GANCHO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE		, true	, SubRunCallerSTIN_INCORPORANDOSE_ESCALAR_GANCHO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_INCOMODO		, true	, SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_INCOMODO		, true	, SubRunCallerSTIN_DESENCARAMANDOSE_ESCALAR_GANCHO_POR_VALLA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_DESPEGADO_SUELO		, true	, SubRunCallerSTIN_ESCALANDO_GANCHO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_DESPEGADO_SUELO		, true	, SubRunCallerSTIN_ESCALANDO_GANCHO_PARA_ASOMARSE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_EXTERIOR_HAB	, false	, null)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO								, FlagsEstados.FL_ST_SECUENCIA_LIBRE	, true		, SubRunCallerSTIN_SALTANDO_VENTANA_PRE_GANCHO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO								, FlagsEstados.FL_ST_3D					, true		, SubRunCallerSTIN_SALTANDO_VENTANA_GANCHO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_GANCHO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_GANCHO_T2)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_ASOMADO
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR_GANCHO_VALLA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_ASOMADO		, true	, SubRunCallerSTIN_ENCARAMANDOSE_ESCALAR_GANCHO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ESCALANDO_GANCHO        , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE	, true	, SubRunCallerSTIN_DESINCORPORANDOSE_ESCALAR_GANCHO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_POSTE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_TREPANDO_POSTE          , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE	, true		, SubRunCallerSTIN_COGIENDO_POSTE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_TREPANDO_POSTE          , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE	, true		, SubRunCallerSTIN_COGIENDO_POSTE_PARA_TREPAR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_FUND	, true		, SubRunCallerSTIN_SOLTANDO_POSTE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_TREPANDO_POSTE          , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_DESPEGADO_SUELO		, true	, SubRunCallerSTIN_TREPANDO_POSTE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_TREPANDO_POSTE          , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_EXTERIOR_HAB	, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_TREPANDO_POSTE          , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_EXTERIOR_HAB	, true	, SubRunCallerSTIN_TREPANDO_POSTE_APOSTADO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_FUND_FUNERARIO	, true	, SubRunCallerSTIN_ENCARANDO_ENCARAMARSE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_ASOMADO , true	, SubRunCallerSTIN_ENCARAMANDOSE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO								, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_VALLA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_INCOMODO,true		, SubRunCallerSTIN_SALTANDO_VALLA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_TRAMPOLIN_F1)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_TREPAR_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_TREPANDO                , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_DESPEGADO_SUELO		, true	, SubRunCallerSTIN_TREPANDO_CABLE)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_FALLADO									                                      , FlagsEstados.FL_NO_ACCEDE_A_CABLE		, true	, SubRunCallerSTIN_SALTANDO_DE_POSTE_A_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_PASAR_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_TREPANDO                , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_ACCEDE_A_CABLE	, true	, SubRunCallerSTIN_COLGANDOSE_DE_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_FALLADO								    , FlagsEstados.FL_ST_DESPEGADO_SUELO		, true		, SubRunCallerSTIN_PASANDO_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_FALLADO								    , FlagsEstados.FL_ST_DESPEGADO_SUELO		, true		, SubRunCallerSTIN_GOTOPOS_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_PASANDO_CABLE_DETENIDO					, FlagsEstados.FL_NO_CONTROL_CABLE		, true	, SubRunCallerSTIN_GIRANDO_EN_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_PASANDO_CABLE_DETENIDO					, FlagsEstados.FL_NO_CONTROL_CABLE		, true	, SubRunCallerSTIN_GIRANDO_EN_GOTOPOS_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_EXTERIOR_HAB	, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_DESPEGADO_SUELO		, false		, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_DESPEGADO_SUELO		, true		, SubRunCallerSTIN_DETENIDO_CABLE_ANTES_SALTO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_INCOMODO	,true		, SubRunCallerSTIN_SALTANDO_AGUA_DESDE_CABLE)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_TREPANDO_POSTE          , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_ACCEDE_A_CABLE	, true	, SubRunCallerSTIN_COGIENDO_POSTE_DESDE_CABLE)





,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CANALON         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_ACCEDE_A_CABLE	, true	, SubRunCallerSTIN_COLGANDOSE_DE_CANALON)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CANALON         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_DESPEGADO_SUELO		, true	, SubRunCallerSTIN_PASANDO_CANALON)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CANALON         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_EXTERIOR_HAB	, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CANALON         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_CABLE
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_VOLVIENDO_VENTANA_DESDE_CANALON)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST	, true	, SubRunCallerSTIN_SALTANDO_VENTANA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_T2)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_CANALON)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_PRE_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_DESDE_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_COLANDOSE_VENTANA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_COLANDOSE_VENTANA_T2)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_PRE_ESCALA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_ESCALA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_PRE_IMPULSADO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																										| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_IMPULSADO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_AGUA)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, 0											, true	, SubRunCallerSTIN_ENCARANDO_ZAMBULLIRSE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																										| FlagsEstados.FL_NO_CONTROL_ASOMADO	, true	, SubRunCallerSTIN_ZAMBULLENDOSE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, 0											, true	, SubRunCallerSTIN_ENCARANDO_ZAMBULLIRSE_BUSCADOR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																										| FlagsEstados.FL_NO_CONTROL_ASOMADO	, true	, SubRunCallerSTIN_ZAMBULLENDOSE_BUSCADOR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																										| FlagsEstados.FL_NO_CONTROL_ASOMADO	, true	, SubRunCallerSTIN_ZAMBULLENDOSE_BUSCADOR_SIN_ANIM)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																										| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_DE_ACANTILADO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL					   , EstadosMotorPeaton.STIN_FALLADO									, 0											, true	, SubRunCallerSTIN_ENCARANDO_ACANTILADO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL					   , EstadosMotorPeaton.STIN_FALLADO									, 0											, true	, SubRunCallerSTIN_ESPALDANDO_PEGADO_PARED)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_PEGADO_PARED             , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SIN_INIC_MOV			, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PEGADO_PARED             , EstadosMotorPeaton.STIN_FALLADO									, 0											, true	, SubRunCallerSTIN_PEGADO_PARED_ANDANDO)


,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_CABLE	, true	, SubRunCallerSTIN_CAYENDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_CABLE	, true	, SubRunCallerSTIN_CAYENDO_ATRAVESANDO_INTRANSITABLES)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_CABLE	, true	, SubRunCallerSTIN_CAYENDO_AGUA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_CABLE	, true	, SubRunCallerSTIN_CAYENDO_SAFE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST	, true	, SubRunCallerSTIN_INCORPORANDOSE_CAIDA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_CABLE	, true	, SubRunCallerSTIN_CAYENDO_DE_FACHADA)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_CAMBIANDO_MODO			  , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST	, true	, SubRunCallerSTIN_CAMBIANDO_MODO)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SIN_INIC_MOV			, true	, SubRunCallerSTIN_APARTANDOSE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_NO_ESPECIFICA           , EstadosMotorPeaton.STIN_FALLADO								    , FlagsEstados.FL_ST_SIN_INIC_MOV			, true	, SubRunCallerSTIN_PUNTOALCANZADO)


,new TRegistroEstados(TipoActividad.ACTIVIDAD_NO_ESPECIFICA           , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SIN_INIC_MOV			, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_NO_ESPECIFICA           , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SIN_INIC_MOV			, false	, null)

,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_ENCARANDO_DERRIBAR_PUERTA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE	, true		, SubRunCallerSTIN_DERRIBANDO_PUERTA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE	, true		, SubRunCallerSTIN_DERRIBANDO_PUERTA_CRUZADO_UMBRAL)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE	, true		, SubRunCallerSTIN_DERRIBANDO_PUERTA_DE_SECTOR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE	, true		, SubRunCallerSTIN_FRENANDO_TRAS_DERRIBAR_PUERTA)




,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_EXTERIOR_HAB	, false	, null)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_AVANZANDO_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_AVANZANDO_FACHADA_BUSCADOR)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_CAMBIANDO_DE_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, (FlagsEstados)396							, true	, SubRunCallerSTIN_PEGANDOSE_A_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, (FlagsEstados)396							, true	, SubRunCallerSTIN_PEGANDOSE_A_FACHADA_DESDE_AGUA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, (FlagsEstados)396							, true	, SubRunCallerSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO								, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_PEGANDOSE_A_FACHADA_ENCARA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_PEGANDOSE_A_FACHADA_ENCARA_DESDE_AGUA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_PEGANDOSE_A_ESCALA_ENCARA_DESDE_AGUA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA_ENCARA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_FUND_FUNERARIO
																									| FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_FUND_FUNERARIO
																									| FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_FACHADA_T2)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, (FlagsEstados)332							, true	, SubRunCallerSTIN_ESCALANDO_VALLA_DESDE_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, (FlagsEstados)332							, true	, SubRunCallerSTIN_SALIENDO_POR_ARRIBA_DE_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_ESCALANDO_CANALON_DESDE_FACHADA)


,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_PRE_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_SALTANDO_VENTANA_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, (FlagsEstados)394							, true	, SubRunCallerSTIN_PASANDO_VALLA_HASTA_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO		, true		, SubRunCallerSTIN_PASANDO_VALLA_HASTA_FACHADA_ENCARA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_ESCALANDO_FACHADA_HACIA_ARRIBA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_ESCALANDO_FACHADA_HACIA_ABAJO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_CONTROL_EXTERIOR_HAB	, true	, SubRunCallerSTIN_FACHADA_PUNTO_ALCANZADO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_PAUSAR_HERIDO			, true	, SubRunCallerSTIN_CONTROLPAD_AVANZANDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_FACHADA                 , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SECUENCIAS_PROHIBIDAS	, true	, SubRunCallerSTIN_CONTROLPAD_AVANZANDO_FACHADA)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_PASANDO_CABLE_DETENIDO	, FlagsEstados.FL_ST_DESPEGADO_SUELO	, true		, SubRunCallerSTIN_CONTROLPAD_AVANZANDO_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_PASANDO_CABLE           , EstadosMotorPeaton.STIN_PASANDO_CABLE_DETENIDO	, FlagsEstados.FL_ST_DESPEGADO_SUELO	, true		, SubRunCallerSTIN_CONTROLPAD_GIRANDO_EN_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SECUENCIA_LIBRE	, true	, SubRunCallerSTIN_CONTROLPAD_FRENANDO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_3DFREE                  , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_3D				, true		, SubRunCallerSTIN_CONTROLPAD_BUCEANDO)


,new TRegistroEstados(TipoActividad.ACTIVIDAD_ININTERRUMPIBLE         , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST
																									| FlagsEstados.FL_NO_CONTROL_INCOMODO	, true	, SubRunCallerSTIN_CAYENDO_EN_PARACAIDAS)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SEC_HERIDO			, true	, SubRunCallerSTIN_MOVIENDOSE_CON_CABLE_GARFIO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_NO_SEC_HERIDO			, true	, SubRunCallerSTIN_RETORNANDO_CON_CABLE_GARFIO)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_CONTROLABLE_SOBRE_EST	, true	, SubRunCallerSTIN_CAYENDO_TROPEZADO_CON_CABLE)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_HORIZONTAL              , EstadosMotorPeaton.STIN_FALLADO									, FlagsEstados.FL_ST_SIN_INIC_MOV			, true	, SubRunCallerSTIN_APARTANDOSE_DE_PARED)
,new TRegistroEstados(TipoActividad.ACTIVIDAD_NO_ESPECIFICA            , EstadosMotorPeaton.STIN_NUMESTADOS								, 0											, false	, null)


    };

    /// <summary>
    /// Created once when the class's static fields are initialised, after RegistroEstados in this
    /// file's textual order, and then shared by every CMotorPeaton instance because the field is
    /// static. Any state this manager keeps is therefore common to all pedestrian motors rather
    /// than held per motor.
    /// </summary>
    static CGestorCambioModo s_GestorCambioModo = new CGestorCambioModo();
}
