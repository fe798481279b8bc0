public partial class CComporDoberman
{
    /// <summary>
    /// Values index ms_TblEstadoParam and are saved as a byte, so the table has to follow any added
    /// or reordered state; NUM_ESTADOS is only a count.
    /// </summary>
    enum TEstado
    {
        ST_INICIO, ST_SIGUIENDORUTA, ST_YENDO_A_ALIADO, ST_YENDO_A_ULTIMO_PUNTO_ALIADO, ST_BUSCANDO_ALIADO,
        ST_ATACANDO_ALIADO, ST_YENDO_A_COMIDA, ST_COMIENDO, ST_ATENDIENDO_PASOS, ST_ATENDIENDO_RUIDO, ST_MUERTO,
        ST_ATONTADO, ST_LADRANDO_A_ALIADO, ST_LADRANDO_A_DUMMY, ST_ESPERANDO, ST_DURMIENDO, ST_HUYENDO_ATROPELLO,
        ST_ATENDIENDO_HABITACULO, ST_HERIDO, NUM_ESTADOS
    };


    /// <summary>
    /// Selects what Ladra does for each kind of bark.
    /// </summary>
    enum TTipoLadrido
    {
        LADRIDO_NORMAL,     //! Ladrido de callejeo imbécil
        LADRIDO_ALARMA,     //! Ladrido de haber encontrado bicho target
        LADRIDO_DANO
    };


    /// <summary>
    /// Declaration order is the priority, and a lower value beats a higher one. EV_NULO comes last,
    /// so it loses every comparison and serves both as the empty event and as the most permissive
    /// threshold.
    /// </summary>
    public enum TTipoEvento
    {
        EV_VEO_ALIADO,        //! He visto aliado.
        EV_VEO_ALIADO_DUMMY,  //! El dummy me ha visto
        EV_VEO_HABITACULO, 
        EV_VEO_PERRO,         //! He visto perro.
        EV_SIENTO_COMIDA,     //! He olido algo de comidas
        EV_OIGO_PASOS,        //! He oido pasos.
        EV_OIGO_RUIDO,        //! He oido ruido.
        EV_NULO               //! ¿No me ha llegado ningún evento?
    };


    /// <summary>
    /// One candidate or chosen event: a creature or a dummy, never both, plus the position it came
    /// from.
    /// </summary>
    class TEvento
    {
        public TTipoEvento m_eTipoEvento;       //! Tipo del evento

        public CBicho m_pBicho;            //! Bicho que ha generado el evento
        public CDummy m_pDummy;
        public TDescriptorPosicion m_DescPos    //! Posición de donde ha venido el evento
            = new TDescriptorPosicion();

        /// <summary>
        /// Starts as EV_NULO, the empty event, which any real event beats.
        /// </summary>
        public TEvento()
        {
            m_pBicho = null;

            m_eTipoEvento = TTipoEvento.EV_NULO;

            m_DescPos.pSector = null;
        }


        public void Asigna(CBicho pBicho, TDescriptorPosicion DescPos, TTipoEvento eTipoEvento)
        {
            m_eTipoEvento = eTipoEvento;
            m_pBicho = pBicho;
            m_pDummy = null;
            m_DescPos.CopyFrom(DescPos);
        }

        public void Asigna(CDummy pDummy, TDescriptorPosicion DescPos, TTipoEvento eTipoEvento)
        {
            m_eTipoEvento = eTipoEvento;
            m_pBicho = null;
            m_pDummy = pDummy;
            m_DescPos.CopyFrom(DescPos);
        }


        /// <summary>
        /// Sound events carry only a position and a sector, so both references are cleared.
        /// </summary>
        public void Asigna(TVector3 Posicion, TSector pSector, TTipoEvento eTipoEvento)
        {
            m_eTipoEvento = eTipoEvento;
            m_pBicho = null;
            m_pDummy = null;
            m_DescPos.Posicion = Posicion;
            m_DescPos.pSector = pSector;
        }


        /// <summary>
        /// Copies type and references, and copies the descriptor into this event's own instance.
        /// </summary>
        public void Asigna(TEvento Evento)
        {
            m_eTipoEvento = Evento.m_eTipoEvento;
            m_pBicho = Evento.m_pBicho;
            m_pDummy = Evento.m_pDummy;
            m_DescPos.CopyFrom(Evento.m_DescPos);
        }


        public void CopyFrom(TEvento aSrc)
        {
            Asigna(aSrc);
        }
    };


    /// <summary>
    /// Per-state threshold: only events with a strictly lower TTipoEvento value may interrupt the
    /// state.
    /// </summary>
    class TEstadoParam
    {
        public TTipoEvento nPrioridad;    //! Cuál es la prioridad del estado
    };


    /// <summary>
    /// One entry per TEstado in declaration order, indexed by the state's integer value. States
    /// whose threshold is EV_VEO_ALIADO, such as ST_ATACANDO_ALIADO, block every event, since no
    /// value is lower; EV_NULO entries let any event through.
    /// </summary>
    static TEstadoParam[] ms_TblEstadoParam = new TEstadoParam[]{
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_NULO},	//! ST_INICIO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_NULO},	//! ST_SIGUIENDORUTA
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_VEO_ALIADO_DUMMY}, //! ST_YENDO_A_ALIADO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_VEO_PERRO},	//! ST_YENDO_A_ULTIMO_PUNTO_ALIADO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_VEO_PERRO},	//! ST_BUSCANDO_ALIADO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_VEO_ALIADO},	//! ST_ATACANDO_ALIADO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_SIENTO_COMIDA},	//! ST_YENDO_A_COMIDA
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_SIENTO_COMIDA},	//! ST_COMIENDO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_OIGO_RUIDO},	//! ST_ATENDIENDO_PASOS
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_NULO},	//! ST_ATENDIENDO_RUIDO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_VEO_ALIADO},	//! ST_MUERTO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_VEO_ALIADO},	//! ST_ATONTADO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_OIGO_RUIDO},	//! ST_LADRANDO_A_ALIADO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_OIGO_RUIDO},	//! ST_LADRANDO_A_DUMMY
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_NULO},	//! ST_ESPERANDO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_NULO},	//! ST_DURMIENDO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_VEO_ALIADO},	//! ST_HUYENDO_ATROPELLO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_VEO_HABITACULO},	//! ST_ATENDIENDO_HABITACULO
		new TEstadoParam{ nPrioridad = TTipoEvento.EV_VEO_ALIADO},	//! ST_HERIDO
    };
}
