/// <summary>
/// How a collision line is drawn (CLineaColision.m_iTipoRepresentacion): the default 0 draws
/// nothing of its own, and the hook kind (1, which the wire trap and the grapple pass to
/// SetRepresentacion) gets a cable graphic.
/// </summary>
public enum TRepresentacionLineaColision
{
	LC_REPR_CABLE = 0,
	LC_REPR_GANCHO_GARFIO = 1
}
