/// <summary>
/// Holds the parsed parameters of one group, together with the descriptor that fixed their count
/// and types. LeerGrupoParDesdeMsb builds it from indexed configuration entries and fills omitted
/// optional parameters from the descriptor's default-value string. Access by index is
/// bounds-checked against the descriptor, and PostCargaBichos forwards post-load work to each
/// parameter.
/// </summary>
public class TGrupoParScript {
    public TGrupoParScript() {
        this.papParametros = null;
        this.pDesc = null;
    }

    /// <summary>
    /// Returns null when no descriptor is set or nPar is past the parameter count.
    /// </summary>
    public TParScript GetPar(uint nPar) {
        if (this.pDesc != null && this.pDesc.uCantParametros > nPar) {
            return this.papParametros[(int)nPar];
        }
        return null;
    }

    /// <summary>
    /// The index must be valid, since the GetPar result is used directly.
    /// </summary>
    public CDatoScript GetDato(uint nPar, CCjtoVarScript pCjtoVar) {
        TParScript par = this.GetPar(nPar);
        return par.GetDato(pCjtoVar);
    }

    /// <summary>
    /// Stops at the first parameter returning nonzero and returns that code.
    /// </summary>
    public int PostCargaBichos() {
        int result = 0;
        for (uint i = 0U; i < this.pDesc.uCantParametros && result == 0; i += 1U) {
            result = this.papParametros[(int)i].PostCargaBichos();
        }
        return result;
    }

    /// <summary>
    /// Reads _uCantPar entries starting at uPrimPar. If the node has too few entries, nothing is
    /// built, the result stays 0 and ppGrupoPar becomes null. ppGrupoPar is written only on
    /// success.
    /// </summary>
    public static int LeerGrupoParDesdeMsb(CMsb pMsb, uint uPrimPar, uint _uCantPar, ref TGrupoParScript ppGrupoPar, TDescGrupoPar DescGrupoPar, CCjtoVarScript pCjtoVar, string pszScript, string pszGrupo, uint nLinea) {
        TGrupoParScript tgrupoParScript = null;
        int result = 0;
        if (pMsb != null && pMsb.GetNumIndexed() >= (int)(uPrimPar + _uCantPar)) {
            tgrupoParScript = new TGrupoParScript();
            uint uCantParametros = DescGrupoPar.uCantParametros;
            if (uCantParametros > 0U) {
                tgrupoParScript.papParametros = new TParScript[uCantParametros];
            }
            // _uCantPar must lie between the required count and the total, inclusive, or the
            // result is 1.
            if (_uCantPar > uCantParametros) {
                result = 1;
            }
            if (_uCantPar < uCantParametros - DescGrupoPar.uCantParametrosOpc) {
                result = 1;
            }
            CMsb cMsb = null;
            CInfoCMsb cinfoCMsb = null;
            // The default-value string is parsed only when some optional parameters were left out.
            if (result == 0 && _uCantPar < uCantParametros && DescGrupoPar.uCantParametrosOpc > 0U) {
                cinfoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(DescGrupoPar.pszValDefecto), null);
                cMsb = cinfoCMsb.GetMsb();
            }
            for (uint i = 0U; i < uCantParametros && result == 0; i += 1U) {
                uint cantObligatorios = uCantParametros - DescGrupoPar.uCantParametrosOpc;
                CMsb byIndex;
                if (_uCantPar > i) {
                    byIndex = pMsb.GetByIndex((int)(uPrimPar + i));
                } else {
                    // Missing parameter i comes from position i minus the required count in the
                    // defaults. For example, with 4 total, 2 optional and 3 given, parameter 3
                    // takes default entry 1. So the defaults list one value per optional
                    // parameter, in order.
                    byIndex = cMsb.GetByIndex((int)(i - cantObligatorios));
                }
                result = TParScript.LeerParScriptDesdeMsb(byIndex, ref tgrupoParScript.papParametros[(int)i], DescGrupoPar.aTiposParametros[(int)i], pCjtoVar, pszScript, pszGrupo, nLinea, DescGrupoPar.ValSimbolBool[(int)i]);
            }
            Globals.g_pGestorCMsb.UnLoadMsb(cinfoCMsb);
        }
        if (result == 0) {
            if (tgrupoParScript != null) {
                tgrupoParScript.pDesc = DescGrupoPar;
            }
            ppGrupoPar = tgrupoParScript;
        }
        return result;
    }

    public TParScript[] papParametros;
    public TDescGrupoPar pDesc;
}
