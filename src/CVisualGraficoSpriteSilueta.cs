/*
 * Keeps a friend or enemy silhouette outline on two kinds of Unity target: a zone outline
 * instantiated from a prefab for selection zones, and an OutlineRenderObject for models. Init
 * records the silhouette type and defaults. SetZoneOutline and SetOutlineRenderObject attach the
 * targets. The intensity, colour and height setters store their values and push them to whichever
 * targets are attached at the time of the call. End detaches both targets.
 */
using UnityEngine;

public class CVisualGraficoSpriteSilueta : CVisualGrafico
{
    private const int RUN_TYPE_TRANS = 0;
    private const int RUN_TYPE_ALIAS1 = 1;
    private const int RUN_TYPE_SOLID = 2;
    private const int RUN_TYPE_ALIAS2 = 3;
    private const int RUN_TYPE_MASK = 3;
    private const int PIXEL_TRANS = 0;
    private const int PIXEL_SOLID = 1;
    private const int MARGEN_ALTURA_GRADIENTE = 32;
    private const int ALTURA_GRADIENTE_DEFECTO = 128;

    //Tipo de silueta CNPC_SILUETA_AMIGO O CNPC_SILUETA_ENEMIGO
    private TipoSpriteSilueta m_TipoSilueta;
    //Es necesario regenerarla porque estamos en un frame distinto al de generaci√≥n
    private bool m_bNoGeneradoEsteTick;
    //Si con alias
    private bool m_bConAlias;
    //Si ignora detail
    private bool m_bIgnoraDetail;
    // mascaras
    private bool m_bEnmascarable;
    // Configurable
    private int m_iAltura;
    private int m_iIntensidad;
    // Control de la altura maxima
    private int m_iAlturaMaxima;

    private uint m_uRenderFlags;

    private ZoneOutlineInstance m_zoneOutline;

    private OutlineRenderObject m_modelRender;

    public override void End()
    {
        if(IsOk())
        {
            if(m_modelRender != null)
            {
                // The model renderer comes from the caller, so it is only reset to no outline and
                // released. The zone outline was created by SetZoneOutline and is destroyed.
                m_modelRender.SetOutline(OutlineType.NONE);
                m_modelRender = null;
            }

            if(m_zoneOutline != null)
            {
                UnityEngine.GameObject.Destroy(m_zoneOutline.gameObject);
                m_zoneOutline = null;
            }

            base.End();
        }
    }

    public int Init(TipoSpriteSilueta TipoSilueta)
    {
        // Earlier targets are released first. The fields are filled only when the base Init
        // returns 0, and the base result is returned unchanged.
        End();

        var iRes = base.Init();
        if(iRes == 0)
        {
            m_TipoSilueta = TipoSilueta;
            m_bEnmascarable = false;
            m_uRenderFlags = 5u;
            m_iAltura = 0;
            m_iIntensidad = 0;
            // Any value of 0 or below makes GetAlturaMaxima report the default gradient height.
            m_iAlturaMaxima = -1;
            m_bIgnoraDetail = false;
            m_bConAlias = Globals.g_pParametrosGlobales.GetPorIndice_Bool_SILUETAS_CON_ALIAS;
            SetTipoVisualGrafico(CVisualGrafico.TTipoVisualGrafico.VG_SPRITE_SILUETA);
        }
        return iRes;
    }

    public void SetEnmascarable(bool bEnmascarable)
    {
        m_bEnmascarable = bEnmascarable;
    }

    public void SetAltura(int iAltura)
    {
        m_iAltura = iAltura;

        if(m_modelRender != null)
        {
            // The height reaches only the model outline as its gradient; the zone outline does not
            // receive it.
            m_modelRender.SetOutlineGradient(iAltura);
        }
    }

    public void SetIntensidad(int iIntensidad)
    {
        m_iIntensidad = iIntensidad;
        // indicamos a la capa la nueva transparencia

        // de 0 (nada transparente 50%) a 31 (totalmente transparente)
        float fAlpha = (float)m_iIntensidad / (float)31;

        // The intensity becomes a fraction over 31, e.g. 31 gives 1.0 and 16 about 0.52; it is not
        // clamped here.
        if(m_zoneOutline != null)
        {
            m_zoneOutline.SetIntensity(fAlpha, false);
        }

        if(m_modelRender != null)
        {
            m_modelRender.SetOutlineStrength(fAlpha);
        }
    }

    public void SetColor(byte r, byte g, byte b)
    {
        // Each byte channel is mapped to 0..1, e.g. 128 gives about 0.502.
        float red = (float)r / 255f;
        float green = (float)g / 255f;
        float blue = (float)b / 255f;

        if(m_zoneOutline != null)
        {
            m_zoneOutline.SetColor(red, green, blue, false);
        }

        if(m_modelRender != null)
        {
            m_modelRender.SetOutlineColor(red, green, blue);
        }
    }

    public int GeneraSilueta(uint uIndiceVisor, CBitmap pBitmap, bool b16bpp, bool bIgnoraDetail)
    {
		return 0;
	}

    public uint GetRenderFlags()
    {
        return m_uRenderFlags;
    }

    public void SetRenderFlags(uint uFlags)
    {
        m_uRenderFlags = uFlags;
    }

    /// <summary>
    /// A stored maximum above 0 gets a 32-unit margin, e.g. 100 gives 132; 0 or less gives the
    /// default 128.
    /// </summary>
    public int GetAlturaMaxima()
    {
        if(m_iAlturaMaxima <= 0)
        {
            return ALTURA_GRADIENTE_DEFECTO;
        }
        return m_iAlturaMaxima + MARGEN_ALTURA_GRADIENTE;
    }

    public override bool CreateDrawObject(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, int iDetail = 0, bool bAdicional = false)
    {
        return true;
    }
    public override void Draw(CRenderContext rc, uint uIndiceVisor, GE_TInfoCamaraEscenarioVisual info, CTransformacionVisor trVisor, CContenedorMascarasGraficas pListaMascaras)
    {
    }
    private void DumpScanRLE16(byte[] pDest, ushort[] pData, uint uAncho)
    {
    }
    private void DumpScanRLE(byte[] pDest, byte[] pData, uint uAncho)
    {
    }

    private static int GeneraRLE(CZonaSeleccion pZona, CTransformacionMundo pTrans, CBitmapRLE pBitmap)
    {
        return 0;
    }

    public void SetZoneOutline(CZonaSeleccion aZone)
    {
        // The zone outline is created only on the first call, and only when the prefab exists and
        // contains a ZoneOutlineInstance. It is then named, linked back to this visual, and put on
        // the Models layer. Later calls reuse it.
        if(m_zoneOutline == null)
        {
            GameObject zoneOutlinePrefab = GameToUnity.GetZoneOutlinePrefab();
            
            if(zoneOutlinePrefab != null)
            {
                m_zoneOutline = GameToUnity.InstantiatePrefabInWorld(zoneOutlinePrefab, "POLY").GetComponentInChildren<ZoneOutlineInstance>();
            
                if(m_zoneOutline != null)
                {
                    m_zoneOutline.name = "Zone outline";
                    m_zoneOutline.SetVisualGrafico(this);

                    m_zoneOutline.gameObject.layer = LayerMask.NameToLayer("Models");
                }
            }
        }

        if(m_zoneOutline != null)
        {
            // Each call regenerates the outline shape from aZone; nothing is generated when no
            // outline instance could be created.
            aZone.GenerateOutline(m_zoneOutline);
        }
    }

    public void SetOutlineRenderObject(OutlineRenderObject anInstance)
    {
        if(m_modelRender != null)
        {
            // The previous model's outline is cleared before it is replaced, so only the latest
            // model carries this silhouette. Passing null just clears the old one.
            m_modelRender.SetOutline(OutlineType.NONE);
        }

        m_modelRender = anInstance;

        if(m_modelRender != null)
        {
            // Friend silhouettes get the good outline type; any other type gets the bad one.
            m_modelRender.SetOutline(m_TipoSilueta == TipoSpriteSilueta.SILUETA_AMIGO ? OutlineType.GOOD_SILUETA : OutlineType.BAD_SILUETA);
        }
    }
}
