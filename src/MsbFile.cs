/*
 * Helpers that choose which CMsb node a caller uses: a node found inline, one loaded from a
 * referenced file, or one picked from two sources.
 */
using UnityEngine;

public class MsbFile 
{
    public static bool GetCMsb_o_CargaMsbFile(CMsb pMsb_Mis, string pszBuscadoToken, string pszTokenFichero, string pszDirectoryName, ref CMsb pMsbDestino, ref CInfoCMsb pInfoMsbDestino)
    {
        bool cargado = false;
        CMsb cMsb = pMsb_Mis.FindKey(pszBuscadoToken);
        // A file-reference key wins over the inline key; when present, its string is appended to
        // the directory and loaded relative to the installation.
        CMsb cMsb2 = pMsb_Mis.FindKey(pszTokenFichero);
        if (cMsb2 != null)
        {
            string str = cMsb2.GetStr();
            string pszFichero = pszDirectoryName + str;
            CInfoCMsb cInfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(pszFichero, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);
            if (cInfoCMsb != null)
            {
                CMsb msb = cInfoCMsb.GetMsb();
                pInfoMsbDestino = cInfoCMsb;
                pMsbDestino = msb;
                cargado = true;
            }
            else
            {
                // If loading fails or there is no reference, the inline node is used, possibly
                // null; pInfoMsbDestino is left untouched and the method returns false.
                pMsbDestino = cMsb;
            }
        }
        else
        {
            pMsbDestino = cMsb;
        }
        return cargado;
    }

    public static CMsb GetCMsbApropiado(CMsb pMsb_Mis, CMsb pMsb_Bas, string pszBuscadoToken)
    {
        CMsb cMsb = null;
        CMsb cMsb2 = (pMsb_Mis != null) ? pMsb_Mis.FindKey(pszBuscadoToken) : null;
        CMsb cMsb3 = (pMsb_Bas != null) ? pMsb_Bas.FindKey(pszBuscadoToken) : null;
        // The Bas node takes precedence; Mis is used only when Bas is null or lacks the key.
        if (cMsb3 != null)
        {
            cMsb = cMsb3;
        }
        else
        {
            cMsb = cMsb2;
        }
        return cMsb;
    }

    public static void ComprobarNoKeyEnMisYBas(CMsb pMsb1, CMsb pMsb2, string pszKeyBuscada)
    {
        if (pMsb1 != null)
        {
            pMsb1.FindKey(pszKeyBuscada);
        }
        if (pMsb2 != null)
        {
            pMsb2.FindKey(pszKeyBuscada);
        }
    }
}
