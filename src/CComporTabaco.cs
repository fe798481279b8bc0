/*
 * Makes an object a stack of tobacco that can be picked up, counted in an inventory and thrown.
 * TInfoTabaco is published as the object's type info. It tracks the units, the cigarettes, which
 * object is on its way to collect the stack, and a countdown after a throw. A throw takes the
 * object out of the world lists and sets the countdown from the throw distance. Run counts it down
 * and, on reaching zero, makes the object drawable again and puts it back in those lists.
 */
using System.Globalization;

public class TInfoTabaco : IInventoryItem
{
    public int   iNumCigarros = 0;
    public uint  uNumUnidades = 0;
    /// <summary>
    /// Set while another object is heading to collect this one; AlguienVieneARecogerme tests it.
    /// </summary>
    public CBicho  pBichoQueVieneARecogerme = null;
    public uint  uTimer = 0; //Contador de actualizaciones que quedan para dejar el tabaco en el suelo tras halberlo lanzado
    
    public bool AlguienVieneARecogerme()
    {
        return pBichoQueVieneARecogerme != null;
    }
    
    /// <summary>
    /// The inventory count is the number of units, not of cigarettes.
    /// </summary>
    public uint GetInventoryCount() { return uNumUnidades; }
    
    public int Serialise(ISavRW _pRW)
    {
        iNumCigarros = _pRW.savType(iNumCigarros);
        uNumUnidades = _pRW.savType(uNumUnidades);
        pBichoQueVieneARecogerme = _pRW.savPtr(pBichoQueVieneARecogerme);
        uTimer = _pRW.savType(uTimer);

        return 0;
    }
}

public class CComporTabaco : CCompor
{
    private const float VEL_TABACO = 30.0f; //Pixeles por actualizacion
    private TInfoTabaco m_InfoTabaco = new TInfoTabaco();

    public CComporTabaco() { }

    public override int Init(CMsb pMsb)
    {
        End();

        int iRet = base.Init(pMsb);
        
        m_InfoTabaco.iNumCigarros = pMsb.FindKeyedInt("NUMCIGARROS", 0);
        m_InfoTabaco.pBichoQueVieneARecogerme = null;
        m_InfoTabaco.uNumUnidades = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);
        
        return iRet;
    }

    public override void PostInit()
    {
        // Clamps the configured units to the range from 1 to the tobacco fusion maximum; e.g.
        // NUMUNIDADES 0 becomes 1.
        if(m_InfoTabaco.uNumUnidades > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_TABACO))
        {
            m_InfoTabaco.uNumUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_TABACO);
        }

        if(m_InfoTabaco.uNumUnidades <= 0)
        {
            m_InfoTabaco.uNumUnidades = 1;
        }
    }

    public override void End()
    {
        if(IsOk())
        {
            LiberaVars();
            base.End();
        }
        
        // Resets the fields even when the component was not initialised.
        BorraVars();
    }

    public override void Run()
    {
        if(m_InfoTabaco.uTimer != 0)
        {
            // The object reappears on the update that takes the timer from 1 to 0; a timer of 0
            // means no throw is in flight.
            m_InfoTabaco.uTimer--;
            
            if(m_InfoTabaco.uTimer == 0)
            {
                m_pBicho.SetPintable(true);
                // Uses the same list mask 5 as the removal in MSG_TE_LANZO, so the object returns
                // to the lists it was taken from.
                Globals.g_pMundo.MeteBichoEnListas(m_pBicho, 5u, true);
            }
        }
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        switch((TMensaje)iMensaje)
        {
            case TMensaje.MSG_VOY_A_RECOGERTE:
            {
                m_InfoTabaco.pBichoQueVieneARecogerme = (CBicho)objParam;
                // Visibility flag 43 is set while someone is coming to collect the tobacco, and
                // cleared by MSG_DEJO_DE_IR_A_RECOGERTE.
                m_pBicho.GetFlagsVisibilidad().Set(43);

                break;
            }

            case TMensaje.MSG_DEJO_DE_IR_A_RECOGERTE:
            {
                m_InfoTabaco.pBichoQueVieneARecogerme = null;
                m_pBicho.GetFlagsVisibilidad().Clear(43);
                break;
            }

            case TMensaje.MSG_TE_LANZO:
            {
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 5u, true);
                                
                TMsgTeLanzo pMsgTeLanzo = (TMsgTeLanzo)objParam;
                TDescriptorPosicion descPosicionLanzamiento = new TDescriptorPosicion(pMsgTeLanzo.DescPosLanzamiento);
                CBicho pBichoLanzador = pMsgTeLanzo.pBichoLanzador;
                
                // When the thrower is in another scenario, the distance is measured from the
                // GetHermano object of the thrower's window instead of from the thrower.
                if(m_pBicho.m_nEscenario == pBichoLanzador.m_nEscenario)
                {
                    // Flight time in updates is distance over 30 pixels, truncated; a 95-pixel
                    // throw gives 3 updates.
                    m_InfoTabaco.uTimer = (uint)(GlobalMembers.DistVector(pBichoLanzador.GetPos(), descPosicionLanzamiento.Posicion) / VEL_TABACO);
                }
                else
                {
                    TInfoVentana pInfoTemp = (TInfoVentana)pBichoLanzador.GetBichoVentanaAsomado().GetInfoEspecial();
                    m_InfoTabaco.uTimer = (uint)(GlobalMembers.DistVector(pInfoTemp.GetHermano().GetPos(), descPosicionLanzamiento.Posicion) / VEL_TABACO);
                }

                // Throws shorter than 30 pixels would give 0, which Run treats as no throw, so at
                // least 1 is used.
                if(m_InfoTabaco.uTimer <= 0)
                {
                    m_InfoTabaco.uTimer = 1;
                }

                break;
            }
        }
    }

    public override int Attach(CBicho pBicho)
    {
        int iRet = base.Attach(pBicho);
        
        if(iRet == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_TABACO, m_InfoTabaco);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_TABACO);
            // Makes the object match the tobacco visibility flag.
            m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_TABACO);
        }

        return iRet;
    }
    
    public override void Detach()
    {
        m_pBicho = null;
    }
    
    public void BorraVars()
    {
        m_InfoTabaco.iNumCigarros = 0;
        m_InfoTabaco.uNumUnidades = 1;
        m_InfoTabaco.pBichoQueVieneARecogerme = null;
        m_InfoTabaco.uTimer = 0;
    }

    public void LiberaVars()
    {
    }

    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        // Shown as units over the maximum, e.g. "2/5" for 2 units when the maximum is 5.
        pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_InfoTabaco.uNumUnidades, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_TABACO));
        return true;
    }
    
    public override int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        
        if(IsOk())
        {
            m_InfoTabaco.Serialise(_pRW);            
            MiSav(_pRW);
        }
        
        return 0;
    }
    
    private int MiSav(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            // The loaded info is re-registered as the object's type info.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_TABACO, m_InfoTabaco);
        }

        return 0;
    }
}
