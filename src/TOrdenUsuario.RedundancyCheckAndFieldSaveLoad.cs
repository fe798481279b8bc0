public partial class TOrdenUsuario
{
	/// <summary>
	/// Decides whether pOrdenActual repeats pOrdenAnterior by calling the check stored in
	/// s_apfRedundante at the index equal to the current order's verb. Only the current order's
	/// verb picks the check, and pOrdenAnterior is passed along untouched. A verb outside the valid
	/// range returns false, so such an order is never reported as redundant.
	/// </summary>
	public static bool CompruebaOrdenUsuarioEsRedundante(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		if (VerboValido(pOrdenActual.m_Verbo))
		{
			// The range test above keeps this index within 0..357; for example, verb 12 calls
			// entry 12 of the table.
			return s_apfRedundante[(int)pOrdenActual.m_Verbo](pOrdenAnterior, pOrdenActual);
		}
		return false;
	}

	/// <summary>
	/// Accepts verb values 0 through 357 inclusive: 357 passes, while 358 and -1 both fail.
	/// </summary>
	public static bool VerboValido(Verbo.Val Verbo)
	{
		if ((int)Verbo >= 0)
		{
			return (int)Verbo < 358;
		}
		return false;
	}

	/// <summary>
	/// One method serves both saving and loading. The enum goes to savType as an int, and whatever
	/// comes back is cast to Verbo.Val and stored, so after a load m_Verbo holds the value read.
	/// Like every GrabaCarga method here, it returns 0.
	/// </summary>
	private static int GrabaCargaVerbo(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.m_Verbo = (Verbo.Val)_pRW.savType((int)pOrdenUsuario.m_Verbo);
		return 0;
	}

	/// <summary>
	/// Stores m_Modo with the same int round trip used for the verb.
	/// </summary>
	private static int GrabaCargaModo(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.m_Modo = (Modo.Val)_pRW.savType((int)pOrdenUsuario.m_Modo);
		return 0;
	}

	private static int GrabaCargaNada(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.m_Modo = (Modo.Val)_pRW.savType((int)pOrdenUsuario.m_Modo);
		return 0;
	}

	/// <summary>
	/// Pointer fields go through savPtr and value fields through savType, while nested positions
	/// call their own Serialise with the same reader-writer. The order of calls in each method is
	/// the order in which values pass through _pRW. Reordering them, or inserting a field, would
	/// load data written earlier into the wrong fields.
	/// </summary>
	private static int GrabaCargaInfoPared(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoPared.pPared = _pRW.savPtr(pOrdenUsuario.u.InfoPared.pPared);
		pOrdenUsuario.u.InfoPared.Pos.Serialise(_pRW);
		return 0;
	}

	/// <summary>
	/// Handles three references first (the receiving creature, the owner and the object), then the
	/// x and y values, then the rotation flag.
	/// </summary>
	private static int GrabaCargaInfoIntercambiar(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoIntercambiar.pBichoQueRecibe = _pRW.savPtr(pOrdenUsuario.u.InfoIntercambiar.pBichoQueRecibe);
		pOrdenUsuario.u.InfoIntercambiar.pBichoDueno = _pRW.savPtr(pOrdenUsuario.u.InfoIntercambiar.pBichoDueno);
		pOrdenUsuario.u.InfoIntercambiar.pObjeto = _pRW.savPtr(pOrdenUsuario.u.InfoIntercambiar.pObjeto);
		pOrdenUsuario.u.InfoIntercambiar.x = _pRW.savType(pOrdenUsuario.u.InfoIntercambiar.x);
		pOrdenUsuario.u.InfoIntercambiar.y = _pRW.savType(pOrdenUsuario.u.InfoIntercambiar.y);
		pOrdenUsuario.u.InfoIntercambiar.bRotado = _pRW.savType(pOrdenUsuario.u.InfoIntercambiar.bRotado);
		return 0;
	}

	private static int GrabaCargaInfoSoltar(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoSoltar.pBichoDueno = _pRW.savPtr(pOrdenUsuario.u.InfoSoltar.pBichoDueno);
		pOrdenUsuario.u.InfoSoltar.pObjeto = _pRW.savPtr(pOrdenUsuario.u.InfoSoltar.pObjeto);
		return 0;
	}

	private static int GrabaCargaInfoDobleBicho(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoDobleBicho.pPrimerBicho = _pRW.savPtr(pOrdenUsuario.u.InfoDobleBicho.pPrimerBicho);
		pOrdenUsuario.u.InfoDobleBicho.pSegundoBicho = _pRW.savPtr(pOrdenUsuario.u.InfoDobleBicho.pSegundoBicho);
		return 0;
	}

	private static int GrabaCargaInfoObjeto(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		return 0;
	}

	private static int GrabaCargaInfoCargarTrampa(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoCargarTrampa.pExplosivo = _pRW.savPtr(pOrdenUsuario.u.InfoCargarTrampa.pExplosivo);
		pOrdenUsuario.u.InfoCargarTrampa.pTrampa = _pRW.savPtr(pOrdenUsuario.u.InfoCargarTrampa.pTrampa);
		pOrdenUsuario.u.InfoCargarTrampa.PosExplosivo.Serialise(_pRW);
		return 0;
	}

	/// <summary>
	/// Matches the last five steps of GrabaCargaInfoIntercambiar, leaving out the receiving
	/// creature, so the two layouts differ only in their first pointer.
	/// </summary>
	private static int GrabaCargaInfoColocar(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoColocar.pBichoDueno = _pRW.savPtr(pOrdenUsuario.u.InfoColocar.pBichoDueno);
		pOrdenUsuario.u.InfoColocar.pObjeto = _pRW.savPtr(pOrdenUsuario.u.InfoColocar.pObjeto);
		pOrdenUsuario.u.InfoColocar.x = _pRW.savType(pOrdenUsuario.u.InfoColocar.x);
		pOrdenUsuario.u.InfoColocar.y = _pRW.savType(pOrdenUsuario.u.InfoColocar.y);
		pOrdenUsuario.u.InfoColocar.bRotado = _pRW.savType(pOrdenUsuario.u.InfoColocar.bRotado);
		return 0;
	}

	/// <summary>
	/// Two increment values in fixed order, incrx before incry.
	/// </summary>
	private static int GrabaCargaInfoRaton(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoRaton.incrx = _pRW.savType(pOrdenUsuario.u.InfoRaton.incrx);
		pOrdenUsuario.u.InfoRaton.incry = _pRW.savType(pOrdenUsuario.u.InfoRaton.incry);
		return 0;
	}

	/// <summary>
	/// Handles eight flags of InfoControlTeclado in a fixed sequence, from bDerecha first to
	/// bSuperTurbo last. Each new flag has to be added at the same point for both saving and
	/// loading.
	/// </summary>
	private static int GrabaCargaInfoTeclado(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoControlTeclado.bDerecha = _pRW.savType(pOrdenUsuario.u.InfoControlTeclado.bDerecha);
		pOrdenUsuario.u.InfoControlTeclado.bIzquierda = _pRW.savType(pOrdenUsuario.u.InfoControlTeclado.bIzquierda);
		pOrdenUsuario.u.InfoControlTeclado.bArriba = _pRW.savType(pOrdenUsuario.u.InfoControlTeclado.bArriba);
		pOrdenUsuario.u.InfoControlTeclado.bAbajo = _pRW.savType(pOrdenUsuario.u.InfoControlTeclado.bAbajo);
		pOrdenUsuario.u.InfoControlTeclado.bTurbo = _pRW.savType(pOrdenUsuario.u.InfoControlTeclado.bTurbo);
		pOrdenUsuario.u.InfoControlTeclado.bEmerge = _pRW.savType(pOrdenUsuario.u.InfoControlTeclado.bEmerge);
		pOrdenUsuario.u.InfoControlTeclado.bSumerge = _pRW.savType(pOrdenUsuario.u.InfoControlTeclado.bSumerge);
		pOrdenUsuario.u.InfoControlTeclado.bSuperTurbo = _pRW.savType(pOrdenUsuario.u.InfoControlTeclado.bSuperTurbo);
		return 0;
	}

	/// <summary>
	/// A single pointer field, stored through savPtr rather than savType.
	/// </summary>
	private static int GrabaCargaDummy(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.pDummy = _pRW.savPtr(pOrdenUsuario.u.pDummy);
		return 0;
	}

	private static int GrabaCargaBicho(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.pBicho = _pRW.savPtr(pOrdenUsuario.u.pBicho);
		return 0;
	}

	/// <summary>
	/// Stores the Posicion value first, then the sector pointer. GrabaCargaInfoPosiciones repeats
	/// this pair for each of its entries.
	/// </summary>
	private static int GrabaCargaPosicion(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.Pos.Posicion = _pRW.savType(pOrdenUsuario.u.Pos.Posicion);
		pOrdenUsuario.u.Pos.pSector = _pRW.savPtr(pOrdenUsuario.u.Pos.pSector);
		return 0;
	}

	/// <summary>
	/// Handles exactly two entries, indexes 0 and 1. Entry 0's value and sector pointer are both
	/// done before entry 1 starts.
	/// </summary>
	private static int GrabaCargaInfoPosiciones(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoPosiciones.Pos[0].Posicion = _pRW.savType(pOrdenUsuario.u.InfoPosiciones.Pos[0].Posicion);
		pOrdenUsuario.u.InfoPosiciones.Pos[0].pSector = _pRW.savPtr(pOrdenUsuario.u.InfoPosiciones.Pos[0].pSector);
		pOrdenUsuario.u.InfoPosiciones.Pos[1].Posicion = _pRW.savType(pOrdenUsuario.u.InfoPosiciones.Pos[1].Posicion);
		pOrdenUsuario.u.InfoPosiciones.Pos[1].pSector = _pRW.savPtr(pOrdenUsuario.u.InfoPosiciones.Pos[1].pSector);
		return 0;
	}

	/// <summary>
	/// Handles the facade pointer first, then the upper position, then the lower one, each position
	/// through its own Serialise.
	/// </summary>
	private static int GrabaCargaInfoAccesoAFachada(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoAccesoAFachada.pFachada = _pRW.savPtr(pOrdenUsuario.u.InfoAccesoAFachada.pFachada);
		pOrdenUsuario.u.InfoAccesoAFachada.PosArriba.Serialise(_pRW);
		pOrdenUsuario.u.InfoAccesoAFachada.PosAbajo.Serialise(_pRW);
		return 0;
	}

	/// <summary>
	/// Starts with the same three steps as GrabaCargaInfoAccesoAFachada and adds pValla at the end.
	/// The cable variant below does the same with pCable.
	/// </summary>
	private static int GrabaCargaInfoAccesoAFachadaDesdeValla(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoAccesoAFachadaDesdeValla.pFachada = _pRW.savPtr(pOrdenUsuario.u.InfoAccesoAFachadaDesdeValla.pFachada);
		pOrdenUsuario.u.InfoAccesoAFachadaDesdeValla.PosArriba.Serialise(_pRW);
		pOrdenUsuario.u.InfoAccesoAFachadaDesdeValla.PosAbajo.Serialise(_pRW);
		pOrdenUsuario.u.InfoAccesoAFachadaDesdeValla.pValla = _pRW.savPtr(pOrdenUsuario.u.InfoAccesoAFachadaDesdeValla.pValla);
		return 0;
	}

	private static int GrabaCargaInfoAccesoAFachadaDesdeCable(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoAccesoAFachadaDesdeCable.pFachada = _pRW.savPtr(pOrdenUsuario.u.InfoAccesoAFachadaDesdeCable.pFachada);
		pOrdenUsuario.u.InfoAccesoAFachadaDesdeCable.PosArriba.Serialise(_pRW);
		pOrdenUsuario.u.InfoAccesoAFachadaDesdeCable.PosAbajo.Serialise(_pRW);
		pOrdenUsuario.u.InfoAccesoAFachadaDesdeCable.pCable = _pRW.savPtr(pOrdenUsuario.u.InfoAccesoAFachadaDesdeCable.pCable);
		return 0;
	}

	/// <summary>
	/// Here the position comes before the facade pointer, which is the reverse of
	/// GrabaCargaInfoPared, where the pointer comes first.
	/// </summary>
	private static int GrabaCargaInfoMoversePorFachada(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoMoversePorFachada.Pos.Serialise(_pRW);
		pOrdenUsuario.u.InfoMoversePorFachada.pFachada = _pRW.savPtr(pOrdenUsuario.u.InfoMoversePorFachada.pFachada);
		return 0;
	}

	private static int GrabaCargaAngulo(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.Angulo = _pRW.savType(pOrdenUsuario.u.Angulo);
		return 0;
	}

	/// <summary>
	/// The whole structure hands itself to its own Serialise, so its layout is set there and not in
	/// this method.
	/// </summary>
	private static int GrabaCargaInfoVallaInteresante(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoVallaInteresante.Serialise(_pRW);
		return 0;
	}

	private static int GrabaCargaPreguntaInterrogatorio(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.PreguntaInterrogatorio = _pRW.savType(pOrdenUsuario.u.PreguntaInterrogatorio);
		return 0;
	}

	/// <summary>
	/// Three values in fixed order: origin machine id, destination machine id, then IdValor.
	/// </summary>
	private static int GrabaCargaInfoMensajeEntreJugadores(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.InfoMensajeEntreJugadores.IdMaquinaOrigen = _pRW.savType(pOrdenUsuario.u.InfoMensajeEntreJugadores.IdMaquinaOrigen);
		pOrdenUsuario.u.InfoMensajeEntreJugadores.IdMaquinaDestino = _pRW.savType(pOrdenUsuario.u.InfoMensajeEntreJugadores.IdMaquinaDestino);
		pOrdenUsuario.u.InfoMensajeEntreJugadores.IdValor = _pRW.savType(pOrdenUsuario.u.InfoMensajeEntreJugadores.IdValor);
		return 0;
	}

	private static int GrabaCargaEvento(ISavRW _pRW, TOrdenUsuario pOrdenUsuario)
	{
		pOrdenUsuario.u.Evento = _pRW.savType(pOrdenUsuario.u.Evento);
		return 0;
	}
}
