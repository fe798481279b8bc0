// ----------------------------------------------------------------------------------------
// class CComporMetralleta
// ----------------------------------------------------------------------------------------

public class CComporMetralleta : CCompor {
    const string CAMPO_ALEMANA = "ALEMANA";
    /// <summary>
    /// Sentinel for unlimited ammo. Init sets it when ALEMANA is false, PostInit skips the ammo cap
    /// for it, and GetFraseNumeritoEnCuad shows no counter for it.
    /// </summary>
    const uint NUM_BALAS_INFINITAS = 32000u;

    /// <summary>
    /// Handed to the bicho through SetTipoBicho in Attach and again after a load in Serialise.
    /// </summary>
    TInfoArma m_Info = new TInfoArma();

    // Constructora

    public CComporMetralleta ()
        : base()
    {
    }

    // Inicialización

    public override int Init (CMsb pMsb)
    {
        // End runs before base.Init so a repeated Init starts from BorraVars defaults: 0 bullets,
        // 1 unit, bArmaJapo false.
        End();

        int iRes = base.Init(pMsb);
        if (iRes == 0) {
            // Only when ALEMANA is true does the weapon get a finite count. NUMBALAS comes from
            // the key if present, otherwise from the global parameter, and NUMUNIDADES defaults to
            // 1.
            if (pMsb.FindKeyedBool(CAMPO_ALEMANA, false)) {
                if (pMsb.FindKey("NUMBALAS") != null) {
                    m_Info.uNumBalas = (uint)pMsb.FindKeyedInt("NUMBALAS", 0);
                }
                else {
                    m_Info.uNumBalas = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_NUMBALASMETRALLETAALEMANA;
                }
                m_Info.uNumUnidades = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);
                return iRes;
            }
            m_Info.uNumBalas = NUM_BALAS_INFINITAS;
        }
        return iRes;
    }

    public override void PostInit ()
    {
        // Uses m_pBicho, so it must run after Attach. Units are capped at the type's fusion
        // maximum: 5 units with a maximum of 3 becomes 3.
        if (m_Info.uNumUnidades > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho()))
        {
            m_Info.uNumUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho());
        }

        // uNumUnidades is unsigned, so this only catches 0, which becomes 1.
        if (m_Info.uNumUnidades <= 0)
        {
            m_Info.uNumUnidades = 1;
        }

        // The sentinel is skipped because 32000 would otherwise be cut to the ammo maximum and
        // lose its unlimited meaning.
        if (m_Info.uNumBalas != NUM_BALAS_INFINITAS)
        {
            if (m_Info.uNumBalas > TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho()))
            {
                m_Info.uNumBalas = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho());
            }
        }
    }

    public override void End ()
    {
        // LiberaVars and base.End run only when IsOk, but the fields are always reset.
        if (IsOk()) {
		    LiberaVars();
            base.End();
        }
        BorraVars();
    }

    public override void RecibeMensaje (int iMensaje, object objParam)
    {
    }

    // Intenta pegar a su contenedor lógico «pBicho» con el comportamiento 
    // apropiado, devolviendo un código indicativo de si lo ha conseguido
    // o no

    public override int Attach (CBicho pBicho)
    {
        int iRes = base.Attach(pBicho);
        if(iRes == 0) {
            // Marco el tipo de bicho que soy
            m_pBicho.SetTipoBicho(TipoBicho.TPB_METRALLETA,m_Info);

            m_pBicho.GetFlagsCogible().Set(16u);
        } // if
        return iRes;
    }

    // «De-attachea» el comportamiento de su contenedor lógico

    public override void Detach()
    {
        // Only the reference is dropped, so later calls that read m_pBicho need a new Attach.
        m_pBicho = null;
    }

    /*------ Funciones auxiliares -------*/

    public void BorraVars ()
    {
        m_Info.uNumBalas = 0;
        m_Info.uNumUnidades = 1;
        m_Info.bArmaJapo = false;
    }

    public void LiberaVars ()
    {
    }

    public override bool GetFraseNumeritoEnCuad (ref string pszNum, int iLongSz)
    {
        bool bRes = false;

        if(m_Info.uNumBalas != NUM_BALAS_INFINITAS){
            // The first argument is always empty. The text is bullets/max and units/max, e.g. 12
            // of 50 bullets and 2 of 3 units give "12/50     2/3".
            pszNum = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1:D}/{2:D}     {3:D}/{4:D}",
                m_Info.uNumBalas == 0 ? "" : "",
                m_Info.uNumBalas,
                TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho()),
                m_Info.uNumUnidades,
                TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho()));
            bRes = true;
        } // if

        return bRes;
    }

    public override int Serialise (ISavRW _pRW)
    {
        // Clearing fields before a read keeps defaults for anything the stream does not restore.
        // After reading, the type and info are registered again on the bicho.
        if (_pRW.IsReading ()) {
      	    BorraVars ();
        }
        base.Serialise(_pRW);

        if (IsOk ()) {
            m_Info.Serialise(_pRW);  

            if (_pRW.IsReading()) {
                m_pBicho.SetTipoBicho (
                    TipoBicho.TPB_METRALLETA,
                    m_Info);
            }
        }
		return 0;
    }
} // class CComporMetralleta
