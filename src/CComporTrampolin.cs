/*
 * Turns an object into a springboard. Init reads two endpoints, PostInit uses the map to work out
 * which side of the segment between them is deep water and stores a jump angle, and Attach tags
 * the owning bicho as TPB_TRAMPOLIN and hands it m_InfoTrampolin. The endpoints and the angle all
 * live in that one info object, which PostInit may rewrite in place by swapping the endpoints.
 * PostInit reaches the map through m_pBicho, so the bicho must already be attached when it runs.
 */
using System;
using UnityEngine;

public class CComporTrampolin : CCompor
{
    /// <summary>
    /// Given to the bicho through SetTipoBicho. Holds the endpoints PosicionI and PosicionF and the
    /// jump angle AnguloParaTirarse.
    /// </summary>
    TInfoTrampolin m_InfoTrampolin = new TInfoTrampolin();

    // Public methods
    public CComporTrampolin()
    {
        m_bOk = false;
        // Starts the jump angle at zero. That zero is what remains if PostInit finds no deep-water
        // side.
        BorraVars();
    }

    public bool CalcPointSobreTrampolin(TVector2 vPosMapa, CTransformacionMundo Transform, ref TVector3 pDestPos, ref TSector ppDestSector)
    {
        return false;
    }
    public override int Init(CMsb _data)
    {
        // The angle is cleared first, then End tears down any earlier setup. End does nothing
        // unless IsOk, so a fresh component passes straight through.
        BorraVars();
        End();
        int _toReturn = 0;
        // _toReturn is 0 here, so base.Init always runs and its result is what Init returns.
        if (_toReturn == 0)
            _toReturn = base.Init(_data);
        // The endpoints are read whatever base.Init returned. POS_A becomes the start and POS_B
        // the end until PostInit possibly swaps them.
        _data.FindKeyedVector3("POS_A", ref m_InfoTrampolin.PosicionI);
        _data.FindKeyedVector3("POS_B", ref m_InfoTrampolin.PosicionF);
        return _toReturn;
    }

    public override void PostInit()
    {
        TVector3 Dir = new TVector3();

        //Saco la Normal
        GlobalMembers.SubVector(ref Dir, m_InfoTrampolin.PosicionF, m_InfoTrampolin.PosicionI);
        TVector3 vNormalizada = Dir;
        GlobalMembers.NormalizeVector(ref vNormalizada);

        //Calculo el punto medio para ver si hay obstáculos entre ambos puntos
        TVector3 PuntoMedio = new TVector3();
        GlobalMembers.AddVector(ref PuntoMedio, m_InfoTrampolin.PosicionI, m_InfoTrampolin.PosicionF);
        // The midpoint is (I + F) * 0.5. For example, I = (0,0,0) and F = (10,4,0) give (5,2,0).
        GlobalMembers.ScaleVector(ref PuntoMedio, PuntoMedio, 0.5f);

        //Caluclo el ángulo para ver si hay ángulos intransitables
        TVector2 vNormal = new TVector2();
        // Only x and y feed the perpendicular, and the side probes add it with a z offset of 0.
        MapaDefs.HallaNormal(ref vNormal, new TVector2(vNormalizada.x, vNormalizada.y));
        GlobalMembers.ScaleVector(ref vNormal, vNormal, Math.Abs(-22.14f));

        // Without a sector there is no map to query, so the angle keeps its zero value.
        if (m_pBicho.GetSector() != null)
        {
            //Compruebo si alguno de los dos lados es agua profunda
            TVector3 pointRight = new TVector3();
            // Probes one point on each side of the midpoint, offset by +vNormal here and by
            // -vNormal below.
            GlobalMembers.AddVector(ref pointRight, PuntoMedio, new TVector3(vNormal.x, vNormal.y, 0.0f));
            TSector pSectorDestRight = m_pBicho.GetSector().GetMapa().FindSector3D(pointRight);

            TVector3 pointLeft = new TVector3();
            GlobalMembers.SubVector(ref pointLeft, PuntoMedio, new TVector3(vNormal.x, vNormal.y, 0.0f));
            TSector pSectorDestLeft = m_pBicho.GetSector().GetMapa().FindSector3D(pointLeft);

            // If the +vNormal side is deep water and both sides are transitable, the jump angle
            // points along +vNormal.
            if (pSectorDestRight != null && pSectorDestRight.EsTerrenoAguaProfunda() && pSectorDestRight.EsTransitable() && pSectorDestLeft != null && pSectorDestLeft.EsTransitable())
            {
                m_InfoTrampolin.AnguloParaTirarse.SetFromVector(vNormal.x, vNormal.y);
            }
            else if (pSectorDestLeft != null && pSectorDestLeft.EsTerrenoAguaProfunda() && pSectorDestLeft.EsTransitable() && pSectorDestRight != null && pSectorDestRight.EsTransitable())
            {
                // Mirror case. Negating Dir and the normal and swapping the endpoints keeps Dir
                // equal to the new PosicionF - PosicionI. It also turns the water side into
                // +vNormal, so the stored angle points at the water in both branches.
                GlobalMembers.ScaleVector(ref Dir, Dir, -1.0f);
                GlobalMembers.ScaleVector(ref vNormalizada, vNormalizada, -1.0f);
                GlobalMembers.ScaleVector(ref vNormal, vNormal, -1.0f);
                TVector3 vPointTemp = m_InfoTrampolin.PosicionF;
                m_InfoTrampolin.PosicionF = m_InfoTrampolin.PosicionI;
                m_InfoTrampolin.PosicionI = vPointTemp;
                m_InfoTrampolin.AnguloParaTirarse.SetFromVector(vNormal.x, vNormal.y);
            }
            for (uint iSuben = 0; iSuben <= 10; iSuben++)
            {
                // fPorcentaje runs 0.0, 0.1 ... 1.0. The 11 samples go from PosicionI to PosicionI
                // + Dir, each shifted by +vNormal and then by -vNormal.
                float fPorcentaje = iSuben / 10.0f;
                //Compruebo que ninguno de los dos lados sea un sector intrarnsitable
                TVector3 vPunto = new TVector3();
                GlobalMembers.ScaleVector(ref vPunto, Dir, fPorcentaje);
                GlobalMembers.AddVector(ref vPunto, vPunto, m_InfoTrampolin.PosicionI);
                GlobalMembers.AddVector(ref vPunto, vPunto, new TVector3(vNormal.x, vNormal.y, 0.0f));
                m_pBicho.GetSector().GetMapa().FindSector3D(vPunto);

                TVector3 vPunto2 = new TVector3();
                GlobalMembers.ScaleVector(ref vPunto2, Dir, fPorcentaje);
                GlobalMembers.AddVector(ref vPunto2, vPunto2, m_InfoTrampolin.PosicionI);
                GlobalMembers.AddVector(ref vPunto2, vPunto2, new TVector3(vNormal.x * -1.0f, vNormal.y * -1.0f, 0.0f));
                m_pBicho.GetSector().GetMapa().FindSector3D(vPunto2);
            }
        }
    }

    public override void End()
    {
        // Only a set-up component is torn down. m_bOk is cleared afterwards, so a second End does
        // nothing.
        if (IsOk())
        {
            LiberaVars();
            base.End();
            m_bOk = false;
        }
    }

    public override int Attach(CBicho _pb)
    {
        base.Attach(_pb);
        // The bicho receives the info object so it can see the endpoints and angle. Flag 4096 is
        // set here and cleared in Detach.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAMPOLIN, m_InfoTrampolin);
        m_pBicho.GetFlagsUsable().Set(4096);
        return 0;
    }

    public override void Detach()
    {
        // Undoes Attach's type and flag before calling base.Detach.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);
        m_pBicho.GetFlagsUsable().Clear(4096);
        base.Detach();
    }

    // Private methods
    void BorraVars()
    {
        m_InfoTrampolin.AnguloParaTirarse.SetZero();
    }

    void LiberaVars()
    { }
    public override int Serialise(ISavRW _pRW)
    {
        // On load the jump angle is zeroed before the base state is restored.
        if (_pRW.IsReading())
        {
            //Si estamos leyendo...
            BorraVars();
        }
        base.Serialise(_pRW);
        // The info is written or read only when IsOk, so saver and loader must agree on this for
        // the stream to line up.
        if (IsOk())
        {
            m_InfoTrampolin.Serialise(_pRW);
            if (_pRW.IsReading())
            {
                // After a load the bicho is handed the info again, as Attach does.
                m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAMPOLIN, m_InfoTrampolin);
            }
        }
        return 0;
    }
}
