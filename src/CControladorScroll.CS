using UnityEngine;                           

public class CControladorScroll
{
	//Estados del menu
	private const int ABIERTO = 0;
	private const int CERRADO = 1;
	private const int ABRIENDOSE = 2;
	private const int CERRANDOSE = 3;

	public CControladorScroll()
	{
		m_bOk = false;
	}

	public int Init(CMsb pmsbControladorScroll)
	{
		int nError = 0;

		End();

		BorraVars();

		string sTemp = pmsbControladorScroll.FindKeyedStr("ID", "");
		m_Token.SetString(aString: sTemp);

		//Offset de posicion del scroll
		pmsbControladorScroll.FindKeyedVectorI2("OFFSET", ref m_VectorScroll);
		m_iPasosIntermedios = pmsbControladorScroll.FindKeyedInt("PASOS", 1);
		m_iTimerEntrePasos = pmsbControladorScroll.FindKeyedInt("TIMER", 0);

		if(nError == 0)
		{
			//Ha ido bien la inicializacion
			m_bOk = true;
		}
		else
		{
			LiberaVars();
		}

		if(!IsOk())
		{
			return 1;
		}

		return 0;
	}

	public void End()
	{
		if(m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public TVectorI2 GetOffset()
	{
		TVectorI2 rVector;

		rVector = new TVectorI2();

		//A tener en cuenta si queremos interfaz en X flip
		TVectorI2 rScrollAux = 
			m_VectorScroll;
		if(m_bInterfazXFlip)
		{
			rScrollAux.x = -rScrollAux.x;
		}

		switch(m_iModo)
		{
			case ABIERTO:
				rVector.x = 0;
				rVector.y = 0;
				break;
			case CERRADO:
				rVector.x = rScrollAux.x;
				rVector.y = rScrollAux.y;
				break;
			case ABRIENDOSE:
			case CERRANDOSE:
				rVector.x = rScrollAux.x / m_iPasosIntermedios * m_iPasoIntermedioActual;
				rVector.y = rScrollAux.y / m_iPasosIntermedios * m_iPasoIntermedioActual;
				break;
		}

		return rVector;
	}

	public void Abrete()
	{
		m_iTickSinNotificacionAbrete = 25;		//Valor a negociar
	}

	public void Run()
	{
		if(m_iTickSinNotificacionAbrete != 0)
		{
			m_iTickSinNotificacionAbrete--;
		}

		switch (m_iModo)
		{
			case ABIERTO:
				if( !m_bFija && m_iTickSinNotificacionAbrete == 0)
				{
					m_iModo = CERRANDOSE;
					m_iTimerActual = 0;
					m_iPasoIntermedioActual = 0;
					m_bHaCambiado = true;
				}
				break;

			case CERRADO:
				if( !m_bFija && m_iTickSinNotificacionAbrete != 0)
				{
					m_iModo = ABRIENDOSE;
					m_iTimerActual = 0;
					m_iPasoIntermedioActual = m_iPasosIntermedios;
					m_bHaCambiado = true;
				}
				break;

			case ABRIENDOSE:
				if(m_iTickSinNotificacionAbrete != 0)
				{
					m_iTimerActual++;

					if(m_iTimerActual >= m_iTimerEntrePasos)
					{
						m_iPasoIntermedioActual--;
						
						if(m_iPasoIntermedioActual <= 0)
						{
							m_iModo = ABIERTO;
						}

						m_iTimerActual = 0;

						m_bHaCambiado = true;
					}
				}
				else
				{
					m_iModo = CERRANDOSE;
					m_bHaCambiado = true;
				}
				break;

			case CERRANDOSE:
				if(m_iTickSinNotificacionAbrete == 0)
				{
					m_iTimerActual++;
					
					if(m_iTimerActual >= m_iTimerEntrePasos)
					{
						m_iPasoIntermedioActual++;
						
						if(m_iPasoIntermedioActual >= m_iPasosIntermedios)
						{
							m_iModo = CERRADO;
						}

						m_iTimerActual = 0;

						m_bHaCambiado = true;
					}
				}
				else
				{
					m_iModo = ABRIENDOSE;
					m_bHaCambiado = true;
				}
				break;
		}
	}

	public bool HaCambiado()
	{
		bool bHaCambiadoAux;

		bHaCambiadoAux = m_bHaCambiado;
		m_bHaCambiado = false;
		
        return bHaCambiadoAux;
	}

	public void SetInterfazXFlip(bool bInterfazXFlip)
	{
		m_bInterfazXFlip = bInterfazXFlip;
	}

	public void SwitchFija()
	{
		m_bFija = !m_bFija;
		m_bHaCambiado = true;
	}

	/**
	* Abre o cierra el menu manualmente y lo deja abierto o cerrado
	* <p>
	*/
	public void SwitchEstado()
	{
		switch (m_iModo)
		{
			case ABIERTO:
			case ABRIENDOSE:
				m_iModo = CERRADO;
				m_iTimerActual = 0;
				m_iPasoIntermedioActual = m_iPasosIntermedios;
				break;
			case CERRADO:
			case CERRANDOSE:
				m_iModo = ABIERTO;
				m_iTimerActual = 0;
				m_iPasoIntermedioActual = 0;
				break;
		}
		m_bFija = true;
		m_bHaCambiado = true;
	}

	public string GetToken()
	{
		return m_Token.GetString();
	}

	public int Serialise(ISavRW _pRW)
	{
		m_Token.Serialise(_pRW: _pRW);

		m_iTickSinNotificacionAbrete = _pRW.savType(m_iTickSinNotificacionAbrete);

		m_VectorScroll = _pRW.savType(m_VectorScroll);
		m_iPasosIntermedios = _pRW.savType(m_iPasosIntermedios);
		m_iTimerEntrePasos = _pRW.savType(m_iTimerEntrePasos);
		m_iTimerActual = _pRW.savType(m_iTimerActual);
		m_iPasoIntermedioActual = _pRW.savType(m_iPasoIntermedioActual);

		m_bInterfazXFlip = _pRW.savType(m_bInterfazXFlip);

		m_iModo = _pRW.savType(m_iModo);
		m_bHaCambiado = _pRW.savType(m_bHaCambiado);

		m_bFija = _pRW.savType(m_bFija);

		return 0;
	}

	private void BorraVars()
	{
		m_iModo = CERRADO;
		m_iTickSinNotificacionAbrete = 0;

		m_iPasosIntermedios = 1;
		m_iTimerEntrePasos = 0;
		m_iTimerActual = 0;
		m_iPasoIntermedioActual = 0;

		m_bHaCambiado = false;
		m_bInterfazXFlip = false;

		m_bFija = true;
	}

	private void LiberaVars()
	{
	}


	//		Propiedades

	//	<summary>
	//	TRUE si se ha sido inicializado correctamente y se puede usar
	//	</summary>
	private bool m_bOk;


	/**
	*	Token del menú
	*/
	private CToken m_Token = new CToken();

	/**
	*	Estado del menú
	*/
	private int m_iModo;


	/**
	*	Ticks que quedan desde la última llamada a Abrete
	*/
	private int m_iTickSinNotificacionAbrete;


	/**
	*	El VecScroll de mover el menú traslúcido de ítems
	*/
	private TVectorI2 m_VectorScroll;


	/**
	*	Pasos que dará el menu al cerrarse
	*/
	private int m_iPasosIntermedios;


	/**
	*	Número de ticks entre cada paso
	*/
	private int m_iTimerEntrePasos;


	/**
	*	Tick actual del timer
	*/
	private int m_iTimerActual;


	/**
	*	Número de paso actual
	*/
	private int m_iPasoIntermedioActual;


	/**
	*	TRUE si el menú se ve desde una interfaz en X flip
	*/
	private bool m_bInterfazXFlip;


	/**
	*	TRUE si ha cambiado el estado
	*/
	private bool m_bHaCambiado;


	private bool m_bFija;
}
