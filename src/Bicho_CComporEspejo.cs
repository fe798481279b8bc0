/// <summary>
/// Gives a bicho mirror behaviour. CComporEspejo owns one TInfoEspejo, whose only state is the
/// iTicksDeslumbrado count, and hands that same object to the bicho through SetTipoBicho on Attach
/// and again after a load. Init first resets the count to the built-in default and then, only if
/// base initialisation succeeds, takes it from the global parameters.
/// </summary>
public class TInfoEspejo
{
    public int iTicksDeslumbrado;

    public int Serialise(ISavRW _pRW)
    {
        // The returned value is assigned back, so this single call both writes the field when
        // saving and fills it when loading.
        this.iTicksDeslumbrado = _pRW.savType(this.iTicksDeslumbrado);
        return 0;
    }
}
public class CComporEspejo : CCompor
{
    private const int TICKS_DESLUMBRADO_POR_DEFECTO = 100;

    private TInfoEspejo m_InfoEspejo = new TInfoEspejo();

    public CComporEspejo()
    {
    }

    public override int Init(CMsb pMsb)
    {
        this.End();
        this.BorraVars();
        int result = base.Init(pMsb);
        if (result == 0)
        {
            // Replaces the default of 100 set by BorraVars; if base.Init fails, that default
            // stays.
            this.m_InfoEspejo.iTicksDeslumbrado = Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_DESLUMBRADO;
        }
        return result;
    }

    public override void End()
    {
        if (this.IsOk())
        {
            this.LiberaVars();
            base.End();
        }
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
    }

    public override int Attach(CBicho pBicho)
    {
        int result = base.Attach(pBicho);
        if (result == 0)
        {
            this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ESPEJO, this.m_InfoEspejo);
            this.m_pBicho.GetFlagsCogible().Set(262144u);
        }
        return result;
    }

    public override void Detach()
    {
        base.Detach();
    }

    public void BorraVars()
    {
        this.m_InfoEspejo.iTicksDeslumbrado = TICKS_DESLUMBRADO_POR_DEFECTO;
    }

    public void LiberaVars()
    {
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            this.m_InfoEspejo.Serialise(_pRW);
            if (_pRW.IsReading())
            {
                // Re-registers the same TInfoEspejo instance with the bicho once its count has
                // been read.
                this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ESPEJO, this.m_InfoEspejo);
            }
        }
        return 0;
    }
}
