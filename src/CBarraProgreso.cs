/*
 * Tracks loading progress as weighted stages and reports the running percentage to GameUIManager
 * as a fraction. Init must run first to create the resource library. Inicio then selects one of
 * three static stage tables and resets the counters; the mission overload first tries a mosaic
 * layout through CargarMosaico and CargarBitmaps. Each Set closes the previous stage with its full
 * weight and adds part of the current one. Fin pins the total at 100 and ends the libraries.
 */
using System.Resources;

public class CBarraProgreso
{
	/// <summary>
	/// CM, CP and GP (0, 1, 2) pick the table. Each group's stage members restart at 0, so they
	/// index that table directly. CM_ULTIMO, CP_ULTIMO and GP_ULTIMO (8, 10, 9) equal the table
	/// lengths. Values overlap, so CM also equals each group's first stage.
	/// </summary>
	public enum InternalEnum
	{
		CM,
		CP,
		GP,
		CM_CARGAMSBFILE = 0,
		CM_VARIOS,
		CM_SECTORES,
		CM_ESCENARIOS,
		CM_BICHOS,
		CM_ENTES,
		CM_INTENDENCIA,
		CM_SUPRAINTERFAZ,
		CM_ULTIMO,
		CP_CARGABINARYFILE = 0,
		CP_VARIOS,
		CP_SECTORES,
		CP_ESCENARIOS,
		CP_BICHOS,
		CP_LISTASBICHOS,
		CP_ENTES,
		CP_LISTAENTES,
		CP_INTENDENCIA,
		CP_SUPRAINTERFAZ,
		CP_ULTIMO,
		GP_SISTEMAVENTANAS = 0,
		GP_ESCENARIOS,
		GP_BICHOS,
		GP_LISTASBICHOS,
		GP_ENTES,
		GP_LISTAENTES,
		GP_SUPRAINTERFAZ,
		GP_GVENTANASVISOR,
		GP_ESCRIBIENDODISCO,
		GP_ULTIMO
	}

	/// <summary>
	/// One mosaic tile: a bitmap from the mission graphics library and its position, filled by
	/// CargarBitmaps.
	/// </summary>
	private class TBitmapMosaico
	{
		public CBitmap pBitmap;

		public int x;

		public int y;

		public TBitmapMosaico()
		{
		}
	}

	private bool m_bOk;

	private CInfoBarraProgreso[] m_pTablaActual;

	/// <summary>
	/// Percent banked from finished stages: the full weight of each stage that Set has moved past.
	/// </summary>
	private int m_iTotalAcumulado;

	/// <summary>
	/// Current stage index in m_pTablaActual, or -1 before the first Set.
	/// </summary>
	private int m_iLastIndice;

	private int m_iTotalLastIndice;

	/// <summary>
	/// Active group as an int. It is -1 after BorraVars or Fin, which stops Set from updating the
	/// stage totals.
	/// </summary>
	private int m_iTipo;

	private int m_iIndicePorDefecto;

	private CGraphicsResourceLibrary m_pResourceLibrary;

	private bool m_bRefrescarRed;

	private int m_iPorcRefrescoRed_Ant;

	private bool m_bTipoMosaico;

	private CGraphicsResourceLibrary m_pResourceLibraryMosaico;

	private TBitmapMosaico[] m_aTablaBitmapsMosaico;

	private CBitmap m_pFondo;

	private int m_NumBitmapsMosaico;

	private string m_pszDirMision;

	private string m_pszMissionName;

	private CBitmap m_pFondoBarra;

	private CBitmap m_pBarra;

	/// <summary>
	/// Weights in percent, ordered as the CM_ members; these add up to 100, as do the CP weights.
	/// </summary>
	private static CInfoBarraProgreso[] m_Tabla_CM = new CInfoBarraProgreso[8]
	{
		new CInfoBarraProgreso("CARGAMSBFILE", 10),
		new CInfoBarraProgreso("VARIOS", 5),
		new CInfoBarraProgreso("SECTORES", 10),
		new CInfoBarraProgreso("ESCENARIOS", 25),
		new CInfoBarraProgreso("BICHOS", 30),
		new CInfoBarraProgreso("ENTES", 5),
		new CInfoBarraProgreso("INTENDENCIA", 5),
		new CInfoBarraProgreso("SUPRAINTERFAZ", 10)
	};

	private static CInfoBarraProgreso[] m_Tabla_CP = new CInfoBarraProgreso[10]
	{
		new CInfoBarraProgreso("CARGABINARYFILE", 5),
		new CInfoBarraProgreso("VARIOS", 5),
		new CInfoBarraProgreso("SECTORES", 10),
		new CInfoBarraProgreso("ESCENARIOS", 25),
		new CInfoBarraProgreso("BICHOS", 30),
		new CInfoBarraProgreso("LISTASBICHOS", 2),
		new CInfoBarraProgreso("ENTES", 5),
		new CInfoBarraProgreso("LISTAENTES", 3),
		new CInfoBarraProgreso("INTENDENCIA", 5),
		new CInfoBarraProgreso("SUPRAINTERFAZ", 10)
	};

	private static CInfoBarraProgreso[] m_Tabla_GP = new CInfoBarraProgreso[9]
	{
		new CInfoBarraProgreso("SISTEMAVENTANAS", 5),
		new CInfoBarraProgreso("ESCENARIOS", 10),
		new CInfoBarraProgreso("BICHOS", 40),
		new CInfoBarraProgreso("LISTASBICHOS", 5),
		new CInfoBarraProgreso("ENTES", 15),
		new CInfoBarraProgreso("LISTAENTES", 5),
		new CInfoBarraProgreso("SUPRAINTERFAZ", 10),
		new CInfoBarraProgreso("GVENTANASVISOR", 5),
		new CInfoBarraProgreso("ESCRIBIENDODISCO", 10)
	};

	public CBarraProgreso()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Returns 0 when ready and 1 otherwise. Because it calls End and then BorraVars first, a
	/// second Init starts from fresh counters and a new library.
	/// </summary>
	public int Init()
	{
		int iError = 0;
		End();
		BorraVars();
		m_pResourceLibrary = new CGraphicsResourceLibrary();
		if (iError == 0)
		{
			m_bOk = true;
		}
		else
		{
			LiberaVars();
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public void End()
	{
		if (m_bOk)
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
	/// Uses m_pResourceLibrary, so Init must come first. CM and CP switch network refresh tracking
	/// on; GP leaves m_bRefrescarRed as it was.
	/// </summary>
	public void Inicio(InternalEnum iTipo)
	{
		m_bTipoMosaico = false;
		m_pTablaActual = null;
		m_iLastIndice = -1;
		m_iTotalLastIndice = 0;
		m_iTotalAcumulado = 0;
		switch (iTipo)
		{
		case InternalEnum.CM:
			m_pTablaActual = m_Tabla_CM;
			m_bRefrescarRed = true;
			break;
		case InternalEnum.CP:
			m_pTablaActual = m_Tabla_CP;
			m_bRefrescarRed = true;
			break;
		case InternalEnum.GP:
			m_pTablaActual = m_Tabla_GP;
			break;
		}
		m_iTipo = (int)iTipo;
		m_pResourceLibrary.Init("DATA\\INTERFAZ\\SAVELOAD.GRL");
		Draw();
	}

	/// <summary>
	/// Needs the application manager, both strings, a mission found in the campaign and a non-empty
	/// progress file name. For example, directory M01 with file CARGA.MSB gives
	/// DATA\MISIONES\M01\CARGA.MSB. Any failure, including CargarMosaico returning false, falls
	/// back to the plain Inicio.
	/// </summary>
	public void Inicio(InternalEnum iTipo, string pszDirMision, string pszMissionName)
	{
		string pszFichCarga = "";
		m_bTipoMosaico = false;
		m_pszDirMision = pszDirMision;
		m_pszMissionName = pszMissionName;
		if (Globals.g_pGestorAplicacion != null && pszDirMision != null && pszMissionName != null)
		{
			CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
			if (campaign != null)
			{
				int iMision = campaign.FindMision(pszMissionName, pszDirMision);
				if (iMision != -1)
				{
					CCampaign.TInfoMision infoMision = campaign.GetInfoMision(iMision);
					if (infoMision.m_sFichProgresoCarga.Length > 0)
					{
						pszFichCarga = $"{"DATA\\MISIONES\\"}{pszDirMision}\\{infoMision.m_sFichProgresoCarga}";
						m_bTipoMosaico = CargarMosaico(ref pszDirMision, ref pszFichCarga);
					}
				}
			}
		}
		// Same reset as the plain Inicio, but without reinitialising the SAVELOAD library, which
		// CargarMosaico has already done.
		if (m_bTipoMosaico)
		{
			m_pTablaActual = null;
			m_iLastIndice = -1;
			m_iTotalLastIndice = 0;
			m_iTotalAcumulado = 0;
			switch (iTipo)
			{
			case InternalEnum.CM:
				m_pTablaActual = m_Tabla_CM;
				break;
			case InternalEnum.CP:
				m_pTablaActual = m_Tabla_CP;
				break;
			case InternalEnum.GP:
				m_pTablaActual = m_Tabla_GP;
				break;
			}
			m_iTipo = (int)iTipo;
			DrawMosaico();
		}
		else
		{
			Inicio(iTipo);
		}
	}

	/// <summary>
	/// Afterwards Set reports a full bar. SetPorDefecto does nothing until SetIndicePorDefecto is
	/// called again, since Inicio does not restore the default index.
	/// </summary>
	public void Fin()
	{
		m_iTotalLastIndice = 0;
		m_iTotalAcumulado = 100;
		m_bRefrescarRed = true;
		m_iPorcRefrescoRed_Ant = 0;
		m_iTipo = -1;
		m_pTablaActual = null;
		m_iLastIndice = -1;
		m_iIndicePorDefecto = -1;
		m_pResourceLibrary.End();
		if (m_pResourceLibraryMosaico != null)
		{
			m_pResourceLibraryMosaico.End();
		}
	}

	public void FadeOut()
	{
	}

	/// <summary>
	/// The current stage counts weight * iPorcentaje / 100 in integer arithmetic. With CM, Set(CM,
	/// CM_CARGAMSBFILE, 50) gives 10*50/100 = 5, reported as 0.05. A following Set(CM, CM_SECTORES,
	/// 40) banks 10 and adds 4, reporting 0.14. A skipped stage, CM_VARIOS here, never adds its
	/// weight. With a different iTipo the stored totals are still reported.
	/// </summary>
	public void Set(InternalEnum iTipo, InternalEnum iIndice, int iPorcentaje = 100)
	{
		if (m_iTipo == (int)iTipo && m_pTablaActual != null)
		{
			if (m_iLastIndice != (int)iIndice)
			{
				if (m_iLastIndice != -1)
				{
					m_iTotalAcumulado += m_pTablaActual[m_iLastIndice].m_iPorciento;
				}
				m_iLastIndice = (int)iIndice;
			}
			m_iTotalLastIndice = m_pTablaActual[m_iLastIndice].m_iPorciento * iPorcentaje / 100;
		}
		int iTotal = m_iTotalAcumulado + m_iTotalLastIndice;
		GameUIManager.SetLoadingBar(iTotal / 100f);
		// Moves the refresh mark only after the total has grown by more than 2 points since the
		// last mark.
		if (m_bRefrescarRed && iTotal - m_iPorcRefrescoRed_Ant > 2)
		{
			m_iPorcRefrescoRed_Ant = iTotal;
		}
	}

	/// <summary>
	/// Does nothing until both the active group and the default stage index are set.
	/// </summary>
	public void SetPorDefecto(int iPorcentaje = 100)
	{
		if (m_iTipo != -1 && m_iIndicePorDefecto != -1)
		{
			Set((InternalEnum)m_iTipo, (InternalEnum)m_iIndicePorDefecto, iPorcentaje);
		}
	}

	public void SetIndicePorDefecto(InternalEnum iIndicePorDefecto)
	{
		m_iIndicePorDefecto = (int)iIndicePorDefecto;
	}

	public void Draw()
	{
	}

	private void BorraVars()
	{
		m_pTablaActual = null;
		m_iTotalAcumulado = 0;
		m_iLastIndice = -1;
		m_iTotalLastIndice = 0;
		m_iTipo = -1;
		m_pResourceLibrary = null;
		m_iIndicePorDefecto = -1;
		m_bRefrescarRed = true;
		m_bTipoMosaico = false;
		m_pResourceLibraryMosaico = null;
		m_aTablaBitmapsMosaico = null;
		m_NumBitmapsMosaico = 0;
		m_pszDirMision = null;
		m_pszMissionName = null;
		m_iPorcRefrescoRed_Ant = 0;
	}

	private void LiberaVars()
	{
		m_pResourceLibrary = null;
		m_pResourceLibraryMosaico = null;
		m_aTablaBitmapsMosaico = null;
	}

	/// <summary>
	/// Reads FICHERO_GRAFICOS from the progress file to open the mission graphics library. It also
	/// reinitialises the SAVELOAD library to get the bar background and fill bitmaps. It returns
	/// true only if that graphics library is usable, a FONDO key exists and CargarBitmaps succeeds
	/// on GRAFICOS. A loaded file is unloaded on every return path.
	/// </summary>
	private bool CargarMosaico(ref string pszDirMision, ref string pszFichCarga)
	{
		bool result = false;
		CInfoCMsb cInfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(pszFichCarga, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE);
		CMsb cMsb = null;
		m_pFondoBarra = null;
		m_pBarra = null;
		if (cInfoCMsb != null)
		{
			CMsb msbCarga = cInfoCMsb.GetMsb();
			if (msbCarga != null)
			{
				string nombreGraficos = null;
				cMsb = msbCarga.FindKey("FICHERO_GRAFICOS");
				if (cMsb != null)
				{
					nombreGraficos = cMsb.GetStr();
				}
				if (nombreGraficos != null)
				{
					string pszFichGraficos = string.Format("{0}{1}\\{2}", "DATA\\MISIONES\\", pszDirMision, nombreGraficos);
					m_pResourceLibraryMosaico = null;
					m_pResourceLibraryMosaico = new CGraphicsResourceLibrary();
					m_pResourceLibraryMosaico.Init(pszFichGraficos);
					m_pResourceLibrary.Init("DATA\\INTERFAZ\\SAVELOAD.GRL");
					if (m_pResourceLibrary.IsOk())
					{
						m_pFondoBarra = m_pResourceLibrary.GetBitmapByName("FondoBarra");
						m_pBarra = m_pResourceLibrary.GetBitmapByName("RellenoBarra");
					}
					if (m_pResourceLibraryMosaico != null && m_pResourceLibraryMosaico.IsOk())
					{
						string nombreFondo = null;
						cMsb = msbCarga.FindKey("FONDO");
						if (cMsb != null)
						{
							nombreFondo = cMsb.GetStr();
						}
						if (nombreFondo != null)
						{
							m_pFondo = m_pResourceLibraryMosaico.GetBitmapByName("FONDO");
							result = CargarBitmaps(msbCarga.FindKey("GRAFICOS"));
						}
					}
				}
			}
		}
		if (cInfoCMsb != null)
		{
			Globals.g_pGestorCMsb.UnLoadMsb(cInfoCMsb);
		}
		return result;
	}

	private void DrawMosaico()
	{
	}

	/// <summary>
	/// Each indexed child holds a name at index 0 and a position node at index 1, with x then y. A
	/// missing name or coordinate leaves a null bitmap or 0. Only a null node returns false; an
	/// empty one returns true and keeps the previous tile array.
	/// </summary>
	private bool CargarBitmaps(CMsb pMsb)
	{
		bool result = false;
		if (pMsb != null)
		{
			m_NumBitmapsMosaico = pMsb.GetNumIndexed();
			result = true;
			if (m_NumBitmapsMosaico != 0)
			{
				m_aTablaBitmapsMosaico = null;
				m_aTablaBitmapsMosaico = Arrays.NewArray<TBitmapMosaico>(m_NumBitmapsMosaico);
				for (int i = 0; i < m_NumBitmapsMosaico; i++)
				{
					m_aTablaBitmapsMosaico[i].pBitmap = null;
					m_aTablaBitmapsMosaico[i].x = (m_aTablaBitmapsMosaico[i].y = 0);
					CMsb msbBitmap = pMsb.GetByIndex(i);
					CMsb msbNombre = msbBitmap.GetByIndex(0);
					if (msbNombre != null && msbNombre.GetStr().Length > 0)
					{
						m_aTablaBitmapsMosaico[i].pBitmap = m_pResourceLibraryMosaico.GetBitmapByName(msbNombre.GetStr());
					}
					CMsb msbPos = msbBitmap.GetByIndex(1);
					if (msbPos != null)
					{
						CMsb msbX = msbPos.GetByIndex(0);
						if (msbX != null)
						{
							m_aTablaBitmapsMosaico[i].x = msbX.GetInt();
						}
						CMsb msbY = msbPos.GetByIndex(1);
						if (msbY != null)
						{
							m_aTablaBitmapsMosaico[i].y = msbY.GetInt();
						}
					}
				}
			}
		}
		return result;
	}

	private void PintarTrozo(CRenderContext prc, int iIndGrafico)
	{
	}

	private void PintarFondo(CRenderContext prc)
	{
	}

	private void PintarIndicadorProgreso(CRenderContext prc, int iPorcentajeTotal)
	{
	}
}
