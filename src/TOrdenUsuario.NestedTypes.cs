/*
 * Defines the nested types of TOrdenUsuario: the full list of order verbs, two small enums, and a
 * set of payload types, each of which copies itself from another instance through CopyFrom.
 * MyUnion holds one field of every payload type plus shared fields such as a position, a CBicho, a
 * dummy and an angle. Its CopyFrom calls each nested CopyFrom in turn, so one call duplicates an
 * order's whole payload. Across those copies, references to game objects such as CBicho, CFachada,
 * CCable and TPared are shared with the source. Position descriptors and TInfoObjeto are rebuilt
 * or filled as separate instances. The delegate types at the end give signatures for routines that
 * take an ISavRW plus an order, and for a check that compares two orders.
 */
using UnityEngine;


    //============================================================
    //
    // 'TOrdenUsuario'  Orden que puede dar el usuario al
    //                  terminal.
    //
    //============================================================
    public partial class TOrdenUsuario
    {
        public partial class Verbo
        {
            /// <summary>
            /// Members have no explicit values, so each one is the previous value plus one,
            /// starting from V_NULO at 0. For example, V_DESENFUNDA_PISTOLA is 1,
            /// V_DESENFUNDA_PISTOLAS is 2 and V_DESENFUNDA_RIFLE is 3. Inserting, removing or
            /// reordering a member changes the number of every member after it, which matters
            /// wherever these values are held as plain integers.
            /// </summary>
            public enum Val
            {
                /// <summary>
                /// As the first member it has value 0, so a zero-initialized or default(Val) field
                /// reads as V_NULO.
                /// </summary>
                V_NULO,
                V_DESENFUNDA_PISTOLA,
                V_DESENFUNDA_PISTOLAS,
                V_DESENFUNDA_RIFLE,
                V_ENFUNDA_ARMA,
                V_DISPARA_PISTOLA_A_BICHO,
                V_DISPARA_PISTOLAS_A_BICHO,
                V_DISPARA_RIFLE_A_BICHO,
                V_DISPARA_PISTOLA_A_POSICION,
                V_DISPARA_PISTOLAS_A_POSICION,
                V_DISPARA_RIFLE_A_POSICION,
                V_DISPARA_PISTOLA_A_DUMMY,
                V_DISPARA_PISTOLAS_A_DUMMY,
                V_DISPARA_RIFLE_A_DUMMY,
                V_METE_MIRA_EN_VENTANA,
                V_SACA_MIRA_DE_VENTANA,
                V_APUNTA_A_DIRECCION,
                V_DISPARA_A_BICHO_RAW,
                V_DISPARA_A_POSICION_RAW,
                V_ACUCHILLA,
                V_VETE_A_PUNTO,
                V_DEJA_DE_IR,
                V_AVANZA_SEGUN_PAD,
                V_AGACHATE,
                V_LEVANTATE,
                V_AGACHA_LEVANTA,
                V_TELETRANSPORTATE_A_PUNTO,
                V_MONTA_VEHICULO,
                V_CONDUCE_A_PUNTO,
                V_DEJA_DE_CONDUCIR,
                V_SAL_DE_VEHICULO,
                V_EMPIEZA_CONTROL_POR_TECLADO,
                V_TERMINA_CONTROL_POR_TECLADO,
                V_VEHICULO_DISPARA_BICHO,
                V_VEHICULO_DISPARA_POSICION,
                V_CONDUCE_SEGUN_TECLADO,
                V_SALTA_ZODIAK,
                V_MONTA_INTERIOR_VEHICULO,
                V_SIENTATE_EN_CONDUCTOR,
                V_SIENTATE_EN_ARTILLERO,
                V_SAL_DE_ASIENTO_ARTILLERO,
                V_SAL_POR_ESCOTILLA,
                V_INTERIOR_EXTERIOR_VEHICULO,
                V_USA_TRANSFER,
                V_COGE_BICHO,
                V_DEJA_DE_COGER,
                V_SUELTA_BICHO_DESDE_JUEGO,
                V_ACTIVA_SENUELO,
                V_DESACTIVA_SENUELO,
                V_PON_SENUELO,
                V_ESCALA_MURO,
                V_SUBE_MURO,
                V_BAJA_MURO,
                V_PASA_OBJETO,
                V_COLOCA_OBJETO,
                V_SUELTA_BICHO_DESDE_INVENTARIO,
                V_DUPLICA_Y_SUELTA,
                V_CREA_CARGADOR_Y_SUELTA,
                V_DUPLICA_EL_OBJETO,
                V_CREA_CARGADOR,
                V_DUPLICA_Y_PASA,
                V_CREA_CARGADOR_Y_PASA,
                V_ROTA_UNIFORME,
                V_USA_ESCALA,
                V_USA_ACCESO_A_ESCALA,
                V_PAUSA_ESCALADA,
                V_SUBE_ESCALA,
                V_BAJA_ESCALA,
                V_ASOMATE_A_ESCALA,
                V_DESCUELGATE,
                V_COGE_CADAVER,
                V_TIRA_MUERTO,
                V_TIRA_MUERTO_A_POS,
                V_ENTIERRA_MUERTO,
                V_NADA_A_PUNTO,
                V_SAL_DEL_AGUA_EN_PUNTO,
                V_PARA_NADAR,
                V_USA_TRANSFER_ACUATICO,
                V_DISTRAE_A_BICHO,
                V_DEJA_DE_DISTRAER,
                V_VETE_A_PUNTO_DISTRAYENDO,
                V_ORDENA_IR_A_PUNTO,
                V_ORDENA_MIRAR,
                V_SALTA_VALLA,
                V_SUMERGETE,
                V_EMERGE,
                V_BUCEA_A_PUNTO,
                V_EMERGE_A_ORILLA_EN_PUNTO,
                V_PARA_BUCEAR,
                V_BUCEA_SEGUN_TECLADO,
                V_USA_TRANSFER_SUMERGIDO,
                V_BUCEA_SEGUN_PAD,
                V_ENCARAMATE,
                V_USA_ARMA_ESTATICA,
                V_ARMA_ESTATICA_DISPARA_BICHO,
                V_ARMA_ESTATICA_DISPARA_POSICION,
                V_EXAMINA_BICHO,
                V_EXAMINA_INTERRUPTOR,
                V_DEJA_DE_EXAMINAR,
                V_PEGATE_A_PARED,
                V_VES_SOBRE_PARED,
                V_CAMBIA_DE_PARED,
                V_DESPEGATE_DE_PARED,
                V_EMBORRACHA_BICHO,
                V_DEJA_DE_EMBORRACHAR,
                V_REPARA_VEHICULO,
                V_USA_POSTE_CON_CABLE,
                V_GOTO_INICIO_CABLE,
                V_GOTO_FIN_CABLE,
                V_DEJA_CABLE,
                V_ASOMATE_A_TRANSFER_EN_CABLE,
                V_CUELATE_POR_TRANSFER_DESDE_CABLE,
                V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_CABLE,
                V_CUELATE_POR_TRANSFER_ASOMADO_EN_CABLE,
                V_USA_POSTE,
                V_SUBE_POSTE,
                V_BAJA_POSTE,
                V_LANZA_GRANADA,
                V_LANZA_GRANADA_POR_TRANSFER,
                V_DETECTA_EXPLOSIVOS,
                V_VETE_A_PUNTO_DETECTANDO,
                V_GUARDA_DETECTOR,
                V_ASOMATE_A_TRANSFER,
                V_DEJA_DE_ASOMARTE,
                V_CENTRA_VENTANA_DRAMATICA,
                V_CUELATE_POR_TRANSFER_ASOMADO,
                V_APUNTA_POR_TRANSFER,
                V_APUNTA_RIFLE_POR_VENTANA,
                V_DEJA_DE_APUNTAR_POR_TRANSFER,
                V_DISPVENTANA_A_POSICION,
                V_DISPVENTANA_A_BICHO,
                V_DISPVENTANA_A_DUMMY,
                V_SALTA_POR_TRANSFER,
                V_DEJA_CANALON,
                V_CUELATE_POR_TRANSFER_DESDE_CANALON,
                V_ABRE_CAJA_FUERTE,
                V_USA_TRAMPOLIN,
                V_DEJA_DE_TIRARTE_DE_CABEZA,
                V_ATIENDE_USUARIO,
                V_VUELVE_A_SCRIPT,
                V_SET_AP_DEPIE,
                V_SET_AP_ARRODILLADO,
                V_SET_AP_TUMBADO,
                V_VIGILA_ZONA,
                V_VIGILA_COMO_ESTES,
                V_PONTE_DEPIE,
                V_TUMBATE,
                V_ARRODILLATE,
                V_PARAPETATE_ABAJO,
                V_PARAPETATE_DE_PIE,
                V_VIGILA_EN_VENTANA,
                V_DEJA_DE_VIGILAR_EN_VENTANA,
                V_PONTE_EN_MODO_ATAQUE,
                V_PONTE_EN_MODO_NO_ATAQUE,
                V_GIRA_HACIA_POSICION,
                V_DESAPOSTATE,
                V_CURATE,
                V_CURA_A_BICHO,
                V_CURATE_DESDE_INVENTARIO,
                V_CORTA_ALAMBRADA,
                V_ABRE_CON_SOPLETE,
                V_MANDA_QUE_TE_SIGA,
                V_MANDA_QUE_ESPERE,
                V_DISPARA_LANZALLAMAS,
                V_DEJA_DISPARAR_LANZALLAMAS,
                V_DESENFUNDA_LANZALLAMAS,
                V_ENFUNDA_LANZALLAMAS,
                V_DISPARA_BAZOOKA_A_BICHO,
                V_DISPARA_BAZOOKA_A_DUMMY,
                V_DISPARA_BAZOOKA_A_POSICION,
                V_DESENFUNDA_BAZOOKA,
                V_ENFUNDA_BAZOOKA,
                V_MIRA_CON_PRISMATICOS,
                V_GUARDA_PRISMATICOS,
                V_CUELATE_POR_TRANSFER,
                V_USA_SILBATO,
                V_USA_ASCENSOR,
                V_SUBE_ASCENSOR,
                V_BAJA_ASCENSOR,
                V_PON_BOMBA_ACT_EN_POSICION,
                V_PON_BOMBA_TIEMPO_EN_POSICION,
                V_PON_MINA_EN_POSICION,
                V_PON_MINACONTRACARRO_EN_POSICION,
                /// <summary>
                /// The five bomb activations are consecutive, so V_ACTIVA_BOMBA_1 plus k (k from 0
                /// to 4) gives the matching numbered member, and V_ACTIVA_BOMBA_5 is
                /// V_ACTIVA_BOMBA_1 plus 4.
                /// </summary>
                V_ACTIVA_BOMBA_1,
                V_ACTIVA_BOMBA_2,
                V_ACTIVA_BOMBA_3,
                V_ACTIVA_BOMBA_4,
                V_ACTIVA_BOMBA_5,
                V_DESACTIVA_EXPLOSIVO,
                V_FUERZA_CERRADURA,
                V_FUERZA_CAJA,
                V_ABRE_CON_LLAVE,
                V_ROMPE_CUELLO,
                V_USA_JERINGUILLA,
                V_DESACTIVA_MINA_MARINA,
                V_ESCONDETE,
                V_SAL_DEL_ESCONDITE,
                V_SAL_DEL_ESCONDITE_CON_ANGULO,
                V_ENTIERRATE,
                V_SAL_DEL_HOYO,
                V_TREPA_PARED_CON_CABLE,
                V_TREPA_PARED_CON_VALLA,
                V_TREPA_PARED,
                V_DEJA_DE_TREPAR,
                V_MUEVETE_POR_PARED,
                V_ASOMATE_A_TRANSFER_EN_PARED,
                V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED,
                V_CENTRA_VENTANA_DRAMATICA_EN_PARED,
                V_CUELATE_POR_TRANSFER_EN_PARED,
                V_SAL_DE_FACHADA,
                V_CUELATE_POR_TRANSFER_ASOMADO_EN_PARED,
                V_SUBE_POR_PARED,
                V_BAJA_POR_PARED,
                V_TREPA_SEGUN_PAD,
                V_ATONTA,
                V_GOLPEA_PARED,
                V_GOLPEA_FUERTE_PARED,
                V_GOLPEA_PARED_DESDE_PARED,
                V_GOLPEA_FUERTE_PARED_DESDE_PARED,
                V_ABRE_CIERRA_PUERTA_INTERIOR,
                V_LANZA_MOLOTOV,
                V_LANZA_MOLOTOV_POR_TRANSFER,
                V_USA_RADIO,
                V_PEGATE_A_BICHO,
                V_DESPEGATE_DE_BICHO,
                V_ROBA,
                V_EMPUJA,
                V_LANZARCOMIDAPERRO,
                V_LANZARCOMIDAPERRO_NARCOTIZADA,
                V_USARCOMIDAPECES,
                V_DESENFUNDA_ARPON,
                V_DISPARA_ARPON_A_BICHO,
                V_DISPARA_ARPON_A_POSICION,
                V_DISPARA_ARPON_A_DUMMY,
                V_ENFUNDA_ARPON,
                V_LANZARTABACO,
                V_TRANSPORTA_OBJETO,
                V_USA_INTERRUPTOR,
                V_DESENFUNDA_METRALLETA,
                V_ENFUNDA_METRALLETA,
                V_DISPARA_METRALLETA_A_BICHO,
                V_DISPARA_METRALLETA_A_POSICION,
                V_DISPARA_METRALLETA_A_DUMMY,
                V_DEJA_ESCALA,
                V_SACA_ESCALA_POR_VENTANA,
                V_DEJA_ESCALA_SABANA,
                V_SACA_ESCALA_SABANA_POR_VENTANA,
                V_AMORDAZA,
                V_DESENFUNDA_RIFLECORTO,
                V_ENFUNDA_RIFLECORTO,
                V_DISPARA_RIFLECORTO_A_BICHO,
                V_DISPARA_RIFLECORTO_A_POSICION,
                V_DISPARA_RIFLECORTO_A_DUMMY,
                V_PON_CEPO,
                V_EXCAVA_TRAMPA_FOSO,
                V_RECUERDA_PUNTO_TRAMPA_CABLE,
                V_TIENDE_TRAMPA_CABLE,
                V_ANULA_TENDER_TRAMPA_CABLE,
                V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE,
                V_PONTE_TRAJENIEVE,
                V_PONTE_TRAJE_BUZO,
                V_PONTE_TRAJE_PRESO,
                V_PONTE_VESTIDONATACHA,
                V_QUITAR_TRAJE,
                V_USA_DISFRAZ_SOLDADO,
                V_USA_DISFRAZ_PATRULLERO,
                V_USA_DISFRAZ_CABO,
                V_USA_DISFRAZ_OFICIAL,
                V_USA_DISFRAZ_SOLDADONIEVE,
                V_USA_DISFRAZ_PATRULLERONIEVE,
                V_USA_DISFRAZ_CABONIEVE,
                V_USA_DISFRAZ_OFICIALNIEVE,
                V_USA_DISFRAZ_SOLDADO_JAPONES,
                V_QUITATE_DISFRAZ,
                V_LIBERACHUSMA,
                V_INTERROGA_A_BICHO,
                V_DEJA_DE_INTERROGAR,
                V_PREGUNTA_A_BICHO,
                V_DESENFUNDA_TIRACHINAS,
                V_ENFUNDA_TIRACHINAS,
                V_DISPARA_TIRACHINAS_A_BICHO,
                V_DISPARA_TIRACHINAS_A_POSICION,
                V_DISPARA_TIRACHINAS_A_DUMMY,
                V_USA_MUNECO,
                V_SOPLETEA_BICHO,
                V_APOSTAR_ALIADO,
                V_ENCARAR_POSICION,
                V_COME_DESDE_INVENTARIO,
                V_COME_LATA,
                V_DERRIBAR_PUERTA,
                V_LADRA_DISTRAE,
                V_SAL_DE_VENTANA_A_ESCALA,
                V_SAL_DE_VENTANA_A_SUELO,
                V_SAL_DE_VENTANA_A_FACHADA,
                V_SAL_DE_VENTANA_A_GANCHO,
                V_SAL_DE_VENTANA_A_CABLE,
                V_PAUSA_ESCALADA_POSTE,
                V_MIRAR_POR_VENTANA_DESDE_ESCALA,
                V_INTERACTUO_CONTIGO,
                V_NARCOTIZA_A_BICHO,
                V_NARCOTIZA_DESDE_INVENTARIO,
                V_PON_BOTELLA_EN_POSICION,
                V_PON_BOTELLA_NARCOTIZADA_EN_POSICION,
                V_USA_TELEFONO,
                V_CUELGA_TELEFONO,
                V_TREPA_PARED_DESDE_AGUA,
                V_ASOMA_BUCEANDO,
                V_DESASOMA_BUCEANDO,
                V_SALTA_POR_VENTANA_CON_IMPULSO,
                V_SALTA_POR_VENTANA_A_ESCALA,
                V_SALTA_POR_VENTANA_A_CABLE,
                V_SALTA_POR_VENTANA_A_CANALON,
                V_SALTA_POR_VENTANA_A_FACHADA,
                V_SALTA_POR_VENTANA_A_GANCHO,
                V_VE_A_PUNTO_EN_PARACAIDAS,
                V_LANZA_CUCHILLO_A_BICHO,
                V_LANZA_CUCHILLO_A_DUMMY,
                V_LANZA_CUCHILLO_A_POS,
                V_DESLUMBRA_BICHO,
                V_VUELVE_CON_DUENO,
                V_PON_GARFIO,
                V_GUARDA_PRIMERA_POSICION_CABLE_GARFIO,
                V_CUELGA_GARFIO_DE_VENTANA,
                V_DESCUELGA_GARFIO_DE_VENTANA,
                V_CUELGA_GARFIO_DE_PARED,
                V_ANULA_TENDER_CABLE_GARFIO,
                V_USA_GARFIO,
                V_PAUSA_ESCALADA_GARFIO,
                V_SUBE_GARFIO,
                V_BAJA_GARFIO,
                V_DESCUELGATE_DE_GARFIO,
                V_MIRAR_POR_VENTANA_DESDE_GARFIO,
                V_USA_BOMBA_HUMO,
                V_USA_BOMBA_HUMO_EN_VENTANA,
                V_PONTE_TRAJE_NIEVE_ALIADO,
                V_COGE_A_WHISKY,
                V_SUELTA_A_WHISKY,
                V_LANZA_BOMBA_GAS,
                V_LANZA_BOMBA_GAS_POR_TRANSFER,
                V_DESPEGA,
                V_ATERRIZA,
                V_TOCAR_FLAUTA,
                V_ACTUAR_SOBRE,
                V_COGE_CHICHINABO_DE_INVENTARIO,
                V_ABRE_INVENTARIO,
                V_MARCA_BICHO_COMO_ESTAN_EXAMINANDOLO,
                V_DESMARCA_BICHO_COMO_ESTAN_EXAMINANDOLO,
                V_LANZA_EVENTO,
                V_DESACTIVA_DETONADOR,
                V_USA_POSTE_CON_CABLE_CON_PAD,
                V_SUBE_POSTE_CON_PAD,
                V_BAJA_POSTE_CON_PAD,
                V_USA_ESCALA_CON_PAD,
                V_SUBE_ESCALA_CON_PAD,
                V_BAJA_ESCALA_CON_PAD,
                V_CONFIRMA_PETICION_INTERCAMBIO,
                V_CANCELA_PETICION_INTERCAMBIO,
                V_CANCELA_PROPUESTA_INTERCAMBIO,
                /// <summary>
                /// This is a count, not a verb. Numbering starts at zero, so its value equals the
                /// number of members declared before it and can bound a loop over all verbs or size
                /// a per-verb array. Any member added before it also raises this value by one.
                /// </summary>
                NUM_VERBOS
            };
        }
        public class Modo
        {                                   // para compatibilidad de scripts
            public enum Val
            {
                /// <summary>
                /// ANDA is pinned to 0 and CORRE follows as 1; a default or zeroed Modo.Val
                /// therefore reads as ANDA.
                /// </summary>
                ANDA = 0,
                CORRE
            };
        }
        public class FlagsOrden
        {
            /// <summary>
            /// Unlike Verbo.Val, this enum uses bit values rather than a running count, so its
            /// members are meant to be tested by masking.
            /// </summary>
            public enum Val
            {
                /// <summary>
                /// The single flag is the lowest bit, so a flags value w carries it when (w &amp;
                /// 0x0001) is non-zero, whatever other bits are set.
                /// </summary>
                FL_DESPEGARSE = 0x0001,
            };
        }
        
        /// <summary>
        /// Two integer increments; a default instance has both at 0.
        /// </summary>
        public struct _InfoRaton
        {
            public int incrx, incry;

            /// <summary>
            /// Copies both values, so a source with incrx 3 and incry -2 leaves this instance at 3
            /// and -2.
            /// </summary>
            public void CopyFrom(_InfoRaton aSrc)
            {
                incrx = aSrc.incrx;
                incry = aSrc.incry;
            }
        };
        public struct _InfoMoversePorFachada
        {
            /// <summary>
            /// Copied as a reference by CopyFrom, so source and target point to the same fachada
            /// object.
            /// </summary>
            public CFachada pFachada;
            public TDescriptorPosicion Pos;
            /// <summary>
            /// The fachada is shared, but Pos is rebuilt through the TDescriptorPosicion copy
            /// constructor, so the target's position is a separate object from the source's.
            /// </summary>
            public void CopyFrom(_InfoMoversePorFachada aSrc)
            {
                pFachada = aSrc.pFachada;
                // When the source has no position, the target keeps whatever Pos it already held
                // instead of being set to null, so a reused instance is not cleared by copying.
                if(aSrc.Pos!=null)
                {
                    Pos = new TDescriptorPosicion(aSrc.Pos);
                }
            }
        };
        public struct _InfoAccesoAFachada
        {
            public CFachada pFachada;
            public TDescriptorPosicion   PosArriba; //Las posiciones se generan dinámicamente cuando hay un acceso
                                                   //  a 50 cms de altura debe ser especial para poder llegar arriba
                                                   //  del todo de la fachada. Normalmente la posición de arriba
                                                   //  es la misma que la posición asociada al acceso (pAccesoAFachada).
            public TDescriptorPosicion   PosAbajo;
            /// <summary>
            /// The fachada reference is shared. Each position is rebuilt from the source only when
            /// the source has one, and each is checked on its own. For example, a source with
            /// PosArriba set and PosAbajo null gives the target a new PosArriba while it keeps its
            /// earlier PosAbajo.
            /// </summary>
            public void CopyFrom(_InfoAccesoAFachada aSrc)
            {
                pFachada = aSrc.pFachada;
                if (aSrc.PosArriba != null)
                {
                    PosArriba = new TDescriptorPosicion(aSrc.PosArriba);
                }
                if (aSrc.PosAbajo != null)
                {
                    PosAbajo = new TDescriptorPosicion(aSrc.PosAbajo);
                }
            }
        };
        public struct _InfoAccesoAFachadaDesdeValla
        {
            public TDescriptorPosicion PosArriba;   //idem que arriba
            public TDescriptorPosicion PosAbajo;    //idem que abajo
            /// <summary>
            /// Copied as a shared reference, not cloned.
            /// </summary>
            public CFachada   pFachada;       //en este puntero irá el puntero a la fachada donde comenzará a ser trepada
            public CBicho     pValla;         //en este puntero irá el puntero a la valla desde donde se acceda
            /// <summary>
            /// Same rule as the plain fachada access: each non-null source position becomes a new
            /// TDescriptorPosicion, a null one leaves the target's value as it was, and both
            /// pFachada and pValla end up referring to the same objects as the source.
            /// </summary>
            public void CopyFrom(_InfoAccesoAFachadaDesdeValla aSrc)
            {
                if (aSrc.PosArriba != null)
                {
                    PosArriba = new TDescriptorPosicion(aSrc.PosArriba);
                }
                if (aSrc.PosAbajo != null)
                {
                    PosAbajo = new TDescriptorPosicion(aSrc.PosAbajo);
                }
                pFachada = aSrc.pFachada;
                pValla = aSrc.pValla;
            }
        };
        public struct _InfoAccesoAFachadaDesdeCable
        {
            public TDescriptorPosicion PosArriba;   //idem que arriba
            public TDescriptorPosicion PosAbajo;    //idem que abajo
            public CFachada   pFachada;       //en este puntero irá el puntero a la fachada donde comenzará a ser trepada
            public CCable     pCable;         //en este puntero irá el puntero al cable desde donde se acceda
            /// <summary>
            /// Follows the same pattern as the valla variant: positions are rebuilt only when
            /// present in the source, while pFachada and pCable are assigned as references shared
            /// with the source.
            /// </summary>
            public void CopyFrom(_InfoAccesoAFachadaDesdeCable aSrc)
            {
                if (aSrc.PosArriba != null)
                {
                    PosArriba = new TDescriptorPosicion(aSrc.PosArriba);
                }
                if (aSrc.PosAbajo != null)
                {
                    PosAbajo = new TDescriptorPosicion(aSrc.PosAbajo);
                }
                pFachada = aSrc.pFachada;
                pCable = aSrc.pCable;
            }
        };
        /// <summary>
        /// This is a class rather than a struct, so it is held by reference. MyUnion must create
        /// its own instance (see its field initializer) for copies to stay independent.
        /// </summary>
        public class _InfoPosiciones
        {
            /// <summary>
            /// Copies into the target's existing array elements through their own CopyFrom instead
            /// of replacing them. Whenever the matching source element is non-null, the target's
            /// Pos[0] and Pos[1] must therefore already be non-null, or the call throws a
            /// NullReferenceException. A null source element leaves the target element untouched.
            /// Only indexes 0 and 1 are handled, matching the two-slot array below.
            /// </summary>
            public void CopyFrom(_InfoPosiciones aSrc)
            {
                if (aSrc.Pos[0] != null)
                {
                    Pos[0].CopyFrom(aSrc.Pos[0]);
                }
                if (aSrc.Pos[1] != null)
                {
                    Pos[1].CopyFrom(aSrc.Pos[1]);
                }
            }
            /// <summary>
            /// Created by the field initializer, so each instance gets its own two-slot array when
            /// it is constructed.
            /// </summary>
            public TDescriptorPosicion[] Pos = Arrays.NewArray<TDescriptorPosicion>(2);
        };
        /// <summary>
        /// A plain data holder; every field is copied as it stands.
        /// </summary>
        public struct _InfoIntercambiar
        {
            public CBicho pBichoQueRecibe;
            public CBicho pBichoDueno;
            public CBicho pObjeto;
            public int x, y;
            public bool bRotado;

            /// <summary>
            /// Field-by-field copy: the three CBicho references are shared with the source, while
            /// x, y and bRotado are copied as values.
            /// </summary>
            public void CopyFrom(_InfoIntercambiar aSrc)
            {
                pBichoQueRecibe = aSrc.pBichoQueRecibe;
                pBichoDueno = aSrc.pBichoDueno;
                pObjeto = aSrc.pObjeto;
                x = aSrc.x;
                y = aSrc.y;
                bRotado = aSrc.bRotado;
            }
        };
        /// <summary>
        /// Has the same layout as _InfoIntercambiar minus the receiving bicho; its CopyFrom
        /// likewise shares the two references and copies x, y and bRotado.
        /// </summary>
        public struct _InfoColocar
        {
            public CBicho pBichoDueno;
            public CBicho pObjeto;
            public int x, y;
            public bool bRotado;

            public void CopyFrom(_InfoColocar aSrc)
            {
                pBichoDueno = aSrc.pBichoDueno;
                pObjeto = aSrc.pObjeto;
                x = aSrc.x;
                y = aSrc.y;
                bRotado = aSrc.bRotado;
            }
        };
        /// <summary>
        /// Holds only the owner and the object. CopyFrom shares both references, so the target
        /// refers to the very same CBicho instances as the source.
        /// </summary>
        public struct _InfoSoltar
        {
            public CBicho pBichoDueno;
            public CBicho pObjeto;
            public void CopyFrom(_InfoSoltar aSrc)
            {
                pBichoDueno = aSrc.pBichoDueno;
                pObjeto = aSrc.pObjeto;
            }
        };
        public struct _InfoCargarTrampa
        {
            public CBicho pExplosivo;  // objeto que se va a cargar en la trampa
            public CBicho pTrampa;     // viene a ser como el que lo lleva
            public TDescriptorPosicion PosExplosivo; //pos en la trampa donde debe caer
            /// <summary>
            /// The explosive and trap references are shared. PosExplosivo is rebuilt as a new
            /// descriptor only when the source has one; otherwise the target keeps its previous
            /// value.
            /// </summary>
            public void CopyFrom(_InfoCargarTrampa aSrc)
            {
                pExplosivo = aSrc.pExplosivo;
                pTrampa = aSrc.pTrampa;
                if(aSrc.PosExplosivo!=null)
                {
                    PosExplosivo = new TDescriptorPosicion(aSrc.PosExplosivo);
                }
            }
        };
        /// <summary>
        /// Eight independent booleans, each set separately; a default instance has all of them
        /// false.
        /// </summary>
        public struct _InfoControlTeclado
        {
            public bool bDerecha, bIzquierda, bArriba, bAbajo, bTurbo, bEmerge, bSumerge, bSuperTurbo;

            /// <summary>
            /// Copies all eight flags one by one. A new flag added to the struct must also be added
            /// here, or copies would keep the target's old value for it.
            /// </summary>
            public void CopyFrom(_InfoControlTeclado aSrc)
            {
                bDerecha = aSrc.bDerecha;
                bIzquierda = aSrc.bIzquierda;
                bArriba = aSrc.bArriba;
                bAbajo = aSrc.bAbajo;
                bTurbo = aSrc.bTurbo;
                bEmerge = aSrc.bEmerge;
                bSumerge = aSrc.bSumerge;
                bSuperTurbo = aSrc.bSuperTurbo;
            }
        };

        /// <summary>
        /// Pairs a wall reference with a position.
        /// </summary>
        public struct _InfoPared
        {
            public TPared pPared;
            public TDescriptorPosicion Pos;
            /// <summary>
            /// The wall reference is shared, while the position is duplicated only when the source
            /// has one, as in the fachada payloads.
            /// </summary>
            public void CopyFrom(_InfoPared aSrc)
            {
                pPared = aSrc.pPared;
                if (aSrc.Pos != null)
                {
                    Pos = new TDescriptorPosicion(aSrc.Pos);
                }
            }
        };

        //===ESTRUCTURAS PARA LANCE DE ORDENES CON DOBLE BICHO

        public struct _InfoDobleBicho
        {
            /// <summary>
            /// Both references are assigned directly by CopyFrom; neither bicho is cloned.
            /// </summary>
            public CBicho pPrimerBicho;
            public CBicho pSegundoBicho;
            public void CopyFrom(_InfoDobleBicho aSrc)
            {
                pPrimerBicho = aSrc.pPrimerBicho;
                pSegundoBicho = aSrc.pSegundoBicho;
            }
        };

        public struct _InfoObjeto
        {
            public TInfoObjeto pInfoObjeto;
            public int iCoordCuadX, iCoordCuadY;
            /// <summary>
            /// pInfoObjeto is rebuilt as a fresh TInfoObjeto filled through its own CopyFrom, so
            /// the target never holds the source's instance. A null source leaves the target's
            /// previous pInfoObjeto in place.
            /// </summary>
            public void CopyFrom(_InfoObjeto aSrc)
            {
                if (aSrc.pInfoObjeto != null)
                {
                    pInfoObjeto = new TInfoObjeto();
                    pInfoObjeto.CopyFrom(aSrc.pInfoObjeto);
                }
                // The two integer coordinates are copied every time, even when pInfoObjeto is null
                // in the source.
                iCoordCuadX = aSrc.iCoordCuadX;
                iCoordCuadY = aSrc.iCoordCuadY;
            }
        };

        /// <summary>
        /// Three unsigned identifiers: source machine, target machine and a value.
        /// </summary>
        public struct _InfoMensajeEntreJugadores
        {
            public uint IdMaquinaOrigen;
            public uint IdMaquinaDestino;
            public uint IdValor;
            /// <summary>
            /// All three ids are copied as values; the struct holds no references.
            /// </summary>
            public void CopyFrom(_InfoMensajeEntreJugadores aSrc)
            {
                IdMaquinaOrigen = aSrc.IdMaquinaOrigen;
                IdMaquinaDestino = aSrc.IdMaquinaDestino;
                IdValor = aSrc.IdValor;
            }
        };

        //FIN DE ESTRUCTURAS PARA LANCE DE ORDENES CON DOBLE BICHO===

        public class MyUnion
        {
            /// <summary>
            /// Despite the name, this is an ordinary class. Every field below is a separate member,
            /// so all payloads exist side by side in each instance rather than overlapping. Pos is
            /// created here so that CopyFrom can fill it in place.
            /// </summary>
            public TDescriptorPosicion Pos = new TDescriptorPosicion();

            public CBicho     pBicho;
            public CDummy     pDummy;
            /// <summary>
            /// Assigned directly in CopyFrom rather than through a CopyFrom of its own.
            /// </summary>
            public TAngulo    Angulo;
            /// <summary>
            /// Created up front because CopyFrom fills it through InfoVallaInteresante.CopyFrom
            /// instead of replacing it.
            /// </summary>
            public TVallaInteresante InfoVallaInteresante = new TVallaInteresante();
            public uint PreguntaInterrogatorio;
	        public uint       Evento;
            public _InfoRaton InfoRaton;
            public _InfoMoversePorFachada InfoMoversePorFachada;
            public _InfoAccesoAFachada InfoAccesoAFachada;
            public _InfoAccesoAFachadaDesdeValla InfoAccesoAFachadaDesdeValla;
            public _InfoAccesoAFachadaDesdeCable InfoAccesoAFachadaDesdeCable;
            /// <summary>
            /// Must be created here: _InfoPosiciones is a class, and MyUnion.CopyFrom copies into
            /// this existing instance.
            /// </summary>
            public _InfoPosiciones InfoPosiciones = new _InfoPosiciones();
            public _InfoIntercambiar InfoIntercambiar;
            public _InfoColocar InfoColocar;
            public _InfoSoltar InfoSoltar;
            public _InfoCargarTrampa InfoCargarTrampa;
            public _InfoControlTeclado InfoControlTeclado;
            public _InfoPared InfoPared;
            public _InfoDobleBicho InfoDobleBicho;
            public _InfoObjeto InfoObjeto;
            public _InfoMensajeEntreJugadores InfoMensajeEntreJugadores;

            /// <summary>
            /// Copies every field of aSrc into this instance. Pos, InfoVallaInteresante and
            /// InfoPosiciones are filled in place through their own CopyFrom, so they must be
            /// non-null (the field initializers ensure this) and the target keeps its own objects.
            /// pBicho, pDummy, Angulo, PreguntaInterrogatorio and Evento are plain assignments, so
            /// CBicho and CDummy references are shared with the source.
            /// </summary>
            public void CopyFrom(MyUnion aSrc)
            {
                Pos.CopyFrom(aSrc.Pos);
                pBicho = aSrc.pBicho;
                pDummy = aSrc.pDummy;
                Angulo = aSrc.Angulo;
                InfoVallaInteresante.CopyFrom(aSrc.InfoVallaInteresante);
                PreguntaInterrogatorio = aSrc.PreguntaInterrogatorio;
                Evento = aSrc.Evento;
                // These payloads are struct fields of a class, so calling CopyFrom on them changes
                // the stored field in place. Copying one into a local variable and calling
                // CopyFrom on that instead would leave this MyUnion unchanged.
                InfoRaton.CopyFrom(aSrc.InfoRaton);
                InfoMoversePorFachada.CopyFrom(aSrc.InfoMoversePorFachada);
                InfoAccesoAFachada.CopyFrom(aSrc.InfoAccesoAFachada);
                InfoAccesoAFachadaDesdeValla.CopyFrom(aSrc.InfoAccesoAFachadaDesdeValla);
                InfoAccesoAFachadaDesdeCable.CopyFrom(aSrc.InfoAccesoAFachadaDesdeCable);
                InfoPosiciones.CopyFrom(aSrc.InfoPosiciones);
                InfoIntercambiar.CopyFrom(aSrc.InfoIntercambiar);
                InfoColocar.CopyFrom(aSrc.InfoColocar);
                InfoSoltar.CopyFrom(aSrc.InfoSoltar);
                InfoCargarTrampa.CopyFrom(aSrc.InfoCargarTrampa);
                InfoControlTeclado.CopyFrom(aSrc.InfoControlTeclado);
                InfoPared.CopyFrom(aSrc.InfoPared);
                InfoDobleBicho.CopyFrom(aSrc.InfoDobleBicho);
                // _InfoObjeto.CopyFrom rebuilds pInfoObjeto only when the source has one, so an
                // order copied from an order without object info keeps its own previous
                // pInfoObjeto.
                InfoObjeto.CopyFrom(aSrc.InfoObjeto);
                InfoMensajeEntreJugadores.CopyFrom(aSrc.InfoMensajeEntreJugadores);
            }
        };

        /// <summary>
        /// Public signature for a routine that takes an ISavRW and the order it works on and
        /// returns an int.
        /// </summary>
        public delegate int FuncionDeGrabaCargaDelegate(ISavRW _pRW, TOrdenUsuario pOrdenUsuario);

        /// <summary>
        /// pGraba1Delegate and pGraba2Delegate have the same parameters and return type as
        /// FuncionDeGrabaCargaDelegate. They are still distinct delegate types, so an instance of
        /// one cannot be assigned to a variable of another without creating a new delegate around
        /// it.
        /// </summary>
        private delegate int pGraba1Delegate(ISavRW _pRW, TOrdenUsuario pOrdenUsuario);
        private delegate int pGraba2Delegate(ISavRW _pRW, TOrdenUsuario pOrdenUsuario);
        /// <summary>
        /// Signature for a bool check over two orders, the previous one first and the current one
        /// second; the argument order must be kept when calling it.
        /// </summary>
        private delegate bool s_apfRedundanteDelegate(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual);
    };
