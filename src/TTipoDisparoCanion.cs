//-------------------------------------------------------
public enum TTipoDisparoCanion
{
	/// <summary>
	/// Five values from 0 to 4 and no count member; TD_CANION_PESADO is the default.
	/// </summary>
	TD_CANION_PESADO,
	TD_CANION_LIGERO,
	TD_CANION_METRALLETA,
	TD_CANION_ANTIAEREO,
	TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO
};

//-------------------------------------------------------
