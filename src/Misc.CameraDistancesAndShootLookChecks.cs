/*
 * Gathers static helpers for cameras, distances and targeting. One group picks a camera turn and
 * tilt from which a scene position can be seen, using scene camera lists, a fixed angle table or a
 * sweep around preferred angles. Another computes squared distances between creatures and position
 * descriptors, returning 1e+08f when the two cannot be compared. The last group decides whether a
 * controlled creature may shoot a creature, dummy or position, or look or aim through windows,
 * doors, ladders and cables. The civilian-range and box-content checks share static iterators,
 * which each walk must close with End().
 */
using System;

public partial class Misc
{
	/// <summary>
	/// Recentres the camera only when the creature is the active one; otherwise it does nothing.
	/// </summary>
	public static void CentraCamaraEnBichoSiEsElActivo(CBicho pBicho)
	{
		if (TestBichoEsElActivo(pBicho))
			CentraCamaraEnBicho(pBicho, -1);
	}
	/// <summary>
	/// Tries each camera of the scene (or of its parent scene) in turn. A 2D scene reads its 2D
	/// cameras and any other scene reads its 3D cameras. The first camera from which
	/// PosicionVisibleDesdeObservador reports the position as visible is kept. If the scene has no
	/// description or no camera set, it returns without touching the angles.
	/// </summary>
	public static void SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario2D(TDescriptorPosicion DescPos, ref TAngulo pAngGiro, ref TAngulo pAngInclinacion)
	{
		CDescEscenario pDescEscenario = GetDescEscenario(GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPos.pSector));
		CEscenarioMundoVisual emvCamaras = pDescEscenario != null ? pDescEscenario.GetEmv() : null;
		if (emvCamaras != null)
		{
			bool bEscenario2d = pDescEscenario.Is2D();

			TAngulo AngGiro = pAngGiro;
			TAngulo AngInclinacion = pAngInclinacion;

			// The count is decremented before each use, so cameras are tried from index count-1
			// down to 0. With 3 cameras the order is 2, 1, 0.
			uint i = emvCamaras.GetNumCamaras();
			bool bVisible = false;
			if (i > 0)
			{
				do
				{
					-- i;
					// A null camera leaves the previous candidate angles in place, so the
					// visibility test runs again on those angles.
					if (bEscenario2d)
					{
						CCamaraEscenarioVisual pCamaraVisual = emvCamaras.GetCamara(i);
						if (pCamaraVisual != null)
						{
							AngGiro.Set(pCamaraVisual.GetGiro());
							AngInclinacion.Set(pCamaraVisual.GetInclinacion());
						}
					}
					else
					{
						CCamaraFondo3d pCamaraVisual3d = emvCamaras.GetCamara3d(i);
						if (pCamaraVisual3d != null)
						{
							AngGiro.Set(pCamaraVisual3d.GetGiro());
							AngInclinacion.Set(pCamaraVisual3d.GetInclinacion());
						}
					}
				}
				while (!(bVisible = PosicionVisibleDesdeObservador(DescPos, AngGiro, AngInclinacion)) && i != 0);
			}
			// Only a camera that sees the position is copied back, index 0 included; with no
			// cameras or none visible the caller's angles are left as they were.
			if (bVisible)
			{
				pAngGiro.CopyFrom(AngGiro);
				pAngInclinacion.CopyFrom(AngInclinacion);
			}
		}
	}
	/// <summary>
	/// Searches for a viewing angle near the preferred turn and tilt, testing each candidate with
	/// PosicionVisibleDesdeObservador. It stops at the first hit and copies that pair into the
	/// output angles. If nothing is visible, pAngGiro and pAngIncl are left unchanged.
	/// </summary>
	public static void SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario3D(TDescriptorPosicion DescPos, TAngulo AngGiroPreferido, TAngulo AngInclPreferido, ref TAngulo pAngGiro, ref TAngulo pAngIncl)
	{
		TAngulo AngGiroAux = TAngulo.c_ZeroAng;
		TAngulo AngInclAux = TAngulo.c_ZeroAng;
		TAngulo AngGradoRotacionHorizontal = new TAngulo();
		TAngulo AngGradoRotacionVertical = new TAngulo();
		byte nContVueltasGrados = 0;
		bool bEncontrado = false;
		//Comprobamos Todo el contorno en 20 grados;
		for (int nContGirosHorizontalTasks = (int)(360.0f / TAngulo.c_20_Ang.GetGrados()); nContGirosHorizontalTasks > 0 && bEncontrado == false; --nContGirosHorizontalTasks)
		{
			if (nContVueltasGrados == 0)
				AngGradoRotacionVertical.SetSuma(AngInclPreferido, AngInclAux);
			else
			{
				AngGradoRotacionVertical.SetResta(AngInclPreferido, AngInclAux);
				AngInclAux.SetSuma(AngInclAux, TAngulo.c_20_Ang);
			}
			for (int nContGirosVerticalTasks = (int)(360.0f / TAngulo.c_20_Ang.GetGrados()); nContGirosVerticalTasks > 0 && bEncontrado == false; --nContGirosVerticalTasks)
			{
				// nContVueltasGrados flips on every inner pass, so the turn alternates around the
				// preferred value. The sequence is preferred+0, preferred-0, then the offset grows
				// by one step, then preferred+20, preferred-20, preferred+40, and so on.
				if (nContVueltasGrados == 0)
					AngGradoRotacionHorizontal.SetSuma(AngGiroPreferido, AngGiroAux);
				else
				{
					AngGradoRotacionHorizontal.SetResta(AngGiroPreferido, AngGiroAux);
					AngGiroAux.SetSuma(AngGiroAux, TAngulo.c_20_Ang);
				}

				if (PosicionVisibleDesdeObservador(DescPos, AngGradoRotacionHorizontal, AngGradoRotacionVertical) == true)
				{
					pAngGiro.CopyFrom(AngGradoRotacionHorizontal);
					pAngIncl.CopyFrom(AngGradoRotacionVertical);
					bEncontrado = true;
				}

				// The toggle is flipped after each test, so an add step is always followed by a
				// subtract step with the same offset.
				nContVueltasGrados ^= 1;
			}
		}
	}
	/// <summary>
	/// Walks the scene's fixed table of camera angles in order and keeps the first entry from which
	/// the position is visible. If none is visible but the table exists, entry 0 is used as the
	/// fallback. With an empty table, the caller's own angles are copied back unchanged.
	/// </summary>
	public static void SeleccionaGiroEInclinacionPredefinidosDesdeDondeSeVeLaPosicionEnEscenario3D(TDescriptorPosicion DescPos, ref TAngulo pAngGiro, ref TAngulo pAngInclinacion)
	{
		CDescEscenario pDescEscenario = GetDescEscenario(GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPos.pSector));
		CEscenarioMundoVisual emvCamaras = pDescEscenario != null ? pDescEscenario.GetEmv() : null;
		TAngulo Ang = pAngGiro;
		TAngulo AngInclin = pAngInclinacion;
		if (emvCamaras != null)
		{
			// pInfo stays null when the table is empty. The loop below then never runs, and the
			// fallback is skipped.
			CDescEscenario.TInfoAnguloCamaras[] pInfo = null;
			int numCamaras = pDescEscenario.GetNumAnguloCamaras();
			if (numCamaras != 0)
				pInfo = pDescEscenario.GetTablaAnguloCamaras();
			bool bVisible = false;
			for (int i = 0; i < numCamaras && bVisible == false; ++i)
			{
				// SetGrados suggests the table stores degrees, which are written into the working
				// angles before each visibility test.
				Ang.SetGrados(pInfo[i].fAngulo);
				AngInclin.SetGrados(pInfo[i].fInclinacion);

				if (PosicionVisibleDesdeObservador(DescPos, Ang, AngInclin))
				{
					bVisible = true;
				}
			}
			if (!bVisible && pInfo != null)
			{
				Ang.SetGrados(pInfo[0].fAngulo);
				AngInclin.SetGrados(pInfo[0].fInclinacion);
			}
			pAngGiro.CopyFrom(Ang);
			pAngInclinacion.CopyFrom(AngInclin);
		}
	}
	/// <summary>
	/// Returns the squared distance between two creatures, or 1e+08f when they are in different
	/// scenes and neither can see the other's scene. Callers compare the result against squared
	/// ranges, so the sentinel behaves as "very far".
	/// </summary>
	public static float Dist2Bichos(CBicho pBicho1, CBicho pBicho2)
	{
		TVector3 Pos1 = pBicho1.GetPos();
		TVector3 Pos2 = pBicho2.GetPos();
		bool posibleCalcularDistancia = true;
		// In the same scene, a creature inside a vehicle is measured from the vehicle's position
		// instead of its own.
		if (pBicho1.m_nEscenario == pBicho2.m_nEscenario)
		{
			if (pBicho1.GetBichoHabitaculoEnElQueEsta() != null)
				Pos1 = pBicho1.GetBichoHabitaculoEnElQueEsta().GetPos();
			if (pBicho2.GetBichoHabitaculoEnElQueEsta() != null)
				Pos2 = pBicho2.GetBichoHabitaculoEnElQueEsta().GetPos();
		}
		else if (pBicho2.GetTransferPorElQueMiro() != null && pBicho2.GetDummy() != null && pBicho1.m_nEscenario == pBicho2.GetDummy().GetEscenario())
		{
			Pos1 = pBicho1.GetPos();
			Pos2 = pBicho2.GetDummy().GetPos();
		}
		else if (pBicho1.GetTransferPorElQueMiro() != null && pBicho1.GetDummy() != null && pBicho1.GetDummy().GetEscenario() == pBicho2.m_nEscenario)
		{
			Pos1 = pBicho1.GetDummy().GetPos();
			Pos2 = pBicho2.GetPos();
		}
		else
			posibleCalcularDistancia = false;

		// The sentinel 1e+08f is returned unless one of the branches above made a distance
		// possible.
		float fDistancia2 = 1e+08f;
		if (posibleCalcularDistancia) fDistancia2 = GlobalMembers.Dist2Vector(Pos1, Pos2);
		return fDistancia2;
	}
	/// <summary>
	/// Squared distance between two position descriptors, or 1e+08f when they do not belong to the
	/// same scene.
	/// </summary>
	public static float Dist2DescPos(TDescriptorPosicion DescPosOrigen, TDescriptorPosicion DescPosDestino)
	{
		if (!CompruebaPosicionesPertenecenAlMismoEscenario(DescPosOrigen, DescPosDestino)) return 1e+08f;
		return GlobalMembers.Dist2Vector(DescPosDestino.Posicion, DescPosOrigen.Posicion);
	}

	public static float Dist2BichoADescPos(CBicho pBicho, TDescriptorPosicion DescPos)
	{
		return Dist2DescPos(pBicho.GetDescPos_INSTANCE(), DescPos);
	}
	/// <summary>
	/// Like Dist2DescPos, but when the scenes differ both positions are first mapped to their
	/// corresponding point in the exterior scene. The result is 1e+08f if either mapping fails.
	/// </summary>
	public static float Dist2CorrespondenciaDescPos(TDescriptorPosicion DescPosOrigen, TDescriptorPosicion DescPosDestino)
	{
		float Dist2=1e+08f;
			if (CompruebaPosicionesPertenecenAlMismoEscenario(DescPosOrigen, DescPosDestino))
				Dist2 = GlobalMembers.Dist2Vector(DescPosDestino.Posicion, DescPosOrigen.Posicion);
			else
			{
				TVector3 PosCorrespondienteOrigen = TVector3.Zero;
				if (GetPosCorrespondienteEnEscenarioExterior(ref PosCorrespondienteOrigen, DescPosOrigen))
				{
					TVector3 PosCorrespondienteDestino = TVector3.Zero;

					if (GetPosCorrespondienteEnEscenarioExterior(ref PosCorrespondienteDestino, DescPosDestino))
						Dist2 = GlobalMembers.Dist2Vector(PosCorrespondienteDestino, PosCorrespondienteOrigen);
					else
						Dist2 = 1e+08f;
				}
				else
					Dist2 = 1e+08f;
			}
		return Dist2;
    }



    /// <summary>
    /// Adds 90 degrees to convert a world angle into a viewer angle. The result is both returned
    /// and written into Ang.
    /// </summary>
    public static TAngulo AnguloDeMundoAAnguloDeVisor(TAngulo Ang)
    {
		Ang.SetSuma(Ang, TAngulo.c_90_Ang);
		return Ang;
    }



	/// <summary>
	/// Adds 270 degrees, which undoes AnguloDeMundoAAnguloDeVisor because 90 + 270 is a full turn.
	/// For example, 10 degrees becomes 100 in viewer space and 370, that is 10, back in world
	/// space.
	/// </summary>
	public static TAngulo AnguloDeVisorAAnguloDeMundo(TAngulo Ang)
    {
		Ang.SetSuma(Ang, TAngulo.c_270_Ang);
		return Ang;
	}

	/// <summary>
	/// Returns the squared creature-to-bomb distance only when it is below the bomb's squared
	/// radius plus 5000; otherwise it returns 1e+08f. With GetRadio2() = 10000, a distance squared
	/// of 14000 is returned and one of 16000 gives the sentinel. pBomba's special info must be a
	/// TBombaInfo, because the explicit cast throws otherwise.
	/// </summary>
	public static float Dist2Bomba(CBicho pBicho, CBicho pBomba)
	{
		float Distancia2 = 1e08f;
		{
			float Dist = Dist2Bichos(pBicho, pBomba);
			TBombaInfo pInfo = (TBombaInfo)(pBomba.GetInfoEspecial());
			if (Dist < pInfo.GetRadio2() + 5000)
				Distancia2 = Dist;
		}
		return Distancia2;
	}

	/// <summary>
	/// Reports whether any creature in the world's list of creatures that do not allow a bomb
	/// nearby lies within fRango of pBicho. Children are skipped when bIgnoraNinos is set.
	/// Creatures with mission flag 2 are skipped when bIgnoraMisionero is set.
	/// </summary>
	public static bool HayCivilesDentroDeRango(CBicho pBicho, float fRango, bool bIgnoraNinos = false, bool bIgnoraMisionero = false)
	{
		// The range is squared to match the squared distances from Dist2Bichos. A range of 150
		// becomes 22500.
		fRango *= fRango;
		// s_CBicho_Iter is shared static state, so nothing inside this loop may start another walk
		// with it. The break leaves the iterator short of its end, and that is what marks a find.
		for (s_CBicho_Iter.Set(Globals.g_pMundo.GetListaNoPermitenBombaCerca(), true); !s_CBicho_Iter.IsAtEnd; s_CBicho_Iter++)
		{
			CBicho pPersonaje = (CBicho)s_CBicho_Iter;
			if ((!bIgnoraNinos || pPersonaje.GetTipoBicho() != TipoBicho.TPB_NINO)
				&& (!(bIgnoraMisionero && pPersonaje.GetFlagsEspecialMision().IsSet(2))) //miramos que no sea un misionero al que se pueda bombardear
				&&	Dist2Bichos(pPersonaje, pBicho) <= fRango)
				break;
		}
		
		// The result must be read before End() releases the iterator.
		bool Encontrado = !(s_CBicho_Iter.IsAtEnd); 
		s_CBicho_Iter.End();
		return Encontrado;
	}

	/// <summary>
	/// Same search as the creature overload, but measured from a position descriptor with
	/// Dist2DescPos. Civilians in another scene therefore get the 1e+08f sentinel and never count
	/// as in range.
	/// </summary>
	public static bool HayCivilesDentroDeRango(TDescriptorPosicion DescPosOrigen, float fRango, bool bIgnoraNinos = false, bool bIgnoraMisionero = false)
	{
		fRango *= fRango;
		for (s_CBicho_Iter.Set(Globals.g_pMundo.GetListaNoPermitenBombaCerca(), true); !s_CBicho_Iter.IsAtEnd; s_CBicho_Iter++)
		{
			CBicho pPersonaje = (CBicho)s_CBicho_Iter;
			if ((!bIgnoraNinos || pPersonaje.GetTipoBicho() != TipoBicho.TPB_NINO)
				&& (!(bIgnoraMisionero && pPersonaje.GetFlagsEspecialMision().IsSet(2))) //miramos que no sea un misionero al que se pueda bombardear
				 &&	Dist2DescPos(pPersonaje.GetDescPos_INSTANCE(), DescPosOrigen) <= fRango)
				break;
		}

		bool Encontrado = !(s_CBicho_Iter.IsAtEnd);
		s_CBicho_Iter.End();
		return Encontrado;
	}

	/// <summary>
	/// A bomb explodes from an impact only when no listed creature is within its radius plus 100.
	/// The impact must also be one of the listed weapon types: gun, pistol, rifle, short rifle,
	/// flamethrower, explosion or cannon. Any other impact type returns false regardless of
	/// bystanders.
	/// </summary>
	public static bool TestDebeExplosionarPorImpacto(CBicho pBomba, TMsgImpacto pMsgImpacto)
	{
		TBombaInfo pInfo = (TBombaInfo)(pBomba.GetInfoEspecial());
		// The hit creature is taken from the message, or else from the dummy that was hit. It is
		// null if neither is present.
		CBicho pBichoImpactado = pMsgImpacto.pBicho != null ? pMsgImpacto.pBicho : pMsgImpacto.pDummy != null ? pMsgImpacto.pDummy.GetBicho() : null; // pBicho impactado o pBicho asociado al dummy
		bool bSinAliado = pBichoImpactado == null || pBichoImpactado.GetTipoBicho() != TipoBicho.TPB_SOLDADO || !(pBichoImpactado.GetTipoBicho() == TipoBicho.TPB_PATRULLERO);
		CImpacto.TInfoImpacto ptInvImpacto = pMsgImpacto.pImpacto.GetInfo();
		return !HayCivilesDentroDeRango(pBomba, pInfo.GetRadio() + 100.0f, false, bSinAliado)
			&& (ptInvImpacto.TipoImpacto == CImpacto.TTipoImpacto.METRALLETA
			   || ptInvImpacto.TipoImpacto == CImpacto.TTipoImpacto.PISTOLA
			   || ptInvImpacto.TipoImpacto == CImpacto.TTipoImpacto.RIFLE
			   || ptInvImpacto.TipoImpacto == CImpacto.TTipoImpacto.RIFLECORTO
			   || ptInvImpacto.TipoImpacto == CImpacto.TTipoImpacto.LANZALLAMAS
			   || ptInvImpacto.TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION
			   || ptInvImpacto.TipoImpacto == CImpacto.TTipoImpacto.CANION);
	}

	/// <summary>
	/// Scans each ally id from ID_COMANDO up to ID_CANTIDAD, stopping at the first match. A match
	/// is an existing ally other than pBichoAComprobar that passes
	/// CompruebaEsAliadoQuePuedeReclutarChusmas, shares the scene and lies within fDistanciaMax2.
	/// fDistanciaMax2 is compared to a squared distance, so it must already be squared. A null
	/// creature returns false.
	/// </summary>
	public static bool CompruebaHayAliadosCerca(CBicho pBichoAComprobar, float fDistanciaMax2, bool bPermiteRatero = true)
	{
		bool bExisteAliadoCerca = false;
		if (pBichoAComprobar != null)
		{
			for (int i = (int)IdAliado.Val.ID_COMANDO; i < (int)IdAliado.Val.ID_CANTIDAD && !bExisteAliadoCerca; i++)
			{
				CBicho pBichoAliado = IdAliado.GetPunteroAliadoPorId((IdAliado.Val)i);
				if (pBichoAliado != null && !ReferenceEquals(pBichoAliado, pBichoAComprobar) && CompruebaEsAliadoQuePuedeReclutarChusmas(pBichoAliado)
					&& pBichoAliado.m_nEscenario == pBichoAComprobar.m_nEscenario && GlobalMembers.Dist2Vector(pBichoAComprobar.GetPos(), pBichoAliado.GetPos()) <= fDistanciaMax2)
				{
					bExisteAliadoCerca = true;
				}
			}
		}
		return bExisteAliadoCerca;
	}

	/// <summary>
	/// Same scan as CompruebaHayAliadosCerca, but with no recruit check. Besides the creature
	/// itself, it also skips pBichoExcepcion.
	/// </summary>
	public static bool CompruebaHayAliadosCercaExceptoUno(CBicho pBichoAComprobar, float fDistanciaMax2, CBicho pBichoExcepcion)
	{
		bool bExisteAliadoCerca = false;
		if (pBichoAComprobar != null)
		{
			for (int i = (int)IdAliado.Val.ID_COMANDO; i < (int)IdAliado.Val.ID_CANTIDAD && !bExisteAliadoCerca; i++)
			{
				CBicho pBichoAliado = IdAliado.GetPunteroAliadoPorId((IdAliado.Val)i);
				if (pBichoAliado != null && !ReferenceEquals(pBichoAliado, pBichoAComprobar) && !ReferenceEquals(pBichoAliado, pBichoExcepcion) &&
					pBichoAliado.m_nEscenario == pBichoAComprobar.m_nEscenario && GlobalMembers.Dist2Vector(pBichoAComprobar.GetPos(), pBichoAliado.GetPos()) <= fDistanciaMax2)
				{
					bExisteAliadoCerca = true;
				}
			}
		}
		return bExisteAliadoCerca;
	}

	/// <summary>
	/// Maps the creature to its ally id. ID_NULO, ID_NATACHA, ID_ROYAEL, ID_PANCHO and ID_ESTEVE
	/// give false, and every other id gives true.
	/// </summary>
	public static bool CompruebaEsAliadoQuePuedeReclutarChusmas(CBicho pBichoAComprobar)
	{
		IdAliado.Val idAliado = IdAliado.GetIdAliadoPorBicho(pBichoAComprobar);
		bool esAliado = false;
		//comprobamos que sea aliado y que no sea minero/operario/ratero
		switch ((idAliado))
		{
			case IdAliado.Val.ID_NULO:
				esAliado = false;
				break;
			case IdAliado.Val.ID_NATACHA:
				esAliado = false;
				break;
			case IdAliado.Val.ID_ROYAEL:
			case IdAliado.Val.ID_PANCHO:
			case IdAliado.Val.ID_ESTEVE:
				esAliado = false;
				break;
			default:
				esAliado = true;
				break;
		}
		return esAliado;
	}

	/// <summary>
	/// Two creatures count as together when EstaCercaDe finds them within the sum of their
	/// collision radii plus 7. The limit is squared before the call. Radii of 10 and 12 give 29,
	/// passed as 841. Both collision volumes must be CVolColisionCilindro, or the casts throw.
	/// </summary>
	public static bool BichosEstanJuntos(CBicho pBicho1, CBicho pBicho2, TTipoMovilidad Movilidad= TTipoMovilidad.TMOV_ALEMAN)
	{

		float Distancia = (((CVolColisionCilindro)pBicho1.GetVolColision()).GetRadio() + ((CVolColisionCilindro)pBicho2.GetVolColision()).GetRadio());
		float DistanciaMinima = 7 + Distancia;
		return EstaCercaDe(pBicho1, pBicho2, Movilidad, (DistanciaMinima*DistanciaMinima));
	}

	/// <summary>
	/// Reads flag number 8 of the items carried. A creature without ally info cannot use the rifle.
	/// </summary>
	public static bool CompruebaPuedeUsarRifle(CBicho pManejable)
	{
		TInfoAliado pInfoManejable = pManejable.GetInfoAliado();
		bool PuedeUsarRifle = false;
		if (pInfoManejable != null)
			PuedeUsarRifle = pInfoManejable.FlagsLleva.IsSetFlagNum(8);

		return PuedeUsarRifle;

	}

	public static bool CompruebaPuedeUsarArpon(CBicho pManejable)
	{
		return true;
	}

	/// <summary>
	/// Only boxes are examined; for them, any weapon, ammunition, mine, grenade or molotov among
	/// the contents makes the result true.
	/// </summary>
	public static bool CajaTieneContenidoExplosivo(CBicho pBicho)
	{
		bool bContieneExplosivo = false;
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_CAJA)
		{
			// The break inside the switch only leaves the switch. The loop ends through its
			// !bContieneExplosivo condition, and End() must still run afterwards to release the
			// shared iterator.
			for (s_TInfoBichoContenido_Iter.Set(pBicho.GetContenedor().GetListaBichosContenidos(), true); !s_TInfoBichoContenido_Iter.IsAtEnd && !bContieneExplosivo; s_TInfoBichoContenido_Iter++)
			{
				switch (((TInfoBichoContenido)s_TInfoBichoContenido_Iter).pBicho.GetTipoBicho())
				{
					case TipoBicho.TPB_PISTOLA: 
					case TipoBicho.TPB_RIFLE:
					case TipoBicho.TPB_RIFLEFRANCO:
					case TipoBicho.TPB_CARGADOR:									
					case TipoBicho.TPB_LANZALLAMAS:
					case TipoBicho.TPB_BAZOOKA:
					case TipoBicho.TPB_GRANADA:
					case TipoBicho.TPB_MINA:
					case TipoBicho.TPB_MINACONTRACARRO:
					case TipoBicho.TPB_MOLOTOV:
					case TipoBicho.TPB_GRANADA_GRANADERO:
						bContieneExplosivo = true;
						break;
				}
			}
			s_TInfoBichoContenido_Iter.End();
		}
		return bContieneExplosivo;
	}

	/// <summary>
	/// Barrels always explode; boxes explode only when CajaTieneContenidoExplosivo finds explosive
	/// contents, and every other type never does.
	/// </summary>
	public static bool ExplotaSiLeDisparas(CBicho pBicho)
	{
		bool explota = false;
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_BARRIL)
			explota = true;
		else if (pBicho.GetTipoBicho() == TipoBicho.TPB_CAJA)
			explota = CajaTieneContenidoExplosivo(pBicho);
		return explota;
	}

	/// <summary>
	/// Uses the grenade explosion's final radius for barrels and explosive boxes, and returns -1
	/// for everything else. The shooting checks only call it after ExplotaSiLeDisparas has returned
	/// true, so -1 never reaches their range test.
	/// </summary>
	public static float GetRangoExplosionBicho(CBicho pBicho)
	{
		float fRango = -1.0f;
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_BARRIL)
			fRango = TRegistroTiposExplosion.GetRegistroTiposExplosion(TTipoExplosion.EXPLO_GRANADA).fRadioFin;
		else if (pBicho.GetTipoBicho() == TipoBicho.TPB_CAJA && CajaTieneContenidoExplosivo(pBicho))
			fRango = TRegistroTiposExplosion.GetRegistroTiposExplosion(TTipoExplosion.EXPLO_GRANADA).fRadioFin;
		return fRango;
	}

	/// <summary>
	/// Shooting at a creature requires a live target with cursor flag 2. An explosive target must
	/// also have no listed creature within its blast range plus 100. The weapon then decides: the
	/// range test runs only when bHacerComprobacionDistancia is true, and each weapon except the
	/// slingshot also needs ammunition. Rifle, short rifle and harpoon also need their usage check.
	/// ARMA_NINGUNA and unknown types give false.
	/// </summary>
	public static bool CompruebaPuedeDispararABicho(CBicho pBicho, CBicho pManejable, TTipoArma TipoArma, bool bHacerComprobacionDistancia= true)
	{
		bool bPuede = pBicho != null && !pBicho.EstaMuertoOMuriendo() && pBicho.GetFlagsCursor().IsSet(2) && (!ExplotaSiLeDisparas(pBicho) || !HayCivilesDentroDeRango(pBicho, GetRangoExplosionBicho(pBicho) + 100.0f));
		// The ally info is read before bPuede is known but only used inside the switch, so it
		// matters only when the base checks pass.
		TInfoAliado pInfoManejable = pManejable.GetInfoAliado();
		if (bPuede)
		{
			switch (TipoArma)
			{
				case TTipoArma.ARMA_PISTOLA:
					bPuede = (bHacerComprobacionDistancia ? DisparoPistolaValido(pBicho, pManejable) : true) && pInfoManejable.uNumBalasPistola != 0;
					break;
				case TTipoArma.ARMA_BAZOOKA:
					bPuede = (bHacerComprobacionDistancia ? DisparoBazookaValido(pBicho, pManejable) : true) && pInfoManejable.uNumBalasBazooka != 0;
					break; 
				case TTipoArma.ARMA_METRALLETA:
					bPuede = (bHacerComprobacionDistancia ? DisparoMetralletaValido(pBicho, pManejable) : true) && pInfoManejable.uNumBalasMetralleta != 0;
					break; 
				case TTipoArma.ARMA_RIFLE:
					bPuede = (bHacerComprobacionDistancia ? DisparoRifleValido(pBicho, pManejable) : true) && CompruebaPuedeUsarRifle(pManejable) && pInfoManejable.uNumBalasRifle != 0; 
					break; 
				case TTipoArma.ARMA_RIFLECORTO:
					bPuede = (bHacerComprobacionDistancia ? DisparoRifleCortoValido(pBicho, pManejable) : true) && CompruebaPuedeUsarRifleCorto(pManejable) && pInfoManejable.uNumBalasRifleCorto != 0; 
					break;
				case TTipoArma.ARMA_ARPON:
					bPuede = (bHacerComprobacionDistancia ? DisparoArponValido(pBicho, pManejable) : true) && CompruebaPuedeUsarArpon(pManejable) && pInfoManejable.uNumBalasArpon != 0; 
					break;
				case TTipoArma.ARMA_TIRACHINAS:
					bPuede = (bHacerComprobacionDistancia ? DisparoTirachinasValido(pBicho, pManejable) : true);
					break; 
				case TTipoArma.ARMA_NINGUNA:
					bPuede = false; 
					break; 
				default:
					bPuede = false; 
					break; 
			}
		}
		return bPuede;
	}


	/// <summary>
	/// Mirrors CompruebaPuedeDispararABicho for a dummy. Liveness, blast and civilian checks run on
	/// the dummy's creature, but the required cursor flag is 512 instead of 2. Range checks use the
	/// dummy overloads.
	/// </summary>
	public static bool CompruebaPuedeDispararADummy(CDummy pDummy, CBicho pManejable, TTipoArma TipoArma, bool bHacerComprobacionDistancia = true)
	{
		bool bPuede = pDummy != null && !pDummy.GetBicho().EstaMuertoOMuriendo() && pDummy.GetBicho().GetFlagsCursor().IsSet(512) && (!ExplotaSiLeDisparas(pDummy.GetBicho()) || !HayCivilesDentroDeRango(pDummy.GetBicho(), GetRangoExplosionBicho(pDummy.GetBicho()) + 100.0f));
		TInfoAliado pInfoManejable = pManejable.GetInfoAliado();
		if (bPuede)
		{
			switch (TipoArma)
			{
				case TTipoArma.ARMA_PISTOLA:
					bPuede = (bHacerComprobacionDistancia? DisparoPistolaValido(pDummy, pManejable) : true) && pInfoManejable.uNumBalasPistola != 0;
					break;
				case TTipoArma.ARMA_BAZOOKA:
					bPuede = (bHacerComprobacionDistancia ? DisparoBazookaValido(pDummy, pManejable) : true) && pInfoManejable.uNumBalasBazooka != 0;
					break;
				case TTipoArma.ARMA_METRALLETA:
					bPuede = (bHacerComprobacionDistancia ? DisparoMetralletaValido(pDummy, pManejable) : true) && pInfoManejable.uNumBalasMetralleta != 0;
					break;
				case TTipoArma.ARMA_RIFLE:
					bPuede = (bHacerComprobacionDistancia ? DisparoRifleValido(pDummy, pManejable) : true) &&  CompruebaPuedeUsarRifle(pManejable) &&  pInfoManejable.uNumBalasRifle != 0;
					break;
				case TTipoArma.ARMA_RIFLECORTO:
					bPuede = (bHacerComprobacionDistancia ? DisparoRifleCortoValido(pDummy, pManejable) : true) && CompruebaPuedeUsarRifleCorto(pManejable) && pInfoManejable.uNumBalasRifleCorto != 0;
					break;
				case TTipoArma.ARMA_ARPON:
					bPuede = (bHacerComprobacionDistancia ? DisparoArponValido(pDummy, pManejable) : true) &&  CompruebaPuedeUsarArpon(pManejable) &&  pInfoManejable.uNumBalasArpon != 0;
					break;
				case TTipoArma.ARMA_TIRACHINAS:
					bPuede = (bHacerComprobacionDistancia ? DisparoTirachinasValido(pDummy, pManejable) : true);
					break;
				case TTipoArma.ARMA_NINGUNA:
					bPuede = false;
					break;
				default:
					bPuede = false;
					break;
			}
		}
		return bPuede;
	}

	/// <summary>
	/// Wraps the position and sector into a descriptor and delegates to the descriptor overload.
	/// </summary>
	public static bool CompruebaPuedeDispararAPosicion(TVector3 Posicion, TSector pSector, CBicho pManejable, TTipoArma TipoArma, bool bHacerComprobacionDistancia= true)
	{
		return CompruebaPuedeDispararAPosicion(new TDescriptorPosicion()
		{
			Posicion = Posicion,
			pSector = pSector,
		}, pManejable, TipoArma, bHacerComprobacionDistancia);
	}


	/// <summary>
	/// A position can be a target only when it has a sector. There is no liveness or civilian
	/// check, and the per-weapon rules match the creature and dummy versions.
	/// </summary>
	public static bool CompruebaPuedeDispararAPosicion(TDescriptorPosicion DescPos,CBicho pManejable, TTipoArma TipoArma, bool bHacerComprobacionDistancia = true)
	{
		bool bPuede = DescPos.pSector != null;
		TInfoAliado pInfoManejable = pManejable.GetInfoAliado();
		if (bPuede)
		{
			switch (TipoArma)
			{
				case TTipoArma.ARMA_PISTOLA:
					bPuede = (bHacerComprobacionDistancia? DisparoPistolaValido(DescPos, pManejable) : true) && pInfoManejable.uNumBalasPistola != 0;
					break;
				case TTipoArma.ARMA_BAZOOKA:
					bPuede = (bHacerComprobacionDistancia ? DisparoBazookaValido(DescPos, pManejable) : true) && pInfoManejable.uNumBalasBazooka != 0;
					break;
				case TTipoArma.ARMA_METRALLETA:
					bPuede = (bHacerComprobacionDistancia ? DisparoMetralletaValido(DescPos, pManejable) : true) && pInfoManejable.uNumBalasMetralleta != 0;
					break;
				case TTipoArma.ARMA_RIFLE:
					bPuede = (bHacerComprobacionDistancia ? DisparoRifleValido(DescPos, pManejable) : true) &&  CompruebaPuedeUsarRifle(pManejable) &&  pInfoManejable.uNumBalasRifle != 0;
					break;
				case TTipoArma.ARMA_RIFLECORTO:
					bPuede = (bHacerComprobacionDistancia ? DisparoRifleCortoValido(DescPos, pManejable) : true) && CompruebaPuedeUsarRifleCorto(pManejable) && pInfoManejable.uNumBalasRifleCorto != 0;
					break;
				case TTipoArma.ARMA_ARPON:
					bPuede = (bHacerComprobacionDistancia ? DisparoArponValido(DescPos, pManejable) : true) &&  CompruebaPuedeUsarArpon(pManejable) &&  pInfoManejable.uNumBalasArpon != 0;
					break;
				case TTipoArma.ARMA_TIRACHINAS:
					bPuede = (bHacerComprobacionDistancia ? DisparoTirachinasValido(DescPos, pManejable) : true);
					break;
				case TTipoArma.ARMA_NINGUNA:
					bPuede = false;
					break;
				default:
					bPuede = false;
					break;
			}
		}
		return bPuede;
	}

	/// <summary>
	/// The base test needs a working lookout window in the same scene as the creature. The creature
	/// must not be peeking or using binoculars through a transfer, nor already looking through one.
	/// uIdGrupoFachada must be UInt32.MaxValue (no façade group) or the window façade's group.
	/// </summary>
	public static bool CompruebaPuedeMirarPorVentana(CBicho pVentana, CBicho pManejable)
	{
		TInfoVentana pInfoVentana = GetInfoVentanaSiOperativa(pVentana, null);
		TInfoAliado pInfoManejable = pManejable.GetInfoAliado();
		CFachada pfachada = pInfoVentana != null ? pInfoVentana.GetFachadaAsociada() : null;

		//miramos que este en el mismo escenario
		bool bPuede = pInfoVentana != null && pInfoVentana.EsDeMirar() && CompruebaBichoEnEscenarioDeBicho(pVentana, pManejable)
			&& pInfoManejable.pTransferPorElQueCotilleo == null && pInfoManejable.pTransferPorElQueMiroConPrismaticos == null 
			&& !pManejable.EstoyMirandoPorTransfer() &&
			(pManejable.GetInfoAliado().uIdGrupoFachada == UInt32.MaxValue || (pfachada != null && pManejable.GetInfoAliado().uIdGrupoFachada == pfachada.GetIdGrupo()))
			;
		// Extra rules apply only when the window's scene is not a subjective-view scene.
		if (bPuede && GetDescEscenarioSiNOEsMirarEnSubjetiva(pVentana.m_nEscenario) != null)
		{
			CBicho pBichoAsociadoMotorEscala = pManejable.GetMotor().GetEscala();
			CBicho pBichoAsociadoMotorGancho = pManejable.GetMotor().GetGarfio();
			TInfoEscala pInfoEscala = null;
			TInfoGancho pInfoGancho = null;
			TInfoVentana pInfoVentanaRelacionada = null;
			CBicho pBichoVentanaRelacionada = null;
			CBicho pBichoEscala = null;
			CBicho pBichoEscalaRelacionada = null;
			// On a deployed ladder, the window that matters is the sibling of the window the
			// ladder was deployed from. On a grappling hook, it is the window the hook hangs on.
			if (pBichoAsociadoMotorEscala != null && pManejable.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
			{
				pInfoEscala = (TInfoEscala)pBichoAsociadoMotorEscala.GetInfoEspecial();
				if (pInfoEscala != null && pInfoEscala.EstaDesplegadaDesdeVentana())
				{
					pBichoVentanaRelacionada = pInfoEscala.GetVentanaDesdeLaCualEstaDesplegada();
					if (pBichoVentanaRelacionada != null)
					{
						pInfoVentanaRelacionada = (TInfoVentana)pBichoVentanaRelacionada.GetInfoEspecial();
						if (pInfoVentanaRelacionada!=null && pInfoVentanaRelacionada.TieneHermano())
							pBichoEscalaRelacionada = pInfoVentanaRelacionada.GetHermano();
						}
				}
			}
			else if(pBichoAsociadoMotorGancho != null && pManejable.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO)
			{
				pInfoGancho = (TInfoGancho)pBichoAsociadoMotorGancho.GetInfoEspecial();
				if (pInfoGancho != null && pInfoGancho.EstaColgadoAVentana())
					pBichoVentanaRelacionada = pInfoGancho.GetVentanaALaQueEstaColgado();
			}

			//si es un aliado manejado por la ia no puede mirar por las ventanas.
			if (pManejable.GetTipoBicho() == TipoBicho.TPB_CHUSMA)
				bPuede = false;
			//Si es un suicida, miraremos por las ventanas asociadas a ellos
			else if(pfachada!=null)
			{
				//si no es un aliado y no esta en ninguna escala no puede o si es aliado pero no es suicida
				if( (pInfoManejable.uIdGrupoFachada == UInt32.MaxValue && pBichoAsociadoMotorEscala==null&& pBichoAsociadoMotorGancho==null))
					bPuede = false;
				//O si es un aliado suicida y no tiene la ventana asociada
				else if (pInfoManejable.uIdGrupoFachada != UInt32.MaxValue )
				{
					//no es la misma ventana miraremos por el suicida
					if ( pInfoManejable.uIdGrupoFachada != pfachada.GetIdGrupo())
						bPuede = false;
				}
				//es un aliado normal en escala
				else if (pBichoAsociadoMotorEscala != null)
				{
					if (pBichoEscalaRelacionada == null || !ReferenceEquals(pVentana, pBichoEscalaRelacionada))
						bPuede = false;
				}
				else if (pBichoAsociadoMotorGancho != null)
				{
					if (pBichoVentanaRelacionada == null || !ReferenceEquals(pVentana, pBichoVentanaRelacionada))
						bPuede = false;
				}			
			}
			else if (pBichoAsociadoMotorEscala != null || pBichoAsociadoMotorGancho!= null || pInfoManejable.uIdGrupoFachada != UInt32.MaxValue)
			{
				bPuede = false;
			}
		}
		return bPuede;
	}

	/// <summary>
	/// Door peeking needs a working door in the same scene, no diving, and no peeking, binocular
	/// use or transfer looking already under way. The nested tests then refuse a creature climbing
	/// the ladder its motor holds, hanging from its hook, or standing in its façade.
	/// </summary>
	public static bool CompruebaPuedeMirarPorPuerta(CBicho pPuerta, CBicho pManejable)
	{
		TInfoPuerta pInfoPuerta = GetInfoPuertaSiOperativa(pPuerta);
		TInfoAliado pInfoManejable = pManejable.GetInfoAliado();
		bool dentroDeFuncionComprobacion = pManejable.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO;
		bool bPuede = pInfoPuerta != null && dentroDeFuncionComprobacion && CompruebaBichoEnEscenarioDeBicho(pPuerta, pManejable) &&  pInfoManejable.pTransferPorElQueCotilleo == null
			&& pInfoManejable.pTransferPorElQueMiroConPrismaticos == null && pManejable.EstoyMirandoPorTransfer() == false;
		if (bPuede && (pManejable.GetMotor().GetEscala() == null || pManejable.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ESCALANDO))
			if (pManejable.GetMotor().GetGarfio() == null || pManejable.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO)
				if (pManejable.GetFachadaEnLaQueEsta() == null || pManejable.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENFACHADA)
					return true;
		return false;
	}

	/// <summary>
	/// The ladder must work and lead to another scene. While climbing, only the ladder the motor
	/// holds may be used; in any other state any such ladder is accepted.
	/// </summary>
	public static bool CompruebaPuedeMirarPorEscala(CBicho pEscala, CBicho pManejable)
	{
		bool bPuede = false;
		TInfoEscala pInfoEscala = GetInfoEscalaSiOperativa(pEscala);
		if (pInfoEscala != null && pInfoEscala.SubeAOtroEscenario() && pManejable.EstoyMirandoPorTransfer() == false)
		{
			if (pManejable.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO)
			{
				if (ReferenceEquals(pManejable.GetMotor().GetEscala(), pEscala))
					bPuede = true;
			}
			else
				bPuede = true;
		}
		return bPuede;
	}

	/// <summary>
	/// Needs a working ladder access that has a ladder, and the creature must not already be
	/// looking through a transfer.
	/// </summary>
	public static bool CompruebaPuedeMirarPorAccesoEscala(CBicho pAccesoEscala, CBicho pManejable)
	{
		TInfoAccesoEscala pInfoAcceso = GetInfoAccesoEscalaSiOperativa(pAccesoEscala);
		return pAccesoEscala != null && pInfoAcceso != null && pInfoAcceso.GetEscala() != null
			&& pManejable.EstoyMirandoPorTransfer() == false;
	}

	/// <summary>
	/// Looking from a cable is allowed only at the cable's start or end window and only when not
	/// already looking through a transfer. pCable must not be null.
	/// </summary>
	public static bool CompruebaPuedeMirarDesdeCable(CBicho pVentana, CCable pCable, CBicho pManejable)
	{
		bool bPuede = false;
		if (pVentana != null && pManejable.EstoyMirandoPorTransfer() == false)
		{
			if (ReferenceEquals(pVentana, pCable.GetVentanaFinal()) || ReferenceEquals(pVentana, pCable.GetVentanaInicial()))
				bPuede = true;
		}
		return bPuede;
	}

	/// <summary>
	/// Binocular use needs a working window in the creature's scene whose destination scene is a
	/// subjective-view scene, with no peeking or binocular transfer already set. Unlike plain
	/// window looking, the transfer-looking state is not checked.
	/// </summary>
	public static bool CompruebaPuedeMirarPorVentanaConPrismaticos(CBicho pVentana, CBicho pManejable)
	{
		TInfoVentana pInfoVentana = GetInfoVentanaSiOperativa(pVentana, null);
		TInfoAliado pInfoManejable = pManejable.GetInfoAliado();
		bool bPuede = pInfoVentana != null && CompruebaBichoEnEscenarioDeBicho(pVentana, pManejable) && pInfoManejable.pTransferPorElQueCotilleo == null
			&& pInfoManejable.pTransferPorElQueMiroConPrismaticos == null && GetDescEscenarioSiEsMirarEnSubjetiva(pInfoVentana.GetEscenarioDestino()) != null;
		//comprueba que sea normalmente un sitio por el que se pueda mirar y comprobamos que no esten usandola ya
		return bPuede;
	}

	/// <summary>
	/// Aiming through a window is refused when general flag 8388608 is set. It also needs flag 4096
	/// or a window in a non-subjective scene, and the window must be aimable. When
	/// bCompruebaLineaTiro is true, VeVentana must also succeed. The final choice uses a 30-degree
	/// cone around the window angles.
	/// </summary>
	public static bool CompruebaPuedeApuntarMirillaPorVentana(CBicho pVentana, CBicho pManejable, bool bCompruebaLineaTiro = false)
	{
		bool bPuede = false;
		TInfoVentana pInfoVentana = GetInfoVentanaSiOperativa(pVentana, null);
		TInfoAliado pInfoManejable = pManejable.GetInfoAliado();

		if (pVentana != null && !pInfoManejable.FlagsGenerales.IsSet(8388608)) //si ya tiene el fran no
		{
			if (pInfoManejable.FlagsGenerales.IsSet(4096) || GetDescEscenarioSiNOEsMirarEnSubjetiva(pVentana.m_nEscenario) != null)
			{
				if (pInfoVentana != null && pInfoVentana.EsDeApuntar())
				{
					if (!bCompruebaLineaTiro || VeVentana(pVentana, pManejable)) //si no tiene que actualizar la linea de tiro o si que la actualice le dejamos comprobarla
					{
						// A creature leaning out of a window is judged against that window's
						// sibling. The sibling must face the target window, and the target window
						// must face back toward the sibling. Both differences must be strictly
						// under 30 degrees.
						if (pManejable.GetBichoVentanaAsomado() != null) //si esta relacionado con una ventana, comprobaremos en funcion de esa ventana
						{
							TInfoVentana pInfoVentanaRelacionada =(TInfoVentana)pManejable.GetBichoVentanaAsomado().GetInfoEspecial();
							if (pInfoVentanaRelacionada != null)
							{
								CBicho pVentanaReferencia = pInfoVentanaRelacionada.GetHermano();
								if (pVentanaReferencia != null)
								{
									TAngulo AnguloActual = pVentanaReferencia.GetAngulo();
									TAngulo AnguloVentana = pVentana.GetAngulo();

									TAngulo AngRelacionVentanaBicho = new TAngulo(), AngRelacionBichoVentana = new TAngulo(), AngUmbral = new TAngulo();

									AngUmbral.SetGrados(30.0f);

									// The negations give the direction from the sibling to the
									// target window, and the next line gives the reverse. A target
									// 10 units along x from the sibling yields vectors (10, 0) and
									// (-10, 0).
									AngRelacionVentanaBicho.SetFromVector((-(pVentanaReferencia.GetPos().x - pVentana.GetPos().x)), (-pVentanaReferencia.GetPos().y + pVentana.GetPos().y));
									AngRelacionBichoVentana.SetFromVector((-(pVentana.GetPos().x - pVentanaReferencia.GetPos().x)), (-pVentana.GetPos().y + pVentanaReferencia.GetPos().y));

									//comprobamos que al actual este en el umbral del posible y usan para comprobar el angulo de relacion con su otra ventana para evitar disparos indeseados desde otra ventana diferente
									if (AnguloActual.GetDistancia(AngRelacionVentanaBicho).EsMenorQue(AngUmbral) && 
										AnguloVentana.GetDistancia(AngRelacionBichoVentana).EsMenorQue(AngUmbral))
										bPuede = true;
								}
							}
						}
						//si no esta relacionado con alguna ventana, buscamos en funcion de la posicion
						else
						{
							// Without a related window, the window's own angle is compared with
							// the direction from the window to the creature. A creature straight
							// ahead within 30 degrees passes.
							TAngulo AnguloDisparo = pVentana.GetAngulo();
							TAngulo AngRelacionBichoVentana = new TAngulo();
							TAngulo AngUmbral = new TAngulo();
							AngUmbral.SetGrados(30.0f);
							AngRelacionBichoVentana.SetFromVector((pManejable.GetPos().x - pVentana.GetPos().x), (pManejable.GetPos().y - pVentana.GetPos().y));
							if (AnguloDisparo.GetDistancia(AngRelacionBichoVentana).EsMenorQue(AngUmbral))
								bPuede = true;
						}
					}
				}
			}
		}
		return bPuede;
	}

}
