/*
 * Builds and holds a static table of multi logical cursors, indexed by their CLM.Val id. Init
 * creates eight cursors in a fixed order, initializes each one and stores it through
 * AddCursorLogicoMulti. Once one step fails, IRes stays nonzero and the remaining cursors are
 * created but not initialized or stored. On failure the whole table is emptied. On success s_bOk
 * is set, and End can then clear the table. FindCursorLogicoMulti is the lookup used afterwards.
 * It returns null for empty slots and for ids out of range.
 */
using UnityEngine;

public class CTablaCLM
{
    public static int Init()
    {
        CCursorFlechaMulti pFlechaMulti;
        CCursorSensibleMulti pSensibleMulti;
        CCursorArmaMulti pPistolaMulti;
        CCursorConducirMulti pConducirMulti;
        CCursorEscalarMulti pEscalarMulti;
        CCursorConducirVehIntMulti pCondVehIntMulti;
        CCursorDispararVehIntMulti pDispVehIntMulti;
        CCursorApostarseMulti pApostarseMulti;
        int IRes = 0;

        // Empties every slot first, so a repeated Init never keeps cursors from an earlier run.
        for (uint i = 0; i < NUM_CURSORES_M; i++)
            s_apTablaCLM[i] = null;

        // Flecha
        pFlechaMulti = new CCursorFlechaMulti();
        if (pFlechaMulti != null)
        {
            // Cursor Init methods report success as 0; any other value is turned into error code 1
            // here and in the following blocks.
            if (pFlechaMulti.Init() == 0)
                IRes = AddCursorLogicoMulti(CLM.Val.CUR_FLECHA_M, pFlechaMulti);
            else
                IRes = 1;
        }

        // Sensible
        pSensibleMulti = new CCursorSensibleMulti();
        if (pSensibleMulti != null && IRes == 0)
        {
            if (pSensibleMulti.Init(CursorGrafico.Val.FLECHA, CursorGrafico.Val.FLECHA,
                0u,
                TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO,
                TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR,
                true) == 0)
                IRes = AddCursorLogicoMulti(CLM.Val.CUR_SENSIBLE_M, pSensibleMulti);
            else
                IRes = 1;
        }

        // Arma
        pPistolaMulti = new CCursorArmaMulti();
        if (pPistolaMulti != null && IRes == 0)
        {
            if (pPistolaMulti.Init() == 0)
                IRes = AddCursorLogicoMulti(CLM.Val.CUR_PISTOLA_M, pPistolaMulti);
            else
                IRes = 1;
        }

        // Conducir
        pConducirMulti = new CCursorConducirMulti();
        if (pConducirMulti != null && IRes == 0)
        {
            if (pConducirMulti.Init(CursorGrafico.Val.CONDUCIR,
                                    TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO,
                                    TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR,
                                    1u, false) == 0)
                IRes = AddCursorLogicoMulti(CLM.Val.CUR_CONDUCIR_M, pConducirMulti);
            else
                IRes = 1;
        }

        // Escalar
        pEscalarMulti = new CCursorEscalarMulti();
        if (pEscalarMulti != null && IRes == 0)
        {
            if (pEscalarMulti.Init() == 0)
                IRes = AddCursorLogicoMulti(CLM.Val.CUR_ESCALAR_ESCALA_M, pEscalarMulti);
            else
                IRes = 1;
        }

        ////// Ordenes sobre vehiculos internos

        // Cursor conducir
        pCondVehIntMulti = new CCursorConducirVehIntMulti();
        if (pCondVehIntMulti != null && IRes == 0)
        {
            if (pCondVehIntMulti.Init() == 0)
                IRes = AddCursorLogicoMulti(CLM.Val.CUR_COND_VEHINT_M, pCondVehIntMulti);
            else
                IRes = 1;
        }

        // Cursor disparar
        pDispVehIntMulti = new CCursorDispararVehIntMulti();
        if (pDispVehIntMulti != null && IRes == 0)
        {
            if (pDispVehIntMulti.Init() == 0)
                IRes = AddCursorLogicoMulti(CLM.Val.CUR_DISP_VEHINT_M, pDispVehIntMulti);
            else
                IRes = 1;
        }

        // Apostarse
        pApostarseMulti = new CCursorApostarseMulti();
        if (IRes == 0)
        {
            // Unlike the earlier blocks, Apostarse's own Init return code is passed through
            // unchanged, so Init can return values other than 0 or 1.
            if ((IRes = pApostarseMulti.Init()) == 0)
                IRes = AddCursorLogicoMulti(CLM.Val.CUR_APOSTARSE_M, pApostarseMulti);
        }

        // Clears the cursors that were stored before the failure, so FindCursorLogicoMulti never
        // hands out a partly built table; s_bOk is set only when every step returned 0.
        if (IRes != 0)
        {
            for (uint i = 0; i < NUM_CURSORES_M; i++)
                s_apTablaCLM[i] = null;
        }
        else
            s_bOk = true;

        return IRes;
    }

    public static void End()
    {
        // Clearing happens only after a successful Init, since a failed Init has already emptied
        // the table.
        if (s_bOk)
        {
            for (int i = 0; i < NUM_CURSORES_M; i++)
                s_apTablaCLM[i] = null;
        }
    }

    public static bool IsOk()
    {
        return s_bOk;
    }

    public static CCursorLogicoMulti FindCursorLogicoMulti(CLM.Val IDCursorLogicoMulti)
    {
        CCursorLogicoMulti pCursorLogicoMulti = null;

        // The bounds check lets callers pass any id: out-of-range values, unregistered slots and a
        // cleared table all yield null.
        if ((int)IDCursorLogicoMulti < s_apTablaCLM.Length && (int)IDCursorLogicoMulti >= 0)
            pCursorLogicoMulti = s_apTablaCLM[(int)IDCursorLogicoMulti];

        return pCursorLogicoMulti;
    }

    static int AddCursorLogicoMulti(CLM.Val IDCursorLogicoMulti, CCursorLogicoMulti pCursorLogicoMulti)
    {
        int IRes = 0;

        // A null cursor is skipped and still counts as success (0); only an id at or above
        // NUM_CURSORES_M is reported as error 1.
        if (pCursorLogicoMulti != null)
        {
            if ((int)IDCursorLogicoMulti < NUM_CURSORES_M)
                s_apTablaCLM[(int)IDCursorLogicoMulti] = pCursorLogicoMulti;
            else
                IRes = 1;
        }

        return IRes;
    }

    /// <summary>
    /// Table capacity: every CLM.Val id that is registered must be below 9, or AddCursorLogicoMulti
    /// fails.
    /// </summary>
    const int NUM_CURSORES_M = 9;

    static CCursorLogicoMulti[] s_apTablaCLM = new CCursorLogicoMulti[NUM_CURSORES_M];
    static bool s_bOk = false;    // Indica si se ejecuto Init correctamente

}
