/*
 * Wraps one animated 2D sprite placed in a scenario. It loads animation data by file name, creates
 * a dynamic visual in that scenario's visual world with three graphic slots, gives the visual a
 * cylinder or polygon volume, and steps through the frames of the current sequence. Each Init
 * overload chains init_ani, init_graph and a volume initialiser with short-circuit &&, then
 * setup_all either shows frame 0 of sequence 0 or releases the visual. Serialise reads or writes
 * the plain fields first, then MiSav rebuilds the visual from them through post_init when loading,
 * and also handles the optional silhouette helper.
 */
using UnityEngine;

public class CAnm2D : ISavRWSerialise
{
    // Miembros para funcionamiento.
    const int VISUALGRAFICO_ANM2D_BITMAP = 0;
    const int VISUALGRAFICO_ANM2D_SILUETA = 1;
    const int VISUALGRAFICO_ANM2D_EXPRESION = 2;
    const int VISUALGRAFICO_ANM2D_NUMERO = 3;

    /// <summary>
    /// True only after all three init steps succeed. End releases the visual only when this is set,
    /// and MiSav rebuilds on load only when it was saved as true.
    /// </summary>
    bool m_bOk = false;
    bool m_bPintable;
    int m_iVisualGraficoNoPintable = -1;
    /// <summary>
    /// When true, Update and BeforeDraw ignore the position and angle they receive. The visual then
    /// moves only through direct SetPosicion and SetAngulo calls.
    /// </summary>
    bool m_bCustomizedPos;


    int m_iScn;
    /// <summary>
    /// Holds the low four bits of the animation flags for the data-driven Init, and 0 for the
    /// cylinder and polygon overloads. It is stored here and handed back to init_graph by
    /// post_init.
    /// </summary>
    int m_iRenderFlags;
    float m_fZoom;
    uint m_uTipoPegote;

    ETipoVisualDinamico m_eTipoVD;
    /// <summary>
    /// Index of m_pActualSeq inside the animation data. It is saved so that post_init can look the
    /// sequence up again after loading.
    /// </summary>
    uint m_uIdActualSeq;
    /// <summary>
    /// Fractional frame position. It is truncated to uint to pick the sprite frame, so 2.7 shows
    /// frame 2.
    /// </summary>
    float m_fActualFrame;
    /// <summary>
    /// Tells post_init which volume initialiser to use when rebuilding from the saved radius,
    /// height or vertices.
    /// </summary>
    bool m_bVolCylinder;
    float m_fVolAltura;
    float m_fVolRadio;
    uint m_uVolNumVertices;

    TAngulo m_Angulo;
    TVector3 m_Posicion;

    bool m_bPintadoEnTickAnterior;

    bool m_bEnmascarable;

    TInfoAn2 m_pInfoAn2 = null;

    CSeq2d m_pActualSeq = null;
    CVisualDinamico m_pVisualDyn = null;
    CVisualGraficoSprite m_pSprite = null;
    CVisualGraficoSprite m_pPegote = null;
    TVector2[] m_aVolVertices;
    /// <summary>
    /// A value of "SILUETAVOID.AN2" makes init_graph create the sprite with a null name.
    /// </summary>
    string m_sFilename;

    CUsaSilueta m_pUsaSilueta;

    //----------

    public CAnm2D()
    {
        // Only sets defaults; nothing is usable until one of the Init overloads succeeds.
        BorraVars();
    }

    //----------

    public int Init(int _iScn, CMsb _pData)
    {
        // Returns 0 on success and 1 on failure. End followed by BorraVars clears any earlier
        // state, so Init can be called again on the same instance.
        End();
        BorraVars();

        m_iScn = _iScn;

        // The && chain stops at the first failure, so m_pInfoAn2 is only dereferenced after
        // init_ani has loaded it. The flags mask keeps the low four bits; for example, flags 0x1B
        // give render flags 11.
        m_bOk = init_ani(_pData.FindKey("ANI").GetStr())
            && init_graph(_iScn, (int)(m_pInfoAn2.GetFlags() & 15u), m_pInfoAn2.BitmapsSonDeFondo() ? ETipoVisualDinamico.TVD_FONDO : ETipoVisualDinamico.TVD_NORMAL)
            && init_vol(_pData.FindKey("VOL"));

        // Runs even on failure, so a visual already created by init_graph is removed from the
        // scenario again.
        setup_all();

        if (!m_bOk)
        {
            return 1;
        }

        return 0;
    }

    // Inicialización de cilindro
    public int Init(int _iScn, float _fRad, float _fAlt, string _pszAn2)
    {
        End();
        BorraVars();

        m_iScn = _iScn;

        // Render flags are 0 here, and the volume comes from the given radius and height instead
        // of a VOL key.
        m_bOk = init_ani(_pszAn2)
            && init_graph(_iScn, 0, m_pInfoAn2.BitmapsSonDeFondo() ? ETipoVisualDinamico.TVD_FONDO : ETipoVisualDinamico.TVD_NORMAL)
            && init_vol_cylinder(_fRad, _fAlt);

        setup_all();

        if (!m_bOk)
        {
            return 1;
        }

        return 0;
    }

    // Inicialización de poligono
    public int Init(int _iScn, uint _uNumPoints, TVector2[] _apVertices, float _fAlt, string _pszAn2)
    {
        End();
        BorraVars();

        m_iScn = _iScn;

        // init_vol_poly copies the first _uNumPoints vertices into a new array, so _apVertices
        // must hold at least that many.
        m_bOk = init_ani(_pszAn2)
            && init_graph(_iScn, 0, m_pInfoAn2.BitmapsSonDeFondo() ? ETipoVisualDinamico.TVD_FONDO : ETipoVisualDinamico.TVD_NORMAL)
            && init_vol_poly(_uNumPoints, _apVertices, _fAlt);

        setup_all();

        if (!m_bOk) return 1;
        return 0;
    }

    public void End()
    {
        // A failed Init has already released its visual inside setup_all, so skipping that case
        // here avoids a second removal.
        if (m_bOk)
        {
            LiberaVars();
        }
    }

    //----------

    public bool IsOk()
    {
        return m_bOk;
    }

    public void LiberaVars()
    {
        // Removes the visual only if both the scenario and its visual world still exist. The
        // m_pVisualDyn reference itself is cleared only by BorraVars.
        m_aVolVertices = null;

        if (m_pVisualDyn != null)
        {
            var Scn = Globals.g_pMundo.GetDescEscenario(m_iScn);
            if (Scn != null)
            {
                var Emv = Scn.GetEmv();
                if (Emv != null)
                {
                    Emv.BorrarVisualDinamico(m_pVisualDyn);
                }
            }
        }

        m_pUsaSilueta = null;

    }

    public void BorraVars()
    {
        // Resets fields to defaults without releasing anything, so any existing visual must be
        // released through End or LiberaVars first.
        m_bOk = false;

        m_pActualSeq = null;
        m_pVisualDyn = null;

        m_iScn = -1;

        m_pSprite = null;
        m_pPegote = null;

        m_bPintable = true;
        m_iVisualGraficoNoPintable = -1;

        m_bVolCylinder = false;
        m_bCustomizedPos = false;

        m_fVolAltura = 0.0f;
        m_fVolRadio = 0.0f;
        m_uVolNumVertices = 0;
        m_aVolVertices = null;
        m_sFilename = "";

        m_uIdActualSeq = 0;
        m_fActualFrame = 0.0f;
        m_Posicion = TVector3.Zero;
        m_Angulo.SetGrados(0.0f);

        m_iRenderFlags = 1;
        m_pInfoAn2 = null;

        m_pUsaSilueta = null;
        m_bPintadoEnTickAnterior = false;

        m_fZoom = 1.0f;

        m_uTipoPegote = 0;

        m_eTipoVD = ETipoVisualDinamico.TVD_NORMAL;
    }

    public int SetSecuencia(string _pszSeqName, float _fFrame = 0.0f)
    {
        // Returns 1 and leaves the current sequence untouched when no sequence has that name;
        // otherwise returns the result of SetFrame.
        int iRet = 1;

        if (seq_by_name(_pszSeqName, ref m_pActualSeq, ref m_uIdActualSeq))
        {
            iRet = SetFrame(_fFrame);
        }

        return iRet;
    }

    public int SetFrame(float _fFrame)
    {
        int iRet = 0;

        // A frame at or beyond the frame count is ignored and 0 is still returned. With 3 frames,
        // 2.7 shows frame 2, while 3.0 changes nothing.
        if (_fFrame < m_pActualSeq.GetNumFrames())
        {
            m_fActualFrame = _fFrame;
            set_frame_sprite(m_pActualSeq.GetFrameByIdx((uint)m_fActualFrame));
        }

        return iRet;
    }

    public void SetTipoVisualDinamicos(ETipoVisualDinamico _eTipo)
    {
        CDescEscenario Scn = Globals.g_pMundo.GetDescEscenario(m_iScn);
        CEscenarioMundoVisual Emv = Scn.GetEmv();
        // The stored type changes only when the visual world does not return 1, so post_init
        // recreates the visual with the type that was actually applied.
        if (Emv != null && Emv.SetTipoVisualDinamico(m_pVisualDyn, _eTipo) != 1)
        {
            m_eTipoVD = _eTipo;
        }
    }

    public int Avanza(float _fVelAvance = 0.0f)
    {
        int iRet = 0;
        // Sequences with one frame or fewer never move and return 0. A step of 0 means the default
        // speed from the animation data is used.
        float numFrames = m_pActualSeq.GetNumFrames();

        if (numFrames > 1.0f)
        {
            m_fActualFrame += (_fVelAvance == 0.0f) ? m_pInfoAn2.GetVelAvance() : _fVelAvance;

            // The frame counter wraps or stops once it passes the last index, at numFrames.
            // For example, with 5 frames and a position of 4.5 plus a step of 1, it reaches 5.5 ≥
            // 5. A looping sequence wraps to 0.5; any other sequence returns 1 and keeps the
            // overshot value without updating the sprite.
            if (m_fActualFrame >= numFrames)
            {
                if (m_pActualSeq.IsLoop())
                {
                    m_fActualFrame -= numFrames;
                }
                else
                {
                    iRet = 1;
                }
            }

            if (iRet == 0)
            {
                set_frame_sprite(m_pActualSeq.GetFrameByIdx((uint)m_fActualFrame));
            }
        }

        return iRet;
    }

    public void Run(float _fVelAvance = 0.0f)
    {
        if (m_pVisualDyn != null)
        {
            // Frames advance only when the visual was drawn in the game's last drawn tick, and
            // never when there is no dynamic visual. The result of Avanza is ignored here.
            m_bPintadoEnTickAnterior = m_pVisualDyn.FueDibujadoElTick(Globals.g_pJuego.GetLastDrawTick());
        }
        else
        {
            m_bPintadoEnTickAnterior = false;
        }

        if (m_bPintadoEnTickAnterior)
        {
            Avanza(_fVelAvance);
        }

        // Runs every tick, even when the frame did not advance, so the expression overlay keeps
        // following its type.
        update_grafico_expresion();
    }

    public bool RunSilueta()
    {
        bool bFinished = false;

        // Creates the helper on the first call and re-attaches the bitmap and silhouette slots on
        // every call. Returns false when there is no helper, for example after a failed Init.
        SetUsaSilueta();

        if (m_pUsaSilueta != null)
        {
            bFinished = m_pUsaSilueta.Run();
        }

        return bFinished;
    }

    public TVector3 GetPos()
    {
        return m_Posicion;
    }

    public TAngulo GetAngulo()
    {
        return m_Angulo;
    }

    public void Update(TVector3 _vPos, TAngulo _Ang)
    {
        // With customised positioning, the given position and angle are dropped.
        if (!m_bCustomizedPos)
        {
            SetPosicion(_vPos);
            SetAngulo(_Ang);
        }
    }

    public void BeforeDraw(TVector3 _vPos, TAngulo _Ang)
    {
        if (!m_bCustomizedPos)
        {
            Update(_vPos, _Ang);
        }
    }

    public void SetPosicion(TVector3 _vPos, int _iScn = -1)
    {
        m_Posicion = _vPos;
        // Requires a successful Init, because m_pVisualDyn is used without a null check. The
        // scenario move happens after the new position is applied.
        m_pVisualDyn.SetPos(_vPos);

        if (_iScn != -1 && _iScn != m_iScn)
        {
            change_scenario(_iScn);
        }
    }

    public void SetAngulo(TAngulo _Ang)
    {
        // The angle is copied into the field rather than kept as a reference to the caller's
        // object.
        m_Angulo.CopyFrom(_Ang);
        m_pVisualDyn.SetAngle(_Ang);
    }

    public void SetZoom(float _fZoom)
    {
        // The zoom is only stored and serialised; nothing here applies it to the visual.
        m_fZoom = _fZoom;
    }

    public void SetUsaSilueta()
    {
        if (m_bOk && m_pVisualDyn != null)
        {
            if (m_pUsaSilueta == null)
            {
                m_pUsaSilueta = new CUsaSilueta();
                m_pUsaSilueta.Init();
            }

            // Uses the bitmap slot as the source and the silhouette slot as the target.
            m_pUsaSilueta.SetVisualDinamico(m_pVisualDyn, VISUALGRAFICO_ANM2D_BITMAP, VISUALGRAFICO_ANM2D_SILUETA);
        }
    }

    public void SetUsaSilueta(CZonaSeleccion _pZona)
    {
        if (m_bOk && m_pVisualDyn != null)
        {
            if (m_pUsaSilueta == null)
            {
                m_pUsaSilueta = new CUsaSilueta();
                m_pUsaSilueta.Init(_pZona);
            }

            // Empties the silhouette slot before the helper uses it as both source and target. The
            // zone reaches the helper's Init only on first creation, but SetZonaSeleccion applies
            // it on every call.
            m_pVisualDyn.SetVisualGrafico(null, VISUALGRAFICO_ANM2D_SILUETA);

            m_pUsaSilueta.SetVisualDinamico(m_pVisualDyn, VISUALGRAFICO_ANM2D_SILUETA, VISUALGRAFICO_ANM2D_SILUETA);

            m_pUsaSilueta.SetZonaSeleccion(_pZona);
        }
    }

    public bool TieneUsaSilueta()
    {
        return m_pUsaSilueta != null;
    }

    public uint GetNumSecuencias()
    {
        return m_pInfoAn2.GetNumSecuencias();
    }

    public string GetNombreSecuenciaPorId(uint _uID)
    {
        return m_pInfoAn2.GetSecuencia(_uID).GetNombre();
    }

    public float GetFrameActual()
    {
        return m_fActualFrame;
    }

    public uint GetNumFramesSecActual()
    {
        return m_pActualSeq.GetNumFrames();
    }

    public CSeq2d GetSecuenciaActual()
    {
        return m_pActualSeq;
    }

    public bool SetPintable(bool _bPintable)
    {
        bool bRetVal = _bPintable;
        // Returns the argument unchanged. m_bPintable is applied again by post_init after loading.
        m_pVisualDyn.Show(_bPintable);
        m_bPintable = _bPintable;

        return bRetVal;
    }

    public void SetVisualGraficoNoPintable(int _iVisualGrafico = -1)
    {
        // Stored even when there is no visual yet, so PostCarga can apply it later.
        m_iVisualGraficoNoPintable = _iVisualGrafico;

        if (m_pVisualDyn != null)
        {
            m_pVisualDyn.SetVisualGraficoNoPintable(m_iVisualGraficoNoPintable);
        }
    }

    public void SetCustomizedPos(bool bCustomized)
    {
        m_bCustomizedPos = bCustomized;
    }

    public bool IsLoop()
    {
        if (m_pActualSeq == null) return false;
        return m_pActualSeq.IsLoop();
    }

    public void SetEsEnmascarable(bool bEnmascarable)
    {
        // The flag changes only while the bitmap slot holds a CVisualGraficoSprite.
        if (bEnmascarable != m_bEnmascarable && m_pVisualDyn.GetVisualGrafico(VISUALGRAFICO_ANM2D_BITMAP) is CVisualGraficoSprite)
        {
            m_bEnmascarable = bEnmascarable;
        }
    }

    public bool EsEnmascarable()
    {
        return m_bEnmascarable;
    }

    public void Anim_DesactivaSilueta()
    {
        if (m_pUsaSilueta != null)
        {
            m_pUsaSilueta.SetSilueta(TipoSiluetaAnimador.SILUETA_NINGUNA, false);
        }
    }

    public void Anim_ActivaSilueta(TipoSiluetaAnimador Silueta, bool bEnmascarable = false)
    {
        if (m_pUsaSilueta != null)
        {
            m_pUsaSilueta.SetSilueta(Silueta, bEnmascarable);
        }
    }

    public void Anim_SetColorSilueta(byte r, byte g, byte b)
    {
        if (m_pUsaSilueta != null)
        {
            m_pUsaSilueta.SetColor(r, g, b);
        }
    }

    //----------

    public int Anim_SetPegoteExpresion_Numero(uint _uNumero)
    {
        int iRet = 1;

        // Only numbers 1 to 20 are mapped to a type; any other number returns 1 and changes
        // nothing.
        if (_uNumero >= 1 && _uNumero <= 20)
        {
            iRet = Anim_SetPegoteExpresion(TiposPegoteExpresion.PEGOTES_GetTipoPegotePorNumero(_uNumero));
        }

        return iRet;
    }

    //----------

    public int Anim_SetPegoteExpresion(int _Tipo)
    {
        int iRet = 1;

        // The type is stored before creation is attempted. Type 0 removes the overlay and empties
        // the expression slot.
        m_uTipoPegote = (uint)_Tipo;

        if (_Tipo != 0)
        {
            if (m_pPegote == null)
            {
                m_pPegote = new CVisualGraficoSprite("PEGOTE EXPRESSION");

                // The overlay is created once and reused for later types. It is attached to the
                // slot only if its Init does not return 1.
                if (m_pPegote != null && m_pPegote.Init() != 1)
                {
                    m_pVisualDyn.SetVisualGrafico(m_pPegote, VISUALGRAFICO_ANM2D_EXPRESION); 
                }
            }

            update_grafico_expresion();
        }
        else
        {
            if (m_pPegote != null)
            {
                m_pVisualDyn.SetVisualGrafico(null, VISUALGRAFICO_ANM2D_EXPRESION);
                m_pPegote = null;
            }
        }

        return iRet;
    }

    public int MiSav(ISavRW _pRW)
    {
        int iRet = 0;

        // When loading, Serialise has already read every field, so post_init can rebuild the
        // visual, sequence, position and visibility from them.
        if (_pRW.IsReading() && m_bOk)
        {
            post_init();
        }

        // When writing, this stores whether the helper exists; when reading, it returns the stored
        // flag, and a fresh helper is created before it reads its own data.
        if (iRet == 0 && (_pRW.savType(m_pUsaSilueta != null)))
        {
            if (_pRW.IsReading())
            {
                m_pUsaSilueta = new CUsaSilueta();
            }

            m_pUsaSilueta.Serialise(_pRW);
        }

        return iRet;
    }

    public void PostCarga()
    {
        // Meant to run after loading. It re-applies the non-drawable slot to the rebuilt visual
        // and lets the helper finish its own loading.
        if (m_pVisualDyn != null)
        {
            m_pVisualDyn.SetVisualGraficoNoPintable(m_iVisualGraficoNoPintable);
        }

        if (m_pUsaSilueta != null)
        {
            m_pUsaSilueta.PostCarga();
        }
    }

    public bool GetPintadoEnTickAnterior()
    {
        return m_bPintadoEnTickAnterior;
    }
    //----------

    bool init_graph(int _iScn, int _iRenderFlags, ETipoVisualDinamico _eTipo)
    {
        CDescEscenario Scn = Globals.g_pMundo.GetDescEscenario(_iScn);

        if (Scn != null)
        {
            CEscenarioMundoVisual Emv = Scn.GetEmv();

            if (Emv != null)
            {
                m_pVisualDyn = Emv.CrearVisualDinamico(_eTipo);

                if (m_pVisualDyn != null)
                {
                    // The slot count must be set before the sprite is attached to the bitmap slot.
                    m_pSprite = new CVisualGraficoSprite(m_sFilename != "SILUETAVOID.AN2" ? m_sFilename : null);
                    m_iRenderFlags = _iRenderFlags;
                    m_pSprite.Init();

                    m_pVisualDyn.SetNumVisualesGraficos(VISUALGRAFICO_ANM2D_NUMERO);
                    m_pVisualDyn.SetVisualGrafico(m_pSprite, VISUALGRAFICO_ANM2D_BITMAP);
                    m_pVisualDyn.Show(true);
                    m_eTipoVD = _eTipo;
                }
            }
        }

        // Fails when the scenario or visual world is missing, or when the visual could not be
        // created.
        if (m_pVisualDyn == null) return false;

        return true;
    }

    bool init_vol(CMsb _pData)
    {
        var Ret = false;

        if (_pData != null)
        {
            // Indexed entry 0 names the volume type and entry 1 holds its parameters. Any other
            // type name returns false, which makes Init fail.
            string sVolType = _pData.GetByIndex(0).GetStr();
            var Params = _pData.GetByIndex(1);

            if (Base.strcmp(sVolType, "Cilindro") == 0) // Cilindro
            {
                Ret = init_vol_cylinder(Params.FindKeyedFloat("RADIO"), Params.FindKeyedFloat("ALTURA"));
            }
            else if (Base.strcmp(sVolType, "Poligono") == 0) // Poligono
            {
                var Vertices = Params.FindKey("VERTICES");
                if (Vertices != null)
                {
                    // Vertices are read in their indexed order, so the order in the data sets the
                    // polygon's winding.
                    uint uNumVert = (uint)Vertices.GetNumIndexed();
                    var aVert = new TVector2[uNumVert];

                    for (uint u = 0; u < uNumVert; u++)
                    {
                        Vertices.GetByIndex((int)u).GetVector2(ref aVert[u]);
                    }

                    Ret = init_vol_poly_from_mis(uNumVert, aVert, Params.FindKeyedFloat("ALTURA"));

                }
            }

        }

        return Ret;
    }

    bool init_vol_cylinder(float _fRad, float _fHeight)
    {
        bool Ret = false;
        // The fields are set only when the visual has a volume. InitCylinder returning 1 counts as
        // failure.
        CGraphicVolume pVol = m_pVisualDyn.GetVolume();

        if (pVol != null)
        {
            m_bVolCylinder = true;
            m_fVolRadio = _fRad;
            m_fVolAltura = _fHeight;
            Ret = pVol.InitCylinder(_fRad, _fHeight) != 1;
        }

        return Ret;
    }

    bool init_vol_poly(uint _uNumVertex, TVector2[] _apVertices, float _fHeight)
    {
        bool Ret = false;
        CGraphicVolume pVol = m_pVisualDyn.GetVolume();


        // InitPolygon returning 1 counts as failure. On success, the vertices are copied and a
        // horizontal cap is set at the given height.
        if (pVol.InitPolygon(_uNumVertex) != 1)
        {
            m_bVolCylinder = false;
            m_uVolNumVertices = _uNumVertex;
            m_fVolAltura = _fHeight;
            m_aVolVertices = new TVector2[_uNumVertex];

            for (uint u = 0; u < _uNumVertex; u++)
            {
                m_aVolVertices[u] = _apVertices[u];
                pVol.SetVertex(u, _apVertices[u]);
            }

            pVol.SetHorizontalCap(_fHeight);

            Ret = true;
        }

        return Ret;
    }

    bool init_vol_poly_from_mis(uint _uNumVertex, TVector2[] _apVertices, float _fHeight)
    {
        bool Ret = false;
        CGraphicVolume pVol = m_pVisualDyn.GetVolume();

        if (pVol.InitPolygon(_uNumVertex) != 1)
        {
            m_bVolCylinder = false;
            m_uVolNumVertices = _uNumVertex;
            m_fVolAltura = _fHeight;
            // Keeps the caller's array instead of copying it. A null array is tolerated: the
            // polygon and cap are still created, but no vertex is set.
            m_aVolVertices = _apVertices;

            if (m_aVolVertices != null)
            {
                for (uint u = 0; u < _uNumVertex; u++)
                {
                    m_aVolVertices[u] = _apVertices[u];
                    pVol.SetVertex(u, _apVertices[u]);
                }
            }

            pVol.SetHorizontalCap(_fHeight);

            Ret = true;
        }

        return Ret;
    }

    bool init_ani(string _pszAniFile)
    {
        // A null name leaves m_pInfoAn2 as it was, which is null after BorraVars, so this returns
        // false.
        if (_pszAniFile != null)
        {
            m_sFilename = _pszAniFile;
            m_pInfoAn2 = Globals.g_pJuego.GetGestorAN2().Load(_pszAniFile);
        }

        return m_pInfoAn2 != null;
    }

    void setup_all()
    {
        if (m_bOk)
        {
            // Starts at sequence 0, frame 0, which matches the zeros that BorraVars left in
            // m_uIdActualSeq and m_fActualFrame.
            m_pActualSeq = m_pInfoAn2.GetSecuencia(0);
            set_frame_sprite(m_pActualSeq.GetFrameByIdx(0));
        }
        else
        {
            LiberaVars();
        }
    }

    void post_init()
    {
        // The animation must load first, because init_graph and the volume setup depend on it and
        // on the visual. Sequence, frame, position, angle and visibility are then restored from
        // the saved fields.
        init_ani(m_sFilename);
        init_graph(m_iScn, m_iRenderFlags, m_eTipoVD);

        if (m_bVolCylinder)
        {
            init_vol_cylinder(m_fVolRadio, m_fVolAltura);
        }
        else
        {
            init_vol_poly_from_mis(m_uVolNumVertices, m_aVolVertices, m_fVolAltura);
        }

        m_pActualSeq = m_pInfoAn2.GetSecuencia(m_uIdActualSeq);
        set_frame_sprite(m_pActualSeq.GetFrameByIdx((uint)m_fActualFrame));

        m_pVisualDyn.SetPos(m_Posicion);
        m_pVisualDyn.SetAngle(m_Angulo);
        m_pVisualDyn.Show(m_bPintable);
    }

    void set_frame_sprite(CFrameSprite _pFrameSprite)
    {
        TAngulo oAngSprite = new TAngulo();
        oAngSprite.SetGrados(0.0f);
        // The sprite frame always gets a zero angle. The last argument is 1 when the animation
        // supports an ambient curve, otherwise 0.
        m_pSprite.SetFrameData(_pFrameSprite, oAngSprite, (uint)(m_pInfoAn2.SoportaCurvaAmbiente() ? 1 : 0));
    }

    bool seq_by_name(string _pszSeqName, ref CSeq2d _pRetSeq, ref uint _uRetSeqId)
    {
        bool bFound = false;

        // The loop stops at the first exact match, so if two sequences share a name, the one with
        // the lower index wins.
        for (uint u = 0; !bFound && u < m_pInfoAn2.GetNumSecuencias(); ++u)
        {
            if (Base.strcmp(_pszSeqName, m_pInfoAn2.GetSecuencia(u).GetNombre()) == 0)
            {
                _pRetSeq = m_pInfoAn2.GetSecuencia(u);
                _uRetSeqId = u;
                bFound = true;
            }
        }


        return bFound;
    }

    void change_scenario(int _iNewScn)
    {
        // The visual is moved between the two visual worlds. m_iScn changes only if both scenarios
        // and both worlds exist, so a failed move keeps the old scenario.
        if (_iNewScn != -1 && _iNewScn != m_iScn)
        {
            CDescEscenario pActualScn = Globals.g_pMundo.GetDescEscenario(m_iScn);
            CDescEscenario pNewScn = Globals.g_pMundo.GetDescEscenario(_iNewScn);

            if (pActualScn != null &&
                pNewScn != null)
            {
                CEscenarioMundoVisual pActualEmv = pActualScn.GetEmv();
                CEscenarioMundoVisual pNewEmv = pNewScn.GetEmv();

                if (pActualEmv != null &&
                    pNewEmv != null)
                {
                    pActualEmv.MoverVisualDinamico(pNewEmv, m_pVisualDyn);
                    m_iScn = _iNewScn;
                }
            }
        }
    }

    void update_grafico_expresion()
    {
        CGestorAnimacionSprites pGestorAnimsSprites = Globals.g_pJuego.GetGestorAnimacionSprites();

        if (m_pPegote != null && pGestorAnimsSprites != null)
        {
            // Update pos
            TVector3 vDrawOffset = new TVector3(0.0f, 0.0f, m_pInfoAn2.GetAlturaPegotes());
            m_pPegote.SetDrawOffSet(vDrawOffset);

            // Update bitmap
            m_pPegote.SetFrameData(pGestorAnimsSprites.GetBitmap(TiposPegoteExpresion.PEGOTES_GetTipoAnimacionPorPegote((int)m_uTipoPegote)), 0u);
        }
    }

    public int Serialise(ISavRW _pRW)
    {
        int iRet = 0;

        // The same code both writes and reads, since savType returns either the value it read or
        // the value it wrote, so the field order must never change. MiSav runs last because it
        // needs every field in place.
        m_bOk = _pRW.savType(m_bOk);
        m_bPintable = _pRW.savType(m_bPintable);
        m_iVisualGraficoNoPintable = _pRW.savType(m_iVisualGraficoNoPintable);
        m_bCustomizedPos = _pRW.savType(m_bCustomizedPos);

        m_iScn = _pRW.savType(m_iScn);
        m_iRenderFlags = _pRW.savType(m_iRenderFlags);
        m_fZoom = _pRW.savType(m_fZoom);
        m_uTipoPegote = _pRW.savType(m_uTipoPegote);
        // The enum is stored as a single byte.
        m_eTipoVD = (ETipoVisualDinamico)_pRW.savType((byte)m_eTipoVD);
        m_uIdActualSeq = _pRW.savType(m_uIdActualSeq);
        m_fActualFrame = _pRW.savType(m_fActualFrame);
        m_bVolCylinder = _pRW.savType(m_bVolCylinder);
        m_fVolAltura = _pRW.savType(m_fVolAltura);
        m_fVolRadio = _pRW.savType(m_fVolRadio);
        m_uVolNumVertices = _pRW.savType(m_uVolNumVertices);
        m_Angulo = _pRW.savType(m_Angulo);
        m_Posicion = _pRW.savType(m_Posicion);
        m_bPintadoEnTickAnterior = _pRW.savType(m_bPintadoEnTickAnterior);
        m_bEnmascarable = _pRW.savType(m_bEnmascarable);

        m_aVolVertices = _pRW.savStandardSerialise(m_aVolVertices);
        m_sFilename = _pRW.savStandardSerialise(m_sFilename);


        MiSav(_pRW);


        return iRet;
    }

    // Funciones anadidas para la UNITY

    public GameObject GetGameObject()
    {
        // Returns null until init_graph has created the sprite.
        if (m_pSprite == null)
            return null;
        else
            return m_pSprite.GetGameObject();
    }

    public SpriteInstance GetSpriteInstance()
    {
        if (m_pSprite == null)
            return null;
        else
            return m_pSprite.GetSpriteInstance();
    }

    public CVisualGraficoSprite GetSprite()
    {
        return m_pSprite;
    }
}
