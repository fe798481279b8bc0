//
// Clase encapsulada del ARP?N.
//

public class CShootArpon : CShoot
{
	// Miscelanea
	private CRandom m_pRandom;

	// Informaci?n de disparo
	private TAUT_InfoOrigen m_InfoOrigen = new TAUT_InfoOrigen();
	private TAUT_InfoDisparo m_InfoDisparo = new TAUT_InfoDisparo();
	
	// Informaci?n de sonido
	private TAUT_SonidosDisparo m_SonidosDisparo = new TAUT_SonidosDisparo();

	/// <summary>
	/// Constructor clears every field so that an instance is in the null state before Init is ever
	/// called.
	/// </summary>
	public CShootArpon()
	{
		// This calls the class's own BorraVars, which also resets the base part through
		// base.BorraVars.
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
			// Logical sound identifiers are four-character codes packed by STR2FLI. They are set
			// only when base.Init succeeded, so a failed Init leaves the null sounds from
			// BorraVars.
			m_SonidosDisparo.uSonidoLogico_Fogueo = Base.STR2FLI('F','O','G','U');
			m_SonidosDisparo.uSonidoLogico_Disparo = Base.STR2FLI('D','I','S','P');
			m_SonidosDisparo.uSonidoLogico_Ping = Base.STR2FLI('P','I','N','G');
		}

		// creamos el generador de random
		m_pRandom = new CRandom();
		// The random generator is seeded from the character's token. It is created even when
		// base.Init failed, so a later Serialise can still write it.
		m_pRandom.Init(pBicho.GetToken());

		// retornamos el error sucedido
		return iRes;
	}

	/// <summary>
	/// Derived variables are released before base.End, so the shot data never outlives the base
	/// state it refers to.
	/// </summary>
	public override void End()
	{
		// liberamos las variables de la clase
		LiberaVars();

		// llamamos a la base de la clase
		base.End();
	}

	/// <summary>
	/// The harpoon has no per-frame work. Every shot resolves at the moment it is requested.
	/// </summary>
	public override void Run()
	{
	}

	/// <summary>
	/// The harpoon's blank shot only records origin and blank shot data. Unlike the rifle, it plays
	/// no sound and sends no notification.
	/// </summary>
	public override void DisparaFogueo()
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);

		// configuramos la informaci?n del disparo
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo);
	}

	/// <summary>
	/// The shot data must be filled before CheckDisparoDeFogueo runs, because that check reads
	/// m_InfoDisparo. The bullet is then reported to the character's own scene with no specific
	/// damage (false, 0).
	/// </summary>
	public override void DisparaPos(TVector3 pDest)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);

		// info del disparo
		ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, m_pBicho.m_nEscenario);

		// comprobamos si hay un disparo de fogueo
		bool bDisparoDeFogueo = ArmaUtil.ArmaUtil_CheckDisparoDeFogueo(m_InfoDisparo);

		// comunicamos un mensaje de m?quina al escenario
		int iEscenario = m_pBicho.m_nEscenario;

		// comunicamos el disparo
		ArmaUtil.ArmaUtil_NotificaBalaEnPos(
				m_pBicho,
				m_InfoOrigen.bAsomadoOrigen,
				CImpacto.TTipoImpacto.ARPON,
				bDisparoDeFogueo,
				pDest,
				iEscenario,
				false,
				0u);
	}



	// por el disparo del jugador
	public override void DisparaPosFogueo(TVector3 pDest)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, false);

		// info del disparo
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo, pDest, m_pBicho.m_nEscenario);
	}

	/// <summary>
	/// The origin is marked as coming from another scene (true), and the target scene is the one
	/// passed in, not the character's own scene.
	/// </summary>
	public override void DisparaPosDeOtroEscenario(TVector3 pDest, int iEscenario)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true);

		// info del disparo
		ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, iEscenario);
	
		// comprobamos si hay un disparo de fogueo
		bool bDisparoDeFogueo = ArmaUtil.ArmaUtil_CheckDisparoDeFogueo(m_InfoDisparo);

		// notificamos la bala
		ArmaUtil.ArmaUtil_NotificaBalaEnPos(
				m_pBicho,
				m_InfoOrigen.bAsomadoOrigen,
				CImpacto.TTipoImpacto.ARPON,
				bDisparoDeFogueo,
				pDest,
				iEscenario,
				false,
				0u);
	}



	// por el disparo del jugador
	public override void DisparaPosFogueoDeOtroEscenario(TVector3 pDest, int iEscenario)
	{
		// configuramos la informaci?n del origen
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, true);

		// info del disparo
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo, pDest, iEscenario);
	}



	/// <summary>
	/// With no target descriptor the shot always hits. With a descriptor, the hit test decides. A
	/// miss falls through to DisparoFallado with the same descriptor, which may be null only when
	/// the test was skipped.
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
			
			// comunicamos el impacto
			ComunicaImpacto_Bicho(m_InfoOrigen, m_InfoDisparo, pBicho);
		}
		else
		{
			// A miss fills the shot data as failed but reports no impact.
			DisparoFallado(pDescriptorPosTarget);
		}
	}

	/// <summary>
	/// This is the same flow as DisparaBicho, except that the origin is flagged as being in another
	/// scene.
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
			
			// comunicamos el impacto
			ComunicaImpacto_Bicho(m_InfoOrigen, m_InfoDisparo, pBicho);
			
		}
		else
		{
			DisparoFallado(pDescriptorPosTarget);
		}
	}

	/// <summary>
	/// This mirrors DisparaBicho for a dummy. A hit is resolved through the dummy's character in
	/// ComunicaImpacto_Dummy.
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

			// comunicamos el impacto
			ComunicaImpacto_Dummy(m_InfoOrigen, m_InfoDisparo, pDummy);
		}
		else
		{
			DisparoFallado(pDescriptorPosTarget);
		}
	}

	/// <summary>
	/// This records the origin and the failed-shot data only. The harpoon plays no miss sound.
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
	}

	/// <summary>
	/// On read, the fields are reset first so that stale shot data cannot mix with loaded data. The
	/// order of origin, shot and sounds must match between write and read.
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
			// Shot fields are serialised only when the base succeeded and the object reports IsOk.
			// Otherwise the stream holds base data only.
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
		pImpacto.Set(CImpacto.TTipoImpacto.ARPON);

		// comunicamos el impacto en el dummy correspondiente
		ArmaUtil.ArmaUtil_ComunicaImpacto(pInfoOrigen, pInfoDisparo, pImpacto);
	}

	private void ComunicaImpacto_Dummy(
				TAUT_InfoOrigen pInfoOrigen,
				TAUT_InfoDisparo pInfoDisparo,
				CDummy pDummy)
	{
		// A dummy has no impact path of its own; the impact goes to the character it wraps.
		ComunicaImpacto_Bicho(pInfoOrigen, pInfoDisparo, pDummy.GetBicho());
	}

	/// <summary>
	/// Side 0 gets sound 0, meaning no physical shot sound. Side 1 gets the German harpoon sound.
	/// Any other side value also yields 0.
	/// </summary>
	private uint GetSonidoDisparo(CBicho pBicho)
	{
		uint uiSonido = 0;

		// comprobamos
		if (pBicho.GetTipoBando() == 0u)
		{
			; // no suena ninguno
		}
		else if (pBicho.GetTipoBando() == 1u)
		{
			uiSonido = SHOOT.Aleman_GetFliArpon();
		}

		// retornamos el resultado
		return uiSonido;
	}

	/// <summary>
	/// A flag saying whether the generator exists is written first. On read, that flag decides
	/// whether a generator is created and then filled.
	/// </summary>
	private int miSav(ISavRW _pRW)
	{
		// serializamos el random si estaba ya inicializado
		if (_pRW.savType(m_pRandom != null))
		{
			if (_pRW.IsReading())
				m_pRandom = new CRandom();

			// serializamos el random
			m_pRandom.Serialise(_pRW);
		}

		// retornamos ok
		return Base.RET_OK;
	}

	/// <summary>
	/// m_pRandom is nulled here as well, so Init must run again before anything uses the generator.
	/// </summary>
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
	}

	/// <summary>
	/// The derived variables are cleared before base.LiberaVars, in the reverse order of
	/// construction.
	/// </summary>
	protected void LiberaVars()
	{
		// miscelanea
		m_pRandom = null;

		// borramos casi todo
		BorraVars();

		// llamamos a la base
		base.LiberaVars();
	}
}
