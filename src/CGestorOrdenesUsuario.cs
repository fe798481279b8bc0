public partial class CGestorOrdenesUsuario {
    // Constantes
    private const uint INT_ERRONEO_A = 0xFFFFFFFF;
    /// <summary>
    /// INT_ERRONEO_A has all 32 bits set, so it equals uint.MaxValue. INT_ERRONEO_B is a different
    /// uint value, so a comparison against one constant never matches the other. Both are
    /// compile-time consts, which means the value is inlined wherever it is used. Changing either
    /// value later only affects code that is recompiled against this class.
    /// </summary>
    private const uint INT_ERRONEO_B = 0xFFFFECAD;

    // Vars
    private bool m_bOk;
    // Ordenes para enviar
    private CLinkedListPtr<CBinaryDataBuffer> m_ListaOrdenesAEnviar = new CLinkedListPtr<CBinaryDataBuffer>();
    /// <summary>
    /// This is the one cursor over m_ListaOrdenesAEnviar, kept as an instance field instead of
    /// being created on each call. MueveAquiLasOrdenesPendientes binds it with Set and releases it
    /// with End around each walk of the list. Because it is shared state, a second walk of the same
    /// list on the same instance must not start before End has run. Otherwise both walks would move
    /// and delete through the same cursor.
    /// </summary>
    private CLinkedListPtrIterator<CBinaryDataBuffer> m_CBinaryDataBuffer_Iter = new CLinkedListPtrIterator<CBinaryDataBuffer>();
    // Pendiente de enviar al server, para que el HUD nos pueda pegar una info
    private uint m_uTamBytesOrdenesPendientesEnviar;

    ///////////
    // RES
    private static TDescOrden[] m_aDescOrdenes = {
        new TDescOrden { pszLit = "V_NULO", Verbo = TOrdenUsuario.Verbo.Val.V_NULO },
        new TDescOrden { pszLit = "V_DESENFUNDA_PISTOLA", Verbo = TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLA },
        new TDescOrden { pszLit = "V_DESENFUNDA_PISTOLAS", Verbo = TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLAS },
        new TDescOrden { pszLit = "V_DESENFUNDA_RIFLE", Verbo = TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLE },
        new TDescOrden { pszLit = "V_ENFUNDA_ARMA", Verbo = TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARMA },
        new TDescOrden { pszLit = "V_DISPARA_PISTOLA_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_BICHO },
        new TDescOrden { pszLit = "V_DISPARA_PISTOLAS_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLAS_A_BICHO },
        new TDescOrden { pszLit = "V_DISPARA_RIFLE_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_BICHO },
        new TDescOrden { pszLit = "V_DISPARA_PISTOLA_A_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_POSICION },
        new TDescOrden { pszLit = "V_DISPARA_PISTOLAS_A_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLAS_A_POSICION },
        new TDescOrden { pszLit = "V_DISPARA_RIFLE_A_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_POSICION },
        new TDescOrden { pszLit = "V_DISPARA_PISTOLA_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_DUMMY },
        new TDescOrden { pszLit = "V_DISPARA_PISTOLAS_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLAS_A_DUMMY },
        new TDescOrden { pszLit = "V_DISPARA_RIFLE_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_DUMMY },
        new TDescOrden { pszLit = "V_METE_MIRA_EN_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_METE_MIRA_EN_VENTANA },
        new TDescOrden { pszLit = "V_SACA_MIRA_DE_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_SACA_MIRA_DE_VENTANA },
        new TDescOrden { pszLit = "V_APUNTA_A_DIRECCION", Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION },
        new TDescOrden { pszLit = "V_DISPARA_A_BICHO_RAW", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW },
        new TDescOrden { pszLit = "V_DISPARA_A_POSICION_RAW", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW },
        new TDescOrden { pszLit = "V_ACUCHILLA", Verbo = TOrdenUsuario.Verbo.Val.V_ACUCHILLA },
        new TDescOrden { pszLit = "V_VETE_A_PUNTO", Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO },
        new TDescOrden { pszLit = "V_DEJA_DE_IR", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR },
        new TDescOrden { pszLit = "V_AVANZA_SEGUN_PAD", Verbo = TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD },
        new TDescOrden { pszLit = "V_AGACHATE", Verbo = TOrdenUsuario.Verbo.Val.V_AGACHATE },
        new TDescOrden { pszLit = "V_LEVANTATE", Verbo = TOrdenUsuario.Verbo.Val.V_LEVANTATE },
        new TDescOrden { pszLit = "V_AGACHA_LEVANTA", Verbo = TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA },
        new TDescOrden { pszLit = "V_TELETRANSPORTATE_A_PUNTO", Verbo = TOrdenUsuario.Verbo.Val.V_TELETRANSPORTATE_A_PUNTO },
        new TDescOrden { pszLit = "V_MONTA_VEHICULO", Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO },
        new TDescOrden { pszLit = "V_CONDUCE_A_PUNTO", Verbo = TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO },
        new TDescOrden { pszLit = "V_DEJA_DE_CONDUCIR", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR },
        new TDescOrden { pszLit = "V_SAL_DE_VEHICULO", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO },
        new TDescOrden { pszLit = "V_EMPIEZA_CONTROL_POR_TECLADO", Verbo = TOrdenUsuario.Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO },
        new TDescOrden { pszLit = "V_TERMINA_CONTROL_POR_TECLADO", Verbo = TOrdenUsuario.Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO },
        new TDescOrden { pszLit = "V_VEHICULO_DISPARA_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_BICHO },
        new TDescOrden { pszLit = "V_VEHICULO_DISPARA_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_POSICION },
        new TDescOrden { pszLit = "V_CONDUCE_SEGUN_TECLADO", Verbo = TOrdenUsuario.Verbo.Val.V_CONDUCE_SEGUN_TECLADO },
        new TDescOrden { pszLit = "V_SALTA_ZODIAK", Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_ZODIAK },
        new TDescOrden { pszLit = "V_MONTA_INTERIOR_VEHICULO", Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_INTERIOR_VEHICULO },
        new TDescOrden { pszLit = "V_SIENTATE_EN_CONDUCTOR", Verbo = TOrdenUsuario.Verbo.Val.V_SIENTATE_EN_CONDUCTOR },
        new TDescOrden { pszLit = "V_SIENTATE_EN_ARTILLERO", Verbo = TOrdenUsuario.Verbo.Val.V_SIENTATE_EN_ARTILLERO },
        new TDescOrden { pszLit = "V_SAL_DE_ASIENTO_ARTILLERO", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_ASIENTO_ARTILLERO },
        new TDescOrden { pszLit = "V_SAL_POR_ESCOTILLA", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_POR_ESCOTILLA },
        new TDescOrden { pszLit = "V_INTERIOR_EXTERIOR_VEHICULO", Verbo = TOrdenUsuario.Verbo.Val.V_INTERIOR_EXTERIOR_VEHICULO },
        new TDescOrden { pszLit = "V_USA_TRANSFER", Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER },
        new TDescOrden { pszLit = "V_COGE_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_COGE_BICHO },
        new TDescOrden { pszLit = "V_DEJA_DE_COGER", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_COGER },
        new TDescOrden { pszLit = "V_SUELTA_BICHO_DESDE_JUEGO", Verbo = TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_JUEGO },
        new TDescOrden { pszLit = "V_ACTIVA_SENUELO", Verbo = TOrdenUsuario.Verbo.Val.V_ACTIVA_SENUELO },
        new TDescOrden { pszLit = "V_DESACTIVA_SENUELO", Verbo = TOrdenUsuario.Verbo.Val.V_DESACTIVA_SENUELO },
        new TDescOrden { pszLit = "V_PON_SENUELO", Verbo = TOrdenUsuario.Verbo.Val.V_PON_SENUELO },
        new TDescOrden { pszLit = "V_ESCALA_MURO", Verbo = TOrdenUsuario.Verbo.Val.V_ESCALA_MURO },
        new TDescOrden { pszLit = "V_SUBE_MURO", Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_MURO },
        new TDescOrden { pszLit = "V_BAJA_MURO", Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_MURO },
        new TDescOrden { pszLit = "V_PASA_OBJETO", Verbo = TOrdenUsuario.Verbo.Val.V_PASA_OBJETO },
        new TDescOrden { pszLit = "V_COLOCA_OBJETO", Verbo = TOrdenUsuario.Verbo.Val.V_COLOCA_OBJETO },
        new TDescOrden { pszLit = "V_SUELTA_BICHO_DESDE_INVENTARIO", Verbo = TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_INVENTARIO },
        new TDescOrden { pszLit = "V_DUPLICA_Y_SUELTA", Verbo = TOrdenUsuario.Verbo.Val.V_DUPLICA_Y_SUELTA },
        new TDescOrden { pszLit = "V_CREA_CARGADOR_Y_SUELTA", Verbo = TOrdenUsuario.Verbo.Val.V_CREA_CARGADOR_Y_SUELTA },
        new TDescOrden { pszLit = "V_DUPLICA_EL_OBJETO", Verbo = TOrdenUsuario.Verbo.Val.V_DUPLICA_EL_OBJETO },
        new TDescOrden { pszLit = "V_CREA_CARGADOR", Verbo = TOrdenUsuario.Verbo.Val.V_CREA_CARGADOR },
        new TDescOrden { pszLit = "V_DUPLICA_Y_PASA", Verbo = TOrdenUsuario.Verbo.Val.V_DUPLICA_Y_PASA },
        new TDescOrden { pszLit = "V_CREA_CARGADOR_Y_PASA", Verbo = TOrdenUsuario.Verbo.Val.V_CREA_CARGADOR_Y_PASA },
        new TDescOrden { pszLit = "V_ROTA_UNIFORME", Verbo = TOrdenUsuario.Verbo.Val.V_ROTA_UNIFORME },
        new TDescOrden { pszLit = "V_USA_ESCALA", Verbo = TOrdenUsuario.Verbo.Val.V_USA_ESCALA },
        new TDescOrden { pszLit = "V_USA_ACCESO_A_ESCALA", Verbo = TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA },
        new TDescOrden { pszLit = "V_PAUSA_ESCALADA", Verbo = TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA },
        new TDescOrden { pszLit = "V_SUBE_ESCALA", Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA },
        new TDescOrden { pszLit = "V_BAJA_ESCALA", Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA },
        new TDescOrden { pszLit = "V_ASOMATE_A_ESCALA", Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_ESCALA },
        new TDescOrden { pszLit = "V_DESCUELGATE", Verbo = TOrdenUsuario.Verbo.Val.V_DESCUELGATE },
        new TDescOrden { pszLit = "V_COGE_CADAVER", Verbo = TOrdenUsuario.Verbo.Val.V_COGE_CADAVER },
        new TDescOrden { pszLit = "V_TIRA_MUERTO", Verbo = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO },
        new TDescOrden { pszLit = "V_TIRA_MUERTO_A_POS", Verbo = TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS },
        new TDescOrden { pszLit = "V_ENTIERRA_MUERTO", Verbo = TOrdenUsuario.Verbo.Val.V_ENTIERRA_MUERTO },
        new TDescOrden { pszLit = "V_NADA_A_PUNTO", Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO },
        new TDescOrden { pszLit = "V_SAL_DEL_AGUA_EN_PUNTO", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO },
        new TDescOrden { pszLit = "V_PARA_NADAR", Verbo = TOrdenUsuario.Verbo.Val.V_PARA_NADAR },
        new TDescOrden { pszLit = "V_USA_TRANSFER_ACUATICO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_ACUATICO },
        new TDescOrden { pszLit = "V_DISTRAE_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISTRAE_A_BICHO },
        new TDescOrden { pszLit = "V_DEJA_DE_DISTRAER", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_DISTRAER },
        new TDescOrden { pszLit = "V_VETE_A_PUNTO_DISTRAYENDO", Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO_DISTRAYENDO },
        new TDescOrden { pszLit = "V_ORDENA_IR_A_PUNTO", Verbo = TOrdenUsuario.Verbo.Val.V_ORDENA_IR_A_PUNTO },
        new TDescOrden { pszLit = "V_ORDENA_MIRAR", Verbo = TOrdenUsuario.Verbo.Val.V_ORDENA_MIRAR },
        new TDescOrden { pszLit = "V_SALTA_VALLA", Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_VALLA },
        new TDescOrden { pszLit = "V_SUMERGETE", Verbo = TOrdenUsuario.Verbo.Val.V_SUMERGETE },
        new TDescOrden { pszLit = "V_EMERGE", Verbo = TOrdenUsuario.Verbo.Val.V_EMERGE },
        new TDescOrden { pszLit = "V_BUCEA_A_PUNTO", Verbo = TOrdenUsuario.Verbo.Val.V_BUCEA_A_PUNTO },
        new TDescOrden { pszLit = "V_EMERGE_A_ORILLA_EN_PUNTO", Verbo = TOrdenUsuario.Verbo.Val.V_EMERGE_A_ORILLA_EN_PUNTO },
        new TDescOrden { pszLit = "V_PARA_BUCEAR", Verbo = TOrdenUsuario.Verbo.Val.V_PARA_BUCEAR },
        new TDescOrden { pszLit = "V_BUCEA_SEGUN_TECLADO", Verbo = TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_TECLADO },
        new TDescOrden { pszLit = "V_USA_TRANSFER_SUMERGIDO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_SUMERGIDO },
        new TDescOrden { pszLit = "V_BUCEA_SEGUN_PAD", Verbo = TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_PAD },
        new TDescOrden { pszLit = "V_ENCARAMATE", Verbo = TOrdenUsuario.Verbo.Val.V_ENCARAMATE },
        new TDescOrden { pszLit = "V_USA_ARMA_ESTATICA", Verbo = TOrdenUsuario.Verbo.Val.V_USA_ARMA_ESTATICA },
        new TDescOrden { pszLit = "V_ARMA_ESTATICA_DISPARA_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_ARMA_ESTATICA_DISPARA_BICHO },
        new TDescOrden { pszLit = "V_ARMA_ESTATICA_DISPARA_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_ARMA_ESTATICA_DISPARA_POSICION },
        new TDescOrden { pszLit = "V_EXAMINA_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO },
        new TDescOrden { pszLit = "V_EXAMINA_INTERRUPTOR", Verbo = TOrdenUsuario.Verbo.Val.V_EXAMINA_INTERRUPTOR },
        new TDescOrden { pszLit = "V_DEJA_DE_EXAMINAR", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_EXAMINAR },
        new TDescOrden { pszLit = "V_PEGATE_A_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_PEGATE_A_PARED },
        new TDescOrden { pszLit = "V_VES_SOBRE_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_VES_SOBRE_PARED },
        new TDescOrden { pszLit = "V_CAMBIA_DE_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_CAMBIA_DE_PARED },
        new TDescOrden { pszLit = "V_DESPEGATE_DE_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_PARED },
        new TDescOrden { pszLit = "V_EMBORRACHA_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_EMBORRACHA_BICHO },
        new TDescOrden { pszLit = "V_DEJA_DE_EMBORRACHAR", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_EMBORRACHAR },
        new TDescOrden { pszLit = "V_REPARA_VEHICULO", Verbo = TOrdenUsuario.Verbo.Val.V_REPARA_VEHICULO },
        new TDescOrden { pszLit = "V_USA_POSTE_CON_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE },
        new TDescOrden { pszLit = "V_GOTO_INICIO_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_GOTO_INICIO_CABLE },
        new TDescOrden { pszLit = "V_GOTO_FIN_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_GOTO_FIN_CABLE },
        new TDescOrden { pszLit = "V_DEJA_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_CABLE },
        new TDescOrden { pszLit = "V_ASOMATE_A_TRANSFER_EN_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_CABLE },
        new TDescOrden { pszLit = "V_CUELATE_POR_TRANSFER_DESDE_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CABLE },
        new TDescOrden { pszLit = "V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_CABLE },
        new TDescOrden { pszLit = "V_CUELATE_POR_TRANSFER_ASOMADO_EN_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_CABLE },
        new TDescOrden { pszLit = "V_USA_POSTE", Verbo = TOrdenUsuario.Verbo.Val.V_USA_POSTE },
        new TDescOrden { pszLit = "V_SUBE_POSTE", Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_POSTE },
        new TDescOrden { pszLit = "V_BAJA_POSTE", Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_POSTE },
        new TDescOrden { pszLit = "V_LANZA_GRANADA", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA },
        new TDescOrden { pszLit = "V_LANZA_GRANADA_POR_TRANSFER", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA_POR_TRANSFER },
        new TDescOrden { pszLit = "V_DETECTA_EXPLOSIVOS", Verbo = TOrdenUsuario.Verbo.Val.V_DETECTA_EXPLOSIVOS },
        new TDescOrden { pszLit = "V_VETE_A_PUNTO_DETECTANDO", Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO_DETECTANDO },
        new TDescOrden { pszLit = "V_GUARDA_DETECTOR", Verbo = TOrdenUsuario.Verbo.Val.V_GUARDA_DETECTOR },
        new TDescOrden { pszLit = "V_ASOMATE_A_TRANSFER", Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER },
        new TDescOrden { pszLit = "V_DEJA_DE_ASOMARTE", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE },
        new TDescOrden { pszLit = "V_CENTRA_VENTANA_DRAMATICA", Verbo = TOrdenUsuario.Verbo.Val.V_CENTRA_VENTANA_DRAMATICA },
        new TDescOrden { pszLit = "V_CUELATE_POR_TRANSFER_ASOMADO", Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO },
        new TDescOrden { pszLit = "V_APUNTA_POR_TRANSFER", Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_POR_TRANSFER },
        new TDescOrden { pszLit = "V_APUNTA_RIFLE_POR_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_RIFLE_POR_VENTANA },
        new TDescOrden { pszLit = "V_DEJA_DE_APUNTAR_POR_TRANSFER", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_APUNTAR_POR_TRANSFER },
        new TDescOrden { pszLit = "V_DISPVENTANA_A_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_POSICION },
        new TDescOrden { pszLit = "V_DISPVENTANA_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_BICHO },
        new TDescOrden { pszLit = "V_DISPVENTANA_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_DUMMY },
        new TDescOrden { pszLit = "V_SALTA_POR_TRANSFER", Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_TRANSFER },
        new TDescOrden { pszLit = "V_DEJA_CANALON", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_CANALON },
        new TDescOrden { pszLit = "V_CUELATE_POR_TRANSFER_DESDE_CANALON", Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CANALON },
        new TDescOrden { pszLit = "V_ABRE_CAJA_FUERTE", Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CAJA_FUERTE },
        new TDescOrden { pszLit = "V_USA_TRAMPOLIN", Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRAMPOLIN },
        new TDescOrden { pszLit = "V_DEJA_DE_TIRARTE_DE_CABEZA", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_TIRARTE_DE_CABEZA },
        new TDescOrden { pszLit = "V_ATIENDE_USUARIO", Verbo = TOrdenUsuario.Verbo.Val.V_ATIENDE_USUARIO },
        new TDescOrden { pszLit = "V_VUELVE_A_SCRIPT", Verbo = TOrdenUsuario.Verbo.Val.V_VUELVE_A_SCRIPT },
        new TDescOrden { pszLit = "V_SET_AP_DEPIE", Verbo = TOrdenUsuario.Verbo.Val.V_SET_AP_DEPIE },
        new TDescOrden { pszLit = "V_SET_AP_ARRODILLADO", Verbo = TOrdenUsuario.Verbo.Val.V_SET_AP_ARRODILLADO },
        new TDescOrden { pszLit = "V_SET_AP_TUMBADO", Verbo = TOrdenUsuario.Verbo.Val.V_SET_AP_TUMBADO },
        new TDescOrden { pszLit = "V_VIGILA_ZONA", Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA },
        new TDescOrden { pszLit = "V_VIGILA_COMO_ESTES", Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_COMO_ESTES },
        new TDescOrden { pszLit = "V_PONTE_DEPIE", Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_DEPIE },
        new TDescOrden { pszLit = "V_TUMBATE", Verbo = TOrdenUsuario.Verbo.Val.V_TUMBATE },
        new TDescOrden { pszLit = "V_ARRODILLATE", Verbo = TOrdenUsuario.Verbo.Val.V_ARRODILLATE },
        new TDescOrden { pszLit = "V_PARAPETATE_ABAJO", Verbo = TOrdenUsuario.Verbo.Val.V_PARAPETATE_ABAJO },
        new TDescOrden { pszLit = "V_PARAPETATE_DE_PIE", Verbo = TOrdenUsuario.Verbo.Val.V_PARAPETATE_DE_PIE },
        new TDescOrden { pszLit = "V_VIGILA_EN_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_VIGILA_EN_VENTANA },
        new TDescOrden { pszLit = "V_DEJA_DE_VIGILAR_EN_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_VIGILAR_EN_VENTANA },
        new TDescOrden { pszLit = "V_PONTE_EN_MODO_ATAQUE", Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_ATAQUE },
        new TDescOrden { pszLit = "V_PONTE_EN_MODO_NO_ATAQUE", Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_NO_ATAQUE },
        new TDescOrden { pszLit = "V_GIRA_HACIA_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_GIRA_HACIA_POSICION },
        new TDescOrden { pszLit = "V_DESAPOSTATE", Verbo = TOrdenUsuario.Verbo.Val.V_DESAPOSTATE },
        new TDescOrden { pszLit = "V_CURATE", Verbo = TOrdenUsuario.Verbo.Val.V_CURATE },
        new TDescOrden { pszLit = "V_CURA_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_CURA_A_BICHO },
        new TDescOrden { pszLit = "V_CURATE_DESDE_INVENTARIO", Verbo = TOrdenUsuario.Verbo.Val.V_CURATE_DESDE_INVENTARIO },
        new TDescOrden { pszLit = "V_CORTA_ALAMBRADA", Verbo = TOrdenUsuario.Verbo.Val.V_CORTA_ALAMBRADA },
        new TDescOrden { pszLit = "V_ABRE_CON_SOPLETE", Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CON_SOPLETE },
        new TDescOrden { pszLit = "V_MANDA_QUE_TE_SIGA", Verbo = TOrdenUsuario.Verbo.Val.V_MANDA_QUE_TE_SIGA },
        new TDescOrden { pszLit = "V_MANDA_QUE_ESPERE", Verbo = TOrdenUsuario.Verbo.Val.V_MANDA_QUE_ESPERE },
        new TDescOrden { pszLit = "V_DISPARA_LANZALLAMAS", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_LANZALLAMAS },
        new TDescOrden { pszLit = "V_DEJA_DISPARAR_LANZALLAMAS", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DISPARAR_LANZALLAMAS },
        new TDescOrden { pszLit = "V_DESENFUNDA_LANZALLAMAS", Verbo = TOrdenUsuario.Verbo.Val.V_DESENFUNDA_LANZALLAMAS },
        new TDescOrden { pszLit = "V_ENFUNDA_LANZALLAMAS", Verbo = TOrdenUsuario.Verbo.Val.V_ENFUNDA_LANZALLAMAS },
        new TDescOrden { pszLit = "V_DISPARA_BAZOOKA_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_BICHO },
        new TDescOrden { pszLit = "V_DISPARA_BAZOOKA_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_DUMMY },
        new TDescOrden { pszLit = "V_DISPARA_BAZOOKA_A_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_POSICION },
        new TDescOrden { pszLit = "V_DESENFUNDA_BAZOOKA", Verbo = TOrdenUsuario.Verbo.Val.V_DESENFUNDA_BAZOOKA },
        new TDescOrden { pszLit = "V_ENFUNDA_BAZOOKA", Verbo = TOrdenUsuario.Verbo.Val.V_ENFUNDA_BAZOOKA },
        new TDescOrden { pszLit = "V_MIRA_CON_PRISMATICOS", Verbo = TOrdenUsuario.Verbo.Val.V_MIRA_CON_PRISMATICOS },
        new TDescOrden { pszLit = "V_GUARDA_PRISMATICOS", Verbo = TOrdenUsuario.Verbo.Val.V_GUARDA_PRISMATICOS },
        new TDescOrden { pszLit = "V_CUELATE_POR_TRANSFER", Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER },
        new TDescOrden { pszLit = "V_USA_SILBATO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_SILBATO },
        new TDescOrden { pszLit = "V_USA_ASCENSOR", Verbo = TOrdenUsuario.Verbo.Val.V_USA_ASCENSOR },
        new TDescOrden { pszLit = "V_SUBE_ASCENSOR", Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_ASCENSOR },
        new TDescOrden { pszLit = "V_BAJA_ASCENSOR", Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_ASCENSOR },
        new TDescOrden { pszLit = "V_PON_BOMBA_ACT_EN_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_PON_BOMBA_ACT_EN_POSICION },
        new TDescOrden { pszLit = "V_PON_BOMBA_TIEMPO_EN_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_PON_BOMBA_TIEMPO_EN_POSICION },
        new TDescOrden { pszLit = "V_PON_MINA_EN_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_PON_MINA_EN_POSICION },
        new TDescOrden { pszLit = "V_PON_MINACONTRACARRO_EN_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_PON_MINACONTRACARRO_EN_POSICION },
        new TDescOrden { pszLit = "V_ACTIVA_BOMBA_1", Verbo = TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_1 },
        new TDescOrden { pszLit = "V_ACTIVA_BOMBA_2", Verbo = TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_2 },
        new TDescOrden { pszLit = "V_ACTIVA_BOMBA_3", Verbo = TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_3 },
        new TDescOrden { pszLit = "V_ACTIVA_BOMBA_4", Verbo = TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_4 },
        new TDescOrden { pszLit = "V_ACTIVA_BOMBA_5", Verbo = TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_5 },
        new TDescOrden { pszLit = "V_DESACTIVA_EXPLOSIVO", Verbo = TOrdenUsuario.Verbo.Val.V_DESACTIVA_EXPLOSIVO },
        new TDescOrden { pszLit = "V_FUERZA_CERRADURA", Verbo = TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA },
        new TDescOrden { pszLit = "V_FUERZA_CAJA", Verbo = TOrdenUsuario.Verbo.Val.V_FUERZA_CAJA },
        new TDescOrden { pszLit = "V_ABRE_CON_LLAVE", Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE },
        new TDescOrden { pszLit = "V_ROMPE_CUELLO", Verbo = TOrdenUsuario.Verbo.Val.V_ROMPE_CUELLO },
        new TDescOrden { pszLit = "V_USA_JERINGUILLA", Verbo = TOrdenUsuario.Verbo.Val.V_USA_JERINGUILLA },
        new TDescOrden { pszLit = "V_DESACTIVA_MINA_MARINA", Verbo = TOrdenUsuario.Verbo.Val.V_DESACTIVA_MINA_MARINA },
        new TDescOrden { pszLit = "V_ESCONDETE", Verbo = TOrdenUsuario.Verbo.Val.V_ESCONDETE },
        new TDescOrden { pszLit = "V_SAL_DEL_ESCONDITE", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE },
        new TDescOrden { pszLit = "V_SAL_DEL_ESCONDITE_CON_ANGULO", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO },
        new TDescOrden { pszLit = "V_ENTIERRATE", Verbo = TOrdenUsuario.Verbo.Val.V_ENTIERRATE },
        new TDescOrden { pszLit = "V_SAL_DEL_HOYO", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_HOYO },
        new TDescOrden { pszLit = "V_TREPA_PARED_CON_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_CABLE },
        new TDescOrden { pszLit = "V_TREPA_PARED_CON_VALLA", Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_VALLA },
        new TDescOrden { pszLit = "V_TREPA_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED },
        new TDescOrden { pszLit = "V_DEJA_DE_TREPAR", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_TREPAR },
        new TDescOrden { pszLit = "V_MUEVETE_POR_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_MUEVETE_POR_PARED },
        new TDescOrden { pszLit = "V_ASOMATE_A_TRANSFER_EN_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_PARED },
        new TDescOrden { pszLit = "V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED },
        new TDescOrden { pszLit = "V_CENTRA_VENTANA_DRAMATICA_EN_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_CENTRA_VENTANA_DRAMATICA_EN_PARED },
        new TDescOrden { pszLit = "V_CUELATE_POR_TRANSFER_EN_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_EN_PARED },
        new TDescOrden { pszLit = "V_SAL_DE_FACHADA", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_FACHADA },
        new TDescOrden { pszLit = "V_CUELATE_POR_TRANSFER_ASOMADO_EN_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_PARED },
        new TDescOrden { pszLit = "V_SUBE_POR_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_POR_PARED },
        new TDescOrden { pszLit = "V_BAJA_POR_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_POR_PARED },
        new TDescOrden { pszLit = "V_TREPA_SEGUN_PAD", Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_SEGUN_PAD },
        new TDescOrden { pszLit = "V_ATONTA", Verbo = TOrdenUsuario.Verbo.Val.V_ATONTA },
        new TDescOrden { pszLit = "V_GOLPEA_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_GOLPEA_PARED },
        new TDescOrden { pszLit = "V_GOLPEA_FUERTE_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_GOLPEA_FUERTE_PARED },
        new TDescOrden { pszLit = "V_GOLPEA_PARED_DESDE_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_GOLPEA_PARED_DESDE_PARED },
        new TDescOrden { pszLit = "V_GOLPEA_FUERTE_PARED_DESDE_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_GOLPEA_FUERTE_PARED_DESDE_PARED },
        new TDescOrden { pszLit = "V_ABRE_CIERRA_PUERTA_INTERIOR", Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR },
        new TDescOrden { pszLit = "V_LANZA_MOLOTOV", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV },
        new TDescOrden { pszLit = "V_LANZA_MOLOTOV_POR_TRANSFER", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV_POR_TRANSFER },
        new TDescOrden { pszLit = "V_USA_RADIO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_RADIO },
        new TDescOrden { pszLit = "V_PEGATE_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_PEGATE_A_BICHO },
        new TDescOrden { pszLit = "V_DESPEGATE_DE_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_BICHO },
        new TDescOrden { pszLit = "V_ROBA", Verbo = TOrdenUsuario.Verbo.Val.V_ROBA },
        new TDescOrden { pszLit = "V_EMPUJA", Verbo = TOrdenUsuario.Verbo.Val.V_EMPUJA },
        new TDescOrden { pszLit = "V_LANZARCOMIDAPERRO", Verbo = TOrdenUsuario.Verbo.Val.V_LANZARCOMIDAPERRO },
        new TDescOrden { pszLit = "V_LANZARCOMIDAPERRO_NARCOTIZADA", Verbo = TOrdenUsuario.Verbo.Val.V_LANZARCOMIDAPERRO_NARCOTIZADA },
        new TDescOrden { pszLit = "V_USARCOMIDAPECES", Verbo = TOrdenUsuario.Verbo.Val.V_USARCOMIDAPECES },
        new TDescOrden { pszLit = "V_DESENFUNDA_ARPON", Verbo = TOrdenUsuario.Verbo.Val.V_DESENFUNDA_ARPON },
        new TDescOrden { pszLit = "V_DISPARA_ARPON_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_BICHO },
        new TDescOrden { pszLit = "V_DISPARA_ARPON_A_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_POSICION },
        new TDescOrden { pszLit = "V_DISPARA_ARPON_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_DUMMY },
        new TDescOrden { pszLit = "V_ENFUNDA_ARPON", Verbo = TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARPON },
        new TDescOrden { pszLit = "V_LANZARTABACO", Verbo = TOrdenUsuario.Verbo.Val.V_LANZARTABACO },
        new TDescOrden { pszLit = "V_TRANSPORTA_OBJETO", Verbo = TOrdenUsuario.Verbo.Val.V_TRANSPORTA_OBJETO },
        new TDescOrden { pszLit = "V_USA_INTERRUPTOR", Verbo = TOrdenUsuario.Verbo.Val.V_USA_INTERRUPTOR },
        new TDescOrden { pszLit = "V_DESENFUNDA_METRALLETA", Verbo = TOrdenUsuario.Verbo.Val.V_DESENFUNDA_METRALLETA },
        new TDescOrden { pszLit = "V_ENFUNDA_METRALLETA", Verbo = TOrdenUsuario.Verbo.Val.V_ENFUNDA_METRALLETA },
        new TDescOrden { pszLit = "V_DISPARA_METRALLETA_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_BICHO },
        new TDescOrden { pszLit = "V_DISPARA_METRALLETA_A_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_POSICION },
        new TDescOrden { pszLit = "V_DISPARA_METRALLETA_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_DUMMY },
        new TDescOrden { pszLit = "V_DEJA_ESCALA", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_ESCALA },
        new TDescOrden { pszLit = "V_SACA_ESCALA_POR_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_SACA_ESCALA_POR_VENTANA },
        new TDescOrden { pszLit = "V_DEJA_ESCALA_SABANA", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_ESCALA_SABANA },
        new TDescOrden { pszLit = "V_SACA_ESCALA_SABANA_POR_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_SACA_ESCALA_SABANA_POR_VENTANA },
        new TDescOrden { pszLit = "V_AMORDAZA", Verbo = TOrdenUsuario.Verbo.Val.V_AMORDAZA },
        new TDescOrden { pszLit = "V_DESENFUNDA_RIFLECORTO", Verbo = TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLECORTO },
        new TDescOrden { pszLit = "V_ENFUNDA_RIFLECORTO", Verbo = TOrdenUsuario.Verbo.Val.V_ENFUNDA_RIFLECORTO },
        new TDescOrden { pszLit = "V_DISPARA_RIFLECORTO_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_BICHO },
        new TDescOrden { pszLit = "V_DISPARA_RIFLECORTO_A_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_POSICION },
        new TDescOrden { pszLit = "V_DISPARA_RIFLECORTO_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_DUMMY },
        new TDescOrden { pszLit = "V_PON_CEPO", Verbo = TOrdenUsuario.Verbo.Val.V_PON_CEPO },
        new TDescOrden { pszLit = "V_EXCAVA_TRAMPA_FOSO", Verbo = TOrdenUsuario.Verbo.Val.V_EXCAVA_TRAMPA_FOSO },
        new TDescOrden { pszLit = "V_RECUERDA_PUNTO_TRAMPA_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_RECUERDA_PUNTO_TRAMPA_CABLE },
        new TDescOrden { pszLit = "V_TIENDE_TRAMPA_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_TIENDE_TRAMPA_CABLE },
        new TDescOrden { pszLit = "V_ANULA_TENDER_TRAMPA_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_ANULA_TENDER_TRAMPA_CABLE },
        new TDescOrden { pszLit = "V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE },
        new TDescOrden { pszLit = "V_PONTE_TRAJENIEVE", Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_TRAJENIEVE },
        new TDescOrden { pszLit = "V_PONTE_TRAJE_BUZO", Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_BUZO },
        new TDescOrden { pszLit = "V_PONTE_TRAJE_PRESO", Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_PRESO },
        new TDescOrden { pszLit = "V_PONTE_VESTIDONATACHA", Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_VESTIDONATACHA },
        new TDescOrden { pszLit = "V_QUITAR_TRAJE", Verbo = TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE },
        new TDescOrden { pszLit = "V_USA_DISFRAZ_SOLDADO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO },
        new TDescOrden { pszLit = "V_USA_DISFRAZ_PATRULLERO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_PATRULLERO },
        new TDescOrden { pszLit = "V_USA_DISFRAZ_CABO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_CABO },
        new TDescOrden { pszLit = "V_USA_DISFRAZ_OFICIAL", Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_OFICIAL },
        new TDescOrden { pszLit = "V_USA_DISFRAZ_SOLDADONIEVE", Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADONIEVE },
        new TDescOrden { pszLit = "V_USA_DISFRAZ_PATRULLERONIEVE", Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_PATRULLERONIEVE },
        new TDescOrden { pszLit = "V_USA_DISFRAZ_CABONIEVE", Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_CABONIEVE },
        new TDescOrden { pszLit = "V_USA_DISFRAZ_OFICIALNIEVE", Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_OFICIALNIEVE },
        new TDescOrden { pszLit = "V_USA_DISFRAZ_SOLDADO_JAPONES", Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO_JAPONES },
        new TDescOrden { pszLit = "V_QUITATE_DISFRAZ", Verbo = TOrdenUsuario.Verbo.Val.V_QUITATE_DISFRAZ },
        new TDescOrden { pszLit = "V_LIBERACHUSMA", Verbo = TOrdenUsuario.Verbo.Val.V_LIBERACHUSMA },
        new TDescOrden { pszLit = "V_INTERROGA_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_INTERROGA_A_BICHO },
        new TDescOrden { pszLit = "V_DEJA_DE_INTERROGAR", Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_INTERROGAR },
        new TDescOrden { pszLit = "V_PREGUNTA_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_PREGUNTA_A_BICHO },
        new TDescOrden { pszLit = "V_DESENFUNDA_TIRACHINAS", Verbo = TOrdenUsuario.Verbo.Val.V_DESENFUNDA_TIRACHINAS },
        new TDescOrden { pszLit = "V_ENFUNDA_TIRACHINAS", Verbo = TOrdenUsuario.Verbo.Val.V_ENFUNDA_TIRACHINAS },
        new TDescOrden { pszLit = "V_DISPARA_TIRACHINAS_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_BICHO },
        new TDescOrden { pszLit = "V_DISPARA_TIRACHINAS_A_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_POSICION },
        new TDescOrden { pszLit = "V_DISPARA_TIRACHINAS_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_DUMMY },
        new TDescOrden { pszLit = "V_USA_MUNECO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_MUNECO },
        new TDescOrden { pszLit = "V_SOPLETEA_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_SOPLETEA_BICHO },
        new TDescOrden { pszLit = "V_APOSTAR_ALIADO", Verbo = TOrdenUsuario.Verbo.Val.V_APOSTAR_ALIADO },
        new TDescOrden { pszLit = "V_ENCARAR_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_ENCARAR_POSICION },
        new TDescOrden { pszLit = "V_COME_DESDE_INVENTARIO", Verbo = TOrdenUsuario.Verbo.Val.V_COME_DESDE_INVENTARIO },
        new TDescOrden { pszLit = "V_COME_LATA", Verbo = TOrdenUsuario.Verbo.Val.V_COME_LATA },
        new TDescOrden { pszLit = "V_DERRIBAR_PUERTA", Verbo = TOrdenUsuario.Verbo.Val.V_DERRIBAR_PUERTA },
        new TDescOrden { pszLit = "V_LADRA_DISTRAE", Verbo = TOrdenUsuario.Verbo.Val.V_LADRA_DISTRAE },
        new TDescOrden { pszLit = "V_SAL_DE_VENTANA_A_ESCALA", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_ESCALA },
        new TDescOrden { pszLit = "V_SAL_DE_VENTANA_A_SUELO", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_SUELO },
        new TDescOrden { pszLit = "V_SAL_DE_VENTANA_A_FACHADA", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_FACHADA },
        new TDescOrden { pszLit = "V_SAL_DE_VENTANA_A_GANCHO", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_GANCHO },
        new TDescOrden { pszLit = "V_SAL_DE_VENTANA_A_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_CABLE },
        new TDescOrden { pszLit = "V_PAUSA_ESCALADA_POSTE", Verbo = TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA_POSTE },
        new TDescOrden { pszLit = "V_MIRAR_POR_VENTANA_DESDE_ESCALA", Verbo = TOrdenUsuario.Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_ESCALA },
        new TDescOrden { pszLit = "V_INTERACTUO_CONTIGO", Verbo = TOrdenUsuario.Verbo.Val.V_INTERACTUO_CONTIGO },
        new TDescOrden { pszLit = "V_NARCOTIZA_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_NARCOTIZA_A_BICHO },
        new TDescOrden { pszLit = "V_NARCOTIZA_DESDE_INVENTARIO", Verbo = TOrdenUsuario.Verbo.Val.V_NARCOTIZA_DESDE_INVENTARIO },
        new TDescOrden { pszLit = "V_PON_BOTELLA_EN_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_PON_BOTELLA_EN_POSICION },
        new TDescOrden { pszLit = "V_PON_BOTELLA_NARCOTIZADA_EN_POSICION", Verbo = TOrdenUsuario.Verbo.Val.V_PON_BOTELLA_NARCOTIZADA_EN_POSICION },
        new TDescOrden { pszLit = "V_USA_TELEFONO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_TELEFONO },
        new TDescOrden { pszLit = "V_CUELGA_TELEFONO", Verbo = TOrdenUsuario.Verbo.Val.V_CUELGA_TELEFONO },
        new TDescOrden { pszLit = "V_TREPA_PARED_DESDE_AGUA", Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_DESDE_AGUA },
        new TDescOrden { pszLit = "V_ASOMA_BUCEANDO", Verbo = TOrdenUsuario.Verbo.Val.V_ASOMA_BUCEANDO },
        new TDescOrden { pszLit = "V_DESASOMA_BUCEANDO", Verbo = TOrdenUsuario.Verbo.Val.V_DESASOMA_BUCEANDO },
        new TDescOrden { pszLit = "V_SALTA_POR_VENTANA_CON_IMPULSO", Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_CON_IMPULSO },
        new TDescOrden { pszLit = "V_SALTA_POR_VENTANA_A_ESCALA", Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_ESCALA },
        new TDescOrden { pszLit = "V_SALTA_POR_VENTANA_A_CABLE", Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CABLE },
        new TDescOrden { pszLit = "V_SALTA_POR_VENTANA_A_CANALON", Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CANALON },
        new TDescOrden { pszLit = "V_SALTA_POR_VENTANA_A_FACHADA", Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_FACHADA },
        new TDescOrden { pszLit = "V_SALTA_POR_VENTANA_A_GANCHO", Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_GANCHO },
        new TDescOrden { pszLit = "V_VE_A_PUNTO_EN_PARACAIDAS", Verbo = TOrdenUsuario.Verbo.Val.V_VE_A_PUNTO_EN_PARACAIDAS },
        new TDescOrden { pszLit = "V_LANZA_CUCHILLO_A_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_BICHO },
        new TDescOrden { pszLit = "V_LANZA_CUCHILLO_A_DUMMY", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_DUMMY },
        new TDescOrden { pszLit = "V_LANZA_CUCHILLO_A_POS", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_POS },
        new TDescOrden { pszLit = "V_DESLUMBRA_BICHO", Verbo = TOrdenUsuario.Verbo.Val.V_DESLUMBRA_BICHO },
        new TDescOrden { pszLit = "V_VUELVE_CON_DUENO", Verbo = TOrdenUsuario.Verbo.Val.V_VUELVE_CON_DUENO },
        new TDescOrden { pszLit = "V_PON_GARFIO", Verbo = TOrdenUsuario.Verbo.Val.V_PON_GARFIO },
        new TDescOrden { pszLit = "V_GUARDA_PRIMERA_POSICION_CABLE_GARFIO", Verbo = TOrdenUsuario.Verbo.Val.V_GUARDA_PRIMERA_POSICION_CABLE_GARFIO },
        new TDescOrden { pszLit = "V_CUELGA_GARFIO_DE_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_CUELGA_GARFIO_DE_VENTANA },
        new TDescOrden { pszLit = "V_DESCUELGA_GARFIO_DE_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_DESCUELGA_GARFIO_DE_VENTANA },
        new TDescOrden { pszLit = "V_CUELGA_GARFIO_DE_PARED", Verbo = TOrdenUsuario.Verbo.Val.V_CUELGA_GARFIO_DE_PARED },
        new TDescOrden { pszLit = "V_ANULA_TENDER_CABLE_GARFIO", Verbo = TOrdenUsuario.Verbo.Val.V_ANULA_TENDER_CABLE_GARFIO },
        new TDescOrden { pszLit = "V_USA_GARFIO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_GARFIO },
        new TDescOrden { pszLit = "V_PAUSA_ESCALADA_GARFIO", Verbo = TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA_GARFIO },
        new TDescOrden { pszLit = "V_SUBE_GARFIO", Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_GARFIO },
        new TDescOrden { pszLit = "V_BAJA_GARFIO", Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_GARFIO },
        new TDescOrden { pszLit = "V_DESCUELGATE_DE_GARFIO", Verbo = TOrdenUsuario.Verbo.Val.V_DESCUELGATE_DE_GARFIO },
        new TDescOrden { pszLit = "V_MIRAR_POR_VENTANA_DESDE_GARFIO", Verbo = TOrdenUsuario.Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_GARFIO },
        new TDescOrden { pszLit = "V_USA_BOMBA_HUMO", Verbo = TOrdenUsuario.Verbo.Val.V_USA_BOMBA_HUMO },
        new TDescOrden { pszLit = "V_USA_BOMBA_HUMO_EN_VENTANA", Verbo = TOrdenUsuario.Verbo.Val.V_USA_BOMBA_HUMO_EN_VENTANA },
        new TDescOrden { pszLit = "V_PONTE_TRAJE_NIEVE_ALIADO", Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_NIEVE_ALIADO },
        new TDescOrden { pszLit = "V_COGE_A_WHISKY", Verbo = TOrdenUsuario.Verbo.Val.V_COGE_A_WHISKY },
        new TDescOrden { pszLit = "V_SUELTA_A_WHISKY", Verbo = TOrdenUsuario.Verbo.Val.V_SUELTA_A_WHISKY },
        new TDescOrden { pszLit = "V_LANZA_BOMBA_GAS", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS },
        new TDescOrden { pszLit = "V_LANZA_BOMBA_GAS_POR_TRANSFER", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS_POR_TRANSFER },
        new TDescOrden { pszLit = "V_DESPEGA", Verbo = TOrdenUsuario.Verbo.Val.V_DESPEGA },
        new TDescOrden { pszLit = "V_ATERRIZA", Verbo = TOrdenUsuario.Verbo.Val.V_ATERRIZA },
        new TDescOrden { pszLit = "V_TOCAR_FLAUTA", Verbo = TOrdenUsuario.Verbo.Val.V_TOCAR_FLAUTA },
        new TDescOrden { pszLit = "V_ACTUAR_SOBRE", Verbo = TOrdenUsuario.Verbo.Val.V_ACTUAR_SOBRE },
        new TDescOrden { pszLit = "V_COGE_CHICHINABO_DE_INVENTARIO", Verbo = TOrdenUsuario.Verbo.Val.V_COGE_CHICHINABO_DE_INVENTARIO },
        new TDescOrden { pszLit = "V_ABRE_INVENTARIO", Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_INVENTARIO },
        new TDescOrden { pszLit = "V_MARCA_BICHO_COMO_ESTAN_EXAMINANDOLO", Verbo = TOrdenUsuario.Verbo.Val.V_MARCA_BICHO_COMO_ESTAN_EXAMINANDOLO },
        new TDescOrden { pszLit = "V_DESMARCA_BICHO_COMO_ESTAN_EXAMINANDOLO", Verbo = TOrdenUsuario.Verbo.Val.V_DESMARCA_BICHO_COMO_ESTAN_EXAMINANDOLO },
        new TDescOrden { pszLit = "V_LANZA_EVENTO", Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_EVENTO },
        new TDescOrden { pszLit = "V_DESACTIVA_DETONADOR", Verbo = TOrdenUsuario.Verbo.Val.V_DESACTIVA_DETONADOR },
        new TDescOrden { pszLit = "V_USA_POSTE_CON_CABLE_CON_PAD", Verbo = TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE_CON_PAD },
        new TDescOrden { pszLit = "V_SUBE_POSTE_CON_PAD", Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_POSTE_CON_PAD },
        new TDescOrden { pszLit = "V_BAJA_POSTE_CON_PAD", Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_POSTE_CON_PAD },
        new TDescOrden { pszLit = "V_USA_ESCALA_CON_PAD", Verbo = TOrdenUsuario.Verbo.Val.V_USA_ESCALA_CON_PAD },
        new TDescOrden { pszLit = "V_SUBE_ESCALA_CON_PAD", Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA_CON_PAD },
        new TDescOrden { pszLit = "V_BAJA_ESCALA_CON_PAD", Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA_CON_PAD },
        new TDescOrden { pszLit = "V_CONFIRMA_PETICION_INTERCAMBIO", Verbo = TOrdenUsuario.Verbo.Val.V_CONFIRMA_PETICION_INTERCAMBIO },
        new TDescOrden { pszLit = "V_CANCELA_PETICION_INTERCAMBIO", Verbo = TOrdenUsuario.Verbo.Val.V_CANCELA_PETICION_INTERCAMBIO },
        new TDescOrden { pszLit = "V_CANCELA_PROPUESTA_INTERCAMBIO", Verbo = TOrdenUsuario.Verbo.Val.V_CANCELA_PROPUESTA_INTERCAMBIO },
    };

    // Ctor
    public CGestorOrdenesUsuario() {
        // A new instance starts uninitialised. IsOk reports false and End does nothing until Init
        // has returned 0. SendOrdenUsuario does not check this flag, so callers must keep to the
        // Init-before-use order themselves. The static table lookup GetLitVerboOrdenUsuario works
        // whether or not any instance has been initialised.
        m_bOk = false;
    }

    // Inicializar
    public int Init() {
        // End
        End();
        // Inicializar vars
        BorraVars();

        // Asegurar la tabla de Ordenes esta correcta
        int iRes = AsegurarTablaOrdenesUsuarioEstaCorrecta();
        // On a non-zero result, Init returns before setting m_bOk. The earlier End has already
        // cleared any previous initialisation, and BorraVars has zeroed the pending byte count.
        // The instance is left reporting IsOk false, and the caller must check the returned code.
        // For example, if the row at index 3 carried a verb whose numeric value is 4, the table
        // check returns 1. Init then passes that 1 straight back.
        if (iRes != 0)
            return iRes;

        // Ok!
        m_bOk = true;

        // OK!
        return 0;
    }

    // Finalizar
    public void End() {
        // Si no esta mal iniciada, matarlo
        if (IsOk()) {
            // The guard on IsOk makes End idempotent: calling it twice, or before any successful
            // Init, does nothing. Init calls End first, so re-initialising a live instance
            // releases its previous state before BorraVars resets the fields. LiberaVars runs
            // while the instance still counts as initialised, and the flag is cleared only
            // afterwards.
            LiberaVars();
            // The flag is dropped only after LiberaVars has finished. From here on, IsOk reports
            // false and a further End call skips the release step. A new Init is needed to mark
            // the instance usable again, and it runs the verb-table check again.
            m_bOk = false;
        }
    }

    // Esta iniciado
    public bool IsOk() {
        // This returns true only between a successful Init (one that returned 0) and the next End.
        // A failed Init leaves it false, even if the instance was previously initialised, because
        // Init always calls End first.
        return m_bOk;
    }

    // Mandar una orden
    public void SendOrdenUsuario(CBicho pBicho, TOrdenUsuario pOrden) {
        // Comprobadores
        ComprobadorOrdenes(pBicho, pOrden);

        // Info debug
        GenerarInfoDebugRollingSiDebo(pBicho, pOrden);

        // Mensajes
        MandarElMensajeDeLaOrdenAlBicho(pBicho, pOrden);
    }

    // Obtener lit verbo
    public static string GetLitVerboOrdenUsuario(TOrdenUsuario.Verbo.Val Verbo) {
        // The lookup indexes the table directly by the enum's numeric value, with no search. It is
        // correct only while row i holds the verb whose value is i, which
        // AsegurarTablaOrdenesUsuarioEstaCorrecta verifies during Init. For example, a verb value
        // of 1 reads row 1 and returns "V_DESENFUNDA_PISTOLA". Being static, the method does not
        // run that check itself. A value outside the array bounds throws IndexOutOfRangeException
        // instead of returning a fallback text.
        return m_aDescOrdenes[(int)Verbo].pszLit;
    }

    // Dibujar trazas, para pruebas
    public void DrawTrazas(CRenderContext prc, TVectorI2 vIncPos) {
    }

    // Get
    public uint GetTamBytesOrdenesPendientesEnviar() {
        // This reports the current pending byte count without changing it. The count is set to 0
        // by BorraVars during Init and again at the end of every drain in
        // MueveAquiLasOrdenesPendientes. So right after either of those calls, the result is 0.
        return m_uTamBytesOrdenesPendientesEnviar;
    }

    // Cantidad de ordenes pendientes de enviar
    public uint GetCantOrdenesUsuarioPendientesEnviar() {
        // The count comes from the list itself, not from a separate counter, so it always matches
        // the number of queued buffers. After MueveAquiLasOrdenesPendientes it is 0, because that
        // method removes every node as it copies it. It is independent of
        // GetTamBytesOrdenesPendientesEnviar: one counts buffers, the other holds a byte total.
        return m_ListaOrdenesAEnviar.Cuenta();
    }

    // Mueve aqui las ordenes de usuario pendientes de enviar
    public void MueveAquiLasOrdenesPendientes(CBinaryDataBuffer pBDB) {
        // The shared iterator is attached to the pending list before the walk. It must be released
        // with End once the loop finishes, and the Set/End pair brackets the whole drain. pBDB is
        // used without a null check, so a null destination throws on the first queued buffer. With
        // an empty queue, pBDB is never touched.
        m_CBinaryDataBuffer_Iter.Set(m_ListaOrdenesAEnviar, true);
        // The loop has no explicit step to the next node. Each pass copies the current buffer and
        // then removes it with BorraAct, and the loop depends on that removal leaving the iterator
        // on the following entry until IsAtEnd becomes true. Buffers therefore reach pBDB in list
        // order, and the list is empty when the loop exits. An empty list skips the body entirely,
        // and only the byte count reset below takes effect.
        while (!m_CBinaryDataBuffer_Iter.IsAtEnd) {
            // The iterator is converted to the buffer at its current position. Only the used bytes
            // are appended, not the whole backing store, and consecutive buffers are placed one
            // after another with no separator added here. For example, two queued buffers with 12
            // and 20 used bytes add 32 bytes of payload to pBDB, in that order, plus whatever
            // framing AddDatoGenerico itself writes.
            CBinaryDataBuffer pDataBuffer = (CBinaryDataBuffer)m_CBinaryDataBuffer_Iter;

            // Meter en el buffer de destino
            pBDB.AddDatoGenerico(pDataBuffer.GetBuffer(), pDataBuffer.GetCantBytesUsados());

            // Previene Matar (liberar) la direccion alq apunta el puntero
            pDataBuffer = null;

            // Se va de la lista y se LIBERA su puntero a memoria
            m_CBinaryDataBuffer_Iter.BorraAct();
        }
        // This releases the shared iterator from the list, so the next drain can bind it again
        // with Set. The byte count is zeroed only after the loop, so while the copy is in progress
        // GetTamBytesOrdenesPendientesEnviar still reports the pre-drain total.
        m_CBinaryDataBuffer_Iter.End();
        // Puesto a 0 el tamaño en bytes por enviar
        m_uTamBytesOrdenesPendientesEnviar = 0;
    }

    /////////////////////
    // FASE BORRA/LIBERA VARS
    // Borrar variables miembro
    void BorraVars() {
        // Inicializar miembros
        m_uTamBytesOrdenesPendientesEnviar = 0;
    }

    // Liberar variables miembro
    void LiberaVars() {

    }

    /////////////
    // Asegurar la tabla de ordenes esta correcta
    int AsegurarTablaOrdenesUsuarioEstaCorrecta() {
        // The result starts at 0 and becomes 1 if any row fails the check. The loop does not stop
        // at the first mismatch, but the outcome is the same: one bad row or several all give 1.
        // Init treats any non-zero value as failure.
        int iRes = 0;
        // The bound matches the number of rows in m_aDescOrdenes, so indices 0 through 357 are
        // compared with their verb values. Adding a row to the table without raising this bound
        // leaves the new row unchecked. Removing a row without lowering it makes the loop index
        // past the end and throw IndexOutOfRangeException, instead of returning 1. For example, if
        // two adjacent rows were swapped, index i would hold verb i+1, the comparison would fail,
        // and Init would return 1.
        for (uint i = 0; i < 358u; i++) {
            // Asegurar orden en la tabla
            if ((uint)m_aDescOrdenes[i].Verbo != i) {
                // Fallo
                iRes = 1;
            }
        }

        // OK
        return iRes;
    }

    // Obtener el tamaño MAXIMO EN BDB, de un campo de la union de una orden
    uint GetMaxTamEnBDBDeCampoUnion() {
        // The value is fixed and does not depend on which union field is meant: every caller gets
        // 100. Any per-field size would have to be computed here for a smaller or larger bound to
        // take effect.
        return 100;
    }

    /////////
    void ComprobadorOrdenes(CBicho pBicho, TOrdenUsuario pOrden) {
    }

    // Manda el mensaje de orden
    void MandarElMensajeDeLaOrdenAlBicho(CBicho pBicho, TOrdenUsuario pOrden) {
        // Mandar mensaje
        pBicho.RecibeMensaje(TMensaje.MSG_ORDEN_USUARIO, pOrden);
    }

    // Anyadir hist debug
    void AddHistDebugOrdenUsuario(CBicho pBicho, TOrdenUsuario pOrden) {
    }

    // Generar info debug
    void GenerarInfoDebug(ref string pszBuf, uint uTam, CBicho pBicho, TOrdenUsuario pOrden) {
    }

    // Si debo grabar en el LOG DE INFO DEBUG lo ojo
    void GenerarInfoDebugRollingSiDebo(CBicho pBicho, TOrdenUsuario pOrden) {
    }

    ///////////////////
    // UTILS
    string GetTokenBicho(CBicho pBicho) {
        // This gives debug text a printable identifier for an actor that may be absent. A non-null
        // actor supplies its own token through GetToken. Null is handled here, so callers building
        // text never need to dereference a missing actor.
        if (pBicho != null)
            return pBicho.GetToken();

        // A null actor produces the literal text NULL instead of an exception or an empty string.
        // A real actor whose token happens to be the same text cannot be told apart from a missing
        // one in the output.
        return "NULL";
    }
}
