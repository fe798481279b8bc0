/*
 * Holds two lookup tables that the constructor builds once, and answers questions about a
 * character's posture changes from them. GetIndiceEstadoFisico first reduces a
 * CBicho.TEstadoFisico physical state to a TIndicePostura index. That index then selects either a
 * row and column in the 16-by-16 transition table, which says whether the change is allowed and
 * which sequence number goes with it, or an entry in the per-posture destination table, which
 * holds heights, collision radius and offset, flags and a finishing activity number. Several
 * physical states share one index, and any state the switch does not list falls to the error
 * index, for which both getters return a fixed fallback instead of reading a table. The class
 * itself writes the tables only during construction.
 */
using UnityEngine;

/// <summary>
/// Every instance allocates and fills both tables in its own constructor; the only static member is
/// the fallback destination entry at the end of the class.
/// </summary>
public class CGestorCambioModo {

    /// <summary>
    /// Heights come in low and high pairs for each posture family. The destination table copies one
    /// of them into both fAlturaBicho and fAlturaBichoRender: for example, walking uses
    /// ALT_DE_PIE_ALTO (50) and kneeling uses ALT_ARRODILLADO_BAJO (25).
    /// </summary>
    public const float ALT_TUMBADO_BAJO			    = 10.0f;
    public const float ALT_TUMBADO_ALTO			    = 20.0f;
    public const float ALT_ARRODILLADO_BAJO		    = 25.0f;
    public const float ALT_ARRODILLADO_ALTO		    = 35.0f;
    public const float ALT_DE_PIE_BAJO			    = 40.0f;
    public const float ALT_DE_PIE_ALTO			    = 50.0f;
    public const float ALT_TUMBADO_BAJO_RENDER      = 10.0f;
    /// <summary>
    /// Collision radii assigned per posture in RellenaTablaModosDestino. Crouching and lying share
    /// 18, swimming uses 17, and every other posture uses the standard 12.
    /// </summary>
    public const float RAD_PEATON_ESTANDAR          = 12.0f;
    public const float RAD_PEATON_AGACHADO          = 18.0f;
    public const float RAD_PEATON_TUMBADO           = 18.0f;
    public const float RAD_PEATON_NADANDO           = 17.0f;
    /// <summary>
    /// Collision offsets paired with the radii above. Only the swimming, lying and crouching
    /// entries use a non-zero, negative offset; all the others use 0.
    /// </summary>
    public const float OFF_ESTANDAR                 = 0.0f;
    public const float OFF_AGACHADO                 = -6f;
    public const float OFF_TUMBADO                  = -6.0f;
    public const float OFF_NADANDO                  = -5.0f;

    //
    //	Constantes del Juego
    //
    public enum TIndicePostura
    {
        /// <summary>
        /// The values are used directly as array indices. Their order must therefore match both the
        /// literal numbers returned by GetIndiceEstadoFisico and the literal row and column numbers
        /// in RellenaTablaCambiosModo, because inserting or reordering a member shifts every table
        /// position.
        /// </summary>
        POSTURA_ANDANDO             =   0   ,
        POSTURA_NADANDO                     ,
        POSTURA_BUCEANDO                    ,
        POSTURA_ARRODILLADO                 ,
        POSTURA_TUMBADO                     ,
        POSTURA_VENTANA_ABAJO               ,
        POSTURA_VENTANA_LATERAL             ,
        POSTURA_AGACHADO                    ,
        POSTURA_ENCORVADO                   ,
        POSTURA_PARAPETADO_ABAJO            ,
        POSTURA_PARAPETADO_ALTO             ,
        POSTURA_LLEVANDO_ALGO               ,
        POSTURA_HABITACULO                  ,
        POSTURA_EN_EX_HAB                   ,
        POSTURA_VIGILANDO_VENTANA           ,
        /// <summary>
        /// Index 15 is never produced by GetIndiceEstadoFisico, so it is reached only through the
        /// GetInfoModoDestino overload that takes a TIndicePostura.
        /// </summary>
        POSTURA_BUSCANDO_VENTANA            ,
        /// <summary>
        /// Has the value 16. It sizes both arrays, giving valid indices 0 to 15, and it is also the
        /// error result of GetIndiceEstadoFisico, so it must stay directly after the last real
        /// posture.
        /// </summary>
        POSTURA_ERRONEO                     ,
        /// <summary>
        /// Counts every member including the error one, giving 17; the tables are sized by
        /// POSTURA_ERRONEO, not by this value.
        /// </summary>
        POSTURA_COUNT
    }

    //
    //	Referencia a los datos en las tablas
    //

    private TInfoTransicionModo            GetInfoTransicionModo_TransicionErronea
                                                = new TInfoTransicionModo() { bPosible = false, uSecuencia = 0xFFFFFFFF };

    /// <summary>
    /// Transition table indexed as [initial posture][final posture], with 16 rows of 16 entries.
    /// Every cell is first reset to impossible, and then the allowed cells are written one by one.
    /// </summary>
    private TInfoTransicionModo[][] m_TablaCambiosModo = Arrays.NewArray<TInfoTransicionModo>(
        (int) TIndicePostura.POSTURA_ERRONEO, (int) TIndicePostura.POSTURA_ERRONEO);
    /// <summary>
    /// Destination data per posture, indexed by TIndicePostura values 0 to 15.
    /// RellenaTablaModosDestino fills all 16 entries.
    /// </summary>
    private TInfoModoDestino[] m_TablaModosDestino
                                                = Arrays.NewArray<TInfoModoDestino>(
        (uint) (int) TIndicePostura.POSTURA_ERRONEO);

    /// <summary>
    /// Field initializers have already allocated both arrays when this body runs, so the two fill
    /// methods only write entries. The fills are independent of each other, but both must finish
    /// before any getter is used.
    /// </summary>
    public CGestorCambioModo ()
    {
        RellenaTablaCambiosModo ();
        RellenaTablaModosDestino ();
    }

    /// <summary>
    /// Returns the cell [index of FSTInicial][index of FSTFinal]. For example, FST_TUMBADO to
    /// FST_ANDANDO gives row 4 and column 0, which returns bPosible true with uSecuencia 83.
    /// </summary>
    public TInfoTransicionModo GetInfoTransicionModo (
            CBicho.TEstadoFisico FSTInicial
        ,   CBicho.TEstadoFisico FSTFinal
                                                )
    {
        uint uColumna;

        // The final state is mapped first, so an unlisted target returns the fallback without
        // reading the table.
        uColumna = GetIndiceEstadoFisico (FSTFinal);

        // Any column other than 16 is in range, because the mapping returns only 0 to 14 or 16.
        if (uColumna != (uint)TIndicePostura.POSTURA_ERRONEO)
        {
            uint uFila;

            uFila = GetIndiceEstadoFisico (FSTInicial);

            // Several physical states read the same cell. FST_PARAPETADO_LATERAL uses the same
            // column as FST_VENTANA_LATERAL (6), and the three HABITACULO states all use row or
            // column 12.
            return m_TablaCambiosModo [uFila] [uColumna];
        }

        // Fallback for an unlisted final state. It is an instance field holding bPosible false and
        // uSecuencia 0xFFFFFFFF, the same pair the reset loop puts into every unassigned cell.
        return GetInfoTransicionModo_TransicionErronea;
    }

    /// <summary>
    /// Maps the physical state with the same switch as the transition lookup and returns that
    /// posture's destination entry. For example, FST_AGACHADO maps to 7 and yields height 10,
    /// radius 18 and offset -6.
    /// </summary>
    public TInfoModoDestino GetInfoModoDestino (CBicho.TEstadoFisico FSTFinal)
    {
        uint uIndice;

        uIndice = GetIndiceEstadoFisico (FSTFinal);

        if (uIndice != (uint)TIndicePostura.POSTURA_ERRONEO)
        {
            return m_TablaModosDestino [uIndice];
        }

        // An unlisted state gets the single static default-constructed entry rather than any
        // posture's data. Every instance and both overloads share that entry.
        return s_TransicionErronea;
    }

    /// <summary>
    /// Takes the table index directly and skips the physical-state mapping. This is the only way to
    /// read entry 15 (POSTURA_BUSCANDO_VENTANA), because the mapping never returns 15.
    /// </summary>
    public TInfoModoDestino GetInfoModoDestino (TIndicePostura IndicePostura)
    {
        if (IndicePostura != TIndicePostura.POSTURA_ERRONEO)
        {
            return m_TablaModosDestino [(uint)IndicePostura];
        }

        return s_TransicionErronea;
    }

    /// <summary>
    /// Reduces a physical state to a posture index with a fixed switch. The results are literal
    /// numbers rather than enum casts, so they must be kept in step with TIndicePostura by hand;
    /// the possible results are 0 to 14, or 16.
    /// </summary>
    private uint GetIndiceEstadoFisico (CBicho.TEstadoFisico FST)
    {
        uint uIndice;

        switch (FST)
        {
            // For the listed states, indices 0 to 14 follow the TIndicePostura order one to one;
            // only the lateral parapet and the HABITACULO states break that pattern.
            case CBicho.TEstadoFisico.FST_ANDANDO:
                    uIndice = 0;
                break;
            case CBicho.TEstadoFisico.FST_NADANDO:
                    uIndice = 1;
                break;
            case CBicho.TEstadoFisico.FST_BUCEANDO:
                    uIndice = 2;
                break;

            case CBicho.TEstadoFisico.FST_ARRODILLADO:
                    uIndice = 3;
                break;
            case CBicho.TEstadoFisico.FST_TUMBADO:
                    uIndice = 4;
                break;
            case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
                    uIndice = 5;
                break;
            case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
                    uIndice = 6;
                break;
            case CBicho.TEstadoFisico.FST_AGACHADO:
                    uIndice = 7;
                break;
            case CBicho.TEstadoFisico.FST_ENCORVADO:
                    uIndice = 8;
                break;

            case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
                    uIndice = 9;
                break;

            // The lateral parapet has no posture of its own and reuses index 6. It therefore
            // shares the VENTANA_LATERAL transition row and column and its destination entry,
            // which has height 50 and bPoneDummyEnVentana true.
            case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
                    uIndice = 6;
                break;

            case CBicho.TEstadoFisico.FST_PARAPETADO_ALTO:
                    uIndice = 10;
                break;

            case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
                    uIndice = 11;
                break;

            // Entering, being in and leaving the HABITACULO all collapse to index 12. That index
            // has a destination height of 0, and its transition row marks every explicitly written
            // column as possible.
            case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
            case CBicho.TEstadoFisico.FST_ENHABITACULO:
            case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
                    uIndice = 12;
                break;

            case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
                    uIndice = 13;
                break;

            case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:
                    uIndice = 14;
                break;

            // Any state not listed here, including any new TEstadoFisico member that is not added
            // to this switch, maps to 16 (POSTURA_ERRONEO). The getters turn that index into their
            // fallback results.
            default:
                    uIndice = 16;
                break;
        }

        return uIndice;
    }

    /// <summary>
    /// Builds the transition table in two passes. A reset pass makes all 256 cells impossible, then
    /// per-row blocks write the allowed cells and their sequence numbers. Rows 13 and 15 and
    /// columns 12 and 13 are never written by the second pass, so those transitions keep the
    /// impossible reset value.
    /// </summary>
    private void RellenaTablaCambiosModo ()
    {
        uint uFila;

        // The reset pass gives every unwritten cell a defined value; without it, those cells would
        // keep whatever Arrays.NewArray left in them.
        for (uFila = 0; uFila < (uint) TIndicePostura.POSTURA_ERRONEO; uFila++)
        {
            uint uColumna;

            for (uColumna = 0; uColumna < (uint) TIndicePostura.POSTURA_ERRONEO; uColumna++)
            {
                m_TablaCambiosModo [uFila] [uColumna].bPosible = false;
                m_TablaCambiosModo [uFila] [uColumna].uSecuencia = 0xFFFFFFFF;
            }
        }

//		ANDANDO
		    m_TablaCambiosModo [ 0][ 0].bPosible = true;
		    // 0xFFFFFFFF appears with bPosible both true and false, so it only means that no
		    // sequence number is given. Whether a change is allowed is decided by bPosible alone.
		    m_TablaCambiosModo [ 0][ 0].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 0][ 1].bPosible = true;
		    m_TablaCambiosModo [ 0][ 1].uSecuencia = 0xFFFFFFFF;
		    // Walking row: every written target is possible except diving (column 2). Targets 3 to
		    // 10 and 15 carry sequence numbers, while the swimming, carrying and VIGILANDO_VENTANA
		    // targets carry none.
		    m_TablaCambiosModo [ 0][ 2].bPosible = false;
		    m_TablaCambiosModo [ 0][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 0][ 3].bPosible = true;
		    m_TablaCambiosModo [ 0][ 3].uSecuencia = 73;
		    m_TablaCambiosModo [ 0][ 4].bPosible = true;
		    m_TablaCambiosModo [ 0][ 4].uSecuencia = 75;
		    m_TablaCambiosModo [ 0][ 5].bPosible = true;
		    m_TablaCambiosModo [ 0][ 5].uSecuencia = 78;
		    m_TablaCambiosModo [ 0][ 6].bPosible = true;
		    m_TablaCambiosModo [ 0][ 6].uSecuencia = 79;
		    m_TablaCambiosModo [ 0][ 7].bPosible = true;
		    // The lying (4) and crouching (7) targets both use sequence 75 from walking, so one
		    // number can serve two different destination postures.
		    m_TablaCambiosModo [ 0][ 7].uSecuencia = 75;
		    m_TablaCambiosModo [ 0][ 8].bPosible = true;
		    m_TablaCambiosModo [ 0][ 8].uSecuencia = 76;
		    // Columns 10 and 9 are written out of numeric order here and in every block, and rows
		    // 12 and 10 also appear out of order. Each cell is assigned only once, so the order of
		    // the statements has no effect.
		    m_TablaCambiosModo [ 0][10].bPosible = true;
		    m_TablaCambiosModo [ 0][10].uSecuencia = 72;
		    m_TablaCambiosModo [ 0][ 9].bPosible = true;
		    m_TablaCambiosModo [ 0][ 9].uSecuencia = 77;
		    m_TablaCambiosModo [ 0][11].bPosible = true;
		    m_TablaCambiosModo [ 0][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 0][14].bPosible = true;
		    m_TablaCambiosModo [ 0][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 0][15].bPosible = true;
		    m_TablaCambiosModo [ 0][15].uSecuencia = 109;

//		NADANDO 1
		    m_TablaCambiosModo [ 1][ 0].bPosible = true;
		    // Swimming row: every target is possible except carrying, VIGILANDO_VENTANA and column
		    // 15. Only the return to walking (column 0) has a sequence number, 560.
		    m_TablaCambiosModo [ 1][ 0].uSecuencia = 560;
		    m_TablaCambiosModo [ 1][ 1].bPosible = true;
		    m_TablaCambiosModo [ 1][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][ 2].bPosible = true;
		    m_TablaCambiosModo [ 1][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][ 3].bPosible = true;
		    m_TablaCambiosModo [ 1][ 3].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][ 4].bPosible = true;
		    m_TablaCambiosModo [ 1][ 4].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][ 5].bPosible = true;
		    m_TablaCambiosModo [ 1][ 5].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][ 6].bPosible = true;
		    m_TablaCambiosModo [ 1][ 6].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][ 7].bPosible = true;
		    m_TablaCambiosModo [ 1][ 7].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][ 8].bPosible = true;
		    m_TablaCambiosModo [ 1][ 8].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][10].bPosible = true;
		    m_TablaCambiosModo [ 1][10].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][ 9].bPosible = true;
		    m_TablaCambiosModo [ 1][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][11].bPosible = false;
		    m_TablaCambiosModo [ 1][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][14].bPosible = false;
		    m_TablaCambiosModo [ 1][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 1][15].bPosible = false;
		    m_TablaCambiosModo [ 1][15].uSecuencia = 0xFFFFFFFF;

//		BUCEANDO 2
		    m_TablaCambiosModo [ 2][ 0].bPosible = false;
		    // Diving row: only swimming and staying in diving are allowed; every other written
		    // target is impossible.
		    m_TablaCambiosModo [ 2][ 0].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][ 1].bPosible = true;
		    m_TablaCambiosModo [ 2][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][ 2].bPosible = true;
		    m_TablaCambiosModo [ 2][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][ 3].bPosible = false;
		    m_TablaCambiosModo [ 2][ 3].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][ 4].bPosible = false;
		    m_TablaCambiosModo [ 2][ 4].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][ 5].bPosible = false;
		    m_TablaCambiosModo [ 2][ 5].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][ 6].bPosible = false;
		    m_TablaCambiosModo [ 2][ 6].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][ 7].bPosible = false;
		    m_TablaCambiosModo [ 2][ 7].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][ 8].bPosible = false;
		    m_TablaCambiosModo [ 2][ 8].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][10].bPosible = false;
		    m_TablaCambiosModo [ 2][10].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][ 9].bPosible = false;
		    m_TablaCambiosModo [ 2][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][11].bPosible = false;
		    m_TablaCambiosModo [ 2][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][14].bPosible = false;
		    m_TablaCambiosModo [ 2][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 2][15].bPosible = false;
		    m_TablaCambiosModo [ 2][15].uSecuencia = 0xFFFFFFFF;

//		MODO HOPPER 12
		    m_TablaCambiosModo [12][ 0].bPosible = true;
		    // Row 12 is shared by all three HABITACULO physical states. Every written target is
		    // possible, and none has a sequence number.
		    m_TablaCambiosModo [12][ 0].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][ 1].bPosible = true;
		    m_TablaCambiosModo [12][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][ 2].bPosible = true;
		    m_TablaCambiosModo [12][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][ 3].bPosible = true;
		    m_TablaCambiosModo [12][ 3].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][ 4].bPosible = true;
		    m_TablaCambiosModo [12][ 4].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][ 5].bPosible = true;
		    m_TablaCambiosModo [12][ 5].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][ 6].bPosible = true;
		    m_TablaCambiosModo [12][ 6].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][ 7].bPosible = true;
		    m_TablaCambiosModo [12][ 7].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][ 8].bPosible = true;
		    m_TablaCambiosModo [12][ 8].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][10].bPosible = true;
		    m_TablaCambiosModo [12][10].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][ 9].bPosible = true;
		    m_TablaCambiosModo [12][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][11].bPosible = true;
		    m_TablaCambiosModo [12][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][14].bPosible = true;
		    m_TablaCambiosModo [12][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [12][15].bPosible = true;
		    m_TablaCambiosModo [12][15].uSecuencia = 0xFFFFFFFF;

//		ARRODILLADO 3
		    m_TablaCambiosModo [ 3][ 0].bPosible = true;
		    // Kneeling row: every written target except diving is possible. For example, kneeling
		    // to walking is [3][0] with sequence 67, and kneeling to lying and to crouching both
		    // use 68.
		    m_TablaCambiosModo [ 3][ 0].uSecuencia = 67;
		    m_TablaCambiosModo [ 3][ 1].bPosible = true;
		    m_TablaCambiosModo [ 3][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 3][ 2].bPosible = false;
		    m_TablaCambiosModo [ 3][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 3][ 3].bPosible = true;
		    m_TablaCambiosModo [ 3][ 3].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 3][ 4].bPosible = true;
		    m_TablaCambiosModo [ 3][ 4].uSecuencia = 68;
		    m_TablaCambiosModo [ 3][ 5].bPosible = true;
		    m_TablaCambiosModo [ 3][ 5].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 3][ 6].bPosible = true;
		    m_TablaCambiosModo [ 3][ 6].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 3][ 7].bPosible = true;
		    m_TablaCambiosModo [ 3][ 7].uSecuencia = 68;
		    m_TablaCambiosModo [ 3][ 8].bPosible = true;
		    m_TablaCambiosModo [ 3][ 8].uSecuencia = 69;
		    m_TablaCambiosModo [ 3][10].bPosible = true;
		    m_TablaCambiosModo [ 3][10].uSecuencia = 66;
		    m_TablaCambiosModo [ 3][ 9].bPosible = true;
		    m_TablaCambiosModo [ 3][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 3][11].bPosible = true;
		    m_TablaCambiosModo [ 3][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 3][14].bPosible = true;
		    m_TablaCambiosModo [ 3][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 3][15].bPosible = true;
		    m_TablaCambiosModo [ 3][15].uSecuencia = 0xFFFFFFFF;

//		TUMBADO 4
		    m_TablaCambiosModo [ 4][ 0].bPosible = true;
		    // Lying row: diving is the only impossible written target. The lying and crouching
		    // rows carry the same numbers for columns 0, 3, 5, 8, 9 and 10 (83, 82, 86, 84, 85,
		    // 81); they differ only in column 6, where crouching has 79 and lying has none.
		    m_TablaCambiosModo [ 4][ 0].uSecuencia = 83;
		    m_TablaCambiosModo [ 4][ 1].bPosible = true;
		    m_TablaCambiosModo [ 4][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 4][ 2].bPosible = false;
		    m_TablaCambiosModo [ 4][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 4][ 3].bPosible = true;
		    m_TablaCambiosModo [ 4][ 3].uSecuencia = 82;
		    m_TablaCambiosModo [ 4][ 4].bPosible = true;
		    m_TablaCambiosModo [ 4][ 4].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 4][ 5].bPosible = true;
		    m_TablaCambiosModo [ 4][ 5].uSecuencia = 86;
		    m_TablaCambiosModo [ 4][ 6].bPosible = true;
		    m_TablaCambiosModo [ 4][ 6].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 4][ 7].bPosible = true;
		    m_TablaCambiosModo [ 4][ 7].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 4][ 8].bPosible = true;
		    m_TablaCambiosModo [ 4][ 8].uSecuencia = 84;
		    m_TablaCambiosModo [ 4][10].bPosible = true;
		    m_TablaCambiosModo [ 4][10].uSecuencia = 81;
		    m_TablaCambiosModo [ 4][ 9].bPosible = true;
		    m_TablaCambiosModo [ 4][ 9].uSecuencia = 85;
		    m_TablaCambiosModo [ 4][11].bPosible = true;
		    m_TablaCambiosModo [ 4][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 4][14].bPosible = true;
		    m_TablaCambiosModo [ 4][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 4][15].bPosible = true;
		    m_TablaCambiosModo [ 4][15].uSecuencia = 0xFFFFFFFF;

//		VENTANA_ABAJO 5
		    m_TablaCambiosModo [ 5][ 0].bPosible = true;
		    // Window-low row: diving is impossible and every other written target is possible. The
		    // lying and crouching targets share one number (99), and column 6 reuses 79, the
		    // number the walking and crouching rows also use for that target.
		    m_TablaCambiosModo [ 5][ 0].uSecuencia = 98;
		    m_TablaCambiosModo [ 5][ 1].bPosible = true;
		    m_TablaCambiosModo [ 5][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 5][ 2].bPosible = false;
		    m_TablaCambiosModo [ 5][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 5][ 3].bPosible = true;
		    m_TablaCambiosModo [ 5][ 3].uSecuencia = 97;
		    m_TablaCambiosModo [ 5][ 4].bPosible = true;
		    m_TablaCambiosModo [ 5][ 4].uSecuencia = 99;
		    m_TablaCambiosModo [ 5][ 5].bPosible = true;
		    m_TablaCambiosModo [ 5][ 5].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 5][ 6].bPosible = true;
		    m_TablaCambiosModo [ 5][ 6].uSecuencia = 79;
		    m_TablaCambiosModo [ 5][ 7].bPosible = true;
		    m_TablaCambiosModo [ 5][ 7].uSecuencia = 99;
		    m_TablaCambiosModo [ 5][ 8].bPosible = true;
		    m_TablaCambiosModo [ 5][ 8].uSecuencia = 100;
		    m_TablaCambiosModo [ 5][10].bPosible = true;
		    m_TablaCambiosModo [ 5][10].uSecuencia = 96;
		    m_TablaCambiosModo [ 5][ 9].bPosible = true;
		    m_TablaCambiosModo [ 5][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 5][11].bPosible = true;
		    m_TablaCambiosModo [ 5][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 5][14].bPosible = true;
		    m_TablaCambiosModo [ 5][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 5][15].bPosible = true;
		    m_TablaCambiosModo [ 5][15].uSecuencia = 0xFFFFFFFF;

//		VENTANA_LATERAL 6
		    m_TablaCambiosModo [ 6][ 0].bPosible = true;
		    // Window-side row, which FST_PARAPETADO_LATERAL also reads. It reuses 73 for kneeling
		    // and 78 for window-low, the same numbers used from walking; the crouching target has
		    // no number, while lying has 105.
		    m_TablaCambiosModo [ 6][ 0].uSecuencia = 104;
		    m_TablaCambiosModo [ 6][ 1].bPosible = true;
		    m_TablaCambiosModo [ 6][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 6][ 2].bPosible = false;
		    m_TablaCambiosModo [ 6][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 6][ 3].bPosible = true;
		    m_TablaCambiosModo [ 6][ 3].uSecuencia = 73;
		    m_TablaCambiosModo [ 6][ 4].bPosible = true;
		    m_TablaCambiosModo [ 6][ 4].uSecuencia = 105;
		    m_TablaCambiosModo [ 6][ 5].bPosible = true;
		    m_TablaCambiosModo [ 6][ 5].uSecuencia = 78;
		    m_TablaCambiosModo [ 6][ 6].bPosible = true;
		    m_TablaCambiosModo [ 6][ 6].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 6][ 7].bPosible = true;
		    m_TablaCambiosModo [ 6][ 7].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 6][ 8].bPosible = true;
		    m_TablaCambiosModo [ 6][ 8].uSecuencia = 106;
		    m_TablaCambiosModo [ 6][10].bPosible = true;
		    m_TablaCambiosModo [ 6][10].uSecuencia = 102;
		    m_TablaCambiosModo [ 6][ 9].bPosible = true;
		    m_TablaCambiosModo [ 6][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 6][11].bPosible = true;
		    m_TablaCambiosModo [ 6][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 6][14].bPosible = true;
		    m_TablaCambiosModo [ 6][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 6][15].bPosible = true;
		    m_TablaCambiosModo [ 6][15].uSecuencia = 0xFFFFFFFF;

//		AGACHADO 7
		    m_TablaCambiosModo [ 7][ 0].bPosible = true;
		    // Crouching row: identical to the lying row except that the window-side target (column
		    // 6) has sequence 79.
		    m_TablaCambiosModo [ 7][ 0].uSecuencia = 83;
		    m_TablaCambiosModo [ 7][ 1].bPosible = true;
		    m_TablaCambiosModo [ 7][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 7][ 2].bPosible = false;
		    m_TablaCambiosModo [ 7][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 7][ 3].bPosible = true;
		    m_TablaCambiosModo [ 7][ 3].uSecuencia = 82;
		    m_TablaCambiosModo [ 7][ 4].bPosible = true;
		    m_TablaCambiosModo [ 7][ 4].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 7][ 5].bPosible = true;
		    m_TablaCambiosModo [ 7][ 5].uSecuencia = 86;
		    m_TablaCambiosModo [ 7][ 6].bPosible = true;
		    m_TablaCambiosModo [ 7][ 6].uSecuencia = 79;
		    m_TablaCambiosModo [ 7][ 7].bPosible = true;
		    m_TablaCambiosModo [ 7][ 7].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 7][ 8].bPosible = true;
		    m_TablaCambiosModo [ 7][ 8].uSecuencia = 84;
		    m_TablaCambiosModo [ 7][10].bPosible = true;
		    m_TablaCambiosModo [ 7][10].uSecuencia = 81;
		    m_TablaCambiosModo [ 7][ 9].bPosible = true;
		    m_TablaCambiosModo [ 7][ 9].uSecuencia = 85;
		    m_TablaCambiosModo [ 7][11].bPosible = true;
		    m_TablaCambiosModo [ 7][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 7][14].bPosible = true;
		    m_TablaCambiosModo [ 7][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 7][15].bPosible = true;
		    m_TablaCambiosModo [ 7][15].uSecuencia = 0xFFFFFFFF;

//		ENCORVADO 8
		    m_TablaCambiosModo [ 8][ 0].bPosible = true;
		    // Hunched row: both diving and PARAPETADO_ALTO (column 10) are impossible targets.
		    // Apart from diving, this is the only row that forbids column 10.
		    m_TablaCambiosModo [ 8][ 0].uSecuencia = 90;
		    m_TablaCambiosModo [ 8][ 1].bPosible = true;
		    m_TablaCambiosModo [ 8][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 8][ 2].bPosible = false;
		    m_TablaCambiosModo [ 8][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 8][ 3].bPosible = true;
		    m_TablaCambiosModo [ 8][ 3].uSecuencia = 89;
		    m_TablaCambiosModo [ 8][ 4].bPosible = true;
		    m_TablaCambiosModo [ 8][ 4].uSecuencia = 91;
		    m_TablaCambiosModo [ 8][ 5].bPosible = true;
		    m_TablaCambiosModo [ 8][ 5].uSecuencia = 92;
		    m_TablaCambiosModo [ 8][ 6].bPosible = true;
		    m_TablaCambiosModo [ 8][ 6].uSecuencia = 93;
		    m_TablaCambiosModo [ 8][ 7].bPosible = true;
		    m_TablaCambiosModo [ 8][ 7].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 8][ 8].bPosible = true;
		    m_TablaCambiosModo [ 8][ 8].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 8][10].bPosible = false;
		    m_TablaCambiosModo [ 8][10].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 8][ 9].bPosible = true;
		    m_TablaCambiosModo [ 8][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 8][11].bPosible = true;
		    m_TablaCambiosModo [ 8][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 8][14].bPosible = true;
		    m_TablaCambiosModo [ 8][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 8][15].bPosible = true;
		    m_TablaCambiosModo [ 8][15].uSecuencia = 0xFFFFFFFF;

//		PARAPETADO ALTO 10
		    m_TablaCambiosModo [10][ 0].bPosible = true;
		    // PARAPETADO_ALTO row, written before row 9. It gives lying and crouching the same
		    // number (62). The table is not symmetric: [10][8] is possible, while [8][10] is not.
		    m_TablaCambiosModo [10][ 0].uSecuencia = 61;
		    m_TablaCambiosModo [10][ 1].bPosible = true;
		    m_TablaCambiosModo [10][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [10][ 2].bPosible = false;
		    m_TablaCambiosModo [10][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [10][ 3].bPosible = true;
		    m_TablaCambiosModo [10][ 3].uSecuencia = 60;
		    m_TablaCambiosModo [10][ 4].bPosible = true;
		    m_TablaCambiosModo [10][ 4].uSecuencia = 62;
		    m_TablaCambiosModo [10][ 5].bPosible = true;
		    m_TablaCambiosModo [10][ 5].uSecuencia = 64;
		    m_TablaCambiosModo [10][ 6].bPosible = true;
		    m_TablaCambiosModo [10][ 6].uSecuencia = 65;
		    m_TablaCambiosModo [10][ 7].bPosible = true;
		    m_TablaCambiosModo [10][ 7].uSecuencia = 62;
		    m_TablaCambiosModo [10][ 8].bPosible = true;
		    m_TablaCambiosModo [10][ 8].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [10][10].bPosible = true;
		    m_TablaCambiosModo [10][10].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [10][ 9].bPosible = true;
		    m_TablaCambiosModo [10][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [10][11].bPosible = true;
		    m_TablaCambiosModo [10][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [10][14].bPosible = true;
		    m_TablaCambiosModo [10][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [10][15].bPosible = true;
		    m_TablaCambiosModo [10][15].uSecuencia = 0xFFFFFFFF;

//		PARAPETADO ABAJO 9
		    m_TablaCambiosModo [ 9][ 0].bPosible = true;
		    // PARAPETADO_ABAJO row: everything except diving is possible, and only the walking
		    // (94) and crouching (95) targets carry numbers.
		    m_TablaCambiosModo [ 9][ 0].uSecuencia = 94;
		    m_TablaCambiosModo [ 9][ 1].bPosible = true;
		    m_TablaCambiosModo [ 9][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][ 2].bPosible = false;
		    m_TablaCambiosModo [ 9][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][ 3].bPosible = true;
		    m_TablaCambiosModo [ 9][ 3].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][ 4].bPosible = true;
		    m_TablaCambiosModo [ 9][ 4].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][ 5].bPosible = true;
		    m_TablaCambiosModo [ 9][ 5].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][ 6].bPosible = true;
		    m_TablaCambiosModo [ 9][ 6].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][ 7].bPosible = true;
		    m_TablaCambiosModo [ 9][ 7].uSecuencia = 95;
		    m_TablaCambiosModo [ 9][ 8].bPosible = true;
		    m_TablaCambiosModo [ 9][ 8].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][10].bPosible = true;
		    m_TablaCambiosModo [ 9][10].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][ 9].bPosible = true;
		    m_TablaCambiosModo [ 9][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][11].bPosible = true;
		    m_TablaCambiosModo [ 9][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][14].bPosible = true;
		    m_TablaCambiosModo [ 9][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [ 9][15].bPosible = true;
		    m_TablaCambiosModo [ 9][15].uSecuencia = 0xFFFFFFFF;

//		LLEVANDO_ALGO POSTURA_DE_PIE 11
		    m_TablaCambiosModo [11][ 0].bPosible = true;
		    // Carrying row: the swimming and diving targets are both impossible, and no target has
		    // a sequence number.
		    m_TablaCambiosModo [11][ 0].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][ 1].bPosible = false;
		    m_TablaCambiosModo [11][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][ 2].bPosible = false;
		    m_TablaCambiosModo [11][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][ 3].bPosible = true;
		    m_TablaCambiosModo [11][ 3].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][ 4].bPosible = true;
		    m_TablaCambiosModo [11][ 4].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][ 5].bPosible = true;
		    m_TablaCambiosModo [11][ 5].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][ 6].bPosible = true;
		    m_TablaCambiosModo [11][ 6].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][ 7].bPosible = true;
		    m_TablaCambiosModo [11][ 7].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][ 8].bPosible = true;
		    m_TablaCambiosModo [11][ 8].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][10].bPosible = true;
		    m_TablaCambiosModo [11][10].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][ 9].bPosible = true;
		    m_TablaCambiosModo [11][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][11].bPosible = true;
		    m_TablaCambiosModo [11][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][14].bPosible = true;
		    m_TablaCambiosModo [11][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [11][15].bPosible = true;
		    m_TablaCambiosModo [11][15].uSecuencia = 0xFFFFFFFF;

		    // Row 14 is read for FST_VIGILANDO_VENTANA. It allows every written target except
		    // diving, and none of them has a sequence number.
		    m_TablaCambiosModo [14][ 0].bPosible = true;
		    m_TablaCambiosModo [14][ 0].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][ 1].bPosible = true;
		    m_TablaCambiosModo [14][ 1].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][ 2].bPosible = false;
		    m_TablaCambiosModo [14][ 2].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][ 3].bPosible = true;
		    m_TablaCambiosModo [14][ 3].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][ 4].bPosible = true;
		    m_TablaCambiosModo [14][ 4].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][ 5].bPosible = true;
		    m_TablaCambiosModo [14][ 5].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][ 6].bPosible = true;
		    m_TablaCambiosModo [14][ 6].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][ 7].bPosible = true;
		    m_TablaCambiosModo [14][ 7].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][ 8].bPosible = true;
		    m_TablaCambiosModo [14][ 8].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][10].bPosible = true;
		    m_TablaCambiosModo [14][10].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][ 9].bPosible = true;
		    m_TablaCambiosModo [14][ 9].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][11].bPosible = true;
		    m_TablaCambiosModo [14][11].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][14].bPosible = true;
		    m_TablaCambiosModo [14][14].uSecuencia = 0xFFFFFFFF;
		    m_TablaCambiosModo [14][15].bPosible = true;
		    m_TablaCambiosModo [14][15].uSecuencia = 0xFFFFFFFF;
    }	//	RellenaTablaCambiosModo

    /// <summary>
    /// Fills all 16 destination entries with the same eight fields, and in every entry the render
    /// height equals the physical height. Entries are addressed through TIndicePostura casts,
    /// unlike the literal numbers in the transition table, so they follow the enum order on their
    /// own.
    /// </summary>
    private void RellenaTablaModosDestino ()
    {
        // Walking: full standing height 50, standard radius 12 and zero offset. Its
        // uActividadFinalizacion of 0 is shared with swimming, crouching, hunched and carrying.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ANDANDO].fAlturaBicho                 = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ANDANDO].fAlturaBichoRender           = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ANDANDO].bCharco                      = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ANDANDO].bCambioAlturaAPriori         = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ANDANDO].bPoneDummyEnVentana          = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ANDANDO].fRadioChoque                 = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ANDANDO].fOffsetChoque                = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ANDANDO].uActividadFinalizacion       = 0;

        // Swimming: height 10 with bCharco true, radius 17 and offset -5.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_NADANDO].fAlturaBicho                 = ALT_TUMBADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_NADANDO].fAlturaBichoRender           = ALT_TUMBADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_NADANDO].bCharco                      = true;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_NADANDO].bCambioAlturaAPriori         = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_NADANDO].bPoneDummyEnVentana          = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_NADANDO].fRadioChoque                 = RAD_PEATON_NADANDO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_NADANDO].fOffsetChoque                = OFF_NADANDO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_NADANDO].uActividadFinalizacion       = 0;

        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUCEANDO].fAlturaBicho                = ALT_TUMBADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUCEANDO].fAlturaBichoRender          = ALT_TUMBADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUCEANDO].bCharco                     = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUCEANDO].bCambioAlturaAPriori        = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUCEANDO].bPoneDummyEnVentana         = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUCEANDO].fRadioChoque                = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUCEANDO].fOffsetChoque               = OFF_ESTANDAR;
        // Diving is the only entry whose uActividadFinalizacion is 10. It keeps the standard
        // radius and offset despite its height of 10.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUCEANDO].uActividadFinalizacion          = 10;

        // Kneeling, window-low and PARAPETADO_ABAJO share height 25 (ALT_ARRODILLADO_BAJO), the
        // standard radius and offset, and uActividadFinalizacion 12.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ARRODILLADO].fAlturaBicho             = ALT_ARRODILLADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ARRODILLADO].fAlturaBichoRender       = ALT_ARRODILLADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ARRODILLADO].bCharco                  = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ARRODILLADO].bCambioAlturaAPriori     = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ARRODILLADO].bPoneDummyEnVentana      = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ARRODILLADO].fRadioChoque             = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ARRODILLADO].fOffsetChoque            = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ARRODILLADO].uActividadFinalizacion   = 12;

        // Lying: one of only two entries, with crouching, that set bCambioAlturaAPriori. It uses
        // radius 18 with offset -6.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_TUMBADO].fAlturaBicho                 = ALT_TUMBADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_TUMBADO].fAlturaBichoRender           = ALT_TUMBADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_TUMBADO].bCharco                      = true;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_TUMBADO].bCambioAlturaAPriori         = true;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_TUMBADO].bPoneDummyEnVentana          = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_TUMBADO].fRadioChoque                 = RAD_PEATON_TUMBADO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_TUMBADO].fOffsetChoque                = OFF_TUMBADO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_TUMBADO].uActividadFinalizacion       = 12;

        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_ABAJO].fAlturaBicho           = ALT_ARRODILLADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_ABAJO].fAlturaBichoRender     = ALT_ARRODILLADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_ABAJO].bCharco                = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_ABAJO].bCambioAlturaAPriori   = false;
        // bPoneDummyEnVentana is true only for entries 5, 6, 14 and 15.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_ABAJO].bPoneDummyEnVentana    = true;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_ABAJO].fRadioChoque           = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_ABAJO].fOffsetChoque          = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_ABAJO].uActividadFinalizacion = 12;

        // Window-side uses the full standing height of 50. Through the shared index 6, it is also
        // the destination entry for FST_PARAPETADO_LATERAL.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_LATERAL].fAlturaBicho         = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_LATERAL].fAlturaBichoRender   = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_LATERAL].bCharco              = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_LATERAL].bCambioAlturaAPriori = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_LATERAL].bPoneDummyEnVentana  = true;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_LATERAL].fRadioChoque         = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_LATERAL].fOffsetChoque        = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VENTANA_LATERAL].uActividadFinalizacion = 12;

        // Crouching uses the lying height of 10, radius 18 and offset -6, with both bCharco and
        // bCambioAlturaAPriori true. It matches the lying entry except that uActividadFinalizacion
        // is 0 instead of 12.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_AGACHADO].fAlturaBicho                 = ALT_TUMBADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_AGACHADO].fAlturaBichoRender           = ALT_TUMBADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_AGACHADO].bCharco                      = true;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_AGACHADO].bCambioAlturaAPriori         = true;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_AGACHADO].bPoneDummyEnVentana          = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_AGACHADO].fRadioChoque                 = RAD_PEATON_AGACHADO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_AGACHADO].fOffsetChoque                = OFF_AGACHADO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_AGACHADO].uActividadFinalizacion       = 0;

        // Hunched and PARAPETADO_ALTO both use ALT_DE_PIE_BAJO (40), the lower standing height.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ENCORVADO].fAlturaBicho               = ALT_DE_PIE_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ENCORVADO].fAlturaBichoRender         = ALT_DE_PIE_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ENCORVADO].bCharco                    = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ENCORVADO].bCambioAlturaAPriori       = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ENCORVADO].bPoneDummyEnVentana        = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ENCORVADO].fRadioChoque               = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ENCORVADO].fOffsetChoque              = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_ENCORVADO].uActividadFinalizacion     = 0;

        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ABAJO].fAlturaBicho         = ALT_ARRODILLADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ABAJO].fAlturaBichoRender   = ALT_ARRODILLADO_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ABAJO].bCharco              = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ABAJO].bCambioAlturaAPriori = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ABAJO].bPoneDummyEnVentana  = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ABAJO].fRadioChoque         = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ABAJO].fOffsetChoque        = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ABAJO].uActividadFinalizacion = 12;

        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ALTO].fAlturaBicho         = ALT_DE_PIE_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ALTO].fAlturaBichoRender   = ALT_DE_PIE_BAJO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ALTO].bCharco              = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ALTO].bCambioAlturaAPriori = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ALTO].bPoneDummyEnVentana  = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ALTO].fRadioChoque         = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ALTO].fOffsetChoque        = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_PARAPETADO_ALTO].uActividadFinalizacion = 12;

        // Carrying matches walking field for field.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_LLEVANDO_ALGO].fAlturaBicho           = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_LLEVANDO_ALGO].fAlturaBichoRender     = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_LLEVANDO_ALGO].bCharco                = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_LLEVANDO_ALGO].bCambioAlturaAPriori   = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_LLEVANDO_ALGO].bPoneDummyEnVentana    = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_LLEVANDO_ALGO].fRadioChoque           = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_LLEVANDO_ALGO].fOffsetChoque          = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_LLEVANDO_ALGO].uActividadFinalizacion = 0;

        // HABITACULO is the only entry with height 0 and the only one with uActividadFinalizacion
        // 17. It backs all three HABITACULO physical states.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_HABITACULO].fAlturaBicho              = 0;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_HABITACULO].fAlturaBichoRender        = 0;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_HABITACULO].bCharco                   = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_HABITACULO].bCambioAlturaAPriori      = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_HABITACULO].bPoneDummyEnVentana       = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_HABITACULO].fRadioChoque              = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_HABITACULO].fOffsetChoque             = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_HABITACULO].uActividadFinalizacion    = 17;

        // EN_EX_HAB is reached from FST_EN_EXTERIOR_HABITACULO and is the only entry with
        // uActividadFinalizacion 16.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_EN_EX_HAB].fAlturaBicho               = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_EN_EX_HAB].fAlturaBichoRender         = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_EN_EX_HAB].bCharco                    = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_EN_EX_HAB].bCambioAlturaAPriori       = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_EN_EX_HAB].bPoneDummyEnVentana        = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_EN_EX_HAB].fRadioChoque               = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_EN_EX_HAB].fOffsetChoque              = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_EN_EX_HAB].uActividadFinalizacion     = 16;

        // Entries 14 and 15 are identical: standing height 50, bPoneDummyEnVentana set, standard
        // radius and offset, and uActividadFinalizacion 12.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VIGILANDO_VENTANA].fAlturaBicho               = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VIGILANDO_VENTANA].fAlturaBichoRender         = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VIGILANDO_VENTANA].bCharco                    = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VIGILANDO_VENTANA].bCambioAlturaAPriori       = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VIGILANDO_VENTANA].bPoneDummyEnVentana        = true;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VIGILANDO_VENTANA].fRadioChoque               = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VIGILANDO_VENTANA].fOffsetChoque              = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_VIGILANDO_VENTANA].uActividadFinalizacion     = 12;

        // This entry is read only through GetInfoModoDestino(TIndicePostura), because no physical
        // state maps to 15.
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUSCANDO_VENTANA].fAlturaBicho                = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUSCANDO_VENTANA].fAlturaBichoRender          = ALT_DE_PIE_ALTO;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUSCANDO_VENTANA].bCharco                     = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUSCANDO_VENTANA].bCambioAlturaAPriori        = false;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUSCANDO_VENTANA].bPoneDummyEnVentana         = true;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUSCANDO_VENTANA].fRadioChoque                = RAD_PEATON_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUSCANDO_VENTANA].fOffsetChoque               = OFF_ESTANDAR;
        m_TablaModosDestino [(uint)TIndicePostura.POSTURA_BUSCANDO_VENTANA].uActividadFinalizacion      = 12;
    }   //  RellenaTablaModosDestino

    /// <summary>
    /// Static fallback that both GetInfoModoDestino overloads return for the error index. One
    /// default-constructed value is shared by every instance, and as a static initializer it is set
    /// before any constructor runs.
    /// </summary>
    private static TInfoModoDestino s_TransicionErronea = new TInfoModoDestino ();
}
