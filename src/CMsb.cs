// Forward declarations
using pint = System.Int32;
using pfloat = System.Single;


/// <summary>
/// Base node of a tree of keyed and indexed values. Every virtual accessor here returns a neutral
/// value: a null child, 0, an empty string or false. The non-virtual helpers below are built only
/// on those virtuals, so they work unchanged on any subclass that overrides them.
/// </summary>
public class CMsb
{
    /// <summary>
    /// The base Init overloads ignore their arguments and report 0.
    /// </summary>
    public virtual int Init( CTokenizer pTokenizer, CGestorMacrosMsb pGestorMacrosMsb = null )
	{
		return 0;
	}
    public virtual int Init(uint anInt)
    {
        return 0;
    }

    public virtual CMsb FindKey(string pszTag)
    {
        return null;
    }

    public virtual CMsb GetByIndex(pint iIndex)
    {
        return null;
    }

    public virtual pint GetNumIndexed()
    {
        return 0;
    }

    public virtual pfloat GetFloat()
    {
        return (pfloat)0.0;
    }

    public virtual pint GetInt()
    {
        return 0;
    }

    public virtual string GetStr()
    {
        return "";
    }

    /// <summary>
    /// Sets the token to an empty string rather than leaving it as it was.
    /// </summary>
    public virtual void GetToken(ref CToken aToken)
    {
        aToken.SetString("");
    }

    public virtual bool GetBool()
    {
        return false;
    }

    public void GetVector3(ref TVector3 pVecDest)
    {
        // Needs exactly three indexed children, each read with GetFloat; any other count, for
        // example two, yields (0, 0, 0) instead of a partial vector.
        if ( GetNumIndexed() != 3 )
		{
            GlobalMembers.SetVector(ref pVecDest, 0f, 0f, 0f); // Opción segura, podemos no fallar (lo que no es muy 'pro') y dejar que el usuario falle, que lo tiene que ser ;)
            return;
        }

        // GetByIndex is called on this same node, so a subclass must override both GetNumIndexed
        // and GetByIndex for the count check and the reads to agree.
        pVecDest.x = GetByIndex(0).GetFloat(); 
        pVecDest.y = GetByIndex(1).GetFloat();
        pVecDest.z = GetByIndex(2).GetFloat();
    }

    public void GetAngulo(ref TAngulo pAngulo)
    {
        // The node's own float is taken as degrees.
        pfloat fGrados = GetFloat();
        pAngulo.SetGrados(fGrados);
    }

    public void GetVector2(ref TVector2 pVecDest)
    {
        // Same rule as GetVector3 but with exactly two children; GetVectorI2 below applies it with
        // GetInt reads.
        if (GetNumIndexed() != 2)
        {
            GlobalMembers.SetVector( ref pVecDest, 0f, 0f );
            return;
        }

        pVecDest.x = GetByIndex(0).GetFloat();
        pVecDest.y = GetByIndex(1).GetFloat();
    }

    public void GetVectorI2( ref TVectorI2 pVecDest )
    {
        if (GetNumIndexed() != 2)
        {
            GlobalMembers.SetVector( ref pVecDest, 0, 0); // Opción segura, podemos no fallar (lo que no es muy 'pro') y dejar que el usuario falle, que lo tiene que ser ;)
            return;
        }

        pVecDest.x = GetByIndex(0).GetInt();
        pVecDest.y = GetByIndex(1).GetInt();
    }

    public void GetPolygon2(ref CPolygon2 pPoly)
    {
        // Vertices come from the indexed children of the VERTICES child, and a missing key gives a
        // polygon with zero vertices. Each vertex goes through GetVector2, so a vertex without
        // exactly two components becomes (0, 0).
        CMsb pListaVertices = FindKey("VERTICES");
		pint iCountVertices = 0;
        if (pListaVertices != null)
        {
            iCountVertices = pListaVertices.GetNumIndexed();
        }
        pPoly.Init((uint)iCountVertices);
        // The loop runs zero times when VERTICES is absent, so pListaVertices is not dereferenced
        // while null.
        for (pint i = 0; i < iCountVertices; ++i)
        {
            TVector2 aux = default(TVector2);
            pListaVertices.GetByIndex(i).GetVector2(ref aux);
            pPoly.SetVertex((uint)i, aux);
        }
    }

	/// <summary>
	/// The FindKeyed helpers return the default only when the key is missing; a found child answers
	/// through its own getter, even when that getter gives a neutral value.
	/// </summary>
	public pfloat FindKeyedFloat( string pacKey, pfloat fValorDefecto = 0.0f )
	{
		pfloat fRetVal = (pfloat)fValorDefecto;
		CMsb Act = FindKey(pacKey);
		if ( Act != null )
		{
			fRetVal = Act.GetFloat();
		}
		return (pfloat)fRetVal;
	}
	public pint FindKeyedInt( string pacKey, pint iValorDefecto = 0 )
	{
        pint iRetVal = iValorDefecto;
		CMsb Act = FindKey(pacKey);
		if ( Act != null )
		{
			iRetVal = Act.GetInt();
		}
		return iRetVal;
	}
	public string FindKeyedStr( string pszKey, string pszValorDefecto = "" )
	{
		CMsb Act = FindKey(pszKey);
		if ( Act != null )
		{
			return Act.GetStr();
		}
		else
		{
			return pszValorDefecto;
		}
	}
	/// <summary>
	/// The token is written on both paths: either from the child or set to the default string.
	/// </summary>
	public void FindKeyedToken( string pszKey, ref CToken Token, string pszValorDefecto = "" )
	{
		CMsb Act = FindKey(pszKey);
		if ( Act != null )
		{
			Act.GetToken(ref Token);
		}
		else
		{
			Token.SetString(pszValorDefecto);
		}
	}
	public bool FindKeyedBool( string pacKey, bool bValorDefecto = false )
	{
        bool bRetVal = bValorDefecto;
		CMsb Act = FindKey(pacKey);
		if ( Act != null )
		{
			bRetVal = Act.GetBool();
		}
		return bRetVal;
	}

    /// <summary>
    /// When the key is found, the destination is filled by GetVector3, which zeroes it on a wrong
    /// child count instead of using ValorDefecto.
    /// </summary>
    public void FindKeyedVector3(string pacKey, ref TVector3 pVecDest, TVector3 ValorDefecto)
	{
		CMsb Act = FindKey(pacKey);
		if ( Act != null )
		{
			Act.GetVector3(ref pVecDest);
		}
		else
		{
			pVecDest = ValorDefecto;
		}
	}
    public void FindKeyedVector3(string pacKey, ref TVector3 pVecDest)
    {
        FindKeyedVector3(pacKey, ref pVecDest, TVector3.Zero);
    }
    public void FindKeyedVector2(string pacKey, ref TVector2 pVecDest, TVector2 ValorDefecto)
    {
        CMsb Act = FindKey(pacKey);
        if (Act != null)
        {
            Act.GetVector2(ref pVecDest);
        }
        else
        {
            pVecDest = ValorDefecto;
        }
    }
    public void FindKeyedVector2(string pacKey, ref TVector2 pVecDest)
    {
        FindKeyedVector2(pacKey, ref pVecDest, TVector2.Zero);
    }
    public void FindKeyedVectorI2(string pacKey, ref TVectorI2 pVecDest, TVectorI2 ValorDefecto)
    {
        CMsb Act = FindKey(pacKey);
        if (Act != null)
        {
            Act.GetVectorI2(ref pVecDest);
        }
        else
        {
            pVecDest = ValorDefecto;
        }
    }
    public void FindKeyedVectorI2(string pacKey, ref TVectorI2 pVecDest)
    {
        FindKeyedVectorI2(pacKey, ref pVecDest, TVectorI2.Zero);
    }

    // A nivel RAíz para niveles de detección inválidos superiores
    public pfloat FindKeyedFloat_OBL(string pacKey, ref pint pErrRet)
    {
        return FindKeyedFloat_OBL(pacKey, ref pErrRet, 0.0f);
    }
    public pfloat FindKeyedFloat_OBL(string pacKey)
    {
        pint pErrRet = 0;
        return FindKeyedFloat_OBL(pacKey, ref pErrRet, 0.0f);
    }
    /// <summary>
    /// Each _OBL form always writes pErrRet, setting it to 1 when the key is missing and the
    /// default is returned, and to 0 when the key is found. Overloads without pErrRet discard the
    /// code and behave like the plain FindKeyed forms.
    /// </summary>
    public pfloat FindKeyedFloat_OBL(string pacKey, ref pint pErrRet, pfloat fValorDefecto = (pfloat)0.0)
    {
        pint iRetErr = 0;
        pfloat fRetVal = fValorDefecto;
        CMsb Act = FindKey(pacKey);

        if (Act != null)
        {
            fRetVal = Act.GetFloat();
        }
        else
        {
            iRetErr = 1;
        }
        pErrRet = iRetErr;
        return fRetVal;
    }
    public pint FindKeyedInt_OBL(string pacKey, ref pint pErrRet)
    {
        return FindKeyedInt_OBL(pacKey, ref pErrRet, 0);
    }
    public pint FindKeyedInt_OBL(string pacKey)
    {
        pint pErrRet = 0;
        return FindKeyedInt_OBL(pacKey, ref pErrRet, 0);
    }
    public pint FindKeyedInt_OBL(string pacKey, ref pint pErrRet, pint iValorDefecto = 0)
    {
        pint iRetVal = iValorDefecto;
        pint iRetErr = 0;

        CMsb Act = FindKey(pacKey);
        if (Act != null)
        {
            iRetVal = Act.GetInt();
        }
        else
        {
            iRetErr = 1;
        }

        pErrRet = iRetErr;
        return iRetVal;
    }
    public string FindKeyedStr_OBL(string pszKey, ref pint pErrRet)
    {
        return FindKeyedStr_OBL(pszKey, ref pErrRet, "");
    }
    public string FindKeyedStr_OBL(string pszKey)
    {
        pint pErrRet = 0;
        return FindKeyedStr_OBL(pszKey, ref pErrRet, "");
    }
    public string FindKeyedStr_OBL(string pszKey, ref pint pErrRet, string pszValorDefecto = "")
    {
        CMsb Act = FindKey(pszKey);
        if (Act != null)
        {
            pErrRet = 0;
            return Act.GetStr();
        }
        else
        {
            pErrRet = 1;
            return pszValorDefecto;
        }
    }

    public bool FindKeyedBool_OBL(string pacKey, ref pint pErrRet)
    {
        return FindKeyedBool_OBL(pacKey, ref pErrRet, false);
    }
    public bool FindKeyedBool_OBL(string pacKey)
    {
        pint pErrRet = 0;
        return FindKeyedBool_OBL(pacKey, ref pErrRet, false);
    }
    public bool FindKeyedBool_OBL(string pacKey, ref pint pErrRet, bool bValorDefecto = false)
    {
        pint iRetErr = 0;
        bool bRetVal = bValorDefecto;
        CMsb Act = FindKey(pacKey);

        if (Act != null)
        {
            bRetVal = Act.GetBool();
        }
        else
        {
            iRetErr = 1;
        }
        pErrRet = iRetErr;
        return bRetVal;
    }

    public void FindKeyedVectorI2_OBL(string pacKey, ref TVectorI2 pVecDest, ref pint pErrRet )
    {
        FindKeyedVectorI2_OBL(pacKey, ref pVecDest, ref pErrRet, TVectorI2.Zero);
    }
    public void FindKeyedVectorI2_OBL(string pacKey, ref TVectorI2 pVecDest)
    {
        pint pErrRet = 0;
        FindKeyedVectorI2_OBL(pacKey, ref pVecDest, ref pErrRet, TVectorI2.Zero);
    }
    /// <summary>
    /// A missing key both stores ValorDefecto and reports 1; a found key reports 0 even if
    /// GetVectorI2 zeroed the vector for a wrong child count.
    /// </summary>
    public void FindKeyedVectorI2_OBL(string pacKey, ref TVectorI2 pVecDest, ref pint pErrRet, TVectorI2 ValorDefecto )
    {
        pint iRetErr = 0;
        CMsb Act = FindKey(pacKey);

        if (Act != null)
        {
            Act.GetVectorI2(ref pVecDest);
        }
        else
        {
            pVecDest = ValorDefecto;
            iRetErr = 1;
        }
        pErrRet = iRetErr;
    }

    /// <summary>
    /// Does nothing here; RetCadena is left untouched.
    /// </summary>
    public virtual void ConvierteACadena(CCadenaDinamica RetCadena)
    {
    }
	
	/// <summary>
	/// Looks up a child by key and stores its string in aDest, or stores aDefault when there is no
	/// such child.
	/// </summary>
	public static void INIT_STR(CMsb pMsb, string aString, out string aDest, string aDefault)
	{
		CMsb lChildMsb = pMsb.FindKey(aString);

		if ( lChildMsb == null )
			aDest = aDefault;
		else
			aDest = lChildMsb.GetStr();
	}
	/// <summary>
	/// The last argument is not used, so this behaves exactly as INIT_STR.
	/// </summary>
	public static void INIT_STR_OBLIGATORIO_FMT(CMsb pMsb, string aString, out string aDest, string aDefault, string ignored = null)
	{
		INIT_STR( pMsb, aString, out aDest, aDefault );
	}

	/// <summary>
	/// The three index forms are identical: each takes the child by position and stores its string,
	/// or stores aDefault when GetByIndex returns null, which the base class always does.
	/// </summary>
	public static void INIT_INDEX_STR_OBLIGATORIO(CMsb pMsb, int anIndex, out string aDest, string aDefault)
	{
		CMsb lChildMsb = pMsb.GetByIndex( anIndex );

		if ( lChildMsb == null )
			aDest = aDefault;
		else
			aDest = lChildMsb.GetStr();
	}
	public static void INIT_INDEX_STR(CMsb pMsb, int anIndex, out string aDest, string aDefault)
	{
		CMsb lChildMsb = pMsb.GetByIndex( anIndex );

		if ( lChildMsb == null )
			aDest = aDefault;
		else
			aDest = lChildMsb.GetStr();
	}
	public static void INIT_INDEX_STR_OBLIGATORIO_FMT(CMsb pMsb, int anIndex, out string aDest, string aDefault)
	{
		CMsb lChildMsb = pMsb.GetByIndex( anIndex );

		if ( lChildMsb == null )
			aDest = aDefault;
		else
			aDest = lChildMsb.GetStr();
	}
}
