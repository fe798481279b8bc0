/// <summary>
/// Plain data holder: an element id, cursor flags and three verb values.
/// </summary>
public class TInfoArmas {
  public IdElem.Val IdElem;
  public uint FlagsCursor;
  public TOrdenUsuario.Verbo.Val VerboBicho;
  public TOrdenUsuario.Verbo.Val VerboDummy;
  public TOrdenUsuario.Verbo.Val VerboPosicion;
}
