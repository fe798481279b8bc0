/*
 * Builds one perceived event per round for the bicho given to Attach and keeps a ranked list of
 * such events for the bicho's logic to read. Each Run resets the working sensation, then lets
 * pisadas, globalised reactions, the vista, the oído and queued messages propose candidates; a
 * candidate replaces the working sensation only if ms_TblEventos gives it higher priority or it
 * wins a same-priority tie-break. The winner is either handed to the reaction manager (Globaliza)
 * or filed in m_ListaLIFOSensaciones, whose front is what GetEventoInteres returns. Per-event
 * switches, frame timers and a minimum priority filter what counts, and sets of seen transfers,
 * pistas, escondites and cadáveres remember targets between queries. Init must run after
 * construction and Attach before Run, and Serialise reads and writes fields in one fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CASSentidos : ISavRWSerialise {
    /// <summary>
    /// Values are used directly as indexes into ms_TblEventos and m_TblModEventos, so their order
    /// must match the table rows. EV_CANT_EVENTOS (52) is the count that bounds every per-event
    /// loop, not an event.
    /// </summary>
    public enum TEvento {
        EV_NULO=0, EV_VEB_DETENIDO, EV_SEMOS_DESLUMBRADOS, EV_VEB_GRUPO_ALIADO, EV_VEB_ALIADO,
        EV_VEB_VENTANA_INTERESANTE, EV_VED_ALIADO, EV_COL_ALIADO, EV_VEB_HAB_ALIADO, EV_VEB_MOLOTOV,
        EV_VEB_INDEFINIDO, EV_VED_INDEFINIDO, EV_GOTO_POS, EV_GOTO_POS_VENTANA, EV_GOTO_POS_GRUPO,
        EV_ATACA_POS_DESDE_POS, EV_VEB_TIBURON, EV_VEB_MORSA_AGRESIVA, EV_VEB_PISTA, EV_VEB_ALEMAN_DISP,
        EV_VEB_ALEMAN_HERIDO, EV_VED_ALEMAN_DISP, EV_VED_ALEMAN_HERIDO, EV_VEB_ALEMAN_APUN, EV_VED_ALEMAN_APUN,
        EV_OIR_DISPARO, EV_OIR_EXPLOSION, EV_OIR_MOVIMIENTO_PERSONA, EV_OIR_CAER_CUERPO, EV_OIR_ALARMA,
        EV_VEB_CADAVER_RECIENTE, EV_VEB_CADAVER_ANTIGUO, EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO, EV_VEB_TIO_EN_PELOTAS, EV_OIR_GOLPE_EN_PARED,
        EV_VEB_CADAVER_RECIENTE_VISTO, EV_VEB_CADAVER_ANTIGUO_VISTO, EV_MIRA_LA_TRAMPA_FOSO, EV_VEB_CHIVATAZO, EV_VEB_PISADA,
        EV_OIR_MUERTO_VISTO, EV_VEB_HAB_ALIADO_VACIO, EV_IR_TELEFONO, EV_OIR_SENUELO, EV_VEB_MISIONERO,
        EV_VEB_NINO, EV_VEB_TINTORRO, EV_VEB_TABACO, EV_OIR_PERRITO, EV_TOMA_UN_TRAGUITO,
        EV_FUMATE_UN_PITILLO, EV_MIRA_EL_GARFIO,
        EV_CANT_EVENTOS
    }

    /// <summary>
    /// Says which payload of a TSensacion is meaningful: LimpiaBasura clears the other payloads,
    /// SonSensacionesIguales compares on it and GetDistancia2ASensacion picks the position to
    /// measure from it.
    /// </summary>
    public enum TTipoEvento {
        TEV_NULO=0, TEV_BICHO, TEV_DUMMY, TEV_DESCPOS, TEV_DDESCPOS,
        TEV_SONIDO, TEV_PISADA, TEV_TIEMPO
    }

    /// <summary>
    /// One row of static behaviour for one event; rows are never changed at run time.
    /// </summary>
    private class TCeldaEvento {
        public TEvento Evento;
        /// <summary>
        /// Higher wins. Every Veo_/Oigo_ handler replaces the working sensation only when its own
        /// event has a strictly higher value, or the same value and a better tie-break (FlagsTarget
        /// value, then squared distance).
        /// </summary>
        public int iPrioridad;
        public TTipoEvento   TipoEvento;
        /// <summary>
        /// When a handler accepts input for an event with this set, it raises m_bNerviosismoCreado,
        /// and Run then skips the easy-mode delay in TestTargetVisto_Facil for that round.
        /// </summary>
        public bool bEstresa;
        /// <summary>
        /// When set, Globaliza registers the sensation with the reaction manager instead of letting
        /// Run file it; in this table only EV_OIR_DISPARO and EV_OIR_GOLPE_EN_PARED have it.
        /// </summary>
        public bool bGlobalizar;
        /// <summary>
        /// Zero means no group. Two different events with the same nonzero group are equivalent in
        /// SonEquivalentes, e.g. EV_VEB_ALEMAN_DISP and EV_OIR_DISPARO are both group 1, so the
        /// newer one replaces the older in the list instead of sitting beside it.
        /// </summary>
        public uint uGrupo;
        /// <summary>
        /// When set and this event is at the front of the list, TestEventoEnCimaPila removes it
        /// once the current round perceives a different event and nothing unread is waiting.
        /// </summary>
        public bool bBorrardeCima;
    }

    /// <summary>
    /// Per-instance runtime switches for one event, read by TestHaceCasoAEvento; m_TblModEventos
    /// holds one per TEvento.
    /// </summary>
    private class TCeldaModEvento {
        public bool bHaceCaso;
        /// <summary>
        /// Frames left during which the event is ignored; DecrementaTicksNoHaceCaso counts it down
        /// to zero and m_uTotalFramesNoHaceCaso holds the sum over all events.
        /// </summary>
        public uint uFramesNoHaceCaso;

        public int Serialise(ISavRW _pRW) {
            bHaceCaso = _pRW.savType(bHaceCaso);
            uFramesNoHaceCaso = _pRW.savType(uFramesNoHaceCaso);
            return 0;
        }
    };

    /// <summary>
    /// Row i must describe TEvento value i, since every lookup is ms_TblEventos[(int)Evento].
    /// Priorities fall from EV_VEB_DETENIDO (4000) down to EV_MIRA_EL_GARFIO (3); several EV_GOTO_*
    /// rows share 1840 and so tie. Adding an event means adding a row at the matching position and
    /// keeping m_TblModEventos at least EV_CANT_EVENTOS long.
    /// </summary>
    private static TCeldaEvento[] ms_TblEventos = new TCeldaEvento[] {
        new TCeldaEvento { Evento=TEvento.EV_NULO, iPrioridad=0, TipoEvento=TTipoEvento.TEV_NULO,  bEstresa=false,  bGlobalizar=false, uGrupo=0, bBorrardeCima=false },

        new TCeldaEvento { Evento=TEvento.EV_VEB_DETENIDO, iPrioridad=4000,  TipoEvento=TTipoEvento.TEV_BICHO, bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_SEMOS_DESLUMBRADOS, iPrioridad=3000,    TipoEvento=TTipoEvento.TEV_TIEMPO, bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },

        new TCeldaEvento { Evento=TEvento.EV_VEB_GRUPO_ALIADO, iPrioridad=2030,    TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_VEB_ALIADO, iPrioridad=2020,  TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_VEB_VENTANA_INTERESANTE, iPrioridad=2010,    TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_VED_ALIADO, iPrioridad=2000,  TipoEvento=TTipoEvento.TEV_DUMMY,   bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_COL_ALIADO, iPrioridad=1900,  TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_VEB_HAB_ALIADO, iPrioridad=1850,  TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=true,  bGlobalizar=false, uGrupo=0, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_VEB_MOLOTOV,   iPrioridad=1847,    TipoEvento=TTipoEvento.TEV_BICHO,  bEstresa=true,    bGlobalizar=false, uGrupo=0, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_VEB_INDEFINIDO, iPrioridad=1846,  TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_VED_INDEFINIDO, iPrioridad=1845,  TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_GOTO_POS, iPrioridad=1840,    TipoEvento=TTipoEvento.TEV_DESCPOS, bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_GOTO_POS_VENTANA, iPrioridad=1840,  TipoEvento=TTipoEvento.TEV_DESCPOS, bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_GOTO_POS_GRUPO, iPrioridad=1840,    TipoEvento=TTipoEvento.TEV_DESCPOS, bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_ATACA_POS_DESDE_POS, iPrioridad=1840,   TipoEvento=TTipoEvento.TEV_DESCPOS, bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_TIBURON, iPrioridad=1825, TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=true, bGlobalizar=false, uGrupo=0, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_VEB_MORSA_AGRESIVA, iPrioridad=1820,   TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=true, bGlobalizar=false, uGrupo=0, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_VEB_PISTA, iPrioridad=1800,   TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,    bGlobalizar=false, uGrupo=0, bBorrardeCima=false },

        new TCeldaEvento { Evento=TEvento.EV_VEB_ALEMAN_DISP, iPrioridad=1500, TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_ALEMAN_HERIDO, iPrioridad=1400,    TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VED_ALEMAN_DISP, iPrioridad=1350, TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VED_ALEMAN_HERIDO, iPrioridad=1275,    TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_ALEMAN_APUN, iPrioridad=1201,  TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VED_ALEMAN_APUN, iPrioridad=1200,  TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },

        new TCeldaEvento { Evento=TEvento.EV_OIR_DISPARO, iPrioridad=1150,    TipoEvento=TTipoEvento.TEV_SONIDO, bEstresa=true,  bGlobalizar=true, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_OIR_EXPLOSION, iPrioridad=1125,  TipoEvento=TTipoEvento.TEV_SONIDO, bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_OIR_MOVIMIENTO_PERSONA, iPrioridad=1101, TipoEvento=TTipoEvento.TEV_DESCPOS,bEstresa=true, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_OIR_CAER_CUERPO, iPrioridad=1100, TipoEvento=TTipoEvento.TEV_SONIDO,   bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_OIR_ALARMA, iPrioridad=1050, TipoEvento=TTipoEvento.TEV_SONIDO, bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_CADAVER_RECIENTE,  iPrioridad=1031, TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_CADAVER_ANTIGUO,   iPrioridad=1030, TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false,    uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO, iPrioridad=1020,  TipoEvento=TTipoEvento.TEV_BICHO,    bEstresa=true, bGlobalizar=false,  uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_TIO_EN_PELOTAS,    iPrioridad=1010, TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false,    uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_OIR_GOLPE_EN_PARED,    iPrioridad=1000, TipoEvento=TTipoEvento.TEV_SONIDO,   bEstresa=true,  bGlobalizar=true,    uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_CADAVER_RECIENTE_VISTO, iPrioridad=990, TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO,   iPrioridad=980,TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false,    uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_MIRA_LA_TRAMPA_FOSO,   iPrioridad=975,  TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false,  bGlobalizar=false,    uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_CHIVATAZO, iPrioridad=970,    TipoEvento=TTipoEvento.TEV_BICHO,     bEstresa=false,  bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_PISADA,    iPrioridad=950,    TipoEvento=TTipoEvento.TEV_PISADA,  bEstresa=false,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_OIR_MUERTO_VISTO,    iPrioridad=500, TipoEvento=TTipoEvento.TEV_SONIDO, bEstresa=true,  bGlobalizar=false, uGrupo=1, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_HAB_ALIADO_VACIO,    iPrioridad=250, TipoEvento=TTipoEvento.TEV_BICHO, bEstresa=false,  bGlobalizar=false, uGrupo=0, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_IR_TELEFONO,       iPrioridad=110,     TipoEvento=TTipoEvento.TEV_BICHO,  bEstresa=false,  bGlobalizar=false, uGrupo=0, bBorrardeCima=true },
        new TCeldaEvento { Evento=TEvento.EV_OIR_SENUELO,       iPrioridad=100,     TipoEvento=TTipoEvento.TEV_SONIDO, bEstresa=false,  bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_MISIONERO,     iPrioridad=75,      TipoEvento=TTipoEvento.TEV_BICHO,  bEstresa=false,  bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_NINO,  iPrioridad=50,     TipoEvento=TTipoEvento.TEV_BICHO,    bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_TINTORRO,  iPrioridad=20, TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_VEB_TABACO,    iPrioridad=15, TipoEvento=TTipoEvento.TEV_BICHO,   bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_OIR_PERRITO, iPrioridad=10, TipoEvento=TTipoEvento.TEV_DESCPOS, bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_TOMA_UN_TRAGUITO, iPrioridad=8, TipoEvento=TTipoEvento.TEV_BICHO, bEstresa=false, bGlobalizar=false, uGrupo=5, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_FUMATE_UN_PITILLO, iPrioridad=5, TipoEvento=TTipoEvento.TEV_BICHO, bEstresa=false, bGlobalizar=false, uGrupo=5, bBorrardeCima=false },
        new TCeldaEvento { Evento=TEvento.EV_MIRA_EL_GARFIO, iPrioridad=3, TipoEvento=TTipoEvento.TEV_DESCPOS, bEstresa=false, bGlobalizar=false, uGrupo=0, bBorrardeCima=false }
    };

    /// <summary>
    /// Read by the Espia and Chica handlers. Value 0 satisfies none of their conditions, so with it
    /// a disguised target seen by the vista produces no event; the third value also switches the
    /// vista's own ActivaVeoDisfrazados on in SetTipoReconoce.
    /// </summary>
    public enum TTipoReconoceDisfrazados {
        RECONOCE_SOLO_A_CORTA_A_TODOS_MENOS_ESPIA_Y_NATACHA=0, RECONOCE_A_ESPIA_Y_NATACHA_A_CORTA, RECONOCE_A_TODOS_A_TODAS_LAS_DISTANCIAS
    }

    /// <summary>
    /// Bit flags ORed into m_uFlagsEstadoAleman by SetNervioso, SetDisparando and SetEnInvasion.
    /// FALE_EN_INVASION makes many handlers return without effect, and any set bit stops
    /// TestTargetVisto_Facil from delaying a sighting.
    /// </summary>
    public enum TEstAleman {
        FALE_NULO=0, FALE_NERVIOSO=0x01, FALE_DISPARANDO=0x02, FALE_EN_INVASION=0x04
    }

    /// <summary>
    /// One cadáver this instance has noticed; once bYaHaSidoAtendido is true the cadáver handlers
    /// stop producing events for it.
    /// </summary>
    public class TCadaverIgnorable : ISavRWSerialise {
        public CBicho pBichoCadaver;
        public bool bYaHaSidoAtendido;

        public int Serialise(ISavRW _pRW) {
            pBichoCadaver = _pRW.savPtr(pBichoCadaver);
            bYaHaSidoAtendido = _pRW.savType(bYaHaSidoAtendido);
            return 0;
        }
    };

    /// <summary>
    /// Footprint payload of a TEV_PISADA sensation: the pisada record plus where it lies.
    /// </summary>
    public class TSensaPisada {
        public TPisadaInfo PisadaInfo = new TPisadaInfo();
        public TDescriptorPosicion DescPos = new TDescriptorPosicion();

        /// <summary>
        /// Fields are reset one by one instead of replacing PisadaInfo, so the object referenced
        /// here stays the same.
        /// </summary>
        public void BorraVars() {
            PisadaInfo.pBicho = null;
            PisadaInfo.fAng = 0;
            PisadaInfo.uVida = 0;
            PisadaInfo.uSecuencia = 0;
            DescPos.DP_NULL();
        }
        public int Serialise(ISavRW _pRW) {
            PisadaInfo.Serialise(_pRW);
            DescPos.Serialise(_pRW);
            return 0;
        }
        public void CopyFrom(TSensaPisada aSrc) {
            PisadaInfo.CopyFrom(aSrc.PisadaInfo);
            DescPos.CopyFrom(aSrc.DescPos);
        }
    };

    /// <summary>
    /// One perceived event plus a payload slot for every TTipoEvento; after LimpiaBasura only the
    /// slots matching TipoEvento carry meaning.
    /// </summary>
    public class TSensacion : ISavRWSerialise {
        /// <summary>
        /// Shared static empty instance used as the "nothing" result and as a placeholder in Run;
        /// writing to it would change what every later holder of the default sees.
        /// </summary>
        public static readonly TSensacion s_default = new TSensacion();
        public TEvento Evento;
        public TTipoEvento TipoEvento;
        public CFlags FlagsTarget = new CFlags();
        public CTargetVisto TargetVisto = new CTargetVisto();
        public TDescriptorPosicion DescPos = new TDescriptorPosicion();
        public TDobleDescPos DDescPos = new TDobleDescPos();
        public TSensaPisada SensaPisada = new TSensaPisada();
        public TMiTSonLog SonLog = new TMiTSonLog();
        public CBicho pBicho;
        /// <summary>
        /// When the sensation is the second argument, CualEsMasBuena returns 1 and SonEquivalentes
        /// returns true, so any newcomer replaces it regardless of priority.
        /// </summary>
        public bool bPermiteDeMenorPrioridad;
        /// <summary>
        /// Payload of TEV_TIEMPO events (EV_SEMOS_DESLUMBRADOS takes it from the message) and the
        /// only key SonSensacionesIguales compares for that type.
        /// </summary>
        public int iTiempo;
        /// <summary>
        /// Set on sensations rebuilt from the reaction manager's answer so Globaliza does not
        /// register them a second time.
        /// </summary>
        private bool bHaSidoGlobalizada;

        /// <summary>
        /// Copies field by field into this instance's own members, so the source can be reused
        /// afterwards; keep the field list in step with BorraVars and Serialise.
        /// </summary>
        public void CopyFrom(TSensacion aSrc) {
            Evento = aSrc.Evento;
            TipoEvento = aSrc.TipoEvento;
            FlagsTarget.CopyFrom(aSrc.FlagsTarget);
            TargetVisto.CopyFrom(aSrc.TargetVisto);
            DescPos.CopyFrom(aSrc.DescPos);
            DDescPos.CopyFrom(aSrc.DDescPos);
            SensaPisada.CopyFrom(aSrc.SensaPisada);
            SonLog.CopyFrom(aSrc.SonLog);
            pBicho = aSrc.pBicho;
            bHaSidoGlobalizada = aSrc.bHaSidoGlobalizada;
            bPermiteDeMenorPrioridad = aSrc.bPermiteDeMenorPrioridad;
            iTiempo = aSrc.iTiempo;
        }
        public bool TestHaSidoGlobalizada() { return bHaSidoGlobalizada; }
        public void SetGlobalizada() { bHaSidoGlobalizada = true; }
        /// <summary>
        /// Returns the sensation to EV_NULO with every payload empty; Run does this to m_Sensacion
        /// at the start of a looking round.
        /// </summary>
        public void BorraVars() {
            Evento = TEvento.EV_NULO; TipoEvento = TTipoEvento.TEV_NULO;
            FlagsTarget.ClearAll();
            TargetVisto.BorraVars();
            DescPos.DP_NULL();
            DDescPos.Clear();
            SensaPisada.BorraVars();
            SonLog.Borra();
            pBicho = null;
            bHaSidoGlobalizada = false;
            bPermiteDeMenorPrioridad = false;
            iTiempo = 0;
        }
        /// <summary>
        /// Both enums are written as one byte, which holds every current value (at most 52). Read
        /// and write must visit the fields in the same order.
        /// </summary>
        public int Serialise(ISavRW _pRW) {
            Evento = (TEvento)_pRW.savType((byte)Evento);
            TipoEvento = (TTipoEvento)_pRW.savType((byte)TipoEvento);
            FlagsTarget.Serialise(_pRW);
            TargetVisto.Serialise(_pRW);
            DescPos.Serialise(_pRW);
            DDescPos.Serialise(_pRW);
            SensaPisada.Serialise(_pRW);
            SonLog.Serialise(_pRW);
            pBicho = _pRW.savPtr(pBicho);
            bHaSidoGlobalizada = _pRW.savType(bHaSidoGlobalizada);
            bPermiteDeMenorPrioridad = _pRW.savType(bPermiteDeMenorPrioridad);
            iTiempo = _pRW.savType(iTiempo);
            return 0;
        }
    };


    /// <summary>
    /// Laser trace colour used while the vista azul is on; PonVistaAzul applies it and
    /// TestTargetVisto_Facil flips back to it while blinking.
    /// </summary>
    private const byte   R_FACIL    = 0;
    private const byte   G_FACIL    = 0;
    private const byte   B_FACIL    = 129;              // Azul

    /// <summary>
    /// Init_IgnorandoSonidos loads 10; Run_IgnorandoSonidos tests before decrementing, so with 10
    /// the flag stays set for ten calls and clears on the eleventh, leaving the timer at -1.
    /// </summary>
    private const int TIEMPO_IGNORANDO_SONIDOS          =  10;

    /// <summary>
    /// Alternative actions picked by TestTargetVisto_Facil; exactly one is chosen per call and they
    /// are never combined, even though they are bit values.
    /// </summary>
    private const uint   F_NULO                         = (0);          // 0
    private const uint   F_NUEVO_TV                     = (1 << 0);     // 1
    private const uint   F_CAMBIO_DE_TV                 = (1 << 1);     // 2
    private const uint   F_ACTUALIZA_LAST_TV            = (1 << 2);     // 4
    private const uint   F_BORRA_LAST_TV                = (1 << 3);     // 8
    private const uint   F_CAMBIA_EV                    = (1 << 28);

    /// <summary>
    /// Compared with the frames still to wait (threshold minus m_uTicksViendoLastTV); at 30, 18 and
    /// 6 the saved colour comes back and at 24 and 12 the blue returns, so the trace blinks while
    /// the delay runs out.
    /// </summary>
    private const uint TICK_PASO_A_ROJO_1               = 30;
    private const uint TICK_PASO_A_AZUL_1               = 24;
    private const uint TICK_PASO_A_ROJO_2               = 18;
    private const uint TICK_PASO_A_AZUL_2               = 12;
    private const uint TICK_PASO_A_ROJO_3               =  6;

    // Bits de visibilidad
    private const int VIS_HABITACION                    = 1;
    /// <summary>
    /// Bit indexes into the CBitArray returned by GetFlagsVisibilidad, tested by
    /// RellenaSensacionVistaBicho and the dummy version.
    /// </summary>
    private const int VIS_HABITACION_QUIETO             = 5;
    private const int VIS_TRANSFER                      = 6;
    private const int VIS_PISADA                        = 7;
    private const int VIS_AREACOMPLETA                  = 8;
    private const int VIS_CHICA                         = 9;
    private const int VIS_ALEMAN                        = 10;
    private const int VIS_HAB_ALIADO                    = 11;
    private const int VIS_HAB_ALIADO_VACIO              = 12;
    private const int VIS_CHUSMA                        = 14;
    private const int VIS_NINO                          = 15;
    private const int VIS_MISIONERO                     = 17;
    private const int VIS_PISTA                         = 18;
    private const int VIS_ATONTADO                      = 19;
    private const int VIS_CADAVER_RECIENTE              = 20;
    private const int VIS_CADAVER_ANTIGUO               = 21;
    private const int VIS_TABACO                        = 24;
    private const int VIS_COMP_HABITACION               = 25;
    private const int VIS_TIBURON                       = 26;
    private const int VIS_ATADO_Y_AMORDAZADO            = 27;
    private const int VIS_MORSA_AGRESIVA                = 29;
    private const int VIS_ESCONDITE                     = 32;
    private const int VIS_ABATIDO                       = 33;
    private const int VIS_VENTANA_INTERESANTE           = 36;
    private const int VIS_TIO_EN_PELOTAS                = 37;
    private const int VIS_BOTELLA                       = 38;
    private const int VIS_MOLOTOV                       = 40;
    private const int VIS_TRAMPA_FOSO                   = 41;
    private const int VIS_OCULTO                        = 43;

    // Flags del bicho
    private const uint FLG_BICHO_YA_ME_HAN_VISTO_MORIR  = 0x00000200;
    /// <summary>
    /// Masks for GetFlags(); the FLG2_ mask is for GetFlags2().
    /// </summary>
    private const uint FLG_BICHO_ES_FRANCOTIRADOR       = 0x00010000;
    private const uint FLG_BICHO_ES_FOCO                = 0x00200000;
    private const uint FLG_BICHO_ES_GRANADERO           = 0x01000000;
    private const uint FLG2_BICHO_ES_INSENSIBLE_A_EXPLOSIONES = 0x00000010;

    /// <summary>
    /// True between Init and End; End only releases when it is set, and Serialise writes it first
    /// and skips everything else when it is false.
    /// </summary>
    private bool m_bOk;
    /// <summary>
    /// Run gathers sensations only while this is true; SetActivo and SetDesactivo toggle it and
    /// BorraVars sets it.
    /// </summary>
    private bool m_bActivo;
    /// <summary>
    /// Reused by Run to walk the list and insert in the middle.
    /// </summary>
    private CLinkedListIterator<CASSentidos.TSensacion> m_TSensacion_Iter = new CLinkedListIterator<CASSentidos.TSensacion>();

    //Referencias*****************
    private CBicho m_pBicho;

    //Para cuando no la estamos priorizando
    private uint m_uTotalFramesNoHaceCaso;
    /// <summary>
    /// Transfers, pistas and escondites seen during the last looking round; Run empties them when a
    /// new looking round starts, and the TestSeHaMetidoPor.../TestHaPasadoPorUnaPista queries
    /// search them.
    /// </summary>
    private CDynamicSet<CBicho> m_pCjtoTransfersVistos;
    private CDynamicSet<CBicho> m_pCjtoPistasVistas;
    private CDynamicSet<CBicho> m_pCjtoEsconditesVistos;
    /// <summary>
    /// Cadáveres noticed or marked attended; unlike the three sets above, Run never empties this
    /// one.
    /// </summary>
    private CDynamicSet<CASSentidos.TCadaverIgnorable> m_pCjtoCadaveresIgnorables;
    public CGestorPisadasVistas m_Pisadas = new CGestorPisadasVistas();
    /// <summary>
    /// Events whose table priority is below this are ignored by TestHaceCasoAEvento; 0 (EV_NULO's
    /// priority) lets everything through.
    /// </summary>
    private int m_iPrioridadMinima;
    /// <summary>
    /// True when the previous Run gathered sensations, telling the next Run to reset the per-round
    /// state first; BorraVars sets it so the first Run resets.
    /// </summary>
    private bool m_bSeMiroAlgoLaVueltaAnterior;
    /// <summary>
    /// Static count of table rows; nothing in this class assigns or reads it.
    /// </summary>
    private static int ms_iCantEnTblEventos;

    //Tempos
    private TSensacion m_Sensacion = new TSensacion();
    private TSensacion m_SensacionReserva = new TSensacion();

    private TCeldaModEvento[] m_TblModEventos = Arrays.NewArray<TCeldaModEvento>(52); // NO PUEDE SER MENOR QUE EV_CANT_EVENTOS

    /// <summary>
    /// Remembered sensations; the front is what GetEventoInteres reports. Run inserts a newcomer
    /// before the first entry it beats, so the most preferred entry sits at the front.
    /// </summary>
    private CLinkedList<TSensacion> m_ListaLIFOSensaciones = new CLinkedList<TSensacion>();
    /// <summary>
    /// Registrations made by Globaliza, waiting for the reaction manager to decide;
    /// GetEventoReaccion consumes them and DesregistraGlobalizador discards them.
    /// </summary>
    private CLinkedList<CGestorReaccionAlemanes.TRegID> m_ListaRegID = new CLinkedList<CGestorReaccionAlemanes.TRegID>();
    private TSensacion m_temp_Sens  = new TSensacion();     // MIRA GetEventoReaccion
    /// <summary>
    /// Reused buffer holding the current sound while GetEventoInteres_Oido dispatches it; handlers
    /// copy from it, so it can be overwritten for the next sound.
    /// </summary>
    private TMiTSonLog MiSonLog_GetEventoInteres_Oido = new TMiTSonLog();
    private TBichoViendose m_TBV_temp = new TBichoViendose();
    private TDummyViendose m_TDV_temp = new TDummyViendose();
    /// <summary>
    /// Filled by the sound's source in Oigo_LadridoDeAlarma; a non-null sector means the source
    /// supplied a destination to use instead of the sound's position.
    /// </summary>
    private TDescriptorPosicion Oigo_LadridoDeAlarma_DescPosDestino = new TDescriptorPosicion();
    /// <summary>
    /// Target the easy-mode delay is tracking, and how many frames that delay has run
    /// (m_uTicksViendoLastTV).
    /// </summary>
    private CTargetVisto m_LastTV = new CTargetVisto();
    private uint m_uTicksViendoLastTV;
    private TDescriptorPosicion MiraSiHayPisadas_DP = new TDescriptorPosicion();

    /// <summary>
    /// Set by handlers of stressing events during a round and cleared when the next looking round
    /// starts; it keeps TestTargetVisto_Facil from delaying the sighting.
    /// </summary>
    private bool m_bNerviosismoCreado;

    //Modificadores
    private bool m_bHaceCasoAVista;
    private bool m_bHaceCasoAOido;
    private bool m_bMovible;

    //Parafernalia
    private bool m_bIgnorandoSonidos;
    /// <summary>
    /// Frames left on the ignore-sounds timer; -1 means not running.
    /// </summary>
    private int  m_iTimerIgnorandoSonidos;    
    private bool m_bIgnoraFlagACubierto;
    /// <summary>
    /// Explicit deferral set by AplazaEventos; DebeAplazarEventos also reports deferral while the
    /// bicho changes posture.
    /// </summary>
    private bool m_bDebeAplazarEventos;
    private bool m_bHaceCasoAMensajes;
    /// <summary>
    /// Sensations built from incoming messages and impacts, drained once per looking round by
    /// GetEventoInteres_Mensajes.
    /// </summary>
    private CDynamicSet<TSensacion> m_pCjtoEventosPorMensaje;
    /// <summary>
    /// Only one bicho can be ignored at a time; handlers compare against it before producing
    /// events.
    /// </summary>
    private CBicho m_pBichoAIgnorar;
    /// <summary>
    /// Set when Run puts a new sensation at the front; cleared when a caller reads it with marking
    /// on or when the front is removed.
    /// </summary>
    private bool m_bEventoEsperandoEnPila;
    /// <summary>
    /// Set when Run put a sensation at the front in this round; cleared at the start of the next
    /// looking round.
    /// </summary>
    private bool m_bEventoEnEsteFrame;
    /// <summary>
    /// Set by ProcesaEventosPendientes to expose a non-empty list again even though nothing new
    /// arrived.
    /// </summary>
    private bool m_bProcesaEventosPendientes;
    /// <summary>
    /// Laser colour saved by PonVistaAzul so QuitaVistaAzul and the blinking can restore it.
    /// </summary>
    private bool m_bVistaAzulActiva;
    private byte m_ucLastR;
    private byte m_ucLastG;
    private byte m_ucLastB;
    private uint m_uFlagsEstadoAleman;
    private TTipoReconoceDisfrazados m_TipoReconoceDisfrazados;

    /// <summary>
    /// m_bOk stays false until Init, so calling End on an uninitialised instance does nothing.
    /// </summary>
    public CASSentidos() {
        m_bOk = false;
    }

    public void Dispose() {
        End();
    }

    /// <summary>
    /// BorraVars nulls the sets, so they must be created after it, as here; Run calls Vacia on them
    /// and would fail on null ones.
    /// </summary>
    public void Init() {
        BorraVars();
        m_pCjtoTransfersVistos = new CDynamicSet<CBicho>();
        m_pCjtoPistasVistas = new CDynamicSet<CBicho>();
        m_pCjtoEsconditesVistos = new CDynamicSet<CBicho>();
        m_pCjtoCadaveresIgnorables = new CDynamicSet<CASSentidos.TCadaverIgnorable>();
        m_pCjtoEventosPorMensaje = new CDynamicSet<TSensacion>();
        m_ListaLIFOSensaciones.Init();
        m_ListaRegID.Init();
        m_Pisadas.Init();
        m_bOk = true;
    }

    /// <summary>
    /// Safe to call more than once: the m_bOk guard makes later calls no-ops.
    /// </summary>
    public void End() {
        if (m_bOk) {
            LiberaVars();
            m_Pisadas.End();
            m_bOk = false;
        }
    }

    /// <summary>
    /// Resets behaviour flags and nulls the sets; after this either Init or a Serialise read must
    /// supply the sets again. m_TipoReconoceDisfrazados is left unchanged.
    /// </summary>
    public void BorraVars() {
        m_bActivo = true;
        m_pBicho = null;
        m_Sensacion.BorraVars();
        m_SensacionReserva.BorraVars();
        // EV_NULO's priority is 0, so no event is filtered by priority after a reset.
        m_iPrioridadMinima = ms_TblEventos[(int)TEvento.EV_NULO].iPrioridad;
        m_bNerviosismoCreado = false;
        m_pCjtoCadaveresIgnorables = null;
        m_bHaceCasoAVista = true;
        m_bHaceCasoAOido = true;
        m_bHaceCasoAMensajes = true;
        m_bIgnorandoSonidos = false;
        m_iTimerIgnorandoSonidos = -1;
        m_pCjtoTransfersVistos = null;
        m_pCjtoPistasVistas = null;
        m_pCjtoEsconditesVistos = null;
        m_pCjtoCadaveresIgnorables = null;
        m_bIgnoraFlagACubierto = false;
        m_bDebeAplazarEventos = false;
        m_pCjtoEventosPorMensaje = null;
        m_pBichoAIgnorar = null;
        // Drops every remembered sensation; Init re-initialises the list afterwards.
        m_ListaLIFOSensaciones.End();
        m_bEventoEsperandoEnPila = false;
        m_bEventoEnEsteFrame = false;
        m_bProcesaEventosPendientes = false;
        m_bSeMiroAlgoLaVueltaAnterior = true;
        m_uTotalFramesNoHaceCaso = 0;
        m_ListaRegID.Init();

        // Re-enables every event but leaves the frame timers in m_TblModEventos untouched.
        for (int i = 0; i < (int)TEvento.EV_CANT_EVENTOS; i++)
            m_TblModEventos[i].bHaceCaso = true;
        m_bMovible = true;
        m_LastTV.Clear();
        m_uTicksViendoLastTV = 0;
        m_bVistaAzulActiva = false;
        m_ucLastR = 0;
        m_ucLastG = 0;
        m_ucLastB = 0;
        m_uFlagsEstadoAleman = 0;

    }

    /// <summary>
    /// Releases the sets and the list without touching flags; Init must run again before Run.
    /// </summary>
    public void LiberaVars() {
        m_pCjtoTransfersVistos = null;
        m_pCjtoPistasVistas = null;
        m_pCjtoEsconditesVistos = null;
        m_pCjtoCadaveresIgnorables = null;
        m_pCjtoEventosPorMensaje = null;
        m_ListaLIFOSensaciones.End();
    }

    /// <summary>
    /// m_pBicho is dereferenced without checks throughout, so Attach must come before Run or any
    /// query that reaches the bicho.
    /// </summary>
    public void Attach(CBicho pBicho) {
        m_pBicho = pBicho;
    }

    public void Detach() {
        m_pBicho = null;
    }

    /// <summary>
    /// One perception round: reset if the last round looked, tick timers, gather candidates into
    /// m_Sensacion, then globalise it or file it in the list.
    /// </summary>
    public void Run() {
        if (m_bSeMiroAlgoLaVueltaAnterior) {                    // OLLO HAY ERRORCILLOS
            // Per-round state is reset only once after each looking round; a round that does not
            // look leaves m_Sensacion and m_bEventoEnEsteFrame as the previous reset left them.
            m_bSeMiroAlgoLaVueltaAnterior = false;
            m_bEventoEnEsteFrame = false;
            m_bNerviosismoCreado = false;
            m_Sensacion.BorraVars();
            m_pCjtoTransfersVistos.Vacia();
            m_pCjtoPistasVistas.Vacia();
            m_pCjtoEsconditesVistos.Vacia();
        }
        
        // Timers run every Run, even when inactive or when nothing needs looking at.
        DecrementaTicksNoHaceCaso();

        // Cotilleo
        if (   (m_bActivo) 
            && (TestHaceFaltaQueMireAlgo())  
           ) {
            // Set before the checks below, so a dead or climbing bicho still counts as having
            // looked and gets reset next round.
            m_bSeMiroAlgoLaVueltaAnterior = true;

            // El alemanote que no es espía y está dejándose caer, de bueva gana no mira nada (ni puede)
            if (!m_pBicho.EstaMuertoOMuriendo()) {
                CBicho.TEstadoFisico EstFisico = m_pBicho.GetEstadoFisico();

                // No sensing while on a ladder (any of the three escala states).
                if (   (EstFisico != CBicho.TEstadoFisico.FST_ESCALANDO) 
                    && (EstFisico != CBicho.TEstadoFisico.FST_COGIENDO_ESCALA) 
                    && (EstFisico != CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA)) {
                   
                    // Candidate order matters: pisadas first, then GetEventoReaccion (which can
                    // overwrite unconditionally), then vista, oído and messages, each of which
                    // only replaces on higher priority or a won tie.
                    MiraSiHayPisadas(m_Sensacion);

                    // Consumes any answers for earlier globalised sounds and turns them into
                    // sensations.
                    GetEventoReaccion(m_Sensacion);

                    // Mira al entorno
                    if (m_bHaceCasoAVista)
                        GetEventoInteres_Vista(m_Sensacion);

                    // Escucha al entorno
                    if (m_bHaceCasoAOido)
                        GetEventoInteres_Oido(m_Sensacion);

                    // Tiene en cuenta los mensajes recibidos
                    if (m_bHaceCasoAMensajes)
                        GetEventoInteres_Mensajes(m_Sensacion);

                    // Must run after every gatherer: handlers set Evento but not TipoEvento, and
                    // the list comparisons below read TipoEvento.
                    LimpiaBasura(m_Sensacion);

                    // Easy-mode delay only applies when nothing stressing was perceived this
                    // round.
                    if (!m_bNerviosismoCreado) // Esto pa forzar
                        TestTargetVisto_Facil(m_Sensacion);
                }
            }

            // Short-circuit means Globaliza only sees non-null sensations; when it registers one
            // it clears m_Sensacion and nothing is filed this round.
            if (   (m_Sensacion.Evento != TEvento.EV_NULO) 
                && (false == Globaliza(m_Sensacion))
               ) {

                bool bPilaPopulada = false;
                // Placeholder while the list is empty; its EV_NULO with group 0 is neither equal
                // nor equivalent to a real sensation, so the else branch appends.
                TSensacion SensacionPila =  TSensacion.s_default;
                // May drop a stale bBorrardeCima entry from the front before the comparison, so
                // the newcomer compares with what is left.
                TestEventoEnCimaPila();
                if (m_ListaLIFOSensaciones.Cuenta() != 0) {
                    SensacionPila = m_ListaLIFOSensaciones.GetPrimero();
                    bPilaPopulada = true;
                }

                // Same event and same payload key (target, sound, pisada, position or time, by
                // TipoEvento).
                bool bSensacionIgual  = SonSensacionesIguales(m_Sensacion, SensacionPila);
                bool bEquivalentes    = SonEquivalentes(m_Sensacion, SensacionPila);

                if (bEquivalentes || bSensacionIgual) {
                    // Same-event sensations always return 1, so a repeat refreshes the front; an
                    // equivalent different event replaces it only with strictly higher priority or
                    // when the front allows lower priority.
                    if (CualEsMasBuena(m_Sensacion, SensacionPila) == 1) {
                        TSensacion pTempo = null;
                        m_ListaLIFOSensaciones.SacaPrimero(ref pTempo);
                        TSensacion pSensacion = new TSensacion();
                        pSensacion.CopyFrom(m_Sensacion);
                        m_ListaLIFOSensaciones.InsPrimero(pSensacion);
                        m_bEventoEsperandoEnPila = true;
                        m_bEventoEnEsteFrame = true;
                    }
                } else {
                    // Empty list: the newcomer becomes the single entry and is announced.
                    if (!bPilaPopulada) {
                        TSensacion pSensacion = new TSensacion();
                        pSensacion.CopyFrom(m_Sensacion);
                        m_ListaLIFOSensaciones.InsUltimo(pSensacion);
                        m_bEventoEsperandoEnPila = true;
                        m_bEventoEnEsteFrame = true;
                    } else {

                        // Walk from the front and insert before the first entry the newcomer
                        // beats; only an insertion at the very front raises the announcement
                        // flags.
                        bool bPrimeraVez = true;
                        bool bInsertado = false;
                        m_TSensacion_Iter.Set(m_ListaLIFOSensaciones, true);

                        while (!m_TSensacion_Iter.IsAtEnd && !bInsertado) {
                            TSensacion pSensaAct = (TSensacion)m_TSensacion_Iter;
                            // Example: list [EV_VEB_ALEMAN_DISP 1500, EV_OIR_SENUELO 100],
                            // newcomer EV_VEB_TIBURON 1825 (group 0, not equivalent): it beats the
                            // first entry, is inserted at the front and announced.
                            if (CualEsMasBuena(m_Sensacion, pSensaAct) == 1) {
                                if (bPrimeraVez) {
                                    m_bEventoEsperandoEnPila = true;
                                    m_bEventoEnEsteFrame = true;
                                }
                                TSensacion pSensacion = new TSensacion();
                                pSensacion.CopyFrom(m_Sensacion);
                                m_TSensacion_Iter.InsAntes(pSensacion);
                                bInsertado = true;
                                // If the beaten entry is equivalent (same group or same event), it
                                // is removed so the same thing is not listed twice.
                                if (SonEquivalentes(m_Sensacion, pSensaAct))
                                    m_TSensacion_Iter.BorraAct();
                            }
                            bPrimeraVez = false;

                            m_TSensacion_Iter++;
                        }
                        m_TSensacion_Iter.End();
                        // Beat nothing: appended at the back without announcement, e.g.
                        // EV_VEB_MISIONERO 75 behind entries of 1500 and 100.
                        if (!bInsertado) {
                            TSensacion pSensacion = new TSensacion();
                            pSensacion.CopyFrom(m_Sensacion);
                            m_ListaLIFOSensaciones.InsUltimo(pSensacion);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// True only when something new or pending is flagged and the list still holds an entry.
    /// </summary>
    public bool TestHayEventoInteres() {
        return (   (m_bEventoEnEsteFrame || m_bEventoEsperandoEnPila || m_bProcesaEventosPendientes) 
                && (m_ListaLIFOSensaciones.Cuenta() != 0));
    }
    /// <summary>
    /// Returns an independent copy of the front, or an empty sensation; marking as read clears the
    /// waiting and pending flags but not m_bEventoEnEsteFrame, so the event stays reportable until
    /// the next looking round.
    /// </summary>
    public TSensacion GetEventoInteres(bool _bMarcarComoLeido=true) {

        TSensacion Resultado = new TSensacion();

        if (m_bEventoEnEsteFrame || m_bEventoEsperandoEnPila || m_bProcesaEventosPendientes) {
            if (m_ListaLIFOSensaciones.Cuenta() != 0) {
                Resultado.CopyFrom(m_ListaLIFOSensaciones.GetPrimero());
                if (_bMarcarComoLeido) {
                    m_bEventoEsperandoEnPila = false;
                    m_bProcesaEventosPendientes = false;
                }
            }
        }

        return Resultado;
    }

    /// <summary>
    /// Same decision as GetEventoInteres but returns the list's own object (or the shared
    /// s_default), so changes to the result change the stored entry.
    /// </summary>
    public TSensacion GetEventoInteres_REFERENCE(bool _bMarcarComoLeido=true) {

        TSensacion Resultado = TSensacion.s_default;

        if (m_bEventoEnEsteFrame || m_bEventoEsperandoEnPila || m_bProcesaEventosPendientes) {
            if (m_ListaLIFOSensaciones.Cuenta() != 0) {
                Resultado = m_ListaLIFOSensaciones.GetPrimero();
                if (_bMarcarComoLeido) {
                    m_bEventoEsperandoEnPila = false;
                    m_bProcesaEventosPendientes = false;
                }
            }
        }

        return Resultado;
    }

    public bool TestNerviosismoCreado() {
        return m_bNerviosismoCreado;
    }
    
    /// <summary>
    /// Searches transfers seen in the last looking round; for TPB_PUERTA and TPB_VENTANA transfers
    /// it checks each one's visible list for the bicho and returns the first transfer that lists
    /// it. Other transfer kinds are skipped.
    /// </summary>
    public bool TestSeHaMetidoPorUnTransfer(CBicho pBichoBuscado, ref CBicho pBichoTransfer) {

        pBichoTransfer = null;

        CBicho[] pTransfers = m_pCjtoTransfersVistos.m_paElementos;
        int     iNumTransfers = m_pCjtoTransfersVistos.Cuenta();
        for (uint i = 0; (i < iNumTransfers) && (pBichoTransfer == null); i++) {
            CBicho pBichoTransferAct = pTransfers[i];
            if ((pBichoTransferAct != null) && (pBichoTransferAct.GetTipoBicho() == TipoBicho.TPB_PUERTA)) {
                TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoTransferAct.GetInfoEspecial();

                for (System.Collections.Generic.LinkedListNode<CBicho> pBichoAct = 
                    pInfoPuerta.GetListaVisibles().realList.First; 
                    ((pBichoAct != null) && (pBichoTransfer == null)); 
                    pBichoAct = pBichoAct.Next) {

                    if (pBichoAct.Value == pBichoBuscado)
                        pBichoTransfer = pBichoTransferAct;
                }
            } else if ((pBichoTransferAct != null) && (pBichoTransferAct.GetTipoBicho() == TipoBicho.TPB_VENTANA)) {
                TInfoVentana pInfoVentana = (TInfoVentana)pBichoTransferAct.GetInfoEspecial();

                for (System.Collections.Generic.LinkedListNode<CBicho> pBichoAct =
                    pInfoVentana.GetListaVisibles().realList.First;
                    ((pBichoAct != null) && (pBichoTransfer == null));
                    pBichoAct = pBichoAct.Next) {

                    if (pBichoAct.Value == pBichoBuscado)
                        pBichoTransfer = pBichoTransferAct;
                }
            }
        }

        return (pBichoTransfer != null);
    }

    /// <summary>
    /// Only searched while the current sensation ranks below EV_VEB_PISTA (1800); a higher-priority
    /// sensation makes it return false.
    /// </summary>
    public bool TestHaPasadoPorUnaPista(CBicho pBichoBuscado, int nTiempoSinVerAlBichoBuscado, ref CBicho pBichoPista) {

        pBichoPista = null;

        if (ms_TblEventos[(int)m_Sensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_PISTA].iPrioridad) {

            CBicho[] pPistas = m_pCjtoPistasVistas.m_paElementos;
            int     iNumPistas = m_pCjtoPistasVistas.Cuenta();
            for (uint i = 0; (i < iNumPistas) && (pBichoPista == null); i++) {
                CBicho pBichoPistaAct = pPistas[i];
                TPistaInfo pInfo = (TPistaInfo)pBichoPistaAct.GetInfoEspecial();
                TPistaInfo.TItemHistorial pItem = pInfo.GetInfoBicho(pBichoBuscado);
                // A pista counts only if it remembers the bicho, still has points for that history
                // ID and the record is younger than the given time; the first such pista wins.
                if (pItem != null) {
                    uint uNumID = pItem.GetIDList();
                    if (pInfo.GetNumPuntosPorID(uNumID) > 0) {
                        if (pItem.CuantoHaceQuePaso() < nTiempoSinVerAlBichoBuscado )
                            pBichoPista = pBichoPistaAct;
                    }
                }
            }
        }

        return (pBichoPista != null);
    }

    /// <summary>
    /// Same search as the transfer query, over TPB_ESCONDITE and TPB_ESCONDITEFOSA entries seen in
    /// the last looking round; the first escondite listing the bicho is returned.
    /// </summary>
    public bool TestSeHaMetidoPorUnEscondite(CBicho _pBichoBuscado, ref CBicho _pBichoEscondite) {

        _pBichoEscondite = null;

        CBicho[] pEscondites = m_pCjtoEsconditesVistos.m_paElementos;
        int     iNumEscondites = m_pCjtoEsconditesVistos.Cuenta();
        for (uint i = 0; (i < iNumEscondites) && (_pBichoEscondite == null); i++) {
            CBicho pBichoEsconditeAct = pEscondites[i];
            if (pBichoEsconditeAct != null) {
                switch (pBichoEsconditeAct.GetTipoBicho()) {
                    case TipoBicho.TPB_ESCONDITE:
                        TInfoEscondite pInfoEscondite = (TInfoEscondite)pBichoEsconditeAct.GetInfoEspecial();
                        for (System.Collections.Generic.LinkedListNode<TInfoEscondite.TItemHistorial> pBichoAct =
                            pInfoEscondite.GetBichosVisibles().realList.First;
                            ((pBichoAct != null) && (_pBichoEscondite == null));
                            pBichoAct = pBichoAct.Next) {

                            if (pBichoAct.Value.pBicho == _pBichoBuscado)
                                _pBichoEscondite = pBichoEsconditeAct;
                        }
                        break;
                    case TipoBicho.TPB_ESCONDITEFOSA:
                        TInfoEsconditeFosa pInfoEsconditeFosa = (TInfoEsconditeFosa)pBichoEsconditeAct.GetInfoEspecial();
                        for (System.Collections.Generic.LinkedListNode<TInfoEsconditeFosa.TItemHistorial> pBichoAct =
                            pInfoEsconditeFosa.GetBichosVisibles().realList.First;
                            ((pBichoAct != null) && (_pBichoEscondite == null));
                            pBichoAct = pBichoAct.Next) {

                            if (pBichoAct.Value.pBicho == _pBichoBuscado)
                                _pBichoEscondite = pBichoEsconditeAct;
                        }
                        break;
                }
            }
        }

        return (_pBichoEscondite != null);
    }

    /// <summary>
    /// Sets the threshold to that event's priority. Example: EV_OIR_DISPARO gives 1150, so
    /// EV_OIR_EXPLOSION (1125) is ignored while EV_VEB_ALEMAN_APUN (1201) still counts.
    /// </summary>
    public void SetPrioridadMinima(TEvento Evento) {
        m_iPrioridadMinima = ms_TblEventos[(int)Evento].iPrioridad;
    }

    /// <summary>
    /// Restores threshold 0 and re-enables all events; frame timers set by SetTiempoIgnorarEvento
    /// keep running.
    /// </summary>
    public void ResetPrioridades() {
        m_iPrioridadMinima = ms_TblEventos[(int)TEvento.EV_NULO].iPrioridad;

        for (int i = 0; i < (int)TEvento.EV_CANT_EVENTOS; i++)
            m_TblModEventos[i].bHaceCaso = true;
    }

    /// <summary>
    /// Records the cadáver as seen but not attended; the record is inserted without first looking
    /// for an existing one.
    /// </summary>
    public void SetCadaverVisto(CBicho pBichoCadaver) {
        TCadaverIgnorable pCad = new TCadaverIgnorable();
        pCad.bYaHaSidoAtendido = false;
        pCad.pBichoCadaver = pBichoCadaver;
        m_pCjtoCadaveresIgnorables.Inserta(pCad);
    }

    public bool TestCadaverVisto(CBicho pBichoCadaverCuestionado) {
        TCadaverIgnorable[] pIgno = m_pCjtoCadaveresIgnorables.m_paElementos;
        int iNumIgno = m_pCjtoCadaveresIgnorables.Cuenta();
        for (int i = 0; i < iNumIgno; i++)
            if (pIgno[i].pBichoCadaver == pBichoCadaverCuestionado)
                return true;
        return false;
    }

    /// <summary>
    /// Marks an existing record attended, or adds a new attended record, so a cadáver attended
    /// before being seen is ignored from then on.
    /// </summary>
    public void SetCadaverAtendido(CBicho pBichoCadaver) {
        bool bLoEncontramosYaQueAntesLoHabiamosVisto = false;
        TCadaverIgnorable[] pIgno = m_pCjtoCadaveresIgnorables.m_paElementos;
        int iNumIgno = m_pCjtoCadaveresIgnorables.Cuenta();
        for (int i = 0; (i < iNumIgno) && !bLoEncontramosYaQueAntesLoHabiamosVisto; i++) {
            TCadaverIgnorable pCad = pIgno[i];
            if (pCad.pBichoCadaver == pBichoCadaver) { // Lo habiamos visto antes
                pCad.bYaHaSidoAtendido = true;
                bLoEncontramosYaQueAntesLoHabiamosVisto = true;
            }
        }
        if (!bLoEncontramosYaQueAntesLoHabiamosVisto) {
            TCadaverIgnorable pCad = new TCadaverIgnorable();
            pCad.bYaHaSidoAtendido = true;
            pCad.pBichoCadaver = pBichoCadaver;
            m_pCjtoCadaveresIgnorables.Inserta(pCad);
        }
    }

    /// <summary>
    /// Returns attended; pbHaSidoVisto reports whether any record exists. Stops at the first record
    /// for that bicho.
    /// </summary>
    public bool TestCadaverAtendido(CBicho pBichoCadaver, ref bool pbHaSidoVisto) {
        bool bLoAtendimos = false;
        bool bLoVimos = false;
        TCadaverIgnorable[] pCadaveres = m_pCjtoCadaveresIgnorables.m_paElementos;
        int iNumCadaveres = m_pCjtoCadaveresIgnorables.Cuenta();
        for (int i = 0; (i < iNumCadaveres) && !bLoVimos; i++) {
            TCadaverIgnorable pCadaver = pCadaveres[i];
            if (pCadaver.pBichoCadaver == pBichoCadaver) {
                bLoVimos = true;
                if (pCadaver.bYaHaSidoAtendido)
                    bLoAtendimos = true;
            }
        }
        pbHaSidoVisto = bLoVimos;
        return bLoAtendimos;
    }

    /// <summary>
    /// Matches by sound identifier uFli and emitting bicho against the bicho's current heard list.
    /// </summary>
    public bool TestOigoSonidoAhora(TMiTSonLog SonLog) {
        CLinkedListPtr<TSonLog> ListaSonidosOidos = m_pBicho.GetOido().GetListaSonidosOidos();
        var pIter = ListaSonidosOidos.realList.First;
        bool bOido = false;

        while ((pIter != null) && !bOido) {
            TSonLog pSonLog = pIter.Value;
            bOido = (pSonLog.uFli == SonLog.uFli) && (pSonLog.pBicho == SonLog.pBicho);
            pIter = pIter.Next;
        }

        return bOido;
    }
    
    public void HaceCasoAEvento(TEvento Evento) {
        m_TblModEventos[(int)Evento].bHaceCaso = true;
    }

    public void NoHaceCasoAEvento(TEvento Evento) {
        m_TblModEventos[(int)Evento].bHaceCaso = false;
    }

    public bool TestHaceCasoAEsteEvento(TEvento Evento) {
        return m_TblModEventos[(int)Evento].bHaceCaso;
    }

    /// <summary>
    /// Sets the remaining ignore time for one event, replacing any earlier value.
    /// </summary>
    public void SetTiempoIgnorarEvento(TEvento _tEvento, uint _uTicks) {
        if (_tEvento < TEvento.EV_CANT_EVENTOS) {
            // Adds the difference to the running sum; when the new value is smaller, the
            // subtraction wraps in uint and the addition wraps back, e.g. sum 5 with old 5 and new
            // 3 gives 3.
            m_uTotalFramesNoHaceCaso += (_uTicks - m_TblModEventos[(int)_tEvento].uFramesNoHaceCaso);
            m_TblModEventos[(int)_tEvento].uFramesNoHaceCaso = _uTicks;
        }
    }

    /// <summary>
    /// Each Run, every running timer loses one frame and the sum loses the same amount, so the sum
    /// reaches 0 exactly when all timers do.
    /// </summary>
    public void DecrementaTicksNoHaceCaso() {
        if (m_uTotalFramesNoHaceCaso > 0) {
            uint uEventosDescartables = (uint)TEvento.EV_CANT_EVENTOS;
            for (uint u = 0; u < uEventosDescartables; u++) {
                if (m_TblModEventos[(int)u].uFramesNoHaceCaso != 0) {
                    m_TblModEventos[(int)u].uFramesNoHaceCaso--;
                    m_uTotalFramesNoHaceCaso--;
                }
            }
        }
    }

    /// <summary>
    /// The array must end with an EV_NULO entry; the loop stops only there, and without it indexing
    /// runs past the end.
    /// </summary>
    public void NoHaceCasoAArrayDeEventos(TEvento[] pArrayDeEventos) {
        for (int i = 0; pArrayDeEventos[i] != TEvento.EV_NULO; i++)
            m_TblModEventos[(int)pArrayDeEventos[i]].bHaceCaso = false;
    }

    public void HaceCasoAVista() {
        m_bHaceCasoAVista = true;
    }

    public void NoHaceCasoAVista() {
        m_bHaceCasoAVista = false;
    }

    public bool TestHaceCasoAVista() {
        return m_bHaceCasoAVista;
    }

    public void HaceCasoAOido() {
        m_bHaceCasoAOido = true;
    }
    
    public void NoHaceCasoAOido() {
        m_bHaceCasoAOido = false;
    }

    public bool TestHaceCasoAOido() {
        return m_bHaceCasoAOido;
    }

    /// <summary>
    /// Passing false clears the ignored bicho whatever argument is given.
    /// </summary>
    public void IgnoraBicho(CBicho pBichoAIgnorar, bool bIgnora) {
        if (bIgnora) {
            m_pBichoAIgnorar = pBichoAIgnorar;
        } else {
            m_pBichoAIgnorar = null;
        }
    }

    public void EstaSubiendoPorEscala() {
    }

    public void NoEstaSubiendoPorEscala() {
    }

    public void IgnoraFlagACubierto(bool bIgnora) {
        m_bIgnoraFlagACubierto = bIgnora;
    }

    /// <summary>
    /// Switching deferral off while it was on (including while the bicho changes posture) runs a
    /// perception round immediately.
    /// </summary>
    public void AplazaEventos(bool bAplaza) {
        bool bEstabaAplazando = DebeAplazarEventos();
        m_bDebeAplazarEventos = bAplaza;
        if (!bAplaza && bEstabaAplazando)
            Run();
    }

    /// <summary>
    /// Converts a message into a queued sensation; nothing is decided here,
    /// GetEventoInteres_Mensajes weighs the queue on the next looking round. objParam is cast to
    /// the type each message expects.
    /// </summary>
    public void RecibeMensaje(int iMensaje, object objParam) {
        MsgTypeContainer mc = objParam as MsgTypeContainer;
        TMensaje Msg = (TMensaje)iMensaje;
        switch (Msg) {
            case TMensaje.MSG_TE_ESTOY_DICIENDO_LA_POSICION_DE_UN_ALIADO: {
                    TMsgDelata Mens = (TMsgDelata)objParam;
                    TSensacion pSensacion = new TSensacion();
                    // pBicho keeps the informer so MachacaSensacion can notify it when this
                    // sensation is overwritten and LimpiaBasura keeps it.
                    pSensacion.Evento = TEvento.EV_VEB_CHIVATAZO;
                    pSensacion.TargetVisto.Asigna(Mens.BichoVistoADelatar);
                    pSensacion.pBicho = Mens.pBichoDelator;
                    pSensacion.TipoEvento = TTipoEvento.TEV_BICHO;
                    GuardaEventoDeMensaje(pSensacion);
                }
                break;
            case TMensaje.MSG_COLISION_DINAMICA: {
                    CBicho pBicho = (CBicho)objParam;
                    // Only an aliado bicho visible to the room, while the game is not in
                    // invisible-to-alemanes mode and not the ignored bicho, produces a collision
                    // event.
                    if (   (pBicho.GetTipoBando() == TipoBando.TBA_ALIADO) 
                        && (pBicho.GetFlagsVisibilidad().IsSet(VIS_HABITACION))
                        && !Globals.g_pJuego.IsInvisiblePorAlemanes()
                        && (pBicho != m_pBichoAIgnorar)
                       ) {
                        TSensacion pSensacion = new TSensacion();
                        pSensacion.Evento = TEvento.EV_COL_ALIADO;
                        pSensacion.TargetVisto.Asigna(pBicho);
                        pSensacion.TipoEvento = TTipoEvento.TEV_BICHO;
                        GuardaEventoDeMensaje(pSensacion);
                    }
                }
                break;
            case TMensaje.MSG_FRANCOTIRADOR_ACUDE_A_POS: {
                    // Only bichos flagged as francotirador react to this message; others drop it.
                    if (m_pBicho.GetFlags().IsSet(FLG_BICHO_ES_FRANCOTIRADOR)) {
                        TSensacion pSensacion = new TSensacion();
                        pSensacion.Evento = TEvento.EV_GOTO_POS;
                        pSensacion.DescPos.CopyFrom((TDescriptorPosicion)objParam);
                        pSensacion.TipoEvento = TTipoEvento.TEV_DESCPOS;
                        GuardaEventoDeMensaje(pSensacion);
                    }
                }
                break;
            case TMensaje.MSG_GRANADERO_ATACA_ENEMIGO_EN_VENTANA: {
                    // Granadero messages are accepted only when this bicho carries the granadero
                    // flag.
                    if (m_pBicho.GetFlags().IsSet(FLG_BICHO_ES_GRANADERO)) {
                        TSensacion pSensacion = new TSensacion();
                        pSensacion.Evento = TEvento.EV_GOTO_POS_VENTANA;
                        pSensacion.DescPos.CopyFrom((TDescriptorPosicion)objParam);
                        pSensacion.TipoEvento = TTipoEvento.TEV_DESCPOS;
                        GuardaEventoDeMensaje(pSensacion);
                    }
                }
                break;
            case TMensaje.MSG_GRANADERO_ATACA_GRUPO_ENEMIGO: {
                    if (m_pBicho.GetFlags().IsSet(FLG_BICHO_ES_GRANADERO)) {
                        TSensacion pSensacion = new TSensacion();
                        pSensacion.Evento = TEvento.EV_GOTO_POS_GRUPO;
                        pSensacion.DescPos.CopyFrom((TDescriptorPosicion)objParam);
                        pSensacion.TipoEvento = TTipoEvento.TEV_DESCPOS;
                        GuardaEventoDeMensaje(pSensacion);
                    }
                }
                break;
            case TMensaje.MSG_GRANADERO_ATACA_ENEMIGO_EN_INTERIOR: {
                    if (m_pBicho.GetFlags().IsSet(FLG_BICHO_ES_GRANADERO)) {
                        TSensacion pSensacion = new TSensacion();
                        pSensacion.Evento = TEvento.EV_ATACA_POS_DESDE_POS;
                        pSensacion.DDescPos.CopyFrom((TDobleDescPos)objParam);
                        pSensacion.TipoEvento = TTipoEvento.TEV_DDESCPOS;
                        GuardaEventoDeMensaje(pSensacion);
                    }
                }
                break;
            case TMensaje.MSG_TE_LLAMAN_POR_TELEFONO: {
                    // The target bicho goes into both TargetVisto and pBicho; LimpiaBasura keeps
                    // pBicho for EV_IR_TELEFONO.
                    TSensacion pSensacion = new TSensacion();
                    pSensacion.Evento = TEvento.EV_IR_TELEFONO;
                    pSensacion.TargetVisto.Asigna((CBicho)objParam);
                    pSensacion.pBicho = (CBicho)objParam;
                    pSensacion.TipoEvento = TTipoEvento.TEV_BICHO;
                    GuardaEventoDeMensaje(pSensacion);
                }
                break;
            case TMensaje.MSG_TOMA_UN_TRAGUITO: {
                    // EV_TOMA_UN_TRAGUITO and EV_FUMATE_UN_PITILLO share group 5, so the newer of
                    // the two replaces the other in the list.
                    TSensacion pSensacion = new TSensacion();
                    pSensacion.Evento = TEvento.EV_TOMA_UN_TRAGUITO;
                    pSensacion.TargetVisto.Asigna((CBicho)objParam);
                    pSensacion.pBicho = (CBicho)objParam;
                    pSensacion.TipoEvento = TTipoEvento.TEV_BICHO;
                    GuardaEventoDeMensaje(pSensacion);
                }
                break;
            case TMensaje.MSG_FUMATE_UN_PITILLO: {
                    TSensacion pSensacion = new TSensacion();
                    pSensacion.Evento = TEvento.EV_FUMATE_UN_PITILLO;
                    pSensacion.TargetVisto.Asigna((CBicho)objParam);
                    pSensacion.pBicho = (CBicho)objParam;
                    pSensacion.TipoEvento = TTipoEvento.TEV_BICHO;
                    GuardaEventoDeMensaje(pSensacion);
                }
                break;
            case TMensaje.MSG_TROPEZADO_CON_CABLE_GARFIO: {
                    // Uses the bicho's own position as the place to look.
                    TSensacion pSensacion = new TSensacion();
                    pSensacion.Evento = TEvento.EV_MIRA_EL_GARFIO;
                    pSensacion.TipoEvento = TTipoEvento.TEV_DESCPOS;
                    pSensacion.DescPos.CopyFrom(m_pBicho.GetpDescPos());
                    GuardaEventoDeMensaje(pSensacion);
                }
                break;
            case TMensaje.MSG_TE_DESLUMBRO: {
                    TSensacion pSensacion = new TSensacion();
                    pSensacion.Evento = TEvento.EV_SEMOS_DESLUMBRADOS;
                    pSensacion.TipoEvento = TTipoEvento.TEV_TIEMPO;
                    // mc comes from an as-cast, so this message needs a MsgTypeContainer
                    // parameter; iTiempo carries its integer.
                    pSensacion.iTiempo = mc.m_int;
                    GuardaEventoDeMensaje(pSensacion);

                }
                break;
            case TMensaje.MSG_DEJATE_CAER:
                break;
            case TMensaje.MSG_JAULA_ABRIR:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Removes the front entry and clears the waiting flag; the next entry, if any, becomes the
    /// front without being announced.
    /// </summary>
    public void BorraSensacionActual() {
        if (m_ListaLIFOSensaciones.Cuenta() > 0) {
            TSensacion pSensacion = null;
            m_ListaLIFOSensaciones.SacaPrimero(ref pSensacion);
            m_bEventoEsperandoEnPila = false;
        }
    }

    /// <summary>
    /// Re-exposes the current front to TestHayEventoInteres; does nothing when the list is empty.
    /// </summary>
    public void ProcesaEventosPendientes() {
        if (m_ListaLIFOSensaciones.Cuenta() > 0) {
            m_bProcesaEventosPendientes = true;
        }
    }

    /// <summary>
    /// Drains every pending registration, unregistering the still-valid ones, so no answer will
    /// reach GetEventoReaccion afterwards.
    /// </summary>
    public void DesregistraGlobalizador() {
        while (m_ListaRegID.Cuenta() != 0) {
            CGestorReaccionAlemanes.TRegID pReg = null;
            if (m_ListaRegID.SacaPrimero(ref pReg)) {
                if (pReg.TestEsValido()) {
                    Globals.g_pMundo.GetGestorReaccionAlemanes().DesRegistra(pReg);
                    pReg.Invalida();
                }
            }
        }
    }

    public void SetMovible(bool _bMovible) {
        m_bMovible = _bMovible;
    }

    public bool TestPerteneceAUnGrupoDeEnemigos(CBicho _pBicho) {
        bool bPerteneceAUnGrupoDeEnemigos = false;

        if (_pBicho != null)
            bPerteneceAUnGrupoDeEnemigos = _pBicho.FormoParteDeUnGrupoDeEnemigos();

        return bPerteneceAUnGrupoDeEnemigos;
    }

    /// <summary>
    /// Queues a VEB_ or VED_ALIADO sensation for the hit's originator when it is chusma or carries
    /// the room or full-area visibility flag.
    /// </summary>
    public void RecibidoImpactoDe(CTargetVisto _Originador) {
        if (_Originador.Asignado()) {
            CBicho pBicho = _Originador.GetBichoAunqueSeaDummy();
            if (pBicho != null) {
                if (   (pBicho.GetTipoBicho() == TipoBicho.TPB_CHUSMA) 
                    || pBicho.GetFlagsVisibilidad().IsSet(VIS_HABITACION)
                    || pBicho.GetFlagsVisibilidad().IsSet(VIS_AREACOMPLETA)) {
                    TSensacion pSensacion = new TSensacion();
                    pSensacion.Evento = (_Originador.EsBicho()) ? TEvento.EV_VEB_ALIADO : TEvento.EV_VED_ALIADO;
                    pSensacion.TargetVisto.Asigna(_Originador);
                    pSensacion.TipoEvento = (_Originador.EsBicho()) ? TTipoEvento.TEV_BICHO : TTipoEvento.TEV_DUMMY;
                    GuardaEventoDeMensaje(pSensacion);
                }
            }
        }
    }

    /// <summary>
    /// Guarded so a second call does not overwrite the saved colour with the blue one.
    /// </summary>
    public void PonVistaAzul() {
        if (!m_bVistaAzulActiva) {
            m_pBicho.GetVista().GetRGBTrazaLaser(ref m_ucLastR, ref m_ucLastG, ref m_ucLastB);
            m_pBicho.GetVista().SetRGBTrazaLaser(R_FACIL, G_FACIL, B_FACIL);
            m_pBicho.GetVista().PermiteAlargarVista(false);
            m_bVistaAzulActiva = true;
        }
    }
    /// <summary>
    /// Restores the colour saved by PonVistaAzul and allows the vista to lengthen again.
    /// </summary>
    public void QuitaVistaAzul() {
        if (m_bVistaAzulActiva) {
            m_pBicho.GetVista().SetRGBTrazaLaser(m_ucLastR, m_ucLastG, m_ucLastB);
            m_pBicho.GetVista().PermiteAlargarVista(true);
            m_bVistaAzulActiva = false;
        }
    }
    public bool TestVistaFacilActiva() {
        return m_bVistaAzulActiva;
    }

    public void SetNervioso(bool _bNervioso) {
        if (_bNervioso)
            m_uFlagsEstadoAleman |= (uint)TEstAleman.FALE_NERVIOSO;
        else
            m_uFlagsEstadoAleman &= ~(uint)TEstAleman.FALE_NERVIOSO;
    }

    public void SetDisparando(bool _bApuntando) {
        if (_bApuntando)
            m_uFlagsEstadoAleman |= (uint)TEstAleman.FALE_DISPARANDO;
        else
            m_uFlagsEstadoAleman &= ~(uint)TEstAleman.FALE_DISPARANDO;
    }

    public void SetEnInvasion(bool _bEnInvasion) {
        if (_bEnInvasion)
            m_uFlagsEstadoAleman |= (uint)TEstAleman.FALE_EN_INVASION;
        else
            m_uFlagsEstadoAleman &= ~(uint)TEstAleman.FALE_EN_INVASION;
    }

    public void SetActivo() {
        m_bActivo = true;
    }

    public void SetDesactivo() {
        m_bActivo = false;
    }

    public bool TestActivo() {
        return m_bActivo;
    }
    /// <summary>
    /// Forgets all remembered sensations but keeps cadáver records, seen sets and pending
    /// registrations.
    /// </summary>
    public void BorraMemoria() {
        m_ListaLIFOSensaciones.End();
        m_bEventoEsperandoEnPila = false;
        m_bProcesaEventosPendientes = false;
    }
    /// <summary>
    /// Leaving the all-distances mode turns the vista's VeoDisfrazados off before the new value is
    /// stored; entering it turns it on, so setting that mode twice turns it off and back on.
    /// </summary>
    public void SetTipoReconoce(TTipoReconoceDisfrazados TipoReconoceDisfrazados) {
        if (m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_TODOS_A_TODAS_LAS_DISTANCIAS)
            m_pBicho.GetVista().DesactivaVeoDisfrazados();

        m_TipoReconoceDisfrazados = TipoReconoceDisfrazados;

        if (m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_TODOS_A_TODAS_LAS_DISTANCIAS)
            m_pBicho.GetVista().ActivaVeoDisfrazados();
    }

    public TTipoReconoceDisfrazados GetTipoReconoce() {
        return m_TipoReconoceDisfrazados;
    }

    /// <summary>
    /// On read, BorraVars runs first so anything not stored starts from defaults; the write and
    /// read paths must keep this exact field order.
    /// </summary>
    public int Serialise(ISavRW _pRW) {
        int r =0;
        if (_pRW.IsReading()) {
            BorraVars();
        }

        // When m_bOk is false nothing else is stored, matching an instance on which Init never
        // ran.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk) {

            m_bActivo = _pRW.savType(m_bActivo);
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_Sensacion.Serialise(_pRW);
            m_SensacionReserva.Serialise(_pRW);

            // Stores exactly EV_CANT_EVENTOS entries of m_TblModEventos.
            for (int i = 0; i < (int)TEvento.EV_CANT_EVENTOS; i++)
                m_TblModEventos[i].Serialise(_pRW);

            m_pCjtoTransfersVistos = _pRW.savPtrSet(m_pCjtoTransfersVistos);
            m_pCjtoPistasVistas = _pRW.savPtrSet(m_pCjtoPistasVistas);
            m_pCjtoEsconditesVistos = _pRW.savPtrSet(m_pCjtoEsconditesVistos);
            m_pCjtoCadaveresIgnorables = _pRW.savSerialiseSet<TCadaverIgnorable>(m_pCjtoCadaveresIgnorables);
            _pRW.SavSerialiseList<TSensacion>(m_ListaLIFOSensaciones);
            m_iPrioridadMinima = _pRW.savType(m_iPrioridadMinima);
            m_bNerviosismoCreado = _pRW.savType(m_bNerviosismoCreado);
            m_bHaceCasoAVista = _pRW.savType(m_bHaceCasoAVista);
            m_bHaceCasoAOido = _pRW.savType(m_bHaceCasoAOido);
            m_bIgnorandoSonidos = _pRW.savType(m_bIgnorandoSonidos);
            m_iTimerIgnorandoSonidos = _pRW.savType(m_iTimerIgnorandoSonidos);
            m_bDebeAplazarEventos = _pRW.savType(m_bDebeAplazarEventos);
            m_bEventoEsperandoEnPila = _pRW.savType(m_bEventoEsperandoEnPila);
            m_bEventoEnEsteFrame = _pRW.savType(m_bEventoEnEsteFrame);
            m_bProcesaEventosPendientes = _pRW.savType(m_bProcesaEventosPendientes);
            m_bIgnoraFlagACubierto = _pRW.savType(m_bIgnoraFlagACubierto);
            m_bHaceCasoAMensajes = _pRW.savType(m_bHaceCasoAMensajes);
            m_bMovible = _pRW.savType(m_bMovible);
            m_pCjtoEventosPorMensaje = _pRW.savSerialiseSet<TSensacion>(m_pCjtoEventosPorMensaje);
            m_pBichoAIgnorar = _pRW.savPtr(m_pBichoAIgnorar);
            _pRW.SavSerialiseList<CGestorReaccionAlemanes.TRegID>(m_ListaRegID);
            m_bVistaAzulActiva = _pRW.savType(m_bVistaAzulActiva);
            m_ucLastR = _pRW.savType(m_ucLastR);
            m_ucLastG = _pRW.savType(m_ucLastG);
            m_ucLastB = _pRW.savType(m_ucLastB);
            m_uFlagsEstadoAleman = _pRW.savType(m_uFlagsEstadoAleman);
            m_Pisadas.Serialise(_pRW);
            m_TipoReconoceDisfrazados = (TTipoReconoceDisfrazados)_pRW.savType((byte)m_TipoReconoceDisfrazados);
            m_LastTV.Serialise(_pRW);
            m_uTicksViendoLastTV = _pRW.savType(m_uTicksViendoLastTV);
            m_bSeMiroAlgoLaVueltaAnterior = _pRW.savType(m_bSeMiroAlgoLaVueltaAnterior);
            m_uTotalFramesNoHaceCaso = _pRW.savType(m_uTotalFramesNoHaceCaso);

        }
        return r;
    }
    /// <summary>
    /// Turns each registration answered by the reaction manager into a sensation; every
    /// registration is unregistered and invalidated once examined.
    /// </summary>
    public void GetEventoReaccion(TSensacion _pSensacion) {
        bool bPrimero = true;

        while (m_ListaRegID.Cuenta() != 0) {
            // m_temp_Sens is cleared per registration, so an ignored or unevaluated answer leaves
            // it EV_NULO and nothing is copied.
            m_temp_Sens.BorraVars();
            CGestorReaccionAlemanes.TRegID pReg = null;
            if (m_ListaRegID.SacaPrimero(ref pReg)) {
                if (pReg.TestEsValido()) {
                    TDescriptorEvento DE = new TDescriptorEvento();
                    // DimeAccion decides whether this bicho should attend the shared event; DE
                    // receives the event description.
                    switch (Globals.g_pMundo.GetGestorReaccionAlemanes().DimeAccion(pReg, m_pBicho, DE)) {
                        case EAccionEv.AEV_ATENDER:
                            switch (DE.m_TipoEv) {
                                case TDescriptorEvento.ETipoEv.DE_NULO:
                                    // No action needed.
                                    break;
                                case TDescriptorEvento.ETipoEv.DE_OIR_GOLPE_PARED:
                                    // Marked globalised so Globaliza does not register it again
                                    // when Run files it.
                                    m_temp_Sens.SetGlobalizada();
                                    m_temp_Sens.Evento = TEvento.EV_OIR_GOLPE_EN_PARED;
                                    m_temp_Sens.DescPos = DE.m_DescPos;
                                    m_temp_Sens.pBicho = DE.m_pBicho;
                                    m_temp_Sens.SonLog = DE.m_SonLog;
                                    m_temp_Sens.TipoEvento = TTipoEvento.TEV_SONIDO;
                                    break;
                                case TDescriptorEvento.ETipoEv.DE_OIR_DISPARO:
                                    m_temp_Sens.SetGlobalizada();
                                    m_temp_Sens.Evento = TEvento.EV_OIR_DISPARO;
                                    m_temp_Sens.DescPos = DE.m_DescPos;
                                    m_temp_Sens.pBicho = DE.m_pBicho;
                                    m_temp_Sens.SonLog = DE.m_SonLog;
                                    m_temp_Sens.TipoEvento = TTipoEvento.TEV_SONIDO;
                                    break;
                            }
                            break;


                        case EAccionEv.AEV_SIN_EVALUAR:
                            // No action needed.
                            break;
                        case EAccionEv.AEV_IGNORAR:
                            // No action needed.
                            break;
                    }
                    Globals.g_pMundo.GetGestorReaccionAlemanes().DesRegistra(pReg);
                    pReg.Invalida();
                }
            }
            // bPrimero is never cleared, so any non-null result overwrites _pSensacion; with
            // several answers the last non-null one remains.
            if (bPrimero || (CualEsMasBuena(m_temp_Sens, _pSensacion) == 1)) {
                if (m_temp_Sens.Evento != TEvento.EV_NULO)
                    _pSensacion.CopyFrom(m_temp_Sens);
            }
        }
    }

    /// <summary>
    /// Own vista first, then its dummy's vista, then what an associated foco lights up; all compete
    /// for the same sensation.
    /// </summary>
    public void GetEventoInteres_Vista(TSensacion pSensacion) {
        GetEventoInteres_Vista_Bichos(pSensacion);
        GetEventoInteres_Vista_Dummys(pSensacion);

        GetEventoInteres_Focos_Bichos(pSensacion);
        GetEventoInteres_Focos_Dummys(pSensacion);
    }

    /// <summary>
    /// Dispatches every heard sound to the handler for its logical type; types without a handler
    /// are skipped.
    /// </summary>
    public void GetEventoInteres_Oido(TSensacion pSensacion) {
        CLinkedListPtr<TSonLog> ListaSonidosOidos = m_pBicho.GetOido().GetListaSonidosOidos();
        var pIter = ListaSonidosOidos.realList.First;
        for (; (pIter != null); pIter = pIter.Next) {
            TSonLog pSonLog = pIter.Value;
            // Sounds the bicho makes itself are never considered.
            if (pSonLog.pBicho == m_pBicho)
                continue;
            MiSonLog_GetEventoInteres_Oido.Set(pSonLog);
            switch ((TipoSonidoLogico)MiSonLog_GetEventoInteres_Oido.uTipoSonido) {
                case TipoSonidoLogico.TSL_NINGUNO: break;
                case TipoSonidoLogico.TSL_DISPARO_PERSONA: Oigo_Disparo(MiSonLog_GetEventoInteres_Oido, pSensacion); break;
                case TipoSonidoLogico.TSL_MOVIMIENTO_PERSONA: Oigo_MovimientoPersona(MiSonLog_GetEventoInteres_Oido, pSensacion); break;
                case TipoSonidoLogico.TSL_GOLPE_PARED: Oigo_GolpeEnPared(MiSonLog_GetEventoInteres_Oido, pSensacion); break;
                case TipoSonidoLogico.TSL_CAER_CUERPO: Oigo_CaerCuerpo(MiSonLog_GetEventoInteres_Oido, pSensacion); break;
                case TipoSonidoLogico.TSL_VOZ_ALARMA: Oigo_VozDeAlarma(MiSonLog_GetEventoInteres_Oido, pSensacion); break;
                case TipoSonidoLogico.TSL_LADRIDO_ALARMA:
                    Oigo_LadridoDeAlarma(MiSonLog_GetEventoInteres_Oido, pSensacion);
                    break;
                case TipoSonidoLogico.TSL_SENUELO:
                    Oigo_Senuelo(MiSonLog_GetEventoInteres_Oido, pSensacion);
                    break;
                case TipoSonidoLogico.TSL_VER_MUERTO:
                    Oigo_VozDeVerMuerto(MiSonLog_GetEventoInteres_Oido, pSensacion);
                    break;
                case TipoSonidoLogico.TSL_EXPLOSION:
                    Oigo_Explosion(MiSonLog_GetEventoInteres_Oido, pSensacion);
                    break;
                case TipoSonidoLogico.TSL_MOVIMIENTO_PERRO:
                    Oigo_MovimientoPerrito(MiSonLog_GetEventoInteres_Oido, pSensacion);
                    break;
            }
        }
    }

    /// <summary>
    /// A queued message wins only with strictly higher priority than the current sensation (a
    /// same-event message does not replace it); the loser, old or new, goes through
    /// MachacaSensacion. The queue is emptied afterwards either way.
    /// </summary>
    public void GetEventoInteres_Mensajes(TSensacion pSensacion) {
        TSensacion[] pEventos = m_pCjtoEventosPorMensaje.m_paElementos;
        int     iNumEventos = m_pCjtoEventosPorMensaje.Cuenta();
        for (int i = 0; i < iNumEventos; i++) {
            TSensacion pEvento = pEventos[i];
            if (TestHaceCasoAEvento(pEvento.Evento) && (CualEsMasBuena(pSensacion, pEvento) == 2)) {
                MachacaSensacion(pSensacion);
                pSensacion.CopyFrom(pEvento);
            } else
                MachacaSensacion(pEvento);
        }
        m_pCjtoEventosPorMensaje.Vacia();
    }

    /// <summary>
    /// Walks the vista's set by index, skipping empty slots.
    /// </summary>
    public void GetEventoInteres_Vista_Bichos(TSensacion pSensacion) {
        CDynamicSet<TBichoViendose> ConjBicViendose = m_pBicho.GetVista().GetConjuntoBichosViendose();
        for (uint i = 0; i < ConjBicViendose.Cuenta(); i++) {
            TBichoViendose pBV = ConjBicViendose.GetpElem((int)i);
            if (pBV != null && pBV.pBicho != null) {
                // Copies into the reused m_TBV_temp so handlers read a stable record.
                m_TBV_temp.CopyFrom(pBV);
                RellenaSensacionVistaBicho(pSensacion, m_TBV_temp);
            }
        }
    }

    /// <summary>
    /// Chooses one handler per seen bicho by testing visibility bits in a fixed order; the first
    /// set bit wins, e.g. a bicho with both VIS_HABITACION_QUIETO and VIS_HABITACION is treated as
    /// detenido.
    /// </summary>
    public void RellenaSensacionVistaBicho(TSensacion _pSensacion, TBichoViendose _TBV) {
        if (_pSensacion != null) {
            CBicho pBicho = _TBV.pBicho;
            CBitArray pFlags = pBicho.GetFlagsVisibilidad();

            // The ignored bicho produces nothing at all by sight.
            if (pBicho != m_pBichoAIgnorar) {
                if (pFlags.IsSet(VIS_HABITACION_QUIETO))
                // Un enemigo parado (no chequeo detenido porque el vestido tambien puede apuntar)
                    Veo_BichoAliadoDetenido(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_HABITACION))
                // Un compañero de habitación (chusma o no)
                    Veo_BichoAliado(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_AREACOMPLETA))
                // Un espía vestido
                    Veo_BichoEspia(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_CHICA))
                // Chicas disfrazadas
                    Veo_BichoChica(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_VENTANA_INTERESANTE))
                // Ventana interesante
                    Veo_VentanaInteresante(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_CADAVER_ANTIGUO))
                // Cadáver antiguo
                    Veo_BichoCadaverAntiguo(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_CADAVER_RECIENTE))
                // Cadáver reciente
                    Veo_BichoCadaverReciente(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_ALEMAN))
                // Un alemán
                    Veo_BichoAleman(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_TRANSFER))
                // Un bicho que es como un transfer
                    Veo_BichoTransfer(_TBV);

                else if (pFlags.IsSet(VIS_CHUSMA))
                // Una chusma enemiga
                    Veo_BichoAliadoChusma(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_HAB_ALIADO))
                // Un hab que es como aliado
                    Veo_BichoHabAliado(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_MORSA_AGRESIVA))
                // Una morsa agresiva
                    Veo_BichoMorsaAgresiva(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_HAB_ALIADO_VACIO))
                // Un hab aliado vacío
                    Veo_BichoHabAliadoVacio(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_PISADA))
                // Huellas
                    Veo_BichoPisada(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_NINO))
                // Niños
                    Veo_BichoNino(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_MISIONERO))
                // Misionero
                    Veo_BichoMisionero(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_PISTA))
                // Un bicho de iniciativa propia útil como pista (estate quieto, estoy aquí)
                    Veo_BichoPista(_TBV);

                else if (pFlags.IsSet(VIS_ATONTADO))
                // Atontado
                    Veo_BichoAtontado(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_ATADO_Y_AMORDAZADO))
                // Atado y amordazado
                    Veo_BichoAtontado(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_ABATIDO))
                // Abatido
                    Veo_BichoAtontado(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_TIBURON))
                // Tiburón
                    Veo_BichoTiburon(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_BOTELLA))
                // Botella
                    Veo_BichoBotella(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_TABACO))
                // Pitillo
                    Veo_BichoTabaco(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_TIO_EN_PELOTAS))
                // Tío en cueros
                    Veo_BichoTioEnPelotas(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_ESCONDITE))
                // Escondite
                    Veo_BichoEscondite(_TBV);

                else if (pFlags.IsSet(VIS_MOLOTOV))
                // Molotov
                    Veo_BichoMolotov(_TBV, _pSensacion);

                else if (pFlags.IsSet(VIS_TRAMPA_FOSO))
                // Trampa del foso
                    Veo_BichoTrampaFoso(_TBV, _pSensacion);

            }
        }
    }

    /// <summary>
    /// Only runs when the bicho has a dummy; it feeds the dummy's view into the same sensation.
    /// </summary>
    public void GetEventoInteres_Vista_Dummys(TSensacion pSensacion) {
        if (m_pBicho.GetDummy() != null) {
            CDynamicSet<TDummyViendose> ConjDumViendose = m_pBicho.GetDummy().GetVista().GetConjuntoDummysViendose();
            for (uint i = 0; i < ConjDumViendose.Cuenta(); i++) {
                TDummyViendose pDV = ConjDumViendose.GetpElem((int)i);
                if (pDV != null && pDV.pDummy != null) {
                    TDummyViendose TPropioDummy = pDV;
                    RellenaSensacion_Vista_Dummy(pSensacion, TPropioDummy);
                }
            }
        }
    }

    /// <summary>
    /// Same first-match rule as the bicho version, over the five flags relevant to dummies.
    /// </summary>
    public void RellenaSensacion_Vista_Dummy(TSensacion _pSensacion, TDummyViendose _TDV) {
        if (_pSensacion != null) {
            CDummy pDummy = _TDV.pDummy;
            if (pDummy != null) {
                CBitArray pFlags = pDummy.GetFlagsVisibilidad();

                if (pFlags.IsSet(VIS_HABITACION))
                // Un compañero de habitación (chusma o no)
                    Veo_DummyAliado(_TDV, _pSensacion);

                else if (pFlags.IsSet(VIS_AREACOMPLETA))
                // Un espía vestido
                    Veo_DummyEspia(_TDV, _pSensacion);

                else if (pFlags.IsSet(VIS_CHICA))
                // Chicas disfrazadas
                    Veo_DummyChica(_TDV, _pSensacion);

                else if (pFlags.IsSet(VIS_ALEMAN))
                // Un alemán
                    Veo_DummyAleman(_TDV, _pSensacion);

                else if (pFlags.IsSet(VIS_CHUSMA))
                // Una chusma enemiga
                    Veo_DummyAliadoChusma(_TDV, _pSensacion);
            }
        }
    }

    /// <summary>
    /// For foco bichos, every illuminated bicho is treated as seen by the bicho.
    /// </summary>
    public void GetEventoInteres_Focos_Bichos(TSensacion _pSensacion) {
        if (   (m_pBicho.GetFlags().IsSet(FLG_BICHO_ES_FOCO)) 
            && (m_pBicho.GetFocoAsociado() != null)) {
            var ListaBichosIluminados = m_pBicho.GetFocoAsociado().GetListaBichosIluminados();
            var pIter = ListaBichosIluminados.realList.First;
            for (; (pIter != null); pIter = pIter.Next) {
                CBicho pBicho = pIter.Value;
                if (pBicho != null) {
                    m_TBV_temp.pBicho = pBicho;
                    m_TBV_temp.DescPos.CopyFrom(pBicho.GetpDescPos());
                    // Long range, so handlers that require bRangoCorto (disguise checks for
                    // chicas, dummies and part of the espía rule) do not fire for lit targets.
                    m_TBV_temp.bRangoCorto = false;
                    RellenaSensacionVistaBicho(_pSensacion, m_TBV_temp);
                }
            }
        }
    }

    /// <summary>
    /// Dummy counterpart of the foco pass, using the reused m_TDV_temp.
    /// </summary>
    public void GetEventoInteres_Focos_Dummys(TSensacion _pSensacion) {
        if (   (m_pBicho.GetFlags().IsSet(FLG_BICHO_ES_FOCO)) 
            && (m_pBicho.GetFocoAsociado() != null)) {
            var ListaDummysIluminados = m_pBicho.GetFocoAsociado().GetListaDummysIluminados();
            var pIter = ListaDummysIluminados.realList.First;
            for (; (pIter != null); pIter = pIter.Next) {
                CDummy pDummy = pIter.Value;
                if (pDummy != null) {
                    m_TDV_temp.pDummy = pDummy;
                    m_TDV_temp.DescPos.CopyFrom(pDummy.GetDescPos());
                    m_TDV_temp.bRangoCorto = false;
                    RellenaSensacion_Vista_Dummy(_pSensacion, m_TDV_temp);
                }
            }
        }
    }


    //*************SAVS
    public void Veo_BichoAliado(TBichoViendose _TBV, TSensacion pSensacion) {
        // The room-companion check below runs before the event filter, so the message is sent even
        // when EV_VEB_ALIADO is ignored.
        CBicho pBichoViendose = _TBV.pBicho;

        if (pBichoViendose.GetFlagsVisibilidad().IsSet(VIS_COMP_HABITACION)) {
            pBichoViendose.RecibeMensaje((int)TMensaje.MSG_ESPIA_TE_RECONOZCO_POR_MK5, m_pBicho);
        }

        if (TestHaceCasoAEvento(TEvento.EV_VEB_ALIADO)) {
            // Seeing a self-driven target that the easy-mode delay is already tracking, with the
            // vista azul off, counts as stressing.
            if (pBichoViendose.CompruebaTienesIniciativaPropia())
                if (!m_bVistaAzulActiva && m_LastTV.Asignado() && (m_LastTV.GetBichoAunqueSeaDummy() == pBichoViendose))
                    m_bNerviosismoCreado = true;

            // Ese tío basta con que genere la sensación de aliado
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_ALIADO].iPrioridad) {
                // Targets without a sector are skipped, since distance code later reads the
                // target's sector.
                if (pBichoViendose.GetSector() != null) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_ALIADO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                    pSensacion.FlagsTarget.Establecer(pBichoViendose.GetFlagsTarget().GetVal());

                    // Dist2Bichos is squared, so 62500 means farther than 250 units; a distant
                    // member of an enemy group becomes EV_VEB_GRUPO_ALIADO (2030).
                    if (m_pBicho.GetFlags().IsSet(FLG_BICHO_ES_GRANADERO) 
                        && TestPerteneceAUnGrupoDeEnemigos(pBichoViendose) 
                        && (Misc.Dist2Bichos(m_pBicho, pBichoViendose) > 62500))
                        pSensacion.Evento = TEvento.EV_VEB_GRUPO_ALIADO;
                }
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_ALIADO].iPrioridad) {

                bool bCoger = false;

                // Tie on priority: a higher FlagsTarget value wins, and on equal values the closer
                // target by squared distance wins.
                if (pBichoViendose.GetFlagsTarget().GetVal() > pSensacion.FlagsTarget.GetVal()) {
                    bCoger = true;
                } else {
                    if (pBichoViendose.GetFlagsTarget().GetVal() == pSensacion.FlagsTarget.GetVal()) {
                        if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion))
                            bCoger = true;
                    }
                }
                if (bCoger) {
                    if (pBichoViendose.GetSector() != null) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VEB_ALIADO;
                        pSensacion.TargetVisto.Asigna(_TBV);
                        pSensacion.FlagsTarget.Establecer(pBichoViendose.GetFlagsTarget().GetVal());

                        if (m_pBicho.GetFlags().IsSet(FLG_BICHO_ES_GRANADERO) 
                            && TestPerteneceAUnGrupoDeEnemigos(pBichoViendose) 
                            && (Misc.Dist2Bichos(m_pBicho, pBichoViendose) > 62500))
                        {
                            pSensacion.Evento = TEvento.EV_VEB_GRUPO_ALIADO;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dummy sighting of a companion; covered targets are skipped when EstaACubiertoYHaceCaso
    /// applies, and ties go to the closer dummy.
    /// </summary>
    public void Veo_DummyAliado(TDummyViendose _TDV, TSensacion pSensacion) {
        CDummy pDummyViendose = _TDV.pDummy;

        if (TestHaceCasoAEvento(TEvento.EV_VED_ALIADO) && !EstaACubiertoYHaceCaso(pDummyViendose.GetBicho())) {
            if (pDummyViendose.GetBicho().CompruebaTienesIniciativaPropia())
                if (!m_bVistaAzulActiva && m_LastTV.Asignado() && (m_LastTV.GetBichoAunqueSeaDummy() == pDummyViendose.GetBicho()))
                    m_bNerviosismoCreado = true;

            // Ese tío basta con que genere la sensación de aliado
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VED_ALIADO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VED_ALIADO;
                pSensacion.TargetVisto.Asigna(_TDV);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VED_ALIADO].iPrioridad) {
                if (GetDist2ADummy(pDummyViendose) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VED_ALIADO;
                    pSensacion.TargetVisto.Asigna(_TDV);
                }
            }
        }
    }

    /// <summary>
    /// Recognised at short range under the espía/Natacha mode, or at any range under the
    /// all-distances mode; value 0 never recognises.
    /// </summary>
    public void Veo_BichoEspia(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if ((_TBV.bRangoCorto && m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_ESPIA_Y_NATACHA_A_CORTA) || (m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_TODOS_A_TODAS_LAS_DISTANCIAS)) {
            // Ese tío basta con que genere la sensación de aliado
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_ALIADO].iPrioridad) {
                if (pBichoViendose.GetSector() != null) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_ALIADO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                    pSensacion.FlagsTarget.Establecer(pBichoViendose.GetFlagsTarget().GetVal());
                }
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_ALIADO].iPrioridad) {
                bool bCoger = false;

                if (pBichoViendose.GetFlagsTarget().GetVal() > pSensacion.FlagsTarget.GetVal()) {
                    bCoger = true;
                } else {
                    if (pBichoViendose.GetFlagsTarget().GetVal() == pSensacion.FlagsTarget.GetVal()) {
                        if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion))
                            bCoger = true;
                    }
                }
                if (bCoger) {
                    if (pBichoViendose.GetSector() != null) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VEB_ALIADO;
                        pSensacion.TargetVisto.Asigna(_TBV);
                        pSensacion.FlagsTarget.Establecer(pBichoViendose.GetFlagsTarget().GetVal());
                    }
                }
            }

            // The target is told it was recognised even if no sensation replaced the current one.
            pBichoViendose.RecibeMensaje((int)TMensaje.MSG_TE_RECONOZCO_MK5RM, m_pBicho);
        }
    }

    public void Veo_DummyEspia(TDummyViendose _TDV, TSensacion pSensacion) {
        CDummy pDummyViendose = _TDV.pDummy;

        // Unlike the bicho version, a dummy espía needs short range under both recognising modes.
        if (_TDV.bRangoCorto && ((m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_ESPIA_Y_NATACHA_A_CORTA) || (m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_TODOS_A_TODAS_LAS_DISTANCIAS))) {
            if (TestHaceCasoAEvento(TEvento.EV_VED_ALIADO) && !EstaACubiertoYHaceCaso(pDummyViendose.GetBicho())) {
                if (pDummyViendose.GetBicho().CompruebaTienesIniciativaPropia())
                    if (!m_bVistaAzulActiva && m_LastTV.Asignado() && (m_LastTV.GetBichoAunqueSeaDummy() == pDummyViendose.GetBicho()))
                        m_bNerviosismoCreado = true;

                // Ese tío basta con que genere la sensación de aliado
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VED_ALIADO].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VED_ALIADO;
                    pSensacion.TargetVisto.Asigna(_TDV);
                } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VED_ALIADO].iPrioridad) {
                    if (GetDist2ADummy(pDummyViendose) < GetDistancia2ASensacion(pSensacion)) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VED_ALIADO;
                        pSensacion.TargetVisto.Asigna(_TDV);
                    }
                }
            }

            pDummyViendose.GetBicho().RecibeMensaje((int)TMensaje.MSG_TE_RECONOZCO_MK5RM, m_pBicho);
        }
    }

    /// <summary>
    /// Chicas need short range under both recognising modes; selection then follows the
    /// EV_VEB_ALIADO rules.
    /// </summary>
    public void Veo_BichoChica(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (_TBV.bRangoCorto && ((m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_ESPIA_Y_NATACHA_A_CORTA) || (m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_TODOS_A_TODAS_LAS_DISTANCIAS))) {
            // Ese tío basta con que genere la sensación de aliado
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_ALIADO].iPrioridad) {
                if (pBichoViendose.GetSector() != null) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_ALIADO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                    pSensacion.FlagsTarget.Establecer(pBichoViendose.GetFlagsTarget().GetVal());
                }
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_ALIADO].iPrioridad) {
                bool bCoger = false;

                if (pBichoViendose.GetFlagsTarget().GetVal() > pSensacion.FlagsTarget.GetVal()) {
                    bCoger = true;
                } else {
                    if (pBichoViendose.GetFlagsTarget().GetVal() == pSensacion.FlagsTarget.GetVal()) {
                        if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion))
                            bCoger = true;
                    }
                }
                if (bCoger) {
                    if (pBichoViendose.GetSector() != null) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VEB_ALIADO;
                        pSensacion.TargetVisto.Asigna(_TBV);
                        pSensacion.FlagsTarget.Establecer(pBichoViendose.GetFlagsTarget().GetVal());
                    }
                }
            }
        }
    }

    public void Veo_DummyChica(TDummyViendose _TDV, TSensacion pSensacion) {
        CDummy pDummyViendose = _TDV.pDummy;

        if (_TDV.bRangoCorto && ((m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_ESPIA_Y_NATACHA_A_CORTA) || (m_TipoReconoceDisfrazados == TTipoReconoceDisfrazados.RECONOCE_A_TODOS_A_TODAS_LAS_DISTANCIAS))) {
            if (TestHaceCasoAEvento(TEvento.EV_VED_ALIADO) && !EstaACubiertoYHaceCaso(pDummyViendose.GetBicho())) {
                if (pDummyViendose.GetBicho().CompruebaTienesIniciativaPropia())
                    if (!m_bVistaAzulActiva && m_LastTV.Asignado() && (m_LastTV.GetBichoAunqueSeaDummy() == pDummyViendose.GetBicho()))
                        m_bNerviosismoCreado = true;

                // Ese tío basta con que genere la sensación de aliado
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VED_ALIADO].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VED_ALIADO;
                    pSensacion.TargetVisto.Asigna(_TDV);
                } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VED_ALIADO].iPrioridad) {
                    if (GetDist2ADummy(pDummyViendose) < GetDistancia2ASensacion(pSensacion)) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VED_ALIADO;
                        pSensacion.TargetVisto.Asigna(_TDV);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asks the seen alemán what it is doing via MSG_DIME_LO_QUE_HACES and routes by the answer;
    /// the reported target, not the alemán, becomes the sensation's target.
    /// </summary>
    public void Veo_BichoAleman(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        CTargetVisto TargetVisto = new CTargetVisto();
        TargetVisto.Init();

        TMsgDimeLoQueHaces Msg = new TMsgDimeLoQueHaces();

        pBichoViendose.RecibeMensaje((int)TMensaje.MSG_DIME_LO_QUE_HACES, Msg);
        switch (Msg.Estado) {
            default: break;
            case TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO:
                TargetVisto.Asigna(Msg.BichoVisto);
                Veo_BichoAleman_Disparando(TargetVisto, pSensacion);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_DUMMY:
                TargetVisto.Asigna(Msg.DummyVisto);
                Veo_BichoAleman_Disparando(TargetVisto, pSensacion);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_BICHO:
                TargetVisto.Asigna(Msg.BichoVisto);
                Veo_BichoAleman_Apuntando(TargetVisto, pSensacion);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_DUMMY:
                TargetVisto.Asigna(Msg.DummyVisto);
                Veo_BichoAleman_Apuntando(TargetVisto, pSensacion);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_HERIDO_BICHO:
                TargetVisto.Asigna(Msg.BichoVisto);
                Veo_BichoAleman_Herido(TargetVisto, pSensacion);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_HERIDO_DUMMY:
                TargetVisto.Asigna(Msg.DummyVisto);
                Veo_BichoAleman_Herido(TargetVisto, pSensacion);
                break;
        }
    }

    /// <summary>
    /// Dummy counterpart; the apuntando states only fill the local target and produce no sensation.
    /// </summary>
    public void Veo_DummyAleman(TDummyViendose _TDV, TSensacion pSensacion) {
        CDummy pDummyViendose = _TDV.pDummy;

        CTargetVisto TargetVisto = new CTargetVisto();
        TargetVisto.Init();

        TMsgDimeLoQueHaces Msg = new TMsgDimeLoQueHaces();

        pDummyViendose.GetBicho().RecibeMensaje((int)TMensaje.MSG_DIME_LO_QUE_HACES, Msg);
        switch (Msg.Estado) {
            default: break;
            case TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO:
                TargetVisto.Asigna(Msg.BichoVisto);
                Veo_DummyAleman_Disparando(TargetVisto, pSensacion);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_DUMMY:
                TargetVisto.Asigna(Msg.DummyVisto);
                Veo_DummyAleman_Disparando(TargetVisto, pSensacion);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_BICHO:
                TargetVisto.Asigna(Msg.BichoVisto);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_DUMMY:
                TargetVisto.Asigna(Msg.DummyVisto);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_HERIDO_BICHO:
                TargetVisto.Asigna(Msg.BichoVisto);
                Veo_DummyAleman_Herido(TargetVisto, pSensacion);
                break;
            case TMsgDimeLoQueHaces.TEstado.ST_HERIDO_DUMMY:
                TargetVisto.Asigna(Msg.DummyVisto);
                Veo_DummyAleman_Herido(TargetVisto, pSensacion);
                break;
        }
    }

    /// <summary>
    /// Compared against EV_VEB_ALIADO's 2020, not its own 4000: a detenido replaces anything below
    /// 2020 and competes by tie-break only with 2020 entries; a current EV_VEB_DETENIDO is kept.
    /// </summary>
    public void Veo_BichoAliadoDetenido(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (TestHaceCasoAEvento(TEvento.EV_VEB_DETENIDO)) {
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_ALIADO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_DETENIDO;
                pSensacion.TargetVisto.Asigna(_TBV);
                pSensacion.FlagsTarget.Establecer(pBichoViendose.GetFlagsTarget().GetVal());
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_ALIADO].iPrioridad) {
                bool bCoger = false;

                if (pBichoViendose.GetFlagsTarget().GetVal() > pSensacion.FlagsTarget.GetVal()) {
                    bCoger = true;
                } else {
                    if (pBichoViendose.GetFlagsTarget().GetVal() == pSensacion.FlagsTarget.GetVal()) {
                        if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion))
                            bCoger = true;
                    }
                }
                if (bCoger) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_DETENIDO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                    pSensacion.FlagsTarget.Establecer(pBichoViendose.GetFlagsTarget().GetVal());
                }
            }
        }
    }

    /// <summary>
    /// Ignored while in invasion; otherwise replaces only on strictly higher priority, with no
    /// tie-break.
    /// </summary>
    public void Veo_BichoMolotov(TBichoViendose _TBV, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0) {
            CBicho pBichoViendose = _TBV.pBicho;

            if (TestHaceCasoAEvento(TEvento.EV_VEB_MOLOTOV)) {
                if (ms_TblEventos[(int)TEvento.EV_VEB_MOLOTOV].bEstresa)
                    m_bNerviosismoCreado = true;
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_MOLOTOV].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_MOLOTOV;
                    pSensacion.TargetVisto.Asigna(_TBV);
                }
            }
        }
    }

    /// <summary>
    /// The message goes out before the event filter, so the seen bicho reacts even when the event
    /// is ignored.
    /// </summary>
    public void Veo_BichoTrampaFoso(TBichoViendose _TBV, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0) {
            CBicho pBichoViendose = _TBV.pBicho;

            if (pBichoViendose != null)
                // Esto es para los lasers y topos: activarse o desactivarse en cuanto ven la trampa
                pBichoViendose.RecibeMensaje((int)TMensaje.MSG_VEO_TRAMPA_FOSO, null);

            if (TestHaceCasoAEvento(TEvento.EV_MIRA_LA_TRAMPA_FOSO)) {
                if (ms_TblEventos[(int)TEvento.EV_MIRA_LA_TRAMPA_FOSO].bEstresa)
                    m_bNerviosismoCreado = true;
                // Uses <=, so a later trap replaces an earlier one of equal priority.
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad <= ms_TblEventos[(int)TEvento.EV_MIRA_LA_TRAMPA_FOSO].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_MIRA_LA_TRAMPA_FOSO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                }
            }
        }
    }

    /// <summary>
    /// Stress is raised whenever the event is heeded, even if the current sensation wins.
    /// </summary>
    public void Veo_BichoAleman_Disparando(CTargetVisto TargetVisto, TSensacion pSensacion) {
        if (TestHaceCasoAEvento(TEvento.EV_VEB_ALEMAN_DISP)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_DISP].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_DISP].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_ALEMAN_DISP;
                pSensacion.TargetVisto.Asigna(TargetVisto);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_DISP].iPrioridad) {
                // Ties go to the closer target of the shot, by squared distance.
                if (GetDist2ATarget(TargetVisto) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_ALEMAN_DISP;
                    pSensacion.TargetVisto.Asigna(TargetVisto);
                }
            }
        }

    }
    public void Veo_DummyAleman_Disparando(CTargetVisto TargetVisto, TSensacion pSensacion) {
        if (TestHaceCasoAEvento(TEvento.EV_VED_ALEMAN_DISP)) {
            if (ms_TblEventos[(int)TEvento.EV_VED_ALEMAN_DISP].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VED_ALEMAN_DISP].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VED_ALEMAN_DISP;
                pSensacion.TargetVisto.Asigna(TargetVisto);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VED_ALEMAN_DISP].iPrioridad) {
                if (GetDist2ATarget(TargetVisto) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VED_ALEMAN_DISP;
                    pSensacion.TargetVisto.Asigna(TargetVisto);
                }
            }
        }
    }
    public void Veo_BichoAleman_Apuntando(CTargetVisto TargetVisto, TSensacion pSensacion) {
        if (TestHaceCasoAEvento(TEvento.EV_VEB_ALEMAN_APUN)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_APUN].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_APUN].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_ALEMAN_APUN;
                pSensacion.TargetVisto.Asigna(TargetVisto);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_APUN].iPrioridad) {
                if (GetDist2ATarget(TargetVisto) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_ALEMAN_APUN;
                    pSensacion.TargetVisto.Asigna(TargetVisto);
                }
            }
        }
    }

    public void Veo_BichoAleman_Herido(CTargetVisto TargetVisto, TSensacion pSensacion) {
        if (TestHaceCasoAEvento(TEvento.EV_VEB_ALEMAN_HERIDO)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_HERIDO].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_HERIDO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_ALEMAN_HERIDO;
                pSensacion.TargetVisto.Asigna(TargetVisto);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_HERIDO].iPrioridad) {
                if (GetDist2ATarget(TargetVisto) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_ALEMAN_HERIDO;
                    pSensacion.TargetVisto.Asigna(TargetVisto);
                }
            }
        }
    }
    public void Veo_DummyAleman_Herido(CTargetVisto TargetVisto, TSensacion pSensacion) {
        if (TestHaceCasoAEvento(TEvento.EV_VED_ALEMAN_HERIDO)) {
            if (ms_TblEventos[(int)TEvento.EV_VED_ALEMAN_HERIDO].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VED_ALEMAN_HERIDO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VED_ALEMAN_HERIDO;
                pSensacion.TargetVisto.Asigna(TargetVisto);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VED_ALEMAN_HERIDO].iPrioridad) {
                if (GetDist2ATarget(TargetVisto) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VED_ALEMAN_HERIDO;
                    pSensacion.TargetVisto.Asigna(TargetVisto);
                }
            }
        }
    }

    /// <summary>
    /// Remembered only for the TestSeHaMetidoPorUnTransfer query; it never changes the sensation.
    /// </summary>
    public void Veo_BichoTransfer(TBichoViendose _TBV) {
        CBicho pBichoViendose = _TBV.pBicho;

        m_pCjtoTransfersVistos.Inserta(pBichoViendose);
    }

    public void Veo_BichoPista(TBichoViendose _TBV) {
        CBicho pBichoViendose = _TBV.pBicho;

        m_pCjtoPistasVistas.Inserta(pBichoViendose);
    }

    /// <summary>
    /// Escondites that are not IsOk are not remembered.
    /// </summary>
    public void Veo_BichoEscondite(TBichoViendose _TBV) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (pBichoViendose != null && pBichoViendose.IsOk())
            m_pCjtoEsconditesVistos.Inserta(pBichoViendose);
    }

    /// <summary>
    /// Covered chusma is skipped when EstaACubiertoYHaceCaso applies; otherwise it is handled
    /// exactly like a companion.
    /// </summary>
    public void Veo_BichoAliadoChusma(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (!EstaACubiertoYHaceCaso(pBichoViendose))
            Veo_BichoAliado(_TBV, pSensacion);
    }

    public void Veo_DummyAliadoChusma(TDummyViendose _TDV, TSensacion pSensacion) {
        CDummy pDummyViendose = _TDV.pDummy;

        if (TestHaceCasoAEvento(TEvento.EV_VED_ALIADO) && !EstaACubiertoYHaceCaso(pDummyViendose.GetBicho())) {
            if (ms_TblEventos[(int)TEvento.EV_VED_ALIADO].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VED_ALIADO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VED_ALIADO;
                pSensacion.TargetVisto.Asigna(_TDV);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VED_ALIADO].iPrioridad) {
                if (GetDist2ADummy(pDummyViendose) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VED_ALIADO;

                    pSensacion.TargetVisto.Asigna(_TDV);

                }
            }
        }
    }

    /// <summary>
    /// Ignored while in invasion. First sighting records the cadáver and raises
    /// EV_VEB_CADAVER_ANTIGUO (1030); later sightings before it is attended go to the _Visto
    /// handler (980); attended ones produce nothing.
    /// </summary>
    public void Veo_BichoCadaverAntiguo(TBichoViendose _TBV, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0) {
            CBicho pBichoViendose = _TBV.pBicho;

            bool bVisto = false;
            bool bYaAtendido = TestCadaverAtendido(pBichoViendose, ref bVisto);

            if (!bYaAtendido) {
                if (bVisto) {
                    Veo_BichoCadaverAntiguo_Visto(_TBV, pSensacion);
                } else {
                    // Recorded before the event filter, so a cadáver seen while the event is
                    // ignored still counts as seen afterwards.
                    SetCadaverVisto(pBichoViendose);
                    if (TestHaceCasoAEvento(TEvento.EV_VEB_CADAVER_ANTIGUO)) {
                        if (ms_TblEventos[(int)TEvento.EV_VEB_CADAVER_ANTIGUO].bEstresa)
                            m_bNerviosismoCreado = true;
                        if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_CADAVER_ANTIGUO].iPrioridad) {
                            MachacaSensacion(pSensacion);
                            pSensacion.Evento = TEvento.EV_VEB_CADAVER_ANTIGUO;
                            pSensacion.TargetVisto.Asigna(_TBV);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the antiguo version at 1031 then 990, without the invasion check.
    /// </summary>
    public void Veo_BichoCadaverReciente(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        bool bVisto = false;
        bool bYaAtendido = TestCadaverAtendido(pBichoViendose, ref bVisto);

        if (!bYaAtendido) {
            if (bVisto) {
                Veo_BichoCadaverReciente_Visto(_TBV, pSensacion);
            } else {
                SetCadaverVisto(pBichoViendose);
                if (TestHaceCasoAEvento(TEvento.EV_VEB_CADAVER_RECIENTE)) {
                    if (ms_TblEventos[(int)TEvento.EV_VEB_CADAVER_RECIENTE].bEstresa)
                        m_bNerviosismoCreado = true;
                    if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_CADAVER_RECIENTE].iPrioridad) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VEB_CADAVER_RECIENTE;
                        pSensacion.TargetVisto.Asigna(_TBV);
                    }
                }
            }
        }
    }

    public void Veo_BichoCadaverAntiguo_Visto(TBichoViendose _TBV, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0) {
            _ = _TBV.pBicho;

            if (TestHaceCasoAEvento(TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO)) {
                if (ms_TblEventos[(int)TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO].bEstresa)
                    m_bNerviosismoCreado = true;
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                }
            }
        }
    }

    public void Veo_BichoCadaverReciente_Visto(TBichoViendose _TBV, TSensacion pSensacion) {
        _ = _TBV.pBicho;

        if (TestHaceCasoAEvento(TEvento.EV_VEB_CADAVER_RECIENTE_VISTO)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_CADAVER_RECIENTE_VISTO].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_CADAVER_RECIENTE_VISTO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_CADAVER_RECIENTE_VISTO;
                pSensacion.TargetVisto.Asigna(_TBV);
            }
        }
    }

    /// <summary>
    /// Ties go to the closer hab by squared distance.
    /// </summary>
    public void Veo_BichoHabAliado(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (TestHaceCasoAEvento(TEvento.EV_VEB_HAB_ALIADO)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_HAB_ALIADO].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_HAB_ALIADO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_HAB_ALIADO;
                pSensacion.TargetVisto.Asigna(_TBV);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_HAB_ALIADO].iPrioridad) {
                if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_HAB_ALIADO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                }
            }
        }
    }

    public void Veo_BichoHabAliadoVacio(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (TestHaceCasoAEvento(TEvento.EV_VEB_HAB_ALIADO_VACIO)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_HAB_ALIADO_VACIO].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_HAB_ALIADO_VACIO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_HAB_ALIADO_VACIO;
                pSensacion.TargetVisto.Asigna(_TBV);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_HAB_ALIADO_VACIO].iPrioridad) {
                if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_HAB_ALIADO_VACIO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                }
            }
        }
    }

    /// <summary>
    /// Footprints are only handed to m_Pisadas here; MiraSiHayPisadas turns the newest into a
    /// sensation at the start of a later round.
    /// </summary>
    public void Veo_BichoPisada(TBichoViendose _TBV, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0) {
            CBicho pBichoViendose = _TBV.pBicho;
            m_Pisadas.VeoPisada(pBichoViendose);
        }
    }

    /// <summary>
    /// A niño already seen dying (FLG_BICHO_YA_ME_HAN_VISTO_MORIR) is ignored.
    /// </summary>
    public void Veo_BichoNino(TBichoViendose _TBV, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0) {
            CBicho pBichoViendose = _TBV.pBicho;

            if (!pBichoViendose.GetFlags().IsSet(FLG_BICHO_YA_ME_HAN_VISTO_MORIR) && TestHaceCasoAEvento(TEvento.EV_VEB_NINO)) {
                if (ms_TblEventos[(int)TEvento.EV_VEB_NINO].bEstresa)
                    m_bNerviosismoCreado = true;
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_NINO].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_NINO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_NINO].iPrioridad) {
                    if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion)) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VEB_NINO;
                        pSensacion.TargetVisto.Asigna(_TBV);
                    }
                }
            }
        }
    }

    public void Veo_BichoMisionero(TBichoViendose _TBV, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0) {
            CBicho pBichoViendose = _TBV.pBicho;

            if (!pBichoViendose.GetFlags().IsSet(FLG_BICHO_YA_ME_HAN_VISTO_MORIR) && TestHaceCasoAEvento(TEvento.EV_VEB_MISIONERO)) {
                if (ms_TblEventos[(int)TEvento.EV_VEB_MISIONERO].bEstresa)
                    m_bNerviosismoCreado = true;
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_MISIONERO].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_MISIONERO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_MISIONERO].iPrioridad) {
                    if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion)) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VEB_MISIONERO;
                        pSensacion.TargetVisto.Asigna(_TBV);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Shared by the atontado, atado y amordazado and abatido flags; all map to the same event.
    /// </summary>
    public void Veo_BichoAtontado(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (TestHaceCasoAEvento(TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO;
                pSensacion.TargetVisto.Asigna(_TBV);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO].iPrioridad) {
                if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                }
            }
        }
    }

    /// <summary>
    /// A tabaco item hidden by VIS_OCULTO is not seen.
    /// </summary>
    public void Veo_BichoTabaco(TBichoViendose _TBV, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0) {
            CBicho pBichoViendose = _TBV.pBicho;
            if (TestHaceCasoAEvento(TEvento.EV_VEB_TABACO) && (!pBichoViendose.GetFlagsVisibilidad().IsSet(VIS_OCULTO))) {
                if (ms_TblEventos[(int)TEvento.EV_VEB_TABACO].bEstresa)
                    m_bNerviosismoCreado = true;
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_TABACO].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_TABACO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_TABACO].iPrioridad) {
                    if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion)) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VEB_TABACO;
                        pSensacion.TargetVisto.Asigna(_TBV);
                    }
                }
            }
        }
    }

    public void Veo_BichoBotella(TBichoViendose _TBV, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0) {
            CBicho pBichoViendose = _TBV.pBicho;
            if (TestHaceCasoAEvento(TEvento.EV_VEB_TINTORRO) && (!pBichoViendose.GetFlagsVisibilidad().IsSet(VIS_OCULTO))) {
                if (ms_TblEventos[(int)TEvento.EV_VEB_TINTORRO].bEstresa)
                    m_bNerviosismoCreado = true;
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_TINTORRO].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_TINTORRO;
                    pSensacion.TargetVisto.Asigna(_TBV);
                } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_TINTORRO].iPrioridad) {
                    if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion)) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_VEB_TINTORRO;
                        pSensacion.TargetVisto.Asigna(_TBV);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ties go to the closer tiburón.
    /// </summary>
    public void Veo_BichoTiburon(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (TestHaceCasoAEvento(TEvento.EV_VEB_TIBURON)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_TIBURON].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_TIBURON].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_TIBURON;
                pSensacion.TargetVisto.Asigna(_TBV);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_TIBURON].iPrioridad) {
                if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_TIBURON;
                    pSensacion.TargetVisto.Asigna(_TBV);
                }
            }
        }
    }

    public void Veo_BichoMorsaAgresiva(TBichoViendose _TBV, TSensacion pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (TestHaceCasoAEvento(TEvento.EV_VEB_MORSA_AGRESIVA)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_MORSA_AGRESIVA].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_MORSA_AGRESIVA].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_MORSA_AGRESIVA;
                pSensacion.TargetVisto.Asigna(_TBV);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_MORSA_AGRESIVA].iPrioridad) {
                if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_MORSA_AGRESIVA;
                    pSensacion.TargetVisto.Asigna(_TBV);
                }
            }
        }
    }
    /// <summary>
    /// Only granaderos react; the window's own position is stored in DescPos, which SonEquivalentes
    /// compares against EV_GOTO_POS_VENTANA.
    /// </summary>
    public void Veo_VentanaInteresante(TBichoViendose _TBV, TSensacion _pSensacion) {
        CBicho pBichoViendose = _TBV.pBicho;

        if (   (m_pBicho.GetFlags().IsSet(FLG_BICHO_ES_GRANADERO)) 
            && (TestHaceCasoAEvento(TEvento.EV_VEB_VENTANA_INTERESANTE))) {

            if (ms_TblEventos[(int)TEvento.EV_VEB_VENTANA_INTERESANTE].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)_pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_VENTANA_INTERESANTE].iPrioridad) {
                MachacaSensacion(_pSensacion);
                _pSensacion.Evento = TEvento.EV_VEB_VENTANA_INTERESANTE;
                _pSensacion.TargetVisto.Asigna(_TBV);
                _pSensacion.DescPos.CopyFrom(pBichoViendose.GetpDescPos());
            } else if (ms_TblEventos[(int)_pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_VEB_VENTANA_INTERESANTE].iPrioridad) {
                if (GetDist2ABicho(pBichoViendose) < GetDistancia2ASensacion(_pSensacion)) {
                    MachacaSensacion(_pSensacion);
                    _pSensacion.Evento = TEvento.EV_VEB_VENTANA_INTERESANTE;
                    _pSensacion.TargetVisto.Asigna(_TBV);
                    _pSensacion.DescPos.CopyFrom(pBichoViendose.GetpDescPos());
                }
            }
        }
    }

    /// <summary>
    /// Replaces only on strictly higher priority; no tie-break.
    /// </summary>
    public void Veo_BichoTioEnPelotas(TBichoViendose _TBV, TSensacion pSensacion) {
        _ = _TBV.pBicho;

        if (TestHaceCasoAEvento(TEvento.EV_VEB_TIO_EN_PELOTAS)) {
            if (ms_TblEventos[(int)TEvento.EV_VEB_TIO_EN_PELOTAS].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_TIO_EN_PELOTAS].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_VEB_TIO_EN_PELOTAS;
                pSensacion.TargetVisto.Asigna(_TBV);
            }
        }
    }



    /// <summary>
    /// Skipped while in invasion or ignoring sounds.
    /// </summary>
    public void Oigo_VozDeVerMuerto(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0 
            && TestHaceCasoAEvento(TEvento.EV_OIR_MUERTO_VISTO) 
            && !IgnorandoSonidos()) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_MUERTO_VISTO].bEstresa)
                m_bNerviosismoCreado = true;

            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_MUERTO_VISTO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_OIR_MUERTO_VISTO;
                pSensacion.SonLog.CopyFrom(pSonLog);
                pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                pSensacion.pBicho = pSonLog.pBicho;
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_MUERTO_VISTO].iPrioridad) {
                // On a tie the distance comes from asking the sound's emitter for its current
                // position, not from where the sound was heard.
                TBichoVisto DV = new TBichoVisto();
                pSonLog.pBicho.RecibeMensaje((int)TMensaje.MSG_DAME_DESCPOS, DV);            
                if (GetDist2ADescPos(DV.DescPosVisto) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_OIR_MUERTO_VISTO;
                    pSensacion.SonLog.CopyFrom(pSonLog);
                    pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                    pSensacion.pBicho = pSonLog.pBicho;
                }
            }
        }
    }

    /// <summary>
    /// Ties go to the nearer sound position; payload is the sound, its position and its emitter.
    /// </summary>
    public void Oigo_VozDeAlarma(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0 
            && TestHaceCasoAEvento(TEvento.EV_OIR_ALARMA) 
            && !IgnorandoSonidos()) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_ALARMA].bEstresa)
                m_bNerviosismoCreado = true;

            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_ALARMA].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_OIR_ALARMA;
                pSensacion.SonLog.CopyFrom(pSonLog);
                pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                pSensacion.pBicho = pSonLog.pBicho;
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_ALARMA].iPrioridad) {
                if (GetDist2ADescPos(pSonLog.DescPos) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_OIR_ALARMA;
                    pSensacion.SonLog.CopyFrom(pSonLog);
                    pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                    pSensacion.pBicho = pSonLog.pBicho;
                }
            }
        }
    }

    /// <summary>
    /// Shares EV_OIR_ALARMA and its filters with the voice alarm.
    /// </summary>
    public void Oigo_LadridoDeAlarma(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0 
            && TestHaceCasoAEvento(TEvento.EV_OIR_ALARMA) 
            && !IgnorandoSonidos()) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_ALARMA].bEstresa)
                m_bNerviosismoCreado = true;

            // Cleared first so a stale destination from an earlier sound is never used.
            Oigo_LadridoDeAlarma_DescPosDestino.DP_NULL();

            if ((pSonLog != null) && (pSonLog.pBicho != null)) {
                pSonLog.pBicho.RecibeMensaje(0xea, Oigo_LadridoDeAlarma_DescPosDestino);
            }

            // If the emitter supplied a destination with a sector, it becomes the position and
            // pBicho is cleared; otherwise the sound's position and emitter are used. The tie
            // check still measures to the sound's position.
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_ALARMA].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_OIR_ALARMA;
                pSensacion.SonLog.CopyFrom(pSonLog);
                pSensacion.DescPos.CopyFrom((Oigo_LadridoDeAlarma_DescPosDestino.pSector != null ? Oigo_LadridoDeAlarma_DescPosDestino : pSonLog.DescPos));
                pSensacion.pBicho = (Oigo_LadridoDeAlarma_DescPosDestino.pSector != null ? null : pSonLog.pBicho);
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_ALARMA].iPrioridad) {
                if (GetDist2ADescPos(pSonLog.DescPos) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_OIR_ALARMA;
                    pSensacion.SonLog.CopyFrom(pSonLog);
                    pSensacion.DescPos.CopyFrom((Oigo_LadridoDeAlarma_DescPosDestino.pSector != null ? Oigo_LadridoDeAlarma_DescPosDestino : pSonLog.DescPos));
                    pSensacion.pBicho = (Oigo_LadridoDeAlarma_DescPosDestino.pSector != null ? null : pSonLog.pBicho);
                }
            }
        }
    }

    /// <summary>
    /// For a lower-priority current sensation, a shot from an initial aliado that is covered (when
    /// EstaACubiertoYHaceCaso applies) is skipped; the tie path does not apply this test.
    /// </summary>
    public void Oigo_Disparo(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if (TestHaceCasoAEvento(TEvento.EV_OIR_DISPARO) && !IgnorandoSonidos()) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_DISPARO].bEstresa)
                m_bNerviosismoCreado = true;

            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_DISPARO].iPrioridad) {
                if ((!(pSonLog.pBicho.GetTipoBandoInicial() == TipoBando.TBA_ALIADO)) || 
                    (!EstaACubiertoYHaceCaso(pSonLog.pBicho))) {
                    CTargetVisto TargetVistoOido = new CTargetVisto();
                    // Resolves who the shot concerns; pBicho then holds that target, which
                    // GetDistancia2ASensacion and Globaliza use.
                    ConvierteSonidoDisparoATargetVisto(pSonLog, TargetVistoOido);
                    if ((TargetVistoOido.GetBichoAunqueSeaDummy() != null) && 
                        (TargetVistoOido.GetBichoAunqueSeaDummy().GetTipoBicho() != TipoBicho.TPB_MORSA)) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_OIR_DISPARO;
                        pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                        pSensacion.SonLog.CopyFrom(pSonLog);
                        pSensacion.pBicho = TargetVistoOido.GetBichoAunqueSeaDummy();
                    }
                }
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_DISPARO].iPrioridad) {
                CTargetVisto TargetVistoOido = new CTargetVisto();
                ConvierteSonidoDisparoATargetVisto(pSonLog, TargetVistoOido);
                if ((TargetVistoOido.GetBichoAunqueSeaDummy() != null) && 
                    (GetDist2ATarget(TargetVistoOido) < GetDistancia2ASensacion(pSensacion)) && 
                    (TargetVistoOido.GetBichoAunqueSeaDummy().GetTipoBicho() != TipoBicho.TPB_MORSA)
                   ) 
                {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_OIR_DISPARO;
                    pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                    pSensacion.SonLog.CopyFrom(pSonLog);
                    pSensacion.pBicho = TargetVistoOido.GetBichoAunqueSeaDummy();
                }
            }
        }
    }

    /// <summary>
    /// Position only: pBicho and SonLog are not filled for this event.
    /// </summary>
    public void Oigo_MovimientoPersona(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if (TestHaceCasoAEvento(TEvento.EV_OIR_MOVIMIENTO_PERSONA)) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_MOVIMIENTO_PERSONA].bEstresa)
                m_bNerviosismoCreado = true;
            if (pSonLog.pBicho != m_pBichoAIgnorar) {
                // Also raises stress when the sensation already held stresses.
                if (ms_TblEventos[(int)pSensacion.Evento].bEstresa)
                    m_bNerviosismoCreado = true;

                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_MOVIMIENTO_PERSONA].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_OIR_MOVIMIENTO_PERSONA;
                    pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_MOVIMIENTO_PERSONA].iPrioridad) {
                    if (GetDist2ADescPos(pSonLog.DescPos) < GetDistancia2ASensacion(pSensacion)) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_OIR_MOVIMIENTO_PERSONA;
                        pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Sound, position and emitter are kept; EV_OIR_GOLPE_EN_PARED is one of the two globalised
    /// events.
    /// </summary>
    public void Oigo_GolpeEnPared(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if (TestHaceCasoAEvento(TEvento.EV_OIR_GOLPE_EN_PARED) && !IgnorandoSonidos()) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_GOLPE_EN_PARED].bEstresa)
                m_bNerviosismoCreado = true;

            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_GOLPE_EN_PARED].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_OIR_GOLPE_EN_PARED;
                pSensacion.SonLog.CopyFrom(pSonLog);
                pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                pSensacion.pBicho = pSonLog.pBicho;
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_GOLPE_EN_PARED].iPrioridad) {
                if (GetDist2ADescPos(pSonLog.DescPos) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_OIR_GOLPE_EN_PARED;
                    pSensacion.SonLog.CopyFrom(pSonLog);
                    pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                    pSensacion.pBicho = pSonLog.pBicho;
                }
            }
        }
    }

    /// <summary>
    /// Does not consult IgnorandoSonidos; replaces on higher priority or on equal priority when
    /// nearer.
    /// </summary>
    public void Oigo_CaerCuerpo(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if (TestHaceCasoAEvento(TEvento.EV_OIR_CAER_CUERPO)) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_CAER_CUERPO].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].bEstresa)
                m_bNerviosismoCreado = true;
            if (   (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_CAER_CUERPO].iPrioridad) 
                || ((ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_CAER_CUERPO].iPrioridad) 
                    && (GetDist2ADescPos(pSonLog.DescPos) < GetDistancia2ASensacion(pSensacion)))) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_OIR_CAER_CUERPO;
                pSensacion.SonLog.CopyFrom(pSonLog);
                pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                pSensacion.pBicho = pSonLog.pBicho;
            }
        }
    }

    /// <summary>
    /// Skipped while in invasion or ignoring sounds; ties go to the nearer sound.
    /// </summary>
    public void Oigo_Senuelo(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0 
            && TestHaceCasoAEvento(TEvento.EV_OIR_SENUELO) 
            && !IgnorandoSonidos()) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_SENUELO].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_SENUELO].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_OIR_SENUELO;
                pSensacion.SonLog.CopyFrom(pSonLog);
                pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                pSensacion.pBicho = pSonLog.pBicho;
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_SENUELO].iPrioridad) {
                if (GetDist2ADescPos(pSonLog.DescPos) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_OIR_SENUELO;
                    pSensacion.SonLog.CopyFrom(pSonLog);
                    pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                    pSensacion.pBicho = pSonLog.pBicho;
                }
            }
        }
    }

    /// <summary>
    /// Bichos flagged as insensitive to explosions never produce this event.
    /// </summary>
    public void Oigo_Explosion(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if (!m_pBicho.GetFlags2().IsSet(FLG2_BICHO_ES_INSENSIBLE_A_EXPLOSIONES) 
            && TestHaceCasoAEvento(TEvento.EV_OIR_EXPLOSION) 
            && !IgnorandoSonidos()) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_EXPLOSION].bEstresa)
                m_bNerviosismoCreado = true;
            if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_EXPLOSION].iPrioridad) {
                MachacaSensacion(pSensacion);
                pSensacion.Evento = TEvento.EV_OIR_EXPLOSION;
                pSensacion.SonLog.CopyFrom(pSonLog);
                pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                pSensacion.pBicho = pSonLog.pBicho;
            } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_EXPLOSION].iPrioridad) {
                if (GetDist2ADescPos(pSonLog.DescPos) < GetDistancia2ASensacion(pSensacion)) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_OIR_EXPLOSION;
                    pSensacion.SonLog.CopyFrom(pSonLog);
                    pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                    pSensacion.pBicho = pSonLog.pBicho;
                }
            }
        }
    }
    /// <summary>
    /// Position only, like the person-movement handler; the ignored bicho's sounds are skipped.
    /// </summary>
    public void Oigo_MovimientoPerrito(TMiTSonLog pSonLog, TSensacion pSensacion) {
        if ((m_uFlagsEstadoAleman & (uint)TEstAleman.FALE_EN_INVASION) == 0 
            && TestHaceCasoAEvento(TEvento.EV_OIR_PERRITO)) {
            if (ms_TblEventos[(int)TEvento.EV_OIR_PERRITO].bEstresa)
                m_bNerviosismoCreado = true;

            if (pSonLog.pBicho != m_pBichoAIgnorar) {
                if (ms_TblEventos[(int)pSensacion.Evento].bEstresa)
                    m_bNerviosismoCreado = true;

                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_OIR_PERRITO].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_OIR_PERRITO;
                    pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                } else if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad == ms_TblEventos[(int)TEvento.EV_OIR_PERRITO].iPrioridad) {
                    if (GetDist2ADescPos(pSonLog.DescPos) < GetDistancia2ASensacion(pSensacion)) {
                        MachacaSensacion(pSensacion);
                        pSensacion.Evento = TEvento.EV_OIR_PERRITO;
                        pSensacion.DescPos.CopyFrom(pSonLog.DescPos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Three conditions must all hold: the event is switched on, its priority reaches the minimum
    /// and its frame timer is zero.
    /// </summary>
    public bool TestHaceCasoAEvento(TEvento Evento) {
        return m_TblModEventos[(int)Evento].bHaceCaso && (ms_TblEventos[(int)Evento].iPrioridad >= m_iPrioridadMinima) && (m_TblModEventos[(int)Evento].uFramesNoHaceCaso == 0);
    }

    /// <summary>
    /// Starts the window checked by IgnorandoSonidos in the sound handlers.
    /// </summary>
    public void Init_IgnorandoSonidos() {
        m_bIgnorandoSonidos = true;
        m_iTimerIgnorandoSonidos = TIEMPO_IGNORANDO_SONIDOS;
    }

    /// <summary>
    /// Must be called once per frame by its owner for the window to end; see
    /// TIEMPO_IGNORANDO_SONIDOS for the count.
    /// </summary>
    public void Run_IgnorandoSonidos() {
        if (m_bIgnorandoSonidos) {
            if (m_iTimerIgnorandoSonidos <= 0)
                m_bIgnorandoSonidos = false;
            m_iTimerIgnorandoSonidos--;
        }
    }

    public bool IgnorandoSonidos() {
        return m_bIgnorandoSonidos;
    }

    /// <summary>
    /// Called on a sensation about to be overwritten or discarded; only EV_VEB_CHIVATAZO needs it,
    /// telling the informer to drop its stored destination. pBicho must be set for that event, as
    /// RecibeMensaje does.
    /// </summary>
    public void MachacaSensacion(TSensacion pSensacion) {
        TEvento Eve = pSensacion.Evento;

        if (Eve == TEvento.EV_VEB_CHIVATAZO) {
            pSensacion.pBicho.RecibeMensaje((int)TMensaje.MSG_BORRA_POSICION_DESTINO_ALIADO, null);
            // Que no te busco sin pista
        }
    }

    /// <summary>
    /// Sets TipoEvento from the table, then clears the payloads that type does not use so later
    /// equality tests are not fooled by leftovers.
    /// </summary>
    public void LimpiaBasura(TSensacion pSensacion) {
        pSensacion.TipoEvento = ms_TblEventos[(int)pSensacion.Evento].TipoEvento;
        switch (pSensacion.TipoEvento) {
            default:
                break;
            case TTipoEvento.TEV_BICHO:
                pSensacion.SonLog.Borra();
                pSensacion.SensaPisada.BorraVars();
                // EV_VEB_CHIVATAZO and EV_IR_TELEFONO keep pBicho, since MachacaSensacion and the
                // caller need it.
                if ((pSensacion.Evento != TEvento.EV_VEB_CHIVATAZO) && (pSensacion.Evento != TEvento.EV_IR_TELEFONO))
                    pSensacion.pBicho = null;
                break;
            case TTipoEvento.TEV_DUMMY:
                pSensacion.SonLog.Borra();
                pSensacion.SensaPisada.BorraVars();
                pSensacion.pBicho = null;
                break;
            case TTipoEvento.TEV_SONIDO:
                pSensacion.SensaPisada.BorraVars();
                break;
            case TTipoEvento.TEV_PISADA:
                pSensacion.TargetVisto.BorraVars();
                pSensacion.SonLog.Borra();
                pSensacion.pBicho = null;
                break;
            case TTipoEvento.TEV_NULO:
            case TTipoEvento.TEV_DESCPOS:
            case TTipoEvento.TEV_DDESCPOS:
            case TTipoEvento.TEV_TIEMPO:
                break;
        }
    }

    /// <summary>
    /// True while explicitly deferred or while the bicho changes posture.
    /// </summary>
    public bool DebeAplazarEventos() {
        return (m_pBicho.EstaCambiandoPostura() || m_bDebeAplazarEventos);
    }

    /// <summary>
    /// Returns 1 when Sensa1 should be kept: same event, Sensa2 allows lower priority, or strictly
    /// higher priority; otherwise 2. Example: EV_VEB_ALIADO (2020) against EV_OIR_DISPARO (1150)
    /// gives 1, and the reverse gives 2.
    /// </summary>
    public int CualEsMasBuena(TSensacion Sensa1, TSensacion Sensa2) {
        if (Sensa1.Evento == Sensa2.Evento || Sensa2.bPermiteDeMenorPrioridad)
            return 1;

        if (ms_TblEventos[(int)Sensa1.Evento].iPrioridad > ms_TblEventos[(int)Sensa2.Evento].iPrioridad)
            return 1;

        return 2;
    }

    /// <summary>
    /// Cover counts only when not overridden by IgnoraFlagACubierto and the global teatrillo
    /// parameter is on.
    /// </summary>
    public bool EstaACubiertoYHaceCaso(CBicho pBicho) {
        return (pBicho.EstaACubierto() && !m_bIgnoraFlagACubierto && Globals.g_pParametrosGlobales.GetTeatrillo());
    }

    /// <summary>
    /// Equal means same event and same key for Sensa1's type; relies on LimpiaBasura having set
    /// TipoEvento.
    /// </summary>
    public bool SonSensacionesIguales(TSensacion Sensa1, TSensacion Sensa2) {
        bool bSonIguales = false;

        if (Sensa1.Evento == Sensa2.Evento)
            switch (Sensa1.TipoEvento) {
                case TTipoEvento.TEV_NULO:
                    bSonIguales = true;
                    break;
                case TTipoEvento.TEV_BICHO:
                    bSonIguales = (Sensa1.TargetVisto.GetBicho() == Sensa2.TargetVisto.GetBicho());
                    break;
                case TTipoEvento.TEV_DUMMY:
                    bSonIguales = (Sensa1.TargetVisto.GetDummy() == Sensa2.TargetVisto.GetDummy());
                    break;
                case TTipoEvento.TEV_SONIDO:
                    bSonIguales = ((Sensa1.SonLog.uFli == Sensa2.SonLog.uFli) && (Sensa1.SonLog.pBicho == Sensa2.SonLog.pBicho));
                    break;
                case TTipoEvento.TEV_PISADA:
                    bSonIguales =   (   (Sensa1.SensaPisada.PisadaInfo.pBicho == Sensa2.SensaPisada.PisadaInfo.pBicho) 
                                     && (Sensa1.SensaPisada.PisadaInfo.uSecuencia == Sensa2.SensaPisada.PisadaInfo.uSecuencia) );
                    break;
                case TTipoEvento.TEV_TIEMPO:
                    bSonIguales = (Sensa1.iTiempo == Sensa2.iTiempo);
                    break;
                case TTipoEvento.TEV_DESCPOS:
                    // Positions must coincide exactly (distance 0) and share a sector.
                    bSonIguales =   (   (GlobalMembers.DistVector(Sensa1.DescPos.Posicion, Sensa2.DescPos.Posicion) == 0) 
                                     && (Sensa1.DescPos.pSector == Sensa2.DescPos.pSector) );
                    break;
                case TTipoEvento.TEV_DDESCPOS:
                    bSonIguales =   (   (GlobalMembers.DistVector(Sensa1.DDescPos.DP1.Posicion, Sensa2.DDescPos.DP1.Posicion) == 0) 
                                     && (Sensa1.DDescPos.DP1.pSector == Sensa2.DDescPos.DP1.pSector) 
                                     && (GlobalMembers.DistVector(Sensa1.DDescPos.DP2.Posicion, Sensa2.DDescPos.DP2.Posicion) == 0) 
                                     && (Sensa1.DDescPos.DP2.pSector == Sensa2.DDescPos.DP2.pSector) );
                    break;
            }
        return bSonIguales;
    }

    /// <summary>
    /// Equivalent when same event, when Sensa2 allows lower priority, when both share a nonzero
    /// group, or for EV_VEB_VENTANA_INTERESANTE paired with EV_GOTO_POS_VENTANA at the same
    /// position.
    /// </summary>
    public bool SonEquivalentes(TSensacion Sensa1, TSensacion Sensa2) {
        bool bSonEquivalentes = false;

        if ((Sensa1.Evento == Sensa2.Evento) || 
            (Sensa2.bPermiteDeMenorPrioridad)) {
            bSonEquivalentes = true;
        } else if ((ms_TblEventos[(int)Sensa1.Evento].uGrupo != 0) && 
                   (ms_TblEventos[(int)Sensa2.Evento].uGrupo != 0)) {
            if (ms_TblEventos[(int)Sensa1.Evento].uGrupo == ms_TblEventos[(int)Sensa2.Evento].uGrupo)
                bSonEquivalentes = true;
        } else if (   (Sensa1.Evento == TEvento.EV_VEB_VENTANA_INTERESANTE && Sensa2.Evento == TEvento.EV_GOTO_POS_VENTANA) 
                   || (Sensa1.Evento == TEvento.EV_GOTO_POS_VENTANA && Sensa2.Evento == TEvento.EV_VEB_VENTANA_INTERESANTE)) {
            // Only the window/goto pair reaches here; any other pair with a group of 0 stays not
            // equivalent.
            if (   (GlobalMembers.DistVector(Sensa1.DescPos.Posicion, Sensa2.DescPos.Posicion) == 0) 
                && (Sensa1.DescPos.pSector == Sensa2.DescPos.pSector))
                bSonEquivalentes = true;
        }

        return bSonEquivalentes;
    }

    /// <summary>
    /// Ties and equal distances return 1.
    /// </summary>
    public int QueSensacionEstaMasCerca(TSensacion pSensa1, TSensacion pSensa2) {
        float fDist2ToSensacion1 = GetDistancia2ASensacion(pSensa1);
        float fDist2ToSensacion2 = GetDistancia2ASensacion(pSensa2);

        if (fDist2ToSensacion2 < fDist2ToSensacion1)
            return 2;

        return 1;
    }

    /// <summary>
    /// Squared distance from the bicho (or its dummy while looking through a window) to the
    /// sensation, chosen by the table type; float.MaxValue when the target is in another escenario
    /// or the type has no position, and 0 for TEV_TIEMPO.
    /// </summary>
    public float GetDistancia2ASensacion(TSensacion pSensa) {
        float fDist2 = float.MaxValue;

        // Reads the type from the table, not the sensation, so it works on sensations whose
        // TipoEvento LimpiaBasura has not yet set.
        switch (ms_TblEventos[(int)pSensa.Evento].TipoEvento) {
            case TTipoEvento.TEV_BICHO:
                if (m_pBicho.CompruebaEstaMirandoPorVentana()) {
                    if (pSensa.TargetVisto.GetpDescPos().pSector.GetIndiceEscenario() == m_pBicho.GetDummy().GetEscenario())
                        fDist2 = GlobalMembers.Dist2Vector(m_pBicho.GetDummy().GetPos(), pSensa.TargetVisto.GetBichoVisto().DescPosVisto.Posicion);
                } else {
                    if (pSensa.TargetVisto.GetpDescPos().pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
                        fDist2 = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pSensa.TargetVisto.GetBichoVisto().DescPosVisto.Posicion);
                }
                break;
            case TTipoEvento.TEV_DUMMY:
                if (m_pBicho.CompruebaEstaMirandoPorVentana()) {
                    if (pSensa.TargetVisto.GetDummyVisto().DescPosVisto.pSector.GetIndiceEscenario() == m_pBicho.GetDummy().GetEscenario())
                        fDist2 = GlobalMembers.Dist2Vector(m_pBicho.GetDummy().GetPos(), pSensa.TargetVisto.GetDummyVisto().DescPosVisto.Posicion);
                } else {
                    if (pSensa.TargetVisto.GetDummyVisto().DescPosVisto.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
                        fDist2 = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pSensa.TargetVisto.GetDummyVisto().DescPosVisto.Posicion);
                }
                break;
            case TTipoEvento.TEV_SONIDO:
                // For shots pBicho is the shot's target, set by Oigo_Disparo.
                if (pSensa.Evento == TEvento.EV_OIR_DISPARO) {
                    if (pSensa.pBicho.m_nEscenario == m_pBicho.m_nEscenario)
                        fDist2 = GetDist2ABicho(pSensa.pBicho);
                } else {
                    if (pSensa.SonLog.DescPos.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
                        fDist2 = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pSensa.SonLog.DescPos.Posicion);
                }
                break;
            case TTipoEvento.TEV_DESCPOS:
                if (pSensa.DescPos.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
                    fDist2 = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pSensa.DescPos.Posicion);
                break;
            case TTipoEvento.TEV_PISADA:
                if (pSensa.SensaPisada.DescPos.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
                    fDist2 = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pSensa.SensaPisada.DescPos.Posicion);
                break;
            case TTipoEvento.TEV_TIEMPO:
                fDist2 = 0;
                break;
            case TTipoEvento.TEV_NULO:
                break;
        }

        return fDist2;
    }
    /// <summary>
    /// Uses the dummy's position while the bicho looks through a window; other escenarios give
    /// float.MaxValue so they always lose ties.
    /// </summary>
    public float GetDist2ABicho(CBicho pBicho) {
        float fDist2 = float.MaxValue;
        if (m_pBicho.CompruebaEstaMirandoPorVentana()) {
            if (pBicho.m_nEscenario == m_pBicho.GetDummy().GetEscenario())
                fDist2 = GlobalMembers.Dist2Vector(m_pBicho.GetDummy().GetPos(), pBicho.m_DescPos.Posicion);
        } else {
            if (pBicho.m_nEscenario == m_pBicho.m_nEscenario)
                fDist2 = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pBicho.m_DescPos.Posicion);
        }
        return fDist2;
    }

    public float GetDist2ADummy(CDummy pDummy) {
        float fDist2 = float.MaxValue;

        if (m_pBicho.CompruebaEstaMirandoPorVentana()) {
            if (pDummy.GetEscenario() == m_pBicho.GetDummy().GetEscenario())
                fDist2 = GlobalMembers.Dist2Vector(m_pBicho.GetDummy().GetPos(), pDummy.GetPos());
        } else {
            if (pDummy.GetEscenario() == m_pBicho.m_nEscenario)
                fDist2 = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pDummy.GetPos());
        }

        return fDist2;
    }

    /// <summary>
    /// The descriptor must have a sector; its escenario decides whether the distance is measured.
    /// </summary>
    public float GetDist2ADescPos(TDescriptorPosicion DescPos) {
        if (DescPos.pSector.GetIndiceEscenario() != m_pBicho.m_nEscenario)
            return float.MaxValue;

        return GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, DescPos.Posicion);
    }

    /// <summary>
    /// Dispatches to the bicho or dummy distance by what the target holds.
    /// </summary>
    public float GetDist2ATarget(CTargetVisto TargetVisto) {
        float fDist2 = float.MaxValue;

        if (TargetVisto.EsBicho())
            fDist2 = GetDist2ABicho(TargetVisto.GetBicho());
        else
            fDist2 = GetDist2ADummy(TargetVisto.GetDummy());

        return fDist2;
    }

    /// <summary>
    /// For alemán shooters, the target is whatever they report aiming at, shooting or hurting; for
    /// anyone else, the shooter itself. An alemán in ST_NINGUNO leaves the target unassigned.
    /// </summary>
    public void ConvierteSonidoDisparoATargetVisto(TMiTSonLog SonLog, CTargetVisto pTargetVistoOido) {
        pTargetVistoOido.Init();
        if (SonLog.pBicho.GetTipoBandoInicial() == TipoBando.TBA_ALEMAN) {

            TMsgDimeLoQueHaces Resp = new TMsgDimeLoQueHaces();
            SonLog.pBicho.RecibeMensaje((int)TMensaje.MSG_DIME_LO_QUE_HACES, Resp);
            switch (Resp.Estado) {
                case TMsgDimeLoQueHaces.TEstado.ST_NINGUNO:
                    break;
                case TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_BICHO:
                case TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO:
                case TMsgDimeLoQueHaces.TEstado.ST_HERIDO_BICHO:
                    pTargetVistoOido.Asigna(Resp.BichoVisto);
                    break;
                case TMsgDimeLoQueHaces.TEstado.ST_APUNTANDO_DUMMY:
                case TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_DUMMY:
                case TMsgDimeLoQueHaces.TEstado.ST_HERIDO_DUMMY:
                    pTargetVistoOido.Asigna(Resp.DummyVisto);
                    break;
                default:
                    break;
            }
        } else {
            pTargetVistoOido.Asigna(SonLog.pBicho);
        }
    }

    /// <summary>
    /// Registers a globalisable, not-yet-globalised sensation with the reaction manager, keeps the
    /// returned ID in m_ListaRegID and clears the sensation; returns whether that happened.
    /// </summary>
    public bool Globaliza(TSensacion _Sensacion) {
        bool bGlobalizado = false;
        if (   (ms_TblEventos[(int)_Sensacion.Evento].bGlobalizar) 
            && (!_Sensacion.TestHaSidoGlobalizada())
           ) {
            switch (_Sensacion.Evento) {
                case TEvento.EV_OIR_DISPARO:
                    TDescriptorEvento pDE_Disparo = new TDescriptorEvento();
                    pDE_Disparo.Clear();
                    pDE_Disparo.m_TipoEv = TDescriptorEvento.ETipoEv.DE_OIR_DISPARO;
                    pDE_Disparo.m_DescPos = _Sensacion.DescPos;
                    pDE_Disparo.m_nTick = Globals.g_pJuego.GetVueltaPartida();
                    pDE_Disparo.m_pBicho = _Sensacion.pBicho;
                    pDE_Disparo.m_uSonLogID = _Sensacion.SonLog.uID;
                    pDE_Disparo.m_SonLog = _Sensacion.SonLog;
                    // Shots register at the medium level with the shot's target as bicho.
                    m_ListaRegID.Inserta(Globals.g_pMundo.GetGestorReaccionAlemanes().Registra(m_pBicho, m_bMovible, pDE_Disparo,(uint)CGestorReaccionAlemanes.TPrioridadGlobalizador.GE_NIVEL_MEDIO));
                    break;
                case TEvento.EV_OIR_GOLPE_EN_PARED:
                    TDescriptorEvento pDE_GolpeEnPared = new TDescriptorEvento();
                    pDE_GolpeEnPared.Clear();
                    pDE_GolpeEnPared.m_TipoEv = TDescriptorEvento.ETipoEv.DE_OIR_GOLPE_PARED;
                    pDE_GolpeEnPared.m_DescPos = _Sensacion.DescPos;
                    pDE_GolpeEnPared.m_nTick = Globals.g_pJuego.GetVueltaPartida();
                    pDE_GolpeEnPared.m_pBicho = _Sensacion.SonLog.pBicho;
                    pDE_GolpeEnPared.m_uSonLogID = _Sensacion.SonLog.uID;
                    pDE_GolpeEnPared.m_SonLog = _Sensacion.SonLog;
                    // Wall knocks register at the low level with the sound's emitter as bicho.
                    m_ListaRegID.Inserta(Globals.g_pMundo.GetGestorReaccionAlemanes().Registra(m_pBicho, m_bMovible, pDE_GolpeEnPared,(uint)CGestorReaccionAlemanes.TPrioridadGlobalizador.GE_NIVEL_BAJO));
                    break;
            }
            bGlobalizado = true;
        }

        // Clearing makes Run skip filing; the answer comes back through GetEventoReaccion on a
        // later round.
        if (bGlobalizado)
            _Sensacion.BorraVars();
        return bGlobalizado;
    }

    /// <summary>
    /// Queued until the next looking round; TestHaceFaltaQueMireAlgo treats a non-empty queue as a
    /// reason to look.
    /// </summary>
    private void GuardaEventoDeMensaje(TSensacion Sensacion) {
        m_pCjtoEventosPorMensaje.Inserta(Sensacion);
    }

    /// <summary>
    /// Drops a front entry marked bBorrardeCima when this round perceived a different event and
    /// nothing unread is waiting, so stale sightings leave the list once read.
    /// </summary>
    public void TestEventoEnCimaPila() {

        if (m_ListaLIFOSensaciones.Cuenta() != 0) {
            TSensacion pSensacion = m_ListaLIFOSensaciones.GetPrimero();
            if (pSensacion.Evento != TEvento.EV_NULO)
                if (ms_TblEventos[(int)pSensacion.Evento].bBorrardeCima)
                    if ((m_Sensacion.Evento != pSensacion.Evento) && !m_bEventoEsperandoEnPila) {
                        TSensacion pTempo = null;
                        m_ListaLIFOSensaciones.SacaPrimero(ref pTempo);
                    }
        }
    }

    /// <summary>
    /// Easy-mode delay: while a companion sighting lasts fewer frames than the threshold and no
    /// TEstAleman flag is set, the event is downgraded to its INDEFINIDO form.
    /// </summary>
    public void TestTargetVisto_Facil(TSensacion _pSensacion) {
        // Threshold is halved at difficulty 1 and quartered at 2; e.g. a parameter of 40 gives 20
        // or 10 frames.
        int   iFramesTickMakina = Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_ESPERA_VISTA_MODO_FACIL;
        switch ((int)Dificultad.GetNivelDificultadActual()) {
            case 1:
                iFramesTickMakina = iFramesTickMakina/2;
                break;
            case 2:
                iFramesTickMakina = iFramesTickMakina/4;
                break;
        }

        // Default F_BORRA_LAST_TV: any other event, including EV_VEB_GRUPO_ALIADO, forgets the
        // tracked target and resets the count.
        TEvento EventoOriginal = TEvento.EV_NULO;
        uint    uAccion = F_BORRA_LAST_TV;

        if (_pSensacion != null) {
            switch (_pSensacion.Evento) {
                case TEvento.EV_VEB_GRUPO_ALIADO:
                    break;
                case TEvento.EV_VEB_ALIADO:
                    EventoOriginal = TEvento.EV_VEB_INDEFINIDO;
                    uAccion = F_NUEVO_TV;

                    // Same target again: keep delaying (F_CAMBIA_EV) until the count reaches the
                    // threshold, then let the real event through (F_ACTUALIZA_LAST_TV); a
                    // different target is a change that keeps the count.
                    if (m_LastTV.Asignado()) {
                        uAccion = F_CAMBIO_DE_TV;
                        if (m_LastTV.EsBicho() && (_pSensacion.TargetVisto.GetBicho() == m_LastTV.GetBicho())) {
                            if (m_uTicksViendoLastTV < iFramesTickMakina && m_uFlagsEstadoAleman == (uint)TEstAleman.FALE_NULO)
                                uAccion = F_CAMBIA_EV;
                            else
                                uAccion = F_ACTUALIZA_LAST_TV;
                        }
                    }
                    break;
                case TEvento.EV_VED_ALIADO:
                    EventoOriginal = TEvento.EV_VED_INDEFINIDO;
                    uAccion = F_NUEVO_TV;

                    if (m_LastTV.Asignado()) {
                        uAccion = F_CAMBIO_DE_TV;
                        if (   m_LastTV.EsDummy() 
                            && (_pSensacion.TargetVisto.GetDummy() == m_LastTV.GetDummy())
                           ) {
                            if (m_uTicksViendoLastTV < iFramesTickMakina && m_uFlagsEstadoAleman == (uint)TEstAleman.FALE_NULO)
                                uAccion = F_CAMBIA_EV;
                            else
                                uAccion = F_ACTUALIZA_LAST_TV;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        // Trace with threshold 10: first sighting stores the target, count 0, downgraded; each
        // following frame downgrades and counts 1..10; at 10 the real EV_VEB_ALIADO passes.
        switch (uAccion) {
            case F_NUEVO_TV:
                m_LastTV.Asigna(_pSensacion.TargetVisto);
                m_uTicksViendoLastTV = 0;
                if (m_uFlagsEstadoAleman == (uint)TEstAleman.FALE_NULO)
                    _pSensacion.Evento = EventoOriginal;
                break;
            case F_CAMBIO_DE_TV:
                m_LastTV.Asigna(_pSensacion.TargetVisto);
                if (m_uTicksViendoLastTV < iFramesTickMakina && m_uFlagsEstadoAleman == (uint)TEstAleman.FALE_NULO) {
                    _pSensacion.Evento = EventoOriginal;
                    ++m_uTicksViendoLastTV;
                }
                break;
            case F_ACTUALIZA_LAST_TV:
                m_LastTV.Asigna(_pSensacion.TargetVisto);
                break;
            case F_BORRA_LAST_TV:
                m_LastTV.Clear();
                m_uTicksViendoLastTV = 0;
                break;
            // A change of target keeps m_uTicksViendoLastTV, so switching between targets does not
            // restart the delay.
            case F_CAMBIA_EV:
                m_LastTV.Asigna(_pSensacion.TargetVisto);
                _pSensacion.Evento = EventoOriginal;
                ++m_uTicksViendoLastTV;
                break;
            default:
                m_LastTV.Clear();
                m_uTicksViendoLastTV = 0;
                break;
        }
        // Blinks between the saved colour and blue at fixed frames before the delay ends; see the
        // TICK constants.
        if (m_bVistaAzulActiva) {
            switch (iFramesTickMakina - m_uTicksViendoLastTV) {
                case TICK_PASO_A_ROJO_3:
                case TICK_PASO_A_ROJO_2:
                case TICK_PASO_A_ROJO_1:
                    m_pBicho.GetVista().SetRGBTrazaLaser(m_ucLastR, m_ucLastG, m_ucLastB);
                    break;

                case TICK_PASO_A_AZUL_2:
                case TICK_PASO_A_AZUL_1:
                    m_pBicho.GetVista().SetRGBTrazaLaser(R_FACIL, G_FACIL, B_FACIL);
                    break;
            }
        }
    }

    /// <summary>
    /// Turns the newest unread footprint into EV_VEB_PISADA (950) when nothing higher is held.
    /// </summary>
    public void MiraSiHayPisadas(TSensacion pSensacion) {
        if (m_Pisadas.HayNuevaPisada()) {
            TPisadaInfo PisaInfo = new TPisadaInfo();
            MiraSiHayPisadas_DP.DP_NULL();
            m_Pisadas.GetPisadaMasReciente(PisaInfo, MiraSiHayPisadas_DP);

            if (TestHaceCasoAEvento(TEvento.EV_VEB_PISADA)) {
                if (ms_TblEventos[(int)TEvento.EV_VEB_PISADA].bEstresa)
                    m_bNerviosismoCreado = true;
                if (ms_TblEventos[(int)pSensacion.Evento].iPrioridad < ms_TblEventos[(int)TEvento.EV_VEB_PISADA].iPrioridad) {
                    MachacaSensacion(pSensacion);
                    pSensacion.Evento = TEvento.EV_VEB_PISADA;
                    pSensacion.SensaPisada.PisadaInfo = PisaInfo;
                    pSensacion.SensaPisada.DescPos.CopyFrom(MiraSiHayPisadas_DP);
                }
            }
        }
    }
    /// <summary>
    /// A round is needed when the precalculated vista or oído says so, messages are queued, a new
    /// footprint arrived or registrations await answers.
    /// </summary>
    public bool TestHaceFaltaQueMireAlgo() {
        return     Globals.g_pMundo.GetPreCalcVistas().HayQueCalcularVistaBicho(m_pBicho) 
                || Globals.g_pMundo.GetPreCalcOido().HayQueCalcularOidoBicho(m_pBicho) 
                || m_pCjtoEventosPorMensaje.Cuenta() > 0 || m_Pisadas.HayNuevaPisada() 
                || m_ListaRegID.Cuenta() != 0;
    }
}
