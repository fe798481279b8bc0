/*
 * Pairs each exit kind with the physical state and movement type that go with it, held in a fixed
 * static table of five entries.
 */
using UnityEngine;

public class TEntradaTipoSalida
{
    public TTipoSalida TipoSalida;
    public CBicho.TEstadoFisico EstadoFisicoSalida;
    public TTipoMovilidad Movilidad;

    /// <summary>
    /// Stores the three values as given, without checking them.
    /// </summary>
    public TEntradaTipoSalida( TTipoSalida aTipo, CBicho.TEstadoFisico aFis, TTipoMovilidad aMov)
    {
        TipoSalida = aTipo;
        EstadoFisicoSalida = aFis;
        Movilidad = aMov;
    }

    /// <summary>
    /// The array is built once, when the class is first used; the TS_MURIENDO row reuses the
    /// swimming state and mobility values.
    /// </summary>
    public static TEntradaTipoSalida[] s_aTablaTiposDisparo =
    {
        new TEntradaTipoSalida( TTipoSalida.TS_AGACHADO, CBicho.TEstadoFisico.FST_AGACHADO, TTipoMovilidad.TMOV_ALIADO_AGACHADO ),
        new TEntradaTipoSalida( TTipoSalida.TS_DEPIE, CBicho.TEstadoFisico.FST_ANDANDO, TTipoMovilidad.TMOV_ALIADO ),
        new TEntradaTipoSalida( TTipoSalida.TS_NADANDO, CBicho.TEstadoFisico.FST_NADANDO, TTipoMovilidad.TMOV_ALIADO_NADANDO),
        new TEntradaTipoSalida( TTipoSalida.TS_BUCEANDO, CBicho.TEstadoFisico.FST_BUCEANDO, TTipoMovilidad.TMOV_ALIADO_BUCEANDO),
        new TEntradaTipoSalida( TTipoSalida.TS_MURIENDO, CBicho.TEstadoFisico.FST_NADANDO, TTipoMovilidad.TMOV_ALIADO_NADANDO),
    };

}
