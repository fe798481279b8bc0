/// <summary>
/// Enumerations for shadow type, dynamic visual type, element tables and element owners; NUM_TABLAS
/// and MAXDUENOS come last, so they equal the counts before them, 5 tables and 13 owners.
/// </summary>
public enum ETipoSombra
{
    TS_NORMAL = 0,
    TS_SEPARADA = 1,
    TS_SINSOMBRA = 2
}

public enum ETipoVisualDinamico
{
    TVD_NORMAL,
    TVD_PREFERENTE,
    TVD_FONDO,
    TVD_ULTIMO,
    TVD_ULTIMO_CON_MASCARAS,
    TVD_INDEFINIDO
}

public enum ElementTable
{
    TABLA_SUPRA,
    TABLA_SUBI,
    TABLA_MULTI,
    TABLA_CHUSMA,
    TABLA_MULTI_CHUSMA,
    NUM_TABLAS
}

public enum ElementOwner
{
    DUENO_SUPRA,
    DUENO_SUBI0,
    DUENO_SUBI1,
    DUENO_SUBI2,
    DUENO_SUBI3,
    DUENO_SUBI4,
    DUENO_SUBI5,
    DUENO_SUBI6,
    DUENO_SUBI7,
    DUENO_SUBI8,
    DUENO_SUBI9,
    DUENO_SUBI10,
    DUENO_SUBI11,
    MAXDUENOS
}
