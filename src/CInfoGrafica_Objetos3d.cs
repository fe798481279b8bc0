/// <summary>
/// Every method ignores its arguments and returns a fixed value: 0 from Init, the offset and size
/// getters, GetColorAlias and the three RLE generators; true from IsOk and GetUsaZBuffer; null from
/// both bitmap getters. SetColorAlias, End and EndStatic do nothing, so no state is kept between
/// calls.
/// </summary>
public class CInfoGrafica_Objetos3d
{
	private const int VALOR_Z_CERCA = 0;
	private const int VALOR_Z_LEJOS = 255;
	private const int VALOR_TRANSPARENTE = 63518;
	private const int VALOR_TRANSPARENTE_DWORD = -132188130;
	private const int VALOR_ALIAS = 2047;
	private const int ANCHO_MAX_INFOGRAFICA = 512;
	private const int ALTO_MAX_INFOGRAFICA = 800;

	public CInfoGrafica_Objetos3d()
	{
	}

	public static int InitStatic()
	{
		return 0;
	}

	public static void EndStatic()
	{
	}

	public int Init(uint uAncho, uint uAlto, bool bUsaZBuffer)
	{
		return 0;
	}

	public void End()
	{
	}

	public bool IsOk()
	{
		return true;
	}

	public CBitmapRAW GetBitmapFondo()
	{
		return null;
	}

	public CBitmapRAW GetBitmapZBuffer()
	{
		return null;
	}

	public int GetOffsetX()
	{
		return 0;
	}

	public int GetOffsetY()
	{
		return 0;
	}

	/// <summary>
	/// Returns 0 without calling either the z-buffer or the non-z-buffer variant, and leaves pRle
	/// untouched.
	/// </summary>
	public int GenerarRLE(CBitmapRLE16 pRle, int iAliasLevel = 0, uint uAltura = 0u)
	{
		return 0;
	}

	public void SetColorAlias(ushort usColor)
	{
	}

	public ushort GetColorAlias()
	{
		return 0;
	}

	public uint GetWidth()
	{
		return 0;
	}

	public uint GetHeight()
	{
		return 0;
	}

	public bool GetUsaZBuffer()
	{
		return true;
	}

	public int GenerarRLE_ConZBuffer(CBitmapRLE16 pRle, int iAliasLevel, uint uAltura)
	{
		return 0;
	}

	public int GenerarRLE_SinZBuffer(CBitmapRLE16 pRle, int iAliasLevel, uint uAltura)
	{
		return 0;
	}
}
