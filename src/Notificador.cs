/*
 * Keeps a registry of subscribers to numbered game events and fans each launched event out to
 * them, then to a fixed chain of world, application and game managers. Init reads per-event repeat
 * rules from an ESPECIALES configuration section: an event with REPETIR false fires only once, and
 * one with REPETIR true gets a cooldown that each launch resets and Run counts down. Subscriptions
 * keep a token beside their reference, and only the token is saved, so PostCargaBichos must rebind
 * references after loading and before any event is launched. COperacion and its subclasses are
 * configurable actions: Init reads parameters, Exec acts, and Serialise saves the base ok flag
 * before the subclass fields.
 */
using System;

/// <summary>
/// Unusable until Init succeeds. End releases the state, and a later Init first calls End, so the
/// object can be rebuilt more than once.
/// </summary>
public class CNotificador : ISavRWSerialise
{
    /// <summary>
    /// Estado del objeto, si es false, el objeto no es utilizable
    /// </summary>
    bool m_bOk;

    /// <summary>
    /// Para comprobar si un evento se tiene que lanzar o no. Spliteamos las tablas para no comprobar constantemente si es F o no.
    /// </summary>
    uint m_uCantEventosConInfoEspecial;
    /// <summary>
    /// Its length equals m_uCantEventosConInfoEspecial after Init. Run and
    /// BuscarEvEnTablaInfoEspecial loop by that count rather than by the array length, so the two
    /// must agree, and Serialise saves them separately.
    /// </summary>
    TInfoEspecial[] m_paInfoEvEspeciales;

    /// <summary>
    /// Shared iterator used by PostCargaBichos, DesRegistra and EstaRegistrado, each of which sets
    /// it and ends it before returning. PropagarEvento walks the list with a local iterator
    /// instead, so its position is kept apart from this one.
    /// </summary>
    CLinkedListPtrIterator<TRegItem> m_TRegItem_Iter = new CLinkedListPtrIterator<TRegItem>();
    /// <summary>
    /// Registra does not search this list for an existing entry itself. Whether a duplicate is
    /// refused depends only on Inserta.
    /// </summary>
    CLinkedListPtr<TRegItem> m_Receptores = new CLinkedListPtr<TRegItem>();


    /// <summary>
    /// Constructor de la clase, deja el objeto sin inicializar
    /// </summary>
    public CNotificador() { m_bOk = false; }

    /// <summary>
    /// Prepara el objeto y le asigna memoria
    /// </summary>
    /// <param name="pMsb"> puntero a una referencia del archivo de configuración </param>
    /// <returns> returns 0 ok, >0 error </returns>

    public int Init(CMsb pMsb)
    {
        // With a null pMsb, or no ESPECIALES section, err stays 0 and the object becomes usable
        // with an empty rule table.
        int err = 0;
        End();
        BorraVars();

        if (pMsb != null)
        {
            CMsb seccion = pMsb.FindKey("ESPECIALES");
            if (seccion != null && seccion.GetNumIndexed() > 0)
            {
                m_uCantEventosConInfoEspecial = (uint)seccion.GetNumIndexed();
                // The loop below writes into the elements in place, so every slot must already
                // hold a TInfoEspecial instance.
                m_paInfoEvEspeciales = Arrays.NewArray<TInfoEspecial>(m_uCantEventosConInfoEspecial);
                // Evento a evento
                for (uint ui = 0; ui < m_uCantEventosConInfoEspecial; ui++)
                {
                    CMsb pItem = seccion.GetByIndex((int)ui);
                    TInfoEspecial pEv = m_paInfoEvEspeciales[ui];
                    // EVENTO is mandatory. The loop never resets err, so any nonzero value it
                    // holds when checked leaves that entry at the constructor defaults and makes
                    // Init fail with m_bOk false.
                    string pszEvento = pItem.FindKeyedStr_OBL("EVENTO", ref err);
                    if (err == 0)
                    {
                        // The same name-to-id conversion is used by COperLanzaEvento, so the ids
                        // compared in BuscarEvEnTablaInfoEspecial come from matching names.
                        pEv.uEv = Base.Str2Fli(pszEvento);
                        // Defaults are REPETIR true and TIEMPO_NO_REPETIR 0. A cooldown of 0 means
                        // LanzarEvento resets the counter to 0, so the next launch is not held
                        // back.
                        pEv.bRepetir = pItem.FindKeyedBool("REPETIR", true);
                        pEv.iTiempoNoRepetir = pItem.FindKeyedInt("TIEMPO_NO_REPETIR", 0);
                        pEv.bYaLanzado = false;
                        pEv.iContTiempoNoRepetir = 0;
                    }
                }
            }
        }
        m_bOk = (err == 0);
        return err;
    }

    /// <summary>
    /// Libera la memoria reservada del objeto
    /// </summary>
    /// <returns></returns>
    public void End()
    {
        if (IsOk())
        {
            m_bOk = false;
            LiberaVars();
        }
    }
    /// <summary>
    /// Indica si el objeto es ok o no 
    /// </summary>
    /// <returns></returns>
    public bool IsOk() { return m_bOk; }


    /// <summary>
    /// Call after loading, once world entities and script groups exist. TRegItem saves only Ev,
    /// Tipo and sToken, so this restores pRm or pGrupo from the token. PropagarEvento calls through
    /// those references directly.
    /// </summary>
    public void PostCargaBichos()
    {
        m_TRegItem_Iter.Set(m_Receptores, true);
        for (; !m_TRegItem_Iter.IsAtEnd; m_TRegItem_Iter++)
        {
            TRegItem pReg = (TRegItem)m_TRegItem_Iter;
            switch (pReg.Tipo)
            {
                case TTipoReg.TR_RECEPTORMENSAJES:
                    pReg.pRm = Globals.g_pMundo.GetEnteOBichoPorToken(pReg.sToken, true);
                    break;
                case TTipoReg.TR_GRUPOSCRIPT:
                    pReg.pGrupo = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName(pReg.sToken);
                    break;
                default: break;
            }
        }
        m_TRegItem_Iter.End();
    }

    /// <summary>
    /// Descuenta el tiempo de no repetir de los eventos con información especial
    /// </summary>
    public void Run()
    {
        // Each call lowers every running cooldown by one. Example: TIEMPO_NO_REPETIR 3 gives a
        // counter of 3 after a launch, and three Run calls bring it to 0, after which the event
        // can propagate again.
        for (uint ui = 0; ui < m_uCantEventosConInfoEspecial; ui++)
        {
            TInfoEspecial pEv = m_paInfoEvEspeciales[ui];
            if (pEv.bRepetir && pEv.iContTiempoNoRepetir > 0)
            {
                pEv.iContTiempoNoRepetir--;
            }
        }
    }

    /// <summary>
    /// Suscribe un receptor de mensajes a un evento
    /// </summary>
    /// <returns> returns 0 ok, >0 error </returns>
    public int Registra(uint _ev, CReceptorMensajes _rm)
    {
        TRegItem pReg = new TRegItem();
        pReg.Ev = _ev;
        pReg.pRm = _rm;
        pReg.sToken = "";
        pReg.Tipo = TTipoReg.TR_RECEPTORMENSAJES;
        // The token is what survives a save, and PostCargaBichos looks the receiver up by it.
        pReg.sToken = _rm.GetToken();
        // Returns 1 when the list refuses the entry and 0 otherwise.
        if (!m_Receptores.Inserta(pReg))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Suscribe un grupo de script a un evento
    /// </summary>
    /// <returns> returns 0 ok, >0 error </returns>
    public int Registra(uint Ev, CGrupoScript pGrupo)
    {
        TRegItem pReg = new TRegItem();
        pReg.Ev = Ev;
        pReg.pGrupo = pGrupo;
        pReg.sToken = "";
        pReg.Tipo = TTipoReg.TR_GRUPOSCRIPT;
        // The group name acts as the token, and PostCargaBichos resolves it with GetGrupoByName.
        pReg.sToken = pGrupo.GetNombreString();
        if (!m_Receptores.Inserta(pReg))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Quita la primera suscripción del grupo de script
    /// </summary>
    /// <returns> returns 0 ok, 1 si no estaba registrado </returns>
    public int DesRegistra(uint Ev, CGrupoScript pGrupo)
    {
        // Matches on type and group reference only; Ev is not compared. The first matching entry
        // is removed whatever event it was registered for, and setting err to 0 ends the loop
        // after that one removal.
        int err = 1;
        m_TRegItem_Iter.Set(m_Receptores, true);
        while (!m_TRegItem_Iter.IsAtEnd && err == 1)
        {
            TRegItem pReg = (TRegItem)m_TRegItem_Iter;
            if (pReg.Tipo == TTipoReg.TR_GRUPOSCRIPT && pReg.pGrupo == pGrupo)
            {
                m_TRegItem_Iter.BorraAct();
                err = 0;
            }
            m_TRegItem_Iter++;
        }
        m_TRegItem_Iter.End();
        return err;
    }

    /// <summary>
    /// Indica si el grupo de script está suscrito al evento
    /// </summary>
    public bool EstaRegistrado(uint Ev, CGrupoScript pGrupo)
    {
        // Reference equality on the group, plus the event id and the type. Entries from the
        // CReceptorMensajes overload never match here.
        bool bEsta = false;
        m_TRegItem_Iter.Set(m_Receptores, true);
        while (!m_TRegItem_Iter.IsAtEnd && !bEsta)
        {
            TRegItem pReg = (TRegItem)m_TRegItem_Iter;
            if (pReg.Ev == Ev && pReg.Tipo == TTipoReg.TR_GRUPOSCRIPT && pReg.pGrupo == pGrupo)
            {
                bEsta = true;
            }
            m_TRegItem_Iter++;
        }
        m_TRegItem_Iter.End();
        return bEsta;
    }

    /// <summary>
    /// Propaga un evento específico a todos los receptores de de mensajes que estén interesados en él.
    /// </summary>
    /// <returns></returns>
    public bool LanzarEvento(uint Ev)
    {
        // Returns true only when the event was propagated. The cooldown reset below runs even when
        // propagation was refused.
        bool bProp = false;
        TInfoEspecial pInfoEv = BuscarEvEnTablaInfoEspecial(Ev);
        if (SePuedePropagarEvento(pInfoEv, Ev, true))
        {
            PropagarEvento(Ev, pInfoEv);
            bProp = true;
        }

        // Because this runs whether or not the event propagated, a launch attempted while the
        // cooldown is still running restarts it. Example: cooldown 3, counter at 1, launch
        // refused, and the counter goes back to 3. A REPETIR true event launched again from inside
        // a handler still sees the old counter value, since the reset comes after PropagarEvento.
        if (pInfoEv != null && pInfoEv.bRepetir)
        {
            pInfoEv.iContTiempoNoRepetir = pInfoEv.iTiempoNoRepetir;
        }

        return bProp;
    }

    /// <summary>
    /// Necesario para guardar y cargar las partidas
    /// </summary>
    /// <param name="_pRW"></param>
    /// <returns></returns>
    public int Serialise(ISavRW _pRW)
    {
        // The read order must match the write order: ok flag, count, receiver list, rule array.
        // Receiver references are not part of the stream.
        m_bOk = _pRW.savType(m_bOk);
        m_uCantEventosConInfoEspecial = _pRW.savType(m_uCantEventosConInfoEspecial);

        _pRW.SavSerialiseList<TRegItem>(m_Receptores);
        m_paInfoEvEspeciales = _pRW.savSerialiseArray<TInfoEspecial>(m_paInfoEvEspeciales);
        return 0;
    }

    /// <summary>
    /// Libera memoria reservada
    /// </summary>
    /// <returns></returns>
	void LiberaVars() { m_Receptores.Init(); m_paInfoEvEspeciales = null; }

    /// <summary>
    /// Rellena a 0 toda la información
    /// </summary>
    /// <returns></returns>
	void BorraVars()
        {
            // Setting the count to zero turns the Run and lookup loops into no-ops until Init
            // builds a new array.
            m_Receptores.End();
            m_paInfoEvEspeciales = null;
            m_uCantEventosConInfoEspecial = 0;
        }


    /// <summary>
    /// Se lanza el evento a todos los suscriptores y cuando termina hace otras cosas
    /// </summary>
    /// <param name="Ev"></param>
    /// <param name="pInfoEv"></param>
    void PropagarEvento(uint Ev, TInfoEspecial pInfoEv)
    {
        // An event with REPETIR false is marked as launched before it propagates. This blocks
        // every later launch, including one made from inside a handler.
        if (pInfoEv != null)
        {
            if (!pInfoEv.bRepetir)
            {
                pInfoEv.bYaLanzado = true;
            }
        }

        // A local iterator, so a handler that uses the shared member iterator does not move this
        // walk.
        CLinkedListPtrIterator<TRegItem> iTReg = new CLinkedListPtrIterator<TRegItem>(m_Receptores, true);


        for (/**/; !iTReg.IsAtEnd; iTReg++)
        {
            TRegItem pReg = (TRegItem)iTReg;
            // Only entries registered for this event id are notified. Receivers get MSG_TRIGGER
            // carrying the id, and groups get NotificaEvento.
            if (Ev == pReg.Ev)
                {
                    switch (pReg.Tipo)
                    {
                        case TTipoReg.TR_RECEPTORMENSAJES:
                            pReg.pRm.RecibeMensaje((int)TMensaje.MSG_TRIGGER, new MsgTypeContainer(Ev));
                            break;
                        case TTipoReg.TR_GRUPOSCRIPT:
                            pReg.pGrupo.NotificaEvento(Ev);
                            break;
                        default: break;
                    }
                }

        }
        iTReg.End();

        // After the subscribers, every propagated event reaches this fixed chain of managers in
        // this order, whether or not anything subscribed to it.
        CIntendencia pIntendencia = Globals.g_pMundo.GetIntendencia();

        Globals.g_pMundo.GetGestorGruposScript().RecibeEvento(Ev);

        // A la aplicación
        Globals.g_pGestorAplicacion.RecibeEventoJuego(Ev);

        pIntendencia.GetListaReglas().RecibeEvento(Ev);

        pIntendencia.GetInfoJug().RecibeEvento(Ev);

        pIntendencia.GetIntendenciaLocal().RecibeEvento(Ev);
        pIntendencia.interludios_notif_ev(Ev);
        // A las supra-interfaces
        Globals.g_pJuego.GetSupraInterfaz().RecibeEventoIntendencia(Ev);
        // Al gestor de briefings
        Globals.g_pJuego.GetGestorBriefings().RecibeEvento(Ev);

    }


    /// <summary>
    /// En base al evento, no-repetir y la intendencia local miro si se puede propagar
    /// </summary>
    /// <param name="pInfoEv"></param>
    /// <param name="uEv"></param>
    /// <param name="bDecirloEnHistDebugSiNoSePuede"></param>
    /// <returns></returns>
    bool SePuedePropagarEvento(TInfoEspecial pInfoEv, uint uEv, bool bDecirloEnHistDebugSiNoSePuede = false)
    {
        // Three conditions can veto propagation: a once-only event that has already fired, a
        // repeatable event whose cooldown is running, or a refusal from the local intendencia.
        // bYaLanzado matters only when REPETIR is false, and the counter only when it is true.
        bool bPropagar = true;
        if (pInfoEv != null)
        {
            if (!pInfoEv.bRepetir && pInfoEv.bYaLanzado)
            {
                bPropagar = false;
            }

            if (pInfoEv.bRepetir && pInfoEv.iContTiempoNoRepetir > 0)
            {
                bPropagar = false;
            }
        }
        // Consulted for every event, including ones with no entry in the rule table.
        if (!Globals.g_pMundo.GetIntendencia().GetIntendenciaLocal().SePuedePropagarEvento(uEv))
        {
            bPropagar = false;
        }

        return bPropagar;
    }


    /// <summary>
    /// Si el evento de consulta : Ev está en la tabla de eventos con información especial, lo devuelve, si no devuelve null
    /// </summary>
    /// <param name="Ev"></param>
    /// <returns></returns>
    TInfoEspecial BuscarEvEnTablaInfoEspecial(uint Ev)
    {
        // Linear search where the first match wins. If the configuration lists the same EVENTO
        // twice, the later entry is never consulted.
        for (uint ui = 0; ui < m_uCantEventosConInfoEspecial; ui++)
        {
            TInfoEspecial pEv = m_paInfoEvEspeciales[ui];
            if (pEv.uEv == Ev) return pEv;
        }
        return null;
    }

    /// <summary>
    /// Suscripción de un receptor o grupo de script a un evento
    /// </summary>
    class TRegItem : ISavRWSerialise
    {
        /// <summary>
        /// Only one of pRm and pGrupo is meaningful for an entry, chosen by Tipo.
        /// </summary>
        public uint Ev;
        public TTipoReg Tipo;
        public string sToken;
        public CReceptorMensajes pRm;
        public CGrupoScript pGrupo;

        /// <summary>
        /// References are not saved. After loading, PostCargaBichos rebuilds them from sToken.
        /// </summary>
        public int Serialise(ISavRW _pRW)
        {
            Ev = _pRW.savType(Ev);
            // The type is stored in one byte, which holds both enum values, 0 and 1.
            Tipo = (TTipoReg)_pRW.savType((byte)Tipo);
            sToken = _pRW.savStandardSerialise(sToken);
            return 0;
        }

        public TRegItem()
        {
            pRm = null;
            pGrupo = null;
        }
    }

    /// <summary>
    /// Información de repetición de un evento
    /// </summary>
    class TInfoEspecial : ISavRWSerialise
    {
        /// <summary>
        /// iContTiempoNoRepetir is the running cooldown and iTiempoNoRepetir the value it is reset
        /// to. bYaLanzado records that a once-only event has fired.
        /// </summary>
        public uint uEv;
        public int iTiempoNoRepetir;
        public bool bRepetir;
        public int iContTiempoNoRepetir;
        public bool bYaLanzado;

        public TInfoEspecial()
        {
            iTiempoNoRepetir = 0;
            bRepetir = false;
            iContTiempoNoRepetir = 0;
            bYaLanzado = false;
        }

        /// <summary>
        /// The fired flag and the running counter are saved too, so once-only and cooldown state
        /// carry over across a save.
        /// </summary>
        public int Serialise(ISavRW _pRW)
        {
            uEv = _pRW.savType(uEv);
            iTiempoNoRepetir = _pRW.savType(iTiempoNoRepetir);
            bRepetir = _pRW.savType(bRepetir);
            iContTiempoNoRepetir = _pRW.savType(iContTiempoNoRepetir);
            bYaLanzado = _pRW.savType(bYaLanzado);
            return 0;
        }
    }

    enum TTipoReg : int
    {
        TR_RECEPTORMENSAJES = 0,
        TR_GRUPOSCRIPT = 1,
    }
}
/// <summary>
/// Base of the configurable actions. The expected order is Init, then AntesPrimerRun or
/// PostCargaBichos for subclasses that resolve units by token, then Exec any number of times.
/// </summary>
public class COperacion
	{
        /// <summary>
        /// Static, so a single CFlags is shared by every operation instance of every subclass.
        /// COperCambiaFlagIntendencia writes numbered flags here.
        /// </summary>
        protected static CFlags m_Flag = new CFlags();
		protected bool m_bOk;
		public  COperacion() { m_bOk = false; }
		public bool IsOk()  { return m_bOk; }
        public virtual void End()
        {
            if (m_bOk)
            {
                m_bOk = false;
            }
        }
        /// <summary>
        /// Ignores its argument and always succeeds. Subclasses call it to set m_bOk before reading
        /// their own keys.
        /// </summary>
        public virtual int Init(CMsb UnnamedParameter)
        {
            m_bOk = true; return 0;
        }

        public virtual void Exec()
        {

        }


        public virtual void AntesPrimerRun()
        {

        }

        public virtual void PostCargaBichos()
        {

        }

        /// <summary>
        /// Saves only m_bOk. Subclasses call this first and then save their fields only when IsOk,
        /// so on reading the flag must be restored before they test it, and an operation saved
        /// while not ok carries no fields.
        /// </summary>
        public virtual int Serialise(ISavRW _pRW)
        {
            if (_pRW.IsReading())
            {
                BorraVars();
            }
            m_bOk = _pRW.savType(m_bOk);
	        return 0;
        }

        /// <summary>
        /// Private and not virtual, so this empty method is the only one base Serialise calls.
        /// Subclasses' methods of the same name are separate.
        /// </summary>
        void BorraVars()
        {

        }

        void LiberaVars()
        {

        }
        //Métodos estaticos para acceder a las operaciones de forma "comoda"
        public static string RegistroName(COperacion pObj)
        {
            return Int_RegistroOperaciones.GetTipoOperacion(pObj);
        }

        public static COperacion RegistroCreate(string pszNombre)
        {
            return Int_RegistroOperaciones.CreaOperacion(pszNombre);
        }

	}
public class COperCambiaFlagsSectores : COperacion
{
	public override int Init(CMsb Par)
	{
		int Err = base.Init(Par);

		BorraVars();
		return Err;
	}
	public override void Exec()
	{

	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		return 0;

	}

	/// <summary>
	/// ORs together the sector flag of each indexed child's name. Names whose lookup sets Err are
	/// skipped, and a null Par gives 0. Example: children whose flags are 1 and 4 give 5.
	/// </summary>
	uint LeeFlagsDeMsb(CMsb Par)
		{
			uint Val = 0;
			if (Par != null)
			{
				int iNum = Par.GetNumIndexed();
				for (int i = 0; i != iNum; i++)
				{
					string szNombre = Par.GetByIndex(i).GetStr();
					int Err = 0;
					uint FlagSec = TSector.GetFlagSectorPorNombre(szNombre, true, ref Err);
					if (Err == 0)
					{
						Val |= FlagSec;
					}
					
				}
			}
			return Val;
		}


    void BorraVars()
		{
		}
		void LiberaVars()
		{
		}

	public COperCambiaFlagsSectores()
	{

	}

}
public class COperCambiaFlagIntendencia : COperacion
{
    /// <summary>
    /// Sentinel meaning FLN was not given, which selects the named-flag path.
    /// </summary>
    const int NO_FLAG = -1;
        uint m_uIdFlag;
		Boolean m_bSetFlag;
		int m_IndFL;

	public override int Init(CMsb Par)
	{
		// Clearing first sets m_bSetFlag to true. Only a SETALVALOR equal to 0 makes it false, and
		// any other value, or no key at all, keeps true.
		BorraVars();
		int Err = base.Init(Par);
		if (Err == 0)
		{
		    // With FLN present the numbered flag in the shared static m_Flag is used. Otherwise
		    // NOMBREFLAG is resolved to an id in the intendencia flags.
		    m_IndFL = Par.FindKeyedInt("FLN", NO_FLAG);
            if (m_IndFL == NO_FLAG)
            {
                string pszFlag = Par.FindKeyedStr("NOMBREFLAG", "");
                m_uIdFlag = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(pszFlag);
                if (m_uIdFlag == uint.MaxValue)
                {
                    Err = 0;
                }
            }

            
            CMsb pMsb = Par.FindKey("SETALVALOR");
			if (pMsb != null)
			{
				if (pMsb.GetInt() == 0)
				{
					m_bSetFlag = false;
				}

			}

		}
        return Err;

	}
	public override void Exec()
	{

        //Los indices de flags por encima de 32 no entran por 32 bit uint, por tanto pongo otra forma de almacenar
        //en caso -1, flag local típico
        if (m_IndFL == NO_FLAG)
        {
            Globals.g_pMundo.GetIntendencia().GetFlags().SetTrueFalse(m_uIdFlag, m_bSetFlag);
        }
        else
        {
            m_Flag.ActualizarFlagNum(m_IndFL, m_bSetFlag);
        }
    }

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
			// All three fields are saved whichever mode is active, and on reading m_IndFL again
			// picks the branch in Exec.
			m_uIdFlag = _pRW.savType(m_uIdFlag);
			m_bSetFlag = _pRW.savType(m_bSetFlag);
			m_IndFL = _pRW.savType(m_IndFL);
		}
		return 0;

	}

    void BorraVars()
		{
			m_uIdFlag = 0;
			m_bSetFlag = true;
			m_IndFL = NO_FLAG;
	}
		void LiberaVars()
		{
		}

	public COperCambiaFlagIntendencia()
	{

	}

}
public class COperMataBicho : COperacion
{
	CBicho m_pBicho;
		string m_szTokenBicho;

	

	public override int Init(CMsb Par)
	{
		// BorraVars does not touch m_bOk, so calling it after base Init, as here, or before it, as
		// in other subclasses, has the same result.
		int Err = base.Init(Par);
		BorraVars();
		if (Err == 0)
		{
			 m_szTokenBicho = Par.FindKeyedStr("BICHO", "");
		}
		return Err;

	}
	public override void Exec()
	{
		// The unit is looked up by token on the first Exec and then cached. If no unit has the
		// token, nothing is sent.
		if (m_pBicho == null)
		{
			m_pBicho = Globals.g_pMundo.GetBichoPorToken(m_szTokenBicho, true);
		}

		CImpacto pImp = new CImpacto();
		pImp.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
		TMsgImpacto MsgImp = new TMsgImpacto();
		MsgImp.pImpacto = pImp;
		if (m_pBicho != null)
		{
			m_pBicho.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, MsgImp);
		}
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
			// Only the token is saved. On reading, BorraVars has cleared m_pBicho, so Exec looks
			// the unit up again.
			m_szTokenBicho = _pRW.savStandardSerialise( m_szTokenBicho);
		}
		return 0;

	}

	void BorraVars()
		{
			m_pBicho = null;
			m_szTokenBicho = "";

		}
		void LiberaVars()
		{
		}

	public COperMataBicho()
	{

	}

}
public class COperLanzaEvento : COperacion
{
	uint m_uEvento;

	public override int Init(CMsb Par)
	{
		int Err = base.Init(Par);
		BorraVars();
		if (Err == 0)
		{
			string pszNomEvento = Par.FindKeyedStr("EVENTO", "");
			// The event name goes through the same Str2Fli conversion used by CNotificador for its
			// EVENTO keys.
			m_uEvento = Base.Str2Fli(pszNomEvento);
		}
		return Err;

	}
	public override void Exec()
	{
		Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEvento);
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
			m_uEvento = _pRW.savType(m_uEvento);
		}
		return 0;

	}

	void BorraVars()
		{
			m_uEvento = 0;
		}
		void LiberaVars()
		{
		}

	public COperLanzaEvento()
	{

	}

}
public class COperActivaAlarma : COperacion
{
	Boolean m_bActivar;
		int m_iTiempo;
		uint m_uIndAlarma;

	public override int Init(CMsb Par)
	{
		BorraVars();
		int Err = base.Init(Par);
		if (Err == 0)
		{
			m_bActivar = Par.FindKeyedBool("ACTIVAR", true);
			// TIEMPO and ALARMA are mandatory. A missing TIEMPO sets Err, but the ALARMA read and
			// the index lookup still run.
			m_iTiempo = Par.FindKeyedInt_OBL("TIEMPO", ref Err);
			string pszAlarma = Par.FindKeyedStr_OBL("ALARMA", ref Err);
			// The alarm is resolved to an index once, at Init, so the alarm manager must already
			// know the alarm then.
			m_uIndAlarma = Globals.g_pMundo.GetIntendencia().GetGestorAlarmas().GetIndAlarma(pszAlarma, true);
		}
		return Err;

	}
	public override void Exec()
	{
		CIntGestorAlarmas pGestorAlarmas = Globals.g_pMundo.GetIntendencia().GetGestorAlarmas();

            if (m_bActivar == true)
            {
                pGestorAlarmas.GetAlarma(m_uIndAlarma).Activar(m_iTiempo);
            }
            else
            {
                pGestorAlarmas.GetAlarma(m_uIndAlarma).Desactivar();
            }

	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
			m_bActivar = _pRW.savType(m_bActivar);
			m_iTiempo = _pRW.savType(m_iTiempo);
			// The index is saved rather than the name, so after loading it must still refer to the
			// same alarm.
			m_uIndAlarma = _pRW.savType(m_uIndAlarma);
		}
		return 0;

	}

	void BorraVars()
		{
			m_bActivar = true;
			m_iTiempo = 0;
			m_uIndAlarma = 0;

	}
		void LiberaVars()
		{
		}

	public COperActivaAlarma()
	{

	}

}
public class COperInfoJug : COperacion
{
	CIntInfoJug.TTipoAccion m_TipoAccion;
		uint m_uIndInfo;

	public override int Init(CMsb Par)
	{
		BorraVars();
		int Err = base.Init(Par);
		if (Err == 0)
		{
			string pszInfoJug = Par.FindKeyedStr("INFOJUG", "");
			// Both the info entry and the action are resolved from names at Init. Exec passes the
			// stored pair to EjecutarAccion unchanged.
			m_uIndInfo = Globals.g_pMundo.GetIntendencia().GetInfoJug().GetIndInfo(pszInfoJug);

			if (Err == 0)
			{
				string pszTipoAccion = Par.FindKeyedStr("ACCION", "");
				m_TipoAccion = Globals.g_pMundo.GetIntendencia().GetInfoJug().GetTipoAccion(pszTipoAccion);
			}
		}
		return Err;

	}
	public override void Exec()
	{

		CIntInfoJug pInfoGestor = Globals.g_pMundo.GetIntendencia().GetInfoJug();

		pInfoGestor.EjecutarAccion(m_TipoAccion, m_uIndInfo);
	}

    public override int Serialise(ISavRW _pRW)
	{

		if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			// The action enum is saved through a uint.
			m_TipoAccion = (CIntInfoJug.TTipoAccion) _pRW.savType((uint) m_TipoAccion);
			m_uIndInfo = _pRW.savType(m_uIndInfo);
		}
		return 0;

	}


    void BorraVars()
	    {
            // The defaults, uint.MaxValue and TA_DESCONOCIDA, are what remain when a save holds no
            // fields because the operation was not ok.
            m_uIndInfo = uint.MaxValue;
		    m_TipoAccion = CIntInfoJug.TTipoAccion.TA_DESCONOCIDA;
	    }
	    void LiberaVars()
	    {
	    }

	public COperInfoJug()
	{

	}

}
public class COperScriptDestrucciones : COperacion
{
	uint m_uFliScript;

	public override int Init(CMsb Par)
	{
		BorraVars();
		int Err = base.Init(Par);
		if (Err == 0)
		{
			// FLI is mandatory. The converted id is what Exec passes to ActivaScriptEventos.
			string szFliScript = Par.FindKeyedStr_OBL("FLI", ref Err, "----");
			m_uFliScript = Base.Str2Fli(szFliScript);
		}
		return Err;
	}

	public override void Exec()
	{
        Globals.g_pMundo.ActivaScriptEventos(m_uFliScript);
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
			m_uFliScript = _pRW.savType(m_uFliScript);
		}
		return 0;

	}

	void BorraVars()
		{
			m_uFliScript = 0;
		}
		void LiberaVars()
		{
		}

	public COperScriptDestrucciones()
	{

	}

}
public class COperNotificaBriefing : COperacion
{
	string m_sMsg;
	public override int Init(CMsb Par)
	{

		BorraVars();
		int Err = base.Init(Par);
		if (Err == 0)
		{
			// MSG is mandatory. Exec sends the text to the application's message notification each
			// time it runs.
			m_sMsg = Par.FindKeyedStr_OBL("MSG", ref Err, "----");
		}
		return Err;

	}
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

    public override void Exec()
    {
        Globals.g_pGestorAplicacion.NotificaMensajeTexto(m_sMsg);
    }

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
			m_sMsg = _pRW.savStandardSerialise(m_sMsg);
		}
		return 0;

	}

    void BorraVars()
		{
			m_sMsg = "";
		}
		void LiberaVars()
		{
			m_sMsg = "";
		}

	public COperNotificaBriefing()
	{

	}

}
public class COperInsEnInventario : COperacion
{
        CBicho m_pBichoContenedor;
		CBicho m_pBichoAInsertar;
		string m_sBichoContenedor;
		string m_sBichoAInsertar;


	public override int Init(CMsb Par)
	{
		BorraVars();
		int Err = base.Init(Par);
		if (Err == 0)
		{
			 // Only tokens are read here. The references are resolved later, in AntesPrimerRun
			 // and, after a load, in PostCargaBichos, because Serialise saves only the tokens and
			 // reading clears the references.
			 m_sBichoAInsertar = Par.FindKeyedStr("BICHO", "");
			 m_sBichoContenedor = Par.FindKeyedStr("BICHO_CONTENEDOR", "");

		}
        return Err;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	/// <summary>
	/// If the inserted unit fits in the container's inventory, it is inserted. Otherwise it is
	/// teleported to the container's position, angle, scenario and sector. Both references must
	/// have been resolved before this runs.
	/// </summary>
	public override void Exec()
	{
		if (m_pBichoContenedor.CompruebaSiCabeEnInventario(m_pBichoAInsertar))
		{
			m_pBichoContenedor.InsertaEnInventario(m_pBichoAInsertar, false, -1, -1);
		}
		else
		{
			m_pBichoAInsertar.Teleport(m_pBichoContenedor.GetPos(),m_pBichoContenedor.GetAngulo(),(uint)m_pBichoContenedor.m_nEscenario, m_pBichoContenedor.GetSector(), true);
		}
	}

	public override void AntesPrimerRun()
	{
		GetBichosPorToken();
	}

	public override void PostCargaBichos()
	{
		GetBichosPorToken();
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
            m_sBichoContenedor= _pRW.savStandardSerialise(m_sBichoContenedor);
            m_sBichoAInsertar = _pRW.savStandardSerialise(m_sBichoAInsertar);

		}
		return 0;

	}

	void BorraVars()
		{
            m_sBichoAInsertar = "";
			m_sBichoContenedor = "";
			m_pBichoContenedor = null;
			m_pBichoAInsertar = null;
		}
		void LiberaVars()
		{
			m_sBichoAInsertar = "";
			m_sBichoContenedor = "";
		}
	void GetBichosPorToken()
		{
			m_pBichoContenedor = Globals.g_pMundo.GetBichoPorToken(m_sBichoContenedor, true);
			m_pBichoAInsertar = Globals.g_pMundo.GetBichoPorToken(m_sBichoAInsertar, true);
		}

	public COperInsEnInventario()
	{

	}

}
public class COperSustituyeBicho : COperacion
{
		string m_szTokenBichoQueDesaparece;
		string m_szTokenBichoQueAparece;
	

	public override int Init(CMsb Par)
	{
		// Both tokens are required, and an empty one makes Init return 1. When DESAPARECE is
		// empty, APARECE is not read and stays empty.
		int Err = base.Init(Par);

		BorraVars();
		if (Err == 0)
		{
			 m_szTokenBichoQueDesaparece = Par.FindKeyedStr("DESAPARECE","");
			//se necesitan los dos
			if (m_szTokenBichoQueDesaparece.Length == 0)
			{
				Err = 1;
			}
		}

		if (Err == 0)
		{
			 m_szTokenBichoQueAparece = Par.FindKeyedStr("APARECE", "");
			if (m_szTokenBichoQueAparece.Length == 0)
			{
				Err = 1;
			}
		}

		return Err;
	}
	public override void Exec()
	{
		//step 1 cogemos los bichos
		CBicho pBichoQueDesaparece;
		pBichoQueDesaparece = Globals.g_pMundo.GetBichoPorToken(m_szTokenBichoQueDesaparece, true);

		CBicho pBichoQueAparece = Globals.g_pMundo.GetBichoPorToken(m_szTokenBichoQueAparece, true);

		// If either token finds no unit, nothing changes.
		if (pBichoQueDesaparece != null && pBichoQueAparece != null)
		{
			TVector3 AuxVect;
			AuxVect = new TVector3();
			TAngulo  AuxAng;
			AuxAng = new TAngulo();
			//step 2 metemos el nuevo bicho en las listas
			Globals.g_pMundo.MeteBichoEnListas(pBichoQueAparece , 511u, true);
			//le pedimos que se limpie de flags
			pBichoQueAparece.GetFlags().ClearAll();
			pBichoQueAparece.SetPintable(true);
			//step 3 guardamos datos de la salida
			AuxVect = pBichoQueAparece.GetPos();
			AuxAng.CopyFrom(pBichoQueAparece.GetAngulo());
			TSector Sec = pBichoQueAparece.GetSector();
			//step 4 poemos a caldo los datos del uno al otro
			//step 4.1 el bicho nuevo que aparece a la posición y angulo-> antiguo
			pBichoQueAparece.SetPos(pBichoQueDesaparece.GetPos());
			pBichoQueAparece.SetAngulo(pBichoQueDesaparece.GetAngulo());
			pBichoQueAparece.SetSector(pBichoQueDesaparece.GetSector());
			//step 5 sacamos al antiguo de "pintable" y cambiamos sus datos de posición y angulo
			pBichoQueDesaparece.SetPintable(false);
			pBichoQueDesaparece.SetPos(AuxVect);
			pBichoQueDesaparece.SetAngulo(AuxAng);
			pBichoQueDesaparece.SetSector(Sec);
			//step 5.1 sacamos al antiguo de todas sus listas
			Globals.g_pMundo.SacaBichoDeListas(pBichoQueDesaparece, 511u, true);
			// le marcamos el flag destroy
			pBichoQueDesaparece.GetFlags().Set(67108864);
			//le preguntamos a la ventana camaraperseguidora, se le ha destruido su bicho, esto es antipatico pero hay ques er limpios!
			CGestorVentanasVisor pGestorVenVisores = Globals.g_pJuego.GetGestorVentanasVisor();
			if (pGestorVenVisores != null)
			{
				// Only windows that are following a unit and have a camera are compared. A window
				// following the removed unit stops following it.
				for (int i = 0; i != CGestorVentanasVisor.MAXVENTANAS; i++)
				{
					CVentanaVisorMundo pVV = pGestorVenVisores.GetVentanaVisorMundo(i);
					if (pVV.VisorEstaSiguiendoABicho() && pVV.GetCamaraMovimientoVisor()!= null)
					{
						if (pVV.GetCamaraMovimientoVisor().GetBicho() == pBichoQueDesaparece)
						{
							pVV.VisorCancelaSeguirOIr();
						}
					}
				}
			}
		}
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);


		if (IsOk())
		{
			m_szTokenBichoQueDesaparece = _pRW.savStandardSerialise(m_szTokenBichoQueDesaparece);
			m_szTokenBichoQueAparece = _pRW.savStandardSerialise(m_szTokenBichoQueAparece);
		}
		return 0;

	}

	void BorraVars()
		{
			m_szTokenBichoQueDesaparece = "";
			m_szTokenBichoQueAparece = "";
		}
		void LiberaVars()
		{
		}

	public COperSustituyeBicho()
	{

	}

}
public class COperLanzaSonido : COperacion
{
	string m_szFichero;
	float m_fVolumen;


	public override int Init(CMsb Par)
	{
		int Err = base.Init(Par);
		BorraVars();
		if (Err == 0)
		{
			// FICHERO is required. An empty name makes Init return 1, and VOLUMEN is then not
			// read.
			m_szFichero = Par.FindKeyedStr("FICHERO", "");
			if (m_szFichero.Length == 0)
			{
				Err = 1;
			}
		}

		if (Err == 0)
		{
			string Volumen = Par.FindKeyedStr("VOLUMEN", "");
			// The volume type is kept as its integer value in a float field, and Exec casts it
			// back to the enum before playing.
			m_fVolumen = (int)CPreferencias.GetVolumeType(Volumen);
		}

		return Err;
		}
	public override void Exec()
	{
		int volume = (int)m_fVolumen;
		// The stream is played with the stored volume type and a fixed factor of 1.
		Globals.g_pMundo.GetpSonidosFisicos().PlayStream(m_szFichero, (OriginalGame.VolumeType) volume, 1f);
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
			m_szFichero = _pRW.savStandardSerialise(m_szFichero);
			m_fVolumen = _pRW.savType(m_fVolumen);
		}
		return 0;

	}

	void BorraVars()
		{
		
			m_szFichero = "";
			m_fVolumen = 0.0f;

		}
		void LiberaVars()
		{
		}

	public COperLanzaSonido()
	{

	}

}
public class COperHazNoPintablesBichosEnZona : COperacion
{
	string m_szEscenario;
		string m_szZona;

	

	public override int Init(CMsb Par)
	{
		int Err = base.Init(Par);
		BorraVars();
		if (Err == 0)
		{
			 // ESC and ZONA are both required. The scenario is kept as a name and resolved on
			 // every Exec.
			 m_szEscenario = Par.FindKeyedStr("ESC", "");
			if (m_szEscenario.Length == 0)
			{
				Err = 1;
			}
		}

		if (Err == 0)
		{
			 m_szZona = Par.FindKeyedStr("ZONA", "");
			if (m_szZona.Length == 0)
			{
				Err = 1;
			}
		}
		return Err;

	}
	public override void Exec()
	{
		int Esc = Globals.g_pMundo.GetGestorEscenarios().GetEscenario(m_szEscenario);
		// -1 means no scenario has that name, and then nothing is changed.
		if (Esc != -1)
		{
			Globals.g_pMundo.HazNoPintablesBichosDeZonaName(Esc, m_szZona);
		}
	}

    public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
			m_szEscenario = _pRW.savStandardSerialise(m_szEscenario);
			m_szZona = _pRW.savStandardSerialise(m_szZona);
		}
		return 0;

	}


    void BorraVars()
		{
			m_szEscenario = "";
			m_szZona = "";
		}

        void LiberaVars()
		{

		}

	public COperHazNoPintablesBichosEnZona()
	{

	}

}
