/*
 * Describes the wall one facade shares with another: its 3D end points, its 2D end points in the
 * owning facade's frame, and the v2DifSisRef offset. Subtracting that offset from a point in this
 * frame gives the point in the destination facade's frame. The concavity flag and angle decide how
 * FachadaPathOptimizer places crossings. Serialise stores only the destination and twin ids, not
 * the object references.
 */
using System;

public class TParedFachada : ISavRWSerialise
{
    public TParedFachada() //constructor
    {
        pDestFachada = null;
        pParedGemela = null;
    }

    public int Serialise(ISavRW _pRW)
    {
        p0 = _pRW.savType(p0);
        p1 = _pRW.savType(p1);
        v2p0 = _pRW.savType(v2p0);
        v2p1 = _pRW.savType(v2p1);
        v2DifSisRef = _pRW.savType(v2DifSisRef);
        bConexionConcava = _pRW.savType(bConexionConcava);
        aAnguloQueForman = _pRW.savType(aAnguloQueForman);
        uIdDestFachada = _pRW.savType(uIdDestFachada);
        uIdParedGemela = _pRW.savType(uIdParedGemela);
        return 0;
    }

    public TVector3 p0;
    public TVector3 p1;
    public TVector2 v2p0;
    public TVector2 v2p1;
    public TVector2 v2DifSisRef;
    public bool bConexionConcava;
    public TAngulo aAnguloQueForman;
    public CFachada pDestFachada;
    public UInt32 uIdDestFachada;
    public TParedFachada pParedGemela;
    public UInt32 uIdParedGemela;
}
