/*
 * Holds an angle and two positions, saving or loading all three in one fixed order through ISavRW.
 */
using System;

//---- Structs, Enums, Flags, Class & Delegates ----

public class TInfoTrampolin
{
	public TAngulo AnguloParaTirarse;
	public TVector3 PosicionI;
	public TVector3 PosicionF;

	public int Serialise(ISavRW _pRW)
	{
		AnguloParaTirarse = _pRW.savType(AnguloParaTirarse);
		PosicionI = _pRW.savType(PosicionI);
		PosicionF = _pRW.savType(PosicionF);

		return 0;
	}
};
