/*
 * Drives an explosive object from configuration to detonation. Init reads the blast geometry, the
 * delay and the visual effect from the data block, and fails if any of the seven required keys is
 * missing. A zero delay marks the bomb as activable, which also selects object type 7 instead of
 * 6. Messages arm it, disarm it, link it to a trap, or mark it for immediate detonation.
 * ActivaBomba and DesactivaBomba keep the world bomb list, the cursor flag, the tick sound and the
 * execution interest in step with the armed flag in TBombaInfo. While armed, Run counts the timer
 * down and updates the countdown decal; at zero it explodes, unless civilians are in range.
 */
using UnityEngine;

public class CComporBomba : CCompor
{
  private const float VOL_SONIDOS = 0.75f;
  private const uint NUM_PARTICULAS_HUMO = 30;
  private const uint VIDA_HUELLA = 500;
  /// <summary>
  /// Number of countdown steps the decal shows; PonPegote never passes a value above this.
  /// </summary>
  private const uint MAX_CONTADOR = 20;
  /// <summary>
  /// Visual effect chosen from TIPO_EFECTO. Any other string leaves TE_NINGUNO, and then no graphic
  /// explosion is added.
  /// </summary>
  private const int TE_NINGUNO = 0;
  private const int TE_NORMAL = 1;
  private const int TE_TOCHA = 2;
  private TBombaInfo m_Info = new TBombaInfo();
  private float m_fRadioIni;
  private float m_fAltura;
  private float m_fVelExpansion;
  private uint m_uDuracion;
  private int m_iTipoEfecto;
  private uint m_uNumBrazos;
  private uint m_uNumTrozos;
  /// <summary>
  /// Ticks left in the current countdown, reloaded from m_uTotalTimer each time the bomb is armed.
  /// </summary>
  private uint m_uTimer;
  private uint m_uTotalTimer;
  /// <summary>
  /// Handle of the looping tick sound, or 0 when none is playing.
  /// </summary>
  private uint m_uIdSonidoTicTac;
  /// <summary>
  /// Set by a qualifying impact so that the next Run explodes whether or not the bomb is armed.
  /// </summary>
  private bool m_bExplotaYa;
  /// <summary>
  /// Timer ticks per decal step, derived from m_uTotalTimer in Init.
  /// </summary>
  private float m_fFactorPegote;
  private string m_szTrozos;

  public CComporBomba() => m_bOk = false;

  public override int Init(CMsb pMsb)
  {
    this.BorraVars();
    this.End();
    int result = 0;
    if (result == 0)
      result = base.Init(pMsb);
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("RADIOINI");
      if (cmsb != null)
        this.m_fRadioIni = cmsb.GetFloat();
      else
        this.m_fRadioIni = 0.0f;
      // A missing required key sets result to 1. Each later block tests result first, so it is
      // skipped.
      if (cmsb == null)
        result = 1;
    }
    float radioFin = 0.0f;
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("RADIOFIN");
      if (cmsb != null)
        radioFin = cmsb.GetFloat();
      else
        radioFin = 0.0f;
      if (cmsb == null)
        result = 1;
    }
    // The final radius is stored even when a lookup failed; it stays 0 if RADIOINI or RADIOFIN was
    // missing.
    this.m_Info.SetRadio(radioFin);
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("ALTURA");
      if (cmsb != null)
        this.m_fAltura = cmsb.GetFloat();
      else
        this.m_fAltura = 0.0f;
      if (cmsb == null)
        result = 1;
    }
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("VELEXPANSION");
      if (cmsb != null)
        this.m_fVelExpansion = cmsb.GetFloat();
      else
        this.m_fVelExpansion = 0.0f;
      if (cmsb == null)
        result = 1;
    }
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("DURACION");
      if (cmsb != null)
        this.m_uDuracion = (uint) cmsb.GetInt();
      else
        this.m_uDuracion = 0U;
      if (cmsb == null)
        result = 1;
    }
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("NUM_BRAZOS");
      if (cmsb != null)
        this.m_uNumBrazos = (uint) cmsb.GetInt();
      else
        this.m_uNumBrazos = 0U;
      if (cmsb == null)
        result = 1;
    }
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("NUM_TROZOS");
      if (cmsb != null)
        this.m_uNumTrozos = (uint) cmsb.GetInt();
      else
        this.m_uNumTrozos = 0U;
      if (cmsb == null)
        result = 1;
    }
    // RETARDO is optional; without it the delay is 0.
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("RETARDO");
      if (cmsb != null)
        this.m_uTotalTimer = (uint) cmsb.GetInt();
      else
        this.m_uTotalTimer = 0U;
    }
    string str = "";
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("TIPO_EFECTO");
      str = cmsb == null ? "" : cmsb.GetStr();
    }
    if (result == 0)
    {
      CMsb cmsb = pMsb.FindKey("TROZOS");
      this.m_szTrozos = cmsb == null ? "" : cmsb.GetStr();
    }
    if (Base.strcmp(str, "NORMAL") == 0)
      this.m_iTipoEfecto = TE_NORMAL;
    else if (Base.strcmp(str, "TOCHA") == 0)
      this.m_iTipoEfecto = TE_TOCHA;
    // A bomb with no delay is activable. This flag later selects type 7 over 6, suppresses the
    // tick sound and lets nearby civilians disarm it.
    this.m_Info.EstablecerActivable(this.m_uTotalTimer == 0U);
    PrimSonidos.PreloadSonido(Base.STR2FLI('E', 'X', 'B', '1'));
    PrimSonidos.PreloadSonido(Base.STR2FLI('E', 'X', 'P', 'L'));
    PrimSonidos.PreloadSonido(Base.STR2FLI('T', 'C', 'T', 'C'));
    // Both operands are unsigned integers, so the quotient is truncated before it becomes a float.
    // For example, a delay of 100 gives 5 ticks per step.
    this.m_fFactorPegote = (this.m_uTotalTimer / MAX_CONTADOR);
    // The sounds above are preloaded even when Init fails.
    if (result != 0)
      this.LiberaVars();
    return result;
  }

  public override void End()
  {
    if (!IsOk())
      return;
    this.LiberaVars();
    base.End();
    m_bOk = false;
  }

  public override int Attach(CBicho pBicho)
  {
    base.Attach(pBicho);
    // Type 7 is used for activable bombs and 6 otherwise, with the bomb info as the type data.
    m_pBicho.SetTipoBicho((TipoBicho) (this.m_Info.GetActivable() ? 7 : 6), this.m_Info);
    m_pBicho.GetFlagsCogible().Set(4U);
    m_pBicho.GetFlagsCursor().Set(2U);
    return 0;
  }

  public override void Detach()
  {
    m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);
    m_pBicho.GetFlagsCogible().Clear(4U);
    // Disarming on detach takes the bomb off the world bomb list and stops any tick sound.
    this.DesactivaBomba();
    base.Detach();
  }

  public override void Run()
  {
    // A pending impact detonation is handled before the armed check, so it fires even for a bomb
    // that was never armed.
    if (this.m_bExplotaYa)
      this.Explosiona();
    if (!this.m_Info.GetActivada())
      return;
    // Once the timer reaches zero, this check repeats on every Run for as long as a non-activable
    // bomb stays armed. For example, a delay of 3 explodes on the fourth Run after arming if no
    // civilians are in range.
    if (this.m_uTimer <= 0U)
    {
      if (!Misc.HayCivilesDentroDeRango(m_pBicho, this.m_Info.GetRadio(), false, true))
        this.Explosiona();
      else if (this.m_Info.GetActivable())
        this.DesactivaBomba();
    }
    else
    {
      this.PonPegote();
      --this.m_uTimer;
    }
  }

  public override void RecibeMensaje(int iMsg, object uParam)
  {
    switch ((TMensaje) iMsg)
    {
      case TMensaje.MSG_ACTIVA_EXPLOSIVO:
        bool activar = true;
        CBicho enElQueEsta = m_pBicho.GetBichoContenedorEnElQueEsta();
        // Inside a container whose side is 0 the bomb refuses to arm.
        if (enElQueEsta != null)
          activar = (int) enElQueEsta.GetTipoBando() != 0;
        if (!activar)
          break;
        this.ActivaBomba();
        if (this.m_Info.GetBichoTrampa() == null)
          break;
        this.m_Info.GetBichoTrampa().RecibeMensaje(192, null);
        break;
      case TMensaje.MSG_EXPLOTA_BOMBA_EXPLOTA:
        this.ActivaBomba();
        break;
      case TMensaje.MSG_DESACTIVA_EXPLOSIVO:
        this.DesactivaBomba();
        break;
      case TMensaje.MSG_ENTRADA_EN_CONTENEDOR:
        this.DesactivaBomba();
        break;
      case TMensaje.MSG_TE_PONGO_EN_TRAMPA:
        // Moving to a new trap first sends message 188, with this bomb, to the previous trap.
        if (this.m_Info.GetBichoTrampa() != null)
          this.m_Info.GetBichoTrampa().RecibeMensaje(188, this.m_pBicho);
        this.m_Info.SetBichoTrampa((CBicho) uParam);
        break;
      case TMensaje.MSG_TE_QUITO_DE_TRAMPA:
        this.m_Info.SetBichoTrampa(null);
        break;
      case TMensaje.MSG_ERES_IMPACTADO:
        if (Misc.TestDebeExplosionarPorImpacto(m_pBicho, (TMsgImpacto) uParam))
        {
          this.m_bExplotaYa = true;
          if (this.m_Info.GetBichoTrampa() != null)
            this.m_Info.GetBichoTrampa().RecibeMensaje(192, 0);
          // Zeroing the timer together with m_bExplotaYa makes the next Run detonate.
          this.m_uTimer = 0U;
          break;
        }
        break;
    }
  }

  private void ActivaBomba()
  {
    if (this.m_Info.GetActivada())
      return;
    // Only delayed, non-activable bombs play the looping tick sound.
    if (!this.m_Info.GetActivable())
      this.PonSonidoTicTac();
    // Arming an unarmed bomb restarts the countdown from the full delay.
    this.m_uTimer = this.m_uTotalTimer;
    m_pBicho.GetFlagsCursor().Set(2U);
    Globals.g_pMundo.MeteBombaEnLista(m_pBicho);
    this.m_Info.SetActivada();
    CBicho enElQueEsta = m_pBicho.GetBichoContenedorEnElQueEsta();
    // A container whose side is 1 receives message 206 with this bomb once it is armed.
    if (enElQueEsta != null && (int) enElQueEsta.GetTipoBando() == 1)
      enElQueEsta.RecibeMensaje(206, m_pBicho);
    // This pairs with HazBichoNoInteresanteParaEjecucion in DesactivaBomba.
    Globals.g_pMundo.HazBichoInteresanteParaEjecucion(m_pBicho);
  }

  private void DesactivaBomba()
  {
    // Nothing happens when the bomb is not armed, so repeated disarm messages have no further
    // effect.
    if (!this.m_Info.GetActivada())
      return;
    if (!this.m_Info.GetActivable())
      this.ParaSonidoTicTac();
    m_pBicho.GetFlagsCursor().Clear(2U);
    Globals.g_pMundo.SacaBombaDeLista(m_pBicho);
    this.m_Info.ClrActivada();
    Globals.g_pMundo.HazBichoNoInteresanteParaEjecucion(m_pBicho);
  }

  private void Explosiona()
  {
    Globals.g_pMundo.InsertaExplosion(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosion.EXPLO_BOMBA, m_pBicho);
    if (this.m_iTipoEfecto != TE_NINGUNO)
    {
      // Both effect types add the same graphic explosion.
      switch (this.m_iTipoEfecto)
      {
        case 1:
          TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_BOMBA, true);
          break;
        case 2:
          TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(m_pBicho.GetPos(), m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_BOMBA, true);
          break;
      }
    }
    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_pBicho.GetFlagsListas(), true);
    this.PonSonidoExplosion();
    m_pBicho.SetPintable(false);
    // The bomb is marked exploded and then disarmed, which removes it from the bomb list and stops
    // any tick sound.
    this.m_Info.SetExplosionada();
    this.DesactivaBomba();
  }

  private void BorraVars()
  {
    this.m_fRadioIni = 0.0f;
    this.m_fAltura = 0.0f;
    this.m_fVelExpansion = 0.0f;
    this.m_uDuracion = 0U;
    this.m_uTimer = 0U;
    this.m_uTotalTimer = 0U;
    this.m_uIdSonidoTicTac = 0U;
    this.m_uNumBrazos = 0U;
    this.m_uNumTrozos = 0U;
    this.m_iTipoEfecto = TE_NINGUNO;
    this.m_szTrozos = "";
    this.m_bExplotaYa = false;
    this.m_fFactorPegote = 0.0f;
    this.m_Info.BorraVars();
  }

  private void LiberaVars()
  {
  }

  private void PonSonidoTicTac() => this.m_uIdSonidoTicTac = PrimSonidos.PlaySonidoFisicoBucladoPos(Base.STR2FLI('T', 'C', 'T', 'C'), m_pBicho.GetpPos(), m_pBicho.m_nEscenario, 0.75f);

  private void PonSonidoExplosion()
  {
    PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '1'), m_pBicho.GetpPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), 0.75f);
    PrimSonidos.PlaySonidoLogico(Base.STR2FLI('E', 'X', 'P', 'L'), m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
  }

  private void ParaSonidoTicTac()
  {
    // A zero handle means no loop is playing, so nothing is stopped.
    if (this.m_uIdSonidoTicTac == 0U)
      return;
    PrimSonidos.StopSonidoFisicoBuclado(this.m_uIdSonidoTicTac);
    this.m_uIdSonidoTicTac = 0U;
  }

  private void PonPegote()
  {
    // The value counts down with the timer. With a factor of 5, a timer of 100 gives 21, which is
    // clamped to 20, and a timer of 7 gives 2.
    int expresion = (int) (this.m_uTimer / this.m_fFactorPegote) + 1;
    if (expresion > (int) MAX_CONTADOR)
      expresion = (int) MAX_CONTADOR;
    m_pBicho.Anim_SetPegoteExpresion(expresion);
  }

  public override int Serialise(ISavRW _pRW)
  {
    // Reading resets every field first, so a component that is not OK is left cleared.
    if (_pRW.IsReading())
      this.BorraVars();
    base.Serialise(_pRW);
    if (IsOk())
    {
      // The field order here defines the save layout, so reading and writing use the same
      // sequence.
      this.m_Info.Serialise(_pRW);
      this.m_fRadioIni = _pRW.savType(this.m_fRadioIni);
      this.m_fAltura = _pRW.savType(this.m_fAltura);
      this.m_fVelExpansion = _pRW.savType(this.m_fVelExpansion);
      this.m_uDuracion = _pRW.savType(this.m_uDuracion);
      this.m_iTipoEfecto = _pRW.savType(this.m_iTipoEfecto);
      this.m_uNumBrazos = _pRW.savType(this.m_uNumBrazos);
      this.m_uNumTrozos = _pRW.savType(this.m_uNumTrozos);
      this.m_uTimer = _pRW.savType(this.m_uTimer);
      this.m_uTotalTimer = _pRW.savType(this.m_uTotalTimer);
      this.m_uIdSonidoTicTac = _pRW.savType(this.m_uIdSonidoTicTac);
      this.m_bExplotaYa = _pRW.savType(this.m_bExplotaYa);
      this.m_fFactorPegote = _pRW.savType(this.m_fFactorPegote);
      this.m_szTrozos = _pRW.savStandardSerialise(this.m_szTrozos);
      // After loading, the object type is set again from the restored activable flag, as Attach
      // does.
      if (_pRW.IsReading())
        m_pBicho.SetTipoBicho((TipoBicho) (this.m_Info.GetActivable() ? 7 : 6), this.m_Info);
    }
    return 0;
  }
}
