/*
 * Turns explosions into broken-wall models placed along collision lines. Init loads the lines from
 * indexed MSB rows. ExplotaParedes tests each line in the explosion's scenario against the
 * explosion's height band and radius, then projects the explosion onto the line and shifts that
 * spot inward so the model fits between the line's ends. InsertaParedRota rejects overlapping
 * spots before CreaParedRota builds the animator. Run and BeforeDraw then pass each wall to its
 * animator every frame. Run, BeforeDraw, LiberaVars and SolapoAlgunaParedRotaAhi share one
 * iterator field, so none of them may call another while iterating.
 */
using Unity.Mathematics; // math
using UnityEngine;


public class TParedRota : ISavRWSerialise
{
	public int iEscenario;
	public TVector3 vPosicion = new TVector3();
	public TAngulo aAngulo = new TAngulo();
	public TipoAspecto Aspecto;
	public TSector pSector = null;
	public CAnimadorSimple pAnimador = null;
	
	/// <summary>
	/// Fields are read and written in a fixed order, with the sector pointer first, so a save must
	/// be read back in exactly this order.
	/// </summary>
	public int Serialise(ISavRW _pRW) 
	{
		pSector = _pRW.savPtr(pSector);
		iEscenario = _pRW.savType(iEscenario);
		vPosicion = _pRW.savType(vPosicion);
		aAngulo = _pRW.savType(aAngulo);
			
		Aspecto = (TipoAspecto)_pRW.savType(((byte)Aspecto));

		_pRW.savSerialiseInstance<CAnimadorSimple>(ref pAnimador);

		// Visual settings live on the Unity objects rather than in the save, so they are applied
		// again after reading.
		if (_pRW.IsReading())
			ApplyAbiBodges();

		return 0;
	}

	/// <summary>
	/// Sets up the wall's Unity display. It binds the dynamic visual when a display object exists,
	/// rotates the first child -90 degrees about X, turns off shadow casting, stops shader updates
	/// and sets alpha blending at 0.95. It does nothing when there is no animator.
	/// </summary>
	public void ApplyAbiBodges()
	{
		if (pAnimador == null)
			return;

		CControladorAnimacion3d ctrlAnim = pAnimador.GetCtrlAnim().GetControladorAnimacion3d();
		GameObject unityObject = ctrlAnim.GetDisplayObject(true);
		if (unityObject != null)
		{
			GameToUnity.SetGameVisualDinamico(unityObject, ctrlAnim, pAnimador.m_pVisualDinamico, null);
		}

		AbiInstance abiInstance = ctrlAnim.GetAbiInstance();
		abiInstance.transform.GetChild(0).localEulerAngles = new Vector3(-90f, 0f, 0f);
		
		abiInstance.SetDisableShadowCasting(true, false);
		ModelRender modelRender = abiInstance.GetModelRender();
		modelRender.SetDontUpdateShaders(true);
		modelRender.SetAlphaBlended(true, 0.95f);
	}
};

/// <summary>
/// Segment from vPosIni to vPosEnd in one scenario where walls can break, covering fAltura above
/// vPosIni.z.
/// </summary>
public class TLineaColParedesRotas : ISavRWSerialise
{
	public TipoAspecto Aspecto;
	public int iEscenario;
	public TVector3 vPosIni = new TVector3();
	public TVector3 vPosEnd = new TVector3();
	public float fAltura;
	
	public int Serialise(ISavRW _pRW) 
	{
		Aspecto = (TipoAspecto)_pRW.savType(((byte)Aspecto));
		iEscenario = _pRW.savType(iEscenario);
		vPosIni = _pRW.savType(vPosIni);
		vPosEnd = _pRW.savType(vPosEnd);
		fAltura = _pRW.savType(fAltura);
	
		return 0;
	}
};

public class CGestorParedesRotas : ISavRWSerialise
{
	const string ANI_PARED_ROTA = "PARED_ROTA.ANI";
	const int MODELOS_PARED_ROTA = 5; // el ultimo (index 5) es asset por defecto
	
	private bool m_bOk;
	private CLinkedListPtr<TParedRota> m_ParedesRotas = new CLinkedListPtr<TParedRota>();
	private CLinkedListPtr<TLineaColParedesRotas> m_LineasColParedesRotas  = new CLinkedListPtr<TLineaColParedesRotas>();

	private CLinkedListPtrIterator<TParedRota> m_TParedRota_Iter = new CLinkedListPtrIterator<TParedRota>();
	private TDescriptorPosicion m_BeforeDraw_DescPos = new TDescriptorPosicion();
	private CLinkedListPtrIterator<TLineaColParedesRotas> m_TLineaColParedesRotas_Itter = new CLinkedListPtrIterator<TLineaColParedesRotas>();

	private class TTamanoModelo
	{
		public TipoAspecto Aspecto;
		public TVector3 vTamano = new TVector3();
		public float fMargen;
	};
	/// <summary>
	/// Six entries. Lookups scan only the first MODELOS_PARED_ROTA entries by aspect, so the sixth
	/// is reached only as a fallback. The x of vTamano is used as a half-width, y as depth and z as
	/// height.
	/// </summary>
	private static TTamanoModelo[] s_TablaTamanos = new TTamanoModelo[]
	{
		new TTamanoModelo{ Aspecto = TipoAspecto.ASPECTO_PAREDROTA_LN, vTamano = new TVector3(50f, 5f, 120f), fMargen = 9f },
		new TTamanoModelo{ Aspecto = TipoAspecto.ASPECTO_PAREDROTA_LB, vTamano = new TVector3(50f, 5f, 120f), fMargen = 9f },
		new TTamanoModelo{ Aspecto = TipoAspecto.ASPECTO_PAREDROTA_PU, vTamano = new TVector3(50f, 5f, 80f), fMargen = 6f },
		new TTamanoModelo{ Aspecto = TipoAspecto.ASPECTO_PAREDROTA_PD, vTamano = new TVector3(70f, 5f, 90f), fMargen = 7f },
		new TTamanoModelo{ Aspecto = TipoAspecto.ASPECTO_PAREDROTA_BM, vTamano = new TVector3(45f, 5f, 80f), fMargen = 6f },
		// asset por defecto
		new TTamanoModelo{ Aspecto = TipoAspecto.ASPECTO_DEFAULT,      vTamano = new TVector3(50f, 5f, 120f), fMargen = 12f },
	};

	public CGestorParedesRotas()
	{
		m_bOk = false;
	}

	public void Dispose()
	{
		End();
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public int Init(CMsb pMsb)
	{
		// Calling End first releases any lines and walls from an earlier Init, so Init can be
		// repeated.
		End();
		BorraVars();
		int iNumFilas = pMsb.GetNumIndexed();
		for (int t = 0; (t < iNumFilas); t++)
		{
			CMsb pFilaMsb = pMsb.GetByIndex(t);
			if (pFilaMsb != null)
			{
				TLineaColParedesRotas pLinea = new TLineaColParedesRotas();
				pFilaMsb.FindKeyedVector3("POS_INI", ref pLinea.vPosIni);
				pFilaMsb.FindKeyedVector3("POS_END", ref pLinea.vPosEnd);
				string pszEscenario = pFilaMsb.FindKeyedStr("ESCENARIO", "");
				pLinea.iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pszEscenario);
				// The variable is reused here to hold the aspect name, not a scenario.
				pszEscenario = pFilaMsb.FindKeyedStr("ASPECTO", "");
				pLinea.Aspecto = Aspectos.GetTipoAspectoPorNombre(pszEscenario);
				// ALTURA defaults to 30 when the row lacks it.
				pLinea.fAltura = pFilaMsb.FindKeyedFloat("ALTURA", 30.0f);
				m_LineasColParedesRotas.Inserta(pLinea);
			}
		}
		m_bOk = true;
		if (!IsOk()) return 1;
		return 0;
	}

	/// <summary>
	/// Releases only while initialized, so a second call does nothing.
	/// </summary>
	public void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public void Run()
	{
		m_TParedRota_Iter.Set(m_ParedesRotas, true);
		while (!m_TParedRota_Iter.IsAtEnd)
		{
			TParedRota pParedRota = (TParedRota)m_TParedRota_Iter;			
			pParedRota.pAnimador.Run(pParedRota.pSector, pParedRota.aAngulo, pParedRota.vPosicion, false);
			m_TParedRota_Iter++;
		}	
		m_TParedRota_Iter.End();
	}

	public void BeforeDraw()
	{
		m_TParedRota_Iter.Set(m_ParedesRotas, true);
		while (!m_TParedRota_Iter.IsAtEnd)
		{
			TParedRota pParedRota = (TParedRota)m_TParedRota_Iter;			
			m_BeforeDraw_DescPos.Posicion = pParedRota.vPosicion;
			m_BeforeDraw_DescPos.pSector = pParedRota.pSector;
			// One shared position descriptor is refilled for each wall before the call, so no
			// descriptor is allocated per frame.
			pParedRota.pAnimador.BeforeDraw(pParedRota.aAngulo, m_BeforeDraw_DescPos, (uint)pParedRota.iEscenario);
			m_TParedRota_Iter++;
		}	
		m_TParedRota_Iter.End();
	}

	public void ExplotaParedes(CExplosionLogica pExplosion)
	{
		TDatosExplosion pDatosExplosion = pExplosion.GetDatosExplosion();
		m_TLineaColParedesRotas_Itter.Set(m_LineasColParedesRotas, true);
		while (!m_TLineaColParedesRotas_Itter.IsAtEnd)
		{
			TLineaColParedesRotas pLineaTemp = (TLineaColParedesRotas)m_TLineaColParedesRotas_Itter;
			if (pDatosExplosion.pSector.GetIndiceEscenario() == pLineaTemp.iEscenario)
			{
				// The explosion's z must lie strictly between the line base minus the explosion
				// height and the base plus the line height. For example, a base at 0, a line
				// height of 30 and an explosion height of 10 give the band (-10, 30).
				float fLineaMinZ = pLineaTemp.vPosIni.z - pDatosExplosion.fAltura;
				float fLineaMaxZ = pLineaTemp.vPosIni.z + pLineaTemp.fAltura;

				if (pDatosExplosion.Posicion.z > fLineaMinZ && pDatosExplosion.Posicion.z < fLineaMaxZ)
				{
					float fLineaProjTVector3 = 0f;
					float fLineaDistTVector3 = 0f;
					TVector3 vLineaDirTemp = new TVector3();
					GlobalMembers.SubVector(ref vLineaDirTemp, pLineaTemp.vPosEnd, pLineaTemp.vPosIni);
					// Gives the position of the explosion along the line as a fraction t (0 at
					// vPosIni, 1 at vPosEnd) and its perpendicular distance from it.
					Geometry.geom2d_project_point_on_line(pDatosExplosion.Posicion.x, pDatosExplosion.Posicion.y, pLineaTemp.vPosIni.x, pLineaTemp.vPosIni.y, vLineaDirTemp.x, vLineaDirTemp.y, ref fLineaProjTVector3, ref fLineaDistTVector3);
					float fLineaModVectorXY = GlobalMembers.ModVectorXY(vLineaDirTemp);
					float fLineaProjFixH = (15f) / fLineaModVectorXY;
					if (fLineaProjTVector3 >= 1f && fLineaProjTVector3 < (1f + fLineaProjFixH))
						fLineaProjTVector3 = 0.99999f;
					else if (fLineaProjTVector3 < 0f && fLineaProjTVector3 > -fLineaProjFixH)
						fLineaProjTVector3 = 0f;
					if (fLineaProjTVector3 >= 0f && fLineaProjTVector3 < 1f && math.abs(fLineaDistTVector3) < pDatosExplosion.fRadio)
					{
                        CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById(pLineaTemp.iEscenario);
						TVector3 vPosicionParedRotaTVector3 = new TVector3();
						GlobalMembers.AddScaledVector(ref vPosicionParedRotaTVector3, pLineaTemp.vPosIni, vLineaDirTemp, fLineaProjTVector3);
						// The z value is reset to the line base, so walls always sit on the line
						// regardless of the explosion's height.
						vPosicionParedRotaTVector3.z = pLineaTemp.vPosIni.z;
						TAngulo aAngParedRotaTemp = new TAngulo();
						aAngParedRotaTemp.SetAtan2(-vLineaDirTemp.y, -vLineaDirTemp.x);
						// The model half-width as a fraction of the line length, used to keep the
						// model from overhanging either end.
						float fPosParedRotaModificadaArista = GetTamanoModelo(pLineaTemp.Aspecto).x / fLineaModVectorXY;
						float fPosParedRotaModificadaModTVector3 = 0f;
						// Near an end, the spot is pushed inward by the amount it overhangs. For a
						// 200-long line and a half-width of 50 (0.25), t=0.1 shifts by
						// (0.25-0.1)*200=30 toward the end, putting the centre at 50. At t=0.9,
						// the shift is (1-1.15)*200=-30, putting the centre at 150.
						if (fLineaProjTVector3 <= fPosParedRotaModificadaArista)
							fPosParedRotaModificadaModTVector3 = (fPosParedRotaModificadaArista - fLineaProjTVector3) * fLineaModVectorXY;
						else if (fLineaProjTVector3 >= (1f - fPosParedRotaModificadaArista))
							fPosParedRotaModificadaModTVector3 = (1f - (fLineaProjTVector3 + fPosParedRotaModificadaArista)) * fLineaModVectorXY;
						TVector3 vPosParedRotaNormalizadaTVector3 = vLineaDirTemp;
						GlobalMembers.NormalizeVector(ref vPosParedRotaNormalizadaTVector3);
						GlobalMembers.AddScaledVector(ref vPosicionParedRotaTVector3, vPosicionParedRotaTVector3, vPosParedRotaNormalizadaTVector3, fPosParedRotaModificadaModTVector3);
						// The sector is looked up at the shifted position, since that point can
						// fall in a different sector than the explosion.
						TSector pSecModificado = pMapa.FindSector3D(vPosicionParedRotaTVector3);
						InsertaParedRota(pLineaTemp.iEscenario, pSecModificado, vPosicionParedRotaTVector3, aAngParedRotaTemp, pLineaTemp.Aspecto);
					}
				}
			}
			m_TLineaColParedesRotas_Itter++;
		}
		m_TLineaColParedesRotas_Itter.End();	
	}

	public int MiSav(ISavRW _pRW)
	{
		// Walls are written before lines; reading relies on the same order.
		_pRW.SavSerialiseList(m_ParedesRotas);
		_pRW.SavSerialiseList(m_LineasColParedesRotas);
		return 0;
	}

	public int Serialise(ISavRW _pRW) 
	{
		if (_pRW.IsReading()) // readmode
		{
			BorraVars();
		}
		// The flag is saved first, and the lists follow only when it is true, so an uninitialized
		// manager saves a single value.
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			MiSav(_pRW);
		}

		return 0;
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
		m_TParedRota_Iter.Set(m_ParedesRotas, true);
		while (!m_TParedRota_Iter.IsAtEnd)
		{
			TParedRota pParedRotaTemp = (TParedRota)m_TParedRota_Iter;			
			// The loop has no increment, so it relies on BorraAct moving to the next element after
			// removing the current one.
			m_TParedRota_Iter.BorraAct();
		}	
		m_TParedRota_Iter.End();
		m_TLineaColParedesRotas_Itter.Set(m_LineasColParedesRotas, true);
		while (!m_TLineaColParedesRotas_Itter.IsAtEnd)
		{
			TLineaColParedesRotas pLineaTemp = (TLineaColParedesRotas)m_TLineaColParedesRotas_Itter;			
			m_TLineaColParedesRotas_Itter.BorraAct();
		}
		m_TLineaColParedesRotas_Itter.End();
	}

	/// <summary>
	/// Linear scan by aspect. An unknown aspect gets the default entry's size.
	/// </summary>
	private TVector3 GetTamanoModelo(TipoAspecto Aspecto)
	{
		for (int t = 0; (t < MODELOS_PARED_ROTA); t++)
		{
			if (s_TablaTamanos[t].Aspecto == Aspecto)
				return s_TablaTamanos[t].vTamano;
		}
		return s_TablaTamanos[MODELOS_PARED_ROTA].vTamano;
	}

	private float GetMargenModelo(TipoAspecto Aspecto)
	{
		for (int t = 0; (t < MODELOS_PARED_ROTA); t++)
		{
			if (s_TablaTamanos[t].Aspecto == Aspecto)
				return s_TablaTamanos[t].fMargen;
		}
		return s_TablaTamanos[MODELOS_PARED_ROTA].fMargen;
	}

	/// <summary>
	/// Returns true only when the spot has no overlap and a wall was created and stored.
	/// </summary>
	private bool InsertaParedRota(int iEscenario, TSector pSector, TVector3 vPos, TAngulo aAng, TipoAspecto Aspecto)
	{
		TParedRota pNuevaPared = null;
		if (!SolapoAlgunaParedRotaAhi(iEscenario, vPos, Aspecto))
		{ 
			pNuevaPared = CreaParedRota(iEscenario, pSector, vPos, aAng, Aspecto);
			if (pNuevaPared != null)
			{
				m_ParedesRotas.Inserta(pNuevaPared);
			}
		}
		return (pNuevaPared != null);
	}

	private TParedRota CreaParedRota(int iEscenario, TSector pSector, TVector3 vPos, TAngulo aAng, TipoAspecto Aspecto)
	{
		// The footprint is a rectangle spanning -x to x across and 0 to -y in depth. The volume
		// height passed is half the model height.
		TVector2[] vPuntos = new TVector2[4];
		TVector3 vTamano = GetTamanoModelo(Aspecto);

		GlobalMembers.SetVector(ref vPuntos[0], -vTamano.x, 0f);
		GlobalMembers.SetVector(ref vPuntos[1], -vTamano.x, -vTamano.y);
		GlobalMembers.SetVector(ref vPuntos[2], vTamano.x, -vTamano.y);
		GlobalMembers.SetVector(ref vPuntos[3], vTamano.x, 0f);

		float fAlturaPuntos = vTamano.z;    
		CAnimadorSimple pNuevaAnimacionTemp = new CAnimadorSimple();
		pNuevaAnimacionTemp.Init_ConVolPoligonal(iEscenario, ANI_PARED_ROTA, 4, vPuntos, fAlturaPuntos * 0.5f, false);
		pNuevaAnimacionTemp.Anim_FuerzaAspecto(Aspecto);
		pNuevaAnimacionTemp.Anim_SetVisualComoFondo(true);
		pNuevaAnimacionTemp.Anim_Quieto(true);
		pNuevaAnimacionTemp.SetPintable(true);
		TVector3 vVertTemp = new TVector3(), vEndTemp = new TVector3(), vTemp3 = new TVector3();
		// The clip segment runs from the position, a half-width along the wall angle in each
		// direction, lowered by 5, with its height raised by 5 to cover that drop.
		vTemp3.x = aAng.Cos() * vTamano.x;
		vTemp3.y = aAng.Sin() * vTamano.x;
		vTemp3.z = 0f;
		GlobalMembers.AddVector(ref vVertTemp, vPos, vTemp3);
		GlobalMembers.SubVector(ref vEndTemp, vPos, vTemp3);
		vVertTemp.z -= 5f;
		vEndTemp.z -= 5f;
		pNuevaAnimacionTemp.Anim_SetRecorte(vEndTemp, vVertTemp, (fAlturaPuntos + 5f));
		TParedRota pNuevaPared = new TParedRota();
		pNuevaPared.iEscenario = iEscenario;
		pNuevaPared.pSector = pSector;
		pNuevaPared.vPosicion = vPos;
		pNuevaPared.aAngulo.CopyFrom(aAng);
		pNuevaPared.Aspecto = Aspecto;
		pNuevaPared.pAnimador = pNuevaAnimacionTemp;
		pNuevaPared.ApplyAbiBodges();
		return pNuevaPared;
	}
	
	/// <summary>
	/// Stops at the first overlap. A candidate overlaps an existing wall in the same scenario when
	/// its z lies in (existing z minus new height, existing z plus existing height) and the squared
	/// XY distance is below the sum, for both models, of the squared XY size minus four times the
	/// squared margin. For example, two LN walls each give 2525-324=2201, so the sum is 4402, and
	/// centres closer than about 66.3 overlap.
	/// </summary>
	private bool SolapoAlgunaParedRotaAhi(int iEscenario, TVector3 vPos, TipoAspecto Aspecto)
	{
		bool bSolapa = false;
		TVector3 vTamano = GetTamanoModelo(Aspecto);
		m_TParedRota_Iter.Set(m_ParedesRotas, true);
		while ((!m_TParedRota_Iter.IsAtEnd)&&(!bSolapa))
		{
			TParedRota pParedRotaTemp = (TParedRota)m_TParedRota_Iter;			
			if (iEscenario == pParedRotaTemp.iEscenario)
			{
				TVector3 vTamanoPlanoTemp = GetTamanoModelo(pParedRotaTemp.Aspecto);
				float fMinZ = pParedRotaTemp.vPosicion.z - vTamano.z;
				float fMaxZ = pParedRotaTemp.vPosicion.z + vTamanoPlanoTemp.z;
				if (vPos.z > fMinZ && vPos.z < fMaxZ)
				{
					float fDist2TVector3XY = GlobalMembers.Dist2VectorXY(vPos, pParedRotaTemp.vPosicion);
					float fProxDist2 = 
						GlobalMembers.Mod2VectorXY(GetTamanoModelo(Aspecto)) - (4f * GetMargenModelo(Aspecto) * GetMargenModelo(Aspecto))
						+ GlobalMembers.Mod2VectorXY(GetTamanoModelo(pParedRotaTemp.Aspecto)) - (4f * GetMargenModelo(pParedRotaTemp.Aspecto) * GetMargenModelo(pParedRotaTemp.Aspecto));
					bSolapa = (fDist2TVector3XY < fProxDist2);
				}
			}
			m_TParedRota_Iter++;
		}	
		m_TParedRota_Iter.End();
		return bSolapa;
	}
}
