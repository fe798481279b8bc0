/// <summary>
/// Drives a ridden animal, either elephant or horse, bound to a CBicho. Init reads the animal type
/// from a CMsb and preloads sounds, Attach binds the creature, PostInit records its starting
/// position and angle, and Run is then called repeatedly to sample the creature's motor, move
/// passengers and apply per-type parameters. Methods return 0 on success and nonzero on failure,
/// and m_bOk records whether Init succeeded. Run and PostInit dereference m_pBicho without checks,
/// so Attach must succeed first. Init clears the attachment through BorraVars, so it must come
/// before Attach.
/// </summary>
public class CGestorAnimAnimal : ISavRWSerialise
{
    #region Constantes
    private const int MAX_CHARS_STRING = 50;
    private const float VOL_SONIDO = 0.75f;
    #endregion

    #region Variables
    private bool m_bOk;
    private CBicho   m_pBicho;
    private TTipoAnimal     m_enmTipoAnimal;
    private TVector3 m_vec3UltimaPos;
    private TAngulo  m_angUltimoAngulo;
    private TVector3 m_vec3GenericVecVel;
    private float    m_fGenericVel;
    private float    m_fGenericVelDeseada;
    private TAngulo  m_angGenericVelAng;
    private TVector2 m_vec2UltimoVectorVelocidad;
    #endregion

    #region Métodos Públicos
    public CGestorAnimAnimal()
    {
        m_bOk=false;
    }

    public int Init(CMsb pMsb)
    {
        // End and BorraVars run first so a repeated Init starts from cleared fields, which also
        // drops any attached creature. TIPO is matched against ELEFANTE and CABALLO, and any other
        // text leaves m_enmTipoAnimal unchanged.
        End();
        int r=1;
        BorraVars();   
        uint uInd;
        string strTipo=pMsb.FindKeyedStr("TIPO", "DESCONOCIDO");
        if (Base.strcmp(strTipo, "ELEFANTE")==0)
            m_enmTipoAnimal=TTipoAnimal.TA_ELEFANTE;
        else if (Base.strcmp(strTipo, "CABALLO")==0)
            m_enmTipoAnimal=TTipoAnimal.TA_CABALLO;
        // InitEspecifico returns 1 when the stored type matches neither case, which skips sound
        // preloading and makes Init fail.
        r=InitEspecifico(pMsb);
        if (r==0)
        {
            // The three identifiers in aFLIS_ELEFANTE are preloaded whatever the type. The loop
            // stops at the first nonzero result, and that value becomes Init's return.
            int len=aFLIS_ELEFANTE.Length;
            for (uInd=0; r==0 && uInd<len; uInd++)
                r=PrimSonidos.PreloadSonido(aFLIS_ELEFANTE[uInd]);
        }
        m_bOk=(r==0);

        return (r);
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
    /// <summary>
    /// Binding is refused when the creature is null, has no animator, or another creature is
    /// already bound, so Detach must clear m_pBicho before a new one can attach.
    /// </summary>
    public int Attach(CBicho pBicho)
    {
        int r=1;

        if ((pBicho!=null) && (m_pBicho==null) && (pBicho.GetAnimador()!=null))
        {
            m_pBicho=pBicho;
            r=0;
        }
        return (r);
    }
    public void Detach()
    {
        if (m_pBicho!=null)
        {
            m_pBicho=null;
        }
    }
    public void Run()
    {
        CalculaParametrosMovimiento();
        ActualizaPasajeros();
        AplicaParametros();
    }
    public void PostInit()
    {
        m_vec3UltimaPos=m_pBicho.GetPos();
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
    }
    public void PostCarga() {}
    public void InformaMuerte() {}
    public void AvisaPasajeroEntrando(bool bConductor, bool bConAnimacion=true) {}
    public void AvisaFinEntrando(bool bConductor) {}
    public bool Quieto() { return (true); }
    #endregion

    #region ISavRWSerialise - Serialización de estado
    /// <summary>
    /// On read, BorraVars resets the fields first. m_bOk is handled before the rest, which are only
    /// touched when it is true, so writer and reader must keep this exact field order. The type
    /// enum travels as a byte.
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
            m_enmTipoAnimal=(TTipoAnimal)_pRW.savType((byte)m_enmTipoAnimal);
            m_vec3UltimaPos=_pRW.savType(m_vec3UltimaPos);
            m_angUltimoAngulo=_pRW.savType(m_angUltimoAngulo);
            m_vec3GenericVecVel=_pRW.savType(m_vec3GenericVecVel);
            m_fGenericVel=_pRW.savType(m_fGenericVel);
            m_fGenericVelDeseada=_pRW.savType(m_fGenericVelDeseada);
            m_angGenericVelAng=_pRW.savType(m_angGenericVelAng);
            m_vec2UltimoVectorVelocidad=_pRW.savType(m_vec2UltimoVectorVelocidad);
        }

        return(iRes);
    }
    #endregion

    #region Métodos Privados
    TTipoAnimal            GetTipoAnimal() { return(m_enmTipoAnimal); }
    void           BorraVars()
    {
        m_pBicho=null;
        m_vec3UltimaPos=TVector3.Zero;
        m_angUltimoAngulo=TAngulo.c_ZeroAng;

        m_vec3GenericVecVel=TVector3.Zero;
        m_fGenericVel=0.0f;
        m_fGenericVelDeseada=0.0f;
        m_angGenericVelAng=TAngulo.c_ZeroAng;

        m_vec2UltimoVectorVelocidad=TVector2.Zero;
    }
    void           LiberaVars()
    {
    }
    
    void           CalculaParametrosMovimiento()
    {
        // Only the horizontal x and y of the motor velocity are kept and z is forced to 0, so a
        // motor velocity of (3, 4, 2) is stored as (3, 4, 0).
        m_vec3GenericVecVel.x=m_pBicho.GetMotor().GetVecVel().x;
        m_vec3GenericVecVel.y=m_pBicho.GetMotor().GetVecVel().y;
        m_vec3GenericVecVel.z=0.0f;
        m_fGenericVel=m_pBicho.GetMotor().GetVel();
        m_fGenericVelDeseada=m_pBicho.GetMotor().GetVelDeseada();
        m_angGenericVelAng.CopyFrom(m_pBicho.GetMotor().GetVelAng());
    }

    int InitEspecifico(CMsb pMsb)
    {
        int iRes=1;

        switch (GetTipoAnimal())
        {
            case TTipoAnimal.TA_ELEFANTE:
                iRes=InitEspecifico_Elefante(pMsb);
                break;
            case TTipoAnimal.TA_CABALLO:
                iRes=InitEspecifico_Caballo(pMsb);
                break;
        }

        return(iRes);
    }

    int InitEspecifico_Elefante(CMsb pMsb)
    {
        int iRes=0;

        return (iRes);
    }

    int InitEspecifico_Caballo(CMsb pMsb)
    {
        int iRes=0;

        return(iRes);
    }

    void ActualizaPasajeros()
    {
        // Every passenger not still entering is snapped to the creature's own position and angle,
        // so riders share the mount's pose.
        for (CLinkedListIterator<TPasajero> it=new CLinkedListIterator<TPasajero>(m_pBicho.GetHabitaculo().GetListaPasajeros(), true);
            !it.IsAtEnd;                                                                                                        it++)
        {
            TPasajero pPasajero=(TPasajero)it;

            if (!pPasajero.bEntrando) // Si está en el proceso de entrar no hay que tocarle
            {
                pPasajero.pBicho.SetPos(m_pBicho.GetPos());
                pPasajero.pBicho.SetAngulo(m_pBicho.GetAngulo());
            }
        }
    }
    #endregion

    #region Métodos de FRAMEWORK

    /// <summary>
    /// An unmatched type falls through and does nothing; both per-type handlers have empty bodies.
    /// </summary>
    void AplicaParametros()
    {
        switch (GetTipoAnimal())
        {
            case TTipoAnimal.TA_ELEFANTE:
                AplicaParametros_Elefante();
                break;
            case TTipoAnimal.TA_CABALLO:
                AplicaParametros_Caballo();
                break;
        }
    }
    void AplicaParametros_Elefante() {}
    void AplicaParametros_Caballo() {}
    #endregion

    /// <summary>
    /// Each identifier is built from four characters by Base.STR2FLI, and Init preloads them in
    /// this order.
    /// </summary>
    static readonly uint[] aFLIS_ELEFANTE = new uint[] {  Base.STR2FLI ('E','L','F','1'),
                                                          Base.STR2FLI ('E','L','F','2'),
                                                          Base.STR2FLI ('E','L','F','3'),
                                                       };

}
