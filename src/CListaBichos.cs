/// <summary>
/// Keeps a list of tokens that refer to game characters, built either from strings in a CMsb or
/// from CBicho references, and answers group questions over them. These include how many are alive
/// or dead, whether all or any are in a zone, and whether they are held inside one another. A
/// running count of living members rises on each insertion and falls in NotificaBichoDestruido,
/// letting the _Fast queries answer without walking the list. Tokens built from strings are
/// resolved through BuscaPunterosAPartirDeTokens, which runs from PostCargaBichos and
/// AntesPrimerRun, and an InsertaTodosLosAlemanes request made before AntesPrimerRun is stored and
/// carried out there. The walks share member iterators, so one walk must not start inside another
/// on the same iterator.
/// </summary>
public class CListaBichos : ISavRWSerialise
{
    /// <summary>
    /// Records an insertion asked for before AntesPrimerRun; INS_DIFER_TODOSLOSALEMANES is the only
    /// pending request.
    /// </summary>
    private enum TInsercionDiferida
    {
        INS_DIFER_NINGUNA,
        INS_DIFER_TODOSLOSALEMANES
    }

    private bool m_bOk;

    /// <summary>
    /// Not recomputed from character state. Inserta raises it and NotificaBichoDestruido lowers it,
    /// so it agrees with GetCantBichosVivos only when every death is reported once.
    /// </summary>
    private uint m_uCantBichosVivos;

    private CLinkedListPtrIterator<TBichoToken> m_TBichoToken_Iter = new CLinkedListPtrIterator<TBichoToken>();

    /// <summary>
    /// A second iterator, so ContienenAlgunoOTodos can walk the other list while
    /// EstaContenidoEnAlguno walks this one with m_TBichoToken_Iter.
    /// </summary>
    private CLinkedListPtrIterator<TBichoToken> m_TBichoToken_Outer_Iter = new CLinkedListPtrIterator<TBichoToken>();

    private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    private bool m_bAntesPrimerRunAlcanzado;

    private TInsercionDiferida m_TipoInsercionDiferida;

    private CLinkedListPtr<TBichoToken> m_Lista = new CLinkedListPtr<TBichoToken>();

    public CListaBichos()
    {
        m_bOk = false;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public int Init()
    {
        int result = 0;
        End();
        BorraVars();
        m_bOk = true;
        return result;
    }

    /// <summary>
    /// Each indexed child's string becomes a token with no CBicho set; BuscaPunterosAPartirDeTokens
    /// handles these tokens later. Every token is counted as alive when inserted.
    /// </summary>
    public int InitMsb(CMsb pMsb)
    {
        int result = 0;
        End();
        BorraVars();
        if (result == 0)
        {
            int numIndexed = pMsb.GetNumIndexed();
            for (int i = 0; i < numIndexed; i++)
            {
                TBichoToken tBichoToken = new TBichoToken();
                string str = pMsb.GetByIndex(i).GetStr();
                tBichoToken.SetToken(str);
                Inserta(tBichoToken);
            }
        }
        m_bOk = result == 0;
        return result;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public uint GetCantBichos()
    {
        return m_Lista.Cuenta();
    }

    public void Inserta(CBicho pBicho)
    {
        TBichoToken tBichoToken = new TBichoToken();
        tBichoToken.SetBicho(pBicho);
        Inserta(tBichoToken);
    }

    /// <summary>
    /// Copies only the other list's pointers, wrapping each in a new token. The living count rises
    /// by the other list's length, whatever state those characters are in.
    /// </summary>
    public void AddLista(CListaBichos pLista)
    {
        m_TBichoToken_Iter.Set(pLista.GetListaBichos());
        while (!m_TBichoToken_Iter.IsAtEnd)
        {
            TBichoToken tBichoToken = m_TBichoToken_Iter;
            Inserta(tBichoToken.pBicho);
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
    }

    /// <summary>
    /// Lowers the living count once, for the first token pointing at _pBicho. A character not in
    /// the list leaves the count unchanged, while a second report for the same character lowers it
    /// again.
    /// </summary>
    public void NotificaBichoDestruido(CBicho _pBicho)
    {
        m_TBichoToken_Iter.Set(m_Lista);
        bool encontrado = false;
        while (!m_TBichoToken_Iter.IsAtEnd && !encontrado)
        {
            if (((TBichoToken)m_TBichoToken_Iter).pBicho == _pBicho)
            {
                m_uCantBichosVivos--;
                encontrado = true;
            }
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
    }

    /// <summary>
    /// Before AntesPrimerRun the request is only recorded. Afterwards it adds each world character
    /// of type TPB_SOLDADO or TPB_PATRULLERO whose side is 1, and does nothing when there is no
    /// world. It does not check for members already present.
    /// </summary>
    public void InsertaTodosLosAlemanes()
    {
        if (!m_bAntesPrimerRunAlcanzado)
        {
            m_TipoInsercionDiferida = TInsercionDiferida.INS_DIFER_TODOSLOSALEMANES;
            return;
        }
        if (Globals.g_pMundo == null)
        {
            return;
        }
        CLinkedListPtrPlus<CBicho> listaBichos = Globals.g_pMundo.GetListaBichos();
        m_CBicho_Plus_Iter.Init(listaBichos);
        while (!m_CBicho_Plus_Iter.IsAtEnd)
        {
            CBicho cBicho = m_CBicho_Plus_Iter;
            if ((cBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO || cBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO) && cBicho.GetTipoBando() == 1)
            {
                Inserta(cBicho);
            }
            m_CBicho_Plus_Iter++;
        }
        m_CBicho_Plus_Iter.End();
    }

    /// <summary>
    /// A token with no pointer, or a dead or dying character, is not counted. With the flag set,
    /// incapacitated or gagged characters are skipped too. Example: five tokens with one null, one
    /// dead and one incapacitated give 3 without the flag and 2 with it.
    /// </summary>
    public uint GetCantBichosVivos(bool bIncapacitadosSonMuertos = false)
    {
        uint vivos = 0u;
        m_TBichoToken_Iter.Set(m_Lista);
        while (!m_TBichoToken_Iter.IsAtEnd)
        {
            TBichoToken tBichoToken = m_TBichoToken_Iter;
            bool incapacitado = ((tBichoToken.pBicho != null) ? (tBichoToken.pBicho.EstaIncapacitado() || tBichoToken.pBicho.EstaAmordazado()) : false);
            if (tBichoToken.pBicho != null && !tBichoToken.pBicho.EstaMuertoOMuriendo() && !(bIncapacitadosSonMuertos && incapacitado))
            {
                vivos++;
            }
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
        return vivos;
    }

    public uint GetCantBichosVivos_Fast()
    {
        return m_uCantBichosVivos;
    }

    /// <summary>
    /// Every member not counted alive is counted dead, null tokens included; in the example above
    /// that gives 2 or 3.
    /// </summary>
    public uint GetCantBichosMuertos(bool bIncapacitadosSonMuertos = false)
    {
        return m_Lista.Cuenta() - GetCantBichosVivos(bIncapacitadosSonMuertos);
    }

    /// <summary>
    /// Uses the running count instead of walking the list.
    /// </summary>
    public uint GetCantBichosMuertos_Fast()
    {
        return m_Lista.Cuenta() - m_uCantBichosVivos;
    }

    /// <summary>
    /// Null and dead members are ignored. Any living member whose sector is in another scenario or
    /// outside zone iZona makes the result false, and an empty list gives true.
    /// </summary>
    public bool EstanTodosLosVivosEnLaZona(int iEsc, int iZona)
    {
        m_TBichoToken_Iter.Set(m_Lista);
        bool result = true;
        while (!m_TBichoToken_Iter.IsAtEnd && result)
        {
            TBichoToken tBichoToken = m_TBichoToken_Iter;
            if (tBichoToken.pBicho != null && !tBichoToken.pBicho.EstaMuertoOMuriendo() && (tBichoToken.pBicho.GetSector().GetIndiceEscenario() != iEsc || !tBichoToken.pBicho.GetSector().GetEstaEnZona((uint)iZona)))
            {
                result = false;
            }
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
        return result;
    }

    public bool EstanTodosLosVivosEnLaZonaInt(uint uZona)
    {
        return EstanTodosOSoloVivosEnLaZonaInt(uZona, true);
    }

    public bool EstanTodosEnLaZonaInt(uint uZona)
    {
        return EstanTodosOSoloVivosEnLaZonaInt(uZona, false);
    }

    /// <summary>
    /// With bSoloVivos false any member in the zone is enough; with it true only a living one
    /// counts. The walk stops at the first hit, and an empty list gives false.
    /// </summary>
    public bool EstaAlgunoEnLaZonaInt(uint uZona, bool bSoloVivos)
    {
        m_TBichoToken_Iter.Set(m_Lista);
        bool result = false;
        while (!m_TBichoToken_Iter.IsAtEnd && !result)
        {
            TBichoToken tBichoToken = m_TBichoToken_Iter;
            bool vivo = !tBichoToken.pBicho.EstaMuertoOMuriendo();
            if (tBichoToken.pBicho.EstaEnZonaInt(uZona) && ((bSoloVivos && vivo) || !bSoloVivos))
            {
                result = true;
            }
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
        return result;
    }

    public bool EstanTodosVivos_Fast()
    {
        return m_Lista.Cuenta() == m_uCantBichosVivos;
    }

    public bool EstaElBicho(CBicho pBicho)
    {
        m_TBichoToken_Iter.Set(m_Lista);
        bool result = false;
        while (!m_TBichoToken_Iter.IsAtEnd && !result)
        {
            if (((TBichoToken)m_TBichoToken_Iter).pBicho == pBicho)
            {
                result = true;
            }
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
        return result;
    }

    /// <summary>
    /// True only if every member is held through GetBichoContenedorEnElQueEsta by a character that
    /// belongs to pLaOtra and is neither incapacitated nor dead or dying. A member with none ends
    /// the walk with false, and an empty list gives true.
    /// </summary>
    public bool TodosEnBichosDispDeLaOtraLista(CListaBichos pLaOtra)
    {
        bool result = true;
        m_TBichoToken_Iter.Set(m_Lista);
        while (!m_TBichoToken_Iter.IsAtEnd && result)
        {
            CBicho bichoContenedorEnElQueEsta = ((TBichoToken)m_TBichoToken_Iter).pBicho.GetBichoContenedorEnElQueEsta();
            result = bichoContenedorEnElQueEsta != null && pLaOtra.EstaElBicho(bichoContenedorEnElQueEsta) && !bichoContenedorEnElQueEsta.EstaIncapacitado() && !bichoContenedorEnElQueEsta.EstaMuertoOMuriendo();
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
        return result;
    }

    /// <summary>
    /// Takes the three enclosing characters from GetBichoContenedorEnElQueEsta,
    /// GetBichoHabitaculoEnElQueEsta and GetBichoEsconditeEnElQueEsta. If all are null the list is
    /// not walked; otherwise the result is true when any member is one of them.
    /// </summary>
    public bool EstaContenidoEnAlguno(CBicho pBicho)
    {
        bool result = false;
        CBicho bichoContenedorEnElQueEsta = pBicho.GetBichoContenedorEnElQueEsta();
        CBicho bichoHabitaculoEnElQueEsta = pBicho.GetBichoHabitaculoEnElQueEsta();
        CBicho bichoEsconditeEnElQueEsta = pBicho.GetBichoEsconditeEnElQueEsta();
        if (bichoContenedorEnElQueEsta != null || bichoHabitaculoEnElQueEsta != null || bichoEsconditeEnElQueEsta != null)
        {
            m_TBichoToken_Iter.Set(m_Lista);
            while (!m_TBichoToken_Iter.IsAtEnd && !result)
            {
                CBicho miembro = ((TBichoToken)m_TBichoToken_Iter).pBicho;
                if (miembro == bichoContenedorEnElQueEsta || miembro == bichoHabitaculoEnElQueEsta || miembro == bichoEsconditeEnElQueEsta)
                {
                    result = true;
                }
                m_TBichoToken_Iter++;
            }
            m_TBichoToken_Iter.End();
        }
        return result;
    }

    /// <summary>
    /// Asks, for each member of pListaBichosAComprobar, whether some member of this list holds it.
    /// With bTodos every one must be held; without it one is enough. The walk stops at the first
    /// deciding member, and an empty list gives true with bTodos and false without.
    /// </summary>
    public bool ContienenAlgunoOTodos(CListaBichos pListaBichosAComprobar, bool bTodos)
    {
        CLinkedListPtr<TBichoToken> listaBichos = pListaBichosAComprobar.GetListaBichos();
        m_TBichoToken_Outer_Iter.Set(listaBichos);
        bool result = false;
        bool seguir = true;
        while (!m_TBichoToken_Outer_Iter.IsAtEnd && seguir)
        {
            CBicho pBicho = ((TBichoToken)m_TBichoToken_Outer_Iter).pBicho;
            bool contenido = EstaContenidoEnAlguno(pBicho);
            if (!bTodos && contenido)
            {
                result = true;
                seguir = false;
            }
            if (bTodos && !contenido)
            {
                result = false;
                seguir = false;
            }
            m_TBichoToken_Outer_Iter++;
        }
        // Reaching here with seguir still true means no member failed, so the all-case succeeds.
        if (bTodos && m_TBichoToken_Outer_Iter.IsAtEnd && seguir)
        {
            result = true;
        }
        m_TBichoToken_Outer_Iter.End();
        return result;
    }

    /// <summary>
    /// Uses the same all-or-any pattern, asking each member whether CompruebaHayAlgunBichoDeTipo
    /// finds Tipo. An empty list gives true with bTodos and false without.
    /// </summary>
    public bool ContienenAlgunBichoDeUnTipo(TipoBicho Tipo, bool bTodos)
    {
        m_TBichoToken_Iter.Set(m_Lista);
        bool result = false;
        bool seguir = true;
        bool hayDeTipo = false;
        while (!m_TBichoToken_Iter.IsAtEnd && seguir)
        {
            hayDeTipo = ((TBichoToken)m_TBichoToken_Iter).pBicho.CompruebaHayAlgunBichoDeTipo(Tipo);
            if (!bTodos && hayDeTipo)
            {
                result = true;
                seguir = false;
            }
            if (bTodos && !hayDeTipo)
            {
                result = false;
                seguir = false;
            }
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
        if (bTodos && seguir)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Checks whether members are held by pBicho through any of the three enclosure links. bTodos
    /// needs every member, otherwise one is enough, and an empty list gives true only with bTodos.
    /// </summary>
    public bool EstanContenidosEnBicho(CBicho pBicho, bool bTodos)
    {
        m_TBichoToken_Iter.Set(m_Lista);
        bool result = false;
        bool seguir = true;
        while (!m_TBichoToken_Iter.IsAtEnd && seguir)
        {
            CBicho miembro = ((TBichoToken)m_TBichoToken_Iter).pBicho;
            CBicho bichoContenedorEnElQueEsta = miembro.GetBichoContenedorEnElQueEsta();
            CBicho bichoHabitaculoEnElQueEsta = miembro.GetBichoHabitaculoEnElQueEsta();
            CBicho bichoEsconditeEnElQueEsta = miembro.GetBichoEsconditeEnElQueEsta();
            if (!bTodos && (pBicho == bichoContenedorEnElQueEsta || pBicho == bichoHabitaculoEnElQueEsta || pBicho == bichoEsconditeEnElQueEsta))
            {
                result = true;
                seguir = false;
            }
            if (bTodos && pBicho != bichoContenedorEnElQueEsta && pBicho != bichoHabitaculoEnElQueEsta && pBicho != bichoEsconditeEnElQueEsta)
            {
                result = false;
                seguir = false;
            }
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
        if (bTodos && seguir)
        {
            result = true;
        }
        return result;
    }

    public CLinkedListPtr<TBichoToken> GetListaBichos()
    {
        return m_Lista;
    }

    public void PostCargaBichos()
    {
        BuscaPunterosAPartirDeTokens();
    }

    /// <summary>
    /// Marks that the first run has been reached, carries out a stored InsertaTodosLosAlemanes
    /// request and clears it so a later call does not repeat it. It then runs BuscaPuntero over all
    /// tokens, including the ones just added.
    /// </summary>
    public void AntesPrimerRun()
    {
        m_bAntesPrimerRunAlcanzado = true;
        if (m_TipoInsercionDiferida != 0 && m_TipoInsercionDiferida == TInsercionDiferida.INS_DIFER_TODOSLOSALEMANES)
        {
            InsertaTodosLosAlemanes();
        }
        m_TipoInsercionDiferida = TInsercionDiferida.INS_DIFER_NINGUNA;
        BuscaPunterosAPartirDeTokens();
    }

    /// <summary>
    /// Save format order: ok flag, living count, list, first-run flag, then the pending request
    /// stored as a byte.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);
        m_uCantBichosVivos = _pRW.savType(m_uCantBichosVivos);
        miSav(_pRW);
        m_bAntesPrimerRunAlcanzado = _pRW.savType(m_bAntesPrimerRunAlcanzado);
        m_TipoInsercionDiferida = (TInsercionDiferida)_pRW.savType((byte)m_TipoInsercionDiferida);
        return 0;
    }

    private void BorraVars()
    {
        m_uCantBichosVivos = 0u;
        m_bAntesPrimerRunAlcanzado = false;
        m_TipoInsercionDiferida = TInsercionDiferida.INS_DIFER_NINGUNA;
    }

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
    /// Both public insertion paths end here, so each insertion raises the living count by one.
    /// </summary>
    private void Inserta(TBichoToken pBt)
    {
        m_Lista.Inserta(pBt);
        m_uCantBichosVivos++;
    }

    /// <summary>
    /// Calls BuscaPuntero on every token in list order; PostCargaBichos and AntesPrimerRun rely on
    /// this after tokens are loaded or inserted.
    /// </summary>
    private void BuscaPunterosAPartirDeTokens()
    {
        m_TBichoToken_Iter.Set(m_Lista);
        bool terminado = false;
        while (!m_TBichoToken_Iter.IsAtEnd && !terminado)
        {
            ((TBichoToken)m_TBichoToken_Iter).BuscaPuntero();
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
    }

    /// <summary>
    /// With bSoloVivos true, dead or dying members are skipped; otherwise every member must be in
    /// zone uZona. The first failure stops the walk, and an empty list gives true.
    /// </summary>
    private bool EstanTodosOSoloVivosEnLaZonaInt(uint uZona, bool bSoloVivos)
    {
        m_TBichoToken_Iter.Set(m_Lista);
        bool result = true;
        while (!m_TBichoToken_Iter.IsAtEnd && result)
        {
            TBichoToken tBichoToken = m_TBichoToken_Iter;
            bool vivo = !tBichoToken.pBicho.EstaMuertoOMuriendo();
            if (!tBichoToken.pBicho.EstaEnZonaInt(uZona) && ((bSoloVivos && vivo) || !bSoloVivos))
            {
                result = false;
            }
            m_TBichoToken_Iter++;
        }
        m_TBichoToken_Iter.End();
        return result;
    }
}
