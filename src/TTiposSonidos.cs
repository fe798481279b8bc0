/// <summary>
/// Sound kinds run from 0 to 10; TS_NULO is last at 10, not the default.
/// </summary>
public enum TTiposSonidos {
    TS_SELECCION = 0,
    TS_MOVIMIENTO,
    TS_EMPEZAR,
    TS_NEGACION,
    TS_ORDEN_CUMPLIDA,
    TS_HERIDO,
    TS_MUERTO,
    TS_MUERTO_BUCEANDO,
    TS_ESFUERZO,
    TS_NO_MAS_PESO,
    TS_NULO
};
