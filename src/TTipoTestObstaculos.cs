/// <summary>
/// Obstacle test kinds run from 0 to 2; TTO_NONE is 0 and so the default.
/// </summary>
public enum TTipoTestObstaculos
{
	TTO_NONE, 
	TTO_VISIBILIDAD, 
	TTO_SECTOR_HASTATECHO
};
