/*
 * Static lookup tables for the notebook. mainCategories gives each category a title key followed
 * by the entry keys that the contents page turns into rows. noteBookData holds, under integer keys
 * 1 to 4, one NoteBookData per entry. objectiveData expands a prefix and a count into numbered
 * objective keys through ObjectiveData. GetCategoryAndItemFromOriginalGame searches noteBookData
 * to turn an item key into a category number and a zero-based item index.
 */
using System.Collections.Generic;

/// <summary>
/// Generates a sequence of numbered keys from one prefix when constructed.
/// </summary>
public class ObjectiveData
{
    /// <summary>
    /// Filled only by the constructor, in ascending number order.
    /// </summary>
    public List<string> objectiveStrings = new List<string>();

    public ObjectiveData(string key, int objectiveCount)
    {
        // Numbers are 1-based and padded to two digits. ("TU01_00", 3) gives TU01_0001, TU01_0002
        // and TU01_0003. At i = 9 the number is "10" with no padding, and counts over 99 give
        // three-digit numbers.
        for (var i = 0; i < objectiveCount; i++)
        {
            objectiveStrings.Add(key + (i < 9 ? "0" + (i + 1) : (i + 1).ToString()));
        }
    }
}

public static class NoteBookEntries
{
    /// <summary>
    /// Element 0 of each array is the page title and never becomes a row; every other element
    /// becomes a row whose id is its array index. After the title, Weapons, Equipment,
    /// CommandoTechniques and General hold 20, 21, 20 and 17 entries. These match the lengths of
    /// noteBookData lists 1 to 4, and a row passes id - 1 to the info page. MainMenu rows 1 to 4
    /// open categories 1 to 4 by row index, so reordering them changes which category each row
    /// opens.
    /// </summary>
    public static Dictionary<NotebookCategory, string[]> mainCategories = new Dictionary<NotebookCategory, string[]>
    {
        { NotebookCategory.MainMenu, new string[] 
            {
            "MANUAL_MENUPRIN_1",
            "MANUAL_MENUPRIN_2",
            "MANUAL_MENUPRIN_3",
            "MANUAL_MENUPRIN_4",
            "MANUAL_MENUPRIN_5"
            }
        },
        { NotebookCategory.Weapons, new string[]
            {
            "MANUAL_ARMAS_1",
            "MANUAL_ARMAS_2",
            "MANUAL_ARMAS_3",
            "MANUAL_ARMAS_4",
            "MANUAL_ARMAS_5",
            "MANUAL_ARMAS_6",
            "MANUAL_ARMAS_7",
            "MANUAL_ARMAS_8",
            "MANUAL_ARMAS_9",
            "MANUAL_ARMAS_10",
            "MANUAL_ARMAS_11",
            "MANUAL_ARMAS_12",
            "MANUAL_ARMAS_13",
            "MANUAL_ARMAS_14",
            "MANUAL_ARMAS_15",
            "MANUAL_ARMAS_16",
            "MANUAL_ARMAS_17",
            "MANUAL_ARMAS_18",
            "MANUAL_ARMAS_19",
            "MANUAL_ARMAS_20",
            "MANUAL_ARMAS_21"
            }
        },
        { NotebookCategory.Equipment, new string[]
            {
            "MANUAL_EQUIPAMIENTO_1",
            "MANUAL_EQUIPAMIENTO_2",
            "MANUAL_EQUIPAMIENTO_3",
            "MANUAL_EQUIPAMIENTO_4",
            "MANUAL_EQUIPAMIENTO_5",
            "MANUAL_EQUIPAMIENTO_6",
            "MANUAL_EQUIPAMIENTO_7",
            "MANUAL_EQUIPAMIENTO_8",
            "MANUAL_EQUIPAMIENTO_9",
            "MANUAL_EQUIPAMIENTO_10",
            "MANUAL_EQUIPAMIENTO_11",
            "MANUAL_EQUIPAMIENTO_12",
            "MANUAL_EQUIPAMIENTO_13",
            "MANUAL_EQUIPAMIENTO_14",
            "MANUAL_EQUIPAMIENTO_15",
            "MANUAL_EQUIPAMIENTO_16",
            "MANUAL_EQUIPAMIENTO_17",
            "MANUAL_EQUIPAMIENTO_18",
            "MANUAL_EQUIPAMIENTO_19",
            "MANUAL_EQUIPAMIENTO_20",
            "MANUAL_EQUIPAMIENTO_21",
            "MANUAL_EQUIPAMIENTO_22"
            }
        },
        { NotebookCategory.CommandoTechniques, new string[]
            {
            "MANUAL_TECNICAS_DE_COMANDO_1",
            "MANUAL_TECNICAS_DE_COMANDO_2",
            "MANUAL_TECNICAS_DE_COMANDO_3",
            "MANUAL_TECNICAS_DE_COMANDO_4",
            "MANUAL_TECNICAS_DE_COMANDO_5",
            "MANUAL_TECNICAS_DE_COMANDO_6",
            "MANUAL_TECNICAS_DE_COMANDO_7",
            "MANUAL_TECNICAS_DE_COMANDO_8",
            "MANUAL_TECNICAS_DE_COMANDO_9",
            "MANUAL_TECNICAS_DE_COMANDO_10",
            "MANUAL_TECNICAS_DE_COMANDO_11",
            "MANUAL_TECNICAS_DE_COMANDO_12",
            "MANUAL_TECNICAS_DE_COMANDO_13",
            "MANUAL_TECNICAS_DE_COMANDO_14",
            "MANUAL_TECNICAS_DE_COMANDO_15",
            "MANUAL_TECNICAS_DE_COMANDO_16",
            "MANUAL_TECNICAS_DE_COMANDO_17",
            "MANUAL_TECNICAS_DE_COMANDO_18",
            "MANUAL_TECNICAS_DE_COMANDO_19",
            "MANUAL_TECNICAS_DE_COMANDO_20",
            "MANUAL_TECNICAS_DE_COMANDO_21"
            }
        },
        { NotebookCategory.General, new string[]
            {
            "MANUAL_GENERALES_1",
            "MANUAL_GENERALES_3",   
            "MANUAL_GENERALES_4",
            "MANUAL_GENERALES_6", 
            "MANUAL_GENERALES_7",
            "MANUAL_GENERALES_9", 
            "MANUAL_GENERALES_10", 
            "MANUAL_GENERALES_11",
            "MANUAL_GENERALES_12", 
            "MANUAL_GENERALES_13", 
            "MANUAL_GENERALES_14", 
            "MANUAL_GENERALES_15",
            "MANUAL_GENERALES_16", 
            "MANUAL_GENERALES_17",
            "MANUAL_PUNYO_2",
            "MANUAL_PUNYO_3",
            "MANUAL_PUNYO_4",
            "MANUAL_CABLE_1"
            }
        }
    };

    /// <summary>
    /// Maps an identifier to its generated objective keys. The prefix given to ObjectiveData need
    /// not equal the dictionary key: "SB" yields SB_SN01 to SB_SN15. MISSING_17 and MISSING_18 map
    /// to null, so a successful lookup can still return null and the result must be checked.
    /// </summary>
    public static Dictionary<string, ObjectiveData> objectiveData = new Dictionary<string, ObjectiveData>
    {
        { "TU01", new ObjectiveData("TU01_00", 6) },
        { "TU02", new ObjectiveData("TU02_00", 6) },
        { "TU03", new ObjectiveData("TU03_00", 8) },
        { "TU04", new ObjectiveData("TU04_00", 6) },
        { "TU05", new ObjectiveData("TU05_00", 7) },
        { "PA", new ObjectiveData("PA_00", 6) },
        { "CZ", new ObjectiveData("CZ_CZ", 7) },
        { "BU", new ObjectiveData("BU_BU", 6) },
        { "IS", new ObjectiveData("IS_IS", 9) },
        { "KW", new ObjectiveData("KW_KW", 8) },
        { "RY", new ObjectiveData("RY_RY", 11) },
        { "SH", new ObjectiveData("SH_00", 4) },
        { "TK", new ObjectiveData("TK_00", 6) },
        { "HL", new ObjectiveData("HL_HL", 12) },
        { "PT", new ObjectiveData("PT_PT", 9) },
        { "SB", new ObjectiveData("SB_SN", 15) },
        { "SB_NOCTURNA", new ObjectiveData("SB_NOCTURNA_SB", 12) },
        { "MISSING_17", null },
        { "MISSING_18", null },
        { "TU01A", new ObjectiveData("TU1A_00", 6) },
        { "TU01J", new ObjectiveData("TU1J_00", 6) },
        { "ITK", new ObjectiveData("ITK_00", 4) }
    };
    /// <summary>
    /// Keyed by category 1 to 4, with no entry for 0. Each entry's list position is the zero-based
    /// item index that GetCategoryAndItemFromOriginalGame returns, so inserting or reordering
    /// entries shifts every later index.
    /// </summary>
    public static Dictionary<int, List<NoteBookData>> noteBookData = new Dictionary<int, List<NoteBookData>>
    {
        {
            1, new List<NoteBookData>
            {
                new NoteBookData("Pistola", 10),
                new NoteBookData("Bazooka", 3),
                new NoteBookData("Bomba_Activable", 4),
                new NoteBookData("Cuchillo", 4),
                new NoteBookData("Granada", 5),
                new NoteBookData("Rifle_Corto", 8),
                new NoteBookData("Rifle_Francotirador", 9),
                new NoteBookData("Metralleta", 4),
                new NoteBookData("Mina_AntiPersonal", 4),
                new NoteBookData("Mina_Antitanque", 3),
                new NoteBookData("Bomba_Tiempo", 4),
                new NoteBookData("Trampa_Cable", 4),
                new NoteBookData("Arpon", 4),
                new NoteBookData("Lanzallamas", 4),
                new NoteBookData("Bomba_Humo", 4),
                new NoteBookData("Trampa_Bomba", 3),
                new NoteBookData("Molotov", 3),
                new NoteBookData("Granada_Gas", 3),
                new NoteBookData("Cepo", 3),
                new NoteBookData("Trampa_Garfio", 4)
            }
        },
        {
            2, new List<NoteBookData>
            {
                new NoteBookData("Cizallas", 4),
                new NoteBookData("Botiquin", 4),
                new NoteBookData("Armarios", 3),
                new NoteBookData("Cajas", 4),
                new NoteBookData("Detector_De_Minas", 3),
                new NoteBookData("Escala_Portatil", 4),
                new NoteBookData("Ganzua", 4),
                new NoteBookData("Prismaticos", 4),
                new NoteBookData("Radio", 4),
                new NoteBookData("Rata", 4),
                new NoteBookData("Senyuelo", 4),
                new NoteBookData("Soplete", 3),
                new NoteBookData("Tabaco", 3),
                new NoteBookData("Traje_Buceo", 3),
                new NoteBookData("Lata_Comida", 3),
                new NoteBookData("Llaves", 4),
                new NoteBookData("Barra_Labios", 3),
                new NoteBookData("Silbato", 3),
                new NoteBookData("Garfio", 5),
                new NoteBookData("Uniforme_Aleman", 4),
                new NoteBookData("Narcoticos", 3)
            }
        },
        {
            3, new List<NoteBookData>
            {
                new NoteBookData("AceChar", 3),
                new NoteBookData("Punyo", 4),
                new NoteBookData("Coger", 4),
                new NoteBookData("Aliados", 4),
                new NoteBookData("Bucear", 4),
                new NoteBookData("Poste", 5),
                new NoteBookData("Escabullirse_Por_Agujero", 3),
                new NoteBookData("Enterrarse", 4),
                new NoteBookData("Salir_Por_Ventana", 4),
                new NoteBookData("Escalar", 4),
                new NoteBookData("Escondite", 3),
                new NoteBookData("Nadar", 4),
                new NoteBookData("Pegarse_A_Pared", 4),
                new NoteBookData("Distraer", 3),
                new NoteBookData("Ladrar", 4),
                new NoteBookData("Esconder_Cadaveres", 4),
                new NoteBookData("Conducir", 4),
                new NoteBookData("Apostarse", 4),
                new NoteBookData("Seduccion", 4),
                new NoteBookData("Arrojar_Botella", 3),
            }
        },
        {
            4, new List<NoteBookData>
            {
                new NoteBookData("Agacharse_Levantarse", 3),
                new NoteBookData("Alemanes", 4),
                new NoteBookData("Escala", 4),
                new NoteBookData("Examinar", 4),
                new NoteBookData("Inventario", 4),
                new NoteBookData("Mapa", 3),
                new NoteBookData("MultiSeleccion", 4),
                new NoteBookData("Puerta", 4),
                new NoteBookData("Seleccion_De_Comandos", 4),
                new NoteBookData("Testigo", 3),
                new NoteBookData("Ventana", 4),
                new NoteBookData("Barriles", 4),
                new NoteBookData("Frio", 3),
                new NoteBookData("Atar_&_Amordazar", 4),
                new NoteBookData("Golpear_Botella", 4),
                new NoteBookData("Golpear_Pared", 3),
                new NoteBookData("Cable", 4)
            }
        }
    };

    /// <summary>
    /// Returns {category, index} for the first entry whose itemKey, in invariant upper case, equals
    /// originalGameID exactly, searching categories 1 to 4 in order. The argument is not recased,
    /// so it must already be upper case: "PISTOLA" matches an itemKey of "Pistola", but "Pistola"
    /// matches nothing. Returns null when nothing matches.
    /// </summary>
    public static int[] GetCategoryAndItemFromOriginalGame(string originalGameID)
    {
        // The bounds are fixed at keys 1 to 4, and each key must exist, because the indexer throws
        // KeyNotFoundException for a missing key.
        for (var i = 1; i < 5; i++)
            {
                for (var j = 0; j < noteBookData[i].Count; j++)
                {
                    // Invariant casing makes the comparison independent of the current culture.
                    if (noteBookData[i][j].itemKey.ToUpperInvariant() == originalGameID)
                        return new int[] { i, j };
                }
            }

            // Returns null rather than an empty array, so callers test for null before reading
            // elements 0 and 1.
            return null;
    }
}
