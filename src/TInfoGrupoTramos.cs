public class TSegmento2
{
	public TVector2 P0;
	public TVector2 P1;
};

// estructura que agrupa a las paredes/tramos pasables con el mismo id de grupo
public class TInfoGrupoTramos
{
	public uint uIdGrupo;
	public uint uNumRestricciones;
	/// <summary>
	/// Holds uNumRestricciones segments.
	/// </summary>
	public TSegmento2[] pRestricciones;	// coordenadas XY de cada vertice de la poligonal de restricciones
	public uint uNumVisita;
};
