/*$2
    ============================================================================
        Clase que encapsula toda la mecanica de deteccion de colisiones entre
        entidades (bichos y dummys ) del juego.
    ============================================================================
 */

using System.Collections.Generic;

/**
 * @file CDetectorColisiones.cs
 * @brief CDetectorColisiones: clase encargada de detectar colisiones entre bichos y entidades scripteables.
 */
public class CDetectorColisiones {
    /// @var m_bOk
    /// m_bOK: booleano que indica si la variable está correctamente inicializada
    private bool m_bOk;
    /// @var m_pabEscInteres
    /// m_pabEscInteres: array de booleanos que indica los escenarios pintables.
    private bool[] m_pabEscInteres;

    /// <summary>
    /// Pedestrians found in the current pass. A bicho lands here when it has a motor and its
    /// collision type is TCOL_PEATON, and it is also reinserted into its map's bicho hash. Every
    /// per-cell pedestrian search reads that hash, not this set, so the two must be filled
    /// together. The set is emptied and refilled at the start of every DetectaColisiones call.
    /// </summary>
    private CDynamicSet<CBicho> m_BichosPeatones = new CDynamicSet<CBicho>();
    /// <summary>
    /// Non-pedestrians that are tested pairwise against each other and against the paralytic set.
    /// Only bichos carrying FL_PISTA_VIRTUAL_HECHA_OBJET_PARA_TRAZA enter here. The flag is cleared
    /// on insertion, so a bicho stays in this set for one pass unless something sets the flag again
    /// before the next extraction.
    /// </summary>
    private CDynamicSet<CBicho> m_BichosNoPeatones = new CDynamicSet<CBicho>();
    /// <summary>
    /// Every collidable non-pedestrian that matches none of the other rules in
    /// ExtraeSubListasChocables. Members are tested against pedestrians, and members of
    /// m_BichosNoPeatones are tested against them. Nothing in this class tests two members of this
    /// set against each other.
    /// </summary>
    private CDynamicSet<CBicho> m_BichosNoPeatonesParaliticos = new CDynamicSet<CBicho>();
    /// <summary>
    /// Bichos whose type is TPB_PISTA. They are checked only against pedestrians whose side is
    /// TBA_ALIADO, and only in hash cells whose bTieneAliados flag is set.
    /// </summary>
    private CDynamicSet<CBicho> m_BichosNoPeatonesParaliticos_SoloColisionanConAliados = new CDynamicSet<CBicho>();
    /// <summary>
    /// Rebuilt from the world's active dummy list on every extraction. A dummy is kept only if it
    /// has a sector, a collision volume and a non-negative scenario. Each kept dummy is tested
    /// against the pedestrian set, and submarine mines are also tested against m_BichosNoPeatones.
    /// </summary>
    private CDynamicSet<CDummy> m_DummysChocables = new CDynamicSet<CDummy>(); /* Los dummies que no están activos, no se meten en esta lista. */

    /// <summary>
    /// One escape descriptor is shared by every MSG_ESTAS_EN_ZONA_DE_ATROPELLO send in both the
    /// run-over warning and the danger-zone code. Its position and sector are overwritten just
    /// before each send. Apart from m_bOk, it is the only member that Serialise writes.
    /// </summary>
    private TDescriptorPosicion m_DescPosEscape = new TDescriptorPosicion();

    /// <summary>
    /// Iterator over a whole set, shared by the pedestrian pass and the non-pedestrian pass. Each
    /// pass calls Set before its loop and End after it, so the two passes must run one after the
    /// other and never nested on this iterator.
    /// </summary>
    private CDynamicSetIterator<CBicho> m_CBicho_Set_Outer_Iter = new CDynamicSetIterator<CBicho>();
    /// <summary>
    /// Inner iterator for the pairwise non-pedestrian test. It is started from the outer iterator's
    /// current position and stepped once, so it only reaches elements after the current one.
    /// </summary>
    private CDynamicSetIterator<CBicho> m_CBicho_Set_Iter = new CDynamicSetIterator<CBicho>();

    /*
     * =============================================================================
     *  Function:   CDetectorColisiones
     *  
     *  RSAA: Incializa el estado interno de la clase a "no inicializado". Es necesario llamar a las funciones Init y End.
     *  
     *  Input:  void
     * 
     *  Output: 
     * 
     *  Return: 
     * 
     * =============================================================================
     */
    public CDetectorColisiones() {
        // Until Init runs, IsOk reports false and End does nothing, so an object that was never
        // initialised can be ended without effect.
        m_bOk = false;
    }

    /*
     * =============================================================================
     *  Function:   Init
     *
     *  RSAA:    Inicializa el objeto de la clase CDetectorColisiones
     *
     *  Input:   void
     *
     *  Output:  int: código de error. 0 no hay error
     *
     *  Return:
     * =============================================================================
     */
    public int Init() {
        // End runs first, so Init on an object that is already initialised resets it instead of
        // failing. BorraVars then clears the escape descriptor and any leftover scenario filter
        // before the sets get their capacities.
        End();
        BorraVars();

        /// Inicialización del tamaño máximo de cada conjunto
        m_BichosPeatones.Init(500);
        m_BichosNoPeatones.Init(300);
        m_BichosNoPeatonesParaliticos.Init(300);
        m_BichosNoPeatonesParaliticos_SoloColisionanConAliados.Init(300);
        m_DummysChocables.Init(25);

        // The flag is set on every path, so the check that follows never takes the error branch
        // and Init returns 0.
        m_bOk = true;

        if (!m_bOk)
            return 1;
        return 0;
    }

    /*
     * =============================================================================
     *  Function:   End
     *  Description:
     *  Returns:    uninitializes an object of the class
     * =============================================================================
     */
    public void End() {
        // LiberaVars has an empty body, so End only lowers the flag. The sets keep their storage,
        // and a later Init calls their Init again.
        if (IsOk()) {
            LiberaVars();
            m_bOk = false;
        }
    }

    /// <summary>
    /// Only Init sets this flag to true; End clears it, and Serialise sets it to whatever value it
    /// reads or writes.
    /// </summary>
    public bool IsOk() {
        return m_bOk;
    }

    /* ======================================= METODOS INVOCABLES POR INTERFACE =================================== */

    /*
     * =============================================================================
     *  Function:   DetectaColisiones
     *  Description: Detecta las colisiones de todos los bichos/dummies del juego
     *  Returns:
     * =============================================================================
     */
    public void DetectaColisiones() {
        // Every bicho's visited mark is cleared before anything else runs. The pedestrian pass
        // uses that mark to pair each two pedestrians only once, so it must start with all marks
        // clear. Extracting the subsets comes next because every later step reads them.
        Globals.g_pMundo.ResetVisitaBichos();

        /* Primero extraemos todas las colecciones “siempre-necesarias” por el motor del juego. */
        ExtraeSubListasChocables();

        /* Luego testeamos entre todos los peatones. */
        DetectaPeatonesContraPeatones();

        /* Despues los otros tipos de bichos contra los otros tipos (quedan los peatones que colisionan solo con aliados). */
        DetectaNoPeatonesContraNoPeatones();

        /* Despues, los no peatones contra peatones. */
        DetectaNoPeatonesContraPeatones();

        /* Por último, testeamos los peatones con los dummys. */
        DetectaDummyContraPeatones();

        /* También testeamos los peatones contra lineas de colisión del mundo. */
        DetectaPeatonesContraLineasDeColisionMundo();

        /* Y si hay alguna zona peligrosa, la hacemos chocar contra los bichos de alrededor. */
        DetectaColisionesZonasPeligrosas();
    }

    /// <summary>
    /// Runs the full detection restricted to the scenarios whose entry in pabEscInteres is true.
    /// Bichos, dummies, lines and danger zones all index this array by their scenario number, so
    /// the array must be long enough for every scenario in use. The filter is reset to null
    /// afterwards, so a later DetectaColisiones call tests all scenarios again.
    /// </summary>
    public void DetectaColisionesDeManeraSelectiva(bool[] pabEscInteres) {
        m_pabEscInteres = pabEscInteres;
        DetectaColisiones();
        m_pabEscInteres = null;
    }

    /*
     * =============================================================================
     *  Function:   Serialise
     *  Description: serializes an object
     *  Returns:    int: error code
     * =============================================================================
     */
    public int Serialise(ISavRW _pRW) {
        // When loading, the escape descriptor and the filter are cleared first, so the loaded
        // state does not keep anything left over from the live one.
        if (_pRW.IsReading()) {
            BorraVars();
        }

        // The flag goes through the same call whether saving or loading, so both directions keep
        // one order: the flag first, then the escape descriptor only when the flag is true.
        m_bOk = _pRW.savType(m_bOk);

        // The subsets and iterators are not saved, because ExtraeSubListasChocables rebuilds them
        // at the start of every detection.
        if (m_bOk) {
            m_DescPosEscape.Serialise(_pRW);
        }

        return (0);
    }

    /* ======================================= METODOS PRIVADOS =================================== */


    /// <summary>
    /// Borra las variables globales para esta clase.
    /// </summary>
    void BorraVars() {
        // This resets only the descriptor and the filter. The five sets are left as they are and
        // are emptied at the next extraction.
        m_DescPosEscape.DP_NULL();

        m_pabEscInteres = null;
    }

    /// <summary>
    /// Libera las variables globales para esta clase.
    /// </summary>
    void LiberaVars() {
    }


    /// <summary>
    /// The Iterator argument is never read here. Each pedestrian is instead paired through the
    /// visited mark that DetectaColisionesPeatonConConjuntoPeatones sets. A pedestrian without a
    /// collision volume or a motor is skipped and stays unvisited.
    /// </summary>
    void ColisionaPeatonConPeatonesPosterioresEnConjunto(CBicho pBicho, CDynamicSetIterator<CBicho> Iterator) {
        if (pBicho.GetVolColision() != null && pBicho.GetMotor() != null) {
            CHashBicho h_bichos = pBicho.GetSector().GetMapa().GetHashBichos();

            TVector3 pos = pBicho.GetPos();
            TVectorI2 ij = h_bichos.GetIJCelda(pos.x, pos.y);

            float fx = h_bichos.GetXCelda(ij.x) + h_bichos.GetMitadTamanioRejilla();
            float fy = h_bichos.GetYCelda(ij.y) + h_bichos.GetMitadTamanioRejilla();

            // fx and fy are the cell's coordinate plus half the grid size. A neighbour column or
            // row is added only when the position is more than half-size minus 12 away from fx or
            // fy on that side. For example, with a grid size of 100 the margin is 38 and fx is
            // 350: x 305 adds the column to the left, x 395 adds the one to the right, and x 340
            // adds neither.
            float fMitadAnchuraRejillaSobrantes = h_bichos.GetMitadTamanioRejilla() - 12;

            // At most one extra index is added per axis, and indices are clamped to the grid. The
            // search window is therefore one cell, two cells or a 2×2 block.
            int i = ij.x, i2 = ij.x, j = ij.y, j2 = ij.y;

            if (pos.x < fx - fMitadAnchuraRejillaSobrantes) {
                i--;
                if (i < 0)
                    i = 0;
            }
            else if (pos.x > fx + fMitadAnchuraRejillaSobrantes) {
                i2++;
                if (i2 >= h_bichos.GetDimX())
                    i2 = h_bichos.GetDimX() - 1;
            }

            if (pos.y < fy - fMitadAnchuraRejillaSobrantes) {
                j--;
                if (j < 0)
                    j = 0;
            }
            else if (pos.y > fy + fMitadAnchuraRejillaSobrantes) {
                j2++;
                if (j2 >= h_bichos.GetDimY())
                    j2 = h_bichos.GetDimY() - 1;
            }

            CDynamicSet<CBicho> thisConjuntoBichos;
            /* Comprobamos el bicho con todos los peatones en su celda o en las 8 más próximas posibles. */
            for (int I = i; I <= i2; I++) {
                for (int J = j; J <= j2; J++) {
                    // A cell may have no set or an empty set. Such cells are skipped without
                    // touching the visited mark of the current pedestrian.
                    thisConjuntoBichos = h_bichos.GetBichosCelda(new TVectorI2(I, J));
                    if (thisConjuntoBichos != null && !thisConjuntoBichos.IsVacio()) {
                        DetectaColisionesPeatonConConjuntoPeatones(pBicho, thisConjuntoBichos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Colisiona un no-peatón con los no-peatones de la misma lista.
    /// </summary>
    /// <param name="pBicho"></param>
    void ColisionaNoPeatonConNoPeatonesPosterioresEnConjunto(CBicho pBicho, CDynamicSetIterator<CBicho> Iterator) {
        // Every caller passes a bicho from m_BichosNoPeatones. Collisions found here are reported
        // to both bichos through NotificaColision, as non-pedestrian collisions on each side.
        CVolColision pVol = pBicho.GetVolColision();

        // Copying the outer position and stepping once means each pair is tested from its earlier
        // member only. For example, with the set [A, B, C], A is tested against B and C, B against
        // C, and C against nothing.
        m_CBicho_Set_Iter.Init(Iterator);
        m_CBicho_Set_Iter++;

        /* ahora colisionamos contra los no peatones de la lista */
        while (!m_CBicho_Set_Iter.IsAtEnd) {
            CBicho pOtroBicho = (CBicho)m_CBicho_Set_Iter;
            CVolColision pVolOtroBicho = (pOtroBicho != null) ? pOtroBicho.GetVolColision() : null;
            // Bichos in different scenarios never collide, even when their volumes overlap in
            // space.
            if (pBicho.m_nEscenario == pOtroBicho.m_nEscenario &&
                pVolOtroBicho != null && CVolColision.SiIntersecanVolumenes(pVol, pBicho.m_DescPos.Posicion, pBicho.GetAngulo(), pVolOtroBicho, pOtroBicho.m_DescPos.Posicion, pOtroBicho.GetAngulo())) {
                NotificaColision(pBicho, pOtroBicho);
            }

            m_CBicho_Set_Iter++;
        }
        // The inner iterator is released before the paralytic loop. The next non-pedestrian then
        // initialises it again from the new outer position.
        m_CBicho_Set_Iter.End();

        /* colisionamos también contra los paraliticos */
        CBicho[] pabBichosParaliticos = m_BichosNoPeatonesParaliticos.m_paElementos;
        // Every paralytic is tested without any spatial hash, so the cost grows with the size of
        // both sets. Two paralytics are never compared here.
        int n = m_BichosNoPeatonesParaliticos.Cuenta();
        for (int i = 0; i < n; i++) {
            CBicho pOtroBicho = pabBichosParaliticos[i];
            CVolColision pVolOtroBicho = pOtroBicho.GetVolColision();
            if (pVolOtroBicho != null && pBicho.m_nEscenario == pOtroBicho.m_nEscenario &&
                CVolColision.SiIntersecanVolumenes(pVol, pBicho.m_DescPos.Posicion, pBicho.GetAngulo(), pVolOtroBicho, pOtroBicho.m_DescPos.Posicion, pOtroBicho.GetAngulo())) {
                NotificaColision(pBicho, pOtroBicho);
            }
        }
    }

    /// <summary>
    /// Collides one non-pedestrian with the pedestrians stored in the hash cells under its padded
    /// bounding box. CalcBoundingBox returns minimum x, maximum x, maximum y and minimum y, in that
    /// order. iMC is therefore the cell of (min x, max y) and iMM the cell of (max x, min y), which
    /// is why x runs from iMC.x up and y from iMM.y up. For example, a cylinder of radius 30 at
    /// (100, 200) gives corners (58, 242) and (142, 158).
    /// </summary>
    void ColisionaNoPeatonConPeatones(CBicho pBicho) {
        CVolColision pVol = (pBicho != null) ? pBicho.GetVolColision() : null;
        if (pBicho != null && pVol != null) {
            CHashBicho h_bichos = pBicho.GetSector().GetMapa().GetHashBichos();

            float i_menor = 0, i_mayor = 0, j_menor = 0, j_mayor = 0;
            // If the volume shape is neither cylindrical nor polygonal, the outputs keep their
            // zeros. The search then covers only the cell returned for (0, 0).
            CalcBoundingBox(pVol, pBicho, ref i_menor, ref i_mayor, ref j_menor, ref j_mayor);

            /// Encardinamos los límites del rectángulo contenedor (parte entera) sobre el hash
            TVectorI2 iMC = h_bichos.GetIJCelda(i_menor, j_menor);
            TVectorI2 iMM = h_bichos.GetIJCelda(i_mayor, j_mayor);

            /// Comprobamos el bicho no peatón con todos los peatones en su celda y en las celdas de alrededor
            for (int j = iMC.x; j <= iMM.x; j++) {
                for (int i = iMM.y; i <= iMC.y; i++) {
                    CDynamicSet<CBicho> pBichosCelda = h_bichos.GetBichosCelda(new TVectorI2(j, i));
                    if (pBichosCelda != null && !pBichosCelda.IsVacio()) {
                        DetectaColisionesNoPeatonConConjuntoPeatones(pBicho, pBichosCelda);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Two gates prevent reading cells for nothing: GetTieneAliados is checked for the whole map
    /// first, then bTieneAliados for each cell. Only cells flagged as holding allies are handed to
    /// the allied-only test.
    /// </summary>
    void ColisionaNoPeatonConPeatones_SoloAliados(CBicho pBicho) {
        if (pBicho != null) {
            CHashBicho h_bichos = pBicho.GetSector().GetMapa().GetHashBichos();

            if (h_bichos.GetTieneAliados()) /* Comprobamos que estén almenos inicializados los datos. */
            {
                CVolColision pVol = (pBicho != null) ? pBicho.GetVolColision() : null;
                if (pVol != null) {
                    float i_menor = 0, i_mayor = 0, j_menor = 0, j_mayor = 0;
                    CalcBoundingBox(pVol, pBicho, ref i_menor, ref i_mayor, ref j_menor, ref j_mayor);

                    /// Encardinamos los límites del rectángulo contenedor (parte entera) sobre el hash
                    TVectorI2 iMC = h_bichos.GetIJCelda(i_menor, j_menor);
                    TVectorI2 iMM = h_bichos.GetIJCelda(i_mayor, j_mayor);

                    for (int j = iMC.x; j <= iMM.x; j++) {
                        for (int i = iMM.y; i <= iMC.y; i++) {
                            // GetCelda is used directly, unlike GetBichosCelda elsewhere, because
                            // the per-cell ally flag lives on the cell itself.
                            TCelda pCelda = h_bichos.GetCelda(j, i);
                            if (pCelda.bTieneAliados) {
                                CDynamicSet<CBicho> pBichosCelda = pCelda.ConjuntoBichos;
                                if (pBichosCelda != null && !pBichosCelda.IsVacio()) {
                                    DetectaColisionesNoPeatonConConjuntoPeatones_SoloAliados(pBicho, pBichosCelda);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Colisiona un dummy con los bichos de una lista que están en su mismo escenario.
    /// </summary>
    void ColisionaDummyConListaBichos(CDummy pDummy, CDynamicSet<CBicho> pLista) {
        // Pedestrians come from the list passed in, not from the hash, so every bicho in the list
        // is checked by scenario. Position, angle and scenario are taken from the dummy itself,
        // while the notifications go to the bicho that owns the dummy.
        CVolColision pVol = pDummy.GetVolColision();

        CBicho[] pabBichos = pLista.m_paElementos;
        int nBichos = pLista.Cuenta();
        int nEscenario = pDummy.GetEscenario();
        TAngulo AnguloDummy = pDummy.GetAngulo();
        TVector3 vPosDummy = pDummy.GetPos();
        CBicho pBichoDummy = pDummy.GetBicho();

        for (int i = 0; i < nBichos; i++) {
            CBicho pOtroBicho = pabBichos[i];
            if (nEscenario == pOtroBicho.m_nEscenario) {
                CVolColision pVolOtroBicho = pOtroBicho.GetVolColision();
                if (CVolColision.SiIntersecanVolumenes(pVol, vPosDummy, AnguloDummy, pVolOtroBicho, pOtroBicho.m_DescPos.Posicion, pOtroBicho.GetAngulo())) {
                    // The owner is told through a dedicated message type that the contact came
                    // from its dummy. Its motor, if any, records a pedestrian collision.
                    pBichoDummy.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA_DE_MI_DUMMY, pOtroBicho);
                    if (pBichoDummy.GetMotor() != null) {
                        pBichoDummy.GetMotor().RecibeColisionPeatones(pOtroBicho);
                    }

                    pOtroBicho.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA, pBichoDummy);
                    if (pOtroBicho.GetMotor() != null) {
                        // The other bicho's motor is told the kind of collision based on the
                        // owner's motor type. If the owner has a TMOTOR_PEATON motor, it is a
                        // pedestrian collision; in every other case, including an owner with no
                        // motor, it is a non-pedestrian collision.
                        if (pBichoDummy.GetMotor() != null && pBichoDummy.GetMotor().GetTipoMotor() == (uint)TTipoMotor.TMOTOR_PEATON) {
                            pOtroBicho.GetMotor().RecibeColisionPeatones(pBichoDummy);
                        }
                        else {
                            pOtroBicho.GetMotor().RecibeColisionNoPeatones(pBichoDummy);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Colisiona un peatón con los peatones de un conjunto que aún no han sido visitados.
    /// </summary>
    void DetectaColisionesPeatonConConjuntoPeatones(CBicho pBicho, CDynamicSet<CBicho> ConjuntoBichos) {
        // The current pedestrian is marked visited before its loop starts. That excludes it from
        // its own cell, and also from being chosen as a partner by any pedestrian processed later
        // in this pass. As a result, each pair is reported once per pass, even when the two search
        // windows overlap.
        CVolColision pVol = pBicho.GetVolColision();
        CBicho[] pabBichos = ConjuntoBichos.m_paElementos;
        int nBichos = ConjuntoBichos.Cuenta();

        pBicho.SetVisitado();
        // The vertical extent of each bicho is its base z up to base z plus its volume height.
        // Only overlapping extents count as a contact.
        float fAlturaMax = pBicho.m_DescPos.Posicion.z + pVol.GetAltura();

        for (int i = 0; i < nBichos; i++) {
            CBicho pOtroBicho = pabBichos[i];
            // The planar result is compared against 576, which is 24 squared. When Dist2VectorXY
            // gives the squared XY distance, only partners within 24 units reach the height test.
            if (!pOtroBicho.GetVisitado() && pOtroBicho.GetVolColision() != null
                && GlobalMembers.Dist2VectorXY(pBicho.m_DescPos.Posicion, pOtroBicho.m_DescPos.Posicion) <= 576.0f) {
                CVolColision pVolOtroBicho = pOtroBicho.GetVolColision();
                float fOtraAlturaMax = pOtroBicho.m_DescPos.Posicion.z + pVolOtroBicho.GetAltura();

                // Either side can exclude the other through its motor's GetNoEmpujarA. A match in
                // either direction cancels the whole contact, and neither bicho is notified.
                if (CVolColision.IntersecanEnZ(pBicho.m_DescPos.Posicion.z, fAlturaMax, pOtroBicho.m_DescPos.Posicion.z, fOtraAlturaMax)
                    && pOtroBicho.GetMotor().GetNoEmpujarA() != pBicho
                    && pBicho.GetMotor().GetNoEmpujarA() != pOtroBicho) {
                    // Both pedestrians get the same message and a pedestrian collision on their
                    // motors. Both motors are dereferenced without a null check, so every
                    // pedestrian reaching this point must have a motor.
                    pBicho.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA, pOtroBicho);
                    pBicho.GetMotor().RecibeColisionPeatones(pOtroBicho);

                    pOtroBicho.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA, pBicho);
                    pOtroBicho.GetMotor().RecibeColisionPeatones(pBicho);
                }
            }
        }
    }

    /// <summary>
    /// Colisiona un no-peatón con los peatones de un conjunto.
    /// </summary>
    void DetectaColisionesNoPeatonConConjuntoPeatones(CBicho pBicho, CDynamicSet<CBicho> ConjuntoBichos) {
        // No visited marks are used here. A pedestrian touched by two non-pedestrians in the same
        // pass is therefore notified once for each of them.
        CVolColision pVol = (pBicho != null) ? pBicho.GetVolColision() : null;
        if (pVol != null) {
            CBicho[] pabBichos = ConjuntoBichos.m_paElementos;
            int nBichos = ConjuntoBichos.Cuenta();
            for (int i = 0; i < nBichos; i++) {
                CBicho pOtroBicho = pabBichos[i];
                CVolColision pVolOtroBicho = (pOtroBicho != null) ? pOtroBicho.GetVolColision() : null;
                if (pOtroBicho != null && pVolOtroBicho != null
                    && CVolColision.SiIntersecanVolumenes(pVol, pBicho.m_DescPos.Posicion, pBicho.GetAngulo(), pVolOtroBicho, pOtroBicho.m_DescPos.Posicion, pOtroBicho.GetAngulo())) {
                    // The reports are mixed: the non-pedestrian's motor records a pedestrian
                    // collision, and the pedestrian's motor records a non-pedestrian collision.
                    // Each motor call is made only when that motor exists.
                    pBicho.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA, pOtroBicho);
                    if (pBicho.GetMotor() != null) {
                        pBicho.GetMotor().RecibeColisionPeatones(pOtroBicho);
                    }

                    pOtroBicho.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA, pBicho);
                    if (pOtroBicho.GetMotor() != null) {
                        pOtroBicho.GetMotor().RecibeColisionNoPeatones(pBicho);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Colisiona un no-peatón solo con los peatones aliados de un conjunto.
    /// </summary>
    void DetectaColisionesNoPeatonConConjuntoPeatones_SoloAliados(CBicho pBicho, CDynamicSet<CBicho> ConjuntoBichos) {
        // Same notification scheme as the plain non-pedestrian test. The only difference is that
        // pedestrians on any side other than TBA_ALIADO are skipped before the volume test.
        CVolColision pVol = (pBicho != null) ? pBicho.GetVolColision() : null;
        if (pVol != null) {
            CBicho[] pabBichos = ConjuntoBichos.m_paElementos;
            int nBichos = ConjuntoBichos.Cuenta();
            for (int i = 0; i < nBichos; i++) {
                CBicho pOtroBicho = pabBichos[i];
                if (pOtroBicho != null && pOtroBicho.GetTipoBando() == TipoBando.TBA_ALIADO) {
                    CVolColision pVolOtroBicho = (pOtroBicho != null) ? pOtroBicho.GetVolColision() : null;
                    if (pVolOtroBicho != null
                        && CVolColision.SiIntersecanVolumenes(pVol, pBicho.m_DescPos.Posicion, pBicho.GetAngulo(), pVolOtroBicho, pOtroBicho.m_DescPos.Posicion, pOtroBicho.GetAngulo())) {
                        pBicho.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA, pOtroBicho);
                        if (pBicho.GetMotor() != null) {
                            pBicho.GetMotor().RecibeColisionPeatones(pOtroBicho);
                        }

                        pOtroBicho.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA, pBicho);
                        if (pOtroBicho.GetMotor() != null) {
                            pOtroBicho.GetMotor().RecibeColisionNoPeatones(pBicho);
                        }
                    }
                }
            }
        }
    }

    // la farolas
    void ColisionaFarolas(CBicho pBicho) {
        // Only called for bichos with a motor and a vehicle collision type. GetMotor().GetVel() is
        // therefore read from a motor that exists. Every lamp in the world list is scanned; no
        // hash is used.
        CVolColision pVol = pBicho.GetVolColision();

        System.Collections.Generic.LinkedListNode<CFarola> nodoFarola = Globals.g_pMundo.GetListaFarolas().realList.First;
        while (nodoFarola != null) {
            CFarola pFarola = nodoFarola.Value;

            if (pFarola != null && !pFarola.EstaRota() && pBicho.m_nEscenario == pFarola.GetEscenario()) {
                // Only the lamp's position and its cylinder radius enter the test, and the lamp's
                // height is not used. Lamps that are broken or in another scenario are skipped
                // before the volume is read.
                CVolColisionCilindro pVolumenCilindrico = (CVolColisionCilindro)pFarola.GetVolColision();
                if (pVolumenCilindrico != null && CVolColision.SiIntersecaCilindroConVolumen(pFarola.GetPosicion(), pVolumenCilindrico.GetRadio(), pVol, pBicho.m_DescPos.Posicion, pBicho.GetAngulo())) {
                    // Every lamp hit is reported as a single run-over impact, whatever the vehicle
                    // type.
                    CImpacto.TInfoImpacto InfoImpacto = new CImpacto.TInfoImpacto();
                    InfoImpacto.TipoImpacto = CImpacto.TTipoImpacto.ATROPELLO;
                    InfoImpacto.TipoDano = CImpacto.TTipoDano.TD_UN_IMPACTO;

                    TAngulo Angulo = new TAngulo();
                    // The angle points from the vehicle to the lamp. For example, a vehicle at (0,
                    // 0) and a lamp at (10, 10) give the angle of the vector (10, 10).
                    Angulo.SetAtan2(pFarola.GetPosicion().y - pBicho.m_DescPos.Posicion.y, pFarola.GetPosicion().x - pBicho.m_DescPos.Posicion.x);

                    pFarola.NotificaImpacto(InfoImpacto, Angulo, pBicho.GetMotor().GetVel());
                }
            }
            nodoFarola = nodoFarola.Next;
        }
    }

    /// vallas
    void ColisionaVallas(CBicho pBicho) {
        // One message object and one angle object are created per call and overwritten for each
        // fence that is hit. Fences are matched by type and scenario from the world's collidable
        // list, and a fence is tested at angle zero.
        CVolColision pVol = pBicho.GetVolColision();
        TMsgImpactoAngular MsgImpato = new TMsgImpactoAngular();
        TAngulo vAux = new TAngulo();

        System.Collections.Generic.LinkedListNode<CBicho> nodoBicho = Globals.g_pMundo.GetListaBichosChocables().realList.First;
        while (nodoBicho != null) {
            CBicho pOtroBicho = nodoBicho.Value;
            if (pOtroBicho != null && pOtroBicho.GetTipoBicho() == TipoBicho.TPB_VALLA
                && pOtroBicho.m_nEscenario == pBicho.m_nEscenario
                && !((TInfoValla)pBicho.GetInfoEspecial()).bTirada
                && CVolColision.SiIntersecanVolumenes(pBicho.GetVolColision(), pBicho.m_DescPos.Posicion, pBicho.GetAngulo(),
                    pOtroBicho.GetVolColision(), pOtroBicho.m_DescPos.Posicion, TAngulo.c_ZeroAng)) {
                // The impact angle points from the moving bicho to the fence, and the impact type
                // is IMPACTO_SALVAJE.
                vAux.SetFromVector(pOtroBicho.m_DescPos.Posicion.x - pBicho.m_DescPos.Posicion.x, pOtroBicho.m_DescPos.Posicion.y - pBicho.m_DescPos.Posicion.y);
                MsgImpato.Impacto.pImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
                MsgImpato.AnguloImpacto.CopyFrom(vAux);

                pOtroBicho.RecibeMensaje((int)TMensaje.MSG_IMPACTO_ANGULAR, MsgImpato);
            }
            nodoBicho = nodoBicho.Next;
        }
    }

    /// ZonaAvisoAtropello
    void ColisionaZonaAvisoAtropello(CBicho pBicho) {
        // The visited marks are cleared for each vehicle, so every vehicle can warn each nearby
        // bicho once, even though the cells it scans can overlap another vehicle's. This also
        // wipes the pedestrian pass's marks, which is why this runs only during the non-pedestrian
        // pass that follows it.
        CMotor pMotor = pBicho.GetMotor();

        Globals.g_pMundo.ResetVisitaBichos();

        if (pMotor.TieneZonaAvisoAtropello()) {
            CZonaAvisoAtropello pZonaAviso = pMotor.GetZonaAvisoAtropello();

            CPolygon2 poly1 = null, poly2 = null;
            TSector pSector1 = null, pSector2 = null;

            if (pBicho.GetSector() != null && pBicho.GetSector().GetMapa() != null && pBicho.GetSector().GetMapa().GetHashBichos() != null) {
                CMapa pMapaActual = pBicho.GetSector().GetMapa();
                CHashBicho pHashBichos = pMapaActual.GetHashBichos();

                // The large and small starting values mark the box as empty. If no zone is
                // computed below, fMinX stays at its starting value and the cell scan is skipped.
                float fMinX = 100000000.0F, fMaxX = -10000, fMinY = 100000000.0F, fMaxY = -10000;

                float fVel = pMotor.GetVelDeseada();

                // The desired speed picks the zones. A positive speed builds the zone ahead, a
                // negative speed the zone behind, and a hot-air balloon with zero speed gets both.
                // Any other bicho at zero speed gets neither zone and is not warned about.
                if (fVel > 0 || (pBicho.GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO && fVel == 0.0f)) {
                    pZonaAviso.CalculaZonaDelanteMundo(new TVector2(pBicho.m_DescPos.Posicion.x, pBicho.m_DescPos.Posicion.y), pBicho.GetAngulo());
                    poly1 = pZonaAviso.GetZonaDelanteMundo();

                    // The sector used for the height test is looked up along the line from the
                    // vehicle to the zone's first vertex. If the lookup fails, the vehicle's own
                    // sector is used.
                    TVector3 punto = new TVector3(poly1.GetVertex(0).x, poly1.GetVertex(0).y, 0);
                    pSector1 = pMapaActual.FindSectorDirec(pBicho.m_DescPos.Posicion, punto, pBicho.GetSector());
                    if (pSector1 == null)
                        pSector1 = pBicho.GetSector();

                    // The vertex count comes from the local front zone, while the vertices
                    // themselves come from its world copy. The box grows to enclose every vertex.
                    for (uint k = 0; k < pZonaAviso.GetZonaDelante().GetNVertices(); k++) {
                        TVector2 vAux = poly1.GetVertex(k);
                        if (vAux.x < fMinX) {
                            fMinX = vAux.x;
                        }
                        if (vAux.x > fMaxX) {
                            fMaxX = vAux.x;
                        }

                        if (vAux.y < fMinY) {
                            fMinY = vAux.y;
                        }
                        if (vAux.y > fMaxY) {
                            fMaxY = vAux.y;
                        }
                    }
                }

                if (fVel < 0 || (pBicho.GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO && fVel == 0.0f)) {
                    pZonaAviso.CalculaZonaDetrasMundo(new TVector2(pBicho.m_DescPos.Posicion.x, pBicho.m_DescPos.Posicion.y), pBicho.GetAngulo());
                    poly2 = pZonaAviso.GetZonaDetrasMundo();

                    TVector3 punto = new TVector3(poly2.GetVertex(0).x, poly2.GetVertex(0).y, 0);
                    pSector2 = pMapaActual.FindSectorDirec(pBicho.m_DescPos.Posicion, punto, pBicho.GetSector());
                    if (pSector2 == null)
                        pSector2 = pBicho.GetSector();

                    // The rear zone extends the same box, so with both zones built the scan covers
                    // their union.
                    for (uint k = 0; k < pZonaAviso.GetZonaDetras().GetNVertices(); k++) {
                        TVector2 vAux = poly2.GetVertex(k);
                        if (vAux.x < fMinX) {
                            fMinX = vAux.x;
                        }
                        if (vAux.x > fMaxX) {
                            fMaxX = vAux.x;
                        }

                        if (vAux.y < fMinY) {
                            fMinY = vAux.y;
                        }
                        if (vAux.y > fMaxY) {
                            fMaxY = vAux.y;
                        }
                    }
                }

                if (fMinX < 100000000.0F) {
                    // Raw indices are clamped into the grid on each axis. For example, with 64
                    // columns, an index of -2 becomes 0 and 70 becomes 63.
                    TVectorI2 vCeldaMin = pHashBichos.GetIJCeldaUnsafe(fMinX, fMinY);
                    TVectorI2 vCeldaMax = pHashBichos.GetIJCeldaUnsafe(fMaxX, fMaxY);

                    vCeldaMin.x = (vCeldaMin.x < 0) ? 0 : (vCeldaMin.x >= pHashBichos.GetDimX()) ? pHashBichos.GetDimX() - 1 : vCeldaMin.x;
                    vCeldaMin.y = (vCeldaMin.y < 0) ? 0 : (vCeldaMin.y >= pHashBichos.GetDimY()) ? pHashBichos.GetDimY() - 1 : vCeldaMin.y;
                    vCeldaMax.x = (vCeldaMax.x < 0) ? 0 : (vCeldaMax.x >= pHashBichos.GetDimX()) ? pHashBichos.GetDimX() - 1 : vCeldaMax.x;
                    vCeldaMax.y = (vCeldaMax.y < 0) ? 0 : (vCeldaMax.y >= pHashBichos.GetDimY()) ? pHashBichos.GetDimY() - 1 : vCeldaMax.y;

                    for (int i = vCeldaMin.y; i <= vCeldaMax.y; i++) {
                        for (int j = vCeldaMin.x; j <= vCeldaMax.x; j++) {
                            TCelda pCelda = pHashBichos.GetCelda(j, i);
                            if (pCelda != null && pCelda.ConjuntoBichos.IsVacio() == false) {
                                CBicho[] pBichos = pCelda.ConjuntoBichos.m_paElementos;
                                int n = pCelda.ConjuntoBichos.Cuenta();

                                for (int k = 0; k < n; k++) {
                                    CBicho pOtroBicho = pBichos[k];
                                    // Each bicho other than the vehicle is handled once per
                                    // vehicle, because it is marked before any zone test runs.
                                    // This holds even when it passes none of the tests.
                                    if (pOtroBicho != null && pOtroBicho != pBicho && pOtroBicho.GetVisitado() == false) {
                                        pOtroBicho.SetVisitado();
                                        CVolColision pOtroVolCol = pOtroBicho.GetVolColision();

                                        // The strict speed tests keep a stopped balloon out of
                                        // both of these branches. It is handled only by the
                                        // balloon block further down.
                                        if (fVel > 0.0f && pSector1 != null && poly1 != null && poly1.IsInside(new TVector2(pOtroBicho.m_DescPos.Posicion.x, pOtroBicho.m_DescPos.Posicion.y))) {
                                            //Si está dentro de la zona, chequeamos la altura.
                                            TVector3 punto = new TVector3(poly1.GetVertex(0).x, poly1.GetVertex(0).y, 0);

                                            // The allowed band for the other bicho's base z is the
                                            // sector floor height at the polygon's first vertex,
                                            // plus 25 above and minus 25 minus its own volume
                                            // height below. For example, a floor at 100 and a
                                            // height of 180 give the band [-105, 125].
                                            float fAlturaColisionador = pOtroVolCol.GetAltura();
                                            float fAlturaEnemigo = pOtroBicho.m_DescPos.Posicion.z;
                                            /* Comprobamos que el bicho colisionador está a la misma altura que el collider */
                                            float fMaxAltura = pSector1.GetAltura(punto) + 25.0f;
                                            float fMinAltura = pSector1.GetAltura(punto) - 25.0f - fAlturaColisionador;

                                            if (fAlturaEnemigo >= fMinAltura && fAlturaEnemigo <= fMaxAltura) {
                                                // The zone fills the escape position into the shared
                                                // descriptor. The sector is then found along the
                                                // line from the vehicle to that point, and may be
                                                // null if the lookup fails.
                                                pZonaAviso.CalculaPuntoEscapeDelante(pOtroBicho, ref m_DescPosEscape.Posicion);
                                                m_DescPosEscape.pSector = pBicho.GetSector().GetMapa().FindSectorDirec(pBicho.m_DescPos.Posicion, m_DescPosEscape.Posicion, pBicho.GetSector());
                                                pOtroBicho.RecibeMensaje((int)TMensaje.MSG_ESTAS_EN_ZONA_DE_ATROPELLO, m_DescPosEscape);
                                            }
                                        }

                                        if (fVel < 0.0f && pSector2 != null && poly2 != null && poly2.IsInside(new TVector2(pOtroBicho.m_DescPos.Posicion.x, pOtroBicho.m_DescPos.Posicion.y))) {
                                            //Si está dentro de la zona, chequeamos la altura.
                                            TVector3 punto = new TVector3(poly2.GetVertex(0).x, poly2.GetVertex(0).y, 0);

                                            // The rear-zone band is built the same way, but from
                                            // the floor height at the rear polygon's first vertex.
                                            float fAlturaColisionador = pOtroVolCol.GetAltura();
                                            float fAlturaEnemigo = pOtroBicho.m_DescPos.Posicion.z;
                                            /* Comprobamos que el bicho colisionador está a la misma altura que el collider */
                                            float fMaxAltura = pSector2.GetAltura(punto) + 25.0f;
                                            float fMinAltura = pSector2.GetAltura(punto) - 25.0f - fAlturaColisionador;

                                            if (fAlturaEnemigo >= fMinAltura && fAlturaEnemigo <= fMaxAltura) {
                                                pZonaAviso.CalculaPuntoEscapeDetras(pOtroBicho, ref m_DescPosEscape.Posicion);
                                                m_DescPosEscape.pSector = pBicho.GetSector().GetMapa().FindSectorDirec(pBicho.m_DescPos.Posicion, m_DescPosEscape.Posicion, pBicho.GetSector());
                                                pOtroBicho.RecibeMensaje((int)TMensaje.MSG_ESTAS_EN_ZONA_DE_ATROPELLO, m_DescPosEscape);
                                            }
                                        }

                                        // Si es un globo no se mira el sector de cada zona pues éste está a una altura fija para cada uno de ellos
                                        if (pBicho.GetTipoBicho() == TipoBicho.TPB_GLOBOAEROSTATICO && fVel == 0.0f) {
                                            // A stopped balloon uses its own z for both zones
                                            // instead of a floor height. The front band is ±75 and
                                            // the rear band is ±125, each lowered further by the
                                            // other bicho's height. For example, a balloon at z
                                            // 1000 and a bicho 50 tall give [875, 1075] ahead and
                                            // [825, 1125] behind.
                                            if (poly1 != null && poly1.IsInside(new TVector2(pOtroBicho.m_DescPos.Posicion.x, pOtroBicho.m_DescPos.Posicion.y))) {
                                                //Si está dentro de la zona, chequeamos la altura.

                                                float fAlturaColisionador = pOtroVolCol.GetAltura();
                                                float fAlturaEnemigo = pOtroBicho.m_DescPos.Posicion.z;
                                                /* Comprobamos que el bicho colisionador está a la misma altura que el collider */
                                                float fMaxAltura = pBicho.m_DescPos.Posicion.z + 75.0f;
                                                float fMinAltura = pBicho.m_DescPos.Posicion.z - 75.0f - fAlturaColisionador;

                                                if (fAlturaEnemigo >= fMinAltura && fAlturaEnemigo <= fMaxAltura) {
                                                    // A bicho inside both polygons and both bands
                                                    // receives two messages. The second one carries the
                                                    // rear escape point.
                                                    pZonaAviso.CalculaPuntoEscapeDelante(pOtroBicho, ref m_DescPosEscape.Posicion);
                                                    m_DescPosEscape.pSector = pBicho.GetSector().GetMapa().FindSectorDirec(pBicho.m_DescPos.Posicion, m_DescPosEscape.Posicion, pBicho.GetSector());
                                                    pOtroBicho.RecibeMensaje((int)TMensaje.MSG_ESTAS_EN_ZONA_DE_ATROPELLO, m_DescPosEscape);
                                                }
                                            }

                                            if (poly2 != null && poly2.IsInside(new TVector2(pOtroBicho.m_DescPos.Posicion.x, pOtroBicho.m_DescPos.Posicion.y))) {
                                                //Si está dentro de la zona, chequeamos la altura.

                                                float fAlturaColisionador = pOtroVolCol.GetAltura();
                                                float fAlturaEnemigo = pOtroBicho.m_DescPos.Posicion.z;
                                                /* Comprobamos que el bicho colisionador está a la misma altura que el collider */
                                                float fMaxAltura = pBicho.m_DescPos.Posicion.z + 125.0f;
                                                float fMinAltura = pBicho.m_DescPos.Posicion.z - 125.0f - fAlturaColisionador;

                                                if (fAlturaEnemigo >= fMinAltura && fAlturaEnemigo <= fMaxAltura) {
                                                    pZonaAviso.CalculaPuntoEscapeDetras(pOtroBicho, ref m_DescPosEscape.Posicion);
                                                    m_DescPosEscape.pSector = pBicho.GetSector().GetMapa().FindSectorDirec(pBicho.m_DescPos.Posicion, m_DescPosEscape.Posicion, pBicho.GetSector());
                                                    pOtroBicho.RecibeMensaje((int)TMensaje.MSG_ESTAS_EN_ZONA_DE_ATROPELLO, m_DescPosEscape);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// ZonasPuertas
    void ColisionaZonasPuertas(CBicho pBicho) {
        // Door zones are tested only when the bicho reports both a transfer and a use other than
        // UTR_NULO. Each zone in the same scenario that it touches is told through
        // BichoEnContacto.
        CBicho.TUsoTransfer Uso = CBicho.TUsoTransfer.UTR_NULO;
        CBicho pTransferHabil = null;

        pBicho.GetQueTransferUsare(ref pTransferHabil, ref Uso);

        if (pTransferHabil != null && Uso != CBicho.TUsoTransfer.UTR_NULO) {
            CVolColision pVol = pBicho.GetVolColision();

            System.Collections.Generic.LinkedListNode<CZonaPuerta> nodoZonaPuerta = Globals.g_pMundo.GetListaZonasPuerta().realList.First;
            while (nodoZonaPuerta != null) {

                CZonaPuerta pZonaPuerta = nodoZonaPuerta.Value;
                if (pZonaPuerta != null && pBicho.m_nEscenario == pZonaPuerta.GetEscenario()) {
                    CVolColision pOtroVol = pZonaPuerta.GetVolColision();
                    if (pOtroVol != null) {
                        bool bDerribable = false;
                        // The cast to a cylinder happens before the shape check. The shape check
                        // then limits the radius change to zones that really are cylindrical.
                        CVolColisionCilindro pCilindroZona = (CVolColisionCilindro)pOtroVol; /* Forzamos el casting */
                        float fRadioAntes = 0.0f;

                        /* Esta puerta, comprobamos que es derribable para poder activar la zona de transferencia */

                        if (pTransferHabil != null
                            && Uso == CBicho.TUsoTransfer.UTR_DERRIBAR
                            && pCilindroZona.GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO) {
                            // For a knock-down use, the zone's radius is set to 60 only for this
                            // one test, and the old value is kept so it can be restored once the
                            // test is done. Other bichos therefore see the zone at its normal
                            // size.
                            fRadioAntes = pCilindroZona.GetRadio();
                            /* Forzamos un radio de 60, para que puedan derribar la puerta */
                            pCilindroZona.SetRadio(60.0f);
                            bDerribable = true;
                        }

                        if (CVolColision.SiIntersecanVolumenes(pVol, pBicho.m_DescPos.Posicion, pBicho.GetAngulo(),
                            pOtroVol, pZonaPuerta.GetPosicion(), TAngulo.c_ZeroAng)) {
                            // There is no early exit, so a bicho can be in contact with several
                            // door zones in the same pass.
                            pZonaPuerta.BichoEnContacto(pBicho);
                        }

                        if (bDerribable)
                            pCilindroZona.SetRadio(fRadioAntes);/* Vuelta a la normalidad */
                    }
                }
                nodoZonaPuerta = nodoZonaPuerta.Next;
            }
        }
    }

    /// <summary>
    /// Envía a los bichos que están dentro de la zona peligrosa un mensaje con su punto de escape.
    /// </summary>
    /// <param name="pZona"></param>
    void ColisionaZonaPeligrosa(TZonaPeligrosa pZona) {
        // A zone without a sector, map or hash is skipped entirely. The map is taken from the
        // zone's sector, not from the bichos' sectors.
        if (pZona != null && pZona.pSector != null && pZona.pSector.GetMapa() != null && pZona.pSector.GetMapa().GetHashBichos() != null) {
            /* La colisión es un círculo */
            float fRadio = pZona.fRadio;
            CHashBicho pHashBichos = pZona.pSector.GetMapa().GetHashBichos();

            // The cell range covers the square around the circle and is clamped into the grid. The
            // exact circle test below removes the corners.
            TVectorI2 vCeldaMin = pHashBichos.GetIJCeldaUnsafe(pZona.vPos.x - fRadio, pZona.vPos.y - fRadio);
            TVectorI2 vCeldaMax = pHashBichos.GetIJCeldaUnsafe(pZona.vPos.x + fRadio, pZona.vPos.y + fRadio);

            vCeldaMin.x = (vCeldaMin.x < 0) ? 0 : (vCeldaMin.x >= pHashBichos.GetDimX()) ? pHashBichos.GetDimX() - 1 : vCeldaMin.x;
            vCeldaMin.y = (vCeldaMin.y < 0) ? 0 : (vCeldaMin.y >= pHashBichos.GetDimY()) ? pHashBichos.GetDimY() - 1 : vCeldaMin.y;
            vCeldaMax.x = (vCeldaMax.x < 0) ? 0 : (vCeldaMax.x >= pHashBichos.GetDimX()) ? pHashBichos.GetDimX() - 1 : vCeldaMax.x;
            vCeldaMax.y = (vCeldaMax.y < 0) ? 0 : (vCeldaMax.y >= pHashBichos.GetDimY()) ? pHashBichos.GetDimY() - 1 : vCeldaMax.y;

            for (int i = vCeldaMin.y; i <= vCeldaMax.y; i++) {
                for (int j = vCeldaMin.x; j <= vCeldaMax.x; j++) {
                    TCelda pCelda = pHashBichos.GetCelda(j, i);
                    if (pCelda != null && pCelda.ConjuntoBichos.IsVacio() == false) {
                        CBicho[] pBichos = pCelda.ConjuntoBichos.m_paElementos;
                        int n = pCelda.ConjuntoBichos.Cuenta();

                        for (int k = 0; k < n; k++) {
                            CBicho pOtroBicho = pBichos[k];
                            if (pOtroBicho != null) {
                                //Miramos si está dentro de la zona peligrosa
                                if (GlobalMembers.DistVectorXY(pOtroBicho.m_DescPos.Posicion, pZona.vPos) < fRadio) {
                                    CVolColision pOtroVolCol = pOtroBicho.GetVolColision();
                                    float fAlturaEnemigo = pOtroBicho.m_DescPos.Posicion.z;
                                    /* Comprobamos que el bicho colisionador está a la misma altura que el collider */
                                    float fMaxAltura = pZona.vPos.z + pZona.fAltura;
                                    // The vertical band runs from the zone's z up to z plus the
                                    // zone height. For example, a zone at z 10 with height 200
                                    // accepts base heights from 10 to 210.
                                    float fMinAltura = pZona.vPos.z;

                                    if (fAlturaEnemigo >= fMinAltura && fAlturaEnemigo <= fMaxAltura) {
                                        TSector pSectorDeducido = null;
                                        //Comprobamos cuál es el punto de escape y enviamos el mensaje.
                                        TVector3 vDir = new TVector3();
                                        TVector3 vPuntoEscape = new TVector3();
                                        // The escape point lies one unit outside the circle, along
                                        // the direction from the centre to the bicho. For example,
                                        // with the centre at (0, 0, 0), a radius of 100 and a
                                        // bicho at (30, 40, 0), the direction is (0.6, 0.8, 0) and
                                        // the point is (60.6, 80.8, 0).
                                        GlobalMembers.SubVector(ref vDir, pOtroBicho.m_DescPos.Posicion, pZona.vPos);
                                        GlobalMembers.NormalizeVector(ref vDir);
                                        GlobalMembers.AddScaledVector(ref vPuntoEscape, pZona.vPos, vDir, fRadio + 1);

                                        /* Se debe comprobar el sector puesto que puede ser de cualquier tipo, en este caso se realiza la traza con comportamiento alemán */
                                        pZona.pSector.GetMapa().TraceLineMoveConMovilidadYEsquivables(pOtroBicho.m_DescPos.Posicion, vPuntoEscape, pOtroBicho.GetSector(), TTipoMovilidad.TMOV_ALEMAN, ref pSectorDeducido, ref vPuntoEscape, null, null);

                                        /* Comprobamos el punto de escape */
                                        if (pSectorDeducido != null) {
                                            // The message is sent only when the trace produced a
                                            // sector. The traced point, which can differ from the
                                            // straight escape point, is the one stored in the
                                            // shared descriptor.
                                            m_DescPosEscape.Posicion = vPuntoEscape;
                                            m_DescPosEscape.pSector = pSectorDeducido;
                                            pOtroBicho.RecibeMensaje((int)TMensaje.MSG_ESTAS_EN_ZONA_DE_ATROPELLO, m_DescPosEscape);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /*!
    * ////////////////////////////////////////////////////////////////////////////////////////////////////////
    * //! @fn      DCPX::ExtraeSubListasChocables
    * //! @brief   Extrae de la lista de todos los bichos, la lista de bichos que pueden chocar, que es
    * //!      aquel que tiene volumen de colisión.
    * //!@returns VOID
    * ////////////////////////////////////////////////////////////////////////////////////////////////////////
    */
    void ExtraeSubListasChocables() {
        // The four bicho sets are emptied before the walk, so a bicho that stopped being
        // collidable drops out of every pass.
        m_BichosPeatones.Vacia();
        m_BichosNoPeatones.Vacia();
        m_BichosNoPeatonesParaliticos.Vacia();
        m_BichosNoPeatonesParaliticos_SoloColisionanConAliados.Vacia();

        System.Collections.Generic.LinkedListNode<CBicho> nodoBicho = Globals.g_pMundo.GetListaBichosChocables().realList.First;
        while (nodoBicho != null) {
            CBicho pBicho = nodoBicho.Value;
            // A bicho is considered only with a volume, a sector and a non-negative scenario. The
            // non-negative scenario keeps it usable as an index into the scenario filter.
            if (pBicho != null && pBicho.m_pVolColision != null && pBicho.m_DescPos.pSector != null && pBicho.m_nEscenario >= 0)
            {
                TSector pSector = pBicho.m_DescPos.pSector;
                CMotor pMotor = pBicho.m_pMotor;
                // The order of the tests decides the set. Pedestrian with a motor comes first,
                // then the trace flag, then the TPB_PISTA type; everything else is treated as
                // paralytic.
                if (pMotor != null && pBicho.m_uTipoColision == CBicho.TTipoColision.TCOL_PEATON) {
                    m_BichosPeatones.Inserta(pBicho);
                    // The pedestrian is reinserted into its map's hash, which every per-cell
                    // search reads.
                    pSector.GetMapa().GetHashBichos().InsertaBicho(pBicho); /* Reinsertado */

                    /* Además, comprobamos si algún bicho se ha metido en un volumen de colisión de mapa */
                    if (pSector.EsProximamenteIntransitable()) {
                        // A pedestrian standing in a sector that is about to become impassable is
                        // sent, through its motor, to the escape sector chosen by the world, when
                        // there is one.
                        TSector pSectorEscape = Globals.g_pMundo.GetSectorEscapeDeSectorConBichos(pSector);
                        if (pSectorEscape != null) {
                            pMotor.SalteDeSectorPuerta(pSectorEscape);
                        }
                    }
                }
                else if (pBicho.GetFlags2().IsSet(CBicho.TFlags2.FL_PISTA_VIRTUAL_HECHA_OBJET_PARA_TRAZA)) {
                    m_BichosNoPeatones.Inserta(pBicho);
                    // Clearing the flag means the bicho must be flagged again before the next
                    // extraction to stay a non-pedestrian mover.
                    pBicho.GetFlags2().Clear(CBicho.TFlags2.FL_PISTA_VIRTUAL_HECHA_OBJET_PARA_TRAZA);
                }
                else if (pBicho.GetTipoBicho() == TipoBicho.TPB_PISTA) {
                    m_BichosNoPeatonesParaliticos_SoloColisionanConAliados.Inserta(pBicho);
                }
                else {
                    m_BichosNoPeatonesParaliticos.Inserta(pBicho);
                }
            }
            nodoBicho = nodoBicho.Next;
        }

        /* Cambiamos flags de sectores que contienen bichos */
        Globals.g_pMundo.CambiaFlagsSectoresConBichos();


        // Dummies are gathered after the sector flags are updated. Their set is emptied here
        // rather than with the bicho sets.
        m_DummysChocables.Vacia();

        /* DUMMYS: Necesitamos una lista con los Dummys que están en el juego. */
        System.Collections.Generic.LinkedListNode<CDummy> nodoDummy = Globals.g_pMundo.GetListaDummysActivos().realList.First;
        while (nodoDummy != null) {
            CDummy pDummy = nodoDummy.Value;
            if (pDummy != null && pDummy.GetSector() != null && pDummy.GetVolColision() != null && pDummy.GetEscenario() >= 0)
            {
                m_DummysChocables.Inserta(pDummy);
            }
            nodoDummy = nodoDummy.Next;
        }
    }

    /// <summary>
    /// Both branches run the same steps: first the pedestrian test, then the door zones for each
    /// pedestrian. When a filter is present, pedestrians of scenarios it marks false are skipped,
    /// but they can still be partners of pedestrians that are tested.
    /// </summary>
    void DetectaPeatonesContraPeatones() {
        /*******************************************
         * 
         * DETECCIÓN DE PEATONES CONTRA PEATONES
         * 
         *******************************************/

        if (m_pabEscInteres == null) {
            // The second argument to Set is the same in both branches, so the filter changes
            // nothing about how the iteration runs.
            m_CBicho_Set_Outer_Iter.Set(m_BichosPeatones, false);
            while (!m_CBicho_Set_Outer_Iter.IsAtEnd) {
                /* Para cada peatón, calcula choques con los siguientes peatones hasta el final de la lista. */
                CBicho pBicho = (CBicho)m_CBicho_Set_Outer_Iter;

                ColisionaPeatonConPeatonesPosterioresEnConjunto(pBicho, m_CBicho_Set_Outer_Iter);

                ColisionaZonasPuertas(pBicho);

                m_CBicho_Set_Outer_Iter++;
            }

            m_CBicho_Set_Outer_Iter.End();
        }
        else {
            m_CBicho_Set_Outer_Iter.Set(m_BichosPeatones, false);
            while (!m_CBicho_Set_Outer_Iter.IsAtEnd) {
                /* Para cada peatón, calcula choques con los siguientes peatones hasta el final de la lista. */
                CBicho pBicho = (CBicho)m_CBicho_Set_Outer_Iter;
                // The pedestrian's scenario number indexes the filter directly, so it must be
                // within the array.
                if (m_pabEscInteres[pBicho.m_nEscenario]) {
                    ColisionaPeatonConPeatonesPosterioresEnConjunto(pBicho, m_CBicho_Set_Outer_Iter);

                    ColisionaZonasPuertas(pBicho);
                }

                m_CBicho_Set_Outer_Iter++;
            }

            m_CBicho_Set_Outer_Iter.End();
        }
    }

    /// <summary>
    /// Each non-pedestrian is tested against later non-pedestrians and against every paralytic.
    /// Bichos with a motor and a light or heavy vehicle collision type are also checked against
    /// street lamps and warn bichos inside their run-over zone.
    /// </summary>
    void DetectaNoPeatonesContraNoPeatones() {
        /***********************************************
         * 
         * DETECCIÓN DE NO PEATONES CONTRA NO PEATONES
         * 
         **********************************************/

        if (m_pabEscInteres == null) {
            m_CBicho_Set_Outer_Iter.Set(m_BichosNoPeatones, false);
            while (!m_CBicho_Set_Outer_Iter.IsAtEnd) {
                CBicho pBicho = (CBicho)m_CBicho_Set_Outer_Iter;
                ColisionaNoPeatonConNoPeatonesPosterioresEnConjunto(pBicho, m_CBicho_Set_Outer_Iter);

                /* Comprobamos la colision de la farola */
                if (pBicho.GetMotor() != null) {
                    // Other collision types skip the lamp and run-over checks entirely, even when
                    // they have a motor.
                    if (pBicho.GetTipoColision() == CBicho.TTipoColision.TCOL_VEHICULO
                        || pBicho.GetTipoColision() == CBicho.TTipoColision.TCOL_VEHICULO_PESADO) {
                        ColisionaFarolas(pBicho);

                        // The run-over check clears every visited mark. It is safe here only
                        // because the pedestrian pass, which depends on those marks, has already
                        // finished.
                        ColisionaZonaAvisoAtropello(pBicho);
                    }
                }

                m_CBicho_Set_Outer_Iter++;
            }

            m_CBicho_Set_Outer_Iter.End();
        }
        else {
            m_CBicho_Set_Outer_Iter.Set(m_BichosNoPeatones, false);
            while (!m_CBicho_Set_Outer_Iter.IsAtEnd) {
                CBicho pBicho = (CBicho)m_CBicho_Set_Outer_Iter;
                if (m_pabEscInteres[pBicho.m_nEscenario]) {
                    ColisionaNoPeatonConNoPeatonesPosterioresEnConjunto(pBicho, m_CBicho_Set_Outer_Iter);

                    /* Comprobamos la colision de la farola */
                    if (pBicho.GetMotor() != null) {
                        if (pBicho.GetTipoColision() == CBicho.TTipoColision.TCOL_VEHICULO
                            || pBicho.GetTipoColision() == CBicho.TTipoColision.TCOL_VEHICULO_PESADO) {
                            ColisionaFarolas(pBicho);

                            ColisionaZonaAvisoAtropello(pBicho);
                        }
                    }
                }

                m_CBicho_Set_Outer_Iter++;
            }

            m_CBicho_Set_Outer_Iter.End();
        }



    }

    /// <summary>
    /// Every non-pedestrian set is checked against the pedestrian hash. Movers and paralytics use
    /// the full test, and TPB_PISTA bichos use the allied-only test.
    /// </summary>
    void DetectaNoPeatonesContraPeatones() {
        /**********************************************
         * 
         * DETECCIÓN DE NO PEATONES CONTRA PEATONES
         * 
         *********************************************/

        if (m_pabEscInteres == null) {
            /* Ahora los no peatones contra peatones. */
            CBicho[] pabBichos = m_BichosNoPeatones.m_paElementos;
            int nBichos = m_BichosNoPeatones.Cuenta();
            for (int i = 0; i < nBichos; i++) {
                ColisionaNoPeatonConPeatones(pabBichos[i]);
            }

            // Paralytics that were never compared with each other or with movers in their own pass
            // are still compared with pedestrians here.
            pabBichos = m_BichosNoPeatonesParaliticos.m_paElementos;
            nBichos = m_BichosNoPeatonesParaliticos.Cuenta();
            for (int i = 0; i < nBichos; i++) {
                ColisionaNoPeatonConPeatones(pabBichos[i]);
            }

            pabBichos = m_BichosNoPeatonesParaliticos_SoloColisionanConAliados.m_paElementos;
            nBichos = m_BichosNoPeatonesParaliticos_SoloColisionanConAliados.Cuenta();
            for (int i = 0; i < nBichos; i++) {
                ColisionaNoPeatonConPeatones_SoloAliados(pabBichos[i]);
            }
        }
        else {
            CBicho[] pabBichos = m_BichosNoPeatones.m_paElementos;
            int nBichos = m_BichosNoPeatones.Cuenta();
            for (int i = 0; i < nBichos; i++) {
                CBicho pBicho = pabBichos[i];
                if (m_pabEscInteres[pBicho.m_nEscenario]) {
                    ColisionaNoPeatonConPeatones(pBicho);
                }                
            }

            pabBichos = m_BichosNoPeatonesParaliticos.m_paElementos;
            nBichos = m_BichosNoPeatonesParaliticos.Cuenta();
            for (int i = 0; i < nBichos; i++) {
                CBicho pBicho = pabBichos[i];
                if (m_pabEscInteres[pBicho.m_nEscenario]) {
                    ColisionaNoPeatonConPeatones(pBicho);
                }
            }

            // Same filtering as the two loops above, applied to the allied-only set.
            pabBichos = m_BichosNoPeatonesParaliticos_SoloColisionanConAliados.m_paElementos;
            nBichos = m_BichosNoPeatonesParaliticos_SoloColisionanConAliados.Cuenta();
            for (int i = 0; i < nBichos; i++) {
                CBicho pBicho = pabBichos[i];
                if (m_pabEscInteres[pBicho.m_nEscenario]) {
                    ColisionaNoPeatonConPeatones_SoloAliados(pabBichos[i]);
                }                
            }
        }


    }

    /// <summary>
    /// Aun no se usa. Podrá ocurrir en el futuro para detectar colisiones de todos los peatones contra volúmenes sin bicho, está previsto su uso en el futuro con animación de peatones.
    /// </summary>
    void DetectaVolsEspecialesContraPeatones() {
        // Each active special volume is tested against the bichos stored in the hash cells under
        // its padded bounding box. Only bichos with a motor are notified, through
        // RecibeColisionVolEspecial.
        System.Collections.Generic.LinkedListNode<TVolColEspecial> nodoVolEspecial = Globals.g_pMundo.GetListaVolColisionEspecial().realList.First;
        while (nodoVolEspecial != null) {
            TVolColEspecial p_vol_esp = nodoVolEspecial.Value;
            if (p_vol_esp.EsChocable() && p_vol_esp.pVolCol != null) {
                /* Testeamos bichos IA con ese volumen */

                /* Primero obtenemos el rectángulo contenedor que encierra el volumen para saber el # de celdas
                   a las que pertenece */
                float i_menor = 0, i_mayor = 0, j_menor = 0, j_mayor = 0;
                // The hash comes from the primary sector, or from the secondary one when the
                // primary is null.
                CHashBicho h_bichos = ((p_vol_esp.pSector != null) ? p_vol_esp.pSector : p_vol_esp.pSectorSecundario).GetMapa().GetHashBichos();
                CalcBoundingBox_VolEspecial(p_vol_esp, ref i_menor, ref i_mayor, ref j_menor, ref j_mayor);

                /// Encardinamos los límites del rectángulo contenedor(parte entera) sobre el hash. 
                TVectorI2 iMC = h_bichos.GetIJCelda(i_menor, j_menor);
                TVectorI2 iMM = h_bichos.GetIJCelda(i_mayor, j_mayor);

                /// Comprobamos el bicho con todos los peatones en su celda y en las celdas de alrededor 
                for (int j = iMC.x; j <= iMM.x; j++) {
                    // The y range runs from iMM.y to iMC.y, for the same corner ordering as in
                    // ColisionaNoPeatonConPeatones.
                    for (int i = iMM.y; i <= iMC.y; i++) {
                        CDynamicSet<CBicho> pBichosCelda = h_bichos.GetBichosCelda(new TVectorI2(j, i));

                        if (pBichosCelda != null && !pBichosCelda.IsVacio()) {
                            CBicho[] pAuxBichosCelda = pBichosCelda.m_paElementos;
                            int lBichosCelda = pBichosCelda.Cuenta();
                            for (int k = 0; k < lBichosCelda; k++) {
                                CBicho pOtroBicho = pAuxBichosCelda[k];

                                CVolColision pOtroVolColision = pOtroBicho.GetVolColision();
                                // The volume is placed using its own position and angle, not those
                                // of any bicho.
                                if (CVolColision.SiIntersecanVolumenes(p_vol_esp.pVolCol, p_vol_esp.vPos, p_vol_esp.tAng, pOtroVolColision,
                                    pOtroBicho.m_DescPos.Posicion, pOtroBicho.GetAngulo()) && pOtroBicho.GetMotor() != null) {
                                    pOtroBicho.GetMotor().RecibeColisionVolEspecial(p_vol_esp);
                                }
                            }
                        }
                    }
                }
            }
            nodoVolEspecial = nodoVolEspecial.Next;
        }
    }

    /// <summary>
    /// Comprueba todos los dummies contra los peatones existentes en esa escena.
    /// </summary>
    void DetectaDummyContraPeatones() {
        // The array and count are read once, before the branch, because both branches walk the
        // same dummies.
        CDummy[] pabDummys = m_DummysChocables.m_paElementos;
        int nDummys = m_DummysChocables.Cuenta();
        if (m_pabEscInteres == null) {
            for (int j = 0; j < nDummys; j++) {
                CDummy pDummy = pabDummys[j];

                /* Ahora, testeamos con todos los peatones */
                ColisionaDummyConListaBichos(pDummy, m_BichosPeatones);
                // Submarine mines are also tested against the mover set, so mover bichos of the
                // same scenario can set them off. Other dummies only react to pedestrians.
                if (pDummy.GetBicho().GetTipoBicho() == TipoBicho.TPB_MINA_SUBMARINA) {
                    ColisionaDummyConListaBichos(pDummy, m_BichosNoPeatones);
                }
            }
        }
        else {
            for (int j = 0; j < nDummys; j++) {
                CDummy pDummy = pabDummys[j];

                if (m_pabEscInteres[pDummy.GetEscenario()]) {
                    /* Ahora, testeamos con todos los peatones */
                    ColisionaDummyConListaBichos(pDummy, m_BichosPeatones);
                    if (pDummy.GetBicho().GetTipoBicho() == TipoBicho.TPB_MINA_SUBMARINA) {
                        ColisionaDummyConListaBichos(pDummy, m_BichosNoPeatones);
                    }
                }
            }            
        }
    }

    /// <summary>
    /// Bucle principal de detección de colisiones de líneas de colisión contra peatones.
    /// Peatones IA y controlables.
    /// </summary>
    void DetectaPeatonesContraLineasDeColisionMundo() {
        // Each active line runs its own pedestrian test. This class only chooses which lines run.
        CLineaColision[] paLineas = Globals.g_pMundo.GetLineasColision().m_paElementos;
        int nLineas = Globals.g_pMundo.GetLineasColision().Cuenta();

        if (m_pabEscInteres == null) {
            for (int j = 0; j < nLineas; j++) {
                CLineaColision pLinea = paLineas[j];
                if (pLinea != null && pLinea.GetActiva()) {
                    pLinea.TesteaLineaConPeatones();
                }
            }
        }
        else {
            for (int j = 0; j < nLineas; j++) {
                CLineaColision pLinea = paLineas[j];
                // The filter is indexed by the line's scenario, not by any bicho's scenario.
                if (pLinea != null && pLinea.GetActiva() && m_pabEscInteres[pLinea.GetEscenario()]) {
                    pLinea.TesteaLineaConPeatones();
                }
            }
        }
    }

    /// <summary>
    /// Every danger zone in the world list is handled, one after another. With a filter, zones are
    /// selected by their iEscenario.
    /// </summary>
    void DetectaColisionesZonasPeligrosas() {
        if (m_pabEscInteres == null) {
            System.Collections.Generic.LinkedListNode<TZonaPeligrosa> nodoZona = Globals.g_pMundo.GetListaZonasPeligrosas().realList.First;
            while (nodoZona != null) {
                TZonaPeligrosa p_zona = nodoZona.Value;

                ColisionaZonaPeligrosa(p_zona);
                nodoZona = nodoZona.Next;
            }
        }
        else {
            System.Collections.Generic.LinkedListNode<TZonaPeligrosa> nodoZona = Globals.g_pMundo.GetListaZonasPeligrosas().realList.First;
            while (nodoZona != null) {
                TZonaPeligrosa p_zona = nodoZona.Value;

                if (m_pabEscInteres[p_zona.iEscenario]) {
                    ColisionaZonaPeligrosa(p_zona);
                }
                nodoZona = nodoZona.Next;
            }
        }
    }

    /*
     * =============================================================================
     * * @brief   Extrae los límites de un rectángulo que encierra el volumen de colisión.
     * 
     * @param   pVol
     *          Volumen de colisión.
     * @param   pComMenorX, pFinMenorX, pComMayorY, pFinMayorY: **
     *          Parámetros de salida que corresponden a los límites del rectángulo contenedor 
     * @return  void
     */
    public void CalcBoundingBox(CVolColision pVol, CBicho pBicho, ref float pfComX, ref float pfFinX, ref float pfComY, ref float pfFinY) {
        // Output order is: minimum x, maximum x, maximum y, minimum y. Each bound is padded by 12.
        // Any shape other than cylinder or polygon leaves the outputs unchanged.
        if (pVol != null && pBicho != null) {
            switch (pVol.GetFormaVolumen()) {
                case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
                    CalcBoundingBox_Cilindrico((CVolColisionCilindro)pVol, pBicho, ref pfComX, ref pfFinX, ref pfComY, ref pfFinY);
                    break;
                case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
                    CalcBoundingBox_Poligonal((CVolColisionPoligonal)pVol, pBicho, ref pfComX, ref pfFinX, ref pfComY, ref pfFinY);
                    break;
                default:
                    break;
            }
        }
    }

    /*
     * * @brief   Extrae los límites de un rectángulo que encierra el volumen de colisión poligonal.
     * 
     * @param   pVolPoligonal
     *          Volumen Poligonal de colisión.
     * @param   pComMenorX, pFinMenorX, pComMayorY, pFinMayorY:
     *          Parámetros de salida que corresponden a los límites del rectángulo contenedor 
     * @return  void
     * =============================================================================
     */
    void CalcBoundingBox_Poligonal(CVolColisionPoligonal pVolPoligonal, CBicho pBicho, ref float pfComX, ref float pfFinX, ref float pfComY, ref float pfFinY) {
        // The polygon is placed in world space at the bicho's position and angle before its limits
        // are taken.
        CPolygonRegion2 prPolyMundo = pVolPoligonal.GetPolyMundo(pBicho.m_DescPos.Posicion, pBicho.GetAngulo());
        /// Obtenemos los límites del rectángulo
        pfComX = pfFinY = float.MaxValue;
        // pfComX and pfFinY start at the largest float value, and pfFinX and pfComY at the most
        // negative one. The first vertex therefore sets all four limits.
        pfFinX = pfComY = float.MinValue;
        // GetNEdges is used as the vertex count.
        for (uint i = 0; i < prPolyMundo.GetNEdges(); i++) {
            TVector2 v2Vec = prPolyMundo.GetVertex(i);

            if (v2Vec.x < pfComX) {
                pfComX = v2Vec.x;
            }
            if (v2Vec.x > pfFinX) {
                pfFinX = v2Vec.x;
            }

            if (v2Vec.y > pfComY) {
                pfComY = v2Vec.y;
            }
            if (v2Vec.y < pfFinY) {
                pfFinY = v2Vec.y;
            }
        }

        /// Hay que recalcular los límites añadiendo la anchura de la rejilla de contención 
        pfComX = pfComX - 12.0f;
        // Each side is pushed outward by 12, matching the border band used for pedestrian cells.
        // For example, vertices spanning x 10 to 50 and y 20 to 70 give x [-2, 62], pfComY 82 and
        // pfFinY 8.
        pfComY = pfComY + 12.0f;
        pfFinX = pfFinX + 12.0f;
        pfFinY = pfFinY - 12.0f;
    }

    /*
     * =============================================================================
     * * @brief   Extrae los límites de un rectángulo que encierra el volumen de colisión cilindrico.
     * 
     * @param   pVolCilindrico
     *          Volumen Cilindrico de colisión.
     * @param   pComMenorX, pFinMenorX, pComMayorY, pFinMayorY:
     *          Parámetros de salida que corresponden a los límites del rectángulo contenedor 
     * @return  void
     * =============================================================================
     */
    void CalcBoundingBox_Cilindrico(CVolColisionCilindro pVolCilindrico, CBicho pBicho, ref float pfComX, ref float pfFinX, ref float pfComY, ref float pfFinY) {
        // The radius is padded by 12 before the square is built. For example, a radius of 30 at
        // (100, 200) gives x [58, 142], pfComY 242 and pfFinY 158.
        float fRadio = pVolCilindrico.GetRadio() + 12.0f;
        float vx = pBicho.m_DescPos.Posicion.x, vy = pBicho.m_DescPos.Posicion.y;

        pfComX = vx - fRadio;
        pfFinX = vx + fRadio;
        pfFinY = vy - fRadio;
        pfComY = vy + fRadio;
    }

    void CalcBoundingBox_VolEspecial(TVolColEspecial _pVolEsp, ref float pfComX, ref float pfFinX, ref float pfComY, ref float pfFinY) {
        if (_pVolEsp != null && _pVolEsp.EsChocable()) {
            // The special volume is always treated as polygonal here. When the volume is null or
            // not collidable, the outputs keep their incoming values.
            CPolygonRegion2 prPolyMundo = ((CVolColisionPoligonal)_pVolEsp.pVolCol).GetPolyMundo(_pVolEsp.vPos, _pVolEsp.tAng);
            ///obtenemos los límites del rectángulo
            pfComX = pfFinY = float.MaxValue;
            pfFinX = pfComY = float.MinValue;
            for (uint i = 0; i < prPolyMundo.GetNEdges(); i++) {
                TVector2 v2Vec = prPolyMundo.GetVertex(i);

                if (v2Vec.x < pfComX) {
                    pfComX = v2Vec.x;
                }
                if (v2Vec.x > pfFinX) {
                    pfFinX = v2Vec.x;
                }

                if (v2Vec.y > pfComY) {
                    pfComY = v2Vec.y;
                }
                if (v2Vec.y < pfFinY) {
                    pfFinY = v2Vec.y;
                }
            }

            /// Hay que recalcular los límites añadiendo la anchura de la rejilla de contención. 
            pfComX = pfComX - 12.0f;
            pfComY = pfComY + 12.0f;
            pfFinX = pfFinX + 12.0f;
            pfFinY = pfFinY - 12.0f;
        }
    }

    /// <summary>
    /// Both bichos receive the same message naming the other one, and each motor that exists
    /// records a non-pedestrian collision, so the report is symmetric.
    /// </summary>
    void NotificaColision(CBicho _pBicho, CBicho _pOtroBicho) {
        /* Notificamos la colisión a los dos bichos. */
        CBicho pAux = _pOtroBicho;
        _pBicho.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA, pAux);
        if (_pBicho.GetMotor() != null) {
            _pBicho.GetMotor().RecibeColisionNoPeatones(pAux);
        }

        pAux = _pBicho;
        _pOtroBicho.RecibeMensaje((int)TMensaje.MSG_COLISION_DINAMICA, pAux);
        if (_pOtroBicho.GetMotor() != null) {
            _pOtroBicho.GetMotor().RecibeColisionNoPeatones(pAux);
        }
    }
}
