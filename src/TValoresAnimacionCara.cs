/// <summary>
/// Face animation an interface asks the HUD head to show: the sequence (Ids), the base and the
/// one-off 3D animations with whether each is forced and its length in frames (-1 unknown), and
/// the facial look.
/// </summary>
public class TValoresAnimacionCara
{
	public int Ids;
	public int IdAniBase;
	public int IdAniPuntual;
	public bool ForzarBase;
	public bool ForzarPuntual;
	public int iNumFramesBase;
	public int iNumFramesPuntual;
	public int Aspecto;

	public void CopyFrom(TValoresAnimacionCara aSrc)
	{
		Ids = aSrc.Ids;
		IdAniBase = aSrc.IdAniBase;
		IdAniPuntual = aSrc.IdAniPuntual;
		ForzarBase = aSrc.ForzarBase;
		ForzarPuntual = aSrc.ForzarPuntual;
		iNumFramesBase = aSrc.iNumFramesBase;
		iNumFramesPuntual = aSrc.iNumFramesPuntual;
		Aspecto = aSrc.Aspecto;
	}
}
