//
// Clase encapsulada de BAZOOKA.
//


public class CShootBazooka : CShoot
{
	/// <summary>
	/// True while a bazooka shot is waiting for its delay. Run decrements the timer only while this
	/// is set.
	/// </summary>
	private bool m_bDisparando;
	/// <summary>
	/// The delay is counted in Run calls. It is only read while m_bDisparando is true, so BorraVars
	/// leaves it untouched.
	/// </summary>
	private uint m_uTiempoDisparo;

	// Informaci?n de disparo
	private TAUT_InfoOrigen m_InfoOrigen = new TAUT_InfoOrigen();
	private TAUT_InfoDisparo m_InfoDisparo = new TAUT_InfoDisparo();

	public CShootBazooka()
	{
		BorraVars();
	}



	////////////////////////////////////////////////////////////////////////////
	// M?todos heredados de la interface CShoot
	////////////////////////////////////////////////////////////////////////////
	public override int Init(CBicho pBicho)
	{
		// liberamos
		End();

		// inicializamos la base
		int iRes = base.Init(pBicho);

		// retornamos el error sucedido
		return iRes;
	}

	public override void End()
	{
		// liberamos las variables de la clase
		LiberaVars();

		// llamamos a la base de la clase
		base.End();
	}

	/// <summary>
	/// A countdown in which the shot fires on the call that finds the timer at 0. For example, a
	/// timer of 3 fires on the fourth Run; a timer of 0 fires on the next Run.
	/// </summary>
	public override void Run()
	{
		if (GetDisparando())
		{
			if (m_uTiempoDisparo == 0)
			{
				// efectuamos el disparo
				EfectuaDisparo();
				// The flag is cleared after firing, so each request produces exactly one shot.
				SetDisparando(false);
			}
			else
				m_uTiempoDisparo--;
		}
	}

	/// <summary>
	/// The bazooka ignores blank shots, position shots, dummy targets and misses. Only character
	/// targets start a shot.
	/// </summary>
	public override void DisparaFogueo()
	{
	}

	public override void DisparaPos(TVector3 pDest)
	{
	}



	// por el disparo del jugador
	public override void DisparaPosFogueo(TVector3 pDest)
	{
	}

	public override void DisparaPosDeOtroEscenario(TVector3 pDest,int iEscenario)
	{
	}



	// por el disparo del jugador
	public override void DisparaPosFogueoDeOtroEscenario(TVector3 pDest,int iEscenario)
	{
	}



	/// <summary>
	/// No hit test is done here. The target descriptor is ignored, and the shot is only armed. The
	/// sound and damage happen later in EfectuaDisparo.
	/// </summary>
	public override void DisparaBicho(
				CBicho pBicho,
				TDescriptorPosicion pDescriptorPosTarget = null)
	{
			// configuramos la informaci?n del origen
			ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);

			// est?n compartiendo escenario, por definici?n no es de otro escenario
			// configuramos la informaci?n del destino
			ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);

			// est?n compartiendo escenario, por definici?n no es de otro escenario
			ConfiguraTiempoDeDisparo(m_InfoOrigen.DescPosOrigen.Posicion, m_InfoDisparo.DescPosObjetivo.Posicion);

			// disparando
			SetDisparando(true);
	}

	/// <summary>
	/// The origin is flagged as local (false), just as in DisparaBicho. Whether the scenes differ
	/// is decided later in EfectuaDisparo by comparing scene indices.
	/// </summary>
	public override void DisparaBichoDeOtroEscenario(
				CBicho pBicho,
				TDescriptorPosicion pDescriptorPosTarget = null)
	{
			// configuramos la informaci?n del origen
			ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);

			// est?n compartiendo escenario, por definici?n no es de otro escenario
			// configuramos la informaci?n del destino
			ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);

			// est?n compartiendo escenario, por definici?n no es de otro escenario
			ConfiguraTiempoDeDisparo(m_InfoOrigen.DescPosOrigen.Posicion, m_InfoDisparo.DescPosObjetivo.Posicion);

			// disparando
			SetDisparando(true);
	}

	public override void DisparaDummy(
				CDummy pDummy,
				TDescriptorPosicion pDescriptorPosTarget = null)
	{
	}

	public override void DisparaDummyDeOtroEscenario(
				CDummy pDummy,
				TDescriptorPosicion pDescriptorPosTarget = null)
	{
	}

	public override void DisparoFallado(
				TDescriptorPosicion pDescriptorPosTarget)
	{
	}

	public override void DisparoFalladoEnOtroEscenario(
				TDescriptorPosicion pDescriptorPosTarget)
	{
	}

	/// <summary>
	/// The pending flag and timer are saved after the shot data, so a shot still in flight resumes
	/// its countdown after a load. The field order must stay the same for reading and writing.
	/// </summary>
	public override int Serialise(
				ISavRW _pRW)
	{
		int iRes = Base.RET_OK;

		// desde el principio si lectura
		if (_pRW.IsReading())
			BorraVars();

		// si ya tenemos rellenos los datos, que se ocupe la clase base
		iRes = base.Serialise(_pRW);
	
		// si ha ido bien
		if (IsOk() && iRes == Base.RET_OK)
		{
			// info de disparo
			m_InfoOrigen.Serialise(_pRW);
			// The target must be saved together with the origin, because EfectuaDisparo reads both
			// after the delay.
			m_InfoDisparo.Serialise(_pRW);
			
			// var propias
			m_bDisparando = _pRW.savType(m_bDisparando);
			m_uTiempoDisparo = _pRW.savType(m_uTiempoDisparo);

			// si estamos leyendo
			if (iRes != Base.RET_OK)
			{
				// liberamos la info y la clase base
				LiberaVars();
				base.End();
			}
		}
		
		// retornamos el resultado
		return iRes;
	}



	////////////////////////////////////////////////////////////////////////////
	// auxiliares
	////////////////////////////////////////////////////////////////////////////
	protected void BorraVars()
	{
		base.BorraVars();

		// info del disparo
		ArmaUtil.ArmaUtil_SetInfoOrigen_Null(m_InfoOrigen);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Null(m_InfoDisparo);
		// Clearing the flag cancels any pending shot.
		m_bDisparando = false;
	}

	protected void LiberaVars()
	{
		// borramos casi todo
		BorraVars();

		// llamamos a la base
		base.LiberaVars();
	}

	protected void SetDisparando(bool bDisparando)
	{
		m_bDisparando = bDisparando;
	}

	protected bool GetDisparando()
	{
		return m_bDisparando;
	}

	protected void ConfiguraTiempoDeDisparo
					(
						TVector3 pvecOrigen, TVector3 pvecDestino
					)
	{
		// The delay is the distance divided by 30, truncated toward zero. For example, a distance
		// of 95 gives 3 and a distance of 29 gives 0. A larger distance means a later impact.
		m_uTiempoDisparo = (uint)(GlobalMembers.DistVector(pvecOrigen, pvecDestino) / 30f);
	}

	protected void EfectuaDisparo()
	{
			// Only character targets produce an effect. Any other shot type recorded here fires
			// silently.
			if 
				(
					m_InfoDisparo.TipoDisparo == TAUT_TipoDisparo.TO_BICHO
				)
			{
				// el escenario donde se produce el disparo y el objetivo del disparo
				// es el mismo?
				if 
					(m_InfoDisparo.iEscenarioObjetivo == m_InfoOrigen.iEscenarioOrigen)
				{
					// When both parties are in the same scene, the sound is played once, at the
					// shooter's position.
					PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('D','T','N','K'),
									 				m_pBicho.GetPos(), 
								 					m_pBicho.m_nEscenario,
												 	null, 0.75f);

					// The range comes from the shooter's ally id. The final 1.0f is passed as the
					// explosion radius.
					SHOOT.Aliado_DisparaBazookaBicho
						(
							m_InfoOrigen.pBichoOrigen, 
							m_InfoDisparo.pBichoObjetivo,
							AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_InfoOrigen.pBichoOrigen)), 
							1,
		// este valor es pasado como radio de la explosion
							1.0f
						);
				}
				else
				{
					// exactamente, los dos ejecutan el sonido?
					PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('D','T','N','K'),
									 				m_pBicho.GetPos(), 
								 					m_pBicho.m_nEscenario,
												 	null, 0.75f);

					// The sound is also played at the shooter's dummy in the dummy's scene, so the
					// shot is heard in both scenes.
					PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('D','T','N','K'),
								 				m_pBicho.GetDummy().GetPos(), 
								 				m_pBicho.GetDummy().GetEscenario(),
								 				null, 0.75f);
				

					// This uses the other-scene variant with the same range and radius arguments.
					SHOOT.Aliado_DisparaBazookaBichoDeOtroEscenario
						(
							m_InfoOrigen.pBichoOrigen, 
							m_InfoDisparo.pBichoObjetivo,
							AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(m_InfoOrigen.pBichoOrigen)), 
							1,
		// este valor es pasado como radio de la explosion
							1.0f
						);
				}
			}
	}
}
