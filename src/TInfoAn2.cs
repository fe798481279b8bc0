/// <summary>
/// Plain data holder: its public fields carry an advance speed, a height for pegotes, flags, a
/// sequence array and a graphics library, and its getters return them unchanged. BitmapsSonDeFondo
/// tests bit 1024 of uFlags, the value of FL_FONDO. GetSecuencia indexes apSecuencias directly, so
/// n must be below the array's length.
/// </summary>
public class TInfoAn2
{
	public float GetVelAvance()
	{
		return this.fVelAvance;
	}

	public float GetAlturaPegotes()
	{
		return this.fAlturaPegotes;
	}

	public bool SoportaCurvaAmbiente()
	{
		return this.bSoportaCurvaAmbiente;
	}

	public bool BitmapsSonDeFondo()
	{
		return (this.uFlags & 1024u) != 0u;
	}

	public uint GetFlags()
	{
		return this.uFlags;
	}

	public CGraphicsResourceLibrary GetLibAn2()
	{
		return this.pLibrary;
	}

	public uint GetNumSecuencias()
	{
		return this.uNumSecuencias;
	}

	public CSeq2d GetSecuencia(uint n)
	{
		return this.apSecuencias[(int)n];
	}

	public bool bOk;

	public float fVelAvance;

	public float fAlturaPegotes;

	public uint uFlags;

	public const uint FL_FONDO = 1024u;

	public bool bSoportaCurvaAmbiente;

	public uint uNumSecuencias;

	public string pszAn2File;

	public CSeq2d[] apSecuencias;

	public CGraphicsResourceLibrary pLibrary;

	public string pszLibrary;
}
