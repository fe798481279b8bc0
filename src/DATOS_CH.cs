/// <summary>
/// Record holding an ID, a weapon type and its range, a creature reference, a seen-target record
/// and flag bits (occupied, target assigned, target lost). Serialise reads or writes these fields
/// in a fixed order and stores the weapon type as one byte.
/// </summary>
public class DATOS_CH: ISavRWSerialise {
public const int F_NULO = 0;
public const int F_OCUPADO = (1 << 0);
public const int F_TARGET_ASIGNADO = (1 << 1);
public const int F_TARGET_LOST = (1 << 2);
public uint uIDG;
public TipoBicho TPB_Arma;
public float fAlcanceArma;
public CBicho pCH;
public CTargetVisto TV = new CTargetVisto();
public uint uFlags;

public DATOS_CH() {
	uIDG=0;
	pCH=null;
	TV.Clear();
	uFlags = F_NULO;
	TPB_Arma = TipoBicho.TPB_NULL;
	fAlcanceArma = 0.0f;
}
public int Serialise(ISavRW _pRW)
{
    uIDG = _pRW.savType(uIDG);
    TPB_Arma = (TipoBicho)_pRW.savType((byte)TPB_Arma);
    fAlcanceArma = _pRW.savType(fAlcanceArma);
    pCH = _pRW.savPtr(pCH);
    TV.Serialise(_pRW);
    uFlags = _pRW.savType(uFlags);
    return (0);
}
}
