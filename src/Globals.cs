/*
 * Provides access to file-based variables and the loaders for CMsb data. GVAR keeps one static
 * CVAR, created by Init, and answers boolean lookups, returning false until it is initialised.
 * CInfoCMsb is a base class whose lookups return null or 0 and whose ok flag is set by Init and
 * cleared by End. CInfoCMsbText fills its root block by parsing text through the global CMsb
 * manager. CInfoCMsbBin reads a binary buffer into tables of blocks, lists, indices and strings,
 * then answers lookups by block number, index list or tag hash. CInfoParamMacroMsb parses a macro
 * parameter block into a hash-keyed table, resolving values marked with '<' through CMsb data
 * chosen by difficulty.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class GVAR {
    /// <summary>
    /// Null until Init and again after End; GetBool tests for this.
    /// </summary>
    private static CVAR s_pVar;

    // ====
    // INIT
    public static int Init(string pszFile) {
        // Each Init replaces the previous instance and returns whatever code CVAR.Init reports.
        s_pVar = new CVAR();
        return s_pVar.Init(pszFile);
    }

    // ====
    // END
    public static void End() {
        s_pVar = null;
    }

    // ======================================================
    // Te devuelve si la variable es cierta o falso en el fichero
    // ======================================================
    public static bool GetBool(string pszVariable) {

        // An uninitialised lookup returns false instead of throwing.
        if (s_pVar == null)
            return false;

        return s_pVar.GetBoolVal(pszVariable);
    }
}

public class CInfoCMsb
{
    // =============
    /// @class TListaDeListas
    ///
    /// @brief Struct para facilitar unas listas de elementos recibidos sobre bloques.

    public class TListaDeListas
    {
        public uint      NumElem = 0;    // Nmero de elementos de esta lista.
        public uint      First = 0;      // En qu posicin de la tabla de listas empieza esa lista.

        public TListaDeListas() {}
    };
    
    // =============
    /// @class TListaTag
    /// 
    /// @brief Struct interno a cada bload CMsb que almacena una tabla con la
    /// posicin donde empieza la cadena para cada TAG.
    public struct TListaTag
    {
        public uint     uIndiceTag;     // ndice del TAG en el bloque CTagged.
        public uint     uIndiceMsb;     // ndice del MSB que es.
        /// <summary>
        /// Hash of the tag text, filled in by CInfoCMsbBin.Init through GetTagHash and compared in
        /// FindKey.
        /// </summary>
        public int      m_hash;
    };
    
    /// <summary>
    /// Set by Init and cleared by End; the derived End overrides test it, so their cleanup runs
    /// only once per load.
    /// </summary>
    private bool m_bOk;
    protected CMsb m_pMsb;

    public int Init() {
        m_bOk=true;
        return 0;
    }

    public virtual void End() {
        m_bOk=false;
    }

    public bool IsOk() { return m_bOk; }

    public CMsb GetMsb() { return m_pMsb; }
    /// <summary>
    /// These base lookups return null or 0; CInfoCMsbBin overrides all of them.
    /// </summary>
    public virtual CMsb GetMsb(uint uIndiceMsb) { return null; }
    public virtual bool IsYours(CMsb pMsb) { return false; }

    // En el caso de que tengamos CMsb con relaciones de TAG's
    public virtual int GetNumIndexed(uint uValor) { 
        return 0; 
    }
    public virtual CMsb GetByIndex(uint uValor, int iIndex) { 
        return null; 
    }
    
    // En el caso de que tengamos CMsb con TAG's asociados.
    public virtual CMsb FindKey(uint uValor, string pszTag) { 
        return null; 
    }
    
    // Cadenas de texto almacenadas a punteros promiscuos ;-) ....
    public virtual string GetCad(uint uIndiceCad) { return null; }
    public virtual string GetCadNumber(uint uIndiceCad) { return null; }
}


public class CInfoCMsbText : CInfoCMsb
{
    /// <summary>
    /// Returns 0 on success. It returns 1 when the manager could not build a block from the text,
    /// and in that case the object is left not ok and with no block.
    /// </summary>
    public int Init(ByteBuffer aBuffer, CGestorMacrosMsb pGestorMacrosMsb = null)
    {
        int iSalir = 0;
    
        // End runs first so that a previous load is released before the fields are reset.
        End();
        BorraVars();
        
        // The base Init always returns 0 and marks the object ok, so the parse always runs; a
        // failure below clears that flag again.
        if (Init() == 0) {

            // A fresh macro manager is built and initialised on every call, but it is used only
            // when the caller passes none.
            CGestorMacrosMsb pMacros = new CGestorMacrosMsb();
            CTokenizer pTokenizer = new CTokenizer();
            pMacros.Init();

            pTokenizer.Init(aBuffer, false);

            m_pMsb = Globals.g_pGestorCMsb.CargarMsbText(pTokenizer, (pGestorMacrosMsb!= null)? pGestorMacrosMsb : pMacros);

            if (m_pMsb == null) {
              iSalir=1;
            }

            if (iSalir != 0)
            {
                LiberaVars();
                base.End();
            }
        }

        // IsOk is false here only after the failure branch above.
        if (!IsOk())
            return 1;
        return 0;

    } // INIT ....

    //--
    public override void End() {

        // Releases only when loaded, so repeated End calls do nothing.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    } // END ....

    // ==============================================================

    //--
    void BorraVars() {

        m_pMsb = null;
    }// BORRAVARS ....

    //--
    void LiberaVars() {

        m_pMsb = null;
    } // LIBERA VARS ....
}

public class CInfoCMsbBin : CInfoCMsb
{
    /// <summary>
    /// Decodes the whole buffer in one forward pass. Every count, offset and index is an unsigned
    /// 32-bit value read with FetchU32 and advances the position by 4. The order is: four skipped
    /// bytes, the block count, a (type, start) pair for each block, the tagged list-of-lists, the
    /// tag entries, the index list-of-lists, the index entries, the two string-area sizes, then the
    /// tag characters and the value characters. Always returns 0.
    /// </summary>
    public int Init(ByteBuffer aBuffer)
    {
        // Shared by GetCad and GetCadNumber, each of which clears it before use.
        m_stringBuilder = new System.Text.StringBuilder();

        End();
        BorraVars();
        // Marks the object ok so that a later End call releases these tables.
        Init();
                
        int iIndiceBuffer=0;
        uint i;
        uint uTypeIndex;

        // The first four bytes are not read.
        iIndiceBuffer += 4;
        uint uNumCMsbsTotal = aBuffer.FetchU32(iIndiceBuffer);
        iIndiceBuffer += 4;

        // Cargamos la tabla de bloques.
        m_TablaMsb = new CMsbBin[uNumCMsbsTotal];
        m_uNumCMsbs = uNumCMsbsTotal;

        for (i = 0;i < uNumCMsbsTotal;i++) {
            uTypeIndex = aBuffer.FetchU32(iIndiceBuffer);
            iIndiceBuffer += 4;
            uint uIndiceComienzoBloque = aBuffer.FetchU32(iIndiceBuffer);
            iIndiceBuffer += 4;
            // Creo una instancia del tipo de bloque indicado.
            CMsbBin pMsb = null;
            // The type word selects the block class. The constants below hold character codes, and
            // an unknown code still gets a plain CMsbBin, so block numbers stay aligned with the
            // table.
            switch (uTypeIndex)
            {
                case TYPE_INDEX: pMsb = new CMsbIndexBin(); break;
                case TYPE_INDEX_MULTINIVEL: pMsb = new CMsbIndexBin_MultiNivel(); break;
                case TYPE_TAGGED: pMsb = new CMsbTaggedBin(); break;
                case TYPE_VALOR_NUM: pMsb = new CMsbValorNumBin(); break;
                case TYPE_VALOR_CADENA: pMsb = new CMsbValorCadBin(); break;
                default: pMsb = new CMsbBin(); break;
            }
            
            if(pMsb != null)
            {
                m_TablaMsb[i] = pMsb;
                // Each block receives only its start offset from the header.
                pMsb.Init(uIndiceComienzoBloque);
                // Maps the block object back to its position; IsYours uses this.
                m_msbLookup.Add(pMsb, (int)i);
            }
        }

        // Requires at least one block; with a count of zero this index is out of range.
        m_pMsb = m_TablaMsb[0]; // El 1er bloque es el raz de todo el arbol de bloques de este CMsbBin.
    
        // Cargamos ahora la lista de TAG's.
        m_NumElemListaDeListasTagged = aBuffer.FetchU32(iIndiceBuffer);
        iIndiceBuffer += 4;

        // TListaDeListas is a class, so each element must already exist for the field writes
        // below.
        m_ListaDeListasTagged = Arrays.NewArray<TListaDeListas> ((int)m_NumElemListaDeListasTagged);
        for(i=0;i<m_NumElemListaDeListasTagged;i++)
        {
            // Each entry is a (count, first) pair: the list covers NumElem consecutive entries of
            // m_ListaTag, starting at First.
            m_ListaDeListasTagged[i].NumElem = aBuffer.FetchU32(iIndiceBuffer);
            iIndiceBuffer += 4;
            m_ListaDeListasTagged[i].First = aBuffer.FetchU32(iIndiceBuffer);
            iIndiceBuffer += 4;
        }

        m_NumElemListaTag = aBuffer.FetchU32(iIndiceBuffer);
        iIndiceBuffer += 4;
        m_ListaTag = new TListaTag[m_NumElemListaTag];
        for(i=0;i<m_NumElemListaTag;i++)
        {
            // uIndiceTag is the offset in m_CadenasTag where the tag's zero-terminated text
            // starts; uIndiceMsb is a block number in m_TablaMsb.
            m_ListaTag[i].uIndiceTag = aBuffer.FetchU32(iIndiceBuffer);
            iIndiceBuffer += 4;
            m_ListaTag[i].uIndiceMsb = aBuffer.FetchU32(iIndiceBuffer);
            iIndiceBuffer += 4;
        }
        
        // Cargamos ahora la lista de elementos en base a un ndice.
        m_NumElemListaDeListasIndex = aBuffer.FetchU32(iIndiceBuffer);
        iIndiceBuffer += 4;

        m_ListaDeListasIndex = Arrays.NewArray<TListaDeListas> ((int)m_NumElemListaDeListasIndex);
        for(i=0;i<m_NumElemListaDeListasIndex;i++)
        {
            // Same layout as the tagged lists, but First points into m_ListaIndex.
            m_ListaDeListasIndex[i].NumElem = aBuffer.FetchU32(iIndiceBuffer);
            iIndiceBuffer += 4;
            m_ListaDeListasIndex[i].First = aBuffer.FetchU32(iIndiceBuffer);
            iIndiceBuffer += 4;
        }

        m_NumElemListaIndex = aBuffer.FetchU32(iIndiceBuffer);
        iIndiceBuffer += 4;
        m_ListaIndex = new uint[m_NumElemListaIndex];
        for(i=0;i<m_NumElemListaIndex;i++)
        {
            // Each entry is a block number, resolved through GetMsb in GetByIndex.
            m_ListaIndex[i] = aBuffer.FetchU32(iIndiceBuffer);
            iIndiceBuffer += 4;
        }
        
        // Tamao de las cadenas de TAG's.
        m_SizeCadenasTag = aBuffer.FetchU32(iIndiceBuffer);
        iIndiceBuffer += 4;
        // Tamao del buffer de cadenas.
        m_SizeCadenasValores = aBuffer.FetchU32(iIndiceBuffer);
        iIndiceBuffer += 4;
    
        m_CadenasTag = new char[m_SizeCadenasTag];
        for (i = 0; i < m_SizeCadenasTag; i++) {
            // Characters are read one per byte position, so each area takes exactly its size in
            // bytes and the next area starts right after it.
            m_CadenasTag[i] = aBuffer.FetchChar(iIndiceBuffer + (int)i);
        }
        iIndiceBuffer += (int)m_SizeCadenasTag;

        m_CadenasValores = new char[m_SizeCadenasValores];
        for (i=0;i < m_SizeCadenasValores;i++) {
            m_CadenasValores[i] = aBuffer.FetchChar(iIndiceBuffer + (int)i);
        }
        iIndiceBuffer += (int)m_SizeCadenasValores;

        // Generamos el hash de cada elemento de la cadena de TAGS.
        for (i=0;i<m_NumElemListaTag;i++) {
            // Hashes are computed only after m_CadenasTag is filled, because GetTagHash reads it.
            m_ListaTag[i].m_hash = GetTagHash(m_ListaTag[i].uIndiceTag);
        }

        return 0;

    } // INIT ....

    // --
    public override void End() {
        if (IsOk()) {
            LiberaVars();
            base.End();
        }
    }

    public override bool IsYours(CMsb pMsb) {
        // True only for block objects created by an Init of this instance.
        return m_msbLookup.ContainsKey(pMsb);
    }

    public override CMsb GetMsb(uint uIndiceMsb) {
        // Indices past the block count give null instead of throwing.
        if (uIndiceMsb >= m_uNumCMsbs)
            return null;
        return  m_TablaMsb[uIndiceMsb];
    } // GETMSB....

    //--
    public override int GetNumIndexed(uint uValor) {
        // List numbers outside the table count as empty.
        if (uValor >= m_NumElemListaDeListasIndex)
            return 0;
        return (int)m_ListaDeListasIndex[uValor].NumElem;
    }
    /// <summary>
    /// Position iIndex within list uValor maps to m_ListaIndex[First + iIndex], whose value is a
    /// block number. Example: if list 2 has First 5, GetByIndex(2, 1) reads m_ListaIndex[6] and
    /// returns that block. A position at or past the end of m_ListaIndex gives null.
    /// </summary>
    public override CMsb GetByIndex(uint uValor, int iIndex) {
        if (uValor >= m_NumElemListaDeListasIndex)
            return null;
        uint uIndiceComienzo = m_ListaDeListasIndex[uValor].First;
        int iPuntero = (int)uIndiceComienzo+iIndex;
        if (iPuntero >= m_NumElemListaIndex)
            return null;
        uint uNumIndice = m_ListaIndex[iPuntero];
        return  GetMsb(uNumIndice);
    } // GETBYINDEX ....

    //--
    public override CMsb FindKey(uint uValor, string pszTag) {
        
        CMsb  pMsbFinal  = null;
        uint  uNumElem = 0, uPuntero;
        uint uIndiceFinal, uIndice;
        
        // Unknown list numbers, and lists that start beyond the tag table, give null.
        if (uValor >= m_NumElemListaDeListasTagged)
            return pMsbFinal;
        
        uNumElem = m_ListaDeListasTagged[uValor].NumElem;
        uIndice = m_ListaDeListasTagged[uValor].First;
        uIndiceFinal = uIndice + uNumElem;
        if (uIndice >= m_NumElemListaTag)
            return pMsbFinal;

        // Entries are matched by hash alone, so this must give the same value GetTagHash gives for
        // the same tag text, or nothing matches. The first entry with an equal hash wins.
        int iTagHash = Globals.StringHash(pszTag);

        // pMsbFinal never changes inside the loop, because a match returns at once; the loop ends
        // after NumElem entries.
        for(uPuntero=uIndice;uPuntero<uIndiceFinal && pMsbFinal==null;uPuntero++)
        {
            // Debido a pruebas de optimizacin en recorrido de cadenas en
            // text heavy files ahora comparamos mejor el hash!.
            if (iTagHash == m_ListaTag[uPuntero].m_hash) {
                return  GetMsb(m_ListaTag[uPuntero].uIndiceMsb);
            }
        }

        return  pMsbFinal;
    } // FINDKEY....

    //--
    private int GetTagHash(uint uIndiceTag) {
        // Reads the zero-terminated tag starting at uIndiceTag, or up to the end of the array, and
        // folds a-z to upper case. Characters at even positions feed hash1 and those at odd
        // positions feed hash2, each as hash*33 ^ c in wrapping int arithmetic, and the two are
        // combined at the end. Because of the folding, "ab" and "AB" give the same hash.
        int hash1 = 5381;
        int hash2 = hash1;
        int c;
        int i=(int)uIndiceTag;
        int j=0;
        
        while((i < m_CadenasTag.Length) && ((c = m_CadenasTag[i]) != 0)) {

            // make it caseless...
            if ((uint)(c-'a') < 26) // (c >= 'a' && c <= 'z')
                c += 'A' - 'a';

            // Example for a first character 'A' (65): hash1 = 5381*33 = 177573, then 177573 ^ 65 =
            // 177636.
            if ((j & 0x1) == 0) { hash1 = ((hash1 << 5) + hash1) ^ c; }
            else                { hash2 = ((hash2 << 5) + hash2) ^ c; }
            
            ++i;
            ++j;
        }
        return hash1 + (hash2 * 1566083941);
    } // GETTAGHASH....

    //--
    public override string GetCad (uint uIndiceCad) {
        string retornoCad;
        // Results are cached by start offset, so each string is built once; the text runs from
        // uIndiceCad to the next zero char or the end of m_CadenasValores. Example: if the area
        // holds "abc" followed by a zero at offset 10, GetCad(10) returns "abc", and later calls
        // return the cached string.
        if (!m_cadStrings.TryGetValue(uIndiceCad, out retornoCad)) {
            m_stringBuilder.Clear();
            int i = (int)uIndiceCad;
            for (; i < m_CadenasValores.Length && m_CadenasValores[i] != 0; ++i) { }
            m_stringBuilder.Append(m_CadenasValores, (int)uIndiceCad, i - (int)uIndiceCad);
            retornoCad = m_stringBuilder.ToString();
            m_cadStrings.Add(uIndiceCad, retornoCad);
        }
        return retornoCad;
    }

    //--
    public override string GetCadNumber (uint uIndiceCad) {
        string retornoCad;
        // Copies an optional leading '+' or '-', then digits, '.', 'E' and 'e' up to the first
        // other character. Example: "-12.5e3;" yields "-12.5e3".
        if (!m_cadValues.TryGetValue(uIndiceCad, out retornoCad)) {
            m_stringBuilder.Clear();
            // Requires uIndiceCad to lie inside m_CadenasValores.
            char c = m_CadenasValores[uIndiceCad];
            if(c == '+' || c == '-') {
                uIndiceCad++;
                m_stringBuilder.Append(c);
            }
            for(int i = (int)uIndiceCad; i < m_CadenasValores.Length; i++) {
                c = m_CadenasValores[i];
                if((c >= '0' && c <= '9') || c == '.' || c == 'E' || c == 'e') {
                    m_stringBuilder.Append(c);
                    continue;
                }
                return m_stringBuilder.ToString();
            }
            retornoCad = m_stringBuilder.ToString();
            m_cadValues.Add(uIndiceCad, retornoCad);
        }
        return retornoCad;
    }

    // --
    private void BorraVars() {

        m_pMsb = null;

        m_TablaMsb = null;
        m_uNumCMsbs = 0;
        
        m_ListaDeListasTagged = null;
        m_NumElemListaDeListasTagged = 0;
        m_ListaDeListasIndex = null;
        m_NumElemListaDeListasIndex = 0;

        m_ListaTag = null;
        m_NumElemListaTag = 0;
        m_ListaIndex = null;
        m_NumElemListaIndex = 0;

        m_CadenasTag = null;
        m_SizeCadenasTag = 0;
        m_CadenasValores = null;
        m_SizeCadenasValores = 0;

        // The cached strings belong to the old buffer, so they are dropped with it.
        m_cadStrings.Clear();
        m_cadValues.Clear();

    } // BORRAVARS ....

    // --
    private void LiberaVars() {

        // Releasing and resetting do the same work here.
        BorraVars();
    } // LIBERA VARS

    // ==============================================================
    
    #region public constants for TAG's
    public const int TYPE_INDEX = 73; // 'I'
    public const int TYPE_INDEX_MULTINIVEL = 77; //'M'
    public const int TYPE_TAGGED = 84; //'T'
    public const int TYPE_VALOR_NUM = 78; //'N'
    public const int TYPE_VALOR_CADENA = 67; //'C'
    #endregion

    #region Private members for CInfoCMsbBin class ....

    System.Text.StringBuilder m_stringBuilder;

    CMsbBin[]                    m_TablaMsb;
    /// <summary>
    /// The count fields kept beside each array are what the lookups use for their bounds checks.
    /// </summary>
    uint                            m_uNumCMsbs;

    TListaDeListas[]                 m_ListaDeListasTagged;
    uint                             m_NumElemListaDeListasTagged;
    TListaDeListas[]                 m_ListaDeListasIndex;
    uint                             m_NumElemListaDeListasIndex;

    TListaTag[]                 m_ListaTag;
    uint                            m_NumElemListaTag;
    uint[]                          m_ListaIndex;
    uint                            m_NumElemListaIndex;

    char[]                          m_CadenasTag;
    uint                            m_SizeCadenasTag;
    char[]                          m_CadenasValores;
    uint                            m_SizeCadenasValores;

    /// <summary>
    /// Caches for GetCad and GetCadNumber, keyed by offset into m_CadenasValores.
    /// </summary>
    System.Collections.Generic.Dictionary<uint, string> m_cadStrings = new System.Collections.Generic.Dictionary<uint, string>();
    System.Collections.Generic.Dictionary<uint, string> m_cadValues = new System.Collections.Generic.Dictionary<uint, string>();
    System.Collections.Generic.Dictionary<CMsb, int> m_msbLookup = new System.Collections.Generic.Dictionary<CMsb, int>();

    #endregion
}


/// @class CInfoParamMacroMsb
/// 
/// @brief Gestiona la carga y, opcionalmente, descarga de un fichero .MAC.
///
public class CInfoParamMacroMsb {
    /// <summary>
    /// True only after a successful Init; End clears it.
    /// </summary>
    private bool m_bOk;
    private string m_pacFileMacro;

    public class TItemParam { 
        public string pacNombre;
        public CCadenaDinamica pacValor;
    }
    /// <summary>
    /// Parameters are keyed by Globals.StringHash of their name, so lookups compare hashes, not
    /// names.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, TItemParam> m_ListaParametros = new System.Collections.Generic.Dictionary<int, TItemParam>();

    // --

    public CInfoParamMacroMsb()
    {
        m_bOk=false;
    
    } // CONSTRUCTOR ....
        
    //--
    public int Init(CTokenizer pTokenizer)
    {
        // Releases any earlier parse before reading the new one.
        End();
        BorraVars();
        
        // On failure the parameters added so far are cleared again, and the object stays not ok.
        if (Parser(pTokenizer) == 0)
        {
            m_bOk=true;
        }
        else
        {
            LiberaVars();
        }

        if(!IsOk())
            return 1;
        return 0;
    }
    
    //--
    public void End() {
        if(m_bOk) {
            LiberaVars();
            m_bOk=false;
        }
    }

    //--
    public bool IsOk() { return m_bOk; }

    //--
    public string GetFileMacro() {
        return m_pacFileMacro;
    }

    // Metodos para acceder a los parmetros....
    public TItemParam BuscaValorParametro(string pszParam) {
        TItemParam retornoParam;
        // Returns null for an unknown name.
        if(!m_ListaParametros.TryGetValue(Globals.StringHash(pszParam), out retornoParam)) {
            retornoParam = null;
        }
        return retornoParam;
    }

    //--
    private int Parser(CTokenizer pTokenizer)
    {
        // Expects an opening macro token, a value token taken as the macro file name, any number
        // of parameter items, and then the closing token. Returns 0 on success and 1 otherwise.
        int iSalir = 0;
        string pacCad = "";
        TItemParam pItem;

        // Leemos el '<' del principio de la especificacin de mscara....
        int iToken = pTokenizer.ReadToken(ref pacCad, CTokenizer.MAXLENTOKEN);
        if (iToken != CTokenizer.TOKEN_OPEN_MACRO_BLOCK)
            return 1;

        iToken = pTokenizer.ReadToken(ref pacCad, CTokenizer.MAXLENTOKEN);
        if(iToken != CTokenizer.TOKEN_VALUE)
            return 1;

        m_pacFileMacro = pacCad;

        // Leemos los parmetros de la mascara hasta su cierre
        iToken = pTokenizer.PeekToken();
        // The loop only peeks, so the token that stops it is still unread; a tag, end of file or a
        // failed item ends the list.
        for (; (iToken != CTokenizer.TOKEN_TAG) && (iToken != CTokenizer.TOKEN_CLOSE_MACRO_BLOCK) && (iToken != CTokenizer.TOKEN_EOF) && (iSalir == 0);
            iToken = pTokenizer.PeekToken())
        {
            pItem = CargarItemParam(pTokenizer);
            if (pItem != null)
            {
                // Dictionary.Add throws ArgumentException for a key already present, so a repeated
                // name, or two names with equal hashes, fails here.
                m_ListaParametros.Add(Globals.StringHash(pItem.pacNombre), pItem);
            }
            else
                iSalir = 1;
        }

        // Leemos el cierre de mascara
        iToken = pTokenizer.ReadToken(ref pacCad, CTokenizer.MAXLENTOKEN);
        // If the loop stopped at a tag or at end of file, the token read here is not the closing
        // one, and the parse fails.
        if(iSalir == 0 && iToken != CTokenizer.TOKEN_CLOSE_MACRO_BLOCK)
        {
            iSalir=1;
        }
        
        return iSalir;
    } // PARSER ....

    //--
    private TItemParam CargarItemParam(CTokenizer pTokenizer) {

        // Reads one name and value pair. If the name contains '<', it is cut there and the value
        // is treated as text describing CMsb data; the entry at index 0, 1 or 2 for hard, normal
        // or easy difficulty then replaces the value. Returns null if the name token is not a
        // value or if no value could be read.
        int iSalir=0;
        int iToken = 0;
        TItemParam pItem = new TItemParam();
        pItem.pacNombre = "";
        pItem.pacValor = null;
        string pacCad = "";
        CCadenaDinamica pCad;

        // Leemos el id....
        iToken = pTokenizer.ReadToken(ref pacCad, CTokenizer.MAXLENTOKEN);
        
        if(iToken == CTokenizer.TOKEN_VALUE)
        {

            bool bEncontrado = false;

            // Comprobamos si es una referencia a elementos de el juego....
            for(int i=0;i<pacCad.Length && !bEncontrado;i++)
                if (pacCad[i] == '<') {
                    bEncontrado = true;
                    // Example: a name token "speed<ref" becomes "speed".
                    pacCad=pacCad.Substring(0, i);
                }

            // Leemos el parmetro en cuestin
            pCad = CargarItemParamValor(pTokenizer);

            // Without a '<' in the name, the value is kept exactly as read.
            if (bEncontrado && pCad != null) {
                // Probamos a interpretar ste valor de referencia encontrado....
                CInfoCMsb pInfoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(pCad.GetCadena());
                if (pInfoMsb != null) {
                    int iNumDif = -1;
                    switch(Globals.g_pPerfiles.GetDificultad()) {
                        case Dificultad.ND_DIFICIL: iNumDif=0; break;
                        case Dificultad.ND_NORMAL: iNumDif=1; break;
                        case Dificultad.ND_FACIL: iNumDif=2; break;
                    }

                    // For any other difficulty the value text stays as read, but the loaded data
                    // is still unloaded below.
                    if(iNumDif != -1) {
                        CMsb pValueMsb = pInfoMsb.GetMsb().GetByIndex(iNumDif);
                        // Init empties pCad, which is then refilled with the chosen entry's text
                        // and terminated again.
                        pCad.Init();
                        pValueMsb.ConvierteACadena(pCad);        // exigir que sea 1 palabra el valor para no tener que ponerle los []
                        pCad.InsertaChar('\0');
                    }
                    // The temporary data is unloaded whether or not a difficulty matched.
                    Globals.g_pGestorCMsb.UnLoadMsb(pInfoMsb);
                }
            }

            pItem.pacNombre = pacCad;
            pItem.pacValor = pCad;
            
            if(pItem.pacValor == null) {
                iSalir=1;
            }
        }
        else {
            iSalir=1;
        }

        // On failure, any value already built is disposed and null is returned.
        if (iSalir != 0) {
            pItem.pacNombre = "";
            if(pItem.pacValor != null)
                pItem.pacValor.Dispose();
            pItem = null;
        }
        return pItem;
    } // CARGARITEMPARAM....

    //--
    private CCadenaDinamica CargarItemParamValor (CTokenizer pTokenizer){
        
        // Reads the value char by char from the tokenizer after skipping blanks. A value starting
        // with '(' or '[' runs to the matching closer, keeps both brackets and counts nested
        // openers of the same kind; any other value runs to the next blank. A '\0' from the
        // tokenizer stops the scan, and the result gets a '\0' appended.
        int iNumParentesis=0;
        CCadenaDinamica pCad= new CCadenaDinamica();
        pCad.Init();

        // Nos saltamos primero los blancos entre el token '.' y el 1 atmo
        // del valor del parmetro.
        char cChar = pTokenizer.PeekChar();
        // ReadChar consumes the blank just peeked; the loop stops when a non-blank char or '\0'
        // comes next.
        while(cChar!='\0' && (cChar==' ' || cChar=='\r' || cChar=='\n' || cChar=='\t'))
        {
            cChar = pTokenizer.ReadChar();
            cChar = pTokenizer.PeekChar();
        }

        if (cChar == '(' || cChar == '[')
        {
            // Esto es un valor numrico.
            char cCharAbre='\0';
            char cCharCierra='\0';
        
            cCharAbre = cChar;
            if(cChar == '(')
                cCharCierra = ')';
            if (cChar == '[')
                cCharCierra = ']';
        
            cChar = pTokenizer.ReadChar();
            pCad.InsertaChar(cChar);
            cChar = pTokenizer.PeekChar();
            // The opener read above is not counted, so at depth 0 the next closer ends the value.
            // Example: "(1 (2) 3)" counts up at the inner '(' and down at its ')', then stops
            // before the final ')', which is appended below.
            while(cChar != '\0' && (cChar!=cCharCierra || iNumParentesis!=0))
            {
                cChar = pTokenizer.ReadChar();
                if(cChar == cCharAbre) iNumParentesis++;
                if(cChar == cCharCierra) iNumParentesis--;

                pCad.InsertaChar(cChar);

                cChar = pTokenizer.PeekChar();
            }
            // Input ended before the closer: the partial value is disposed and null returned,
            // which makes CargarItemParam fail.
            if(cChar != cCharCierra) {
                if(pCad != null)
                    pCad.Dispose();
                pCad = null;
            }
            else {
                cChar = pTokenizer.ReadChar();
                pCad.InsertaChar(cChar);
            }
        }
        else
        {
            // Esto es una cadena de caracteres...
            cChar = pTokenizer.PeekChar();
            // If '\0' comes next, the value is empty but is still returned, not null.
            while (cChar != '\0' && (cChar != ' ' && cChar != '\r' && cChar != '\n' && cChar != '\t'))
            {
                cChar = pTokenizer.ReadChar();
                pCad.InsertaChar(cChar);
                
                cChar = pTokenizer.PeekChar();
            }
        }
        if (pCad != null)
            pCad.InsertaChar('\0');
        
        return pCad;
    } // CARGARITEMPARAMVALOR....

    // ==============================================================

    //--
    private void BorraVars() {

        m_pacFileMacro = "";
    } // BORRAVARS

    //--
    private void LiberaVars() {

        // BorraVars resets only the file name; this also empties the parameter table.
        m_pacFileMacro = "";
        m_ListaParametros.Clear();

    } // LIBERAVARS....

} // CINFOPARAMMACROMSB....
