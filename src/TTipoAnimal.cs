//-------------------------------------------------------
public enum TTipoAnimal
{
	/// <summary>
	/// Values run from 0 to 2 in order, so TA_ELEFANTE is the default.
	/// </summary>
	TA_ELEFANTE,
	TA_CABALLO,
	TA_TIBURON
};

//-------------------------------------------------------
