/// <summary>
/// Tracks a map object that reacts to explosions. Init reads its position, scenario, collision
/// volume, minimum explosion grade, map destruction managers and optional FLI keys from a CMsb
/// description. NotificaExplosion tests each reported explosion through debe_reventar. On the first
/// explosion that qualifies, revienta shows a graphic explosion, activates the destruction
/// managers, the logical and graphic destruction and the event script, and moves the state to
/// EST_REVENTANDO. The next Run call moves it to EST_TERMINADO, which HaReventado and HaTerminado
/// expose, and Serialise writes or reads all of this state in a fixed field order.
/// </summary>
public class CDetectorExpl : ISavRWSerialise
{
    // -----------------------------------------------------------
    // Constantes
    // -----------------------------------------------------------
    private const uint EST_DETECTANDO = 0;
    /// <summary>
    /// States only move forward: EST_DETECTANDO until an explosion qualifies, EST_REVENTANDO set by
    /// revienta, then EST_TERMINADO set by the next Run call.
    /// </summary>
    private const uint EST_REVENTANDO = 1;
    private const uint EST_TERMINADO  = 2;
    private const uint MET_MADERA     = 1;
    private const uint MET_ARCILLA    = 2;
    private const uint MET_HIERRO     = 4;

    // -----------------------------------------------------------
    // Miembros privados
    // -----------------------------------------------------------
    private string m_szToken;   // Identificador en la FPG
    private bool m_bOk;
    private TVector3 m_Posicion;    // Posición (en el mapa)
    private int m_iEscenario;
    private uint m_uFliDestruccionLogica;   // FLI destrozo lógico
    private uint m_uFliDestruccionGrafica;  // FLI destrozo gráfico
    private uint m_uFliScriptEventos;       // FLI Script de Eventos que lanzar al detonar el objeto
    /// <summary>
    /// Holds one of the EST_ constants. Only EST_DETECTANDO lets debe_reventar accept an explosion,
    /// so the object bursts at most once.
    /// </summary>
    private uint m_uEstado;
    /// <summary>
    /// Minimum explosion grade, 0 to 2, that triggers the object. 0 accepts any grade from the
    /// explosion type registry, while 2 needs grade 2 or higher.
    /// </summary>
    private uint m_uGradoDeteccion;

    // Otros datos
    private CVolColision m_pVolColision;
    /// <summary>
    /// Destruction manager ids resolved in Init and activated together in revienta.
    /// </summary>
    private CLinkedList<TGestorDestruccion> m_GestoresDestruccion = new CLinkedList<TGestorDestruccion>();

    // -----------------------------------------------------------
    // Constructora y destructora
    // -----------------------------------------------------------
    public CDetectorExpl()
    {
        m_bOk = false;
        m_uEstado = EST_DETECTANDO;
        m_szToken = "";
        m_iEscenario = -1;
        m_pVolColision = null;
        m_uGradoDeteccion = 0;
    }

    // -----------------------------------------------------------
    // Init
    // -----------------------------------------------------------
    public int Init(CMsb _pData)
    {
        // Token
        m_szToken = _pData.FindKeyedStr("TOKEN", "");

        // Posición
        CMsb msg = _pData.FindKey("POSMUNDO");
        msg.FindKey("XYZ").GetVector3(ref m_Posicion);
        string szEscenario = msg.FindKey("ESC").GetStr();
        // This scenario id is compared with each explosion's sector in debe_reventar and passed to
        // every map lookup below.
        m_iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenario);

        // Vol colision
        CMsb msgVolColision = _pData.FindKey("VOLCOLISION");
        // An explicit volume description takes precedence. Its first indexed entry names the
        // volume type for RegistroVolColision, and its second holds that type's parameters.
        if (msgVolColision != null)
        {
            m_pVolColision = RegistroVolColision.CreaVolColision(msgVolColision.GetByIndex(0).GetStr());
            // An Init result of 1 discards the created volume, leaving the object with no
            // collision volume.
            if ((m_pVolColision != null) && (m_pVolColision.Init(msgVolColision.GetByIndex(1)) == 1))
                m_pVolColision = null;
        }
        else if ((_pData.FindKey("RADIO") != null) && (_pData.FindKey("ALTURA") != null))
        {
            // Without VOLCOLISION, RADIO and ALTURA together define a cylinder. If only one of
            // them is present, the volume stays null.
            float fRadio = _pData.FindKeyedFloat("RADIO", 0.0f);
            float fAltura = _pData.FindKeyedFloat("ALTURA", 0.0f);
            CVolColisionCilindro pVol = new CVolColisionCilindro();
            pVol.Init(fAltura, fRadio);
            m_pVolColision = pVol;
        }

        // Intensidad de detección
        string szIntensidadDeteccion = _pData.FindKeyedStr("INTENSIDAD_DETECCION", "");
        // An absent or unrecognised value leaves the grade unchanged, which after construction is
        // 0, the same as EXPLOSION_MENOR.
        if (Base.strcmp(szIntensidadDeteccion, "EXPLOSION_MENOR") == 0)
        {
            m_uGradoDeteccion = 0;
        }
        else if (Base.strcmp(szIntensidadDeteccion, "EXPLOSION_MEDIANA") == 0)
        {
            m_uGradoDeteccion = 1;
        }
        else if (Base.strcmp(szIntensidadDeteccion, "EXPLOSION_MAYOR") == 0)
        {
            m_uGradoDeteccion = 2;
        }

        // Destrucciones del mapa
        msg = _pData.FindKey("DESTRUCCIONES_MAPA");
        if (msg != null)
        {
            // Each indexed entry names a map destruction and is resolved against m_iEscenario, so
            // the scenario must already have been read above.
            int iNumDestrucciones = msg.GetNumIndexed();
            for (int iDom = 0; iDom < iNumDestrucciones; iDom++)
            {
                szIntensidadDeteccion = msg.GetByIndex(iDom).GetStr();
                TGestorDestruccion pGestorDestruccion = new TGestorDestruccion();
                pGestorDestruccion.uIdGestor = Globals.g_pMundo.GetIdDestruccionMapa(m_iEscenario, szIntensidadDeteccion);
                m_GestoresDestruccion.InsUltimo(pGestorDestruccion);
            }
        }

        // Destrozo lógico y gráfico
        string szFli = _pData.FindKeyedStr("FLI_DESTRUCCION_LOGICA", "");
        // Only a four-character string is converted. Any other length, including the empty
        // default, stores uint.MaxValue, which revienta treats as no action.
        m_uFliDestruccionLogica = ((szFli.Length == 4) ? Base.Str2Fli(szFli) : uint.MaxValue);
        szFli = _pData.FindKeyedStr("FLI_DESTRUCCION_GRAFICA", "");
        m_uFliDestruccionGrafica = ((szFli.Length == 4) ? Base.Str2Fli(szFli) : uint.MaxValue);

        // Script de Eventos
        szFli = _pData.FindKeyedStr("FLI_SCRIPT_EVENTOS", "");
        m_uFliScriptEventos = ((szFli.Length == 4) ? Base.Str2Fli(szFli) : uint.MaxValue);

        // Esto ha de ser lo último
        m_bOk = true;

        if (!m_bOk)
            return 1;
        return 0;
    }

    // -----------------------------------------------------------
    // End
    // -----------------------------------------------------------
    public void End()
    {
        // Releases the collision volume and clears the ok flag. The state, token and destruction
        // list are kept.
        if (m_bOk)
        {
            m_pVolColision = null;
            m_bOk = false;
        }
    }

    // -----------------------------------------------------------
    // IsOk
    // -----------------------------------------------------------
    public bool IsOk()
    {
        return m_bOk;
    }

    // -----------------------------------------------------------
    // Run
    // -----------------------------------------------------------
    public void Run()
    {
        // Máquina de estados
        switch (m_uEstado)
        {
        // Only the bursting state has work here: one Run call after revienta moves to
        // EST_TERMINADO. The other states do nothing.
        case EST_REVENTANDO: run_reventando(); break;
        }
    }

    // -----------------------------------------------------------
    // NotificaExplosion
    // -----------------------------------------------------------
    public void NotificaExplosion(TDatosExplosion _DatosExpl)
    {
        // debe_reventar rejects explosions once the state has left EST_DETECTANDO, so later
        // notifications are ignored.
        if (debe_reventar(_DatosExpl))
            revienta();
    }

    // -----------------------------------------------------------
    // HaReventado
    // -----------------------------------------------------------
    public bool HaReventado()
    {
        // True in both EST_REVENTANDO and EST_TERMINADO.
        return (m_uEstado != EST_DETECTANDO);
    }

    // -----------------------------------------------------------
    // HaTerminado
    // -----------------------------------------------------------
    public bool HaTerminado()
    {
        return (m_uEstado == EST_TERMINADO);
    }

    // -----------------------------------------------------------
    // GetToken
    // -----------------------------------------------------------
    public string GetToken()
    {
        return m_szToken;
    }

    // -----------------------------------------------------------
    // GetEscenario
    // -----------------------------------------------------------
    public int GetEscenario()
    {
        return m_iEscenario;
    }

    // -----------------------------------------------------------
    // GetPosicion
    // -----------------------------------------------------------
    public TVector3 GetPosicion()
    {
        return m_Posicion;
    }

    // -----------------------------------------------------------
    // GetVolColision
    // -----------------------------------------------------------
    public CVolColision GetVolColision()
    {
        return m_pVolColision;
    }

    // -----------------------------------------------------------
    // debe_reventar
    // -----------------------------------------------------------
    private bool debe_reventar(TDatosExplosion _DatosExpl)
    {
        TRegistroTiposExplosion Trte = TRegistroTiposExplosion.GetRegistroTiposExplosion(_DatosExpl.TipoExplosion);
        // All three conditions must hold: the object is still detecting, the explosion type's
        // grade is at least m_uGradoDeteccion, and the explosion's sector is in this object's
        // scenario. For example, a grade 1 explosion against m_uGradoDeteccion 2 fails.
        bool bEstoyAqui = ((m_uEstado == EST_DETECTANDO) && ( Trte.uGradoExplosion >= m_uGradoDeteccion ) && ( _DatosExpl.pSector.GetIndiceEscenario() == m_iEscenario ));

        // No revienta si es un fantasma
        if (_DatosExpl.pBicho != null && _DatosExpl.pBicho.EsFantasma() == true)
            bEstoyAqui = false;

        // ¿Intersecan las explosiones y el objeto?
        if (bEstoyAqui)
        {
            // An explosion centre inside the volume triggers the object directly, with no line
            // check.
            bEstoyAqui = CVolColision.SiIntersecaPuntualConVolumen(_DatosExpl.Posicion, m_pVolColision, m_Posicion, TAngulo.c_ZeroAng);
            // When only the blast radius reaches the volume, the explosion also needs a clear path
            // to the object, which is checked with a trace line.
            if (!bEstoyAqui && CVolColision.SiIntersecaCilindroConVolumen(_DatosExpl.Posicion, _DatosExpl.fRadio, m_pVolColision, m_Posicion, TAngulo.c_ZeroAng))
            {
                // Hacemos TraceLine al punto más cercano del objeto con respecto a la explosión
                TVector2 vDir = new TVector2();
                // Direction in the XY plane from the object to the explosion. For example, an
                // object at (4,0) and an explosion at (10,0) give (6,0).
                vDir.x = _DatosExpl.Posicion.x - m_Posicion.x;
                vDir.y = _DatosExpl.Posicion.y - m_Posicion.y;
                TVector3 vVector = new TVector3();
                TSector pSector = null;
                CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById(m_iEscenario);

                CVolColision.CalcPuntoSalidaVolColision(m_pVolColision, vDir, ref vVector);
                // The exit point is added to m_Posicion to get a world position, then raised by
                // the volume height so the trace target sits at the top of the volume.
                GlobalMembers.AddVector(ref vVector, vVector, m_Posicion);
                vVector.z += m_pVolColision.GetAltura();

                // Llanzamos el TraceLine
                bEstoyAqui = pMapa.TraceLinePermiteExplosion(_DatosExpl.Posicion, vVector, _DatosExpl.pSector, ref pSector);
            }
        }
        // False when neither the point test nor the cylinder test finds an intersection.
        return bEstoyAqui;
    }

    // -----------------------------------------------------------
    // revienta
    // -----------------------------------------------------------
    private void revienta()
    {
        // The graphic explosion is shown only when both the map and a sector containing the
        // position are found. The rest of revienta runs either way.
        CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById(m_iEscenario); 
        if (pMapa != null)
        {
            // Hacemos aparecer el destrozo gráfico asociado (capa "EFECTO VISUAL DESTRUIR OBJETO")
            TSector pSector = pMapa.FindSector3D(m_Posicion);
            if (pSector != null)
                Globals.g_pMundo.InsertaExplosionGrafica(m_Posicion, pSector, TTipoExplosionGrafica.EXPLO_GRA_BOMBA);
        }

        // Activamos los gestores de destrucción (en el mapa) pertinentes
        for (CLinkedListIterator<TGestorDestruccion> itGestor = new CLinkedListIterator<TGestorDestruccion>(m_GestoresDestruccion, true); !(itGestor.IsAtEnd); itGestor++)
        {
            TGestorDestruccion Gestor = (TGestorDestruccion)itGestor;
            // Activamos el gestor de destucción
            Globals.g_pMundo.ActivaDestruccionMapa(m_iEscenario, Gestor.uIdGestor, true); // Hay que activar ya para crear el trasgu o los cristales
        }

        // Nos cargamos el objeto directamente (destrozo lógico y gráfico)
        if (m_uFliDestruccionLogica != uint.MaxValue)
            Globals.g_pMundo.ActivaDestrozoLogico(m_uFliDestruccionLogica);
        // Each of these three actions is skipped when its FLI holds the uint.MaxValue value stored
        // by Init for a missing key.
        if (m_uFliDestruccionGrafica != uint.MaxValue)
            Globals.g_pMundo.ActivaDestrozoGrafico(m_uFliDestruccionGrafica);

        // Script de Eventos
        if (m_uFliScriptEventos != uint.MaxValue)
            Globals.g_pMundo.ActivaScriptEventos(m_uFliScriptEventos);

        // Cambiamos de estado para no detectar más explosiones
        m_uEstado = EST_REVENTANDO;
    }


    // -----------------------------------------------------------
    // run_reventando
    // -----------------------------------------------------------
    private void run_reventando()
    {
        m_uEstado = EST_TERMINADO;
    }

    // -----------------------------------------------------------
    // Serialise
    // -----------------------------------------------------------
    public int Serialise(ISavRW _pRW)
    {
        // Fields are read or written in this fixed order, so adding, removing or reordering a
        // field changes the saved layout and breaks existing saves.
        m_szToken = _pRW.savStandardSerialise(m_szToken);
        m_bOk = _pRW.savType(m_bOk);
        m_Posicion = _pRW.savType(m_Posicion);
        m_iEscenario = _pRW.savType(m_iEscenario);
        m_uFliDestruccionLogica = _pRW.savType(m_uFliDestruccionLogica);
        m_uFliDestruccionGrafica = _pRW.savType(m_uFliDestruccionGrafica);
        m_uFliScriptEventos = _pRW.savType(m_uFliScriptEventos);
        m_uEstado = _pRW.savType(m_uEstado);
        m_uGradoDeteccion = _pRW.savType(m_uGradoDeteccion);
        // The collision volume goes through CVolColision.sav_registro, whose return value is kept.
        // The destruction list follows, with each entry serialising its own id.
        m_pVolColision = CVolColision.sav_registro(_pRW, m_pVolColision);
        _pRW.SavSerialiseList<TGestorDestruccion>(m_GestoresDestruccion);

        return 0;
    }

    // Clase privada para guardar los gestores de destrucción que hay que activar cuando se detone un objeto
    private class TGestorDestruccion : ISavRWSerialise
    {
        /// <summary>
        /// Id returned by GetIdDestruccionMapa and passed to ActivaDestruccionMapa in revienta.
        /// </summary>
        public uint uIdGestor;

        public TGestorDestruccion()
        {
            uIdGestor = 0;
        }

        public int Serialise(ISavRW _pRW)
        {
            uIdGestor = _pRW.savType(uIdGestor);
            return 0;
        }
    }
}
