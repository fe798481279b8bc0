//-------------------------------------------------------
public enum TTipoCargaDinamica
{
	/// <summary>
	/// Two values, 0 and 1, with LOW_MEMORY as the default.
	/// </summary>
	LOW_MEMORY,
	HIGH_MEMORY
};

//-------------------------------------------------------
