/*
 * Dispatches orders to the members of a patrol and tracks their membership. Members live in
 * m_papBichos, where slot 0 is the director and formation slots start at 1. Slots holding a
 * patroller receive the TOrden directly through its CPatrullero component. Any other non-null
 * member counts as detained and gets the order translated into a TMensaje. Completion queries,
 * head counts, membership arrays (m_papBichos and the m_papBichosFuera list) and the laser-trace
 * pair stored in m_pOrigenTrazaLaser and m_pDestinoTrazaLaser share the same slot indices and
 * counters.
 */
using UnityEngine;

public partial class CEntePatrulla : CEnte
{
	///////////////////////
	// **** ORDENES **** //
	///////////////////////
	// van dirigidas al director o a los patrulleros, pero pueden incluir una lista
	// de detenidos a los que quizá se envíe un mensaje derivado
	bool AtiendoOido() { return GetEstadoGeneral() != TEstadoGeneral.STG_SiguiendoScript || m_pSigueScript.Fl_ReactivoOirSonidos(); }
	/// <summary>
	/// Same rule as the hearing check above: outside script-following state the patrol always
	/// reacts, and while following a script it defers to the script's own flag.
	/// </summary>
	bool AtiendoVista() { return GetEstadoGeneral() != TEstadoGeneral.STG_SiguiendoScript || m_pSigueScript.Fl_ReactivoVerEnemigos(); }

	/// <summary>
	/// Returns true only when the slot holds a patroller; an empty slot or a detained member gets
	/// nothing and yields false, which MandaABicho uses to fall back to the detained path.
	/// </summary>
	bool MandaAPatrullero(uint uBicho, TOrden Orden)
	{
		CPatrullero pPatru = GetPatru(uBicho);
		if(pPatru != null)
		{
			pPatru.Manda(Orden);
		}
		return pPatru != null;
	}

	bool MandaADetenido(uint uBicho, TOrden Orden)
	{
		CBicho pDetenido = GetDetenido(uBicho);
		if(pDetenido != null)
		{
			// The order is translated by type. Both VE_A_PUNTO variants carry only the position,
			// VE_A_PUNTO_Y_ENCARA carries position plus heading in a fresh message, and
			// ENTRA_EN_CARCEL carries the order's value.
			TOrden.TTipoOrden iType = Orden.GetTipo();
			switch(iType)
			{
			case TOrden.TTipoOrden.VE_A_PUNTO:
			case TOrden.TTipoOrden.VE_A_PUNTO_EN_FORMACION:
				pDetenido.RecibeMensaje((int)TMensaje.MSG_PATRULLA_VE_A_PUNTO, Orden.DescPos);
				break;

			case TOrden.TTipoOrden.VE_A_PUNTO_Y_ENCARA:
				TMsgVeAPuntoYEncara msgVeAPuntoYEncara = new TMsgVeAPuntoYEncara();
				msgVeAPuntoYEncara.DescPos.CopyFrom(Orden.GetDescPos());
				msgVeAPuntoYEncara.Orientacion.CopyFrom(Orden.GetAngulo());
				pDetenido.RecibeMensaje((int)TMensaje.MSG_PATRULLA_VE_A_PUNTO_Y_ENCARA, msgVeAPuntoYEncara);
				break;

			case TOrden.TTipoOrden.ENTRA_EN_CARCEL:
				pDetenido.RecibeMensaje((int)TMensaje.MSG_PATRULLA_ENTRA_EN_CARCEL, Orden.GetValor());
				break;

			case TOrden.TTipoOrden.VE_A_TARGET:
			case TOrden.TTipoOrden.PASA_POR_TRANSFER:
			// Any type not listed above, including VE_A_TARGET and PASA_POR_TRANSFER, releases the
			// detainee; adding a new order type without a case here will release detainees.
			default:
				pDetenido.RecibeMensaje((int)TMensaje.MSG_PATRULLA_DEJAS_DE_ESTAR_DETENIDO, null);
				break;
			}
		}
		return pDetenido != null;
	}

	/// <summary>
	/// Patroller first; the detained path runs only when the slot is not a patroller, and an empty
	/// slot receives nothing.
	/// </summary>
	void MandaABicho(uint uBicho, TOrden Orden)
	{
		if(!MandaAPatrullero(uBicho, Orden))
		{
			MandaADetenido(uBicho, Orden);
		}
	}

	/// <summary>
	/// Grid coordinates map row-major past the director slot, e.g. with 3 columns row 1, column 2
	/// is slot 1*3+2+1 = 6.
	/// </summary>
	void MandaABicho(uint uRow, uint uCol, TOrden Orden)
	{
		MandaABicho(GetIndiceBicho(uRow, uCol), Orden);
	}

	void MandaABichoSiNoVaATransfer(uint uRow, uint uCol, TOrden Orden)
	{
		uint uBicho = GetIndiceBicho(uRow, uCol);
		// Only patrollers can report a transfer, because DetenidoVaATransfer is always false, so
		// detainees are never skipped here.
		if(!BichoVaATransfer(uBicho))
		{
			MandaABicho(uBicho, Orden);
		}
	}

	void MandaATodos(TOrden Orden)
	{
		uint uBicho = GetCantBichos();
		// The post-decrement visits count-1 down to 0, so the director at slot 0 is included; e.g.
		// 4 members gives 3, 2, 1, 0.
		while(uBicho-- != 0)
		{
			MandaABicho(uBicho, Orden);
		}
	}

	void MandaAPatrullerosEnSemicirculo(TOrden OrdenOrig)
	{
		TOrden OrdenAux = new TOrden();
		OrdenAux.CopyFrom(OrdenOrig);
		TDescriptorPosicion pDescPos = OrdenOrig.GetpDescPos();
		uint uTotales = GetCantBichos();
		uint uBicho = uTotales;
		// The pre-decrement stops before 0, so only slots count-1 down to 1 are visited;
		// MandaATodosEnSemicirculo sends the unmodified order to the director separately.
		while(--uBicho != 0)
		{
			// The same OrdenAux is reused for every member, and its position is recomputed each
			// pass from the original position pDescPos, so no offset accumulates.
			CalculaFormacionEnSemicirculo(OrdenAux.DescPos, pDescPos, uBicho, uTotales, true);
			CorrigePosicion(OrdenAux.DescPos, pDescPos);
			MandaABicho(uBicho, OrdenAux);
		}
	}

	void MandaATodosEnSemicirculo(TOrden OrdenOrig)
	{
		MandaADirector(OrdenOrig);
		MandaAPatrullerosEnSemicirculo(OrdenOrig);
	}

	void MandaADirector(TOrden Orden)
	{
		GetPatruDirector().Manda(Orden);
	}

	void MandaATodosEnFormacion(TOrden OrdenOrig)
	{
		// mandamos orden al director girada 180 grados
		TOrden Orden = new TOrden();
		Orden.CopyFrom(OrdenOrig);
		// The director gets the order turned by 180 degrees.
		Orden.Ang.SetSuma(TAngulo.c_180_Ang, Orden.GetAngulo());
		MandaADirector(Orden);

		// ahora mandamos a todos
		Orden.Ang.SetSuma(TAngulo.c_180_Ang, Orden.GetAngulo());
		// The second 180-degree addition just above turns the order another half turn, so members
		// get the original heading back.
		CBicho pBichoDirector = GetBichoDirector();
		float fSepX = GetSepX();
		float fSepY = GetSepY();
		// Columns are centred on the director, e.g. 3 columns with separation 2 gives -2, 0, 2;
		// since columns are visited from cols-1 down, column 2 gets -2 and column 0 gets +2.
		float fX = -0.5f * (GetCols() - 1) * this.GetSepX();
		uint uCol = this.GetCols();
		while(uCol-- != 0)
		{
			uint uRow = this.GetRows(uCol);
			// Rows are visited from the last one down with fY decreasing, so row r ends up at
			// (r+1)*sepY; e.g. 2 rows with separation 1.5 put row 1 at 3 and row 0 at 1.5.
			float fY = uRow * this.GetSepY();
			while(uRow-- != 0)
			{
				PosicionaRespectoA(pBichoDirector, Orden.DescPos, fX, fY);
				CorrigePosicionParaBicho(Orden.DescPos, GetBicho(uRow, uCol));
				MandaABicho(uRow, uCol, Orden);
				fY -= fSepY;
			}
			fX += fSepX;
		}
	}

	void MandaAPatrulleros(TOrden Orden)
	{
		uint uBicho = GetCantBichos();
		while(uBicho-- != 0)
		{
			MandaAPatrullero(uBicho, Orden);
		}
	}

	void MandaADetenidos(TOrden Orden)
	{
		uint uBicho = GetCantBichos();
		while(uBicho-- != 0)
		{
			MandaADetenido(uBicho, Orden);
		}
	}

	void MandaApuntarATargets()
	{
		// The count includes every patroller slot, the director too, whose target was not recently
		// assigned.
		uint uCuantosQuedanPorMandar = GetCantPatrullerosSinTargetRecienAsignado();
		CLinkedListIterator<CTargetVisto> Iterador = new CLinkedListIterator<CTargetVisto>(m_Sentidos.GetTargets(), true);
		if(!Iterador.IsAtEnd)
		{
			// Targets are handed out round robin: when the iterator runs off the end it restarts
			// at the head, so with more patrollers than targets some targets get several
			// patrollers. An empty target list sends nothing.
			while(uCuantosQuedanPorMandar-- != 0)
			{
				CTargetVisto pTarget = Iterador;
				// The chosen index comes from MejorPatrulleroParaTarget; if it is not a patroller
				// slot, MandaAPatrullero silently drops the order.
				MandaAPatrullero(MejorPatrulleroParaTarget(pTarget), ApuntaConRetardo(pTarget, m_Random.GetRandUnsigned(8, 0)));
				Iterador++;
				if(Iterador.IsAtEnd)
				{
					Iterador.End();
					Iterador.Init(m_Sentidos.GetTargets(), true);
				}
			}
		}
	}

	void MandaDetenerATargets()
	{
		CLinkedListIterator<CTargetVisto> Iterador = new CLinkedListIterator<CTargetVisto>(m_Sentidos.GetTargets(), true);
		// Exactly one Deten order per seen target, with no wrap-around, regardless of how many
		// patrollers there are.
		while(!Iterador.IsAtEnd)
		{
			CTargetVisto pTarget = Iterador;
			MandaAPatrullero(MejorPatrulleroParaTarget(pTarget), Deten(pTarget));
			Iterador++;
		}
	}

	void MandaDispararATargets()
	{
		uint uCuantosTargets = m_Sentidos.GetTargets().Cuenta();
		if(uCuantosTargets != 0)
		{
			CLinkedListIterator<CTargetVisto> Iterador = new CLinkedListIterator<CTargetVisto>(m_Sentidos.GetTargets(), true);
			uint uCuantosPatrulleros = GetCantPatrulleros();
			uint uCuantosQuedanPorMandar = uCuantosPatrulleros;
			// The count is capped at min(patrollers, targets), e.g. 5 patrollers and 3 targets
			// give 3 orders, so each target gets at most one Dispara per call.
			if(uCuantosQuedanPorMandar > uCuantosTargets)
			{
				uCuantosQuedanPorMandar = uCuantosTargets;
			}
			while(uCuantosQuedanPorMandar-- != 0)
			{
				CTargetVisto pTarget = Iterador;
				MandaAPatrullero(MejorPatrulleroParaTarget(pTarget), Dispara(pTarget));
				Iterador++;
				if(Iterador.IsAtEnd)
				{
					Iterador.End();
					Iterador.Init(m_Sentidos.GetTargets(), true);
				}
			}
		}
	}

	void MandaDispararATargetsQueHuyen()
	{
		uint uCuantosPatrulleros = GetCantBichos();
		while(uCuantosPatrulleros-- != 0)
		{
			CPatrullero pPatru = GetPatru(uCuantosPatrulleros);
			// Re-issues Dispara, with a refreshed target, only to patrollers still busy on an
			// interesting target that was not just assigned; every slot including the director is
			// checked.
			if(pPatru != null && !pPatru.TargetRecienAsignado() && !pPatru.HasTerminadoOrden() && pPatru.TieneTargetInteresante())
			{
				pPatru.Manda(Dispara(ActualizaTarget(pPatru.GetTarget())));
			}
		}
	}

	void MandaDispararAPatrullerosRestantes()
	{
		uint uCuantosPatrullerosDisparan = GetCantPatrullerosSinTargetRecienAsignado();
		CLinkedListIterator<CTargetVisto> Iterador = new CLinkedListIterator<CTargetVisto>(m_Sentidos.GetTargets(), true);
		if(!Iterador.IsAtEnd)
		{
			// Same round-robin distribution as MandaApuntarATargets, issuing Dispara instead.
			while(uCuantosPatrullerosDisparan-- != 0)
			{
				CTargetVisto pTarget = Iterador;
				MandaAPatrullero(MejorPatrulleroParaTarget(pTarget), Dispara(pTarget));
				Iterador++;
				if(Iterador.IsAtEnd)
				{
					Iterador.End();
					Iterador.Init(m_Sentidos.GetTargets(), true);
				}
			}
		}
	}

	void MandaMirarAliadoFacil()
	{
		uint uCuantosPatrullerosHilando = GetCantPatrullerosSinTargetRecienAsignado();
		CLinkedListIterator<CTargetVisto> Iterador = new CLinkedListIterator<CTargetVisto>(m_Sentidos.GetTargets(), true);
		if(!Iterador.IsAtEnd)
		{
			// Same round-robin distribution, issuing MiraAliadoFacil for each target.
			while(uCuantosPatrullerosHilando-- != 0)
			{
				CTargetVisto pTarget = Iterador;
				MandaAPatrullero(MejorPatrulleroParaTarget(pTarget), MiraAliadoFacil(pTarget));
				Iterador++;
				if(Iterador.IsAtEnd)
				{
					Iterador.End();
					Iterador.Init(m_Sentidos.GetTargets(), true);
				}
			}
		}
	}

	/// <summary>
	/// The director is asked about the target of the current interesting event, even when that
	/// target's bicho is a dummy.
	/// </summary>
	void MandaADirectorPreguntarATioEnPelotas(TINFO_TIO_EN_PELOTAS pITEP)
	{ GetPatruDirector().PreguntaATioEnBolas(m_EventoInteresante.GetTarget().GetBichoAunqueSeaDummy(), pITEP); }

	void MandaOrdenesAVigiladores()
	{
		uint uBicho = GetCantBichos();
		while(uBicho-- != 0)
		{
			CPatrullero pPatru = GetPatru(uBicho);
			if(pPatru != null)
			{
				// Slot 0 gets the director's watcher order and every other slot the patroller's;
				// both come from per-state tables indexed by m_Estado.
				pPatru.MandaOrdenAlVigilador(uBicho != 0 ? GetOrdenVigiladorPatrullero() : GetOrdenVigiladorDirector());
			}
		}
	}

	//////////////////////////////////
	// **** COMPLETADO DE ORDEN **** //
	//////////////////////////////////
	// devuelven true si han terminado de cumplir la última orden recibida
	bool HaTerminadoPatrullero(uint uBicho)
	{
		bool bRes;
		CPatrullero pPatru = GetPatru(uBicho);
		if(pPatru != null)
		{
			// A failed order counts as finished but clears m_bConExito; this method only ever
			// clears that flag, never sets it.
			if(pPatru.HasFalladoOrden())
			{
				m_bConExito = false;
				bRes = true;
			}
			else if(pPatru.HasCumplidoOrden())
			{
				bRes = true;
			}
			else
			{
				bRes = false;
			}
		}
		else
		{
			bRes = false;
		}
		return bRes;
	}

	bool HaTerminadoDetenido(uint uBicho)
	{
		CBicho pDetenido = GetDetenido(uBicho);
		// The container starts false, so an empty slot, or a detainee that leaves the query
		// unanswered, reports not finished.
		MsgTypeContainer pMsg = new MsgTypeContainer(false);
		if(pDetenido != null)
		{
			pDetenido.RecibeMensaje((int)TMensaje.MSG_PATRULLA_QUERY_HAS_CUMPLIDO, pMsg);
		}
		return pMsg.m_bool;
	}

	/// <summary>
	/// Short-circuit: the detained query runs only when the patroller check is false.
	/// </summary>
	bool HaTerminadoBicho(uint uBicho)
	{ return(HaTerminadoPatrullero(uBicho) || HaTerminadoDetenido(uBicho)); }

	bool HaTerminadoDirector()
	{ return(HaTerminadoPatrullero(0)); }

	bool HanTerminadoTodos()
	{
		bool Res = true;
		uint uBicho = GetCantBichos();
		while(uBicho-- != 0)
		{
			// Once one member is unfinished, the && stops querying lower slots, so their failures
			// are not recorded in m_bConExito on this call. An empty patrol reports true.
			Res = Res && HaTerminadoBicho(uBicho);
		}
		return Res;
	}

	bool ConExito()
	{ return m_bConExito; }

	bool PatrulleroVaATransfer(uint uBicho)
	{
		CPatrullero pPatru = GetPatru(uBicho);
		return pPatru != null && pPatru.GetTransferPorElQuePasara() != null;
	}

	// Siempre false. Los detenidos no tienen esta información
	bool DetenidoVaATransfer(uint uBicho)
	{ return false; }

	bool BichoVaATransfer(uint uBicho)
	{ return(PatrulleroVaATransfer(uBicho) || DetenidoVaATransfer(uBicho)); }

	int InitMiembros(uint uRows, uint uCols)
	{
		m_uCols = uCols;
		m_uCantBichos = 0;
		// Room for twice the grid plus the director, e.g. 3 rows and 2 columns give 13 slots; both
		// arrays get one extra entry. The method returns 0 when both arrays exist and 1 otherwise.
		m_uCantSlots = 2 * uCols * uRows + 1;
		m_papBichos = new CBicho[m_uCantSlots + 1];
		m_papBichosFuera = new CBicho[m_uCantSlots + 1];
		return(m_papBichos != null && m_papBichosFuera != null) ? 0 : 1;
	}

	float GetSepX()
	{ return SEPARACION_ENTRE_COLUMNAS; }

	float GetSepY()
	{ return SEPARACION_ENTRE_FILAS; }

	uint GetRows()
	{
		uint uCols = GetCols();
		// Ceiling division of the non-director members by columns, e.g. 7 members and 3 columns
		// give (6+2)/3 = 2 rows.
		return((GetCantBichos() - 1 + uCols - 1) / uCols);
	}

	uint GetRows(uint uCol)
	{
		uint uCantBichos = GetCantBichos() - 1;
		uint uCols = GetCols();
		uint uRes = uCantBichos / uCols;
		// Columns below the remainder get one extra row, e.g. 8 members give 7 non-director
		// members over 3 columns: 2 rows each, and column 0 gets 3.
		if(uCantBichos % uCols > uCol)
		{
			uRes++;
		}
		return uRes;
	}

	uint GetCols()
	{ return m_uCols; }

	public uint GetCantBichos()
	{ return m_uCantBichos; }

	/// <summary>
	/// Every slot that is not a detainee counts, the director included.
	/// </summary>
	public uint GetCantPatrulleros()
	{ return GetCantBichos() - GetCantDetenidos(); }

	uint GetCantPatrullerosLibres()
	{
		uint Res = 0;
		uint uBicho = GetCantBichos();
		while(uBicho-- != 0)
		{
			CPatrullero pPatru = GetPatru(uBicho);
			if(pPatru != null && pPatru.HasTerminadoOrden())
			{
				Res++;
			}
		}
		return Res;
	}

	uint GetCantPatrullerosOcupados()
	{ return(GetCantPatrulleros() - GetCantPatrullerosLibres()); }

	uint GetCantPatrullerosSinTargetRecienAsignado()
	{
		uint Res = 0;
		uint uBicho = GetCantBichos();
		while(uBicho-- != 0)
		{
			CPatrullero pPatru = GetPatru(uBicho);
			if(pPatru != null && !pPatru.TargetRecienAsignado())
			{
				Res++;
			}
		}
		return Res;
	}

	uint GetCantPatrullerosConTargetRecienAsignado()
	{ return(GetCantPatrulleros() - GetCantPatrullerosSinTargetRecienAsignado()); }

	uint GetCantDetenidos()
	{
		uint Res = 0;
		uint uBicho = GetCantBichos();
		while(uBicho-- != 0)
		{
			if(GetDetenido(uBicho) != null)
			{
				Res++;
			}
		}
		return Res;
	}

	/// <summary>
	/// Row-major with +1 so the grid never maps onto the director's slot 0.
	/// </summary>
	uint GetIndiceBicho(uint uRow, uint uCol)
	{ return(uRow * m_uCols + uCol + 1); }

	public CBicho GetBicho(uint uBicho)
	{ return m_papBichos[uBicho]; }

	CBicho GetBicho(uint uRow, uint uCol)
	{ return GetBicho(GetIndiceBicho(uRow, uCol)); }

	public CPatrullero GetPatru(uint uBicho)
	{
		CPatrullero pRes = null;
		CBicho pBicho = GetBicho(uBicho);
		// Only TPB_PATRULLERO members yield a CPatrullero, taken from their behaviour component;
		// anything else gives null.
		if(pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO)
		{
			pRes = (CPatrullero)pBicho.GetCompor();
		}
		return pRes;
	}

	CPatrullero GetPatru(uint uRow, uint uCol)
	{ return GetPatru(GetIndiceBicho(uRow, uCol)); }
	CPatrullero GetPatru(CBicho pBicho)
	{ return GetPatru(GetIndiceBicho(pBicho)); }

	CPatrullero GetPatruDirector()
	{ return GetPatru(0); }

	CBicho GetDetenido(uint uBicho)
	{
		CBicho pRes = GetBicho(uBicho);
		// Any non-null member whose type is not patroller counts as detained.
		return(pRes != null && pRes.GetTipoBicho() != TipoBicho.TPB_PATRULLERO) ? pRes : null;
	}

	CBicho GetDetenido(uint uRow, uint uCol)
	{ return GetDetenido(GetIndiceBicho(uRow, uCol)); }

	void MiembroInserta(CBicho pBicho, bool bAlInicio = false)
	{
		// Adding a patroller removes it from the out list by shifting later entries left.
		// bAlInicio only skips that removal; the member is still appended at m_uCantBichos.
		if(!bAlInicio && pBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO)
		{
			int iIndice = GetIndiceBichoFuera(pBicho);
			if(iIndice != -1)
			{
				for(int i = iIndice; i < m_papBichosFuera.Length - 1; i++)
				{
					m_papBichosFuera[i] = m_papBichosFuera[i + 1];
				}
				m_uCantBichosFuera--;
			}
		}
		m_papBichos[m_uCantBichos++] = pBicho;
	}

	void MiembroInserta(CBicho pBicho, uint uPos)
	{
		if(pBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO)
		{
			int iIndice = GetIndiceBichoFuera(pBicho);
			if(iIndice != -1)
			{
				for(int i = iIndice; i < m_papBichosFuera.Length - 1; i++)
				{
					m_papBichosFuera[i] = m_papBichosFuera[i + 1];
				}
				m_uCantBichosFuera--;
			}
		}
		// Entries from uPos up are shifted one slot right starting at the array's last slot, whose
		// previous content is overwritten; then the new member takes uPos.
		for(int i = m_papBichos.Length - 1; i > 0 && i > uPos; i--)
		{
			m_papBichos[i] = m_papBichos[i - 1];
		}
		m_uCantBichos++;
		m_papBichos[uPos] = pBicho;
	}

	void MiembroInsertaSegunRango(CBicho pBicho)
	{
		uint uPos = 0;
		bool bEncontrado = false;
		uPos = 0;
		// Scans for the first member whose rank is higher than the new one's.
		while(uPos < m_uCantBichos && !bEncontrado)
		{
			CBicho Bicho = GetBicho(uPos);
			if(Bicho != null && Bicho.GetRango() > pBicho.GetRango())
			{
				bEncontrado = true;
			}
			else
			{
				uPos++;
			}
		}
		// When such a member exists the new one is appended through the bool overload; otherwise
		// it goes to slot 0, the director slot, through the positional overload.
		if(bEncontrado)
		{
			MiembroInserta(pBicho,false);
		}
		else
		{
			MiembroInserta(pBicho,0);
		}
	}

	void MiembroSaca(CBicho pBicho)
	{
		uint uPos = GetIndiceBicho(pBicho);
		if(pBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO)
		{
			// A removed patroller is recorded at the next free entry of the out list, so
			// MiembroInserta can later drop it from there.
			m_papBichosFuera[m_uCantBichosFuera] = m_papBichos[uPos];
			m_uCantBichosFuera++;
		}
		// Both arrays have the same length, so this bound shifts every m_papBichos entry after
		// uPos left by one; the vacated last used slot is then nulled.
		for(int i = (int)uPos; i < m_papBichosFuera.Length - 1; i++)
		{
			m_papBichos[i] = m_papBichos[i + 1];
		}
		m_uCantBichos--;
		m_papBichos[m_uCantBichos] = null;
	}

	bool EsMiembro(CBicho pBicho)
	{
		// Linear search over only the used slots.
		return ElementoEnVector(pBicho, m_papBichos, GetCantBichos());
	}

	uint GetOrdenVigiladorDirector()
	{ return s_aOrdenVigiladorParaDirector[(uint)m_Estado]; }

	uint GetOrdenVigiladorPatrullero()
	{ return s_aOrdenVigiladorParaPatrullero[(uint)m_Estado]; }

	TDescriptorPosicion GetDescPosGuia(uint uRow, uint uCol)
	{
		TDescriptorPosicion DescPos = new TDescriptorPosicion();
		// Rows after the first follow the member directly in front, in the same column one row
		// earlier.
		if(uRow != 0)
		{
			DescPos.CopyFrom(GetBicho(uRow - 1, uCol).GetDescPos_INSTANCE());
		}
		else
		{
			// Row 0 is placed beside the director, e.g. 3 columns with separation 2 put column 0
			// at -2, column 1 at 0 and column 2 at +2.
			float fX = (uCol - 0.5f * (GetCols() - 1)) * this.GetSepX();
			PosicionaRespectoAPosicion(DescPos, GetpDescPosDirector(), GetAnguloDirector(), fX, 0.0f);
			CorrigePosicionParaBicho(DescPos, GetBichoDirector());
		}
		return DescPos;
	}

	void PonTrazaLaser(CBicho pOrigen, CBicho pDestino)
	{
		// Any previous pair is switched off before it is replaced; passing a null end stores it
		// without switching on a new trace.
		if(m_pOrigenTrazaLaser != null && m_pDestinoTrazaLaser != null)
		{
			Globals.g_pMundo.GetGestorTrazasLaser().DesactivaTrazaLaser(m_pOrigenTrazaLaser, m_pDestinoTrazaLaser);
		}
		m_pOrigenTrazaLaser = pOrigen;
		m_pDestinoTrazaLaser = pDestino;
		if(m_pOrigenTrazaLaser != null && m_pDestinoTrazaLaser != null)
		{
			Globals.g_pMundo.GetGestorTrazasLaser().ActivaTrazaLaser(m_pOrigenTrazaLaser, m_pDestinoTrazaLaser, 7,true);
		}
	}

	void QuitaTrazaLaser()
	{
		if(m_pOrigenTrazaLaser != null && m_pDestinoTrazaLaser != null)
		{
			Globals.g_pMundo.GetGestorTrazasLaser().DesactivaTrazaLaser(m_pOrigenTrazaLaser, m_pDestinoTrazaLaser);
		}
		m_pOrigenTrazaLaser = null;
		m_pDestinoTrazaLaser = null;
	}

	void QuitaTrazaSegunEstado()
	{
		// Only these attending states drop the trace; in any other state the laser stays as it is.
		switch(m_Estado)
		{
		case TEstado.ST_AtendiendoCadaverYendo:
		case TEstado.ST_AtendiendoCadaverEmparrados:
		case TEstado.ST_AtendiendoCadaverAtendiendo:
		case TEstado.ST_AtendiendoSenueloYendo:
		case TEstado.ST_AtendiendoSenueloEmparrados:
		case TEstado.ST_AtendiendoSenueloBuscando:
		case TEstado.ST_AtendiendoSenueloPateando:
		case TEstado.ST_AtendiendoAtontadoYendo:
		case TEstado.ST_AtendiendoAtontadoEsperando:
		case TEstado.ST_AtendiendoTabacoYendo:
		case TEstado.ST_AtendiendoTabacoEmparrados:
		case TEstado.ST_AtendiendoBotellaYendo:
		case TEstado.ST_AtendiendoBotellaEmparrados:
		case TEstado.ST_AtendiendoAtadoYAmordazadoYendo:
		case TEstado.ST_AtendiendoAtadoYAmordazadoEsperando:
			QuitaTrazaLaser();
			break;
		}
	}
}
