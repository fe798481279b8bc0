public class CContenedor : ISavRWSerialise
{
	public CContenedor()
	{
		m_bOk = false;
	}

	public int Init(CBicho pBicho)
	{
		BorraVars();

		m_pBichoPropietario = pBicho;

		m_bOk = true;

		return 0;
	}

	public void End()
	{
		if(m_bOk)
		{
			LiberaVars();
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public void Run()
	{
		TInfoBichoContenido	pInfoBicho;

		if(m_ListaBichosContenidos.Cuenta() != 0)
		{
			m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);
			
            while(!m_ListaBichosContenidos_iter.IsAtEnd)
			{
				pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;

				// El bicho que esta aqui
				// Lo actualizaremos en consecuencia solo necesitan estar cargados
				// los bichos de un sector inicialmente
				if(pInfoBicho.pBicho.ActualizaPosicionEnContenedor())
				{
					CBicho		pBichoPropietario;
					TVector3	vPropietarioPos;
					TSector		pPropietarioSector;
					int			nEscenarioPropietario;
					
					pBichoPropietario = m_pBichoPropietario;
					vPropietarioPos = pBichoPropietario.GetPos();
					pPropietarioSector = pBichoPropietario.GetSector();
					nEscenarioPropietario = pBichoPropietario.m_nEscenario;

					pInfoBicho.pBicho.Transfer(nEscenarioPropietario, vPropietarioPos, pPropietarioSector);
				}
				
                // El siguiente...
				m_ListaBichosContenidos_iter++;
			}

			m_ListaBichosContenidos_iter.End();
		}
	}

	public int InsertaBicho(CBicho pBicho)
	{
		// Se crea el nodo con la info.
		TInfoBichoContenido	pInfoBicho = new TInfoBichoContenido();

		pInfoBicho.pBicho = pBicho;

		pInfoBicho.EstadoActualEnListas.CopyFrom(aSrc: pBicho.GetEstadoListas());

		pInfoBicho.uFlags = 0u;

		// El bicho se saca de listas
		// Aunque ponemos el flag de UPDATEAR_AL_EXTRAER_LISTAS
		// ya que de revivir, se hara afuera    
		Globals.g_pMundo.SacaBichoDeListas(pElBicho: pBicho, uListas: 511u, bComunicaErrorSoloEnProcesoDeCarga: false);

		pBicho.SetBichoContenedorEnElQueEsta(pBichoEnElQueEstoyContenido: m_pBichoPropietario);
		pBicho.SetPintable(bPintable: false);

		// El nuevo nodo se inserta en la lista.
		m_ListaBichosContenidos.Inserta(_t: pInfoBicho);

		return 0;
	}

	public int SacaBichoEnPos(CBicho pBicho, TVector3 Pos, TSector pSector, int iEscenario)
	{
		TInfoBichoContenido pInfoBicho;

		pInfoBicho = BuscaInfoBichoContenido(pBicho: pBicho);
        if(pInfoBicho != null && 
		   (pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u
		   ) 
        {
			m_ListaBichosContenidos.Saca(_t: pInfoBicho);

			// El bicho se saca de listas?? no parece
			// relacionarlo con su propietario.
			pBicho.SetBichoContenedorEnElQueEsta(pBichoEnElQueEstoyContenido: null);

			// El bicho recupera su posicion y sector, no estamos seguros de que vaya a estar
			// en el estado que estaba antes de meterlo en el contenedor
			pBicho.Transfer(iEscenario, Pos, pSector);
			pBicho.SetPintable(bPintable: true);

			uint uFlagsListas = pInfoBicho.EstadoActualEnListas.GetFlags();

			// Fix para que podamos coger objetos dentro del HQ de México
			// Para ello primero sacaremos el objeto de la listas y luego volveremos a meterlo en ellas
			// Esto no tiene mucho sentido a priori, porque para cogerlo necesitamos meterlo en listas y tener acceso
			// a él, pero podría darse el caso de que al meter el objeto en listas no fuera posible acceder a él
			// (invisible, etc).
			if(MapData.Instance().GetMapID() == MapData.MapID.IS && 
			   pBicho.GetToken() == "PILOTO_ALIADO" && 
			   pSector.GetIdentificador() == 0x65d
			   ) 
            {
				Globals.g_pMundo.SacaBichoDeListas(pElBicho: pInfoBicho.pBicho, uListas: uFlagsListas, 
					bComunicaErrorSoloEnProcesoDeCarga: false);
			}

			Globals.g_pMundo.MeteBichoEnListas(pElBicho: pInfoBicho.pBicho, uListas: uFlagsListas,
				bComunicaErrorSoloEnProcesoDeCarga: false);

			//El bicho se desinserta de la lista y hay que borrarlo
			pInfoBicho = null;
		}
		return 0;
	}

	public int SacaBichoSinPos(CBicho pBicho)
	{
		TInfoBichoContenido pInfoBicho;

		pInfoBicho = BuscaInfoBichoContenido(pBicho: pBicho);
		if(pInfoBicho != null &&
		   (pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u
		   ) 
        {
			m_ListaBichosContenidos.Saca(_t: pInfoBicho);
			pBicho.SetBichoContenedorEnElQueEsta(pBichoEnElQueEstoyContenido: null);

			pInfoBicho = null;
		}
		return 0;
	}

	public int TransfiereAOtro(CContenedor pContenedor, CBicho pBicho)
	{
		TInfoBichoContenido pInfoBicho;
		int iResult;

		pInfoBicho = BuscaInfoBichoContenido(pBicho: pBicho);
		if(null != pInfoBicho &&
		   (pInfoBicho.uFlags & (uint) TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u
		   ) 
        {
			m_ListaBichosContenidos.Saca(pInfoBicho);
			pInfoBicho.pBicho.SetBichoContenedorEnElQueEsta(null);

			iResult = pContenedor.TransfiereDeOtro(pInfoBicho: pInfoBicho);
		}
		else
			iResult = 1;
		return iResult;
	}

	//	<summary>
	//	Devuelve si hay o no un bicho específico en un sitio.
	//	</summary>
	//	<param name="Tipo">Tipo del bicho que se usa como parámetro de búsqueda.</param>
	//	<returns>TRUE en caso afirmativo, FALSE en caso contrario.</returns>
	public bool CompruebaHayAlgunBichoDeTipo(TipoBicho Tipo)
	{
		return null != GetBichoDeTipo(Tipo: Tipo, pBichoAIgnorar: null);
	}

	//	<summary>
	//	Devuelve si hay o no un traje de un tipo concreto en este contenedor.
	//	</summary>
	//	<param name="Tipo">Tipo del traje que buscar.</param>
	//	<returns>TRUE en caso afirmativo, FALSE en caso contrario.</returns>
	public bool CompruebaHayAlgunTrajeDeTipo(TTipoTraje Tipo)
	{
		return null != GetTrajeDeTipo(Tipo: Tipo, pBichoAIgnorar: null);
	}

	//	<summary>
	//	Devuelve si hay o no un trajes con un rango determinado.
	//	</summary>
	//	<param name="Rango">Rango del uniforme que buscar.</param>
	//	<returns>TRUE en caso afirmativo, FALSE en caso contrario.</returns>
	public bool CompruebaHayAlgunUniformeDeRango(int Rango)
	{
		return null != GetUniformeDeRango(Rango: Rango, pBichoAIgnorar: null);
	}

	public uint GetNumBichos()
	{
		TInfoBichoContenido		pInfoBicho;
		uint					uNumBichos;

		m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		uNumBichos = 0u;

		while(!m_ListaBichosContenidos_iter.IsAtEnd) 
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if((pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u) 
            {
				uNumBichos++;
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();

		return uNumBichos;
	}

	public uint GetNumBichosVivos()
	{
		uint					uNumBichos;
		TInfoBichoContenido		pInfoBicho;

		m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		uNumBichos = 0u;

		while(!m_ListaBichosContenidos_iter.IsAtEnd)
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if((pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u &&
			   !pInfoBicho.pBicho.EstaMuertoOMuriendo()
			   ) 
            {
				uNumBichos++;
			}
			
            // El siguiente...
            m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();

		return uNumBichos;
	}

	public int GetNumBichosDeTipo(TipoBicho Tipo)
    {
		TInfoBichoContenido		pInfoBicho;
		int 					iNumBichos;
		
        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		iNumBichos = 0;

		while(!m_ListaBichosContenidos_iter.IsAtEnd)
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if(pInfoBicho.pBicho.GetTipoBicho() == Tipo && 
			   (pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u
			   )
			{
				iNumBichos++;
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();
		return iNumBichos;
	}

	public uint GetPesoEnGramosTotal()
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;
		uint					uPesoEnGramos;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		uPesoEnGramos = 0u;

		while(!m_ListaBichosContenidos_iter.IsAtEnd)
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			pBicho = pInfoBicho.pBicho;
			uPesoEnGramos += pBicho.GetPesoEnGramos();

			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();

		return uPesoEnGramos;
	}

	public bool HayMenosDeNGramos(uint uNGramos)
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;
		uint					uPesoEnGramos;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		uPesoEnGramos = 0u;

		while(!m_ListaBichosContenidos_iter.IsAtEnd &&
			  uPesoEnGramos < uNGramos
			  )
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			pBicho = pInfoBicho.pBicho;
			uPesoEnGramos += pBicho.GetPesoEnGramos();

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();
		return uPesoEnGramos < uNGramos;
	}

	//	<summary>
	//	Busca un bicho con el tipo de bicho correspondiente.
	//	</summary>
	//	<param name="Tipo">Tipo de Bicho que se usa como parámetro de búsqueda.</param>
	//	<param name="pBichoAIgnorar">Puntero al bicho que NO se desea encontrar.</param>
	//	<returns>El puntero al bicho correspondiente.</returns>
	public CBicho GetBichoDeTipo(TipoBicho Tipo, CBicho pBichoAIgnorar = null)
    {
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;

		m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		pBicho = null;

		while(!m_ListaBichosContenidos_iter.IsAtEnd &&
			  pBicho == null
			  ) 
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if(pInfoBicho.pBicho.GetTipoBicho() == Tipo && 
			   (pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u 
			   )
			{
				if(null == pBichoAIgnorar || pInfoBicho.pBicho != pBichoAIgnorar)
				{
					pBicho = pInfoBicho.pBicho;
				}
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();
		return pBicho;
	}

	public CBicho GetTrajeDeTipo(TTipoTraje Tipo, CBicho pBichoAIgnorar = null)
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		pBicho = null;

		while(!m_ListaBichosContenidos_iter.IsAtEnd &&
			  pBicho == null
			  ) 
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if((pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u &&
			   pInfoBicho.pBicho.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO
			   ) 
			{
				if(null == pBichoAIgnorar || pInfoBicho.pBicho != pBichoAIgnorar)
				{
					TInfoTraje	pInfoTraje;

					pInfoTraje = (TInfoTraje)pInfoBicho.pBicho.GetInfoEspecial();
					if(pInfoTraje.TipoTraje == Tipo)
					{
						pBicho = pInfoBicho.pBicho;
					}
				}
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();
		return pBicho;
	}

	public CBicho GetUniformeDeRango(int Rango, CBicho pBichoAIgnorar = null)
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		pBicho = null;

		while(!m_ListaBichosContenidos_iter.IsAtEnd &&
			  pBicho == null
			  ) 
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if(pInfoBicho.pBicho.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO &&
			   (pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u
			   ) 
			{
				TInfoTraje	pInfoTraje;

				pInfoTraje = (TInfoTraje)pInfoBicho.pBicho.GetInfoEspecial();
				if(pInfoTraje.TipoTraje == TTipoTraje.UNIFORME && pInfoTraje.RangoTraje == Rango)
				{
					if(null == pBichoAIgnorar || pInfoBicho.pBicho != pBichoAIgnorar)
					{
						pBicho = pInfoBicho.pBicho;
					}
				}
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();
		return pBicho;
	}

	//	<summary>
	//	Busca el primer bicho de la lista.
	//	</summary>
	//	<returns>El primer bicho o NULL en caso contrario.</returns>
	public CBicho GetPrimerBicho()
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		pBicho = null;
		
        while(!m_ListaBichosContenidos_iter.IsAtEnd && pBicho == null)
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if((pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u) 
            {
				pBicho = pInfoBicho.pBicho;
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();

		return pBicho;
	}

	public CBicho GetArmaConMunicion(TTipoArma Tipo, CBicho pBichoAIgnorar = null, bool bConMunicionLimitada = false)
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;
		TipoBicho				TipoBichoAuxiliar;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		pBicho = null;
		TipoBichoAuxiliar = TipoBicho.TPB_NULL;
		
        switch(Tipo)
		{
			case TTipoArma.ARMA_PISTOLA: 
				TipoBichoAuxiliar = TipoBicho.TPB_PISTOLA; 
				break;

			case TTipoArma.ARMA_RIFLECORTO: 
				TipoBichoAuxiliar = TipoBicho.TPB_RIFLE; 
				break;

			case TTipoArma.ARMA_METRALLETA: 
				TipoBichoAuxiliar = TipoBicho.TPB_METRALLETA; 
				break;

			case TTipoArma.ARMA_BAZOOKA: 
				TipoBichoAuxiliar = TipoBicho.TPB_BAZOOKA; 
				break;

			case TTipoArma.ARMA_ARPON: 
				TipoBichoAuxiliar = TipoBicho.TPB_ARPON; 
				break;

			case TTipoArma.ARMA_TIRACHINAS: 
				TipoBichoAuxiliar = TipoBicho.TPB_TIRACHINAS; 
				break;
		}

		while(!m_ListaBichosContenidos_iter.IsAtEnd && pBicho == null)
		{ 
			CBicho		pBichoAuxiliar;

			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			pBichoAuxiliar = pInfoBicho.pBicho;
			if((pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u && 
			   pBichoAuxiliar.GetTipoBicho() == TipoBichoAuxiliar
			   )
			{
				TInfoArma	pInfoArma;

				pInfoArma = (TInfoArma)pBichoAuxiliar.GetInfoEspecial();
				if(pInfoArma.uNumBalas > 0u) 
				{
					if(!bConMunicionLimitada || 32000u != pInfoArma.uNumBalas)
					{
						if(null == pBichoAIgnorar || pBichoAuxiliar != pBichoAIgnorar)
						{
							pBicho = pBichoAuxiliar;
						}
					}
				}
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();

		return pBicho;
	}

	public CBicho GetArmaConMunicionLimitada(TTipoArma Tipo, CBicho pBichoAIgnorar = null)
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;
		TipoBicho				TipoBichoAuxiliar;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		pBicho = null;
		TipoBichoAuxiliar = TipoBicho.TPB_NULL;
		
        switch(Tipo)
		{
			case TTipoArma.ARMA_PISTOLA: 
				TipoBichoAuxiliar = TipoBicho.TPB_PISTOLA; 
				break;

			case TTipoArma.ARMA_RIFLECORTO: 
				TipoBichoAuxiliar = TipoBicho.TPB_RIFLE; 
				break;

			case TTipoArma.ARMA_METRALLETA: 
				TipoBichoAuxiliar = TipoBicho.TPB_METRALLETA; 
				break;

			case TTipoArma.ARMA_BAZOOKA: 
				TipoBichoAuxiliar = TipoBicho.TPB_BAZOOKA; 
				break;

			case TTipoArma.ARMA_ARPON: 
				TipoBichoAuxiliar = TipoBicho.TPB_ARPON; 
				break;

			case TTipoArma.ARMA_TIRACHINAS: 
				TipoBichoAuxiliar = TipoBicho.TPB_TIRACHINAS; 
				break;

			case TTipoArma.ARMA_RIFLE: 
				TipoBichoAuxiliar = TipoBicho.TPB_RIFLEFRANCO; 
				break;

			default:
				break;
		}
		
        while(!m_ListaBichosContenidos_iter.IsAtEnd && pBicho == null)
		{ 
			CBicho		pBichoAuxiliar;

			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			pBichoAuxiliar = pInfoBicho.pBicho;
			if(null == pBichoAIgnorar || pBichoAuxiliar != pBichoAIgnorar)
            {
				if((pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u && 
				   pBichoAuxiliar.GetTipoBicho() == TipoBichoAuxiliar 
				   ) 
				{
					TInfoArma	pInfoArma;

					pInfoArma = (TInfoArma)pBichoAuxiliar.GetInfoEspecial();
					if(32000u != pInfoArma.uNumBalas)
					{
						pBicho = pBichoAuxiliar;
					}
				}
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();
		return pBicho;
	}

	public CBicho GetArmaConMunicionIlimitada(TTipoArma Tipo, CBicho pBichoAIgnorar = null)
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;
		TipoBicho				TipoBichoAuxiliar;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		pBicho = null;
		TipoBichoAuxiliar = TipoBicho.TPB_NULL;
		
        switch(Tipo)
		{
			case TTipoArma.ARMA_PISTOLA: 
				TipoBichoAuxiliar = TipoBicho.TPB_PISTOLA; 
				break;

			case TTipoArma.ARMA_RIFLECORTO: 
				TipoBichoAuxiliar = TipoBicho.TPB_RIFLE; 
				break;

			case TTipoArma.ARMA_METRALLETA: 
				TipoBichoAuxiliar = TipoBicho.TPB_METRALLETA; 
				break;

			case TTipoArma.ARMA_BAZOOKA: 
				TipoBichoAuxiliar = TipoBicho.TPB_BAZOOKA; 
				break;

			case TTipoArma.ARMA_ARPON: 
				TipoBichoAuxiliar = TipoBicho.TPB_ARPON; 
				break;

			case TTipoArma.ARMA_TIRACHINAS: 
				TipoBichoAuxiliar = TipoBicho.TPB_TIRACHINAS; 
				break;

			case TTipoArma.ARMA_RIFLE: 
				TipoBichoAuxiliar = TipoBicho.TPB_RIFLEFRANCO;
				break;

			default:
				break;
		}

		while(!m_ListaBichosContenidos_iter.IsAtEnd && pBicho == null)
		{ 
			CBicho		pBichoAuxiliar;

			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			pBichoAuxiliar = pInfoBicho.pBicho;
			if(null == pBichoAIgnorar || pBichoAuxiliar != pBichoAIgnorar)
            {
				if((pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u && 
				   pBichoAuxiliar.GetTipoBicho() == TipoBichoAuxiliar &&
				   ((TInfoArma)pBichoAuxiliar.GetInfoEspecial()).uNumBalas == 32000u
				   ) 
				{
					pBicho = pBichoAuxiliar;
				}
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();
		return pBicho;
	}

	public CBicho GetCargadorDeTipo(TTipoArma TipoCargador, CBicho pBichoAIgnorar = null)
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		pBicho = null;
		
        while(!m_ListaBichosContenidos_iter.IsAtEnd && pBicho == null)
		{
			CBicho		pBichoAuxiliar;

			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;

			pBichoAuxiliar = pInfoBicho.pBicho;
			if((pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u && 
			   pBichoAuxiliar.GetTipoBicho() == TipoBicho.TPB_CARGADOR
			   )
			{
				if(null == pBichoAIgnorar || pBichoAuxiliar != pBichoAIgnorar)
				{
					TInfoCargador	pInfoCargador;

					pInfoCargador = (TInfoCargador)pBichoAuxiliar.GetInfoEspecial();
					if(pInfoCargador.TipoCargador == TipoCargador)
					{
						pBicho = pBichoAuxiliar;
					}
				}
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

        m_ListaBichosContenidos_iter.End();
		
        return pBicho;
	}

	public CBicho GetBichoPropietario()
	{
		return m_pBichoPropietario;
	}

	//	<summary>
	//	Busca un bicho de retales con el rango correspondiente.
	//	</summary>
	//	<param name="Rango">El rango de los retales.</param>
	//	<param name="pBichoAIgnorar">Bicho que NO se desea encontrar.</param>
	//	<returns>Puntero al bicho encontrado.</returns>
	public CBicho GetTrapoDeRango(int Rango, CBicho pBichoAIgnorar = null)
	{
		TInfoBichoContenido		pInfoBicho;
		CBicho					pBicho;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		pBicho = null;
		
        while(!m_ListaBichosContenidos_iter.IsAtEnd && pBicho == null)
		{ 
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if(pInfoBicho.pBicho.GetTipoBicho() == TipoBicho.TPB_TRAPOS &&
			   (0u == (pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE)) &&
			   ((TInfoTrapos)pInfoBicho.pBicho.GetInfoEspecial()).RangoRetales == Rango
			   )
			{
				if(null == pBichoAIgnorar || pInfoBicho.pBicho != pBichoAIgnorar)
				{
					pBicho = pInfoBicho.pBicho;
				}
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

        m_ListaBichosContenidos_iter.End();
		
        return pBicho;
	}

	public void SetBichoDeViaje(CBicho pBicho, bool bDeViaje)
	{
		TInfoBichoContenido		pInfoBicho;
		bool					bEncontrado;
       
	   m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		bEncontrado = false;
		while(!m_ListaBichosContenidos_iter.IsAtEnd && bEncontrado == false)
        {
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if(pInfoBicho.pBicho == pBicho)
			{
				if(bDeViaje)
				{
					pInfoBicho.uFlags = pInfoBicho.uFlags | (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE;
				}
				else
				{
					pInfoBicho.uFlags = unchecked(pInfoBicho.uFlags & 0xfffffffeu);
				}
				bEncontrado = true;
			}

			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();
	}

	public bool GetEstaBichoDeViaje(CBicho pBicho)
	{
		TInfoBichoContenido		pInfoBicho;
		bool					bEncontrado, bResult;

		m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);

		bEncontrado = false;
		bResult = false;
		
        while(!m_ListaBichosContenidos_iter.IsAtEnd && bEncontrado == false) 
        {
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if(pInfoBicho.pBicho == pBicho)
			{
				bResult = (0u != ((uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE & pInfoBicho.uFlags));
				bEncontrado = true;
			}

			m_ListaBichosContenidos_iter++;
		}

		m_ListaBichosContenidos_iter.End();

		return bResult;
	}

	public CLinkedListPtr<TInfoBichoContenido> GetListaBichosContenidos()
	{
		return m_ListaBichosContenidos;
	}

	public TInfoBichoContenido BuscaInfoBichoContenido(CBicho pBicho)
	{
		TInfoBichoContenido		pInfoBicho, pInfoBichoAux, pResult;

        m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);
		
        pInfoBichoAux = null;
		
        while(!m_ListaBichosContenidos_iter.IsAtEnd && pInfoBichoAux == null)
		{
			pInfoBicho = (TInfoBichoContenido)m_ListaBichosContenidos_iter;
			if(pBicho == pInfoBicho.pBicho && (pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u) 
            {
				pInfoBichoAux = pInfoBicho;
			}

			// El siguiente...
			m_ListaBichosContenidos_iter++;
		}

		// No lo liberamos porque lo devolvemos
		pResult = pInfoBichoAux;

		m_ListaBichosContenidos_iter.End();
		return pResult;
	}

	public int Serialise(ISavRW _pRW)
	{
		int iResult = 0;

		if(_pRW.IsReading()) 
        {
			BorraVars();
		}

		m_bOk = _pRW.savType(m_bOk);

		if(m_bOk) 
        {
			m_pBichoPropietario = _pRW.savPtr(m_pBichoPropietario);

			_pRW.SavSerialiseList<TInfoBichoContenido>(m_ListaBichosContenidos);

			// Eliminamos los nodos con bichos null (puede existir si el bicho a sido eliminado
			// del mundo estando en su contenedor)
			m_ListaBichosContenidos_iter.Set(_List: m_ListaBichosContenidos, _bFF: true);
			
            while(!m_ListaBichosContenidos_iter.IsAtEnd)
			{
				if(((TInfoBichoContenido)m_ListaBichosContenidos_iter).pBicho == null)
				{					
					m_ListaBichosContenidos_iter.BorraAct();
				}
				else
				{
					m_ListaBichosContenidos_iter++;
				}
			}

			m_ListaBichosContenidos_iter.End();
		}

		return iResult;
	}

	private int TransfiereDeOtro(TInfoBichoContenido pInfoBicho)
	{
		int iResult;

		if(null != pInfoBicho)
		{
			pInfoBicho.uFlags = unchecked(pInfoBicho.uFlags & 0xfffffffeu);

			pInfoBicho.pBicho.SetBichoContenedorEnElQueEsta(pBichoEnElQueEstoyContenido: m_pBichoPropietario);

			m_ListaBichosContenidos.Inserta(pInfoBicho);

			iResult = 0;
		}
		else
			iResult = 1;
		
        return iResult;
	}

	private int SacaBicho(CBicho pBicho)
	{
		TInfoBichoContenido		pInfoBicho;
		
        //1/6: Buscamos la info asociada el bicho a sacar
		pInfoBicho = BuscaInfoBichoContenido(pBicho: pBicho);

		//si la hay...
        if(pInfoBicho != null && 
		   (pInfoBicho.uFlags & (uint)TInfoBichoContenido.TFlags.FL_ESTA_DE_VIAJE) == 0u
		   )
        {
			Globals.g_pMundo.MeteBichoEnListas(pElBicho: pInfoBicho.pBicho, uListas: pInfoBicho.EstadoActualEnListas.GetFlags(),
				bComunicaErrorSoloEnProcesoDeCarga: true);

			//2/6: Desvinculamos el bicho de su propietario poniendo su puntero a NULL
			pInfoBicho.pBicho.SetBichoContenedorEnElQueEsta(pBichoEnElQueEstoyContenido: null);
			pInfoBicho.pBicho.SetPintable(bPintable: true);

			//3/6: Borramos el bicho de la lista de bichos contenidos por cada bloque
			m_ListaBichosContenidos.Saca(_t: pInfoBicho);

			//4/6: Eliminamos el nodo de la lista
			pInfoBicho = null;
		}
		return 0;
	}

	private void LiberaVars()
	{
		m_ListaBichosContenidos.End();
	}

	private void BorraVars()
	{
		m_pBichoPropietario = null;
	}

	//		Propiedades

	//	<summary>
	//	TRUE si se ha sido inicializado correctamente y se puede usar
	//	</summary>
	private bool m_bOk;

	private CBicho m_pBichoPropietario;

	//	<summary>
	//	Lista con la info de cada bicho conntenido
	//	</summary>
	private CLinkedListPtr<TInfoBichoContenido>	m_ListaBichosContenidos = new CLinkedListPtr<TInfoBichoContenido>();
	private CLinkedListPtrIterator<TInfoBichoContenido> m_ListaBichosContenidos_iter = new CLinkedListPtrIterator<TInfoBichoContenido>();
}
