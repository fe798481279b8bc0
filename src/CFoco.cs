/*
 * Holds the scenario given to Init and offers a static measure of how far a target lies along -z
 * from a position.
 */
using UnityEngine;

public class CFoco
{
    CEscenarioMundoVisual m_pEscenario;

    public int Init(CEscenarioMundoVisual pEscenario)
    {
        m_pEscenario = pEscenario;
        return 0;
    }

    public static float CalcElongacionFoco(TVector3 vPos, TVector3 vTarget)
    {
        TVector3 vectordestinoorigen = TVector3.Zero;
        TVector3 vectortrasero = TVector3.Zero;

        GlobalMembers.SetVector(ref vectordestinoorigen, vTarget.x - vPos.x, vTarget.y - vPos.y, vTarget.z - vPos.z);
        GlobalMembers.SetVector(ref vectortrasero, 0, 0, -1);
        float ang_orientproy_cam1 = GlobalMembers.DotProdVector(vectordestinoorigen, vectortrasero);
        // Adding 1 keeps the divisor positive for coinciding points: a target 9 units along -z
        // gives 9/10 = 0.9 and a result of 0.4, while one 9 units along +z gives 7.6.
        float ang_normalizado_cam = (ang_orientproy_cam1 / ((GlobalMembers.ModVector(vectordestinoorigen) + 1))); // [-1...1]
        float ang_normalizado = (1 - ang_normalizado_cam);//[0...2]
        float elongacion_cam = ang_normalizado * 4;
        return elongacion_cam;
    }
}
