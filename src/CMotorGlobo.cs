/*
 * Drives a CBicho that only turns on the spot. Gira sets a target angle and the GIRANDO state,
 * which raises the motor-active flag. While that flag is set, each Run builds a candidate angle in
 * m_EstadoEstaticoDinamico through CalculaGiro, checks the sector and collisions, and then either
 * applies the angle to the bicho or marks the turn as failed. SetEstado ties each internal state
 * to the active flag and to the public state. Transfer and Teleport move the bicho at once when
 * the sector passes CondicionesValidezSectoresGlobo, and impulses are ignored.
 */
using UnityEngine;

/*------------------------------------------------------------------*/

public class CMotorGlobo : CMotor
{
    /*---CENUMERADOS------------------------------------------------*/
    const float VELOCIDAD_ANGULAR_MAX_DEFECTO = 45.0f;
    const float ACELERACION_ANGULAR_MAX_DEFECTO = 5.0f;
    /// <summary>
    /// Gap, in degrees, under which a turn counts as finished; both Gira and
    /// ConfirmaEstaticoDinamico compare against it.
    /// </summary>
    const float UMBRAL_CERCANIA_ANGULO = 1.0f;

    /// <summary>
    /// Stored as a uint in m_uEstado. Through SetEstado, only GIRANDO raises FL_MOTOR_ACTIVO, and
    /// PAUSADO and SOLO_SIENDO_IMPULSADO leave the flag untouched.
    /// </summary>
    public enum TEstadoInterno
    {
	    STIN_SIN_HACER_NADA = 0,
        STIN_MUERTO = 1,
        STIN_GIRANDO = 2,
        STIN_SOLO_SIENDO_IMPULSADO = 3,
        STIN_PUNTOALCANZADO = 4,
        STIN_PAUSADO = 5,
        STIN_FALLADO = 6
    };

    /// <summary>
    /// Every switch in the class casts this back to TEstadoInterno.
    /// </summary>
    uint m_uEstado;     // ver TEstadoInterno
    /// <summary>
    /// State saved by Pausa and written back by Despausa.
    /// </summary>
    uint m_uEstadoPausa;


    /// <summary>
    /// Target angle of the current turn, compared in CalculaGiro and ConfirmaEstaticoDinamico.
    /// </summary>
    TAngulo m_AngDeseado;
    /// <summary>
    /// Read from the VELANGULARMAX key in degrees, 45 degrees by default, and serialised.
    /// </summary>
    TAngulo m_VelAngMax;
    /// <summary>
    /// Speed per Run step that CalculaGiro ramps toward; BorraVars resets it to 45 degrees.
    /// </summary>
    TAngulo m_VelAngDeseada;
    /// <summary>
    /// Angular speed confirmed in the last accepted step, which is the starting point for the next
    /// ramp.
    /// </summary>
    TAngulo m_VelAngActual;
    /// <summary>
    /// Amount by which the angular speed changes in one step while it is still far from the desired
    /// speed; 5 degrees by default.
    /// </summary>
    TAngulo m_AcelAngMax;


    /// <summary>
    /// Reused by every OtrosBichosImpidenMoverme call; each scan brackets it with Set and End.
    /// </summary>
    CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    /// <summary>
    /// Returns 0 on success and 1 on failure. On failure the motor is torn down again.
    /// </summary>
    public override int Init(CMsb pMsb, CBicho pBicho)
    {
        int bRet = 1;
		// Clears any earlier initialisation first; End does nothing when the motor is not yet
		// initialised.
		End();
        if(base.Init(pMsb, pBicho) == 0)
        {
            // Missing keys fall back to the class defaults, so configuration data may omit either
            // key.
            CMsb pKey = pMsb.FindKey("VELANGULARMAX");
            if(pKey != null)
                m_VelAngMax = TAngulo.MakeAnguloGrados(pKey.GetFloat());
            else
                m_VelAngMax = TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_MAX_DEFECTO);

            pKey = pMsb.FindKey("ACELANGULAR");
            if(pKey != null)
                m_AcelAngMax = TAngulo.MakeAnguloGrados(pKey.GetFloat());
            else
                m_AcelAngMax = TAngulo.MakeAnguloGrados(ACELERACION_ANGULAR_MAX_DEFECTO);

            // Resets the pause state, the desired speed and the target angle before the state is
            // set, so a re-init never resumes an old turn.
            BorraVars();
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
            // Starts idle with the active flag cleared, so Run does nothing until Gira is called.
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            m_uTipoMotor = CMotor.TIPO_MOTOR_GLOBO;
            bRet = 0;
        }
        else
        {
            // Failure path, which undoes whatever the base class set up.
            LiberaVars();
            base.End();
        }

        return bRet;
    }
    public override void End()
    {

		// Guard so that End can be called repeatedly, as Init does before initialising.
		if(IsOk())
        {
            LiberaVars();
            base.End();
        }
	}

    public override bool IsOk()
    {
        /*Rutina para comprobar que el motor esta inicializado o no*/
        return(base.IsOk());
    }

    //============================================================
    public override void Run()
    {
        /*Mueve el bicho y comprueba posiciones legales*/

        /*Esta rutina hay que pasarsela a los derivados de CMotor*/


		if((GetFlags() & (uint)CMotor.FlagsMotor.FL_MOTOR_ACTIVO) != 0)
		{
            // Inside a habitaculo the flag is dropped. Only a later SetEstado(GIRANDO), as in
            // Gira, turns it on again.
            if(m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
            {
                // si esta en una casa no entra ahca para nada
                DesactivaFlags((uint)CMotor.FlagsMotor.FL_MOTOR_ACTIVO);
            }
            else
            {
		        // Only the GIRANDO state writes a new candidate angle; every other state leaves
		        // the working state as it was.
		        CalculaNuevoEstadoEstaticoDinamico();
			    // Both checks must pass. Otherwise AnulaEstaticoDinamico turns an ongoing turn
			    // into FALLADO.
			    if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && !OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico))
			        ConfirmaEstaticoDinamico();
			    else
				    AnulaEstaticoDinamico();
            }
		}

		// The base Run is called on every frame, whatever the flag or state.
		base.Run();
    }
    //============================================================
    public override void Para()
    {
        /*Para el movimiento*/
        if(m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            // A dead motor ignores Para; any other state becomes idle and reports the order as
            // done.
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            SetEstadoPublico(TEstado.ST_CUMPLIDO);
            return;
        }
    }
    //============================================================
    public override bool Transfer(TSector pSector,
                                  TVector3 Pos, 
                                  TAngulo Ang,
                                  bool bChequeaFisica = true,  
                                  CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO)
    {
        /*Cambio de posicion en el espacio instantaneo (siempre y cuando pueda)*/
        bool bRetunt = false;
        // A dead motor refuses to move and returns false.
        if(m_uEstado == (uint)TEstadoInterno.STIN_MUERTO)
            return(bRetunt);

		
		// The candidate is written before the check because PosicionEnMapaEsLegal reads the member
		// state. It stays written even when the check fails.
		m_EstadoEstaticoDinamico.Posicion = Pos;
		m_EstadoEstaticoDinamico.pSector = pSector;
		m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);

        // When bChequeaFisica is false the sector check is skipped and the move always succeeds.
        if(!bChequeaFisica || PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
        {
            // PUNTOALCANZADO clears the active flag and reports ST_CUMPLIDO, so any turn in
            // progress ends here.
            SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
            m_pBicho.Transfer(Pos, pSector, Ang);
            bRetunt = true;
         }
        else
        {
            /*---FALLADO------------------------------------------------*/
            SetEstado(TEstadoInterno.STIN_FALLADO);
            // FALLADO also clears the flag and reports ST_FALLADO through SetEstado.
            bRetunt = false;
        }
        return(bRetunt);
    }
    //============================================================
    public override bool Teleport(TSector pSector,
                                  TVector3 Pos,
                                  TAngulo Ang,
                                  bool b = true)
    {
        // Teleport is Transfer with no target physical state.
        return(Transfer(pSector, Pos, Ang, b, CBicho.TEstadoFisico.FST_NINGUNO));
    }
    //============================================================
    //============================================================
    public override void SetVelGiro(TAngulo VelAng)
    {
        /*VElocidad maxima de giro*/
        m_VelAngDeseada.CopyFrom(VelAng);
        return;
    }
    //============================================================
    public override void Gira(TAngulo Ang)
    {
        /*Gira el bicho sobre SI MISMO*/
		TAngulo Dist;

		// Dead motors ignore turn orders.
		if(m_uEstado == (uint)TEstadoInterno.STIN_MUERTO)
			return;


		//chequeo distancia a recorrer
        Dist = m_pBicho.GetAngulo();
        // The gap between the bicho's current angle and the requested one.
        Dist = Dist.GetDistancia(Ang);

		// Example: with a gap of 0.5 degrees, 0.5 is under the 1-degree threshold, so the order is
		// reported done without the flag ever being raised.
		if(Dist.EsMenorQue(TAngulo.MakeAnguloGrados(UMBRAL_CERCANIA_ANGULO)))
		{
            m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
			//La distancia es pequeña, me quedo donde estoy
			SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
			SetEstadoPublico(TEstado.ST_CUMPLIDO);
			return;
		}


        // Stores the target and enters GIRANDO, which raises the active flag so that the next Run
        // starts stepping.
        m_AngDeseado.CopyFrom(Ang);
        SetEstado(TEstadoInterno.STIN_GIRANDO);
        SetEstadoPublico(TEstado.ST_EJECUTANDO);

    }
    //============================================================
    public override void Pausa()
    {
        // Skipping when already paused stops a second Pausa from overwriting the saved state with
        // PAUSADO.
        if(m_uEstado != (uint)TEstadoInterno.STIN_MUERTO && m_uEstado != (uint)TEstadoInterno.STIN_PAUSADO)
        {
            m_uEstadoPausa = m_uEstado;
            // PAUSADO falls to the default case of SetEstado, so the flag stays as it was. Run
            // still executes, but no state change or step happens while paused.
            SetEstado(TEstadoInterno.STIN_PAUSADO);
        }
    }
    //============================================================
    public override void Despausa()
    {
        // Writes m_uEstado directly, bypassing SetEstado, so flags and public state are not
        // touched on resume.
        if(m_uEstado != (uint)TEstadoInterno.STIN_MUERTO && m_uEstado == (uint)TEstadoInterno.STIN_PAUSADO)
        {
            m_uEstado = m_uEstadoPausa;
        }
    }
    //============================================================
    public override void BorraFisica()
    {
        /*Con este mensaje el motor deja de responder a cualquier movimiento*/
        /*El siguiente mensaje no muerto borrara esta marca*/
        if(m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            // Idle clears the active flag, and the public state is also reset to idle rather than
            // done.
            SetEstado(TEstadoInterno.STIN_SIN_HACER_NADA);
            SetEstadoPublico(TEstado.ST_SIN_HACER_NADA);
        }
    }

    //============================================================
    public override void Muerete()
    {
        if(m_uEstado != (uint)TEstadoInterno.STIN_MUERTO)
        {
            // Marks the motor flags as dead; SetEstado(MUERTO) then clears the active flag. Gira,
            // Transfer, Para, Pausa, Despausa and BorraFisica all ignore a dead motor.
            ActivaFlags((uint)FlagsMotor.FL_MOTOR_MUERTO);
            SetEstado(TEstadoInterno.STIN_MUERTO);
            SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
            SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
        }
    }

    //============================================================
    public override TVector2 GetVecVel() { return TVector2.Zero; }
    /// <summary>
    /// A turning-only motor has no linear speed.
    /// </summary>
    public override float GetVelDeseada() { return(0); }
    public override TAngulo GetAngDeseado() { return m_AngDeseado; }
    public override TAngulo GetVelAng() { return m_VelAngActual; }
    public override TAngulo GetVelAngDeseada() { return m_VelAngDeseada; }

    /// <summary>
    /// True only for GIRANDO, SOLO_SIENDO_IMPULSADO or any value outside the listed cases.
    /// </summary>
    public override bool TengoIniciativaMovimiento() 
    {
        bool bRet = true;

        switch((TEstadoInterno)m_uEstado)
        {
            case TEstadoInterno.STIN_MUERTO:
            case TEstadoInterno.STIN_SIN_HACER_NADA:
            case TEstadoInterno.STIN_PUNTOALCANZADO:
            case TEstadoInterno.STIN_PAUSADO:
            case TEstadoInterno.STIN_FALLADO:
                bRet = false;
                break;
        }

        return(bRet);
    }

    public override bool EstaPausado()
    {
        return(m_uEstado == (uint)TEstadoInterno.STIN_PAUSADO);
    }

    /// <summary>
    /// Impulses are discarded.
    /// </summary>
    public override void RecibeImpulso(TImpulso Impulso)
    {
        return;
    }

	/// <summary>
	/// No impulse is ever accepted for this motor.
	/// </summary>
	protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico EstEstDin)
	{
        return(false);
	}

    protected override void LimpiaImpulsos()
    {
        return;
    }

	public override bool EstaEnSombra()
	{
        // Without a sector the bicho is never in shadow.
        if(m_pBicho.GetSector() != null)
        {
		    // Example: with ground height 100 and bicho z 250, 100 + 200 = 300 > 250, so it is in
		    // shadow. At z 320 it would not be.
		    if(m_pBicho.GetSector().EsSectorSombra() || m_pBicho.GetSector().EstaFueraDelMapa())
			    return(m_pBicho.GetSector().GetAltura(m_pBicho.GetPos()) + 200 > m_pBicho.GetPos().z);
        }
		return(false);
	}
    public override void PostInit()
    {
        if(IsOk())
        {
            // Seeds the working state from the bicho's sector and angle with zero angular speed,
            // then snapshots it into m_AntiguoEstEstDin.
            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_pBicho.GetAngulo());
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            m_VelAngActual.SetGrados(0.0f);
            m_AntiguoEstEstDin.CopyFrom(m_EstadoEstaticoDinamico);
            return;
        }
    }
    //============================================================
    public void SetEstado(TEstadoInterno Estado)
    {
        // The raw value is stored first, then the flags and public state are adjusted for the new
        // state.
        m_uEstado = (uint)Estado;
        switch(Estado)
        {
            case TEstadoInterno.STIN_MUERTO:
                DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO);
            break;
            case TEstadoInterno.STIN_GIRANDO:
                ActivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO);
            break;
            case TEstadoInterno.STIN_PUNTOALCANZADO:
                DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO);
                SetEstadoPublico(TEstado.ST_CUMPLIDO);
            break;
            case TEstadoInterno.STIN_SIN_HACER_NADA:
                DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO);
            break;
            case TEstadoInterno.STIN_FALLADO:
                DesactivaFlags((uint)FlagsMotor.FL_MOTOR_ACTIVO);
                SetEstadoPublico(TEstado.ST_FALLADO);
            break;
            case TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
            break;
            default:
            break;
        }
    }
    //============================================================
    private int MiSav(ISavRW _pRW)
    {
        // Only on read, the sector validity criterion is reinstalled, since a function reference
        // is not saved.
        if(_pRW.IsReading())
        {
			//Inicializo los punteros de funciones de carga
			/*---ADEMAS POR DEFECTO UN TIPO GLOBO NO SE QUEDA EN UN PARCHE PROHIBIDO---], 
			  las superficies de los objetos que correspondan ya se encargaran ellas de 
			  cambiarlo si procede	*/
			m_pFCriterioSectorValido = CondicionesValidezSectoresGlobo;
        }
        return(0);
    }
    //============================================================
    public override int Serialise(ISavRW _pRW)
    {
        // On read, defaults are reset first so that any field the stream does not restore is not
        // stale.
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        // The base class goes first. Reads and writes must follow the same order for the stream to
        // line up.
        base.Serialise(_pRW);

        // Fields are only saved or loaded if the base left the motor initialised.
        if(IsOk())
        {
		    m_uEstado = _pRW.savType(m_uEstado);
		    m_uEstadoPausa = _pRW.savType(m_uEstadoPausa);

	    	m_EstadoEstaticoDinamico.Serialise(_pRW);
		    m_AntiguoEstEstDin.Serialise(_pRW);

            m_AngDeseado = _pRW.savType(m_AngDeseado);
		    m_VelAngMax = _pRW.savType(m_VelAngMax);
		    m_VelAngDeseada = _pRW.savType(m_VelAngDeseada);
		    m_VelAngActual = _pRW.savType(m_VelAngActual);
		    m_AcelAngMax = _pRW.savType(m_AcelAngMax);
	
	        // Runs last so the criterion is set after all loaded data.
	        MiSav(_pRW);
        }
		return(0);
    }

    protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
    {
        // Tests against where the other bicho is now.
        return(OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo()));
    }

    // Esta función haría más o menos lo mismo que OtrosBichosImpidenMoverme, pero en vez de usar la posicion y el angulo del otro bicho, recibe como parámetros posicion y angulo
    public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho, TVector3 PosicionOtro, TAngulo AnguloOtro)
    {
        // A collision needs a volume on the other bicho, both sectors set, the same map, and my
        // candidate point inside the other volume.
        CVolColision pVolOtroBicho = pOtroBicho.GetVolColision();
		bool bResult = ((pVolOtroBicho != null) && (pOtroBicho.GetSector() != null) && (m_pBicho.GetSector() != null) && (pOtroBicho.GetSector().GetMapa() ==  m_pBicho.GetSector().GetMapa())
						&& CVolColision.SiIntersecaPuntualConVolumen(EstEstDin.Posicion, pVolOtroBicho, PosicionOtro, AnguloOtro));

		// Rejects hits that do not overlap in height. Example: my z 0 with height 50 reaches 50,
		// so another bicho at z 60 is above me and the hit is dropped.
		if(bResult)
		{
			//Comprobar componente vertical
			float fAlturaZ = EstEstDin.Posicion.z + m_pBicho.GetVolColision().GetAltura();
			float fAlturaZOtro = PosicionOtro.z + pVolOtroBicho.GetAltura();
			/*---CASI NUNCA SE DARA-----------------------------------------*/
			if((EstEstDin.Posicion.z > fAlturaZOtro) || (PosicionOtro.z > fAlturaZ))
				bResult = false;
		}

		return (bResult);
    }

    //============================================================
    //============================================================
    protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
    {
        //Mira si la posicion está en el mapa y es legal
        bool bRet;
        // Reads the member working state's sector, which Run and Transfer fill before calling.
        bRet = m_EstadoEstaticoDinamico.pSector != null && 
               CondicionesValidezSectoresGlobo(m_EstadoEstaticoDinamico.pSector);
        return(bRet);
    }

    //============================================================
    public override bool OtrosBichosImpidenMoverme(TEstadoEstaticoDinamico EstEstDin)
    {
        //Intenta evitar la colision con todos los bichos del mapa
        CLinkedListPtrPlus<CBicho> pLLBichosChocables = Globals.g_pMundo.GetListaBichosChocables();
        // Without my own collision volume no scan is made and nothing blocks me.
        bool bRet = false;
        if(m_pBicho.GetVolColision() != null)
        {
            // The iterator is set on the world list of collidable bichos each time.
            m_CBicho_Plus_Iter.Set(pLLBichosChocables, true);
            // Stops at the first bicho that blocks.
            while((!m_CBicho_Plus_Iter.IsAtEnd) && (!bRet))
            {
                CBicho pOtroBicho = (CBicho)m_CBicho_Plus_Iter;
                // Skips myself and bichos whose motor is missing or not initialised.
                if((m_pBicho != pOtroBicho) &&
                    (pOtroBicho.GetMotor() != null) &&
                    (pOtroBicho.GetMotor().GetTipoMotor() != CMotor.TIPO_MOTOR_NO_INICIALIZADO)
                    )
                {
                    bRet = BichoImpideMoverme(EstEstDin, pOtroBicho);
                }
                m_CBicho_Plus_Iter++;
            }
            // Releases the iterator after every scan, whether or not a blocker was found.
            m_CBicho_Plus_Iter.End();
        }
        return(bRet);
    }

    //============================================================
    protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico() { return m_EstadoEstaticoDinamico; }
    private void ConfirmaEstaticoDinamico()
    {
        // Only a turn in progress has anything to commit.
        switch((TEstadoInterno)m_uEstado)
        {
            case TEstadoInterno.STIN_GIRANDO:
                // The state switches to PUNTOALCANZADO when close enough, but the step angle is
                // still applied just after.
                TAngulo Ang = m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado);
                if(Ang.GetGrados() < UMBRAL_CERCANIA_ANGULO)
                    SetEstado(TEstadoInterno.STIN_PUNTOALCANZADO);
                ConfirmaEstaticoDinamicoAngular(m_EstadoEstaticoDinamico);
            break;
            default:
            break;
        }
    }
    /// <summary>
    /// Keeps the step speed as the current speed for the next ramp and puts the bicho at the step
    /// angle.
    /// </summary>
    protected override void ConfirmaEstaticoDinamicoAngular(TEstadoEstaticoDinamico EstEstDin)
    {
        m_VelAngActual.CopyFrom(m_EstadoEstaticoDinamico.VelAng);
        m_pBicho.SetAngulo(m_EstadoEstaticoDinamico.Ang);
    }
    //============================================================
    private void AnulaEstaticoDinamico()
    {
        //Algo no va bien con el post movimiento, si estaba girando
        //el giro se da por fallado
	
        switch((TEstadoInterno)m_uEstado)
        {
            // A rejected step fails the whole turn, which reports ST_FALLADO through SetEstado.
            case TEstadoInterno.STIN_GIRANDO:
                SetEstado(TEstadoInterno.STIN_FALLADO);
                break;
            default:
                break;
        }
    }
    //============================================================
    private void CalculaGiro()
    {
        TAngulo Dist;

        // Ramps the speed first. Example: from 0 toward 45 with acceleration 5 it goes 5, 10 and
        // on up to 35, where the gap of 10 is no longer above 10, so it snaps to 45.
        Dist = m_VelAngActual.GetDistancia(m_VelAngDeseada);
        
        if(Dist.GetGrados() > 10)
        {
            if(m_VelAngActual.SentidoPositivoMasCercano(m_VelAngDeseada))
                m_EstadoEstaticoDinamico.VelAng.SetSuma(m_VelAngActual, m_AcelAngMax);
            else
                m_EstadoEstaticoDinamico.VelAng.SetResta(m_VelAngActual, m_AcelAngMax);
        }
        else
        {
            m_EstadoEstaticoDinamico.VelAng.CopyFrom(m_VelAngDeseada);
        }

        // Then the angle. If the remaining gap is larger than this step's speed, the angle moves
        // by the speed in the nearer direction.
        Dist = m_pBicho.GetAngulo();
        Dist = Dist.GetDistancia(m_AngDeseado);
        if(Dist.EsMayorQue(m_EstadoEstaticoDinamico.VelAng))
        {
            Dist = m_pBicho.GetAngulo();
            if(Dist.SentidoPositivoMasCercano(m_AngDeseado))
                m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);
            else
                m_EstadoEstaticoDinamico.Ang.SetResta(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);
        }
        else
        {
            // Otherwise the angle lands exactly on the target and the speed drops to zero, which
            // ends the turn without overshooting it.
            m_EstadoEstaticoDinamico.VelAng.SetGrados(0.0f);
            m_EstadoEstaticoDinamico.Ang.Set(m_AngDeseado);
        }
    }
    //============================================================
    protected virtual void CalculaNuevoEstadoEstaticoDinamico()
    {
        // Hook for derived motors; here only GIRANDO computes anything.
        switch((TEstadoInterno)m_uEstado)
        {
            case TEstadoInterno.STIN_GIRANDO:
                CalculaGiro();
            break;

            default:
            break;
        }
    }
    //============================================================
    private void BorraVars()
    {
        m_uEstadoPausa = 0;

        // The default desired speed goes through SetVelGiro.
        SetVelGiro(TAngulo.MakeAnguloGrados(VELOCIDAD_ANGULAR_MAX_DEFECTO));
        m_AngDeseado = TAngulo.c_ZeroAng;
    }
    //============================================================
    private void LiberaVars()
    {
    }

    /// <summary>
    /// Valid sectors for a globo must be walkable, not closed to vehicles and not about to become
    /// closed.
    /// </summary>
    private static bool CondicionesValidezSectoresGlobo(TSector pSector)
    {
        return(pSector != null && 
               pSector.EsTransitable() && 
               !pSector.EsIntransitableVehiculos() &&
               !pSector.EsProximamenteIntransitable()
               );
    }

	/*---DATOS--------------------------------------------------------*/
    private TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();
    /// <summary>
    /// Copy of the working state taken in PostInit and serialised with it.
    /// </summary>
    private TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico(); //solo util para comparar en consola y ver que esta ocurriendo

}
