/// <summary>
/// Holds a pill count and a crate flag, saving or loading both in one ISavRW pass by assigning each
/// field from savType's result.
/// </summary>
public class TInfoNarcoticos
{
	// -----------------------------------------------------------------------------------
	// Almacena la serialización de la narcosis
	// -----------------------------------------------------------------------------------
public	int iNumPastillas;
public	bool bCajaBotellasYaNarcotizada;

public	int
	Serialise (ISavRW _pRW)
	{
		// Reading and writing share this order, so the count must come before the flag in the
		// stream.
		iNumPastillas = _pRW.savType (iNumPastillas);
		bCajaBotellasYaNarcotizada = _pRW.savType (bCajaBotellasYaNarcotizada);

		return 0;
	}
}
