/*
 * Implements a bicho's cone-shaped line of sight. It keeps the bichos and dummies the owner
 * currently sees, each with a tick countdown, and refreshes that set on alternating ticks. Run
 * ages the remembered entries every tick and calls Run_UpdateVista when m_bTocaUpdatear flips to
 * true. The update recomputes the eye origin, the squared horizontal ranges, the edge normals and
 * a bounding triangle or square, then scans the visibility hash cells under that figure and the
 * active dummy list. Each candidate must pass a map and flag check, a range test shaped by day or
 * night, posture, lighting and window peeking, a wedge test for the current subtype, and a
 * line-of-sight test.
 */
using Unity.Mathematics;

public class CVistaTriangular : CVista
{
	/// <summary>
	/// Delegates to the base teardown only when IsOk holds. Init calls this first, so
	/// reinitialising a view that is already set up tears it down before BorraVars resets the
	/// fields.
	/// </summary>
	public override void End()
	{
		if (IsOk())
		{
			base.End();
		}
	}
	/// <summary>
	/// Returns 0 on success and 1 when base.Init fails, in which case the fields stay as BorraVars
	/// left them. Horizontal ranges aren't derived here: m_fRangoHorizontal_2 and its crouched and
	/// spotlight variants stay zero until UpdateRangoHorizontal runs, either from SetRangoMaximo or
	/// from Run_UpdateVista.
	/// </summary>
	public override int Init(CMsb pMsb, CBicho pBicho)
	{
		int iRes = 1;
		End();
		BorraVars();
		if (base.Init(pMsb, pBicho) == 0)
		{
			if (pMsb != null)
			{
				// Amplitude is read in degrees; without the key the cone defaults to the 60 degree
				// constant.
				CMsb pMsb_Amplitud = pMsb.FindKey("AMPLITUD");
				if (pMsb_Amplitud != null) 
					m_AmplitudRango = TAngulo.MakeAnguloGrados(pMsb_Amplitud.GetFloat()); 
				else 
					m_AmplitudRango = TAngulo.c_60_Ang;

				// Head turning speed is also in degrees, applied per call of FijaEnPunto or
				// FijaEnAngulos; it defaults to VELOCIDAD_GIRO_CABEZA, 2 degrees.
				CMsb pMsb_VelGiroCabeza = pMsb.FindKey("VELGIROCABEZA");
				if (pMsb_VelGiroCabeza != null) 
					m_VelGiroCabeza = TAngulo.MakeAnguloGrados(pMsb_VelGiroCabeza.GetFloat()); 
				else 
					m_VelGiroCabeza = TAngulo.MakeAnguloGrados(VELOCIDAD_GIRO_CABEZA);

				// Window clipping is turned on only by the exact value 1; any other value or a
				// missing key leaves the false set by BorraVars.
				CMsb pMsb_RecortarVistaVentana = pMsb.FindKey("RECORTAR_VISTA_DUMMY_VENTANA");
				if (pMsb_RecortarVistaVentana != null && pMsb_RecortarVistaVentana.GetInt() == 1)
					m_bRecortarPorDummyVentana = true;
			}
			else
			{
				// Without a config message the same defaults apply as for missing keys.
				m_AmplitudRango = TAngulo.c_60_Ang;
				m_VelGiroCabeza = TAngulo.MakeAnguloGrados(VELOCIDAD_GIRO_CABEZA);
			}
			// Night mode is decided at each update in Run_UpdateVista from the scenario, so the
			// view starts in day mode.
			m_bEscenarioNocturno = false;

			m_uTipoVista = 1u; 
			// Maximum range is stored squared: 28*25 = 700 units, so 490000. The obelisk peak
			// range is squared as well, 20 units giving 400.
			m_fRangoMaximo_2 = 28.0f * 25.0f * 28.0f * 25.0f;
			m_AmplitudPicoObelisco = TAngulo.c_120_Ang;
			m_fRangoPicoObelisco_2 = 20.0f * 20.0f;

			//	Variable para repartir la carga de las líneas de vista
			System.String tokenBicho = pBicho.GetToken();
			// The token's characters are weighted by their index and summed, wrapping on overflow
			// in uint. The parity of the sum picks which of two alternating ticks this view
			// updates on, spreading line-of-sight work across bichos. For a token "AB" the sum is
			// 65*0 + 66*1 = 66, which is even, so m_bTocaUpdatear starts true; Run flips it first,
			// so the first update comes on the second tick.
			uint tokenBichoSize = (uint)tokenBicho.Length;
			uint valAscii = 0;
			for (uint i = 0; i < tokenBichoSize; ++i)
			{
				valAscii += tokenBicho[(int)i] * i;
			}
			m_bTocaUpdatear = ((valAscii & 1) == 0);

			// Every view starts with the wedge subtype; SetSubtipoTriangular can change it later.
			SetSubtipoTriangular(TRIANGULAR_QUESITO);

			iRes = 0;
		}
		return iRes;
	}
	/// <summary>
	/// Builds the edge normals and bounding figure once, so queries made before the first
	/// Run_UpdateVista have a cone to test against. Nothing happens when the view is inactive or
	/// its eye has no sector. Unless SetRangoMaximo ran earlier, ranges are still zero here. The
	/// far side of the triangle then has zero length, and its intersections leave m_vP1 and m_vP2
	/// unchanged.
	/// </summary>
	public override void PostInit()
	{
		if (EstaActiva())
		{
			TOrigenVista Vista = new TOrigenVista();
			CalcSourceVista(Vista);
			if (Vista.DescPos.pSector != null)
			{
				PrecalculaConstantes(Vista);
			}
		}
	}
	/// <summary>
	/// Called every tick. The bookkeeping block runs only when something is remembered or
	/// PreCalcVistas asks for this bicho's view. It resets the world's visit marks, then re-marks
	/// each remembered bicho or dummy as visited and counts its lifetime down. The update that may
	/// follow then recognises known targets instead of inserting them twice.
	/// </summary>
	public override void Run()
	{
		if (	(m_pConjuntoBichosQueVeo.m_uPosInsert != 0) 
			||	(m_pConjuntoDummysQueVeo.m_uPosInsert != 0) 
			||	(Globals.g_pMundo.GetPreCalcVistas().HayQueCalcularVistaBicho(m_pBicho)))
		{
			// IsOverFlow_ResetVisitaBichos chooses which of the two world resets of visit marks
			// runs; either way the reset happens before this view marks its own targets with
			// SetVisitado.
			if (Globals.g_pMundo.IsOverFlow_ResetVisitaBichos())
			{
				Globals.g_pMundo.ResetVisitaBichos_Siguiente();
			}
			else
			{
				Globals.g_pMundo.ResetVisitaBichos_OverFlow();
			}

			// An initial bando of 1 marks an ally of the witness; such owners also raise
			// FL_BICHO_VISTO_AUX on everything they keep seeing.
			bool bAmigoDelTestigo = (m_pBicho.GetTipoBandoInicial() == 1u);
			// While the owner leans out of a window with clipping on, the range factor comes from
			// the scenario's window table, indexed by the window's treatment index; otherwise it
			// is reset to 1. If the window lookup fails, the previous factor is kept.
			if (m_pBicho.CompruebaEstaMirandoPorVentana() && m_bRecortarPorDummyVentana)
			{
				//	Ajustamos el factor de la vista en función de la ventana
				//	Como no me da tiempo a mirar toda la cadena de herencia, vemos si estamos asomados a
				//	una ventana comprobando la info especial y buscamos también al hermano de la ventana
				CBicho pBichoVentana = m_pBicho.GetBichoVentanaAsomado();
				if (pBichoVentana != null && pBichoVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA && pBichoVentana.GetInfoEspecial() != null)
				{
					TInfoVentana pInfoVentana = (TInfoVentana)pBichoVentana.GetInfoEspecial();
					CBicho pHermanoVentana = pInfoVentana.GetHermano();
					TOrigenVista Vista = new TOrigenVista();
					CalcSourceVista(Vista);
					SetFactorVista(Globals.g_pMundo.GetDescEscenario(Vista.DescPos.pSector.GetIndiceEscenario()).GetFactorVisionDummysVentana(pInfoVentana.GetIndiceTratamientoVisibilidad()));
				}
			}
			else
			{
				SetFactorVista(1.0f);
			}

			// Each tick costs a remembered entry one count. An entry set to 3 and not seen again
			// goes 3, 2, 1, 0 over three ticks and is removed on the fourth; a refresh in
			// Run_UpdateVista puts it back to 3. Entries with a null target are removed as well.
			if (m_pConjuntoBichosQueVeo.m_uPosInsert != 0)
			{
				TBichoViendose[] paBichos = m_pConjuntoBichosQueVeo.m_paElementos;
				int iCom = m_pConjuntoBichosQueVeo.m_uPosInsert;
				int i = 0;
				while (i < iCom)
				{
					TBichoViendose temp = paBichos[i];
					if (temp.pBicho != null && temp.uContadorTicksViendose != 0)
					{
						temp.uContadorTicksViendose--;
						temp.pBicho.SetVisitado();
						// The stored position follows the target for as long as it is remembered,
						// even on ticks when it isn't re-tested.
						temp.DescPos.Posicion = temp.pBicho.m_DescPos.Posicion;
						temp.DescPos.pSector = temp.pBicho.GetSector();
						if (bAmigoDelTestigo)
							temp.pBicho.GetFlags().Set(CBicho.TFlags.FL_BICHO_VISTO_AUX);
						i++;
					}
					else
					{
						//	Eliminamos los bichos que llevan 3 ticks que no se ven
						m_pConjuntoBichosQueVeo.RemoveIndex(i, true);
						// After a removal i stays where it is and only the end bound shrinks, so
						// the loop treats position i as holding the next entry to examine.
						iCom--;
					}
				}
			}
			// Same ageing for dummies; the dummy's owning bicho is what receives the visit mark
			// and the aux flag.
			if (m_pConjuntoDummysQueVeo.m_uPosInsert != 0)
			{
				TDummyViendose[] paDummies = m_pConjuntoDummysQueVeo.m_paElementos;
				int iCom = m_pConjuntoDummysQueVeo.m_uPosInsert;
				int i = 0;
				while (i < iCom)
				{
					TDummyViendose temp = paDummies[i];
					if (temp.pDummy != null && temp.uContadorTicksViendose != 0)
					{
						temp.uContadorTicksViendose--;
						temp.pDummy.GetBicho().SetVisitado();
						temp.DescPos.Posicion = temp.pDummy.GetPos();
						temp.DescPos.pSector = temp.pDummy.GetSector();
						if (bAmigoDelTestigo)
							temp.pDummy.GetBicho().GetFlags().Set(CBicho.TFlags.FL_BICHO_VISTO_AUX);
						i++;
					}
					else
					{
						//	Eliminamos los bichos que llevan 3 ticks que no se ven
						m_pConjuntoDummysQueVeo.RemoveIndex(i, true);
						iCom--;
					}
				}
			}

		}
		// Flips every tick, so the full update runs on every second Run, in the phase set by Init
		// from the token parity.
		m_bTocaUpdatear = !m_bTocaUpdatear;
		if (m_bTocaUpdatear)
		{ 
			Run_UpdateVista();
		}
	}

	public override void SetAngCabeza(TAngulo	Ang)							{ m_AngCabeza = Ang;							}
	/// <summary>
	/// Turns the head toward a world point by at most m_VelGiroCabeza per call. The target heading
	/// is the XY direction to the point minus the body's angle, so m_AngCabeza stays relative to
	/// the body. With the head at 0, a target at 10 degrees and the default speed of 2, one call
	/// leaves the head at 2 degrees; once the target is within 2 degrees the head snaps to it
	/// exactly. Pitch is reset to level on every call.
	/// </summary>
	public override void FijaEnPunto(TVector3 Punto)
	{
		TVector2 Dir = new TVector2();
		GlobalMembers.SetVector(ref Dir, Punto.x - m_pBicho.m_DescPos.Posicion.x, Punto.y - m_pBicho.m_DescPos.Posicion.y);

		TAngulo Heading = new TAngulo();
		Heading.SetAtan2(Dir.y, Dir.x);
		Heading.SetResta(Heading, m_pBicho.GetAngulo());

		if (m_AngCabeza.GetDistancia(Heading).EsMayorQue(m_VelGiroCabeza))
		{
			if (m_AngCabeza.SentidoPositivoMasCercano(Heading))	{	m_AngCabeza.SetSuma(m_AngCabeza, m_VelGiroCabeza);	}
			else																{	m_AngCabeza.SetResta(m_AngCabeza, m_VelGiroCabeza);	}
		}
		else m_AngCabeza.Set(Heading);

		m_PitchCabeza.SetZero();
	}

	/// <summary>
	/// Applies the same stepwise turn to heading and pitch independently, both limited by
	/// m_VelGiroCabeza. Ranges are not recomputed here, so a pitch change reaches the horizontal
	/// ranges at the next UpdateRangoHorizontal.
	/// </summary>
	public override void FijaEnAngulos(TAngulo Heading, TAngulo Pitch)
	{
		if (m_AngCabeza.GetDistancia(Heading).EsMayorQue(m_VelGiroCabeza))
		{
			if (m_AngCabeza.SentidoPositivoMasCercano(Heading))	{	m_AngCabeza.SetSuma(m_AngCabeza, m_VelGiroCabeza);	}
			else																{	m_AngCabeza.SetResta(m_AngCabeza, m_VelGiroCabeza);	}
		}
		else m_AngCabeza.Set(Heading);

		if (m_PitchCabeza.GetDistancia(Pitch).EsMayorQue(m_VelGiroCabeza))
		{
			if (m_PitchCabeza.SentidoPositivoMasCercano(Pitch))	{	m_PitchCabeza.SetSuma(m_PitchCabeza, m_VelGiroCabeza);	}
			else															{	m_PitchCabeza.SetResta(m_PitchCabeza, m_VelGiroCabeza);	}
		}
		else m_PitchCabeza.Set(Pitch);
	}

	/// <summary>
	/// Takes effect when PrecalculaConstantes next rebuilds the edges.
	/// </summary>
	public override void SetAmplitud(TAngulo Ampl)								{ m_AmplitudRango = Ampl;					}
	/// <summary>
	/// Stores the range squared and derives the horizontal ranges at once from the current pitch
	/// and night flag; 700 becomes 490000.
	/// </summary>
	public override void SetRangoMaximo(float fRang)		
	{
		m_fRangoMaximo_2 = fRang * fRang;
		UpdateRangoHorizontal();
	}
	public override uint GetSubtipoTriangular()							{	return m_uSubtipo;									}
	/// <summary>
	/// Values of TRIANGULAR_ULTIMO (4) or more are ignored, and the subtype stays as it was.
	/// </summary>
	public override void SetSubtipoTriangular(uint uSubtipo)
	{
		if (uSubtipo < TRIANGULAR_ULTIMO)	
		{
			m_uSubtipo = uSubtipo;						
		}
	}
	/// <summary>
	/// The obelisk edges and corners use these only when PrecalculaConstantes next runs with the
	/// obelisk subtype.
	/// </summary>
	public override void SetAmplitudPicoObelisco(TAngulo Ampl)		{	m_AmplitudPicoObelisco.Set(Ampl);				}
	public override void SetRangoPicoObelisco(float fRang)			{	m_fRangoPicoObelisco_2 = fRang*fRang;			}
	
	public override TAngulo GetAngCabeza()											{	return m_AngCabeza;							}
	public override TAngulo GetPitchCabeza()											{	return m_PitchCabeza;							}
	public override TAngulo GetAmplitud()												{	return m_AmplitudRango;						}
	public override TAngulo GetAmplitudPicoObelisco()								{	return m_AmplitudPicoObelisco;				}
	/// <summary>
	/// Linear peak range scaled by the window factor: with the default 400 and a factor of 1, this
	/// gives 20 units.
	/// </summary>
	public override float CalcRangoObelisco()
	{ 
		float fRango = 0.0f; 
		fRango = (math.sqrt(m_fRangoPicoObelisco_2) * m_fFactorVista);
		return fRango;			
	}
	/// <summary>
	/// Linear maximum range: sqrt(490000) = 700, times m_fFactorVista, so 350 with a factor of 0.5.
	/// </summary>
	public override float CalcRangoMaximo()
	{
		float fRango = 0.0f;
		fRango = (math.sqrt(m_fRangoMaximo_2) * m_fFactorVista);
		return fRango;
	}
	public bool GetRecortarPorDummyVentana() { return m_bRecortarPorDummyVentana; }

	public float GetRangoHorizontalParaFocos() { return CalcRangoHorizontalParaFocos(); }
	public float GetRangoHorizontalAgachado() { return CalcRangoHorizontalAgachado(); }
	/// <summary>
	/// Linear horizontal range; it stays zero until UpdateRangoHorizontal has run.
	/// </summary>
	public override float CalcRangoHorizontal()				 
	{
		float fRango = 0.0f;
		fRango = (math.sqrt(m_fRangoHorizontal_2) * m_fFactorVista);
		return fRango;
	}

	/// <summary>
	/// Zero by day, because UpdateRangoHorizontal sets the squared value to 0 when the scenario
	/// isn't nocturnal.
	/// </summary>
	public virtual float CalcRangoHorizontalParaFocos()
	{
		float fRango = 0.0f;
		fRango = (math.sqrt(m_fRangoHorizontalParaFocos_2) * m_fFactorVista);
		return fRango;
	}
	/// <summary>
	/// When VeAgachadosEnTodoRango holds, crouching bichos get the full horizontal range instead of
	/// the reduced crouched one.
	/// </summary>
	public virtual float CalcRangoHorizontalAgachado()
	{
		float fRango = 0.0f;
		if (VeAgachadosEnTodoRango())
		{
			fRango = CalcRangoHorizontal();
		}
		else
		{
			fRango = (math.sqrt(m_fRangoHorizontalAgachado_2) * m_fFactorVista);
		}
		return fRango;			
	}

	/// <summary>
	/// Returns the scenario flag cached by Run_UpdateVista, not a property of the bicho.
	/// </summary>
	public override bool VisionNocturna()										{	return m_bEscenarioNocturno;					}
	public override bool VeAgachadosEnTodoRango()							{	return m_bVeAgachadosEnTodoRango;			}
	public override void SetVeAgachadosEnTodoRango(bool bVe)					{m_bVeAgachadosEnTodoRango = bVe;				}
	public override TVector2 GetEsquinaIzquierdaObelisco()				{	return m_EsquinaIzquierdaObelisco;			}
	public override TVector2 GetEsquinaDerechaObelisco()					{	return m_EsquinaDerechaObelisco;				}

	const float			ALT_TUMBADO_BAJO									= 10.0f;
	/// <summary>
	/// Tells whether a bicho lying at DPos would be seen right now. Both positions must be in the
	/// same scenario. The test point is raised ALT_TUMBADO_BAJO (10 units) above DPos and must be
	/// within the crouched range, inside the current wedge, and pass line of sight. The crouched
	/// range here is squared and not scaled by m_fFactorVista.
	/// </summary>
	public override bool SiHubieseUnBichoAhiLoVeria(TDescriptorPosicion DPos)
	{
		bool bRes = false;
		TOrigenVista Vista = new TOrigenVista();
		CalcSourceVista(Vista);
		if (	(Vista.DescPos.pSector != null) 
			&& (DPos.pSector != null) 
			&&	(DPos.pSector.GetIndiceEscenario() == Vista.DescPos.pSector.GetIndiceEscenario()))
		{
			TVector3 PosCabezaT = new TVector3();
			GlobalMembers.SetVector(ref PosCabezaT, DPos.Posicion.x, DPos.Posicion.y, DPos.Posicion.z + ALT_TUMBADO_BAJO);

			//	NOTA: Al calcular la postura lo hacemos por medio del factor que multiplica a
			//	los rangos horizontales (m_fRangoHorizontalAgachado_2) que en nocturnos corresponde
			//	con la altura de los focos y en diurnos no existe.
			float fDist_2 = GlobalMembers.Dist2VectorXY(PosCabezaT, Vista.DescPos.Posicion);
			if (fDist_2 <= m_fRangoHorizontalAgachado_2)
			{
				if (VeoPuntoEnAmplitud(PosCabezaT, Vista))
				{
					bRes = TestVisibilidad.TestVisibilidadPosicion(Vista.DescPos, PosCabezaT, Vista.pVidente, null);
				}
			}
		}
		return bRes;
	}

	/// <summary>
	/// Same test without the wedge, so a point behind the viewer still counts as long as it is
	/// within crouched range and in line of sight.
	/// </summary>
	public override bool SiHubieseUnBichoAhiYMeGiraseLoVeria(TDescriptorPosicion DPos)
	{
		bool bRes = false;
		TVector3 PosCabezaT = new TVector3();
		TOrigenVista Vista = new TOrigenVista();
		CalcSourceVista(Vista);
		if (	(Vista.DescPos.pSector != null) 
			&& (DPos.pSector != null) 
			&& (DPos.pSector.GetIndiceEscenario() == Vista.DescPos.pSector.GetIndiceEscenario()))
		{
			GlobalMembers.SetVector(ref PosCabezaT, DPos.Posicion.x, DPos.Posicion.y, DPos.Posicion.z + ALT_TUMBADO_BAJO);

			//	NOTA: Al calcular la postura lo hacemos por medio del factor que multiplica a
			//	los rangos horizontales (m_fRangoHorizontalAgachado_2) que en nocturnos corresponde
			//	con la altura de los focos y en diurnos no existe.
			float fDist_2 = GlobalMembers.Dist2VectorXY(PosCabezaT, Vista.DescPos.Posicion);
			if (fDist_2 <= m_fRangoHorizontalAgachado_2)
			{
				//	Avisa incluso de enemigos detrás por el rabillo del ojo, sin comprobar la amplitud.
				bRes = TestVisibilidad.TestVisibilidadPosicion(Vista.DescPos, PosCabezaT, Vista.pVidente, null);
			}
		}
		return bRes;
	}
	/// <summary>
	/// Recomputes the eye origin rather than using m_OrigenVista, so the answer follows the current
	/// pose even between updates. rvb is also passed by ref as the near-range flag, but the outer
	/// assignment overwrites it, so only the result of the whole &amp;&amp; chain is returned.
	/// </summary>
	public override bool VeoRealmenteABicho(CBicho _pBicho)
	{
		bool rvb = false;
		TOrigenVista _VistaLocal = new TOrigenVista();
		CalcSourceVista(_VistaLocal);
		CMapa pMapa = (_VistaLocal.DescPos.pSector != null) ? _VistaLocal.DescPos.pSector.GetMapa() : null;
		
		rvb = (	(_pBicho != null) 
			&& (_pBicho.GetSector() != null) 
			&& (_pBicho.GetSector().GetMapa() == pMapa) 
			&& PuedoVerAlBichoPorFlags(_pBicho) 
			&& BichoEnAreaDeVision(_pBicho, _VistaLocal, ref rvb));	

		return rvb;
	}
	/// <summary>
	/// Applies the same pre-checks as CalcDummysVisibles, including the 40 degree window rule
	/// through VeoADummyAsomadoAVentana. It then runs a point test restricted to the near range, so
	/// dummies are confirmed only close up; by day that range is half the horizontal range.
	/// </summary>
	public override bool VeoRealmenteADummy(CDummy _pDummy)
	{
		bool rvb = false;
		TOrigenVista _VistaLocal = new TOrigenVista();
		CalcSourceVista(_VistaLocal);
		CMapa pMapa = (_VistaLocal.DescPos.pSector != null) ? _VistaLocal.DescPos.pSector.GetMapa() : null;
		
		if (	(_pDummy != null) 
			&&	(_pDummy.GetVisibleParaVista()) 
			&& (_pDummy.GetBicho() != null) 
			&& (_pDummy.GetSector() != null) 
			&& (pMapa == _pDummy.GetSector().GetMapa()) 
			&&	PuedoVerAlDummyPorFlags(_pDummy))
		{
			// Si está asomado lo particularizamos, si no lo tratamos como un dummy cualquiera
			bool bSeguir = true;
			if (_pDummy.GetBicho().CompruebaEstaMirandoPorVentana())
			{
				bSeguir = VeoADummyAsomadoAVentana(_pDummy, _VistaLocal);
			}

			if (bSeguir)
			{
				bool bRangoCercano = false;
				bool bSoloVisibleEnRangoCercano = true;

				if (PuntoEnAreaDeVision(_pDummy.GetPos(), _pDummy.GetSector(), _VistaLocal, ref bRangoCercano, bSoloVisibleEnRangoCercano))
				{
					rvb = true;
				}
			}
		}
		return rvb;
	}

	/// <summary>
	/// Scales every linear range getter and, squared, the daytime range in CalculaRangoFinal. Run
	/// and Run_UpdateVista set it from the window state, so a value set elsewhere lasts only until
	/// then.
	/// </summary>
	public void SetFactorVista(float fFac)										{	m_fFactorVista = fFac;							}
	public float GetFactorVista()												{	return m_fFactorVista;							}

	/// <summary>
	/// Reading clears the fields first, so when the base read leaves IsOk false the BorraVars
	/// defaults remain. Fields are read and written in one fixed order, so adding or moving a field
	/// changes the save layout in both directions. m_OrigenVista and m_tempTDummyViendose aren't
	/// stored; they are rebuilt on the next update. Always returns 0.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);
		if (IsOk())
		{
			m_AmplitudRango = _pRW.savType(m_AmplitudRango);
			m_AngCabeza = _pRW.savType(m_AngCabeza);
			m_PitchCabeza = _pRW.savType(m_PitchCabeza);
			m_VelGiroCabeza = _pRW.savType(m_VelGiroCabeza);
			m_VecLadoIzquierdo = _pRW.savType(m_VecLadoIzquierdo);
			m_VecLadoDerecho = _pRW.savType(m_VecLadoDerecho);
			m_VecLadoIzquierdoObelisco = _pRW.savType(m_VecLadoIzquierdoObelisco);
			m_VecLadoDerechoObelisco = _pRW.savType(m_VecLadoDerechoObelisco);
			m_EsquinaIzquierdaObelisco = _pRW.savType(m_EsquinaIzquierdaObelisco);
			m_EsquinaDerechaObelisco = _pRW.savType(m_EsquinaDerechaObelisco);
			m_AmplitudPicoObelisco = _pRW.savType(m_AmplitudPicoObelisco);
			m_fRangoPicoObelisco_2 = _pRW.savType(m_fRangoPicoObelisco_2);
			m_fFactorVista = _pRW.savType(m_fFactorVista);
			m_uSubtipo = _pRW.savType(m_uSubtipo);
			m_bTocaUpdatear = _pRW.savType(m_bTocaUpdatear);
			m_fRangoMaximo_2 = _pRW.savType(m_fRangoMaximo_2);
			m_fRangoHorizontal_2 = _pRW.savType(m_fRangoHorizontal_2);
			m_fRangoHorizontalAgachado_2 = _pRW.savType(m_fRangoHorizontalAgachado_2);
			m_fRangoHorizontalParaFocos_2 = _pRW.savType(m_fRangoHorizontalParaFocos_2);
			m_bVeAgachadosEnTodoRango = _pRW.savType(m_bVeAgachadosEnTodoRango);
			m_bEscenarioNocturno = _pRW.savType(m_bEscenarioNocturno);
			m_bRecortarPorDummyVentana = _pRW.savType(m_bRecortarPorDummyVentana);
			m_vP0 = _pRW.savType(m_vP0);
			m_vP1 = _pRW.savType(m_vP1);
			m_vP2 = _pRW.savType(m_vP2);
			m_vLU = _pRW.savType(m_vLU);
			m_vRD = _pRW.savType(m_vRD);
			m_fZBoundingFigure = _pRW.savType(m_fZBoundingFigure);
		}
		return 0;
	}

	/// <summary>
	/// Scratch entry filled for each dummy in CalcDummysVisibles; the entries actually stored are
	/// separate objects built from it with CopyFrom.
	/// </summary>
	private TDummyViendose				m_tempTDummyViendose = new TDummyViendose();

	//	Variables de instancia de la vista triangular
	private TAngulo						m_AmplitudRango;
	private TAngulo						m_AngCabeza;
	private TAngulo						m_PitchCabeza;
	private TAngulo						m_VelGiroCabeza;
	/// <summary>
	/// Normals (-sin, cos) of the wedge's left and right edges, rebuilt by PrecalculaConstantes;
	/// the obelisk pair and its corners are rebuilt only for the obelisk subtype.
	/// </summary>
	private TVector2						m_VecLadoIzquierdo;
	private TVector2						m_VecLadoDerecho;
	private TVector2						m_VecLadoIzquierdoObelisco;
	private TVector2						m_VecLadoDerechoObelisco;
	private TVector2						m_EsquinaIzquierdaObelisco;
	private TVector2						m_EsquinaDerechaObelisco;
	private TAngulo						m_AmplitudPicoObelisco;
	/// <summary>
	/// Squared peak range of the obelisk; the default 400 means 20 units.
	/// </summary>
	private float							m_fRangoPicoObelisco_2;
	private float							m_fFactorVista;		//	Factor mediante el cual se aumenta/reduce la vista. Usado para los dummys de ventana.

	/// <summary>
	/// Eye origin filled by Run_UpdateVista and shared by all the scans of that update.
	/// </summary>
	private TOrigenVista				m_OrigenVista = new TOrigenVista();
	private uint							m_uSubtipo;
	/// <summary>
	/// Alternates on every Run; true means this tick runs Run_UpdateVista.
	/// </summary>
	private bool							m_bTocaUpdatear;
	/// <summary>
	/// All ranges below are squared XY distances; the horizontal ones derive from m_fRangoMaximo_2
	/// in UpdateRangoHorizontal.
	/// </summary>
	private float							m_fRangoMaximo_2;
	private float							m_fRangoHorizontal_2;
	private float							m_fRangoHorizontalAgachado_2;
	private float							m_fRangoHorizontalParaFocos_2;
	private bool							m_bVeAgachadosEnTodoRango;
	private bool							m_bEscenarioNocturno;
	private bool							m_bRecortarPorDummyVentana;

	/// <summary>
	/// m_vP0 to m_vP2 are the corners of the bounding triangle for the wedge and obelisk; m_vLU and
	/// m_vRD are the top-left and bottom-right corners of the circle's square. Both select the hash
	/// cells scanned in CalcBichosVisibles.
	/// </summary>
	private TVector2						m_vP0;
	private TVector2						m_vP1;
	private TVector2						m_vP2;
	private TVector2						m_vLU;
	private TVector2						m_vRD;
	private float							m_fZBoundingFigure;

	/// <summary>
	/// Default head turn per call, in degrees.
	/// </summary>
	public const float					VELOCIDAD_GIRO_CABEZA = 2.0f;
	public const float					FACTOR_TARGET_LOCKED = 1.5f;
	public const int					TICKS_VISIBLE = 3;
	/// <summary>
	/// Subtypes run from 0 to 3; TRIANGULAR_ULTIMO is the exclusive bound checked by
	/// SetSubtipoTriangular.
	/// </summary>
	public const uint					TRIANGULAR_QUESITO = 0;
	public const uint					TRIANGULAR_OBELISCO = 1;
	public const uint					TRIANGULAR_CIRCULO = 2;
	public const uint					TRIANGULAR_TRAPECIO = 3;
	public const uint					TRIANGULAR_ULTIMO = 4;

	/// <summary>
	/// Angular test for the current subtype. The circle accepts every direction, and
	/// TRIANGULAR_TRAPECIO, having no case of its own, rejects every point.
	/// </summary>
	private bool VeoPuntoEnAmplitud(TVector3 Posicion, TOrigenVista OrigenVista)
	{
		bool bRes;
		switch (m_uSubtipo)
		{
			case TRIANGULAR_QUESITO:												//	Quesito
				bRes = VeoPuntoEnAmplitudQuesito(Posicion, OrigenVista);
			break;
			case TRIANGULAR_OBELISCO:												//	Obelisco
				bRes = VeoPuntoEnAmplitudObelisco(Posicion, OrigenVista);
			break;
			case TRIANGULAR_CIRCULO:												//	Circular
				bRes = true;
			break;
			default:																//	No encontrado.
				bRes = false;
			break;
		}
		return bRes;
	}

	/// <summary>
	/// The wedge test uses the target's feet position, while line of sight is tested to the head
	/// point from CalcPosCabeza. Distance isn't checked here; callers do that first.
	/// </summary>
	private bool BichoEnAreaDeVisionIgnorandoRangos(TOrigenVista OrigenVista, CBicho pBicho)
	{
		bool bRes = false;
		if (VeoPuntoEnAmplitud(pBicho.m_DescPos.Posicion, OrigenVista))
		{
			TVector3 PosCabezaT = new TVector3();
			TestVisibilidad.CalcPosCabeza(ref PosCabezaT, pBicho, 0.0f);
			bRes = TestVisibilidad.TestVisibilidadPosicion(OrigenVista.DescPos, PosCabezaT, pBicho, OrigenVista.pVidente);
		}
		return bRes;
	}
	/// <summary>
	/// A point is inside the wedge when it lies on the inner side of both edge lines through the
	/// eye. With heading 0 and amplitude 60, the left normal is (-0.5, 0.866) and the right one
	/// (0.5, 0.866). The point (10, 0) gives -5 and 5 and is inside; (0, 10) gives 8.66 on the left
	/// test and is outside. Two half-planes can only describe a wedge narrower than 180 degrees.
	/// </summary>
	private bool VeoPuntoEnAmplitudQuesito(TVector3 Posicion, TOrigenVista OrigenVista)
	{
		TVector2 PosRelativa = new TVector2();
		GlobalMembers.SetVector(ref PosRelativa, Posicion.x - OrigenVista.DescPos.Posicion.x, Posicion.y - OrigenVista.DescPos.Posicion.y);
		return (	(GlobalMembers.DotProdVector(PosRelativa, m_VecLadoIzquierdo) <= 0.0f)
				&&	(GlobalMembers.DotProdVector(PosRelativa, m_VecLadoDerecho) >= 0.0f));
	}

	/// <summary>
	/// In the obelisk, the wedge's edge lines are moved out to pass through the two peak corners,
	/// so the cone starts with the width between those corners. A point must lie inside both
	/// shifted edges and also inside the peak wedge opened by m_AmplitudPicoObelisco at the eye.
	/// </summary>
	private bool VeoPuntoEnAmplitudObelisco(TVector3 Posicion, TOrigenVista OrigenVista)
	{
		bool bRes = true;
		TVector2 PosRelativaVisibilidadIzquierda = new TVector2();
		GlobalMembers.SetVector(ref PosRelativaVisibilidadIzquierda, Posicion.x - m_EsquinaIzquierdaObelisco.x, Posicion.y - m_EsquinaIzquierdaObelisco.y);
		bRes = (GlobalMembers.DotProdVector(PosRelativaVisibilidadIzquierda, m_VecLadoIzquierdo) <= 0.0f);

		if (bRes)
		{
			TVector2 PosRelativaVisibilidadDerecha = new TVector2();
			GlobalMembers.SetVector(ref PosRelativaVisibilidadDerecha, Posicion.x - m_EsquinaDerechaObelisco.x, Posicion.y - m_EsquinaDerechaObelisco.y);
			bRes = (GlobalMembers.DotProdVector(PosRelativaVisibilidadDerecha, m_VecLadoDerecho) >= 0.0f);
		}

		if (bRes)
		{
			TVector2 PosRelativa = new TVector2();
			GlobalMembers.SetVector(ref PosRelativa, Posicion.x - OrigenVista.DescPos.Posicion.x, Posicion.y - OrigenVista.DescPos.Posicion.y);
			bRes = (GlobalMembers.DotProdVector(PosRelativa, m_VecLadoIzquierdoObelisco) <= 0.0f);
			bRes = bRes && (GlobalMembers.DotProdVector(PosRelativa, m_VecLadoDerechoObelisco) >= 0.0f);
		}
		return bRes;
	}

	/// <summary>
	/// The horizontal range shrinks with head pitch by cos squared: level pitch keeps the full
	/// 490000 (700 units), and a non-positive cosine gives 0. At night the crouched range is the
	/// horizontal one times (80/600)^2 and the spotlight range times (200/600)^2, about 93 and 233
	/// units out of 700. By day the crouched range is half the horizontal (350 units) and the
	/// spotlight range is 0. This must run after m_bEscenarioNocturno is set for the update.
	/// </summary>
	public void UpdateRangoHorizontal() 
	{
		//	Calculamos el rango horizontal.
		float fSeno = m_PitchCabeza.Cos();
		if (fSeno > 0.0f)
		{
			m_fRangoHorizontal_2 = m_fRangoMaximo_2*fSeno*fSeno;
		}
		else
		{
			m_fRangoHorizontal_2 = 0.0f;
		}

		//	Calculamos el rango garantizado por los focos. Corresponde a la altura de los focos.
		if (m_bEscenarioNocturno)
		{
			m_fRangoHorizontalAgachado_2 = m_fRangoHorizontal_2*80.0f/600.0f*80.0f/600.0f;
			m_fRangoHorizontalParaFocos_2 = m_fRangoHorizontal_2*200.0f/600.0f*200.0f/600.0f;
		}
		else
		{
			m_fRangoHorizontalAgachado_2 = m_fRangoHorizontal_2*0.5f*0.5f;
			m_fRangoHorizontalParaFocos_2 = 0.0f;
		}
	}

	/// <summary>
	/// Linear search of the current seen set. It finds entries still within their countdown, which
	/// CalculaRangoFinal rewards with a longer range.
	/// </summary>
	private bool BichoVistoEnTickAnterior(CBicho pBicho)
	{
		bool bRes = false;
		TBichoViendose[] paBichos = m_pConjuntoBichosQueVeo.m_paElementos;
		int iCom = m_pConjuntoBichosQueVeo.m_uPosInsert;
		int i = 0;
		while (i < iCom && !bRes)
		{
			TBichoViendose temp = paBichos[i];
			bRes = pBicho == temp.pBicho;
			i++;
		}
		return bRes;
	}

	/// <summary>
	/// Returns every field to its idle state; the window factor starts at 1 and the subtype at
	/// wedge rather than at zero.
	/// </summary>
	private void BorraVars()
	{
		m_AmplitudRango.SetZero();
		m_AngCabeza.SetZero();
		m_PitchCabeza.SetZero();
		m_VelGiroCabeza.SetZero();
		m_VecLadoIzquierdo = TVector2.Zero;
		m_VecLadoDerecho = TVector2.Zero;
		m_VecLadoIzquierdoObelisco = TVector2.Zero;
		m_VecLadoDerechoObelisco = TVector2.Zero;
		m_EsquinaIzquierdaObelisco = TVector2.Zero;
		m_EsquinaDerechaObelisco = TVector2.Zero;
		m_AmplitudPicoObelisco.SetZero();
		m_fRangoPicoObelisco_2 = 0.0f;		
		m_uSubtipo = TRIANGULAR_QUESITO;
		m_bTocaUpdatear = false;
		m_fRangoMaximo_2 = 0.0f;
		m_fRangoHorizontal_2 = 0.0f;
		m_fRangoHorizontalAgachado_2 = 0.0f;
		m_fRangoHorizontalParaFocos_2 = 0.0f;
		m_bVeAgachadosEnTodoRango = false;
		m_bEscenarioNocturno = false;

		m_vP0 = TVector2.Zero;
		m_vP1 = TVector2.Zero;
		m_vP2 = TVector2.Zero;
		m_vLU = TVector2.Zero;
		m_vRD = TVector2.Zero;
		m_fZBoundingFigure = 0.0f;

		m_bRecortarPorDummyVentana = false;
		m_fFactorVista = 1.0f;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// A view never sees its own bicho; otherwise, any bit shared between the kinds this view sees
	/// and the target's visibility flags is enough.
	/// </summary>
	private bool PuedoVerAlBichoPorFlags(CBicho pBicho)
	{
		return ((m_pBicho != pBicho) && GetFlagsAQuienVeo().IsAnySet(pBicho.GetFlagsVisibilidad()));
	}
	
	private bool PuedoVerAlDummyPorFlags(CDummy pDummy)
	{
		return ((m_pBicho != pDummy.GetBicho()) && GetFlagsAQuienVeo().IsAnySet(pDummy.GetFlagsVisibilidad()));
	}

	/// <summary>
	/// Rebuilds the wedge edges from the body heading in AngVidente plus the head angle, plus and
	/// minus half the amplitude. Each obelisk corner lies at the peak range along a peak edge:
	/// corner = eye + (cos, sin) * range, since (n.y, -n.x) of the normal (-sin, cos) is (cos,
	/// sin). With the default 120 degree peak and range 20, the corners sit 20 units out at plus
	/// and minus 60 degrees from the heading. Finally, the bounding figure used to pick hash cells
	/// is built.
	/// </summary>
	public void PrecalculaConstantes(TOrigenVista OrigenVista)
	{
		TAngulo Distancia = new TAngulo();
		Distancia.Set(m_AmplitudRango);
		Distancia.SetShiftR(1);

		TAngulo CabezaMasVidente = new TAngulo();
		CabezaMasVidente.SetSuma(OrigenVista.AngVidente, m_AngCabeza);

		TAngulo AngulosVisibilidad = new TAngulo();
		AngulosVisibilidad.SetSuma(CabezaMasVidente, Distancia);

		float fSeno;
		float fCoseno;
		AngulosVisibilidad.SinCos(out fSeno, out fCoseno);
		GlobalMembers.SetVector(ref m_VecLadoIzquierdo, -fSeno, fCoseno);

		AngulosVisibilidad.SetResta(CabezaMasVidente, Distancia);
		AngulosVisibilidad.SinCos(out fSeno, out fCoseno);
		GlobalMembers.SetVector(ref m_VecLadoDerecho, -fSeno, fCoseno);

		if (m_uSubtipo == TRIANGULAR_OBELISCO)
		{
			TAngulo DistObelisco = new TAngulo();
			DistObelisco.Set(m_AmplitudPicoObelisco);
			DistObelisco.SetShiftR(1);
			float fRangoObelisco = math.sqrt(m_fRangoPicoObelisco_2);

			TAngulo AngulosVisibilidadObelisco = new TAngulo();
			AngulosVisibilidadObelisco.SetSuma(CabezaMasVidente, DistObelisco);
			AngulosVisibilidadObelisco.SinCos(out fSeno, out fCoseno);
			GlobalMembers.SetVector(ref m_VecLadoIzquierdoObelisco, -fSeno, fCoseno);
			m_EsquinaIzquierdaObelisco.x = OrigenVista.DescPos.Posicion.x + m_VecLadoIzquierdoObelisco.y*fRangoObelisco;
			m_EsquinaIzquierdaObelisco.y = OrigenVista.DescPos.Posicion.y - m_VecLadoIzquierdoObelisco.x*fRangoObelisco;           

			AngulosVisibilidadObelisco.SetResta(CabezaMasVidente, DistObelisco);
			AngulosVisibilidadObelisco.SinCos(out fSeno, out fCoseno);
			GlobalMembers.SetVector(ref m_VecLadoDerechoObelisco, -fSeno, fCoseno);
			m_EsquinaDerechaObelisco.x = OrigenVista.DescPos.Posicion.x + m_VecLadoDerechoObelisco.y*fRangoObelisco;
			m_EsquinaDerechaObelisco.y = OrigenVista.DescPos.Posicion.y - m_VecLadoDerechoObelisco.x*fRangoObelisco;
		}
		// TRIANGULAR_TRAPECIO builds no figure, so its cell scan uses whatever square m_vLU and
		// m_vRD last held.
		switch(m_uSubtipo)
		{
		case TRIANGULAR_QUESITO:
			{
					PrecalculaBoundingFigure_Quesito(OrigenVista);
			}
			break;
			case TRIANGULAR_OBELISCO:
		{
				PrecalculaBoundingFigure_Obelisco(OrigenVista);
			}
			break;
			case TRIANGULAR_CIRCULO:
			{
				PrecalculaBoundingFigure_Circulo(OrigenVista);
			}
			break;
			default:		
			{
			}
			break;
		}
	}

	/// <summary>
	/// Encloses the wedge, cut at the maximum reach, in a triangle. m_vP0 is the eye; m_vP1 and
	/// m_vP2 are where the two edge rays meet the line perpendicular to the heading at distance
	/// CalcMaximoRango. Every point of the circular sector lies within that distance along the
	/// heading, so the triangle contains the whole sector.
	/// </summary>
	private void PrecalculaBoundingFigure_Quesito(TOrigenVista	OrigenVista)
	{
		TVector2 vP0=new TVector2();
		TVector2 vP00=new TVector2();
		TVector2 P0P1=new TVector2();
		TVector2 vP11=new TVector2();
		TVector2 vP22=new TVector2();
		TVector2 Pc2=new TVector2(OrigenVista.DescPos.Posicion.x, OrigenVista.DescPos.Posicion.y);
		TAngulo ang1 = new TAngulo(),ang2 = new TAngulo(),temp=new TAngulo();
		TAngulo mid_lata=new TAngulo();
		float fRango=CalcMaximoRango();
		// construimos recta 1
		mid_lata.CopyFrom(GetAmplitud());
		mid_lata.SetShiftR(1);
		temp.SetSuma(GetAngCabeza(), OrigenVista.AngVidente);
		ang2.SetSuma(temp, mid_lata);
		ang1.SetResta(temp, mid_lata);
		m_fZBoundingFigure = OrigenVista.DescPos.Posicion.z;
		m_vP0.x=OrigenVista.DescPos.Posicion.x;
		m_vP0.y=OrigenVista.DescPos.Posicion.y;
		float fSeno;
		float fCoseno;
		ang1.SinCos(out fSeno,out fCoseno);
		// Dir1 runs along the edge at heading minus half the amplitude and Dir2 along the edge at
		// plus half; each line is given as two points one unit apart.
		TVector2 Dir1= new TVector2(fCoseno,fSeno);
		vP0=m_vP0;
		GlobalMembers.AddVector(ref vP00, vP0, Dir1); 
		ang2.SinCos(out fSeno,out fCoseno);
		TVector2 Dir2= new TVector2(fCoseno,fSeno);
		vP11=m_vP0;
		GlobalMembers.AddVector(ref vP22, vP11 ,Dir2);	


		//elegimos recta medio para interseccionarla con la recta1
		temp.SinCos(out fSeno,out fCoseno);
		// The far side is given by the point at full range along the heading and a second point
		// along its perpendicular.
		TVector2 DirProy=new TVector2(fCoseno*fRango,fSeno*fRango);
		TVector2 vP111=new TVector2(Pc2.x+DirProy.x,Pc2.y+DirProy.y);
		TVector2 DirProyNormal=new TVector2(-DirProy.y,DirProy.x);
		GlobalMembers.AddVector(ref P0P1, vP111, DirProyNormal);



		// The minus-half edge gives m_vP2 and the plus-half edge gives m_vP1; if an edge is
		// parallel to the far side, that corner keeps its previous value.
		GEOM_CalculateLineLineIntersection_Vista(vP0,vP00,vP111,P0P1,ref m_vP2);
		GEOM_CalculateLineLineIntersection_Vista(vP111,P0P1,vP11,vP22,ref m_vP1);
	}
	/// <summary>
	/// Builds the same triangle, but the edges start at the obelisk corners, so its apex m_vP0 is
	/// where the two edge lines cross. It relies on PrecalculaConstantes having set the corners
	/// just before. With parallel edges, as with zero amplitude, m_vP0 keeps its previous value.
	/// </summary>
	private void PrecalculaBoundingFigure_Obelisco(TOrigenVista OrigenVista)
	{
		TVector2 vP00=new TVector2();
		TVector2 vP0=new TVector2();
		TVector2 P0P1=new TVector2();
		TVector2 vP11=new TVector2();
		TVector2 vP22=new TVector2();
		TVector2 Pc2=new TVector2(OrigenVista.DescPos.Posicion.x, OrigenVista.DescPos.Posicion.y);
		TAngulo ang1=new TAngulo(),ang2=new TAngulo(),temp=new TAngulo();
		TAngulo mid_lata=new TAngulo();
		float fRango=CalcMaximoRango();
		// construimos recta 1
		mid_lata.CopyFrom(GetAmplitud());
		mid_lata.SetShiftR(1);
		temp.SetSuma(GetAngCabeza(), OrigenVista.AngVidente);
		ang2.SetSuma(temp, mid_lata);
		ang1.SetResta(temp, mid_lata);
		float fSeno;
		float fCoseno;
		ang2.SinCos(out fSeno,out fCoseno);
		TVector2 Dir1= new TVector2(fCoseno,fSeno);
		vP0=GetEsquinaIzquierdaObelisco();
		GlobalMembers.AddVector(ref vP00,vP0,Dir1);
		ang1.SinCos(out fSeno,out fCoseno);
		TVector2 Dir2= new TVector2(fCoseno,fSeno);
		vP11=GetEsquinaDerechaObelisco();
		GlobalMembers.AddVector(ref vP22, vP11, Dir2);

		m_fZBoundingFigure = OrigenVista.DescPos.Posicion.z;
		GEOM_CalculateLineLineIntersection_Vista(vP0,vP00,vP11,vP22,ref m_vP0);
		//elegimos recta medio para interseccionarla con las demás
		temp.SinCos(out fSeno,out fCoseno);
		TVector2 DirProy=new TVector2(fCoseno*fRango,fSeno*fRango);
		TVector2 vP111=new TVector2(Pc2.x+DirProy.x,Pc2.y+DirProy.y);
		TVector2 DirProyNormal=new TVector2(-DirProy.y,DirProy.x);
		GlobalMembers.AddVector(ref P0P1, vP111, DirProyNormal);
		GEOM_CalculateLineLineIntersection_Vista(vP0,vP00,vP111,P0P1,ref m_vP2);
		GEOM_CalculateLineLineIntersection_Vista(vP111,P0P1,vP11,vP22,ref m_vP1);
	}
	/// <summary>
	/// Builds a square with sides twice the maximum reach, centred on the eye; m_vLU holds the
	/// minimum x and maximum y, and m_vRD the opposite.
	/// </summary>
	private void PrecalculaBoundingFigure_Circulo(TOrigenVista OrigenVista)
	{
		//Para este caso sólo necesitamos un cuadrado, no calculamos la altura por facilitar la función
		float fRang=CalcMaximoRango();
		m_vLU = new TVector2(OrigenVista.DescPos.Posicion.x - fRang, OrigenVista.DescPos.Posicion.y + fRang);
		m_vRD = new TVector2(OrigenVista.DescPos.Posicion.x + fRang, OrigenVista.DescPos.Posicion.y - fRang);
	}

	/// <summary>
	/// Scans only the hash cells under the bounding figure's box. The start cell comes from the
	/// corner with minimum x and maximum y, and the y loop runs from iFinY up to iComY, following
	/// the index order GetIJCelda gives.
	/// </summary>
	private void CalcBichosVisibles(TOrigenVista OrigenVista)
	{
		CMapa pMiMapa = OrigenVista.DescPos.pSector != null ? OrigenVista.DescPos.pSector.GetMapa() : null;
		if (pMiMapa != null)
		{
			CHashBichoVisibles pHash = pMiMapa.GetHashBichosVisibles();

			int iComX = 0, iFinX = 0, iComY = 0, iFinY = 0;
			CalcBoundingBoxOfBoundingFigure(pHash, ref iComX, ref iFinX, ref iComY, ref iFinY);
			for (int i = iComX; i <= iFinX; i++)
			{
				for (int j = iFinY; j <= iComY; j++)
				{
					CDynamicSet<CBicho> pCjtoDin = pHash.GetBichosCelda(i, j);
					if (pCjtoDin != null && pCjtoDin.m_uPosInsert != 0)
					{
						TrataCjtoDinamicoPosiblesBichosVistos(pCjtoDin, pMiMapa, OrigenVista);
					}
				}
			}
		}
	}

	/// <summary>
	/// Dummies aren't hashed, so every active dummy is checked. A dummy is seen only in near range
	/// (bSoloVisibleEnRangoCercano). When its bicho leans out of a window, it is seen only if the
	/// viewer is within 40 degrees of the facing of the window's sibling. New sightings are
	/// inserted with a countdown of 3, and known ones get their countdown refreshed.
	/// </summary>
	private void CalcDummysVisibles(TOrigenVista OrigenVista)
	{
		//	Miramos si estamos viendo a alguno de los dummys del juego
		CLinkedListPtrPlus<CDummy> pListaDummysActivos = Globals.g_pMundo.GetListaDummysActivos();
		if (pListaDummysActivos.Cuenta() != 0)
		{
			CMapa pMapa = OrigenVista.DescPos.pSector.GetMapa();
			bool bRangoCercano = false;
			bool bAmigoDelTestigo = (m_pBicho.GetTipoBandoInicial() == 1u);
			for (System.Collections.Generic.LinkedListNode<CDummy> pNodoDummy = pListaDummysActivos.realList.First; pNodoDummy != null; pNodoDummy = pNodoDummy.Next)
			{
				CDummy pDummy = pNodoDummy.Value;
				m_tempTDummyViendose.pDummy = pDummy;

				if (		(pDummy != null) 
					&&	(pDummy.GetVisibleParaVista()) 
					&& (pDummy.GetBicho() != null) 
					&& (pDummy.GetSector() != null) 
					&& (pMapa == pDummy.GetSector().GetMapa()) 
					&&	PuedoVerAlDummyPorFlags(pDummy))
				{
					//	Ignoramo el dummy en caso de que el bicho misterioso que ha hecho "Mostrar" tenga
					//	el Heading de la ventana a más de 40º
					bool bSeguir = true;
					if (pDummy.GetBicho().CompruebaEstaMirandoPorVentana())
					{
						CBicho pBichoVentana = pDummy.GetBicho().GetBichoVentanaAsomado();
						if (pBichoVentana != null && pBichoVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA && pBichoVentana.GetInfoEspecial() != null)
						{
							pBichoVentana = ((TInfoVentana)pBichoVentana.GetInfoEspecial()).GetHermano();
							if (pBichoVentana != null)
							{
								TAngulo AngDif = new TAngulo();
								// The angle from the sibling toward the viewer is compared with
								// the sibling's own heading.
								AngDif.SetAtan2(OrigenVista.DescPos.Posicion.y - pBichoVentana.m_DescPos.Posicion.y, OrigenVista.DescPos.Posicion.x - pBichoVentana.m_DescPos.Posicion.x);
								if (AngDif.GetDistancia(pBichoVentana.GetAngulo()).EsMayorQue(TAngulo.MakeAnguloGrados(40.0f)))
								{
									bSeguir = false;
								}
							}
						}
					}

					//	Le da igual al testigo si la ventana está al lado de luz y no se ve.
					bool bSoloVisibleEnRangoCercano = true;
					if (bSeguir && PuntoEnAreaDeVision(pDummy.GetPos(), pDummy.GetSector(), OrigenVista, ref bRangoCercano, bSoloVisibleEnRangoCercano))
					{
						// Visited here means Run already found this dummy's bicho in the seen set
						// during this pass, so the entry is refreshed rather than inserted twice.
						if (!pDummy.GetBicho().GetVisitado())
						{
							//	No visitado. Lo marcamos y lo introducimos.
							m_tempTDummyViendose.bRangoCorto = bRangoCercano;
							m_tempTDummyViendose.DescPos.CopyFrom(pDummy.GetDescPos());
							m_tempTDummyViendose.uContadorTicksViendose = 3;
							if (bAmigoDelTestigo)
								pDummy.GetBicho().GetFlags().Set(CBicho.TFlags.FL_BICHO_VISTO_AUX);

							TDummyViendose DummyViendose = new TDummyViendose();
							DummyViendose.CopyFrom(m_tempTDummyViendose);
							m_pConjuntoDummysQueVeo.Inserta(DummyViendose);
						}
						else
						{
							//	Como ya habíamos calculado este bicho lo recorremos y le pintamos el contador al máximo sin mojar su tile.
							TDummyViendose[] aDummies = m_pConjuntoDummysQueVeo.m_paElementos;
							int iCom = m_pConjuntoDummysQueVeo.m_uPosInsert;
							for (int i = 0; i < iCom; i++)
							{
								TDummyViendose temp = aDummies[i];
								if (temp.pDummy == pDummy)
								{
									temp.uContadorTicksViendose = 3;
									break;
								}
							}
						}
					}
				}
			}
		}
	}

	private bool BichoEnAreaDeVision(CBicho pBicho, TOrigenVista OrigenVista)
	{
		bool bRangoCercano = false;
		return BichoEnAreaDeVision(pBicho, OrigenVista, ref bRangoCercano);
	}

	/// <summary>
	/// Runs the range test, then the wedge and line-of-sight tests. By day the squared range comes
	/// from CalculaRangoFinal and already includes posture, the previous-tick bonus and the window
	/// factor. At night lighting and posture set the range. A lit target is seen within the
	/// spotlight range in any posture, or out to the horizontal range if upright. An unlit one is
	/// seen within the crouched range, or within the spotlight range if upright. In a shadow sector
	/// with bando 0, it is seen only within the crouched range, and a prostrate one only while it
	/// has movement initiative.
	/// </summary>
	private bool BichoEnAreaDeVision(CBicho pBicho, TOrigenVista OrigenVista, ref bool pbRangoCercano)
	{
		bool bRes = false;
		float fDist_2 = 0.0f;
		float fRango = 0.0f;
		float fRangoAgachado = 0.0f;
		// The window check below applies only when the owner leans out with clipping on and the
		// window has a treatment index above 0.
		bool bMiraPorVentana = m_pBicho.CompruebaEstaMirandoPorVentana() && m_bRecortarPorDummyVentana;
		int iIndiceTratamientoVisibilidad = 0;

		if (bMiraPorVentana)
		{
			CBicho pBichoVentana = m_pBicho.GetBichoVentanaAsomado();
			if (pBichoVentana != null && pBichoVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA && pBichoVentana.GetInfoEspecial() != null)
			{
				TInfoVentana pInfoVentana = (TInfoVentana)pBichoVentana.GetInfoEspecial();
				iIndiceTratamientoVisibilidad = pInfoVentana.GetIndiceTratamientoVisibilidad();
			}
		}

		if (!VisionNocturna())
		{
			CalculaRangoFinal(OrigenVista, pBicho, ref fDist_2, ref fRango, ref fRangoAgachado);

			const float FACTOR_ALTURA = 0.5f;
			// fRango is a squared distance, like fDist_2.
			if (fDist_2 <= fRango)
			{
				pbRangoCercano = (fDist_2 <= fRangoAgachado);
				bRes = BichoEnAreaDeVisionIgnorandoRangos(OrigenVista, pBicho);

				//	Si el bicho es parte del grupo de bichos que podemos ver, hacemos los chequeos extra por visibilidad asomado a la ventana.
				if (bRes)
				{
					bool bRes2 = true;
					// When leaning out of a window, a target must also be far enough sideways for
					// the height gap. The distance that Geometry.geom2d_signed_dist_point_to_line
					// gives for the direction at AngVidente + 90 degrees + head angle is divided
					// by the gap between the eye and the target's top, and the result must exceed
					// 0.5. With a gap of 4, a distance of 3 gives 0.75 and passes, while 1 gives
					// 0.25 and fails. A zero gap skips the check.
					if (bMiraPorVentana && iIndiceTratamientoVisibilidad > 0)
					{
						//	Deducimos si el bicho esta diagonal a la ventana calculando el ángulo de la ventana respecto a él y viendo la distancia
						//	que tiene a la diagonal.
						float fAltura = math.abs(OrigenVista.DescPos.Posicion.z - (pBicho.m_DescPos.Posicion.z + pBicho.GetVolColision().GetAltura()));
						if(fAltura > 0.0f)
						{
							float fSeno, fCoseno;
							TAngulo Dif = new TAngulo();
							Dif.SetSuma(OrigenVista.AngVidente, TAngulo.c_90_Ang);
							Dif.SetSuma(Dif, m_AngCabeza);
							Dif.SinCos(out fSeno, out fCoseno);
							float fDistancia = math.abs(Geometry.geom2d_signed_dist_point_to_line(pBicho.m_DescPos.Posicion.x, (pBicho.m_DescPos.Posicion.y), OrigenVista.DescPos.Posicion.x, OrigenVista.DescPos.Posicion.y, fCoseno, fSeno));

							bRes2 = false;
							if (fDistancia/fAltura > FACTOR_ALTURA)
							{
								bRes2 = true;
							}
						}
					}
					bRes = bRes2;
				}
			}
		}
		else
		{
			// Night distances are compared with the raw squared ranges; neither m_fFactorVista nor
			// the previous-tick bonus applies on this branch.
			fDist_2 = GlobalMembers.Dist2VectorXY(OrigenVista.DescPos.Posicion, pBicho.m_DescPos.Posicion);
			bool bCorriendo = (pBicho.GetMotor() != null) ? pBicho.GetMotor().TengoIniciativaMovimiento() : false;
			
			bool bPostreado = (	(pBicho.EstaAgachado()) 
									|| (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TUMBADO) 
									|| (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PEGADO_PARED));

			const float FACTOR_ALTURA = 0.5f;
			bool bRes2 = true;
			if (bMiraPorVentana && iIndiceTratamientoVisibilidad > 0)
			{
				//	Deducimos si el bicho esta diagonal a la ventana calculando el ángulo de la ventana respecto a él y viendo la distancia
				//	que tiene a la diagonal.
				float fAltura = math.abs(OrigenVista.DescPos.Posicion.z - (pBicho.m_DescPos.Posicion.z + pBicho.GetVolColision().GetAltura()));
				if(fAltura > 0.0f)
				{
					float fSeno, fCoseno;
					TAngulo Dif = new TAngulo();
					Dif.SetSuma(OrigenVista.AngVidente, TAngulo.c_90_Ang);
					Dif.SetSuma(Dif, m_AngCabeza);
					Dif.SinCos(out fSeno, out fCoseno);
					float fDistancia = math.abs(Geometry.geom2d_signed_dist_point_to_line(pBicho.m_DescPos.Posicion.x, (pBicho.m_DescPos.Posicion.y), OrigenVista.DescPos.Posicion.x, OrigenVista.DescPos.Posicion.y, fCoseno, fSeno));

					fDistancia = fDistancia/fAltura;
					bRes2 = false;
					if (fDistancia > FACTOR_ALTURA)
					{
						bRes2 = true;
					}
				}
			}

			if (bRes2)
			{
				if (pBicho.EstaIluminado())
				{
					bRes = ((fDist_2 < m_fRangoHorizontalParaFocos_2) || ((fDist_2 < m_fRangoHorizontal_2) && !bPostreado));
				}
				else
				{
					if (pBicho.GetSector().EsSectorSombra() && pBicho.GetTipoBando() == 0u)	//	La excepción a que en la sombra solo ven de cerca, es que si el bicho está
					{																				//	corriendo sí que se ve.
						bRes = ((fDist_2 < m_fRangoHorizontalAgachado_2) && !(!bCorriendo && bPostreado));
					}
					else
					{
						bRes = ((fDist_2 < m_fRangoHorizontalAgachado_2) || ((fDist_2 < m_fRangoHorizontalParaFocos_2) && !bPostreado));
					}
				}

				pbRangoCercano = (fDist_2 < m_fRangoHorizontalAgachado_2);
				if (bRes)
				{
					bRes = BichoEnAreaDeVisionIgnorandoRangos(OrigenVista, pBicho);
				}
			}
		}
		return bRes;
	}

	private bool PuntoEnAreaDeVision(TVector3 Pos, TSector pSector, TOrigenVista OrigenVista)
	{
		bool bRangoCercano = false;
		return PuntoEnAreaDeVision(Pos, pSector, OrigenVista, ref bRangoCercano);
	}

	/// <summary>
	/// Point test for positions that have no bicho. By day the point must be within the crouched
	/// range when bSoloVisibleEnRangoCercano is set, and otherwise within the horizontal range. At
	/// night the near zone is the crouched or the spotlight range respectively. Beyond it, out to
	/// the horizontal range, a point is accepted only if the world reports it lit, so a near-only
	/// query can still succeed at long range. None of these ranges is scaled by m_fFactorVista.
	/// </summary>
	private bool PuntoEnAreaDeVision(TVector3 Pos, TSector pSector, TOrigenVista OrigenVista, ref bool pbRangoCercano, bool bSoloVisibleEnRangoCercano = false)
	{
		bool bRes = false;
		// Points on another map are rejected outright.
		if ((pSector != null) && (pSector.GetMapa() == OrigenVista.DescPos.pSector.GetMapa()))
		{
			float fDist_2 = GlobalMembers.Dist2VectorXY(OrigenVista.DescPos.Posicion, Pos);
			if (VisionNocturna())
			{
				if ((bSoloVisibleEnRangoCercano && fDist_2 < m_fRangoHorizontalAgachado_2) || (!bSoloVisibleEnRangoCercano && fDist_2 < m_fRangoHorizontalParaFocos_2))
				{
					pbRangoCercano = (fDist_2 <= m_fRangoHorizontalAgachado_2);
					if (VeoPuntoEnAmplitud(Pos, OrigenVista))
					{
						bRes = TestVisibilidad.TestVisibilidadPosicion(OrigenVista.DescPos, Pos, OrigenVista.pVidente, null);
					}
				}
				else if (fDist_2 < m_fRangoHorizontal_2)
				{
					pbRangoCercano = false;
					if (Globals.g_pMundo.EstaIluminadoElPunto(Pos, pSector.GetIndiceEscenario()) && VeoPuntoEnAmplitud(Pos, OrigenVista))
					{
						bRes = TestVisibilidad.TestVisibilidadPosicion(OrigenVista.DescPos, Pos, OrigenVista.pVidente, null);
					}
				}
			}
			else
			{
				if (		(bSoloVisibleEnRangoCercano && fDist_2 < m_fRangoHorizontalAgachado_2)
					||	(!bSoloVisibleEnRangoCercano && fDist_2 < m_fRangoHorizontal_2))
				{
					pbRangoCercano = (fDist_2 <= m_fRangoHorizontalAgachado_2);
					if (VeoPuntoEnAmplitud(Pos, OrigenVista))
					{
						bRes = TestVisibilidad.TestVisibilidadPosicion(OrigenVista.DescPos, Pos, OrigenVista.pVidente, null);
					}
				}
			}
		}
		return bRes;
	}

	/// <summary>
	/// The wedge and obelisk use the triangle's box; every other subtype, including
	/// TRIANGULAR_TRAPECIO, uses the circle's square. When pHash is null, the outputs keep the
	/// caller's values.
	/// </summary>
	private void CalcBoundingBoxOfBoundingFigure(CHashBichoVisibles pHash, ref int piComX, ref int piFinX, ref int piComY, ref int piFinY)
	{
		if (pHash != null)
		{
			if (		GetSubtipoTriangular() == TRIANGULAR_QUESITO 
				||	GetSubtipoTriangular() == TRIANGULAR_OBELISCO)
			{
				CalcBoundingBoxOfBoundingFigure_QuesoUObelisco(pHash, ref piComX, ref piFinX, ref piComY, ref piFinY);
			}
			else
			{
				CalcBoundingBoxOfBoundingFigure_Circulo(pHash, ref piComX, ref piFinX, ref piComY, ref piFinY);
			}
		}
	}
	/// <summary>
	/// Takes the minimum and maximum of the triangle's three corners on each axis and maps them to
	/// cells: (min x, max y) for the start and (max x, min y) for the end, the same corner order as
	/// m_vLU and m_vRD.
	/// </summary>
	private void CalcBoundingBoxOfBoundingFigure_QuesoUObelisco(CHashBichoVisibles pHash, ref int piComX, ref int piFinX, ref int piComY, ref int piFinY)
	{
		float fComX, fFinX, fComY, fFinY;
		if(m_vP0.x < m_vP1.x)
		{
			if(m_vP0.x < m_vP2.x)
			{
				fComX = m_vP0.x;
			}
			else
			{
				fComX = m_vP2.x;
			}
		}
		else
		{
			if(m_vP1.x < m_vP2.x)
			{
				fComX = m_vP1.x;
			}
			else
			{
				fComX = m_vP2.x;
			}
		}
		if(m_vP0.x > m_vP1.x)
		{
			if(m_vP0.x > m_vP2.x)
			{
				fFinX = m_vP0.x;
			}
			else
			{
				fFinX = m_vP2.x;
			}
		}
		else
		{
			if(m_vP1.x > m_vP2.x)
			{
				fFinX = m_vP1.x;
			}
			else
			{
				fFinX = m_vP2.x;
			}
		}
		//Calculamos las celdas para bounding box, debemos comprobar el máximo y el mínimo de cada punto fijándonos en su valor y
		if(m_vP0.y < m_vP1.y)
		{
			if(m_vP0.y < m_vP2.y)
			{
				fComY = m_vP0.y;
			}
			else
			{
				fComY = m_vP2.y;
			}
		}
		else
		{
			if(m_vP1.y < m_vP2.y)
			{
				fComY = m_vP1.y;
			}
			else
			{
				fComY = m_vP2.y;
			}
		}
		if(m_vP0.y > m_vP1.y)
		{
			if(m_vP0.y > m_vP2.y)
			{
				fFinY= m_vP0.y;
			}
			else
			{
				fFinY = m_vP2.y;
			}
		}
		else
		{
			if(m_vP1.y > m_vP2.y)
			{
				fFinY = m_vP1.y;
			}
			else
			{
				fFinY = m_vP2.y;
			}
		}
		if (pHash != null)
		{
			TVectorI2 vComienzoCelda = pHash.GetIJCelda(fComX,fFinY);
			TVectorI2 vFinCelda = pHash.GetIJCelda(fFinX, fComY);
			piComX = vComienzoCelda.x;
			piFinX = vFinCelda.x;
			piComY = vComienzoCelda.y;
			piFinY = vFinCelda.y;
		}
	}

	private void CalcBoundingBoxOfBoundingFigure_Circulo(CHashBichoVisibles pHash, ref int piComX, ref int piFinX, ref int piComY, ref int piFinY)
	{
		if (pHash != null)
		{
			TVectorI2 vComienzoCelda = pHash.GetIJCelda(m_vLU.x, m_vLU.y);
			TVectorI2 vFinCelda = pHash.GetIJCelda(m_vRD.x, m_vRD.y);
			piComX = vComienzoCelda.x;
			piFinX = vFinCelda.x;
			piComY = vComienzoCelda.y;
			piFinY = vFinCelda.y;
		}
	}

	/// <summary>
	/// Handles one hash cell. Each bicho that passes the map, flag and area tests is inserted as a
	/// new entry with countdown 3, or, if Run already marked it visited from the seen set, has its
	/// countdown refreshed. bRangoCercano carries the near-range result of the last
	/// BichoEnAreaDeVision call into the new entry.
	/// </summary>
	private void TrataCjtoDinamicoPosiblesBichosVistos(CDynamicSet<CBicho> pCjtoDin, CMapa pMiMapa, TOrigenVista OrigenVista)
	{
		CBicho[] aBichos = pCjtoDin.m_paElementos;
		int iCom = pCjtoDin.m_uPosInsert;
		bool bRangoCercano = false;
		bool bAmigoDelTestigo = (m_pBicho.GetTipoBandoInicial() == 1u);
		for (int i = 0; i < iCom; ++i)
		{
			CBicho pBicho = aBichos[i];
			if (		(pBicho != null) 
				&& (pBicho.GetSector() != null) 
				&& (pMiMapa == pBicho.GetSector().GetMapa()) 
				&& PuedoVerAlBichoPorFlags(pBicho) 
				&&	BichoEnAreaDeVision(pBicho, OrigenVista, ref bRangoCercano))
			{
				if (!pBicho.GetVisitado())
				{
					//	No visitado. Lo marcamos y lo introducimos.
					TBichoViendose BichoViendose = new TBichoViendose();
					BichoViendose.pBicho = pBicho;
					BichoViendose.bRangoCorto = bRangoCercano;
					BichoViendose.DescPos.CopyFrom(pBicho.GetDescPos_INSTANCE());
					BichoViendose.uContadorTicksViendose = 3;
					if (bAmigoDelTestigo)
						pBicho.GetFlags().Set(CBicho.TFlags.FL_BICHO_VISTO_AUX);
					m_pConjuntoBichosQueVeo.Inserta(BichoViendose);
				}
				else
				{
					//	Como ya habíamos calculado este bicho lo recorremos y le pintamos el contador al máximo sin mojar su tile.
					TBichoViendose[] aBichos2 = m_pConjuntoBichosQueVeo.m_paElementos;
					int iCom2 = m_pConjuntoBichosQueVeo.m_uPosInsert;
					for (int j = 0; j < iCom2; ++j)
					{
						TBichoViendose temp = aBichos2[j];
						if (temp.pBicho == pBicho)
						{
							temp.uContadorTicksViendose = 3;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Computes the squared range for one target in the day branch. With VeAgachadosEnTodoRango,
	/// every target gets the spotlight range at night or the horizontal range by day. Otherwise
	/// hard-to-see targets get only the crouched range: crouched, small, disguised unless
	/// VeoDisfrazados, swimming with motor type 0, on a facade, lying, against a wall, or bando 0
	/// in shadow. All others get the spotlight or the horizontal range. Outputs are untouched when
	/// IsOk fails or an argument is null.
	/// </summary>
	private void CalculaRangoFinal(TOrigenVista pOrigenVista, CBicho pBicho, ref float pfDist_2, ref float pfRango, ref float pfRangoAgachado)
	{
		if (	(IsOk()) 
			&&	(pOrigenVista != null) 
			&& (pBicho != null))
		{
			pfDist_2 = GlobalMembers.Dist2VectorXY(pBicho.m_DescPos.Posicion, pOrigenVista.DescPos.Posicion);
			if (m_bVeAgachadosEnTodoRango)
			{
				if (m_bEscenarioNocturno)
				{
					pfRango = pfRangoAgachado = m_fRangoHorizontalParaFocos_2;
				}
				else
				{
					pfRango = pfRangoAgachado = m_fRangoHorizontal_2;
				}
			}
			else
			{
				bool bPuedorVerLejos = (	(pBicho.EstaAgachado()) 
													|| (pBicho.EsCanijoParaVista()) 
													|| (pBicho.GetFlags().IsSet(CBicho.TFlags.FL_DISFRAZADO_PARA_VISTA) && !VeoDisfrazados())
													|| ((pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO) && (pBicho.GetMotor() != null) && (pBicho.GetMotor().GetTipoMotor() == 0u)) 
													|| (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA) 
													|| (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_TUMBADO) 
													|| (pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PEGADO_PARED) 
													|| (pBicho.GetSector().EsSectorSombra() && pBicho.GetTipoBando() == 0u));

				pfRango = bPuedorVerLejos ? m_fRangoHorizontalAgachado_2 : (m_bEscenarioNocturno ? m_fRangoHorizontalParaFocos_2 : m_fRangoHorizontal_2);
				pfRangoAgachado = m_fRangoHorizontalAgachado_2;
			}

			// A target seen on the previous tick gets 2.25 times both squared ranges, which is 1.5
			// times the distance, when bPermiteAlargarVista allows it; then only pfRango is scaled
			// by the square of m_fFactorVista.
			if (BichoVistoEnTickAnterior(pBicho) && bPermiteAlargarVista)
			{
				pfRango *= 2.25f;
				pfRangoAgachado *= 2.25f;
			}

			pfRango *= (m_fFactorVista*m_fFactorVista);
		}
	}

	/// <summary>
	/// Linear reach for the bounding figure: the larger of the crouched and horizontal squared
	/// ranges, times 2.25 when the previous-tick bonus is allowed, then square-rooted. For 490000
	/// with the bonus this gives sqrt(1102500) = 1050 units. The window factor isn't applied.
	/// </summary>
	private float CalcMaximoRango()
	{
		float MaxRango;
		if (bPermiteAlargarVista)
		{
			MaxRango = 2.25f*(m_fRangoHorizontalAgachado_2 > m_fRangoHorizontal_2 ? m_fRangoHorizontalAgachado_2 : m_fRangoHorizontal_2);
		}
		else
		{
			MaxRango = (m_fRangoHorizontalAgachado_2 > m_fRangoHorizontal_2 ? m_fRangoHorizontalAgachado_2 : m_fRangoHorizontal_2);
		}
		MaxRango = math.sqrt(MaxRango);

		return MaxRango;
	}
	/// <summary>
	/// When the view is being switched off, it empties both seen sets, clears the switching flag
	/// and bit 1 of m_Flags, and does nothing else this tick. Otherwise, for an active view, it
	/// refreshes the eye origin, and a bando 1 owner reports the witness if its position passes
	/// PuntoEnAreaDeVision. The full recompute follows only when PreCalcVistas asks for it.
	/// </summary>
	private void Run_UpdateVista()
	{	
		if (m_bDesactivandoVista)
		{
			m_pConjuntoBichosQueVeo.Vacia();
			m_pConjuntoDummysQueVeo.Vacia();
			m_bDesactivandoVista = false;
			m_Flags.Clear(1u);
		}
		else
		{
			if (EstaActiva())
			{
				CalcSourceVista(m_OrigenVista);

				if (m_pBicho.GetTipoBando() == 1u)
				{
					TVector3 Pos = new TVector3();
					TSector pSector = null;
					if (Globals.g_pMundo.GetTestigoStatus(ref Pos, ref pSector) && PuntoEnAreaDeVision(Pos, pSector, m_OrigenVista))
						Globals.g_pMundo.TestigoVisto(m_pBicho);
				}

				if (Globals.g_pMundo.GetPreCalcVistas().HayQueCalcularVistaBicho(m_pBicho))
				{
					if (m_pBicho.CompruebaEstaMirandoPorVentana() && m_bRecortarPorDummyVentana)
					{
						//	Ajustamos el factor de la vista en función de la ventana
						//	Como no me da tiempo a mirar toda la cadena de herencia, vemos si estamos asomados a
						//	una ventana comprobando la info especial
						CBicho pBichoVentana = m_pBicho.GetBichoVentanaAsomado();
						if (pBichoVentana != null && pBichoVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA && pBichoVentana.GetInfoEspecial() != null)
						{
							TInfoVentana pInfoVentana = (TInfoVentana)pBichoVentana.GetInfoEspecial();
							SetFactorVista(Globals.g_pMundo.GetDescEscenario(m_OrigenVista.DescPos.pSector.GetIndiceEscenario()).GetFactorVisionDummysVentana(pInfoVentana.GetIndiceTratamientoVisibilidad()));
						}
					}
					else
					{
						SetFactorVista(1.0f);
					}

					if (m_OrigenVista.DescPos.pSector != null)
					{
						// The night flag must be set before UpdateRangoHorizontal, and the ranges
						// must be set before PrecalculaConstantes, because the bounding figures
						// use CalcMaximoRango.
						m_bEscenarioNocturno = Globals.g_pMundo.GetDescEscenario(m_OrigenVista.DescPos.pSector.GetIndiceEscenario()).EsNocturno();
						UpdateRangoHorizontal();
						PrecalculaConstantes(m_OrigenVista);
						// The bicho and dummy scans are skipped only in IsInvisiblePorAlemanes
						// mode, and then only for owners whose initial bando is 1.
						if (!Globals.g_pJuego.IsInvisiblePorAlemanes() || m_pBicho.GetTipoBandoInicial() != 1u)
						{
							CalcBichosVisibles(m_OrigenVista);
							CalcDummysVisibles(m_OrigenVista);
						}
					}
				}
			}
		}
	}

	private void Run_NoUpdateVista()
	{
	}
	
	/// <summary>
	/// Returns false only when the window's sibling can be found and the viewer lies more than 40
	/// degrees off the sibling's facing; a missing window, info or sibling lets the dummy through.
	/// </summary>
	private bool VeoADummyAsomadoAVentana(CDummy _pDummy, TOrigenVista _OrigenVista)
	{
		bool bRes = true;
		CBicho	pBichoVentana = _pDummy.GetBicho().GetBichoVentanaAsomado();

		if (pBichoVentana != null && pBichoVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA && pBichoVentana.GetInfoEspecial() != null)
		{
			pBichoVentana = ((TInfoVentana)pBichoVentana.GetInfoEspecial()).GetHermano();
			if (pBichoVentana != null)
			{
				TAngulo AngDif = new TAngulo();
				AngDif.SetAtan2(_OrigenVista.DescPos.Posicion.y - pBichoVentana.m_DescPos.Posicion.y, _OrigenVista.DescPos.Posicion.x - pBichoVentana.m_DescPos.Posicion.x);
				if (AngDif.GetDistancia(pBichoVentana.GetAngulo()).EsMayorQue(TAngulo.MakeAnguloGrados(40.0f)))
				{
					bRes = false;
				}
			}
		}
		return bRes;
	}

	/// <summary>
	/// Intersects the line through P0 and P1 with the line through Q0 and Q1 using the 2D cross
	/// product. For P from (0,0) to (1,0) and Q from (5,-1) to (5,1), the denominator is 1*2 - 0*0
	/// = 2 and u = (2*5 + 0*1)/2 = 5, giving (5,0). Parallel or degenerate lines give a zero
	/// denominator and leave pDestPos as it was.
	/// </summary>
	private static void GEOM_CalculateLineLineIntersection_Vista(	TVector2	pLineP0,
																TVector2	pLineP1, 
																TVector2	pLineQ0, 
																TVector2	pLineQ1,
																ref TVector2 pDestPos)
	{
		//COMPROBACIÓN SI SON PARALELAS

		TVector2 vOB = new TVector2(pLineQ1.x - pLineQ0.x, pLineQ1.y - pLineQ0.y);
		float OAx = pLineP1.x - pLineP0.x;
		float OAy = pLineP1.y - pLineP0.y;
		float Denominador = (OAx * vOB.y) - (OAy * vOB.x);
		if (Denominador != 0.0f)
		{
			//CALCULAMOS EL PUNTO DE INTERSECCIÓN
			float u = ((vOB.y * (pLineQ0.x - pLineP0.x)) + vOB.x * (pLineP0.y - pLineQ0.y)) / Denominador;
			pDestPos.x = pLineP0.x + u * OAx;
			pDestPos.y = pLineP0.y + u * OAy;
		}
	}
}
