/*
 * A vehicle animator subtype whose Init, End and Serialise only add empty local clear and release
 * hooks around the CAnimadorVehiculo versions.
 */
using UnityEngine;

public class CAnimadorVehiculoWillis : CAnimadorVehiculo
{

    public override int Init(string pszToken, CMsb pMsb, int iEscenario, bool bConSombra)
    {
        End();
        BorraVars();
        base.Init(pszToken, pMsb, iEscenario, bConSombra);
        return (IsOk() ? 0 : 1);
    }
    public override void End()
    {
        if (IsOk())
        {
            // The local release precedes base.End, the reverse of Init, which clears local vars
            // before base.Init.
            LiberaVars();
            base.End();
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        int iRes = 0;
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        iRes = base.Serialise(_pRW);
        return iRes;
    }

    private void BorraVars()
    {
    }
    private void LiberaVars()
    {
    }
}
