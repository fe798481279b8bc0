/// <summary>
/// Per-camera record: view pivot and angles, plus offset/size pairs for each data block.
/// </summary>
public class TFicheroEscenarioVisualCamaraInfo
{
    public float fPivotX;
    public float fPivotY;
    public float fGiro;
    public float fInclinacion;

	public uint nLinks;

	//Links
	public int iOffsetLinks;
	public int iSizeLinks;

	//Mascaras de agua
	public int iOffsetMascarasAgua;
	public int iSizeMascarasAgua;

	//Fondo
	public int iOffsetFondo;
	public int iSizeFondo;

	//Mascaras de escenario
	public int iOffsetMasks;
	public int iSizeMasks;

	//Poligonos de escenario
	public int iOffsetPolis;
	public int iSizePolis;

    //Mascaras de agua en sustitucion
	public int iOffsetMascarasAguaSustitucion;
}
