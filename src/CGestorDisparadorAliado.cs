/*
 * Runs a CBicho's weapon handling: choosing a weapon from the items it carries, drawing and
 * holstering it through animation sequences, and shooting at another CBicho, a CDummy or a world
 * position. Public commands set an internal state (what is being done) and an external state
 * (running, failed, done). Run, called once per tick, counts down the reload timer, starts a
 * deferred holster, steps any ARMA_METRALLETA burst and advances the state machine. Shots pass a
 * per-weapon SHOOT test unless m_bApostado is set, then spend a bullet from a carried weapon item.
 * Init clears the pointers, so Attach must follow it.
 */
using Unity.Mathematics;

/// <summary>
/// One instance serves the CBicho and CComporUsuario given to Attach. Its methods that walk the
/// container share one list iterator, so they must not run inside one another.
/// </summary>
public class CGestorDisparadorAliado : ISavRWSerialise
{
  /// <summary>
  /// Result of the current command as read through GetEstado: DA_EJECUTANDO while an action runs,
  /// then DA_CUMPLIDO or DA_FALLADO. TermineOEstoyInactivo treats every value except DA_EJECUTANDO
  /// as finished.
  /// </summary>
  public enum TEstadoDispAliExterno
  {
    DA_INACTIVO = 0,
    DA_EJECUTANDO = 1,
    DA_FALLADO = 2,
    DA_CUMPLIDO = 3
  }

  /// <summary>
  /// Which action Run is driving; it only advances while the external state is DA_EJECUTANDO.
  /// </summary>
  private enum TEstadoDispAliInterno
  {
    DA_INACTIVOINTERNO = 0,
    DA_ENFUNDANDO = 1,
    DA_DESENFUNDANDO = 2,
    DA_DISPARANDO_A_DUMMY = 3,
    DA_DISPARANDO_A_BICHO = 4,
    DA_DISPARANDO_A_POSICION = 5
  }

  /// <summary>
  /// Lower bound on the chord between neighbouring burst shots; IniciaEfectoRafaga compares against
  /// the same value written as the literal 20.
  /// </summary>
  private const float ARCOMINIMO = 20f;

  /// <summary>
  /// Upper bound on that chord; matches the literal 30 in IniciaEfectoRafaga.
  /// </summary>
  private const float ARCOMAXIMO = 30f;

  /// <summary>
  /// Default step in degrees between burst shots; IniciaEfectoRafaga sets the same 3 degrees as a
  /// literal.
  /// </summary>
  private const float ANGULOGIRO = 3f;

  /// <summary>
  /// Distance the burst origin is pulled back along the aim; matches the literal 100 in
  /// IniciaEfectoRafaga.
  /// </summary>
  private const float DISTANCIAATRAS = 100f;

  /// <summary>
  /// Ticks between burst shots; the literal 1 in IniciaEfectoRafaga and RunDisparoMetralleta gives
  /// one shot per Run.
  /// </summary>
  private const uint TIEMPOSIGUIENTEBALAZO = 1u;

  /// <summary>
  /// Shots per burst; matches the literal 8 in IniciaEfectoRafaga.
  /// </summary>
  private const uint NUMDISPAROS = 8u;

  private CGestorDisparadorAliado.TEstadoDispAliInterno m_Estado;

  private CGestorDisparadorAliado.TEstadoDispAliExterno m_EstadoExterno;

  /// <summary>
  /// Weapon in hand, or ARMA_NINGUNA; SetArma, QuitaArma and a completed holster change it.
  /// </summary>
  private TTipoArma m_ArmaActual;

  /// <summary>
  /// Last weapon set. PonUltimaArma restores it and GetAnimacionEnfundar reads it, so the holster
  /// sequence still matches the weapon after the current one has been cleared.
  /// </summary>
  private TTipoArma m_UltimaArma;

  /// <summary>
  /// Target of DisparaAPosicion; every reset puts it back to zero.
  /// </summary>
  private TVector3 m_PosicionADisparar;

  /// <summary>
  /// True between Init and End; End does nothing while it is false.
  /// </summary>
  private bool m_bOk;

  /// <summary>
  /// Set when a draw sequence completes or a shot starts; cleared by a completed holster or by
  /// QuitaArma.
  /// </summary>
  private bool m_bArmaDesenfundada = false;

  /// <summary>
  /// When set, the Puede tests always pass, even with no weapon, and the shot calls get 0 instead
  /// of 1 as their fourth argument.
  /// </summary>
  private bool m_bApostado = false;

  /// <summary>
  /// Set by Enfunda and acted on at the start of the next Run, which does nothing else in that
  /// tick.
  /// </summary>
  private bool m_bPendienteDeEnfundar = false;

  /// <summary>
  /// Sequence last sent to the behaviour object; uint.MaxValue after a reset, 0 after BorraVars.
  /// </summary>
  private uint m_uSecuencia;

  /// <summary>
  /// Owning CBicho: its container supplies weapons and bullets, and its pose and view choose the
  /// sequences.
  /// </summary>
  private CBicho m_pBicho;

  private CBicho m_pBichoADisparar;

  private CDummy m_pDummyADisparar;

  /// <summary>
  /// Plays the sequences and reports their progress through GetEstadoAnim. Serialise does not store
  /// it; SavEx re-links it on load.
  /// </summary>
  private CComporUsuario m_pComporUsuario;

  /// <summary>
  /// Reused by RellenaInfoAliado, CambiaArma and GastaBala. Each call re-Sets it on the container
  /// list, so one of them must not run while another is walking.
  /// </summary>
  private CLinkedListPtrIterator<TInfoBichoContenido> m_Iterator = new CLinkedListPtrIterator<TInfoBichoContenido>();

  /// <summary>
  /// Reload ticks per weapon, loaded by Init from the global parameters that match the difficulty.
  /// </summary>
  private uint m_uTRecargaPistola;

  private uint m_uTRecargaArpon;

  private uint m_uTRecargaMetralleta;

  private uint m_uTRecargaRifleCorto;

  private uint m_uTRecargaBazooka;

  private uint m_uTRecargaTirachinas;

  /// <summary>
  /// Ticks left before another shot is allowed. A shot sets it to that weapon's reload time, and
  /// Run takes one off per tick until it reaches zero.
  /// </summary>
  private uint m_uTiempoParaRecargar;

  /// <summary>
  /// True while Run is stepping an ARMA_METRALLETA burst.
  /// </summary>
  private bool m_bDisparoMetralletaEnCurso = false;

  /// <summary>
  /// Countdown to the next burst shot, reloaded with 1 after each shot.
  /// </summary>
  private uint m_uTiempoSiguienteBalazoMetralleta = 0u;

  /// <summary>
  /// Burst shots still to fire; starts at 8.
  /// </summary>
  private uint m_uNumDisparosMetralletaRestantes = 0u;

  /// <summary>
  /// Current aim angle of the burst, advanced by m_AnguloGiro after each shot.
  /// </summary>
  private TAngulo m_GiroMetralleta;

  /// <summary>
  /// Angle added between burst shots, chosen by IniciaEfectoRafaga from the burst radius.
  /// </summary>
  private TAngulo m_AnguloGiro;

  /// <summary>
  /// Point every burst ray starts from, 100 units back along the aim.
  /// </summary>
  private TVector3 m_OrigenDisparoMetralleta;

  /// <summary>
  /// Horizontal distance from the burst origin to the aimed point; each shot lands at this radius
  /// from the origin.
  /// </summary>
  private float m_fDistanciaDisparoMetralleta = 0f;

  /// <summary>
  /// Height of the aimed point; shots are placed 50 units above it.
  /// </summary>
  private float m_fAlturaDisparoMetralleta = 0f;

  public CGestorDisparadorAliado()
  {
    // Only marks the object as not initialised; Init does the setup.
    this.m_bOk = false;
  }

  public virtual void End()
  {
    // Does nothing before Init. After Init it wipes every field, pointers included, and m_bOk
    // becomes false.
    if (this.IsOk()) {
      this.LiberaVars();
      this.BorraVars();
    }
  }

  public virtual int Init(CMsb pMsb)
  {
    // Re-initialising first runs End, so the object starts again from a full wipe.
    if (this.IsOk()) {
      this.End();
    }
    // Clears every field, including m_pBicho and m_pComporUsuario, which is why Attach has to be
    // called after Init.
    this.BorraVars();
    this.m_bOk = true;
    // Difficulty 0 loads the FACIL reload times, 1 the NORMAL ones and 2 the DIFICIL ones. Any
    // other value leaves them at zero from BorraVars, so shots then have no reload wait.
    uint nivelDificultadActual = Dificultad.GetNivelDificultadActual();
    if (nivelDificultadActual != 0)
    {
      if (nivelDificultadActual != 1)
      {
        if (nivelDificultadActual == 2)
        {
          this.m_uTRecargaPistola = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGAPISTOLADIFICIL;
          this.m_uTRecargaArpon = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGAARPONDIFICIL;
          this.m_uTRecargaMetralleta = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGAMETRALLETADIFICIL;
          this.m_uTRecargaRifleCorto = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGARIFLECORTODIFICIL;
          this.m_uTRecargaTirachinas = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGATIRACHINASDIFICIL;
          this.m_uTRecargaBazooka = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGABAZOOKADIFICIL;
        }
      }
      else
      {
        this.m_uTRecargaPistola = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGAPISTOLANORMAL;
        this.m_uTRecargaArpon = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGAARPONNORMAL;
        this.m_uTRecargaMetralleta = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGAMETRALLETANORMAL;
        this.m_uTRecargaRifleCorto = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGARIFLECORTONORMAL;
        this.m_uTRecargaTirachinas = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGATIRACHINASNORMAL;
        this.m_uTRecargaBazooka = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGABAZOOKANORMAL;
      }
    }
    else
    {
      this.m_uTRecargaPistola = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGAPISTOLAFACIL;
      this.m_uTRecargaArpon = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGAARPONFACIL;
      this.m_uTRecargaMetralleta = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGAMETRALLETAFACIL;
      this.m_uTRecargaRifleCorto = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGARIFLECORTOFACIL;
      this.m_uTRecargaTirachinas = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGATIRACHINASFACIL;
      this.m_uTRecargaBazooka = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_TRECARGABAZOOKAFACIL;
    }
    // Init has no failing path and returns 0.
    return 0;
  }

  public virtual int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
  {
    int result = 1;
    // Returns 1 and keeps the previous pointers if either argument is null; returns 0 once both
    // are stored.
    if (pBicho != null && pComporUsuario != null) {
      this.m_pComporUsuario = pComporUsuario;
      this.m_pBicho = pBicho;
      result = 0;
    }
    return result;
  }

  public virtual void Run()
  {
    // The timer counts down before the state machine runs, so a reload of N ticks ends on the Nth
    // Run after the shot. With N = 3, Runs leave 2, 1 and 0, and the third Run also marks the shot
    // DA_CUMPLIDO.
    if (this.m_uTiempoParaRecargar > 0u) {
      this.m_uTiempoParaRecargar -= 1u;
    }
    // A pending holster takes the whole tick: the burst and the state machine are skipped until
    // the next Run.
    if (this.m_bPendienteDeEnfundar) {
      this.PriEnfunda();
      return;
    }
    // The burst is stepped on its own whatever the external state, so it keeps firing after the
    // shot command has already been reported done.
    if (this.m_bDisparoMetralletaEnCurso) {
      this.RunDisparoMetralleta();
    }
    // Only a running action advances. After DA_CUMPLIDO or DA_FALLADO the internal state is left
    // as it is until a new command.
    if (this.m_EstadoExterno == CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO) {
      switch (this.m_Estado) {
        case CGestorDisparadorAliado.TEstadoDispAliInterno.DA_INACTIVOINTERNO:
          break;
        case CGestorDisparadorAliado.TEstadoDispAliInterno.DA_ENFUNDANDO:
          this.RunEnfunda();
          break;
        case CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DESENFUNDANDO:
          this.RunDesenfunda();
          break;
        case CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_BICHO:
          this.RunDisparaABicho();
          break;
        case CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_DUMMY:
          this.RunDisparaADummy();
          break;
        case CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_POSICION:
          this.RunDisparaAPosicion();
          break;
        default:
          this.ReseteaValoresDeDisparo();
          this.m_Estado = CGestorDisparadorAliado.TEstadoDispAliInterno.DA_INACTIVOINTERNO;
          this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_FALLADO;
          break;
      }
    }
    // While QuedanBalas reports bullets for the weapon in hand, the last weapon follows it, so
    // PonUltimaArma and the holster sequence use that weapon.
    if (this.QuedanBalas()) {
      this.m_UltimaArma = this.m_ArmaActual;
    }
  }

  public virtual bool IsOk()
  {
    return this.m_bOk;
  }

  public virtual void RellenaInfoAliado(TInfoAliado pInfoAliado)
  {
    // Sets status bits for a draw or a holster that is running. This method sets these bits but
    // never clears them.
    if (this.m_Estado == CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DESENFUNDANDO && this.m_EstadoExterno == CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO) {
      pInfoAliado.FlagsGenerales.Set(32768u);
    }
    if (this.m_Estado == CGestorDisparadorAliado.TEstadoDispAliInterno.DA_ENFUNDANDO && this.m_EstadoExterno == CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO) {
      pInfoAliado.FlagsGenerales.Set(65536u);
    }
    // Zeroes the pistol, rifle, machine-gun and harpoon counts before summing the carried items.
    pInfoAliado.uNumBalasPistola = (pInfoAliado.uNumBalasRifleCorto = (pInfoAliado.uNumBalasMetralleta = (pInfoAliado.uNumBalasArpon = 0u)));
    // With no container, the counts stay zero and neither the weapon flag nor the last weapon is
    // written.
    if (this.m_pBicho.GetContenedor() != null) {
      CLinkedListPtr<TInfoBichoContenido> listaBichosContenidos = this.m_pBicho.GetContenedor().GetListaBichosContenidos();
      // Walks every carried item and adds each weapon item's uNumBalas to the count for its type;
      // other item types are ignored.
      this.m_Iterator.Set(listaBichosContenidos, true);
      while (!this.m_Iterator.IsAtEnd)
      {
        TInfoBichoContenido tInfoBichoContenido = (TInfoBichoContenido) this.m_Iterator;
        switch (tInfoBichoContenido.pBicho.GetTipoBicho()) {
          case TipoBicho.TPB_PISTOLA:
            pInfoAliado.uNumBalasPistola += ((TInfoArma) tInfoBichoContenido.pBicho.GetInfoEspecial()).uNumBalas;
            break;
          case TipoBicho.TPB_RIFLE:
            pInfoAliado.uNumBalasRifleCorto += ((TInfoArma) tInfoBichoContenido.pBicho.GetInfoEspecial()).uNumBalas;
            break;
          case TipoBicho.TPB_METRALLETA:
            pInfoAliado.uNumBalasMetralleta += ((TInfoArma) tInfoBichoContenido.pBicho.GetInfoEspecial()).uNumBalas;
            break;
          case TipoBicho.TPB_ARPON:
            pInfoAliado.uNumBalasArpon += ((TInfoArma) tInfoBichoContenido.pBicho.GetInfoEspecial()).uNumBalas;
            break;
          case TipoBicho.TPB_BAZOOKA:
            pInfoAliado.uNumBalasBazooka += ((TInfoArma)tInfoBichoContenido.pBicho.GetInfoEspecial()).uNumBalas;
            break;
        }
        // Each count is clamped to 32000 after every item. For example, two pistol items holding
        // 20000 bullets each report 32000, not 40000.
        if (pInfoAliado.uNumBalasPistola > 32000u) {
          pInfoAliado.uNumBalasPistola = 32000u;
        }
        if (pInfoAliado.uNumBalasRifleCorto > 32000u) {
          pInfoAliado.uNumBalasRifleCorto = 32000u;
        }
        if (pInfoAliado.uNumBalasMetralleta > 32000u) {
          pInfoAliado.uNumBalasMetralleta = 32000u;
        }
        if (pInfoAliado.uNumBalasArpon > 32000u) {
          pInfoAliado.uNumBalasArpon = 32000u;
        }
        if (pInfoAliado.uNumBalasBazooka > 32000u)
        {
          pInfoAliado.uNumBalasBazooka = 32000u;
        }
        this.m_Iterator++;
      }
      this.m_Iterator.End();
      // Flags the weapon in hand for ARMA_PISTOLA, ARMA_RIFLECORTO, ARMA_METRALLETA and
      // ARMA_ARPON; ARMA_BAZOOKA and ARMA_TIRACHINAS set no flag.
      switch (this.m_ArmaActual) {
        case TTipoArma.ARMA_PISTOLA:
          pInfoAliado.FlagsGenerales.Set(16777216u);
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          pInfoAliado.FlagsGenerales.Set(134217728u);
          break;
        case TTipoArma.ARMA_METRALLETA:
          pInfoAliado.FlagsGenerales.Set(67108864u);
          break;
        case TTipoArma.ARMA_ARPON:
          pInfoAliado.FlagsGenerales.Set(33554432u);
          break;
        default:
          break;
      }
      pInfoAliado.UltimaArmaUsadaGD=this.m_UltimaArma;
    }
  }

  public int SetArma(TTipoArma TipoArma)
  {
    int result = 1;
    // Clearing the weapon through SetArma only works when something is in hand and no holster is
    // running. Otherwise it returns 1 and keeps the weapon.
    if (TipoArma == TTipoArma.ARMA_NINGUNA) {
      if (this.m_ArmaActual != TTipoArma.ARMA_NINGUNA && this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_ENFUNDANDO)
      {
        this.m_ArmaActual = TipoArma;
        result = 0;
      }
    }
    else
    {
      // A real weapon is taken only if the container holds it with ammunition. The container must
      // exist, since it is dereferenced here. Any other value falls through with result 1.
      switch (TipoArma) {
        case TTipoArma.ARMA_PISTOLA:
        case TTipoArma.ARMA_RIFLECORTO:
        case TTipoArma.ARMA_METRALLETA:
        case TTipoArma.ARMA_ARPON:
        case TTipoArma.ARMA_BAZOOKA:
        case TTipoArma.ARMA_TIRACHINAS:
          if (this.m_pBicho.GetContenedor().GetArmaConMunicion(TipoArma, null, false) != null) {
            this.m_ArmaActual = TipoArma;
            result = 0;
          }
          else
            result = 1;
          break;
      }
    }
    // The last weapon is overwritten even when the change failed, so it then equals the unchanged
    // current weapon.
    this.m_UltimaArma = this.m_ArmaActual;
    return result;
  }

  public TTipoArma GetArma()
  {
    return this.m_ArmaActual;
  }

  public int Desenfunda()
  {
    // Calling again while a draw is running does nothing. Otherwise the reset drops any shot,
    // burst or holster in progress.
    if (this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DESENFUNDANDO) {
      this.ReseteaValoresDeDisparo();
      this.m_Estado = CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DESENFUNDANDO;
      this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO;
      // The sequence depends on the weapon in hand and on the pose; with ARMA_NINGUNA the lookup
      // gives 0. When the CBicho's dummy is active, it plays the same sequence.
      this.m_uSecuencia = this.GetAnimacionDesenfundar();
      this.m_pComporUsuario.PonSecuencia(this.m_uSecuencia);
      // m_bArmaDesenfundada stays false until RunDesenfunda sees the sequence complete.
      this.m_pComporUsuario.ArmaDesenfundada();
      if (this.m_pBicho.GetDummy().EstaActivo()) {
        this.m_pBicho.GetDummy().Anim_SetSecLibre(this.GetAnimacionDesenfundar(), -1f);
      }
    }
    // Returns 0 in every case, including when a draw was already running.
    return 0;
  }

  public int Enfunda()
  {
    // Holstering is deferred: the next Run calls PriEnfunda, which starts the sequence for the
    // last weapon. Aposta cancels the request if it comes first.
    this.m_bPendienteDeEnfundar = true;
    return 0;
  }

  public int DisparaABicho(CBicho pBicho)
  {
    int result = 1;
    // A new shot is refused while another shot is still running. A draw, a holster or a finished
    // shot can be interrupted.
    if (this.m_EstadoExterno != CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO || (this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_BICHO && this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_DUMMY && this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_POSICION)) {
      // The target must pass the weapon's reach test, which m_bApostado skips, and the reload
      // timer must be at zero.
      if (this.PuedeDispararABicho(pBicho) && this.m_uTiempoParaRecargar == 0u)
      {
        this.m_bArmaDesenfundada = true;
        // The reset clears the previous target, so the new one is stored only after it.
        this.ReseteaValoresDeDisparo();
        this.m_Estado = CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_BICHO;
        this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO;
        this.m_uSecuencia = this.GetAnimacionDisparar();
        // The reload starts at the weapon's reload time; the shot counts as done once Run has
        // counted it back to zero.
        this.m_uTiempoParaRecargar = this.GetTiempoDeRecarga();
        this.m_pComporUsuario.PonSecuencia(this.m_uSecuencia);
        if (this.m_pBicho.GetDummy().EstaActivo()) {
          this.m_pBicho.GetDummy().Anim_SetSecLibre(this.m_uSecuencia, -1f);
        }
        result = 0;
        this.m_pBichoADisparar = pBicho;
        // Damage is dealt at once, not when the sequence ends; DanaBicho repeats the reach test
        // before firing.
        this.DanaBicho();
      }
    }
    return result;
  }

  public int DisparaADummy(CDummy pDummy)
  {
    int result = 1;
    // Same gate as DisparaABicho: no new shot while another is running, and both the reach test
    // and the reload timer must allow it.
    if (this.m_EstadoExterno != CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO || (this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_BICHO && this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_DUMMY && this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_POSICION)) {
      if (this.PuedeDispararADummy(pDummy) && this.m_uTiempoParaRecargar == 0u)
      {
        this.m_bArmaDesenfundada = true;
        this.ReseteaValoresDeDisparo();
        this.m_Estado = CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_DUMMY;
        this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO;
        this.m_uSecuencia = this.GetAnimacionDisparar();
        this.m_uTiempoParaRecargar = this.GetTiempoDeRecarga();
        this.m_pComporUsuario.PonSecuencia(this.m_uSecuencia);
        if (this.m_pBicho.GetDummy().EstaActivo()) {
          this.m_pBicho.GetDummy().Anim_SetSecLibre(this.GetAnimacionDisparar(), -1f);
        }
        this.m_pDummyADisparar = pDummy;
        // Applies the shot at once; the sequence and the reload only decide when the command is
        // reported done.
        this.DanaDummy();
        result = 0;
      }
    }
    return result;
  }

  public int DisparaAPosicion(TDescriptorPosicion Pos)
  {
    int result = 1;
    // Same gate as the other shot commands; only the position from the descriptor is used.
    if (this.m_EstadoExterno != CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO || (this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_BICHO && this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_DUMMY && this.m_Estado != CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_POSICION)) {
      if (this.PuedeDispararAPos(Pos.Posicion) && this.m_uTiempoParaRecargar == 0u)
      {
        this.m_bArmaDesenfundada = true;
        this.ReseteaValoresDeDisparo();
        this.m_Estado = CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_POSICION;
        this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO;
        this.m_uSecuencia = this.GetAnimacionDisparar();
        this.m_uTiempoParaRecargar = this.GetTiempoDeRecarga();
        this.m_pComporUsuario.PonSecuencia(this.m_uSecuencia);
        if (this.m_pBicho.GetDummy().EstaActivo()) {
          this.m_pBicho.GetDummy().Anim_SetSecLibre(this.GetAnimacionDisparar(), -1f);
        }
        result = 0;
        this.m_PosicionADisparar = Pos.Posicion;
        // Fires at the stored position straight away; for ARMA_METRALLETA this starts a burst that
        // Run then steps.
        this.DanaPos();
      }
    }
    return result;
  }

  public int Para()
  {
    // Stops the behaviour's sequence and reports the command done. The weapon, m_bApostado and a
    // pending holster request are kept.
    this.m_pComporUsuario.Para();
    this.ReseteaValoresDeDisparo();
    this.m_Estado = CGestorDisparadorAliado.TEstadoDispAliInterno.DA_INACTIVOINTERNO;
    this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_CUMPLIDO;
    return 0;
  }

  public int QuitaArma()
  {
    int result = 1;
    // Returns 1 and changes nothing when no weapon is in hand.
    if (this.m_ArmaActual != TTipoArma.ARMA_NINGUNA) {
      // Para already resets the shot values. The weapon is then cleared without any holster
      // sequence.
      this.Para();
      this.ReseteaValoresDeDisparo();
      result = 0;
      this.m_bArmaDesenfundada = false;
      this.m_ArmaActual = TTipoArma.ARMA_NINGUNA;
    }
    return result;
  }

  public int CambiaArma()
  {
    int result = 1;
    // Looks for the first carried pistol item with bullets left and stops there. With no
    // container, or no such item, it returns 1.
    if (this.m_pBicho.GetContenedor() != null) {
      CLinkedListPtr<TInfoBichoContenido> listaBichosContenidos = this.m_pBicho.GetContenedor().GetListaBichosContenidos();
      this.m_Iterator.Set(listaBichosContenidos, true);
      CBicho cBicho = null;
      while (!this.m_Iterator.IsAtEnd && cBicho == null)
      {
        TInfoBichoContenido tInfoBichoContenido = (TInfoBichoContenido) this.m_Iterator;
        if (tInfoBichoContenido.pBicho.GetTipoBicho() == TipoBicho.TPB_PISTOLA && ((TInfoArma) tInfoBichoContenido.pBicho.GetInfoEspecial()).uNumBalas > 0u) {
          cBicho = tInfoBichoContenido.pBicho;
        }
        this.m_Iterator++;
      }
      if (cBicho != null) {
        // Returns 0 once a loaded pistol item is found, whatever SetArma reports.
        this.SetArma(TTipoArma.ARMA_PISTOLA);
        result = 0;
      }
    }
    this.m_Iterator.End();
    return result;
  }

  public int PonUltimaArma()
  {
    int result = 0;
    // Returns 1 when there is no last weapon. Otherwise it returns SetArma's result, so a last
    // weapon whose ammunition is gone is refused.
    if (this.m_UltimaArma != TTipoArma.ARMA_NINGUNA) {
      result = this.SetArma(this.m_UltimaArma);
    }
    else {
      result = 1;
    }
    return result;
  }

  public int Aposta()
  {
    // Needs the last weapon to be restored. On success any pending holster is dropped; only Init,
    // End or loading a save clear m_bApostado again.
    int result = this.PonUltimaArma();
    if (result == 0) {
      this.m_bApostado = true;
      this.m_bPendienteDeEnfundar = false;
    }
    return result;
  }

  public uint GetEstado()
  {
    return (uint) this.m_EstadoExterno;
  }

  public bool EstoyDisparando()
  {
    // True only for a shot state that is still running. A finished shot whose internal state was
    // not reset reads false.
    return (this.m_Estado == CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_BICHO || this.m_Estado == CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_DUMMY || this.m_Estado == CGestorDisparadorAliado.TEstadoDispAliInterno.DA_DISPARANDO_A_POSICION) && this.m_EstadoExterno == CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO;
  }

  public bool TermineOEstoyInactivo()
  {
    // Also true after a failure, not only after success.
    return this.m_EstadoExterno != CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO;
  }

  public bool ArmaDesenfundada()
  {
    return this.m_bArmaDesenfundada;
  }

  public bool QuedanBalas()
  {
    // Reads the counts in the CBicho's TInfoAliado instead of walking the container.
    // ARMA_TIRACHINAS and ARMA_NINGUNA give false.
    bool result = false;
    switch (this.m_ArmaActual) {
      case TTipoArma.ARMA_PISTOLA:
        result = (this.m_pBicho.GetInfoAliado().uNumBalasPistola != 0u);
        break;
      case TTipoArma.ARMA_BAZOOKA:
        result = (this.m_pBicho.GetInfoAliado().uNumBalasBazooka != 0u);
        break;
      case TTipoArma.ARMA_RIFLECORTO:
        result = (this.m_pBicho.GetInfoAliado().uNumBalasRifleCorto != 0u);
        break;
      case TTipoArma.ARMA_METRALLETA:
        result = (this.m_pBicho.GetInfoAliado().uNumBalasMetralleta != 0u);
        break;
      case TTipoArma.ARMA_ARPON:
        result = (this.m_pBicho.GetInfoAliado().uNumBalasArpon != 0u);
        break;
    }
    return result;
  }

  public int SavEx(ISavRW _pRW, CComporUsuario pComporUsuario)
  {
    // On load, re-links the behaviour object, which Serialise does not store. On save it does
    // nothing.
    if (_pRW.IsReading()) {
      this.m_pComporUsuario = pComporUsuario;
    }
    return 0;
  }

  public int Serialise(ISavRW _pRW)
  {
    // The same call sequence both writes and reads, so save and load must stay in the same field
    // order. Enums pass through a byte, and object links go through savPtr. The iterator and
    // m_pComporUsuario are not stored.
    this.m_Estado = (CGestorDisparadorAliado.TEstadoDispAliInterno) _pRW.savType((byte) this.m_Estado);
    this.m_EstadoExterno = (CGestorDisparadorAliado.TEstadoDispAliExterno) _pRW.savType((byte) this.m_EstadoExterno);
    this.m_ArmaActual = (TTipoArma) _pRW.savType((byte) this.m_ArmaActual);
    this.m_UltimaArma = (TTipoArma) _pRW.savType((byte) this.m_UltimaArma);
    this.m_PosicionADisparar = _pRW.savType(this.m_PosicionADisparar);
    this.m_bOk = _pRW.savType(this.m_bOk);
    this.m_bArmaDesenfundada = _pRW.savType(this.m_bArmaDesenfundada);
    this.m_bApostado = _pRW.savType(this.m_bApostado);
    this.m_bPendienteDeEnfundar = _pRW.savType(this.m_bPendienteDeEnfundar);
    this.m_uSecuencia = _pRW.savType(this.m_uSecuencia);
    this.m_pBicho = _pRW.savPtr(this.m_pBicho);
    this.m_pBichoADisparar = _pRW.savPtr(this.m_pBichoADisparar);
    this.m_pDummyADisparar = _pRW.savPtr(this.m_pDummyADisparar);
    this.m_uTRecargaPistola = _pRW.savType(this.m_uTRecargaPistola);
    this.m_uTRecargaArpon = _pRW.savType(this.m_uTRecargaArpon);
    this.m_uTRecargaMetralleta = _pRW.savType(this.m_uTRecargaMetralleta);
    this.m_uTRecargaRifleCorto = _pRW.savType(this.m_uTRecargaRifleCorto);
    this.m_uTRecargaBazooka = _pRW.savType(this.m_uTRecargaBazooka);
    this.m_uTRecargaTirachinas = _pRW.savType(this.m_uTRecargaTirachinas);
    this.m_uTiempoParaRecargar = _pRW.savType(this.m_uTiempoParaRecargar);
    this.m_bDisparoMetralletaEnCurso = _pRW.savType(this.m_bDisparoMetralletaEnCurso);
    this.m_uTiempoSiguienteBalazoMetralleta = _pRW.savType(this.m_uTiempoSiguienteBalazoMetralleta);
    this.m_uNumDisparosMetralletaRestantes = _pRW.savType(this.m_uNumDisparosMetralletaRestantes);
    this.m_GiroMetralleta = _pRW.savType(this.m_GiroMetralleta);
    this.m_AnguloGiro = _pRW.savType(this.m_AnguloGiro);
    this.m_OrigenDisparoMetralleta = _pRW.savType(this.m_OrigenDisparoMetralleta);
    this.m_fDistanciaDisparoMetralleta = _pRW.savType(this.m_fDistanciaDisparoMetralleta);
    this.m_fAlturaDisparoMetralleta = _pRW.savType(this.m_fAlturaDisparoMetralleta);
    return 0;
  }

  private void ReseteaValoresDeDisparo()
  {
    // Clears the targets, the burst and both states. It keeps the weapon, the reload timer,
    // m_bApostado, the pending-holster flag and the burst height.
    this.m_pBichoADisparar = null;
    this.m_pDummyADisparar = null;
    this.m_PosicionADisparar = TVector3.Zero;
    this.m_Estado = CGestorDisparadorAliado.TEstadoDispAliInterno.DA_INACTIVOINTERNO;
    this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_INACTIVO;
    // Marks that no sequence has been requested since the reset.
    this.m_uSecuencia = uint.MaxValue;
    this.m_bDisparoMetralletaEnCurso = false;
    this.m_uTiempoSiguienteBalazoMetralleta = 0u;
    this.m_uNumDisparosMetralletaRestantes = 0u;
    this.m_GiroMetralleta.SetZero();
    this.m_AnguloGiro.SetZero();
    this.m_fDistanciaDisparoMetralleta = 0f;
    this.m_OrigenDisparoMetralleta = TVector3.Zero;
  }

  private uint GetAnimacionDesenfundar()
  {
    // Branch order: CompruebaEstaMirandoPorVentana first, then terrain type 4, then crouched, then
    // standing. A weapon without an entry in the branch taken gives 0.
    uint result = 0u;
    if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
      switch (this.m_ArmaActual) {
        case TTipoArma.ARMA_PISTOLA:
          result = 599u;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          result = 600u;
          break;
        case TTipoArma.ARMA_METRALLETA:
          result = 601u;
          break;
        case TTipoArma.ARMA_ARPON:
          result = 602u;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          result = 603u;
          break;
      }
    }
    else if (this.m_pBicho.GetpDescPos().pSector.GetTipoTerreno() == 4u) {
      if (this.m_ArmaActual == TTipoArma.ARMA_ARPON) {
        result = 427u;
      }
    }
    else if (this.m_pBicho.EstaAgachado()) {
      switch (this.m_ArmaActual) {
        case TTipoArma.ARMA_PISTOLA:
          result = 372u;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          result = 365u;
          break;
        case TTipoArma.ARMA_METRALLETA:
          result = 391u;
          break;
        case TTipoArma.ARMA_ARPON:
          result = 424u;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          result = 413u;
          break;
      }
    }
    else {
      // ARMA_TIRACHINAS has a sequence only in this standing branch.
      switch (this.m_ArmaActual) {
        case TTipoArma.ARMA_PISTOLA:
          result = 370u;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          result = 364u;
          break;
        case TTipoArma.ARMA_METRALLETA:
          result = 385u;
          break;
        case TTipoArma.ARMA_ARPON:
          result = 421u;
          break;
        case TTipoArma.ARMA_TIRACHINAS:
          result = 430u;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          result = 412u;
          break;
      }
    }
    return result;
  }

  private uint GetAnimacionEnfundar()
  {
    // Same branch order as the draw lookup, but keyed on m_UltimaArma, which is still set when the
    // current weapon has already been cleared.
    uint result = 0u;
    if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
      switch (this.m_UltimaArma) {
        case TTipoArma.ARMA_PISTOLA:
          result = 611u;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          result = 612u;
          break;
        case TTipoArma.ARMA_METRALLETA:
          result = 613u;
          break;
        case TTipoArma.ARMA_ARPON:
          result = 614u;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          result = 615u;
          break;
      }
    }
    else if (this.m_pBicho.GetpDescPos().pSector.GetTipoTerreno() == 4u) {
      if (this.m_UltimaArma == TTipoArma.ARMA_ARPON) {
        result = 429u;
      }
    }
    else if (this.m_pBicho.EstaAgachado()) {
      switch (this.m_UltimaArma) {
        case TTipoArma.ARMA_PISTOLA:
          result = 378u;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          result = 369u;
          break;
        case TTipoArma.ARMA_METRALLETA:
          result = 393u;
          break;
        case TTipoArma.ARMA_ARPON:
          result = 425u;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          result = 417u;
          break;
      }
    }
    else {
      switch (this.m_UltimaArma) {
        case TTipoArma.ARMA_PISTOLA:
          result = 377u;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          result = 368u;
          break;
        case TTipoArma.ARMA_METRALLETA:
          result = 390u;
          break;
        case TTipoArma.ARMA_ARPON:
          result = 422u;
          break;
        case TTipoArma.ARMA_TIRACHINAS:
          result = 432u;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          result = 416u;
          break;
      }
    }
    return result;
  }

  private uint GetAnimacionDisparar()
  {
    // Same branch order as the draw lookup, keyed on the weapon in hand.
    uint result = 0u;
    if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
      switch (this.m_ArmaActual) {
        case TTipoArma.ARMA_PISTOLA:
          result = 605u;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          result = 606u;
          break;
        case TTipoArma.ARMA_METRALLETA:
          result = 607u;
          break;
        case TTipoArma.ARMA_ARPON:
          result = 608u;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          result = 609u;
          break;
      }
    }
    else if (this.m_pBicho.GetpDescPos().pSector.GetTipoTerreno() == 4u) {
      if (this.m_ArmaActual == TTipoArma.ARMA_ARPON) {
        result = 428u;
      }
    }
    else if (this.m_pBicho.EstaAgachado()) {
      switch (this.m_ArmaActual) {
        case TTipoArma.ARMA_PISTOLA:
          result = 376u;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          result = 367u;
          break;
        case TTipoArma.ARMA_METRALLETA:
          result = 392u;
          break;
        case TTipoArma.ARMA_ARPON:
          result = 426u;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          result = 415u;
          break;
      }
    }
    else {
      switch (this.m_ArmaActual) {
        case TTipoArma.ARMA_PISTOLA:
          result = 373u;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          result = 366u;
          break;
        case TTipoArma.ARMA_METRALLETA:
          result = 387u;
          break;
        case TTipoArma.ARMA_ARPON:
          result = 423u;
          break;
        case TTipoArma.ARMA_TIRACHINAS:
          result = 431u;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          result = 414u;
          break;
      }
    }
    return result;
  }

  private uint GetTiempoDeRecarga()
  {
    // ARMA_NINGUNA or an unlisted weapon gives 0, which means no reload wait.
    uint result = 0u;
    switch (this.m_ArmaActual) {
      case TTipoArma.ARMA_PISTOLA:
        result = this.m_uTRecargaPistola;
        break;
      case TTipoArma.ARMA_RIFLECORTO:
        result = this.m_uTRecargaRifleCorto;
        break;
      case TTipoArma.ARMA_METRALLETA:
        result = this.m_uTRecargaMetralleta;
        break;
      case TTipoArma.ARMA_ARPON:
        result = this.m_uTRecargaArpon;
        break;
      case TTipoArma.ARMA_BAZOOKA:
        result = this.m_uTRecargaBazooka;
        break;
      case TTipoArma.ARMA_TIRACHINAS:
        result = this.m_uTRecargaTirachinas;
        break;
    }
    return result;
  }

  private void RunEnfunda()
  {
    // Only a completed sequence clears the weapon and reports done. A removed sequence fails the
    // holster, and other animation states leave it running.
    CGestorAnimPeaton.TEstadoEjecucion estadoAnim = this.m_pComporUsuario.GetEstadoAnim();
    switch (estadoAnim) {
      case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
        break;
      case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
        this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_CUMPLIDO;
        this.m_bArmaDesenfundada = false;
        this.m_ArmaActual = TTipoArma.ARMA_NINGUNA;
        break;
      default:
        if (estadoAnim == CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA) {
          this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_FALLADO;
        }
        break;
    }
  }

  private void RunDesenfunda()
  {
    // The weapon counts as drawn only when the sequence completes. A removed sequence reports
    // failure and leaves the weapon marked as not drawn.
    CGestorAnimPeaton.TEstadoEjecucion estadoAnim = this.m_pComporUsuario.GetEstadoAnim();
    switch (estadoAnim) {
      case CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO:
        break;
      case CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO:
        this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_CUMPLIDO;
        this.m_bArmaDesenfundada = true;
        break;
      default:
        if (estadoAnim == CGestorAnimPeaton.TEstadoEjecucion.STE_SEC_QUITADA) {
          this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_FALLADO;
        }
        break;
    }
  }

  private void RunDisparaABicho()
  {
    // The shot was already fired by the command. This only ends the action once the reload timer,
    // counted down at the top of Run, reaches zero.
    if (this.m_uTiempoParaRecargar == 0u) {
      this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_CUMPLIDO;
    }
  }

  private void RunDisparaADummy()
  {
    // Same completion rule as for a CBicho target.
    if (this.m_uTiempoParaRecargar == 0u) {
      this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_CUMPLIDO;
    }
  }

  private void RunDisparaAPosicion()
  {
    // Same completion rule as for a CBicho target.
    if (this.m_uTiempoParaRecargar == 0u) {
      this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_CUMPLIDO;
    }
  }

  private void RunDisparoMetralleta()
  {
    // Counts down to the next shot. Starting from 1, it fires on every Run, so the 8 shots take 8
    // consecutive Runs.
    this.m_uTiempoSiguienteBalazoMetralleta -= 1u;
    if (this.m_uTiempoSiguienteBalazoMetralleta == 0u) {
      TVector3 ZERO = default(TVector3);
      // Both branches build the same horizontal unit vector from the two SinCos outputs, with the
      // second output as x. They scale it by the burst radius, add it to the origin and place the
      // point 50 above the aimed height.
      if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
        float sin;
        float cos;
        this.m_GiroMetralleta.SinCos(out sin, out cos);
        TVector3 a = new TVector3(cos, sin, 0f);
        GlobalMembers.ScaleVector(ref a, a, this.m_fDistanciaDisparoMetralleta);
        GlobalMembers.AddVector(ref ZERO, this.m_OrigenDisparoMetralleta, a);
        ZERO.z = this.m_fAlturaDisparoMetralleta + 50f;
        // A shot fires only if m_bApostado is set or the test passes, and only if a bullet could
        // be spent. A blocked or empty shot still uses up one of the 8.
        if ((this.m_bApostado || SHOOT.Aliado_TestDisparaMetralletaPosDeOtroEscenario(this.m_pBicho, ZERO, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f)) && this.GastaBala())
          SHOOT.Aliado_DisparaMetralletaPosDeOtroEscenario(this.m_pBicho, ZERO, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
      }
      else {
        float sin;
        float cos;
        this.m_GiroMetralleta.SinCos(out cos, out sin);
        TVector3 a = new TVector3(sin, cos, 0f);
        GlobalMembers.ScaleVector(ref a, a, this.m_fDistanciaDisparoMetralleta);
        GlobalMembers.AddVector(ref ZERO, this.m_OrigenDisparoMetralleta, a);
        ZERO.z = this.m_fAlturaDisparoMetralleta + 50f;
        // Same rule as the other branch: test unless m_bApostado is set, then spend a bullet, then
        // fire, using the calls for the CBicho's own scenario.
        if (this.m_bApostado || SHOOT.Aliado_TestDisparaMetralletaPos(this.m_pBicho, ZERO, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f))
        if (this.GastaBala()) SHOOT.Aliado_DisparaMetralletaPos(this.m_pBicho, ZERO, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
      }
      // Each shot is counted whether or not it fired, so the burst length stays fixed.
      this.m_uNumDisparosMetralletaRestantes -= 1u;
      if (this.m_uNumDisparosMetralletaRestantes == 0u) {
        // After the last shot, the reset also returns both states to inactive and clears the
        // targets.
        this.ReseteaValoresDeDisparo();
        this.m_bDisparoMetralletaEnCurso = false;
      }
      else {
        // Advances the aim by one step. With a 3-degree step, the 8 shots run from 12 degrees
        // before the central aim to 9 degrees after it.
        this.m_GiroMetralleta.SetSuma(this.m_GiroMetralleta, this.m_AnguloGiro);
        this.m_uTiempoSiguienteBalazoMetralleta = 1u;
      }
    }
  }

  private void DanaBicho()
  {
    // Re-runs the reach test before firing.
    if (this.PuedeDispararABicho(this.m_pBichoADisparar)) {
      bool bDispara = false;
      // ARMA_METRALLETA starts a burst centred on the target's position; each burst shot spends
      // its own bullet, and none is spent here.
      if (this.m_ArmaActual == TTipoArma.ARMA_METRALLETA) {
        this.IniciaEfectoRafaga(this.m_pBichoADisparar.GetPos());
      }
      else
      {
        // ARMA_TIRACHINAS sends message 223 to the target, with m_pBicho as sender, and fires
        // nothing.
        if (this.m_ArmaActual == TTipoArma.ARMA_TIRACHINAS) {
          this.m_pBichoADisparar.RecibeMensaje(223, this.m_pBicho);
        }
        else if (this.GastaBala()) {
          bDispara = true;
        }
        if (bDispara) {
          // When CompruebaEstaMirandoPorVentana holds, the DeOtroEscenario calls are used. The
          // fourth argument is 0 with m_bApostado set and 1 otherwise.
          if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
            switch (this.m_ArmaActual) {
              case TTipoArma.ARMA_PISTOLA:
                SHOOT.Aliado_DisparaPistolaBichoDeOtroEscenario(this.m_pBicho, this.m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
                break;
              case TTipoArma.ARMA_RIFLECORTO:
                SHOOT.Aliado_DisparaRifleBichoDeOtroEscenario(this.m_pBicho, this.m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
                break;
              case TTipoArma.ARMA_ARPON:
                SHOOT.Aliado_DisparaArponBichoDeOtroEscenario(this.m_pBicho, this.m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
                break;
              case TTipoArma.ARMA_BAZOOKA:
                SHOOT.Aliado_DisparaBazookaBichoDeOtroEscenario(this.m_pBicho, this.m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
                break;
            }
          }
          else {
            switch (this.m_ArmaActual) {
              case TTipoArma.ARMA_PISTOLA:
                SHOOT.Aliado_DisparaPistolaBicho(this.m_pBicho, this.m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
                break;
              case TTipoArma.ARMA_RIFLECORTO:
                SHOOT.Aliado_DisparaRifleBicho(this.m_pBicho, this.m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
                break;
              case TTipoArma.ARMA_ARPON:
                SHOOT.Aliado_DisparaArponBicho(this.m_pBicho, this.m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
                break;
              case TTipoArma.ARMA_BAZOOKA:
                SHOOT.Aliado_DisparaBazookaBicho(this.m_pBicho, this.m_pBichoADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
                break;
            }
          }
        }
      }
    }
  }

  private void DanaDummy()
  {
    // Re-runs the reach test before firing.
    if (this.PuedeDispararADummy(this.m_pDummyADisparar)) {
      bool bDispara = false;
      // Against a dummy, ARMA_METRALLETA makes a single SHOOT call instead of a burst. It spends
      // no bullet and always passes 1 as fourth argument.
      if (this.m_ArmaActual == TTipoArma.ARMA_METRALLETA) {
        bDispara = true;
      }
      else if (this.m_ArmaActual == TTipoArma.ARMA_TIRACHINAS) {
        // ARMA_TIRACHINAS sends message 223 to the dummy's CBicho and fires nothing.
        this.m_pDummyADisparar.GetBicho().RecibeMensaje(223, this.m_pBicho);
      }
      else if (this.GastaBala()) {
        bDispara = true;
      }
      if (bDispara) {
        if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
          switch (this.m_ArmaActual) {
            case TTipoArma.ARMA_PISTOLA:
              SHOOT.Aliado_DisparaPistolaDummyDeOtroEscenario(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_RIFLECORTO:
              SHOOT.Aliado_DisparaRifleDummyDeOtroEscenario(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_METRALLETA:
              SHOOT.Aliado_DisparaMetralletaDummyDeOtroEscenario(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 1u, 1f);
              break;
            case TTipoArma.ARMA_ARPON:
              SHOOT.Aliado_DisparaArponDummyDeOtroEscenario(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_BAZOOKA:
              SHOOT.Aliado_DisparaBazookaDummyDeOtroEscenario(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
          }
        }
        else {
          switch (this.m_ArmaActual) {
            case TTipoArma.ARMA_PISTOLA:
              SHOOT.Aliado_DisparaPistolaDummy(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_RIFLECORTO:
              SHOOT.Aliado_DisparaRifleDummy(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_METRALLETA:
              SHOOT.Aliado_DisparaMetralletaDummy(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 1u, 1f);
              break;
            case TTipoArma.ARMA_ARPON:
              SHOOT.Aliado_DisparaArponDummy(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_BAZOOKA:
              SHOOT.Aliado_DisparaBazookaDummy(this.m_pBicho, this.m_pDummyADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
          }
        }
      }
    }
  }

  private void DanaPos()
  {
    // Re-runs the reach test before firing.
    if (this.PuedeDispararAPos(this.m_PosicionADisparar)) {
      bool bDispara = false;
      // ARMA_METRALLETA goes ahead without spending a bullet here; the burst it starts below
      // spends one per shot.
      if (this.m_ArmaActual == TTipoArma.ARMA_METRALLETA) {
        bDispara = true;
      }
      else if (this.GastaBala()) {
        bDispara = true;
      }
      if (bDispara) {
        // The DeOtroEscenario calls also receive the scenario returned by
        // GetEscenarioAlQueMiroPorVentana.
        if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
          switch (this.m_ArmaActual) {
            case TTipoArma.ARMA_PISTOLA:
              SHOOT.Aliado_DisparaPistolaPosDeOtroEscenario(this.m_pBicho, this.m_PosicionADisparar, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_RIFLECORTO:
              SHOOT.Aliado_DisparaRiflePosDeOtroEscenario(this.m_pBicho, this.m_PosicionADisparar, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_METRALLETA:
              this.IniciaEfectoRafaga(this.m_PosicionADisparar);
              break;
            case TTipoArma.ARMA_ARPON:
              SHOOT.Aliado_DisparaArponPosDeOtroEscenario(this.m_pBicho, this.m_PosicionADisparar, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_BAZOOKA:
              SHOOT.Aliado_DisparaBazookaPosDeOtroEscenario(this.m_pBicho, this.m_PosicionADisparar, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
          }
        }
        else {
          switch (this.m_ArmaActual) {
            case TTipoArma.ARMA_PISTOLA:
              SHOOT.Aliado_DisparaPistolaPos(this.m_pBicho, this.m_PosicionADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_RIFLECORTO:
              SHOOT.Aliado_DisparaRiflePos(this.m_pBicho, this.m_PosicionADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_METRALLETA:
              this.IniciaEfectoRafaga(this.m_PosicionADisparar);
              break;
            case TTipoArma.ARMA_ARPON:
              SHOOT.Aliado_DisparaArponPos(this.m_pBicho, this.m_PosicionADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
            case TTipoArma.ARMA_BAZOOKA:
              SHOOT.Aliado_DisparaBazookaPos(this.m_pBicho, this.m_PosicionADisparar, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), this.m_bApostado ? 0u : 1u, 1f);
              break;
          }
        }
      }
    }
  }

  private bool PuedeDispararABicho(CBicho pBicho)
  {
    bool result = true;
    // With m_bApostado set, every check is skipped and the result is true, even with no weapon.
    if (!this.m_bApostado) {
      if (this.m_ArmaActual == TTipoArma.ARMA_NINGUNA) {
        result = false;
      }
      else if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
        // ARMA_TIRACHINAS reuses the pistol test. The fourth argument is always 0 in these tests,
        // unlike in the shot calls.
        switch (this.m_ArmaActual) {
          case TTipoArma.ARMA_PISTOLA:
            result = SHOOT.Aliado_TestDisparaPistolaBichoDeOtroEscenario(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_RIFLECORTO:
            result = SHOOT.Aliado_TestDisparaRifleBichoDeOtroEscenario(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_ARPON:
            result = SHOOT.Aliado_TestDisparaArponBichoDeOtroEscenario(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_BAZOOKA:
            result = SHOOT.Aliado_TestDisparaBazookaBichoDeOtroEscenario(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_METRALLETA:
            result = SHOOT.Aliado_TestDisparaMetralletaBichoDeOtroEscenario(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_TIRACHINAS:
            result = SHOOT.Aliado_TestDisparaPistolaBichoDeOtroEscenario(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
        }
      }
      else {
        // Same tests for the CBicho's own scenario.
        switch (this.m_ArmaActual) {
          case TTipoArma.ARMA_PISTOLA:
            result = SHOOT.Aliado_TestDisparaPistolaBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_RIFLECORTO:
            result = SHOOT.Aliado_TestDisparaRifleBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_ARPON:
            result = SHOOT.Aliado_TestDisparaArponBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_BAZOOKA:
            result = SHOOT.Aliado_TestDisparaBazookaBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_METRALLETA:
            result = SHOOT.Aliado_TestDisparaMetralletaBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_TIRACHINAS:
            result = SHOOT.Aliado_TestDisparaPistolaBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
        }
      }
    }
    return result;
  }

  private bool PuedeDispararADummy(CDummy pDummy)
  {
    bool result = true;
    // Same rules as PuedeDispararABicho, tested against a dummy.
    if (!this.m_bApostado) {
      if (this.m_ArmaActual == TTipoArma.ARMA_NINGUNA) {
        result = false;
      }
      else if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
        switch (this.m_ArmaActual) {
          case TTipoArma.ARMA_PISTOLA:
            result = SHOOT.Aliado_TestDisparaPistolaDummyDeOtroEscenario(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_RIFLECORTO:
            result = SHOOT.Aliado_TestDisparaRifleDummyDeOtroEscenario(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_METRALLETA:
            result = SHOOT.Aliado_TestDisparaMetralletaDummyDeOtroEscenario(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_ARPON:
            result = SHOOT.Aliado_TestDisparaArponDummyDeOtroEscenario(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_BAZOOKA:
            result = SHOOT.Aliado_TestDisparaBazookaDummyDeOtroEscenario(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_TIRACHINAS:
            result = SHOOT.Aliado_TestDisparaPistolaDummyDeOtroEscenario(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
        }
      }
      else {
        switch (this.m_ArmaActual) {
          case TTipoArma.ARMA_PISTOLA:
            result = SHOOT.Aliado_TestDisparaPistolaDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_RIFLECORTO:
            result = SHOOT.Aliado_TestDisparaRifleDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_METRALLETA:
            result = SHOOT.Aliado_TestDisparaMetralletaDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_ARPON:
            result = SHOOT.Aliado_TestDisparaArponDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_BAZOOKA:
            result = SHOOT.Aliado_TestDisparaBazookaDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_TIRACHINAS:
            result = SHOOT.Aliado_TestDisparaPistolaDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
        }
      }
    }
    return result;
  }

  private bool PuedeDispararAPos(TVector3 Posicion)
  {
    bool result = true;
    // Same rules for a position; the DeOtroEscenario tests also receive the viewed scenario.
    if (!this.m_bApostado) {
      if (this.m_ArmaActual == TTipoArma.ARMA_NINGUNA) {
        result = false;
      }
      else if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
        switch (this.m_ArmaActual) {
          case TTipoArma.ARMA_PISTOLA:
            result = SHOOT.Aliado_TestDisparaPistolaPosDeOtroEscenario(this.m_pBicho, Posicion, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_RIFLECORTO:
            result = SHOOT.Aliado_TestDisparaRiflePosDeOtroEscenario(this.m_pBicho, Posicion, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_METRALLETA:
            result = SHOOT.Aliado_TestDisparaMetralletaPosDeOtroEscenario(this.m_pBicho, Posicion, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_ARPON:
            result = SHOOT.Aliado_TestDisparaArponPosDeOtroEscenario(this.m_pBicho, Posicion, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_BAZOOKA:
            result = SHOOT.Aliado_TestDisparaBazookaPosDeOtroEscenario(this.m_pBicho, Posicion, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_TIRACHINAS:
            result = SHOOT.Aliado_TestDisparaPistolaPosDeOtroEscenario(this.m_pBicho, Posicion, this.m_pBicho.GetEscenarioAlQueMiroPorVentana(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
        }
      }
      else {
        switch (this.m_ArmaActual) {
          case TTipoArma.ARMA_PISTOLA:
            result = SHOOT.Aliado_TestDisparaPistolaPos(this.m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_RIFLECORTO:
            result = SHOOT.Aliado_TestDisparaRiflePos(this.m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_METRALLETA:
            result = SHOOT.Aliado_TestDisparaMetralletaPos(this.m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_ARPON:
            result = SHOOT.Aliado_TestDisparaArponPos(this.m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_BAZOOKA:
            result = SHOOT.Aliado_TestDisparaBazookaPos(this.m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
          case TTipoArma.ARMA_TIRACHINAS:
            result = SHOOT.Aliado_TestDisparaPistolaPos(this.m_pBicho, Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)), 0u, 1f);
            break;
        }
      }
    }
    return result;
  }

  private void IniciaEfectoRafaga(TVector3 PosicionCentral)
  {
    // Schedules 8 shots, the first one on the next Run.
    this.m_bDisparoMetralletaEnCurso = true;
    this.m_uTiempoSiguienteBalazoMetralleta = 1u;
    this.m_uNumDisparosMetralletaRestantes = 8u;
    // In the CompruebaEstaMirandoPorVentana case, the aim runs from the dummy's position toward
    // the target. Otherwise the CBicho's own angle and position are used, whatever the target's
    // bearing.
    if (this.m_pBicho.CompruebaEstaMirandoPorVentana()) {
      TVector3 ZERO = default(TVector3);
      GlobalMembers.SubVector(ref ZERO, PosicionCentral, this.m_pBicho.GetDummy().GetPos());
      this.m_GiroMetralleta.SetFromVector(ZERO.x, ZERO.y);
      this.m_OrigenDisparoMetralleta = this.m_pBicho.GetDummy().GetPos();
    }
    else {
      this.m_GiroMetralleta.Set(this.m_pBicho.GetAngulo());
      this.m_OrigenDisparoMetralleta = this.m_pBicho.GetPos();
    }
    // Pulls the origin 100 units back along the aim, away from the target side.
    TVector3 a = new TVector3(-this.m_GiroMetralleta.Cos(), -this.m_GiroMetralleta.Sin(), 0f);
    GlobalMembers.ScaleVector(ref a, a, 100f);
    GlobalMembers.AddVector(ref this.m_OrigenDisparoMetralleta, this.m_OrigenDisparoMetralleta, a);
    TVector3 ZERO2 = default(TVector3);
    // Horizontal distance only: z is dropped before measuring. For example, a target 400 units
    // ahead in the window case gives a radius of 500.
    GlobalMembers.SubVector(ref ZERO2, this.m_OrigenDisparoMetralleta, PosicionCentral);
    ZERO2.z = 0f;
    this.m_fDistanciaDisparoMetralleta = GlobalMembers.ModVector(ZERO2);
    // Starts from a 3-degree step and measures the chord between neighbouring shots,
    // 2·r·sin(step). With r = 500 that is about 52.3.
    this.m_AnguloGiro.SetGrados(3f);
    float fCuerda = math.abs(2f * this.m_fDistanciaDisparoMetralleta * this.m_AnguloGiro.Sin());
    // A chord below 20 (r under about 191) switches the step to the angle of (sqrt(r²−10), 10); a
    // chord above 30 (r over about 287) switches it to the angle of (sqrt(r²−15), 15). With r =
    // 500 the step becomes about 1.72 degrees; with r = 150 (chord 15.7) it becomes about 3.8
    // degrees.
    if (fCuerda < 20f) {
      this.m_AnguloGiro.SetFromVector(math.sqrt(this.m_fDistanciaDisparoMetralleta * this.m_fDistanciaDisparoMetralleta - 10f), 10f);
    }
    else if (fCuerda > 30f) {
      this.m_AnguloGiro.SetFromVector(math.sqrt(this.m_fDistanciaDisparoMetralleta * this.m_fDistanciaDisparoMetralleta - 15f), 15f);
    }
    // Starts 4 steps before the central aim, so the 8 shots sweep from −4 to +3 steps around it.
    TAngulo ZERO3 = default(TAngulo);
    ZERO3.SetGrados(-this.m_AnguloGiro.GetGrados() * 4f);
    this.m_GiroMetralleta.SetSuma(this.m_GiroMetralleta, ZERO3);
    // The burst keeps the target's height, and RunDisparoMetralleta adds 50 to it.
    this.m_fAlturaDisparoMetralleta = PosicionCentral.z;
  }

  private bool GastaBala()
  {
    bool result = false;
    // Returns false with no weapon, without touching the container.
    if (this.m_ArmaActual != TTipoArma.ARMA_NINGUNA) {
      TipoBicho tipoBicho = TipoBicho.TPB_NULL;
      // ARMA_TIRACHINAS has no item type here and stays TPB_NULL.
      switch (this.m_ArmaActual) {
        case TTipoArma.ARMA_PISTOLA:
          tipoBicho = TipoBicho.TPB_PISTOLA;
          break;
        case TTipoArma.ARMA_RIFLECORTO:
          tipoBicho = TipoBicho.TPB_RIFLE;
          break;
        case TTipoArma.ARMA_METRALLETA:
          tipoBicho = TipoBicho.TPB_METRALLETA;
          break;
        case TTipoArma.ARMA_ARPON:
          tipoBicho = TipoBicho.TPB_ARPON;
          break;
        case TTipoArma.ARMA_BAZOOKA:
          tipoBicho = TipoBicho.TPB_BAZOOKA;
          break;
      }
      CBicho cBicho = null;
      // Requires a container, since it is dereferenced here.
      CLinkedListPtr<TInfoBichoContenido> listaBichosContenidos = this.m_pBicho.GetContenedor().GetListaBichosContenidos();
      this.m_Iterator.Set(listaBichosContenidos, true);
      uint uBalasElegido = 0u;
      while (!this.m_Iterator.IsAtEnd)
      {
        TInfoBichoContenido tInfoBichoContenido = (TInfoBichoContenido) this.m_Iterator;
        // The first item of the type with bullets is chosen; a later one replaces it only if it
        // holds BALASINFINITAS, so an infinite item wins. For example, pistol items with 0, 5 and
        // infinite bullets end on the infinite one.
        if (tInfoBichoContenido.pBicho.GetTipoBicho() == tipoBicho) {
          uint uNumBalas = ((TInfoArma) tInfoBichoContenido.pBicho.GetInfoEspecial()).uNumBalas;
          if (cBicho != null) {
            if (uNumBalas == TInfoArma.BALASINFINITAS) {
              cBicho = tInfoBichoContenido.pBicho;
              uBalasElegido = uNumBalas;
            }
          }
          else if (uNumBalas != 0u) {
            cBicho = tInfoBichoContenido.pBicho;
            uBalasElegido = uNumBalas;
          }
        }
        this.m_Iterator++;
      }
      this.m_Iterator.End();
      // True when a loaded item was found. A bullet is taken off that item unless it is infinite
      // or either invulnerability mode is on; without the infinite pistol in the example, the 5
      // drops to 4.
      if (cBicho != null) {
        result = true;
        if (uBalasElegido == 0u) {
          result = false;
        }
        else if (uBalasElegido != TInfoArma.BALASINFINITAS && !Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas()) {
          ((TInfoArma) cBicho.GetInfoEspecial()).uNumBalas -= 1u;
        }
      }
    }
    return result;
  }

  private void PriEnfunda()
  {
    // Reached from Run one tick after Enfunda. The reset drops any shot or burst in progress.
    this.ReseteaValoresDeDisparo();
    this.m_Estado = CGestorDisparadorAliado.TEstadoDispAliInterno.DA_ENFUNDANDO;
    this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_EJECUTANDO;
    // The sequence comes from the last weapon, and the active dummy plays the same one.
    this.m_uSecuencia = this.GetAnimacionEnfundar();
    this.m_pComporUsuario.PonSecuencia(this.m_uSecuencia);
    this.m_pComporUsuario.ArmaEnfundada();
    if (this.m_pBicho.GetDummy().EstaActivo()) {
      this.m_pBicho.GetDummy().Anim_SetSecLibre(this.GetAnimacionEnfundar(), -1f);
    }
    // Clearing the request last keeps Run from starting the holster again on the next tick.
    this.m_bPendienteDeEnfundar = false;
  }

  private void BorraVars()
  {
    // Full wipe used by Init and End: states, weapons, pointers, reload times, burst values and
    // flags, with m_bOk false.
    this.m_Estado = CGestorDisparadorAliado.TEstadoDispAliInterno.DA_INACTIVOINTERNO;
    this.m_EstadoExterno = CGestorDisparadorAliado.TEstadoDispAliExterno.DA_INACTIVO;
    this.m_ArmaActual = TTipoArma.ARMA_NINGUNA;
    this.m_pComporUsuario = null;
    this.m_pBicho = null;
    this.m_pBichoADisparar = null;
    this.m_pDummyADisparar = null;
    this.m_PosicionADisparar = TVector3.Zero;
    this.m_bOk = false;
    this.m_bArmaDesenfundada = false;
    this.m_uSecuencia = 0u;
    this.m_uTRecargaPistola = 0u;
    this.m_uTRecargaArpon = 0u;
    this.m_uTRecargaMetralleta = 0u;
    this.m_uTRecargaRifleCorto = 0u;
    this.m_uTRecargaTirachinas = 0u;
    this.m_uTRecargaBazooka = 0u;
    this.m_uTiempoParaRecargar = 0u;
    this.m_bDisparoMetralletaEnCurso = false;
    this.m_uTiempoSiguienteBalazoMetralleta = 0u;
    this.m_uNumDisparosMetralletaRestantes = 0u;
    this.m_GiroMetralleta.SetZero();
    this.m_AnguloGiro.SetZero();
    this.m_fDistanciaDisparoMetralleta = 0f;
    this.m_OrigenDisparoMetralleta = TVector3.Zero;
    this.m_UltimaArma = TTipoArma.ARMA_NINGUNA;
    this.m_bApostado = false;
    this.m_bPendienteDeEnfundar = false;
    this.m_fAlturaDisparoMetralleta = 0f;
  }

  private void LiberaVars()
  {
  }
}
