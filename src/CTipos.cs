/*
 * Holds small data types: a static table that maps each VariacionLlevandoAlgo value to the
 * advance, idle and 90/180-degree turn modes used while carrying something, plus plain containers
 * for polygon-edge search parameters, an edge cut, and a world position with angle. The four Get
 * methods share one table and differ only in which field they read.
 */
using UnityEngine;

public class TVariacionLlevandoAlgo
{
    public TModoAvance ModoAvance;
    public TModoQuieto ModoQuieto;
    public TModoGiro ModoGiro90;
    public TModoGiro ModoGiro180;
    /// <summary>
    /// Rows are read by the enum's integer value, so their order must match VariacionLlevandoAlgo;
    /// a value outside 0 to 5 makes every Get method throw IndexOutOfRangeException.
    /// </summary>
    private static TVariacionLlevandoAlgo[] TablaVariacionesLlevandoAlgo = new TVariacionLlevandoAlgo[] {
        new TVariacionLlevandoAlgo() { ModoAvance = TModoAvance.MA_ANDANDO_CON_CADAVER, ModoQuieto = TModoQuieto.MQ_CON_CADAVER, ModoGiro90 = TModoGiro.MG_CON_CADAVER_90, ModoGiro180 = TModoGiro.MG_CON_CADAVER_180 },
        new TVariacionLlevandoAlgo() { ModoAvance = TModoAvance.MA_ANDANDO_ARRASTRANDO_CADAVER, ModoQuieto = TModoQuieto.MQ_ARRASTRANDO_CADAVER, ModoGiro90 = TModoGiro.MG_ARRASTRANDO_CADAVER_90, ModoGiro180 = TModoGiro.MG_ARRASTRANDO_CADAVER_180 },
        // Caja:
        new TVariacionLlevandoAlgo() { ModoAvance = TModoAvance.MA_ANDANDO_CON_CAJA, ModoQuieto = TModoQuieto.MQ_CON_CAJA, ModoGiro90 = TModoGiro.MG_CON_CAJA_90, ModoGiro180 = TModoGiro.MG_CON_CAJA_180 },
        new TVariacionLlevandoAlgo() { ModoAvance = TModoAvance.MA_ANDANDO_CON_CADAVER, ModoQuieto = TModoQuieto.MQ_CON_CADAVER, ModoGiro90 = TModoGiro.MG_ANDANDO_90, ModoGiro180 = TModoGiro.MG_ANDANDO_180 },
        // Bidon:
        new TVariacionLlevandoAlgo() { ModoAvance = TModoAvance.MA_ANDANDO_CON_BIDON, ModoQuieto = TModoQuieto.MQ_CON_BIDON, ModoGiro90 = TModoGiro.MG_CON_BIDON_90, ModoGiro180 = TModoGiro.MG_CON_BIDON_180 },
        new TVariacionLlevandoAlgo() { ModoAvance = TModoAvance.MA_BUCEANDO_CON_CADAVER, ModoQuieto = TModoQuieto.MQ_BUCEANDO_CON_CADAVER, ModoGiro90 = TModoGiro.MG_BUCEANDO_CON_CADAVER_90, ModoGiro180 = TModoGiro.MG_BUCEANDO_CON_CADAVER_180 }
    };
    /// <summary>
    /// For example, a value whose integer is 2 reads the third row and yields MA_ANDANDO_CON_CAJA.
    /// </summary>
    public static TModoAvance GetModoAvance(VariacionLlevandoAlgo Algo)
    {
        return TablaVariacionesLlevandoAlgo[(int)Algo].ModoAvance;
    }

    public static TModoQuieto GetModoQuieto(VariacionLlevandoAlgo Algo)
    {
        return TablaVariacionesLlevandoAlgo[(int)Algo].ModoQuieto;
    }

    public static TModoGiro GetModoGiro90(VariacionLlevandoAlgo Algo)
    {
        return TablaVariacionesLlevandoAlgo[(int)Algo].ModoGiro90;
    }

    public static TModoGiro GetModoGiro180(VariacionLlevandoAlgo Algo)
    {
        return TablaVariacionesLlevandoAlgo[(int)Algo].ModoGiro180;
    }
}

public class TParamFindDestinoBordeoPoligonal
{
    public int iEdgeIni;
    public int iEdgeEnd;
    public bool pbClockwise;
};

public class TCortePoly
{
    public int iEdge;
    public float fLambda;
}

public class TUbicacionVolumenMundo
{
    public TVector3 pPosVol;
    public TAngulo AngVol;

    /// <summary>
    /// Leaves both fields at their defaults until Init assigns them.
    /// </summary>
    public TUbicacionVolumenMundo()
    {
    }

    /// <summary>
    /// Overwrites both fields, so one instance can be reused for a new position and angle.
    /// </summary>
    public void Init(TVector3 aPos, TAngulo aAngle)
    {
        pPosVol = aPos;
        AngVol = aAngle;
    }

    public TUbicacionVolumenMundo(TVector3 _pPosVol, TAngulo _AngVol)
    {
        pPosVol = _pPosVol;
        AngVol = _AngVol;
    }
}
