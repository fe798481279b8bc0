/// <summary>
/// Builds the visible pieces of a straight line between two 3D points, such as a cable. A traceline
/// from the origin sector splits the line where it crosses sector boundaries, and each piece gets
/// its own dynamic visual from the scenario's Emv. Init and SetLineaCable first fill the vertex and
/// sector lists (CreaListas), then turn each pair of consecutive vertices into a visual
/// (CreaVisualDinamicos), then clear the lists, so the lists only matter during a rebuild. When
/// shadow points can be found, a second line dropped to floor height goes through the same steps.
/// Serialise stores endpoints, colour, flags and counts, and on reading miSav rebuilds the visuals
/// from them.
/// </summary>
public class CCableGrafico : ISavRWSerialise
{
	public CCableGrafico()
	{
		this.m_bOk = false;
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	public int Init(TSector pSecOrigen, TVector3 vA, TVector3 vB, int iEscenario, byte uR, byte uG, byte uB, bool bSombra, bool bIsCable)
	{
		// End releases the visuals of any earlier Init before BorraVars drops the references to
		// them, so calling Init again does not leave old visuals in the scenario.
		this.End();
		this.BorraVars();
		this.m_iEscenario = iEscenario;
		this.m_uR = uR;
		this.m_uG = uG;
		this.m_uB = uB;
		this.m_bSombra = false;
		this.m_vPosA = vA;
		this.m_vPosB = vB;
		this.m_pSecOrigen = pSecOrigen;
		this.m_bQuiereSombra = bSombra;
		// Shadow points are only looked for when they were asked for. m_bSombra ends up true only
		// if CalculaPuntosSombra also found a sector under vB.
		this.m_bSombra = (((!this.m_bQuiereSombra) ? 0 : (this.CalculaPuntosSombra() ? 1 : 0)) != 0);
		this.m_bIsCable = bIsCable;
		this.CreaListas();
		this.CreaVisualDinamicos();
		this.BorraListas();
		this.m_bOk = true;
		int result;
		if (!this.m_bOk)
		{
			result = Base.RET_FAIL_TRAP();
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	/// <summary>
	/// Resets counts, sector pointers and visual arrays without deleting any visuals; End or
	/// BorraVisualDinamicos must have released them already. m_bIsCable and the colour are left as
	/// they are.
	/// </summary>
	public void BorraVars()
	{
		this.m_nVisualDinamicos = 0u;
		this.m_nVisualDinamicosSombra = 0u;
		this.m_pSecOrigen = null;
		this.m_pSecOrigenSombra = null;
		this.m_apVisualDinamicos = null;
		this.m_apVisualDinamicosSombra = null;
	}

	public void LiberaVars()
	{
		this.BorraListas();
		this.BorraVisualDinamicos();
	}

	/// <summary>
	/// Moves an initialised line to new endpoints and keeps its colour, scenario, cable flag and
	/// shadow request. The old visuals are deleted before the new ones are created; if the object
	/// is not initialised, nothing happens.
	/// </summary>
	public void SetLineaCable(TSector pSecOrigen, TVector3 vA, TVector3 vB)
	{
		if (this.IsOk())
		{
			this.m_vPosA = vA;
			this.m_vPosB = vB;
			this.m_pSecOrigen = pSecOrigen;
			this.m_bSombra = (((!this.m_bQuiereSombra) ? 0 : (this.CalculaPuntosSombra() ? 1 : 0)) != 0);
			this.BorraVisualDinamicos();
			this.CreaListas();
			this.CreaVisualDinamicos();
			this.BorraListas();
		}
	}

	/// <summary>
	/// Only endpoints, flags and counts come from the stream. On reading, the visuals themselves
	/// are rebuilt here from those values, as Init does. Writing adds nothing.
	/// </summary>
	public int miSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.CreaListas();
			this.CreaVisualDinamicos();
			this.BorraListas();
		}
		return 0;
	}

	public virtual int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Clears pointers and visual arrays before reading, so the rebuild in miSav starts
			// from empty arrays.
			this.BorraVars();
		}
		// Each savType/savPtr result is assigned back to its field, so the same sequence of calls
		// serves both reading and writing; the fields must keep this order.
		this.m_bOk = _pRW.savType(this.m_bOk);
		if (this.m_bOk)
		{
			this.m_vPosA = _pRW.savType(this.m_vPosA);
			this.m_vPosB = _pRW.savType(this.m_vPosB);
			this.m_vPosSombraA = _pRW.savType(this.m_vPosSombraA);
			this.m_vPosSombraB = _pRW.savType(this.m_vPosSombraB);
			this.m_bQuiereSombra = _pRW.savType(this.m_bQuiereSombra);
			this.m_bSombra = _pRW.savType(this.m_bSombra);
			this.m_uR = _pRW.savType(this.m_uR);
			this.m_uG = _pRW.savType(this.m_uG);
			this.m_uB = _pRW.savType(this.m_uB);
			this.m_iEscenario = _pRW.savType(this.m_iEscenario);
			this.m_nVisualDinamicos = _pRW.savType(this.m_nVisualDinamicos);
			this.m_nVisualDinamicosSombra = _pRW.savType(this.m_nVisualDinamicosSombra);
			this.m_pSecOrigen = _pRW.savPtr(this.m_pSecOrigen);
			this.m_pSecOrigenSombra = _pRW.savPtr(this.m_pSecOrigenSombra);
			// m_bIsCable is in the stream only for headers that pass this version check. For older
			// data the field keeps its current value.
			if (_pRW.m_header.IsVersionOrLaater(1195461939u))
			{
				this.m_bIsCable = _pRW.savType(this.m_bIsCable);
			}
			this.miSav(_pRW);
		}
		return 0;
	}

	/// <summary>
	/// Projects both endpoints down to floor height: A takes the height of the origin sector at A,
	/// and B the height of the sector found at B in the origin's map. The shadow line starts in the
	/// same origin sector. Returns false, and leaves any earlier shadow points unchanged, when the
	/// scenario or its Emv is missing or no sector contains B.
	/// </summary>
	private bool CalculaPuntosSombra()
	{
		bool result = false;
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(this.m_iEscenario);
		if (descEscenario != null && descEscenario.GetEmv() != null)
		{
			TVector3 v = this.m_vPosB;
			TSector tSector = this.m_pSecOrigen.GetMapa().FindSector3D(v);
			if (tSector != null)
			{
				this.m_vPosSombraA = this.m_vPosA;
				this.m_vPosSombraA.z = this.m_pSecOrigen.GetAltura(this.m_vPosA);
				this.m_vPosSombraB = this.m_vPosB;
				this.m_vPosSombraB.z = tSector.GetAltura(this.m_vPosB);
				this.m_pSecOrigenSombra = this.m_pSecOrigen;
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Creates one dynamic visual for the segment from vPosA to vPosB, placed at its lower end.
	/// Returns null when the scenario or its Emv is missing, so callers and BorraVisualDinamicos
	/// must allow null entries.
	/// </summary>
	private CVisualDinamico CreaVisualDinamico(TVector3 vPosA, TVector3 vPosB, bool bSectorSombra, bool bSombra, bool bIsCable)
	{
		CVisualDinamico result;
		if (bSombra)
		{
			result = null;
		}
		else
		{
			CVisualDinamico cVisualDinamico = null;
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(this.m_iEscenario);
			if (descEscenario != null && descEscenario.GetEmv() != null)
			{
				CGestorEscenarios gestorEscenarios = Globals.g_pMundo.GetGestorEscenarios();
				TVector3 extremoBajo = vPosA;
				TVector3 extremoAlto = vPosB;
				// The endpoints are ordered so that extremoBajo is always the lower one. The
				// position, the angle and the height cap below all assume this.
				if (extremoAlto.z < extremoBajo.z)
				{
					TVector3 intercambio = extremoAlto;
					extremoAlto = extremoBajo;
					extremoBajo = intercambio;
				}
				TVector3 segmento = default(TVector3);
				GlobalMembers.SubVector(ref segmento, extremoAlto, extremoBajo);
				TAngulo angle = default(TAngulo);
				// The heading is measured in the XY plane only, from the lower end towards the
				// higher one. For example, a segment of (3,4,z) gives atan2(4,3).
				angle.SetAtan2(segmento.y, segmento.x);
				if (bSombra)
				{
					cVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_PREFERENTE);
				}
				else
				{
					cVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
				}
				cVisualDinamico.SetNumVisualesGraficos(1u);
				byte rojo = this.m_uR;
				byte verde = this.m_uG;
				byte azul = this.m_uB;
				uint uIndice = 1u;
				// Cables, like shadows, use the scenario's shadow colour and graphic index 0;
				// other lines use the colour passed to Init and index 1.
				if (bSombra | bIsCable)
				{
					rojo = descEscenario.GetSombraColorR();
					verde = descEscenario.GetSombraColorG();
					azul = descEscenario.GetSombraColorB();
					uIndice = 0u;
				}
				CVisualGraficoCable visual = new CVisualGraficoCable();
				visual.Init(extremoBajo, extremoAlto, uIndice, rojo, verde, azul, bSombra);
				cVisualDinamico.SetVisualGrafico(visual, 0u);
				cVisualDinamico.SetPos(extremoBajo);
				cVisualDinamico.SetAngle(angle);
				CGraphicVolume volume = cVisualDinamico.GetVolume();
				// Length is measured in XY only, so the clip volume is a strip 6 units wide
				// running from 0 to that length in the visual's own frame. For example, an XY
				// length of 10 gives corners (0,±3) and (10,±3).
				float longitud = GlobalMembers.ModVectorXY(segmento);
				volume.InitPolygon(4u);
				volume.SetVertex(3u, new TVector2(0f, -3f));
				volume.SetVertex(2u, new TVector2(0f, 3f));
				volume.SetVertex(1u, new TVector2(longitud, 3f));
				volume.SetVertex(0u, new TVector2(longitud, -3f));
				// The cap is the height rise plus 3. For example, ends at z 2 and z 10 give a cap
				// of 11.
				volume.SetHorizontalCap(extremoAlto.z - extremoBajo.z + 3f);
			}
			result = cVisualDinamico;
		}
		return result;
	}

	/// <summary>
	/// Turns n vertices into n-1 segment visuals. CreaListas adds no sector for the final vPosB, so
	/// the sector list is one entry shorter than the vertex list. The sector iterator moves in step
	/// with the vertex iterator, which pairs each segment with the sector stored alongside its
	/// first vertex.
	/// </summary>
	private void CreaVisualDinamicos(CLinkedList<TVector3> pListaVertices, CLinkedListPtr<TSector> pListaSectores, ref CVisualDinamico[] apVisualDinamicos, ref uint nVisualDinamicos, bool bSombra, bool bIsCable)
	{
		CLinkedListIterator<TVector3> cLinkedListIterator = new CLinkedListIterator<TVector3>(pListaVertices, true);
		this.m_TSector_Iter.Set(pListaSectores, true);
		// CreaListas always inserts both vPosA and vPosB, so the list holds at least two vertices
		// and this count is at least one.
		nVisualDinamicos = pListaVertices.Cuenta() - 1u;
		apVisualDinamicos = new CVisualDinamico[(int)nVisualDinamicos];
		for (uint i = 0u; i < nVisualDinamicos; i += 1u)
		{
			apVisualDinamicos[(int)i] = null;
		}
		TVector3 pA = (TVector3)cLinkedListIterator;
		cLinkedListIterator++;
		int iSegmento = 0;
		while (!cLinkedListIterator.IsAtEnd)
		{
			TSector tSector = (TSector)this.m_TSector_Iter;
			TVector3 vB = (TVector3)cLinkedListIterator;
			apVisualDinamicos[iSegmento] = this.CreaVisualDinamico(pA, vB, tSector != null && tSector.EsSectorSombra(), bSombra, bIsCable);
			pA = vB;
			cLinkedListIterator++;
			this.m_TSector_Iter++;
			iSegmento++;
		}
		// m_TSector_Iter is a shared field, so it is ended here before the next pass, such as the
		// shadow one, sets it again.
		this.m_TSector_Iter.End();
	}

	private void CreaVisualDinamicos()
	{
		this.CreaVisualDinamicos(this.m_ListaVertices, this.m_ListaSectores, ref this.m_apVisualDinamicos, ref this.m_nVisualDinamicos, false, this.m_bIsCable);
		if (this.m_bSombra)
		{
			this.CreaVisualDinamicos(this.m_ListaVerticesSombra, this.m_ListaSectoresSombra, ref this.m_apVisualDinamicosSombra, ref this.m_nVisualDinamicosSombra, true, this.m_bIsCable);
		}
	}

	/// <summary>
	/// Walks a traceline from vPosA to vPosB and keeps a vertex, with the traceline's current
	/// sector, at each crossing lying more than 2 XY units past the last kept vertex; vPosB closes
	/// the list without a sector. Example: A=(0,0,0), B=(10,0,0), crossings at lambda 0.1, 0.5 and
	/// 0.8. The first is only 1 unit away and is skipped, 0.5 adds (5,0,0), 0.8 adds (8,0,0), and
	/// (10,0,0) ends the list, which gives three segments.
	/// </summary>
	private void CreaListas(CLinkedList<TVector3> ListaVertices, CLinkedListPtr<TSector> ListaSectores, TVector3 vPosA, TVector3 vPosB, TSector pSecOrigen)
	{
		TVector3 firstPoint = vPosA;
		TVector3 tVector = default(TVector3);
		GlobalMembers.SubVector(ref tVector, vPosB, vPosA);
		float longitud = GlobalMembers.ModVectorXY(tVector);
		CTraceline cTraceline = new CTraceline();
		cTraceline.Init(vPosA, vPosB, pSecOrigen);
		ListaVertices.Inserta(vPosA);
		ListaSectores.Inserta(pSecOrigen);
		float ultimaLambda = 0f;
		while (cTraceline.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior())
		{
			bool chocar = cTraceline.GetSectorActual() == null || cTraceline.GetSectorActual().EsOclusor();
			float lambdaPared = cTraceline.GetLambdaPared();
			TVector3 item = default(TVector3);
			// The point is stepped from the last kept vertex by the lambda gained since then,
			// which puts it at vPosA + tVector*lambdaPared on the straight line.
			GlobalMembers.AddScaledVector(ref item, firstPoint, tVector, lambdaPared - ultimaLambda);
			if ((lambdaPared - ultimaLambda) * longitud > 2f)
			{
				ListaVertices.Inserta(item);
				ListaSectores.Inserta(cTraceline.GetSectorActual());
				firstPoint = item;
				ultimaLambda = lambdaPared;
			}
			// ChocaSi gets whether the current sector is missing or an occluder. That test is made
			// before the vertex is recorded.
			cTraceline.ChocaSi(chocar);
		}
		ListaVertices.Inserta(vPosB);
	}

	private void CreaListas()
	{
		this.m_ListaVertices.Init();
		this.m_ListaSectores.Init();
		this.CreaListas(this.m_ListaVertices, this.m_ListaSectores, this.m_vPosA, this.m_vPosB, this.m_pSecOrigen);
		if (this.m_bSombra)
		{
			this.m_ListaVerticesSombra.Init();
			this.m_ListaSectoresSombra.Init();
			this.CreaListas(this.m_ListaVerticesSombra, this.m_ListaSectoresSombra, this.m_vPosSombraA, this.m_vPosSombraB, this.m_pSecOrigenSombra);
		}
	}

	/// <summary>
	/// Hands every non-null visual in both arrays to the scenario's Emv for deletion. The arrays
	/// are dropped even when the scenario is gone; the counts stay until the next
	/// CreaVisualDinamicos overwrites them.
	/// </summary>
	private void BorraVisualDinamicos()
	{
		if (this.IsOk())
		{
			CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(this.m_iEscenario);
			if (this.m_apVisualDinamicos != null && descEscenario != null && descEscenario.GetEmv() != null)
			{
				for (uint i = 0u; i < this.m_nVisualDinamicos; i += 1u)
				{
					if (this.m_apVisualDinamicos != null && this.m_apVisualDinamicos[(int)i] != null)
					{
						descEscenario.GetEmv().BorrarVisualDinamico(this.m_apVisualDinamicos[(int)i]);
					}
				}
				for (uint i = 0u; i < this.m_nVisualDinamicosSombra; i += 1u)
				{
					if (this.m_apVisualDinamicosSombra != null && this.m_apVisualDinamicosSombra[(int)i] != null)
					{
						descEscenario.GetEmv().BorrarVisualDinamico(this.m_apVisualDinamicosSombra[(int)i]);
					}
				}
			}
			this.m_apVisualDinamicos = null;
			this.m_apVisualDinamicosSombra = null;
		}
	}

	/// <summary>
	/// Clears all four lists, including the shadow lists whether or not they were filled.
	/// </summary>
	private void BorraListas()
	{
		if (this.IsOk())
		{
			this.m_ListaVertices.End();
			this.m_ListaSectores.End();
			this.m_ListaVerticesSombra.End();
			this.m_ListaSectoresSombra.End();
		}
	}

	private bool m_bOk;

	private TVector3 m_vPosA;

	private TVector3 m_vPosB;

	private TVector3 m_vPosSombraA;

	private TVector3 m_vPosSombraB;

	/// <summary>
	/// Shadow request from Init, kept so that SetLineaCable and loading can recompute or rebuild
	/// the shadow.
	/// </summary>
	private bool m_bQuiereSombra;

	/// <summary>
	/// True only when a shadow was requested and its points were found; it decides whether the
	/// shadow lists and visuals are built.
	/// </summary>
	private bool m_bSombra;

	private bool m_bIsCable;

	private byte m_uR;

	private byte m_uG;

	private byte m_uB;

	private int m_iEscenario;

	/// <summary>
	/// Length of m_apVisualDinamicos, which is one less than the number of vertices it was built
	/// from.
	/// </summary>
	private uint m_nVisualDinamicos;

	private uint m_nVisualDinamicosSombra;

	private TSector m_pSecOrigen;

	private TSector m_pSecOrigenSombra;

	/// <summary>
	/// Shared by both passes of CreaVisualDinamicos and ended after each one.
	/// </summary>
	private CLinkedListPtrIterator<TSector> m_TSector_Iter = new CLinkedListPtrIterator<TSector>();

	private CLinkedList<TVector3> m_ListaVertices = new CLinkedList<TVector3>();

	private CLinkedListPtr<TSector> m_ListaSectores = new CLinkedListPtr<TSector>();

	private CLinkedList<TVector3> m_ListaVerticesSombra = new CLinkedList<TVector3>();

	private CLinkedListPtr<TSector> m_ListaSectoresSombra = new CLinkedListPtr<TSector>();

	private CVisualDinamico[] m_apVisualDinamicos;

	private CVisualDinamico[] m_apVisualDinamicosSombra;
}
