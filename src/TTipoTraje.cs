//-------------------------------------------------------
public enum TTipoTraje
{ 
	TRAJENIEVE,
	TRAJEBUZO, 
	TRAJEPRESO,
	VESTIDONATACHA,					// para natacha
	UNIFORME,						// para enemigos, en espera
	TRAJENIEVEALIADO,
	/// <summary>
	/// NINGUNTRAJE is 6, not 0, so a default-initialised value is TRAJENIEVE.
	/// </summary>
	NINGUNTRAJE,
	/// <summary>
	/// NUMTRAJES counts the suits (7), NINGUNTRAJE included.
	/// </summary>
	NUMTRAJES
};

//-------------------------------------------------------
