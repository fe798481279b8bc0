/// <summary>
/// Maps each ani file name and each allied id to a sound table position 0..16, and each position to
/// the key that groups its sounds in ESA.MSB. CGestorSonidosESA.Init walks the ani table by index
/// through GetTamanoTablaAni, GetIdentificadorPorIndex and GetPosPorIndex, while GetPosTablaPorAni
/// and GetPosTablaPorIdAliado resolve a name or id to a position, returning -1 when it is absent.
/// </summary>
public class TTablaAnisESA
{
    public string pszAni;

    /// <summary>
    /// Index into CGestorSonidosESA's 17-entry table; several anis share one position.
    /// </summary>
    public int Posicion;

    /// <summary>
    /// Top-level key in ESA.MSB; rows sharing it must be adjacent and carry the same Posicion,
    /// since Init loads only the first row of each run.
    /// </summary>
    public string pszIdentificadorEnMsb;
}

/// <summary>
/// Maps an allied id to the same positions the ani table uses.
/// </summary>
public class TTablaIdsESA
{
    public IdAliado.Val Id;

    public int Posicion;
}

public static class TablaRelacionSonidosESA
{
    /// <summary>
    /// 32 rows, grouped so that equal identifiers are consecutive: position 8 has seven rows, 10
    /// has six, 16 has four, 9 has two, and the other thirteen positions one each.
    /// </summary>
    private static TTablaAnisESA[] s_TablaAnisESA = new TTablaAnisESA[32]
    {
        new TTablaAnisESA
        {
            pszAni = "commando.ani",
            Posicion = 0,
            pszIdentificadorEnMsb = "COMANDO"
        },
        new TTablaAnisESA
        {
            pszAni = "francot.ani",
            Posicion = 1,
            pszIdentificadorEnMsb = "FRANCOTIRADOR"
        },
        new TTablaAnisESA
        {
            pszAni = "lanchero.ani",
            Posicion = 2,
            pszIdentificadorEnMsb = "LANCHERO"
        },
        new TTablaAnisESA
        {
            pszAni = "artific.ani",
            Posicion = 3,
            pszIdentificadorEnMsb = "ARTIFICIERO"
        },
        new TTablaAnisESA
        {
            pszAni = "conduc.ani",
            Posicion = 4,
            pszIdentificadorEnMsb = "CONDUCTOR"
        },
        new TTablaAnisESA
        {
            pszAni = "espia.ani",
            Posicion = 5,
            pszIdentificadorEnMsb = "ESPIA"
        },
        new TTablaAnisESA
        {
            pszAni = "natasha.ani",
            Posicion = 6,
            pszIdentificadorEnMsb = "NATACHA"
        },
        new TTablaAnisESA
        {
            pszAni = "ratero.ani",
            Posicion = 7,
            pszIdentificadorEnMsb = "RATERO"
        },
        new TTablaAnisESA
        {
            pszAni = "ali1.ani",
            Posicion = 8,
            pszIdentificadorEnMsb = "CHUSMA"
        },
        new TTablaAnisESA
        {
            pszAni = "ali2.ani",
            Posicion = 8,
            pszIdentificadorEnMsb = "CHUSMA"
        },
        new TTablaAnisESA
        {
            pszAni = "ali3.ani",
            Posicion = 8,
            pszIdentificadorEnMsb = "CHUSMA"
        },
        new TTablaAnisESA
        {
            pszAni = "alifus1.ani",
            Posicion = 8,
            pszIdentificadorEnMsb = "CHUSMA"
        },
        new TTablaAnisESA
        {
            pszAni = "alifus2.ani",
            Posicion = 8,
            pszIdentificadorEnMsb = "CHUSMA"
        },
        new TTablaAnisESA
        {
            pszAni = "alifus3.ani",
            Posicion = 8,
            pszIdentificadorEnMsb = "CHUSMA"
        },
        new TTablaAnisESA
        {
            pszAni = "alibazokero.ani",
            Posicion = 8,
            pszIdentificadorEnMsb = "CHUSMA"
        },
        new TTablaAnisESA
        {
            pszAni = "ryan.ani",
            Posicion = 9,
            pszIdentificadorEnMsb = "SMITH"
        },
        new TTablaAnisESA
        {
            pszAni = "ryanfus.ani",
            Posicion = 9,
            pszIdentificadorEnMsb = "SMITH"
        },
        new TTablaAnisESA
        {
            pszAni = "gurka.ani",
            Posicion = 10,
            pszIdentificadorEnMsb = "GHURKA"
        },
        new TTablaAnisESA
        {
            pszAni = "gurkabolsa.ani",
            Posicion = 10,
            pszIdentificadorEnMsb = "GHURKA"
        },
        new TTablaAnisESA
        {
            pszAni = "gurkagorro.ani",
            Posicion = 10,
            pszIdentificadorEnMsb = "GHURKA"
        },
        new TTablaAnisESA
        {
            pszAni = "gurkagorrobolsa.ani",
            Posicion = 10,
            pszIdentificadorEnMsb = "GHURKA"
        },
        new TTablaAnisESA
        {
            pszAni = "gurkaherido.ani",
            Posicion = 10,
            pszIdentificadorEnMsb = "GHURKA"
        },
        new TTablaAnisESA
        {
            pszAni = "gurkasinmangas.ani",
            Posicion = 10,
            pszIdentificadorEnMsb = "GHURKA"
        },
        new TTablaAnisESA
        {
            pszAni = "lama.ani",
            Posicion = 11,
            pszIdentificadorEnMsb = "LAMA"
        },
        new TTablaAnisESA
        {
            pszAni = "amsubcap.ani",
            Posicion = 12,
            pszIdentificadorEnMsb = "CAPITAN_SUBMARINO"
        },
        new TTablaAnisESA
        {
            pszAni = "presoguinnes.ani",
            Posicion = 13,
            pszIdentificadorEnMsb = "CORONEL_KWAI"
        },
        new TTablaAnisESA
        {
            pszAni = "wilson.ani",
            Posicion = 14,
            pszIdentificadorEnMsb = "NAUFRAGO"
        },
        new TTablaAnisESA
        {
            pszAni = "pilotoali.ani",
            Posicion = 15,
            pszIdentificadorEnMsb = "PILOTO_HIDROAVION"
        },
        new TTablaAnisESA
        {
            pszAni = "amsub1.ani",
            Posicion = 16,
            pszIdentificadorEnMsb = "TRIPULANTE_SUBMARINO"
        },
        new TTablaAnisESA
        {
            pszAni = "amsub2.ani",
            Posicion = 16,
            pszIdentificadorEnMsb = "TRIPULANTE_SUBMARINO"
        },
        new TTablaAnisESA
        {
            pszAni = "amsub3.ani",
            Posicion = 16,
            pszIdentificadorEnMsb = "TRIPULANTE_SUBMARINO"
        },
        new TTablaAnisESA
        {
            pszAni = "amsubofi.ani",
            Posicion = 16,
            pszIdentificadorEnMsb = "TRIPULANTE_SUBMARINO"
        }
    };

    /// <summary>
    /// Nine ids covering positions 0 to 7 and 14; positions 8 to 13, 15 and 16 are reached only
    /// through their ani.
    /// </summary>
    private static TTablaIdsESA[] s_TablaIdsESA = new TTablaIdsESA[9]
    {
        new TTablaIdsESA
        {
            Id = IdAliado.Val.ID_COMANDO,
            Posicion = 0
        },
        new TTablaIdsESA
        {
            Id = IdAliado.Val.ID_FRANCOTIRADOR,
            Posicion = 1
        },
        new TTablaIdsESA
        {
            Id = IdAliado.Val.ID_LANCHERO,
            Posicion = 2
        },
        new TTablaIdsESA
        {
            Id = IdAliado.Val.ID_ARTIFICIERO,
            Posicion = 3
        },
        new TTablaIdsESA
        {
            Id = IdAliado.Val.ID_CONDUCTOR,
            Posicion = 4
        },
        new TTablaIdsESA
        {
            Id = IdAliado.Val.ID_ESPIA,
            Posicion = 5
        },
        new TTablaIdsESA
        {
            Id = IdAliado.Val.ID_NATACHA,
            Posicion = 6
        },
        new TTablaIdsESA
        {
            Id = IdAliado.Val.ID_RATERO,
            Posicion = 7
        },
        new TTablaIdsESA
        {
            Id = IdAliado.Val.ID_WILSON,
            Posicion = 14
        }
    };

    /// <summary>
    /// Case-insensitive comparison; the first match wins by pushing i past the end. Example:
    /// "Gurka.ANI" matches gurka.ani and gives 10. Returns -1 for an unknown name.
    /// </summary>
    public static int GetPosTablaPorAni(string pszAni)
    {
        int result = -1;
        int tamanoTablaAni = TablaRelacionSonidosESA.GetTamanoTablaAni();
        for (int i = 0; i < tamanoTablaAni; i++)
        {
            if (Base.stricmp(pszAni, s_TablaAnisESA[i].pszAni) == 0)
            {
                result = s_TablaAnisESA[i].Posicion;
                i = tamanoTablaAni;
            }
        }
        return result;
    }

    /// <summary>
    /// Scans the whole table and keeps the last match; each id appears once here. Example:
    /// ID_WILSON gives 14, the same position as wilson.ani. Returns -1 when absent.
    /// </summary>
    public static int GetPosTablaPorIdAliado(IdAliado.Val IdAliado)
    {
        int result = -1;
        int numIds = s_TablaIdsESA.Length;
        for (int i = 0; i < numIds; i++)
        {
            if (IdAliado == s_TablaIdsESA[i].Id)
            {
                result = s_TablaIdsESA[i].Posicion;
            }
        }
        return result;
    }

    /// <summary>
    /// No bounds check: i must lie in 0..GetTamanoTablaAni()-1.
    /// </summary>
    public static string GetIdentificadorPorIndex(int i)
    {
        return s_TablaAnisESA[i].pszIdentificadorEnMsb;
    }

    /// <summary>
    /// Same bounds as GetIdentificadorPorIndex; rows of one identifier share this value.
    /// </summary>
    public static int GetPosPorIndex(int i)
    {
        return s_TablaAnisESA[i].Posicion;
    }

    /// <summary>
    /// Returns 32 with the table as built; Init uses it as its loop bound.
    /// </summary>
    public static int GetTamanoTablaAni()
    {
        return s_TablaAnisESA.Length;
    }
}
