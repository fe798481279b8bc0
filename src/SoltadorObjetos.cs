using System;

public class SoltadorObjetos
{
	/// <summary>
	/// Shared iterator over the sectors collected under the object's volume in SueltaZodiac.
	/// Because it is static and reused by every call, each Set is paired with End before the method
	/// moves on.
	/// </summary>
	private static CDynamicSetIterator<TSector> s_TSector_Set_Iter = new CDynamicSetIterator<TSector>();

	private static CLinkedListPtrPlusIterator_ReadOnly<CBicho> s_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

	/// <summary>
	/// Derives the search radius so the object clears the bicho: the object's largest 2D radius
	/// plus the bicho's plus 0.5, e.g. 1.2 + 0.8 + 0.5 = 2.5. It then delegates to the private
	/// overload. Returns false without touching the outputs when neither pObjeto nor pVolColObjeto
	/// supplies a volume.
	/// </summary>
	public static bool CalcPosicionSoltarObjeto(CBicho pBicho, CBicho pObjeto, ref TVector3 pPosSuelta, ref TSector ppSector, TiposSuelta DondeSoltar, CVolColision pVolColObjeto, bool bSinAngulo, TAngulo Ang)
	{
		bool result = false;
		if (pObjeto != null && pObjeto.GetVolColision() != null || pVolColObjeto != null)
		{
			CVolColision volObjeto = ((pVolColObjeto != null) ? pVolColObjeto : pObjeto.GetVolColision());
			// A null pBicho falls back to the bicho selected through MiscConsolas, whose collision
			// volume is then required.
			if (pBicho == null)
			{
				pBicho = MiscConsolas.Pri_GetBichoSeleccionado();
			}
			float fRadio = volObjeto.GetRadioMaximo2DVolumen() + pBicho.GetVolColision().GetRadioMaximo2DVolumen() + 0.5f;
			result = CalcPosicionSoltarObjeto(pBicho, pObjeto, fRadio, ref pPosSuelta, ref ppSector, DondeSoltar, pVolColObjeto, bSinAngulo, Ang);
		}
		return result;
	}

	/// <summary>
	/// Ang only matters when bSinAngulo is false, in which case this default c_90_Ang becomes the
	/// absolute start direction.
	/// </summary>
	public static bool CalcPosicionSoltarObjeto(CBicho pBicho, CBicho pObjeto, ref TVector3 pPosSuelta, ref TSector ppSector, TiposSuelta DondeSoltar, CVolColision pVolColObjeto = null, bool bSinAngulo = true)
	{
		return CalcPosicionSoltarObjeto(pBicho, pObjeto, ref pPosSuelta, ref ppSector, DondeSoltar, pVolColObjeto, bSinAngulo, TAngulo.c_90_Ang);
	}

	/// <summary>
	/// Maps the drop type to a sector criterion and validates one given spot. A value not listed
	/// leaves the criterion null and returns false. Preferred-water and near-shore drops accept any
	/// passable sector here, and preferred-dry drops accept walkable sectors.
	/// </summary>
	public static bool PosicionSoltarBichoValida(CBicho pBicho, CBicho pObjeto, TVector3 PosicionSuelta, TSector pSectorSuelta, TAngulo AnguloSuelta, TiposSuelta DondeSoltar, CVolColision pVolColObjeto = null, bool bMirarAlturas = true)
	{
		FN_SECTOR_CRITERIA pFSectorValido = null;
		switch (DondeSoltar)
		{
		case TiposSuelta.SUELTA_SOLO_EN_ACUATICO:
			pFSectorValido = CondicionesValidezSectoresSoltarObjetoAgua;
			break;
		case TiposSuelta.SUELTA_SOLO_EN_SECO:
			pFSectorValido = CondicionesValidezSectoresSoltarObjetoSeco;
			break;
		case TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ACUATICO:
			pFSectorValido = CondicionesValidezSectoresSoltarObjetoTransitable;
			break;
		case TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ORILLA_CERCANA:
			pFSectorValido = CondicionesValidezSectoresSoltarObjetoTransitable;
			break;
		case TiposSuelta.SUELTA_EN_CAMINABLE:
			pFSectorValido = CondicionesValidezSectoresSoltarObjetoCaminable;
			break;
		case TiposSuelta.SUELTA_PREFERENTEMENTE_EN_SECO:
			pFSectorValido = CondicionesValidezSectoresSoltarObjetoCaminable;
			break;
		}
		if (pFSectorValido == null)
		{
			return false;
		}
		return PosicionSoltarBichoValida(pBicho, pObjeto, PosicionSuelta, pSectorSuelta, AnguloSuelta, pFSectorValido, pVolColObjeto, bMirarAlturas);
	}

	/// <summary>
	/// Searches walkable ground with the same rules as
	/// CondicionesValidezSectoresSoltarObjetoCaminable, and the first valid direction wins.
	/// pPosSuelta and ppSector are written on every attempt, so after a false result they hold the
	/// last candidate tried and must not be used.
	/// </summary>
	public static bool SueltaDondeSea(CBicho pBicho, CBicho pObjeto, float fRadio, ref TVector3 pPosSuelta, ref TSector ppSector, TAngulo AnguloInicial, CVolColision pVolColObjeto, bool bSinAngulo, TAngulo Ang)
	{
		bool result = false;
		TAngulo angulo = default(TAngulo);
		// With bSinAngulo true the fan starts from AnguloInicial; otherwise Ang is the start.
		if (bSinAngulo)
		{
			angulo.CopyFrom(AnguloInicial);
		}
		else
		{
			angulo.CopyFrom(Ang);
		}
		TAngulo incremento = TAngulo.MakeAnguloGrados(10f);
		bool bSumar = true;
		for (uint intento = 0u; intento < 36f && !result; intento++)
		{
			angulo.SinCos(out var pSinAng, out var pCosAng);
			pPosSuelta.x = pBicho.GetPos().x + pCosAng * fRadio;
			pPosSuelta.y = pBicho.GetPos().y + pSinAng * fRadio;
			// A candidate counts only if a movement line from the bicho reaches it. The trace also
			// yields the sector it lands in, whose height then sets z.
			if (pBicho.GetSector().GetMapa().TraceLineMove(pBicho.GetPos(), pPosSuelta, pBicho.GetSector(), 10f, 10f, ref ppSector))
			{
				pPosSuelta.z = ppSector.GetAltura(pPosSuelta);
				result = PosicionSoltarBichoValida(pBicho, pObjeto, pPosSuelta, ppSector, angulo, (TSector pSector) => pSector.EsTransitable() && pSector.EsTerrenoCaminable() && !pSector.EsAutoTransferPeatones() && !pSector.EsAutoTransferVehiculos(), pVolColObjeto);
			}
			// Fan-out stepping: the increment grows by 10 degrees and flips sign each pass, so
			// attempts visit start, +10, -10, +20, -20 and so on. Attempt 35 reaches +180, so the
			// 36 attempts cover every 10-degree direction once.
			angulo.SetSuma(angulo, incremento);
			if (bSumar)
			{
				incremento.SetSuma(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			else
			{
				incremento.SetResta(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			incremento.SetResta(TAngulo.c_ZeroAng, incremento);
			bSumar = !bSumar;
		}
		return result;
	}

	/// <summary>
	/// Starts the fan from the bicho's own facing.
	/// </summary>
	public static bool SueltaDondeSea(CBicho pBicho, CBicho pObjeto, float fRadio, ref TVector3 pPosSuelta, ref TSector ppSector, CVolColision pVolColObjeto = null, bool bSinAngulo = true)
	{
		return SueltaDondeSea(pBicho, pObjeto, fRadio, ref pPosSuelta, ref ppSector, pBicho.GetAngulo(), pVolColObjeto, bSinAngulo, TAngulo.c_90_Ang);
	}

	/// <summary>
	/// Accepts any passable ground that does not auto-transfer. The loop stops at the first valid
	/// water spot, otherwise the first valid spot is kept, and the outputs are only written on
	/// success.
	/// </summary>
	public static bool SueltaPreferentementeEnAgua(CBicho pBicho, CBicho pObjeto, float fRadio, ref TVector3 pPosSuelta, ref TSector ppSector, CVolColision pVolColObjeto, bool bSinAngulo, TAngulo Ang)
	{
		bool result = false;
		TAngulo angulo = default(TAngulo);
		if (bSinAngulo)
		{
			angulo.CopyFrom(pBicho.GetAngulo());
		}
		else
		{
			angulo.CopyFrom(Ang);
		}
		TAngulo incremento = TAngulo.MakeAnguloGrados(10f);
		// Candidates are built in locals so the outputs can hold the first valid spot while the
		// search keeps looking.
		TVector3 pPosSuelta2 = default(TVector3);
		TSector pSector = null;
		bool bEnAgua = false;
		bool bSumar = true;
		for (uint intento = 0u; intento < 36f && !bEnAgua; intento++)
		{
			angulo.SinCos(out var pSinAng, out var pCosAng);
			pPosSuelta2.x = pBicho.GetPos().x + pCosAng * fRadio;
			pPosSuelta2.y = pBicho.GetPos().y + pSinAng * fRadio;
			if (pBicho.GetSector().GetMapa().TraceLineMove(pBicho.GetPos(), pPosSuelta2, pBicho.GetSector(), 10f, 10f, ref pSector))
			{
				pPosSuelta2.z = pSector.GetAltura(pPosSuelta2);
				if (PosicionSoltarBichoValida(pBicho, pObjeto, pPosSuelta2, pSector, angulo, (TSector pSector2) => pSector2.EsTransitable() && !pSector2.EsAutoTransferPeatones() && !pSector2.EsAutoTransferVehiculos(), pVolColObjeto))
				{
					bEnAgua = pSector.EsTerrenoAcuatico();
					if (!result)
					{
						pPosSuelta = pPosSuelta2;
						ppSector = pSector;
						result = true;
					}
					else if (bEnAgua)
					{
						pPosSuelta = pPosSuelta2;
						ppSector = pSector;
					}
				}
			}
			// Same alternating fan-out as in SueltaDondeSea.
			angulo.SetSuma(angulo, incremento);
			if (bSumar)
			{
				incremento.SetSuma(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			else
			{
				incremento.SetResta(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			incremento.SetResta(TAngulo.c_ZeroAng, incremento);
			bSumar = !bSumar;
		}
		return result;
	}

	public static bool SueltaPreferentementeEnAgua(CBicho pBicho, CBicho pObjeto, float fRadio, ref TVector3 pPosSuelta, ref TSector ppSector, CVolColision pVolColObjeto = null, bool bSinAngulo = true)
	{
		return SueltaPreferentementeEnAgua(pBicho, pObjeto, fRadio, ref pPosSuelta, ref ppSector, pVolColObjeto, bSinAngulo, TAngulo.c_90_Ang);
	}

	/// <summary>
	/// Mirror of SueltaPreferentementeEnAgua with dry terrain as the preferred kind. Any passable,
	/// non-auto-transfer spot is accepted and the first valid one is stored at once. A later dry
	/// spot replaces it and ends the search. Outputs are written only when a valid spot is found.
	/// </summary>
	public static bool SueltaPreferentementeEnSeco(CBicho pBicho, CBicho pObjeto, float fRadio, ref TVector3 pPosSuelta, ref TSector ppSector, CVolColision pVolColObjeto, bool bSinAngulo, TAngulo Ang)
	{
		bool result = false;
		TAngulo angulo = default(TAngulo);
		if (bSinAngulo)
		{
			angulo.CopyFrom(pBicho.GetAngulo());
		}
		else
		{
			angulo.CopyFrom(Ang);
		}
		TAngulo incremento = TAngulo.MakeAnguloGrados(10f);
		TVector3 pPosSuelta2 = default(TVector3);
		TSector pSector = null;
		bool bEnSeco = false;
		bool bSumar = true;
		for (uint intento = 0u; intento < 36f && !bEnSeco; intento++)
		{
			angulo.SinCos(out var pSinAng, out var pCosAng);
			pPosSuelta2.x = pBicho.GetPos().x + pCosAng * fRadio;
			pPosSuelta2.y = pBicho.GetPos().y + pSinAng * fRadio;
			if (pBicho.GetSector().GetMapa().TraceLineMove(pBicho.GetPos(), pPosSuelta2, pBicho.GetSector(), 10f, 10f, ref pSector))
			{
				pPosSuelta2.z = pSector.GetAltura(pPosSuelta2);
				if (PosicionSoltarBichoValida(pBicho, pObjeto, pPosSuelta2, pSector, angulo, (TSector pSector2) => pSector2.EsTransitable() && !pSector2.EsAutoTransferPeatones() && !pSector2.EsAutoTransferVehiculos(), pVolColObjeto))
				{
					bEnSeco = pSector.EsTerrenoSeco();
					if (!result)
					{
						pPosSuelta = pPosSuelta2;
						ppSector = pSector;
						result = true;
					}
					else if (bEnSeco)
					{
						pPosSuelta = pPosSuelta2;
						ppSector = pSector;
					}
				}
			}
			// Same alternating fan-out as in SueltaDondeSea.
			angulo.SetSuma(angulo, incremento);
			if (bSumar)
			{
				incremento.SetSuma(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			else
			{
				incremento.SetResta(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			incremento.SetResta(TAngulo.c_ZeroAng, incremento);
			bSumar = !bSumar;
		}
		return result;
	}

	/// <summary>
	/// Water-only search; the lambda applies the same test as
	/// CondicionesValidezSectoresSoltarObjetoAgua, and the first valid direction wins. As in
	/// SueltaDondeSea, the outputs are overwritten on each attempt and are meaningful only when
	/// true is returned.
	/// </summary>
	public static bool SueltaUnicamenteEnAgua(CBicho pBicho, CBicho pObjeto, float fRadio, ref TVector3 pPosSuelta, ref TSector ppSector, CVolColision pVolColObjeto, bool bSinAngulo, TAngulo Ang)
	{
		bool result = false;
		TAngulo angulo = default(TAngulo);
		if (bSinAngulo)
		{
			angulo.CopyFrom(pBicho.GetAngulo());
		}
		else
		{
			angulo.CopyFrom(Ang);
		}
		TAngulo incremento = TAngulo.MakeAnguloGrados(10f);
		bool bSumar = true;
		for (uint intento = 0u; intento < 36f && !result; intento++)
		{
			angulo.SinCos(out var pSinAng, out var pCosAng);
			pPosSuelta.x = pBicho.GetPos().x + pCosAng * fRadio;
			pPosSuelta.y = pBicho.GetPos().y + pSinAng * fRadio;
			if (pBicho.GetSector().GetMapa().TraceLineMove(pBicho.GetPos(), pPosSuelta, pBicho.GetSector(), 10f, 10f, ref ppSector))
			{
				pPosSuelta.z = ppSector.GetAltura(pPosSuelta);
				result = PosicionSoltarBichoValida(pBicho, pObjeto, pPosSuelta, ppSector, angulo, (TSector pSector) => pSector.EsTransitable() && pSector.EsTerrenoAcuatico() && !pSector.EsAutoTransferPeatones() && !pSector.EsAutoTransferVehiculos(), pVolColObjeto);
			}
			angulo.SetSuma(angulo, incremento);
			if (bSumar)
			{
				incremento.SetSuma(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			else
			{
				incremento.SetResta(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			incremento.SetResta(TAngulo.c_ZeroAng, incremento);
			bSumar = !bSumar;
		}
		return result;
	}

	/// <summary>
	/// Dry-only search; the lambda matches CondicionesValidezSectoresSoltarObjetoSeco (passable,
	/// walkable and dry). The outputs are overwritten on each attempt, as in
	/// SueltaUnicamenteEnAgua.
	/// </summary>
	public static bool SueltaUnicamenteEnSeco(CBicho pBicho, CBicho pObjeto, float fRadio, ref TVector3 pPosSuelta, ref TSector ppSector, CVolColision pVolColObjeto, bool bSinAngulo, TAngulo Ang)
	{
		bool result = false;
		TAngulo angulo = default(TAngulo);
		if (bSinAngulo)
		{
			angulo.CopyFrom(pBicho.GetAngulo());
		}
		else
		{
			angulo.CopyFrom(Ang);
		}
		TAngulo incremento = TAngulo.MakeAnguloGrados(10f);
		bool bSumar = true;
		for (uint intento = 0u; intento < 36f && !result; intento++)
		{
			angulo.SinCos(out var pSinAng, out var pCosAng);
			pPosSuelta.x = pBicho.GetPos().x + pCosAng * fRadio;
			pPosSuelta.y = pBicho.GetPos().y + pSinAng * fRadio;
			if (pBicho.GetSector().GetMapa().TraceLineMove(pBicho.GetPos(), pPosSuelta, pBicho.GetSector(), 10f, 10f, ref ppSector))
			{
				pPosSuelta.z = ppSector.GetAltura(pPosSuelta);
				result = PosicionSoltarBichoValida(pBicho, pObjeto, pPosSuelta, ppSector, angulo, (TSector pSector) => pSector.EsTransitable() && pSector.EsTerrenoCaminable() && pSector.EsTerrenoSeco() && !pSector.EsAutoTransferPeatones() && !pSector.EsAutoTransferVehiculos(), pVolColObjeto);
			}
			angulo.SetSuma(angulo, incremento);
			if (bSumar)
			{
				incremento.SetSuma(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			else
			{
				incremento.SetResta(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			incremento.SetResta(TAngulo.c_ZeroAng, incremento);
			bSumar = !bSumar;
		}
		return result;
	}

	/// <summary>
	/// Ranks valid directions by what the sectors under the object's volume touch, and keeps the
	/// best. First choice is shore next to the bicho plus deep or submarine water with no dry
	/// ground, which ends the search at once. Next comes the first shore spot without dry ground,
	/// then the first shore spot that touches dry ground, and failing all that the first valid spot
	/// of any kind. Returns whether ppSector was set.
	/// </summary>
	public static bool SueltaZodiac(CBicho pBicho, CBicho pObjeto, float fRadio, ref TVector3 pPosSuelta, ref TSector ppSector, CVolColision pVolColObjeto, bool bSinAngulo, TAngulo Ang)
	{
		TAngulo angulo = default(TAngulo);
		if (bSinAngulo)
		{
			angulo.CopyFrom(pBicho.GetAngulo());
		}
		else
		{
			angulo.CopyFrom(Ang);
		}
		TAngulo incremento = TAngulo.MakeAnguloGrados(10f);
		TVector3 pPosSuelta2 = default(TVector3);
		TSector newSectorInit = null;
		// ppSector doubles as the flag for whether anything has been stored, so it is cleared
		// before the search and tested in the last branch and on return.
		ppSector = null;
		bool bEnAguaProfunda = false;
		bool bEnOrillaSinSeco = false;
		bool bEnOrilla = false;
		bool bSumar = true;
		CDynamicSet<TSector> sectoresBajoVolumen = new CDynamicSet<TSector>(8);
		sectoresBajoVolumen.Init(10);
		// With no override volume, pObjeto must be non-null here. Calls through the private
		// dispatcher ensure one of the two supplies a volume.
		CVolColision volObjeto = ((pVolColObjeto != null) ? pVolColObjeto : pObjeto.GetVolColision());
		for (uint intento = 0u; intento < 36f && !bEnAguaProfunda; intento++)
		{
			angulo.SinCos(out var pSinAng, out var pCosAng);
			pPosSuelta2.x = pBicho.GetPos().x + pCosAng * fRadio;
			pPosSuelta2.y = pBicho.GetPos().y + pSinAng * fRadio;
			if (pBicho.GetSector().GetMapa().TraceLineMove(pBicho.GetPos(), pPosSuelta2, pBicho.GetSector(), 10f, 10f, ref newSectorInit))
			{
				pPosSuelta2.z = newSectorInit.GetAltura(pPosSuelta2);
				// Unlike PosicionSoltarBichoValida, this always applies the 25-unit height limit.
				// Instead of a sector criterion, it fills sectoresBajoVolumen with the sectors
				// CalcSectoresBajoVolumenSinSalto reports for the volume, which the loop below
				// classifies.
				if (!newSectorInit.EstaFueraDelMapa() && Math.Abs(pPosSuelta2.z - pBicho.GetPos().z) <= 25f && CVolColision.CalcSectoresBajoVolumenSinSalto(volObjeto, pPosSuelta2, newSectorInit, angulo, sectoresBajoVolumen) && TodosBichosAceptanPosicionObjeto(pObjeto, pPosSuelta2, angulo, pBicho.GetSector().GetMapa(), pVolColObjeto))
				{
					bool bTocaOrilla = false;
					bool bTocaSeco = false;
					bool bNoTransitable = false;
					bool bTocaProfunda = false;
					s_TSector_Set_Iter.Set(sectoresBajoVolumen, false);
					// Stops at the first impassable sector, which rules out the whole candidate.
					while (!s_TSector_Set_Iter.IsAtEnd && !bNoTransitable)
					{
						TSector sector = s_TSector_Set_Iter;
						// Shore only counts when it is the bicho's own sector or one adjacent to
						// it.
						if ((sector == pBicho.GetSector() || sector.EsAdyacenteA(pBicho.GetSector())) && sector.EsTerrenoOrilla())
						{
							bTocaOrilla = true;
						}
						if (sector.EsTerrenoSeco())
						{
							bTocaSeco = true;
						}
						if (!sector.EsTransitable())
						{
							bNoTransitable = true;
						}
						if (sector.EsTerrenoAguaProfunda() || sector.EsTerrenoSubmarino())
						{
							bTocaProfunda = true;
						}
						s_TSector_Set_Iter++;
					}
					s_TSector_Set_Iter.End();
					if (!bNoTransitable)
					{
						// The loop condition ends the search right after this assignment.
						if (!bEnAguaProfunda && bTocaOrilla && !bTocaSeco && bTocaProfunda)
						{
							bEnAguaProfunda = true;
							pPosSuelta = pPosSuelta2;
							ppSector = newSectorInit;
						}
						else if (!bEnOrillaSinSeco && bTocaOrilla && !bTocaSeco && !bEnAguaProfunda)
						{
							bEnOrillaSinSeco = true;
							pPosSuelta = pPosSuelta2;
							ppSector = newSectorInit;
						}
						else if (!bEnOrilla && bTocaOrilla && !bEnOrillaSinSeco && !bEnAguaProfunda)
						{
							bEnOrilla = true;
							pPosSuelta = pPosSuelta2;
							ppSector = newSectorInit;
						}
						else if (!bEnOrilla && !bEnOrillaSinSeco && !bEnAguaProfunda && ppSector == null)
						{
							pPosSuelta = pPosSuelta2;
							ppSector = newSectorInit;
						}
					}
				}
			}
			angulo.SetSuma(angulo, incremento);
			if (bSumar)
			{
				incremento.SetSuma(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			else
			{
				incremento.SetResta(incremento, TAngulo.MakeAnguloGrados(10f));
			}
			incremento.SetResta(TAngulo.c_ZeroAng, incremento);
			bSumar = !bSumar;
			// Cleared every attempt so one candidate's sectors do not carry into the next. This
			// also runs when the checks above were short-circuited.
			sectoresBajoVolumen.Vacia();
		}
		return ppSector != null;
	}

	/// <summary>
	/// Returns true when the object placed at PosObjeto collides with none of the world's
	/// collidable bichos, stopping at the first collision. pObjeto itself is skipped, which lets a
	/// bicho be tested at its own future position.
	/// </summary>
	public static bool TodosBichosAceptanPosicionObjeto(CBicho pObjeto, TVector3 PosObjeto, TAngulo AnguloObjeto, CMapa pMapaObjeto, CVolColision pVolColObjeto = null)
	{
		bool bColision = false;
		CLinkedListPtrPlus<CBicho> listaBichosChocables = Globals.g_pMundo.GetListaBichosChocables();
		s_CBicho_Plus_Iter.Set(listaBichosChocables, true);
		while (!s_CBicho_Plus_Iter.IsAtEnd && !bColision)
		{
			CBicho pOtroBicho = s_CBicho_Plus_Iter;
			if (pOtroBicho != pObjeto)
			{
				// A bicho with a motor decides through it, given a snapshot of its current
				// position, sector and angle. This path needs a real pObjeto.
				if (pOtroBicho.GetMotor() != null && pObjeto != null)
				{
					TEstadoEstaticoDinamico pEstado = new TEstadoEstaticoDinamico();
					pEstado.Posicion = pOtroBicho.GetPos();
					pEstado.pSector = pOtroBicho.GetSector();
					pEstado.Ang.CopyFrom(pOtroBicho.GetAngulo());
					bColision = pOtroBicho.GetMotor().OtroBichoColisionaMiMovimiento(pEstado, pObjeto, PosObjeto, AnguloObjeto);
				}
				else
				{
					// Otherwise a plain volume test: same map, the other bicho has a volume, its
					// collision type is not 7, and, when pObjeto exists, pObjeto's collision type
					// is at least the other's. With a null pObjeto the override volume supplies
					// the shape and the type comparison is dropped.
					CVolColision volOtro = pOtroBicho.GetVolColision();
					CVolColision volObjeto = ((pVolColObjeto != null) ? pVolColObjeto : pObjeto.GetVolColision());
					bColision = ((pObjeto == null) ? (pMapaObjeto == pOtroBicho.GetSector().GetMapa() && volOtro != null && pOtroBicho.GetTipoColision() != 7 && CVolColision.SiIntersecanVolumenes(volObjeto, PosObjeto, AnguloObjeto, volOtro, pOtroBicho.GetPos(), pOtroBicho.GetAngulo())) : (pMapaObjeto == pOtroBicho.GetSector().GetMapa() && volOtro != null && pObjeto.GetTipoColision() >= pOtroBicho.GetTipoColision() && pOtroBicho.GetTipoColision() != 7 && CVolColision.SiIntersecanVolumenes(volObjeto, PosObjeto, AnguloObjeto, volOtro, pOtroBicho.GetPos(), pOtroBicho.GetAngulo())));
				}
			}
			s_CBicho_Plus_Iter++;
		}
		s_CBicho_Plus_Iter.End();
		return !bColision;
	}

	/// <summary>
	/// Does nothing when the object has no collision volume, leaving all outputs untouched.
	/// </summary>
	public static void CalcPuntoYAnguloParaSoltarBichoEnPos(CBicho pBicho, CBicho pObjeto, TTipoMovilidad TipoMovilidad, TDescriptorPosicion PosDondeQuieroSoltarElBicho, TiposSuelta DondeSoltar, ref TDescriptorPosicion pPosDondeIr, ref TAngulo pAnguloEnQuePonerse, ref TDescriptorPosicion pPosDondeDeboSoltarElObjeto, float fSeparacionExtra = 0f)
	{
		if (pObjeto != null && pObjeto.GetVolColision() != null)
		{
			CalcPuntoYAnguloParaSoltarBichoEnPos(pBicho, pObjeto, TipoMovilidad, PosDondeQuieroSoltarElBicho, ref pPosDondeIr, ref pAnguloEnQuePonerse, ref pPosDondeDeboSoltarElObjeto, 0u, fSeparacionExtra, DondeSoltar);
		}
	}

	/// <summary>
	/// For callers that only have a radius. It wraps fRadio in a temporary cylinder volume, runs
	/// the search with no object, and ends the cylinder afterwards. The object's angle is then
	/// taken as zero.
	/// </summary>
	public static void CalcPuntoYAnguloParaSoltarBichoEnPos(CBicho pBicho, float fRadio, TTipoMovilidad TipoMovilidad, TDescriptorPosicion PosDondeQuieroSoltarElBicho, TiposSuelta DondeSoltar, ref TDescriptorPosicion pPosDondeIr, ref TAngulo pAnguloEnQuePonerse, ref TDescriptorPosicion pPosDondeDeboSoltarElObjeto, float fSeparacionExtra = 0f)
	{
		CVolColisionCilindro cilindro = new CVolColisionCilindro();
		cilindro.Init(fRadio, 20f);
		CalcPuntoYAnguloParaSoltarBichoEnPos(pBicho, null, TipoMovilidad, PosDondeQuieroSoltarElBicho, ref pPosDondeIr, ref pAnguloEnQuePonerse, ref pPosDondeDeboSoltarElObjeto, 0u, fSeparacionExtra, DondeSoltar, cilindro);
		cilindro.End();
	}

	/// <summary>
	/// Dispatches to the search routine for the drop type. A type not listed, or no volume from
	/// either source, returns false. SUELTA_EN_CAMINABLE passes the bicho's facing as the start
	/// angle.
	/// </summary>
	private static bool CalcPosicionSoltarObjeto(CBicho pBicho, CBicho pObjeto, float fRadio, ref TVector3 pPosSuelta, ref TSector ppSector, TiposSuelta DondeSoltar, CVolColision pVolColObjeto, bool bSinAngulo, TAngulo Ang)
	{
		bool result = false;
		if (pObjeto != null && pObjeto.GetVolColision() != null || pVolColObjeto != null)
		{
			switch (DondeSoltar)
			{
			case TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ACUATICO:
				result = SueltaPreferentementeEnAgua(pBicho, pObjeto, fRadio, ref pPosSuelta, ref ppSector, pVolColObjeto, bSinAngulo, Ang);
				break;
			case TiposSuelta.SUELTA_PREFERENTEMENTE_EN_SECO:
				result = SueltaPreferentementeEnSeco(pBicho, pObjeto, fRadio, ref pPosSuelta, ref ppSector, pVolColObjeto, bSinAngulo, Ang);
				break;
			case TiposSuelta.SUELTA_SOLO_EN_ACUATICO:
				result = SueltaUnicamenteEnAgua(pBicho, pObjeto, fRadio, ref pPosSuelta, ref ppSector, pVolColObjeto, bSinAngulo, Ang);
				break;
			case TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ORILLA_CERCANA:
				result = SueltaZodiac(pBicho, pObjeto, fRadio, ref pPosSuelta, ref ppSector, pVolColObjeto, bSinAngulo, Ang);
				break;
			case TiposSuelta.SUELTA_SOLO_EN_SECO:
				result = SueltaUnicamenteEnSeco(pBicho, pObjeto, fRadio, ref pPosSuelta, ref ppSector, pVolColObjeto, bSinAngulo, Ang);
				break;
			case TiposSuelta.SUELTA_EN_CAMINABLE:
				result = SueltaDondeSea(pBicho, pObjeto, fRadio, ref pPosSuelta, ref ppSector, pBicho.GetAngulo(), pVolColObjeto, bSinAngulo, Ang);
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Checks, in order: the sector is inside the map; the height differs from the bicho's by at
	/// most 25 unless bMirarAlturas is false (e.g. a bicho at z 100 accepts 124 and rejects 126);
	/// the object's volume rests over sectors meeting pFSectorValido; and no bicho collides. pBicho
	/// must be non-null, since its position and map are read.
	/// </summary>
	private static bool PosicionSoltarBichoValida(CBicho pBicho, CBicho pObjeto, TVector3 PosicionSuelta, TSector pSectorSuelta, TAngulo AnguloSuelta, FN_SECTOR_CRITERIA pFSectorValido, CVolColision pVolColObjeto, bool bMirarAlturas = true)
	{
		bool result = false;
		if (pObjeto != null && pObjeto.GetVolColision() != null || pVolColObjeto != null)
		{
			CVolColision volObjeto = ((pVolColObjeto != null) ? pVolColObjeto : pObjeto.GetVolColision());
			result = !pSectorSuelta.EstaFueraDelMapa() && (!bMirarAlturas || Math.Abs(PosicionSuelta.z - pBicho.GetPos().z) <= 25f) && CVolColision.VolumenEstaSobreSectoresCorrectos(volObjeto, PosicionSuelta, pSectorSuelta, AnguloSuelta, pFSectorValido, 0.2f, false) && TodosBichosAceptanPosicionObjeto(pObjeto, PosicionSuelta, AnguloSuelta, pBicho.GetSector().GetMapa(), pVolColObjeto);
		}
		return result;
	}

	/// <summary>
	/// Two-stage search toward a target spot. It first finds a drop point at or around
	/// PosDondeQuieroSoltarElBicho, then a standing point for the bicho around that drop point.
	/// Height checks are off in both stages, so the target need not be near the bicho's height.
	/// </summary>
	private static void CalcPuntoYAnguloParaSoltarBichoEnPos(CBicho pBicho, CBicho pObjeto, TTipoMovilidad TipoMovilidad, TDescriptorPosicion PosDondeQuieroSoltarElBicho, ref TDescriptorPosicion pPosDondeIr, ref TAngulo pAnguloEnQuePonerse, ref TDescriptorPosicion pPosDondeDeboSoltarElObjeto, uint uFlags, float fSeparacionExtra, TiposSuelta DondeSoltar, CVolColision pVolColObjeto = null)
	{
		bool bEncontrado = false;
		FN_SECTOR_CRITERIA criteria = null;
		switch (DondeSoltar)
		{
		case TiposSuelta.SUELTA_SOLO_EN_ACUATICO:
			criteria = CondicionesValidezSectoresSoltarObjetoAgua;
			break;
		case TiposSuelta.SUELTA_SOLO_EN_SECO:
			criteria = CondicionesValidezSectoresSoltarObjetoSeco;
			break;
		case TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ACUATICO:
			criteria = CondicionesValidezSectoresSoltarObjetoTransitable;
			break;
		case TiposSuelta.SUELTA_PREFERENTEMENTE_EN_ORILLA_CERCANA:
			criteria = CondicionesValidezSectoresSoltarObjetoTransitable;
			break;
		case TiposSuelta.SUELTA_EN_CAMINABLE:
			criteria = CondicionesValidezSectoresSoltarObjetoCaminable;
			break;
		case TiposSuelta.SUELTA_PREFERENTEMENTE_EN_SECO:
			criteria = CondicionesValidezSectoresSoltarObjetoCaminable;
			break;
		}
		TDescriptorPosicion posSoltar = new TDescriptorPosicion();
		TDescriptorPosicion posIr = new TDescriptorPosicion();
		TAngulo anguloObjeto = default(TAngulo);
		posSoltar.pSector = null;
		posIr.pSector = null;
		CVolColision volObjeto = ((pVolColObjeto != null) ? pVolColObjeto : pObjeto.GetVolColision());
		if (pBicho != null && PosDondeQuieroSoltarElBicho.pSector != null)
		{
			float fRadioObjeto = volObjeto.GetRadioMaximo2DVolumen();
			CMapa mapa = PosDondeQuieroSoltarElBicho.pSector.GetMapa();
			posSoltar.Posicion = PosDondeQuieroSoltarElBicho.Posicion;
			posSoltar.pSector = PosDondeQuieroSoltarElBicho.pSector;
			// An override volume is placed at zero angle; otherwise the object keeps its current
			// facing.
			anguloObjeto.CopyFrom((pVolColObjeto != null) ? TAngulo.c_ZeroAng : pObjeto.GetAngulo());
			// If the target sector itself fails the criterion, no search runs and nothing is
			// found.
			if (criteria(posSoltar.pSector))
			{
				bool bSueltaValida = PosicionSoltarBichoValida(pBicho, pObjeto, posSoltar.Posicion, posSoltar.pSector, anguloObjeto, criteria, pVolColObjeto, bMirarAlturas: false);
				if (!bSueltaValida)
				{
					// Ring search: the step is a fifth of the object radius, at least 1, and rings
					// run from radius 1 to just past the object radius. For radius 12.3: step 2,
					// limit 12 + 1 + 2 = 15, rings 1, 3, ..., 13. For radius 3: step 0 becomes 1,
					// limit 5, rings 1 to 4.
					int paso = (int)(fRadioObjeto / 5f);
					if (paso <= 0)
					{
						paso = 1;
					}
					int radioMaximo = (int)fRadioObjeto + 1 + paso;
					for (int radio = 1; radio < radioMaximo && !bSueltaValida; radio += paso)
					{
						TAngulo angulo = TAngulo.c_ZeroAng;
						TAngulo incremento = TAngulo.MakeAnguloGrados(10f);
						bool bSumar = true;
						float fRadioBusqueda = radio;
						// Each ring tries 36 directions with the same alternating fan-out,
						// starting at angle zero.
						for (uint intento = 0u; intento < 36f && !bSueltaValida; intento++)
						{
							angulo.SinCos(out var pSinAng, out var pCosAng);
							posSoltar.Posicion.x = PosDondeQuieroSoltarElBicho.Posicion.x + pCosAng * fRadioBusqueda;
							posSoltar.Posicion.y = PosDondeQuieroSoltarElBicho.Posicion.y + pSinAng * fRadioBusqueda;
							// A candidate needs a sector near the target and a clear movement line
							// from the target, so the drop point stays connected to the requested
							// spot.
							posSoltar.pSector = mapa.FindSectorCercano(PosDondeQuieroSoltarElBicho.Posicion, posSoltar.Posicion, PosDondeQuieroSoltarElBicho.pSector);
							if (posSoltar.pSector != null)
							{
								posSoltar.Posicion.z = posSoltar.pSector.GetAltura(posSoltar.Posicion);
								if (PosDondeQuieroSoltarElBicho.pSector.GetMapa().TraceLineMove(PosDondeQuieroSoltarElBicho.Posicion, posSoltar.Posicion, PosDondeQuieroSoltarElBicho.pSector, 10f, 10f))
								{
									bSueltaValida = PosicionSoltarBichoValida(pBicho, pObjeto, posSoltar.Posicion, posSoltar.pSector, anguloObjeto, criteria, pVolColObjeto, bMirarAlturas: false);
								}
							}
							angulo.SetSuma(angulo, incremento);
							if (bSumar)
							{
								incremento.SetSuma(incremento, TAngulo.MakeAnguloGrados(10f));
							}
							else
							{
								incremento.SetResta(incremento, TAngulo.MakeAnguloGrados(10f));
							}
							incremento.SetResta(TAngulo.c_ZeroAng, incremento);
							bSumar = !bSumar;
						}
					}
				}
				if (bSueltaValida)
				{
					bool bPosIrValida = false;
					TAngulo anguloIr = default(TAngulo);
					// The first standing point lies from the drop point toward the bicho's current
					// position, so the side the bicho is already on is tried first.
					anguloIr.SetFromVector(pBicho.GetPos().x - posSoltar.Posicion.x, pBicho.GetPos().y - posSoltar.Posicion.y);
					TAngulo incrementoIr = TAngulo.MakeAnguloGrados(10f);
					bool bSumarIr = true;
					// The standing distance keeps both volumes apart, e.g. object radius 1.5 +
					// extra 0.5 + bicho radius 0.8 = 2.8.
					float fDistancia = fRadioObjeto + fSeparacionExtra + pBicho.GetVolColision().GetRadioMaximo2DVolumen();
					for (uint intentoIr = 0u; intentoIr < 36f && !bPosIrValida; intentoIr++)
					{
						anguloIr.SinCos(out var pSinAng2, out var pCosAng2);
						posIr.Posicion.x = posSoltar.Posicion.x + pCosAng2 * fDistancia;
						posIr.Posicion.y = posSoltar.Posicion.y + pSinAng2 * fDistancia;
						posIr.pSector = mapa.FindSectorCercano(posSoltar.Posicion, posIr.Posicion, posSoltar.pSector);
						if (posIr.pSector != null)
						{
							posIr.Posicion.z = posIr.pSector.GetAltura(posIr.Posicion);
							if (posSoltar.pSector.GetMapa().TraceLineMove(posSoltar.Posicion, posIr.Posicion, posSoltar.pSector, 10f, 10f))
							{
								bPosIrValida = PosicionSoltarBichoValida(pBicho, pBicho, posIr.Posicion, posIr.pSector, anguloIr, criteria, null, bMirarAlturas: false);
							}
						}
						anguloIr.SetSuma(anguloIr, incrementoIr);
						if (bSumarIr)
						{
							incrementoIr.SetSuma(incrementoIr, TAngulo.MakeAnguloGrados(10f));
						}
						else
						{
							incrementoIr.SetResta(incrementoIr, TAngulo.MakeAnguloGrados(10f));
						}
						incrementoIr.SetResta(TAngulo.c_ZeroAng, incrementoIr);
						bSumarIr = !bSumarIr;
					}
					if (bPosIrValida)
					{
						bEncontrado = true;
					}
				}
			}
		}
		// On success the bicho is set to face from the standing point toward the drop point. On
		// failure only the two sector fields are nulled, and positions and angle are left as they
		// were, so callers test pSector.
		if (bEncontrado)
		{
			pPosDondeIr.CopyFrom(posIr);
			pPosDondeDeboSoltarElObjeto.CopyFrom(posSoltar);
			pAnguloEnQuePonerse.SetFromVector(posSoltar.Posicion.x - posIr.Posicion.x, posSoltar.Posicion.y - posIr.Posicion.y);
		}
		else
		{
			pPosDondeIr.pSector = null;
			pPosDondeDeboSoltarElObjeto.pSector = null;
		}
	}

	/// <summary>
	/// Water rule: passable and aquatic, and not an auto-transfer sector for pedestrians or
	/// vehicles.
	/// </summary>
	private static bool CondicionesValidezSectoresSoltarObjetoAgua(TSector pSector)
	{
		if (pSector.EsTransitable() && pSector.EsTerrenoAcuatico() && !pSector.EsAutoTransferPeatones())
		{
			return !pSector.EsAutoTransferVehiculos();
		}
		return false;
	}

	/// <summary>
	/// Dry rule: passable, walkable and dry, excluding auto-transfer sectors.
	/// </summary>
	private static bool CondicionesValidezSectoresSoltarObjetoSeco(TSector pSector)
	{
		if (pSector.EsTransitable() && pSector.EsTerrenoCaminable() && pSector.EsTerrenoSeco() && !pSector.EsAutoTransferPeatones())
		{
			return !pSector.EsAutoTransferVehiculos();
		}
		return false;
	}

	/// <summary>
	/// Loosest rule, used for preferred-water and near-shore drops: any passable sector that is not
	/// auto-transfer.
	/// </summary>
	private static bool CondicionesValidezSectoresSoltarObjetoTransitable(TSector pSector)
	{
		if (pSector.EsTransitable() && !pSector.EsAutoTransferPeatones())
		{
			return !pSector.EsAutoTransferVehiculos();
		}
		return false;
	}

	/// <summary>
	/// Walkable rule, used for walkable and preferred-dry drops: passable and walkable, excluding
	/// auto-transfer sectors.
	/// </summary>
	private static bool CondicionesValidezSectoresSoltarObjetoCaminable(TSector pSector)
	{
		if (pSector.EsTransitable() && pSector.EsTerrenoCaminable() && !pSector.EsAutoTransferPeatones())
		{
			return !pSector.EsAutoTransferVehiculos();
		}
		return false;
	}
}
