/// <summary>
/// A pedestrian's class: TipoAnimacion, the sequences of the fence vault and the jump into water.
/// </summary>
public class CClasePeaton
{
	public enum TipoAnimacion
	{
		ID_ANIMACION_ENCARARSE_VALLA = 579,
		ID_ANIMACION_SALTO_VALLA = 580,
		ID_ANIMACION_SALTO_AGUA = 744,
		ID_ANIMACION_VUELO_SALTO_AGUA = 745,
	}
}
