/*
 * Defines two components that each keep a small info object and hand it to their owning CBicho
 * through SetTipoBicho. CComporLanzallamas reads a starting iCantDeCombustible count and three
 * float sizes from the CMsb in Init, falling back to class constants. CComporLataComida reads a
 * unit count, which PostInit clamps between 1 and the fusion maximum for TPB_LATA_COMIDA. Both set
 * a flag bit in GetFlagsCogible on Attach and show their count through GetFraseNumeritoEnCuad. On
 * load, Serialise zeroes the info with BorraVars, reads it back and passes the same info object to
 * the owner again.
 */
using System;
using Random = UnityEngine.Random;
using System.Globalization;
using UnityEngine;

/// <summary>
/// CComporLanzallamas passes the same instance of this class to SetTipoBicho in Attach and again
/// after loading.
/// </summary>
public class TInfoLanzallamas
{
    public Int32 iCantDeCombustible;
    public Int32 iCantDeCombustibleInicial;
    public float fAncho;
    public float fLargo;
    public float fAlto;

    /// <summary>
    /// Reads or writes the five fields in declaration order through savType, and that order is the
    /// save layout. Reordering or adding fields changes how saves written before the change are
    /// decoded. Always returns 0.
    /// </summary>
    public Int32 Serialise(ISavRW _pRW)
    {
        iCantDeCombustible = _pRW.savType(iCantDeCombustible);
        iCantDeCombustibleInicial = _pRW.savType(iCantDeCombustibleInicial);
        fAncho = _pRW.savType(fAncho);
        fLargo = _pRW.savType(fLargo);
        fAlto = _pRW.savType(fAlto);
        return (0);
    } // Serialiser
} // TInfoLanzallamas

public class TMsgLanzallamas
{
    public CBicho pBichoUsuario;
    public TDescriptorPosicion DescPosTarget = new TDescriptorPosicion();

    /// <summary>
    /// Returns 0 without touching either field, so neither pBichoUsuario nor DescPosTarget is
    /// stored.
    /// </summary>
    public Int32 Serialise(ISavRW _pRW)
    {
        return (0);
    } // Serialiser
}; // TMsgLanzallamas


public class CComporLanzallamas : CCompor
{
    /// <summary>
    /// Created once with the component and reset in place by BorraVars rather than replaced, so the
    /// object given to the owner stays the one this component updates.
    /// </summary>
    private TInfoLanzallamas m_InfoLanzallamas = new TInfoLanzallamas();

    /* Metodos públicos */

    public CComporLanzallamas()
    {
        m_bOk = false;
    }

    /// <summary>
    /// base.Init runs before BorraVars, so the info is zeroed whatever base.Init returns. Only when
    /// it returns 0 are the configured values loaded and m_bOk set to true.
    /// </summary>
    public override Int32 Init(CMsb pMsb)
    {
        Int32 nResult = base.Init(pMsb);	// Obtenemos el dummy y la posición del bicho
        BorraVars();				//  - inicializamos las variables para tenerlas a raya
        if (nResult == 0)
        {
            m_InfoLanzallamas.iCantDeCombustibleInicial = pMsb.FindKeyedInt("CANT_DE_COMBUSTIBLE", 0);
            // A missing key yields 0, and any value of 0 or below falls back to
            // CANT_COMBUSTIBLE_DEFECTO. For example, a configured -5 becomes 100.
            if (m_InfoLanzallamas.iCantDeCombustibleInicial <= 0)
                m_InfoLanzallamas.iCantDeCombustibleInicial = CANT_COMBUSTIBLE_DEFECTO;

            // The current count starts equal to the initial count.
            m_InfoLanzallamas.iCantDeCombustible = m_InfoLanzallamas.iCantDeCombustibleInicial;

            // No range check follows these reads, so whatever FindKeyedFloat returns is stored as
            // it is.
            m_InfoLanzallamas.fAncho = pMsb.FindKeyedFloat("ANCHO_LLAMA", ANCHO_LLAMA_DEFECTO);
            m_InfoLanzallamas.fLargo = pMsb.FindKeyedFloat("LARGO_LLAMA", LARGO_LLAMA_DEFECTO);
            m_InfoLanzallamas.fAlto = pMsb.FindKeyedFloat("ALTO_LLAMA", ALTO_LLAMA_DEFECTO);
            m_bOk = true;
        } //if( nResult == 0 )
        return nResult;
    }

    public override void End()
    {
        // Acts only when IsOk. It clears m_bOk itself and does not call base.End.
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }


    public override Int32 Attach(CBicho pBicho)
    {
        if (base.Attach(pBicho) == 0)
        {
            // Registers the owner as TPB_LANZALLAMAS with the live info object. Detach undoes both
            // this and the flag bit.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_LANZALLAMAS, m_InfoLanzallamas);
            m_pBicho.GetFlagsCogible().Set(2048u);
        }
        // Returns 0 even when base.Attach fails, and in that case the owner is not registered.
        return (0);
    }

    public override void Detach()
    {
        // Resets the owner's type and flag before base.Detach runs, while m_pBicho still refers to
        // the owner.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        m_pBicho.GetFlagsCogible().Clear(2048u);
        base.Detach();
    }

    public override void RecibeMensaje(Int32 iMensaje, System.Object objParam)
    {
    }

    // Métodos varios del dummy

    public void BorraVars()
    {
        // Zeroes the fields in place and leaves m_bOk alone. Init and Serialise call it first so
        // no earlier values remain.
        m_InfoLanzallamas.iCantDeCombustibleInicial = 0;
        m_InfoLanzallamas.fAncho = 0.0f;
        m_InfoLanzallamas.fLargo = 0.0f;
        m_InfoLanzallamas.fAlto = 0.0f;
        m_InfoLanzallamas.iCantDeCombustible = 0;
    } //BorraVars(void);
    public void LiberaVars()
    {
        return;
    }  //void LiberaVars(void);

    public override Boolean GetFraseNumeritoEnCuad(ref String pszNum, Int32 iLongSz)
    {
        // Formats the current count as a plain integer in invariant culture, so 100 gives "100".
        // iLongSz plays no part in the result.
        pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}", m_InfoLanzallamas.iCantDeCombustible);
        return true;
    }


    public override Int32 Serialise(ISavRW _pRW)
    {
        // Zeroing on read means a field skipped below when IsOk is false does not keep a value
        // from an earlier load.
        if (_pRW.IsReading())
            BorraVars();	// por si nos meten de Save, y previamente hemos hecho un Load...

        base.Serialise(_pRW);
        // Both writing and reading check IsOk after base.Serialise, so the info block is in the
        // stream only for components that are OK.
        if (IsOk())
        {
            m_InfoLanzallamas.Serialise(_pRW);
            MiSav(_pRW);
        }

        return (0);
    } // Serialiser

    /// <summary>
    /// On read, hands the reloaded info object to the owner again as TPB_LANZALLAMAS. On write it
    /// does nothing.
    /// </summary>
    private Int32 MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            m_pBicho.SetTipoBicho(TipoBicho.TPB_LANZALLAMAS, m_InfoLanzallamas);
        return 0;
    }


    private enum TEstado
    {
        ST_NULO,
        ST_DISPARANDO
    };

    /// <summary>
    /// The count default replaces missing or non-positive values. The three size defaults arrive
    /// only as FindKeyedFloat's default argument.
    /// </summary>
    private const Int32 CANT_COMBUSTIBLE_DEFECTO = 100;
    private const float ANCHO_LLAMA_DEFECTO = 60.0f;
    private const float LARGO_LLAMA_DEFECTO = 150.0f;
    private const float ALTO_LLAMA_DEFECTO = 60.0f;
}; //class CComporLanzallamas


public class TInfoLataComida : IInventoryItem
{
    /// <summary>
    /// The unit count that GetInventoryCount reports through IInventoryItem.
    /// </summary>
    public UInt32 uNumUnidades;

    public UInt32 GetInventoryCount()
    {
        return uNumUnidades;
    }

    public Int32 Serialise(ISavRW _pRW)
    {
        uNumUnidades = _pRW.savType(uNumUnidades);
        return (0);
    } // Serialiser
} //TInfoLataComida


public class CComporLataComida : CCompor
{
    /* Sección de variables de instancia */

    TInfoLataComida m_InfoLataComida = new TInfoLataComida();

    /* Metodos */
    public CComporLataComida()
    {
    } //CComporLataComida();


    /// <summary>
    /// Calls End and BorraVars before base.Init, so a reused component is shut down and zeroed
    /// first. The count defaults to 1 when NUMUNIDADES is absent.
    /// </summary>
    public override Int32 Init(CMsb pMsb)
    {
        Int32 iResultado;
        End();
        BorraVars();
        iResultado = base.Init(pMsb);

        if (iResultado == 0)
        {
            // The cast turns a negative configured value into a large UInt32, for example -1
            // becomes 4294967295, which PostInit then caps at the fusion maximum.
            m_InfoLataComida.uNumUnidades = (UInt32)pMsb.FindKeyedInt("NUMUNIDADES", 1);
        }

        return iResultado;
    }

    /// <summary>
    /// Clamps the count into 1 through the maximum: it first caps the count at
    /// GetMaxNumFusionesTipoBicho, then raises 0 to 1. The count is unsigned, so the "&lt;= 0" test
    /// only matches 0. With a maximum of 5, a count of 8 becomes 5 and 0 becomes 1.
    /// </summary>
    public override void PostInit()
    {
        if (m_InfoLataComida.uNumUnidades > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_LATA_COMIDA))
        {
            m_InfoLataComida.uNumUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_LATA_COMIDA);
        }

        if (m_InfoLataComida.uNumUnidades <= 0)
        {
            m_InfoLataComida.uNumUnidades = 1;
        }
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void RecibeMensaje(Int32 iMensaje, System.Object objParam)
    {
    }

    public override Int32 Attach(CBicho pBicho)
    {
        Int32 iResultado = base.Attach(pBicho);
        if (iResultado == 0)
        {
            // Passes base.Attach's result through, and registers the owner and sets flag bit
            // 262144 only when that result is 0.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_LATA_COMIDA, m_InfoLataComida);
            m_pBicho.GetFlagsCogible().Set(262144u);
        }
        return iResultado;
    }

    /// <summary>
    /// Calls only base.Detach, so the type and flag set in Attach stay on the owner.
    /// </summary>
    public override void Detach()
    {
        base.Detach();
    } // void Detach();

    // BorraVars() --------------------------------------------------------

    public void BorraVars()
    {
        m_InfoLataComida.uNumUnidades = 0;
    }  //BorraVars(void);

    // LiberaVars() !--------------------------------------------------------
    public void LiberaVars()
    {
        return;
    }  //void LiberaVars(void);

    public override Boolean GetFraseNumeritoEnCuad(ref String pszNum, Int32 iLongSz)
    {
        // Shows the count over the maximum, so 3 units with a maximum of 5 gives "3/5".
        pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_InfoLataComida.uNumUnidades, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_LATA_COMIDA));
        return true;
    }

    /// <summary>
    /// Zeroes the info on read, runs base first, then handles the info only when IsOk. After
    /// reading, it registers the info with the owner again.
    /// </summary>
    public override Int32 Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_InfoLataComida.Serialise(_pRW);
            if (_pRW.IsReading())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_LATA_COMIDA, m_InfoLataComida);
            }
        }

        return (0);
    } // Serialiser

}; //class CComporLataComida;
