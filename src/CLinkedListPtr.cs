/*
 * Represents script data values that are either one typed value or a typed list of such values,
 * read from CMsb messages, copied, compared, logged and saved through ISavRW. CDatoScript is the
 * wrapper callers handle: Init gives it either a TDatoSimpleScript subclass built by CrearDato or
 * a CDatoListaScript, and most calls then forward to whichever of the two is set. A list reads
 * each indexed child message into a new CDatoScript whose type comes from a static table mapping
 * list types to element types, or from the child itself for multi-type lists. The type tests
 * depend on enum order: EsTipoSimple counts every value below TDS_LISTA_POSPREDEF as simple, and
 * EsTipoLista takes the range from there up to, not including, TDS_CANT_TIPOS.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Holds a list type in m_Tipo and the elements in m_Lista; an instance counts as valid (IsOk) only
/// after Init has given it a type other than TDS_INDEFINIDO.
/// </summary>
public class CDatoListaScript : ISavRWSerialise
{
    /// <summary>
    /// Column limit used by Glog: once the running column reaches 100 it goes back to 0.
    /// </summary>
    const int MAX_POSX_LOG = 100;

    /// <summary>
    /// One table row, pairing a list type with the type each of its elements gets.
    /// </summary>
    class DataCorrStruct
    {
        public TTipoDatoScript Tipo;
        public TTipoDatoScript TipoSimpleCorrespondiente;
    }

    /// <summary>
    /// Static and shared by all instances; set only after a full check passes, so later Init calls
    /// skip the scan, while a failed check leaves it false and the next Init scans again.
    /// </summary>
    static bool ST_bTablaCorrTipoSimpleCorrecta = false;
    /// <summary>
    /// Row i must describe the list type whose enum value is TDS_LISTA_POSPREDEF + i, since
    /// GetTipoSimple indexes by that offset. The multi-type row maps to TDS_INDEFINIDO, which
    /// LeerDesdeMsb replaces per element.
    /// </summary>
    static DataCorrStruct[] ST_CorrTipoSimple = { new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_POSPREDEF, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_POSPREDEF},
                                                  new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_BICHOS, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_BICHO},
                                                  new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_MIEMBROS, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_MIEMBRO},
                                                  new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_BOOL, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_BOOL},
                                                  new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_NUMEROS, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_NUMERO},
                                                  new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_CADENAS, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_CADENA},
                                                  new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_POSXYZESC, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_POSXYZESC},
                                                  new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_ESTADOSLOGICOS, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_ESTADOLOGICO},
                                                  new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_FLAGSREACT, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_FLAGSREACT},
                                                  new DataCorrStruct() { Tipo = TTipoDatoScript.TDS_LISTA_MULTITIPOS, TipoSimpleCorrespondiente = TTipoDatoScript.TDS_INDEFINIDO},
                                                };


    // Miembros.
    TTipoDatoScript m_Tipo;
    /// <summary>
    /// One iterator shared by every method that walks the list; each walk starts with Set and ends
    /// with End, so a second walk on this same object must not start while one is running.
    /// </summary>
    CLinkedListPtrIterator<CDatoScript> m_CDatoScript_Iter = new CLinkedListPtrIterator<CDatoScript>();
    /// <summary>
    /// Elements owned by this list; copies made by AsignaDatoScript and AsignaDatoScriptAElemento
    /// are inserted here.
    /// </summary>
    CLinkedListPtr<CDatoScript> m_Lista = new CLinkedListPtr<CDatoScript>();

    // Metodos.
    public CDatoListaScript() { BorraVars(); }

    public void Dispose() { End(); }

    /// <summary>
    /// Reads each indexed child of pMsb into a new element and inserts it. Stops at the first child
    /// whose read returns nonzero and returns that code; the element from that failed read is still
    /// inserted. A null pMsb leaves the list as it is and returns 0.
    /// </summary>
    public int LeerDesdeMsb(CMsb pMsb, string pszScript,
                               string pszGrupo,
                               uint nLinea, TValSimbolBool pValSimbolBool = null)
    {
        int iRes = 0;
        if (pMsb != null)
        {
            // For typed lists every child uses the element type from the table, e.g.
            // TDS_LISTA_NUMEROS gives TDS_NUMERO.
            TTipoDatoScript Tipo = GetTipoSimple(m_Tipo);
            for (int i = 0; (i < pMsb.GetNumIndexed()) && (iRes == 0); i++)
            {
                CDatoScript pDatoInterno = null;
                if (m_Tipo == TTipoDatoScript.TDS_LISTA_MULTITIPOS)
                {
                    // Multi-type lists let each child message decide its own type, replacing the
                    // previous child's type on every pass.
                    Tipo = Scripts_IncludeInterno.ObtenerTipoDatoScriptDeUnMsb(pMsb.GetByIndex(i), null);
                }
                // Always hands back a new CDatoScript through pDatoInterno, whatever the result
                // code.
                iRes = CDatoScript.LeerDatoScriptDesdeMsb(pMsb.GetByIndex(i),
                                                               ref pDatoInterno,
                                                               Tipo,
                                                               pszScript,
                                                               pszGrupo,
                                                               nLinea,
                                                               pValSimbolBool);

                m_Lista.Inserta(pDatoInterno);
            }
        }
        return iRes;
    }

    /// <summary>
    /// Clears any previous contents, checks the static table, then sets the list type. Returns 1
    /// when the table check fails, which leaves the type TDS_INDEFINIDO, or when Tipo itself is
    /// TDS_INDEFINIDO; otherwise 0. Any other value is stored as given.
    /// </summary>
    public int Init(TTipoDatoScript Tipo)
    {
        End();
        // Por si acaso
        BorraVars();

        // Antes de nada nos aseguramos de que la tabla de datos de correspondencia
        // de tipos de listas a tipos simples es correcta.
        int iRes = AsegurarseTablaCorrTipoSimpleCorrecta();
        // With a bad table m_Tipo stays TDS_INDEFINIDO, so IsOk below is false and the result is
        // 1.
        if (iRes == 0)
        {
            m_Tipo = Tipo;
        }

        if (!IsOk())
        {
            iRes = 1;
        }
        return iRes;
    }

    /// <summary>
    /// Acts only on a valid object: drops every element and resets the type, so IsOk turns false
    /// and Init is needed again.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            // Liberar Memoria y tal
            LiberaVars();
            BorraVars();
        }
    }

    public bool IsOk()
    {
        return m_Tipo != TTipoDatoScript.TDS_INDEFINIDO;
    }

    /// <summary>
    /// Forwards to each element in turn, stops at the first nonzero result and returns it; the
    /// iterator is released before returning.
    /// </summary>
    public int PostCargaBichos()
    {
        int iRes = 0;

        m_CDatoScript_Iter.Set(m_Lista, true);
        while ((!m_CDatoScript_Iter.IsAtEnd) && (iRes == 0))
        {
            iRes = ((CDatoScript)m_CDatoScript_Iter).PostCargaBichos();
            m_CDatoScript_Iter++;
        }
        m_CDatoScript_Iter.End();
        return iRes;
    }

    public TTipoDatoScript GetTipo() { return m_Tipo; }
    public CLinkedListPtr<CDatoScript> GetLista() { return m_Lista; }

    /// <summary>
    /// Finds an element by position by walking from the start. With bWrap the index is taken modulo
    /// the count; otherwise it is clamped to the last position. Returns null when no element is
    /// reached.
    /// </summary>
    public CDatoScript GetDatoPorIndice(uint uIndice, bool bWrap = true)
    {
        CDatoScript pRes = null;
        if (bWrap && (m_Lista.Cuenta() > 0))
        {
            // E.g. 3 elements and index 7 give 7 % 3 = 1, the second element.
            uIndice = uIndice % m_Lista.Cuenta();
        }
        else
        {
            // E.g. 3 elements and index 7 give 2, the last one; an empty list reaches no element,
            // so the result is null.
            uIndice = Math.Min(uIndice, m_Lista.Cuenta() - 1);
        }
        m_CDatoScript_Iter.Set(m_Lista, true);
        uint uIndiceActual = 0;
        while ((!m_CDatoScript_Iter.IsAtEnd) && (uIndiceActual != uIndice))
        {
            uIndiceActual++;
            m_CDatoScript_Iter++;
        }
        if (!m_CDatoScript_Iter.IsAtEnd)
        {
            pRes = (CDatoScript)m_CDatoScript_Iter;
        }
        m_CDatoScript_Iter.End();

        return pRes;
    }

    /// <summary>
    /// Replaces this list's contents with copies of the elements of pDato's list. Each copy is
    /// initialised with its source element's type and then assigned from it, so nested lists are
    /// copied through CDatoScript.AsignaDatoScript as well. pDato must hold a list; m_Tipo is not
    /// changed.
    /// </summary>
    public void AsignaDatoScript(CDatoScript pDato)
    {
        // Eliminamos lo que existiera.
        m_Lista.End();
        // Hacemos copia de la lista interna.
        CDatoListaScript pDatoLista = pDato.GetDatoLista();
        // Walks the source list with this object's iterator; each copy that is itself a list uses
        // its own iterator, so the nested copy does not move this walk.
        m_CDatoScript_Iter.Set(pDatoLista.m_Lista, true);
        while (!m_CDatoScript_Iter.IsAtEnd)
        {
            CDatoScript pDatoInterno = (CDatoScript)m_CDatoScript_Iter;
            CDatoScript pDatoClon = new CDatoScript();
            pDatoClon.Init(pDatoInterno.GetTipo());
            pDatoClon.AsignaDatoScript(pDatoInterno);

            m_Lista.Inserta(pDatoClon);
            m_CDatoScript_Iter++;
        }
        m_CDatoScript_Iter.End();
    }

    /// <summary>
    /// An index equal to the count appends a copy of pDato, so the list grows by one; a smaller
    /// index assigns pDato into the existing element, which keeps its own type; a larger index does
    /// nothing. E.g. with 2 elements, index 2 appends and index 5 is ignored.
    /// </summary>
    public void AsignaDatoScriptAElemento(CDatoScript pDato, uint uIndice)
    {
        if (uIndice == m_Lista.Cuenta())
        {
            CDatoScript pDatoClon = new CDatoScript();
            pDatoClon.Init(pDato.GetTipo());
            pDatoClon.AsignaDatoScript(pDato);
            m_Lista.Inserta(pDatoClon);
        }
        else
        {
            // Pillar el elemento por indice.
            if (uIndice < m_Lista.Cuenta())
            {
                m_CDatoScript_Iter.Set(m_Lista, true);
                // Steps forward uIndice times from the first element; this cannot pass the end
                // because uIndice < count was checked above.
                for (uint u = 0; u != uIndice; u++)
                {
                    m_CDatoScript_Iter++;
                }
                ((CDatoScript)m_CDatoScript_Iter).AsignaDatoScript(pDato);
                m_CDatoScript_Iter.End();
            }
        }
    }

    public void AddDatoScript(CDatoScript pDato)
    {
    }

    public void Glog(string pszLit)
    {
        // Header text; its length is the starting column for the line-cutting count below.
        string szResul = string.Format(System.Globalization.CultureInfo.InvariantCulture, "INF: {0}", pszLit);

        // Posicion en el eje X antes de empezar la escritura de este dato
        int iPosIzqLit = szResul.Length;

        m_CDatoScript_Iter.Set(m_Lista, true);
        while (!m_CDatoScript_Iter.IsAtEnd)
        {
            ((CDatoScript)m_CDatoScript_Iter).GetLitLog(ref szResul, 2);

            // Posicion en el eje X tras la escritura de este dato
            iPosIzqLit += szResul.Length + 1;

            // Chapuza: para cortar lineas
            if (iPosIzqLit >= MAX_POSX_LOG)
            {
                iPosIzqLit = 0;
            }
            m_CDatoScript_Iter++;
        }
        m_CDatoScript_Iter.End();
    }

    /// <summary>
    /// Appends each element's text followed by one space to pszLit; size is not used and every
    /// element is asked with size 2. E.g. string elements "a" and "b" append "a b ". Simple
    /// elements replace szResul, so each loop pass starts from that element's own text.
    /// </summary>
    public void GetLitLog(ref string pszLit, uint size)
    {
        string szResul = "";

        m_CDatoScript_Iter.Set(m_Lista, true);
        while (!m_CDatoScript_Iter.IsAtEnd)
        {
            ((CDatoScript)m_CDatoScript_Iter).GetLitLog(ref szResul, 2);

            pszLit += szResul;
            pszLit += " ";

            m_CDatoScript_Iter++;
        }
        m_CDatoScript_Iter.End();
    }

    /// <summary>
    /// A list value never counts as true here; CDatoScript.EsTrue returns this for list data.
    /// </summary>
    public bool EsTrue()
    {
        bool bRes = false;

        return bRes;
    }

    public uint GetCantElementos() { return m_Lista.Cuenta(); }

    /// <summary>
    /// Saves or loads the type first, then the elements; reading and writing must keep this order
    /// so the same layout is used both ways.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        int iRes = 0;

        m_Tipo = (TTipoDatoScript)_pRW.savType((uint)m_Tipo);

        iRes = miSav(_pRW);

        return iRes;
    }

    /// <summary>
    /// Resets to the invalid state with an empty list; used by the constructor, Init and End.
    /// </summary>
    private void BorraVars()
    {
        m_Tipo = TTipoDatoScript.TDS_INDEFINIDO;
        m_Lista.End();
    }

    /// <summary>
    /// Drops every element; End follows it with BorraVars to reset the type.
    /// </summary>
    private void LiberaVars()
    {
        m_Lista.End();
    }
    private int miSav(ISavRW _pRW)
    {
        _pRW.SavSerialiseList(m_Lista);
        return 0;
    }
    /// <summary>
    /// Maps a list type to its element type through the table offset, e.g. TDS_LISTA_BICHOS gives
    /// TDS_BICHO. Types outside the list range give TDS_INDEFINIDO, as does TDS_LISTA_MULTITIPOS
    /// through its row. It does not consult the check flag.
    /// </summary>
    public static TTipoDatoScript GetTipoSimple(TTipoDatoScript TipoLista)
    {
        TTipoDatoScript TipoSimple = TTipoDatoScript.TDS_INDEFINIDO;
        if (CDatoScript.EsTipoLista(TipoLista))
        {
            TipoSimple = ST_CorrTipoSimple[(int)TipoLista - (int)TTipoDatoScript.TDS_LISTA_POSPREDEF].TipoSimpleCorrespondiente;
        }

        return TipoSimple;
    }
    /// <summary>
    /// Checks every list type once: its row must carry that same type, a simple element type and a
    /// list type. Any mismatch returns 1 and leaves the flag false. Since the multi-type row maps
    /// to TDS_INDEFINIDO, the check passes only if TDS_INDEFINIDO also sorts below
    /// TDS_LISTA_POSPREDEF, and the table needs a row for every value up to TDS_CANT_TIPOS.
    /// </summary>
    static int AsegurarseTablaCorrTipoSimpleCorrecta()
    {
        int iRes = 0;
        if (!ST_bTablaCorrTipoSimpleCorrecta)
        {
            for (TTipoDatoScript Tipo = TTipoDatoScript.TDS_LISTA_POSPREDEF; Tipo < TTipoDatoScript.TDS_CANT_TIPOS; Tipo++)
            {
                if (ST_CorrTipoSimple[(int)Tipo - (int)TTipoDatoScript.TDS_LISTA_POSPREDEF].Tipo != Tipo)
                {
                    iRes = 1;
                }
                if (!CDatoScript.EsTipoSimple(ST_CorrTipoSimple[(int)Tipo - (int)TTipoDatoScript.TDS_LISTA_POSPREDEF].TipoSimpleCorrespondiente))
                {
                    iRes = 1;
                }
                if (!CDatoScript.EsTipoLista(ST_CorrTipoSimple[(int)Tipo - (int)TTipoDatoScript.TDS_LISTA_POSPREDEF].Tipo))
                {
                    iRes = 1;
                }
            }
            if (iRes == 0)
            {
                ST_bTablaCorrTipoSimpleCorrecta = true;
            }
        }
        return iRes;
    }

} // CDatoListaScript


/// <summary>
/// Wraps one simple value or one list; IsOk is true only when exactly one of the two is set.
/// Operations that only make sense for simple values (AddNum, comparisons, CalcularConOperador) do
/// nothing or return false on lists.
/// </summary>
public class CDatoScript : ISavRWSerialise
{
    // Miembros.
    TDatoSimpleScript m_pDatoSimple;
    CDatoListaScript m_pLista;

    // Metodos.
    public CDatoScript()
    {
        BorraVars();
    }
    /// <summary>
    /// For simple types an existing value of the same type is Reset and reused, otherwise a new one
    /// comes from CrearDato; for list types a list is created on first use and then Init is called
    /// on it. Neither branch clears the other member, so IsOk holds only if the object did not
    /// already hold the other kind. Returns 1 when CrearDato yields null or the list's Init fails.
    /// </summary>
    public int Init(TTipoDatoScript Tipo)
    {
        int iRes = 0;

        if (EsTipoSimple(Tipo))
        {
            if (m_pDatoSimple != null)
            {
                if (m_pDatoSimple.GetTipo() == Tipo)
                {
                    m_pDatoSimple.Reset();
                }
                else
                {
                    // The old value of another type is dropped and replaced by one of the
                    // requested type.
                    m_pDatoSimple = null;
                    m_pDatoSimple = TDatoSimpleScript.CrearDato(Tipo);
                }
            }
            else
            {
                m_pDatoSimple = TDatoSimpleScript.CrearDato(Tipo);
            }

            if (m_pDatoSimple == null)
            {
                iRes = 1;
            }
        }

        if (EsTipoLista(Tipo))
        {
            if (m_pLista == null)
            {
                m_pLista = new CDatoListaScript();
            }
            iRes = m_pLista.Init(Tipo);
        }
        return iRes;
    }
    /// <summary>
    /// Turns a type name into its type through the names table; an unknown name becomes
    /// TDS_INDEFINIDO and is passed to Init as such.
    /// </summary>
    public int Init(string pszLitTipo)
    {
        TTipoDatoScript Tipo = GetTipoDatoScriptBySz(pszLitTipo);
        return Init(Tipo);
    }

    /// <summary>
    /// Acts only on a valid object and drops both references.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            // Liberar Memoria y tal
            LiberaVars();
            BorraVars();
        }
    }

    public bool IsOk()
    {
        return(  ((m_pDatoSimple == null) && (m_pLista != null)) ||
                 ((m_pDatoSimple != null) && (m_pLista == null))   );
    }

    /// <summary>
    /// Needs a prior Init: when no simple value is set the call goes to m_pLista.
    /// </summary>
    public int LeerDesdeMsb(CMsb pMsb, string pszScript,
                            string pszGrupo,
                            uint nLinea, TValSimbolBool pValSimbolBool = null)
    {
        if (m_pDatoSimple != null)
        {
            return m_pDatoSimple.LeerDesdeMsb(pMsb, pszScript, pszGrupo, nLinea, pValSimbolBool);
        }
        else
        {
            return m_pLista.LeerDesdeMsb(pMsb, pszScript, pszGrupo, nLinea, pValSimbolBool);
        }
    }

    /// <summary>
    /// Same dispatch as LeerDesdeMsb; the result is the simple value's or the list's result.
    /// </summary>
    public int PostCargaBichos()
    {
        int iRes = 0;
        if (m_pDatoSimple != null)
        {
            iRes = m_pDatoSimple.PostCargaBichos();
        }
        else
        {
            iRes = m_pLista.PostCargaBichos();
        }
        return iRes;
    }

    /// <summary>
    /// pDato is passed whole: the list side copies pDato's list, the simple side takes pDato's
    /// simple value; each keeps this object's kind and type.
    /// </summary>
    public void AsignaDatoScript(CDatoScript pDato)
    {
        // Asignar como si del interno se tratara.
        if (EsUnaLista())
        {
            m_pLista.AsignaDatoScript(pDato);
        }
        if (EsUnDatoSimple())
        {
            m_pDatoSimple.AsignaDatoScript(pDato);
        }
    }

    /// <summary>
    /// Needs this object to hold a list; see CDatoListaScript.AsignaDatoScriptAElemento for how the
    /// index is handled.
    /// </summary>
    public void AsignaDatoScriptAEleLista(CDatoScript pDato, uint uIndice)
    {
        m_pLista.AsignaDatoScriptAElemento(pDato, uIndice);
    }

    public void AddDatoScript(CDatoScript pDato)
    {
        // Como si del interno se tratara.
        if (EsUnaLista())
        {
            m_pLista.AddDatoScript(pDato);
        }
        if (EsUnDatoSimple())
        {
            m_pDatoSimple.AddDatoScript(pDato);
        }
    }

    /// <summary>
    /// Only simple values take part; on a list this does nothing.
    /// </summary>
    public void AddNum(int iNum)
    {
        if (EsUnDatoSimple())
        {
            m_pDatoSimple.AddNum(iNum);
        }
    }

    /// <summary>
    /// Only simple values compute a result; a list is left unchanged.
    /// </summary>
    public void CalcularConOperador(CDatoScript pDato1, TOperadorRel Oper,
                                      CDatoScript pDato2)
    {
        if (EsUnDatoSimple())
        {
            m_pDatoSimple.CalcularConOperador(pDato1, Oper, pDato2);
        }
    }

    public void Glog(string pszLit)
    {
        if (EsUnaLista())
        {
            m_pLista.Glog(pszLit);
        }
        if (EsUnDatoSimple())
        {
            m_pDatoSimple.Glog(pszLit);
        }
    }

    public void GetLitLog(ref string pszLit, uint size)
    {
        if (EsUnaLista())
        {
            m_pLista.GetLitLog(ref pszLit, size);
        }
        if (EsUnDatoSimple())
        {
            m_pDatoSimple.GetLitLog(ref pszLit, size);
        }
    }

    /// <summary>
    /// Stays false unless the list or simple value reports true.
    /// </summary>
    public bool EsTrue()
    {
        bool bRes = false;
        if (EsUnaLista())
        {
            bRes = m_pLista.EsTrue();
        }
        if (EsUnDatoSimple())
        {
            bRes = m_pDatoSimple.EsTrue();
        }
        return bRes;
    }

    /// <summary>
    /// Lists are never less than anything; simple values receive the whole other CDatoScript.
    /// </summary>
    public bool EsMenorQue(CDatoScript pDato)
    {
        bool bRes = false;
        if (EsUnDatoSimple())
        {
            bRes = m_pDatoSimple.EsMenorQue(pDato);
        }
        return bRes;
    }

    /// <summary>
    /// Lists are never equal to anything here; simple values receive the whole other CDatoScript.
    /// </summary>
    public bool EsIgualA(CDatoScript pDato)
    {
        bool bRes = false;
        if (EsUnDatoSimple())
        {
            bRes = m_pDatoSimple.EsIgualA(pDato);
        }
        return bRes;
    }

    public bool EsUnaLista() { return (m_pLista != null); }
    public bool EsUnDatoSimple() { return (m_pDatoSimple != null); }

    public TDatoSimpleScript GetDatoSimple() { return m_pDatoSimple; }
    public CDatoListaScript GetDatoLista() { return m_pLista; }
    /// <summary>
    /// Needs a prior Init: when no simple value is set the list's type is returned.
    /// </summary>
    public TTipoDatoScript GetTipo()
    {
        if (m_pDatoSimple != null)
        {
            return m_pDatoSimple.GetTipo();
        }
        else
        {
            return m_pLista.GetTipo();
        }
    }

    /// <summary>
    /// Only drops references; both this and LiberaVars leave the object invalid.
    /// </summary>
    void BorraVars()
    {
        m_pLista = null;
        m_pDatoSimple = null;
    }

    void LiberaVars()
    {
        m_pLista = null;
        m_pDatoSimple = null;
    }

    /// <summary>
    /// Stores the simple part first through GrabaCarga (presence flag, type, payload), then the
    /// list instance; loading reads them in the same order.
    /// </summary>
    int miSav(ISavRW _pRW)
    {
        TDatoSimpleScript.GrabaCarga(_pRW, ref m_pDatoSimple);
        _pRW.savSerialiseInstance(ref m_pLista);
        return 0;
    }

    public int Serialise(ISavRW _pRW)
    {
        miSav(_pRW);
        return 0;
    }

    /// <summary>
    /// Always builds a new CDatoScript and returns it through ppDatoScript, whatever the result
    /// code.
    /// </summary>
    public static int LeerDatoScriptDesdeMsb(CMsb pMsb, ref CDatoScript ppDatoScript,
                                              TTipoDatoScript Tipo,
                                              string pszScript, string pszGrupo, uint nLinea,
                                              TValSimbolBool pValSimbolBool = null)
    {
        CDatoScript pDato = new CDatoScript();
        int iRes = LeerDatoScriptDesdeMsb(pMsb, pDato, Tipo, pszScript, pszGrupo, nLinea, pValSimbolBool);
        ppDatoScript = pDato;
        return iRes;
    }

    /// <summary>
    /// Initialises pDato to Tipo, unwraps a two-entry message headed by a type name, returns 1 if
    /// Init left pDato invalid, and otherwise reads the values.
    /// </summary>
    public static int LeerDatoScriptDesdeMsb(CMsb pMsb, CDatoScript pDato,
                                             TTipoDatoScript Tipo,
                                             string pszScript, string pszGrupo, uint nLinea,
                                             TValSimbolBool pValSimbolBool = null)
    {
        pDato.Init(Tipo);
        int iRes = 0;

        // Tal vez nos han pasado un mensajillo de dos, con el nombre de la lista
        // delante
        if ((pMsb.GetNumIndexed() == 2) &&
            (GetTipoDatoScriptBySz(pMsb.GetByIndex(0).GetStr()) !=
             TTipoDatoScript.TDS_INDEFINIDO))
        {
            pMsb = pMsb.GetByIndex(1);
        }

        if (!pDato.IsOk())
        {
            iRes = 1;
        }
        if (iRes == 0)
        {
            iRes = pDato.LeerDesdeMsb(pMsb, pszScript, pszGrupo, nLinea, pValSimbolBool);
        }
        return iRes;
    }


    /// <summary>
    /// Names for each type, used both ways by the two lookups below; list types use the element's
    /// name followed by "{}", and the first matching row wins.
    /// </summary>
    static LitTipeScript[] ST_aLitTipoDatoScript =
    {
        new LitTipeScript { Tipo = TTipoDatoScript.TDS_ETIQUETA, pszLit = "TDS_ETIQUETA"},
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_CADENA, pszLit = "TDS_CADENA"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_NUMERO, pszLit = "TDS_NUMERO"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_ANGULO, pszLit = "TDS_ANGULO"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_POSXYZESC, pszLit = "TDS_POSXYZESC"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_POSPREDEF, pszLit = "TDS_POSPREDEF"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_BICHO, pszLit = "TDS_BICHO"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_MIEMBRO, pszLit = "TDS_MIEMBRO"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_ESTADOLOGICO, pszLit = "TDS_ESTADOLOGICO"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_BOOL, pszLit = "TDS_BOOL"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_FLAGSREACT, pszLit = "TDS_FLAGSREACT"} ,

        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_POSPREDEF, pszLit = "TDS_POSPREDEF{}"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_BICHOS, pszLit = "TDS_BICHO{}"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_MIEMBROS, pszLit = "TDS_MIEMBRO{}"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_BOOL, pszLit = "TDS_BOOL{}"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_NUMEROS, pszLit = "TDS_NUMERO{}"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_CADENAS, pszLit = "TDS_CADENA{}"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_POSXYZESC, pszLit = "TDS_POSXYZESC{}"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_ESTADOSLOGICOS, pszLit = "TDS_ESTADOLOGICO{}"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_FLAGSREACT, pszLit = "TDS_FLAGSREACT{}"} ,

        new LitTipeScript { Tipo=TTipoDatoScript.TDS_LISTA_MULTITIPOS, pszLit = "TDS_MULTITIPO{}"} ,
        new LitTipeScript { Tipo=TTipoDatoScript.TDS_INDEFINIDO, pszLit = "TDS_INDEFINIDO"} ,

    };
    /// <summary>
    /// One row of the names table: a type and its script name.
    /// </summary>
    class LitTipeScript
    {
        public TTipoDatoScript Tipo;
        public string pszLit;
    };

    /// <summary>
    /// Scans the rows until a name matches under Base.EqualStringNoCase; no match gives
    /// TDS_INDEFINIDO. Matching the TDS_INDEFINIDO row keeps the scan going, but the result is
    /// still TDS_INDEFINIDO.
    /// </summary>
    public static TTipoDatoScript GetTipoDatoScriptBySz(string pszLit)
    {
        TTipoDatoScript Tipo = TTipoDatoScript.TDS_INDEFINIDO;
        for (uint u = 0; (u < (uint)ST_aLitTipoDatoScript.Length) &&
                         (Tipo == TTipoDatoScript.TDS_INDEFINIDO); u++)
        {
            if (Base.EqualStringNoCase(pszLit, ST_aLitTipoDatoScript[u].pszLit))
            {
                Tipo = ST_aLitTipoDatoScript[u].Tipo;
            }
        }
        return Tipo;
    }

    /// <summary>
    /// Reverse lookup, e.g. TDS_LISTA_BICHOS gives "TDS_BICHO{}"; a type with no row gives
    /// "DESCONOCIDO".
    /// </summary>
    public static string GetLitTipoDatoScript(TTipoDatoScript Tipo)
    {
        string psz = "DESCONOCIDO";
        // Busco secuencialmente de los datos sin rigures...
        bool bEncontrado = false;
        for (uint u = 0; (u < (uint)ST_aLitTipoDatoScript.Length) && (!bEncontrado); u++)
        {
            if (Tipo == ST_aLitTipoDatoScript[u].Tipo)
            {
                psz = ST_aLitTipoDatoScript[u].pszLit;
                bEncontrado = true;
            }
        }
        return psz;
    }

    /// <summary>
    /// Every enum value below the first list type counts as simple.
    /// </summary>
    public static bool EsTipoSimple(TTipoDatoScript Tipo)
    {
        return ((int)Tipo < (int)TTipoDatoScript.TDS_LISTA_POSPREDEF);
    }
    /// <summary>
    /// List types are the values from TDS_LISTA_POSPREDEF up to, not including, TDS_CANT_TIPOS.
    /// </summary>
    public static bool EsTipoLista(TTipoDatoScript Tipo)
    {
        return ((Tipo >= TTipoDatoScript.TDS_LISTA_POSPREDEF) &&
            (Tipo < TTipoDatoScript.TDS_CANT_TIPOS));
    }
} // CDatoScript


// TDatoSimpleScript
public abstract class TDatoSimpleScript
{
    public const string ETIQUETA_NULA = "_ETIQUETA_NULA_";

    /// <summary>
    /// Set by CrearDato after construction; an object built with new directly keeps TDS_INDEFINIDO,
    /// and the subclasses' AsignaDatoSimpleScript compares this type before copying.
    /// </summary>
    protected TTipoDatoScript Tipo;

    public TDatoSimpleScript()
    {
        Tipo = TTipoDatoScript.TDS_INDEFINIDO;
    }
    public virtual void Reset()
    {
        // De momento no hago nada.
    }

    public abstract int LeerDesdeMsb(CMsb pMsb, string pszScript,
                                       string pszGrupo,
                                       uint nLinea, TValSimbolBool pValSimbolBool = null);

    public virtual int PostCargaBichos() { return 0; }

    /// <summary>
    /// A null pDato is ignored; when pDato holds a list its simple value is null, and that null is
    /// what the subclass receives.
    /// </summary>
    public void AsignaDatoScript(CDatoScript pDato)
    {
        if (pDato != null)
        {
            AsignaDatoSimpleScript(pDato.GetDatoSimple());
        }
    }

    public abstract void AsignaDatoSimpleScript(TDatoSimpleScript pDato);

    /// <summary>
    /// Only a simple value is forwarded; lists and null are ignored.
    /// </summary>
    public void AddDatoScript(CDatoScript pDato)
    {
        if ((pDato != null) && (pDato.EsUnDatoSimple()))
        {
            AddDatoSimpleScript(pDato.GetDatoSimple());
        }
    }
    public virtual void AddDatoSimpleScript(TDatoSimpleScript pDato)
    {
    }
    public virtual void AddNum(int iVal)
    {
    }

    public void Glog(string pszLit)
    {
        string Lit = "";
        GetLitLog(ref Lit, 2);
    }

    /// <summary>
    /// Default text for subclasses that do not override it.
    /// </summary>
    public virtual void GetLitLog(ref string pszLit, uint size)
    {
        pszLit = "***NO ESTA HECHO***";
    }

    public virtual bool EsTrue()
    {
        return false;
    }
    public virtual bool EsIgualA(CDatoScript pDato)
    {
        return false;
    }
    public virtual bool EsMenorQue(CDatoScript pDato)
    {
        return false;
    }

    public virtual void CalcularConOperador(CDatoScript pDato1, TOperadorRel Oper,
                                              CDatoScript pDato2) { }

    public TTipoDatoScript GetTipo() { return Tipo; }

    /// <summary>
    /// Builds the subclass for a simple type; list types, TDS_INDEFINIDO and any type not listed
    /// return null, which Init reports as 1. Tipo is set here because the constructors leave it
    /// TDS_INDEFINIDO.
    /// </summary>
    public static TDatoSimpleScript CrearDato(TTipoDatoScript Tipo)
    {
        TDatoSimpleScript pDato = null;
        switch (Tipo)
        {
            case TTipoDatoScript.TDS_ETIQUETA:
                pDato = new TDatoSimpleScript_Etiqueta();
                break;
            case TTipoDatoScript.TDS_CADENA:
                pDato = new TDatoSimpleScript_Cadena();
                break;
            case TTipoDatoScript.TDS_NUMERO:
                pDato = new TDatoSimpleScript_Numero();
                break;
            case TTipoDatoScript.TDS_POSXYZESC:
                pDato = new TDatoSimpleScript_PosXYZEsc();
                break;
            case TTipoDatoScript.TDS_POSPREDEF:
                pDato = new TDatoSimpleScript_PosPredef();
                break;
            case TTipoDatoScript.TDS_ANGULO:
                pDato = new TDatoSimpleScript_Angulo();
                break;
            case TTipoDatoScript.TDS_ESTADOLOGICO:
                pDato = new TDatoSimpleScript_EstadoLogico();
                break;
            case TTipoDatoScript.TDS_BOOL:
                pDato = new TDatoSimpleScript_Bool();
                break;
            case TTipoDatoScript.TDS_BICHO:
                pDato = new TDatoSimpleScript_Bicho();
                break;
            case TTipoDatoScript.TDS_MIEMBRO:
                pDato = new TDatoSimpleScript_Miembro();
                break;
            case TTipoDatoScript.TDS_FLAGSREACT:
                pDato = new TDatoSimpleScript_FlagsReact();
                break;
            default:
                break;
        }

        if (pDato != null)
        {
            pDato.Tipo = Tipo;
        }
        return pDato;
    }
    /// <summary>
    /// Layout: a presence flag, then, only when present, the type as uint and the subclass payload.
    /// On reading, the object is built from the stored type and returned through ppDato before its
    /// payload is read. Writing a null value stores only the flag.
    /// </summary>
    public static int GrabaCarga(ISavRW _pRW, ref TDatoSimpleScript ppDato)
    {
        TDatoSimpleScript pDato = ppDato;
        if (_pRW.savType(pDato != null))
        {
            TTipoDatoScript tipo = (TTipoDatoScript)_pRW.savType((pDato != null) ? (uint)pDato.GetTipo() : 0) ;
            if (_pRW.IsReading())
            {
                pDato = CrearDato(tipo);
                ppDato = pDato;
            }
            pDato.Serialise(_pRW);
        }

        return 0;
    }
    /// <summary>
    /// Builds a value for Tipo and reads it from pMsb. Returns 1 when the type has no class;
    /// ppDatoSimpleScript is set even when the read fails, and is null when creation failed.
    /// </summary>
    public static int LeerDesdeMsb(CMsb pMsb, ref TDatoSimpleScript ppDatoSimpleScript,
                                     TTipoDatoScript Tipo,
                                     string pszScript, string pszGrupo, uint nLinea,
                                     TValSimbolBool pValSimbolBool = null)
    {
        TDatoSimpleScript pDato = CrearDato(Tipo);
        int iRes = 0;
        if (pDato == null)
        {
            iRes = 1;
        }
        if (iRes == 0)
        {
            iRes = pDato.LeerDesdeMsb(pMsb, pszScript, pszGrupo, nLinea, pValSimbolBool);
        }
        ppDatoSimpleScript = pDato;
        return iRes;
    }

    /// <summary>
    /// Base part stores nothing; subclasses call it first and then store their own fields.
    /// </summary>
    public virtual int Serialise(ISavRW _pRW)
    {
        return 0;
    }
};

/// <summary>
/// Label value: a name read from the script and a line number set separately through SetNumLinea;
/// comparisons use the line number, not the name.
/// </summary>
public class TDatoSimpleScript_Etiqueta : TDatoSimpleScript
{
    /// <summary>
    /// uint.MaxValue marks a line number not yet set.
    /// </summary>
    private uint uNumLinea;

    private string szNombre = "";

    public TDatoSimpleScript_Etiqueta() { Reset(); }

    public override void Reset()
    {
        uNumLinea = uint.MaxValue;
        szNombre = "";
    }

    /// <summary>
    /// Only the name comes from the message; the line number keeps its current value. A null pMsb
    /// returns 1 and leaves the name unchanged.
    /// </summary>
    public override int LeerDesdeMsb(CMsb pMsb, string pszScript,
                                       string pszGrupo,
                                       uint nLinea, TValSimbolBool pValSimbolBool = null)
    {
        int iRes = 0;
        if (pMsb != null)
        {
            szNombre = pMsb.GetStr();
        }
        else
        {
            iRes = 1;
        }
        return iRes;
    }

    /// <summary>
    /// Copies both name and line only when the converted value is non-null and has the same type as
    /// this one.
    /// </summary>
    public override void AsignaDatoSimpleScript(TDatoSimpleScript _pDato)
    {
        TDatoSimpleScript_Etiqueta pDato = DataSimpleScript.DSConv_Etiqueta(_pDato);
        if ((pDato != null) && (GetTipo() == pDato.GetTipo()))
        {
            uNumLinea = pDato.uNumLinea;
            szNombre = pDato.szNombre;
        }
    }

    public override void GetLitLog(ref string pszLit, uint size)
    {
        pszLit = szNombre;
    }

    /// <summary>
    /// Label against label compares line numbers; against a number the line is cast to int, so an
    /// unset line (uint.MaxValue) becomes -1 and equals the number -1. Other types never match.
    /// </summary>
    public override bool EsIgualA(CDatoScript pDato)
    {
        bool bRes = false;
        switch (pDato.GetTipo())
        {
            case TTipoDatoScript.TDS_ETIQUETA:
                bRes = DataSimpleScript.DSConv_Etiqueta(pDato).GetNumLinea() == uNumLinea;
                break;
            case TTipoDatoScript.TDS_NUMERO:
                bRes = DataSimpleScript.DSConv_Numero(pDato).GetNumero() == (int)uNumLinea;
                break;
            default:
                break;
        }

        return bRes;
    }
    /// <summary>
    /// Label against label compares unsigned, so an unset line is less than none; against a number
    /// the cast makes it -1, which is less than 0.
    /// </summary>
    public override bool EsMenorQue(CDatoScript pDato)
    {
        bool bRes = false;
        switch (pDato.GetTipo())
        {
            case TTipoDatoScript.TDS_ETIQUETA:
                bRes = uNumLinea < DataSimpleScript.DSConv_Etiqueta(pDato).GetNumLinea();
                break;
            case TTipoDatoScript.TDS_NUMERO:
                bRes = (int)uNumLinea < DataSimpleScript.DSConv_Numero(pDato).GetNumero();
                break;
            default:
                break;
        }

        return bRes;
    }

    public void SetNumLinea(uint nLinea) { uNumLinea = nLinea; }
    public string GetNombre() { return szNombre; }
    public uint GetNumLinea() { return uNumLinea; }

    /// <summary>
    /// Stores the name before the line number; loading reads them in the same order.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        base.Serialise(_pRW);

        szNombre = _pRW.savStandardSerialise(szNombre);
        uNumLinea = _pRW.savType(uNumLinea);

        return 0;
    }
};

/// <summary>
/// String value read from a script message.
/// </summary>
public class TDatoSimpleScript_Cadena : TDatoSimpleScript
{
    string sLit;

    public TDatoSimpleScript_Cadena() { Reset(); }

    public override void Reset()
    {
        sLit = "";
    }

    /// <summary>
    /// Takes the message's string; a null pMsb returns 1 and keeps the old text.
    /// </summary>
    public override int LeerDesdeMsb(CMsb pMsb, string pszScript,
                                       string pszGrupo,
                                       uint nLinea, TValSimbolBool pValSimbolBool = null)
    {
        int iRes = 0;
        if (pMsb != null)
        {
            sLit = pMsb.GetStr();
        }
        else
        {
            iRes = 1;
        }
        return iRes;
    }

    /// <summary>
    /// Copies the text only when the converted value is non-null and has the same type.
    /// </summary>
    public override void AsignaDatoSimpleScript(TDatoSimpleScript _pDato)
    {
        TDatoSimpleScript_Cadena pDato = DataSimpleScript.DSConv_Cadena(_pDato);
        if ((pDato != null) && (GetTipo() == pDato.GetTipo()))
        {
            sLit = pDato.sLit;
        }
    }

    public override void GetLitLog(ref string pszLit, uint size)
    {
        pszLit = sLit;
    }

    /// <summary>
    /// Compares the other value's string with this one through Base.stricmp; equal when it returns
    /// 0.
    /// </summary>
    public override bool EsIgualA(CDatoScript pDato)
    {
        return (Base.stricmp(DataSimpleScript.DSConv_Cadena(pDato).GetCadenaString(), sLit) == 0);
    }

    public string GetCadenaString() { return sLit; }
    public void SetCadena(string pszLit) { sLit = pszLit; }

    /// <summary>
    /// Base part first, then the text; loading reads them in the same order.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        base.Serialise(_pRW);
        sLit = _pRW.savStandardSerialise(sLit);
        return 0;
    }
};
