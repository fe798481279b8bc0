/*
 * A CAnimadorVehiculo subtype with no fields of its own. Init, End and Serialise call empty local
 * hooks around the base calls.
 */
using UnityEngine;

public class CAnimadorVehiculoTanqueAnfibio : CAnimadorVehiculo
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
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        return 0;
    }

    private void BorraVars()
    {
    }
    private void LiberaVars()
    {
    }
}
