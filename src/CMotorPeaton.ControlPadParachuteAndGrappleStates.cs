using UnityEngine;
using System.Security;

public partial class CMotorPeaton : CMotor  {

    private void SubRunSTIN_PASANDO_VALLA_HASTA_FACHADA_ENCARA() {
        // Preparamos lo necesario para hacer un giro
        CalculaGiro();

        // The turn ends when the angle is within 1 degree of the target. The angle is confirmed
        // every tick, even while the turn is still going.
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false)) {
            // Miramos a ver si ha acabado el giro
            if ((m_EstadoEstaticoDinamico.Ang.GetDistancia(m_AngDeseado)).EsMenorQue(TAngulo.MakeAnguloGrados(1.0f))) {
				ComienzaPegatePorValla();
				// Terminamos la operación
                m_pFachada = m_pFachadaDestino;
                // The character is added to the facade and the facade is stored on the character,
                // so both sides agree.
                m_pFachada.AddBicho(m_pBicho);
                m_pBicho.SetFachadaEnLaQueEsta(m_pFachada);

                // Tomamos el vector en el que nos movemos para el avance. Este vector es el mismo para toda la estancia en
                //  este algoritmo
                m_pFachada.CalcVectorBase(ref m_v3VecAvanceHorizontal);
                // The advance vector is taken once and normalized. It stays the same for the whole
                // stay on this facade.
                GlobalMembers.NormalizeVector(ref m_v3VecAvanceHorizontal);

                DesactivaModoGiro();
                SetEstadoSTIN_PASANDO_VALLA_HASTA_FACHADA();
            }

            ConfirmaEstaticoDinamicoAngular();
        } else {
            SetEstadoSTIN_FALLADO();
        }
    }

    private void SetEstadoSTIN_PASANDO_VALLA_HASTA_FACHADA_ENCARA() {
        // The angle-only turn animation is started together with the state.
        ActualizaEstado(168u);

        // Anims adicionales de giro
        SetAnimModoGiro(m_AngDeseado);
    }

    private void SubRunSTIN_ESCALANDO_FACHADA_HACIA_ARRIBA() {
        CalculaDesplazamientoEnFachadaVertical();

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false)) {
            float fDist = GlobalMembers.Dist2Vector(
                m_EstadoEstaticoDinamico.Posicion, m_Destino);

            // DestinoRebasado is checked against the previous position, so a large step cannot
            // jump past the destination without being noticed.
            bool bPasarseDeLaRaya = DefsMotores.DestinoRebasado(
                m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.m_DescPos.Posicion);

            if (bPasarseDeLaRaya) {
                // A reported overshoot only counts if height also crossed the target during this
                // tick. The z offsets from the destination must change sign between the previous
                // and the new position. Example: destination z 100, previous z 95, new z 102 gives
                // 5 * -2 = -10 < 0, which is a real overshoot.
                bPasarseDeLaRaya = ((m_Destino.z - m_pBicho.m_DescPos.Posicion.z) * 
                    (m_Destino.z - m_EstadoEstaticoDinamico.Posicion.z)) < 0;
            }

            // The order counts as reached when the character is within 4 units of Dist2Vector or
            // has passed the destination. Otherwise it keeps climbing on the next tick.
            if ((fDist < 4f) || bPasarseDeLaRaya) {
				if (m_bOrdenSobrepasarFachadaPorArriba) {
					EjecutaOrdenSobrepasarFachadaPorArriba();
				} else {
					// En caso de cumplir la orden
					CumpleOrdenDesplazamientoFachada();
				}
            }

            ConfirmaEstaticoDinamicoLineal();
            ConfirmaEstaticoDinamicoAngular();
        } else {
            // Si en medio del salto resultara que chocamos con algo, no queremos quedarnos colgando, así que en la
            // gestión de la estancia de este estado nos encargamos de esto
            SetEstadoSTIN_FALLADO();
        }
    }

    private void SetEstadoSTIN_ESCALANDO_FACHADA_HACIA_ARRIBA() {
        ActualizaEstado(169u);
    }

    private void SubRunSTIN_ESCALANDO_FACHADA_HACIA_ABAJO() {
        CalculaDesplazamientoEnFachadaVertical();

        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false)) {
            float fDist = GlobalMembers.Dist2Vector(
                m_EstadoEstaticoDinamico.Posicion, m_Destino);

            bool bPasarseDeLaRaya = DefsMotores.DestinoRebasado(
                m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.m_DescPos.Posicion);
            if (bPasarseDeLaRaya) {
                // This is the same z sign-change filter as the upward climb: the overshoot holds
                // only if the destination height lies between the previous and new z.
                bPasarseDeLaRaya = ((m_Destino.z - m_pBicho.m_DescPos.Posicion.z) * 
                    (m_Destino.z - m_EstadoEstaticoDinamico.Posicion.z)) < 0;
            }
            
            // The same arrival rule as the upward climb applies: within 4, or past the
            // destination.
            if ((fDist < 4f) || bPasarseDeLaRaya) {
                // Si acaba en agua profunda o en sector no caminable, seguimos bajando la fachada
                bool bQuedaColgado = true; 
                CMapa pMapa;
                // The floor is looked up in the facade's own scenario map. If that map is not
                // found, nothing is done on arrival and the character stays on the facade.
                pMapa = Globals.g_pMundo.GetMapaSectoresById((int)m_pFachada.GetEscenario());
                if (pMapa != null) {
                    TSector sPiso= pMapa.FindSector(m_pBicho.m_DescPos.Posicion);
                    if (sPiso != null) {
                        // If no sector lies under the character, bQuedaColgado stays true and the
                        // character keeps hanging rather than dropping onto nothing.
                        bQuedaColgado = !sPiso.EsTransitable() || sPiso.EsTerrenoAguaProfunda();
                    }

                    if (!bQuedaColgado) {
                        // The facade and the character each hold a link to the other. Both are
                        // cleared here so neither points at a stay that has ended.
                        m_pFachada.DelBicho(m_pBicho);
                        m_pFachada = null;
                        m_pBicho.SetFachadaEnLaQueEsta(null);

                        m_VecVelocidad = TVector2.Zero;
                        m_EstadoEstaticoDinamico.VecVel = TVector2.Zero;
                        // A small downward vertical speed starts the fall from the facade;
                        // horizontal speed is zeroed so the drop is straight.
                        m_fVelZ = -1f;

                        SetSumergirse(true);

                        SetEstadoSTIN_CAYENDO_DE_FACHADA();
                        SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);

					    FinalizaEstanciaEnFachada();
                    } else {
                        // En caso de cumplir la orden
                        CumpleOrdenDesplazamientoFachada();
                    }
                }
            }

            ConfirmaEstaticoDinamicoLineal();
            ConfirmaEstaticoDinamicoAngular();
        } else {
            // Si en medio del salto resultara que chocamos con algo, no queremos quedarnos colgando, así que en la
            // gestión de la estancia de este estado nos encargamos de esto
            SetEstadoSTIN_FALLADO();
        }
    }

    private void SetEstadoSTIN_ESCALANDO_FACHADA_HACIA_ABAJO() {
        ActualizaEstado(170u);
    }

    private void SubRunSTIN_FACHADA_PUNTO_ALCANZADO() {
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_FACHADA);

        // Reaching the point only sets idle-on-facade animations and hands over to the idle state
        // in the same tick.
        SetEstadoSTIN_QUIETO_FACHADA();
    }

    private void SetEstadoSTIN_FACHADA_PUNTO_ALCANZADO()
    {
        ActualizaEstado(171u);
    }

    private void SubRunSTIN_CONTROLPAD_AVANZANDO() 
    { 
        if (m_bMoviendoConControlPad)
        {
            TSector pSectorIni;
            pSectorIni = m_pBicho.GetSector();

            // Preparamos el giro en caso de que el vector se salga demasiado
            CalculaGiroControlPad();

            ConfirmaEstaticoDinamicoAngular();

            CalculaDesplazamientoControlPad();

            if (pSectorIni != m_EstadoEstaticoDinamico.pSector)
            {
                // A transfer fires only on entering a transfer sector from a non-transfer sector,
                // and only once. m_bPrimerTickEnTransfer blocks a second transfer while the
                // destination sector is still being resolved.
                if (SectorMeAutoTransfiere(m_EstadoEstaticoDinamico.pSector) && !SectorMeAutoTransfiere(pSectorIni) && !m_bPrimerTickEnTransfer)
                {
                    m_bPrimerTickEnTransfer = true;

                    ConfirmaEstaticoDinamicoLineal();

                    // Transferimos al bicho
                    CAutoTransfers.TATInfo pInfoTransfer = Globals.g_pMundo.GetAutoTransferInfo(m_EstadoEstaticoDinamico.pSector);
                    if ((pInfoTransfer != null) && (pInfoTransfer.GetSectorDestino() != null))
                    {
                        // Save old position and angle for camera
                        TDescriptorPosicion posIni = new TDescriptorPosicion();
                        // Position, sector and angle are saved before the jump so the camera can
                        // blend from the old view to the new one.
                        posIni.Posicion = m_pBicho.m_DescPos.Posicion;
                        posIni.pSector = m_pBicho.GetSector();
                        TAngulo angIni = m_pBicho.GetAngulo();

                        // INFO Importante: para mover al bicho no utilizamos los setters, para poder colocarlo en el
                        // sector rápidamente
                        m_EstadoEstaticoDinamico.pSector = pInfoTransfer.GetSectorDestino();
                        m_EstadoEstaticoDinamico.Posicion = pInfoTransfer.GetPosicionDestino();
                        m_EstadoEstaticoDinamico.Ang.CopyFrom(pInfoTransfer.GetAnguloDestino());

                        m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);

                        Misc.GestionaCamaraAlAutotransferir(m_pBicho, posIni, angIni);
                    }
                }
                else
                {
                    // The transfer flag is reset on any sector change that does not trigger a
                    // transfer, which allows the next transfer.
                    m_bPrimerTickEnTransfer = false;
                    // Entering water without already swimming, in view 0, cancels the step. The
                    // character keeps its old position and brakes this same tick.
                    if (m_EstadoEstaticoDinamico.pSector.m_waterBodgeFlag && (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_NADANDO) && (MapManager.Instance().GetActiveViewIndex() == 0))	// Por alguna razón, ahora mismo no puedo leer el bichoviewer de aquí
                    {
                        // No hay desplazamiento
                        m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
                        m_EstadoEstaticoDinamico.fVel = 0.0f;
                        m_EstadoEstaticoDinamico.VecVel = TVector2.Zero;

                        m_VecVelocidad = TVector2.Zero;
                        m_fVelZ = 0.0f;

                        // Dejamos al bicho preparado para frenar en este tick ==> RunSTIN_CONTROLPAD_FRENANDO
                        SubRunSTIN_CONTROLPAD_FRENANDO();
                        // This return skips clearing m_bMoviendoConControlPad and the linear
                        // confirm. Braking has already set the state.
                        return;
                    }
                }
            }

            // The pad flag is consumed every tick. Without new input the next tick switches to
            // braking.
            m_bMoviendoConControlPad = false;

            ConfirmaEstaticoDinamicoLineal();
        }
        else
        {
            SetEstadoSTIN_CONTROLPAD_FRENANDO();
        }

        // Llamamos a las funciones específicas de este estado

        GestionaAnimAdicionalControlPad(); 
    }

    private void SetEstadoSTIN_CONTROLPAD_AVANZANDO() 
    { 
        ActualizaEstado(172u);
		SetAnimModoHorizontal();
    }

    private void SubRunSTIN_CONTROLPAD_AVANZANDO_FACHADA() 
    { 
        bool bSeguimosMoviendoOquetakInicial;
        bool bPasarseDeLaRaya = true;

        if (m_bMoviendoConControlPad)
        {
            CalculaDesplazamientoEnFachadaPad();

            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false))
            {
                // Miramos a ver si ha llegado a la órden horizontal
                float fDist = GlobalMembers.Dist2Vector
                (m_EstadoEstaticoDinamico.Posicion, m_Destino);
                
                bSeguimosMoviendoOquetakInicial = false;
                // bPasarseDeLaRaya starts as true. When the destination is near, the overshoot
                // test is skipped and the flag stays true, so the later `!bPasarseDeLaRaya`
                // branches give false and movement is not confirmed.
                bool bDestinoCercano = (fDist < 4f);
                if (!bDestinoCercano)
                {
                    bPasarseDeLaRaya = DefsMotores.DestinoRebasado(
                        m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.m_DescPos.Posicion);

                    if (bPasarseDeLaRaya)
                    {
                        // An overshoot only holds if z crossed the destination height between the
                        // previous and new position.
                        bPasarseDeLaRaya = ((m_Destino.z - m_pBicho.m_DescPos.Posicion.z) * 
                            (m_Destino.z - m_EstadoEstaticoDinamico.Posicion.z)) < 0;
                    }
                }

                if (bDestinoCercano || bPasarseDeLaRaya)
                {
                    // Si estoy subiendo o bajando no nos importa si llegamos. Lo que sí al llegar hay que hacer, es
                    // pasar el siguiente paso correcto
                    if (m_bMoviendoConControlPadFachada_Vertical)
                    {
                        // Si estoy subiendo, al llegar me iré hacia arriba de la fachada
                        if (m_bMoviendoConControlPadFachada_Avance)
                        {
                            if (m_bOrdenSobrepasarFachadaPorArriba)
                            {
                                EjecutaOrdenSobrepasarFachadaPorArriba();
                            }
                            else
                                bSeguimosMoviendoOquetakInicial = !bPasarseDeLaRaya;
                        }
                        else
                        {
                            // Si estoy bajando, al llegar me dejare caer
                            if (m_bOrdenBajadDeFachada)
                            {
                                // Si acaba en agua profunda o en sector no caminable, seguimos bajando la fachada
                                TSector sPiso;
                                sPiso = m_pBicho.GetSector();
                                // The character only lets go onto walkable ground that is not deep
                                // water. Otherwise it does nothing this tick and stays on the
                                // facade.
                                if ((sPiso != null) && sPiso.EsTransitable() && !sPiso.EsTerrenoAguaProfunda())
                                {
                                    m_pFachada.DelBicho(m_pBicho);
                                    m_pFachada = null;
                                    m_pBicho.SetFachadaEnLaQueEsta(null);

                                    m_VecVelocidad = TVector2.Zero;
                                    m_EstadoEstaticoDinamico.VecVel = TVector2.Zero;
                                    m_fVelZ = -1f;

                                    SetSumergirse(true);

                                    SetEstadoSTIN_CAYENDO_DE_FACHADA();
                                    SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);

                                    FinalizaEstanciaEnFachada();	// Ponemos algunas condiciones especiales segun el tipo de term. finalizacion
                                }
                            }
                            else
                                bSeguimosMoviendoOquetakInicial = !bPasarseDeLaRaya;
                        }
                    }
                    else
                    {
                        // Si vengo de con giro horizontal, el siguiente avance que necesito es el vertical si es que se me ha
                        // ordenado que ancle en otra fachada
                        if (m_bOrdenCambioDeFachada)
                        {
                            // A facade change is only made when a walkable target facade exists.
                            // Otherwise the step is not confirmed and the character stays where it
                            // was.
                            if ((m_pFachadaDestino != null) && m_pFachadaDestino.EsTransitable())
                            {
                                GestionaCambioDeFachada();
                            }
                            else
                                bSeguimosMoviendoOquetakInicial = false;
                        }
                        else
                            bSeguimosMoviendoOquetakInicial = !bPasarseDeLaRaya;
                    }
                }
                else
                    bSeguimosMoviendoOquetakInicial = true;

                // Position and angle are confirmed only when the move continues. In the branches
                // that change state, the computed step is discarded.
                if (bSeguimosMoviendoOquetakInicial)
                {
                    ConfirmaEstaticoDinamicoLineal();
                    ConfirmaEstaticoDinamicoAngular();
                }
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }

            // The pad flag is cleared every tick, so movement only goes on while input sets it
            // again. Without input, the next tick goes to the idle-on-facade branch.
            m_bMoviendoConControlPad = false;
        }
        else
        {
			m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
			m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_FACHADA);
            SetEstadoSTIN_QUIETO_FACHADA();
        }
    }

    private void SetEstadoSTIN_CONTROLPAD_AVANZANDO_FACHADA() 
    { 
        ActualizaEstado(173u);
    }

    private void SubRunSTIN_CONTROLPAD_AVANZANDO_CABLE() 
    { 

        if (m_bMoviendoConControlPad)
        {
			TVector3 vecAng;
			vecAng = new TVector3();
			GlobalMembers.SubVector(ref vecAng, m_pCable.GetPosFin(), m_pCable.GetPosIni());
			TAngulo Ang;
			Ang = new TAngulo();
			Ang.SetAtan2(vecAng.y, vecAng.x);

			bool bReverse;
			// If the cable direction differs from the desired facing by more than 90 degrees, the
			// character is moving towards the cable start, so it travels in reverse.
			bReverse = Ang.GetDistancia(m_AngDeseado).EsMayorQue(TAngulo.c_90_Ang);
			m_AngDeseado.CopyFrom(Ang);
			// A change of travel direction first needs a 180-degree turn on the cable at 10
			// degrees per tick. No movement happens during that tick.
			if (bReverse != m_bPasaCableReverse)
			{
				m_bPasaCableReverse = bReverse;
				if (m_bPasaCableReverse)
				{
					m_AngDeseado.SetSuma(m_AngDeseado, TAngulo.c_180_Ang);
				}
				SetVelGiro(TAngulo.MakeAnguloGrados(10f));

                SetEstadoSTIN_CONTROLPAD_GIRANDO_EN_CABLE();
			}
			else
			{

				CalculaDesplazamientoPasandoCable();

				// Ahora miramos si hemos rebasado el final del cable
				TVector3 v3PuntoCable = m_bPasaCableReverse ? m_pCable.GetPosIni() : m_pCable.GetPosFin();
				float fDistNuevo = GlobalMembers.Dist2VectorXY(v3PuntoCable, m_EstadoEstaticoDinamico.Posicion);

				// The character stops at 4 units or less from the end. It also stops when the
				// distance grew compared with the previous position, which means it went past the
				// end within one step.
				if ((fDistNuevo <= 4f) || (fDistNuevo > GlobalMembers.Dist2VectorXY(v3PuntoCable, m_pBicho.m_DescPos.Posicion)))
				{
					// Antes de parar la inercia, miramos a ver si salta a otro cable
					if (!CambiaDeCableSiProcede())
					{
						// Hemos llegado, nos detenemos
						GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);

                        SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
					}
				}

				ConfirmaEstaticoDinamicoLineal();
			}

			m_bMoviendoConControlPad = false;
		}
		else
		{
            SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
		}
      
		// Llamamos a las funciones específicas de este estado
		GestionaAnimAdicionalControlPad(); 
    }

    private void SetEstadoSTIN_CONTROLPAD_AVANZANDO_CABLE() 
    { 
        ActualizaEstado(174u);
        m_UsaAnim.SetModoAvance(TModoAvance.MA_PASANDO_CABLE);
    }

    private void SubRunSTIN_CONTROLPAD_GIRANDO_EN_CABLE() { 
        // Miramos a ver si ha acabado el giro
        bool bFinAlcanzado = true;

        if (!m_pBicho.GetAngulo().EsIgual(m_AngDeseado))
        {
            // The angular velocity is the negated desired rate, so the turn always runs in that
            // fixed direction.
            m_EstadoEstaticoDinamico.VelAng.SetResta(TAngulo.c_ZeroAng, m_VelAngDeseada);
            m_EstadoEstaticoDinamico.Ang.SetSuma(m_pBicho.GetAngulo(), m_EstadoEstaticoDinamico.VelAng);

            // The turn ends when the new angle is within 90 degrees of the target and the side of
            // the target it lies on flipped during this tick. Either the step crossed the target,
            // or the angle matches exactly.
            bFinAlcanzado = m_AngDeseado.GetDistancia(m_EstadoEstaticoDinamico.Ang).EsMenorQue(TAngulo.c_90_Ang) &&
                ((m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) && !m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang)) ||
                (!m_AngDeseado.SentidoPositivoMasCercano(m_pBicho.GetAngulo()) && m_AngDeseado.SentidoPositivoMasCercano(m_EstadoEstaticoDinamico.Ang)));
        }

        if (bFinAlcanzado)
        {
            m_EstadoEstaticoDinamico.Ang.CopyFrom(m_AngDeseado);
            m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
            DesactivaModoGiro();

            m_pBicho.SetAngulo(m_AngDeseado);

            // When the order was already marked to fail, the turn still completes first and only
            // then reports failure.
            if (!m_bOrdenActualFallara)
            {	
		    	m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_COLGADO_CABLE_ULTIMO_FRAME);
                SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
            }
            else
            {
                SetEstadoSTIN_FALLADO();
            }
        }

        ConfirmaEstaticoDinamicoAngular();
        GestionaAnimAdicionalControlPad(); 
    }

    private void SetEstadoSTIN_CONTROLPAD_GIRANDO_EN_CABLE() 
    {
        ActualizaEstado(175u);

        m_UsaAnim.SetModoGiro(TModoGiro.MG_BARRA_180, TAngulo.c_180_Ang);

        // Creo que no hace falta, pero lo pongo por si las moscas
        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);

        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_NINGUNO);
    }

    private void SubRunSTIN_CONTROLPAD_FRENANDO() 
    { 
        // A dead character is not moved or given braking animations.
        if (m_pBicho.GetVidaActual() <= 0)
        {
            // Ya estamos muertos
            return;
        }

        // m_uTimerAnim counts down the braking; only at zero is the velocity zeroed and the idle
        // state set.
        if (m_uTimerAnim > 0) 
        { 
            CalculaFrenadaControlPad();

            // If the braking step would leave the map, the character stops where it is instead of
            // sliding on.
            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
            {
                // Confirmamos el vector encontrado
                ConfirmaEstaticoDinamicoLineal();
            }
            else
            {
				// La velocidad en este caso es nula
				GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);

				// Ponemos el estado de sin hacer nada
				SetEstadoSTIN_SIN_HACER_NADA();

                // Comprobamos que no esté frenando y haya alguna secuencia libre todavía en curso
                QuitaSecuenciaLibre();

                GestionaAnimAdicionalControlPad(); 
            }
	    }
        else
        { 
            ConfirmaEstaticoDinamicoLineal(); 
			GlobalMembers.SetVector(ref m_VecVelocidad, 0f, 0f);
			GlobalMembers.SetVector(ref m_EstadoEstaticoDinamico.VecVel, 0f, 0f);

			// Preguntamos por la animación real actual, a ver si estamos nadando. 
			if ((m_UsaAnim.GetModoAvanceConfirmado()==TModoAvance.MA_NADANDO ||
				m_UsaAnim.GetModoAvanceConfirmado()==TModoAvance.MA_NADANDO_RAPIDO) &&
				m_bTieneNuevasSecuenciasNadar)
			{
				PonSecuenciaLibre(561u, 0);
			}
			else if (RegistroEstados[m_uEstado].SecuenciaLibre())
			{
				QuitaSecuenciaLibre();
			}
			// Else: Le dejamos a la animación que acabe su curso

			SetEstadoSTIN_SIN_HACER_NADA();
		}
    }

    private void SetEstadoSTIN_CONTROLPAD_FRENANDO() 
    { 
        ActualizaEstado(176u);
		m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
		
		// Only a run in walking mode gets the skid. The velocity direction is kept and its
		// magnitude set to 5.27, with a stop sequence and a 25-tick braking timer.
		if (m_bCorriendo && 
			(m_ModoHorizontalMotor == CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO))	// Si viene de andar mucho, también queremos parar
		{
			m_PasoPrecalculado = m_EstadoEstaticoDinamico.VecVel;
			GlobalMembers.NormalizeVector(ref m_PasoPrecalculado);
			GlobalMembers.ScaleVector(ref m_EstadoEstaticoDinamico.VecVel, m_PasoPrecalculado, 5.27f);
			PonSecuenciaLibre(32u, 0);

            m_uTimerFrenando = 25u;
		}
		
        SetAnimModoHorizontal();
    }

    private void SubRunSTIN_CONTROLPAD_BUCEANDO() 
    { 
        if (EstaHundiendose())
        {
            // Lo ponemos como algoritmo fallido para que se lo curre a saco, y llevamos al bicho a su estado de HUNDIENDO
            SetEstadoSTIN_FALLADO();
            SetEstadoSTIN_HUNDIENDO();

            // Clearing the previous-input flag stops the stop sequence 318 from firing on the next
            // ticks.
            m_bAnteriorRunAceleradoTeclas = false; // Si estoy hundiéndome no have falta ni la secuencia de parar a la pata coja
        }
        else
        {
            SetVelGiro(TAngulo.MakeAnguloGrados(5f));

            // Cálculo de giro
            CalculaGiro();

            CalculaDesplazamiento3DPad();

            TSector pSectorIni;
            pSectorIni = m_pBicho.GetSector();

            bool bSeguimosMovimiento = true;
            CVolColision pVol = m_pBicho.GetVolColision();
            if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico))
            {
                if (pSectorIni != m_EstadoEstaticoDinamico.pSector)
                {
                    // The same one-time auto-transfer rule as walking applies. After the transfer,
                    // the computed step is not confirmed.
                    if (SectorMeAutoTransfiere(m_EstadoEstaticoDinamico.pSector) && !SectorMeAutoTransfiere(pSectorIni) && !m_bPrimerTickEnTransfer)
                    {
                        TransferirBicho();

                        bSeguimosMovimiento = false;
                    }
                }
                else
                {
                    m_bPrimerTickEnTransfer = false;
                }

                if (bSeguimosMovimiento)
                {
                    TAngulo anguloPitch = CalculaInclinacionPorVelZ(m_fVelZ);
                    float fAngRad = anguloPitch.GetRadianes();
                    // Pitch is an exponential blend: each tick moves a fraction (1 -
                    // FACTOR_INERCIA_PITCH) of the way towards the pitch from the vertical speed,
                    // which smooths sudden swings.
                    m_fPitchInclinacionHumano = fAngRad * (1f - FACTOR_INERCIA_PITCH) + m_fPitchInclinacionHumano * FACTOR_INERCIA_PITCH;

                    m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);

                    ConfirmaEstaticoDinamicoAngular();
                    ConfirmaEstaticoDinamicoLineal();
                    UpdatePosSombra();
                }
            }
            else
            { 
                // Suponemos que por aquí entrarán cambios de sector que nos dirigan a un destino
                // que no vemos conveniente. En este caso nos dejamos de movimientos
                m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion; 
                m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector(); 
                m_EstadoEstaticoDinamico.fVel = 0.0f; 
                m_EstadoEstaticoDinamico.VecVel = TVector2.Zero;

                m_VecVelocidad = TVector2.Zero;
                m_fVelZ = 0.0f;
                
				ConfirmaEstaticoDinamicoAngular();
                SetEstadoSTIN_FALLADO();
            }

            if (!m_bRunAceleradoTeclas) 
            {              
				// Sequence 318 plays only on the tick when input goes from accelerating to not
				// accelerating, because the previous value is stored below.
				if (m_bAnteriorRunAceleradoTeclas)
					PonSecuenciaLibre(318u, 0); 
                SetAnimModo3DFreeParado();
            } 
            else
            {
                QuitaSecuenciaLibre();
                SetAnimModo3DFree();
            }

            m_bAnteriorRunAceleradoTeclas = m_bRunAceleradoTeclas;
        }

        Run_TorsionAnimal();
    }

    private void SetEstadoSTIN_CONTROLPAD_BUCEANDO() 
    { 
        ActualizaEstado(177u);

        SetAnimModo3DFree();
        GestionaCambioDeModoDeAvance_AnimalTorsionable();        
                        
    }

    private void SubRunSTIN_CAYENDO_EN_PARACAIDAS() 
    {
        CalculaDesplazamientoCayendoEnParacaidas();

        // The field is cleared before the check so it only holds a blocking character found on
        // this tick.
        m_pBichoImpideMoverme = null;
        if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false))
        {
            // Miramos a ver si ha llegado a su altura
            float fAltMin;
            fAltMin = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

			if (!m_EstadoEstaticoDinamico.pSector.EsTerrenoAguaProfunda() && !m_EstadoEstaticoDinamico.pSector.EsTerrenoSubmarino())
			{
				// Si hemos pasado el límite, ponemos al tio en el suelo, y en función de si nos hemos hecho el mongolo o no,
				// ponemos una secuencia libre determinada
				if (fAltMin > m_EstadoEstaticoDinamico.Posicion.z)
				{
					uint TipoBando;
					TipoBando = m_pBicho.GetTipoBando();

					m_EstadoEstaticoDinamico.Posicion.z = fAltMin;

                    if (m_pBicho.EstaMuertoOMuriendo())
                    {
                        AcabaDeIncorporarteDeCaida();
                    }
					else if (!m_bLanzadaSALTO_BARANDA_T4)
					{
						
						PonSecuenciaLibre(582u, -1);			// Es el final del camino
                        SetEstadoSTIN_INCORPORANDOSE_CAIDA();
					}
					else
					{
						// Ponemos el máximo que puedo, para que no se ponga fúrico a basculiar a poner la otra secuencia
						m_uTimerAnim = (uint)m_pBicho.Anim_GetLongitudSecuencia(582u);

                        SetEstadoSTIN_INCORPORANDOSE_CAIDA();
					}
				}
				else if (fAltMin >= (m_EstadoEstaticoDinamico.Posicion.z + m_fVelZ) && !m_pBicho.EstaMuertoOMuriendo())
				{
					PonSecuenciaLibre(582u, -1);
					m_bLanzadaSALTO_BARANDA_T4 = true;		// Para no volver a ponerla diez veces
				}
			
			
				ConfirmaEstaticoDinamicoLineal();
			}
			else
			{
				// Hay superficie de agua profunda, así que nos colocamos encima del agua según toque
				if (fAltMin > m_EstadoEstaticoDinamico.Posicion.z)
				{
					m_EstadoEstaticoDinamico.Posicion.z = fAltMin;	

					ConfirmaEstaticoDinamicoLineal();
					CaeSobreAgua(true);
				}
				else
					ConfirmaEstaticoDinamicoLineal();
			}
		
			
		}
		else
		{
			// Si tienes un bicho debajo, buscamos dónde soltarnos junto a él
			if (m_pBichoImpideMoverme != null)
			{
				TVector3 vecDestino;
				vecDestino = new TVector3();
				TSector pSectorDestino = null;

				// Calculamos dirección del viento de caída
				TAngulo Ang;
				Ang = new TAngulo();
				Ang.SetAtan2(m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y, 
							m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x);

				TAngulo angAlejamiento;
				angAlejamiento = new TAngulo();
				// Calculamos el vector
				angAlejamiento.SetFromVector(m_pBicho.m_DescPos.Posicion.x - m_pBichoImpideMoverme.m_DescPos.Posicion.x, 
							m_pBicho.m_DescPos.Posicion.y - m_pBichoImpideMoverme.m_DescPos.Posicion.y);

				if (SoltadorObjetos.CalcPosicionSoltarObjeto(m_pBichoImpideMoverme, m_pBicho, ref vecDestino, ref pSectorDestino,
					TiposSuelta.SUELTA_EN_CAMINABLE, null, false, angAlejamiento))
				{
					// The first confirm places the character in the new sector. The height is read
					// there, and a second confirm sets it on the ground.
					ConfirmaEstadoEstaticoLineal(vecDestino, pSectorDestino);
					vecDestino.z = pSectorDestino.GetAltura(vecDestino);
					
					ConfirmaEstadoEstaticoLineal(vecDestino, pSectorDestino);

                    PonSecuenciaLibre(582u, -1);			// Es el final del camino

                    SetEstadoSTIN_INCORPORANDOSE_CAIDA();
				}
				else
				{
					// Si no encontramos sitio, le aplicamos un impacto
					CImpacto pImpacto = new CImpacto();

					pImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);

					TMsgImpacto msgDatos = new TMsgImpacto();
					msgDatos.pBicho = m_pBicho;
					msgDatos.pImpacto = pImpacto;
					msgDatos.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
	
					m_pBicho.RecibeMensaje(5, msgDatos);
				}
			}
			else
			{
				// When no character blocks the way, the fall ends here: the order is done and the
				// physical state is recalculated.
				m_uTipoActividad = 0;

                SetEstadoSTIN_PUNTOALCANZADO();
				
				// Forzamos a que la anim del modo horizontal y la de quieto estén bien:
				SetAnimModoHorizontal();
				DaOrdenPorCumplida();
			
				RecalculaEstadoFisico();
			}
		}
    }

    private void SetEstadoSTIN_CAYENDO_EN_PARACAIDAS() 
    { 
        ActualizaEstado(178u);

        // Sacamos de aquí la información inercial, me refiero en cuanto a posición y velocidad
        //	se refiere
        m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
        m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
				
		// Indicamos al bicho que está cayendo
		m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_EN_PARACAIDAS);

    }

    private void SubRunSTIN_MOVIENDOSE_CON_CABLE_GARFIO() 
    { 
        // Velocidad igual a la de andar
        m_fVelDeseada = 3f;

		TVector3 vecDesplazamiento;
		TVector3 vecPosicion;
		vecDesplazamiento = new TVector3();
		vecPosicion = new TVector3();
		TDescriptorPosicion posCableGarfio;


		vecPosicion = m_pBicho.m_DescPos.Posicion;

		posCableGarfio = m_PosCableGarfio;
		GlobalMembers.SubVector(ref vecDesplazamiento, m_Destino, vecPosicion);
		GlobalMembers.NormalizeVector(ref vecDesplazamiento);
		// Facing points from the destination towards the hook.
		m_EstadoEstaticoDinamico.Ang.SetFromVector(posCableGarfio.Posicion.x - m_Destino.x, posCableGarfio.Posicion.y - m_Destino.y);
		
		
		GlobalMembers.ScaleVector(ref vecDesplazamiento,vecDesplazamiento, m_fVelDeseada);

		m_EstadoEstaticoDinamico.Posicion.x += vecDesplazamiento.x;
		m_EstadoEstaticoDinamico.Posicion.y += vecDesplazamiento.y;
		// The point is raised by 20 before FindSector3D, so the sector found is the one under the
		// raised point. z is then snapped to that sector's ground.
		m_EstadoEstaticoDinamico.Posicion.z += 20f;

		m_EstadoEstaticoDinamico.pSector= m_pBicho.GetSector().GetMapa().FindSector3D(m_EstadoEstaticoDinamico.Posicion); 

		// With no sector at the new point, the grapple order ends on the spot.
		if (m_EstadoEstaticoDinamico.pSector != null)
		{
			m_EstadoEstaticoDinamico.Posicion.z= m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion.x,m_EstadoEstaticoDinamico.Posicion.y);

			TVector3 v3Pto;
			v3Pto = new TVector3();
			TSector Sect = null;
			TPared pPared = null;

			TVector3 vAux = m_pBicho.m_DescPos.Posicion;
			// The visibility check uses points raised by 15 and 15 units from the hook towards the
			// character, so the hook's own geometry does not block the line.
			vAux.z += 15.000001f;
			TVector3 vecB = posCableGarfio.Posicion;
			GlobalMembers.SubVector(ref vecB, vAux, posCableGarfio.Posicion);
			GlobalMembers.NormalizeVector(ref vecB);
			GlobalMembers.AddScaledVector(ref vecB, posCableGarfio.Posicion, vecB, 15f);

			// The move needs a walkable path to the hook, a clear sight line and a legal step. Any
			// failure ends the order without moving.
			if ((m_pBicho.GetSector().GetMapa().TraceLineMoveConEsquivablesCriteria(m_pBicho.m_DescPos.Posicion, posCableGarfio.Posicion,
		         m_pBicho.GetSector(), 10f, 10f, m_pFCriterioSectorValido,
		         ref Sect, ref v3Pto, ref pPared, null, null)) && 
		        (m_pBicho.GetSector().GetMapa().TraceLineVisible(vecB, vAux, posCableGarfio.pSector)) &&
				(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false)))
			{
				if (PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) && (OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false))
				{
					float fDist = GlobalMembers.Dist2VectorXY(m_EstadoEstaticoDinamico.Posicion, m_Destino);

					// Miramos que llega y/o se sobrepasa el destino

					bool bPasarseDeLaRaya = DefsMotores.DestinoRebasado(
						m_EstadoEstaticoDinamico.Posicion, m_Destino, m_pBicho.m_DescPos.Posicion);
					if (fDist < 4f || bPasarseDeLaRaya)
					{
                        if (bPasarseDeLaRaya)
                        {
                            // On overshoot the step is thrown away and the character stays at its
                            // last position.
                            m_EstadoEstaticoDinamico.Posicion = m_pBicho.m_DescPos.Posicion;
                        }
						
						// Quitamos la secuencia libre
						QuitaSecuenciaLibre();
				
						// Se cumple la órden, así que vamos hacia el destino rebasado
						CumpleOrdenDesplazamientoHorizontal();
						
						// El objetivo es que la animación se ponga bien
						m_UsaAnim.Confirma();
						m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
						m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_QUIETO_CABLE_GARFIO);
						m_ModoHorizontalMotor = CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
						m_UsaAnim.Confirma();

                        m_pBicho.Anim_QuitaFijarAnguloVisualDinamico_Ref();
					}
					
					ConfirmaEstaticoDinamicoLineal();
					ConfirmaEstaticoDinamicoAngular();
				}
				else
				{
					SetEstadoSTIN_SIN_HACER_NADA();
					m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_QUIETO_CABLE_GARFIO);
					m_ModoHorizontalMotor = CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
					DaOrdenPorCumplida();
			
					QuitaSecuenciaLibre();
							
					// Se cumple la órden, así que vamos hacia el destino rebasado
					CumpleOrdenDesplazamientoHorizontal();
					// El objetivo es que la animación se ponga bien
					m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_QUIETO_CABLE_GARFIO);
					m_UsaAnim.Confirma();
				}
			}
			else
			{
				SetEstadoSTIN_SIN_HACER_NADA();
				m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_QUIETO_CABLE_GARFIO);
				m_ModoHorizontalMotor = CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
				DaOrdenPorCumplida();
			
				QuitaSecuenciaLibre();
						
				// Se cumple la órden, así que vamos hacia el destino rebasado
				CumpleOrdenDesplazamientoHorizontal();
				// El objetivo es que la animación se ponga bien
				m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_QUIETO_CABLE_GARFIO);
				m_UsaAnim.Confirma();
			}
		}
		else
		{
			SetEstadoSTIN_SIN_HACER_NADA();
			m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_QUIETO_CABLE_GARFIO);
			m_ModoHorizontalMotor = CMotorPeaton.ModoHorizontalMotor.MODO_HORIZONTAL_MOTOR_ANDANDO;
			DaOrdenPorCumplida();
			
			QuitaSecuenciaLibre();
						
			// Se cumple la órden, así que vamos hacia el destino rebasado
			CumpleOrdenDesplazamientoHorizontal();

			// El objetivo es que la animación se ponga bien
			m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_QUIETO_CABLE_GARFIO);
			m_UsaAnim.Confirma();
		}
	}

    private void SetEstadoSTIN_MOVIENDOSE_CON_CABLE_GARFIO() 
    { 
        ActualizaEstado(179u);
        QuitaSecuenciaLibre();
        m_UsaAnim.Confirma();
        // Activity type 18 is set together with the grapple advance animation. Any free sequence
        // is removed first so it does not hide it.
        m_uTipoActividad = 18u;
        m_UsaAnim.SetModoAvance(TModoAvance.MA_AVANZAR_CABLE_GARFIO);
        m_UsaAnim.Confirma();
    }
}
