/// <summary>
/// Shares targets within groups of DATOS_CH members. Each group records the targets its members
/// report seeing, and each frame it hands spare members a target that someone else sees. The cycle
/// the flags assume is PreRun, then the InsertaTarget calls for sightings, then PostRun.
/// InsertaTarget marks targets as updated and members as busy; PreRun drops targets not reported
/// since the last PreRun and clears the busy marks; PostRun assigns targets using both flags. All
/// state sits in static lists walked with three shared static iterators, and Serialise saves the
/// whole group tree.
/// </summary>
public static class vista_comp
{
    private class TARGET : ISavRWSerialise
    {
        /// <summary>
        /// InsertaTarget sets F_ACTUALIZADO and PreRun clears it; a target that PreRun finds
        /// without it is deleted.
        /// </summary>
        public const uint F_NULO = 0;
        public const uint F_ACTUALIZADO = 1;

        public uint uFlags;
        public CTargetVisto TV = new();
        /// <summary>
        /// Members that report seeing this target themselves.
        /// </summary>
        public CLinkedListPtr<DATOS_CH> ListaDCHViendo = new();
        /// <summary>
        /// Members that AsignameTarget sent after this target; only members absent from
        /// ListaDCHViendo are assigned.
        /// </summary>
        public CLinkedListPtr<DATOS_CH> ListaDCHAsignados = new();

        public int Serialise(ISavRW _pRW)
        {
            TV.Serialise(_pRW);

            _pRW.SavSerialiseList<DATOS_CH>(ListaDCHViendo);
            _pRW.SavSerialiseList<DATOS_CH>(ListaDCHAsignados);

            // The field order here must match when writing and reading.
            uFlags = _pRW.savType(uFlags);

            return 0;
        }
    }

    private class NODO_GRUPO : ISavRWSerialise
    {
        /// <summary>
        /// Group key; BuscaGrupo matches on it, and CreaGrupo refuses an IDG that is already taken.
        /// </summary>
        public uint IDG;
        public CLinkedListPtr<DATOS_CH> ListaDCH = new();
        public CLinkedListPtr<TARGET> ListaTargets = new();

        public int Serialise(ISavRW _pRW)
        {
            IDG = _pRW.savType(IDG);

            _pRW.SavSerialiseList<DATOS_CH>(ListaDCH);
            _pRW.SavSerialiseList<TARGET>(ListaTargets);

            return 0;
        }
    };

    /// <summary>
    /// Every method below shares these iterators, so a method walking one kind of list must not
    /// call another that walks the same kind before calling End.
    /// </summary>
    private static CLinkedListPtrIterator<TARGET> s_TARGET_Iter = new();
    private static CLinkedListPtrIterator<NODO_GRUPO> s_NODO_GRUPO_Iter = new();
    private static CLinkedListPtrIterator<DATOS_CH> s_DATOS_CH_Iter = new();

    private static bool bInitd = false;

    private static CLinkedListPtr<NODO_GRUPO> ListaGrupos = new();

    public static int Init()
    {
        if (!bInitd)
        {
            bInitd = true;
            ListaGrupos.Init();
        }
        return (0);
    }
    public static void Done()
    {
        if (bInitd)
        {
            while (ListaGrupos.Cuenta() > 0)
            {
                NODO_GRUPO pNG = null;

                // Groups are drained from the end; VaciaNodoGrupo also resets each member's flags
                // and target.
                if ((ListaGrupos.SacaUltimo(ref pNG)) && (pNG != null))
                {
                    VaciaNodoGrupo(pNG);
                    pNG = null;
                }
            }

            ListaGrupos.End();

            bInitd = false;
        }
    }

    public static bool IsOk()
    {
        return (bInitd);
    }

    public static void PreRun()
    {
        NODO_GRUPO pNG;
        TARGET pT;
        DATOS_CH pDCH;

        if (bInitd)
        {
            for (s_NODO_GRUPO_Iter.Set(ListaGrupos, true); !s_NODO_GRUPO_Iter.IsAtEnd; s_NODO_GRUPO_Iter++)
            {
                pNG = (NODO_GRUPO)s_NODO_GRUPO_Iter;
                if (pNG != null)
                {
                    for (s_TARGET_Iter.Set(pNG.ListaTargets, true); !s_TARGET_Iter.IsAtEnd;)
                    {
                        bool bLoop = true;

                        pT = (TARGET)s_TARGET_Iter;
                        if (pT != null)
                        {
                            // The target was reported since the last PreRun. The mark is cleared
                            // so the next cycle must report it again, and the stored target is
                            // refreshed.
                            if ((pT.uFlags & TARGET.F_ACTUALIZADO) > 0)
                            {
                                pT.uFlags = pT.uFlags & (~TARGET.F_ACTUALIZADO);
                                pT.TV.Actualiza();
                            }
                            else
                            {
                                // The target was not reported. Its assignees are released before
                                // it is removed, so no member keeps a target that is gone.
                                QuitaAsignados(pT);

                                s_TARGET_Iter.BorraAct();
                                pT = null;
                                // The iterator is not advanced after BorraAct.
                                bLoop = false;
                            }

                            // Members that can no longer see the target leave its viewing list;
                            // the check used depends on whether the target is a creature or a
                            // dummy.
                            if ((pT != null) && (pT.ListaDCHViendo.Cuenta() > 0))
                            {
                                for (s_DATOS_CH_Iter.Set(pT.ListaDCHViendo, true); !s_DATOS_CH_Iter.IsAtEnd;)
                                {
                                    bool bLoop2 = true;

                                    pDCH = (DATOS_CH)s_DATOS_CH_Iter;
                                    if (pDCH != null)
                                    {
                                        if ((!(pT.TV.EsBicho() ? pDCH.pCH.TestVeoBicho(pT.TV.GetBicho()) : pDCH.pCH.TestVeoDummy(pT.TV.GetDummy()))))
                                        {
                                            s_DATOS_CH_Iter.BorraAct();
                                            bLoop2 = false;
                                        }
                                    }
                                    if (bLoop2) s_DATOS_CH_Iter++;
                                }
                                s_DATOS_CH_Iter.End();
                            }
                        }
                        if (bLoop) s_TARGET_Iter++;
                    }
                    s_TARGET_Iter.End();

                    // After the targets are handled, the busy mark is cleared on every member, so
                    // PostRun skips only the members that report a sighting again before it runs.
                    BorraFlagOcupado(pNG);
                }
            }
            s_NODO_GRUPO_Iter.End();
        }
    }

    public static void PostRun()
    {
        NODO_GRUPO pNG;

        if (bInitd)
        {
            for (s_NODO_GRUPO_Iter.Set(ListaGrupos, true); !s_NODO_GRUPO_Iter.IsAtEnd; s_NODO_GRUPO_Iter++)
            {
                pNG = (NODO_GRUPO)s_NODO_GRUPO_Iter;
                if (pNG != null)
                {
                    // Assignment happens after the sightings, so a member that reported one this
                    // frame is busy and keeps watching it.
                    AsignaTargetsAlGrupo(pNG);
                }
            }
            s_NODO_GRUPO_Iter.End();
        }
    }

    public static bool CreaGrupo(uint _IDG)
    {
        bool bRes = false;

        // Returns false when the IDG is already taken.
        if (BuscaGrupo(_IDG) == null)
        {
            NODO_GRUPO pNG = new();

            if (pNG != null)
            {
                pNG.IDG = _IDG;

                bRes = ListaGrupos.InsUltimo(pNG);
            }
        }

        return (bRes);
    }

    public static bool InsertaEnGrupo(uint _IDG, DATOS_CH _pDCH)
    {
        bool bRes = false;
        NODO_GRUPO pNG;

        pNG = BuscaGrupo(_IDG);
        // Unlike InsertaTarget, this creates a missing group on demand. The member is added only
        // once, and the call returns true if it is already present.
        if (pNG == null)
            pNG = CreaGrupoNoExistente(_IDG);

        if (pNG != null)
        {
            bRes = true;

            if (!pNG.ListaDCH.EstaInsertado(_pDCH))
                bRes = pNG.ListaDCH.InsUltimo(_pDCH);
        }

        return (bRes);
    }
    public static void SacaDeGrupo(uint _IDG, DATOS_CH _pDCH)
    {
        NODO_GRUPO pNG;
        pNG = BuscaGrupo(_IDG);

        if ((pNG != null) && (pNG.ListaDCH.EstaInsertado(_pDCH)))
        {
            // A member holding an assigned target is released from it first, which deletes that
            // target when nobody sees it.
            if ((_pDCH.uFlags & DATOS_CH.F_TARGET_ASIGNADO) > 0)
                BorraTarget(_IDG, _pDCH.TV, _pDCH);

            pNG.ListaDCH.Saca(_pDCH);
        }
    }

    public static void BorraGrupo(uint _IDG)
    {
        NODO_GRUPO pNG = BuscaGrupo(_IDG);

        if (pNG != null)
        {
            // The group is taken out of the list before it is emptied; its members are reset
            // rather than deleted.
            ListaGrupos.Saca(pNG);
            VaciaNodoGrupo(pNG);

            pNG = null;
        }
    }

    public static bool ExisteGrupo(uint _IDG)
    {
        return (BuscaGrupo(_IDG) != null);
    }

    public static bool InsertaTarget(uint _IDG, CTargetVisto _pTV, DATOS_CH _pDCH)
    {
        bool bRes = false;
        NODO_GRUPO pNG;

        pNG = BuscaGrupo(_IDG);
        // Returns false when the group does not exist; unlike InsertaEnGrupo, this call does not
        // create groups.
        if (pNG != null)
        {
            bool bNuevo = false;
            TARGET pT;

            pT = BuscaTarget(pNG, _pTV);
            if (pT == null)
            {
                pT = new();
                pT.uFlags = TARGET.F_NULO;
                bNuevo = true;
            }

            if (pT != null)
            {
                bRes = true;

                // A member that reports its own sighting first gives up any assigned target, which
                // is found through the member's own TV.
                if ((_pDCH.uFlags & DATOS_CH.F_TARGET_ASIGNADO) > 0)
                    DesAsignaTarget(pNG, _pDCH);

                if (!pT.ListaDCHViendo.EstaInsertado(_pDCH))
                    pT.ListaDCHViendo.InsUltimo(_pDCH);

                // PreRun and PostRun read these two marks: the target survives the next PreRun,
                // and PostRun skips this member.
                pT.uFlags = pT.uFlags | TARGET.F_ACTUALIZADO;
                _pDCH.uFlags = (_pDCH.uFlags | DATOS_CH.F_OCUPADO);

                if (bNuevo)
                {
                    // Only a new target copies the sighting and joins the list; an existing target
                    // keeps its stored copy, which PreRun refreshes with Actualiza.
                    pT.TV.Asigna(_pTV);

                    bRes = pNG.ListaTargets.InsUltimo(pT);
                }
            }
        }

        return (bRes);
    }
    public static void BorraTarget(uint _IDG, CTargetVisto _pTV, DATOS_CH _pDCH)
    {
        NODO_GRUPO pNG = BuscaGrupo(_IDG);

        if (pNG != null)
        {
            TARGET pT = BuscaTarget(pNG, _pTV);

            if (pT != null)
            {
                // The member leaves the target both as an assignee and as a viewer.
                if (pT.ListaDCHAsignados.EstaInsertado(_pDCH))
                {
                    pT.ListaDCHAsignados.Saca(_pDCH);
                    _pDCH.uFlags = _pDCH.uFlags & (~(uint)DATOS_CH.F_TARGET_ASIGNADO);
                    _pDCH.TV.Clear();
                }

                if (pT.ListaDCHViendo.EstaInsertado(_pDCH))
                {
                    pT.ListaDCHViendo.Saca(_pDCH);

                    // Once the last viewer leaves, nobody sees the target any more. Every assignee
                    // is flagged F_TARGET_LOST and unassigned, and then the target is removed and
                    // emptied. Assignees alone do not keep a target alive.
                    if (pT.ListaDCHViendo.Cuenta() == 0)
                    {
                        if (pT.ListaDCHAsignados.Cuenta() > 0)
                        {
                            for (s_DATOS_CH_Iter.Set(pT.ListaDCHAsignados, true); !s_DATOS_CH_Iter.IsAtEnd; s_DATOS_CH_Iter++)
                            {
                                DATOS_CH pDCH = (DATOS_CH)s_DATOS_CH_Iter;
                                if (pDCH != null)
                                {
                                    pDCH.TV.Clear();
                                    pDCH.uFlags = pDCH.uFlags | DATOS_CH.F_TARGET_LOST;
                                    pDCH.uFlags = pDCH.uFlags & (~(uint)DATOS_CH.F_TARGET_ASIGNADO);
                                }
                            }
                            s_DATOS_CH_Iter.End();
                        }

                        SacaTarget(pNG, pT);

                        VaciaTarget(pT);
                        pT = null;
                    }
                }
            }
        }
    }

    public static int Serialise(ISavRW _pRW)
    {
        // bInitd comes first, then every group in list order with its members and targets.
        bInitd = _pRW.savType(bInitd);

        _pRW.SavSerialiseList<NODO_GRUPO>(ListaGrupos);

        return 0;
    }

    private static NODO_GRUPO CreaGrupoNoExistente(uint _IDG)
    {
        NODO_GRUPO pNG = new();
        if (pNG != null)
        {
            pNG.IDG = _IDG;
            // The only caller, InsertaEnGrupo, calls this after BuscaGrupo has returned null, so
            // there is no duplicate check here.
            ListaGrupos.InsUltimo(pNG);
        }
        return (pNG);
    }
    private static NODO_GRUPO BuscaGrupo(uint _IDG)
    {
        NODO_GRUPO pNRes = null;

        // Linear search that stops at the first matching IDG and returns null when nothing
        // matches.
        for (s_NODO_GRUPO_Iter.Set(ListaGrupos, true); !s_NODO_GRUPO_Iter.IsAtEnd && (pNRes == null); s_NODO_GRUPO_Iter++)
        {
            NODO_GRUPO pNG = (NODO_GRUPO)s_NODO_GRUPO_Iter;
            if ((pNG != null) && (_IDG == pNG.IDG))
                pNRes = pNG;
        }

        s_NODO_GRUPO_Iter.End();

        return (pNRes);
    }

    private static void VaciaNodoGrupo(NODO_GRUPO _pNG)
    {
        if (_pNG != null)
        {
            while (_pNG.ListaTargets.Cuenta() > 0)
            {
                TARGET pT = null;

                if ((_pNG.ListaTargets.SacaUltimo(ref pT)) && (pT != null))
                {
                    VaciaTarget(pT);
                    pT = null;
                }
            }

            while (_pNG.ListaDCH.Cuenta() > 0)
            {
                DATOS_CH pDCH = null;

                if ((_pNG.ListaDCH.SacaUltimo(ref pDCH)) && (pDCH != null))
                {
                    // Members are detached from the group and reset to F_NULO, losing any
                    // assignment or busy flags.
                    pDCH.TV.Clear();
                    pDCH.uFlags = DATOS_CH.F_NULO;
                }
            }
        }
    }
    private static void VaciaTarget(TARGET _pT)
    {
        if (_pT != null)
        {
            // Only the lists are emptied; the members stay in place with their own flags
            // untouched.
            _pT.ListaDCHAsignados.Vaciar();
            _pT.ListaDCHAsignados.End();

            _pT.ListaDCHViendo.Vaciar();
            _pT.ListaDCHViendo.End();

            _pT.TV.Clear();
        }
    }

    private static TARGET BuscaTarget(NODO_GRUPO _pNG, CTargetVisto _pTV)
    {
        TARGET pRes = null;

        if ((_pNG != null) && (_pTV != null))
        {
            for (s_TARGET_Iter.Set(_pNG.ListaTargets, true); !s_TARGET_Iter.IsAtEnd && (pRes == null); s_TARGET_Iter++)
            {
                TARGET pT = (TARGET)s_TARGET_Iter;
                // Targets are matched by what they hold: CTargetVisto's == compares the bicho or dummy.
                if ((pT != null) && (pT.TV == _pTV))
                    pRes = pT;
            }

            s_TARGET_Iter.End();
        }

        return (pRes);
    }

    private static void SacaTarget(uint _IDG, TARGET _pT)
    {
        NODO_GRUPO pNG = BuscaGrupo(_IDG);
        if ((pNG != null) && (_pT != null))
            SacaTarget(pNG, _pT);
    }
    private static void SacaTarget(NODO_GRUPO _pNG, TARGET _pT)
    {
        if ((_pNG != null) && (_pT != null) && (_pNG.ListaTargets.EstaInsertado(_pT)))
            _pNG.ListaTargets.Saca(_pT);
    }

    private static void DesAsignaTarget(NODO_GRUPO _pNG, DATOS_CH _pDCH)
    {
        TARGET pT;

        if ((_pNG != null) && (_pDCH != null))
        {
            // The target is found through the member's own TV, which holds the target it was
            // assigned.
            pT = BuscaTarget(_pNG, _pDCH.TV);
            if ((pT != null) && (pT.ListaDCHAsignados.EstaInsertado(_pDCH)))
            {
                pT.ListaDCHAsignados.Saca(_pDCH);
                _pDCH.uFlags = _pDCH.uFlags & (~(uint)DATOS_CH.F_TARGET_ASIGNADO);
                _pDCH.TV.Clear();
            }
        }
    }

    private static void QuitaAsignados(TARGET _pT)
    {
        if (_pT != null)
        {
            while (_pT.ListaDCHAsignados.Cuenta() > 0)
            {
                DATOS_CH pDCH = null;

                // Releases every assignee without setting F_TARGET_LOST, unlike BorraTarget.
                if ((_pT.ListaDCHAsignados.SacaUltimo(ref pDCH)) && (pDCH != null))
                {
                    pDCH.uFlags = pDCH.uFlags & (~(uint)DATOS_CH.F_TARGET_ASIGNADO);
                    pDCH.TV.Clear();
                }
            }
        }
    }

    private static void BorraFlagOcupado(NODO_GRUPO _pNG)
    {
        if (_pNG != null)
        {
            for (s_DATOS_CH_Iter.Set(_pNG.ListaDCH, true); !s_DATOS_CH_Iter.IsAtEnd; s_DATOS_CH_Iter++)
            {
                DATOS_CH pDCH = (DATOS_CH)s_DATOS_CH_Iter;
                if (pDCH != null)
                    pDCH.uFlags = pDCH.uFlags & (~(uint)DATOS_CH.F_OCUPADO);
            }
            s_DATOS_CH_Iter.End();
        }
    }
    private static void AsignaTargetsAlGrupo(NODO_GRUPO _pNG)
    {
        if (_pNG != null)
        {
            for (s_DATOS_CH_Iter.Set(_pNG.ListaDCH, true); !s_DATOS_CH_Iter.IsAtEnd; s_DATOS_CH_Iter++)
            {
                DATOS_CH pDCH = (DATOS_CH)s_DATOS_CH_Iter;
                if (pDCH != null)
                    AsignaTargetAlChusma(_pNG, pDCH);
            }
            s_DATOS_CH_Iter.End();
        }
    }

    private static void AsignaTargetAlChusma(NODO_GRUPO _pNG, DATOS_CH _pDCH)
    {
        if (_pDCH != null)
        {
            TARGET pTargetElegido = null;
            uint uPeorNAsignados = 9999;
            float fPeorDistAlChusma = 9999;

            // Skips members that reported a sighting this frame or already hold an assignment.
            if ((_pDCH.uFlags & (DATOS_CH.F_OCUPADO | DATOS_CH.F_TARGET_ASIGNADO)) == 0)
            {
                for (s_TARGET_Iter.Set(_pNG.ListaTargets, true); !s_TARGET_Iter.IsAtEnd; s_TARGET_Iter++)
                {
                    TARGET pT = (TARGET)s_TARGET_Iter;
                    if (pT != null)
                    {
                        float fDistanciaAlTarget = 0;

                        if (TestTargetValido(pT, _pDCH, ref fDistanciaAlTarget))
                        {
                            uint uNAsignados = pT.ListaDCHAsignados.Cuenta();
                            // Picks the valid target with the fewest assignees and breaks ties by
                            // shorter distance; when both count and distance are equal, the
                            // earlier target stays. For example, A with 1 assignee at 500 and B
                            // with 1 at 300 give B, and a later C with 0 assignees at 900 then
                            // replaces B.
                            if (uNAsignados <= uPeorNAsignados)
                            {
                                bool bCambiarTarget = true;

                                if (uNAsignados == uPeorNAsignados)
                                {
                                    bCambiarTarget = false;

                                    if (fDistanciaAlTarget < fPeorDistAlChusma)
                                        bCambiarTarget = true;
                                }

                                if (bCambiarTarget)
                                {
                                    pTargetElegido = pT;
                                    uPeorNAsignados = uNAsignados;
                                    fPeorDistAlChusma = fDistanciaAlTarget;
                                }
                            }
                        }
                    }
                }
                s_TARGET_Iter.End();

                if (pTargetElegido != null)
                    AsignameTarget(pTargetElegido, _pDCH);
            }
        }
    }
    private static bool TestTargetValido(TARGET _pT, DATOS_CH _pDCH, ref float _fDistanciaAlTarget)
    {
        bool bRes = false;

        // A target qualifies only if it was reported since PreRun, this member is not already
        // seeing it, and the member's weapon can engage it.
        if ((_pT != null) && (_pDCH != null) && ((_pT.uFlags & TARGET.F_ACTUALIZADO) > 0) && (!_pT.ListaDCHViendo.EstaInsertado(_pDCH)) && (TestArmaParaTarget(_pT, _pDCH)))
        {
            TVector3 vPosTarget = _pT.TV.EsBicho() ? _pT.TV.GetBicho().GetPos() : (_pT.TV.EsDummy() ? _pT.TV.GetDummy().GetPos() : TVector3.Zero);
            TSector pSectTarget = _pT.TV.EsBicho() ? _pT.TV.GetBicho().GetSector() : (_pT.TV.EsDummy() ? _pT.TV.GetDummy().GetSector() : null);
            int iEscTarget = _pT.TV.EsBicho() ? _pT.TV.GetBicho().m_nEscenario : (_pT.TV.EsDummy() ? _pT.TV.GetDummy().GetEscenario() : -1);

            // A TV that holds neither a creature nor a dummy gives scenario -1 and is rejected.
            if ((iEscTarget != -1) && (pSectTarget != null))
            {
                // A member that is looking out of a window and has a dummy is measured from the
                // dummy's position and scenario instead of its own.
                bool bCHMirando = _pDCH.pCH.CompruebaEstaMirandoPorVentana() && (_pDCH.pCH.GetDummy() != null);

                TVector3 vPosCH = bCHMirando ? _pDCH.pCH.GetDummy().GetPos() : _pDCH.pCH.GetPos();
                int iEscCH = bCHMirando ? _pDCH.pCH.GetDummy().GetEscenario() : _pDCH.pCH.m_nEscenario;

                if (iEscTarget == iEscCH)
                {
                    _fDistanciaAlTarget = GlobalMembers.DistVector(vPosTarget, vPosCH);

                    // The range limit is strict: with fAlcanceArma at 1000, a target at a distance
                    // of 1000 is out of range.
                    if (_fDistanciaAlTarget < _pDCH.fAlcanceArma)
                        bRes = TestPodriaDisparar(_pT, _pDCH);
                }
            }
        }

        return (bRes);
    }

    private static bool TestArmaParaTarget(TARGET _pT, DATOS_CH _pDCH)
    {
        bool bRes = true;

        // A target whose creature carries C_BIT_VOLADOR, even when held as a dummy, can be engaged
        // only with TPB_BAZOOKA; any other target passes this test.
        if ((_pT != null) && (_pT.TV.Asignado()) && (_pT.TV.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().IsSet(CBicho.C_BIT_VOLADOR)))
        {
            if (_pDCH.TPB_Arma == TipoBicho.TPB_BAZOOKA)
                bRes = true;
            else
                bRes = false;
        }

        return (bRes);
    }
    private static bool TestPodriaDisparar(TARGET _pT, DATOS_CH _pDCH)
    {
        bool bRes = false;

        if ((_pT != null) && (_pDCH != null) && (_pT.TV.Asignado()))
        {
            switch (_pDCH.TPB_Arma)
            {
                // Only these weapon types go on to the visibility test; any other type returns
                // false.
                case TipoBicho.TPB_PISTOLA:
                case TipoBicho.TPB_RIFLE:
                case TipoBicho.TPB_RIFLEFRANCO:
                case TipoBicho.TPB_BAZOOKA:
                case TipoBicho.TPB_METRALLETA:
                case TipoBicho.TPB_ARPON:
                case TipoBicho.TPB_GRANADA_GRANADERO:
                    bRes = TestVisibilidad.TestVisibilidadTarget(_pDCH.pCH, _pT.TV) ? true : false;
                    break;
                default:
                    bRes = false;
                    break;
            }
        }

        return (bRes);
    }

    private static void AsignameTarget(TARGET _pT, DATOS_CH _pDCH)
    {
        if ((_pT != null) && (_pDCH != null))
        {
            // The member copies the target's TV, which DesAsignaTarget and SacaDeGrupo later use
            // to find this target.
            _pDCH.TV.Asigna(_pT.TV);
            _pDCH.uFlags = _pDCH.uFlags | DATOS_CH.F_TARGET_ASIGNADO;
            _pT.ListaDCHAsignados.InsUltimo(_pDCH);
        }
    }
}
