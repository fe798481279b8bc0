/*
 * Records where one CBicho sits in a CCuadriculaInv grid: its first cell (lowest x and y), its
 * rotation and whether it is being dragged, saved and loaded through ISavRW.
 */
using System;
using static GlobalMembers;
using UnityEngine;
using Application = UnityEngine.Device.Application;
using Object = System.Object;
using Random = UnityEngine.Random;
using Array = System.Array;

public class TInfoObjeto : ISavRWSerialise
{
    public int coordx;
    public int coordy;
    public bool bRotado;
    /// <summary>
    /// While set, the CCuadriculaInv cell lookups skip this entry, so it neither fills cells nor
    /// blocks placement.
    /// </summary>
    public bool bSiendoArrastrado;
    public CBicho pBicho;

    public TInfoObjeto()
    {
        coordx = coordy = 0;
        bRotado = bSiendoArrastrado = false;
        pBicho = null;
    }

    public void CopyFrom(TInfoObjeto aSrc)
    {
        coordx = aSrc.coordx;
        coordy = aSrc.coordy;
        bRotado = aSrc.bRotado;
        bSiendoArrastrado = aSrc.bSiendoArrastrado;
        pBicho = aSrc.pBicho;
    }

    /// <summary>
    /// Write and read must keep this order: coordx, coordy, bRotado, then the pBicho reference
    /// through savPtr.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        coordx = _pRW.savType(coordx);
        coordy = _pRW.savType(coordy);

        bRotado = _pRW.savType(bRotado);
        //- no se guarda 'bSiendoArrastrado', pues al salvar el juego no habrá ningún bicho arrastrado
        if (_pRW.IsReading())
        {
            bSiendoArrastrado = false;
        }

        pBicho = _pRW.savPtr(pBicho);

        return 0;
    }
}
