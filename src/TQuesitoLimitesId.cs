/// <summary>
/// Depth label of a view-cone piece (TQuesito.uProf) after CQuesitosVista's ring clipping: the
/// innermost ring keeps label 2, the next 1 and the outermost 0, which CChivato colours as short
/// view, long view and spotlight range.
/// </summary>
public enum TQuesitoLimitesId : uint
{
	QL_VISTAPAFOCOS = 0,
	QL_VISTALARGA = 1,
	QL_VISTACORTA = 2
}
