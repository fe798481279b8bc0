/*
 * Wraps one 3D animation controller, built from a graphics file name, together with an optional
 * animator filter chosen by name, which receives the many Filtro_ settings. Init, or Serialise
 * when reading, must run before use: it resets state, builds the controller and filter, and marks
 * the object ready. End releases them. Geometry, node-visibility masks, window and post data are
 * cached here and recorded in a flag set, so they can be replayed onto a controller rebuilt after
 * loading. A second, temporary controller can play a sequence's representative frames. Run counts
 * that playback down, and GetFrameData prefers it while it is active.
 */
using System;

public class CCtrlAnim
{
    /// <summary>
    /// Current node-visibility mask held as two 32-bit words: node ids 0 to 31 are bits of word 0
    /// and ids 32 to 63 are bits of word 1, the same layout the Obligatoriamente helpers use.
    /// </summary>
    public uint[] m_auNodosActual = new uint[2];
    /// <summary>
    /// Becomes true only through a successful Init or by being read back in Serialise; End checks
    /// it before releasing anything.
    /// </summary>
    private bool m_bOk;
    /// <summary>
    /// Material remap table handed to the controller: entry i holds the material used in place of
    /// material i, and null means no remap.
    /// </summary>
    private uint[] m_paiTraduccionMateriales;
    private int m_iNumTraduccionMateriales;
    private float m_fFactorElongSombra;
    private string m_sFiGraf;
    /// <summary>
    /// Geometry index last applied. BorraVars sets it to -1 to mean none, and
    /// ActualizaGeometriaDeseada compares against it to skip repeated changes.
    /// </summary>
    private int m_iGeometriaActual;
    private uint m_uAlturaAgua;
    private float m_fFactorCorpulencia;
    private TVector3 m_vPosteMundo;
    private uint m_uRadioPoste;
    private bool m_bConSombra;
    private bool m_bSombraActiva;
    private bool m_bAOscuras;
    private CControladorAnimacion3d m_pControladorAnimacion3d;
    private CFiltroAnimador m_pFiltroAnimador;
    /// <summary>
    /// Scratch buffer reused by SetNodosVisiblesEnciende and SetNodosVisiblesApaga so those calls
    /// don't allocate; it is overwritten on every call.
    /// </summary>
    private uint[] auNodos_temp = new uint[2];
    /// <summary>
    /// Bits from TFlagsModificadoresControladorAnimacion3d recording which settings were applied (1
    /// geometry, 8 nodes, 256 window, 512 post); the flags are saved, and they decide what is
    /// replayed on load and what is cloned.
    /// </summary>
    private CFlags m_FlagsModifCtrlAnim3d = new CFlags();
    /// <summary>
    /// Four world-space points, always replaced together by PonVentanaEnMundo.
    /// </summary>
    private TVector3[] m_avVentanaMundo = new TVector3[4];
    /// <summary>
    /// Nodes forced off whenever SetNodosVisiblesApagaObligatoriamente is called; edited one bit at
    /// a time by the _Apaga and _NoApaga helpers.
    /// </summary>
    private uint[] m_auNodosApagaObligatoriamente = new uint[2];
    /// <summary>
    /// Nodes forced on whenever SetNodosVisiblesEnciendeObligatoriamente is called; edited one bit
    /// at a time by the _Enciende and _NoEnciende helpers.
    /// </summary>
    private uint[] m_auNodosEnciendeObligatoriamente = new uint[2];
    /// <summary>
    /// State of the temporary representative-frames playback: its own controller, sequence index,
    /// frame, remaining frame count and node mask.
    /// </summary>
    private TSecuenciaRepresentativa m_SecRep = new TSecuenciaRepresentativa();

    /// <summary>
    /// Leaves the object not ready; the other defaults are only set once Init or Serialise calls
    /// BorraVars, so before that the geometry reads as 0 rather than -1.
    /// </summary>
    public CCtrlAnim()
    {
      this.m_bOk = false;
      this.m_sFiGraf = "";
    }

    public int Init(CInfoAnim pInfoAnim, string pszFiltro, bool bConSombra)
    {
      int result = 0;
      // End runs before BorraVars so that a previously initialised controller gets its End call;
      // BorraVars alone would only drop the reference.
      this.End();
      this.BorraVars();
      this.m_pControladorAnimacion3d = null;
      string str = pInfoAnim.GetFiGraf();
      // Upper-cased so the same file name in any letter case yields the same key; Serialise stores
      // this form and miSav rebuilds the controller from it.
      this.m_sFiGraf = str.ToUpperInvariant();
      this.m_pControladorAnimacion3d = Globals.g_pMundo.GetGestorDatosAnimacion().CreaControladorAnimacion3d(this.m_sFiGraf);
      // A filter name equal to NINGUNO in any letter case means no filter, which leaves
      // m_pFiltroAnimador null so every Filtro_ call does nothing.
      if (!Base.EqualStringNoCase("NINGUNO", pszFiltro))
      {
        this.m_pFiltroAnimador = RegistroFiltrosAnimador.CreaFiltroAnimador(pszFiltro);
        // Chain materials are set only when the filter was created and its Init returned 0; a
        // filter whose Init fails is still kept and still receives Filtro_ calls.
        if (this.m_pFiltroAnimador != null && this.m_pFiltroAnimador.Init(pInfoAnim) == 0)
        {
          this.m_pFiltroAnimador.SetMatCadenaL(pInfoAnim.GetMatCadenaIz());
          this.m_pFiltroAnimador.SetMatCadenaR(pInfoAnim.GetMatCadenaDer());
        }
      }
      if (result == 0)
        this.m_bOk = true;
      else
        this.LiberaVars();
      // Returns 0 when ready and 1 otherwise, the same 0-means-success convention that
      // SetSecuencia and SetTransicion use.
      return !this.IsOk() ? 1 : 0;
    }

    /// <summary>
    /// Returns at once when the object is not ready, so a second call, or a call before Init, does
    /// nothing.
    /// </summary>
    public void End()
    {
      if (!this.m_bOk)
        return;
      this.LiberaVars();
      this.m_bOk = false;
    }

    public bool IsOk() => this.m_bOk;

    /// <summary>
    /// Called once per tick. While the representative playback is active and frames remain, each
    /// call uses up one unit of uDuracion, advances that controller by one frame and caches the
    /// frame number; the call that finds uDuracion at 0 ends the controller and deactivates
    /// playback. For example, a duration of 3 advances on three calls and ends on the fourth.
    /// </summary>
    public void Run()
    {
      if (!this.m_SecRep.bActiva)
        return;
      if ((int) this.m_SecRep.uDuracion != 0)
      {
        --this.m_SecRep.uDuracion;
        this.m_SecRep.pController.AvanzaAnimacion(1f);
        this.m_SecRep.fFrameActual = this.m_SecRep.pController.GetFotogramaActual();
      }
      else
      {
        this.m_SecRep.bActiva = false;
        this.m_SecRep.uDuracion = 0U;
        this.m_SecRep.pController.End();
      }
    }

    public void PostCarga()
    {
    }

    /// <summary>
    /// Copies only the world window to the other controller, and only when flag 256 shows a window
    /// is set; no other cached setting is copied.
    /// </summary>
    public void ClonaDatosAOtroControlador(CCtrlAnim pOtroControlador)
    {
      if (!this.m_FlagsModifCtrlAnim3d.IsSet(256U))
        return;
      pOtroControlador.PonVentanaEnMundo(this.m_avVentanaMundo);
    }

    /// <summary>
    /// Every Filtro_ method from here on passes its arguments unchanged to the animator filter, and
    /// returns silently when Init created none, so callers need not check for a filter.
    /// </summary>
    public void Filtro_SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetGiraSuspension(angLongitudinal, angTransversal);
    }

    public void Filtro_SetElevaSuspension(float fValorElevacion)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetElevaSuspension(fValorElevacion);
    }

    public void Filtro_SetInhibeAngulaCabeza(bool bInhibeAngulaCabeza)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInhibeAngulaCabeza(bInhibeAngulaCabeza);
    }

    public void Filtro_SetAngulaCabezaHaciaPunto(bool bQuiere, TVector3 pvecTarget)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAngulaCabezaHaciaPunto(bQuiere, pvecTarget);
    }

    public void Filtro_SetAngulaCabeza(bool bQuiere, TAngulo Ang)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAngulaCabeza(bQuiere, Ang);
    }

    public void Filtro_SetInclinacionHumano(float fAngle)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInclinacionHumano(fAngle);
    }

    public void Filtro_SetEncorvamientoHumano(float fPiernas, float fBrazos)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetEncorvamientoHumano(fPiernas, fBrazos);
    }

    public void Filtro_SetInclinacionFoco(float fAngle)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInclinacionFoco(fAngle);
    }

    public void Filtro_SetInclinacionAnimal(float fAngle)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInclinacionAnimal(fAngle);
    }

    public void Filtro_SetInclinacionHumanoEnVehiculo(float fAlfa, float fBeta)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInclinacionHumanoEnVehiculo(fAlfa, fBeta);
    }

    public void Filtro_SetInclinacionMultipleHumano(
      float fInclinacionPiernas,
      float fInclinacionTronco)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInclinacionMultipleHumano(fInclinacionPiernas, fInclinacionTronco);
    }

    public void Filtro_SetTorsionTiburon(float fCabeza, float fDorsal, float fAntecola, float fCola)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetTorsionTiburon(fCabeza, fDorsal, fAntecola, fCola);
    }

    public void Filtro_SetTorsionMorsa(
      float fPecho,
      float fCuello,
      float fCola1,
      float fCola2,
      float fCola3,
      float fCola4)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetTorsionMorsa(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
    }

    public void Filtro_SetTorsionCocodrilo(
      float fPecho,
      float fCuello,
      float fCola1,
      float fCola2,
      float fCola3,
      float fCola4)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetTorsionCocodrilo(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
    }

    public void Filtro_SetInclinacionTiburon(
      float fCabeza,
      float fDorsal,
      float fAntecola,
      float fCola)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInclinacionTiburon(fCabeza, fDorsal, fAntecola, fCola);
    }

    public void Filtro_SetInclinacionMorsa(
      float fPecho,
      float fCuello,
      float fCola1,
      float fCola2,
      float fCola3,
      float fCola4)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInclinacionMorsa(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
    }

    public void Filtro_SetInclinacionCocodrilo(
      float fPecho,
      float fCuello,
      float fCola1,
      float fCola2,
      float fCola3,
      float fCola4)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInclinacionCocodrilo(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
    }

    public void Filtro_SetEjeGiroEnZHumano(TVector3 pPosRefGiroEnZ)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetEjeGiroEnZHumano(pPosRefGiroEnZ);
    }

    public void Filtro_SetAnguloEjeGiroEnZHumano(TAngulo Ang)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAnguloEjeGiroEnZHumano(Ang);
    }

    public void Filtro_QuitaEjeGiroEnZHumano()
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.QuitaEjeGiroEnZHumano();
    }

    public void Filtro_FijaPosicionDisparo(TVector3 pDestPos)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.FijaPosicionDisparo(pDestPos);
    }

    public void Filtro_QuitaFijarPosicionDisparo()
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.QuitaFijarPosicionDisparo();
    }

    public void Filtro_SetAperturaPuertasAscensor(float fOffsetPuertas)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAperturaPuertasAscensor(fOffsetPuertas);
    }

    public void Filtro_SetEjeGiroEnZ(TVector3 pPosRefGiroEnZ)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetEjeGiroEnZ(pPosRefGiroEnZ);
    }

    public void Filtro_SetAnguloEjeGiroEnZ(TAngulo Ang)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAnguloEjeGiroEnZ(Ang);
    }

    public void Filtro_QuitaEjeGiroEnZ()
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.QuitaEjeGiroEnZ();
    }

    public void Filtro_SetGiraRuedasLateral(TAngulo Ang)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetGiraRuedasLateral(Ang);
    }

    public void Filtro_SetGiraRuedasTraserasLateral(TAngulo Ang)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetGiraRuedasTraserasLateral(Ang);
    }

    public void Filtro_SetGiraRuedasAvance(TAngulo Ang)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetGiraRuedasAvance(Ang);
    }

    public void Filtro_SetGiraRuedasAvance(
      TAngulo AngFR,
      TAngulo AngFL,
      TAngulo AngRR,
      TAngulo AngRL)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetGiraRuedasAvance(AngFR, AngFL, AngRR, AngRL);
    }

    public void Filtro_SetElevaRuedas(
      bool bElevaRuedaFR,
      bool bElevaRuedaFL,
      bool bElevaRuedaRR,
      bool bElevaRuedaRL,
      float fDeltaRuedaFR,
      float fDeltaRuedaFL,
      float fDeltaRuedaRR,
      float fDeltaRuedaRL)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetElevaRuedas(bElevaRuedaFR, bElevaRuedaFL, bElevaRuedaRR, bElevaRuedaRL, fDeltaRuedaFR, fDeltaRuedaFL, fDeltaRuedaRR, fDeltaRuedaRL);
    }

    public void Filtro_SetAvanceCadenaL(float fAvance)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAvanceCadenaL(fAvance);
    }

    public void Filtro_SetAvanceCadenaR(float fAvance)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAvanceCadenaR(fAvance);
    }

    public void Filtro_SetInclinacionCanon(float fAngle)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetInclinacionCanon(fAngle);
    }

    public void Filtro_SetGiroTorreta(float fAngle)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetGiroTorreta(fAngle);
    }

    public void Filtro_SetRetrocesoTubo(float fAngle)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetRetrocesoTubo(fAngle);
    }

    public void Filtro_SetAperturaTapa(float fAngle)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAperturaTapa(fAngle);
    }

    public void Filtro_SetAperturaTapa_Torreta(float fAngle)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAperturaTapa_Torreta(fAngle);
    }

    public void Filtro_SetAperturaTapa_Trasera(float fAngle)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetAperturaTapa_Trasera(fAngle);
    }

    public void Filtro_SetSuspensionRuedaL(uint nRueda, float fAltura)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetSuspensionRuedaL(nRueda, fAltura);
    }

    public void Filtro_SetSuspensionRuedaR(uint nRueda, float fAltura)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetSuspensionRuedaR(nRueda, fAltura);
    }

    public void Filtro_SetSuspensionRueda(uint nRueda, float fAltura)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetSuspensionRueda(nRueda, fAltura);
    }

    public void Filtro_SetGiroArbitrario(float fX, float fY, float fZ)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetGiroArbitrario(fX, fY, fZ);
    }

    /// <summary>
    /// The sequence methods below delegate to the main controller. With no controller, the bool
    /// methods return false and the int methods return 1, the failure code.
    /// </summary>
    public bool SetNextSecuencia(uint uSec, uint uSecPosterior)
    {
      return this.m_pControladorAnimacion3d != null && this.m_pControladorAnimacion3d.SetNextSecuencia(uSec, uSecPosterior);
    }

    public bool SetPrevSecuencia(uint uSec, uint uSecAnterior)
    {
      return this.m_pControladorAnimacion3d != null && this.m_pControladorAnimacion3d.SetPrevSecuencia(uSec, uSecAnterior);
    }

    public bool SetLoopSecuencia(uint uSec, bool bLoop)
    {
      return this.m_pControladorAnimacion3d != null && this.m_pControladorAnimacion3d.SetLoopSecuencia(uSec, bLoop);
    }

    /// <summary>
    /// The defaults -1 and 1 are passed through as given; what they mean is decided by the
    /// controller.
    /// </summary>
    public int SetSecuencia(uint nSeq, float fFotogramaInicial = -1f, uint uSentido = 1)
    {
      return this.m_pControladorAnimacion3d == null ? 1 : this.m_pControladorAnimacion3d.SetSecuencia(nSeq, fFotogramaInicial, uSentido);
    }

    public void SetFotogramaActualNormalizado(float fPorcentaje)
    {
      if (this.m_pControladorAnimacion3d == null)
        return;
      this.m_pControladorAnimacion3d.SetFotogramaActualNormalizado(fPorcentaje);
    }

    public void AvanzaAnimacion(float fFrames = 1f)
    {
      if (this.m_pControladorAnimacion3d == null)
        return;
      this.m_pControladorAnimacion3d.AvanzaAnimacion(fFrames);
    }

    public int SetTransicion(
      string pszAnim,
      uint nTicks,
      uint mov = 0,
      float fFotogramaInicial = -1f,
      uint uSentido = 1)
    {
      return this.m_pControladorAnimacion3d == null ? 1 : this.m_pControladorAnimacion3d.SetTransicion(pszAnim, nTicks, mov, fFotogramaInicial, uSentido);
    }

    public int SetTransicion(
      uint nSeq,
      uint nTicks,
      uint mov = 0,
      float fFotogramaInicial = -1f,
      uint uSentido = 1)
    {
      return this.m_pControladorAnimacion3d == null ? 1 : this.m_pControladorAnimacion3d.SetTransicion(nSeq, nTicks, mov, fFotogramaInicial, uSentido);
    }

    public void TEST_RecargaTexturasBicho()
    {
    }

    public void SetTraduccionMateriales(uint[] pTraduccionMateriales)
    {
      if (this.m_pControladorAnimacion3d == null)
        return;
      this.m_pControladorAnimacion3d.SetTraduccionMateriales(pTraduccionMateriales);
    }

    /// <summary>
    /// Only reports whether a controller exists: 1 when there is none, 0 otherwise.
    /// </summary>
    public int SetInterpolacionManual(
      uint nSecPrincipal,
      uint nSecSecundaria,
      float fFactor = 1f,
      float fFrame = -1f,
      uint uSentido = 1)
    {
      return this.m_pControladorAnimacion3d == null ? 1 : 0;
    }

    /// <summary>
    /// Records the index even when there is no controller, so miSav can reapply it after loading
    /// whenever flag 1 is set.
    /// </summary>
    public void SetGeometria(uint uGeometriaParam)
    {
      this.m_iGeometriaActual = (int) uGeometriaParam;
      if (this.m_pControladorAnimacion3d != null)
        this.m_pControladorAnimacion3d.SetGeometriaModelo((int) uGeometriaParam);
      // Stores the current shadow-active value again; SetSombraActiva only assigns the field.
      this.SetSombraActiva(this.m_bSombraActiva);
      this.m_FlagsModifCtrlAnim3d.Set(1U);
    }

    public void SetNodosVisiblesPorDefecto(uint[] auNodosPorDefecto)
    {
      this.SetNodosVisibles(auNodosPorDefecto);
    }

    /// <summary>
    /// Turns extra nodes on by OR-ing the argument into a copy of the current mask and applying the
    /// result. For example, current 0b1001 with argument 0b0110 gives 0b1111. The argument needs at
    /// least two entries.
    /// </summary>
    public void SetNodosVisiblesEnciende(uint[] auNodosParam)
    {
      this.auNodos_temp[0] = this.m_auNodosActual[0];
      this.auNodos_temp[1] = this.m_auNodosActual[1];
      this.auNodos_temp[0] |= auNodosParam[0];
      this.auNodos_temp[1] |= auNodosParam[1];
      this.SetNodosVisibles(this.auNodos_temp);
    }

    /// <summary>
    /// Turns nodes off by clearing the argument's bits in a copy of the current mask. For example,
    /// current 0b1011 with argument 0b0010 gives 0b1001.
    /// </summary>
    public void SetNodosVisiblesApaga(uint[] auNodosParam)
    {
      this.auNodos_temp[0] = this.m_auNodosActual[0];
      this.auNodos_temp[1] = this.m_auNodosActual[1];
      this.auNodos_temp[0] &= ~auNodosParam[0];
      this.auNodos_temp[1] &= ~auNodosParam[1];
      this.SetNodosVisibles(this.auNodos_temp);
    }

    /// <summary>
    /// Always pushes the mask to the controller and sets flag 8, even when the mask equals the
    /// current one; the two-word overload below skips unchanged masks instead.
    /// </summary>
    public void SetNodosVisibles(uint[] auNodosParam)
    {
      this.m_auNodosActual[0] = auNodosParam[0];
      this.m_auNodosActual[1] = auNodosParam[1];
      if (this.m_pControladorAnimacion3d != null)
        this.m_pControladorAnimacion3d.SetNodosVisibles(this.m_auNodosActual[0], this.m_auNodosActual[1]);
      this.m_FlagsModifCtrlAnim3d.Set(8U);
    }

    /// <summary>
    /// Returns early when both words already match, leaving the flag and the controller untouched.
    /// For example, applying 5,0 when the current mask is 5,0 does nothing.
    /// </summary>
    public void SetNodosVisibles(uint aNode0, uint aNode1)
    {
      if ((int) aNode0 == (int) this.m_auNodosActual[0] && (int) aNode1 == (int) this.m_auNodosActual[1])
        return;
      this.m_auNodosActual[0] = aNode0;
      this.m_auNodosActual[1] = aNode1;
      if (this.m_pControladorAnimacion3d != null)
        this.m_pControladorAnimacion3d.SetNodosVisibles(aNode0, aNode1);
      this.m_FlagsModifCtrlAnim3d.Set(8U);
    }

    /// <summary>
    /// Applies the forced-off set to the current visibility; nodes outside that set keep their
    /// state.
    /// </summary>
    public void SetNodosVisiblesApagaObligatoriamente()
    {
      this.SetNodosVisiblesApaga(this.m_auNodosApagaObligatoriamente);
    }

    /// <summary>
    /// Adds node IdNodo to the forced-off set. Ids below 32 set bit IdNodo of word 0; others set
    /// bit IdNodo-32 of word 1, so id 35 sets bit 3 (mask 8) of word 1.
    /// </summary>
    public void SetNodosVisiblesApagaObligatoriamente_Apaga(int IdNodo)
    {
      if (IdNodo < 32)
      {
        uint uMascara = 1U << IdNodo;
        this.m_auNodosApagaObligatoriamente[0] |= uMascara;
      }
      else
      {
        uint uMascara = (uint) (1 << IdNodo - 32);
        this.m_auNodosApagaObligatoriamente[1] |= uMascara;
      }
    }

    /// <summary>
    /// Removes node IdNodo from the forced-off set, using the same split into words: id 3 clears
    /// mask 8 in word 0.
    /// </summary>
    public void SetNodosVisiblesApagaObligatoriamente_NoApaga(int IdNodo)
    {
      if (IdNodo < 32)
      {
        uint uMascara = 1U << IdNodo;
        this.m_auNodosApagaObligatoriamente[0] &= ~uMascara;
      }
      else
      {
        uint uMascara = (uint) (1 << IdNodo - 32);
        this.m_auNodosApagaObligatoriamente[1] &= ~uMascara;
      }
    }

    /// <summary>
    /// Adds the forced-on set to the current visibility without turning any node off.
    /// </summary>
    public void SetNodosVisiblesEnciendeObligatoriamente()
    {
      this.SetNodosVisiblesEnciende(this.m_auNodosEnciendeObligatoriamente);
    }

    /// <summary>
    /// Adds node IdNodo to the forced-on set, with the same word and bit split as the forced-off
    /// helpers.
    /// </summary>
    public void SetNodosVisiblesEnciendeObligatoriamente_Enciende(int IdNodo)
    {
      if (IdNodo < 32)
      {
        uint uMascara = 1U << IdNodo;
        this.m_auNodosEnciendeObligatoriamente[0] |= uMascara;
      }
      else
      {
        uint uMascara = (uint) (1 << IdNodo - 32);
        this.m_auNodosEnciendeObligatoriamente[1] |= uMascara;
      }
    }

    /// <summary>
    /// Removes node IdNodo from the forced-on set; other bits are left as they are.
    /// </summary>
    public void SetNodosVisiblesEnciendeObligatoriamente_NoEnciende(int IdNodo)
    {
      if (IdNodo < 32)
      {
        uint uMascara = 1U << IdNodo;
        this.m_auNodosEnciendeObligatoriamente[0] &= ~uMascara;
      }
      else
      {
        uint uMascara = (uint) (1 << IdNodo - 32);
        this.m_auNodosEnciendeObligatoriamente[1] &= ~uMascara;
      }
    }

    /// <summary>
    /// Copies the first four points of the argument, which must hold at least four, and sets flag
    /// 256 so ClonaDatosAOtroControlador passes them on.
    /// </summary>
    public void PonVentanaEnMundo(TVector3[] _avVentanaMundo)
    {
      for (int index = 0; index < 4; ++index)
        this.m_avVentanaMundo[index] = _avVentanaMundo[index];
      this.m_FlagsModifCtrlAnim3d.Set(256U);
    }

    /// <summary>
    /// Clears only flag 256; the stored points remain and are still written by Serialise.
    /// </summary>
    public void QuitaVentana()
    {
      this.m_FlagsModifCtrlAnim3d.Clear(256U);
    }

    /// <summary>
    /// Stores the post position and radius and sets flag 512.
    /// </summary>
    public void PonPosteEnMundo(TVector3 _vPosteMundo, uint _uRadioPoste)
    {
      this.m_vPosteMundo = _vPosteMundo;
      this.m_uRadioPoste = _uRadioPoste;
      this.m_FlagsModifCtrlAnim3d.Set(512U);
    }

    /// <summary>
    /// Clears only flag 512; the position and radius are kept.
    /// </summary>
    public void QuitaPoste()
    {
      this.m_FlagsModifCtrlAnim3d.Clear(512U);
    }

    /// <summary>
    /// Uses uGeometriaParam unless it is 0xFFFFFFFF, which casts to -1, in which case it uses the
    /// default. It then skips the change when that index is already current or is itself -1. For
    /// example, default 2 with parameter 0xFFFFFFFF picks 2 and does nothing if the geometry is
    /// already 2, while parameter 5 switches to 5.
    /// </summary>
    public void ActualizaGeometriaDeseada(uint iGeometriaDefecto, uint uGeometriaParam)
    {
      int iGeometriaActual = (int) iGeometriaDefecto;
      if ((int) uGeometriaParam != -1)
        iGeometriaActual = (int) uGeometriaParam;
      if (this.m_iGeometriaActual == iGeometriaActual || iGeometriaActual == -1)
        return;
      this.SetGeometria((uint) iGeometriaActual);
    }

    /// <summary>
    /// When there are entries, rebuilds the table as an identity map of iNumMateriales slots, then
    /// writes iTexturaNew into slot iTexturaOld for each entry where neither value is -1. For
    /// example, 3 materials and one entry 1 to 4 give [0,4,2]. When there are no entries, clears an
    /// existing table and tells the controller to stop remapping. A non-zero entry count with zero
    /// materials changes nothing.
    /// </summary>
    public void ActualizaTraduccionMaterialesDeseados(
      int iNumMateriales,
      int _iNumTraduccionMateriales,
      TMultiTexturas[] _paTraduccionMateriales)
    {
      if (_iNumTraduccionMateriales != 0)
      {
        if (iNumMateriales == 0)
          return;
        this.m_iNumTraduccionMateriales = iNumMateriales;
        // Reuses the array when its length already matches, so repeated calls with the same count
        // don't allocate.
        if (this.m_paiTraduccionMateriales == null || this.m_paiTraduccionMateriales.Length != iNumMateriales)
          this.m_paiTraduccionMateriales = new uint[iNumMateriales];
        for (uint index = 0; index < iNumMateriales; ++index)
          this.m_paiTraduccionMateriales[(int) index] = index;
        for (int index = 0; index < _iNumTraduccionMateriales; ++index)
        {
          if (_paTraduccionMateriales[index].iTexturaOld != -1 && _paTraduccionMateriales[index].iTexturaNew != -1)
            this.m_paiTraduccionMateriales[_paTraduccionMateriales[index].iTexturaOld] = (uint) _paTraduccionMateriales[index].iTexturaNew;
        }
        this.m_pControladorAnimacion3d.SetTraduccionMateriales(this.m_paiTraduccionMateriales);
      }
      else
      {
        if (this.m_paiTraduccionMateriales == null)
          return;
        this.m_paiTraduccionMateriales = null;
        this.m_iNumTraduccionMateriales = 0;
        this.m_pControladorAnimacion3d.SetTraduccionMateriales(null);
      }
    }

    /// <summary>
    /// When no geometry is set (-1), this returns uint.MaxValue.
    /// </summary>
    public uint GetGeometriaActual() => (uint) this.m_iGeometriaActual;

    public CFiltroInfoRotacional GetFiltro()
    {
      return this.m_pFiltroAnimador != null ? this.m_pFiltroAnimador.GetFiltro() : null;
    }

    /// <summary>
    /// Prefers the representative controller while its playback is active, but returns null
    /// whenever there is no main controller, even if playback is active.
    /// </summary>
    public TFrame3d GetFrameData()
    {
      TFrame3d tframe3d = null;
      if (this.m_pControladorAnimacion3d != null)
        tframe3d = !this.m_SecRep.bActiva ? this.m_pControladorAnimacion3d.GetFrameData() : this.m_SecRep.pController.GetFrameData();
      return tframe3d;
    }

    public uint GetSentido() => this.m_pControladorAnimacion3d == null ? 0U : this.m_pControladorAnimacion3d.GetSentido();

    public string GetSeqName()
    {
      return this.m_pControladorAnimacion3d != null ? this.m_pControladorAnimacion3d.GetSeqName() : null;
    }

    /// <summary>
    /// Returns uint.MaxValue when there is no controller; miSav reads that value as no sequence to
    /// restore.
    /// </summary>
    public uint GetSeqIdx() => this.m_pControladorAnimacion3d == null ? uint.MaxValue : this.m_pControladorAnimacion3d.GetSeqIdx();

    public uint GetFotogramas() => this.m_pControladorAnimacion3d == null ? 0U : this.m_pControladorAnimacion3d.GetFotogramas();

    public float GetFotogramaActual() => this.m_pControladorAnimacion3d == null ? 0.0f : this.m_pControladorAnimacion3d.GetFotogramaActual();

    public float GetFotogramaActualNormalizado()
    {
      return this.m_pControladorAnimacion3d == null ? 0.0f : this.m_pControladorAnimacion3d.GetFotogramaActualNormalizado();
    }

    public bool SecuenciaIsAtEnd()
    {
      return this.m_pControladorAnimacion3d != null && this.m_pControladorAnimacion3d.SecuenciaIsAtEnd();
    }

    public bool SecuenciaIsAtBegin()
    {
      return this.m_pControladorAnimacion3d != null && this.m_pControladorAnimacion3d.SecuenciaIsAtBegin();
    }

    public bool HayTransicionEnCurso()
    {
      return this.m_pControladorAnimacion3d != null && this.m_pControladorAnimacion3d.HayTransicionEnCurso();
    }

    public bool CalculaInfoRotAsincrona(CInfoRotacional_Objetos3d pInfoRot)
    {
      return this.m_pControladorAnimacion3d != null && this.m_pControladorAnimacion3d.CalculaInfoRotAsincrona(pInfoRot);
    }

    /// <summary>
    /// Only stores the flag; Serialise saves it, and SetGeometria and miSav assign it again.
    /// </summary>
    public void SetSombraActiva(bool bSombraActiva) => this.m_bSombraActiva = bSombraActiva;

    public void SetAOscuras(bool bAOscuras) => this.m_bAOscuras = bAOscuras;

    public void EnganchaModeloObjeto3D(CModelo_Objetos3d pModelo3D)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.EnganchaModeloObjeto3D(pModelo3D);
    }

    public void DesenganchaModeloObjeto3D()
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.DesenganchaModeloObjeto3D();
    }

    public bool EnganchadoModeloObjeto3D()
    {
      bool enganchado = false;
      if (this.m_pFiltroAnimador != null)
        enganchado = this.m_pFiltroAnimador.EnganchadoModeloObjeto3D();
      return enganchado;
    }

    /// <summary>
    /// Starts playback of a sequence's representative frame range on a second controller, and sets
    /// that controller's node mask to what the sequence would show at the first frame of the range.
    /// </summary>
    public void Anim_ActivaFramesRepresentativos(
      CDatosAnimacion3d _pDatosAnimacion3d,
      TSecuencia _pSeq,
      TSecuencia _pSeqAct,
      uint[] auNodosDefecto,
      uint uNumSecEnAbi)
    {
      if (_pDatosAnimacion3d == null || _pSeq == null)
        return;
      uint puFotogramaInicial = 0;
      uint puFotogramaFinal = 0;
      if (!_pSeq.GetRangoFramesRepresentativos(ref puFotogramaInicial, ref puFotogramaFinal))
        return;
      bool bActivar = true;
      // When the sequence is the one already playing, playback starts only if the main controller
      // has not yet reached the first representative frame: a range starting at 10 starts from
      // frame 7 but not from frame 12. Any other sequence always starts.
      if (_pSeq == _pSeqAct)
        bActivar = (double) this.m_pControladorAnimacion3d.GetFotogramaActual() < puFotogramaInicial;
      if (!bActivar)
        return;
      // The second controller is created once and reused on later calls; the Init call below loads
      // the given animation data into it.
      if (this.m_SecRep.pController == null)
        this.m_SecRep.pController = new CControladorAnimacion3d();
      if (this.m_SecRep.pController == null)
        return;
      this.m_SecRep.iSecActual = (int) uNumSecEnAbi;
      this.m_SecRep.fFrameActual = puFotogramaInicial;
      this.m_SecRep.pController.Init(_pDatosAnimacion3d);
      if (!this.m_SecRep.pController.IsOk())
        return;
      this.m_SecRep.pController.SetSecuencia((uint) this.m_SecRep.iSecActual, this.m_SecRep.fFrameActual);
      this.m_SecRep.bActiva = true;
      // Number of Run calls that advance before playback ends; a range from 10 to 25 gives 15.
      this.m_SecRep.uDuracion = puFotogramaFinal - puFotogramaInicial;
      // Uses the same geometry as the main controller.
      this.m_SecRep.pController.SetGeometriaModelo(this.m_iGeometriaActual);
      uint nodosVisible0 = auNodosDefecto[0];
      uint nodosVisible1 = auNodosDefecto[1];
      uint numNodosPorTick = (uint) _pSeq.iNumNodosPorTick;
      // Starting from auNodosDefecto, replays the sequence's per-tick node events for every frame
      // before the first representative one; events at later frames are ignored. Within each
      // matching event the on-bits are applied before the off-bits, so a node named in both ends
      // up off. For example, a default word 0 of 0b0001 and an event at frame 2 that turns on
      // 0b0100 and off 0b0001 give 0b0100 when the range starts at 5.
      for (int index1 = 0; index1 < (int) puFotogramaInicial; ++index1)
      {
        for (uint index2 = 0; index2 < numNodosPorTick; ++index2)
        {
          if (_pSeq.aNodosPorTick[(int) index2].iFrame == index1)
          {
            nodosVisible0 |= _pSeq.aNodosPorTick[(int) index2].auNodosEnciende[0];
            nodosVisible1 |= _pSeq.aNodosPorTick[(int) index2].auNodosEnciende[1];
            nodosVisible0 &= ~_pSeq.aNodosPorTick[(int) index2].auNodosApaga[0];
            nodosVisible1 &= ~_pSeq.aNodosPorTick[(int) index2].auNodosApaga[1];
          }
        }
      }
      // Kept so that miSav can apply this mask to the rebuilt controller on load.
      this.m_SecRep.uNodosVisibles[0] = nodosVisible0;
      this.m_SecRep.uNodosVisibles[1] = nodosVisible1;
      this.m_SecRep.pController.SetNodosVisibles(nodosVisible0, nodosVisible1);
    }

    public void ActualizaMaterialesCadenas(CInfoAnim pInfoAnim)
    {
      if (this.m_pFiltroAnimador == null)
        return;
      this.m_pFiltroAnimador.SetMatCadenaL(pInfoAnim.GetMatCadenaIz());
      this.m_pFiltroAnimador.SetMatCadenaR(pInfoAnim.GetMatCadenaDer());
    }

    /// <summary>
    /// Saves or loads through one set of calls: each field passes through _pRW and the result is
    /// assigned back. The order of calls here and in miSav is therefore the stream layout, and any
    /// change to that order changes how existing save data is read.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
      int result = 0;
      // Reading starts from the BorraVars defaults, so any field the stream skips keeps those
      // values.
      if (_pRW.IsReading())
        this.BorraVars();
      this.m_bOk = _pRW.savType(this.m_bOk);
      // An object that is not ready stores only the flag; every other field is transferred only
      // when m_bOk is true.
      if (this.m_bOk)
      {
        // These two flags are transferred only when the header check passes; otherwise a read
        // keeps the BorraVars values, shadow active true and with-shadow false.
        if (_pRW.m_header.IsVersionOrLaater(1195461938U))
        {
          bool bSombraActiva = _pRW.savType(this.m_bSombraActiva);
          bool bConSombra = _pRW.savType(this.m_bConSombra);
          this.m_bSombraActiva = bSombraActiva;
          this.m_bConSombra = bConSombra;
        }
        this.m_FlagsModifCtrlAnim3d.Serialise(_pRW);
        this.m_bAOscuras = _pRW.savType(this.m_bAOscuras);
        this.m_fFactorElongSombra = _pRW.savType(this.m_fFactorElongSombra);
        // The file name must be loaded before miSav runs, because miSav rebuilds the controller
        // from it.
        this.m_sFiGraf = _pRW.savStandardSerialise(this.m_sFiGraf);
        this.m_iGeometriaActual = _pRW.savType(this.m_iGeometriaActual);
        this.m_uAlturaAgua = _pRW.savType(this.m_uAlturaAgua);
        this.m_fFactorCorpulencia = _pRW.savType(this.m_fFactorCorpulencia);
        this.m_avVentanaMundo = _pRW.savStandardSerialise(this.m_avVentanaMundo);
        this.m_vPosteMundo = _pRW.savType(this.m_vPosteMundo);
        this.m_auNodosApagaObligatoriamente[0] = _pRW.savType(this.m_auNodosApagaObligatoriamente[0]);
        this.m_auNodosApagaObligatoriamente[1] = _pRW.savType(this.m_auNodosApagaObligatoriamente[1]);
        this.m_auNodosEnciendeObligatoriamente[0] = _pRW.savType(this.m_auNodosEnciendeObligatoriamente[0]);
        this.m_auNodosEnciendeObligatoriamente[1] = _pRW.savType(this.m_auNodosEnciendeObligatoriamente[1]);
        this.m_auNodosActual[0] = _pRW.savType(this.m_auNodosActual[0]);
        this.m_auNodosActual[1] = _pRW.savType(this.m_auNodosActual[1]);
        this.m_uRadioPoste = _pRW.savType(this.m_uRadioPoste);
        this.m_iNumTraduccionMateriales = _pRW.savType(this.m_iNumTraduccionMateriales);
        this.m_paiTraduccionMateriales = _pRW.savStandardSerialise(this.m_paiTraduccionMateriales);
        this.m_sFiGraf = _pRW.savStandardSerialise(this.m_sFiGraf);
        // The representative playback state is transferred before miSav, which rebuilds its
        // controller when the state says it was active.
        this.m_SecRep.Serialise(_pRW);
        this.miSav(_pRW);
      }
      return result;
    }

    /// <summary>
    /// Handles the state held in the controller and filter rather than in fields. On read it
    /// rebuilds the controller from m_sFiGraf, restores the sequence, frame and direction, and then
    /// replays the cached geometry, node mask, remap table and representative playback onto it.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
      if (_pRW.IsReading())
        this.m_pControladorAnimacion3d = Globals.g_pMundo.GetGestorDatosAnimacion().CreaControladorAnimacion3d(this.m_sFiGraf);
      this.m_pFiltroAnimador = CFiltroAnimador.sav_registro(_pRW, this.m_pFiltroAnimador);
      // On write these take the controller's current values; on read they come from the stream and
      // are used just below.
      uint seqIdx = _pRW.savType(this.GetSeqIdx());
      float fotogramaActual = _pRW.savType(this.GetFotogramaActual());
      uint uSentido = _pRW.savType(this.GetSentido());
      _pRW.savType(this.m_pControladorAnimacion3d.GetDisplayObject(false) != null);
      // A saved index of uint.MaxValue, which GetSeqIdx returns when there is no controller, skips
      // the restore.
      if (_pRW.IsReading() && (int) seqIdx != -1)
        this.SetSecuencia(seqIdx, fotogramaActual, uSentido);
      if (_pRW.IsReading())
      {
        // Geometry is reapplied only when flag 1 shows SetGeometria ran, so a model that never had
        // one set keeps the controller's own geometry.
        if (this.m_FlagsModifCtrlAnim3d.IsSet(1U))
          this.m_pControladorAnimacion3d.SetGeometriaModelo(this.m_iGeometriaActual);
        this.SetSombraActiva(this.m_bSombraActiva);
        this.m_pControladorAnimacion3d.SetNodosVisibles(this.m_auNodosActual[0], this.m_auNodosActual[1]);
        if (this.m_paiTraduccionMateriales != null)
          this.m_pControladorAnimacion3d.SetTraduccionMateriales(this.m_paiTraduccionMateriales);
        if (this.m_SecRep.bActiva)
        {
          // The representative controller is rebuilt from the graphics file name, not from the
          // animation data Anim_ActivaFramesRepresentativos used, and is then placed at the saved
          // sequence, frame and node mask.
          this.m_SecRep.pController = Globals.g_pMundo.GetGestorDatosAnimacion().CreaControladorAnimacion3d(this.m_sFiGraf);
          this.m_SecRep.pController.SetSecuencia((uint) this.m_SecRep.iSecActual, this.m_SecRep.fFrameActual);
          this.m_SecRep.pController.SetNodosVisibles(this.m_SecRep.uNodosVisibles[0], this.m_SecRep.uNodosVisibles[1]);
        }
      }
      // Runs on both read and write whenever a remap table exists, pushing it to the live
      // controller.
      if (this.m_paiTraduccionMateriales != null)
        this.m_pControladorAnimacion3d.SetTraduccionMateriales(this.m_paiTraduccionMateriales);
      return 0;
    }

    /// <summary>
    /// Resets every cached setting to its default without ending anything: geometry -1, corpulence
    /// factor 1, shadow active true, no filter, no controller, and zeroed masks and vectors.
    /// Callers that may hold a live controller run End first, as Init does.
    /// </summary>
    private void BorraVars()
    {
      this.m_sFiGraf = "";
      this.m_pControladorAnimacion3d = null;
      this.m_auNodosApagaObligatoriamente[0] = 0U;
      this.m_auNodosApagaObligatoriamente[1] = 0U;
      this.m_auNodosEnciendeObligatoriamente[0] = 0U;
      this.m_auNodosEnciendeObligatoriamente[1] = 0U;
      this.m_paiTraduccionMateriales = null;
      this.m_iNumTraduccionMateriales = 0;
      this.m_iGeometriaActual = -1;
      this.m_uAlturaAgua = 0U;
      this.m_fFactorCorpulencia = 1f;
      this.m_auNodosActual[0] = 0U;
      this.m_auNodosActual[1] = 0U;
      this.m_fFactorElongSombra = 0.0f;
      for (int index = 0; index < 4; ++index)
        this.m_avVentanaMundo[index] = TVector3.Zero;
      this.m_vPosteMundo = TVector3.Zero;
      this.m_uRadioPoste = 0U;
      this.m_pFiltroAnimador = null;
      this.m_bConSombra = false;
      this.m_bSombraActiva = true;
      this.m_bAOscuras = false;
      this.m_SecRep.bActiva = false;
      this.m_SecRep.pController = null;
      this.m_SecRep.uDuracion = 0U;
      this.m_SecRep.iSecActual = 0;
      this.m_SecRep.fFrameActual = 0.0f;
    }

    /// <summary>
    /// Ends and drops the main controller, drops the filter and remap table, and replaces the
    /// representative-playback record with a fresh one; node masks and the other cached values stay
    /// until BorraVars runs.
    /// </summary>
    private void LiberaVars()
    {
      if (this.m_pControladorAnimacion3d != null)
      {
        this.m_pControladorAnimacion3d.End();
        this.m_pControladorAnimacion3d = null;
      }
      this.m_paiTraduccionMateriales = null;
      this.m_pFiltroAnimador = null;
      this.m_sFiGraf = "";
      this.m_SecRep = new TSecuenciaRepresentativa();
    }

    public CControladorAnimacion3d GetControladorAnimacion3d()
    {
      return this.m_pControladorAnimacion3d;
    }

    /// <summary>
    /// Bit values for m_FlagsModifCtrlAnim3d. The methods above pass them as raw numbers, so a
    /// changed value here must also be changed in those literals.
    /// </summary>
    public enum TFlagsModificadoresControladorAnimacion3d
    {
      FM_C3D_GEOMETRIA = 1,
      FM_C3D_ALTURAAGUA = 2,
      FM_C3D_FACTORCORPULENCIA = 4,
      FM_C3D_NODOSVISIBLES = 8,
      FM_C3D_VENTANAENMUNDO = 256, // 0x00000100
      FM_C3D_POSTEENMUNDO = 512, // 0x00000200
    }
}
