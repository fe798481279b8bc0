/*
 * Keeps a fixed static table of records, each keyed by a uint id that Base.STR2FLI builds from
 * four characters, plus two per-row settings, a bTocado flag, a uLastTime value and a
 * bEstaPrecargado flag. GetFliInfo finds a record by id through a dictionary that is filled from
 * the table on the first lookup. TEntradaFli is a class, so the dictionary and the array hold the
 * same objects, and a change made through one is seen through the other. ResetTablaFlis walks the
 * whole table and clears bTocado and uLastTime on records whose id
 * Globals.g_pGestorStatic.EstaSonandoByFli reports false for. Serialise passes one record's six
 * fields through an ISavRW in a fixed order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mutable record whose fields are all public, so the static helpers below and any caller read and
/// write them directly. Objects are shared by reference between s_aInfoFli and s_fliDictionary, and
/// no method here copies a record.
/// </summary>
public class TEntradaFli
{
    /// <summary>
    /// Lookup key: GetFliInfo indexes its dictionary by it, and ResetTablaFlis passes it to
    /// EstaSonandoByFli. In the table it is set from Base.STR2FLI. Serialise can overwrite it, but
    /// once the dictionary is built the record stays filed under the value it had at build time.
    /// </summary>
    public uint  uFli;
    /// <summary>
    /// Set per row and carried through Serialise; no other code in this class reads it. In the
    /// table, every row with false here also has 0 in uNumMilisegundosEspera.
    /// </summary>
    public  bool bFliMultiple;
    /// <summary>
    /// Set per row in the table, where the values used are 0, 250, 350, 600 and 10000. This class
    /// only stores it and passes it through Serialise.
    /// </summary>
    public   uint  uNumMilisegundosEspera;
    /// <summary>
    /// ResetTablaFlis tests this first and only considers records where it is true, setting it back
    /// to false when it clears one. Every table row starts false and nothing in this class sets it
    /// true, so a reset changes a record only after the public field has been set or Serialise has
    /// loaded true into it.
    /// </summary>
    public  bool bTocado;
    /// <summary>
    /// Cleared to 0 by ResetTablaFlis in the same step that clears bTocado. Every table row starts
    /// at 0, and as a uint it cannot go below 0.
    /// </summary>
    public  uint  uLastTime;
    /// <summary>
    /// Stored and passed through Serialise but never touched by ResetTablaFlis, so whatever value
    /// it holds survives a table reset.
    /// </summary>
    public  bool  bEstaPrecargado;
    /// <summary>
    /// Private, so records can only be created inside this class, and the static table is where the
    /// shown instances come from. Arguments map in order to id, bFliMultiple,
    /// uNumMilisegundosEspera, bTocado, uLastTime and bEstaPrecargado. Swapping two arguments of
    /// the same type in a table row compiles without error and silently puts the value in the wrong
    /// field.
    /// </summary>
    private TEntradaFli(uint aFli, bool aMult, uint aNum, bool aToc, uint aLast, bool aEsta)
    {
        uFli                    = aFli;
        bFliMultiple            = aMult;
        uNumMilisegundosEspera  = aNum;
        bTocado                 = aToc;
        uLastTime               = aLast;
        bEstaPrecargado         = aEsta;
    }

    /// <summary>
    /// Passes one record through the reader/writer. Each field is handed to _pRW.savType and
    /// replaced by whatever that call returns, so after the call the record holds the values
    /// savType supplied. The order uFli, bFliMultiple, uNumMilisegundosEspera, bTocado, uLastTime,
    /// bEstaPrecargado fixes the sequence of values exchanged with _pRW. Reordering, adding or
    /// removing a call would make data written in one order be read back into the wrong fields.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        // The id goes through too. If savType hands back a different value, s_fliDictionary, once
        // built, still files this object under its old key, because the dictionary is filled only
        // once.
        uFli                   = _pRW.savType(uFli);
        bFliMultiple            = _pRW.savType(bFliMultiple        );
        uNumMilisegundosEspera  = _pRW.savType(uNumMilisegundosEspera     );
        // bTocado and uLastTime are part of the saved state. A record can therefore come back from
        // Serialise with bTocado true and then be cleared by the next ResetTablaFlis if
        // EstaSonandoByFli returns false for its id.
        bTocado                 = _pRW.savType(bTocado             );
        uLastTime               = _pRW.savType(uLastTime           );
        // bEstaPrecargado is the last value in the sequence; a new field appended after it keeps
        // the positions of the existing six unchanged.
        bEstaPrecargado         = _pRW.savType(bEstaPrecargado     );
        // The result is the constant 0 and carries no status from _pRW, so callers cannot learn
        // from it whether savType succeeded.
        return 0;
    }

    /// <summary>
    /// Clears per-record state across the whole table in one pass. A record is cleared only when
    /// both tests pass: bTocado is true and Globals.g_pGestorStatic.EstaSonandoByFli returns false
    /// for its id. Example: a record with bTocado true and uLastTime 1200 becomes false and 0 when
    /// that call returns false, but keeps true and 1200 when it returns true, and a later reset can
    /// clear it then. The loop works on the array, and since the dictionary holds the same objects,
    /// GetFliInfo sees the change.
    /// </summary>
    public static void ResetTablaFlis()
    {
        // Walks by index up to s_aInfoFli.Length, so every row is visited as its own object, even
        // rows built from the same four characters as an earlier row.
        int i = 0;
        while (i < s_aInfoFli.Length)
        {
            // The && short-circuits, so EstaSonandoByFli is called only for records whose bTocado
            // is true; a pass over a table with no such records never touches
            // Globals.g_pGestorStatic. When at least one record has bTocado true, g_pGestorStatic
            // must be non-null, or this line throws a NullReferenceException partway through the
            // pass, leaving earlier rows cleared and later ones untouched.
            if ((s_aInfoFli[i].bTocado) &&
                (!Globals.g_pGestorStatic.EstaSonandoByFli(s_aInfoFli[i].uFli)))
            {
            // bTocado and uLastTime are reset together, putting the record back to the values
            // every table row starts with for these two fields. bEstaPrecargado is left as it is.
            s_aInfoFli[i].bTocado = false;
            s_aInfoFli[i].uLastTime = 0;
            }
            i++;
        }
    }
    /// <summary>
    /// Cache from id to record, filled by GetFliInfo on first use; null means it has not been built
    /// yet. This class never rebuilds or clears it, so it reflects s_aInfoFli as it was at the
    /// first lookup. Reassigning the public array later leaves lookups returning the old objects.
    /// Static initializers run in text order, so this field is null before s_aInfoFli is created,
    /// and nothing reads it during that initialization.
    /// </summary>
    static Dictionary<uint, TEntradaFli> s_fliDictionary = null;
    /// <summary>
    /// Returns the record for an id, or null when no row has that id. The first call fills the
    /// dictionary from the table, which takes time proportional to the table size; later calls are
    /// single hash lookups. Callers get the shared table object, not a copy, so writing to its
    /// fields changes what ResetTablaFlis, Serialise and later lookups see.
    /// </summary>
    public static TEntradaFli GetFliInfo(uint uFli)
    {
        // Inicializar diccionario si no existe
        if (s_fliDictionary == null)
        {
            s_fliDictionary = new Dictionary<uint, TEntradaFli>();
            // The counter is a uint compared with the int Length; C# promotes both to long for the
            // comparison and accepts a uint array index, so this loop visits every row once.
            for (uint i = 0; i < s_aInfoFli.Length; i++)
            {
                // Indexer assignment, not Add. If two rows yield the same id, no exception is
                // thrown and the later row replaces the earlier one, so GetFliInfo returns the
                // later row while ResetTablaFlis still visits both. The table lists some
                // four-character sequences more than once, for example 'A','R','R','1' and
                // 'M','U','E','1'.
                s_fliDictionary[s_aInfoFli[i].uFli] = s_aInfoFli[i];
            }
        }
        
        // Búsqueda O(1)
        TEntradaFli aux;
        // On a miss TryGetValue already sets aux to default, which is null for a class; the
        // explicit assignment makes the miss result visible at the call site.
        if (!s_fliDictionary.TryGetValue(uFli, out aux))
            aux = null;
            
        // A null result means the id is not in the table, and a caller that reads fields from it
        // without checking throws a NullReferenceException.
        return aux;
    }

    /// <summary>
    /// Table of all records, built when the type is first initialized, which calls Base.STR2FLI
    /// once per row at that moment. Rows differ only in the four characters, bFliMultiple and
    /// uNumMilisegundosEspera; every row starts with bTocado false, uLastTime 0 and bEstaPrecargado
    /// false. Row order is the order ResetTablaFlis visits them and, for ids that occur twice,
    /// decides which row the dictionary keeps, the last. The field is public and not readonly, so
    /// it can be reassigned, but GetFliInfo keeps using the dictionary built from the array it
    /// first saw.
    /// </summary>
    public static TEntradaFli[] s_aInfoFli = new TEntradaFli[]{ new TEntradaFli(Base.STR2FLI('P', 'I', 'S', 'T'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'P', 'I', 'S'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'R', 'F', 'L'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'R', 'F', 'L'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'R', 'F', '2'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'M', 'E', 'L'), true, 350, false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'M', 'E', 'L'), true, 350, false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'M', 'E', 'P'), true, 350, false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'M', 'E', 'P'), true, 350, false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'M', 'E', 'T'), true, 350, false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'M', 'E', 'T'), true, 350, false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'R', 'F', 'S'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'U', 'C', 'H'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'U', 'C', 'C'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'T', 'N', 'K'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'I', 'N', 'G'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'I', 'N', '1'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'I', 'N', '2'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'I', 'N', '3'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'E', 'S', 'R'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'N', 'F', '1'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'N', 'F', '2'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'N', 'M', '1'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'I', 'S', 'B'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'L', 'A', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'L', 'A', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'N', 'F', 'B'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'X', 'C', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'X', 'B', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'X', 'B', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'X', 'A', 'G'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'X', 'V', 'E'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'X', 'G', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'T', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'T', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'T', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'T', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'N', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'N', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'N', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'N', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'G', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'G', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'G', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'G', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'H', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'H', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'H', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'H', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'H', '5'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'M', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'M', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'M', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'M', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'M', '5'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'M', '6'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'M', '7'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'A', 'S'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'A', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'A', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'A', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'A', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'A', '5'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', 'S'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', 'C'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'A', 'H', 'I'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'A', 'A', 'S'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'A', 'M', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'A', 'C', 'U'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'A', 'C', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'A', 'C', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('Z', 'A', 'M', 'B'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'T', 'R', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'O', 'L', 'P'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'O', 'L', 'L'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'O', 'L', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'S', 'M', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'S', 'M', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'S', 'M', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'S', 'M', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'Z', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'Z', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'Z', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'Z', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'M', 'R', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'M', 'R', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'M', 'R', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'M', 'R', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'N', 'E'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'O', 'R', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'O', 'C', 'T'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'C', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'C', 'L'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'C', 'M'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'W', 'L'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'T', 'K'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'A', 'L'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'E', 'R', 'B'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'U', 'Z', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'U', 'Z', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'U', 'Z', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('N', 'D', 'R', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('N', 'D', 'R', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('N', 'D', 'R', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'E', 'M', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'C', 'T', 'C'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'E', 'P', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'P', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'A', 'M', 'U'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'E', 'P', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'I', 'R', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'I', 'R', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'G', 'L', 'E'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'G', 'L', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'G', 'L', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'I', 'L', 'B'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'O', 'P', 'L'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'O', 'P', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('W', 'I', 'L', 'S'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'E', 'R', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'E', 'R', '2'), true, 250, false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'L', 'F', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'L', 'F', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'L', 'F', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'N', 'G', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'O', 'R', 'S'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'A', 'T', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'A', 'D', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'I', 'O', 'S'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'I', 'O', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('V', 'I', 'E', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('V', 'I', 'E', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('V', 'I', 'E', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'A', 'N', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'A', 'N', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'J', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'J', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'J', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'J', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'J', '5'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'J', '6'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'J', '7'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'O', 'S', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'O', 'S', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'O', 'S', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'A', 'R', '0'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'A', 'R', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('G', 'R', 'I', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('G', 'R', 'I', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('G', 'A', 'V', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('G', 'A', 'V', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('G', 'A', 'V', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'I', 'G', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'L', 'U', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'L', 'U', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'L', 'U', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'R', 'U', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'R', 'U', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'R', 'U', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'E', 'C', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'E', 'C', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'E', 'C', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'E', 'C', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'R', 'T', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('F', 'U', 'E', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('F', 'U', 'E', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('I', 'N', 'S', 'E'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('F', 'U', 'E', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'A', 'M', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'A', 'A', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'A', 'P', 'D'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'A', 'P', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'A', 'I', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'O', 'R', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'K', 'M', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'K', 'A', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'K', 'P', 'D'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'K', 'P', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('W', 'L', 'M', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('W', 'L', 'A', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('W', 'L', 'P', 'D'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('W', 'L', 'P', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('I', 'N', 'F', 'L'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'I', 'N', 'F'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'C', 'H', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'W', 'I', 'L'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'E', 'W', 'I'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'M', 'M', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'M', 'A', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'M', 'P', 'D'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'M', 'P', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'C', 'H', 'Z'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'R', 'R', 'H'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'V', 'A', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'V', 'V', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'V', 'A', 'T'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', 'R', 'M'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'E', 'C', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'O', 'C', 'H'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'N', 'G', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'E', 'E', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'O', 'T', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'L', 'I', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'L', 'I', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'A', 'T', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('H', 'E', 'R', 'I'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('H', 'E', 'R', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('H', 'E', 'R', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('H', 'E', 'R', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('H', 'E', 'R', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', 'A', 'R'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', 'T', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('V', 'M', 'U', 'E'), true, 600, false, 0, false),
        new TEntradaFli(Base.STR2FLI('F', 'A', 'S', 'E'), false, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'E', 'N', 'U'), false, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'F', 'U'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'B', 'P', 'T'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'E', 'P', 'U'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'T', 'Z', 'O'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'M', 'W', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'M', 'W', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'M', 'W', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'W', 'E', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'W', 'E', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'W', 'E', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('C', 'C', 'A', 'E'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'S', 'F', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'S', 'F', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'S', 'F', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'S', 'F', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'M', 'E', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'U', 'E', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'U', 'E', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'A', 'J', '8'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'S', 'F', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'S', 'F', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'S', 'F', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'S', 'F', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'I', 'S', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'T', 'A', 'P'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'S', '2', 'E'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'R', 'F', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'R', 'F', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('D', 'R', 'F', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'E', 'N', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('V', 'I', 'E', 'N'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'U', 'E', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'U', 'E', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'U', 'E', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'U', 'E', '4'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'O', 'R', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'O', 'R', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'L', 'V', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'R', 'N', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'R', 'N', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'R', 'N', '3'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('Q', 'U', 'E', '1'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('Q', 'U', 'E', '2'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'I', 'N', 'G'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('R', 'O', 'S', 'A'), true, 0  , false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '0', '1'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '0', '2'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '0', '3'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '0', '4'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '0', '5'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '0', '6'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '0', '7'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '0', '8'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '0', '9'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '1', '0'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '1', '1'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '1', '2'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '1', '3'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '1', '4'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('A', 'L', '1', '5'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '0', '1'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '0', '2'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '0', '3'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '0', '4'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '0', '5'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '0', '6'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '0', '7'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '0', '8'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '0', '9'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '1', '0'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '1', '1'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '1', '2'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '1', '3'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '1', '4'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('J', 'P', '1', '5'), true, 10000, false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'R', 'M', 'A'), true, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'R', 'P', 'I'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('W', 'H', 'I', 'S'), true, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'O', '0', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'O', '0', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('T', 'O', '0', '3'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'M', 'T', 'O'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('S', 'M', 'A', 'C'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'S', 'E', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'S', 'E', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'S', 'E', '3'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'S', 'M', 'A'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('E', 'S', 'V', 'A'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('N', 'A', 'E', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('N', 'A', 'E', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('N', 'A', 'E', '3'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('L', 'A', 'R', 'E'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'O', 'Q', 'U'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'O', 'T', 'O'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'O', 'D', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'O', 'D', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'C', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'U', 'C', '3'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'F', 'C', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'F', 'C', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'F', 'C', '3'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'F', 'C', '4'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'F', 'C', '5'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'E', 'C', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'E', 'C', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'E', 'C', '3'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'H', 'C', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'H', 'C', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('P', 'H', 'C', '3'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'U', 'J', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'U', 'J', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'U', 'J', '3'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'U', 'J', '4'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'U', 'J', '5'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('B', 'U', 'J', '6'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'P', 'L', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'P', 'L', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'P', 'L', '3'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'P', 'L', '4'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'P', 'J', '1'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'P', 'J', '2'), false, 0, false, 0, false),
        new TEntradaFli(Base.STR2FLI('M', 'P', 'J', '3'), false, 0, false, 0, false)};
}
