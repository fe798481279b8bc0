/*
 * Turns its attached CBicho into a rope hook that can be hung from a wall, a fence or a window,
 * let down from above, and pulled back in. RecibeMensaje either rewrites the hook's geometry in
 * m_Info or starts a timed transition that moves m_Estado out of ST_NULO. Each Run call then steps
 * the active state: m_uTimerAnim counts down to m_uEndTimer, after which the bicho that gave the
 * order gets MSG_TERMINASTE_DESCOLGAR, the state returns to ST_NULO, and world lists and m_Info
 * flags are updated. m_Info is handed to the bicho through SetTipoBicho, so other code reads the
 * positions, sectors, height and flags written here. A clip mode decides how many rope links are
 * visible from fAltura and the timer, and Serialise stores all of this and re-applies the rope
 * scaling after loading.
 */
using UnityEngine;

public class CComporGancho:CCompor
{
    /// <summary>
    /// ST_NULO is idle, and the hang, unhang and unroll handlers accept a new order only in that
    /// state. Each of the other three values is a transition in progress, stepped by its own Run_
    /// method.
    /// </summary>
    private enum TEstado 
    {
        ST_NULO,
        ST_DESCOLGANDOSE,
        ST_COLGANDOSE,
        ST_DESENROLLANDOSE
    };

/*========================================================================
============================= METODOS PUBLICOS ===========================
========================================================================*/

    public const float  DIST_SEP_BICHO_GANCHO_DE_PARED = 0.01f;
	/// <summary>
	/// Lead-in frames of the deploy animation. They are subtracted from the sequence length before
	/// scaling by height, and added back to get the number of ticks the transition lasts.
	/// </summary>
	public const uint   FRAME_INICIO_DESPLEGADO_REAL = 2;
	/// <summary>
	/// Render volume height restored once the hook is retracted or an order is aborted.
	/// </summary>
	public const float  VOL_RENDER_DEFECTO = 20.0f;


    /// <summary>
    /// Shared with the bicho via SetTipoBicho in Attach and PostCarga, so the fields filled in the
    /// reposition handlers are what the rest of the world sees.
    /// </summary>
    TInfoGancho     m_Info = new TInfoGancho();
    /// <summary>
    /// Loaded from the Msb keys and serialised. The hanging logic itself works with
    /// m_Info.PuntoAlto and m_Info.PuntoBajo instead.
    /// </summary>
    TVector3	    m_v3PuntoBajo;
    TVector3	    m_v3PuntoAlto;

    TEstado         m_Estado;
    /// <summary>
    /// The bicho that issued the current order. It is notified with MSG_TERMINASTE_DESCOLGAR when
    /// the transition ends or is aborted, and then cleared.
    /// </summary>
    CBicho          m_pBichoQueMeHaMandadoOrden;
    /// <summary>
    /// Tick countdown for the current transition. The Run_ methods decrement it and finish when it
    /// equals m_uEndTimer, which is set to 0. ClipHeight also reads it as progress.
    /// </summary>
    uint            m_uTimerAnim;
    uint            m_uEndTimer;
    /// <summary>
    /// Last deploy frame, scaled by height. It is kept after hanging so that OnDescuelgaGancho can
    /// retract in the same number of ticks.
    /// </summary>
    uint            m_uFrameMaximoDeCuelgue;
    /// <summary>
    /// Counts the ticks spent hanging or unrolling. OnDescuelgaGancho subtracts it from the
    /// sequence length to pick its start frame.
    /// </summary>
    uint            m_uNumTicksParaColgarse;
    /// <summary>
    /// False when the animator lacks the sequence. In that case the next Run_ call completes the
    /// transition at once.
    /// </summary>
    bool            m_bHayAnim;
    /// <summary>
    /// World point passed to Anim_FijarVisualDinamico_Ref. It is serialised so a transition saved
    /// halfway resumes from the same visual reference.
    /// </summary>
    TVector3        v3PosRefVisualDinamico;

    /// <summary>
    /// The component stays not ok until Init succeeds, so End and OnSalidaContenedor do nothing
    /// before that.
    /// </summary>
    public CComporGancho()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Calls End and BorraVars first, so a second Init starts from idle defaults. Setup happens
    /// only when base.Init returns something other than 1; then it returns 0 and marks ok,
    /// otherwise it returns 1 and stays not ok.
    /// </summary>
    public override int Init( CMsb pMsb )
    {
        End();
        BorraVars();

        int aNuevoResult = 1;
        if( base.Init( pMsb ) != 1 )
        {
	        m_Info.bEstaColgado = false;
	        m_Info.bEstaColgadoAValla = false;
	        m_Info.bEsUsable = false;
	        m_Info.uNumSubiendo = 0;
	        m_Info.uNumBajando = 0;
	        m_Info.uNumParados = 0;

            // TVector3.Zero is passed as the fallback for each key.
            pMsb.FindKeyedVector3("PUNTOALTO", ref m_v3PuntoAlto, TVector3.Zero);
		    pMsb.FindKeyedVector3("PUNTOBAJO", ref m_v3PuntoBajo, TVector3.Zero);

            aNuevoResult = 0;
            m_bOk = true;
        }

        return aNuevoResult;
    }

    /// <summary>
    /// Does its work only while ok and then clears the flag, so a second call does nothing.
    /// </summary>
    public override void End()
    {
        if( IsOk() )
        {
            LiberaVars();
            base.End();

            m_bOk = false;
        }
    }

	/// <summary>
	/// ST_NULO has no case, so a hook at rest does no per-tick work here.
	/// </summary>
	public override void Run()          
    {
        switch( m_Estado )
        {
        case TEstado.ST_DESCOLGANDOSE:  Run_Descolgandose(); break;
        case TEstado.ST_COLGANDOSE:     Run_Colgandose(); break;
        case TEstado.ST_DESENROLLANDOSE:Run_Desenrollandose(); break;
        }
    }

    /// <summary>
    /// The direct cast throws if the selection zone is some other type, while a null zone skips the
    /// zone setup. The zone is placed at the bicho with the collision volume height, or 0 when
    /// there is no collision volume.
    /// </summary>
    public override void PostInit() 
    { 
        CZonaSeleccionGancho pZS = (CZonaSeleccionGancho)m_pBicho.GetZonaSeleccion();
        if( pZS != null )
        {
            pZS.LigaGancho( m_pBicho );
        }

        float afAltura = 0.0f;

        if( m_pBicho.GetVolColision() != null )
            afAltura = m_pBicho.GetVolColision().GetAltura();
        if( pZS != null )
        {
            pZS.SetPos( m_pBicho.GetPos(), afAltura );
            pZS.SetAng( m_pBicho.GetAngulo() );

            pZS.SetEscenario( m_pBicho.m_nEscenario );
        }

	    // Lo ponemos a quieto si es que ya esta quieto
	    m_pBicho.Anim_SetSecLibre( 238u, -1.0f, 1.0f );
    }

    /// <summary>
    /// After loading, re-registers m_Info with the bicho and re-activates a hung hook in the world.
    /// A hook that was mid-retract is skipped, because Run_Descolgandose will finish detaching it.
    /// </summary>
    public override void PostCarga()
    {
        if( m_pBicho != null )
        {
            // Establecemos el tipo de especializacion con los valores calculados
            m_pBicho.SetTipoBicho( TipoBicho.TPB_GANCHO, m_Info );

            // Window hooks are activated in mid-sector, all others on the wall.
            if( m_Info.EstaColgado() == true && m_Estado != TEstado.ST_DESCOLGANDOSE )
            {
                if( m_Info.EstaColgadoAVentana() == true )
                {
                    Globals.g_pMundo.ActivaGanchoEnMedioSector( m_pBicho );
                }
                else
                {
                    Globals.g_pMundo.ActivaGancho( m_pBicho );
                }
            }

	        // A bicho in list 1 is moved to list 2. OnReposicionaGancho does the same.
	        if( (m_pBicho.GetEstadoListas().GetFlags() & 1u) != 0u )
	        {
		        Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 1u, true );
                Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 2u, true ); 
	        }
        }
    }

    /// <summary>
    /// Registers the specialised type and marks the bicho as grabbable. Returns 0 whatever
    /// base.Attach returns.
    /// </summary>
    public override int Attach( CBicho pBicho )
    {
        base.Attach( pBicho );

        // Establecemos el tipo de especializacion con los valores calculados
        m_pBicho.SetTipoBicho( TipoBicho.TPB_GANCHO, m_Info );

        m_pBicho.GetFlagsCogible().Set( CBicho.TFlagsCoger.FC_GENERICO );

        return 0;
    }

    /// <summary>
    /// Undoes Attach and also clears the usable flag. All of this runs before base.Detach, while
    /// m_pBicho is still set.
    /// </summary>
    public override void Detach()
    {
        m_pBicho.SetTipoBicho( TipoBicho.TPB_NULL, null );
        m_pBicho.GetFlagsUsable().Clear( CBicho.TFlagsUsar.FU_GANCHO );
       
        m_pBicho.GetFlagsCogible().Clear( CBicho.TFlagsCoger.FC_GENERICO );

        base.Detach();
    }

	/// <summary>
	/// Every message, including ones this switch ignores, first sets the clip mode to None.
	/// ClipHeight then stops rescaling the rope links and only forces an animator update, until a
	/// handler or Run_ method picks another mode.
	/// </summary>
	public override void RecibeMensaje( int _imsg, object _uParam )
    {
        ClearClip();
        switch((TMensaje)_imsg )
		{
		//Nos reposicionamos en mitad de una pared
	    case TMensaje.MSG_REPOSICIONA_GANCHO:
		    OnReposicionaGancho( (TReposicionadoGancho)( _uParam ) );
		    break;		
		case TMensaje.MSG_REPOSICIONA_GANCHO_EN_VENTANA:
		    OnReposicionaGanchoEnVentana( (TReposicionadoGanchoEnVentana)( _uParam ) );
		    break;		

	    //Nos mandan descolgar...
	    case TMensaje.MSG_DESCUELGA_GANCHO:
		    OnDescuelgaGancho( (CBicho)( _uParam ) );
		    break;		

	    case TMensaje.MSG_NO_TERMINES_DE_DESCOLGAR:
            OnNoTerminesDeDescolgar();
		    break;		

	    //Nos mandan colgar del gancho			
	    case TMensaje.MSG_CUELGA_GANCHO:
            OnCuelgaGancho( (CBicho)( _uParam ) );
		    break;		
		
	    //Nos mandan desenrollar hacia arriba
	    case TMensaje.MSG_DESENROLLA_GANCHO:
            OnDesenrollaGancho( (CBicho)( _uParam ) );
		    break;		

		case TMensaje.MSG_SALIDA_DE_CONTENEDOR:
			OnSalidaContenedor();
			break;
	    }
    }

    /// <summary>
    /// Resets all hook state to idle defaults. Used by Init and before reading a save. The clip
    /// fields are not touched here.
    /// </summary>
    public void BorraVars()
    {
        m_v3PuntoBajo = TVector3.Zero;
        m_v3PuntoAlto = TVector3.Zero;
        m_Info.Reset();
        m_Estado                    = TEstado.ST_NULO;
        m_pBichoQueMeHaMandadoOrden = null;
        m_uTimerAnim                = 0;
        m_uEndTimer                 = 0;
        m_uFrameMaximoDeCuelgue     = 0;
        m_uNumTicksParaColgarse     = 0;
        m_bHayAnim                  = false;
        v3PosRefVisualDinamico = TVector3.Zero;
    }

    /// <summary>
    /// Called from End. It has no body.
    /// </summary>
    public void LiberaVars()
    {
    }

/*========================================================================
============================ METODOS PRIVADOS ============================
========================================================================*/

/*------------------------------------------------------------------------
							MENSAJES
------------------------------------------------------------------------*/

    private void OnReposicionaGancho( TReposicionadoGancho pRep )
    {
        // Acts only when the twin of the given wall accepts hanging or unrolling at the point.
        // PuntoAlto is offset 10 from the given wall, PuntoBajo 12 from its twin, and the bicho
        // itself DIST_SEP_BICHO_GANCHO_DE_PARED from the twin.
        if( IsOk() && pRep != null && pRep.pPared != null &&
            pRep.pPared.GetGemela() != null && 
            (pRep.pPared.GetGemela().PuedeColgarGancho( pRep.v3PosEnPared, true ) ||
            pRep.pPared.GetGemela().PuedeDesenrollarGancho( pRep.v3PosEnPared, true )) )
        {
            // sabemos que ya pertenece a una pared
            // calculamos puntos alto y bajo. El tema del alto hay que tratarlo con cuidado, ya
            // que cabe la posibilidad de que queden incrustados en otra pared o incluso en un
            // potencial (ahora no hay!!) techo				        
	        
	        TVector2 v2Aux = new TVector2();
	        // pParedBajada here is the twin wall. m_Info.pParedBajada, set further down, is the
	        // wall from the message itself.
	        TVector2 vDif = new TVector2();
	        TPared pParedBajada = pRep.pPared.GetGemela();	
	        TVector3 v3PosOffsetPared = new TVector3();

	        v2Aux = new TVector2(pRep.v3PosEnPared.x, pRep.v3PosEnPared.y);
            DefsMotores.SeparaParedSinSalirseDelSector( pRep.pPared, v2Aux, 10.0f, ref m_Info.PuntoAlto );
            DefsMotores.SeparaParedSinSalirseDelSector(pParedBajada, v2Aux, 12.0f, ref m_Info.PuntoBajo);
            DefsMotores.SeparaParedSinSalirseDelSector(pParedBajada, v2Aux, CComporGancho.DIST_SEP_BICHO_GANCHO_DE_PARED, ref v3PosOffsetPared);

	        // The twin wall's direction (final minus initial coordinate) turned by 90 degrees
	        // gives the angle the bicho faces.
	        GlobalMembers.SubVector( ref vDif, pParedBajada.GetCoordFinal(), pParedBajada.GetCoordInicial() );
            TAngulo angPared = new TAngulo();
	        angPared.SetFromVector( vDif.x, vDif.y );
	        angPared.SetSuma( angPared, TAngulo.c_90_Ang );
	        m_pBicho.Transfer( v3PosOffsetPared, pParedBajada.GetSector(), angPared );

	        // Estamos ya relleando la informacion especial para los bichos gancho. Intentemos
	        // no machacarlos si ya estan bien
	        bool bVentana = (pRep.pPared.GetSector().GetFlags() & 8192u) != 0u;
	        // The upper sector is the message wall's own sector and the lower one the sector
	        // behind it. fAltura is the upper floor height at PuntoAlto minus the lower floor
	        // height at PuntoBajo, e.g. 300 - 100 = 200.
	        m_Info.pSecAlto = pRep.pPared.GetSector();
	        m_Info.pSecBajo = pRep.pPared.GetOtroSector();
	        m_Info.pParedSubida = pRep.pPared.GetGemela();
	        m_Info.pParedBajada = pRep.pPared;

	        // Calculando la altura
	        m_Info.fAltura = m_Info.pSecAlto.GetAltura( m_Info.PuntoAlto.x, m_Info.PuntoAlto.y ) - 
                                m_Info.pSecBajo.GetAltura( m_Info.PuntoBajo.x, m_Info.PuntoBajo.y );

	        // Tambien por ahora nos ponemos un flag de si el gancho lleva colgado alguien
	        if( bVentana == true )
	        {
		        // Taken when bit 8192 of the upper sector's flags is set. Fence height is added
		        // after the base height, e.g. 200 + 24.83 = 224.83, and bEstaColgadoAValla is set.
		        CorrigePosArribaInfoEspecial( pRep );

		        m_Info.fAltura += CalculaAlturaDeLasVallas( pRep.pPared.GetSector() );
		        m_Info.bEstaColgadoAValla = true;
	        }
	        else
	        {
		        m_Info.bEstaColgadoAValla = false;
	        }			

	        // Lo que nos tenemos que guardar es el punto por el que deben salir cuando se les haya recogido el
	        // gancho y no se colguen			
	        if( bVentana == true )
	        {
		        // Si es una ventana, hay que poner el punto de salida enfrente, en el sector de 'enfrente'
		        TPared pParedAuxCruzada = null;				
		        // The exit point is the wall normal scaled by the lambda at which it leaves the
		        // upper sector, measured from the wall point. That lands it in the sector across
		        // the crossed wall, and it is then pulled toward that sector's centroid.
		        TVector2 vSalidaSector = new TVector2();
		        MapaDefs.HallaNormal( ref vSalidaSector, pRep.pPared.VecPared ); 								
		        float fLambda = pRep.pPared.pSector.GetMapa().GetLambdaSalidaSector( pRep.pPared.pSector, pRep.v3PosEnPared, vSalidaSector, ref pParedAuxCruzada );
		        GlobalMembers.ScaleVector( ref vSalidaSector, vSalidaSector, fLambda );
		        m_Info.DescPosGanchoUnaVezRecogido.Posicion.x = pRep.v3PosEnPared.x + vSalidaSector.x;
                m_Info.DescPosGanchoUnaVezRecogido.Posicion.y = pRep.v3PosEnPared.y + vSalidaSector.y;

		        // Nos capamos a estos puntos para que no se vayan de picado hacia sectores
		        // vecinos, que no es lo que queremos
		        pParedAuxCruzada.GetOtroSector().TiraHaciaCentroide( ref m_Info.DescPosGanchoUnaVezRecogido.Posicion );				

		        m_Info.DescPosGanchoUnaVezRecogido.pSector = pParedAuxCruzada.GetOtroSector();
		        m_Info.AngUnaVezRecogido.SetFromVector( vSalidaSector.x, vSalidaSector.y );
	        }
	        else
	        {
		        // Salida por donde ha entrado
		        TVector2 vSalidaSector = new TVector2();
		        MapaDefs.HallaNormal( ref vSalidaSector, pRep.pPared.VecPared );   
		        m_Info.DescPosGanchoUnaVezRecogido.Posicion = pRep.v3PosEnPared;
		        pRep.pPared.GetSector().TiraHaciaCentroide( ref m_Info.DescPosGanchoUnaVezRecogido.Posicion );
		        m_Info.DescPosGanchoUnaVezRecogido.pSector = pRep.pPared.GetSector();
		        m_Info.AngUnaVezRecogido.SetFromVector( vSalidaSector.x, vSalidaSector.y );
	        }

            // The exit height is taken from the floor of whichever exit sector was chosen.
            m_Info.DescPosGanchoUnaVezRecogido.Posicion.z = 
                m_Info.DescPosGanchoUnaVezRecogido.pSector.GetAltura( m_Info.DescPosGanchoUnaVezRecogido.Posicion );
        }
	    // Runs even when the checks above failed, so the list move happens for every reposition
	    // message.
	    if( (m_pBicho.GetEstadoListas().GetFlags() & 1u) != 0u )
	    {
		    Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 1u, true );
            Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 2u, true ); 
	    }
    }

    private void OnReposicionaGanchoEnVentana( TReposicionadoGanchoEnVentana pRep )
    {
        // Only a TPB_VENTANA bicho gives usable info. A window without a hermano is ignored.
        TInfoVentana pInfoVentanaBueno = 
            pRep != null && pRep.pVentana != null && pRep.pVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA ? 
                (TInfoVentana)pRep.pVentana.GetInfoEspecial() : null;

        if( IsOk() && pInfoVentanaBueno != null && pInfoVentanaBueno.GetHermano() != null )
        {
	        m_Info.pSecBajo = pInfoVentanaBueno.GetDescPosDestinoEnGancho().pSector;
	        m_Info.PuntoBajo = pInfoVentanaBueno.GetDescPosDestinoEnGancho().Posicion;
	        // Height runs from 50 above the destination point down to the floor beneath it. E.g.
	        // destination z 400 with floor 0 gives 450 - 0 = 450.
	        m_Info.fAltura = m_Info.PuntoBajo.z - (-50.0f);
	        m_Info.PuntoBajo.z = m_Info.pSecBajo.GetAltura( m_Info.PuntoBajo );
	        m_Info.fAltura -= m_Info.PuntoBajo.z;

            // Capped at 314, with the low point raised to match. For the example above,
            // PuntoBajo.z = 400 - 314 + 50 = 136.
            if( m_Info.fAltura > 314.0f )
            {
                m_Info.fAltura = 314.0f;
                m_Info.PuntoBajo.z = pInfoVentanaBueno.GetDescPosDestinoEnGancho().Posicion.z - m_Info.fAltura - (-50.0f);
            }

	        // The bicho is moved to the window's already-hung position and angle. The exit point
	        // after retraction is the window's hermano.
	        m_pBicho.Transfer( pInfoVentanaBueno.GetDescPosGanchoYaColgado().Posicion, 
		                       pInfoVentanaBueno.GetDescPosGanchoYaColgado().pSector,
		                       pRep.pVentana.GetAngulo() );

	        // Estamos ya relleando la informacion especial para los bichos gancho. Intentemos
	        // no machacarlos si ya estan bien
	        m_Info.bEstaColgadoAVentana = true;
	        m_Info.pVentana = pRep.pVentana;
	        m_Info.DescPosGanchoUnaVezRecogido.Posicion = pInfoVentanaBueno.GetHermano().GetPos();
	        m_Info.DescPosGanchoUnaVezRecogido.pSector = pInfoVentanaBueno.GetHermano().GetSector();
	        m_Info.AngUnaVezRecogido = pInfoVentanaBueno.GetHermano().GetAngulo();
        }
    }

    /// <summary>
    /// Accepted only when not hung and idle. All three branches pick sequence 236 and a reference
    /// height of 314.
    /// </summary>
    private void OnCuelgaGancho( CBicho pBichoColgador )
    {
        uint uAnim;
		TVector3 aV3PosAux = new TVector3();
		TVector3 v3PosDelBicho = new TVector3();

        if( pBichoColgador != null && !m_Info.EstaColgado() && m_Estado == TEstado.ST_NULO )
	    {
		    m_Estado = TEstado.ST_COLGANDOSE;
		    m_pBichoQueMeHaMandadoOrden = pBichoColgador;
            float fAltAux;

		    if( m_Info.EstaColgadoAValla() == true )
		    {
			    uAnim = 236u;
			    fAltAux = 314.0f;
		    }
		    else if( m_Info.EstaColgadoAVentana() == true )
		    {
			    uAnim = 236u;
			    fAltAux = 314.0f;
		    }
		    else
		    {
			    uAnim = 236u;
			    fAltAux = 314.0f;
		    }

		    // Si no existe la anim, colocamos de seguido
		    m_bHayAnim = m_pBicho.GetAnimador().TieneSecuencia( uAnim );

		    if( m_bHayAnim == true )
		    {
			    // Frames scale with height. E.g. length 40 and fAltura 157 give (40 - 2) * 157 /
			    // 314 + 1 = 20 frames, and the timer becomes 20 + 2 = 22 ticks.
			    m_uTimerAnim = (uint)m_pBicho.GetAnimador().GetLongitudSecuencia( uAnim );					           				
			    v3PosDelBicho = aV3PosAux = m_pBicho.GetPos();
                v3PosRefVisualDinamico = v3PosDelBicho;

			    aV3PosAux.z += m_Info.fAltura;
                int aFrameMaximoDeCuelgueDLL = (int)m_uTimerAnim - (int)CComporGancho.FRAME_INICIO_DESPLEGADO_REAL;

                // Calculamos hasta donde tenemos que llegar con la animacion de colgarnos
                if ( m_Info.EstaColgadoAValla() == true)
                {
                    m_uFrameMaximoDeCuelgue = (uint)( aFrameMaximoDeCuelgueDLL * m_Info.fAltura / fAltAux ) + 1;
                }
                else if (m_Info.EstaColgadoAVentana() == true)
                {
                    m_uFrameMaximoDeCuelgue = (uint)( aFrameMaximoDeCuelgueDLL * m_Info.fAltura / fAltAux ) + 1;
                }
                else
                {
                    m_uFrameMaximoDeCuelgue = (uint)( aFrameMaximoDeCuelgueDLL * m_Info.fAltura / fAltAux ) + 1;
                }

                // Keeps the frame inside the sequence. E.g. fAltura 400 gives 49, which is clamped
                // to 39, so the timer becomes 41.
                if( m_uFrameMaximoDeCuelgue > m_uTimerAnim - 1 )	
                    m_uFrameMaximoDeCuelgue = m_uTimerAnim - 1;

                m_uTimerAnim = m_uFrameMaximoDeCuelgue + CComporGancho.FRAME_INICIO_DESPLEGADO_REAL;
	            m_uEndTimer = 0;
	            m_pBicho.Anim_FijarVisualDinamico_Ref( v3PosRefVisualDinamico );
                m_uNumTicksParaColgarse = 0;
                // BASE restarts, and AnimBackward makes the visible rope grow as the timer falls.
                // SetClipType records the 22 or 41 ticks as the clip duration.
                m_pBicho.GetAnimador().GetCtrlAnim().GetControladorAnimacion3d().Play("BASE", -1, false, 0f);
                SetClipType(ClipType.AnimBackward);
		    }			

		    // List 64 holds the bicho only while a transition runs. Each Run_ completion and
		    // OnNoTerminesDeDescolgar remove it.
		    m_pBicho.Anim_SetAlturaVolRender( m_Info.fAltura );
		    Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 64u, true );
	    }
    }

    /// <summary>
    /// Accepted whenever idle; it does not check that the hook is hung. The hook is deactivated and
    /// unusable right away, and the window no longer points at it.
    /// </summary>
    private void OnDescuelgaGancho( CBicho pBicho )
    {
        uint uAnim;
        int iFrame = 0;
		TVector3 aV3PosAux = new TVector3();

        if( pBicho != null && m_Estado == TEstado.ST_NULO )
        {
            if (m_Info.bEstaColgadoAVentana == true)
                Globals.g_pMundo.DesactivaGanchoEnMedioSector( m_pBicho );
            else
                Globals.g_pMundo.DesactivaGancho( m_pBicho );

            m_pBicho.GetFlagsUsable().Clear(CBicho.TFlagsUsar.FU_GANCHO);
	        m_Estado = TEstado.ST_DESCOLGANDOSE;	
		    m_pBichoQueMeHaMandadoOrden = pBicho;
            m_Info.bEsUsable = false;
            
            // Ponemos a null el valor de pGancho a la ventana para evitar que vuelvan a coger el gancho agarrado a la ventana.
            if (m_Info.pVentana != null && m_Info.pVentana.GetInfoEspecial() != null)
                ((TInfoVentana)m_Info.pVentana.GetInfoEspecial()).pGancho = null;

		    if( m_Info.EstaColgadoAValla() == true )
		    {
			    uAnim = 237u;
		    }
		    else if( m_Info.EstaColgadoAVentana() == true )
		    {
			    uAnim = 237u;
		    }
		    else
		    {
			    uAnim = 237u;
		    }

		    // Starts retracting from the frame the deploy reached. E.g. length 40 after 22 hanging
		    // ticks starts at frame 18.
		    iFrame = (int)(m_pBicho.GetAnimador().GetLongitudSecuencia( uAnim ) - m_uNumTicksParaColgarse);

		    // Si no existe la anim, colocamos de seguido
		    m_bHayAnim = m_pBicho.GetAnimador().TieneSecuencia( uAnim );

		    if( m_bHayAnim == true )
		    {
			    // Same duration as the deploy, since it reuses m_uFrameMaximoDeCuelgue.
			    m_uTimerAnim = m_uFrameMaximoDeCuelgue + CComporGancho.FRAME_INICIO_DESPLEGADO_REAL;
                
	            m_uEndTimer = 0;
                m_pBicho.Anim_SetSecLibre( uAnim, iFrame, 1.0f );

			    // The visual reference is placed at the top of the rope. For a capped window that
			    // is 50 above the destination; otherwise it is the bicho position plus fAltura.
			    if( m_Info.EstaColgadoAVentana() == true )
                {
				    TInfoVentana pInfoVentana = m_Info.bEstaColgadoAVentana == true && m_Info.pVentana != null ? (TInfoVentana)m_Info.pVentana.GetInfoEspecial() : null;

                    if (pInfoVentana != null && m_Info.fAltura >= 314.0f)
                    {
                        aV3PosAux = pInfoVentana.GetDescPosDestinoEnGancho().Posicion;
                        aV3PosAux.z = pInfoVentana.GetDescPosDestinoEnGancho().Posicion.z - (-50.0f);
                    }
                    else
                    {
                        aV3PosAux = m_pBicho.GetPos();
                        aV3PosAux.z += m_Info.fAltura;
                    }
                }
			    else
			    {
				    // Wall hooks use PuntoAlto's height, plus the fixed fence height when hung to
				    // a fence.
				    aV3PosAux = m_pBicho.GetPos();
				    aV3PosAux.z = m_Info.GetPuntoAlto().z;
				    if( m_Info.bEstaColgadoAValla == true )
					    aV3PosAux.z += CalculaAlturaDeLasVallas( m_pBicho.GetSector() );
			    }

			    m_pBicho.Anim_FijarVisualDinamico_Ref( aV3PosAux );
                // AnimForward shrinks the visible rope as the timer counts down from the duration
                // recorded here.
                m_pBicho.GetAnimador().GetCtrlAnim().GetControladorAnimacion3d().Play(236, true, 0f); 
                SetClipType(ClipType.AnimForward);
		    }			

		    Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 64u, true );
	    }
    }

    /// <summary>
    /// Lets the rope down from above. The guard and the frame arithmetic are the same as in
    /// OnCuelgaGancho, and so is the 314 reference height.
    /// </summary>
    private void OnDesenrollaGancho( CBicho pBicho )
    {
        uint uAnim;
		TVector3 aV3PosAux = new TVector3();
		TVector3 v3PosDelBicho = new TVector3();

        if( pBicho != null && !m_Info.EstaColgado() && m_Estado == TEstado.ST_NULO )
        {
		    m_Estado = TEstado.ST_DESENROLLANDOSE;
			m_pBichoQueMeHaMandadoOrden = pBicho;
            float fAltAux;

		    if( m_Info.EstaColgadoAValla() == true )
		    {
			    uAnim = 236u;
			    fAltAux = 314.0f;
		    }
		    else if( m_Info.EstaColgadoAVentana() == true )
		    {
			    uAnim = 236u;
			    fAltAux = 314.0f;
		    }
		    else
		    {
			    uAnim = 236u;
			    fAltAux = 314.0f;
		    }

		    // Si no existe la anim, colocamos de seguido
		    m_bHayAnim = m_pBicho.GetAnimador().TieneSecuencia( uAnim );

		    if( m_bHayAnim == true )
		    {
			    m_uTimerAnim = (uint)m_pBicho.GetAnimador().GetLongitudSecuencia( uAnim );
				TInfoVentana pInfoVentana = m_Info.bEstaColgadoAVentana == true && m_Info.pVentana != null ? (TInfoVentana)m_Info.pVentana.GetInfoEspecial() : null;

                // For a window, fAltura is capped at 314 and PuntoBajo.z is set from the
                // destination. E.g. destination z 400 gives 400 - 314 + 50 = 136, and the visual
                // reference sits at 450.
                if (pInfoVentana != null && m_Info.fAltura >= 314.0f)
                {
                    m_Info.fAltura = 314.0f;
                    v3PosDelBicho = pInfoVentana.GetDescPosDestinoEnGancho().Posicion;
                    aV3PosAux = v3PosDelBicho;
                    aV3PosAux.z -= m_Info.fAltura;
                    m_Info.PuntoBajo.z = pInfoVentana.GetDescPosDestinoEnGancho().Posicion.z - m_Info.fAltura - (-50.0f);
				    v3PosRefVisualDinamico = pInfoVentana.GetDescPosDestinoEnGancho().Posicion;
				    v3PosRefVisualDinamico.z = pInfoVentana.GetDescPosDestinoEnGancho().Posicion.z - (-50.0f);
                }
                else
                {
                    aV3PosAux = m_pBicho.GetPos();
                    v3PosDelBicho = aV3PosAux;
                    v3PosDelBicho.z += m_Info.fAltura;
				    v3PosRefVisualDinamico = m_pBicho.GetPos();
				    v3PosRefVisualDinamico.z += m_Info.fAltura;
                }

                // E.g. length 40 and fAltura 314 give 38 + 1 = 39. That already equals length - 1,
                // so the timer becomes 41.
                int aFrameMaximoDeCuelgueDLL = (int)m_uTimerAnim - (int)CComporGancho.FRAME_INICIO_DESPLEGADO_REAL;

                // Calculamos hasta donde tenemos que llegar con la animacion
                // de colgarnos...
                m_uFrameMaximoDeCuelgue = (uint)( aFrameMaximoDeCuelgueDLL * m_Info.fAltura / fAltAux ) + 1;

                if( m_uFrameMaximoDeCuelgue > m_uTimerAnim - 1 )	
                    m_uFrameMaximoDeCuelgue = m_uTimerAnim - 1;

                m_uTimerAnim = m_uFrameMaximoDeCuelgue + CComporGancho.FRAME_INICIO_DESPLEGADO_REAL;
	            m_uEndTimer = 0;

				m_pBicho.Anim_SetSecLibre( uAnim, -1.0f, 1.0f );
	            m_pBicho.Anim_FijarVisualDinamico_Ref( v3PosRefVisualDinamico );
                m_uNumTicksParaColgarse = 0;
		    }

		    // Render volume spans from the bicho up to the rope top plus 25. E.g. a top at 400
		    // with the bicho at 136 gives 289.
		    m_pBicho.Anim_SetAlturaVolRender( v3PosDelBicho.z - m_pBicho.GetPos().z + 25.0f );
		    Globals.g_pMundo.MeteBichoEnListas( m_pBicho, 64u, true );
        }
    }

    /// <summary>
    /// Aborts the current order from any state, as long as an issuer is set. The issuer gets the
    /// same completion message, the hook goes idle and unhung, and a window hook is snapped back
    /// onto the window.
    /// </summary>
    private void OnNoTerminesDeDescolgar()
    {
	    if( m_pBichoQueMeHaMandadoOrden != null )
	    {
		    if( m_bHayAnim == true )
			    m_pBicho.Anim_QuitaSecLibre();

            m_pBichoQueMeHaMandadoOrden.RecibeMensaje( (int)TMensaje.MSG_TERMINASTE_DESCOLGAR, null );
            m_pBichoQueMeHaMandadoOrden = null;
	        m_Estado = TEstado.ST_NULO;			
		    Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 64u, true );			
		    m_pBicho.Anim_SetAlturaVolRender( CComporGancho.VOL_RENDER_DEFECTO );
		    if( m_Info.EstaColgadoAVentana() == true )
			    m_pBicho.Transfer( m_Info.pVentana.GetPos(), m_Info.pVentana.GetSector(), m_Info.pVentana.GetAngulo() );
            m_Info.bEstaColgado = false;
            m_Info.bEstaColgadoAVentana = false;
            m_Info.bEstaColgadoAValla = false;
	    }
    }

	/// <summary>
	/// Re-syncs the selection zone with the bicho, restores sequence 238, drops the visual
	/// reference, and leaves the rope scaling alone.
	/// </summary>
	private void OnSalidaContenedor()
	{
		if( IsOk() == true )
		{
			if( m_pBicho.GetZonaSeleccion() != null && m_pBicho.GetVolColision() != null )
				m_pBicho.GetZonaSeleccion().SetPos( m_pBicho.GetPos(), m_pBicho.GetVolColision().GetAltura() );
			m_pBicho.Anim_SetSecLibre( 238u, -1.0f, 1.0f );
			m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
			SetClipType(ClipType.None);
		}
	}

	// Miramos si esta incrustado entro de otra pared en la que hay que colgarse
	// o en medio del sector en cuestin.
	private void CorrigePosArribaInfoEspecial( TReposicionadoGancho pRepPos )
	{
		if( pRepPos != null )
		{
            // PuntoAlto and pSecAlto are both passed by ref, so this can move the upper point into
            // another sector. fAltura has already been computed and is not recomputed afterwards.
            DefsMotores.SeparaParedYDejaEnTransitable(m_Info.pParedBajada, pRepPos.v3PosEnPared, -22.14f, ref m_Info.PuntoAlto, ref m_Info.pSecAlto);
		}
	}


	private float CalculaAlturaDeLasVallas( TSector pSector )
	{
		// The same value is returned for any sector.
		return 24.83f;
	}



/*------------------------------------------------------------------------
							RUNS
------------------------------------------------------------------------*/

    private void Run_Colgandose()
    {
        // Clips with the timer value before the decrement, so the first tick shows the rope at its
        // starting length.
        ClipHeight();
		CZonaSeleccionGancho pZS;
        float afAltura = 0.0f;

        m_uTimerAnim--;
	    m_uNumTicksParaColgarse++;

        // Without the sequence this branch is taken on the first call. Otherwise it is taken once
        // the countdown reaches 0.
        if( m_bHayAnim == false || m_uTimerAnim == m_uEndTimer )
	    {
		    if( m_bHayAnim == true )
		    {
			    m_pBicho.Anim_QuitaSecLibre();
				int aProgresoDeAnim = (int)m_pBicho.GetAnimador().GetFotogramaActual();
		    }
			
			// The reference settles at the bicho position plus the full height, replacing the
			// per-tick rise from the else branch.
			v3PosRefVisualDinamico = m_pBicho.GetPos();
			v3PosRefVisualDinamico.z += m_Info.fAltura;
			m_pBicho.Anim_FijarVisualDinamico_Ref( v3PosRefVisualDinamico );

	        // Ponemos la animacion de 'quieto' de nuevo
	        if( m_pBicho.GetAnimador().TieneSecuencia( 235u ) == true )
		        m_pBicho.Anim_SetSecLibre( 235u, -1.0f, 1.0f );

			if( m_Info.EstaColgadoAVentana() == true )
				Globals.g_pMundo.ActivaGanchoEnMedioSector( m_pBicho );
			else
				Globals.g_pMundo.ActivaGancho( m_pBicho );

            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_GANCHO);

		    // The issuer is expected to be non-null here; OnCuelgaGancho set it before entering
		    // this state.
		    m_pBichoQueMeHaMandadoOrden.RecibeMensaje( (int)TMensaje.MSG_TERMINASTE_DESCOLGAR, null );
            m_pBichoQueMeHaMandadoOrden = null;

            m_Estado = TEstado.ST_NULO;	

            // Height mode shows fAltura / 16 links from now on, e.g. 10 links for 160.
            SetClipType(ClipType.Height);

            //El estado ahora es colgado
		    m_Info.bEstaColgado = true;
		    m_Info.bEsUsable = true;

		    // The window now points at this hook. OnDescuelgaGancho clears that link again.
		    Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 64u, true );

            // Ya no puede descolgarse al usuario de ventana!!!
            if( m_Info.pVentana != null && m_Info.pVentana.GetInfoEspecial() != null )
                ((TInfoVentana)m_Info.pVentana.GetInfoEspecial()).pGancho = m_pBicho;

		    // Llegados a este punto, ponemos el bicho de seleccion con la posicion definitiva
		    pZS = (CZonaSeleccionGancho)m_pBicho.GetZonaSeleccion();
    	    
		    if( pZS != null )
		    {
				pZS.LigaGancho( m_pBicho );
			    if( m_pBicho.GetVolColision() != null )
				    afAltura = m_pBicho.GetVolColision().GetAltura();
			    pZS.SetPos( m_pBicho.GetPos(), afAltura );
			    pZS.SetAng( m_pBicho.GetAngulo() );
				pZS.SetEscenario( m_pBicho.m_nEscenario );
		    }

	        // The cap is applied after the selection zone and visual reference have used the
	        // uncapped height.
	        if( m_Info.fAltura > 314.0f )
	        {
		        m_Info.fAltura = 314.0f;
	        }
        }
        else
        {
			// de momento una parte de la altura del gancho la tiene la propia
			// rana, con lo que amontonamos la animacion del gancho sobre la
			// de la rana
	        v3PosRefVisualDinamico.z += 17.0f; 
			// The reference rises 17 per tick, e.g. 170 above the start after 10 ticks.
			m_pBicho.Anim_FijarVisualDinamico_Ref( v3PosRefVisualDinamico );
	    }
    }

    /// <summary>
    /// Finishes after the countdown set by OnDescuelgaGancho. It then moves the bicho to the exit
    /// point stored by the reposition handlers and clears the hung flags.
    /// </summary>
    private void Run_Descolgandose()
    {
        ClipHeight();

		m_uTimerAnim--;
        if( m_bHayAnim == false || m_uTimerAnim == m_uEndTimer )
	    {
		    if( m_bHayAnim == true )
			    m_pBicho.Anim_QuitaSecLibre();

            m_pBichoQueMeHaMandadoOrden.RecibeMensaje( (int)TMensaje.MSG_TERMINASTE_DESCOLGAR, null );
            m_pBichoQueMeHaMandadoOrden = null;

	        m_Estado = TEstado.ST_NULO;			
		    Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 64u, true );

            // Volvemos a poner la posiicion del bicho en su sitio... 
		    m_pBicho.Anim_SetAlturaVolRender( CComporGancho.VOL_RENDER_DEFECTO );
		    // The visual reference is dropped before the transfer, so the bicho is drawn at its
		    // new position.
		    m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
			m_pBicho.Transfer( m_Info.DescPosGanchoUnaVezRecogido.Posicion, 
							   m_Info.DescPosGanchoUnaVezRecogido.pSector, 
							   m_Info.AngUnaVezRecogido );

		    m_Info.bEstaColgado = false;
            m_Info.bEstaColgadoAVentana = false;
            m_Info.bEstaColgadoAValla = false;
        }
    }

	/// <summary>
	/// Completes the unroll like Run_Colgandose does, but does not update the visual reference at
	/// the end.
	/// </summary>
	private void Run_Desenrollandose()
	{
        ClipHeight();

		CZonaSeleccionGancho pZS;
        float afAltura = 0.0f;

        m_uTimerAnim--;
	    m_uNumTicksParaColgarse++;

        if( m_bHayAnim == false || m_uTimerAnim == m_uEndTimer )
	    {
		    if( m_bHayAnim == true )
		    {
			    m_pBicho.Anim_QuitaSecLibre();
				int aProgresoDeAnim = (int)m_pBicho.GetAnimador().GetFotogramaActual();
		    }
		    
	        // Ponemos la animacion de 'quieto' de nuevo
	        if( m_pBicho.GetAnimador().TieneSecuencia( 235u ) == true )
		        m_pBicho.Anim_SetSecLibre( 235u, -1.0f, 1.0f );

			if( m_Info.EstaColgadoAVentana() == true )
				Globals.g_pMundo.ActivaGanchoEnMedioSector( m_pBicho );
			else
				Globals.g_pMundo.ActivaGancho( m_pBicho );

            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_GANCHO);
		    
		    m_pBichoQueMeHaMandadoOrden.RecibeMensaje( (int)TMensaje.MSG_TERMINASTE_DESCOLGAR, null );
            m_pBichoQueMeHaMandadoOrden = null;
		    m_Estado = TEstado.ST_NULO;

		    m_Info.bEstaColgado = true;
		    m_Info.bEsUsable = true;

		    Globals.g_pMundo.SacaBichoDeListas( m_pBicho, 64u, true );

            // Ya no puede descolgarse al usuario de ventana!!!
            if( m_Info.pVentana != null && m_Info.pVentana.GetInfoEspecial() != null )
                ((TInfoVentana)m_Info.pVentana.GetInfoEspecial()).pGancho = m_pBicho;

		    // Llegados a este punto, ponemos el bicho de seleccion con la posicion definitiva
		    pZS = (CZonaSeleccionGancho)m_pBicho.GetZonaSeleccion();

		    if( pZS != null )
		    {
				pZS.LigaGancho( m_pBicho );
			    if( m_pBicho.GetVolColision() != null )
				    afAltura = m_pBicho.GetVolColision().GetAltura();

                // For a window, the zone goes to the rope bottom: destination z minus fAltura plus
                // 50, e.g. 400 - 314 + 50 = 136. That matches PuntoBajo.z set in
                // OnDesenrollaGancho.
                if( m_Info.pVentana != null && m_Info.pVentana.GetInfoEspecial() != null )
                {
                    TVector3 aAux = ((TInfoVentana)m_Info.pVentana.GetInfoEspecial()).GetDescPosDestinoEnGancho().Posicion;
                    //fix the height to correspond to height below window
                    aAux.z -= m_Info.fAltura + (-50.0f);
                    pZS.SetPos( aAux, afAltura );
                }
                else
			        pZS.SetPos( m_pBicho.GetPos(), afAltura );

			    pZS.SetAng( m_pBicho.GetAngulo() );
				pZS.SetEscenario( m_pBicho.m_nEscenario );
		    }
        }

        // Height mode is set on every tick, not only at completion, so from the first tick on the
        // full rope length is visible.
        SetClipType(ClipType.Height);
	}

    /// <summary>
    /// Reading first resets to idle defaults. Fields are read or written only when ok, and the same
    /// order is used in both directions.
    /// </summary>
    public override int Serialise( ISavRW _pRW )
    {
		if( _pRW.IsReading() )
		    BorraVars();

        base.Serialise( _pRW );
        if( IsOk() )
		{
	        m_v3PuntoBajo = _pRW.savType( m_v3PuntoBajo );
	        m_v3PuntoAlto = _pRW.savType( m_v3PuntoAlto );
	        m_Info.Serialise( _pRW );
			// The state, like the clip type below, is stored as a single byte.
			m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
			m_pBichoQueMeHaMandadoOrden = _pRW.savPtr(m_pBichoQueMeHaMandadoOrden);
			m_uTimerAnim = _pRW.savType(m_uTimerAnim);
			m_uEndTimer = _pRW.savType(m_uEndTimer);
			m_uFrameMaximoDeCuelgue = _pRW.savType(m_uFrameMaximoDeCuelgue);
			m_uNumTicksParaColgarse = _pRW.savType(m_uNumTicksParaColgarse);
			m_bHayAnim = _pRW.savType(m_bHayAnim);
            v3PosRefVisualDinamico = _pRW.savType(v3PosRefVisualDinamico);

            m_clipType = (ClipType)_pRW.savType((byte)m_clipType);
            m_clipAnimDuration = _pRW.savType(m_clipAnimDuration);
            m_clippedCount = _pRW.savType(m_clippedCount);

            // Link scales are not part of the save, so after reading they are rebuilt from the
            // saved count. A saved -1 shows every link.
            if (_pRW.IsReading())
                ApplyClippedCount();
		}

	    return 0;
    }

    /// <summary>
    /// Selects how ClipHeight turns height and timer into a visible link count.
    /// </summary>
    private enum ClipType
    {
        None,
        AnimForward,
        AnimBackward,
        Height
    }
    private void ClearClip()
    {
        SetClipType(ClipType.None);
    }
    /// <summary>
    /// The current m_uTimerAnim becomes the duration that later progress is measured against, and
    /// the new mode is applied at once.
    /// </summary>
    private void SetClipType(ClipType aClipType)
    {
        m_clipType = aClipType;
        m_clipAnimDuration = m_uTimerAnim;

        if(aClipType == ClipType.Height)
            m_pBicho.GetAnimador().GetCtrlAnim().GetControladorAnimacion3d().Play("BASE", -1, false, 0f);
        ClipHeight();
    }
    /// <summary>
    /// Converts height into a number of rope links for the current mode, then either rescales the
    /// links or, for None, only forces an animator update.
    /// </summary>
    private void ClipHeight()
    {
        m_clippedCount = -1;
        switch (m_clipType)
        {
            case ClipType.None:
                break;
            case ClipType.AnimForward:
                // E.g. fAltura 160 with duration 22 and timer 11 gives 160 * 11 / 22 / 16 = 5
                // links. At timer 0 it gives 0.
                m_clippedCount = (int)(m_Info.fAltura * m_uTimerAnim / m_clipAnimDuration / ROPE_CHILD_HEIGHT);
                break;
            case ClipType.AnimBackward:
                // The mirror of AnimForward. Timer 22 gives 0 links and timer 0 gives 10.
                m_clippedCount = (int)(m_Info.fAltura * (m_clipAnimDuration - m_uTimerAnim) / m_clipAnimDuration / ROPE_CHILD_HEIGHT);
                break;
            case ClipType.Height:
                m_clippedCount = (int)(m_Info.fAltura / ROPE_CHILD_HEIGHT);
                break;
        }
        if (m_clippedCount != -1)
        {
            ApplyClippedCount();
        }
        else    // no change: do the tick update ourselves
        {
            m_pBicho.GetAnimador().GetCtrlAnim().GetControladorAnimacion3d().ForceUpdate();
        }
    }
    /// <summary>
    /// Walks down the first child up to three levels from the prefab root to reach the rope root.
    /// Each further link is the first child of the one before.
    /// </summary>
    private void ApplyClippedCount()
    {
        if (m_pBicho.GetAnimador() != null && m_pBicho.GetAnimador().GetCtrlAnim() != null)
        {
            var ctrl = m_pBicho.GetAnimador().GetCtrlAnim().GetControladorAnimacion3d();
            if (ctrl != null)
            {
                Transform rope;

                rope = ctrl.m_abiPrefab.transform;
                for (int i = 0; rope != null && rope.childCount > 0 && i < 3; ++i)
                {
                    rope = rope.GetChild(0);
                } // rope now points to the rope root empty child

                // Shows the given number of links at unit scale and zeroes the next link's scale,
                // which also hides everything below it. A link with no children stops the loop
                // early and is hidden itself.
                int aCountForThisBway = m_clippedCount;
                if (aCountForThisBway >= 0)
                {
                    // shows the rope links up to the clipped count
                    while (rope != null && rope.childCount > 0 && aCountForThisBway > 0)
                    {
                        rope.localScale = Vector3.one;
                        rope = rope.childCount == 0 ? null : rope.GetChild(0);
                        aCountForThisBway--;
                    }
                    // hides all rope links from 'rope' on, included, if it exists
                    if (rope != null)
                        rope.localScale = Vector3.zero;
                }
                else
                {
                    // shows every rope link
                    while (rope != null)
                    {
                        // A negative count shows every link down to the last one.
                        rope.localScale = Vector3.one;
                        rope = rope.childCount == 0 ? null : rope.GetChild(0);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Height of one rope link in world units, used to turn fAltura into a link count.
	/// </summary>
	const float ROPE_CHILD_HEIGHT = 16f;

    /// <summary>
    /// The clip mode, the timer value at the moment the mode was set, and the last computed link
    /// count. All three are serialised.
    /// </summary>
    ClipType m_clipType;
    uint     m_clipAnimDuration;
    int      m_clippedCount;

}
