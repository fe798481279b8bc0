/*
 * Keeps a separate placed copy of a CBicho, with its own position, base and relative angle, flag
 * bits, one animator (3D CAnimador or 2D CAnm2D), an optional collision volume and a selection
 * zone. Init builds the animator and volume from config keys and links the dummy to its bicho. The
 * Reposiciona* methods move it to a window, a door or a given position, and the window and
 * position cases also rebuild its selection zone. Each frame Run and BeforeDraw pass the summed
 * angle and the current position to whichever animator exists. Serialise writes or restores the
 * same state in one fixed field order.
 */
using System.Globalization;

public class CDummy
{
    /// <summary>
    /// Bit values kept in m_Flags.
    /// </summary>
    public static class TFlags
    {
        public const uint FL_DUMMY_ACTIVO = 1u;

        public const uint FL_DUMMY_INSERTADO_MUNDO = 2u;

        public const uint FL_DUMMY_PINTABLE = 4u;

        public const uint FL_DUMMY_VISIBLE = 8u;

        public const uint FL_DUMMY_ILUMINADO = 16u;

        public const uint FL_DUMMY_SELECCIONABLE = 32u;

        public const uint FL_DUMMY_ASOMADO_CON_BIAS = 64u;
    }

    /// <summary>
    /// Records which concrete type m_pZonaSeleccion holds, so repositioning can reuse a zone of the
    /// right kind. Serialise stores it as a byte.
    /// </summary>
    private enum TZonaSeleccion
    {
        ZONASELECCIONACTIVA_NULL,

        ZONASELECCIONACTIVA_MAMPARA,

        ZONASELECCIONACTIVA_CILINDRO
    }

    private CBicho m_pBichoCorrespondiente;

    /// <summary>
    /// Sector plus position. GetPos, GetSector and the cached m_scenario are all read from it.
    /// </summary>
    private TDescriptorPosicion m_DescPos = new TDescriptorPosicion();

    private CZonaSeleccion m_pZonaSeleccion;

    public CAnimador m_pAnimador;

    private CAnm2D m_pAnimador2d;

    private CVolColision m_pVolColision;

    /// <summary>
    /// Offset added to m_AnguloBase to get the angle actually drawn. Every Reposiciona* method
    /// resets it to zero.
    /// </summary>
    private TAngulo m_AnguloRel;

    private TAngulo m_AnguloBase;

    private TZonaSeleccion m_nZonaSeleccionActiva;

    private CFlags m_Flags = new CFlags();

    /// <summary>
    /// In this class it is only cleared, serialised and handed out through GetFlagsVisibilidad.
    /// </summary>
    private CBitArray m_FlagsVisibilidad = new CBitArray();

    /// <summary>
    /// Cached scenario index of m_DescPos.pSector, or -1 with no sector. It is refreshed only by
    /// UpdateScenario, so it goes stale if the sector changes without that call.
    /// </summary>
    private int m_scenario = -1;

    private bool m_bOk;

    /// <summary>
    /// Reused on every lighting query instead of being allocated per frame. It is reset before each
    /// query.
    /// </summary>
    private TStatusIluminacion m_StatusIlu = new TStatusIluminacion();

    /// <summary>
    /// Window saved by AddWindowMask while no prefab exists yet. InstantiatePrefabForDummy applies
    /// it once the prefab is created.
    /// </summary>
    private TInfoVentana m_windowToMask = null;

    /// <summary>
    /// m_bOk starts false, so the End call at the top of the first Init does nothing.
    /// </summary>
    public CDummy()
    {
        m_bOk = false;
        m_Flags.ClearAll();
    }

    /// <summary>
    /// Returns 0 on success and 1 on failure, and IsOk mirrors the outcome. A null bicho, an
    /// animator that fails, or a VOLCOLISION key whose volume fails all count as failure. A missing
    /// VOLCOLISION key does not.
    /// </summary>
    public int Init(CBicho _pBicho, CMsb pMsb)
    {
        // End drops any previous animator and volume, then BorraVars resets position, angles and
        // flags, so calling Init again starts from a blank dummy.
        End();
        BorraVars();
        int result = 0;
        m_bOk = true;
        m_pBichoCorrespondiente = _pBicho;
        // Every later step checks result, so with a null bicho nothing that calls GetBicho runs.
        result = ((m_pBichoCorrespondiente != null) ? 0 : 1);
        if (result == 0)
        {
            m_DescPos = GetBicho().GetDescPos_INSTANCE();
            m_AnguloBase = GetBicho().GetAngulo();
            UpdateScenario();
        }
        // pMsb must be non-null, since it is searched even when the bicho is missing. Without an
        // ANIMADOR key, result stays unchanged and no animator exists.
        CMsb cMsb = pMsb.FindKey("ANIMADOR");
        if (result == 0 && cMsb != null)
        {
            result = Init_Animador(cMsb);
        }
        // The dummy always starts non-paintable, whatever the outcome. A Reposiciona* or
        // SetVisible call is needed to show it.
        SetInvisible();
        if (result == 0)
        {
            CMsb msbVolColision = pMsb.FindKey("VOLCOLISION");
            // Starts as failure, but it only matters when the key exists. With no key the
            // condition below is false and result stays 0.
            int resultVolColision = 1;
            if (msbVolColision != null)
            {
                resultVolColision = Init_VolColision(msbVolColision);
            }
            if (msbVolColision != null && resultVolColision != 0)
            {
                result = 1;
            }
        }
        m_bOk = ((result == 0) ? true : false);
        if (!IsOk())
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Only drops the animator, volume and zone references. Flags, position and angles survive
    /// until the next BorraVars.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Per-frame update: first the night lighting check, then the animation advance with base +
    /// relative angle. If both animators were set, only the 3D one would run.
    /// </summary>
    public void Run()
    {
        ComprobacionesRespectoAFocos();
        TAngulo Ang = default(TAngulo);
        Ang.SetSuma(m_AnguloBase, m_AnguloRel);
        if (m_pAnimador != null)
        {
            // The fixed false is passed as the bSoyTuPadreDeAvance argument.
            m_pAnimador.Run(GetSector(), Ang, GetPos(), bSoyTuPadreDeAvance: false);
        }
        else if (m_pAnimador2d != null)
        {
            m_pAnimador2d.Run(0f);
        }
    }

    /// <summary>
    /// Returns false when neither animator exists. Otherwise it returns whatever the active
    /// animator reports.
    /// </summary>
    public bool RunSilueta()
    {
        bool result = false;
        if (m_pAnimador != null)
        {
            result = m_pAnimador.RunSilueta();
        }
        else if (m_pAnimador2d != null)
        {
            result = m_pAnimador2d.RunSilueta();
        }
        return result;
    }

    public void BeforeDraw()
    {
        TAngulo Ang = default(TAngulo);
        Ang.SetSuma(m_AnguloBase, m_AnguloRel);
        if (m_pAnimador != null)
        {
            // The 3D path reads GetDescPos().pSector directly, so it needs a sector.
            m_pAnimador.BeforeDraw(Ang, GetDescPos(), (uint)GetDescPos().pSector.GetIndiceEscenario());
        }
        else if (m_pAnimador2d != null)
        {
            m_pAnimador2d.BeforeDraw(GetDescPos().Posicion, Ang);
        }
    }

    /// <summary>
    /// After a load, a dummy that was paintable gets its prefab rebuilt. Serialise restores the
    /// flag but creates no visuals.
    /// </summary>
    public void PostCarga()
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.PostCarga();
            if (m_Flags.IsSet(TFlags.FL_DUMMY_PINTABLE))
            {
                InstantiatePrefabForDummy();
            }
        }
    }

    /// <summary>
    /// Same animator PostCarga call as PostCarga, but no prefab is created.
    /// </summary>
    public void PostInit()
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.PostCarga();
        }
    }

    /// <summary>
    /// Moves the dummy to the window's destination and angle, with a zero relative angle. It sets
    /// or removes the animator's clipping to the window frame and then decides visibility. If the
    /// scenario changed, it moves the 3D animator and sizes its cylinder from the frame. Finally it
    /// turns the selection zone into a mampara fitted to the frame.
    /// </summary>
    public void ReposicionaEnVentana(TInfoVentana pInfoVentana)
    {
        // The old sector is captured before it is overwritten, so the scenario change can be
        // detected below.
        TSector pSecOld = GetSector();
        m_DescPos.pSector = pInfoVentana.GetSectorDestino();
        m_DescPos.Posicion = pInfoVentana.GetPosDestino();
        m_AnguloBase = pInfoVentana.GetAnguloDestino();
        m_AnguloRel = TAngulo.c_ZeroAng;
        // This must follow the sector change, because the Transfer checks and calls below read
        // GetEscenario.
        UpdateScenario();
        if (m_pAnimador != null)
        {
            // FL_DUMMY_ASOMADO_CON_BIAS tracks whether clipping is on. The door and position moves
            // always clear it.
            if (pInfoVentana.HayMarcoVentana())
            {
                m_pAnimador.Anim_SetRecorte(pInfoVentana.GetpMarcoVentana()[0], pInfoVentana.GetpMarcoVentana()[1], pInfoVentana.GetAltoMarcoVentana());
                m_Flags.Set(TFlags.FL_DUMMY_ASOMADO_CON_BIAS);
            }
            else
            {
                m_pAnimador.Anim_QuitaRecorte();
                m_Flags.Clear(TFlags.FL_DUMMY_ASOMADO_CON_BIAS);
            }
        }
        Anim_FijarVisualDinamico_Ref(pInfoVentana.GetPosRefAsomado());
        // A window with no destination sector, or one whose dummies must not be drawn, leaves the
        // dummy hidden. The animators are still moved to the new scenario when a sector exists.
        if (GetSector() == null || pInfoVentana.EsDummysNoPintables())
        {
            SetInvisible();
            if (m_pAnimador2d != null && GetSector() != null)
            {
                m_pAnimador2d.SetPosicion(m_DescPos.Posicion, m_DescPos.pSector.GetIndiceEscenario());
            }
            else if (m_pAnimador != null && GetSector() != null && (pSecOld == null || pSecOld.GetIndiceEscenario() != GetEscenario()))
            {
                // Transfer happens only when there was no old sector or its scenario index differs
                // from the new one, so moving within one scenario keeps the animator where it is.
                m_pAnimador.Transfer(GetEscenario(), GetSector());
                // The radius is half the XY distance between the two frame points. For example,
                // (0,0) and (40,30) are 50 apart, giving a radius of 25.
                float volCilindricoRadio = GlobalMembers.DistVectorXY(pInfoVentana.GetpMarcoVentana()[0], pInfoVentana.GetpMarcoVentana()[1]) / 2f;
                // The height is a fixed 22, not taken from the window frame.
                float volCilindricoAltura = 22f;
                m_pAnimador.SetVolumenCilindrico(volCilindricoRadio, volCilindricoAltura);
            }
        }
        else if (m_DescPos.pSector != null)
        {
            SetVisible();
            if (m_pAnimador2d != null)
            {
                m_pAnimador2d.SetPosicion(m_DescPos.Posicion, m_DescPos.pSector.GetIndiceEscenario());
            }
            else if (m_pAnimador != null && (pSecOld == null || pSecOld.GetIndiceEscenario() != GetEscenario()))
            {
                m_pAnimador.Transfer(GetEscenario(), GetSector());
                float volCilindricoRadio2 = GlobalMembers.DistVectorXY(pInfoVentana.GetpMarcoVentana()[0], pInfoVentana.GetpMarcoVentana()[1]) / 2f;
                float volCilindricoAltura2 = 22f;
                m_pAnimador.SetVolumenCilindrico(volCilindricoRadio2, volCilindricoAltura2);
            }
        }
        Anim_FijarVisualDinamico_Ref(pInfoVentana.GetPosRefAsomado());
        // An existing zone is reused unless it is missing or of another kind. The cast below
        // relies on this having produced a CZonaSelMampara.
        if (GetZonaSeleccion() == null || m_nZonaSeleccionActiva != TZonaSeleccion.ZONASELECCIONACTIVA_MAMPARA)
        {
            SetZonaSeleccion(TZonaSeleccion.ZONASELECCIONACTIVA_MAMPARA);
        }
        ((CZonaSelMampara)GetZonaSeleccion()).Init(pInfoVentana.GetpMarcoVentana()[0], pInfoVentana.GetpMarcoVentana()[1], pInfoVentana.GetAltoMarcoVentana(), false);
    }

    /// <summary>
    /// Only updates sector, position, angles, the bias flag and m_scenario. Animators, visibility
    /// and the selection zone are left untouched.
    /// </summary>
    public void ReposicionaEnPuerta(TInfoPuerta pInfoPuerta)
    {
        TSector sector = GetSector();
        m_DescPos.pSector = pInfoPuerta.GetSectorDestino();
        m_DescPos.Posicion = pInfoPuerta.GetPosDestino();
        m_AnguloBase = pInfoPuerta.GetAnguloDestino();
        m_AnguloRel = TAngulo.c_ZeroAng;
        m_Flags.Clear(TFlags.FL_DUMMY_ASOMADO_CON_BIAS);
        UpdateScenario();
    }

    /// <summary>
    /// Copies the given descriptor and angle, moves animators across scenarios when needed, then
    /// always makes the dummy paintable and visible for the view. Its selection zone becomes a
    /// cylinder matching the collision volume.
    /// </summary>
    public void ReposicionaEnPosicion(TDescriptorPosicion pDescPos, TAngulo pangOri)
    {
        TSector pSectorOld = GetSector();
        m_DescPos.CopyFrom(pDescPos);
        m_AnguloBase = pangOri;
        m_AnguloRel = TAngulo.c_ZeroAng;
        UpdateScenario();
        // The collision volume must be a CVolColisionCilindro. A null volume fails at GetRadio,
        // and any other type fails at the cast.
        CVolColisionCilindro cVolColisionCilindro = (CVolColisionCilindro)GetVolColision();
        float volCilindricoRadio = cVolColisionCilindro.GetRadio();
        float volCilindricoAltura = cVolColisionCilindro.GetAltura();
        // Transfer to the new scenario when the new sector exists and there was no old sector or
        // their scenario indices differ.
        if (GetSector() != null)
        {
            // -1 stands for "no old scenario", although the pSectorOld == null test already covers
            // that case.
            int indiceEscenario = (pSectorOld != null) ? pSectorOld.GetIndiceEscenario() : (-1);
            int escenario = GetEscenario();
            if (pSectorOld == null || escenario != indiceEscenario)
            {
                if (m_pAnimador != null)
                {
                    m_pAnimador.Transfer(escenario, GetSector());
                    m_pAnimador.SetVolumenCilindrico(volCilindricoRadio, volCilindricoAltura);
                }
                else if (m_pAnimador2d != null)
                {
                    m_pAnimador2d.SetPosicion(m_DescPos.Posicion, m_DescPos.pSector.GetIndiceEscenario());
                }
            }
        }
        // Unlike the window move, this path shows the dummy without checking any flag.
        SetVisible();
        SetVisibleParaVista();
        Anim_FijarVisualDinamico_Ref(GetPos());
        // As in the window move, the zone is recreated only when missing or of another kind, so
        // the cast is valid. It is then sized, placed and tagged with the current scenario.
        if (GetZonaSeleccion() == null || m_nZonaSeleccionActiva != TZonaSeleccion.ZONASELECCIONACTIVA_CILINDRO)
        {
            SetZonaSeleccion(TZonaSeleccion.ZONASELECCIONACTIVA_CILINDRO);
        }
        CZonaSelCilindro zonaCilindro = (CZonaSelCilindro)GetZonaSeleccion();
        zonaCilindro.Init(volCilindricoRadio, volCilindricoAltura);
        zonaCilindro.SetPos(GetPos(), volCilindricoAltura);
        zonaCilindro.SetEscenario(GetEscenario());
        m_Flags.Clear(TFlags.FL_DUMMY_ASOMADO_CON_BIAS);
    }

    /// <summary>
    /// For a 3D animator the prefab is created first, so a model exists before it is marked
    /// paintable. The flag is set even when there is no animator.
    /// </summary>
    public void SetVisible()
    {
        if (m_pAnimador != null)
        {
            InstantiatePrefabForDummy();
            m_pAnimador.SetPintable(bPintable: true);
        }
        else if (m_pAnimador2d != null)
        {
            m_pAnimador2d.SetPintable(_bPintable: true);
        }
        m_Flags.Set(TFlags.FL_DUMMY_PINTABLE);
    }

    /// <summary>
    /// Only turns painting off. A prefab already created stays in place.
    /// </summary>
    public void SetInvisible()
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.SetPintable(bPintable: false);
        }
        else if (m_pAnimador2d != null)
        {
            m_pAnimador2d.SetPintable(_bPintable: false);
        }
        m_Flags.Clear(TFlags.FL_DUMMY_PINTABLE);
    }

    /// <summary>
    /// Reports FL_DUMMY_PINTABLE, the paintable state set by SetVisible and SetInvisible. That is
    /// separate from FL_DUMMY_VISIBLE, used by the *ParaVista methods.
    /// </summary>
    public bool GetVisible()
    {
        return m_Flags.IsSet(TFlags.FL_DUMMY_PINTABLE);
    }

    public void SetSeleccionable(bool bSel)
    {
        if (bSel)
        {
            m_Flags.Set(TFlags.FL_DUMMY_SELECCIONABLE);
        }
        else
        {
            m_Flags.Clear(TFlags.FL_DUMMY_SELECCIONABLE);
        }
    }

    public bool GetSeleccionable()
    {
        return m_Flags.IsSet(TFlags.FL_DUMMY_SELECCIONABLE);
    }

    /// <summary>
    /// Only changes the flag. Nothing here touches the animator.
    /// </summary>
    public void SetVisibleParaVista()
    {
        m_Flags.Set(TFlags.FL_DUMMY_VISIBLE);
    }

    public void SetInvisibleParaVista()
    {
        m_Flags.Clear(TFlags.FL_DUMMY_VISIBLE);
    }

    public bool GetVisibleParaVista()
    {
        return m_Flags.IsSet(TFlags.FL_DUMMY_VISIBLE);
    }

    public void QuitaFlagIluminado()
    {
        m_Flags.Clear(TFlags.FL_DUMMY_ILUMINADO);
    }

    public void PonFlagIluminado()
    {
        m_Flags.Set(TFlags.FL_DUMMY_ILUMINADO);
    }

    public bool EstaIluminado()
    {
        return m_Flags.IsSet(TFlags.FL_DUMMY_ILUMINADO);
    }

    public CBicho GetBicho()
    {
        return m_pBichoCorrespondiente;
    }

    public TVector3 GetPos()
    {
        return m_DescPos.Posicion;
    }

    /// <summary>
    /// Absolute facing, built the same way Run and BeforeDraw build theirs.
    /// </summary>
    public TAngulo GetAngulo()
    {
        TAngulo result = default(TAngulo);
        result.SetSuma(m_AnguloBase, m_AnguloRel);
        return result;
    }

    public TAngulo GetAnguloRel()
    {
        return m_AnguloRel;
    }

    public TAngulo GetAnguloBase()
    {
        return m_AnguloBase;
    }

    public TSector GetSector()
    {
        return m_DescPos.pSector;
    }

    /// <summary>
    /// Call this after any change to m_DescPos.pSector. GetEscenario returns this cached value, not
    /// the sector's live index.
    /// </summary>
    public void UpdateScenario()
    {
        m_scenario = ((m_DescPos.pSector != null) ? m_DescPos.pSector.GetIndiceEscenario() : (-1));
    }

    public int GetEscenario()
    {
        return m_scenario;
    }

    public TDescriptorPosicion GetDescPos()
    {
        return m_DescPos;
    }

    public CVista GetVista()
    {
        if (GetBicho() == null)
        {
            return null;
        }
        return GetBicho().GetVista();
    }

    public CVolColision GetVolColision()
    {
        return m_pVolColision;
    }

    public CBitArray GetFlagsVisibilidad()
    {
        return m_FlagsVisibilidad;
    }

    public bool EstaEnMundo()
    {
        return m_Flags.IsSet(TFlags.FL_DUMMY_INSERTADO_MUNDO);
    }

    public bool EstaActivo()
    {
        return m_Flags.IsSet(TFlags.FL_DUMMY_ACTIVO);
    }

    public CZonaSeleccion GetZonaSeleccion()
    {
        return m_pZonaSeleccion;
    }

    public string GetToolTip()
    {
        return m_pBichoCorrespondiente.GetToolTip(false);
    }

    public void SetAnguloRel(TAngulo Ang)
    {
        m_AnguloRel = Ang;
    }

    /// <summary>
    /// fFrame defaults to -1 and is forwarded unchanged, together with a fixed third argument of 1.
    /// </summary>
    public void Anim_SetSecLibre(uint nSeq, float fFrame = -1f)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_SetSecLibre(nSeq, fFrame, 1f);
        }
    }

    public void Anim_QuitaSecLibre()
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_QuitaSecLibre();
        }
    }

    public void Anim_FijarVisualDinamico_Ref(TVector3 vPos)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_FijarVisualDinamico_Ref(vPos);
        }
    }

    public void Anim_QuitaFijarVisualDinamico_Ref()
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_QuitaFijarVisualDinamico_Ref();
        }
    }

    public void Anim_SetAngulaCabezaHaciaPunto(bool bQuiere, TVector3 pvecTarget)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_SetAngulaCabezaHaciaPunto(bQuiere, pvecTarget);
        }
    }

    public void Anim_SetAngulaCabeza(bool bQuiere, TAngulo Ang)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_SetAngulaCabeza(bQuiere, Ang);
        }
    }

    /// <summary>
    /// Returns -1 when there is no 3D animator. The 2D animator is never asked.
    /// </summary>
    public int Anim_GetLongitudSecuencia(uint nSeq)
    {
        if (m_pAnimador == null)
        {
            return -1;
        }
        return m_pAnimador.GetLongitudSecuencia(nSeq);
    }

    public void Anim_SetQuiereSecHerido(bool bQuiere, uint nSeq)
    {
        if (m_pAnimador != null)
        {
            if (bQuiere)
            {
                m_pAnimador.Anim_SetSecHerido(nSeq);
            }
            else
            {
                m_pAnimador.Anim_QuitaSecHerido();
            }
        }
    }

    public void Anim_HombreEnLlamas(bool bQuiere)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_HombreEnLlamas(bQuiere);
        }
    }

    public void Anim_SetModoQuieto(TModoQuieto mq)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_SetModoQuieto(mq);
        }
    }

    public void Anim_SetModoAvance(TModoAvance ma)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_SetModoAvance(ma);
        }
    }

    public void Anim_SetModoGiro(TModoGiro mg, TAngulo GiroRealDeseado)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_SetModoGiro(mg, GiroRealDeseado);
        }
    }

    /// <summary>
    /// Same as the two-argument overload with a zero desired angle.
    /// </summary>
    public void Anim_SetModoGiro(TModoGiro mg)
    {
        Anim_SetModoGiro(mg, TAngulo.c_ZeroAng);
    }

    public void Anim_CargaFicheroAni(string pszFileAni)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_SetAni(pszFileAni);
        }
    }

    /// <summary>
    /// ASPECTO_INVALID removes any forced aspect. Any other value forces that aspect. Without a 3D
    /// animator nothing happens.
    /// </summary>
    public void Anim_SetAspecto(TipoAspecto Aspecto)
    {
        if (m_pAnimador != null)
        {
            if (Aspecto == TipoAspecto.ASPECTO_INVALID)
            {
                m_pAnimador.Anim_QuitaFuerzaAspecto();
            }
            else
            {
                m_pAnimador.Anim_FuerzaAspecto(Aspecto);
            }
        }
    }

    public void Anim_ApagaNodo(string pszNodo)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_ApagaNodo(pszNodo);
        }
    }

    public void Anim_EnciendeNodo(string pszNodo)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_EnciendeNodo(pszNodo);
        }
    }

    /// <summary>
    /// The silhouette methods go to the 3D animator if present, else to the 2D one, and do nothing
    /// with neither.
    /// </summary>
    public void Anim_SetUsaSilueta()
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.SetUsaSilueta();
        }
        else if (m_pAnimador2d != null)
        {
            m_pAnimador2d.SetUsaSilueta();
        }
    }

    public void Anim_DesactivaSilueta()
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_DesactivaSilueta();
        }
        else if (m_pAnimador2d != null)
        {
            m_pAnimador2d.Anim_DesactivaSilueta();
        }
    }

    public void Anim_ActivaSilueta(TipoSiluetaAnimador TipoSilueta)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_ActivaSilueta(TipoSilueta, false);
        }
        else if (m_pAnimador2d != null)
        {
            m_pAnimador2d.Anim_ActivaSilueta(TipoSilueta, false);
        }
    }

    public void Anim_SetColorSilueta(byte r, byte g, byte b)
    {
        if (m_pAnimador != null)
        {
            m_pAnimador.Anim_SetColorSilueta(r, g, b);
        }
        else if (m_pAnimador2d != null)
        {
            m_pAnimador2d.Anim_SetColorSilueta(r, g, b);
        }
    }

    /// <summary>
    /// The same sequence both writes and reads, so the field order below must not change.
    /// Everything after m_bOk is handled only when the dummy was OK. The method always returns 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        CBicho.SetDebugDummy();
        if (_pRW.IsReading())
        {
            // On read, all fields are cleared first, so a non-OK record leaves a blank dummy.
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_FlagsVisibilidad.Serialise(_pRW);
            m_DescPos.Serialise(_pRW);
            // m_scenario is not stored, so it is rebuilt from the just-restored descriptor.
            UpdateScenario();
            m_pBichoCorrespondiente = _pRW.savPtr(m_pBichoCorrespondiente);
            m_AnguloRel = _pRW.savType(m_AnguloRel);
            m_AnguloBase = _pRW.savType(m_AnguloBase);
            // The enum goes through a byte, so its values must stay within byte range.
            m_nZonaSeleccionActiva = (TZonaSeleccion)_pRW.savType((byte)m_nZonaSeleccionActiva);
            m_Flags.Serialise(_pRW);
            m_pZonaSeleccion = CZonaSeleccion.sav_registro(_pRW, m_pZonaSeleccion);
            // The animators and collision volume come after the selection zone, inside MiSav.
            MiSav(_pRW);
        }
        CBicho.ClearDebugDummy();
        return 0;
    }

    public void SetActivo(bool bActivo)
    {
        if (bActivo)
        {
            m_Flags.Set(TFlags.FL_DUMMY_ACTIVO);
        }
        else
        {
            m_Flags.Clear(TFlags.FL_DUMMY_ACTIVO);
        }
    }

    public void SetEstaEnMundo(bool bEsta)
    {
        if (bEsta)
        {
            m_Flags.Set(TFlags.FL_DUMMY_INSERTADO_MUNDO);
        }
        else
        {
            m_Flags.Clear(TFlags.FL_DUMMY_INSERTADO_MUNDO);
        }
    }

    private void PonVolColision(CVolColision pVol)
    {
        m_pVolColision = pVol;
    }

    /// <summary>
    /// The old zone is dropped and a new one is created from the registry by name. The NULL kind
    /// passes an empty name, and whatever the registry returns for it is stored.
    /// </summary>
    private void SetZonaSeleccion(TZonaSeleccion uZona)
    {
        m_pZonaSeleccion = null;
        m_nZonaSeleccionActiva = uZona;
        string typereg;
        switch (uZona)
        {
            case TZonaSeleccion.ZONASELECCIONACTIVA_CILINDRO:
                typereg = "Cilindro";
                break;
            case TZonaSeleccion.ZONASELECCIONACTIVA_MAMPARA:
                typereg = "Mampara";
                break;
            default:
                typereg = "";
                break;
        }
        m_pZonaSeleccion = RegistroZonaSeleccion.CreaZonaSeleccion(typereg);
    }

    private int Init_Animador(CMsb pMsbAnim)
    {
        int result = 0;
        if (pMsbAnim != null)
        {
            // The first child names the animator type and the second holds its configuration. Only
            // "Animador2d" picks CAnm2D, and every other name goes to the animator registry.
            string strTypereg = pMsbAnim.GetByIndex(0).GetStr();
            if (Base.strcmp(strTypereg, "Animador2d") == 0)
            {
                m_pAnimador2d = new CAnm2D();
                // Reads GetBicho(), so this must run after the bicho is set. Init only calls it
                // once the bicho is known to be non-null.
                result = m_pAnimador2d.Init(GetBicho().m_nEscenario, pMsbAnim.GetByIndex(1));
            }
            else
            {
                m_pAnimador = RegistroAnimadores.CreaAnimador(strTypereg);
                if (m_pAnimador != null)
                {
                    // On success, the bicho is handed to the animator via SetBichoSonidosLogicos.
                    if (m_pAnimador.Init(GetBicho().GetToken(), pMsbAnim.GetByIndex(1), GetBicho().m_nEscenario, bConSombra: true) != 0)
                    {
                        result = 1;
                    }
                    else
                    {
                        m_pAnimador.SetBichoSonidosLogicos(GetBicho());
                    }
                }
            }
        }
        else
        {
            result = 1;
        }
        // Failing to create either animator is a failure, even when no init call reported an
        // error.
        if (m_pAnimador == null && m_pAnimador2d == null)
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Builds a volume whose type is named by the first child and initialised from the second.
    /// Returns 0 and stores it only if every step succeeds. On failure the old m_pVolColision is
    /// left as it was.
    /// </summary>
    private int Init_VolColision(CMsb pMsb)
    {
        int result = 0;
        CVolColision cVolColision = null;
        string strTypereg = "";
        if (result == 0)
        {
            CMsb byIndex = pMsb.GetByIndex(0);
            // A missing type child is an error, so the "Desconocido" name never reaches the
            // registry.
            strTypereg = ((byIndex != null) ? byIndex.GetStr() : "Desconocido");
            if (byIndex == null)
            {
                result = 1;
            }
        }
        if (result == 0)
        {
            cVolColision = RegistroVolColision.CreaVolColision(strTypereg);
            result = ((cVolColision != null) ? 0 : 1);
        }
        if (result == 0 && result == 0)
        {
            CMsb byIndex2 = pMsb.GetByIndex(1);
            int resultInit = 1;
            if (byIndex2 != null)
            {
                // A missing configuration child and a failed Init both end in failure.
                resultInit = cVolColision.Init(byIndex2);
            }
            if (byIndex2 != null && resultInit != 0)
            {
                result = 1;
            }
            if (byIndex2 == null)
            {
                result = 1;
            }
        }
        if (result == 0)
        {
            PonVolColision(cVolColision);
        }
        else
        {
            cVolColision = null;
        }
        return result;
    }

    /// <summary>
    /// Saves and restores the two animators and the collision volume. It is called only from
    /// Serialise, after the selection zone.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        m_pAnimador = CAnimador.sav_registro(_pRW, m_pAnimador);
        _pRW.savSerialiseInstance(ref m_pAnimador2d);
        m_pVolColision = CVolColision.sav_registro(_pRW, m_pVolColision);
        return 0;
    }

    /// <summary>
    /// Full reset, used before Init and before a serialised read: references, position, angles and
    /// both flag sets.
    /// </summary>
    private void BorraVars()
    {
        m_pBichoCorrespondiente = null;
        m_pZonaSeleccion = null;
        m_pAnimador = null;
        m_pAnimador2d = null;
        m_pVolColision = null;
        m_DescPos.DP_NULL();
        m_AnguloRel.SetZero();
        m_AnguloBase.SetZero();
        m_FlagsVisibilidad.ClearAll();
        m_Flags.ClearAll();
    }

    /// <summary>
    /// Unlike BorraVars, this keeps the bicho link, position, angles and flags.
    /// </summary>
    private void LiberaVars()
    {
        m_pZonaSeleccion = null;
        m_pAnimador = null;
        m_pAnimador2d = null;
        m_pVolColision = null;
    }

    /// <summary>
    /// Only runs in night missions. Otherwise FL_DUMMY_ILUMINADO keeps whatever value it had.
    /// </summary>
    private void ComprobacionesRespectoAFocos()
    {
        if (!Globals.g_pMundo.EsMisionNocturna())
        {
            return;
        }
        // Cleared first, so a focus from an earlier frame is not reused if the query leaves it
        // unset.
        m_StatusIlu.bIluminado = false;
        m_StatusIlu.pFoco = null;
        Globals.g_pMundo.GetStatusIluminacion(GetPos(), GetEscenario(), m_StatusIlu);
        if (m_StatusIlu.bIluminado)
        {
            PonFlagIluminado();
            if (m_StatusIlu.pFoco != null)
            {
                // Runs on every lit frame while a focus is reported.
                m_StatusIlu.pFoco.InsertaDummyEnListaIluminados(this);
            }
        }
        else
        {
            QuitaFlagIluminado();
        }
    }

    /// <summary>
    /// Builds one line per set flag, in bit order. For example, flags 1 and 8 give two lines.
    /// iMaxCaracteres plays no part in the result.
    /// </summary>
    private void FlagsGeneralesAString(ref string String, int iMaxCaracteres)
    {
        String = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}{4}{5}{6}", m_Flags.IsSet(TFlags.FL_DUMMY_ACTIVO) ? "FL_DUMMY_ACTIVO\n" : "", m_Flags.IsSet(TFlags.FL_DUMMY_INSERTADO_MUNDO) ? "FL_DUMMY_INSERTANDO_MUNDO\n" : "", m_Flags.IsSet(TFlags.FL_DUMMY_PINTABLE) ? "FL_DUMMY_PINTABLE\n" : "", m_Flags.IsSet(TFlags.FL_DUMMY_VISIBLE) ? "FL_DUMMY_VISIBLE\n" : "", m_Flags.IsSet(TFlags.FL_DUMMY_ILUMINADO) ? "FL_DUMMY_ILUMINADO\n" : "", m_Flags.IsSet(TFlags.FL_DUMMY_SELECCIONABLE) ? "FL_DUMMY_SELECCIONABLE\n" : "", m_Flags.IsSet(TFlags.FL_DUMMY_ASOMADO_CON_BIAS) ? "FL_DUMMY_ASOMADO_CON_BIAS\n" : "");
    }

    /// <summary>
    /// Returns null for a 2D dummy or when the 3D animator has no animation controller.
    /// </summary>
    public AbiInstance GetAbiInstance()
    {
        if (m_pAnimador != null && m_pAnimador.GetCtrlAnim() != null)
        {
            CControladorAnimacion3d cControladorAnimacion3d = m_pAnimador.GetCtrlAnim().GetControladorAnimacion3d();
            if (cControladorAnimacion3d != null)
            {
                return cControladorAnimacion3d.m_abiPrefab;
            }
        }
        return null;
    }

    /// <summary>
    /// Needs a non-null m_pAnimador; its callers check this first. It does work only while the 3D
    /// controller has no instance, so repeated SetVisible calls set up the prefab once.
    /// </summary>
    private void InstantiatePrefabForDummy()
    {
        if (m_pAnimador.GetCtrlAnim() == null)
        {
            return;
        }
        CControladorAnimacion3d cControladorAnimacion3d = m_pAnimador.GetCtrlAnim().GetControladorAnimacion3d();
        if (cControladorAnimacion3d.GetAbiInstance() == null)
        {
            cControladorAnimacion3d.LateInit();
            AbiInstance abiPrefab = cControladorAnimacion3d.m_abiPrefab;
            if (abiPrefab != null)
            {
                GameToUnity.SetGameVisualDinamico(abiPrefab.gameObject, m_pAnimador.GetCtrlAnim().GetControladorAnimacion3d(), m_pAnimador.m_pVisualDinamico, (GetBicho() != null) ? GetBicho().GetToken() : null);
                // The dummy's prefab casts no shadows and always takes a 3D position.
                abiPrefab.SetDisableShadowCasting(true, false);
                abiPrefab.SetAlwaysPositionIn3D(true);
                // The depth layer move is skipped only when the level data asks for window dummies
                // on the default layer.
                if (!OriginalGame.GetLevelData().m_windowDummyOnDefaultLayer)
                {
                    ModelRender modelRender = abiPrefab.GetModelRender();
                    if (modelRender != null)
                    {
                        modelRender.SetMoveToDepthLayer(true);
                    }                    
                }

                // One fixed directory and bicho token pair gets a window mask with fixed sizes of
                // 20 and 25.
                if (Globals.g_pGlobalInfo.GetDirectorio() == "CZ" && GetBicho().GetToken() == "FRANCO_02")
                {
                    abiPrefab.AddWindowMask(this, 20f, 25f);
                }
                
                // Applies the window that AddWindowMask stored before the prefab existed.
                if (m_windowToMask != null)
                {
                    abiPrefab.AddWindowMask(this, m_windowToMask);
                }
            }
        }
    }

    /// <summary>
    /// Masks at once if the prefab exists. Otherwise the window is kept for
    /// InstantiatePrefabForDummy, and only the latest pending window is kept.
    /// </summary>
    public void AddWindowMask(TInfoVentana aWindow)
    {
        AbiInstance abiInstance = GetAbiInstance();
        if (abiInstance != null)
        {
            abiInstance.AddWindowMask(this, aWindow);
        }
        else
        {
            m_windowToMask = aWindow;
        }
    }
}
