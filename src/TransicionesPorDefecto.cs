/*
 * Keeps a fixed set of transition tables as public static arrays of TTablaTransiciones. Each row
 * gives an Origen number, a Destino number, an iTicks count and a bSincronizada flag. Each table
 * name joins two of the words Libre, Giro, Avance, Quieto, AvanceAnimal and QuietoAnimal. The rows
 * are only data; code elsewhere reads them, and nothing here searches, sorts or checks them. The
 * arrays are filled by static field initializers, which the runtime runs once before the type is
 * first used, so every reader shares the same array objects, with row order and repeats exactly as
 * written.
 */
using UnityEngine;

/// <summary>
/// Every table is a static field, so callers read it as TransicionesPorDefecto followed by the
/// table name, with no instance needed. None of the fields is readonly and arrays are writable.
/// Assigning a new array to a field, or a new row to an index, therefore changes what every later
/// reader sees for the rest of the run. Several tables come in opposite pairs whose rows mirror
/// each other, for example TablaAvanceQuieto and TablaQuietoAvance, as traced on those tables. A
/// number changed in one table can have partner rows in another that need the same change.
/// </summary>
public class	        TransicionesPorDefecto
{
  /// <summary>
  /// Twelve rows, and the only table in which every row has bSincronizada true. Four pairs run both
  /// ways with iTicks 5: 284/285, 302/303, 304/305 and 561/563. From either end of such a pair, a
  /// row leads back to the other. The 150→99 row has no reverse row here. Origen 32 has three rows:
  /// to 579 with iTicks 3, and to 577 and 447 with iTicks 0. Rows with Origen 447 exist in
  /// TablaLibreGiro and TablaLibreAvance, so the 32→447 row here links to rows in those tables.
  /// </summary>
  public static TTablaTransiciones[]        TablaLibreLibre = {

new TTablaTransiciones { Origen = 284, Destino = 285, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 285, Destino = 284, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 302, Destino = 303, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 303, Destino = 302, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 304, Destino = 305, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 305, Destino = 304, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 150, Destino = 99, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 561, Destino = 563, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 563, Destino = 561, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 32, Destino = 579, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 32, Destino = 577, iTicks = 0, bSincronizada = true }, 
new TTablaTransiciones { Origen = 32, Destino = 447, iTicks = 0, bSincronizada = true } 
		
  };

  /// <summary>
  /// Four rows, all with bSincronizada false. Origen 32 and 447 both lead to Destino 5 and 6. Rows
  /// from 32 carry iTicks 3 and rows from 447 carry iTicks 0. That follows the pattern of 447
  /// elsewhere: every row in the file with 447 as Origen or Destino has iTicks 0. An example is the
  /// 32→447 row in TablaLibreLibre.
  /// </summary>
  public static TTablaTransiciones[]        TablaLibreGiro = {

new TTablaTransiciones { Origen = 32, Destino = 5, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 32, Destino = 6, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 447, Destino = 5, iTicks = 0, bSincronizada = false }, 
new TTablaTransiciones { Origen = 447, Destino = 6, iTicks = 0, bSincronizada = false } 
		
  };

  /// <summary>
  /// Eight rows, all with bSincronizada false. Origen 32 reaches 22, 1 and 21. Origen 447 reaches
  /// only 1 and 22, with iTicks 0. The Origen values 251, 318 and 261 each have a single row with
  /// iTicks 5. Some rows have a reversed partner in TablaAvanceLibre. For example, 318→43 here
  /// pairs with 43→318 there, and 32→22 here with 22→32 there. Changing a number on one side leaves
  /// its partner unchanged.
  /// </summary>
  public static TTablaTransiciones[]        TablaLibreAvance = {

new TTablaTransiciones { Origen = 251, Destino = 39, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 32, Destino = 22, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 32, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 32, Destino = 21, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 318, Destino = 43, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 261, Destino = 38, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 447, Destino = 1, iTicks = 0, bSincronizada = false }, 
new TTablaTransiciones { Origen = 447, Destino = 22, iTicks = 0, bSincronizada = false } 
		
  };

  /// <summary>
  /// Twelve rows, all with bSincronizada false. Every row has iTicks 5 except 687→30, which has 0.
  /// Six Origen values, 850 through 854 and 761, all lead to Destino 1. Redirecting that group
  /// therefore means editing six rows. Origen 75 is the only Origen with two rows here, to 21 and
  /// to 5. The 561→8 and 318→9 rows reach Destino values that are Origen values in
  /// TablaQuietoAvance.
  /// </summary>
  public static TTablaTransiciones[]        TablaLibreQuieto = {

new TTablaTransiciones { Origen = 32, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 561, Destino = 8, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 318, Destino = 9, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 75, Destino = 21, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 75, Destino = 5, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 687, Destino = 30, iTicks = 0, bSincronizada = false }, 
new TTablaTransiciones { Origen = 850, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 851, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 852, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 853, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 854, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 761, Destino = 1, iTicks = 5, bSincronizada = false } 
		
  };

  /// <summary>
  /// Thirty-three rows, all with bSincronizada false. The rows 22→32, 26→32 and 27→32 each appear
  /// twice with identical values: once at the top and once near the end. Editing only one copy
  /// would leave two different rows for the same pair. The iTicks values are 0 on each row to 577
  /// (from 22, 1 and 21), 10 on 30→561, 8 on 39→261 and 7 on 43→318 and 44→318. Also 4 on 35→334, 3
  /// on the rows to 326 and on 30→639, and 5 on the rest.
  /// </summary>
  public static TTablaTransiciones[]        TablaAvanceLibre = {

new TTablaTransiciones { Origen = 26, Destino = 32, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 27, Destino = 32, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 22, Destino = 32, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 29, Destino = 32, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 22, Destino = 577, iTicks = 0, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 577, iTicks = 0, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 215, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 577, iTicks = 0, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 215, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 22, Destino = 215, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 251, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 251, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 22, Destino = 251, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 30, Destino = 561, iTicks = 10, bSincronizada = false }, 
new TTablaTransiciones { Origen = 41, Destino = 561, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 42, Destino = 561, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 41, Destino = 560, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 42, Destino = 560, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 32, Destino = 280, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 32, Destino = 279, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 35, Destino = 334, iTicks = 4, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 326, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 326, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 22, Destino = 326, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 43, Destino = 318, iTicks = 7, bSincronizada = false }, 
new TTablaTransiciones { Origen = 44, Destino = 318, iTicks = 7, bSincronizada = false }, 
new TTablaTransiciones { Origen = 39, Destino = 261, iTicks = 8, bSincronizada = false }, 
new TTablaTransiciones { Origen = 38, Destino = 263, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 53, Destino = 34, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 22, Destino = 32, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 26, Destino = 32, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 27, Destino = 32, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 30, Destino = 639, iTicks = 3, bSincronizada = false } 
		
  };

  /// <summary>
  /// Nineteen rows, every one with iTicks 3 and bSincronizada false. Two rows, 1→1 and 19→19, have
  /// equal Origen and Destino. Origen 1 and 21 share the same four targets, 1, 2, 5 and 6. Origen
  /// 16, 18, 19, 17 and 45 have two targets each, and 38 has a single row to 11. Apart from 1 and
  /// 21, each Origen here also appears as a Destino in TablaQuietoAvance. For example, 25→16 there
  /// meets 16→12 here.
  /// </summary>
  public static TTablaTransiciones[]        TablaAvanceGiro = {

new TTablaTransiciones { Origen = 1, Destino = 1, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 2, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 5, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 6, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 1, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 2, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 5, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 6, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 16, Destino = 12, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 16, Destino = 13, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 18, Destino = 16, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 18, Destino = 17, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 19, Destino = 18, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 19, Destino = 19, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 17, Destino = 14, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 17, Destino = 15, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 45, Destino = 20, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 45, Destino = 21, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 38, Destino = 11, iTicks = 3, bSincronizada = false } 
		
  };

  /// <summary>
  /// Fifty rows, the largest table in the file. bSincronizada is true on every row except four,
  /// which form the two-way pairs 31↔33 and 35↔36. Origen 1 and 21 share a six-target pattern: each
  /// other, 22, 20, 29, 13 and 12. The rows to 22, 13 and 12 carry iTicks 3, and the others carry
  /// 5. The rows 26→22 and 27→22 carry 10, the highest count in this table. Other two-way pairs are
  /// 43↔44, 41↔42 and 39↔40.
  /// </summary>
  public static TTablaTransiciones[]        TablaAvanceAvance = {

new TTablaTransiciones { Origen = 1, Destino = 22, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 21, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 20, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 29, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 13, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 12, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 21, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 21, Destino = 22, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 21, Destino = 20, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 21, Destino = 29, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 21, Destino = 13, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 21, Destino = 12, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 43, Destino = 44, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 44, Destino = 43, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 13, Destino = 1, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 13, Destino = 21, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 13, Destino = 15, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 12, Destino = 21, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 12, Destino = 14, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 31, Destino = 33, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 33, Destino = 31, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 35, Destino = 36, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 36, Destino = 35, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 15, Destino = 22, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 15, Destino = 13, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 14, Destino = 22, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 14, Destino = 12, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 29, Destino = 22, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 29, Destino = 20, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 20, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 20, Destino = 21, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 20, Destino = 29, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 22, Destino = 29, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 22, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 22, Destino = 21, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 22, Destino = 15, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 22, Destino = 14, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 22, Destino = 53, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 41, Destino = 30, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 42, Destino = 30, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 41, Destino = 42, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 42, Destino = 41, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 39, Destino = 40, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 40, Destino = 39, iTicks = 3, bSincronizada = true }, 
new TTablaTransiciones { Origen = 26, Destino = 22, iTicks = 10, bSincronizada = true }, 
new TTablaTransiciones { Origen = 27, Destino = 22, iTicks = 10, bSincronizada = true }, 
new TTablaTransiciones { Origen = 26, Destino = 29, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 27, Destino = 29, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 26, Destino = 53, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 27, Destino = 53, iTicks = 5, bSincronizada = true } 
		
  };

  /// <summary>
  /// Forty-one rows. Only the four rows to 1 from 13, 12, 15 and 14 have bSincronizada true. Origen
  /// 41 and 42 each have three rows, to 8, 5 and 11. Origen 40 has two: 31 with iTicks 3 and 1 with
  /// iTicks 5. Many rows reverse a row in TablaQuietoAvance, for example 43→9 and 44→9 here against
  /// 9→43 and 9→44 there. Likewise 16→25 against 25→16, and 59→32 and 60→32 against 32→60 and
  /// 32→59. iTicks is 7 for Origen 43, 44 and 45, and 4 for 59 and 60.
  /// </summary>
  public static TTablaTransiciones[]        TablaAvanceQuieto = {

new TTablaTransiciones { Origen = 1, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 20, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 7, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 21, Destino = 7, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 20, Destino = 7, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 31, Destino = 11, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 33, Destino = 11, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 35, Destino = 12, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 36, Destino = 12, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 32, Destino = 13, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 34, Destino = 13, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 22, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 29, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 26, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 27, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 41, Destino = 8, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 42, Destino = 8, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 30, Destino = 5, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 38, Destino = 14, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 41, Destino = 5, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 42, Destino = 5, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 43, Destino = 9, iTicks = 7, bSincronizada = false }, 
new TTablaTransiciones { Origen = 44, Destino = 9, iTicks = 7, bSincronizada = false }, 
new TTablaTransiciones { Origen = 45, Destino = 10, iTicks = 7, bSincronizada = false }, 
new TTablaTransiciones { Origen = 16, Destino = 25, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 18, Destino = 27, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 19, Destino = 28, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 17, Destino = 26, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 39, Destino = 31, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 40, Destino = 31, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 40, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 13, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 12, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 15, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 14, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 41, Destino = 11, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 42, Destino = 11, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 33, Destino = 8, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 59, Destino = 32, iTicks = 4, bSincronizada = false }, 
new TTablaTransiciones { Origen = 60, Destino = 32, iTicks = 4, bSincronizada = false } 
		
  };

  /// <summary>
  /// Forty-two rows. Every row but the last has iTicks 5 and bSincronizada true. The last row has
  /// every field zero or false, the only such row in the file. Rows with Origen 1 to 7 lead only to
  /// Destino 1 to 7. Rows with Origen 8 to 10 lead only to 8 to 11. No row crosses between these
  /// two groups. Destino 11 never appears as an Origen here. Origen 1 and 4 have six targets, 2, 3,
  /// 5 and 6 have five, and 7 has only two, 1 and 4.
  /// </summary>
  public static TTablaTransiciones[]        TablaAvanceAnimalAvanceAnimal = {

new TTablaTransiciones { Origen = 1, Destino = 2, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 3, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 7, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 4, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 5, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 1, Destino = 6, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 8, Destino = 9, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 8, Destino = 10, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 8, Destino = 11, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 9, Destino = 8, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 9, Destino = 10, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 10, Destino = 8, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 10, Destino = 9, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 2, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 2, Destino = 3, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 2, Destino = 4, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 2, Destino = 5, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 2, Destino = 6, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 3, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 3, Destino = 2, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 3, Destino = 4, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 3, Destino = 5, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 3, Destino = 6, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 7, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 7, Destino = 4, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 4, Destino = 5, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 4, Destino = 6, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 4, Destino = 7, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 4, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 4, Destino = 2, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 4, Destino = 3, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 5, Destino = 4, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 5, Destino = 6, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 5, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 5, Destino = 2, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 5, Destino = 3, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 6, Destino = 4, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 6, Destino = 5, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 6, Destino = 1, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 6, Destino = 2, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 6, Destino = 3, iTicks = 5, bSincronizada = true }, 
new TTablaTransiciones { Origen = 0, Destino = 0, iTicks = 0, bSincronizada = false } 
		
  };

  /// <summary>
  /// Seven rows: Origen 1 through 7 each appear once, all with Destino 1 and bSincronizada false.
  /// iTicks is 10 for Origen 1 to 3 and 15 for Origen 4 to 7. No row has Origen 8 to 11. The second
  /// group of TablaAvanceAnimalAvanceAnimal therefore has no entry in this table.
  /// </summary>
  public static TTablaTransiciones[]        TablaAvanceAnimalQuietoAnimal = {

new TTablaTransiciones { Origen = 1, Destino = 1, iTicks = 10, bSincronizada = false }, 
new TTablaTransiciones { Origen = 2, Destino = 1, iTicks = 10, bSincronizada = false }, 
new TTablaTransiciones { Origen = 3, Destino = 1, iTicks = 10, bSincronizada = false }, 
new TTablaTransiciones { Origen = 4, Destino = 1, iTicks = 15, bSincronizada = false }, 
new TTablaTransiciones { Origen = 5, Destino = 1, iTicks = 15, bSincronizada = false }, 
new TTablaTransiciones { Origen = 6, Destino = 1, iTicks = 15, bSincronizada = false }, 
new TTablaTransiciones { Origen = 7, Destino = 1, iTicks = 15, bSincronizada = false } 
		
  };

  /// <summary>
  /// Ten rows, all with bSincronizada false. Origen 1 and 7 share three targets: 577 with iTicks 0,
  /// 251 with 5 and 326 with 3. These are the same counts that 1, 21 and 22 carry to those targets
  /// in TablaAvanceLibre. Origen 5 goes to 561 with 10 and to 639 with 3, the same counts 30 has
  /// for those targets there. 12→334 with 4 matches 35→334 there. Only 11→581 has no matching
  /// Destino in TablaAvanceLibre.
  /// </summary>
  public static TTablaTransiciones[]        TablaQuietoLibre = {

new TTablaTransiciones { Origen = 1, Destino = 577, iTicks = 0, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 251, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 5, Destino = 561, iTicks = 10, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 326, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 7, Destino = 577, iTicks = 0, bSincronizada = false }, 
new TTablaTransiciones { Origen = 7, Destino = 251, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 7, Destino = 326, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 5, Destino = 639, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 11, Destino = 581, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 12, Destino = 334, iTicks = 4, bSincronizada = false } 
		
  };

  /// <summary>
  /// Two rows, the smallest table: Origen 14 and 15 both lead to 11, with iTicks 3 and
  /// bSincronizada false. Both Origen values also lead to 38 in TablaQuietoAvance.
  /// </summary>
  public static TTablaTransiciones[]        TablaQuietoGiro = {

new TTablaTransiciones { Origen = 14, Destino = 11, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 15, Destino = 11, iTicks = 3, bSincronizada = false } 
		
  };

  /// <summary>
  /// Thirty-two rows, all with bSincronizada false. Origen 1 and 7 each reach the same five
  /// targets, 1, 21, 20, 22 and 29, with iTicks 5. The rows from 9 and 10 carry 10. The rows from
  /// 25 through 28 and from 31 carry 3. Most rows reverse a row in TablaAvanceQuieto. For example,
  /// 13→32 and 13→34 here pair with 32→13 and 34→13 there, and 8→41 pairs with 41→8. 1→1 appears in
  /// both tables.
  /// </summary>
  public static TTablaTransiciones[]        TablaQuietoAvance = {

new TTablaTransiciones { Origen = 9, Destino = 43, iTicks = 10, bSincronizada = false }, 
new TTablaTransiciones { Origen = 9, Destino = 44, iTicks = 10, bSincronizada = false }, 
new TTablaTransiciones { Origen = 10, Destino = 45, iTicks = 10, bSincronizada = false }, 
new TTablaTransiciones { Origen = 8, Destino = 41, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 8, Destino = 42, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 11, Destino = 31, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 11, Destino = 33, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 12, Destino = 35, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 12, Destino = 36, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 13, Destino = 32, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 13, Destino = 34, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 21, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 20, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 22, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 29, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 7, Destino = 1, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 7, Destino = 21, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 7, Destino = 20, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 7, Destino = 22, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 7, Destino = 29, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 5, Destino = 30, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 14, Destino = 38, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 15, Destino = 38, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 25, Destino = 16, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 27, Destino = 18, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 28, Destino = 19, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 26, Destino = 17, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 31, Destino = 39, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 31, Destino = 40, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 32, Destino = 60, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 32, Destino = 59, iTicks = 5, bSincronizada = false } 
		
  };

  /// <summary>
  /// Five rows, all with bSincronizada false. Two pairs run both ways with iTicks 5: 21↔5 and 8↔11.
  /// The remaining row, 8→30, carries 6, the only 6 anywhere in the file. Origen 8 is therefore the
  /// only Origen here with two rows.
  /// </summary>
  public static TTablaTransiciones[]        TablaQuietoQuieto = {

new TTablaTransiciones { Origen = 21, Destino = 5, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 5, Destino = 21, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 8, Destino = 11, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 11, Destino = 8, iTicks = 5, bSincronizada = false }, 
new TTablaTransiciones { Origen = 8, Destino = 30, iTicks = 6, bSincronizada = false } 
		
  };

  /// <summary>
  /// Eleven rows, all with iTicks 3 and bSincronizada false. Origen 1 leads to each of 1 through 7,
  /// and Origen 2 to each of 8 through 11. These are exactly the two groups of
  /// TablaAvanceAnimalAvanceAnimal, so each Origen here opens onto one group. A Destino added to
  /// either group there may need a row here too.
  /// </summary>
  public static TTablaTransiciones[]        TablaQuietoAnimalAvanceAnimal = {

new TTablaTransiciones { Origen = 1, Destino = 1, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 2, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 3, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 4, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 5, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 6, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 1, Destino = 7, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 2, Destino = 8, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 2, Destino = 9, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 2, Destino = 10, iTicks = 3, bSincronizada = false }, 
new TTablaTransiciones { Origen = 2, Destino = 11, iTicks = 3, bSincronizada = false } 
		
  };


/// <summary>
/// The constructor sets nothing, so an instance holds no data of its own. Creating one does not
/// re-run the table initializers, which belong to the type and run only once.
/// </summary>
public				TransicionesPorDefecto() {}
};
