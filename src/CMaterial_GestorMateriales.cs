/// <summary>
/// Stores a material's pixel data with its size, flags and checksum. Init keeps the caller's byte
/// array rather than copying it, and derives the texture dimensions; IsOk only tests that data is
/// present. The flag constants are distinct bits that can be combined. The parameter classes only
/// carry values, and TParametrosMateriales leaves its two private members null.
/// </summary>
public class TParametros_ProjectZ_Map
{
	public float fAlturaSuelo;

	public TVector2 vEscalaProyeccion;
}
public class TParametros_ProjectCil_Map
{
	public float fDistProyeccion;

	public TVector2 vEscalaProyeccion;
}
public class TParametrosMateriales
{
	private TParametros_ProjectCil_Map ProjectCil_Map;

	private TParametros_ProjectZ_Map ProjectZ_Map;
}

public class CMaterial_GestorMateriales
{
	public const int NO_FLAGS = 0;

	public const int TILLED = 1;

	public const int RLE_BLEND = 2;

	public const int DRAW_BLEND = 4;

	public const int DRAW_ADD = 8;

	public const int PROJECT_Z_MAP = 16;

	public const int PROJECT_CIL_MAP = 32;

	private uint m_uFlags;

	private uint m_uCheckSum;

	private byte[] m_pDatos;

	private uint m_uAncho;

	private uint m_uAlto;

	private TVector2 m_vDimensionesParaTextura;

	private string m_szNombre = "";

	private TParametrosMateriales m_Parametros = new TParametrosMateriales();

	public CMaterial_GestorMateriales()
	{
		m_pDatos = null;
	}

	public int Init(uint uAncho, uint uAlto, byte[] pDatos)
	{
		m_pDatos = pDatos;
		m_uAncho = uAncho;
		m_uAlto = uAlto;
		m_uFlags = 0u;
		m_uCheckSum = 0u;
		// The value is sixteen units per texel step: width 64 gives 63 << 4 = 1008, and width 0
		// wraps to 4294967280.
		m_vDimensionesParaTextura.x = ((m_uAncho - 1) << 4);
		m_vDimensionesParaTextura.y = ((m_uAlto - 1) << 4);
		return 0;
	}

	public void End()
	{
		m_pDatos = null;
	}

	public bool IsOk()
	{
		return m_pDatos != null;
	}

	public void SetFlags(uint uF)
	{
		m_uFlags = uF;
	}

	public uint GetFlags()
	{
		return m_uFlags;
	}

	public byte[] GetData()
	{
		return m_pDatos;
	}

	public uint GetAncho()
	{
		return m_uAncho;
	}

	public uint GetAlto()
	{
		return m_uAlto;
	}

	public string GetNombre()
	{
		return m_szNombre;
	}

	public string Nombre()
	{
		return m_szNombre;
	}

	public uint GetCheckSum()
	{
		return m_uCheckSum;
	}

	public void RecalculaCheckSum()
	{
		m_uCheckSum = 0u;
		for (uint i = 0u; i < m_uAlto; i++)
		{
			// Rows are 256 bytes apart whatever the width, so height 2 and width 3 sum indexes 0,
			// 1, 2, 256, 257 and 258. The uint sum wraps on overflow.
			uint iDato = i << 8;
			for (uint j = 0u; j < m_uAncho; j++)
			{
				m_uCheckSum += m_pDatos[iDato];
				iDato++;
			}
		}
	}

	public TVector2 GetDimensionesParaTextura()
	{
		return m_vDimensionesParaTextura;
	}

	public TParametrosMateriales GetParametros()
	{
		return m_Parametros;
	}

	public TParametrosMateriales Parametros()
	{
		return m_Parametros;
	}
}
