/*
 * Loads missions from message-block files under DATA\MISIONES and answers lookups by index, by
 * name and folder, or by difficulty key. Init merges the demo or full mission file, then an
 * optional extra file named by the registry. A non-zero result from the last merge clears the list
 * and leaves the object not ready. A mission with a DEPENDE_DE entry counts as secret:
 * FindNextMision skips such missions and FindMisionSecreta finds them. Find methods return -1 when
 * nothing matches.
 */
using I2.Loc;

public class CCampaign
{
	public CCampaign()
	{
		this.m_bOk = false;
	}

	/// <summary>
	/// Returns 0 when ready and 1 otherwise. The extra file's result replaces the main file's
	/// result.
	/// </summary>
	public int Init()
	{
		int resultadoCarga = 0;
		this.End();
		this.BorraVars();
		if (Globals.g_pGestorAplicacion.EsVersionDemo())
		{
			resultadoCarga = this.MergeMisions("MISIONESDEMO.DAT");
		}
		else
		{
			resultadoCarga = this.MergeMisions("MISIONES.DAT");
		}
		if (Globals.g_pReg != null)
		{
			string extraMision = Globals.g_pReg.GetExtraMision();
			if (!string.IsNullOrEmpty(extraMision))
			{
				resultadoCarga = this.MergeMisions(extraMision);
			}
		}
		if (resultadoCarga == 0)
		{
			this.m_bOk = true;
		}
		else
		{
			this.LiberaVars();
		}
		int result;
		if (!this.IsOk())
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public void End()
	{
		if (this.m_bOk)
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	public int GetNumMisiones()
	{
		return this.m_ListaMisiones.Cuenta();
	}

	/// <summary>
	/// Returns null for any index outside 0..count-1, so the -1 from the Find methods can be passed
	/// straight in.
	/// </summary>
	public CCampaign.TInfoMision GetInfoMision(int Indice)
	{
		CCampaign.TInfoMision[] paElementos = this.m_ListaMisiones.m_paElementos;
		int numMisiones = this.m_ListaMisiones.Cuenta();
		CCampaign.TInfoMision result;
		if (Indice < 0 || Indice >= numMisiones)
		{
			result = null;
		}
		else
		{
			result = paElementos[Indice];
		}
		return result;
	}

	/// <summary>
	/// Compares case-insensitively against all three keys of each mission; the first mission in
	/// list order wins.
	/// </summary>
	public int FindMisionPorClave(string pszClave)
	{
		CCampaign.TInfoMision[] paElementos = this.m_ListaMisiones.m_paElementos;
		int numMisiones = this.m_ListaMisiones.Cuenta();
		for (int i = 0; i < numMisiones; i++)
		{
			CCampaign.TInfoMision tInfoMision = paElementos[i];
			if (Base.stricmp(tInfoMision.m_sClaveFacil, pszClave) == 0 || Base.stricmp(tInfoMision.m_sClaveNormal, pszClave) == 0 || Base.stricmp(tInfoMision.m_sClaveDificil, pszClave) == 0)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Both name and folder must match, ignoring case.
	/// </summary>
	public int FindMision(string pszNombre, string pszDirectorio)
	{
		CCampaign.TInfoMision[] paElementos = this.m_ListaMisiones.m_paElementos;
		int numMisiones = this.m_ListaMisiones.Cuenta();
		for (int i = 0; i < numMisiones; i++)
		{
			CCampaign.TInfoMision tInfoMision = paElementos[i];
			if (Base.stricmp(tInfoMision.m_sMision, pszNombre) == 0 && Base.stricmp(tInfoMision.m_sDirectorio, pszDirectorio) == 0)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the mission's ROLLING text, or an empty string when the mission is unknown or has no
	/// ROLLING entry.
	/// </summary>
	public string GetRollingDeLaMision(string pszNombre, string pszDirectorio)
	{
		// The arguments are passed in order into FindMision(name, directory).
		CCampaign.TInfoMision infoMision = this.GetInfoMision(this.FindMision(pszNombre, pszDirectorio));
		string result;
		if (infoMision != null)
		{
			result = infoMision.m_sRolling;
		}
		else
		{
			result = "";
		}
		return result;
	}

	/// <summary>
	/// For a secret mission, the search restarts from the mission it depends on, and the result is
	/// the first non-secret mission after that index. Example: the list [A, B, S depending on A,
	/// C]; from S (2) it restarts at A (0) and returns B (1); from B it skips S and returns C (3).
	/// Returns -1 when none follows, or when the index or the dependency is unknown.
	/// </summary>
	public int FindNextMision(int iMision)
	{
		CCampaign.TInfoMision infoMision = this.GetInfoMision(iMision);
		if (infoMision != null && infoMision.m_sMisionDepende.Length > 0)
		{
			iMision = this.FindMision(infoMision.m_sMisionDepende);
		}
		if (iMision >= 0)
		{
			CCampaign.TInfoMision[] paElementos = this.m_ListaMisiones.m_paElementos;
			int numMisiones = this.m_ListaMisiones.Cuenta();
			for (int i = 0; i < numMisiones; i++)
			{
				CCampaign.TInfoMision tInfoMision = paElementos[i];
				if (i > iMision && tInfoMision.m_sMisionDepende.Length == 0)
				{
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the first mission whose name matches, ignoring case.
	/// </summary>
	public int FindMision(string pszNombre)
	{
		CCampaign.TInfoMision[] paElementos = this.m_ListaMisiones.m_paElementos;
		int numMisiones = this.m_ListaMisiones.Cuenta();
		for (int i = 0; i < numMisiones; i++)
		{
			if (Base.stricmp(paElementos[i].m_sMision, pszNombre) == 0)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the first mission whose DEPENDE_DE names this one, or -1.
	/// </summary>
	public int FindMisionSecreta(int iMision)
	{
		CCampaign.TInfoMision infoMision = this.GetInfoMision(iMision);
		if (infoMision != null)
		{
			CCampaign.TInfoMision[] paElementos = this.m_ListaMisiones.m_paElementos;
			int numMisiones = this.m_ListaMisiones.Cuenta();
			for (int i = 0; i < numMisiones; i++)
			{
				CCampaign.TInfoMision tInfoMision = paElementos[i];
				if (tInfoMision.m_sMisionDepende.Length > 0 && Base.stricmp(tInfoMision.m_sMisionDepende, infoMision.m_sMision) == 0)
				{
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Appends the missions from DATA\MISIONES\&lt;pcFile&gt;, one per indexed sub-block. If the
	/// file does not load, nothing is added and 0 is returned.
	/// </summary>
	public int MergeMisions(string pcFile)
	{
		int result = 0;
		string sRuta = "DATA\\MISIONES\\";
		sRuta += pcFile;
		CInfoCMsb cInfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(sRuta, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);
		if (cInfoCMsb != null)
		{
			CMsb msb = cInfoCMsb.GetMsb();
			int numIndexed = msb.GetNumIndexed();
			for (int i = 0; i < numIndexed; i++)
			{
				CMsb cMsbMision = msb.GetByIndex(i);
				if (cMsbMision != null)
				{
					// result is passed by ref here, and the later steps run only while it stays 0.
					// Because it is not reset for each mission, a non-zero value also stops every
					// later mission in the file from being inserted, and it becomes the return
					// value.
					string sMision = cMsbMision.FindKeyedStr_OBL("MIS", ref result);
					string sDirectorio = cMsbMision.FindKeyedStr("DIR", "");
					string sFichProgresoCarga = cMsbMision.FindKeyedStr("FICHERO_PROGRESO", "");
					// An empty DIR defaults to the mission name.
					if (sDirectorio.Length == 0)
					{
						sDirectorio = sMision;
					}
					string sTitulo = cMsbMision.FindKeyedStr("HTIT", "");
					CCampaign.TInfoMision tInfoMision = new CCampaign.TInfoMision();
					tInfoMision.m_sMision = sMision;
					tInfoMision.m_sDirectorio = sDirectorio;
					tInfoMision.m_sFichProgresoCarga = sFichProgresoCarga;
					tInfoMision.m_sMisionDepende = "";
					tInfoMision.m_sRolling = "";
					CMsb cMsbRolling = cMsbMision.FindKey("ROLLING");
					if (cMsbRolling != null)
					{
						tInfoMision.m_sRolling = cMsbRolling.GetStr();
					}
					// HTIT is kept in two forms: as the handle from Base.Str2Fli, which
					// GetLevelName turns back into a localisation key, and as the title found in
					// the global string table.
					tInfoMision.m_hTip = Base.Str2Fli(sTitulo);
					tInfoMision.m_sTitulo = Globals.g_pGestorStrGlobal.FindString(sTitulo, false);
					CMsb cMsbAliados = cMsbMision.FindKey("ALIADOS");
					if (result == 0)
					{
						// Each indexed entry of ALIADOS becomes one token in m_pTablaAliados.
						tInfoMision.m_iAliados = cMsbAliados.GetNumIndexed();
						tInfoMision.m_pTablaAliados = Arrays.NewArray<CToken>(tInfoMision.m_iAliados);
						for (int j = 0; j < tInfoMision.m_iAliados; j++)
						{
							CMsb cMsbAliado = cMsbAliados.GetByIndex(j);
							string str = cMsbAliado.GetStr();
							tInfoMision.m_pTablaAliados[j].SetString(str);
						}
					}
					if (result == 0)
					{
						tInfoMision.m_sClaveFacil = cMsbMision.FindKeyedStr("CLAVE_FACIL", "");
						tInfoMision.m_sClaveNormal = cMsbMision.FindKeyedStr("CLAVE_NORMAL", "");
						tInfoMision.m_sClaveDificil = cMsbMision.FindKeyedStr("CLAVE_DIFICIL", "");
						string sDependeDe = cMsbMision.FindKeyedStr("DEPENDE_DE", "");
						if (sDependeDe.Length != 0)
						{
							tInfoMision.m_sMisionDepende = sDependeDe;
						}
						tInfoMision.m_uConceptosPuntua = (uint)cMsbMision.FindKeyedInt("CONCEPTOS_PUNTUA", 0);
					}
					// A mission is a main mission unless TIPO_MISION names another known type.
					tInfoMision.uTipoMision = TTiposMisones.TIPO_MISION_PRINCIPAL;
					if (result == 0)
					{
						this.CargarTipoMision(tInfoMision, cMsbMision.FindKey("TIPO_MISION"));
					}
					if (result == 0)
					{
						this.m_ListaMisiones.Inserta(tInfoMision);
					}
				}
			}
		}
		Globals.g_pGestorCMsb.UnLoadMsb(cInfoCMsb);
		return result;
	}

	public bool EsMisionSecreta(int iIdMision)
	{
		bool result = false;
		if (iIdMision >= 0)
		{
			CCampaign.TInfoMision infoMision = this.GetInfoMision(iIdMision);
			if (infoMision != null && infoMision.m_sMisionDepende.Length > 0)
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Matching is case-sensitive. An absent, empty or unknown value leaves uTipoMision unchanged.
	/// </summary>
	public void CargarTipoMision(CCampaign.TInfoMision pInfoMision, CMsb pmsbMision)
	{
		if (pmsbMision != null)
		{
			string str = pmsbMision.GetStr();
			if (!string.IsNullOrEmpty(str))
			{
				if (Base.strcmp(str, "PRINCIPAL") == 0)
				{
					pInfoMision.uTipoMision = TTiposMisones.TIPO_MISION_PRINCIPAL;
				}
				else if (Base.strcmp(str, "CHICHINABO") == 0)
				{
					pInfoMision.uTipoMision = TTiposMisones.TIPO_MISION_CHICHINABO;
				}
				else if (Base.strcmp(str, "TUTORIAL") == 0)
				{
					pInfoMision.uTipoMision = TTiposMisones.TIPO_MISION_TUTORIAL;
				}
			}
		}
	}

	public bool EsMisionTipoChichiNabo(int iIdMision)
	{
		bool result = false;
		CCampaign.TInfoMision infoMision = this.GetInfoMision(iIdMision);
		if (infoMision != null)
		{
			result = (infoMision.uTipoMision == TTiposMisones.TIPO_MISION_CHICHINABO);
		}
		return result;
	}

	public bool EsMisionTipoPrincipal(int iIdMision)
	{
		bool result = false;
		CCampaign.TInfoMision infoMision = this.GetInfoMision(iIdMision);
		if (infoMision != null)
		{
			result = (infoMision.uTipoMision == TTiposMisones.TIPO_MISION_PRINCIPAL);
		}
		return result;
	}

	public bool EsMisionTipoTutorial(int iIdMision)
	{
		bool result = false;
		CCampaign.TInfoMision infoMision = this.GetInfoMision(iIdMision);
		if (infoMision != null)
		{
			result = (infoMision.uTipoMision == TTiposMisones.TIPO_MISION_TUTORIAL);
		}
		return result;
	}

	/// <summary>
	/// Difficulty 0, 1 and 2 select m_sClaveFacil, m_sClaveNormal and m_sClaveDificil. Any other
	/// value, or an unknown mission, gives null.
	/// </summary>
	public string GetClaveMision(int iIdMision, int iDificultad)
	{
		string result = null;
		CCampaign.TInfoMision infoMision = this.GetInfoMision(iIdMision);
		if (infoMision != null)
		{
			switch (iDificultad)
			{
			case 0:
				result = infoMision.m_sClaveFacil;
				break;
			case 1:
				result = infoMision.m_sClaveNormal;
				break;
			case 2:
				result = infoMision.m_sClaveDificil;
				break;
			}
		}
		return result;
	}

	public uint GetConceptosPuntua(int iIdMision)
	{
		uint result = 0u;
		CCampaign.TInfoMision infoMision = this.GetInfoMision(iIdMision);
		if (infoMision != null)
		{
			result = infoMision.m_uConceptosPuntua;
		}
		return result;
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
		// Empties the mission list by calling its Init with 8.
		this.m_ListaMisiones.Init(8);
	}

	/// <summary>
	/// aName and aDirectory go to FindMision in its name, folder order. The text comes from the
	/// localisation table under GlobalText/GLOBAL_ plus the Base.Fli2Str form of the stored handle.
	/// An unknown mission gives an empty string.
	/// </summary>
	public string GetLevelName(string aDirectory, string aName)
	{
		int iMision = this.FindMision(aName, aDirectory);
		if (iMision >= 0)
		{
			CCampaign.TInfoMision infoMision = this.GetInfoMision(iMision);
			if (infoMision != null)
			{
				return LocalizationManager.GetTranslation("GlobalText/GLOBAL_" + Base.Fli2Str(infoMision.m_hTip), true, 0, true, false, null, null);
			}
		}
		return "";
	}

	private bool m_bOk;

	/// <summary>
	/// Missions in the order they were merged, main file first and then the extra file; every index
	/// used by the lookups is a position in this list.
	/// </summary>
	private CDynamicSet<CCampaign.TInfoMision> m_ListaMisiones = new CDynamicSet<CCampaign.TInfoMision>();

	public class TInfoMision
	{
		public string m_sMision;

		public string m_sDirectorio;

		public uint m_hTip;

		public string m_sTitulo;

		public int m_iAliados;

		public CToken[] m_pTablaAliados;

		public string m_sRolling;

		public string m_sClaveFacil;

		public string m_sClaveNormal;

		public string m_sClaveDificil;

		/// <summary>
		/// Empty for ordinary missions; otherwise the name of the mission that this secret mission
		/// depends on.
		/// </summary>
		public string m_sMisionDepende;

		public string m_sFichProgresoCarga;

		/// <summary>
		/// Value of CONCEPTOS_PUNTUA, or 0 when the entry is absent.
		/// </summary>
		public uint m_uConceptosPuntua;

		public TTiposMisones uTipoMision;
	}
}
