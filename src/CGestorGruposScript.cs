/*
 * Loads the script groups from a configuration node, runs them each tick and answers queries about
 * which group owns a creature or member. Loading has two phases per group so that every group
 * exists before any finishes initialising; a shared variable set and a function manager live
 * alongside the groups. Event-to-variable bindings let incoming event numbers switch boolean
 * script variables to true. On a load error the group count is zeroed, so every loop, lookup and
 * save afterwards sees no groups. Save and load reuse one Serialise path whose field order must
 * stay fixed.
 */
using UnityEngine;

public class CGestorGruposScript {
    public const uint NUM_INVALIDO_GRUPO_SCRIPT = uint.MaxValue;

    public CGestorGruposScript() {
        m_bOk = false;
    }

    /// <summary>
    /// Passes bEsGrabaCarga as false, so variable-event bindings are read too. The two post-load
    /// passes run only after a fully successful load.
    /// </summary>
    public int Init(CMsb pMsb) {
        Operadores.AsegurarTablaDescOperadoresEsteOrdenada();
        int result = CargaDesdeMsb(pMsb, false);
        if (result == 0) {
            PostCargaBichos();
            PostCargaIntendencia();
        }
        if (result != 0) {
            SetErrorDeCarga();
        }
        return result;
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
    /// The result is 0 on success and nonzero on failure. A null pMsb still succeeds, with no
    /// groups, and sets m_bOk.
    /// </summary>
    public int CargaDesdeMsb(CMsb pMsb, bool bEsGrabaCarga = true) {
        int result = 0;
        // End then BorraVars resets all state, so this method can be called again to reload.
        End();
        BorraVars();
        if (pMsb != null) {
            CMsb cMsb = pMsb.FindKey("LISTA_GRUPOS");
            bool gruposDesactivados = false;
            m_pGestorFuncionesScript = new CGestorFuncionesScript();
            m_pGestorFuncionesScript.Init();
            // The mere presence of this key disables groups. m_pCjtoVarScript then stays null,
            // which also skips the variable-event bindings below.
            if (pMsb.FindKey("DESACTIVAR_GRUPOS") != null) {
                gruposDesactivados = true;
            }
            if (!gruposDesactivados && cMsb != null) {
                m_uCantGrupos = (uint)cMsb.GetNumIndexed();
                m_papGrupos = new CGrupoScript[m_uCantGrupos];
                m_pCjtoVarScript = new CCjtoVarScript();
                result = m_pCjtoVarScript.Init(pMsb, false, null, false);
                // First pass: every group is created and given its index. The loop stops at the
                // first failure, leaving later slots null, but SetErrorDeCarga then zeroes the
                // count so those slots are never walked.
                for (uint i = 0U; i < m_uCantGrupos && result == 0; i += 1U) {
                    CGrupoScript cGrupoScript = new CGrupoScript();
                    result = cGrupoScript.Init_Parcial_Primero(cMsb.GetByIndex((int)i), i);
                    m_papGrupos[(int)i] = cGrupoScript;
                }
                // Second pass runs only once every group object exists.
                for (uint j = 0U; j < m_uCantGrupos && result == 0; j += 1U) {
                    result = m_papGrupos[(int)j].Init_Parcial_Segundo(cMsb.GetByIndex((int)j), bEsGrabaCarga);
                }
            }
            if (result == 0 && !bEsGrabaCarga && m_pCjtoVarScript != null) {
                result = Init_VarEventos(pMsb.FindKey("VAR_EVENTOS"));
            }
        }
        // Group names must be unique ignoring case. A duplicate fails the load with result 1.
        if (result == 0 && HayGruposConNombresRepetidos()) {
            result = 1;
        }
        if (result == 0) {
            m_bOk = true;
        } else {
            SetErrorDeCarga();
        }
        return result;
    }

    /// <summary>
    /// Groups whose own IsOk is false are skipped rather than run.
    /// </summary>
    public void Run() {
        for (uint i = 0U; i < m_uCantGrupos; i += 1U) {
            CGrupoScript cGrupoScript = m_papGrupos[(int)i];
            if (cGrupoScript.IsOk()) {
                cGrupoScript.Run();
            }
        }
    }

    public CGrupoScript GetGrupoConBicho(CBicho pBicho) {
        uint uIndice = 0U;
        return GetGrupoConBicho(pBicho, ref uIndice);
    }

    /// <summary>
    /// Returns the first owning group in index order and writes its index to pNumRet. If no group
    /// owns the creature, it returns null and pNumRet is uint.MaxValue (NUM_INVALIDO_GRUPO_SCRIPT).
    /// </summary>
    public CGrupoScript GetGrupoConBicho(CBicho pBicho, ref uint pNumRet) {
        CGrupoScript cGrupoScript = null;
        pNumRet = 4294967295U;
        uint i = 0U;
        while (i < m_uCantGrupos && cGrupoScript == null) {
            CGrupoScript cGrupoActual = m_papGrupos[(int)i];
            if (cGrupoActual.EsTuyoElBicho(pBicho)) {
                cGrupoScript = cGrupoActual;
                pNumRet = i;
            }
            i += 1U;
        }
        return cGrupoScript;
    }

    public CGrupoScript GetGrupoConMiembro(TMiembroGS pMiembro) {
        uint uIndice = 0U;
        return GetGrupoConMiembro(pMiembro, ref uIndice);
    }

    public CGrupoScript GetGrupoConMiembro(TMiembroGS pMiembro, ref uint pNumRet) {
        CGrupoScript cGrupoScript = null;
        pNumRet = 4294967295U;
        uint i = 0U;
        while (i < m_uCantGrupos && cGrupoScript == null) {
            CGrupoScript cGrupoActual = m_papGrupos[(int)i];
            if (cGrupoActual.EsTuyoElMiembro(pMiembro)) {
                cGrupoScript = cGrupoActual;
                pNumRet = i;
            }
            i += 1U;
        }
        return cGrupoScript;
    }

    public CGrupoScript GetGrupoByName(string pszNombre) {
        uint uIndice = 0U;
        return GetGrupoByName(pszNombre, ref uIndice);
    }

    public CGrupoScript GetGrupoByName(string pszNombre, ref uint pNumRet) {
        CGrupoScript cGrupoScript = null;
        pNumRet = 4294967295U;
        uint i = 0U;
        while (i < m_uCantGrupos && cGrupoScript == null) {
            CGrupoScript cGrupoActual = m_papGrupos[(int)i];
            // The match ignores case, the same rule the duplicate check uses, so at most one group
            // can match.
            if (Base.stricmp(cGrupoActual.GetNombreString(), pszNombre) == 0) {
                cGrupoScript = cGrupoActual;
                pNumRet = i;
            }
            i += 1U;
        }
        return cGrupoScript;
    }

    public CGrupoScript GetGrupoByIndice(uint uNumGrupo) {
        CGrupoScript cGrupoScript = null;
        // Out-of-range indices, including NUM_INVALIDO_GRUPO_SCRIPT, yield null instead of
        // throwing.
        if (uNumGrupo < m_uCantGrupos) {
            cGrupoScript = m_papGrupos[(int)uNumGrupo];
        }
        return cGrupoScript;
    }

    public void PostCargaBichos() {
        for (uint i = 0U; i < m_uCantGrupos; i += 1U) {
            m_papGrupos[(int)i].PostCargaBichos();
        }
        if (m_pCjtoVarScript != null) {
            m_pCjtoVarScript.PostCargaBichos();
        }
    }

    public void PostCargaIntendencia() {
        for (uint i = 0U; i < m_uCantGrupos; i += 1U) {
            m_papGrupos[(int)i].PostCargaIntendencia();
        }
    }

    public CCjtoVarScript GetCjtoVarScript() {
        return m_pCjtoVarScript;
    }

    public CGestorFuncionesScript GetGestorFuncionesScript() {
        return m_pGestorFuncionesScript;
    }

    /// <summary>
    /// The creature leaves its current group first. If no group has the name pszGrupo, it ends up
    /// in no group.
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

    public void TraspasarTodosLosBichosVivosActivos(string pszGrupoDestino, string pszGrupoOrigen) {
        CGrupoScript grupoOrigen = GetGrupoByName(pszGrupoOrigen);
        CGrupoScript grupoDestino = GetGrupoByName(pszGrupoDestino);
        if (grupoOrigen != null && grupoDestino != null) {
            CListaMiembrosGrupoScript miembrosOrigen = grupoOrigen.GetListaMiembros();
            CListaMiembrosGrupoScript miembrosDestino = grupoDestino.GetListaMiembros();
            // Walks from the last index down, so that if expelling removes the entry from the
            // origin list, the indices still to be visited keep their positions. Only active
            // members move.
            for (int i = (int)(miembrosOrigen.GetCantMiembros() - 1U); i >= 0; i--) {
                if (miembrosOrigen.GetMiembro((uint)i).EsActivo()) {
                    CBicho bicho = miembrosOrigen.GetMiembro((uint)i).GetBicho();
                    grupoOrigen.ExpulsarBicho(bicho);
                    grupoDestino.AddBicho(bicho);
                }
            }
        }
    }

    /// <summary>
    /// Only the count is cleared; the arrays stay allocated until End or the next load.
    /// </summary>
    public void SetErrorDeCarga() {
        m_uCantGrupos = 0U;
    }

    /// <summary>
    /// Every binding for uEv fires, so one event can set several variables. Variables are only set
    /// to true here, never reset.
    /// </summary>
    public void RecibeEvento(uint uEv) {
        for (uint i = 0U; i < m_uCantVarEvento; i += 1U) {
            if (m_paVarEvento[(int)i].uEv == uEv) {
                DataSimpleScript.DSConv_Bool(m_pCjtoVarScript.GetDatoVar(m_paVarEvento[(int)i].nVar, 0U)).SetBool(true);
            }
        }
    }

    /// <summary>
    /// Read and write use the same order. m_uCantGrupos must be restored before miSav, because
    /// miSav uses it to decide whether the variable set is saved and how many groups follow.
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
        // The variable set is saved only when groups exist, matching the load case where it is
        // created together with the groups.
        if (m_uCantGrupos > 0U) {
            m_pCjtoVarScript.Serialise(_pRW);
        }
        for (uint i = 0U; i < m_uCantGrupos; i += 1U) {
            m_papGrupos[(int)i].Serialise(_pRW);
        }
        return 0;
    }

    /// <summary>
    /// Only drops references, with no per-group cleanup; it is used right before a fresh load.
    /// </summary>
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
            for (uint i = 0U; i < m_uCantGrupos; i += 1U) {
                m_papGrupos[(int)i] = null;
            }
            m_papGrupos = null;
        }
        m_pCjtoVarScript = null;
        m_pGestorFuncionesScript = null;
        m_paVarEvento = null;
    }

    /// <summary>
    /// Each indexed child holds two entries: an event string converted with Base.Str2Fli, and the
    /// name of a variable looked up in the shared set. Each bound variable starts as false. An
    /// absent or empty node leaves no bindings and still returns 0.
    /// </summary>
    private int Init_VarEventos(CMsb pMsb) {
        if (pMsb != null && pMsb.GetNumIndexed() > 0) {
            m_uCantVarEvento = (uint)pMsb.GetNumIndexed();
            m_paVarEvento = Arrays.NewArray<CGestorGruposScript.TVarEvento>(m_uCantVarEvento);
            for (uint i = 0U; i < m_uCantVarEvento; i += 1U) {
                CMsb cMsbVarEvento = pMsb.GetByIndex((int)i);
                string str = cMsbVarEvento.GetByIndex(0).GetStr();
                m_paVarEvento[(int)i].uEv = Base.Str2Fli(str);
                str = cMsbVarEvento.GetByIndex(1).GetStr();
                m_paVarEvento[(int)i].nVar = m_pCjtoVarScript.FindVar(str, 0U);
                DataSimpleScript.DSConv_Bool(m_pCjtoVarScript.GetDatoVar(m_paVarEvento[(int)i].nVar, 0U)).SetBool(false);
            }
        }
        return 0;
    }

    private bool HayGruposConNombresRepetidos() {
        bool result = false;
        for (uint i = 0U; i < m_uCantGrupos; i += 1U) {
            for (uint j = i + 1U; j < m_uCantGrupos; j += 1U) {
                if (Base.EqualStringNoCase(m_papGrupos[(int)i].GetNombreString(), m_papGrupos[(int)j].GetNombreString())) {
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// True only after a successful CargaDesdeMsb. End uses it to decide whether to release state.
    /// </summary>
    private bool m_bOk;
    private uint m_uCantVarEvento;
    /// <summary>
    /// Count of valid leading entries in m_papGrupos. Every loop in this class uses it as the
    /// bound, not the array length.
    /// </summary>
    private uint m_uCantGrupos;
    private CGrupoScript[] m_papGrupos;
    private CCjtoVarScript m_pCjtoVarScript;
    private CGestorFuncionesScript m_pGestorFuncionesScript;
    private CGestorGruposScript.TVarEvento[] m_paVarEvento;

    /// <summary>
    /// Binds an event number to the index of a boolean variable in m_pCjtoVarScript.
    /// </summary>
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
