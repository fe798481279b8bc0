/// <summary>
/// A window's answer to a confirmation it asked for (V_CVentana.m_RetConfimacion); RET_NULL while
/// there is none.
/// </summary>
public enum TRespuestaConfirmacion
{
	RET_NULL
}
