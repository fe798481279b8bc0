/// <summary>
/// Holds a visual scenario header: camera and element counts, the name, a zenithal-view flag and
/// the offset of each section.
/// </summary>
public class TFicheroEscenarioVisualHeader
{
    public bool bIncluyeVistaZenital;
	public uint nCamaras;
    public string szNombre;

	public uint nVols;
	public uint nLinks;
	public uint nMasksBitmaps;
	public uint nMasksPolis;

	public int iOffsetCamaras;
	public int iOffsetVols;
	public int iOffsetLinks;
	public int iOffsetFondos;
	public int iOffsetBitmaps;
	public int iOffsetPolis;
	public int iOffsetVolData;
}
