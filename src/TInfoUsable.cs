/// <summary>
/// Holds a cursor graphic, three uint flag sets, a verb and a check callback over two CBicho and a
/// CFachada; CopyFrom copies all six fields, sharing the delegate.
/// </summary>
public class TInfoUsable {
  public CursorGrafico.Val CursorGrafico;
  public uint FlagsCursor;
  public uint FlagsCoger;
  public uint FlagsUsar;
  public TOrdenUsuario.Verbo.Val Verbo;
  public TInfoUsable.pnfChequeaDelegate pnfChequea;

  public void CopyFrom(TInfoUsable aSrc) {
    this.CursorGrafico = aSrc.CursorGrafico;
    FlagsCursor = aSrc.FlagsCursor;
    FlagsCoger = aSrc.FlagsCoger;
    FlagsUsar = aSrc.FlagsUsar;
    Verbo = aSrc.Verbo;
    pnfChequea = aSrc.pnfChequea;
  }

  public delegate bool pnfChequeaDelegate(CBicho pBichoSel, CBicho BichoTarget, CFachada pFachada);
}
