/*
 * One link of a path graph: destination node, wall, segment index and point; the order in
 * Serialise defines the saved layout.
 */
using UnityEngine;

public class TNodeLink : ISavRWSerialise
{
    public TPathNode DestNode = new TPathNode();
    public TPared pPared;
    public int iTramo;
    public TVector3 vec3Point;

    unsafe private void CopyFrom(TNodeLink aSrc)
    {
        DestNode.CopyFrom(aSrc.DestNode);
        pPared = aSrc.pPared;
        iTramo = aSrc.iTramo;
        vec3Point = aSrc.vec3Point;
    }

    unsafe public int Serialise(ISavRW _pRW)
    {
        DestNode.Serialise(_pRW);
        // Saves at or after the checked header version hold the wall as a pointer reference; older
        // saves hold a whole instance.
        if (_pRW.m_header.IsVersionOrLaater(1195461937))
        {
            pPared = _pRW.savPtr(pPared);
        }
        else
        {
            _pRW.savSerialiseInstance(ref pPared);
        }
        iTramo = _pRW.savType(iTramo);
        vec3Point = _pRW.savType(vec3Point);

        return 0;
    }
};
