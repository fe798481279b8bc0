/// <summary>
/// Keeps the session state of the current player and mission and turns it into requests to the
/// application manager: the user id, the mission name with its directory, and the rotating
/// quick-save slot index. Save file names are built from the user id and slot numbers, and their
/// existence is checked through UnitySaveData. Load, save and mission-start requests go to
/// Globals.g_pGestorAplicacion. Next and secret missions come from the campaign, and play and
/// completion are recorded through Globals.g_pPerfiles. Init must run first, since it sets the user
/// id to -1 (no user) and clears the mission.
/// </summary>
public class CGlobalInfo
{
	/// <summary>
	/// Index of the quick-save slot last chosen by PeticionGrabarPartidaQSave and read back by
	/// PeticionCargarPartidaQSave; neither Init nor End resets it.
	/// </summary>
	public int currentQuickSaveSlotIdx;

    public CGlobalInfo()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Calls End first so a repeated Init releases the previous mission names, then BorraVars sets
    /// the user id to -1 and clears mission and directory; the object is then marked ready and 0 is
    /// returned, 1 otherwise.
    /// </summary>
    public int Init()
    {
        int result = 0;
        
        // liberar vars si ya se habia inicalizado
        this.End();
        this.BorraVars();

        if (result == 0)
            this.m_bOk = true;
        else
            this.LiberaVars();

        if (!this.IsOk())
            return 1;
        return 0;
    }

    /// <summary>
    /// Only acts when initialised: clears mission and directory but keeps the user id, and marks
    /// the object not ready so Init is needed again.
    /// </summary>
    public void End()
    {
        if (m_bOk)
        {
            this.LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public void SetUserId(int idUser)
    {
        m_idUser = idUser;
    }

    /// <summary>
    /// Note the argument order, directory first and mission name second; start, restart, completion
    /// and next-mission lookups all read these two fields.
    /// </summary>
    public void SetMision(string pszDirectorio, string pszMision)
    {
        m_pszMision = pszMision;
        m_pszDirectorio = pszDirectorio;
    }

    /// <summary>
    /// Returns null when no user is set (id -1), otherwise whatever the profile store returns for
    /// the id.
    /// </summary>
    public CUserPerfil GetUserPerfil()
    {
        CUserPerfil userPerfil = null;
        if (m_idUser != -1)
            userPerfil = Globals.g_pPerfiles.GetUserPerfilById(m_idUser);

        return userPerfil;
    }

    /// <summary>
    /// The slot is padded to four digits, so slot 7 gives QS0007.SAV; this name is used for quick
    /// saves when a user is set.
    /// </summary>
    public string GetNameFileQSave(int aSlotIndex)
    {
        return string.Format("QS{0:D4}.SAV", aSlotIndex);
    }

    /// <summary>
    /// Single quick-save name used when no user is set, so without a user only one quick save
    /// exists whatever the slot index.
    /// </summary>
    public string GetNameFileQSaveSinUser()
    {
        return "QS.SAV";
    }

    /// <summary>
    /// User id padded to four digits followed by the slot padded to three: user 12, slot 3 gives
    /// P0012003.SAV.
    /// </summary>
    public string GetNameFileSlot(int iSlot)
    {
        return string.Format("P{0:D4}{1:D3}.SAV", m_idUser, iSlot);
    }

    /// <summary>
    /// The secret mission after the current one wins when the world's collectible manager reports
    /// all collected or the current mission has none; otherwise the next regular mission is used.
    /// The ref arguments are written only on success, so on a false return they keep the caller's
    /// values.
    /// </summary>
    public bool GetNameFileNextMision(ref string pszDirectorio, ref string pszName)
    {
        CCampaign.TInfoMision info = null;
        bool bRetorno = false;
        CCampaign pCampaign = Globals.g_pGestorAplicacion.GetCampaign();
        if (pCampaign != null)
        {
            int n = pCampaign.FindMision(m_pszMision, m_pszDirectorio);
            int secretMisionIndex = pCampaign.FindMisionSecreta(n);
            if (secretMisionIndex != -1)
            {
                // Each link of the world chain is checked; if any is missing the secret mission is
                // skipped and the regular next mission is tried instead.
                if (Globals.g_pMundo != null && Globals.g_pMundo.GetIntendencia() != null && Globals.g_pMundo.GetIntendencia().GetGestorChichinabos() != null)
                {
                    CGestorChichinabos pGC = Globals.g_pMundo.GetIntendencia().GetGestorChichinabos();
                    if (pGC.EstanTodosConseguidos() || !pGC.LaMisionActualTieneChichiNabos())
                        info = pCampaign.GetInfoMision(secretMisionIndex);
                }
            }

            if (info == null)
            {
                // n is reused here: the next regular mission is looked up from the current
                // mission's index, and -1 means the campaign has none.
                n = pCampaign.FindNextMision(n);
                if (n != -1)
                    info = pCampaign.GetInfoMision(n);
            }

            if (info != null)
            {
                pszName = info.m_sMision;
                pszDirectorio = info.m_sDirectorio;
                bRetorno = true;
            }
        }

        return bRetorno;
    }

    public bool ExistFileQSave(int slot)
    {
        return UnitySaveData.Exists(GetNameFileQSave(slot));
    }

    public bool ExistFileQSaveSinUser()
    {
        return UnitySaveData.Exists(GetNameFileQSaveSinUser());
    }

    public bool ExistFileSlot(int iSlot)
    {
        return UnitySaveData.Exists(GetNameFileSlot(iSlot));
    }

    /// <summary>
    /// Profiles are told the mission is being played only for a real user and not for a preview;
    /// the start request itself is always sent.
    /// </summary>
    public void PeticionArrancarMision(bool bSoloPreview = false)
    {
        if (m_idUser != -1 && !bSoloPreview)
            Globals.g_pPerfiles.NotificaJugandoMision(m_idUser, m_pszDirectorio, m_pszMision);
        Globals.g_pGestorAplicacion.PeticionArrancarMision(m_pszDirectorio, m_pszMision, bSoloPreview);
    }

    public void PeticionArrancarNextMision()
    {
        string szMision = "";
        string szDir = "";
        if (this.GetNameFileNextMision(ref szDir, ref szMision))
        {
            // The new mission is stored before the request so restart, completion and the next
            // lookup refer to it; unlike PeticionArrancarMision, profiles are not notified here.
            SetMision(szDir, szMision);
            Globals.g_pGestorAplicacion.PeticionArrancarMision(szDir, szMision, false);
        }
    }

    public void PeticionReArrancarMision()
    {
        Globals.g_pGestorAplicacion.PeticionArrancarMision(m_pszDirectorio, m_pszMision, false);
    }

    /// <summary>
    /// Returns true only when the file exists and a load was requested; with a user the numbered
    /// slot file is checked, without one the single QS.SAV.
    /// </summary>
    public bool PeticionCargarPartidaQSave()
    {
        // Loading reads the quick-save slot that the last quick save used.
        int iSlot = currentQuickSaveSlotIdx;
        bool bOk = false;
        string szName;
        if (m_idUser != -1)
        {
            if (this.ExistFileQSave(iSlot))
            {
                szName = GetNameFileQSave(iSlot);
                Globals.g_pGestorAplicacion.PeticionCargarPartida(szName);
                bOk = true;
            }
        }
        else
        {
            if (this.ExistFileQSaveSinUser())
            {
                szName = GetNameFileQSaveSinUser();
                Globals.g_pGestorAplicacion.PeticionCargarPartida(szName);
                bOk = true;
            }
        }

        return bOk;
    }

    /// <summary>
    /// Picks the first slot index with no numbered quick-save file; when every slot is taken it
    /// advances from the last used slot, wrapping to 0. With 3 slots all in use and current 2, the
    /// next saves go to 0, then 1, overwriting the oldest in turn.
    /// </summary>
    public void PeticionGrabarPartidaQSave()
    {
		bool anySlotFree = false;
		for(int i = 0; i < UnitySaveData.GetQuickSaveSlots(); i ++)
		{
			if(false == ExistFileQSave(i))
			{
				currentQuickSaveSlotIdx = i;
				anySlotFree = true;
				
				UnityEngine.Debug.Log("[GLOBALINFO] (1) Set current quicksave slot to: " + currentQuickSaveSlotIdx);
				break;
			}
		}
		
		if(false == anySlotFree)
		{
			currentQuickSaveSlotIdx = currentQuickSaveSlotIdx + 1;
			
			if(currentQuickSaveSlotIdx >= UnitySaveData.GetQuickSaveSlots())
				currentQuickSaveSlotIdx = 0;
				
			UnityEngine.Debug.Log("[GLOBALINFO] (2) Set current quicksave slot to: " + currentQuickSaveSlotIdx);
		}
		
		UnityEngine.Debug.Log("[GLOBALINFO] Save slot: " + currentQuickSaveSlotIdx);
		
        string szNombrePartida = "";
        // Without a user the slot index is still updated but the single QS.SAV name is written.
        if (m_idUser != -1)
            szNombrePartida = GetNameFileQSave(currentQuickSaveSlotIdx);
        else
            szNombrePartida = GetNameFileQSaveSinUser();
        Globals.g_pGestorAplicacion.PeticionGrabarPartida(szNombrePartida);
    }

    public bool PeticionCargarPartidaSlot(int iSlot)
    {
        bool bOk = false;
        if (this.ExistFileSlot(iSlot))
        {
            string szNombrePartida = GetNameFileSlot(iSlot);
            Globals.g_pGestorAplicacion.PeticionCargarPartida(szNombrePartida);
            bOk = true;
        }

        return bOk;
    }

    /// <summary>
    /// Saves without any existence check, overwriting any file already in the slot.
    /// </summary>
    public void PeticionGrabarPartidaSlot(int iSlot)
    {
        string szNombrePartida = GetNameFileSlot(iSlot);
        Globals.g_pGestorAplicacion.PeticionGrabarPartida(szNombrePartida);
    }

    public void RequestSaveGame(string aFilename)
    {
        Globals.g_pGestorAplicacion.PeticionGrabarPartida(aFilename);
    }

    /// <summary>
    /// The names found are discarded; only whether a next or secret mission exists matters.
    /// </summary>
    public bool HayMasMisiones()
    {
        bool bOk = false;
        string szName = "";
        string szDir = "";
        if (GetNameFileNextMision(ref szDir, ref szName))
        {
            bOk = true;
        }
        return bOk;
    }

    public void MisionCompletada(int iPuntosGeneral, int iPuntosTiempo, int iPuntosObjSec,
        int iPuntosHerido, int iPuntosEnNeut, int iPuntosEnSinD, int iPuntosEnSinM,
         int iPuntosNoDete, int iPuntosEscVis)
    {
        // Recorded only for a real user; the next mission's directory and name are passed along,
        // or null when the campaign has no follow-up.
        if (m_idUser != -1)
        {
            string szName = "";
            string szDir = "";

            string szNext = null;
            string szNextDir = null;
            if (GetNameFileNextMision(ref szDir, ref szName))
            {
                szNext = szName;
                szNextDir = szDir;
            }
            Globals.g_pPerfiles.MisionCompletada(m_idUser, m_pszDirectorio, m_pszMision, iPuntosGeneral, iPuntosTiempo, iPuntosObjSec, iPuntosHerido,
                iPuntosEnNeut, iPuntosEnSinD, iPuntosEnSinM, iPuntosNoDete, iPuntosEscVis, szNextDir, szNext);
        }
    }

    public void ChangeTextoPartida(int iSlot, string pszTexto, string pszDate, string pszTimer)
    {
        Globals.g_pPerfiles.ChangeTextoPartida(m_idUser, iSlot, pszTexto, pszDate, pszTimer);
    }

    public string GetMision()
    {
        return m_pszMision;
    }
    public string GetDirectorio()
    {
        return m_pszDirectorio;
    }

    private void BorraVars()
    {
        // -1 is the value every check in this class treats as no user.
        m_idUser = -1;
        m_pszMision = null;
        m_pszDirectorio = null;
    }

    /// <summary>
    /// Unlike BorraVars, keeps the user id, so End followed by a new mission keeps the same player.
    /// </summary>
    private void LiberaVars()
    {
        m_pszMision = null;
        m_pszDirectorio = null;
    }

    private bool m_bOk;
    private int m_idUser;
    private string m_pszMision;
    private string m_pszDirectorio;
}
