/*
 * Binary-backed nodes each store one 32-bit value given to Init(uint) and interpret it according
 * to their subclass. Index, tagged, string-valued and multi-level nodes use the value as a key
 * into the CInfoCMsb that Globals.g_pGestorCMsb returns for the node. When that lookup returns
 * null, they fall back to 0, null, an empty string or false. Numeric nodes need no lookup, because
 * the value itself holds the float bits.
 */
using UnityEngine;
using pfloat = System.Single;
using pint = System.Int32;
using pbool = System.Boolean;
using System.Globalization;

public class CMsbBin : CMsb
{
    protected uint m_uValor;

    public override int Init(uint anInt)
    {
        // CMsb.Init(uint) stores nothing and returns 0, so the only state kept is m_uValor; each
        // subclass Init reaches this line through base.Init.
        base.Init(anInt);
        m_uValor = anInt;
        return 0;
    }
}

public class CMsbIndexBin : CMsbBin
{
    public override int Init(uint uValor)
    {
        base.Init(uValor);
        return 0;
    }

    /// <summary>
    /// Children are resolved by pInfo from m_uValor and the position; the node itself stores no
    /// children.
    /// </summary>
    public override CMsb GetByIndex(pint iIndex)
    {
        CMsb pRetVal = null;
        CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);

        if (pInfo != null)
        {
            pRetVal = pInfo.GetByIndex(m_uValor, iIndex);
        }

        return pRetVal;
    }

    public override int GetNumIndexed()
    {
        pint iNum = 0;
        CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);
        if (pInfo != null)
        {
            iNum = pInfo.GetNumIndexed(m_uValor);
        }
        return iNum;
    }
}

public class CMsbTaggedBin : CMsbBin
{
    public override int Init(uint uValor)
    {
        base.Init(uValor);
        return 0;
    }

    public override CMsb FindKey(string pszTag)
    {
        CMsb pRetVal = null;
        CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);

        if (pInfo != null)
        {
            pRetVal = pInfo.FindKey(m_uValor, pszTag );
        }

        return pRetVal;
    }
}

// 4 bytes con un valor de la lista de valores
public class CMsbValorNumBin : CMsbBin
{
    public override int Init(uint uValor)
    {
        base.Init(uValor);
        return 0;
    }

    public override pfloat GetFloat()
    {
		// Reinterprets the stored 32 bits as an IEEE single with no numeric conversion, so
		// 0x3F800000 becomes 1.0f.
		byte[] byte_array = System.BitConverter.GetBytes(m_uValor);
		return System.BitConverter.ToSingle(byte_array,0);
	}

	public override pint GetInt()
	{
		// Truncates toward zero: 2.7 gives 2, and -2.7 gives -2.
		return (pint)GetFloat();
    }

    public override string GetStr()
    {
        // The f format without a precision gives two decimals under the invariant culture, so 1.5
        // becomes "1.50".
        return System.String.Format(CultureInfo.InvariantCulture, "{0:f}", GetFloat());
    }

    /// <summary>
    /// Leaves the token unchanged.
    /// </summary>
    public override void GetToken(ref CToken Token)
    {
    }

    public override pbool GetBool()
    {
		// Any nonzero float, NaN included, is true; both 0 and -0 are false.
		if ( GetFloat() != 0 )
			return true;

        return false;
    }
}

public class CMsbValorCadBin : CMsbBin
{
    public override int Init(uint uValor)
    {
        base.Init(uValor);
        return 0;
    }

    public override pfloat GetFloat()
    {
        pfloat fRetVal = 0.0f;
		CInfoCMsb pInfoCMsb = Globals.g_pGestorCMsb.GetInfoCMsb(this);
		if ( pInfoCMsb != null )
		{
			try
			{
				// Parses the number string as a double with the invariant culture and narrows it
				// to float; on any exception both strings are logged and 0 is returned.
				fRetVal = (pfloat)double.Parse(pInfoCMsb.GetCadNumber(m_uValor), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch ( System.Exception e )
			{
				string cadNumero = pInfoCMsb.GetCadNumber(m_uValor);
				string cad = pInfoCMsb.GetCad(m_uValor);
				Debug.Log( "EXCEPTION: " + e );
				Debug.Log( "float = " + cadNumero );
				Debug.Log( "string = " + cad );
			}
		}

		return fRetVal;
    }

	public override pint GetInt()
	{
		pint iRetVal = 0;
		CInfoCMsb pInfoCMsb = Globals.g_pGestorCMsb.GetInfoCMsb(this);
		if ( pInfoCMsb != null )
		{
			try
			{
				// This converts GetCad, not GetCadNumber, through Convert.ToInt32; a failure is
				// logged and 0 is returned.
				iRetVal = System.Convert.ToInt32( pInfoCMsb.GetCad(m_uValor) );
			}
			catch ( System.Exception e )
			{
				string cadNumero = pInfoCMsb.GetCadNumber(m_uValor);
				string cad = pInfoCMsb.GetCad(m_uValor);
				Debug.Log( "EXCEPTION: " + e );
				Debug.Log( "int = " + cadNumero );
				Debug.Log( "string = " + cad );
			}
		}
		return iRetVal;
	}

    public override string GetStr()
    {
		CInfoCMsb pInfoCMsb = Globals.g_pGestorCMsb.GetInfoCMsb(this);
		if ( pInfoCMsb != null )
		{
			return pInfoCMsb.GetCad(m_uValor);
		}

		return "";
    }

    public override void GetToken(ref CToken Token)
    {
		CInfoCMsb pInfoCMsb = Globals.g_pGestorCMsb.GetInfoCMsb(this);
		if ( pInfoCMsb != null )
		{
			Token.SetString( pInfoCMsb.GetCad(m_uValor) );
		}
	}

	public override bool GetBool()
	{
		// Always false for string-valued nodes.
		return false;
	}
}


// indice(x:y) en vez de indice*
public class CMsbIndexBin_MultiNivel : CMsbBin
{
    public override int Init(uint uValor)
    {
        base.Init(uValor);
        return 0;
    }

    public override CMsb FindKey(string pszTag)
    {
        CMsb pRetVal = null;
        CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);

        if (pInfo != null)
        {
            // Every accessor of this class forwards to the first child that pInfo returns for
            // m_uValor, so this node behaves as that child.
            pRetVal = pInfo.GetByIndex(m_uValor, 0).FindKey(pszTag);
        }

        return pRetVal;
    }

    public override CMsb GetByIndex(pint iIndex)
    {
        CMsb pRetVal = null;
        CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);

        if (pInfo != null)
        {
            pRetVal = pInfo.GetByIndex(m_uValor, 0).GetByIndex(iIndex);
        }

        return pRetVal;
    }

    public override pint GetNumIndexed()
    {
        pint iNum = 0;
        CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);
        if (pInfo != null)
        {
            iNum = pInfo.GetByIndex(m_uValor, 0).GetNumIndexed();
        }
        return iNum;
    }

	public override pfloat GetFloat()
	{
		pfloat fVal = 0.0f;
		CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);
		if ( pInfo != null )
		{
			fVal = pInfo.GetByIndex(m_uValor, 0).GetFloat();
        }
        return fVal;
    }

    public override pint GetInt()
    {
        pint iVal = 0;
        CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);
        if (pInfo != null)
        {
            iVal = pInfo.GetByIndex(m_uValor, 0).GetInt();
        }
        return iVal;
    }
	
	public override string GetStr()
	{
		CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);
		if ( pInfo != null )
		{
			return pInfo.GetByIndex(m_uValor, 0).GetStr();
		}
		return "";
	}

	public override void GetToken(ref CToken Token)
	{
		CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);
		if ( pInfo != null )
		{
			pInfo.GetByIndex(m_uValor, 0).GetToken(ref Token);
		}
	}
	
    public override pbool GetBool()
    {
        bool bVal = false;
        CInfoCMsb pInfo = Globals.g_pGestorCMsb.GetInfoCMsb(this);
        if (pInfo != null)
        {
            bVal = pInfo.GetByIndex(m_uValor, 0).GetBool();
        }
        return bVal;
    }
}
