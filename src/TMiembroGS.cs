/// <summary>
/// Refers to one member of a script group, which is either a CBicho or a CEntePatrulla. The member
/// is held both as a token string and as a resolved reference; Tipo tells which reference counts,
/// and MGS_NOSESABE means the kind is not yet known. Setters that take a reference fill in the
/// token through BuscaToken, and setters that take a token resolve the reference through
/// BuscaPuntero against Globals.g_pMundo. SetToken, LeerMiembroGSDesdeMsb and Serialise store the
/// token alone, so BuscaPuntero must be called afterwards before the queries can see the subject.
/// The queries dispatch on Tipo and return false, null, zero or a default value when the reference
/// is missing or the kind is unknown.
/// </summary>
public class TMiembroGS : ISavRWSerialise
{
    private CBicho pBicho;
    private CEntePatrulla pEntePat;
    /// <summary>
    /// Selects which of pBicho and pEntePat the queries read; the other reference is ignored.
    /// </summary>
    private TTipoMiembroGS Tipo;
    /// <summary>
    /// Name used to find the subject in the world; an empty token means there is nothing to
    /// resolve.
    /// </summary>
    private string szToken;

    public TMiembroGS()
    {
        szToken = "";
        Reset() ;
    }

    /// <summary>
    /// Returns 0 when the token resolves to a subject of the kind in Tipo, and 1 otherwise,
    /// including when the token is empty. With MGS_NOSESABE the token is tried as a bicho first and
    /// then as an ente, and Tipo is set to whichever kind was tried last. A token that matches
    /// neither therefore leaves Tipo as MGS_ENTEPATRULLA with a null pEntePat.
    /// </summary>
    public int BuscaPuntero()
    {
        int nRes = 1;

        // Lo busca empezando según hay un supuesto del tipo leído (si dicho caso es distinto de MGS_NOSESABE)

        if (szToken.Length > 0)
        {
            switch (Tipo)
            {
                case TTipoMiembroGS.MGS_BICHO:
                    pBicho = Globals.g_pMundo.GetBichoPorToken(szToken);
                    if (pBicho != null)
                    {
                        nRes = 0;
                    }
                    break;
                case TTipoMiembroGS.MGS_ENTEPATRULLA:
                    pEntePat = (CEntePatrulla) Globals.g_pMundo.GetEntePorToken(szToken);
                    if (pEntePat != null)
                    {
                        nRes = 0;
                    }
                    break;
                case TTipoMiembroGS.MGS_NOSESABE:
                    pBicho = Globals.g_pMundo.GetBichoPorToken(szToken, false);
                    if (pBicho == null)
                    {
                        pEntePat = (CEntePatrulla) Globals.g_pMundo.GetEntePorToken(szToken);
                        Tipo = TTipoMiembroGS.MGS_ENTEPATRULLA;
                        if (pEntePat != null)
                        {
                            nRes = 0;
                        }
                    }
                    else
                    {
                        Tipo = TTipoMiembroGS.MGS_BICHO;
                        nRes = 0;
                    }
                    break;
            }
        }
        return nRes;
    }

    /// <summary>
    /// Leaves szToken unchanged when the selected reference is null or the kind is unknown.
    /// </summary>
    public void BuscaToken()
    {
        // Obtiene el token correspondiente al puntero indicado previamente.

        switch (Tipo)    
        {
            case TTipoMiembroGS.MGS_BICHO:
                if (pBicho != null)
                {
                    szToken = pBicho.GetToken();
                }
                break;
            case TTipoMiembroGS.MGS_ENTEPATRULLA:
                if (pEntePat != null)
                {
                    szToken = pEntePat.GetToken() ;
                }
                break;
        }
    }

    public void SetBicho(CBicho _pBicho)
    {
        pBicho = _pBicho;
        Tipo = TTipoMiembroGS.MGS_BICHO;
        BuscaToken();
    }

    /// <summary>
    /// The result of BuscaPuntero is discarded, so an unknown token leaves pBicho null and
    /// HayPunteroValido false.
    /// </summary>
    public void SetBicho(string pszToken)
    {
        szToken = pszToken;
        Tipo = TTipoMiembroGS.MGS_BICHO;
        BuscaPuntero();
    }

    public void SetEntePat(CEntePatrulla _pEntePat)
    {
        pEntePat = _pEntePat;
        Tipo = TTipoMiembroGS.MGS_ENTEPATRULLA;
        BuscaToken();
    }

    public void SetEntePat(string pszToken)
    {
        szToken = pszToken;
        Tipo = TTipoMiembroGS.MGS_ENTEPATRULLA;
        BuscaPuntero();
    }

    /// <summary>
    /// Keeps the current Tipo. After Reset, the token is therefore resolved as either kind and Tipo
    /// is set from the result.
    /// </summary>
    public void SetPorToken(string pszToken)
    {
        szToken = pszToken;
        BuscaPuntero();
    }

    /// <summary>
    /// Stores the token without resolving it; the reference and Tipo keep their previous values
    /// until BuscaPuntero runs.
    /// </summary>
    public void SetToken(string pszToken)
    {
        szToken = pszToken;
    }

    public void Reset()
    {
        Tipo = TTipoMiembroGS.MGS_NOSESABE;
        pBicho = null;
        pEntePat = null;
        szToken = "";
    }

    /// <summary>
    /// Returns false for MGS_NOSESABE even if a reference is held.
    /// </summary>
    public bool HayPunteroValido()
    {
        bool bRes = false;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
                bRes = (pBicho != null);
                break;
            case TTipoMiembroGS.MGS_ENTEPATRULLA:
                bRes = (pEntePat != null);
                break;
            case TTipoMiembroGS.MGS_NOSESABE:
                break;
        }

        return bRes;
    }

    public CReceptorMensajes GetReceptorMensajes()
    {
        // Devuelve el CReceptorMensajes correspondiente al sujeto del que se hace aquí los honores.

        CReceptorMensajes pRes = null;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
                pRes = pBicho;
                break;
            case TTipoMiembroGS.MGS_ENTEPATRULLA:
                pRes = pEntePat;
                break;
        }
        return pRes;
    }

    /// <summary>
    /// For an ente, returns true only when EstanTodosMuertosOMuriendo reports all its members.
    /// </summary>
    public bool EstaMuertoOMuriendo()
    {
        bool bRes = false;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
                if (pBicho !=null)
                {
                    bRes = pBicho.EstaMuertoOMuriendo();
                }
                break;
            case TTipoMiembroGS.MGS_ENTEPATRULLA:
                if (pEntePat != null)
                {
                    bRes = pEntePat.EstanTodosMuertosOMuriendo();
                }
                break;
        }

        return bRes;
    }

    /// <summary>
    /// Only a bicho can return true here; an ente always gives false.
    /// </summary>
    public bool EstaAmordazado()
    {
        bool bRes = false;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
				if (pBicho != null)
				{
					bRes = pBicho.EstaAmordazado();
				}
                break;
            case TTipoMiembroGS.MGS_ENTEPATRULLA:
                bRes = false;
                break;
        }

        return bRes;
    }

    /// <summary>
    /// A bicho counts as active only when EstaMuertoOMuriendo, EstaAmordazado, EstaDesnudo and
    /// EstaDesarmado are all false. An ente counts as active as long as EstanTodosMuertosOMuriendo
    /// is false.
    /// </summary>
    public bool EsActivo()
    {
        bool bRes = false;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
                if (pBicho != null)
                {
                    bRes = !pBicho.EstaMuertoOMuriendo() && !pBicho.EstaAmordazado() && !pBicho.EstaDesnudo() && !pBicho.EstaDesarmado();
                }
                break;
            case TTipoMiembroGS.MGS_ENTEPATRULLA:
                if (pEntePat != null)
                {
                    bRes = !pEntePat.EstanTodosMuertosOMuriendo();
                }
                break;
        }

        return bRes;
    }

    /// <summary>
    /// Requires the kind to be bicho and the reference to be non-null, so passing null never
    /// matches an empty member.
    /// </summary>
    public bool EsElBicho(CBicho _pBicho)
    {
        return ((pBicho == _pBicho) && (Tipo == TTipoMiembroGS.MGS_BICHO) && (pBicho != null));
    }

    public bool EsElEnte(CEntePatrulla _pEnte)
    {
        return ((pEntePat == _pEnte) && (Tipo == TTipoMiembroGS.MGS_ENTEPATRULLA) && (pEntePat != null));
    }

    /// <summary>
    /// Matches by reference identity against whichever reference Tipo selects; a null argument
    /// never matches.
    /// </summary>
    public bool EsElReceptorMensajes(CReceptorMensajes pPunt)
    {
        bool bRes = false;
        if (pPunt != null)
        {
            bRes = ( ( ( pEntePat == pPunt) && (Tipo == TTipoMiembroGS.MGS_ENTEPATRULLA) ) ||
                     ( ( pBicho   == pPunt) && (Tipo == TTipoMiembroGS.MGS_BICHO)        ) ) ;
        }
        return bRes;
    }

    /// <summary>
    /// For an ente, the position and the sector both come from its director's position descriptor.
    /// </summary>
    public TVector3 GetPos()
    {
        TVector3 cRes = TVector3.Zero;

        switch ( Tipo )
        {
            case TTipoMiembroGS.MGS_BICHO:
                if ( pBicho != null )
                {
                    cRes = pBicho.GetPos();
                }
                break ;
            case TTipoMiembroGS.MGS_ENTEPATRULLA:
                if (pEntePat != null)
                {
                    cRes = pEntePat.GetDescPosDirector().Posicion;
                }
                break;
        }

        return cRes ;
    }

    /// <summary>
    /// Returns 0 when there is no subject.
    /// </summary>
    public int GetEscenario()
    {
        int iRes = 0 ;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
                if (pBicho != null)
                {
                    iRes = pBicho.m_nEscenario ;
                }
                break;
            case TTipoMiembroGS.MGS_ENTEPATRULLA:
                if (pEntePat != null)
                {
                    iRes = pEntePat.GetEscenarioDirector();
                }
                break;
        }
        return iRes ;
    }

    public TSector GetSector()
    {
        TSector cRes = null ;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
                if (pBicho != null)
                {
                    cRes = pBicho.GetSector();
                }
                break;
            case TTipoMiembroGS.MGS_ENTEPATRULLA:
                if (pEntePat != null)
                {
                    cRes =  pEntePat.GetDescPosDirector().pSector ;
                }
                break;
        }
        return cRes ;
    }

    public string GetToken()
    {
        return szToken;
    }

    public CBicho GetBicho()
    {
        return pBicho;
    }

    /// <summary>
    /// Two members are equal when their kind and token match and, for a known kind, they hold the
    /// same reference. Two MGS_NOSESABE members with equal tokens are equal whatever they
    /// reference.
    /// </summary>
    public bool EsIgualA(TMiembroGS pMiembro)
    {
        bool bRes = false;
        if ((Tipo == pMiembro.Tipo) && (Base.EqualString(szToken, pMiembro.szToken)))
        {
            switch (Tipo)
            {
                case TTipoMiembroGS.MGS_BICHO:
                    bRes = (pBicho == pMiembro.pBicho);
                    break;
                case TTipoMiembroGS.MGS_ENTEPATRULLA:
                    bRes = (pEntePat == pMiembro.pEntePat);
                    break;
                case TTipoMiembroGS.MGS_NOSESABE:
                    bRes = true;
                    break;
            }
        }
        return bRes;
    }

    /// <summary>
    /// For an ente or an unknown kind the result is null.
    /// </summary>
    public CPosicion GetPosicionEnganchado()
    {
        // Devuelve el punto del bicho a activo donde está enganchado.
        CPosicion pRes = null ;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
                if (pBicho != null)
                {
					pRes = pBicho.GetPosicionEnganchado();
                }
                break;
        }
        return pRes ;
    }

    /// <summary>
    /// Returns the default TAngulo except for a bicho, whose angle is copied into it.
    /// </summary>
    public TAngulo GetAngulo()
    {
        TAngulo cRes = default(TAngulo) ;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
                if (pBicho != null)
                {
                    cRes.CopyFrom(pBicho.GetAngulo());
                }
                break;
        }
        return cRes ;
    }

    public bool EsTipoBicho()
    {
        return (Tipo == TTipoMiembroGS.MGS_BICHO) ;
    }

    public bool EsTipoEntePatrulla()
    {
        return (Tipo == TTipoMiembroGS.MGS_ENTEPATRULLA);
    }

    /// <summary>
    /// Only a bicho is checked; every other kind returns false.
    /// </summary>
    public bool EstaEnZonaInt(uint nZona)
    {
        bool bRes = false;

        switch (Tipo)
        {
            case TTipoMiembroGS.MGS_BICHO:
                if (pBicho != null)
                {
                    bRes = pBicho.EstaEnZonaInt(nZona);
                }
                break;
        }
        return bRes;
    }

    
    /// <summary>
    /// Copies the references themselves, so both members then point to the same subject.
    /// </summary>
    public void CopyFrom(TMiembroGS aSrc)
    {
        pBicho = aSrc.pBicho;
        pEntePat = aSrc.pEntePat;
        szToken = aSrc.szToken;
        Tipo = aSrc.Tipo;
    }

    /// <summary>
    /// Reads only the token; the caller must resolve it with BuscaPuntero or a token setter before
    /// using the references.
    /// </summary>
    public static void LeerMiembroGSDesdeMsb(CMsb pMsb, TMiembroGS pMGS)
    {
        string szToken;
        szToken = pMsb.GetStr();
        pMGS.SetToken(szToken);
    }

    /// <summary>
    /// Only the token and Tipo pass through ISavRW, with the returned values assigned back to the
    /// fields. The references are not saved, so after loading they must be rebuilt with
    /// BuscaPuntero. The result is always 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        int bOk = 0;

        szToken = _pRW.savStandardSerialise(szToken);
        Tipo = (TTipoMiembroGS) _pRW.savType((uint) Tipo);
        return (bOk);
    }
}
