using System;

//
// Clase encapsulada del FUSIL.
//

public class CShootFusil : CShoot
{
	////////////////////////////
	// lista de recursos de logistica
	// para el disparo del fusil.
	private static readonly String[] s_pszRandomFogonazo = new String[]
	{
		"BalaExpl_1_1",
		"BalaExpl_2_1",
		"BalaExpl_3_1"
	};
	
	// fogonazo del disparo de fogueo
	private CVisualSimpleAnimation m_pVSG_Fogonazo;

	// Miscelanea
	private CRandom m_pRandom;

	// Informaci?n de disparo
	private TAUT_InfoOrigen m_InfoOrigen = new TAUT_InfoOrigen();
	private TAUT_InfoDisparo m_InfoDisparo = new TAUT_InfoDisparo();
	
	// Informaci?n de sonido
	private TAUT_SonidosDisparo m_SonidosDisparo = new TAUT_SonidosDisparo();

	/// <summary>
	/// Constructor clears every field so that an instance starts in the null state before Init.
	/// </summary>
	public CShootFusil()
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

		// comprobamos que la base ha ido bien
		if (iRes == Base.RET_OK)
		{
			// determinamos los sonidos del disparo si todo ha ido bien
			uint uiSonidoFisicoDisparo = GetSonidoDisparo(pBicho);
			
			// configuramos los sonidos del disparo
			m_SonidosDisparo.uSonidoFisico_Disparo = uiSonidoFisicoDisparo;
			// These are the logical sound codes for a blank shot, a shot and a ricochet ping. They
			// are set only when base.Init succeeded.
			m_SonidosDisparo.uSonidoLogico_Fogueo = Base.STR2FLI('F','O','G','U');
			m_SonidosDisparo.uSonidoLogico_Disparo = Base.STR2FLI('D','I','S','P');
			m_SonidosDisparo.uSonidoLogico_Ping = Base.STR2FLI('P','I','N','G');
		}

		// creamos el generador de random
		m_pRandom = new CRandom();
		// The generator is seeded from the character's token. GetFogonazoRes depends on it, so it
		// must exist before any flash is chosen.
		m_pRandom.Init(pBicho.GetToken());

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
	/// Advances the muzzle flash effect each frame. It is passed by ref so that the utility can
	/// replace or clear the reference.
	/// </summary>
	public override void Run()
	{
		// corremos
		ArmaUtil.ArmaUtil_RunFogonazoFX(ref m_pVSG_Fogonazo);
	}

	public override void DisparaFogueo()
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);

		// Origin and shot data must be set before the sound calls, because both sound calls read
		// them.
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo);

		// ejecutamos el sonido
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

		// comprobamos que sonidos poner como impacto
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}



	public override void DisparaPos(TVector3 pDest)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);
		// The sound calls need the destination already recorded so that they can choose between
		// impact and blank sounds.
		ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, m_pBicho.m_nEscenario);

		// ejecutamos el sonido
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

		// comprobamos que sonidos poner como impacto
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

		// comprobamos si hay un disparo de fogueo
		bool bDisparoDeFogueo = ArmaUtil.ArmaUtil_CheckDisparoDeFogueo(m_InfoDisparo);

		// comunicamos un mensaje de m?quina al escenario
		int iEscenario = m_pBicho.m_nEscenario;

		// danio especifico
		bool bDanioEspecifico = false;
		uint uiDanioEspecifico = 0;
		// Specific damage is always false/0 here, so the bullet carries the default RIFLECORTO
		// damage.
		GetDanioEspecifico(m_pBicho, ref bDanioEspecifico, ref uiDanioEspecifico);

		// comunicamos el disparo
		ArmaUtil.ArmaUtil_NotificaBalaEnPos(
				m_pBicho,
				m_InfoOrigen.bAsomadoOrigen,
				CImpacto.TTipoImpacto.RIFLECORTO,
				bDisparoDeFogueo,
				pDest,
				iEscenario,
				bDanioEspecifico,
				uiDanioEspecifico);
	}



	// por el disparo del jugador
	public override void DisparaPosFogueo(TVector3 pDest)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);
		// The player's blank shot still plays the origin and impact sounds but sends no bullet
		// notification.
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo, pDest, m_pBicho.m_nEscenario);

		// ejecutamos el sonido
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

		// comprobamos que sonidos poner como impacto
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}

	public override void DisparaPosDeOtroEscenario(TVector3 pDest, int iEscenario)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true);
		// The origin is flagged as being in another scene, and the target scene is the one passed
		// in.
		ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, iEscenario);

		// ejecutamos el sonido
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

		// comprobamos que sonidos poner como impacto
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	
		// comprobamos si hay un disparo de fogueo
		bool bDisparoDeFogueo = ArmaUtil.ArmaUtil_CheckDisparoDeFogueo(m_InfoDisparo);

		// notificamos la bala
		bool bDanioEspecifico = false;
		uint uiDanioEspecifico = 0;
		GetDanioEspecifico(m_pBicho, ref bDanioEspecifico, ref uiDanioEspecifico);

		// The bullet is reported in the given scene, not in the shooter's own scene.
		ArmaUtil.ArmaUtil_NotificaBalaEnPos(
				m_pBicho,
				m_InfoOrigen.bAsomadoOrigen,
				CImpacto.TTipoImpacto.RIFLECORTO,
				bDisparoDeFogueo,
				pDest,
				iEscenario,
				bDanioEspecifico,
				uiDanioEspecifico);
	}



	// por el disparo del jugador
	public override void DisparaPosFogueoDeOtroEscenario(TVector3 pDest, int iEscenario)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo, pDest, iEscenario);

		// ejecutamos el sonido
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

		// comprobamos que sonidos poner como impacto
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}



	/// <summary>
	/// With no descriptor the shot always hits. When it hits, the sounds are played before the
	/// impact is reported. A miss plays its sounds inside DisparoFallado.
	/// </summary>
	public override void DisparaBicho(
				CBicho pBicho,
				TDescriptorPosicion pDescriptorPosTarget = null)
	{
		// por defecto consideramos que da
		bool bDisparoDeChapuza = true;

		// comprobamos si hay que hacer el test de impacto
		if (pDescriptorPosTarget != null)
		{
			// comprobamos el impacto
			bDisparoDeChapuza = ArmaUtil.ArmaUtil_TestImpacto_Bicho(
					pBicho,
					pDescriptorPosTarget);
		}

		// indagamos el disparo de chapuza
		if (bDisparoDeChapuza)
		{
			// configuramos la informaci?n del origen
			ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);

			// configuramos la informaci?n del destino
			ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);

			// ejecutamos los sonidos del origen y del impacto en este caso
			ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

			// comprobamos que sonidos poner como impacto
			ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

			// comunicamos el impacto
			ComunicaImpacto_Bicho(m_InfoOrigen, m_InfoDisparo, pBicho);
		}
		else
		{
			DisparoFallado(pDescriptorPosTarget);
		}
	}

	/// <summary>
	/// This is the same flow as DisparaBicho, with the origin flagged as being in another scene.
	/// </summary>
	public override void DisparaBichoDeOtroEscenario(
				CBicho pBicho,
				TDescriptorPosicion pDescriptorPosTarget = null)
	{
		// por defecto consideramos que da
		bool bDisparoDeChapuza = true;

		// comprobamos si hay que hacer el test de impacto
		if (pDescriptorPosTarget != null)
		{
			// comprobamos el impacto
			bDisparoDeChapuza = ArmaUtil.ArmaUtil_TestImpacto_Bicho(
					pBicho,
					pDescriptorPosTarget);
		}

		// indagamos el disparo de chapuza
		if (bDisparoDeChapuza)
		{
			// configuramos la informaci?n del origen
			ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true);

			// configuramos la informaci?n del destino
			ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);

			// ejecutamos los sonidos del origen y del impacto en este caso
			ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

			// comprobamos que sonidos poner como impacto
			ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
			
			// comunicamos el impacto
			ComunicaImpacto_Bicho(m_InfoOrigen, m_InfoDisparo, pBicho);
			
		}
		else
		{
			DisparoFallado(pDescriptorPosTarget);
		}
	}

	/// <summary>
	/// On a hit against a dummy, the impact is delivered to the dummy's character.
	/// </summary>
	public override void DisparaDummy(
				CDummy pDummy,
				TDescriptorPosicion pDescriptorPosTarget = null)
	{
		// por defecto consideramos que da
		bool bDisparoDeChapuza = true;

		// comprobamos si hay que hacer el test de impacto
		if (pDescriptorPosTarget != null)
		{
			// comprobamos el impacto
			bDisparoDeChapuza = ArmaUtil.ArmaUtil_TestImpacto_Dummy(
					pDummy,
					pDescriptorPosTarget);
		}

		// indagamos el disparo de chapuza
		if (bDisparoDeChapuza)
		{
			// configuramos la informaci?n del origen
			ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);

			// configuramos la informaci?n del destino
			ArmaUtil.ArmaUtil_SetInfoDisparo_Dummy(m_InfoDisparo, pDummy);

			// ejecutamos los sonidos del origen y del impacto en este caso
			ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

			// comprobamos que sonidos poner como impacto
			ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

			// comunicamos el impacto
			ComunicaImpacto_Dummy(m_InfoOrigen, m_InfoDisparo, pDummy);
		}
		else
		{
			DisparoFallado(pDescriptorPosTarget);
		}
	}

	public override void DisparaDummyDeOtroEscenario(
				CDummy pDummy,
				TDescriptorPosicion pDescriptorPosTarget = null)
	{
		// comprobamos la elaboraci?n de impacto
		bool bDisparoDeChapuza = true;
		if (pDescriptorPosTarget != null)
		{
			bDisparoDeChapuza = ArmaUtil.ArmaUtil_TestImpacto_Dummy(pDummy, pDescriptorPosTarget);
		}
		
		if (bDisparoDeChapuza)
		{
			// configuramos la informaci?n del origen
			ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true);
	
			// configuramos la informaci?n del destino
			ArmaUtil.ArmaUtil_SetInfoDisparo_Dummy(m_InfoDisparo, pDummy);

			// ejecutamos los sonidos del origen y del impacto en este caso
			ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

			// comprobamos que sonidos poner como impacto
			ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
			
			// comunicamos el impacto
			ComunicaImpacto_Dummy(m_InfoOrigen, m_InfoDisparo, pDummy);
		}
		else
		{
			DisparoFallado(pDescriptorPosTarget);
		}
	}

		/// <summary>
		/// A miss still plays the origin and impact sounds, using the failed-shot data.
		/// </summary>
		public override void DisparoFallado(
				TDescriptorPosicion pDescriptorPosTarget)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);

		// configuramos la informaci?n del destino
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fallado(
				m_InfoDisparo,
				pDescriptorPosTarget);

		// ejecutamos los sonidos del origen y del impacto en este caso
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

		// comprobamos que sonidos poner como impacto
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}

	public override void DisparoFalladoEnOtroEscenario(
				TDescriptorPosicion pDescriptorPosTarget)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true);

		// configuramos la informaci?n del destino
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fallado(
				m_InfoDisparo,
				pDescriptorPosTarget);

		// ejecutamos los sonidos del origen y del impacto en este caso
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);

		// comprobamos que sonidos poner como impacto
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}

	/// <summary>
	/// On read, the fields are reset first. The order of origin, shot and sounds must match between
	/// write and read.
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
			if (_pRW.IsReading())
			{
				m_pRandom = new CRandom();
				m_pRandom.Init(m_pBicho.GetToken());
			}

			// info de disparo
			m_InfoOrigen.Serialise(_pRW);
			// These are skipped entirely when the base failed or IsOk is false.
			m_InfoDisparo.Serialise(_pRW);
			m_SonidosDisparo.Serialise(_pRW);
			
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
	private void ComunicaImpacto_Bicho(
				TAUT_InfoOrigen pInfoOrigen,
				TAUT_InfoDisparo pInfoDisparo,
				CBicho pBicho)
	{
		// creamos y dimensionamos el impacto segun la balas
		CImpacto pImpacto = new CImpacto();

		// configuramos el impacto en base a la bala que manejamos
		ConfiguraImpacto(pImpacto, pBicho);

		// comunicamos el impacto en el dummy correspondiente
		ArmaUtil.ArmaUtil_ComunicaImpacto(pInfoOrigen, pInfoDisparo, pImpacto);
	}

	private void ComunicaImpacto_Dummy(
				TAUT_InfoOrigen pInfoOrigen,
				TAUT_InfoDisparo pInfoDisparo,
				CDummy pDummy)
	{
		ComunicaImpacto_Bicho(m_InfoOrigen, pInfoDisparo, pDummy.GetBicho());
	}

	private string GetFogonazoRes()
	{
		int iNumRandoms = s_pszRandomFogonazo.Length;
		// Valid indices are 0 to Length-1. The array must stay non-empty, because Length 0 would
		// wrap (uint)(-1) to the maximum value.
		int iElem = (int)m_pRandom.GetRandUnsigned((uint)(iNumRandoms - 1), 0);

		// retornamos valor de la lista
		return s_pszRandomFogonazo[iElem];
	}

	/// <summary>
	/// Side 0 uses the allied rifle sound and side 1 the German rifle sound. Any other side gets 0,
	/// which means no physical sound.
	/// </summary>
	private uint GetSonidoDisparo(CBicho pBicho)
	{
		uint uiSonido = 0;

		// comprobamos
		if (pBicho.GetTipoBando() == 0u)
		{
			uiSonido = SHOOT.Aliado_GetFliRifle();
		}
		else if (pBicho.GetTipoBando() == 1u)
		{
			uiSonido = SHOOT.Aleman_GetFliRifle();
		}

		// retornamos el resultado
		return uiSonido;
	}

	//////////////////////////////////////////////////////////////////
	private void GetDanioEspecifico(CBicho pBicho, ref bool pbDanioEspecifico, ref uint puDanioEspecifico)
	{
		// This always reports no specific damage, so every caller falls back to the default impact
		// damage.
		pbDanioEspecifico = false;
		puDanioEspecifico = 0;
	}

	/// <summary>
	/// This overload is for callers that only need the flag; the damage value is dropped.
	/// </summary>
	private void ConfiguraImpacto(CImpacto pImpacto, CBicho pBicho, out bool pbHayDanioEspecifico)
	{
		uint uUnusedDanyo;
		ConfiguraImpacto(pImpacto, pBicho, out pbHayDanioEspecifico, out uUnusedDanyo);
	}

	private void ConfiguraImpacto(CImpacto pImpacto, CBicho pBicho)
	{
		uint uUnusedDanyo;
		bool bUnsuedDamageBool;
		ConfiguraImpacto(pImpacto, pBicho, out bUnsuedDamageBool, out uUnusedDanyo);
	}

	/// <summary>
	/// The impact type is set before the damage, so that SetDano overrides the type's default
	/// damage. The damage is applied only when the flag is true.
	/// </summary>
	private void ConfiguraImpacto(
					CImpacto pImpacto,
					CBicho pBicho,
					out bool pbHayDanioEspecifico,
					out uint puDanioEspecifico)
	{
		// comprobamos el danio especifico
		bool bDanioEspecifico = false;
		uint uiDanio = 0;
		GetDanioEspecifico(m_pBicho, ref bDanioEspecifico, ref uiDanio);

		// Cargamos el impacto.
		pImpacto.Set(CImpacto.TTipoImpacto.RIFLECORTO);

		// comprobamos el danio especifico
		if (bDanioEspecifico)
		{
			// configuramos el danio especifico
			pImpacto.SetDano((int)uiDanio);
		}

		// seteamos el danio especifico
		pbHayDanioEspecifico = bDanioEspecifico;
		puDanioEspecifico = uiDanio;
	}
	//////////////////////////////////////////////////////////////////

	private int miSav(ISavRW _pRW)
	{
		// serializamos el random si estaba ya inicializad0
		if (_pRW.savType(m_pRandom != null))
		{
			// On read, the saved flag decides whether a generator is created before it is filled.
			if(_pRW.IsReading())
				m_pRandom = new CRandom();

			// serializamos el random
			m_pRandom.Serialise(_pRW);
		}

		// retornamos ok
		return Base.RET_OK;
	}

	protected void BorraVars()
	{
		base.BorraVars();

		// info del disparo
		ArmaUtil.ArmaUtil_SetInfoOrigen_Null(m_InfoOrigen);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Null(m_InfoDisparo);

		// info de sonido
		ArmaUtil.ArmaUtil_SetSonidosDisparo_Null(m_SonidosDisparo);

		// miscelanea
		m_pRandom = null;
		// Nulling the flash reference here does not destroy it. LiberaVars destroys it first.
		m_pVSG_Fogonazo = null;
	}

	protected void LiberaVars()
	{
		// miscelanea
		m_pRandom = null;
		// The flash effect must be destroyed before BorraVars nulls the reference. Otherwise it
		// could no longer be released.
		ArmaUtil.ArmaUtil_DestruyeFogonazoFX(ref m_pVSG_Fogonazo);

		// borramos casi todo
		BorraVars();

		// llamamos a la base
		base.LiberaVars();
	}
}
