/*
 * Drives a garage door that slides its sprite between two vertical offsets and opens or closes
 * auto-transfer sectors as it moves. Init reads the graphics data, builds the sprite and visual,
 * collects sectors from two scenario maps and sets the starting position. PostInit hands the door
 * state to the owning entity, prunes the sector list and applies the sector flags. Each Run moves
 * the door one unit while it is rising or lowering, re-evaluates the logical open state and
 * refreshes the sprite. Messages start the movement, and Serialise with PostCarga carry the state
 * across a save and rebuild the graphics after loading.
 */
using UnityEngine;

/// <summary>
/// Holds the door's state code, one of the PUERTAGARAJE_* values. PostInit passes this same
/// instance to the entity through SetTipoBicho, so whoever reads it there sees the live state.
/// </summary>
public class TPuertaGarajeInfo
{
    public uint m_uEstado;

    public uint GetEstado() => m_uEstado;
    public void SetEstado(uint uEstado) => m_uEstado = uEstado;
    /// <summary>
    /// savType returns the value to keep, so one call both writes the field when saving and fills
    /// it when loading.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_uEstado = _pRW.savType(m_uEstado);
    	return 0;
    }
};

/// <summary>
/// Per-view drawing data. The fields ending in 16 are fixed point with 16 fractional bits: a
/// starting x shifted left by 16, and an x slope per y line.
/// </summary>
public class TInfoVistaPuertaGaraje : ISavRWSerialise
{
    public string pszBitmap;
    public bool bActiva;
    /// <summary>
    /// Frame index in the four-frame sprite. It is -1 when the view is not configured.
    /// </summary>
    public int iVista;

	/// <summary>
	/// A value of -1 marks the view's cache as stale so the next GeneraPuertaRecortada call
	/// rebuilds it.
	/// </summary>
	public int iYCache;
    public int iXClipIni16;
    public int iPendiente16;

    public int iXAliasIni16;
    public int iYAliasIni;
    public int iPendienteAlias16;

    public CBitmap pBitmap;
    public CBitmap pBitmapRecortado;

    /// <summary>
    /// Fields must be read in the same order they were written. The bitmaps are not stored;
    /// PostCarga reloads them by name.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
    	pszBitmap = _pRW.savStandardSerialise(pszBitmap);
    	bActiva = _pRW.savType(bActiva);
    	iVista = _pRW.savType(iVista);
    	iYCache = _pRW.savType(iYCache);
    	iXClipIni16 = _pRW.savType(iXClipIni16);
    	iPendiente16 = _pRW.savType(iPendiente16);
    	iXAliasIni16 = _pRW.savType(iXAliasIni16);
    	iYAliasIni = _pRW.savType(iYAliasIni);
    	iPendienteAlias16 = _pRW.savType(iPendienteAlias16);
    	return 0;
    }
};

public class CComporPuertaGaraje : CCompor
{
    /// <summary>
    /// Run moves the door only in SUBIENDO and BAJANDO. ARRIBA and ABAJO are the resting states
    /// reached at m_iMaxY and m_iMinY.
    /// </summary>
    const uint PUERTAGARAJE_ARRIBA       = 0;
    const uint PUERTAGARAJE_ABAJO        = 1;
    const uint PUERTAGARAJE_SUBIENDO     = 2;
    const uint PUERTAGARAJE_BAJANDO      = 3;

	string m_pszGrl;
	int m_iEscenario;

	TAngulo m_Angulo;
    TVector3 m_vVolIni;
    TVector3 m_vVolEnd;
    float m_fVolLen;
    float m_fVolGrosor;
    float m_fVolAltura;

    /// <summary>
    /// Current slide offset. Motion keeps it between m_iMinY and m_iMaxY, and m_iMaxY is the raised
    /// position.
    /// </summary>
    int m_iOffsetY;
    int m_iMinY;
    int m_iMaxY;
    /// <summary>
    /// True while the offset is above the midpoint of the range. ActualizaEstado uses it to set or
    /// clear the sector flags.
    /// </summary>
    bool m_bAbiertaLogicamente;

    CGraphicsResourceLibrary m_pGRLib;
    CFrameSprite m_pFrameSprite;
    CVisualGraficoSprite m_pVisualGrafico;
    CVisualDinamico m_pVisualDinamico;

    TPuertaGarajeInfo m_Info = new TPuertaGarajeInfo();
    /// <summary>
    /// Two views whose configuration keys end in 0 and 1, for example BITMAP0 and BITMAP1.
    /// </summary>
    TInfoVistaPuertaGaraje[] m_InfoVistas = Arrays.NewArray<TInfoVistaPuertaGaraje>(2);

    /// <summary>
    /// Sectors whose auto-transfer flags follow the door. The iterator is shared by PostInit and
    /// ActualizaEstado, and each of them ends it before returning.
    /// </summary>
    CLinkedListPtr<TSector> m_SectoresAutotransfer = new CLinkedListPtr<TSector>();
    CLinkedListPtrIterator<TSector> m_TSector_Iter = new CLinkedListPtrIterator<TSector>();
    float m_spriteScale = 1;

    public CComporPuertaGaraje()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Calls End first so that re-initialising releases the previous setup. Each later stage runs
    /// only if the earlier stages returned 0.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        int iRetVal = 0;
        End();

        BorraVars();

        //
        // Llamamos al Init() de la clase base
        //
        iRetVal = base.Init(pMsb);

        //
        // Carga datos de grafico y recupera bitmaps
        //
        if(iRetVal == 0)
        {
            CargaDatosGraficos(pMsb);

            // Returns 1 when the GRL library or the scenario description is missing, which makes
            // the whole Init fail.
            iRetVal = CargaBitmapsGraficos();
        }
        if (iRetVal == 0)
        {
            // Points under SECTORES_AUTOTRANSFER0 are looked up in the ESCENARIO0 map, and points
            // under SECTORES_AUTOTRANSFER1 in the ESCENARIO1 map. Points that fall in no sector
            // are dropped, and a missing list or map skips that index.
            CMsb[] pSectoresAutotrans = Arrays.NewArray<CMsb>(2);
            CMapa[] pMapa = Arrays.NewArray<CMapa>(2);
            TSector pSector;

            pSectoresAutotrans[0] = pMsb.FindKey("SECTORES_AUTOTRANSFER0");
            pSectoresAutotrans[1] = pMsb.FindKey("SECTORES_AUTOTRANSFER1");
            pMapa[0] = Globals.g_pMundo.GetMapaSectoresByName(pMsb.FindKey("ESCENARIO0").GetStr());
            pMapa[1] = Globals.g_pMundo.GetMapaSectoresByName(pMsb.FindKey("ESCENARIO1").GetStr());
            for (int i = 0; i < 2; ++i)
            {
                if (pSectoresAutotrans[i] != null && pMapa[i] != null)
                {
                    uint uiLen = (uint)pSectoresAutotrans[i].GetNumIndexed();
                    for (uint u = 0; u < uiLen; ++u)
                    {
                        TVector3 vTmp = new TVector3();
                        pSectoresAutotrans[i].GetByIndex((int)u).GetVector3(ref vTmp);
                        if ((pSector = pMapa[i].FindSector3D(vTmp)) != null)
                        {
                            m_SectoresAutotransfer.InsUltimo(pSector);
                        }
                    }
                }
            }
        }
        //
        // Recupera estado
        //
        if(iRetVal == 0)
        {
            // With EMPIEZA_BAJADA the door starts down at m_iMinY and logically closed. Otherwise
            // it starts up at m_iMaxY and logically open.
            if(pMsb.FindKeyedBool("EMPIEZA_BAJADA", false))
            {
                m_Info.SetEstado(1);
                m_iOffsetY = m_iMinY;
                m_bAbiertaLogicamente = false;
            }
            else
            {
                m_Info.SetEstado(0);
                m_iOffsetY = m_iMaxY;
                m_bAbiertaLogicamente = true;
            }
        }

        return iRetVal;
    }

    /// <summary>
    /// Keeps only sectors that have auto-transfer info in the world and are themselves pedestrian
    /// or vehicle auto-transfer sectors. It then applies the flags for the initial logical state.
    /// </summary>
    public override void PostInit()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_PUERTA_GARAJE, m_Info);

        // Limpia lista de sectores autotransfer a los que realmente no afecta
        TSector pSector;
        m_TSector_Iter.Set(m_SectoresAutotransfer, true);
        while (!m_TSector_Iter.IsAtEnd)
        {
            pSector = (TSector)m_TSector_Iter;
            CAutoTransfers.TATInfo tatInfo = Globals.g_pMundo.GetAutoTransferInfo(pSector);
            bool elim = true;
            if (tatInfo != null)
            {
                if (pSector.EsAutoTransferPeatones() || pSector.EsAutoTransferVehiculos())
                {
                    elim = false;
                }
            }

            // The iterator is incremented only when the sector is kept; a removed sector goes
            // through BorraAct instead.
            if(elim) m_TSector_Iter.BorraAct();
            else m_TSector_Iter++;
        }
        m_TSector_Iter.End();

        ActualizaEstado();
    }

    /// <summary>
    /// After loading, rebuilds the bitmaps, sprite and visual from the restored names and volume
    /// data. It forces each active view's cache stale, reapplies the restored offset and reapplies
    /// the sector flags for the loaded logical state.
    /// </summary>
    public override void PostCarga()
    {
        CargaBitmapsGraficos();
        for (int i = 0; i < 2; ++i)
        {
            TInfoVistaPuertaGaraje pInfoVista = m_InfoVistas[i];
            if(pInfoVista.bActiva)
            {
                pInfoVista.iYCache = -1; //Para que genere cache
                GeneraPuertaRecortada(pInfoVista, m_iOffsetY);
                m_pFrameSprite.SetBitmap((uint)pInfoVista.iVista, m_InfoVistas[i].pBitmapRecortado);
            }
        }
        //Actualiza vista
        m_pVisualGrafico.SetFrameData(m_pFrameSprite, TAngulo.c_ZeroAng, 0);
        ActualizaEstado();
    }
    /// <summary>
    /// Does nothing unless the component is in a valid state, so calling it before Init is
    /// harmless.
    /// </summary>
    public override void End()
    {
        if(IsOk())
        {
            LiberaVars();
            //
            // Llamamos al End de la clase base
            //
            base.End();
        }
    }
    public override void Run()
    {
        int iMedio;
        uint uEstado = m_Info.m_uEstado;

        switch(uEstado)
        {
        case PUERTAGARAJE_SUBIENDO:
            Run_Subiendo();
            break;

        case PUERTAGARAJE_BAJANDO:
            Run_Bajando();
            break;
        }

        //
        // Por si cambiamos al estado logico
        iMedio = m_iMinY + ((m_iMaxY - m_iMinY) >> 1);
        // Example: with min 0 and max 100 the midpoint is 50. An offset of 49 closes the door
        // logically and 51 opens it, while exactly 50 keeps the current state. Sector flags change
        // only on these transitions.
        if(m_iOffsetY < iMedio && m_bAbiertaLogicamente == true)
        {
            m_bAbiertaLogicamente = false;
            ActualizaEstado();
        }
        else if(m_iOffsetY > iMedio && m_bAbiertaLogicamente == false)
        {
            m_bAbiertaLogicamente = true;
            ActualizaEstado();
        }
        //
        // Actualizamos puerta
        for (int i = 0; i < 2; ++i)
        {
            TInfoVistaPuertaGaraje pInfoVista = m_InfoVistas[i];
            if(pInfoVista.bActiva)
            {
                GeneraPuertaRecortada(pInfoVista, m_iOffsetY);
                m_pFrameSprite.SetBitmap((uint)pInfoVista.iVista, m_InfoVistas[i].pBitmapRecortado);
            }
        }
        //Actualiza vista
        m_pVisualGrafico.SetFrameData(m_pFrameSprite, TAngulo.c_ZeroAng, 0);
    }
    /// <summary>
    /// Only sets the state; the movement starts on the next Run. cont.m_bool reports the message as
    /// handled.
    /// </summary>
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        MsgTypeContainer cont = objParam as MsgTypeContainer;
        switch(iMensaje)
        {
            case (int)TMensaje.MSG_APAGATE:
            {
                m_Info.SetEstado(PUERTAGARAJE_BAJANDO);
                cont.m_bool = true;
            }
            break;
            case (int)TMensaje.MSG_ENCIENDETE:
            {
                m_Info.SetEstado(PUERTAGARAJE_SUBIENDO);
                cont.m_bool = true;
            }
            break;

            default:
            break;
        }
    }
    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }
    public override void Detach()
    {
    }
    /// <summary>
    /// Clears the graphics references and marks both views inactive with stale caches. Init calls
    /// it, and so does Serialise before reading.
    /// </summary>
    public void BorraVars()
    {
        m_iOffsetY = 0;

        m_pGRLib = null;

        m_pFrameSprite = null;
        m_pVisualGrafico = null;
        m_pVisualDinamico = null;

        for (int i = 0; i < 2; ++i)
        {
            m_InfoVistas[i].bActiva = false;
            m_InfoVistas[i].pszBitmap = "";
            m_InfoVistas[i].pBitmap = null;
            m_InfoVistas[i].pBitmapRecortado = null;
            m_InfoVistas[i].iYCache = -1; //Guarda en cache la puera
        }
    }
    public void LiberaVars()
    {
        LiberaVarsGraficos();
    }
    /// <summary>
    /// Moves one unit per Run. Example: from min 0 to max 40 the door takes 40 ticks, and the state
    /// becomes ARRIBA on the tick the offset reaches 40.
    /// </summary>
    private void Run_Subiendo()
    {
        ++m_iOffsetY;
        if(m_iOffsetY >= m_iMaxY)
        {
            m_Info.SetEstado(PUERTAGARAJE_ARRIBA);
        }
    }
    private void Run_Bajando()
    {
        --m_iOffsetY;
        if(m_iOffsetY <= m_iMinY)
        {
            m_Info.SetEstado(PUERTAGARAJE_ABAJO);
        }
    }
    /// <summary>
    /// For each tracked sector, applies the first mask when its info reports pedestrian
    /// auto-transfer and the second when it reports vehicle auto-transfer. Open activates the masks
    /// and closed deactivates them. Nothing happens without a sector changer.
    /// </summary>
    private void ActualizaEstado()
    {
        CCambiaSectores pCambiaSectores = Globals.g_pMundo.GetCambiaSectores();
        if(pCambiaSectores != null)
        {
            // Abre o cierra los sectores que proceda si no estuviera ya abierto / cerrado
            TSector pSector;

            m_TSector_Iter.Set(m_SectoresAutotransfer, true);
            while (!m_TSector_Iter.IsAtEnd)
            {
                pSector = (TSector)m_TSector_Iter;
                CAutoTransfers.TATInfo tatInfo = Globals.g_pMundo.GetAutoTransferInfo(pSector);
                if (m_bAbiertaLogicamente == true)
                {
                    if (tatInfo != null && tatInfo.AutoTransferPeatones() == true)
                    {
                        pCambiaSectores.ActivaFlags(pSector, 0x00800000u);
                    }
                    if (tatInfo != null && tatInfo.AutoTransferVehiculos() == true)
                    {
                        pCambiaSectores.ActivaFlags(pSector, 0x01000000u);
                    }
                }
                else
                {
                    if (tatInfo != null && tatInfo.AutoTransferPeatones() == true)
                    {
                        pCambiaSectores.DesactivaFlags(pSector, 0x00800000u);
                    }
                    if (tatInfo != null && tatInfo.AutoTransferVehiculos() == true)
                    {
                        pCambiaSectores.DesactivaFlags(pSector, 0x01000000u);
                    }
                }
                m_TSector_Iter++;
            }
            m_TSector_Iter.End();
        }
    }
    /// <summary>
    /// Only reads data; no graphics objects are built here. The volume length is the 2D distance
    /// between the two points, so (0,0) to (30,40) gives 50.
    /// </summary>
    private void CargaDatosGraficos(CMsb pMsb)
    {
        m_pszGrl = pMsb.FindKeyedStr("GRL", "");
        m_pGRLib = Globals.g_pJuego.GetGestorLibreriasGRL().GetLib(m_pszGrl);

        for (int i = 0; i < 2; ++i)
        {
            CargaDatosInfoVista(pMsb, i);
        }

        m_iMinY = pMsb.FindKeyedInt("DESP_MIN_Y", 0);
        m_iMaxY = pMsb.FindKeyedInt("DESP_MAX_Y", 0);

        string pszEscenario;
        pszEscenario = pMsb.FindKey("POS").FindKeyedStr("ESC", "");
        m_iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszEscenario);

        pMsb.FindKeyedVector3("VOL_POSINI", ref m_vVolIni);
        pMsb.FindKeyedVector3("VOL_POSEND", ref m_vVolEnd);
        m_fVolLen = GlobalMembers.ModVector(new TVector2(m_vVolEnd.x - m_vVolIni.x,
                                              m_vVolEnd.y - m_vVolIni.y));
        m_fVolAltura = pMsb.FindKeyedFloat("VOL_ALTURA", 0.0f);
        m_fVolGrosor = pMsb.FindKeyedFloat("VOL_GROSOR", 5.0f);

        // The angle is the direction from VOL_POSINI to VOL_POSEND less 90 degrees.
        // CargaBitmapsGraficos lays the polygon's length along its local y axis.
        m_Angulo.SetAtan2(m_vVolEnd.y - m_vVolIni.y, m_vVolEnd.x - m_vVolIni.x);
        m_Angulo.SetResta(m_Angulo, TAngulo.c_90_Ang);
    }
    /// <summary>
    /// Reloads the library from m_pszGrl, because after a load only the name and the scenario id
    /// are restored.
    /// </summary>
    private int CargaBitmapsGraficos()
    {
        //ÑapaScale
        m_spriteScale = 1.0f;
        // Only the entity with this token, in this directory and mission, gets a 0.75 target
        // vertical scale, which GeneraPuertaRecortada applies.
        if (Globals.g_pGlobalInfo.GetDirectorio() == "SB" && 
            Globals.g_pGlobalInfo.GetMision() == "SB" &&
            m_pBicho != null &&
            m_pBicho.GetToken() == "SB_PG_09")
        {
            m_spriteScale = .75f;
        }
        int iRetVal = 1;
        m_pGRLib = Globals.g_pJuego.GetGestorLibreriasGRL().GetLib(m_pszGrl);
        CDescEscenario pDescEscenario = Globals.g_pMundo.GetDescEscenario(m_iEscenario);
        if(m_pGRLib != null && pDescEscenario != null && pDescEscenario.GetEmv() != null)
        {
            for (int i = 0; i < 2; ++i)
            {
                CargaBitmapsInfoVista(i);
            }

            m_pFrameSprite = new CFrameSprite();
            // All four frames start empty. Each active view later fills the frame given by its
            // iVista value.
            m_pFrameSprite.Init(4);
            m_pFrameSprite.SetBitmap(0, null);
            m_pFrameSprite.SetBitmap(1, null);
            m_pFrameSprite.SetBitmap(2, null);
            m_pFrameSprite.SetBitmap(3, null);

            m_pVisualGrafico = new CVisualGraficoSprite("");
            m_pVisualGrafico.Init();
            m_pVisualGrafico.SetFrameData(m_pFrameSprite, TAngulo.c_ZeroAng, 0);

            // The visual is placed at VOL_POSINI and rotated by m_Angulo. Its collision volume is
            // a grosor-by-length rectangle capped at VOL_ALTURA.
            m_pVisualDinamico = pDescEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_PREFERENTE);
            m_pVisualDinamico.SetNumVisualesGraficos(1);
            m_pVisualDinamico.SetPos(m_vVolIni);
            m_pVisualDinamico.SetAngle(m_Angulo);

            {
                CGraphicVolume pVolume = m_pVisualDinamico.GetVolume();
                if (pVolume != null)
                {
                    pVolume.InitPolygon(4);
                    pVolume.SetVertex(0, TVector2.Zero);
                    pVolume.SetVertex(1, new TVector2(m_fVolGrosor, 0.0f));
                    pVolume.SetVertex(2, new TVector2(m_fVolGrosor, m_fVolLen));
                    pVolume.SetVertex(3, new TVector2(0.0f, m_fVolLen));
                    pVolume.SetHorizontalCap(m_fVolAltura);
                }
            }

            m_pVisualDinamico.SetVisualGrafico(m_pVisualGrafico, 0);

            iRetVal = 0;
        }

        return iRetVal;
    }

    /// <summary>
    /// A view becomes active only when its bitmap name is non-empty and VISTABITMAPn is not -1.
    /// Example: XCLIPINI 10, XCLIPEND 20, YCLIPINI 0, YCLIPEND 40 gives iXClipIni16 = 655360 and
    /// iPendiente16 = (10&lt;&lt;16)/40 = 16384, which is 0.25 per line. A zero height gives a
    /// slope of 0 instead of dividing by zero.
    /// </summary>
    private void CargaDatosInfoVista(CMsb pMsb, int iNum)
    {
        TInfoVistaPuertaGaraje pInfoVista = m_InfoVistas[iNum];

        string pszKeyBitmap = $"BITMAP{iNum:D}";
        pInfoVista.pszBitmap = pMsb.FindKeyedStr(pszKeyBitmap,"");
        string pszKeyVista = $"VISTABITMAP{iNum:D}";
        pInfoVista.iVista = pMsb.FindKeyedInt(pszKeyVista, -1);
        if (pInfoVista.pszBitmap.Length > 0 && pInfoVista.iVista != -1)
        {
            pInfoVista.bActiva = true;
            pInfoVista.iYCache = -1; //Para que genere cache
            pszKeyVista = $"XCLIPINI{iNum:D}";
            int xClipini = pMsb.FindKeyedInt(pszKeyVista, 0);
            pszKeyVista = $"XCLIPEND{iNum:D}";
            int xClipEnd = pMsb.FindKeyedInt(pszKeyVista, 0);
            pszKeyVista = $"YCLIPINI{iNum:D}";
            int yClipini = pMsb.FindKeyedInt(pszKeyVista, 0);
            pszKeyVista = $"YCLIPEND{iNum:D}";
            int yClipLen = (pMsb.FindKeyedInt(pszKeyVista, 0) - yClipini);

            pInfoVista.iXClipIni16 = (xClipini << 16);
            pInfoVista.iPendiente16 = yClipLen != 0 ? (((xClipEnd - xClipini) << 16) / yClipLen) : 0;

            pszKeyVista = $"XALIASINI{iNum:D}";
            int xPosini = pMsb.FindKeyedInt(pszKeyVista, 0);
            pszKeyVista = $"XALIASEND{iNum:D}";
            int xPosEnd = pMsb.FindKeyedInt(pszKeyVista, 0);
            pszKeyVista = $"YALIASINI{iNum:D}";
            int yPosini = pMsb.FindKeyedInt(pszKeyVista, 0);
            pszKeyVista = $"YALIASEND{iNum:D}";
            int yPosLen = (pMsb.FindKeyedInt(pszKeyVista, 0) - yPosini);

            pInfoVista.iXAliasIni16 = (xPosini << 16);
            pInfoVista.iYAliasIni = yPosini;
            pInfoVista.iPendienteAlias16 = yPosLen != 0 ? (((xPosEnd - xPosini) << 16) / yPosLen) : 0;
        }
    }
    /// <summary>
    /// The cropped bitmap starts as the same object as the full bitmap.
    /// </summary>
    private void CargaBitmapsInfoVista(int iNum)
    {
        TInfoVistaPuertaGaraje pInfoVista = m_InfoVistas[iNum];
        if (m_pGRLib != null && pInfoVista.bActiva)
        {
            pInfoVista.pBitmap = m_pGRLib.GetBitmapByName(pInfoVista.pszBitmap);

            if (Globals.g_pMundo != null)
            {
                Globals.g_pMundo.GetGestorEscenarios().GetLuzAmbienteSoportada();
            }

            pInfoVista.pBitmapRecortado = pInfoVista.pBitmap;
        }
    }
    /// <summary>
    /// Drops the sprite and deactivates the views so that Run and PostCarga skip them.
    /// </summary>
    private void LiberaVarsGraficos()
    {
        m_pFrameSprite = null;
        for (int i = 0; i < 2; ++i)
        {
            m_InfoVistas[i].bActiva = false;
            m_InfoVistas[i].pBitmapRecortado = null;
        }
    }

    /// <summary>
    /// Moves the sprite along z by the offset instead of cropping the bitmap. With a scale other
    /// than 1, for example offset 20 in a 0..40 range and a scale of 0.75: t is 0.5, Mathf.Lerp
    /// gives 0.875, and the y scale becomes the world scale times 0.875.
    /// </summary>
    void GeneraPuertaRecortada(TInfoVistaPuertaGaraje pInfoVista, int iOffsetY)
    {
        if(m_pVisualGrafico != null)
        {
            var pos = new TVector3(0, 0, iOffsetY);//ÑapaScale: ahora está en y en escena -> z en sprite
            m_pVisualGrafico.SetDrawOffSet(pos);
            if (m_spriteScale != 1) {
                float lerp = (float)iOffsetY / (float)(m_iMaxY - m_iMinY);
                float auxScale = Mathf.Lerp(1, m_spriteScale, lerp);
                var scale = OriginalGame.Instance().m_worldScale;
                m_pVisualGrafico.GetSpriteInstance().SetScale(new Vector3(scale, scale * auxScale, scale));
            }
        }
    }

	/// <summary>
	/// On read, clears the state first. Fields are handled only when the base component is valid,
	/// in a fixed order that must stay the same for saving and loading.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            BorraVars();
        }
    	base.Serialise(_pRW);
    	if(IsOk())
    	{
    		m_Info.Serialise(_pRW);
    		m_InfoVistas = _pRW.savSerialiseArray(m_InfoVistas);
    		m_pszGrl = _pRW.savStandardSerialise(m_pszGrl);
    		m_iEscenario = _pRW.savType(m_iEscenario);
    		m_Angulo = _pRW.savType(m_Angulo);
    		m_vVolIni = _pRW.savType(m_vVolIni);
    		m_vVolEnd = _pRW.savType(m_vVolEnd);
    		m_fVolLen = _pRW.savType(m_fVolLen);
    		m_fVolGrosor = _pRW.savType(m_fVolGrosor);
    		m_fVolAltura = _pRW.savType(m_fVolAltura);
    		m_iOffsetY = _pRW.savType(m_iOffsetY);
    		m_iMinY = _pRW.savType(m_iMinY);
    		m_iMaxY = _pRW.savType(m_iMaxY);
    		m_bAbiertaLogicamente = _pRW.savType(m_bAbiertaLogicamente);

    		_pRW.SavSerialisePtrList(m_SectoresAutotransfer);
        }

        return 0;
    }
}
