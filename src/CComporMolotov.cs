/*
 * Turns a thrown object into a delayed explosion. A launch message stores the thrower and the
 * target, takes the object out of the world lists, and turns the throw distance into a tick
 * countdown. Run counts down and, at zero, builds an explosion object at the target from generated
 * MSB text, then sentences its own object. Init reads the unit count, PostInit clamps it, and
 * Serialise keeps a pending throw across a save.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

/////////////////////////////////////////////////////

public class CComporMolotov : CCompor
{
    /// <summary>
    /// Distance covered per tick for the countdown: a 75-unit throw gives 75 / 30 = 2.5, truncated
    /// to 2 ticks.
    /// </summary>
    private const float VEL_GRANADA = 30.0f;

    /// <summary>
    /// With no launcher set, Run does nothing until a launch message arrives.
    /// </summary>
    public void BorraVars()
    { 
        m_uTimer = 0;
        m_pBichoLanzador = null;
        m_DescPosLanzamiento.DP_NULL();

        m_Info.uNumeroGranadas = 1;
    }
    public void LiberaVars()
    {
    }


    /// <summary>
    /// These are strings because they are pasted straight into the MSB text as the sizes of both
    /// the collision and the selection cylinder.
    /// </summary>
    private const string RADIO_EXPLOSION = "35";
    private const string ALTURA_EXPLOSION = "20";

    public CComporMolotov ()
    {
    }

    public override int  Init ( CMsb pMsb  )
    { 
        End();
        BorraVars();

        // A missing key gives 1. A negative value wraps to a large uint, which PostInit cuts back.
        m_Info.uNumeroGranadas	 = (uint)(pMsb.FindKeyedInt("NUMUNIDADES", 1 ));

        return base.Init ( pMsb );
    }

    public override void PostInit()
    { 
	    // Keeps the count between 1 and the fusion maximum. The field is unsigned, so the second
	    // test only catches zero.
	    if ( m_Info.uNumeroGranadas > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho( TipoBicho.TPB_MOLOTOV) ) 
	    { 
		    m_Info.uNumeroGranadas = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho( TipoBicho.TPB_MOLOTOV );
	    }
	    if ( m_Info.uNumeroGranadas <= 0 ) 
	    { 
		    m_Info.uNumeroGranadas = 1;
	    }
    }

    public override void End()       
    { 
	    if ( IsOk() ) 
	    { 
		    LiberaVars();

		    base.End();
	    }
    }

    public override void Run()       
    { 
	    // Fires while a launcher is set and the countdown is zero. A countdown of 2 fires on the
	    // third Run.
	    if ( m_pBichoLanzador!=null && m_uTimer == 0) 
	    { 
            // Both branches use the stored sector's scenario, not the thrower's.
            if (m_pBichoLanzador.m_nEscenario == m_DescPosLanzamiento.pSector.GetIndiceEscenario())
            {
                Aliado_DisparaMolotovPos(m_pBichoLanzador, m_DescPosLanzamiento.Posicion);
            }
            else
            {
                Aliado_DisparaMolotovPosDeOtroEscenarioADistancia(m_pBichoLanzador, m_DescPosLanzamiento.Posicion, m_DescPosLanzamiento.pSector.GetIndiceEscenario());
            }

            Globals.g_pMundo.SentenciaBicho( m_pBicho );
	    }

	    // The countdown also decrements after firing: from zero the unsigned value wraps to
	    // uint.MaxValue, so the zero test is not met on the next tick.
	    --m_uTimer;
    }

    public override void RecibeMensaje(int iMensaje, object? objParam)
    {
	    TMensaje msg = (TMensaje) iMensaje;
        if (msg == TMensaje.MSG_TE_LANZO)
	    { 
		    // The cast is unchecked, so this message must carry a TMsgTeLanzo.
		    TMsgTeLanzo pDatos = (TMsgTeLanzo) objParam;

		    m_pBichoLanzador = pDatos.pBichoLanzador;
		    m_DescPosLanzamiento.CopyFrom( pDatos.DescPosLanzamiento );

		    TVector3 vDistGranada = new TVector3();
		    // The countdown is measured to the transfer's position when there is one, but the
		    // explosion still uses the stored launch position.
		    if ( pDatos.pTransfer!=null)  
		    { 
			    vDistGranada = pDatos.pTransfer.GetPos();
		    }
		    else
		    { 
			    vDistGranada = m_DescPosLanzamiento.Posicion;
		    }

		    m_uTimer = (uint)(GlobalMembers.DistVector( m_pBichoLanzador.GetPos() , vDistGranada ) / VEL_GRANADA);

		    /////

            Globals.g_pMundo.SacaBichoDeListas( m_pBicho , 5u, true);
        }
    }

    public override int  Attach ( CBicho pBicho  )
    { 
	    int iResult = base.Attach( pBicho );
	    if ( iResult == Base.RET_OK) 
	    { 
		    // Registers the type together with m_Info. The flag makes the object impossible to
		    // pick up while it is being thrown.
		    m_pBicho.SetTipoBicho( TipoBicho.TPB_MOLOTOV, m_Info );

            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_IMPEDIR_COGER_LANZANDOSE);
        }

	    return iResult;
    }

    public override void Detach()       
    { 
        base.Detach();
    }


    private void MeDestruyo ()
    { 
	    Globals.g_pGestorSenyales.RecibeSenyalDeBicho( m_pBicho, Signal.SENY_INACTIVO );
    }

    private void  Aliado_DisparaMolotovPos(CBicho pSrcBicho, in TVector3 pDestPoint)
    { 
	    CreaExplosionMolotov( pDestPoint, m_DescPosLanzamiento.pSector.GetIndiceEscenario() );
    }

    private void  Aliado_DisparaMolotovPosDeOtroEscenarioADistancia(CBicho pSrcBicho, in TVector3 pDestPoint, int iEscenario)
    { 
	    CreaExplosionMolotov( pDestPoint, iEscenario ); 
    }


    /// <summary>
    /// Reports the unit count against the fusion maximum, never in red.
    /// </summary>
    public bool GetDobleNumeritoEnCuadricula(ref int piNum1, ref int piNum2, ref bool pbEnRojo)
    {
	    piNum1 = (int)m_Info.uNumeroGranadas;
	    piNum2 = (int)TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_MOLOTOV);
	    pbEnRojo = false;

	    return true;
    }

    /// <summary>
    /// Formats the same pair as count/max with invariant culture; 2 of 5 gives "2/5".
    /// </summary>
    public override bool GetFraseNumeritoEnCuad( ref string pszNum, int iLongSz)
    { 
	    //Igual pero con barrita. P.e appU X/Y
        pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_Info.uNumeroGranadas, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_MOLOTOV));

	    return true;
    }

    public override int  Serialise ( ISavRW _pRW  )
    { 
	    // Reading clears state first. The field order below must match between writing and
	    // reading.
	    if ( _pRW.IsReading() ) 
	    { 
		    BorraVars();
	    }

	    base.Serialise( _pRW );
	    if ( IsOk() ) 
	    { 
		    m_pBichoLanzador	= _pRW.savPtr( m_pBichoLanzador );//CBicho
		    m_DescPosLanzamiento.Serialise ( _pRW );

		    m_uTimer	= _pRW.savType( m_uTimer );//DWORD

		    _ = m_Info.Serialise(_pRW);

		    // After a load, this re-registers the type with the m_Info just read.
		    MiSav ( _pRW );
	    }

	    return 0;
    }

    private int  MiSav ( ISavRW pRW )
    { 
	    if ( pRW.IsReading() ) 
	    { 
		    m_pBicho.SetTipoBicho( TipoBicho.TPB_MOLOTOV, m_Info );
	    }

	    return 0;
    }

    /// <summary>
    /// Writes the explosion as MSB text: a generated token, the position with two decimals, the
    /// scenario name, and cylinders from the size constants. Invariant culture keeps the decimal
    /// separator a dot.
    /// </summary>
    private void CreaExplosionMolotov(in TVector3 pDestPoint, int iEscenario)
    {
        CToken tokName = new();
        Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tokName, "13VOTOLOMNOISOLPXE13");

        string cadMsb = string.Format(CultureInfo.InvariantCulture, "   [    .TOKEN {0}" +
                                                                    "    .POS [ .XYZ ( {1:f} {2:f} {3:f} ) .ESC {4} ]" +
                                                                    "    .VOLCOLISION ( Cilindro [ .RADIO {5} .ALTURA {6} ] )" +
                                                                    "    .TIPOCOLISION ATRAVESABLE" +
                                                                    "    .ZONASELECCION ( Cilindro [ .RADIO {7} .ALTURA {8} ] )" +
                                                                    "    .COMPORTAMIENTO ( ComporExplosionMolotov [ ] ) " +
                                                                    "  ] "
            ,tokName.GetString()
            , pDestPoint.x
            , pDestPoint.y
            , pDestPoint.z
            , Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(iEscenario).GetNombre()
            , RADIO_EXPLOSION
            , ALTURA_EXPLOSION
            , RADIO_EXPLOSION
            , ALTURA_EXPLOSION
            , RADIO_EXPLOSION
            , ALTURA_EXPLOSION
            );

        CInfoCMsb pInfoMsbExplosion = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(cadMsb), null);
        CMsb pMsb = pInfoMsbExplosion.GetMsb();

        CBicho? pBichoExplosionMolotov = null;
        //Fuerzo me lo crep.
        
        pBichoExplosionMolotov = new CBicho();
        // The new object gets Init and PostInit before it enters the world and three lists. The
        // MSB is unloaded only afterwards.
        pBichoExplosionMolotov.Init(pMsb, null);

        pBichoExplosionMolotov.PostInit();

        Globals.g_pMundo.MeteBichoEnMundo(pBichoExplosionMolotov);
        Globals.g_pMundo.MeteBichoEnListas(pBichoExplosionMolotov, 64u, true);
        Globals.g_pMundo.MeteBichoEnListas(pBichoExplosionMolotov, 8u, true);
        Globals.g_pMundo.MeteBichoEnListas(pBichoExplosionMolotov, 4u, true);

        Globals.g_pGestorCMsb.UnLoadMsb( pInfoMsbExplosion );
    }


    ////////////////////////////////////////////////

    private const uint MAX_TAM_ARRRAY_TOKENIZERS = 2048;

    CBicho? m_pBichoLanzador;
    TDescriptorPosicion m_DescPosLanzamiento = new TDescriptorPosicion();
    uint m_uTimer;


    TInfoMolotov m_Info = new TInfoMolotov();
};
/////////////////////////////////////////////////////
