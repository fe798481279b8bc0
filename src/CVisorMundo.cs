/*
 * Keeps one view of a visual world scenario and converts positions between viewport pixels, map
 * coordinates and world coordinates. It chains two transforms: a world transform (rotation, tilt
 * and pivot, usually taken from a camera) and a viewport transform (offset and zoom). Init
 * attaches the world and must run before most members, since they read m_pMundo without checking
 * it. SetCamara or SetCamara3d then picks the camera, and SetSize, SetZoom and SetOffset place the
 * view. For drawing, RefreshViewMaskList collects the camera's volume masks near the view.
 * GetMaskList then picks, for each object, the masks whose volumes lie in front of it, and the
 * static GenerateMaskList builds the same lists ahead of time for four fixed camera angles.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

public class CVisorMundo
{
    /// <summary>
    /// Builds the helper objects but leaves m_pMundo null, so IsOk stays false until Init runs.
    /// </summary>
    public CVisorMundo()
    {
        this.m_TransformacionMundo = new CTransformacionMundo();
        this.m_TransformacionVisor = new CTransformacionVisor();
        this.m_pMundo = null;
        this.m_ListaMascarasVisualDinamico = new CListaMascarasGraficas();
        this.m_ListaMascarasEnVisor = new CVisorMundo.CListaMascarasEnVisor();
        this.m_InformacionRender = new CInformacionRenderFondo3d();
        this.m_info = new GE_TInfoCamaraEscenarioVisual();
    }

    public int Init(CEscenarioMundoVisual pMundo)
    {
        // Ending first means calling Init again releases the YUV viewer and render info of any
        // world attached before.
        this.End();
        this.m_pMundo = pMundo;
        // The YUV path is chosen only when the world has a load manager that reports ok;
        // SetCamara3d or a failed YUV viewer start can turn it off later.
        this.m_bUsaYUV = (this.m_pMundo.m_pGestorCarga != null && this.m_pMundo.m_pGestorCarga.IsOk());
        this.m_pVisorYUV = null;
        this.m_pCamara = null;
        this.m_pCamara3d = null;
        // SetTransformacionMundo also clears both camera references, so the view starts with no
        // camera: zero rotation, 90 degree tilt, zero pivot.
        this.SetTransformacionMundo(TAngulo.c_ZeroAng, TAngulo.c_90_Ang, TVector2.Zero);
        GlobalMembers.SetVector(ref this.m_vSize, 0, 0);
        this.SetOffset(TVector2.Zero);
        this.SetZoomBase(1f);
        // SetZoom recomputes the map-space size from the pixel size, and the pixel size was just
        // set to zero, so the map rectangle stays zero until SetSize is called.
        this.SetZoom(1f);
        // 264 is RENDERQF_FORCEREDRAW (256) plus RENDERQF_VISUALSMED (8); the RENDERF_INACTIVE bit
        // is clear, so IsActive starts out true.
        this.m_renderFlags = 264U;
        this.m_ListaMascarasVisualDinamico.Init(20U, false);
        this.m_bDibujarFocos = false;
        // Copies the angles and the world transform into m_info, which GetMaskList passes to every
        // comparable-volume generation.
        this.CalcPerFrameValues();

        return 0;
    }

    /// <summary>
    /// Does nothing when no world is attached. It leaves the camera references and m_bUsaYUV as
    /// they are; Init resets them.
    /// </summary>
    public void End()
    {
        if (this.IsOk())
        {
            if (this.m_pVisorYUV != null)
            {
                this.m_pVisorYUV.End();
                this.m_pVisorYUV = null;
            }
            this.m_InformacionRender.End();
            this.m_pMundo = null;
        }
    }

    public bool IsOk()
    {
        return this.m_pMundo != null;
    }

    /// <summary>
    /// Returns the world's scenario as an int; RunEfectosAtmosfericos compares it with 0.
    /// </summary>
    public int GetEscenario()
    {
        return (int)this.m_pMundo.GetEscenario();
    }

    public float GetZoom()
    {
        return this.m_TransformacionVisor.GetZoom();
    }

    public float GetInvZoom()
    {
        return this.m_TransformacionVisor.GetInvZoom();
    }

    public void GetOffset(ref TVector2 vOffset)
    {
        vOffset = this.m_TransformacionVisor.GetOffset();
    }

    public void GetSize(ref TVectorI2 vSize)
    {
        vSize = this.m_vSize;
    }

    public void GetSizeMapa(ref TVector2 vSize)
    {
        vSize = this.m_vSizeRectMapa;
    }

    public TAngulo GetGiro()
    {
        return this.m_giro;
    }

    public TAngulo GetInclinacion()
    {
        return this.m_inclinacion;
    }

    public TVector2 GetPivote()
    {
        return this.m_vPivote;
    }

    public void SetZoomBase(float fZoomBase)
    {
        // The mesh scale takes the base as given, and the bitmap scale takes its reciprocal. For
        // example, a base of 2 gives a bitmap scale of 0.5.
        this.m_fScalaMalla = fZoomBase;
        this.m_fScalaBitmap = 1f / fZoomBase;
    }

    /// <summary>
    /// Builds the map-space rectangle the viewport covers, widened outward to whole units: floor
    /// for the near edges, ceil for the far edges. Example: offset (10.4, 3.0) and map size (100.2,
    /// 50) give x=10, y=3, w=ceil(110.6)-10=101, h=ceil(53)-3=50.
    /// </summary>
    public void CalcRectVisor(ref TRect pRectVisor)
    {
        pRectVisor.x = (int)math.floor(this.m_TransformacionVisor.GetOffset().x);
        pRectVisor.y = (int)math.floor(this.m_TransformacionVisor.GetOffset().y);
        pRectVisor.w = (int)math.ceil(this.m_TransformacionVisor.GetOffset().x + this.m_vSizeRectMapa.x) - pRectVisor.x;
        pRectVisor.h = (int)math.ceil(this.m_TransformacionVisor.GetOffset().y + this.m_vSizeRectMapa.y) - pRectVisor.y;
    }

    /// <summary>
    /// Gives the camera background's region in map coordinates, or a zero rectangle whenever the
    /// needed data is missing. World type 2 uses the 3D background render info. Types 0 and 1 use
    /// either the background bitmap size or the YUV view size. Any larger type returns the zeroed
    /// rectangle.
    /// </summary>
    public void CalcRegCamaraEnMapa(ref TRect pRectVisor)
    {
        pRectVisor.x = (pRectVisor.y = (pRectVisor.w = (pRectVisor.h = 0)));
        if (!this.IsOk())
        {
            GlobalMembers.SetRect(ref pRectVisor, 0, 0, 0, 0);
            return;
        }
        if (this.m_pMundo.GetType() > 2U)
        {
            return;
        }
        if (this.m_pMundo.GetType() == 2U)
        {
            if (this.m_InformacionRender.IsOk() && this.m_InformacionRender.GetBitmapFondo() != null)
            {
                pRectVisor = this.m_InformacionRender.GetRegEnMapa();
                return;
            }
            GlobalMembers.SetRect(ref pRectVisor, 0, 0, 0, 0);
            return;
        }
        else
        {
            if (!this.m_bUsaYUV)
            {
                // Checks each link of the chain before reading the background's width and height.
                // The origin is always 0,0, so only the size varies.
                if (this.GetCamara() != null && this.GetCamara().IsOk() && this.GetCamara().IsLoaded() && this.GetCamara().GetFondo() != null && this.GetCamara().GetFondo().IsOk())
                {
                    GlobalMembers.SetRect(ref pRectVisor, 0, 0, (int)this.m_pCamara.GetFondo().GetWidth(), (int)this.m_pCamara.GetFondo().GetHeight());
                    return;
                }
                GlobalMembers.SetRect(ref pRectVisor, 0, 0, 0, 0);
                return;
            }
            else
            {
                TVectorI2 tvectorI;
                tvectorI = default(TVectorI2);
                // Asks the YUV viewer for the view size of this scenario and camera index. If the
                // viewer is absent or the call reports false, the result is a zero rectangle. With
                // escala at 1 the size passes through unchanged.
                if (this.m_pVisorYUV != null && this.m_pVisorYUV.GetSizeVista(ref tvectorI, this.m_pMundo.GetEscenario(), (uint)this.m_pMundo.GetCamaraIndex(this.m_pCamara), 1f))
                {
                    float escala = 1f;
                    GlobalMembers.SetRect(ref pRectVisor, 0, 0, (int)(tvectorI.x * escala), (int)(tvectorI.y * escala));
                    return;
                }
                GlobalMembers.SetRect(ref pRectVisor, 0, 0, 0, 0);
                return;
            }
        }
    }

    public CCamaraEscenarioVisual GetCamara()
    {
        return this.m_pCamara;
    }

    public CCamaraFondo3d GetCamara3d()
    {
        return this.m_pCamara3d;
    }

    public float ScaleMapaAVisor(float delta)
    {
        return this.m_TransformacionVisor.ScaleMapaAVisor(delta);
    }

    public float ScaleVisorAMapa(float delta)
    {
        return this.m_TransformacionVisor.ScaleVisorAMapa(delta);
    }

    public CTransformacionMundo GetTransformacionMundo()
    {
        return this.m_TransformacionMundo;
    }

    public CTransformacionVisor GetTransformacionVisor()
    {
        return this.m_TransformacionVisor;
    }

    public void GetCentroEnMundo(ref TVector3 vCentro)
    {
        // Uses the viewport's pixel centre at height 0. For example, an 800x600 view converts
        // point (400, 300).
        this.VisorAMundo(ref vCentro, new TVector2(this.m_vSize.x / 2f, this.m_vSize.y / 2f), 0f);
    }

    /// <summary>
    /// Resets both camera references each time, so SetCamara and SetCamara3d store their camera
    /// only after calling this. It also means setting one kind of camera drops the other.
    /// </summary>
    public void SetTransformacionMundo(TAngulo giro, TAngulo inclinacion, TVector2 vPivote)
    {
        this.m_giro = giro;
        this.m_inclinacion = inclinacion;
        this.m_vPivote = vPivote;
        this.m_TransformacionMundo.Init(giro, inclinacion, vPivote);
        this.m_pCamara = null;
        this.m_pCamara3d = null;
    }

    /// <summary>
    /// With a camera, loads it in the world by its index, then takes its rotation, tilt and pivot
    /// before storing it. With null, falls back to the default transform and no camera. Either way,
    /// when the YUV path is on, the YUV viewer is created once. If that viewer does not come up ok,
    /// YUV use is switched off for this view, and CalcRegCamaraEnMapa falls back to the background
    /// bitmap.
    /// </summary>
    public void SetCamara(CCamaraEscenarioVisual pCamara)
    {
        if (pCamara != null)
        {
            this.m_pMundo.CargaCamara((uint)this.m_pMundo.GetCamaraIndex(pCamara), true);
            this.SetTransformacionMundo(pCamara.GetGiro(), pCamara.GetInclinacion(), pCamara.GetPivote());
            this.m_pCamara = pCamara;
        }
        else
        {
            this.SetTransformacionMundo(TAngulo.c_ZeroAng, TAngulo.c_90_Ang, TVector2.Zero);
        }
        if (this.m_bUsaYUV && this.m_pVisorYUV == null)
        {
            this.m_pVisorYUV = new CVisorYUV();
            this.m_pVisorYUV.Init(this.m_pMundo.m_pGestorCarga, 1U, 1U, 1U);
            if (!this.m_pVisorYUV.IsOk())
            {
                this.m_bUsaYUV = false;
            }
        }
    }

    /// <summary>
    /// Stores a 3D background camera, which clears any scenario camera through
    /// SetTransformacionMundo. If a YUV viewer exists, it is ended and YUV use is switched off
    /// until the next Init recomputes it.
    /// </summary>
    public void SetCamara3d(CCamaraFondo3d pCamara)
    {
        if (pCamara != null)
        {
            this.SetTransformacionMundo(pCamara.GetGiro(), pCamara.GetInclinacion(), pCamara.GetPivote());
            this.m_pCamara3d = pCamara;
        }
        else
        {
            this.SetTransformacionMundo(TAngulo.c_ZeroAng, TAngulo.c_90_Ang, TVector2.Zero);
        }
        if (this.m_bUsaYUV && this.m_pVisorYUV != null)
        {
            this.m_pVisorYUV.End();
            this.m_pVisorYUV = null;
            this.m_pVisorYUV = null;
            this.m_bUsaYUV = false;
        }
    }

    public uint GetRenderFlags()
    {
        return this.m_renderFlags;
    }

    public void SetRenderFlags(uint flags)
    {
        // Replaces the whole flag word, so changing one bit means reading the flags with
        // GetRenderFlags first.
        this.m_renderFlags = flags;
    }

    public bool IsActive()
    {
        // A view is active while bit 65536 (RENDERF_INACTIVE) is clear; any other flags do not
        // matter.
        return (this.m_renderFlags & 65536U) == 0U;
    }

    public void SetOffset(TVector2 vOffset)
    {
        this.m_TransformacionVisor.SetOffset(vOffset);
    }

    /// <summary>
    /// Keeps the pixel size and recomputes the map-space size. The offset is not touched, so the
    /// zoom is anchored at the view's offset corner, not its centre.
    /// </summary>
    public void SetZoom(float fZoom)
    {
        this.m_TransformacionVisor.SetZoom(fZoom);
        this.m_TransformacionVisor.ScaleVisorAMapa(ref this.m_vSizeRectMapa, this.m_vSize);
    }

    /// <summary>
    /// Records the world point under the viewport centre before zooming, then re-centres on it, so
    /// that point stays in the middle of the view.
    /// </summary>
    public void SetZoomCentrado(float fZoom)
    {
        TVector3 tvector;
        tvector = default(TVector3);
        this.GetCentroEnMundo(ref tvector);
        this.SetZoom(fZoom);
        this.CentrarEnMundo(tvector);
    }

    /// <summary>
    /// Keeps the zoom and derives the map-space size from the new pixel size; SetSizeMapa does the
    /// reverse.
    /// </summary>
    public void SetSize(TVectorI2 vSize)
    {
        this.m_vSize = vSize;
        this.m_TransformacionVisor.ScaleVisorAMapa(ref this.m_vSizeRectMapa, this.m_vSize);
    }

    public void SetSizeMapa(TVector2 vSize)
    {
        this.m_vSizeRectMapa = vSize;
        this.m_TransformacionVisor.ScaleMapaAVisor(ref this.m_vSize, this.m_vSizeRectMapa);
    }

    public void CentrarEnMundo(TVector3 vCentro)
    {
        TVector2 tvector;
        tvector = default(TVector2);
        this.m_TransformacionMundo.MundoAMapa(ref tvector, vCentro);
        // The offset is the map point minus half the map-space size. Example: a centre mapping to
        // (500, 400) with a map size of (200, 100) gives offset (400, 350).
        this.SetOffset(new TVector2(tvector.x - this.m_vSizeRectMapa.x / 2f, tvector.y - this.m_vSizeRectMapa.y / 2f));
    }

    /// <summary>
    /// Goes from viewport to map through the viewport transform, then to world at the given height
    /// z. The overloads below differ only in taking float or integer pixels.
    /// </summary>
    public void VisorAMundo(ref TVector3 vDest, TVector2 vPos, float z)
    {
        TVector2 tvector = default(TVector2);
        this.VisorAMapa(ref tvector, vPos);
        this.m_TransformacionMundo.MapaAMundo(ref vDest, tvector, z);
    }

    public void VisorAMapa(ref TVector2 vDest, TVector2 vPos)
    {
        this.m_TransformacionVisor.VisorAMapa(ref vDest, vPos);
    }

    public void VisorAMundo(ref TVector3 vDest, TVectorI2 vPos, float z)
    {
        TVector2 tvector = default(TVector2);
        this.VisorAMapa(ref tvector, vPos);
        this.m_TransformacionMundo.MapaAMundo(ref vDest, tvector, z);
    }

    public void VisorAMapa(ref TVector2 vDest, TVectorI2 vPos)
    {
        this.m_TransformacionVisor.VisorAMapa(ref vDest, vPos);
    }

    /// <summary>
    /// Inverse of VisorAMundo: world to map through the world transform, then map to viewport.
    /// </summary>
    public void MundoAVisor(ref TVector2 vDest, TVector3 vPos)
    {
        TVector2 tvector = default(TVector2);
        this.m_TransformacionMundo.MundoAMapa(ref tvector, vPos);
        this.MapaAVisor(ref vDest, tvector);
    }

    public void MapaAVisor(ref TVector2 vDest, TVector2 vPos)
    {
        this.m_TransformacionVisor.MapaAVisor(ref vDest, vPos);
    }

    public void MundoAVisor(ref TVectorI2 vDest, TVector3 vPos)
    {
        TVector2 tvector = default(TVector2);
        this.m_TransformacionMundo.MundoAMapa(ref tvector, vPos);
        this.MapaAVisor(ref vDest, tvector);
    }

    public void MapaAVisor(ref TVectorI2 vDest, TVector2 vPos)
    {
        this.m_TransformacionVisor.MapaAVisor(ref vDest, vPos);
    }

    public void DrawSetup(uint uIndiceVisor, bool bNewSetup)
    {
    }

    public void Draw(CRenderContext pRC, uint uDrawTick, CRenderOptionsVisor pRenderOpts)
    {
    }

    public bool IsDrawAviable()
    {
        return true;
    }

    public bool IsZoomPresent(uint uEntradaZoom)
    {
        return true;
    }

    public void RunEfectosAtmosfericos()
    {
        // Only the view that is currently selected decides. When its scenario is 0, the particles
        // follow the rain and snow flags of the world this visor shows. When its scenario is
        // anything else, every visor that runs this turns both particle systems off.
        if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == 0)
        {
            // Only the selected view's visor sets them, so another view of an interior does not
            // switch them off.
            if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo() == this)
            {
                MapCamera.Instance().rainParticles.SetActive(this.m_pMundo.m_bLloviendo);
                MapCamera.Instance().snowParticles.SetActive(this.m_pMundo.m_bNevando);
            }
        }
        else
        {
            MapCamera.Instance().rainParticles.SetActive(false);
            MapCamera.Instance().snowParticles.SetActive(false);
        }
    }

    /// <summary>
    /// Stamps the main loop update index, then rebuilds the view's mask list. When the camera index
    /// differs from the last refresh, it takes every mask with no view test. Otherwise it tests the
    /// masks against a rectangle of the game resolution, scaled by the inverse zoom but never below
    /// 1, centred on the viewport's map-space centre.
    /// </summary>
    public void RefreshViewMaskList()
    {
        this.m_viewMaskLastUpdate = OriginalGame.s_mainLoopUpdateIndex;
        int nCamara = this.m_pMundo.GetCamaraIndex(this.m_pCamara);
        if (this.m_lastCameraIndex != nCamara)
        {
            this.m_lastCameraIndex = nCamara;
            this.SetFullMaskList();
            return;
        }
        // The clamp keeps the rectangle at least one game resolution in size. Example: an inverse
        // zoom of 0.5 becomes 1, while an inverse zoom of 2 doubles both sides.
        float fEscala = math.max(this.m_TransformacionVisor.GetInvZoom(), 1f);
        float fAncho = Globals.GAME_RESOLUTION_X * fEscala;
        float fAlto = Globals.GAME_RESOLUTION_Y * fEscala;
        // The left edge is the map-space centre of the view minus half the rectangle width. The
        // int casts below truncate toward zero.
        float fX = this.m_TransformacionVisor.GetOffset().x + this.m_vSizeRectMapa.x * 0.5f - fAncho * 0.5f;
        float fY = this.m_TransformacionVisor.GetOffset().y + this.m_vSizeRectMapa.y * 0.5f - fAlto * 0.5f;
        this.m_viewRect.x = (int)fX;
        this.m_viewRect.y = (int)fY;
        this.m_viewRect.w = (int)fAncho;
        this.m_viewRect.h = (int)fAlto;
        this.GenerarListaMascarasEnVisor(this.m_viewRect);
    }

    /// <summary>
    /// With no scenario camera it returns and leaves the previous list as it was. Otherwise it
    /// resets the count and keeps each volume mask whose map rectangle intersects the given one,
    /// enabling that mask's graphics. Masks outside the rectangle are not disabled here.
    /// </summary>
    public void GenerarListaMascarasEnVisor(TRect rectVisor)
    {
        if (this.m_pCamara == null)
            return;

        int nMascarasVolumen = (int)this.m_pCamara.GetNumMascarasVolumen();
        this.m_ListaMascarasEnVisor.Init();
        for (int i = 0; i < nMascarasVolumen; i++)
        {
            CMascarasVolumenCamara mascara = this.m_pCamara.GetMascarasVolumen()[i];
            if (GlobalMembers.Intersect(rectVisor, mascara.GetRectMapa()))
            {
                this.m_ListaMascarasEnVisor.AddMascara(mascara);
                mascara.EnableMasks();
            }
        }
    }

    /// <summary>
    /// Uses a huge view rectangle, so GetMaskList's view test always passes, and lists every volume
    /// mask without calling EnableMasks. The stamp is set even when there is no camera.
    /// </summary>
    public void SetFullMaskList()
    {
        int nMitad = 1073741824;
        // With nMitad = 1073741824, the rectangle spans x and y from -1073741824 to 1073741823.
        this.m_viewRect = new TRect(-nMitad, -nMitad, int.MaxValue, int.MaxValue);
        this.m_viewMaskLastUpdate = OriginalGame.s_mainLoopUpdateIndex;
        if (this.m_pCamara == null)
            return;

        int nMascarasVolumen = (int)this.m_pCamara.GetNumMascarasVolumen();
        this.m_ListaMascarasEnVisor.Init();
        for (int i = 0; i < nMascarasVolumen; i++)
        {
            this.m_ListaMascarasEnVisor.AddMascara(this.m_pCamara.GetMascarasVolumen()[i]);
        }
    }

    public void CalcPerFrameValues()
    {
        this.m_info.giro = this.m_giro;
        this.m_info.inclinacion = this.m_inclinacion;
        this.m_info.pTransformacion = this.m_TransformacionMundo;
    }

    /// <summary>
    /// Fills aMaskList with the load indices of active graphic masks from camera volumes the object
    /// lies behind, at most 16, and returns true when the list has to be re-sent. A null object
    /// invalidates the list and returns false. Having no camera index, an unchanged cached state,
    /// or an object outside the view rectangle also returns false. In the last case the cache is
    /// not updated, so the object is tested again on the next call.
    /// </summary>
    public bool GetMaskList(ModelRender.MaskList aMaskList, CVisualDinamico anObject)
    {
        if (anObject == null)
        {
            aMaskList.Invalidate();
            return false;
        }
        int nCamara = this.m_pMundo.GetCamaraIndex(this.m_pCamara);
        if (nCamara < 0)
        {
            return false;
        }
        TVector3 vPos = anObject.GetPos();
        float fAlturaSuelo = anObject.GetFloorHeight();
        uint nMascarasVolumen;
        CComparableVolume volumenObjeto;
        CMascarasVolumenCamara[] mascarasVolumen;
        // When m_oldCamera holds 1000000000, the cache and view-rectangle tests are skipped, and
        // the scan covers all of the camera's volume masks instead of the view's filtered list.
        if (aMaskList.m_oldCamera == 1000000000)
        {
            anObject.GenerarComparable((uint)nCamara, this.m_info);
            volumenObjeto = anObject.GetComparableVolume((uint)nCamara);
            nMascarasVolumen = this.m_pCamara.GetNumMascarasVolumen();
            mascarasVolumen = this.m_pCamara.GetMascarasVolumen();
        }
        else
        {
            // The comparisons are exact float equality, so any movement or floor change, however
            // small, rebuilds the list.
            if (aMaskList.m_oldCamera == nCamara && vPos.x == aMaskList.m_oldPos.x && vPos.y == aMaskList.m_oldPos.y && vPos.z == aMaskList.m_oldPos.z && fAlturaSuelo == aMaskList.m_oldHeight)
            {
                return false;
            }
            anObject.GenerarComparable((uint)nCamara, this.m_info);
            volumenObjeto = anObject.GetComparableVolume((uint)nCamara);
            if (!GlobalMembers.Intersect(volumenObjeto.GetGfxRect(), this.m_viewRect))
            {
                return false;
            }
            nMascarasVolumen = this.m_ListaMascarasEnVisor.GetNumMascaras();
            mascarasVolumen = this.m_ListaMascarasEnVisor.m_pMascaras;
        }
        // The cache is updated only when the list is about to be rebuilt.
        aMaskList.m_oldPos = vPos;
        aMaskList.m_oldHeight = fAlturaSuelo;
        aMaskList.m_oldCamera = nCamara;

        int nMascaras = 0;
        // A list last filled by a different visor counts as changed even if its indices turn out
        // equal.
        bool bCambiada = !object.ReferenceEquals(aMaskList.m_view, this);
        if (bCambiada)
        {
            aMaskList.m_view = this;
        }
        // The 16-entry limit counts entries across all volumes together; masks past it are dropped
        // in scan order.
        for (uint i = 0U; i < nMascarasVolumen && nMascaras < 16; i++)
        {
            CMascarasVolumenCamara mascaraVolumen = mascarasVolumen[(int)i];
            // Each mask volume builds its comparable for this camera index only when it has none
            // yet, and reuses it afterwards.
            mascaraVolumen.GetVolumen().GenerarComparableSiNoEstaGenerado((uint)nCamara, this.m_info);
            CComparableVolume volumenMascara = mascaraVolumen.GetVolumen().GetComparableVolume((uint)nCamara);
            // Only mask volumes the object compares as BEHIND contribute; missing or
            // non-comparable volumes are skipped.
            if (volumenMascara == null || volumenObjeto == null || !volumenObjeto.AreComparable(volumenMascara))
                continue;
            if (volumenObjeto.Compare(volumenMascara) != CComparableVolume.TCompareResult.BEHIND)
                continue;

            for (uint j = 0U; j < mascaraVolumen.GetNumMascaras() && nMascaras < 16; j++)
            {
                CMascaraGrafica mascara = mascaraVolumen.GetMascara(j);
                if (mascara.IsActiva())
                {
                    float fIndice = mascara.GetLoadIndex();
                    // A change is detected slot by slot against the previous contents. Old slots
                    // past the new count are left as they were, and m_count bounds them.
                    bCambiada |= aMaskList.m_masks[nMascaras] != fIndice;
                    aMaskList.m_masks[nMascaras] = fIndice;
                    nMascaras++;
                }
            }
        }
        // A list that only shrank or grew also counts as changed, even when the overlapping slots
        // matched.
        if (nMascaras != aMaskList.m_count)
        {
            bCambiada = true;
            aMaskList.m_count = nMascaras;
        }
        return bCambiada;
    }

    /// <summary>
    /// Precomputes mask lists for one creature's scenario, using the visual's own volume. It uses
    /// four fixed camera angles: rotations 0, 90, 180 and 270 degrees, each with a 40 degree tilt.
    /// It returns null when the scenario description or its visual world is missing.
    /// </summary>
    public static ModelRender.PreGeneratedMaskList GenerateMaskList(CBicho aBicho, CVisualDinamico anObject, bool allowOverlapping)
    {
        GE_TInfoCamaraEscenarioVisual info = new GE_TInfoCamaraEscenarioVisual();
        info.giro = TAngulo.c_ZeroAng;
        info.inclinacion = TAngulo.c_ZeroAng;
        info.pTransformacion = new CTransformacionMundo();
        CDescEscenario desc = Globals.g_pMundo.GetDescEscenario(aBicho.m_nEscenario);
        if (desc == null || desc.GetEmv() == null)
        {
            return null;
        }
        CEscenarioMundoVisual mundo = desc.GetEmv();
        ModelRender.PreGeneratedMaskList resultado = new ModelRender.PreGeneratedMaskList();
        resultado.m_bichoName = aBicho.GetToken();
        resultado.m_lists = new ModelRender.PreGeneratedMaskListArray[4];
        int nLongitudMax = -1;
        for (uint uCamara = 0U; uCamara < 4U; uCamara++)
        {
            List<float> indices = new List<float>();
            CCamaraEscenarioVisual camara = mundo.GetCamara(uCamara);
            info.giro = TAngulo.MakeAnguloGrados(90f * uCamara);
            info.inclinacion = TAngulo.MakeAnguloGrados(40f);
            info.pTransformacion.Init(info.giro, info.inclinacion, TVector2.Zero);
            anObject.GenerarComparable(uCamara, info);
            CComparableVolume volumenObjeto = anObject.GetComparableVolume(uCamara);
            CVisorMundo.AddMascarasDetras(indices, camara, uCamara, info, volumenObjeto, allowOverlapping);
            resultado.m_lists[(int)uCamara].m_array = indices.ToArray();
            // The comparison is strict and the maximum starts at -1, so camera 0 is always
            // recorded, and among equal lengths the first camera wins.
            if (indices.Count > nLongitudMax)
            {
                nLongitudMax = indices.Count;
                resultado.m_longestListIndex = (int)uCamara;
            }
        }
        return resultado;
    }

    /// <summary>
    /// Same as the overload above, except the object volume is a cylinder of the given radius and
    /// height. The cylinder is placed at the creature's position and facing angle.
    /// </summary>
    public static ModelRender.PreGeneratedMaskList GenerateMaskList(CBicho aBicho, float aRadius, float aHeight, bool allowOverlapping)
    {
        CGraphicVolume cilindro = new CGraphicVolume();
        cilindro.InitCylinder(aRadius, aHeight);
        GE_TInfoCamaraEscenarioVisual info = new GE_TInfoCamaraEscenarioVisual();
        info.giro = TAngulo.c_ZeroAng;
        info.inclinacion = TAngulo.c_ZeroAng;
        info.pTransformacion = new CTransformacionMundo();
        CDescEscenario desc = Globals.g_pMundo.GetDescEscenario(aBicho.m_nEscenario);
        if (desc == null || desc.GetEmv() == null)
        {
            return null;
        }
        CEscenarioMundoVisual mundo = desc.GetEmv();
        ModelRender.PreGeneratedMaskList resultado = new ModelRender.PreGeneratedMaskList();
        resultado.m_bichoName = aBicho.GetToken();
        resultado.m_lists = new ModelRender.PreGeneratedMaskListArray[4];
        int nLongitudMax = -1;
        for (uint uCamara = 0U; uCamara < 4U; uCamara++)
        {
            List<float> indices = new List<float>();
            CCamaraEscenarioVisual camara = mundo.GetCamara(uCamara);
            info.giro = TAngulo.MakeAnguloGrados(90f * uCamara);
            info.inclinacion = TAngulo.MakeAnguloGrados(40f);
            info.pTransformacion.Init(info.giro, info.inclinacion, TVector2.Zero);
            CComparableVolume volumenObjeto = new CComparableVolume();
            cilindro.SetupComparable(volumenObjeto, aBicho.m_DescPos.Posicion, aBicho.GetAngulo(), info);
            CVisorMundo.AddMascarasDetras(indices, camara, uCamara, info, volumenObjeto, allowOverlapping);
            resultado.m_lists[(int)uCamara].m_array = indices.ToArray();
            if (indices.Count > nLongitudMax)
            {
                nLongitudMax = indices.Count;
                resultado.m_longestListIndex = (int)uCamara;
            }
        }
        return resultado;
    }

    /// <summary>
    /// Appends active mask load indices for one camera until the list holds 16. Each mask volume's
    /// comparable is freed before and after generation. That way it is built from this fixed-angle
    /// info, and no fixed-angle comparable stays cached for live callers such as GetMaskList.
    /// </summary>
    private static void AddMascarasDetras(List<float> indices, CCamaraEscenarioVisual camara, uint uCamara, GE_TInfoCamaraEscenarioVisual info, CComparableVolume volumenObjeto, bool allowOverlapping)
    {
        for (uint i = 0U; i < camara.GetNumMascarasVolumen() && indices.Count < 16; i++)
        {
            CMascarasVolumenCamara mascaraVolumen = camara.GetMascarasVolumen()[(int)i];
            mascaraVolumen.GetVolumen().LiberarComparable(uCamara);
            mascaraVolumen.GetVolumen().GenerarComparableSiNoEstaGenerado(uCamara, info);
            CComparableVolume volumenMascara = mascaraVolumen.GetVolumen().GetComparableVolume(uCamara);
            mascaraVolumen.GetVolumen().LiberarComparable(uCamara);
            if (volumenMascara == null || !volumenObjeto.AreComparable(volumenMascara))
                continue;

            CComparableVolume.TCompareResult resultado = volumenObjeto.Compare(volumenMascara);
            // With allowOverlapping, every result except INFRONT is accepted; without it, only
            // BEHIND is.
            if ((allowOverlapping && resultado != CComparableVolume.TCompareResult.INFRONT) || resultado == CComparableVolume.TCompareResult.BEHIND)
            {
                for (uint j = 0U; j < mascaraVolumen.GetNumMascaras() && indices.Count < 16; j++)
                {
                    CMascaraGrafica mascara = mascaraVolumen.GetMascara(j);
                    if (mascara.IsActiva())
                    {
                        indices.Add(mascara.GetLoadIndex());
                    }
                }
            }
        }
    }

	[SerializeField]
    private CLinkedListPtrIterator<CVisualDinamico> m_CVisualDinamico_Iter = new CLinkedListPtrIterator<CVisualDinamico>();

    [SerializeField]
    private CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional> m_CEscenarioMundoVisual_TNodoEscenarioAdicional_Iter = new CLinkedListPtrIterator<CEscenarioMundoVisual.TNodoEscenarioAdicional>();

    [SerializeField]
    public TRect m_viewRect;

    [SerializeField]
    public uint m_viewMaskLastUpdate = 305419896U;

    [SerializeField]
    CListaMascarasGraficas m_ListaMascarasVisualDinamico;

    [SerializeField]
    CVisorMundo.CListaMascarasEnVisor m_ListaMascarasEnVisor;

    public CTransformacionMundo m_TransformacionMundo;

    public CTransformacionVisor m_TransformacionVisor;

    [SerializeField]
    CInformacionRenderFondo3d m_InformacionRender;

    public TAngulo m_giro;

    public TAngulo m_inclinacion;

    public TVector2 m_vPivote;
    
    [SerializeField]
    private float m_fScalaMalla;

    [SerializeField]
    private float m_fScalaBitmap;

    [SerializeField]
    public int m_lastCameraIndex = -1;

    [SerializeField]
    private GE_TInfoCamaraEscenarioVisual m_info;

    [SerializeField]
    private TVectorI2 m_vSize;

    [SerializeField]
    CEscenarioMundoVisual m_pMundo;

    [SerializeField]
    CCamaraEscenarioVisual m_pCamara;

    [SerializeField]
    CCamaraFondo3d m_pCamara3d;

    [SerializeField]
    uint m_renderFlags;

    [SerializeField]
    TVector2 m_vSizeRectMapa;

    [SerializeField]
    uint m_uIndiceVisor;

    [SerializeField]
    bool m_bUsaYUV;
    
    [SerializeField]
    CVisorYUV m_pVisorYUV;
    
    [SerializeField]
    float m_fZoomYUV;
    
    [SerializeField]
    bool m_bDibujarFocos;

    private const int MAX_MASCARAS_POR_DINAMICO = 20;

    public const int RENDERQF_SCENERYVERYLOW = 0;

    public const int RENDERQF_SCENERYLOW = 1;

    public const int RENDERQF_SCENERYMED = 2;

    public const int RENDERQF_SCENERYHIGH = 3;

    /// <summary>
    /// Scenery quality takes bits 0 to 1, values 0 to 3.
    /// </summary>
    public const int RENDERQF_SCENERYMASK = 3;

    public const int RENDERQF_VISUALSVERYLOW = 0;

    public const int RENDERQF_VISUALSLOW = 4;

    public const int RENDERQF_VISUALSMED = 8;

    public const int RENDERQF_VISUALSHIGH = 12;

    /// <summary>
    /// Visual quality takes bits 2 to 3, values 0, 4, 8 and 12.
    /// </summary>
    public const int RENDERQF_VISUALSMASK = 12;

    public const int RENDERQF_TRACE_SCENERY_FLAT = 16;

    public const int RENDERQF_TRACE_VISUALS_FLAT = 32;

    public const int RENDERQF_TRACE_VISUALS_HUESOS = 64;

    /// <summary>
    /// Covers bits 4 to 7, which include the three trace flags above.
    /// </summary>
    public const int RENDERQF_TRACE_MASK = 240;

    public const int RENDERQF_FORCEREDRAW = 256;

    public const int RENDERQF_MOTION_BLUR = 4096;

    public const int RENDERQF_CLIP_FONDO3D = 8192;

    public const int RENDERF_ACTIVE = 0;

    /// <summary>
    /// The only bit IsActive tests; RENDERF_ACTIVE is its cleared state.
    /// </summary>
    public const int RENDERF_INACTIVE = 65536;

    /// <summary>
    /// Growable array of camera volume masks, reused across refreshes. Init resets only the count
    /// and keeps the array and its old entries.
    /// </summary>
    private class CListaMascarasEnVisor
    {
        public CListaMascarasEnVisor()
        {
            this.m_pMascaras = null;
            this.m_nMaxMascaras = 0U;
        }

        public void Init()
        {
            this.m_nMascaras = 0U;
        }

        public void AddMascara(CMascarasVolumenCamara pMask)
        {
            // The array starts null with a capacity of 0, so the first add allocates it. Each time
            // the list is full, it grows to count plus 20. Example: the 21st add (count 20,
            // capacity 20) copies into a new array of 40.
            if (this.m_nMascaras < this.m_nMaxMascaras)
            {
                this._AddMascara(pMask);
            }
            else
            {
                this._InsertMascara(pMask);
            }
            this.m_nMascaras += 1U;
        }

        public uint GetNumMascaras()
        {
            return this.m_nMascaras;
        }

        public CMascarasVolumenCamara GetMascara(uint i)
        {
            // Indexes the array directly; entries past GetNumMascaras may be left over from an
            // earlier fill.
            return this.m_pMascaras[(int)i];
        }

        public void _AddMascara(CMascarasVolumenCamara pMask)
        {
            this.m_pMascaras[(int)this.m_nMascaras] = pMask;
        }

        public void _InsertMascara(CMascarasVolumenCamara pMask)
        {
            this.m_nMaxMascaras = this.m_nMascaras + HEAP_GROW;
            CMascarasVolumenCamara[] nuevasMascaras = new CMascarasVolumenCamara[(int)this.m_nMaxMascaras];
            for (uint i = 0U; i < this.m_nMascaras; i += 1U)
            {
                nuevasMascaras[(int)i] = this.m_pMascaras[(int)i];
            }
            this.m_pMascaras = nuevasMascaras;
            this.m_pMascaras[(int)this.m_nMascaras] = pMask;
        }

        public CMascarasVolumenCamara[] m_pMascaras;

        private uint m_nMaxMascaras;

        private uint m_nMascaras;

        private const uint HEAP_GROW = 20U;
    }
}
