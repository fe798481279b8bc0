/*
 * Makes a creature an ammunition clip pickup. Init reads the bullet count, unit count and clip
 * type from the data block into one TInfoCargador. Attach hands that object to the creature as its
 * type data and sets the clip pickup flag. Serialise saves or restores the object and hands it to
 * the creature again on load. The on-screen number shows current bullets over a maximum looked up
 * for the creature.
 */
using System.Globalization;

using UnityEngine;

public class TInfoCargador
{
    public uint uNumBalas;
    public uint uNumUnidades;
    public TTipoArma TipoCargador;

    public uint GetInventoryCount()
    {
        //-> obtenemos la cantidad del cargador
        return uNumUnidades;
    }

    /// <summary>
    /// Field order sets the save layout: bullets, then units, then the clip type stored as a single
    /// byte.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        uNumBalas = _pRW.savType(uNumBalas);
        uNumUnidades = _pRW.savType(uNumUnidades);
        TipoCargador = (TTipoArma)_pRW.savType((byte)TipoCargador);

        return 0;
    }
}


public class CComporCargador : CCompor
{
    // Protegido:
    private TInfoCargador m_InfoCargador = new TInfoCargador();

    public CComporCargador()
    {

    }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();
        int iResult = base.Init(pMsb);

        // When the keys are missing, the clip has zero bullets and one unit.
        m_InfoCargador.uNumBalas = (uint)pMsb.FindKeyedInt("NUMBALAS", 0);
        m_InfoCargador.uNumUnidades = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);

        // Names are compared with stricmp. A missing or unknown name keeps the ARMA_PISTOLA
        // default from BorraVars, and CARGADOR_ZETA maps to ARMA_METRALLETA. Every branch returns
        // the base result, so a failed base Init still reports failure.
        string szTemp = pMsb.FindKeyedStr("TIPO_CARGADOR", "");
        if (Base.stricmp(szTemp, "CARGADOR_BAZOOKA") == 0)
        {
            m_InfoCargador.TipoCargador = TTipoArma.ARMA_BAZOOKA;
            return iResult;
        }
        else if (Base.stricmp(szTemp, "CARGADOR_RIFLE") == 0)
        {
            m_InfoCargador.TipoCargador = TTipoArma.ARMA_RIFLE;
            return iResult;
        }
        else if (Base.stricmp(szTemp, "CARGADOR_RIFLECORTO") == 0)
        {
            m_InfoCargador.TipoCargador = TTipoArma.ARMA_RIFLECORTO;
            return iResult;
        }
        else if (Base.stricmp(szTemp, "CARGADOR_PISTOLA") == 0)
        {
            m_InfoCargador.TipoCargador = TTipoArma.ARMA_PISTOLA;
            return iResult;
        }
        else if (Base.stricmp(szTemp, "CARGADOR_ZETA") == 0)
        {
            m_InfoCargador.TipoCargador = TTipoArma.ARMA_METRALLETA;
            return iResult;
        }
        else if (Base.stricmp(szTemp, "CARGADOR_ARPON") == 0)
        {
            m_InfoCargador.TipoCargador = TTipoArma.ARMA_ARPON;
        }

        return iResult;
    }


    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    public override void RecibeMensaje(int iMensaje, object objParam)
    {

    }


    public override int Attach(CBicho pBicho)
    {
        int iResult = base.Attach(pBicho);
        if (iResult == 0)
        {
            // The creature gets the clip data and the pickup flag only when the base attach
            // succeeds.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_CARGADOR, m_InfoCargador);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_CARGADOR);
        }
        return iResult;
    }


    public override void Detach()
    {
        m_pBicho = null;
    }

    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        // Example: 12 bullets with a maximum of 30 gives "12/30". The invariant culture keeps the
        // digits free of locale formatting.
        pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_InfoCargador.uNumBalas, TablaCantidadesFusion.GetMaxNumBalasCargador(m_pBicho));
        return true;
    }


    public override int Serialise(ISavRW _pRW)
    {
        // On load the defaults are set first. The saved clip data replaces them only if the
        // component reports itself initialised after the base load.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_InfoCargador.Serialise(_pRW);
            MiSav(_pRW);
        }
        return 0;
    }

    // Privado:
    private int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_CARGADOR, m_InfoCargador);
        }
        return 0;
    }


    public void BorraVars()
    {
        m_InfoCargador.uNumBalas = 0;
        m_InfoCargador.TipoCargador = TTipoArma.ARMA_PISTOLA;
        m_InfoCargador.uNumUnidades = 1;
    }


    public void LiberaVars()
    {

    }
}
