/// <summary>
/// An action attached to a creature that adds up how far the creature moved since the previous
/// frame and spawns a footprint particle each time that total passes DIST_ENTRE_PISADAS. Init
/// clears the step counter and the distance, and PostInit stores the starting position. Run adds
/// distance only while the sector is walkable, the no-footprints flag is clear, the physical state
/// qualifies and the motor speed is positive, but it refreshes the previous position every frame.
/// Footprints alternate sides by step parity and take their tone from the world setting. Serialise
/// stores the tracking state after the base action data.
/// </summary>
public class CAcDejarPisadasGraficas : CAccion
{
	// VARIABLES
	const float DIST_ENTRE_PISADAS = 20;
	
	TVector3 m_OldPos;
	TVector3 m_Diff;
	uint m_uPaso;
	int m_iDuracion;
	float m_fDistancia;
	const float SEPARACION = 6.0f;

	/////////////////////
	// Métodos
	
	public override int Init(CMsb _data)
	{
		m_uPaso = 0u;
		
		m_fDistancia = 0;
		
		return base.Init(_data);
	}
	
	public override void PostInit()
	{
		m_OldPos = m_pBicho.m_DescPos.Posicion;
	}
	
	public override int Attach(CBicho _pb)
	{
		base.Attach(_pb);
		return 0;
	}
	
	public override void Detach()
	{
		base.Detach();
	}
	
	public override void Run()
	{
		TSector pSector = m_pBicho.GetSector();
		TVector3 NewPos = m_pBicho.m_DescPos.Posicion;
		
		// m_OldPos is updated even when this test fails, so movement made while not allowed to
		// leave footprints is never counted later.
		if (pSector != null && pSector.EsTransitable() //
		    && !(m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_QUE_NO_DEJA_HUELLAS)) && estado_fisico_es_valido(m_pBicho.GetEstadoFisico()))
		{
			// Calculamos sólo cuando se está moviendo
			CMotor pMotor = m_pBicho.GetMotor();
			if (pMotor != null && pMotor.GetVel() > 0.0f)
			{
				//calculamos el segmento recorrido
				GlobalMembers.SetVector(ref m_Diff, NewPos.x - m_OldPos.x, NewPos.y - m_OldPos.y, NewPos.z - m_OldPos.z);
				// Acumulamos la longitud
				m_fDistancia += GlobalMembers.ModVector(m_Diff);
				// The excess over the threshold is kept rather than reset: a total of 23 leaves
				// one footprint and carries 3 toward the next. At most one footprint is left per
				// frame, even if more than 40 units were covered.
				if (m_fDistancia > DIST_ENTRE_PISADAS)
				{
					deja_pisada();
					m_fDistancia -= DIST_ENTRE_PISADAS;
				}
			}
		}
		// Actualizamos la posición para comprobar el próximo fotograma
		m_OldPos = NewPos;
	}

	//reserva la pisada y la deja
	private void deja_pisada()
	{
		TSector pSector;
		TVector3 vcNormal = default(TVector3);

		pSector = m_pBicho.GetSector();
		
		// La pisada se coloca perpendicular al vector de movimiento
		// (y un poco separada)
		GlobalMembers.SetVector(ref vcNormal, -m_Diff.y, m_Diff.x, m_Diff.z);
		// The offset is (-dy, dx, dz), the movement turned 90° in the x-y plane, normalised and
		// scaled to 6 units. Odd steps go +6 and even steps go -6, so consecutive footprints land
		// on opposite sides.
		GlobalMembers.NormalizeVector(ref vcNormal);
		GlobalMembers.ScaleVector(ref vcNormal, vcNormal, ((m_uPaso & 1) != 0u) ? SEPARACION : -SEPARACION);
		// De forma alternativa a la derecha o a la izquierda, según el pie
		
		GlobalMembers.AddVector(ref vcNormal, vcNormal, m_pBicho.m_DescPos.Posicion);

		int iEscenario = pSector.GetIndiceEscenario();
		CEscenarioMundoVisual pEmv = Globals.g_pMundo.GetDescEscenario(iEscenario).GetEmv();

		// Black is the default, and any tone value other than grey, blue or bluish keeps it.
		int iMaterial = CGestorHuellas.TONO_NEGRO;
		switch((CMundo.eTonoHuellas)Globals.g_pMundo.GetTonoHuellas())
		{
			case CMundo.eTonoHuellas.TH_GRIS:
				iMaterial = CGestorHuellas.TONO_GRIS;
				break;
			case CMundo.eTonoHuellas.TH_AZUL:
				iMaterial = CGestorHuellas.TONO_AZUL;
				break;
			case CMundo.eTonoHuellas.TH_AZULADO:
				iMaterial = CGestorHuellas.TONO_AZULADO;
				break;
		}
		// The footprint sits at the creature's position plus the side offset, turned to the
		// creature's angle.
		pEmv.GetGestorHuellas().CrearHuellaParticulas(vcNormal, m_pBicho.GetAngulo(), iMaterial, 200);
		m_uPaso = m_uPaso + 1;
	}

	/// <summary>
	/// Only the five walking or carrying states qualify, and only while the creature isn't dying.
	/// Every other state returns false.
	/// </summary>
	private bool estado_fisico_es_valido(CBicho.TEstadoFisico _uEstadoFisico)
	{
		bool bRet = false;
		switch (_uEstadoFisico)
		{
			case CBicho.TEstadoFisico.FST_ANDANDO:
			case CBicho.TEstadoFisico.FST_ENCORVADO:
			case CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO:
			case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
			case CBicho.TEstadoFisico.FST_SUJETANDO_GANCHO:
				bRet = !m_pBicho.EstaMuriendo();
				break;
		}
		return bRet;
	}

	private void LiberaVars()
	{
	}
	
	private void BorraVars()
	{
	}
	
	public override int Serialise(ISavRW _pRW)
	{
		int iRet = 0;

		if (_pRW.IsReading())
		{
			BorraVars();
		}

		iRet = base.Serialise(_pRW);

		// Fields are read or written only when the base succeeded and the action is initialised.
		// Their order must be the same on save and on load.
		if (IsOk() && iRet == 0)
		{
			m_OldPos = _pRW.savType(m_OldPos);
			m_Diff = _pRW.savType(m_Diff);
			m_uPaso = _pRW.savType(m_uPaso);
			m_iDuracion = _pRW.savType(m_iDuracion);
			m_fDistancia = _pRW.savType(m_fDistancia);
		}

		return iRet;
	}
};
