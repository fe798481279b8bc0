/*
 * Holds the state of an animation sequence: an active flag, current index and frame, two
 * visible-node masks, a duration and a controller reference.
 */
using Tayx.Graphy;
using UnityEngine;

using static GlobalMembers;
using static CControladorAnimacion3d;
using static CMundo;

using b8 = System.Boolean;
using s32 = System.Int32;
using u32 = System.UInt32;
using FLOAT = System.Single;

public class TSecuenciaRepresentativa
{
    /// <summary>
    /// Reads or writes fields in this fixed order and always returns 0. pController is not saved.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        bActiva = _pRW.savType(bActiva);
        iSecActual = _pRW.savType(iSecActual);
        fFrameActual = _pRW.savType(fFrameActual);
        uNodosVisibles[0] = _pRW.savType(uNodosVisibles[0]);
        uNodosVisibles[1] = _pRW.savType(uNodosVisibles[1]);
        uDuracion = _pRW.savType(uDuracion);
        return 0;
    }

    public b8 bActiva;
    public s32 iSecActual;
    public FLOAT fFrameActual;
    public CControladorAnimacion3d pController;
    public u32[] uNodosVisibles = new u32[2];
    public u32 uDuracion;
}
