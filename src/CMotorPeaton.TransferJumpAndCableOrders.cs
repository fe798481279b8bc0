/*
 * Turns high-level movement orders into the internal states of a character motor. The orders cover
 * jumping from a window to an impulse landing, gutter, cable, ladder or hook; cliff and trampoline
 * jumps; slipping through a window; parachuting; and moving on, leaving or climbing to a cable.
 * Most orders first return if m_bPalmando is set and clear m_bOrdenActualFallara. They then check
 * m_uTipoActividad (0 to start, 5 on a cable, 6 on a gutter) and validate the target. Next they
 * store references such as m_pVentana, m_pCable, m_pEscala, m_pGancho or m_pPoste, enter a
 * SetEstadoSTIN_* state and publish ST_EJECUTANDO. Orders that move the character write a pose
 * into m_EstadoEstaticoDinamico and commit it with ConfirmaEstadoEstatico or
 * ConfirmaEstadoEstaticoLineal before the new state begins.
 */
using UnityEngine;

public partial class CMotorPeaton : CMotor
{
	//***************************************
	//Acciones publicas de entrada
	//***************************************
	public override void SaltaPorTransferImpulsado(CBicho pVentana)
	{
		// While m_bPalmando is set the order is ignored outright: no failure state is entered and
		// m_bOrdenActualFallara keeps whatever value it had.
		if (m_bPalmando)
			return;

		// Cleared before any check, so a new order never inherits a pending failure from the
		// previous one.
		m_bOrdenActualFallara = false;

		// Window jumps can only start from activity 0. Any other activity fails the order.
		if (m_uTipoActividad==0)//Off
		{
			//No comprobamos ningun ta ni direccion por que lo hizo el selector y seguro que todo es correcto
			if ((pVentana!=null) && (pVentana.GetTipoBicho()==TipoBicho.TPB_VENTANA) && (pVentana.GetInfoEspecial()!=null))
			{
				// The cast assumes a TPB_VENTANA object always carries a TInfoVentana; only
				// windows marked for an impulse jump are accepted here.
				if (((TInfoVentana)pVentana.GetInfoEspecial()).EsDeSaltarConImpulso())
				{
					// False marks this as a plain impulse jump; the gutter, cable, ladder and hook
					// transfers below set it to true.
					m_bPasoPorVentanaACanalon=false;
					m_pVentana = pVentana;

					// No start point is computed for this jump; the pre-impulse state is entered
					// directly from the current pose.
					SetEstadoSTIN_SALTANDO_VENTANA_PRE_IMPULSADO();
					SetEstadoPublico(TEstado.ST_EJECUTANDO);
				}
				else
				{
					SetEstadoSTIN_FALLADO();
				}
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	public override void SaltaPorTransferHastaCanalon(CBicho pVentana)
	{
		if (m_bPalmando)
			return;

		m_bOrdenActualFallara = false;

		if (m_uTipoActividad==0)//Off
		{
			//No comprobamos ningun ta ni direccion por que lo hizo el selector y seguro que todo es correcto
			if ((pVentana!=null) && (pVentana.GetTipoBicho()==TipoBicho.TPB_VENTANA) && (pVentana.GetInfoEspecial()!=null))
			{
				// m_pVentana and the flag are written before the gutter checks, so on failure they
				// keep these new values.
				m_pVentana = pVentana;
				m_bPasoPorVentanaACanalon=true;
				TInfoVentana info = (TInfoVentana)(m_pVentana.GetInfoEspecial());

				// The gutter is stored in m_pCable, the same field the cable orders use, so gutter
				// and cable share the detach code later (SueltaCanalon calls DescuelgaBicho on
				// it).
				m_pCable = info.GetCanalon();
				// All three are required: a gutter object, a jump start point and the gutter flag
				// on the window info.
				if ((m_pCable != null) && info.TieneInicioSalto() && info.TieneCanalon())
				{
					// The start position, sector and angle are written straight into
					// m_EstadoEstaticoDinamico through ref parameters.
					info.CalcPuntoInicioACanalon(m_pBicho,
						ref m_EstadoEstaticoDinamico.Posicion,
						ref m_EstadoEstaticoDinamico.pSector,
						ref m_EstadoEstaticoDinamico.Ang);

					// Commits the pose just computed, so the jump state starts from the window's
					// start point rather than from where the character stood.
					ConfirmaEstadoEstatico();

					SetEstadoPublico(TEstado.ST_EJECUTANDO);
					SetEstadoSTIN_SALTANDO_VENTANA();
				}
				else
				{
					SetEstadoSTIN_FALLADO();
				}
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	public override void SaltaPorTransferHastaCable(CBicho pVentana)
	{
		if (m_bPalmando)
			return;

		m_bOrdenActualFallara = false;

		if (m_uTipoActividad==0)//Off
		{
			//No comprobamos ningun ta ni direccion por que lo hizo el selector y seguro que todo es correcto
			if ((pVentana!=null) && (pVentana.GetTipoBicho()==TipoBicho.TPB_VENTANA) && (pVentana.GetInfoEspecial()!=null))
			{
				m_pVentana = pVentana;
				m_bPasoPorVentanaACanalon=true;
				TInfoVentana info = (TInfoVentana)(m_pVentana.GetInfoEspecial());

				// Same flow as the gutter order, but it uses the window's cable, its cable flag
				// and its cable start point, and it enters the pre-cable state.
				m_pCable = info.GetCable();
				if ((m_pCable != null) && info.TieneInicioSalto() && info.TieneCable())
				{
					info.CalcPuntoInicioACable(m_pBicho,
						ref m_EstadoEstaticoDinamico.Posicion,
						ref m_EstadoEstaticoDinamico.pSector,
						ref m_EstadoEstaticoDinamico.Ang);

					ConfirmaEstadoEstatico();

					SetEstadoPublico(TEstado.ST_EJECUTANDO);
					SetEstadoSTIN_SALTANDO_VENTANA_PRE_CABLE();
				}
				else
				{
					SetEstadoSTIN_FALLADO();
				}
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}
	public override void SaltaPorTransferHastaEscala(CBicho pTrans)
	{
		if (m_bPalmando)
			return;

		m_bOrdenActualFallara = false;

		if (m_uTipoActividad==0)//Off
		{
			//No comprobamos ningun ta ni direccion por que lo hizo el selector y seguro que todo es correcto
			//El Chequeo correcto es mejor que tambien previamente su alguien en la transferencia
			if ((pTrans!=null) && (pTrans.GetTipoBicho()==TipoBicho.TPB_VENTANA) && (pTrans.GetInfoEspecial()!=null))
			{
				m_pVentana = pTrans;
				m_bPasoPorVentanaACanalon=true;
				TInfoVentana info = (TInfoVentana)(m_pVentana.GetInfoEspecial());

				// Only the unrolled ladder and the start point are checked; there is no separate
				// ladder flag as with the gutter and cable.
				m_pEscala = info.GetEscalaDesenrollable();

				if ((m_pEscala!=null) && info.TieneInicioSalto())
				{
					info.CalcPuntoInicioAEscala(m_pBicho,
						ref m_EstadoEstaticoDinamico.Posicion,
						ref m_EstadoEstaticoDinamico.pSector,
						ref m_EstadoEstaticoDinamico.Ang);

					ConfirmaEstadoEstatico();

					SetEstadoPublico(TEstado.ST_EJECUTANDO);
					// These two flags are set only after the start pose is committed, so a failed
					// order leaves them unchanged.
					m_bPasoPorVentanaAEscala = true;
					m_bApartableInterno = false;
					SetEstadoSTIN_SALTANDO_VENTANA_PRE_ESCALA();
				}
				else
				{
					SetEstadoSTIN_FALLADO();
				}
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	public override void SaltaPorTransferHastaGancho(CBicho pTrans)
	{
		if (m_bPalmando)
			return;

		m_bOrdenActualFallara = false;

		if (m_uTipoActividad==0)//Off
		{
			//No comprobamos ningun ta ni direccion por que lo hizo el selector y seguro que todo es correcto
			//El Chequeo correcto es mejor que tambien previamente su alguien en la transferencia
			if ((pTrans!=null) && (pTrans.GetTipoBicho()==TipoBicho.TPB_VENTANA) && (pTrans.GetInfoEspecial()!=null))
			{
				m_pVentana = pTrans;
				m_bPasoPorVentanaACanalon=true;
				// The hook is looked up on the sibling window's info (GetHermano), while the start
				// point still comes from this window's info.
				TInfoVentana info = (TInfoVentana)(m_pVentana.GetInfoEspecial());
				//Comprobamos con el otro hermano a ver si tiene el gancho
				TInfoVentana infoHermano = info != null ? (TInfoVentana)(info.GetHermano().GetInfoEspecial()) : null;

				// If the sibling has no info, m_pGancho becomes null and the check below fails the
				// order.
				m_pGancho = infoHermano != null ? infoHermano.GetGancho() : null;

				if ((m_pGancho!=null) && info.TieneInicioSalto())
				{
					info.CalcPuntoInicioAGancho(m_pBicho,
						ref m_EstadoEstaticoDinamico.Posicion,
						ref m_EstadoEstaticoDinamico.pSector,
						ref m_EstadoEstaticoDinamico.Ang);

					ConfirmaEstadoEstatico();

					SetEstadoPublico(TEstado.ST_EJECUTANDO);
					m_bPasoPorVentanaAGancho = true;
					m_bApartableInterno = false;
					SetEstadoSTIN_SALTANDO_VENTANA_PRE_GANCHO();
				}
				else
				{
					SetEstadoSTIN_FALLADO();
				}
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	public override void SaltaPorAcantilado(TPared pPared)
	{
		if (m_bPalmando)
			return;

		m_bOrdenActualFallara = false;

		if (m_uTipoActividad == 0)
		{
			// The wall must have a sector on its other side; otherwise there is nothing to jump
			// to.
			if ((pPared != null) && (pPared.GetOtroSector() != null))
			{
				//Calculamos el angulo con el que hay que encararse
				TVector2 vNorm = new TVector2();

				// Facing is the reverse of the wall normal: for a normal of (0, 1), SetAtan2(-1,
				// 0) gives -90 degrees.
				MapaDefs.HallaNormal(ref vNorm, pPared.VecPared);

				m_AngDeseado.SetAtan2(-vNorm.y, -vNorm.x);
				// Nothing is moved here; only the target angle and the wall are stored for the
				// facing state.
				m_pParedSaltoAcantilado = pPared;

				SetEstadoPublico(TEstado.ST_EJECUTANDO);
				SetEstadoSTIN_ENCARANDO_ACANTILADO();
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	public override void CuelatePorVentana(CBicho pVentana)
	{
		if (m_bPalmando)
			return;

		m_bOrdenActualFallara=false;//Siempre que entro pongo falla a false

		if (m_uTipoActividad==0)//Off
		{
			//No comprobamos ningun ta ni direccion por que lo hizo el selector y seguro que todo es correcto
			if ((pVentana!=null) && (pVentana.GetTipoBicho()==TipoBicho.TPB_VENTANA) && (pVentana.GetInfoEspecial()!=null))
			{
				// The window info must allow someone to slip through; the cast relies on the type
				// check above.
				if (((TInfoVentana)(pVentana.GetInfoEspecial())).PuedeAlguienColarse())
				{
					m_pVentana = pVentana;
					TInfoVentana info = (TInfoVentana)(m_pVentana.GetInfoEspecial());

					//Obtenemos la posición camino del centro de presencia de la ventana
					m_EstadoEstaticoDinamico.Posicion = pVentana.m_DescPos.Posicion;
					// The z from the window position is replaced by the floor height of the
					// window's sector at that XY, so the character stands on the floor.
					m_EstadoEstaticoDinamico.pSector = pVentana.GetSector();
					m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

					// The character faces away from the window's own angle: a window at 30 degrees
					// gives 210.
					m_EstadoEstaticoDinamico.Ang.SetSuma(pVentana.GetAngulo(), TAngulo.c_180_Ang);

					ConfirmaEstadoEstatico();

					SetEstadoPublico(TEstado.ST_EJECUTANDO);
					SetEstadoSTIN_COLANDOSE_VENTANA();
				}
				else
				{
					SetEstadoSTIN_FALLADO();
				}
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	//PARACAIDAS
	public override void LanzateEnParacaidaEnPosicion(TDescriptorPosicion PosDestino)
	{
		// Unlike the other start orders, no activity check is made before the parachute drop.
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		// A destination sector is required, because its map is used to find the arrival sector.
		if (PosDestino.pSector != null)
		{
			TVector3 posAux = PosDestino.Posicion;
			// The drop starts 500 units above the target: a target at z 100 is searched and placed
			// at z 600.
			posAux.z += 500.0f;

			// FindSector3D must find a sector at the raised point, or the order fails.
			TSector pSectorLlegada = PosDestino.pSector.GetMapa().FindSector3D(posAux);

			if (pSectorLlegada != null)
			{
				// Both the air sector at the drop point and the ground sector at the target must
				// be transitable.
				if ((pSectorLlegada.EsTransitable()) && (PosDestino.pSector.EsTransitable()))
				{
					// Places the character at the raised point before SetSumergirse(false) and the
					// falling state.
					ConfirmaEstadoEstaticoLineal(posAux, pSectorLlegada);
					SetSumergirse(false);
					SetEstadoSTIN_CAYENDO_EN_PARACAIDAS();
					SetEstadoPublico(TEstado.ST_EJECUTANDO);
				}
				else
				{
					SetEstadoSTIN_FALLADO();
				}

			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	public override void SaltaPorTrampolin(CBicho pTrampolin)
	{
		if (m_bPalmando)
			return;

		m_bOrdenActualFallara = false;

		if (m_uTipoActividad == 0)
		{
			if ((pTrampolin != null) && (pTrampolin.GetTipoBicho() == TipoBicho.TPB_TRAMPOLIN) && (pTrampolin.GetInfoEspecial() != null))
			{
				// The character must already face the trampoline's throw angle within 5 degrees.
				// The difference is wrapped into -180..180 degrees, so for example 3 minus 0 gives 3,
				// which is accepted.
				float fAux = Mathf.DeltaAngle(m_pBicho.GetAngulo().GetGrados(), ((TInfoTrampolin)pTrampolin.GetInfoEspecial()).AnguloParaTirarse.GetGrados());

				if (Mathf.Abs(fAux) < 5.0f)
				{
					// No position or angle is changed; the jump starts from the current pose once
					// the angle test passes.
					SetEstadoSTIN_SALTANDO_TRAMPOLIN_F1();
					SetEstadoPublico(TEstado.ST_EJECUTANDO);
				}
				else
				{
					SetEstadoSTIN_FALLADO();
				}

			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}

		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}

	}

	//***************************************
	//   ACCIONES PUBLICAS EN CABLE
	//***************************************

	public override void SueltaCanalon()
	{
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		//Solo se hace algo si estamos en un canalon
		if ((m_uTipoActividad == 6) )
		{
			// Letting go is refused unless the sector below is transitable, the collision volume
			// fits there (VolumenEnSectoresValidosSegunCanijez) and the sector is not EsAlambrada.
			if((m_pBicho.GetSector().EsTransitable())&&
				VolumenEnSectoresValidosSegunCanijez(m_pBicho.GetSector())&&
			  (!m_pBicho.GetSector().EsAlambrada()))
			{

				QuitaSecuenciaLibre();

				// Detaches the character from the gutter held in m_pCable before that field is
				// cleared.
				m_pCable.DescuelgaBicho(m_pBicho);
				m_pCable = null;
				// Sets a downward vertical speed and free sequence 581 for the fall.
				m_fVelZ = -1.0f;
				PonSecuenciaLibre(581, 0);
				TVector3 posAux = m_pBicho.m_DescPos.Posicion;
				// The character is dropped 40 units at once: z 300 becomes 260.
				posAux.z += -40.0f;
				m_pBicho.SetPos(posAux);

				// Horizontal velocity is zeroed, so the fall is straight down.
				m_VecVelocidad.x = 0.0f;
				m_VecVelocidad.y = 0.0f;
				SetSumergirse(true);

				SetEstadoSTIN_CAYENDO();

				SetEstadoPublico(TEstado.ST_EJECUTANDO);

			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}

		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	public override void VuelveAVentanaDesdeCanalon(CBicho pVentana)
	{
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		// Follows two sibling links, from the window to its sibling and from there to that
		// sibling's sibling; the result becomes m_pVentana.
		TInfoVentana info = (TInfoVentana)pVentana.GetInfoEspecial();
		CBicho pVentHermana = info.GetHermano();

		TInfoVentana infoVentHermana = (TInfoVentana)pVentHermana.GetInfoEspecial();
		CBicho pCanalonVentana = infoVentHermana.GetHermano();

		// The current state is interrupted before the activity test, so even a refused order stops
		// what the character was doing.
		m_pBicho.GetMotor().InterrumpeEstadoActual();

		if (m_uTipoActividad == 6) //caso de estar en canalon
		{
			// Activity 6 is the gutter case; the window itself must not be blocked.
			if (!info.EstaBloqueado())
			{
				float fDistIni = GlobalMembers.Dist2VectorXY(pVentana.m_DescPos.Posicion, m_pBicho.m_DescPos.Posicion);

				m_pVentana = pCanalonVentana;
				// Cleared because this return trip is not a window-to-gutter transfer.
				m_bPasoPorVentanaACanalon = false;

				SetEstadoSTIN_VOLVIENDO_VENTANA_DESDE_CANALON();

				SetEstadoPublico(TEstado.ST_EJECUTANDO);
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	/// <summary>
	/// Unlike the other orders, this one does not check m_bPalmando or touch the failure flag or
	/// the public state.
	/// </summary>
	public override void IntentaExpulsarPorVentana()
	{
		//La comprobación que indica que estamos asomados a la ventana correcta la hace el TA
		if (m_pBicho.CompruebaEstaMirandoPorVentana())
		{
			// Only records the window the character is leaning out of; no state change happens
			// here.
			m_pVentanaVolando = m_pBicho.GetBichoVentanaAsomado();
		}

	}

	public override void PasaCable(CCable pCable)
	{
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		// The current state is interrupted whether or not the order is accepted.
		m_pBicho.GetMotor().InterrumpeEstadoActual();

		if ((m_uTipoActividad == 0) && (pCable != null))
		{
			QuitaSecuenciaLibre();

			m_pCable = pCable;

			float fDistIni = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pCable.GetPosIni());
			float fDistFin = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, pCable.GetPosFin());

			// The character travels from the nearer end: with 10 units to the start and 4 to the
			// end, reverse is true and the crossing runs end to start.
			m_bPasaCableReverse = fDistIni > fDistFin;

			TAngulo angDireccionCable = new TAngulo();

			// The heading points from the nearer end toward the farther one.
			if (!m_bPasaCableReverse)
			{
				angDireccionCable.SetAtan2(pCable.GetPosFin().y - pCable.GetPosIni().y,
										   pCable.GetPosFin().x - pCable.GetPosIni().x);
			}
			else
			{
				angDireccionCable.SetAtan2(pCable.GetPosIni().y - pCable.GetPosFin().y,
										   pCable.GetPosIni().x - pCable.GetPosFin().x);
			}

			TAngulo angAux = m_pBicho.GetAngulo();
			angAux = angAux.GetDistancia(angDireccionCable);

			// If the heading is off by more than 1 degree, the character first turns at full speed
			// toward it; otherwise it goes straight to hanging from the cable.
			if (angAux.EsMayorQue(TAngulo.MakeAnguloGrados(1.0f)))
			{
				SetVelGiro(m_VelAngMax);
				m_AngDeseado.CopyFrom(angDireccionCable);
				SetEstadoSTIN_ENCARANDO_PASAR_CABLE();

			}
			else
			{
				angAux = m_pBicho.GetAngulo();
				angAux.Set(angDireccionCable);
				SetEstadoSTIN_COLGANDOSE_DE_CABLE();
			}

			SetEstadoPublico(TEstado.ST_EJECUTANDO);
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}

	}

	//Esta forma de colarse en el cable es estando pegado a un poste
	public override void PasaCable(CBicho pAccesoCable)
	{
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		m_pBicho.GetMotor().InterrumpeEstadoActual();

		// Entry from a pole needs a cable access object and a cylindrical collision volume.
		if ((m_uTipoActividad == 0) && (pAccesoCable != null) &&
		   (pAccesoCable.GetTipoBicho()==TipoBicho.TPB_ACCESOCABLE)&&
		   (m_pBicho.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO))
		{
			QuitaSecuenciaLibre();

			TInfoAccesoCable info = (TInfoAccesoCable)pAccesoCable.GetInfoEspecial();

			// The cable comes from the access info; QuitaSecuenciaLibre above and this assignment
			// stay in effect even if the sector check below fails.
			m_pCable = info.pCable;

			float fDistIni = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_pCable.GetPosIni());
			float fDistFin = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_pCable.GetPosFin());

			m_bPasaCableReverse = fDistIni > fDistFin;

			// The character is placed at the access object's position and sector before the
			// heading is chosen.
			m_EstadoEstaticoDinamico.Posicion = pAccesoCable.m_DescPos.Posicion;
			m_EstadoEstaticoDinamico.pSector = pAccesoCable.GetSector();
			if (m_EstadoEstaticoDinamico.pSector != null)
			{

				ConfirmaEstadoEstaticoLineal(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);

				TAngulo angDireccionCable = new TAngulo();

				if (!m_bPasaCableReverse)
				{
					angDireccionCable.SetAtan2(m_pCable.GetPosFin().y - m_pCable.GetPosIni().y,
											   m_pCable.GetPosFin().x - m_pCable.GetPosIni().x);
				}
				else
				{
					angDireccionCable.SetAtan2(m_pCable.GetPosIni().y - m_pCable.GetPosFin().y,
											   m_pCable.GetPosIni().x - m_pCable.GetPosFin().x);
				}

				TAngulo angAux = m_pBicho.GetAngulo();
				angAux = angAux.GetDistancia(angDireccionCable);

				// Same choice as the other PasaCable: turn first if more than 1 degree off, else
				// hang at once.
				if (angAux.EsMayorQue(TAngulo.MakeAnguloGrados(1.0f)))
				{
					SetVelGiro(m_VelAngMax);
					m_AngDeseado.CopyFrom(angDireccionCable);
					SetEstadoSTIN_ENCARANDO_PASAR_CABLE();

				}
				else
				{
					angAux = m_pBicho.GetAngulo();
					angAux.Set(angDireccionCable);
					SetEstadoSTIN_COLGANDOSE_DE_CABLE();
				}

				SetEstadoPublico(TEstado.ST_EJECUTANDO);
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}

		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}

	}

	public override void TrepaHastaCable(CBicho pAccesoCable)
	{
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		m_pBicho.GetMotor().InterrumpeEstadoActual();

		if ((m_uTipoActividad == 0) &&
			(pAccesoCable != null) &&
		    (pAccesoCable.GetTipoBicho()==TipoBicho.TPB_ACCESOCABLE)&&
		    (m_pBicho.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO))
		{
			TInfoAccesoCable info = (TInfoAccesoCable)pAccesoCable.GetInfoEspecial();

			m_pCable = info.pCable;

			float fDistIni = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_pCable.GetPosIni());
			float fDistFin = GlobalMembers.Dist2Vector(m_pBicho.m_DescPos.Posicion, m_pCable.GetPosFin());

			// The comparison is the reverse of PasaCable: with 4 units to the start and 10 to the
			// end, this flag is true.
			m_bPasaCableReverse = fDistIni < fDistFin;

			TAngulo angDireccionCable = new TAngulo();

			// The heading points at the access point itself, not along the cable, so the character
			// faces the pole it climbs.
			angDireccionCable.SetAtan2(info.Posicion.y - m_pBicho.m_DescPos.Posicion.y,
									   info.Posicion.x - m_pBicho.m_DescPos.Posicion.x);

			// The pole centre and radius go to the animator, and m_bPosteColocado records that a
			// pole was set.
			m_pBicho.Anim_SetPoste(info.CentroPoste, (uint)info.iRadioPoste);
			m_bPosteColocado = true;

			// Commits the pose already held in m_EstadoEstaticoDinamico, then snaps its z to the
			// sector floor.
			ConfirmaEstadoEstaticoLineal(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);
			m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.
										 pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

			// The climb target starts from the floor position, is moved to the cable height by
			// ActualizaZSegunCable, and is then raised by the height offset of sequence 261. For
			// example, a cable height of 200 and an offset of 50 give 250.
			m_Destino = m_EstadoEstaticoDinamico.Posicion;
			ActualizaZSegunCable(ref m_Destino);

			TVectorCyl PosObjetor = new TVectorCyl();
			m_pBicho.GetAnimador().GetPosRelGenSecuencia(261, ref PosObjetor);
			m_Destino.z += PosObjetor.Altura;

			TAngulo angAux = m_pBicho.GetAngulo();
			angAux = angAux.GetDistancia(angDireccionCable);
			// Turns first if more than 1 degree off; otherwise it grabs the pole directly.
			if (angAux.EsMayorQue(TAngulo.MakeAnguloGrados(1.0f)))
			{
				SetVelGiro(m_VelAngMax);
				m_AngDeseado.CopyFrom(angDireccionCable);

				SetEstadoSTIN_ENCARANDO_TREPAR_CABLE();
			}
			else
			{
				angAux = m_pBicho.GetAngulo();
				angAux.Set(angDireccionCable);
				SetEstadoSTIN_COGIENDO_POSTE_PARA_TREPAR();
			}

			SetEstadoPublico(TEstado.ST_EJECUTANDO);
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	public override void GotoCable(TVector3 Pos)
	{
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		m_pBicho.GetMotor().InterrumpeEstadoActual();

		// Activity 5 is moving on a cable; any other activity fails the order.
		if (m_uTipoActividad == 5)
		{
			QuitaSecuenciaLibre();

			// In internal state 99 or 100 the pending turn is finished at once. The angle snaps to
			// m_AngDeseado and the previous order is marked fulfilled before the new move is set
			// up.
			if ((m_uEstado == 99) || (m_uEstado == 100))
			{
				m_pBicho.SetAngulo(m_AngDeseado);
				DesactivaModoGiro();
				m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PASANDO_CABLE);
				DaOrdenPorCumplida();
			}

			TVector2 DirCable = new TVector2();

			// The cable direction is taken in XY from its start to its end.
			DirCable.x = m_pCable.GetPosFin().x - m_pCable.GetPosIni().x;
			DirCable.y = m_pCable.GetPosFin().y - m_pCable.GetPosIni().y;

			m_Destino = Pos;
			// The target is projected onto the cable segment, so m_Destino always lies on the
			// cable whatever Pos was.
			DefsMotores.ProyectaPosSobreSegmento(m_Destino, m_pCable.GetPosIni(), DirCable, ref m_Destino);

			TVector2 DirHaciaObjetivo = new TVector2();

			DirHaciaObjetivo.x = m_Destino.x - m_pBicho.m_DescPos.Posicion.x;
			DirHaciaObjetivo.y = m_Destino.y - m_pBicho.m_DescPos.Posicion.y;

			//La altura del personaje se establece en relacion a la animación
			//La posición x e y se pone a mano, para ajustar bien al espacionave
			if ((DirHaciaObjetivo.x != 0.0f) || (DirHaciaObjetivo.y != 0.0f))
			{
				bool bPasaCableReverse;
				// A negative dot product means the target lies behind the start-to-end direction.
				// For example, (10,0) against (-3,1) gives -30, so the move is reversed.
				bPasaCableReverse = GlobalMembers.DotProdVector(DirCable, DirHaciaObjetivo) < 0.0f;
				// If the travel direction changes, the character turns on the cable at 10 degrees
				// per step toward the cable heading, adding 180 degrees when reversed, before
				// moving.
				if (bPasaCableReverse != m_bPasaCableReverse)
				{
					SetVelGiro(TAngulo.MakeAnguloGrados(10.0f));
					m_bPasaCableReverse = bPasaCableReverse;
					m_AngDeseado.SetAtan2(DirCable.y, DirCable.x);
					if (m_bPasaCableReverse)
						m_AngDeseado.SetSuma(m_AngDeseado, TAngulo.c_180_Ang);
					SetEstadoSTIN_GIRANDO_EN_CABLE();
				}
				else
					SetEstadoSTIN_PASANDO_CABLE();
			}
			else
			{
				// With no XY distance to cover, the direction is reversed only when the character
				// sits exactly on the cable start (an exact float comparison).
				bool bPasaCableReverse = (GlobalMembers.Dist2VectorXY(m_pCable.GetPosIni(), m_pBicho.m_DescPos.Posicion) == 0.0f);
				if (bPasaCableReverse != m_bPasaCableReverse)
				{
					SetVelGiro(TAngulo.MakeAnguloGrados(10.0f));
					m_bPasaCableReverse = bPasaCableReverse;
					m_AngDeseado.SetAtan2(DirCable.y, DirCable.x);
					if (m_bPasaCableReverse)
						m_AngDeseado.SetSuma(m_AngDeseado, TAngulo.c_180_Ang);
					SetEstadoSTIN_GIRANDO_EN_CABLE();
				}
				else
				{
					// Already at the target and facing the right way: the order is marked
					// fulfilled immediately.
					SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
					DaOrdenPorCumplida();
				}
			}

			SetEstadoPublico(TEstado.ST_EJECUTANDO);
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}

	public override void GotoPosCable(TVector3 Pos)
	{
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		m_pBicho.GetMotor().InterrumpeEstadoActual();

		if (m_uTipoActividad == 5)
		{
			QuitaSecuenciaLibre();

			if ((m_uEstado == 99) || (m_uEstado == 100))
			{
				m_pBicho.SetAngulo(m_AngDeseado);
				DesactivaModoGiro();
				m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PASANDO_CABLE);
				DaOrdenPorCumplida();
			}

			TVector2 DirCable = new TVector2();

			DirCable.x = m_pCable.GetPosFin().x - m_pCable.GetPosIni().x;
			DirCable.y = m_pCable.GetPosFin().y - m_pCable.GetPosIni().y;

			m_Destino = Pos;
			// Same projection and direction logic as GotoCable; only the turning and moving states
			// differ (the GOTOPOS variants).
			DefsMotores.ProyectaPosSobreSegmento(m_Destino, m_pCable.GetPosIni(), DirCable, ref m_Destino);

			TVector2 DirHaciaObjetivo = new TVector2();

			DirHaciaObjetivo.x = m_Destino.x - m_pBicho.m_DescPos.Posicion.x;
			DirHaciaObjetivo.y = m_Destino.y - m_pBicho.m_DescPos.Posicion.y;

			//La altura del personaje se establece en relacion a la animación
			//La posición x e y se pone a mano, para ajustar bien al espacionave
			if ((DirHaciaObjetivo.x != 0.0f) || (DirHaciaObjetivo.y != 0.0f))
			{
				bool bPasaCableReverse;
				bPasaCableReverse = GlobalMembers.DotProdVector(DirCable, DirHaciaObjetivo) < 0.0f;
				if (bPasaCableReverse != m_bPasaCableReverse)
				{
					SetVelGiro(TAngulo.MakeAnguloGrados(10.0f));
					m_bPasaCableReverse = bPasaCableReverse;
					m_AngDeseado.SetAtan2(DirCable.y, DirCable.x);
					if (m_bPasaCableReverse)
						m_AngDeseado.SetSuma(m_AngDeseado, TAngulo.c_180_Ang);
					SetEstadoSTIN_GIRANDO_EN_GOTOPOS_CABLE();
				}
				else
					SetEstadoSTIN_GOTOPOS_CABLE();
			}
			else
			{
				bool bPasaCableReverse = (GlobalMembers.Dist2VectorXY(m_pCable.GetPosIni(), m_pBicho.m_DescPos.Posicion) == 0.0f);
				if (bPasaCableReverse != m_bPasaCableReverse)
				{
					SetVelGiro(TAngulo.MakeAnguloGrados(10.0f));
					m_bPasaCableReverse = bPasaCableReverse;
					m_AngDeseado.SetAtan2(DirCable.y, DirCable.x);
					if (m_bPasaCableReverse)
						m_AngDeseado.SetSuma(m_AngDeseado, TAngulo.c_180_Ang);
					SetEstadoSTIN_GIRANDO_EN_GOTOPOS_CABLE();
				}
				else
				{
					SetEstadoSTIN_PASANDO_CABLE_DETENIDO();
					DaOrdenPorCumplida();
				}
			}

			SetEstadoPublico(TEstado.ST_EJECUTANDO);
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}
	public override void SueltaCable(bool bPuedesBucear= true)
	{
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		// Interrupts the current state before checking that the character is on a cable.
		m_pBicho.GetMotor().InterrumpeEstadoActual();

		if (m_uTipoActividad == 5)
		{
			bool bPosValida = true;

			TVector2 VecVel= new TVector2();
			GlobalMembers.SetVector(ref VecVel, 0.0f, 0.0f);

			// The current XY with the floor height below it is saved as the safe fall position.
			m_PosCaidaSafe.Posicion = m_pBicho.m_DescPos.Posicion;
			m_PosCaidaSafe.pSector = m_pBicho.GetSector();
			m_PosCaidaSafe.Posicion.z = m_pBicho.GetSector().GetAltura(m_pBicho.m_DescPos.Posicion);

			// If the sector below is unusable, a horizontal velocity toward a valid landing is
			// calculated into VecVel; a false result cancels the release.
			if ((!m_pBicho.GetSector().EsTransitable()) ||
				 m_pBicho.GetSector().EsAlambrada()||
				!VolumenEnSectoresValidosSegunCanijez(m_pBicho.GetSector()))
			{
				bPosValida = CalculaVecVelParaSoltarseDeCableYCaerEnPosicionValida(VecVel, -1.0f);
			}

			if (bPosValida)
			{
				QuitaSecuenciaLibre();
				// Detaches only after the landing checks pass, so a refused release keeps the
				// character on the cable.
				m_pCable.DescuelgaBicho(m_pBicho);
				m_pCable = null;

				//Si cae al agua nadando
				if (m_pBicho.GetSector().EsTerrenoAguaProfunda())
				{
					m_bPuedesBucear = bPuedesBucear;

					m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
					m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PASANDO_CABLE);
					TVectorCyl VecRelGen= new TVectorCyl();
					// The displacement of sequence 255 drives the jump into water; if the
					// animation lacks it, fixed values are used (distance 16.72, height -82.87).
					if (m_pBicho.Anim_TieneSecuencia(255))
					{
						m_pBicho.Anim_GetPosRelGenSecuencia(255, ref VecRelGen);
					}
					else
					{
						VecRelGen.Ang = TAngulo.c_ZeroAng;
						VecRelGen.Dist = 16.7200f;
						VecRelGen.Altura = -82.87f;
					}

					SetEstadoSTIN_SALTANDO_AGUA_DESDE_CABLE();

					TAngulo AngDestino = new TAngulo();
					AngDestino.SetSuma(m_pBicho.GetAngulo(), VecRelGen.Ang);

					// The per-tick XY step is the distance split over m_uTimerAnim, read after the
					// state change above. For example, 16.72 over 10 ticks gives 1.672 per tick
					// along AngDestino.
					m_PasoPrecalculado.x = (AngDestino.Cos()*VecRelGen.Dist) / (
						m_uTimerAnim);
					m_PasoPrecalculado.y = (AngDestino.Sin()*VecRelGen.Dist) / (
						m_uTimerAnim);

					m_fZBaseSalto = m_EstadoEstaticoDinamico.Posicion.z;
					// The jump arc is fitted from the starting z with the sequence distance and
					// height, and its coefficients are stored in m_fAParabola and m_fBParabola.
					CalculaParabola(VecRelGen.Dist, VecRelGen.Altura, 10.0f, ref m_fAParabola, ref m_fBParabola);

				}
				else
				{
					// On dry ground the character falls with VecVel (zero unless calculated above)
					// and free sequence 581, with no 40-unit drop as in SueltaCanalon.
					m_fVelZ = -1.0f;
					m_EstadoEstaticoDinamico.VecVel = VecVel;
					PonSecuenciaLibre(581, 0);
					SetSumergirse(true);

					SetEstadoSTIN_CAYENDO_SAFE();
				}
				SetEstadoPublico(TEstado.ST_EJECUTANDO);
			}
			else
			{
				// Failures in this order go through OrdenIncorrecta rather than
				// SetEstadoSTIN_FALLADO.
				OrdenIncorrecta();
			}

		}
		else
		{
			OrdenIncorrecta();
		}
	}

	public override void SaltaPorTransferDesdeCable(CBicho pVentana)
	{
		if (m_bPalmando) return;

		// Only clears the failure flag; no internal or public state is set.
		m_bOrdenActualFallara = false;
	}

	public override void CogePosteDesdeCable(CBicho pPoste)
	{
		if (m_bPalmando) return;

		m_bOrdenActualFallara = false;

		m_pBicho.GetMotor().InterrumpeEstadoActual();

		if (m_uTipoActividad == 5)
		{
			QuitaSecuenciaLibre();

			// Only state 99 is finished here, whereas the goto orders also finish state 100.
			if (m_uEstado == 99)
			{
				m_pBicho.SetAngulo(m_AngDeseado);
				DesactivaModoGiro();
				m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_PASANDO_CABLE);
				DaOrdenPorCumplida();
			}

			TDescriptorPosicion Destino = new TDescriptorPosicion();

			// CalculaPuntoParaBajarPorPoste fills Destino with the landing point near the pole;
			// false fails the order.
			if (m_pCable.CalculaPuntoParaBajarPorPoste(pPoste, Destino, m_pBicho.m_DescPos.Posicion))
			{
				//se supone que no habrá problemas de velocidad, transitividad ni nada por el estilo

				//hacemos ajustes en posición
				if (Destino.pSector.EsTransitable() && (!Destino.pSector.EsAlambrada()))
				{
					m_EstadoEstaticoDinamico.Posicion = Destino.Posicion;
					m_EstadoEstaticoDinamico.pSector = Destino.pSector;

					ConfirmaEstadoEstaticoLineal(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);

					TInfoPoste infoPoste = (TInfoPoste)pPoste.GetInfoEspecial();
					m_pPoste = pPoste;
					m_pBicho.Anim_SetPoste(infoPoste.GetPosPosteOclusor(),
					(uint)infoPoste.GetRadPosteOclusor());
					m_bPosteColocado = true;

					// The character is turned to face the pole's position.
					m_AngDeseado.SetAtan2(pPoste.m_DescPos.Posicion.y - m_pBicho.m_DescPos.Posicion.y,
						pPoste.m_DescPos.Posicion.x - m_pBicho.m_DescPos.Posicion.x);

					// The turn rate spreads the remaining angle over the length of sequence 263.
					// For example, 90 degrees over 30 frames gives 3 degrees per frame, so the
					// turn ends with the grab animation.
					float fGradosPorFrame = m_AngDeseado.GetDistancia(m_pBicho.
											GetAngulo()).GetGrados() / m_pBicho.Anim_GetLongitudSecuencia(263);

					SetVelGiro(TAngulo.MakeAnguloGrados(fGradosPorFrame));

					// The cable is released only after every check has passed, so a failed grab
					// leaves the character hanging.
					m_pCable.DescuelgaBicho(m_pBicho);
					m_pCable = null;
					SetEstadoSTIN_COGIENDO_POSTE_DESDE_CABLE();
					SetEstadoPublico(TEstado.ST_EJECUTANDO);

				}
				else
				{
					SetEstadoSTIN_FALLADO();
				}
			}
			else
			{
				SetEstadoSTIN_FALLADO();
			}
		}
		else
		{
			SetEstadoSTIN_FALLADO();
		}
	}
}
