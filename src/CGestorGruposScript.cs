using UnityEngine;

/// <summary>
/// Owns the script groups, the shared script variables and the event-to-flag table; a failed load
/// leaves zero groups so Run, lookups and saving do nothing.
/// </summary>
public class CGestorGruposScript {
    public const uint NUM_INVALIDO_GRUPO_SCRIPT = uint.MaxValue;

    public CGestorGruposScript() {
        m_bOk = false;
    }

    /// <summary>
    /// Returns 0 on success; post-load passes for units and supplies run only after a clean load,
    /// and any nonzero result empties the group list.
    /// </summary>
    public int Init(CMsb pMsb) {
        Operadores.AsegurarTablaDescOperadoresEsteOrdenada();
        int num = CargaDesdeMsb(pMsb, false);
        if (num == 0) {
            PostCargaBichos();
            PostCargaIntendencia();
        }
        if (num != 0) {
            SetErrorDeCarga();
        }
        return num;
    }

    public void End() {
        if (IsOk()) {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk() {
        return m_bOk;
    }

    /// <summary>
    /// Two passes are needed: every group gets its index and first data before any group runs its
    /// second pass, so second-pass setup can see all groups. The event table is read only on a
    /// fresh load, since on a saved-game load it arrives through Serialise.
    /// </summary>
    public int CargaDesdeMsb(CMsb pMsb, bool bEsGrabaCarga = true) {
        int num = 0;
        // Clears any previous state first, so reloading over a live manager never mixes old and
        // new groups.
        End();
        BorraVars();
        if (pMsb != null) {
            CMsb cMsb = pMsb.FindKey("LISTA_GRUPOS");
            bool flag = false;
            m_pGestorFuncionesScript = new CGestorFuncionesScript();
            m_pGestorFuncionesScript.Init();
            // The mere presence of this key disables every group, whatever the group list holds.
            if (pMsb.FindKey("DESACTIVAR_GRUPOS") != null) {
                flag = true;
            }
            if (!flag && cMsb != null) {
                m_uCantGrupos = (uint)cMsb.GetNumIndexed();
                m_papGrupos = new CGrupoScript[m_uCantGrupos];
                m_pCjtoVarScript = new CCjtoVarScript();
                num = m_pCjtoVarScript.Init(pMsb, false, null, false);
                // Both loops stop at the first nonzero result, leaving later slots null; the load
                // then counts as failed and the group count is reset to zero.
                for (uint num2 = 0U; num2 < m_uCantGrupos && num == 0; num2 += 1U) {
                    CGrupoScript cGrupoScript = new CGrupoScript();
                    num = cGrupoScript.Init_Parcial_Primero(cMsb.GetByIndex((int)num2), num2);
                    m_papGrupos[(int)num2] = cGrupoScript;
                }
                for (uint num3 = 0U; num3 < m_uCantGrupos && num == 0; num3 += 1U) {
                    num = m_papGrupos[(int)num3].Init_Parcial_Segundo(cMsb.GetByIndex((int)num3), bEsGrabaCarga);
                }
            }
            if (num == 0 && !bEsGrabaCarga && m_pCjtoVarScript != null) {
                num = Init_VarEventos(pMsb.FindKey("VAR_EVENTOS"));
            }
        }
        // Duplicate names are a load error because lookups by name return only the first match,
        // ignoring case.
        if (num == 0 && HayGruposConNombresRepetidos()) {
            num = 1;
        }
        if (num == 0) {
            m_bOk = true;
        } else {
            SetErrorDeCarga();
        }
        return num;
    }

    /// <summary>
    /// Groups whose own state is not OK are skipped, not removed.
    /// </summary>
    public void Run() {
        for (uint num = 0U; num < m_uCantGrupos; num += 1U) {
            CGrupoScript cGrupoScript = m_papGrupos[(int)num];
            if (cGrupoScript.IsOk()) {
                cGrupoScript.Run();
            }
        }
    }

    public CGrupoScript GetGrupoConBicho(CBicho pBicho) {
        uint num = 0U;
        return GetGrupoConBicho(pBicho, ref num);
    }

    /// <summary>
    /// The out index is uint.MaxValue (NUM_INVALIDO_GRUPO_SCRIPT) when no group claims the unit;
    /// otherwise it holds the index of the first group that does.
    /// </summary>
    public CGrupoScript GetGrupoConBicho(CBicho pBicho, ref uint pNumRet) {
        CGrupoScript cGrupoScript = null;
        pNumRet = 4294967295U;
        uint num = 0U;
        while (num < m_uCantGrupos && cGrupoScript == null) {
            CGrupoScript cGrupoScript2 = m_papGrupos[(int)num];
            if (cGrupoScript2.EsTuyoElBicho(pBicho)) {
                cGrupoScript = cGrupoScript2;
                pNumRet = num;
            }
            num += 1U;
        }
        return cGrupoScript;
    }

    public CGrupoScript GetGrupoConMiembro(TMiembroGS pMiembro) {
        uint num = 0U;
        return GetGrupoConMiembro(pMiembro, ref num);
    }

    public CGrupoScript GetGrupoConMiembro(TMiembroGS pMiembro, ref uint pNumRet) {
        CGrupoScript cGrupoScript = null;
        pNumRet = 4294967295U;
        uint num = 0U;
        while (num < m_uCantGrupos && cGrupoScript == null) {
            CGrupoScript cGrupoScript2 = m_papGrupos[(int)num];
            if (cGrupoScript2.EsTuyoElMiembro(pMiembro)) {
                cGrupoScript = cGrupoScript2;
                pNumRet = num;
            }
            num += 1U;
        }
        return cGrupoScript;
    }

    public CGrupoScript GetGrupoByName(string pszNombre) {
        uint num = 0U;
        return GetGrupoByName(pszNombre, ref num);
    }

    /// <summary>
    /// Name comparison ignores case, matching the rule used when rejecting duplicate names.
    /// </summary>
    public CGrupoScript GetGrupoByName(string pszNombre, ref uint pNumRet) {
        CGrupoScript cGrupoScript = null;
        pNumRet = 4294967295U;
        uint num = 0U;
        while (num < m_uCantGrupos && cGrupoScript == null) {
            CGrupoScript cGrupoScript2 = m_papGrupos[(int)num];
            if (Base.stricmp(cGrupoScript2.GetNombreString(), pszNombre) == 0) {
                cGrupoScript = cGrupoScript2;
                pNumRet = num;
            }
            num += 1U;
        }
        return cGrupoScript;
    }

    public CGrupoScript GetGrupoByIndice(uint uNumGrupo) {
        CGrupoScript cGrupoScript = null;
        if (uNumGrupo < m_uCantGrupos) {
            cGrupoScript = m_papGrupos[(int)uNumGrupo];
        }
        return cGrupoScript;
    }

    public void PostCargaBichos() {
        for (uint num = 0U; num < m_uCantGrupos; num += 1U) {
            m_papGrupos[(int)num].PostCargaBichos();
        }
        if (m_pCjtoVarScript != null) {
            m_pCjtoVarScript.PostCargaBichos();
        }
    }

    public void PostCargaIntendencia() {
        for (uint num = 0U; num < m_uCantGrupos; num += 1U) {
            m_papGrupos[(int)num].PostCargaIntendencia();
        }
    }

    public CCjtoVarScript GetCjtoVarScript() {
        return m_pCjtoVarScript;
    }

    public CGestorFuncionesScript GetGestorFuncionesScript() {
        return m_pGestorFuncionesScript;
    }

    /// <summary>
    /// The unit leaves its current group even if the target name matches no group, which leaves it
    /// in no group at all.
    /// </summary>
    public void PasarBichoAlGrupo(CBicho pBicho, string pszGrupo) {
        CGrupoScript grupoConBicho = GetGrupoConBicho(pBicho);
        if (grupoConBicho != null) {
            grupoConBicho.ExpulsarBicho(pBicho);
        }
        CGrupoScript grupoByName = GetGrupoByName(pszGrupo);
        if (grupoByName != null) {
            grupoByName.AddBicho(pBicho);
        }
    }

    /// <summary>
    /// Walks backwards so expelling a member does not shift the indices still to be visited. Only
    /// active members move; inactive ones stay in the source group.
    /// </summary>
    public void TraspasarTodosLosBichosVivosActivos(string pszGrupoDestino, string pszGrupoOrigen) {
        CGrupoScript grupoByName = GetGrupoByName(pszGrupoOrigen);
        CGrupoScript grupoByName2 = GetGrupoByName(pszGrupoDestino);
        if (grupoByName != null && grupoByName2 != null) {
            CListaMiembrosGrupoScript listaMiembros = grupoByName.GetListaMiembros();
            CListaMiembrosGrupoScript listaMiembros2 = grupoByName2.GetListaMiembros();
            for (int i = (int)(listaMiembros.GetCantMiembros() - 1U); i >= 0; i--) {
                if (listaMiembros.GetMiembro((uint)i).EsActivo()) {
                    CBicho bicho = listaMiembros.GetMiembro((uint)i).GetBicho();
                    grupoByName.ExpulsarBicho(bicho);
                    grupoByName2.AddBicho(bicho);
                }
            }
        }
    }

    /// <summary>
    /// Zeroing the count disables Run, lookups and saving without freeing the arrays.
    /// </summary>
    public void SetErrorDeCarga() {
        m_uCantGrupos = 0U;
    }

    /// <summary>
    /// Every table entry for this event sets its flag, so one event may raise several variables.
    /// Flags are only set here, never cleared.
    /// </summary>
    public void RecibeEvento(uint uEv) {
        for (uint num = 0U; num < m_uCantVarEvento; num += 1U) {
            if (m_paVarEvento[(int)num].uEv == uEv) {
                DataSimpleScript.DSConv_Bool(m_pCjtoVarScript.GetDatoVar(m_paVarEvento[(int)num].nVar, 0U)).SetBool(true);
            }
        }
    }

    /// <summary>
    /// Field order is the saved-game format: flags, counts, event table, then variables and groups.
    /// Reordering breaks older saves.
    /// </summary>
    public int Serialise(ISavRW _pRW) {
        m_bOk = _pRW.savType(m_bOk);
        m_uCantVarEvento = _pRW.savType(m_uCantVarEvento);
        m_uCantGrupos = _pRW.savType(m_uCantGrupos);
        m_paVarEvento = _pRW.savSerialiseArray<CGestorGruposScript.TVarEvento>(m_paVarEvento);
        miSav(_pRW);
        return 0;
    }

    private int miSav(ISavRW _pRW) {
        // The shared variables are written only when groups exist, since with no groups the
        // variable set may never have been created.
        if (m_uCantGrupos > 0U) {
            m_pCjtoVarScript.Serialise(_pRW);
        }
        for (uint num = 0U; num < m_uCantGrupos; num += 1U) {
            m_papGrupos[(int)num].Serialise(_pRW);
        }
        return 0;
    }

    private void BorraVars() {
        m_papGrupos = null;
        m_pCjtoVarScript = null;
        m_pGestorFuncionesScript = null;
        m_uCantGrupos = 0U;
        m_uCantVarEvento = 0U;
        m_paVarEvento = null;
    }

    private void LiberaVars() {
        if (m_papGrupos != null) {
            for (uint num = 0U; num < m_uCantGrupos; num += 1U) {
                m_papGrupos[(int)num] = null;
            }
            m_papGrupos = null;
        }
        m_pCjtoVarScript = null;
        m_pGestorFuncionesScript = null;
        m_paVarEvento = null;
    }

    /// <summary>
    /// Each entry holds an event name and a variable name. The variable's flag starts false at
    /// load.
    /// </summary>
    private int Init_VarEventos(CMsb pMsb) {
        if (pMsb != null && pMsb.GetNumIndexed() > 0) {
            m_uCantVarEvento = (uint)pMsb.GetNumIndexed();
            m_paVarEvento = Arrays.NewArray<CGestorGruposScript.TVarEvento>(m_uCantVarEvento);
            for (uint num = 0U; num < m_uCantVarEvento; num += 1U) {
                CMsb byIndex = pMsb.GetByIndex((int)num);
                string str = byIndex.GetByIndex(0).GetStr();
                m_paVarEvento[(int)num].uEv = Base.Str2Fli(str);
                str = byIndex.GetByIndex(1).GetStr();
                m_paVarEvento[(int)num].nVar = m_pCjtoVarScript.FindVar(str, 0U);
                DataSimpleScript.DSConv_Bool(m_pCjtoVarScript.GetDatoVar(m_paVarEvento[(int)num].nVar, 0U)).SetBool(false);
            }
        }
        return 0;
    }

    private bool HayGruposConNombresRepetidos() {
        bool result = false;
        for (uint num = 0U; num < m_uCantGrupos; num += 1U) {
            for (uint num2 = num + 1U; num2 < m_uCantGrupos; num2 += 1U) {
                if (Base.EqualStringNoCase(m_papGrupos[(int)num].GetNombreString(), m_papGrupos[(int)num2].GetNombreString())) {
                    result = true;
                }
            }
        }
        return result;
    }

    private bool m_bOk;
    private uint m_uCantVarEvento;
    private uint m_uCantGrupos;
    private CGrupoScript[] m_papGrupos;
    private CCjtoVarScript m_pCjtoVarScript;
    private CGestorFuncionesScript m_pGestorFuncionesScript;
    private CGestorGruposScript.TVarEvento[] m_paVarEvento;

    private class TVarEvento : ISavRWSerialise {
        public int Serialise(ISavRW _pRW) {
            this.uEv = _pRW.savType(this.uEv);
            this.nVar = _pRW.savType(this.nVar);
            return 0;
        }

        public uint uEv;
        public uint nVar;
    }
}
