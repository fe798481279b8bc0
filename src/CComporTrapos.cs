/*
 * Marks a bicho as TPB_TRAPOS and keeps two numbers for it: a count from NUMRETALES and a range
 * parsed from TIPO_TRAPOS. Init fills TInfoTrapos from the CMsb data, and Attach hands that object
 * to the bicho when base.Attach succeeds. Serialise saves the object and, on load, hands it to the
 * bicho again.
 */
using System;

public class TInfoTrapos
{
    public int iNumRetales;
    public int RangoRetales;

    public int Serialise(ISavRW _pRW)
    {
        // savType writes the value or returns the one read, so the same call order serves both
        // save and load. The two fields must stay in this order.
        iNumRetales = _pRW.savType(iNumRetales);
        RangoRetales = _pRW.savType(RangoRetales);

        return 0;
    }
}

public class CComporTrapos : CCompor
{
    TInfoTrapos m_InfoTrapos = new TInfoTrapos();

    public CComporTrapos()
    { }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        int fInit = base.Init(pMsb);

        // Defaults to 1000 when the key is absent. It is read whatever base.Init returned.
        m_InfoTrapos.iNumRetales = pMsb.FindKeyedInt("NUMRETALES", 1000);
        string szRangoRetales = pMsb.FindKeyedStr("TIPO_TRAPOS", "");

        // The range id comes from Ranges.GetRangoPorString. An absent key passes its empty default
        // string.
        m_InfoTrapos.RangoRetales = Ranges.GetRangoPorString(szRangoRetales);


        return fInit;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
    }

    public override int Attach(CBicho pBicho)
    {
        int Init = base.Attach(pBicho);
        // Only a successful base attach (0) registers the type.
        if (Init == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAPOS, m_InfoTrapos);
        }
        return Init;
    }

    public override void Detach()
    {
        m_pBicho = null;
    }

    public void BorraVars()
    {
        m_InfoTrapos.iNumRetales = 0;
        m_InfoTrapos.RangoRetales = 0;
    }
    public void LiberaVars()
    { }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            //Si estamos leyendo...
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_InfoTrapos.Serialise(_pRW);
            MiSav(_pRW);
        }
        return 0;
    }

    int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // MiSav re-registers the loaded info with the bicho, as Attach does.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_TRAPOS, m_InfoTrapos);
        }
        return 0;
    }
}
