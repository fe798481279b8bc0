/// <summary>
/// Ambient animation sequence: a main animation and an optional second one, each with an optional
/// transition before it.
/// </summary>
public class ANIM_COSTUMBRISTA_CHUSMA : ISavRWSerialise
{
	public int iTiempoTotal = 0;
	public uint uAnim1 = 0;

	// Para insertar un TRAN antes del anim principal ( no cuenta para el tiempo total )
	public bool bHayTran1 = false;
	public uint uTran1 = 0;
	public uint uMinVecesAnim1 = 0;
	public uint uMaxVecesAnim1 = 0;

	// Optativo
	public bool bHayAnim2 = false;
	public uint uAnim2 = 0;

	// Para insertar un TRAN antes del anim secundario ( no cuenta para el tiempo total )
	public bool bHayTran2 = false;
	public uint uTran2 = 0;
	public uint uMinVecesAnim2 = 0;
	public uint uMaxVecesAnim2 = 0;

	public ANIM_COSTUMBRISTA_CHUSMA()
	{
		iTiempoTotal = 0;
		bHayTran1 = false;
		uAnim1 = 0;
		uTran1 = 0;
		uMinVecesAnim1 = 0;
		uMaxVecesAnim1 = 0;
		bHayAnim2 = false;
		uAnim2 = 0;
		bHayTran2 = false;
		uTran2 = 0;
		uMinVecesAnim2 = 0;
		uMaxVecesAnim2 = 0;
	}

	public int Serialise(ISavRW _pRW)
	{
		// Field order here is the save format; reading and writing go through the same sequence,
		// so reordering breaks existing data.
		iTiempoTotal = _pRW.savType(iTiempoTotal);
		uAnim1 = _pRW.savType(uAnim1);

		bHayTran1 = _pRW.savType(bHayTran1);
		uTran1 = _pRW.savType(uTran1);

		// Solo sirve para serializar desde notepad, no es imprescindible en el juego
		uMinVecesAnim1 = _pRW.savType(uMinVecesAnim1);
		uMaxVecesAnim1 = _pRW.savType(uMaxVecesAnim1);

		bHayAnim2 = _pRW.savType(bHayAnim2);
		uAnim2 = _pRW.savType(uAnim2);

		bHayTran2 = _pRW.savType(bHayTran2);
		uTran2 = _pRW.savType(uTran2);
		// Solo sirve para serializar desde notepad, no es imprescindible en el juego
		uMinVecesAnim2 = _pRW.savType(uMinVecesAnim2);
		uMaxVecesAnim2 = _pRW.savType(uMaxVecesAnim2);

		return 0;
	}
}
