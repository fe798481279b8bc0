/// <summary>
/// Keeps the passengers of a vehicle-like CBicho placed at their seats. Init reads the SIN_ANIMADOR
/// and FLOTANTE flags, Attach binds the vehicle, and Run moves each seated passenger to its seat's
/// world pose on every call. AsomaPasajero and EscondePasajero switch a passenger between sitting
/// outside, drawn and with sight and hearing enabled, and sitting inside the cabin. All placement
/// goes through CalcPosYAngAsiento, which converts a seat's local position and angle into world
/// coordinates relative to the vehicle. Run and the placement methods dereference m_pBicho, so
/// Attach must succeed first.
/// </summary>
public class CGestorAnimAsiento : ISavRWSerialise
{
    // MIS VARIABLES

    // Variables del gestor (llamadas desde el Parser)
    private bool           m_bOk;
    private CBicho         m_pBicho;

    // Nuestras variables
    private bool           m_bSinAnim;
    private bool           m_bAsientoFlotante;
    /// <summary>
    /// One iterator is reused across ActualizaPasajeros calls. It is reset with Set and released
    /// with End on each call, and it is not serialised.
    /// </summary>
    private CLinkedListIterator<TPasajero> m_TPasajero_Iter=new CLinkedListIterator<TPasajero>();

    // MIS MÉTODOS
    public CGestorAnimAsiento()
    {
        m_bOk=false;
    }
    
    /// <summary>
    /// A null CMsb is the only failure. Otherwise both flags default to false when their keys are
    /// missing.
    /// </summary>
    public int Init(CMsb pMsb)
    { int r=1;
        End();
        BorraVars(); /* Borrar* variables */
        if (pMsb!=null)
        {
            m_bSinAnim=pMsb.FindKeyedBool("SIN_ANIMADOR", false);
            m_bAsientoFlotante=pMsb.FindKeyedBool("FLOTANTE", false);
            m_bOk=true;
            r=0;
        }

        return(r);
    }
    
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk=false;
        }
    }
    public bool IsOk() { return (m_bOk); }
    public int Attach(CBicho pBicho)
    {
        int r=1;
        
        if (pBicho!=null)
        {
            // With m_bSinAnim set the vehicle needs no animator. An already bound vehicle is
            // replaced without calling Detach.
            if (m_bSinAnim || pBicho.GetAnimador()!=null)
            {
                r=0;
                m_pBicho=pBicho;
            }
        }

        return (r);
    }
    public void Detach()
    {
        m_pBicho=null;
    }
    public void Run()
    {
        ActualizaPasajeros();
    }
    public void PostInit() {}
    public void PostCarga() {}
    public void AvisaPasajeroEntrando(bool bConAnimacion=true) {}
    public void AvisaFinEntrando() {}
    public bool Quieto() { return (true); }
    public void AsomaPasajero(TPasajero pPasajero)
    {
        TVector3 vec3DestPos=new TVector3();
        TAngulo  angDestAng =new TAngulo();
        TSector pSectorNuevo=null;
        if ((pPasajero!=null) && (pPasajero.pAsiento!=null))
        {
            pPasajero.pBicho.SetPintable(true);
            // The passenger's animator is hooked to the vehicle when it is not yet hooked to
            // anything, or always when SIN_ANIMADOR was set.
            if (m_bSinAnim || !pPasajero.pBicho.GetAnimador().EstaEnganchadoAAlguien())
                pPasajero.pBicho.GetAnimador().Engancha(m_pBicho);
            // Setting bEstaFuera before CalcPosYAngAsiento makes it pick the seat's outside angle.
            pPasajero.pAsiento.bEstaFuera=true;
            CalcPosYAngAsiento(pPasajero.pAsiento, ref vec3DestPos, ref pSectorNuevo, ref angDestAng);
            pPasajero.pBicho.SetPos(vec3DestPos);
            pPasajero.pBicho.SetAngulo(angDestAng);
            pPasajero.pBicho.SetSector(pSectorNuevo);
            pPasajero.pBicho.GetUsaHab().SetListasOriginales(8);
            pPasajero.pBicho.PermiteVista(true);
            pPasajero.pBicho.PermiteOido(true);
        }
    }

    public void EscondePasajero(CBicho pBicho, uint uAsientoQueOcupa, bool bSaliendoVehiculo=false)
    {
        TVector3 vec3DestPos=new TVector3();
        TAngulo  angDestAng =new TAngulo();
        TSector pSectorNuevo=null;
        if (pBicho!=null)
        {
            // The seat is looked up by index in the bound vehicle's cabin. bEstaFuera is cleared
            // before placement so that the in-cabin angle is used.
            TAsientoHabitaculo pAsiento=m_pBicho.GetHabitaculo().GetAsiento(uAsientoQueOcupa);
            pAsiento.bEstaFuera=false;
            pBicho.SetPintable(pAsiento.bPintable);
            // A passenger leaving the vehicle keeps sight and hearing, while one staying inside
            // loses both.
            if (!bSaliendoVehiculo)
            {
                pBicho.PermiteVista(false);
                pBicho.PermiteOido(false);
            }
            if (pBicho.GetMotor()!=null)
            {
                pBicho.GetMotor().Para();
            }
            CalcPosYAngAsiento(pAsiento, ref vec3DestPos, ref pSectorNuevo, ref angDestAng);
            pBicho.SetPos(vec3DestPos);
            pBicho.SetAngulo(angDestAng);
            pBicho.SetSector(pSectorNuevo);
            pBicho.GetUsaHab().SetListasDentroBicho();
        }
    }

    #region ISavRWSerialise - Serialización de estado
    /// <summary>
    /// Fields are cleared on read, m_bOk gates the rest, and the field order must match on both
    /// sides.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        int iRes=0;

        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk=_pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_pBicho=_pRW.savPtr(m_pBicho);
            m_bSinAnim=_pRW.savType(m_bSinAnim);
            m_bAsientoFlotante=_pRW.savType(m_bAsientoFlotante);
        }

        return(iRes);
    }
    #endregion
    // MÉTODOS PRIVADOS
    private void BorraVars()
    {  
        // Borrar* VARIABLES
        m_pBicho=null;
        m_bSinAnim=false;
        m_bAsientoFlotante=false;
    }

    private void LiberaVars()
    {
    }
    
    private void ActualizaPasajeros()
    {
        m_TPasajero_Iter.Set(m_pBicho.GetHabitaculo().GetListaPasajeros(), true);
        TPasajero pPasajero;
        TVector3 vec3DestPos=new TVector3();
        TAngulo  angDestAng =new TAngulo();
        TSector pSectorNuevo=null;
        while (!m_TPasajero_Iter.IsAtEnd)
        {
            pPasajero=(TPasajero)m_TPasajero_Iter;
            if (!pPasajero.bEntrando) // Si está en el proceso de entrar no hay que tocarle
            {
                CalcPosYAngAsiento(pPasajero.pAsiento, ref vec3DestPos, ref pSectorNuevo, ref angDestAng);
                // The passenger's own accumulated turn is added on top of the seat's world angle.
                if (pPasajero.pBicho.GetMotor()!=null)
                    angDestAng.SetSuma(angDestAng, pPasajero.pBicho.GetMotor().GetAnguloAcumuladoGiroEnExtHab());
                // A passenger in a different scenario from the vehicle is teleported into the
                // vehicle's scenario. Otherwise position, sector and angle are set directly.
                if (m_pBicho.m_nEscenario!=pPasajero.pBicho.m_nEscenario)
                    pPasajero.pBicho.Teleport(vec3DestPos, angDestAng, (uint)m_pBicho.m_nEscenario, pSectorNuevo, true);
                else
                {
                    pPasajero.pBicho.SetPos(vec3DestPos);
                    pPasajero.pBicho.SetSector(pSectorNuevo);
                    pPasajero.pBicho.SetAngulo(angDestAng);
                }
            }
            m_TPasajero_Iter++;
        }
        m_TPasajero_Iter.End();
    }

    /// <summary>
    /// When the manager is not initialised or the seat is null, the outputs keep whatever the
    /// caller passed in.
    /// </summary>
    private void CalcPosYAngAsiento(TAsientoHabitaculo pAsiento, ref TVector3 pDestPos, ref TSector ppSector, ref TAngulo pDestAng)
    {
        TAngulo  angAng=new TAngulo();
        TAngulo  anglBicho=new TAngulo();
        if (IsOk() && (pAsiento!=null))
        {
            // The position always comes from vec3PosFuera. Only the angle depends on bEstaFuera,
            // which selects angAnguloFuera or angAnguloEnHabitaculo.
            TVector3 vec3Pos=pAsiento.vec3PosFuera;
            angAng.Set(pAsiento.bEstaFuera?pAsiento.angAnguloFuera:pAsiento.angAnguloEnHabitaculo);
            anglBicho.CopyFrom(m_pBicho.GetAngulo());
            UtilVehiculos.UTV_Local2Mundo(vec3Pos, angAng, m_pBicho.GetPos(), m_pBicho.GetSector(), anglBicho, ref pDestPos, ref pDestAng);
            // A floating seat discards the computed height and takes the vehicle's z, so a vehicle
            // at z=10 places the passenger at z=10 whatever the seat offset.
            if (m_bAsientoFlotante)
                pDestPos.z=m_pBicho.GetPos().z;
            // The sector is searched from the vehicle's position and sector toward the
            // destination, because the seat position is not assumed to lie in the vehicle's
            // sector.
            ppSector=m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), pDestPos, m_pBicho.GetSector());
        }
    }
}
