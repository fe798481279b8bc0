/// <summary>
/// Data record for an item entry holding an element id, two flag sets, a verb, a fill mode, a
/// numeric creature type and a check callback.
/// </summary>
public class TInfoItemDisponible {
  public IdElem.Val IdElem;
  public uint uCombinacionesDisponible;
  public TOrdenUsuario.Verbo.Val Verbo;
  public TInfoItemDisponible.TFormaRelleno nFormaRelleno;
  public int iTipoBichoSoltar;
  public uint FlagLleva;
  public bool bEsArma;
  public TInfoItemDisponible.pnfChequeaDelegate pnfChequea;

  /// <summary>
  /// Leaves every field at its default (zero, false, null pnfChequea), so set fields or call
  /// CopyFrom before invoking the callback.
  /// </summary>
  public TInfoItemDisponible() {
  }

  /// <summary>
  /// aCom is stored as a uint and aType as an int, so later comparisons need casts.
  /// </summary>
  public TInfoItemDisponible(
    IdElem.Val anElem,
    TFlagsCombinacionesDisponible aCom,
    TOrdenUsuario.Verbo.Val aVerb,
    TInfoItemDisponible.TFormaRelleno aForm,
    TipoBicho aType,
    uint aFlag,
    bool aArm,
    TInfoItemDisponible.pnfChequeaDelegate aFunc) {
    this.IdElem = anElem;
    this.uCombinacionesDisponible = (uint)aCom;
    this.Verbo = aVerb;
    this.nFormaRelleno = aForm;
    this.iTipoBichoSoltar = (int)aType;
    this.FlagLleva = aFlag;
    this.bEsArma = aArm;
    this.pnfChequea = aFunc;
  }

  /// <summary>
  /// Copies all eight fields; the delegate reference is shared, not cloned.
  /// </summary>
  public void CopyFrom(TInfoItemDisponible aSrc) {
    this.IdElem = aSrc.IdElem;
    this.uCombinacionesDisponible = aSrc.uCombinacionesDisponible;
    this.Verbo = aSrc.Verbo;
    this.nFormaRelleno = aSrc.nFormaRelleno;
    this.iTipoBichoSoltar = aSrc.iTipoBichoSoltar;
    this.FlagLleva = aSrc.FlagLleva;
    this.bEsArma = aSrc.bEsArma;
    this.pnfChequea = aSrc.pnfChequea;
  }

  public enum TFormaRelleno {
    SOLO_VERBO,
    SOLTAR,
    CON_POSICION,
  }

  public delegate bool pnfChequeaDelegate(CBicho pBichoSel);
}
