/*
 * Makes a creature a mine detector that can be picked up. Init takes the global detector radius
 * and stores its square. Attach gives the creature type TPB_DETECTOR with that info and the
 * FC_DETECTOR pick-up flag. After a save is loaded, the type is set again with the restored info.
 */
using System;
using UnityEngine;
using Point3 = UnityEngine.Vector3;

public class TInfoDetector
{
    /// <summary>
    /// Squared detection radius; for example, a radius of 100 is stored as 10000.
    /// </summary>
    public float fRadioDeteccion2;

    public int Serialise(ISavRW _pRW)
    {
        fRadioDeteccion2 = _pRW.savType(fRadioDeteccion2);
        return 0;
    }
};

public class CComporDetector : CCompor
{
    private const float RADIO_DEFECTO = 100.0f;

    private TInfoDetector m_Info = new TInfoDetector();


    public CComporDetector()
    {
    }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        m_Info.fRadioDeteccion2 = Globals.g_pParametrosGlobales.GetPorIndice_Float_RADIO_DETECTOR_MINAS;
        m_Info.fRadioDeteccion2 *= m_Info.fRadioDeteccion2;
        return base.Init(pMsb);
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam) { }

    public override int Attach(CBicho pBicho)
    {
        int iSts = base.Attach(pBicho);
        if (iSts == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_DETECTOR, m_Info);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_DETECTOR);
        }
        return iSts;
    }
    public override void Detach()
    {
        m_pBicho = null;
    }
    public void BorraVars()
    {
        // Default of 10000, the square of RADIO_DEFECTO (100); Init then replaces it with the
        // squared global radius.
        m_Info.fRadioDeteccion2 = 10000.0f;
    }
    public void LiberaVars() { }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            m_Info.Serialise(_pRW);
            miSav(_pRW);
        }
        return 0;
    }
    private int miSav(ISavRW pRW)
    {
        if (pRW.IsReading())
        {
            // Re-applies the type with the loaded info, as Attach does.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_DETECTOR, m_Info);
        }
        return 0;
    }
};
