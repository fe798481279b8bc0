/// <summary>
/// Holds a creature and its list state for saving, and the three message parameter classes carry a
/// creature together with a 2D map position, an angle, or a position descriptor plus angle.
/// </summary>
public class TInfoBichoEscondido : ISavRWSerialise
{
	public CBicho pBicho;
	public CEstadoListas EstadoActualEnListas = new CEstadoListas();

	public int Serialise(ISavRW _pRW)
	{
		// Reading and writing go in the same order, pointer first and list state second; changing
		// that order breaks saved data.
		pBicho = _pRW.savPtr(pBicho);
		EstadoActualEnListas.Serialise(_pRW);
		return 0;
	}
}

public class TParam_MsgSacaBichoDeEscondite
{
    public CBicho pBichoASacar;
    public TVector2 vPosMapaDest;
};

public class TParam_MsgSacaBichoDeEscondite_Ang
{
   	public CBicho pBichoASacar;
    public TAngulo tAngDeseado;
};

public class TParam_MsgSacaBichoDeEsconditeEnDescPos
{
   	public CBicho pBichoASacar;
    public TDescriptorPosicion DescPos = new TDescriptorPosicion();
    public TAngulo Angulo;
};
