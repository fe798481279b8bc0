/// <summary>
/// World list bits (CMundo.MeteBichoEnListas) under the names CComporEscala uses: a ladder at rest
/// is drawn with the visible ones (4); while it rolls or unrolls it counts its animation down in
/// Run, so it joins the executable list (0x40) for that time only; a sheet in a bed goes to the
/// avoidable list (0x20), which creatures pass without colliding; ladder access points are
/// selectable (1).
/// </summary>
public enum TipoListaBicho : uint
{
	TLB_ACCESO_NO_CONTROL = 0x01,
	TLB_CUERPO_DIALOGO_3D = 0x04,
	TLB_SIN_COLISION_BICHO = 0x20,
	TLB_DIBUJALO_CON_3D = 0x40
}
