/*
 * A static cannon animator that adds no state to its static-weapon base: Init, End and Serialise
 * pass through to the base, and the empty BorraVars and LiberaVars hooks run around those calls.
 */
using UnityEngine;

public class CAnimadorArmaEstaticaCanion : CAnimadorArmaEstatica
{

    public CAnimadorArmaEstaticaCanion() : base()
    {
    }

    /// <summary>
    /// Returns 0 when the base initialises and 1 otherwise; on failure it releases whatever the
    /// base had set up.
    /// </summary>
    override public int Init(string pszToken, CMsb pMsb, int iEscenario, bool bConSombra)
    {
        End();
        BorraVars();

        int iRetVal = 1;

        if (0 == base.Init(pszToken, pMsb, iEscenario, bConSombra))
        {
            iRetVal = 0;
        }

        if (0 != iRetVal)
        {
            LiberaVars();
            base.End();
        }

        return iRetVal;
    }

    override public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// On load it resets its own fields before the base reads, then returns the base's result.
    /// </summary>
    override public int Serialise(ISavRW _pRW)
    {
        int iRetVal = 0;

        if (_pRW.IsReading())
        {
            BorraVars();
        }

        iRetVal = base.Serialise(_pRW);

        if (IsOk() && iRetVal == 0)
        {
            if (0 != iRetVal)
            {
                LiberaVars();
                base.End();
            }
        }

        return iRetVal;
    }



    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }
}
