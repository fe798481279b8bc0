/*
 * Keeps the mask type of a viewer. For PRISMATICOS or MIRILLA it loads a resource library from
 * DATA\INTERFAZ\ and caches the bitmap of the same name from that library. Serialise saves only
 * the type, and on load rebuilds the library and bitmap through SetTipoMascaraVisor.
 */
using System.Globalization;

public class CMascaraVisor : ISavRWSerialise
{
	//------------------------------------------------------------------------------
	public CMascaraVisor()
	{
		m_bOk = false;
	}

	//------------------------------------------------------------------------------
	public int Init()
	{
		int iRes = 0;

		End();
		BorraVars();

		// Lo ponemos OK
		if (iRes == 0)
		{
			m_bOk = true;
		}
		else
		{
			LiberaVars();
		}

		if (!IsOk())
		{
			return (1);
		}

		return (0);
	}

	//------------------------------------------------------------------------------
	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	//------------------------------------------------------------------------------
	public bool IsOk() { return m_bOk; }

	//------------------------------------------------------------------------------
	public void SetTipoMascaraVisor(TipoMascaraVisor Tipo)
	{
		// Any earlier library and bitmap are dropped first, so NONE ends with both fields null.
		m_TipoMascara = Tipo;
		m_pResourceLibrary = null;
		m_pBitmapFondo = null;

		if (Tipo != TipoMascaraVisor.NONE)
		{
			// For PRISMATICOS, the file is DATA\INTERFAZ\PRISMATICOS.GRL and the bitmap looked up
			// is PRISMATICOS.
			string pszNombreGRL = "";

			switch (Tipo)
			{
			case TipoMascaraVisor.PRISMATICOS:
				pszNombreGRL = "PRISMATICOS"; break;
			case TipoMascaraVisor.MIRILLA:
				pszNombreGRL = "MIRILLA"; break;
			}

			string pszFichero = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}.GRL", "DATA\\INTERFAZ\\", pszNombreGRL);
			m_pResourceLibrary = new CGraphicsResourceLibrary();
			// Any result other than 1 is taken as a successful load. On 1 the library object stays
			// assigned, but the bitmap stays null.
			if (m_pResourceLibrary.Init(pszFichero) != 1)
			{
				m_pBitmapFondo = m_pResourceLibrary.GetBitmapByName(pszNombreGRL);
			}
		}
	}

	//------------------------------------------------------------------------------
	public void Draw(CRenderContext prc)
	{
	}

	//------------------------------------------------------------------------------
	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		m_bOk			= _pRW.savType(m_bOk);

		if (m_bOk)
		{
			// The type is stored as a single byte, so enum values must fit in a byte.
			m_TipoMascara	= (TipoMascaraVisor)_pRW.savType((byte)m_TipoMascara);

			if (_pRW.IsReading())
			{
				// The library and bitmap are not saved, so rebuilding them on read restores the
				// cached background.
				SetTipoMascaraVisor(m_TipoMascara);
			}
		}

		return (0);
	}

	//------------------------------------------------------------------------------
	private void BorraVars()
	{
		m_pResourceLibrary = null;
		m_pBitmapFondo = null;
		m_TipoMascara = TipoMascaraVisor.NONE;
	}

	//------------------------------------------------------------------------------
	private void LiberaVars()
	{
		// m_pBitmapFondo and m_TipoMascara survive this call. Only BorraVars or
		// SetTipoMascaraVisor clears them.
		m_pResourceLibrary = null;
	}

	private bool m_bOk;

	// Cachamos el BitmapFondo de la máscara
	private CGraphicsResourceLibrary m_pResourceLibrary;
	private CBitmap m_pBitmapFondo;
	private TipoMascaraVisor m_TipoMascara;
}
