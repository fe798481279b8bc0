/*
 * Holds a use count for the attached CBicho, loaded from the "NUMDEUSOS" key on Init, handed to
 * the creature together with TPB_PALA on Attach, shown as text through GetFraseNumeritoEnCuad and
 * saved and loaded through Serialise. Init must succeed before Attach or Serialise use the count,
 * and a load re-registers the creature with the restored info.
 */
using System.Globalization;
using Unity.Mathematics;
using UnityEngine;

public class TInfoPala
{
    public int iNumUsos;
    public int Serialise(ISavRW _pRW)
    {
        // savType returns the value, so assigning it back lets this one call serve both saving and
        // loading.
        iNumUsos = _pRW.savType(iNumUsos);
        return 0;
    }
}
/////////////////////////////////////////////////////////////////////////////
public class CComporPala : CCompor
{
    public const int NUM_USOS_DEFECTO = 3;

    TInfoPala m_InfoPala = new TInfoPala();
    public CComporPala() { }

    public override int Init(CMsb pMsb)
    {
        // Calling End first releases an earlier setup when Init is repeated; End does nothing
        // unless IsOk reports a valid state.
        End();
        int iRes = base.Init(pMsb);

        if (iRes == Base.RET_OK)
        {
            // When the key is absent, the count falls back to 3.
            m_InfoPala.iNumUsos = pMsb.FindKeyedInt("NUMDEUSOS", NUM_USOS_DEFECTO);
        }

        return iRes;
    }
    public override void End()
    {
        if (IsOk() == true)
        {
            LiberaVars();
            base.End();
        }
    }
    public override int Attach(CBicho pBicho)
    {
        int iRes = base.Attach(pBicho);

        if (iRes == Base.RET_OK)
        {
            // Nos aseguramos de que al primer tick, se inicialice el tipo de bicho correcto
            m_pBicho.SetTipoBicho(TipoBicho.TPB_PALA, m_InfoPala);
            // Marcamos el flag
            m_pBicho.GetFlagsCogible().Set(262144u);
        }
        return iRes;
    }
    public override void Detach()
    {
        m_pBicho = null;
    }
    public void BorraVars()
    {
        m_InfoPala.iNumUsos = 0;

    }
    public void LiberaVars()
    {
    }


    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        // Invariant culture keeps the digits free of locale formatting, so a count of 3 yields
        // "3".
        pszNum = string.Format(CultureInfo.InvariantCulture,"{0:D}",m_InfoPala.iNumUsos);
        return true;
    }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading() == true)
        {
            // Clearing before a load means that if the base state is not valid afterwards, the
            // count stays 0 rather than keeping an old value.
            BorraVars();
        }

        // Accede a la clase base :
        base.Serialise(_pRW);

        if (IsOk() == true)
        {
            m_InfoPala.Serialise(_pRW);

            if (_pRW.IsReading() == true)
            {
                // Nos aseguramos de q se llame a Attach para sincroniz
                m_pBicho.SetTipoBicho(TipoBicho.TPB_PALA, m_InfoPala);
            }
        }
        return Base.RET_OK;
    }
}
