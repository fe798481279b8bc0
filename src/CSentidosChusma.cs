/*
 * Gathers the attached CBicho's perceptions each tick and reduces them to one event of interest
 * that other code reads back. Run tries the senses in a fixed priority order and stops at the
 * first that yields something: own sight (enemies or incapacitated bodies), the group's shared
 * target, a pending hit, a pending collision, flag-16 targets seen or heard, enemy gunfire heard,
 * and finally seen bodies with visibility flag 31. The result is stored in one reused TSensacion.
 * Collision and hit messages fill that sensation at once and raise flags that Run reports later.
 * Vision and hearing come from the attached CBicho, so Attach must follow Init before Run; IdAS is
 * a separate enumeration of action ids.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSentidosChusma : ISavRWSerialise
{
    /// <summary>
    /// Kinds of event a TSensacion can carry. Serialise stores the value as a byte, so entries must
    /// stay below 256 and keep their order for saved data to read back the same. EV_CANT_EVENTOS is
    /// last, so its value equals the number of entries before it.
    /// </summary>
    public enum TEvento
    {
        EV_NULO = 0,
        EV_VER_ENEMIGO,
        EV_VER_HAB_ENEMIGO,
        EV_COL_ENEMIGO,
        EV_OIR_DISPARO_ENEMIGO,
        EV_OIR_HAB_ENEMIGO,
        EV_VER_PRISIONERO,
        EV_IMP_RECIBIDO_DISPARO,
        EV_CANT_EVENTOS
    };

    /// <summary>
    /// The one event Run reports: its kind, the target it concerns and, for sound and hit events,
    /// where it came from. A single instance is reused across ticks, so fields not written by a
    /// newer event keep their earlier contents unless Clear is called.
    /// </summary>
    public class TSensacion
    {
        public TEvento Evento;
        public CTargetVisto TargetVisto = new CTargetVisto();
        public TDescriptorPosicion DescPos = new TDescriptorPosicion();

        public void Clear()
        {
            Evento = TEvento.EV_NULO;
            TargetVisto.BorraVars();
            DescPos.DP_NULL();
        }

        /// <summary>
        /// Reads or writes in the order Evento, TargetVisto, DescPos; the same order on both sides
        /// keeps a save file readable. Evento passes through a byte cast and back.
        /// </summary>
        public int Serialise(ISavRW pof)
        {
            Evento = (TEvento)pof.savType((byte)Evento);
            TargetVisto.Serialise(pof);
            DescPos.Serialise(pof);
            return 0;
        }
    }

    /// <summary>
    /// Result of the last Run; it is cleared at the start of Run, so it reflects only that tick.
    /// </summary>
    bool m_bHayEventoInteres;
    TSensacion m_Sensacion;
    /// <summary>
    /// Owner whose vision and hearing are polled; every sense check and the collision handler
    /// dereference it, so it must be attached before they run.
    /// </summary>
    CBicho m_pBicho;
    bool m_bAtiendoEnemigosACubierto;
    bool m_bTengoBazooka;
    bool m_bHayColisionConEnemigo;
    /// <summary>
    /// Excluded from its own attacker count when targets are ranked, so the target already under
    /// attack does not look more crowded because of this CBicho.
    /// </summary>
    CBicho m_pBichoAlQueEstoyAtacando;
    bool m_bVistaCompartida;
    /// <summary>
    /// Shared-vision data: group id, flag bits and the shared target. It is not written by
    /// Serialise.
    /// </summary>
    DATOS_CH m_pDCH;
    /// <summary>
    /// Set by ImpactoRecibidoDesde and cleared only when Run reports it; it stays pending through
    /// ticks in which a higher-priority sense wins.
    /// </summary>
    bool m_bRecibidoImpacto;
    bool m_bAtiendoSonidos;
    bool m_bVerIncapacitados;

    /// <summary>
    /// Scratch objects reused by the sense methods; their contents matter only within a single
    /// call. m_temp_TargetVisto is used both by ComparteLoQueVes and by the sight checks that
    /// follow it in Run.
    /// </summary>
    TMiTSonLog m_temp_MiSonLog = new TMiTSonLog();
    CTargetVisto m_temp_TargetVisto = new CTargetVisto();
    CFlags m_FlagsTargetBichoMasAdecuado_temp = new CFlags();
    CFlags m_FlagsTargetDummyMasAdecuado_temp = new CFlags();

    public CSentidosChusma()
    {
        m_Sensacion = new TSensacion();
    }

    /// <summary>
    /// Resets all state, including the attached CBicho, so Attach has to be called after Init.
    /// </summary>
    public int Init()
    {
        BorraVars();
        return 0;
    }

    public void End()
    {
        return;
    }

    /// <summary>
    /// Returns to defaults: no event, nothing attached, and every option off except
    /// m_bAtiendoSonidos, which starts on.
    /// </summary>
    public void BorraVars()
    {
        m_Sensacion.Clear();
        m_bHayEventoInteres = false;
        m_pBicho = null;
        m_bAtiendoEnemigosACubierto = false;
        m_bTengoBazooka = false;
        m_bHayColisionConEnemigo = false;
        m_pBichoAlQueEstoyAtacando = null;
        m_bVistaCompartida = false;
        m_pDCH = null;
        m_bAtiendoSonidos = true;
        m_bRecibidoImpacto = false;
        m_bVerIncapacitados = false;
    }

    public void LiberaVars()
    {
        return;
    }

    public void Attach(CBicho pBicho)
    {
        m_pBicho = pBicho;
    }

    public void Detach()
    {
        m_pBicho = null;
    }

    /// <summary>
    /// Clears the previous result, then tries each sense in priority order; every later step runs
    /// only while nothing has been found. Example: with an enemy in sight and a hit pending, the
    /// sighting fills m_Sensacion, and m_bRecibidoImpacto stays true for a later tick.
    /// </summary>
    public void Run()
    {
        m_bHayEventoInteres = false;

        // Publishing runs first and regardless of what this tick finds, since it never sets the
        // result.
        if (m_bVistaCompartida)
            ComparteLoQueVes();

        if (!m_bHayEventoInteres)
        {
            // In this mode only incapacitated bodies are looked for; normal enemy sighting is
            // skipped.
            if (m_bVerIncapacitados)
                m_bHayEventoInteres = DimeSiVeo_EnemigoIncapacitado(m_Sensacion);
            else
                m_bHayEventoInteres = DimeSiVeo_Enemigo(m_Sensacion);
        }

        if (!m_bHayEventoInteres && m_bVistaCompartida && m_pDCH != null)
        {
            m_bHayEventoInteres = DimeSiVeo_Enemigo_Global(m_Sensacion);
        }

        // Nothing here writes m_Sensacion. The data was stored by ImpactoRecibidoDesde or by a
        // later collision message, and the checks above only write it when they succeed.
        if (!m_bHayEventoInteres && m_bRecibidoImpacto)
        {
            m_bRecibidoImpacto = false;
            m_bHayEventoInteres = true;
        }

        // Same pattern for the collision stored by RecibeMensajeColisionDinamica.
        if (!m_bHayEventoInteres && m_bHayColisionConEnemigo)
        {
            m_bHayColisionConEnemigo = false;
            m_bHayEventoInteres = true;
        }

        // Flag-16 targets are considered only while m_bTengoBazooka is set. Sight is tried before
        // sound, and sound only while sounds are attended.
        if (!m_bHayEventoInteres && m_bTengoBazooka)
        {
            m_bHayEventoInteres = DimeSiVeo_Tanque(m_Sensacion);
            if (m_bAtiendoSonidos && !m_bHayEventoInteres)
                m_bHayEventoInteres = DimeSiOigo_Tanque(m_Sensacion);
        }

        if (m_bAtiendoSonidos && !m_bHayEventoInteres)
            m_bHayEventoInteres = DimeSiOigo_DisparoEnemigo(m_Sensacion);

        // Last resort, and not affected by m_bAtiendoSonidos.
        if (!m_bHayEventoInteres)
            m_bHayEventoInteres = DimeSiVeo_ChusmaPrisionero(m_Sensacion);
    }

    public bool TestHayEventoInteres()
    {
        return m_bHayEventoInteres;
    }

   /// <summary>
   /// Returns the shared instance itself, so its contents change on the next Run or the next
   /// collision or hit message; read it before then.
   /// </summary>
   public TSensacion GetEventoInteres()
    {
        return m_Sensacion;
    }

    /// <summary>
    /// Records a collision with another CBicho as an event if the owner's side finds it relevant. A
    /// null or irrelevant argument leaves all state untouched. The owner must be attached, because
    /// its side is read first.
    /// </summary>
    public void RecibeMensajeColisionDinamica(CBicho pDatosColision)
    {
        bool bMiCambiar = false;
        CBicho pBichoOVehiculo = pDatosColision;
      
        if (pBichoOVehiculo != null)
        {
            // Any side without a case here leaves bMiCambiar false.
            switch (m_pBicho.GetTipoBando())
            {
                // Soldier and patrol types always count. Any other type counts only while
                // m_bTengoBazooka is set and only if it has visibility flag 16.
                case TipoBando.TBA_ALEMAN:
                    // Solo me interesan soldados y patrulleros
                    if ((pBichoOVehiculo.GetTipoBicho() == TipoBicho.TPB_SOLDADO) || (pBichoOVehiculo.GetTipoBicho() == TipoBicho.TPB_PATRULLERO))
                        bMiCambiar = true;
                    else if (m_bTengoBazooka && pBichoOVehiculo.GetFlagsVisibilidad().IsSet(16))
                        bMiCambiar = true;
                    break;
                case TipoBando.TBA_ALIADO:
                    // Solo me interesan malos
                    if (pDatosColision.GetTipoBando() != m_pBicho.GetTipoBando())
                    {
                        // Being on another side is not enough: visibility flag 1 or 14 must also
                        // be set.
                        if (pBichoOVehiculo.GetFlagsVisibilidad().IsSet(1) || pBichoOVehiculo.GetFlagsVisibilidad().IsSet(14))
                            bMiCambiar = true;
                    }
                    break;
                case TipoBando.TBA_NEUTRAL:
                    // No hago nada
                    break;
            }

            // The sensation is filled now, but Run reports it only when no sight check succeeds
            // first.
            if (bMiCambiar)
            {
                m_Sensacion.Evento = TEvento.EV_COL_ENEMIGO;
                m_Sensacion.TargetVisto.Asigna(pDatosColision);
                m_bHayColisionConEnemigo = true;
            }
        }
    }

    /// <summary>
    /// Stores the hit immediately as an EV_OIR_DISPARO_ENEMIGO event, with origin position and
    /// shooter, and leaves reporting to Run. A collision message arriving before Run overwrites its
    /// event kind and target.
    /// </summary>
    public void ImpactoRecibidoDesde(TDescriptorPosicion _descPosOrigen, CBicho _pOriginador)
    {
        m_Sensacion.Evento = TEvento.EV_OIR_DISPARO_ENEMIGO;
        m_Sensacion.DescPos.CopyFrom(_descPosOrigen);
        m_Sensacion.TargetVisto.Asigna(_pOriginador);
        m_bRecibidoImpacto = true;
    }

    public void SetTengoBazooka(bool bTengo)
    {
        m_bTengoBazooka = bTengo;
    }

    public void SetBichoAlQueEstoyAtacando(CBicho pBicho)
    {
        m_pBichoAlQueEstoyAtacando = pBicho;
    }

    public void SetAtiendoEnemigosACubierto(bool bAtiendoEnemigosACubierto)
    {
        m_bAtiendoEnemigosACubierto = bAtiendoEnemigosACubierto;
    }

    public void SetAtiendoASonidos(bool _bAtiendo)
    {
        m_bAtiendoSonidos = _bAtiendo;
    }

    /// <summary>
    /// Both values are needed: Run shares or reads the global target only when the flag is set and
    /// m_pDCH is non-null.
    /// </summary>
    public void SetVistaCompartida(bool _bTiene, DATOS_CH _pDCH)
    {
        m_bVistaCompartida = _bTiene;
        m_pDCH = _pDCH;
    }

    public void SetVerIncapacitados(bool bVerIncapacitados)
    {
        m_bVerIncapacitados = bVerIncapacitados;
    }

    public bool GetVerIncapacitados() { return m_bVerIncapacitados; }
    /// <summary>
    /// Save and load share one call sequence, so the field order here is the file layout. The
    /// attached CBicho and the attack target go through savPtr rather than savType; m_pDCH and the
    /// scratch fields are not saved.
    /// </summary>
    public int Serialise(ISavRW pof)
    {
        m_Sensacion.Serialise(pof);
        m_bHayEventoInteres = pof.savType(m_bHayEventoInteres);
        m_pBicho = pof.savPtr(m_pBicho);
        m_bAtiendoEnemigosACubierto = pof.savType(m_bAtiendoEnemigosACubierto);
        m_bTengoBazooka = pof.savType(m_bTengoBazooka);
        m_bHayColisionConEnemigo = pof.savType(m_bHayColisionConEnemigo);
        m_pBichoAlQueEstoyAtacando = pof.savPtr(m_pBichoAlQueEstoyAtacando);
        m_bVistaCompartida = pof.savType(m_bVistaCompartida);
        m_bRecibidoImpacto = pof.savType(m_bRecibidoImpacto);
        m_bAtiendoSonidos = pof.savType(m_bAtiendoSonidos);
        m_bVerIncapacitados = pof.savType(m_bVerIncapacitados);
        return 0;
    }

    /// <summary>
    /// Among seen bodies with visibility flag 16, picks the one with the fewest attackers, not
    /// counting this CBicho's own attack. bMiCambiar forces the first match in, and later ones need
    /// strictly fewer, so ties keep the earliest. Example: A has 3 attackers including this one
    /// (counted as 2) and B has 2, so A stays chosen.
    /// </summary>
    bool DimeSiVeo_Tanque(TSensacion pSensacion)
    {
        bool bAtiendo = false;
        int iMejorCantidadAtacantes = 0;
        bool bMiCambiar = true;

        CDynamicSet<TBichoViendose> _conj_BichosViendose = m_pBicho.GetVista().GetConjuntoBichosViendose();

        for (int i = 0; i < _conj_BichosViendose.Cuenta(); i++)
        {
            CBicho _pBicho = _conj_BichosViendose.GetpElem(i).pBicho;

            if (_pBicho.GetFlagsVisibilidad().IsSet(16))
            {
                int iCantidadAtacantes = _pBicho.GetNumAtacantes();
                if (m_pBichoAlQueEstoyAtacando == _pBicho)
                    --iCantidadAtacantes;

                if (bMiCambiar || iCantidadAtacantes < iMejorCantidadAtacantes)
                {
                    iMejorCantidadAtacantes = iCantidadAtacantes;
                    pSensacion.Evento = CSentidosChusma.TEvento.EV_VER_HAB_ENEMIGO;
                    pSensacion.TargetVisto.Asigna(_pBicho);
                    bAtiendo = true;
                    bMiCambiar = false;
                }
            }
        }
        return bAtiendo;
    }

    /// <summary>
    /// Scans heard sounds from others whose emitter has visibility flag 16. Each match overwrites
    /// the sensation, so the last one in the list wins. The position comes from the emitter's
    /// current position and sector, not from where the sound was recorded.
    /// </summary>
    bool DimeSiOigo_Tanque(TSensacion pSensacion)
    {
        bool bAtiendo = false;

        for (LinkedListNode<TSonLog> pSL = m_pBicho.GetOido().GetListaSonidosOidos().realList.First; pSL != null; pSL = pSL.Next)
        {
            TSonLog _pSL = pSL.Value;
            if (_pSL.pBicho != null && _pSL.pBicho != m_pBicho)
            {
                // Each entry with an emitter other than the owner is expected to be a TMiTSonLog,
                // as the cast requires.
                m_temp_MiSonLog = (TMiTSonLog)_pSL;
                if (m_temp_MiSonLog.pBicho.GetFlagsVisibilidad().IsSet(16))
                {
                    bAtiendo = true;
                    pSensacion.Evento = TEvento.EV_OIR_HAB_ENEMIGO;
                    pSensacion.DescPos.Posicion = m_temp_MiSonLog.pBicho.GetPos();
                    pSensacion.DescPos.pSector = m_temp_MiSonLog.pBicho.GetSector();
                    pSensacion.TargetVisto.Asigna(m_temp_MiSonLog.pBicho);
                    bAtiendo = true;
                }
            }
        }
        return bAtiendo;
    }

    /// <summary>
    /// Ranks seen bodies first, then lets seen dummies compete against that result in the same
    /// scratch target. The sensation is written only if either pass found someone.
    /// </summary>
    bool DimeSiVeo_Enemigo(TSensacion pSensacion)
    {
        bool bAtiendo = false;

        m_temp_TargetVisto.reUse();

        DameElBichoVistoMenosSolicitadoComoTarget(m_temp_TargetVisto, m_bAtiendoEnemigosACubierto);
        DameElDummyVistoMenosSolicitadoComoTarget(m_temp_TargetVisto, m_bAtiendoEnemigosACubierto);

        if (m_temp_TargetVisto.GetBichoAunqueSeaDummy() != null)
        {
            pSensacion.TargetVisto.Asigna(m_temp_TargetVisto);
            pSensacion.Evento = TEvento.EV_VER_ENEMIGO;
            bAtiendo = true;
        }

        return bAtiendo;
    }

    /// <summary>
    /// Among heard sounds of type 1 from another side, picks the one recorded nearest to the
    /// owner's current position, and its recorded position becomes the event origin. bMiCambiar
    /// accepts the first match; later ones must be strictly nearer.
    /// </summary>
    bool DimeSiOigo_DisparoEnemigo(TSensacion pSensacion)
    {
        bool bAtiendo = false;

        CLinkedListPtr<TSonLog> lAllSonidos = m_pBicho.GetOido().GetListaSonidosOidos();

        bool bMiCambiar = true;
        float fMejorDistancia = 0.0f;

        LinkedListNode<TSonLog> pSL = lAllSonidos.realList.First;
        while (pSL != null)
        {
            TSonLog p_SL = pSL.Value;
            if (p_SL.pBicho != null && p_SL.pBicho != m_pBicho)
            {
                m_temp_MiSonLog = (TMiTSonLog)p_SL;
                if (m_temp_MiSonLog.uTipoSonido == 1u)
                {
                    if (
                        m_temp_MiSonLog.pBicho != null
                        					&& m_temp_MiSonLog.pBicho.GetTipoBando() != 		m_pBicho.GetTipoBando()
                    )
                    {
                        float fDistancia = GlobalMembers.DistVector(m_pBicho.GetPos(), m_temp_MiSonLog.DescPos.Posicion);

                        if (bMiCambiar || fDistancia < fMejorDistancia)
                        {
                            fMejorDistancia = fDistancia;
                            pSensacion.Evento = TEvento.EV_OIR_DISPARO_ENEMIGO;
                            pSensacion.DescPos.CopyFrom(m_temp_MiSonLog.DescPos);

                            // If the shooter is looking through a window, its dummy becomes the
                            // target instead of the body.
                            if (m_temp_MiSonLog.pBicho.CompruebaEstaMirandoPorVentana())
                                pSensacion.TargetVisto.Asigna(m_temp_MiSonLog.pBicho.GetDummy());
                            else
                                pSensacion.TargetVisto.Asigna(m_temp_MiSonLog.pBicho);

                            bAtiendo = true;
                            bMiCambiar = false;
                        }
                    }
                }
            }
            pSL = pSL.Next;
        }

        return bAtiendo;
    }

    /// <summary>
    /// Same shape as DimeSiVeo_Enemigo but searches for incapacitated bodies; a match still reports
    /// EV_VER_ENEMIGO.
    /// </summary>
    bool DimeSiVeo_EnemigoIncapacitado(TSensacion pSensacion)
    {
        bool bAtiendoEventoIncapacitado = false;

        m_temp_TargetVisto.reUse();

        BuscaBichoIncapacitado(m_temp_TargetVisto);

        if (m_temp_TargetVisto.GetBichoAunqueSeaDummy() != null)
        {
            pSensacion.TargetVisto.Asigna(m_temp_TargetVisto);
            pSensacion.Evento = TEvento.EV_VER_ENEMIGO;
            bAtiendoEventoIncapacitado = true;
        }

        return bAtiendoEventoIncapacitado;
    }

    /// <summary>
    /// Finds the first seen body that is dead or dying, stunned or gagged. Only if there is none
    /// does it look at dummies, where only dead or dying counts, so a body always wins over a
    /// dummy. The target is cleared first and is left cleared on a miss.
    /// </summary>
    bool BuscaBichoIncapacitado(CTargetVisto pTargetVisto)
    {
        bool hayBicho = false;
        bool hayDummy = false;

        pTargetVisto.Clear();

        CDynamicSet<TBichoViendose> _setBichos = m_pBicho.GetVista().GetConjuntoBichosViendose();
        CDynamicSet<TDummyViendose> _setDummys = m_pBicho.GetVista().GetConjuntoDummysViendose();

        CBicho _pBichoIncapacitado = null;
        CDummy _pDummyIncapacitado = null;

        for (int i = 0; i < _setBichos.Cuenta(); i++)
        {
            CBicho _pBicho = _setBichos.GetpElem(i).pBicho;
            if (_pBicho.EstaMuertoOMuriendo() || _pBicho.EstaAtontado() || _pBicho.EstaAmordazado())
            {
                hayBicho = true;
                _pBichoIncapacitado = _pBicho;
                // Setting the index to the count ends the loop after the first match, so list
                // order is the tie rule.
                i = _setBichos.Cuenta();
            }
        }

        if (!hayBicho)
        {
            for (int i = 0; i < _setDummys.Cuenta(); i++)
            {
                CDummy _pDummy = _setDummys.GetpElem(i).pDummy;
                if(_pDummy.GetBicho().EstaMuertoOMuriendo())
                {
                    hayDummy = true;
                    _pDummyIncapacitado = _pDummy;
                    i = _setDummys.Cuenta();
                }
            }
        }

        if (hayBicho)
        {
            pTargetVisto.Asigna(_pBichoIncapacitado);
        }
        else if (hayDummy)
        {
            pTargetVisto.Asigna(_pDummyIncapacitado);
        }
        return (hayBicho || hayDummy);
    }

    /// <summary>
    /// Picks the nearest seen body with visibility flag 31 whose flag 32768 is clear. The first
    /// match is always taken; later ones only if strictly nearer.
    /// </summary>
    bool DimeSiVeo_ChusmaPrisionero(TSensacion _pSensacion)
    {
        bool bAtiendo = false;
        float fMejorDistancia = 0;
        bool bMiCambiar = true;

        CDynamicSet<TBichoViendose> _conj_BichosViendose = m_pBicho.GetVista().GetConjuntoBichosViendose();

        for (int i = 0; i < _conj_BichosViendose.Cuenta(); i++)
        {
            CBicho _pBicho = _conj_BichosViendose.GetpElem(i).pBicho;

            if (_pBicho.GetFlagsVisibilidad().IsSet(31) && !_pBicho.GetFlags().IsSet(32768u))
            {
                float fDistancia = GlobalMembers.DistVector(m_pBicho.GetPos(), _pBicho.GetPos());
                if (bMiCambiar || fDistancia < fMejorDistancia)
                {
                    fMejorDistancia = fDistancia;
                    _pSensacion.Evento = CSentidosChusma.TEvento.EV_VER_PRISIONERO;
                    _pSensacion.TargetVisto.Asigna(_pBicho);
                    bAtiendo = true;
                    bMiCambiar = false;
                }
            }
        }
        return bAtiendo;
    }

    /// <summary>
    /// Chooses a seen enemy to target, preferring fewer attackers (own attack not counted) and, at
    /// equal attackers, a higher target-flags value. A candidate that passes that test must still
    /// be nearer than the current choice. Example: A with 2 attackers at 10 is taken first, B with
    /// 1 at 15 is rejected for distance, and C with 3 at 5 is rejected for attackers. The result,
    /// possibly null, is always assigned to pTargetVisto.
    /// </summary>
    bool DameElBichoVistoMenosSolicitadoComoTarget(CTargetVisto pTargetVisto, bool bAtiendoEnemigosACubierto)
    {
        bool bHay = false;

        pTargetVisto.Clear();

        CDynamicSet<TBichoViendose> _conj_BichosViendose = m_pBicho.GetVista().GetConjuntoBichosViendose();

        // Starting bound; it is never compared against on the first candidate, because bMiCambiar
        // accepts that one outright.
        const int COTA_INICIAL = 9999;

        CBicho _pBichoMasAdecuado = null;
        int iNumAtacantesBichoMasAdecuado = COTA_INICIAL;
        m_FlagsTargetBichoMasAdecuado_temp.ClearAll();
        bool bMiCambiar = true;

        float fCotaDistancia = 0.0f;
        for (int i = 0; i < _conj_BichosViendose.Cuenta(); i++)
        {
            CBicho _pBicho = _conj_BichosViendose.GetpElem(i).pBicho;

            if (Pri_TestMeInteresaVerBicho(_pBicho, bAtiendoEnemigosACubierto))
            {
                int iNumAtacantes = _pBicho.GetNumAtacantes();
                if (m_pBichoAlQueEstoyAtacando == _pBicho)
                {
                    --iNumAtacantes;
                }

                bool bMejor = false;

                // These are three separate ifs, not an else chain: any one of them marks the
                // candidate as better.
                if (bMiCambiar)
                {
                    bMejor = true;
                }if (iNumAtacantes < iNumAtacantesBichoMasAdecuado)
                {
                    bMejor = true;
                }if (iNumAtacantes == iNumAtacantesBichoMasAdecuado
                    && _pBicho.GetFlagsTarget().GetVal() > m_FlagsTargetBichoMasAdecuado_temp.GetVal())
                {
                    bMejor = true;
                }


                if (bMejor)
                {
                    float fDistancia = GlobalMembers.DistVector(m_pBicho.GetPos(), _pBicho.GetPos());
                    if (bMiCambiar || fDistancia < fCotaDistancia)
                    {
                        fCotaDistancia = fDistancia;
                        iNumAtacantesBichoMasAdecuado = iNumAtacantes;
                        _pBichoMasAdecuado = _pBicho;
                        bHay = true;
                        m_FlagsTargetBichoMasAdecuado_temp.Establecer(_pBicho.GetFlagsTarget().GetVal());
                        bMiCambiar = false;
                        bMejor = false;
                    }
                }
            }
        }

        pTargetVisto.Asigna(_pBichoMasAdecuado);
        return bHay;
    }

    /// <summary>
    /// Lets seen dummies compete with whatever DameElBichoVistoMenosSolicitadoComoTarget left in
    /// pTargetVisto, applying the same attacker, flag and distance tests to each dummy's body. A
    /// winning dummy replaces the target, and bHay reports only dummy wins.
    /// </summary>
    bool DameElDummyVistoMenosSolicitadoComoTarget(CTargetVisto pTargetVisto, bool bAtiendoEnemigosACubierto)
    {
        bool bHay = false;
        float fCotaDistancia = 0.0f;

        CDynamicSet<TDummyViendose> _conj_DummysViendos = m_pBicho.GetVista().GetConjuntoDummysViendose();

        const int COTA_INICIAL = 9999;
        int iNumAtacantesBichoMasAdecuado = COTA_INICIAL;
        m_FlagsTargetDummyMasAdecuado_temp.ClearAll();

        // When a body was already chosen, its attacker count and target flags seed the comparison,
        // and the first dummy no longer gets in automatically.
        if (pTargetVisto.Asignado())
        {
            iNumAtacantesBichoMasAdecuado = pTargetVisto.GetBichoAunqueSeaDummy().GetNumAtacantes();
            if (m_pBichoAlQueEstoyAtacando == pTargetVisto.GetBichoAunqueSeaDummy())
            {
                --iNumAtacantesBichoMasAdecuado;
            }
            m_FlagsTargetDummyMasAdecuado_temp.Establecer(pTargetVisto.GetBichoAunqueSeaDummy().GetFlagsTarget().GetVal());
        }
        bool bMiCambiar = !pTargetVisto.Asignado();

        for (int i = 0; i < _conj_DummysViendos.Cuenta(); i++)
        {
            CDummy _pDummy = _conj_DummysViendos.GetpElem(i).pDummy;

            if (Pri_TestMeInteresaVerBicho(_pDummy.GetBicho(), bAtiendoEnemigosACubierto))
            {
                int iNumAtacantes = _pDummy.GetBicho().GetNumAtacantes();
                if (m_pBichoAlQueEstoyAtacando == _pDummy.GetBicho())
                {
                    --iNumAtacantes;
                }

                bool bMejor = false;

                if (bMiCambiar)
                {
                    bMejor = true;
                }
                if (iNumAtacantes < iNumAtacantesBichoMasAdecuado)
                {
                    bMejor = true;
                }
                if (iNumAtacantes == iNumAtacantesBichoMasAdecuado
                    && _pDummy.GetBicho().GetFlagsTarget().GetVal() > m_FlagsTargetDummyMasAdecuado_temp.GetVal())
                {
                    bMejor = true;
                }


                if (bMejor)
                {
                    float fDistancia = GlobalMembers.DistVector(m_pBicho.GetPos(), _pDummy.GetPos());
                    if (bMiCambiar || fDistancia < fCotaDistancia)
                    {
                        fCotaDistancia = fDistancia;
                        iNumAtacantesBichoMasAdecuado = iNumAtacantes;
                        pTargetVisto.Asigna(_pDummy);
                        bHay = true;
                        m_FlagsTargetDummyMasAdecuado_temp.Establecer(_pDummy.GetBicho().GetFlagsTarget().GetVal());
                        bMiCambiar = false;
                        bMejor = false;
                    }
                }
            }
        }

        return bHay;
    }

    /// <summary>
    /// Filter shared by both ranking passes: the body must be on another side, alive, not gagged
    /// and not stunned. A body in cover passes only when bAtiendoEnemigosACubierto is set, and null
    /// fails.
    /// </summary>
    bool Pri_TestMeInteresaVerBicho(CBicho pBicho, bool bAtiendoEnemigosACubierto)
    {
        bool bMeInteresa = false;

        if (pBicho != null && pBicho.GetTipoBando() != m_pBicho.GetTipoBando() && !pBicho.EstaMuertoOMuriendo())
        {
            if (bAtiendoEnemigosACubierto || !pBicho.EstaACubierto())
            {
                if (!pBicho.EstaAmordazado() && !pBicho.EstaAtontado())
                    bMeInteresa = true;
            }
        }
        return bMeInteresa;
    }

    /// <summary>
    /// Uses the group target only when bit 2 of m_pDCH.uFlags is set. The event kind comes from
    /// that target's body: visibility flag 16 gives EV_VER_HAB_ENEMIGO, otherwise EV_VER_ENEMIGO.
    /// The target must therefore hold a body whenever the bit is set.
    /// </summary>
    bool DimeSiVeo_Enemigo_Global(TSensacion _pSensacion)
    {
        bool bAtiendo = false;

        if (m_bVistaCompartida && m_pDCH != null && (m_pDCH.uFlags & 2u) != 0)
        {
            _pSensacion.TargetVisto.Asigna(m_pDCH.TV);
            _pSensacion.DescPos.CopyFrom(m_pDCH.TV.GetDescPos());
            _pSensacion.Evento = m_pDCH.TV.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().IsSet(16) ? TEvento.EV_VER_HAB_ENEMIGO : TEvento.EV_VER_ENEMIGO;
            bAtiendo = true;
        }
        return bAtiendo;
    }

    /// <summary>
    /// Publishes every seen body and every seen dummy to vista_comp under the group id m_pDCH.uIDG,
    /// reusing m_temp_TargetVisto for each insert; null entries are skipped.
    /// </summary>
    void ComparteLoQueVes()
    {
        if (m_bVistaCompartida && m_pDCH != null)
        {
            m_temp_TargetVisto.reUse();

            uint _idg = m_pDCH.uIDG;

            {
                CDynamicSet<TBichoViendose> _conj_BichosViendose = m_pBicho.GetVista().GetConjuntoBichosViendose();
                for (int i = 0; i < _conj_BichosViendose.Cuenta(); i++)
                {
                    CBicho _pBicho = _conj_BichosViendose.GetpElem(i).pBicho;

                    if (_pBicho != null)
                    {
                        m_temp_TargetVisto.Asigna(_pBicho);
                        vista_comp.InsertaTarget(_idg, m_temp_TargetVisto, m_pDCH);
                    }
                }
            }
            {
                CDynamicSet<TDummyViendose> pTemp = m_pBicho.GetVista().GetConjuntoDummysViendose();
                for (int i = 0; i < pTemp.Cuenta(); i++)
                {
                    CDummy _pDummy = pTemp.GetpElem(i).pDummy;

                    if (_pDummy != null)
                    {
                        m_temp_TargetVisto.Asigna(_pDummy);
                        vista_comp.InsertaTarget(_idg, m_temp_TargetVisto, m_pDCH);
                    }
                }
            }
        }
    }
}
/// <summary>
/// Action identifiers that start at ID_AS_NULO = 0 and count up in declaration order. The enum is
/// nested in a class, so values are written IdAS.Val.Name.
/// </summary>
public class IdAS
{
    public enum Val
    {
        ID_AS_NULO = 0,
        ID_AS_GOTO,
        ID_AS_USAR_ESCALA,
        ID_AS_USAR_TRANSFER,
        ID_AS_CAMBIAR_POSTURA,
        ID_AS_GUIA,
        ID_AS_USAR_RADIO,
        ID_AS_ABRIR_PUERTA_INTERIOR,
        ID_AS_ENTRAR_EN_VEHICULO,
        ID_AS_ACTUAR_SOBRE
    };
}
