/*
 * Converts points between world space and a rotated, tilted map space, using a 3x3 matrix built by
 * Init from a turn angle and an inclination angle, plus a pivot. Every conversion reads the fields
 * Init sets, so Init (or CopyFrom or Serialise) must run first. Forward methods give map x, map y
 * and a depth value. MapaAMundo goes back from a map point when the world z is known.
 */
using Unity.Mathematics;
using UnityEngine;

public class CTransformacionMundo
{
    /// <summary>
    /// Matrix entries written by Init; m02 stays zero, row 0 gives map x, row 2 gives map y and row
    /// 1 feeds the depth value.
    /// </summary>
    private float m00, m01, m02;
    private float m10, m11, m12;
    private float m20, m21, m22;
    
    /// <summary>
    /// Added by MundoAMapa3D, MundoAMapa and MundoAMapaInt, and subtracted first in MapaAMundo.
    /// </summary>
    private TVector3 m_vPivote;

    // payos -                          inicializacin

    public void CopyFrom(CTransformacionMundo aSrc)
    {
        m_vPivote= aSrc.m_vPivote;
        m00= aSrc.m00;
        m01= aSrc.m01;
        m02= aSrc.m02;
        m10= aSrc.m10;
        m11= aSrc.m11;
        m12= aSrc.m12;
        m20= aSrc.m20;
        m21= aSrc.m21;
        m22= aSrc.m22;
    }

    public int Init(TAngulo giro, TAngulo inclinacion, TVector2 vPivote) => Init(giro, inclinacion, new TVector3(vPivote.x, vPivote.y, 0));

    /// <summary>
    /// Example: giro 0 and inclinacion 0 give m00 1, m11 and m22 -1 and the rest 0, so MundoAMapa3D
    /// maps (x, y, z) to (x, -z, y) plus the pivot.
    /// </summary>
    public int Init(TAngulo giro, TAngulo inclinacion, TVector3 vPivote)
    {
        float cg, sg;
        float ci, si;

        giro.SinCos(out sg, out cg);
        inclinacion.SinCos(out si, out ci);
        
        m00= cg;
        m01= sg;
        m02= 0;// nunca cambia.

        m10= sg * ci;
        m11= - cg * ci;
        m12= - si;

        m20= sg * si;
        m21= - cg * si;
        m22= - ci;

        m_vPivote= vPivote;

        return 0;
    }

    // payos -                  consulta y modificacin del pivote

    public TVector3 GetPivote() => m_vPivote;

    // payos -                 TRANSFORMACIONES BSICAS

    public void MundoAMapa3D(ref TVector3 vDest, TVector3 vPos)
    {
        vDest.x= vPos.x * m00 + vPos.y * m01 + m_vPivote.x;
        vDest.y= vPos.x * m20 + vPos.y * m21 + vPos.z * m22 + m_vPivote.y;
        // Depth takes the negated row 1 terms for x and y but adds z times m12 without negating
        // it.
        vDest.z= - vPos.x * m10 - vPos.y * m11 + vPos.z * m12 + m_vPivote.z;
    }

    public void RotaMundoAMapa(ref TVector3 vDest, TVector3 vPos)
    {
        vDest.x= vPos.x * m00 + vPos.y * m01;
        vDest.y= vPos.x * m20 + vPos.y * m21 + vPos.z * m22;
        vDest.z= - vPos.x * m10 - vPos.y * m11 + vPos.z * m12;
    }

    public void MundoAMapa(ref TVector2 vDest, TVector3 vPos)
    {
        vDest.x= vPos.x * m00 + vPos.y * m01 + m_vPivote.x;
        vDest.y= vPos.x * m20 + vPos.y * m21 + vPos.z * m22 + m_vPivote.y;
    }
    public void MundoAMapaInt(ref TVectorI2 vDest, TVector3 vPos)
    {
        // The int casts truncate toward zero, so -0.7 becomes 0.
        vDest.x = (int)(vPos.x * m00 + vPos.y * m01 + m_vPivote.x);
        vDest.y = (int)(vPos.x * m20 + vPos.y * m21 + vPos.z * m22 + m_vPivote.y);
    }

    public void MapaAMundo(ref TVector3 vDest, TVector2 vPos, float zMundo)
    {
        TVector3 vAux= new TVector3();

        vAux.x = vPos.x - m_vPivote.x;
        vAux.z = vPos.y - m_vPivote.y;
        // Picks the depth component from zMundo and the map y; m12 is minus the sine of the
        // inclination, so this needs an inclination with a non-zero sine.
        vAux.y = (vAux.z * m22 - zMundo) / m12;

        // Multiplies by the transpose of the stored matrix, using its rows as columns.
        vDest.x = vAux.x * m00 + vAux.y * m10 + vAux.z * m20;
        vDest.y = vAux.x * m01 + vAux.y * m11 + vAux.z * m21;
        vDest.z= zMundo;
    }

    // payos -                  CONSULTAS GEOMTRICAS

    public float GetTanInclinacion() => m12/m22;

    public float GetCosGiro() => m00;

    public float GetSinGiro() => m01;

    public float GetSinInclinacion() => - m12;

    public float GetCosInclinacion()=> - m22;

    public float GetAngInclinacion()=> math.acos(- m22);

    public float MundoAZMapa3D(TVector3 vPos) => - vPos.x * m10 - vPos.y * m11 + vPos.z * m12;

    public float MundoAMapaY(float y) => - y * m12;

    public float MundoAMapaZ(float z) => - z * m22;

    /// <summary>
    /// m22 is minus the cosine of the inclination, so a non-zero value returns y divided by that
    /// cosine.
    /// </summary>
    public float MapaYAMundoZ(float y)=> m22 == 0
            ? y   // Sin inclinacin la componente no lineal no existe  esta inversin da error
            : ( - y / m22);
    
    /// <summary>
    /// Rotates by giro alone, since m00 and m01 are its cosine and sine; giro 90 degrees sends (x,
    /// y) to (y, -x).
    /// </summary>
    public void GirarEnMundo(ref TVector2 vDest, TVector2 pos)
    {
        vDest.x=  pos.x*m00 + pos.y*m01;
        vDest.y= - pos.x*m01 + pos.y*m00;
    }

    public void GirarEnMundo(ref TVector2 vDest, float x, float y)
    {
        vDest.x=  x*m00 + y*m01;
        vDest.y= - x*m01 + y*m00;
    }

    /// <summary>
    /// Rows come out in map order: x row, y row, then the depth row as used in MundoAMapa3D,
    /// without the pivot.
    /// </summary>
    public void GetMatrix(TMatrix3 mM)
    {
        mM.m[0][0]= m00;
        mM.m[0][1]= m01;
        mM.m[0][2]= m02;
        mM.m[1][0]= m20;
        mM.m[1][1]= m21;
        mM.m[1][2]= m22;
        mM.m[2][0]= - m10;
        mM.m[2][1]= - m11;
        mM.m[2][2]= m12;
    }

    public int Serialise(ISavRW _pRW)
    {
        // Uses the raw field order, not the reordered layout of GetMatrix; the fields are then
        // overwritten with what the serialiser returns.
        TMatrix3 pMatrix= new TMatrix3(m00, m01, m02, m10, m11, m12, m20, m21, m22);

        pMatrix= _pRW.savStandardSerialise(pMatrix);

        m00= pMatrix.m[0][0];
        m01= pMatrix.m[0][1];
        m02= pMatrix.m[0][2];
        m10= pMatrix.m[1][0];
        m11= pMatrix.m[1][1];
        m12= pMatrix.m[1][2];
        m20= pMatrix.m[2][0];
        m21= pMatrix.m[2][1];
        m22= pMatrix.m[2][2];

        m_vPivote= _pRW.savType (m_vPivote);

        return 0;
    }
}
