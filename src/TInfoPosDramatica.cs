/// <summary>
/// Holds a viewer position, scenario number, two angles and a zoom level, with save/load,
/// field-by-field copy and reset.
/// </summary>
public class TInfoPosDramatica    //la info minima del visor que se controla desde el sistema dramatico
{
	public TInfoPosDramatica() { }
	public TDescriptorPosicion Pos = new TDescriptorPosicion();
	public uint uEscenario;
	public TAngulo AngGiro;
	public TAngulo AngIncl;
	public float fNivelZoom;

	/// <summary>
	/// Reads or writes each field in one fixed order shared by both directions, assigning back what
	/// savType returns; always returns 0.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		Pos.Serialise(_pRW);
		uEscenario = _pRW.savType(uEscenario);
		AngGiro = _pRW.savType(AngGiro);
		AngIncl = _pRW.savType(AngIncl);
		fNivelZoom = _pRW.savType(fNivelZoom);

		return (0);
	}

	public void CopyFrom(TInfoPosDramatica aSrc)
	{
		Pos.CopyFrom(aSrc.Pos);
		uEscenario = aSrc.uEscenario;
		AngGiro = aSrc.AngGiro;
		AngIncl = aSrc.AngIncl;
		fNivelZoom = aSrc.fNivelZoom;
	}

	public void BorraVars()
	{
		Pos.Posicion = TVector3.Zero; Pos.pSector = null;
		uEscenario = 0;
		fNivelZoom = 0f;
		AngGiro.SetZero();
		AngIncl.SetZero();
	}
}
