//-------------------------------------------------------
public enum TipoBandoBala
{
	/// <summary>
	/// Values 0 to 2 in order, the same numbers as the three sides in TipoBando.
	/// </summary>
	BALA_ALIADA,
	BALA_ALEMANA,
	BALA_NEUTRAL
};

//-------------------------------------------------------
