/// <summary>
/// Describes a parameter group: its total and optional parameter counts, up to nine parameter
/// types, a default-value string that supplies the optional ones, and true/false literals per
/// parameter.
/// </summary>
public class TDescGrupoPar {
    public uint uCantParametros;
    public uint uCantParametrosOpc;
    public TTipoDatoScript[] aTiposParametros = new TTipoDatoScript[9];
    public string pszValDefecto;
    public TValSimbolBool[] ValSimbolBool = Arrays.NewArray<TValSimbolBool>(9);
    /// <summary>
    /// Optional parameters are the trailing ones. For example, 5 total with 2 optional gives 3 that
    /// must always be given.
    /// </summary>
    public uint GetCantParNoOpc() {
        return this.uCantParametros - this.uCantParametrosOpc;
    }

    public TDescGrupoPar() {
    }

    /// <summary>
    /// aStringList is read in pairs, true literal then false literal, for parameters 0, 1, and so
    /// on. Both arrays are limited to nine entries.
    /// </summary>
    public TDescGrupoPar(uint aP1, uint aP2, uint[] anArray, string aSetting, string[] aStringList = null) {
        this.uCantParametros = aP1;
        this.uCantParametrosOpc = aP2;
        if (anArray != null) {
            for (int i = 0; i < anArray.Length; i++) {
                this.aTiposParametros[i] = (TTipoDatoScript)anArray[i];
            }
        }
        if (!string.IsNullOrEmpty(aSetting)) {
            this.pszValDefecto = aSetting;
        }
        if (aStringList != null) {
            for (int j = 0; j < aStringList.Length; j += 2) {
                this.ValSimbolBool[j / 2].pszLitTrue = aStringList[j];
                this.ValSimbolBool[j / 2].pszLitFalse = aStringList[j + 1];
            }
        }
    }
}

/// <summary>
/// Pair of literal spellings accepted for a boolean parameter's true and false values.
/// </summary>
public class TValSimbolBool {
    public string pszLitTrue;

    public string pszLitFalse;

    public TValSimbolBool() {
    }

    public TValSimbolBool(string aTrue, string aFalse) {
        this.pszLitTrue = aTrue;
        this.pszLitFalse = aFalse;
    }
}
