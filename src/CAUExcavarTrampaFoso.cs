/*
 * Runs a user action in which a creature carrying a shovel walks to a chosen spot, plays a digging
 * sequence and creates a pit-trap creature in the world. Orders come in through
 * RecibeOrdenUsuario, and GestionaOrdenExcavar works out where to stand and where the pit goes.
 * Run then moves the enum state each frame from YENDO to LEVANTANDO to EXCAVANDO, with FRENANDO
 * used when walking is cancelled. Excava builds a text definition for the trap, loads it, adds the
 * new creature to the world lists and uses up one shovel use. Every exit goes through
 * IniciaDesactivacion, which finishes any dig in progress before it resets the state.
 */
using UnityEngine;
using System;
using System.Globalization;

//--------------------------------------------------------------------------------
public class CAUExcavarTrampaFoso : CAcUsuario
{
	//----------
	const float RADIO_TRAMPA = 12.0f;

	//----------
	private TEstado m_uEstado;
	/// <summary>
	/// Guards Excava so a dig creates one trap at most; IniciaDesactivacion sets it back to false
	/// so the next order can dig again.
	/// </summary>
	private bool m_bExcavado;
	/// <summary>
	/// Counter whose last three digits go into each trap's token; it rises once per trap and only
	/// BorraVars sets it back to zero, so traps from the same digger get different suffixes.
	/// </summary>
	private uint m_uNumTrampaFoso;
	/// <summary>
	/// Where the creature stands to dig. It starts as the ordered position and is then overwritten
	/// with the reachable point that GestionaOrdenExcavar computes.
	/// </summary>
	private TDescriptorPosicion m_PosicionExcavar = new TDescriptorPosicion();
	/// <summary>
	/// Where the pit itself goes, filled by the drop-point calculation and used as the trap's XYZ
	/// in Excava.
	/// </summary>
	private TDescriptorPosicion m_PosDondePonerHoyo = new TDescriptorPosicion();

	//--------------------------------------------------------------------------------
	public CAUExcavarTrampaFoso()
	{
	}

	//--------------------------------------------------------------------------------
	public override void End() 
	{
		// Teardown runs only if the base reports the action as valid, so an action whose
		// initialisation failed skips both steps.
		if (IsOk())
		{
			LiberaVars();

			base.End();
		}
	}

	//--------------------------------------------------------------------------------
	public override int Init(CMsb pMsb)
	{
		// Clears the state before the base Init, so a freshly created action starts INACTIVA with
		// the counter at zero.
		BorraVars();
		return base.Init(pMsb);
	}

	//--------------------------------------------------------------------------------
	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return base.Attach(pBicho, pComporUsuario);
	}

	//--------------------------------------------------------------------------------
	public override void Run() 
	{
		base.Run();

		// INACTIVA has no case here, so an idle action does nothing per frame beyond base.Run.
		switch (m_uEstado)
		{
			case TEstado.YENDO: 		Run_Yendo();			break;
			case TEstado.LEVANTANDO:	Run_Levantando();		break;
			case TEstado.EXCAVANDO: 	Run_Excavando();		break;
			case TEstado.FRENANDO: 		Run_Frenando();			break;
		}
	}

	//--------------------------------------------------------------------------------
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario) 
	{
		bool bhemosRecibido = true;

		switch (pOrdenUsuario.m_Verbo)
		{
			case TOrdenUsuario.Verbo.Val.V_EXCAVA_TRAMPA_FOSO:
				// A second dig order during EXCAVANDO is refused (returns false), so the running
				// sequence is not cut off; in any other state, including YENDO, the new order
				// replaces the current one.
				if (m_uEstado != TEstado.EXCAVANDO)
				{
					GestionaOrdenExcavar(pOrdenUsuario);
				}
				else
				{
					bhemosRecibido = false;
				}
				break;

			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				GestionaOrdenDejaDeIr(pOrdenUsuario);
				break;

			default:
				bhemosRecibido = false;
				break;
		}

		return(bhemosRecibido);
	}

	//--------------------------------------------------------------------------------
	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario) 	
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	//--------------------------------------------------------------------------------
	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION) 	
	{
		// Releases the shovel's in-use lock that GestionaOrdenExcavar set, so the item can be
		// transferred again.
		if (m_pBicho.BuscaBichoEnInventarioDeTipo( TipoBicho.TPB_PALA ) != null)
		{
			Misc.PonBichoDeInventarioNoTransferiblePorUso( m_pBicho, TipoBicho.TPB_PALA, false );
		}

		// Must run while m_uEstado still holds the old value, because AbortaUltimaOrden checks for
		// EXCAVANDO and finishes the dig before it clears the state.
		AbortaUltimaOrden ();

		m_pComporUsuario.Para();
		m_pComporUsuario.ActivaIniciativaPropia(false);

		// Reset only after AbortaUltimaOrden, otherwise an interrupted dig could create its trap
		// here and the flag would then be left as true.
		m_bExcavado = false;

		m_uEstado = TEstado.INACTIVA;
	}

	//--------------------------------------------------------------------------------
	public override bool CompruebaEstasActiva() 								{	return (m_uEstado != TEstado.INACTIVA);	}
	public override bool CompruebaPuedesSerDesactivada() 						{	return(true);	}
	public override IdAU.Val GetId()											{	return IdAU.Val.ID_AU_EXCAVARTRAMPAFOSO;	}

	//--------------------------------------------------------------------------------
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);

		// Adds the carries-shovel flag to the ally info when the creature's container holds a
		// shovel.
		CContenedor pContenedor = m_pBicho.GetContenedor();
		if (pContenedor != null)
		{
			if (pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_PALA))
			{
				pInfoAliado.FlagsLleva.SetFlagNum(TInfoAliado.FL_LLEVA_PALA);
			}
		}
	}

	//--------------------------------------------------------------------------------
	public override int Serialise(ISavRW _pRW)
	{
		// On load, the fields are cleared before reading so that nothing from the previous session
		// is left over if IsOk fails.
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			// The read order and the write order must stay the same. The state is stored as a
			// byte, which is enough for the five enum values.
			m_uEstado				= (TEstado)_pRW.savType((byte)m_uEstado);
			m_PosicionExcavar		.Serialise(_pRW);
			m_bExcavado				= _pRW.savType(m_bExcavado);
			m_uNumTrampaFoso		= _pRW.savType(m_uNumTrampaFoso);
			m_PosDondePonerHoyo		.Serialise(_pRW);
		}

		return(0);
	}


	/////////////////////////////////////////
	// METODOS PRIVADOS
	/////////////////////////////////////////
	//--------------------------------------------------------------------------------
	private void Run_Yendo() 
	{
		//comprobamos posibilidad de excavar
		if (PuedoExcavar(m_PosicionExcavar))
		{
			// PuedoExcavar above is rechecked every frame during the walk, so losing the shovel or
			// the target sector becoming unsuitable cancels the action before arrival.
			switch (m_pComporUsuario.GetEstadoMovimiento())
			{
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				{
					// On arrival the creature is put back into the normal logical state, and
					// LEVANTANDO then waits for that change to report completion before digging.
					if (m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
					{
						m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
					}
					m_uEstado =  TEstado.LEVANTANDO;
					break;
				}
				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					IniciaDesactivacion();
					break;
			}
		}
		else
		{
			//abortamos
			IniciaDesactivacion();
		}
	}

	//--------------------------------------------------------------------------------
	private void Run_Levantando() 
	{
		// Same pattern as Run_Yendo: wait for the movement manager to finish, then check the
		// shovel and the sector one last time before starting the sequence.
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			{
				// comprobamos que el sector es excavable y que tenemos una pala en el inventario
				if (PuedoExcavar(m_PosicionExcavar))
				{
					// The creature is made non-pushable while the shovel sequence plays, and
					// IniciaDesactivacion does not change this back.
					m_pBicho.SetApartable(false);
					m_pComporUsuario.PonSecuencia( (uint)Sequence.SEC_PALA );
					m_uEstado = TEstado.EXCAVANDO;
				}
				else
				{
					//abortamos
					IniciaDesactivacion();
				}
				break;
			}
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion();
				break;
		}
	}

	//--------------------------------------------------------------------------------
	private void Run_Excavando() 
	{
		// Excava fires at the sequence's time mark, or at frame 0 when it has none; the
		// m_bExcavado guard keeps it from creating more traps on later frames.
		if (SecuenciaEnMarcaDeTiempo((uint)Sequence.SEC_PALA))
		{
			Excava();
		}

		// ¿ya acabó la secuencia?
		CGestorAnimPeaton.TEstadoEjecucion AnimEstaEjecutandose = m_pComporUsuario.GetEstadoAnim();
		// Once the animation stops running, deactivating finishes the job; Excava runs again
		// through AbortaUltimaOrden but does nothing if the trap already exists.
		if (AnimEstaEjecutandose != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			// Nos vamos a empezar a otra parte
			IniciaDesactivacion();
		}
	}

	//--------------------------------------------------------------------------------
	private void Run_Frenando() 
	{
		// Braking ends the action whether it completes or fails; every other movement state just
		// keeps waiting.
		switch (m_pComporUsuario.GetEstadoMovimiento())
		{
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				IniciaDesactivacion();
				break;
		}
	}


	//--------------------------------------------------------------------------------
	private void GestionaOrdenExcavar(TOrdenUsuario pOrdenUsuario) 
	{
		if (PuedoExcavar(pOrdenUsuario.u.Pos))
		{
			// The ordered position is copied first because CalculaBuenDestinoConMovilidadYFlags
			// and the drop-point calculation both work on this field.
			m_PosicionExcavar.CopyFrom(pOrdenUsuario.u.Pos);

			m_pComporUsuario.ActivaIniciativaPropia(true);

			TTipoMovilidad TipoMovilidad = m_pComporUsuario.GetMovilidad();// en principio, le pasamos la movilidad de nuestro bicho para encontrar punto destino
			TAngulo AnguloSuelta = TAngulo.c_ZeroAng;
			bool bCorriendo = (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
			// Each failure branch below plays the negation sound and deactivates, so a refused
			// order never leaves the action half active.
			if (Misc.CalculaBuenDestinoConMovilidadYFlags(m_PosicionExcavar, pOrdenUsuario.u.Pos, m_pBicho, m_pComporUsuario.GetMovilidad(), m_pComporUsuario.GetFlagsMovimiento(bCorriendo)))
			{
				// Uses the trap radius (12) as the drop distance to fill three outputs: the
				// standing point, the angle to face, and the pit position on walkable ground.
				SoltadorObjetos.CalcPuntoYAnguloParaSoltarBichoEnPos( m_pBicho, RADIO_TRAMPA, TipoMovilidad, pOrdenUsuario.u.Pos, TiposSuelta.SUELTA_EN_CAMINABLE, ref m_PosicionExcavar, ref AnguloSuelta, ref m_PosDondePonerHoyo, 0.1f );
				
				// Both sectors must be resolved, because the standing sector drives the move and
				// the pit sector is needed to place the trap.
				if (m_PosicionExcavar.pSector != null && m_PosDondePonerHoyo.pSector != null)
				{
					//comprobamos que podemos ir al destino
					int uResultadoMovimiento = m_pComporUsuario.VeteAPuntoYEncara(m_PosicionExcavar.Posicion, m_PosicionExcavar.pSector, AnguloSuelta, bCorriendo, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
					if (uResultadoMovimiento == Base.RET_OK)
					{
						m_uEstado = TEstado.YENDO;
						// The shovel is locked only once movement has started; IniciaDesactivacion
						// unlocks it on every exit path.
						Misc.PonBichoDeInventarioNoTransferiblePorUso( m_pBicho, TipoBicho.TPB_PALA, true );

						//otro sonido para efecto de preparacion con pala?
						PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
					}
					else
					{
						//afirmacion negativa
						PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
						// no podíamos ir al destino
						IniciaDesactivacion();
					}
				}
				else
				{
					//afirmacion negativa
					PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
					// no encontramos la posicion o su sector
					IniciaDesactivacion();
				}
			}
			else
			{
				//afirmacion negativa
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
				// no encontramos una posición accesible en la zona pedida
				IniciaDesactivacion();
			}
		}
		else
		{
			//afirmacion negativa
			PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
			//no poemos ir al punto
			IniciaDesactivacion();
		}
	}

	//--------------------------------------------------------------------------------
	private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario) 
	{
		// Only a walk in progress is braked (and ended later by Run_Frenando); in every other
		// state the action stops at once, and during EXCAVANDO that still creates the trap.
		switch (m_uEstado)
		{
			case TEstado.YENDO:
				m_pComporUsuario.Frena();
				m_uEstado = TEstado.FRENANDO;
				break;

			default:
				IniciaDesactivacion();
				break;
		}
	}

	//--------------------------------------------------------------------------------
	private bool PuedoExcavar(TDescriptorPosicion DescPos)
	{
		// True only when the position has a sector that accepts burying and the creature's
		// inventory holds a shovel; a null sector returns false without checking the inventory.
		bool bPuedo = false;

		//comprobamos que la posición es válida
		if (DescPos.pSector != null && DescPos.pSector.EsEnterrable())
		{

			// comprobamos que tenemos en inventario una pala
			if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_PALA))
			{
				bPuedo = true;
			}
		}

		return(bPuedo);
	}

	//--------------------------------------------------------------------------------
	private void Excava()
	{
		if (!m_bExcavado)
		{
			//creamos bicho
			string sTrampaFosoTxt = "";
			string sTrampaToken = "";
			CMsb pMsbTrampa;
			// Pads the counter to at least four digits and always takes the last three characters:
			// 7 gives "0007", so the token ends in "007_T", and 12345 gives "345_T".
			string sNumTrampaFosoMinify = string.Format(CultureInfo.InvariantCulture, "{0:D4}", m_uNumTrampaFoso);
			int iStrLen = sNumTrampaFosoMinify.Length;
			// The owner token plus six characters must fit in 32; for example, a 20-character
			// token gives 26 and takes the append branch.
			if (Convert.ToString(m_pBicho.GetToken()).Length + 6 <= 32)
			{
				sTrampaToken = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}_T", m_pBicho.GetToken(), sNumTrampaFosoMinify[iStrLen - 3], sNumTrampaFosoMinify[iStrLen - 2], sNumTrampaFosoMinify[iStrLen - 1]);
			}
			else
			{
				// Long owner token: overwrite characters 26 to 31 with the last three padded
				// digits, "_T" and a terminator so the length does not grow.
				sTrampaToken = m_pBicho.GetToken();
				sTrampaToken = Base.ChangeCharacter(sTrampaToken, 26, sNumTrampaFosoMinify[iStrLen - 3]);
				sTrampaToken = Base.ChangeCharacter(sTrampaToken, 27, sNumTrampaFosoMinify[iStrLen - 2]);
				sTrampaToken = Base.ChangeCharacter(sTrampaToken, 28, sNumTrampaFosoMinify[iStrLen - 1]);
				sTrampaToken = Base.ChangeCharacter(sTrampaToken, 29, '_');
				sTrampaToken = Base.ChangeCharacter(sTrampaToken, 30, 'T');
				sTrampaToken = Base.ChangeCharacter(sTrampaToken, 31, '\0');
			}
			// Incremented before the definition is built, so the next trap gets the next suffix
			// even if this one fails to load.
			m_uNumTrampaFoso++;
			// The trap's definition text places it at the pit position in the digger's scenario,
			// with a zero-height collision cylinder and a selection area, both with radius
			// RADIO_TRAMPA, and the pit-trap behaviour.
			sTrampaFosoTxt = FormattableString.Invariant($"   [    .TOKEN {sTrampaToken}    .COLORPUNTOLIBRETA OBJETO    .POS [ .XYZ ( {m_PosDondePonerHoyo.Posicion.x:f} {m_PosDondePonerHoyo.Posicion.y:f} {m_PosDondePonerHoyo.Posicion.z:f} ) .ESC {Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(m_pBicho.m_nEscenario).GetNombre()} ]    .HTIP TPFS    .VOLCOLISION ( Cilindro [ .RADIO {RADIO_TRAMPA} .ALTURA 0 ] )   .ZONASELECCION ( Charco [ .RADIO {RADIO_TRAMPA} ] )   .LISTAS ( SELE CHOC EJEC VISI )   .COMPORTAMIENTO ( ComporTrampaFoso [ ] )    .ANIMADOR   (     Animador2d     [       .VOL ( Cilindro [ .RADIO {RADIO_TRAMPA} .ALTURA 10 ] )       .ANI HOYO.AN2     ]   ) ] ");
			CInfoCMsb pInfoMsbTrampa = Globals.g_pGestorCMsb.LoadMsbDesdeCadena( new ByteBuffer(sTrampaFosoTxt), null );
			pMsbTrampa = pInfoMsbTrampa.GetMsb();
			CBicho pTrampaFoso = new CBicho();
			// Only a successful Init adds the trap to the world and to the scenario, creature and
			// activatable lists; in either case the loaded definition is unloaded afterwards.
			if (pTrampaFoso != null && pTrampaFoso.Init(pMsbTrampa, null) == 0)
			{
				pTrampaFoso.PostInit();
				Globals.g_pMundo.MeteBichoEnMundo( pTrampaFoso );
				Globals.g_pMundo.MeteBichoEnListas(pTrampaFoso, (uint)ESuperficieInstancia.ESI_ESCENARIO, true);
				Globals.g_pMundo.MeteBichoEnListas(pTrampaFoso, (uint)ESuperficieInstancia.ESI_BICHO, true);
				Globals.g_pMundo.MeteBichoEnListas(pTrampaFoso, (uint)ESuperficieInstancia.ESI_ACTIVABLE, true);
				pTrampaFoso.Anim_SetVisualComoPreferente();
			}
			Globals.g_pGestorCMsb.UnLoadMsb(pInfoMsbTrampa);

			//ya hemos excavado la trampa
			m_bExcavado = true;

			//reducimos en uno los usos restantes de la pala
			CBicho pBichoPala = m_pBicho.BuscaBichoEnInventarioDeTipo( TipoBicho.TPB_PALA );
			// Each trap uses up one shovel use. For example, iNumUsos 1 drops to 0, and the shovel
			// is taken from the inventory, hidden and passed to SentenciaBicho.
			if (pBichoPala != null)
			{
				TInfoPala pInfoPala = (TInfoPala)pBichoPala.GetInfoEspecial();

				if (pInfoPala != null)
				{
					pInfoPala.iNumUsos--;
					if (pInfoPala.iNumUsos <= 0)
					{
						// "rompemos" esto
						m_pBicho.SacaDeInventario( pBichoPala );
						pBichoPala.SetPintable( false );
						Globals.g_pMundo.SentenciaBicho( pBichoPala );
					}
				}
			}
		}
	}

	//--------------------------------------------------------------------------------
	private void AbortaUltimaOrden(bool bQuitaSecuencia = true) 	
	{
		// Cancelling during EXCAVANDO still digs, so an interrupted sequence leaves its trap
		// behind unless Excava already ran.
		switch (m_uEstado)
		{
			case TEstado.EXCAVANDO:
				Excava();
				break;
			
			default:
				break;

		}
		//quitamos secuencia y reiniciamos estados
		if (bQuitaSecuencia)
		{
			m_pComporUsuario.QuitaSecuencia();
		}
		m_uEstado = TEstado.INACTIVA;
	}

	//--------------------------------------------------------------------------------
	bool SecuenciaEnMarcaDeTiempo(uint uSec)
	{
		bool bResult;

		//comprobamos frame o marca de tiempo
		if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(uSec))
		{
			// Sequences with a time mark are checked against that mark; the others fall back to
			// their first frame.
			bResult = m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(uSec, null);
		}
		else
		{
			// No tiene marca de tiempo
			bResult = m_pComporUsuario.CompruebaSecuenciaEstaEnFrame(uSec, 0);
		}

		return(bResult);
	}

	//--------------------------------------------------------------------------------
	void BorraVars() 														
	{
		m_uEstado = TEstado.INACTIVA;
		m_bExcavado = false;
		// Clears the fields that Serialise restores, so a load or a re-init starts idle with no
		// dig target and the counter at zero.
		m_PosicionExcavar.Posicion = TVector3.Zero;
		m_PosicionExcavar.pSector = null;
		m_uNumTrampaFoso = 0;
		m_PosDondePonerHoyo.DP_NULL();
	}

	//--------------------------------------------------------------------------------
	private void LiberaVars() 												{}
							   
	//////////////////////////////////////
	// VARIABLES
	//////////////////////////////////////
	private enum TEstado			{INACTIVA,YENDO,LEVANTANDO,EXCAVANDO,FRENANDO};
};
