/*
 * Loads a mission's objectives from its briefing data into three groups (primary, secondary,
 * secret) and serves them through static lookups keyed by group and visible index. The first
 * lookup goes through Instance() and GetGroupContainer, which calls LoadData; LoadData reads the
 * BRIEFING key and has LoadGroup build one container per group, sorting each entry into a visible
 * or hidden list by the player's info visibility. RefreshGroup later moves newly visible entries
 * across, so indexes given to the getters always refer to the visible list. Completion is not
 * stored here but read and written by info id through the player info object, and PurgeInstance
 * drops the singleton so the next call reloads.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.Globalization;
//----------------------------------------------------------------------------------------
public class GameObjectives
{
    //----------------------------------------------------------------------------------------
    public enum Group
    {
        /// <summary>
        /// Values are cast to int and used as indexes into m_groups, and LoadData fills slots 0, 1
        /// and 2 in this order, so renumbering a value changes which briefing section that group
        /// reads.
        /// </summary>
        PRIMARY = 0,
        SECONDARY = 1,
        SECRET = 2
    }

    //----------------------------------------------------------------------------------------
    public enum PipType
    {
        /// <summary>
        /// STEP1 selects an entry's principal viewer record and STEP2 its secondary one; INVALID
        /// matches neither switch case, so HasPip and EnablePip return false for it.
        /// </summary>
        STEP1,
        STEP2,
        INVALID
    }

    //----------------------------------------------------------------------------------------
    public static string GetTitle(Group aGroup)
    {
        // This triggers the lazy load on first use; an empty title comes back when the group's
        // slot stayed null, for example after a failed load.
        GroupContainer groupContainer = Instance().GetGroupContainer(aGroup);
        if (groupContainer == null)
        {
            return "";
        }

        return groupContainer.m_title;
    }

    //----------------------------------------------------------------------------------------
    public static void RefreshGroup(Group aGroup)
    {
        GroupContainer container = Instance().GetGroupContainer(aGroup);
        if (container != null)
        {
            // Entries only ever move from hidden to visible and are appended, so an index that was
            // valid before the refresh still points at the same entry.
            container.RefreshVisible();
        }

    }

    //----------------------------------------------------------------------------------------
    public static int GetNumObjectives(Group aGroup)
    {
        GroupContainer container = Instance().GetGroupContainer(aGroup);
        if (container != null && container.m_visible != null)
        {
            // Only visible entries are counted; hidden ones cannot be reached through any index.
            return container.m_visible.Count;
        }

        return 0;
    }

    //----------------------------------------------------------------------------------------
    public static bool IsComplete(Group aGroup, int anIndex)
    {
        Entry entry = Instance().GetEntry(aGroup, anIndex);
        if (entry == null)
        {
            return false;
        }

        // Completion is not kept in the entry; it is looked up by info id in the player info
        // object, so the answer follows that store's current state.
        return Globals.g_pMundo.GetIntendencia().GetInfoJug().IsInfoConseguida(entry.m_infoId);
    }

    //----------------------------------------------------------------------------------------
    public static void SetComplete(Group aGroup, int anIndex)
    {
        Entry entry = Instance().GetEntry(aGroup, anIndex);
        if (entry != null)
        {
            Globals.g_pMundo.GetIntendencia().GetInfoJug().SetInfoConseguida(entry.m_infoId);
        }
    }

    //----------------------------------------------------------------------------------------
    public static uint GetInfoId(Group aGroup, int anIndex)
    {
        // The index must be below GetNumObjectives for the group, because GetEntry returns null
        // otherwise and no fallback is taken here.
        return Instance().GetEntry(aGroup, anIndex).m_infoId;
    }

    //----------------------------------------------------------------------------------------
    public static string GetDescription(Group aGroup, int anIndex)
    {
        Entry entry = Instance().GetEntry(aGroup, anIndex);
        string description = "";
        if (entry != null)
        {
            description = entry.m_description;
            // LoadGroup sets this flag only for the entry whose key name is REPARTE_UNIFORMES.
            if (entry.m_prisonerCount)
            {
                // The value is the mission's prisoner total minus the PRIS_LIBERADOS counter. With
                // a total of 10 and 4 liberated it is 6 and the text becomes "description (6)";
                // with all 10 liberated it is 0 and the plain description is returned.
                int num_liberated = Globals.g_pManual.m_InfoEspecificaMisiones.CZ_NumPrisioneros - Globals.g_pMundo.GetIntendencia().GetVariables().GetInt("PRIS_LIBERADOS");
                if (num_liberated > 0)
                {
                    // Invariant culture keeps the number format independent of the device locale.
                    description = string.Format(CultureInfo.InvariantCulture, "{0} ({1:D})", new object[] { description, num_liberated });
                }
            }
        }

        return description;
    }

    //----------------------------------------------------------------------------------------
    public static string GetExplanationId(Group aGroup, int anIndex)
    {
        Entry entry = Instance().GetEntry(aGroup, anIndex);
        if (entry == null)
        {
            return "";
        }

        return entry.m_explanationId;
    }

    //----------------------------------------------------------------------------------------
    public static int GetTargetMapScenario(Group aGroup, int anIndex)
    {
        Entry entry = Instance().GetEntry(aGroup, anIndex);
        if (entry != null)
        {
            // The scenario comes from the target record, not from either pip viewer record.
            return entry.m_pipTarget.nEscenario;
        }

        return 0;
    }

    //----------------------------------------------------------------------------------------
    public static TVector3 GetTargetMapPos(Group aGroup, int anIndex)
    {
        Entry entry = Instance().GetEntry(aGroup, anIndex);
        if (entry != null)
        {
            return entry.m_position;
        }

        // LoadGroup passes a vector of float.MaxValue components as the POSMAPA default, so a zero
        // vector here means the entry itself was missing.
        return TVector3.Zero;
    }

    //----------------------------------------------------------------------------------------
    public static bool HasPip(Group aGroup, int anIndex, PipType aPipType)
    {
        Entry entry = Instance().GetEntry(aGroup, anIndex);
        if (entry != null)
        {
            switch (aPipType)
            {
                case PipType.STEP1:
                    // A pip exists for this step only when the corresponding viewer record is
                    // marked initialized.
                    return entry.m_pipPrincipal.bInicializado;

                case PipType.STEP2:
                    return entry.m_pipSecondary.bInicializado;
            }
        }

        return false;
    }

    //----------------------------------------------------------------------------------------
    public static int PipCamera(Group aGroup, int anIndex)
    {
        Entry entry = Instance().GetEntry(aGroup, anIndex);
        // The principal viewer's camera wins, the secondary one is the fallback, and -1 in both
        // gives 0. The entry is not null-checked, so the index must be valid.
        if (entry.m_pipPrincipal.iCamara != -1)
        {
            return entry.m_pipPrincipal.iCamara;
        }
        if (entry.m_pipSecondary.iCamara != -1)
        {
            return entry.m_pipSecondary.iCamara;
        }

        return 0;
    }

    //----------------------------------------------------------------------------------------
    public static void SetTarget(Group aGroup, int anIndex)
    {
        Entry entry = Instance().GetEntry(aGroup, anIndex);

        // The whole target record goes to the manual, including the tooltip LoadGroup copied from
        // the description.
        Globals.g_pManual.SetTarget(entry.m_pipTarget);
    }

    //----------------------------------------------------------------------------------------
    public static bool EnablePip(Group aGroup, int anIndex, PipType aPipType)
    {
        // HasPip has already confirmed the entry exists and the chosen record is initialized, so
        // ShowPipPos takes its enable branch here. Every path returns false.
        if (GameObjectives.HasPip(aGroup, anIndex, aPipType))
        {
            Entry entry = Instance().GetEntry(aGroup, anIndex);
            switch (aPipType)
            {
                case PipType.STEP1:
                    // s_instance is non-null here because HasPip went through Instance().
                    s_instance.ShowPipPos(aPipType, entry.m_pipPrincipal, entry.m_infoId);

                    return false;
                case PipType.STEP2:
                    s_instance.ShowPipPos(aPipType, entry.m_pipSecondary, entry.m_infoId);

                    return false;
            }
        }

        return false;
    }

    //----------------------------------------------------------------------------------------
    public static void DisablePip()
    {
        // This avoids creating the singleton just to hide pips; both objective pip kinds are
        // disabled.
        if (s_instance != null)
        {
            s_instance.HidePip();
        }
    }

    //----------------------------------------------------------------------------------------
    public static GameObjectives Instance()
    {
        if (s_instance == null)
        {
            s_instance = new GameObjectives();
            // m_groups stays null so that the first GetGroupContainer call runs LoadData.
            s_instance.m_groups = null;
        }

        return s_instance;
    }

    //----------------------------------------------------------------------------------------
    public static void PurgeInstance()
    {
        if (s_instance != null)
        {
            UnityEngine.Debug.Log("[GAMEOBJECTIVE] Deallocate groups...");
            // LoadData runs only while m_groups is null, so clearing the instance is what makes
            // the next static call read the current mission's data again.
            s_instance.m_groups = null;

            s_instance = null;
        }
    }

    //----------------------------------------------------------------------------------------
    public Entry GetEntry(Group aGroup, int anIndex)
    {
        GroupContainer container = GetGroupContainer(aGroup);

        // anIndex must be non-negative; only the upper bound is checked, against the visible list.
        if ((container == null) || (anIndex >= container.m_visible.Count))
        {
            return null;
        }

        return container.m_visible[anIndex];
    }

    //----------------------------------------------------------------------------------------
    public class Entry
    {
        /// <summary>
        /// m_infoId ties the entry to the player info store, which decides both its visibility and
        /// its completion.
        /// </summary>
        public uint m_infoId;
        public bool m_prisonerCount;
        public string m_description;
        public string m_explanationId;
        /// <summary>
        /// m_position is read from POSMAPA and defaults to float.MaxValue components when that key
        /// is absent.
        /// </summary>
        public TVector3 m_position;

        /// <summary>
        /// These records are allocated up front so the CManual loaders fill existing objects and
        /// the getters never dereference null.
        /// </summary>
        public CManual.TPosVisorLibreta m_pipPrincipal = new CManual.TPosVisorLibreta();
        public CManual.TPosVisorLibreta m_pipSecondary = new CManual.TPosVisorLibreta();
        public CManual.TTarget m_pipTarget = new CManual.TTarget();
    }

    //----------------------------------------------------------------------------------------
    private class GroupContainer
    {
        public string m_title;
        /// <summary>
        /// Entries visible at load keep briefing order; later ones are appended by RefreshVisible.
        /// </summary>
        public List<Entry> m_visible = new List<Entry>();
        /// <summary>
        /// Entries are stored in reverse briefing order because LoadGroup inserts at the front.
        /// With hidden A, B and C in briefing order the list is [C, B, A]; RefreshVisible walks it
        /// from the end, so if all three become visible they are appended as A, B, C.
        /// </summary>
        public List<Entry> m_hidden = new List<Entry>();

        //----------------------------------------------------------------------------------------
        public void RefreshVisible()
        {
            CIntInfoJug intInfoJug = Globals.g_pMundo.GetIntendencia().GetInfoJug();
            // Walking backwards keeps the remaining indexes valid after RemoveAt and restores
            // briefing order as described for m_hidden.
            for (int i = m_hidden.Count - 1; i >= 0; --i)
            {
                Entry entry = m_hidden[i];
                if (intInfoJug.IsInfoVisible(entry.m_infoId))
                {
                    m_hidden.RemoveAt(i);
                    m_visible.Add(entry);
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------
    private GroupContainer GetGroupContainer(Group aGroup)
    {
        // LoadData assigns m_groups before touching any file, so a failed load is not retried; its
        // slots simply stay null and callers get defaults.
        if (m_groups == null)
        {
            LoadData();
        }
        if (m_groups != null)
        {
            // The assert reports an out-of-range group; the length check below is what returns
            // null for it.
            UnityEngine.Debug.Assert((int)aGroup < NUM_GROUPS);
            if ((int)aGroup >= m_groups.Length)
            {
                return null;
            }

            return m_groups[(int)aGroup];
        }

        return null;
    }

    //----------------------------------------------------------------------------------------
    private void LoadData()
    {
        m_groups = new GroupContainer[NUM_GROUPS];

        // Without these globals the three slots stay null, and because m_groups is already set,
        // later calls do not retry.
        if ((Globals.g_pGlobalInfo != null) && (Globals.g_pJuego != null))
        {
            // With mission directory D and manual file name F the path is DATA\MISIONES\D\F.
            string filename = string.Format(CultureInfo.InvariantCulture, "{0}{1}\\{2}", new object[] { "DATA\\MISIONES\\", Globals.g_pGlobalInfo.GetDirectorio(), Globals.g_pJuego.GetFileManualLibreta() });
            UnityEngine.Debug.Log("[GAMEOBJECTIVE] LoadData... Num groups: " + NUM_GROUPS + "  - Filename: " + filename);
            ByteBuffer pByteBuffer = OriginalGame.CacheFile(filename);

            CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(pByteBuffer, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);
            if (infoCMsb != null)
            {
                CMsb pMsb = infoCMsb.GetMsb().FindKey("BRIEFING");
                if (pMsb != null)
                {
                    // Slot order must match the Group values. Each group keeps only entries whose
                    // info type matches its type, and the four characters give the id used to look
                    // up the group's title string.
                    m_groups[0] = LoadGroup(pMsb, CIntInfoJug.TTipoInfo.TI_OBJETIVO, Base.STR2FLI('O', 'B', 'J', 'E'));
                    m_groups[1] = LoadGroup(pMsb, CIntInfoJug.TTipoInfo.TI_OBJETIVO_SEC, Base.STR2FLI('S', 'O', 'B', 'J'));
                    m_groups[2] = LoadGroup(pMsb, CIntInfoJug.TTipoInfo.TI_PISTA, Base.STR2FLI('O', 'P', 'I', 'S'));
                }
                else
                {
                    UnityEngine.Debug.LogWarning("[GAMEOBJECTIVE]. LoadGroup: " + filename + " Null briefing!!!!!!!!");
                }
                // The msb can be released here because each entry keeps only strings and records
                // that the loaders filled from it.
                Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
            }
            else
            {
                UnityEngine.Debug.LogError("[GAMEOBJECTIVE]. LoadGroup: " + filename + " LOAD ERROR!!!!!!!!");
            }
        }
    }

    //----------------------------------------------------------------------------------------
    private static GroupContainer LoadGroup(CMsb pMsb, CIntInfoJug.TTipoInfo aType, uint titieId)
    {
        // All three groups scan the same indexed children, and the type filter below decides
        // membership, so an entry lands in at most one group.
        int numObjetives = pMsb.GetNumIndexed();
        CIntInfoJug infoJug = Globals.g_pMundo.GetIntendencia().GetInfoJug();

        GroupContainer container = new GroupContainer();

        container.m_title = Globals.g_pGestorStrGlobal.FindString(titieId, false);

        for (int i = 0; i < numObjetives; ++i)
        {
            CMsb objetiveMsb = pMsb.GetByIndex(i);
            string pszInfoKeyName = objetiveMsb.FindKeyedStr("NOMBRE", "");

            uint infoId = infoJug.GetIndInfo(pszInfoKeyName);
            UnityEngine.Debug.Log("[GAMEOBJECTIVE]. Nombre: " + pszInfoKeyName + " - InfoID: " + infoId);

            // Children whose info type differs from this group's type are skipped entirely.
            if (infoJug.GetTipoInfo(infoId) == aType)
            {
                GameObjectives.Entry entry = new GameObjectives.Entry();

                entry.m_infoId = infoId;

                // Objective description
                string pszObjTextId = objetiveMsb.FindKeyedStr("FLITXT", "");
                // Without a mission string manager the description is empty; the errors below are
                // only logged and the entry is still kept.
                entry.m_description = Globals.g_pGestorStrMision != null ? Globals.g_pGestorStrMision.FindString(pszObjTextId, false) : "";
                if (Globals.g_pGestorStrMision != null)
                {
                    if (entry.m_description.Length <= 0)
                    {
                        UnityEngine.Debug.LogError("[GAMEOBJECTIVE]. NEW LoadGroup: " + titieId + " - ID: " + pszObjTextId + ": EMPTY!!!!!!!!!!!!!");
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("[GAMEOBJECTIVE]. NEW LoadGroup: " + titieId + " - ID: " + pszObjTextId + ": INVALID!!!!!!!!!!!!!");
                }

                // Explanation text
                CMsb explanationMsb = objetiveMsb.FindKey("TEXTO_EXPLICATIVO");
                if (explanationMsb != null && Globals.g_pGestorStrMision != null)
                {
                    // The explanation key is built from the mission string manager's game name,
                    // like the description above.
                    string explanationTitle = Globals.g_pGestorStrMision.m_gameName + "_OBJECTIVOS_" + explanationMsb.GetStr();
                    // With game name G and a TEXTO_EXPLICATIVO value of 3, the id is
                    // "G_OBJECTIVOS_3".
                    entry.m_explanationId = explanationTitle;
                }
                else
                {
                    entry.m_explanationId = "";
                }

                // Pips
                CManual.LoadMsbPosVisor(objetiveMsb.FindKey("INFOVISORPRINCIPAL"), entry.m_pipPrincipal);
                CManual.LoadMsbPosVisor(objetiveMsb.FindKey("INFOVISORSECUNDARIO"), entry.m_pipSecondary);
                CManual.LoadMsbTarget(objetiveMsb.FindKey("TARGET"), entry.m_pipTarget);

                // SetTarget passes this tooltip on, so the map target shows the objective's
                // description.
                entry.m_pipTarget.pszToolTip = entry.m_description;

                // m_explanationId always holds a string at this point, because both branches above
                // assign one.
                if ((Base.strcmp(pszInfoKeyName, "REPARTE_UNIFORMES") == 0) &&
                    Globals.g_pMundo != null && Globals.g_pMundo.GetIntendencia() != null &&
                    Globals.g_pMundo.GetIntendencia().GetVariables() != null && entry.m_explanationId != null)
                {
                    // Indicamos que queremos mostrar los prisioneros a rescatar en la descripción de este objetivo
                    entry.m_prisonerCount = true;
                }

                // position
                objetiveMsb.FindKeyedVector3("POSMAPA", ref entry.m_position, new TVector3(float.MaxValue, float.MaxValue, float.MaxValue));

                // Check visibility
                if (infoJug.IsInfoVisible(infoId))
                {
                    // Visible entries are appended in briefing order, while hidden ones go to the
                    // front of m_hidden, as RefreshVisible expects.
                    container.m_visible.Add(entry);
                }
                else
                {
                    container.m_hidden.Insert(0, entry);
                }
            }
        }

        return container;
    }

    //----------------------------------------------------------------------------------------
    public void ShowPipPos(PipType aPipType, CManual.TPosVisorLibreta anObjectivePos, uint anObjectiveId)
    {
        // An uninitialized record turns the matching pip off instead of showing it.
        if (anObjectivePos.bInicializado)
        {
            // STEP1 maps to the primary pip and every other value to the secondary one.
            PipManager.EnablePIP(aPipType == PipType.STEP1 ? PipManager.PipType.ObjectivesPrimary : PipManager.PipType.ObjectivesSecondary,
                                    anObjectivePos.nEscenario, anObjectivePos.vCenter, anObjectivePos.iCamara,
                                    anObjectivePos.fInclinacion, anObjectivePos.fAngulo, anObjectivePos.fZoom,
                                    anObjectiveId);
        }
        else
        {
            PipManager.DisablePIP(aPipType == PipType.STEP1 ? PipManager.PipType.ObjectivesPrimary : PipManager.PipType.ObjectivesSecondary);
        }
    }

    //----------------------------------------------------------------------------------------
    public void HidePip()
    {
        // Both objective pips are turned off, whichever of them was showing.
        PipManager.DisablePIP(PipManager.PipType.ObjectivesPrimary);
        PipManager.DisablePIP(PipManager.PipType.ObjectivesSecondary);
    }

    //----------------------------------------------------------------------------------------
    // variables.
    public const int NUM_GROUPS = 3;
    /// <summary>
    /// Shared instance: Instance creates it on demand and PurgeInstance clears it.
    /// </summary>
    private static GameObjectives s_instance;
    private GroupContainer[] m_groups;
}
