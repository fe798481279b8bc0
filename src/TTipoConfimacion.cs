//-------------------------------------------------------
public enum TTipoConfimacion
{
	/// <summary>
	/// Values run from 0 to 2; CONF_TECLA is 0 and so the default.
	/// </summary>
	CONF_TECLA,
	CONF_YES_NO,
	CONF_OK,
};

//-------------------------------------------------------
