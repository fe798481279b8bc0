/// <summary>
/// Stores a pose as a position descriptor, an angle, two animation ids and a blend percentage for
/// the second animation, with save/load, copy, reset and comparison.
/// </summary>
public class TPoseCostumbrista : ISavRWSerialise
{
	public TDescriptorPosicion DescPos = new TDescriptorPosicion();

	public TAngulo Angulo;

	public uint Anim1;

	public uint Anim2;

	public float fPorcentajeAnim2;

	public int Serialise(ISavRW _pRW)
	{
		// The load and save order must stay the same for saved data to match.
		DescPos.Serialise(_pRW);
		Angulo = _pRW.savType(Angulo);
		Anim1 = _pRW.savType(Anim1);
		Anim2 = _pRW.savType(Anim2);
		fPorcentajeAnim2 = _pRW.savType(fPorcentajeAnim2);
		return 0;
	}

	public void CopyFrom(TPoseCostumbrista aSrc)
	{
		DescPos.CopyFrom(aSrc.DescPos);
		Angulo = aSrc.Angulo;
		Anim1 = aSrc.Anim1;
		Anim2 = aSrc.Anim2;
		fPorcentajeAnim2 = aSrc.fPorcentajeAnim2;
	}

	public void Borravars()
	{
		DescPos.Posicion = TVector3.Zero;
		DescPos.pSector = null;
		Anim2 = (Anim1 = 0u);
		fPorcentajeAnim2 = 0f;
		Angulo.SetZero();
	}

	public int memcmp(TPoseCostumbrista anOther)
	{
		// Returns 0 only when the raw angles, both animations, the exact float percentage and the
		// position descriptors all match, and -1 otherwise. It is an equality test, not an
		// ordering.
		if (Angulo.GetValorBruto() != anOther.Angulo.GetValorBruto() || Anim1 != anOther.Anim1 || Anim2 != anOther.Anim2 || fPorcentajeAnim2 != anOther.fPorcentajeAnim2)
		{
			return -1;
		}
		if (DescPos.memcmp(anOther.DescPos) != 0)
		{
			return -1;
		}
		return 0;
	}
}
