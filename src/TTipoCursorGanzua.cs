//-------------------------------------------------------
public enum TTipoCursorGanzua
{
	/// <summary>
	/// Two cursor kinds, 0 and 1, with CURGANZUA_GANZUA as the default.
	/// </summary>
	CURGANZUA_GANZUA,
	CURGANZUA_LLAVEMAESTRA
};

//-------------------------------------------------------
