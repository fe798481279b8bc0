/*
 * Holds the per-bomb state shared between a bomb component and its object: a bit set of status
 * flags, the blast radius, an optional linked trap object, a position, and a unit count that is
 * also reported as the inventory count. Each flag has get, set, clear and set-to-value accessors
 * over a single CFlags value. BorraVars clears the flags, radius, trap and position and sets one
 * unit. Serialise writes or reads the fields in a fixed order.
 */
using System;

public class TBombaInfo : IInventoryItem
{
  /// <summary>
  /// These are bit values inside Flags; the accessors below use the same numbers as literals.
  /// </summary>
  private const uint FL_EXPLOSIONADA = 1;
  private const uint FL_ACTIVABLE = 2;
  private const uint FL_ACTIVADA = 4;
  private const uint FL_SOLTADA = 8;
  private const uint FL_DETECTADA = 16;
  private uint uPosicion;
  private uint uNumUnidades;
  private float fRadio;
  private CBicho TrampaAsociada;
  private float m_fFactorPegote;
  private CFlags Flags = new CFlags();

  public uint GetInventoryCount() => this.uNumUnidades;

  public float GetRadio() => this.fRadio;

  public void SetRadio(float fR) => this.fRadio = fR;

  /// <summary>
  /// Squared radius; for example, a radius of 3 gives 9.
  /// </summary>
  public float GetRadio2() => this.fRadio * this.fRadio;

  public bool GetExplosionada() => this.Flags.IsSet(1U);

  public bool GetActivable() => this.Flags.IsSet(2U);

  public bool GetActivada() => this.Flags.IsSet(4U);

  public bool GetSoltada() => this.Flags.IsSet(8U);

  public bool GetDetectada() => this.Flags.IsSet(16U);

  public void SetExplosionada() => this.Flags.Set(1U);

  public void SetActivable() => this.Flags.Set(2U);

  public void SetActivada() => this.Flags.Set(4U);

  public void SetSoltada() => this.Flags.Set(8U);

  public void SetDetectada() => this.Flags.Set(16U);

  public void ClrExplosionada() => this.Flags.Clear(1U);

  public void ClrActivable() => this.Flags.Clear(2U);

  public void ClrActivada() => this.Flags.Clear(4U);

  public void ClrSoltada() => this.Flags.Clear(8U);

  public void ClrDetectada() => this.Flags.Clear(16U);

  /// <summary>
  /// Sets or clears the bit according to bVal, whereas the Set and Clr methods each force one
  /// state.
  /// </summary>
  public void EstablecerExplosionada(bool bVal) => this.Flags.Actualizar(1U, bVal);

  public void EstablecerActivable(bool bVal) => this.Flags.Actualizar(2U, bVal);

  public void EstablecerActivada(bool bVal) => this.Flags.Actualizar(4U, bVal);

  public void EstablecerSoltada(bool bVal) => this.Flags.Actualizar(8U, bVal);

  public void EstablecerDetectada(bool bVal) => this.Flags.Actualizar(16U, bVal);

  public void SetBichoTrampa(CBicho pLaTrampa) => this.TrampaAsociada = pLaTrampa;

  public CBicho GetBichoTrampa() => this.TrampaAsociada;

  public void SetPosicion(uint Pos) => this.uPosicion = Pos;

  public uint GetPosicion() => this.uPosicion;

  public uint GetNumUnidades() => this.uNumUnidades;

  public void SetNumUnidades(uint uNum) => this.uNumUnidades = uNum;

  public void BorraVars()
  {
    this.Flags.ClearAll();
    this.fRadio = 0.0f;
    this.TrampaAsociada = null;
    this.uPosicion = 0U;
    // A cleared record counts one unit, not zero.
    this.uNumUnidades = 1U;
  }

  public int Serialise(ISavRW _pRW)
  {
    // Flags come first, then the remaining fields; this order is the saved layout.
    this.Flags.Serialise(_pRW);
    this.uPosicion = _pRW.savType(this.uPosicion);
    this.uNumUnidades = _pRW.savType(this.uNumUnidades);
    this.fRadio = _pRW.savType(this.fRadio);
    this.TrampaAsociada = _pRW.savPtr(this.TrampaAsociada);
    this.m_fFactorPegote = _pRW.savType(this.m_fFactorPegote);
    return 0;
  }
}
