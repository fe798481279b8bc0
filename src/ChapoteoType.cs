/// <summary>
/// Kind of water splash that CPSystemChapoteo.Init builds, in the order its switch and
/// CGestorParticulas list them.
/// </summary>
public enum ChapoteoType
{
	CHAPOTEO_NORMAL,
	CHAPOTEO_SUAVE,
	CHAPOTEO_ESTELA,
	CHAPOTEO_ESTELA_EMBARCACION,
	CHAPOTEO_ESTELA_EMBARCACION_GORDA,
	CHAPOTEO_DUCHA
}
