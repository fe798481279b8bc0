//------------------------------------------------------
// Info usada por las puertas..

public class TInfoPuerta
{
	/// <summary>
	/// GetTipoPuerta's numbers (global::TTipoPuerta) under the names the cursors switch on, each
	/// matched by the cursor it shows: a hole for the window and low porthole kinds, a passage for
	/// the passage between interiors, a door for the plain door, the water vehicle for the water
	/// door, the air vehicle for the plane door, a ladder for the ladder door.
	/// </summary>
	public static class TTipoPuerta
	{
		public const int PUERTA_FISICA = (int)global::TTipoPuerta.TIPOPTA_PUERTA;
		public const int TIPO_NORMAL = (int)global::TTipoPuerta.TIPOPTA_PUERTA;
		public const int PUERTA_DERRIBABLE = (int)global::TTipoPuerta.TIPOPTA_PASO_ENTRE_INTERIORES;
		public const int TIPO_AUTOTRANS = (int)global::TTipoPuerta.TIPOPTA_PASO_ENTRE_INTERIORES;
		public const int PUERTA_VENTANA = (int)global::TTipoPuerta.TIPOPTA_AGUJERO;
		public const int TIPO_PORTILLOVENT = (int)global::TTipoPuerta.TIPOPTA_AGUJERO;
		public const int PUERTA_SECTORIAL = (int)global::TTipoPuerta.TIPOPTA_AVION;
		public const int TIPO_ESCOTILLA = (int)global::TTipoPuerta.TIPOPTA_AVION;
		public const int PUERTA_ROTA = (int)global::TTipoPuerta.TIPOPTA_PUERTA_SUBMARINA_AGACHADO;
		public const int TIPO_PORTILLOVENTABJO = (int)global::TTipoPuerta.TIPOPTA_PUERTA_SUBMARINA_AGACHADO;
		public const int PUERTA_HIDROFOIL = (int)global::TTipoPuerta.TIPOPTA_PUERTA_ACUATICA;
		public const int TIPO_COMPUERTA = (int)global::TTipoPuerta.TIPOPTA_PUERTA_ACUATICA;
		public const int PUERTA_ESCALA = (int)global::TTipoPuerta.TIPOPTA_PUERTA_ESCALA;
		public const int TIPO_ESCALA = (int)global::TTipoPuerta.TIPOPTA_PUERTA_ESCALA;
	}

	public const int ME_NINGUNO	=  0;
	public const int ME_ANDAR	=  1;
	public const int ME_BUCEAR	=  2;
	public const int ME_AGACHARSE=  3;
	public const int ME_NADAR	=  4;

	public const int TAAE_TIRARSE_POR_TRAMPILLA	=	0;
	public const int TAAE_ABRIR_ESCOTILLA		=	1;
	public const int TAAE_NO_CAMBIAR_ANIMACION	=	2;

    public const int TADE_BAJADA_TOBOGAN		=	0;
    public const int TADE_NO_CAMBIAR_ANIMACION	=	1;

	// flags
	public const int FL_NONE						= 0;
	public const int FL_INVERTIR_ANGULO_APERTURA	= 1;

	// TIPOS
	public const int TP_PUERTA				= 0;
	public const int TP_TRAMPILLA_SUBMARINA	= 1;
	public const int TP_PASO_ENTRE_INTERIORES	= 2;
	public const int TP_AGUJERO				= 3;
	public const int TP_AVION				= 4;
	public const int TP_PUERTA_SUBMARINA_AGACHADO = 5;
	public const int TP_PUERTA_ACUATICA		= 6;
	public const int TP_PUERTA_ESCALA		= 7;


	//
	public bool		bOk;
	public ushort	wFlags;

	public TSector	pDestSec;
	public TVector3 DestPos;
	public int	Escenario;
	public TAngulo	Angulo;

	public bool	bBloqueado;
	public bool bSellada;
	public bool	bCandada;
	public bool bcerrada;
	public bool bCerradaConLLave;
	public bool bForzable;
	public bool bSoloAgachado;
	public bool bSoloCanijos;
	public bool bInutilizada;
	public int	iModoAlEntrar;
	public int	iTipoPuerta;			// Puerta!!...
	public int	iTipoAnimAntesDeEntrar;	// de -abrir -animaciones
	public int	iTipoAnimDespuesDeEntrar;//de -abrir -animaciones
	public bool	bHayAnguloCamara;		// si es false la camara de la mirilla no se gira ni nada... manda el bicho.
	public bool bSePuedeMirarATraves;
	public bool	bDerribada;
	public bool bTipoDerribable;
	public bool bBuscadorNoEncuentra;
	public bool bAlarmarAlForzar;
	public bool bMejorAnguloForzado;
	public TAngulo MejorAnguloCamara;
	public CBicho pHermano;
    public CBicho pYo;
    public CLinkedListPtr<CBicho> Visibles = new CLinkedListPtr<CBicho>();

	public TDescriptorPosicion		m_DesPosForzarCerradura = new TDescriptorPosicion();
	public TDescriptorPosicion		m_DesPosAbrirPuerta = new TDescriptorPosicion();

	// inline functions:
	public TInfoPuerta() { }
	public bool	IsOk() { return bOk; }
	public bool TieneHermano() { if (pHermano == null) { return false; } return true; }
	public CBicho GetHermano() { return pHermano; }
	public bool CambiaModoAlEntrar() { if (iModoAlEntrar == TInfoPuerta.ME_NINGUNO) { return false; } return true; }
	public int	GetModoAlEntrar() { return (iModoAlEntrar); }
	public TVector3 GetPosDestino() { return (DestPos); }
	public TSector GetSectorDestino() { return (pDestSec); }
	public TAngulo GetAnguloDestino() { return (Angulo); }
	public int GetEscenarioDestino() { return (Escenario); }
	public bool HayAnguloCamara() { return bHayAnguloCamara; }
	public bool MejorAnguloforzado() { return (bMejorAnguloForzado); }
	public TAngulo GetMejorAnguloCamara() { return (MejorAnguloCamara); }
	public bool		EstaSellada() { return (bSellada); }
	public bool		EstaCandada() { return (bCandada); }

	/// <summary>
	/// Looks at both faces: either door blocked, sealed, padlocked or disabled counts as blocked,
	/// so a route through the pair is refused from either side.
	/// </summary>
	public bool		EstaBloqueado() { return ((pHermano != null && pHermano.GetInfoEspecial() != null &&
												   (((TInfoPuerta)pHermano.GetInfoEspecial()).bBloqueado ||
													((TInfoPuerta)pHermano.GetInfoEspecial()).bSellada ||
													((TInfoPuerta)pHermano.GetInfoEspecial()).bCandada ||
													((TInfoPuerta)pHermano.GetInfoEspecial()).bInutilizada))
												   || bBloqueado || bSellada || bCandada || bInutilizada); // cerilla comprueba que se puede ir a un sector siendo la puerta que une a los dos bloqueada, por eso comparo con las 2 caras de la puerta.
	}
	/// <summary>
	/// Same as EstaBloqueado except a padlock does not stop Germans.
	/// </summary>
	public bool EstaBloqueadoParaUnAleman() { return ((pHermano != null && pHermano.GetInfoEspecial() != null &&
												   (((TInfoPuerta)pHermano.GetInfoEspecial()).bBloqueado ||
													((TInfoPuerta)pHermano.GetInfoEspecial()).bSellada ||
													((TInfoPuerta)pHermano.GetInfoEspecial()).bInutilizada))
												   || bBloqueado || bSellada || bInutilizada); }
	public bool		EstaCerrada() { return bcerrada; }
	public bool		EstaAbierta() { return (!bcerrada); }
	public bool     EstaCerradaConLLave() { return (bCerradaConLLave); }
	public bool		EsForzable() { return (bForzable); }
	public bool		EstaDerribada() { return (bDerribada); }
	public bool EsTipoDerribable() { return bTipoDerribable; }
	public bool		SoloSePasaAgachado() { return (bSoloAgachado); }
	public bool		SoloPasanCanijos() { return (bSoloCanijos); }
	public bool		SePuedeMirarATraves() { return (bSePuedeMirarATraves); }
	public bool		BuscadorNoEncuentra() { return (bBuscadorNoEncuentra); }
	public bool SaltaAlarmaAlForzar() { return (bAlarmarAlForzar); }
	public int	GetTipoPuerta() { return iTipoPuerta; }
	public int	GetTipoAnimAntesDeEntrar() { return iTipoAnimAntesDeEntrar; }
	public int GetTipoAnimDespuesDeEntrar() { return iTipoAnimDespuesDeEntrar; }
	public TDescriptorPosicion GetDescPosPosicionParaForzar() { return (m_DesPosForzarCerradura); }
	public TDescriptorPosicion	GetDescPosAbrirPuerta() { return m_DesPosAbrirPuerta; }

	public void TeEstoyBloqueando()
	{
		// Setting bBloqueado on both faces and removing both from the door list keeps pathfinding
		// away from the blocked passage.
		if (!(EstaBloqueado()))
		{
			bBloqueado = true;
			// comprobamos tambien la hermana y nos quitamos de la lista de puertas visibles, para no afectar el pf.
			Globals.g_pMundo.SacaBichoDeListas(pYo, (uint)enlistaMundo.IndexCLDC_PUERTAS, true);
			if (pHermano != null)
			{
				TInfoPuerta pInfoP = (TInfoPuerta)pHermano.GetInfoEspecial();
				if (pInfoP != null)
				{
					pInfoP.bBloqueado = true;
					Globals.g_pMundo.SacaBichoDeListas(pHermano, (uint)enlistaMundo.IndexCLDC_PUERTAS, true);
				}
			}
		}
	}
	public void DejoDeBloquearte()
	{
		if (EstaBloqueado())
		{
			bBloqueado = false;
			// comprobamos tambien la hermana y nos quitamos de la lista de puertas visibles, para no afectar el pf.
            Globals.g_pMundo.MeteBichoEnListas(pYo, (uint)enlistaMundo.IndexCLDC_PUERTAS, true);
            if (pHermano != null)
			{
				TInfoPuerta pInfoP = (TInfoPuerta)pHermano.GetInfoEspecial();
				if (pInfoP != null)
				{
					pInfoP.bBloqueado = false;
					Globals.g_pMundo.MeteBichoEnListas(pHermano, (uint)enlistaMundo.IndexCLDC_PUERTAS, true);
				}
			}
			// The cache is cleared only if neither face is still blocked by another state.
			check_pf_anula_cache();
		}
	}

	public void TeInutilizo() {
		if (!(EstaInutilizada()))
		{
			bInutilizada = true;
			// comprobamos tambien la hermana y nos quitamos de la lista de puertas visibles, para no afectar el pf.
			if ((pYo.GetEstadoListas().GetFlags() & 1u) != 0)
			{
				Globals.g_pMundo.SacaBichoDeListas(pYo, (uint)enlistaMundo.IndexCLDC_PUERTAS, true);
			}
			if (pHermano != null) {
				TInfoPuerta pInfoP = (TInfoPuerta)pHermano.GetInfoEspecial();
				if (pInfoP != null) {
					pInfoP.bInutilizada = true;
					if ((pHermano.GetEstadoListas().GetFlags() & 1u) != 0)
					{
						Globals.g_pMundo.SacaBichoDeListas(pHermano, (uint)enlistaMundo.IndexCLDC_PUERTAS, true);
					}
				}
			}
		}
	}

	public void TeActivo() {
		if (EstaInutilizada())
		{
			bInutilizada = false;
            // comprobamos tambien la hermana y nos quitamos de la lista de puertas visibles, para no afectar el pf.
            Globals.g_pMundo.MeteBichoEnListas(pYo, (uint)enlistaMundo.IndexCLDC_PUERTAS, true);
            if (pHermano != null) {
				TInfoPuerta pInfoP = (TInfoPuerta)pHermano.GetInfoEspecial();
				if (pInfoP != null) {
					pInfoP.bInutilizada = false;
					Globals.g_pMundo.MeteBichoEnListas(pHermano, (uint)enlistaMundo.IndexCLDC_PUERTAS, true);
				}
			}
		}
	}
	public bool EstaInutilizada()
	{
		return bInutilizada;
	}

	public CLinkedListPtr<CBicho>		GetListaVisibles() { return (Visibles); }
	public void check_pf_anula_cache()
	{
		// el unico caso que NO obliga a anular cache es cuando el hermano se nos pone bloqueado!!!
		if (!(EstaBloqueado()))
		{
			PathFinder.PF_AnulaCache();
		}
	}

	public int Serialise(ISavRW _pRW)
	{
		bOk = _pRW.savType(bOk);
		wFlags = _pRW.savType(wFlags);

		pDestSec = _pRW.savPtr(pDestSec);
		DestPos = _pRW.savType(DestPos);
		Escenario = _pRW.savType(Escenario);
		Angulo = _pRW.savType(Angulo);

		bBloqueado = _pRW.savType(bBloqueado);
		bSellada = _pRW.savType(bSellada);
		bCandada = _pRW.savType(bCandada);
		bcerrada = _pRW.savType(bcerrada);
		bCerradaConLLave = _pRW.savType(bCerradaConLLave);
		bForzable = _pRW.savType(bForzable);
		bSoloAgachado = _pRW.savType(bSoloAgachado);
		bSoloCanijos = _pRW.savType(bSoloCanijos);
		bInutilizada = _pRW.savType(bInutilizada);
		iModoAlEntrar = _pRW.savType(iModoAlEntrar);
		iTipoPuerta = _pRW.savType(iTipoPuerta);
		iTipoAnimAntesDeEntrar = _pRW.savType(iTipoAnimAntesDeEntrar);
		iTipoAnimDespuesDeEntrar = _pRW.savType(iTipoAnimDespuesDeEntrar);
		bHayAnguloCamara = _pRW.savType(bHayAnguloCamara);
		bSePuedeMirarATraves = _pRW.savType(bSePuedeMirarATraves);
		bDerribada = _pRW.savType(bDerribada);
		bTipoDerribable = _pRW.savType(bTipoDerribable);
		bBuscadorNoEncuentra = _pRW.savType(bBuscadorNoEncuentra);
		bAlarmarAlForzar = _pRW.savType(bAlarmarAlForzar);
		bMejorAnguloForzado = _pRW.savType(bMejorAnguloForzado);
		MejorAnguloCamara = _pRW.savType(MejorAnguloCamara);
		// Twin and self are saved as pointer references; the blocking logic needs both to point at
		// live characters after load.
		pHermano = _pRW.savPtr(pHermano);
		pYo = _pRW.savPtr(pYo);
		_pRW.SavSerialisePtrList(Visibles);
		m_DesPosForzarCerradura.Serialise(_pRW);
		m_DesPosAbrirPuerta.Serialise(_pRW);

		return (0);
	}
}
