/*
 * Gives a two-way lookup between uniform type ids and their macro name strings. Both lookups scan
 * one static table linearly and return the first entry that matches. An id missing from the table
 * yields null. An unmatched string yields ID_UNIFORME_NULL, so callers cannot tell an unknown name
 * apart from the string paired with that id. Each id and each string appears only once in the
 * table, so a lookup in one direction followed by one in the other returns the starting value.
 */
using UnityEngine;


public class TTiposUniformeClass
{
    /// <summary>
    /// The order of entries matters only if a duplicate id or string is added, because the first
    /// match would then win. The string paired with ID_UNIFORME_MECANICO_JAPO is
    /// "UNIFORME_JAPO_MECANICO", in a different word order from the id. Lookups by name must
    /// therefore use the exact strings written here, not strings built from the id names. The last
    /// entry gives ID_UNIFORME_NULL a string of its own.
    /// </summary>
    private static TCorrespondenciaTipoUniformeMacro[] TablaCorrespondenciasTipoUniformeMacro = new TCorrespondenciaTipoUniformeMacro[]
    {
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_METRALLERO, szMacro = "UNIFORME_METRALLERO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_FUSILERO, szMacro = "UNIFORME_FUSILERO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_FRANCOTIRADOR, szMacro = "UNIFORME_FRANCOTIRADOR"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_CABO, szMacro = "UNIFORME_CABO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_OFICIAL, szMacro = "UNIFORME_OFICIAL"},

        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_METRALLERO_JAPO, szMacro = "UNIFORME_METRALLERO_JAPO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_FUSILERO_JAPO, szMacro = "UNIFORME_FUSILERO_JAPO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_CABO_JAPO, szMacro = "UNIFORME_CABO_JAPO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_OFICIAL_JAPO, szMacro = "UNIFORME_OFICIAL_JAPO"},

        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_JAPO_RASO, szMacro = "UNIFORME_JAPO_RASO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_JAPO_INFANTE, szMacro = "UNIFORME_JAPO_INFANTE"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_JAPO_MARINERO, szMacro = "UNIFORME_JAPO_MARINERO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_JAPO_ALMIRANTE, szMacro = "UNIFORME_JAPO_ALMIRANTE"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_JAPO_CASCO, szMacro = "UNIFORME_JAPO_CASCO"},

        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_JAPO_FRANCO, szMacro = "UNIFORME_JAPO_FRANCO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_CARCELERO_JAPO, szMacro = "UNIFORME_CARCELERO_JAPO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_MECANICO_JAPO, szMacro = "UNIFORME_JAPO_MECANICO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_PILOTO_JAPO, szMacro = "UNIFORME_PILOTO_JAPO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_VIGIA_JAPO, szMacro = "UNIFORME_VIGIA_JAPO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_JAPO_IGNIFUGO, szMacro = "UNIFORME_JAPO_IGNIFUGO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_JAPO_CURRITO, szMacro = "UNIFORME_JAPO_CURRITO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_CANIONERO_JAPO, szMacro = "UNIFORME_CANIONERO_JAPO"},

        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_SOLDADO_SS, szMacro = "UNIFORME_SOLDADO_SS"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_OFICIAL_SS, szMacro = "UNIFORME_OFICIAL_SS"},

        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_GRANADERO, szMacro = "UNIFORME_GRANADERO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_METRALLERO_NIEVE, szMacro = "UNIFORME_METRALLERO_NIEVE"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_FUSILERO_NIEVE, szMacro = "UNIFORME_FUSILERO_NIEVE"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_FRANCOTIRADOR_NIEVE, szMacro = "UNIFORME_FRANCOTIRADOR_NIEVE"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_CABO_NIEVE, szMacro = "UNIFORME_CABO_NIEVE"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_OFICIAL_NIEVE, szMacro = "UNIFORME_OFICIAL_NIEVE"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_MECANICO, szMacro = "UNIFORME_MECANICO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_CORONEL, szMacro = "UNIFORME_CORONEL"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_SANITARIO, szMacro = "UNIFORME_SANITARIO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_MARINERO, szMacro = "UNIFORME_MARINERO"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_SS, szMacro = "UNIFORME_SS"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_ALMIRANTE, szMacro = "UNIFORME_ALMIRANTE"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_OFICINISTA, szMacro = "UNIFORME_OFICINISTA"},
        new TCorrespondenciaTipoUniformeMacro {TipoUniforme = TTiposUniforme.ID_UNIFORME_NULL, szMacro = ""},
    };


    /// <summary>
    /// Returns the string of the first entry whose id equals the argument. Ids outside the table
    /// return null, so callers must check the result before using it. ID_UNIFORME_NULL does have an
    /// entry, so it returns that entry's string rather than null.
    /// </summary>
    public static string GetNombreMacroPorIdTipoUniforme(TTiposUniforme TipoUniforme)
    {
        for (int i = 0; i < TablaCorrespondenciasTipoUniformeMacro.Length; ++i)
        {
            // The comparison is plain enum equality, so each id needs its own table entry to be
            // found.
            if (TablaCorrespondenciasTipoUniformeMacro[i].TipoUniforme == TipoUniforme)
                return TablaCorrespondenciasTipoUniformeMacro[i].szMacro;
        }
        // Reached only for an id with no entry in the table.
        return null;
    }

    /// <summary>
    /// Returns the id of the first entry whose string matches the argument under Base.strcmp. Every
    /// string in the table is distinct, so at most one entry can match.
    /// </summary>
    public static TTiposUniforme GetIdTipoUniformePorNombreMacro(string szMacro)
    {
        for (int i = 0; i < TablaCorrespondenciasTipoUniformeMacro.Length; ++i)
        {
            // An entry counts as a match only when Base.strcmp returns 0, so the test follows a
            // strcmp-style result rather than a boolean.
            if (Base.strcmp(TablaCorrespondenciasTipoUniformeMacro[i].szMacro, szMacro) == 0)
                return TablaCorrespondenciasTipoUniformeMacro[i].TipoUniforme;
        }
        // An unmatched name falls back to ID_UNIFORME_NULL, the same id as the table's last entry.
        // A caller that needs to reject unknown names must therefore test for that id explicitly.
        return TTiposUniforme.ID_UNIFORME_NULL;
    }

}
