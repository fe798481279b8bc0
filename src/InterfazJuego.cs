/*
 * Gives every interface element and interface group a numeric id and a text name, and converts
 * between them. The enums IdElem.Val and IdGrupo.Val number the ids from zero, and ElemsInterfaz
 * keeps two string tables in which position i holds the name of id i, so enum order and table
 * order must stay in step. Name lookups scan a table linearly and return the null id when nothing
 * matches, while GetNombreDeIdElem indexes the element table directly after guarding its bounds.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Wraps the element enum so its values are written IdElem.Val.X.
/// </summary>
public class IdElem
{
    /// <summary>
    /// Values run from 0 for ELEM_NULO to 167 for DOCK_FONDOSCARAS, so NUM_ELEMS is 168; each value
    /// is also the index of its name in s_apszTablaElems, so a new entry must be inserted at the
    /// same position there.
    /// </summary>
    public enum Val
    {
        ELEM_NULO,
        ELEM_PISTOLA,
        ELEM_METRALLETA,
        ELEM_RIFLECORTO,
        ELEM_CUCHILLO,
        ELEM_CUCHILLO_LANZABLE,
        ELEM_AGACHARSE,
        ELEM_LEVANTARSE_NORMAL,
        ELEM_LEVANTARSE_SIGILO,
        ELEM_AGACHARSE_LEVANTARSE,
        ELEM_AGACHARSEM,
        ELEM_LEVANTARSEM,
        ELEM_SALIR,
        ELEM_BOMBA,
        ELEM_BOMBA_ACT,
        ELEM_SENUELO,
        ELEM_SENUELOON,
        ELEM_SENUELOOFF,
        ELEM_ZODIAK,
        ELEM_RIFLE,
        ELEM_RIFLE_ASOMADO,
        ELEM_TECLADOON,
        ELEM_TECLADOOFF,
        ELEM_DISFRAZSOLDADO,
        ELEM_DISFRAZCABO,
        ELEM_DISFRAZOFICIAL,
        ELEM_DISFRAZCIVIL,
        ELEM_DISFRAZSOLDADOJAPO,
        ELEM_INSIGNIA,
        ELEM_PINTALABIOS,
        ELEM_ESPIAMIRAR,
        ELEM_ESPIAIRA,
        ELEM_SUMERGIR,
        ELEM_EMERGER,
        ELEM_EXAMINAR,
        ELEM_SELECCIONAR,
        ELEM_PEGARSE,
        ELEM_DESPEGARSE,
        ELEM_BOTELLA,
        ELEM_REPARAR,
        ELEM_GRANADA,
        ELEM_LANZARTABACO,
        ELEM_DETECTOR,
        ELEM_INT_EXT_VEHICULO,
        ELEM_BOTIQUIN,
        ELEM_TENAZAS,
        ELEM_SOPLETE,
        ELEM_LANZALLAMAS,
        ELEM_BAZOOKA,
        ELEM_PRISMATICOS,
        ELEM_SILBATO,
        ELEM_MINA,
        ELEM_MINACONTRACARRO,
        ELEM_PONER_TRAJE_BUZO,
        ELEM_QUITAR_TRAJE_BUZO,
        ELEM_PONER_VESTIDONATACHA,
        ELEM_PONER_VESTIDONATACHA_JAPO,
        ELEM_QUITAR_VESTIDONATACHA,
        ELEM_PONER_TRAJENIEVE,
        ELEM_QUITAR_TRAJENIEVE,
        ELEM_PONER_TRAJE_PRESO,
        ELEM_QUITAR_TRAJE_PRESO,
        ELEM_GANZUA,
        ELEM_JERINGUILLA,
        ELEM_ENTERRARSE,
        ELEM_GOLPEAR,
        ELEM_MOLOTOV,
        ELEM_PEGARSE_A_BICHO,
        ELEM_COMIDAPERRO,
        ELEM_COMIDAPECES,
        ELEM_DISPARAR_ARPON,
        ELEM_ESCALA_ENROLLABLE,
        ELEM_CEPO,
        ELEM_PALA,
        ELEM_CABLETRAMPA,
        ELEM_ARMAS,
        ELEM_ACTUAR,
        ELEM_SOLTAR,
        ELEM_ACCION,
        ELEM_MOCHILA,
        ELEM_MOCHILA_CHUSMA,
        ELEM_BARRADCHA,
        ELEM_OJO,
        ELEM_CAMINO,
        ELEM_COLECCIONARIO,
        ELEM_FONDO_CAMINO,
        ELEM_FONDO_COLECCIONARIO,
        ELEM_CAMARA,
        ELEM_MAPA,
        ELEM_FONDO_OJO,
        ELEM_FONDO_CARAS,
        ELEM_FONDO_BARRA,
        ELEM_CUADERNO,
        ELEM_GESTORCARAS,
        ELEM_CARACOMANDO,
        ELEM_CARAARTIFICIERO,
        ELEM_CARAFRANCOTIRADOR,
        ELEM_CARACONDUCTOR,
        ELEM_CARALANCHERO,
        ELEM_CARAESPIA,
        ELEM_CARANATACHA,
        ELEM_CARARATERO,
        ELEM_CARARYAN,
        ELEM_CARAWHISKY,
        ELEM_CARAWILSON,
        ELEM_LIBRETA,
        ELEM_INTERROGACION,
        ELEM_LIBERAR,
        ELEM_AP_DEPIE,
        ELEM_AP_TUMBADO,
        ELEM_AP_ARRODILLADO,
        ELEM_APVEN,
        ELEM_ATACAR,
        ELEM_NOATACAR,
        ELEM_SCROLLMOCHILA,
        ELEM_SCROLLVARIOS,
        ELEM_SCROLLCARAS,
        ELEM_FIJADORSCROLLMOCHILA,
        ELEM_FIJADORSCROLLVARIOS,
        ELEM_FIJADORSCROLLCARAS,
        ELEM_SCROLLCARASIZDA,
        ELEM_SCROLLCARASDCHA,
        ELEM_TRIBARRAS,
        ELEM_BARRA_VIDA,
        ELEM_CARASELECCIONADA,
        ELEM_CARAMULTIPLE,
        ELEM_CARASINDEFINIR,
        ELEM_MOCHILAARMAS,
        ELEM_MOCHILAACTUAR,
        ELEM_MOCHILASOLTAR,
        ELEM_MOCHILAACCION,
        ELEM_RECBATCH,
        ELEM_PLAYBATCH,
        ELEM_STOPBATCH,
        ELEM_PLAYBATCHGLOBAL,
        ELEM_STOPBATCHGLOBAL,
        ELEM_INTERROGAR,
        ELEM_MUNECO,
        ELEM_APVEN_ALIADO,
        ELEM_LATA_COMIDA,
        ELEM_APOSTAR_NOMAS,
        ELEM_LADRAR_DISTRAER,
        ELEM_NARCOTICOS,
        ELEM_COGER_ZODIAK,
        ELEM_ACTIVADOR_1,
        ELEM_ACTIVADOR_2,
        ELEM_ACTIVADOR_3,
        ELEM_ACTIVADOR_4,
        ELEM_ACTIVADOR_5,
        ELEM_ASOMAR_BUCEANDO,
        ELEM_DESASOMAR_BUCEANDO,
        ELEM_GOLPEAR_CON_BOTELLA,
        ELEM_RADIO_RYAN,
        ELEM_RADIO_PARACAIDAS,
        ELEM_GARFIO,
        ELEM_BOMBA_HUMO,
        ELEM_TRAJE_NIEVE_ALIADO,
        ELEM_BOMBA_GAS,
        ELEM_SOLTAR_A_WHISKY,
        ELEM_BOTELLA_NARCOTIZADA,
        ELEM_COMIDA_PERRO_NARCOTIZADA,
        ELEM_DESPEGAR,
        ELEM_ATERRIZAR,
        ELEM_FLAUTA,
        ELEM_CONTADOR,
        ELEM_ESCALA_DE_SABANAS,
        /// <summary>
        /// These two ids lack the ELEM_ prefix but are numbered and named like the rest, as 166 and
        /// 167.
        /// </summary>
        DOCK_CARAS,
        DOCK_FONDOSCARAS,

        // Control del numero maximo de elementos. No añadir entradas debajo de esta.
        NUM_ELEMS
    };

}

/// <summary>
/// Same pattern as IdElem for interface groups: GRUPO_NULO is 0 and NUM_GRUPOS is 10, matching the
/// ten names in s_apszTablaGrupos.
/// </summary>
public class IdGrupo
{
    public enum Val
    {
        GRUPO_NULO,
        GRUPO_CARAS,
        GRUPO_BARRA,
        GRUPO_MOCHILA,
        GRUPO_PRINCIPAL,
        GRUPO_GLOBAL,
        GRUPO_ACTIVADORES,
        GRUPO_ELEMS_ADICIONALES,
        GRUPO_FIGHT2,
        GRUPO_BRAINWASH,

        // Control del numero maximo de elementos. No añadir entradas debajo de esta.
        NUM_GRUPOS
    }
}

public static class ElemsInterfaz
{
    /// <summary>
    /// Names are not always the enum identifier minus ELEM_: ELEM_DISPARAR_ARPON maps to ARPON,
    /// while the DOCK_ entries keep their full text. The array must hold exactly NUM_ELEMS entries,
    /// since the lookup loop indexes up to NUM_ELEMS - 1.
    /// </summary>
    private static string[] s_apszTablaElems = {
    "",
    "PISTOLA",
    "METRALLETA",
    "RIFLECORTO",
    "CUCHILLO",
    "CUCHILLO_LANZABLE",
    "AGACHARSE",
    "LEVANTARSE_NORMAL",
    "LEVANTARSE_SIGILO",
    "AGACHARSE_LEVANTARSE",
    "AGACHARSEM",
    "LEVANTARSEM",
    "SALIR",
    "BOMBA",
    "BOMBA_ACT",
    "SENUELO",
    "SENUELOON",
    "SENUELOOFF",
    "ZODIAK",
    "RIFLE",
    "RIFLE_ASOMADO",
    "TECLADOON",
    "TECLADOOFF",
    "DISFRAZSOLDADO",
    "DISFRAZCABO",
    "DISFRAZOFICIAL",
    "DISFRAZCIVIL",
    "DISFRAZSOLDADOJAPO",
    "INSIGNIA",
    "PINTALABIOS",
    "ESPIAMIRAR",
    "ESPIAIRA",
    "SUMERGIR",
    "EMERGER",
    "EXAMINAR",
    "SELECCIONAR",
    "PEGARSE",
    "DESPEGARSE",
    "BOTELLA",
    "REPARAR",
    "GRANADA",
    "LANZARTABACO",
    "DETECTOR",
    "INT_EXT_VEHICULO",
    "BOTIQUIN",
    "TENAZAS",
    "SOPLETE",
    "LANZALLAMAS",
    "BAZOOKA",
    "PRISMATICOS",
    "SILBATO",
    "MINA",
    "MINACONTRACARRO",
    "PONER_TRAJE_BUZO",
    "QUITAR_TRAJE_BUZO",
    "PONER_VESTIDONATACHA",
    "PONER_VESTIDONATACHA_JAPO",
    "QUITAR_VESTIDONATACHA",
    "PONER_TRAJENIEVE",
    "QUITAR_TRAJENIEVE",
    "PONER_TRAJE_PRESO",
    "QUITAR_TRAJE_PRESO",
    "GANZUA",
    "JERINGUILLA",
    "ENTERRARSE",
    "GOLPEAR",
    "MOLOTOV",
    "PEGARSE_A_BICHO",
    "COMIDAPERRO",
    "COMIDAPECES",
    "ARPON",
    "ESCALA_ENROLLABLE",
    "CEPO",
    "PALA",
    "CABLETRAMPA",
    "ARMAS",
    "ACTUAR",
    "SOLTAR",
    "ACCION",
    "MOCHILA",
    "MOCHILA_CHUSMA",
    "BARRADCHA",
    "OJO",
    "CAMINO",
    "COLECCIONARIO",
    "FONDO_CAMINO",
    "FONDO_COLECCIONARIO",
    "CAMARA",
    "MAPA",
    "FONDO_OJO",
    "FONDO_CARAS",
    "FONDO_BARRA",
    "CUADERNO",
    "GESTORCARAS",
    "CARACOMANDO",
    "CARAARTIFICIERO",
    "CARAFRANCOTIRADOR",
    "CARACONDUCTOR",
    "CARALANCHERO",
    "CARAESPIA",
    "CARANATACHA",
    "CARARATERO",
    "CARARYAN",
    "CARAWHISKY",
    "CARAWILSON",
    "LIBRETA",
    "INTERROGACION",
    "LIBERAR",
    "AP_DEPIE",
    "AP_TUMBADO",
    "AP_ARRODILLADO",
    "APVEN",
    "ATACAR",
    "NOATACAR",
    "SCROLLMOCHILA",
    "SCROLLVARIOS",
    "SCROLLCARAS",
    "FIJADORSCROLLMOCHILA",
    "FIJADORSCROLLVARIOS",
    "FIJADORSCROLLCARAS",
    "SCROLLCARASIZDA",
    "SCROLLCARASDCHA",
    "TRIBARRAS",
    "BARRA_VIDA",
    "CARASELECCIONADA",
    "CARAMULTIPLE",
    "CARASINDEFINIR",
    "MOCHILAARMAS",
    "MOCHILAACTUAR",
    "MOCHILASOLTAR",
    "MOCHILAACCION",
    "RECBATCH",
    "PLAYBATCH",
    "STOPBATCH",
    "PLAYBATCHGLOBAL",
    "STOPBATCHGLOBAL",
    "INTERROGAR",
    "MUNECO",
    "APVEN_ALIADO",
    "LATA_COMIDA",
    "APOSTAR_NOMAS",
    "LADRAR_DISTRAER",
    "NARCOTICOS",
    "COGER_ZODIAK",
    "ACTIVADOR_1",
    "ACTIVADOR_2",
    "ACTIVADOR_3",
    "ACTIVADOR_4",
    "ACTIVADOR_5",
    "ASOMAR_BUCEANDO",
    "DESASOMAR_BUCEANDO",
    "GOLPEAR_CON_BOTELLA",
    "RADIO_RYAN",
    "RADIO_PARACAIDAS",
    "GARFIO",
    "BOMBA_HUMO",
    "TRAJE_NIEVE_ALIADO",
    "BOMBA_GAS",
    "SOLTAR_A_WHISKY",
    "BOTELLA_NARCOTIZADA",
    "COMIDA_PERRO_NARCOTIZADA",
    "DESPEGAR",
    "ATERRIZAR",
        "FLAUTA",
        "CONTADOR",
        "ESCALA_DE_SABANAS",
        "DOCK_CARAS",
        "DOCK_FONDOSCARAS",
    };


    /// <summary>
    /// Unlike the element names, group names keep their GRUPO_ prefix, so the text to look up is
    /// GRUPO_CARAS rather than CARAS.
    /// </summary>
    private static string[] s_apszTablaGrupos = {
    "",
    "GRUPO_CARAS",
    "GRUPO_BARRA",
    "GRUPO_MOCHILA",
    "GRUPO_PRINCIPAL",
    "GRUPO_GLOBAL",
    "GRUPO_ACTIVADORES",
    "GRUPO_ELEMS_ADICIONALES",
    "GRUPO_FIGHT2",
    "GRUPO_BRAINWASH",
    };

    //Busca en la tabla de elementos. Si puede devuelve el id, en caso contrario, devuelve
    //el elem interfaz c_aszNombreElemInterfaz_ELEMNULO
    public static IdElem.Val BuscaIdElemPorCadena(string pszNombreElem)
    {
        // The flag ends the scan at the first match, so the earliest index wins.
        bool bEncontrado = false;
        IdElem.Val eRes = IdElem.Val.ELEM_NULO;

        // The bound comes from the enum, not the array length; a table shorter than NUM_ELEMS
        // would throw IndexOutOfRangeException for a name not matched earlier.
        for (uint i = 0; ((i < (uint)IdElem.Val.NUM_ELEMS) && (bEncontrado == false)); ++i)
        {
            // A zero result from Base.stricmp counts as a match. The table holds PISTOLA at index
            // 1, so a match there returns ELEM_PISTOLA; the text compared is the table entry, not
            // the enum identifier.
            if (Base.stricmp(pszNombreElem, s_apszTablaElems[(int)i]) == 0)
            {
                bEncontrado = true;
                // The loop counter is the id itself, which is why table order must match enum
                // order.
                eRes = (IdElem.Val)i;
            }
        }
        // When the loop runs out without a match, eRes still holds ELEM_NULO.
        return eRes;
    }

    //Busca en la tabla de grupos. Si puede devuelve el id, en caso contrario, devuelve
    //el grupo interfaz c_aszNombreGrupoInterfaz_GRUPONULO
    public static IdGrupo.Val BuscaIdGrupoPorCadena(string pszNombreGrupo)
    {
        // Same first-match scan as for elements, over NUM_GRUPOS entries; a failed lookup leaves
        // GRUPO_NULO.
        bool bEncontrado = false;
        IdGrupo.Val eRes = IdGrupo.Val.GRUPO_NULO;

        // For example GRUPO_MOCHILA sits at index 3, so a match there returns
        // IdGrupo.Val.GRUPO_MOCHILA.
        for (uint i = 0; ((i < (uint)IdGrupo.Val.NUM_GRUPOS) && (bEncontrado == false)); ++i)
        {
            if (Base.stricmp(pszNombreGrupo, s_apszTablaGrupos[(int)i]) == 0)
            {
                bEncontrado = true;
                eRes = (IdGrupo.Val)i;
            }
        }
        return eRes;
    }
    /// <summary>
    /// Reverse of BuscaIdElemPorCadena for elements: returns the table text for a valid id.
    /// </summary>
    public static string GetNombreDeIdElem(IdElem.Val _anIdElem)
    {
        // ELEM_NULO and any value outside 1 to NUM_ELEMS - 1, such as a cast from a negative
        // number or from 168, give "Desconocido" instead of an index error.
        if (_anIdElem <= IdElem.Val.ELEM_NULO || _anIdElem >= IdElem.Val.NUM_ELEMS)
        {
            return "Desconocido";
        }
        // For example ELEM_DISPARAR_ARPON returns "ARPON", which is also the text
        // BuscaIdElemPorCadena compares against for that id.
        return s_apszTablaElems[(int)_anIdElem];
    }
};
