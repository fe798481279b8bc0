/*
 * Models a logical spotlight: a named light in one scenario with a position, a target and a
 * radius. From these, two confocal ellipses are derived lazily: a lit one, and a wider one inside
 * which shadows are affected. Setters mark the ellipses stale, and queries rebuild them first
 * through AseguraDatosElipsesSonValidos. Each cycle the caller empties and refills the lists of
 * lit creatures and dummies, and the TestVeo methods search those lists. Serialise saves the
 * geometry and, on load, recreates the scenario's graphic light and the Unity light; CFXChichinabo
 * is a small gradient-then-fade state machine.
 */
using System.Linq;
using UnityEngine;

public class TStatusIluminacion
{
	public bool bIluminado;
	public float fAngSombra;
	public float fElongSombra;
	public CFocoLogico pFoco;
}

public class CFocoLogico : ISavRWSerialise
{
	/// <summary>
	/// a is the semi-major axis, b the semi-minor, c the centre-to-focus distance with c*c = a*a -
	/// b*b; vPosCentro is the centre in XY.
	/// </summary>
	private class TElipse
	{
		public float a;
		public float b;
		public float c;
		public TVector2 vPosCentro = new TVector2();

		unsafe public int Serialise(ISavRW _pRW)
		{
			a = _pRW.savType(a);
			b = _pRW.savType(b);
			c = _pRW.savType(c);
			vPosCentro = _pRW.savType(vPosCentro);
			return 0;
		}

		unsafe public bool EstaPuntoDentro(TVector3 vPunto, TAngulo AngElipse)
		{
			bool bResultado = false;
			TVector2 vTemp = new TVector2(vPunto.x - vPosCentro.x, vPunto.y - vPosCentro.y);
			// Quick reject by comparing Mod2Vector of the offset with a*a; the exact test then
			// checks the sum of focal distances against 2a.
			if (GlobalMembers.Mod2Vector(vTemp) <= a * a)
			{
				bResultado = (CalcDist(vTemp, AngElipse) <= 2.0f * a);
			}
			return bResultado;
		}

		unsafe public void SetFromRadioElong(float fRadio, float fElong, TVector3 vPos, TAngulo Ang)
		{
			// Example: radius 10, elongation 1 gives b = 10, a = 15, c = sqrt(125) ≈ 11.18, and
			// the centre moves 5 along Ang from vPos, so the rear vertex stays 10 behind vPos
			// while the front reaches 20 ahead.
			b = fRadio;
			a = fRadio + fRadio * fElong / 2.0f;
			c = Mathf.Sqrt(a * a - b * b);
			var fDesplazamiento = a - fRadio;
			Ang.SinCos(out var fSin, out var fCos);
			vPosCentro.x = vPos.x + fCos * fDesplazamiento;
			vPosCentro.y = vPos.y + fSin * fDesplazamiento;
		}

		unsafe public void SetFromOtra(CFocoLogico.TElipse LaOtra, float fAmpliacion)
		{
			// Keeps the other ellipse's centre and focal distance and grows a, recomputing b so
			// both stay confocal; a = 15, c ≈ 11.18 grown by 40 gives a = 55, b = sqrt(2900) ≈
			// 53.85.
			vPosCentro = LaOtra.vPosCentro;
			a = LaOtra.a + fAmpliacion;
			c = LaOtra.c;
			b = Mathf.Sqrt(a * a - c * c);
		}

		unsafe public float CalcDist(TVector2 vPuntoRel, TAngulo AngElipse)
		{
			//Desplazar al sistema a la elipse
			TAngulo angGirado = new TAngulo();
			// Rotating by minus the ellipse angle puts the major axis on X, so the foci sit at
			// (-c, 0) and (c, 0).
			angGirado.SetResta(TAngulo.c_ZeroAng, AngElipse);

			TVector2 vPuntoGirado = new TVector2();
			angGirado.SinCos(out var fSinGirado, out var fCosGirado);
			GlobalMembers.RotateVector(ref vPuntoGirado, vPuntoRel, fCosGirado, fSinGirado);

			//Calcular distancia a focos
			TVector2 vDist1 = new TVector2();
			TVector2 vDist2 = new TVector2();
			vDist1.x = vPuntoGirado.x + c;
			vDist1.y = vPuntoGirado.y;
			vDist2.x = vPuntoGirado.x - c;
			vDist2.y = vPuntoGirado.y;

			float fDist1 = GlobalMembers.ModVector(vDist1);
			float fDist2 = GlobalMembers.ModVector(vDist2);

			// Sum of focal distances: at most 2a inside the ellipse, exactly 2a on its edge;
			// CalcNivelInterpolacion also uses values beyond that.
			return fDist1 + fDist2;
		}

		unsafe public float CalcDistPuntoAbs(TVector3 vPos, TAngulo AngElipse)
		{
			TVector2 vPonerEnRelativo = new TVector2(vPos.x - vPosCentro.x, vPos.y - vPosCentro.y);
			return CalcDist(vPonerEnRelativo, AngElipse);
		}
	}

	/// <summary>
	/// With 18 degrees between them, 20 vertices close a full turn in GetTrazaElipse.
	/// </summary>
	private const uint NUM_VERTICES_TRAZA = 20;

	private bool m_bOk;
	private bool m_bIluminando;
	private bool m_bDatosValidosElipses;
	private int m_iEscenario;
	private bool m_bConFocoGrafico;
	private float m_fRadio;
	/// <summary>
	/// b - a of the lit ellipse, zero or negative; GetTrazaElipse subtracts it along the axis to
	/// move from the target to the shared centre.
	/// </summary>
	private float m_fXGiroElipses;
	private TVector3 m_vPos;
	private TVector3 m_vPosTarget;
	private TAngulo m_Ang;
	private CFoco m_pFocoGrafico;
	private CBicho m_pBichoDuenio;
	private bool m_hasGlowPos;
	private TVector3 m_glowPos;
	private GameObject m_gameObject;
	private TElipse m_ElipseIlu = new TElipse();
	private TElipse m_ElipseAfectaSombra = new TElipse();
	private string m_szNombre = "";
	private CLinkedListPtr<CBicho> m_ListaBichosIluminados = new CLinkedListPtr<CBicho>();
	private CLinkedListPtr<CDummy> m_ListaDummysIluminados = new CLinkedListPtr<CDummy>();
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
	private CLinkedListPtrIterator<CDummy> m_CDummy_Iter = new CLinkedListPtrIterator<CDummy>();

	public CFocoLogico()
	{
		m_bOk = false;
	}

	public void Dispose()
	{
		End();
	}

	/// <summary>
	/// Returns 0 and becomes OK only for a non-empty name; otherwise returns 1 and stays not OK
	/// after End and BorraVars have reset it.
	/// </summary>
	unsafe public int Init(string pszNombre, bool bConFocoGrafico = true)
	{
		int iResultado = 0;

		End();
		BorraVars();

		if (!string.IsNullOrEmpty(pszNombre))
		{
			m_szNombre = pszNombre;
		}
		else
		{
			iResultado = 1;
		}

		m_bConFocoGrafico = bConFocoGrafico;

		if (iResultado == 0)
		{
			m_bOk = true;
		}
		return iResultado;
	}

	unsafe public void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	unsafe public void Run()
	{
	}

	unsafe public void SetDatos(int iEscenario, TVector3 vPos, TVector3 vPosTarget, float fRadio)
	{
		// On a scenario change the graphic light is removed while m_iEscenario still names the old
		// scenario, because GetEmv looks it up by that index, then recreated in the new one if
		// lighting is on or one existed.
		if (iEscenario != m_iEscenario)
		{
			bool bHabiaFoco = (m_pFocoGrafico != null);
			if (bHabiaFoco)
			{
				BorraFocoGraficoDelEmv();
			}

			m_iEscenario = iEscenario;
			m_vPos = vPos;
			m_vPosTarget = vPosTarget;
			m_fRadio = fRadio;
			m_bDatosValidosElipses = false;

			if (m_bIluminando || bHabiaFoco)
			{
				CreaFocoGraficoEnElEmv();
			}
		}
		else
		{
			SetPos(vPos);
			SetPosTarget(vPosTarget);
			SetRadio(fRadio);
		}
	}

	unsafe public void SetPos(TVector3 vPos)
	{
		m_vPos = vPos;
		m_bDatosValidosElipses = false;
	}

	unsafe public void SetPosGlow(TVector3 vPos)
	{
		m_hasGlowPos = true;
		m_glowPos = vPos;
	}

	public bool HasGlowPos()
	{
		return m_hasGlowPos;
	}

	public TVector3 GetGlowPos()
	{
		return m_glowPos;
	}

	unsafe public void SetPosTarget(TVector3 vPosTarget)
	{
		m_vPosTarget = vPosTarget;
		m_bDatosValidosElipses = false;
	}

	unsafe public void SetRadio(float fRadio)
	{
		m_fRadio = fRadio;
		m_bDatosValidosElipses = false;
	}

	unsafe public void SetIluminando(bool bIluminando)
	{
		m_bIluminando = bIluminando;
		// Creates the scenario's graphic light when missing, only if enabled at Init, and the
		// Unity light once.
		if (m_pFocoGrafico == null)
		{
			CreaFocoGraficoEnElEmv();
		}
		CreateUnityLight();
	}

	public string GetNombre()
	{
		return m_szNombre;
	}

	public TVector3 GetPos()
	{
		return m_vPos;
	}

	public TVector3 GetPosTarget()
	{
		return m_vPosTarget;
	}

	public float GetRadio()
	{
		return m_fRadio;
	}

	public int GetNumEscenario()
	{
		return m_iEscenario;
	}

	unsafe public void PreRunBichosYDummys()
	{
		// Start of a cycle: both lists are emptied so the Inserta calls that follow describe only
		// this cycle.
		m_ListaBichosIluminados.Vaciar();
		m_ListaDummysIluminados.Vaciar();
	}

	unsafe public void InsertaBichoEnListaIluminados(CBicho pBicho)
	{
		m_ListaBichosIluminados.Inserta(pBicho);
	}

	unsafe public void InsertaDummyEnListaIluminados(CDummy pDummy)
	{
		m_ListaDummysIluminados.Inserta(pDummy);
	}

	public CLinkedListPtr<CBicho> GetListaBichosIluminados()
	{
		return m_ListaBichosIluminados;
	}

	public CLinkedListPtr<CDummy> GetListaDummysIluminados()
	{
		return m_ListaDummysIluminados;
	}

	unsafe public bool TestVeoBicho(CBicho _pBicho)
	{
		bool bVeo = false;

		// Linear search by reference through the member iterator, stopping at the first match; End
		// releases the iterator before returning.
		m_CBicho_Iter.Set(m_ListaBichosIluminados, true);
		while (!m_CBicho_Iter.IsAtEnd && !bVeo)
		{
			bVeo = ReferenceEquals(_pBicho, (CBicho)m_CBicho_Iter);
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();

		return bVeo;
	}

	unsafe public bool TestVeoDummy(CDummy _pDummy)
	{
		bool bVeo = false;

		m_CDummy_Iter.Set(m_ListaDummysIluminados, true);
		while (!m_CDummy_Iter.IsAtEnd && !bVeo)
		{
			bVeo = ReferenceEquals(_pDummy, (CDummy)m_CDummy_Iter);
			m_CDummy_Iter++;
		}
		m_CDummy_Iter.End();

		return bVeo;
	}

	unsafe public bool TestVeoTarget(CTargetVisto _TargetVisto)
	{
		bool bVeo = false;

		// A null or unassigned target counts as not seen; otherwise the bicho or dummy list is
		// searched depending on the target kind.
		if (_TargetVisto != null && _TargetVisto.Asignado())
		{
			bVeo = _TargetVisto.EsBicho() ? TestVeoBicho(_TargetVisto.GetBicho()) : TestVeoDummy(_TargetVisto.GetDummy());
		}

		return bVeo;
	}

	unsafe public void CalcAspectoSombra(TVector3 vPos, ref float pfAngulo, ref float pfElongacion, bool bInterpolar)
	{
		TAngulo AngSombra = new TAngulo();
		AngSombra.SetFromVector(vPos.x - m_vPos.x, vPos.y - m_vPos.y);
		pfAngulo = AngSombra.GetGrados();

		float fAltura = m_vPos.z - vPos.z;
		float fDistancia = Mathf.Min(GlobalMembers.DistVectorXY(m_vPos, vPos), m_fRadio);

		// A point at or above the light's height (within 0.001) gets the maximum elongation 2;
		// otherwise horizontal distance, capped at the radius, over height, e.g. light 10 above
		// the point and 5 away gives 0.5.
		if (fAltura < 0.001f)
		{
			pfElongacion = 2.0f;
		}
		else
		{
			pfElongacion = fDistancia / fAltura;
		}

		if (bInterpolar)
		{
			float fNivel = CalcNivelInterpolacion(vPos);

			CDescEscenario pDescEscenario = Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(m_iEscenario);
			float fElongEscenario = pDescEscenario.GetSombraElong();
			TAngulo AngEscenario = new TAngulo();
			AngEscenario.SetGrados(pDescEscenario.GetSombraAngulo());

			float fElongFoco = pfElongacion;
			TAngulo AngFoco = new TAngulo();
			AngFoco.SetGrados(pfAngulo);

			AngEscenario.SinCos(out var fSin, out var fCos);
			float fXEscenario = fCos * fElongEscenario;
			float fYEscenario = fSin * fElongEscenario;

			AngFoco.SinCos(out fSin, out fCos);
			float fXFoco = fCos * fElongFoco;
			float fYFoco = fSin * fElongFoco;

			// Blends as 2D vectors rather than angles: fNivel weights the scenario's shadow and 1
			// - fNivel the light's, then angle and length are read back, the length as fX over the
			// cosine of the blended angle.
			float fX = fXEscenario * fNivel + (1.0f - fNivel) * fXFoco;
			float fY = fYEscenario * fNivel + (1.0f - fNivel) * fYFoco;

			TAngulo AngResultado = new TAngulo();
			AngResultado.SetFromVector(fX, fY);
			float fElongResultado = fX / AngResultado.Cos();

			pfAngulo = AngResultado.GetGrados();
			pfElongacion = fElongResultado;
		}

		// The cap of 2 applies after both the plain and the blended path.
		if (pfElongacion > 2.0f)
		{
			pfElongacion = 2.0f;
		}
	}

	public bool EstaIluminando()
	{
		return m_bIluminando;
	}

	unsafe public bool EstaIluminandoElPunto(TVector3 vPos)
	{
		bool bResultado = false;

		if (EstaIluminando())
		{
			AseguraDatosElipsesSonValidos();
			// Lit only while lighting, with the light at or above the point and the point inside
			// the lit ellipse.
			bResultado = (m_vPos.z >= vPos.z) && m_ElipseIlu.EstaPuntoDentro(vPos, m_Ang);
		}

		return bResultado;
	}

	unsafe public bool EstaAfectandoSombra(TVector3 vPos)
	{
		bool bResultado = false;

		if (EstaIluminando())
		{
			AseguraDatosElipsesSonValidos();
			bResultado = (m_vPos.z >= vPos.z) && m_ElipseAfectaSombra.EstaPuntoDentro(vPos, m_Ang);
		}

		return bResultado;
	}

	unsafe public int Serialise(ISavRW _pRW)
	{
		// Read and write share this order; MiSav stays last because recreating the graphic light
		// needs the scenario and m_bConFocoGrafico already loaded.
		m_bIluminando = _pRW.savType(m_bIluminando);
		m_bDatosValidosElipses = _pRW.savType(m_bDatosValidosElipses);
		m_iEscenario = _pRW.savType(m_iEscenario);
		m_bConFocoGrafico = _pRW.savType(m_bConFocoGrafico);
		m_fRadio = _pRW.savType(m_fRadio);
		m_fXGiroElipses = _pRW.savType(m_fXGiroElipses);
		m_vPos = _pRW.savType(m_vPos);
		m_vPosTarget = _pRW.savType(m_vPosTarget);
		m_Ang = _pRW.savType(m_Ang);
		m_ElipseIlu.Serialise(_pRW);
		m_ElipseAfectaSombra.Serialise(_pRW);
		m_szNombre = _pRW.savStandardSerialise(m_szNombre);
		m_pBichoDuenio = _pRW.savPtr(m_pBichoDuenio);
		MiSav(_pRW);

		return 0;
	}

	unsafe private void LiberaVars()
	{
		BorraFocoGraficoDelEmv();
	}

	unsafe private void BorraVars()
	{
		m_bIluminando = false;
		m_bDatosValidosElipses = false;
		m_bConFocoGrafico = false;
		m_pFocoGrafico = null;
		m_szNombre = "";
		m_iEscenario = -1;
		m_vPos = TVector3.Zero;
		m_vPosTarget = TVector3.Zero;
		m_ListaBichosIluminados.Vaciar();
		m_ListaDummysIluminados.Vaciar();
		m_pBichoDuenio = null;
	}

	unsafe private int MiSav(ISavRW _pRW)
	{
		// Writing stores whether a graphic light exists; reading returns the stored flag, and the
		// old reference is dropped before a new light is created in the loaded scenario.
		bool bHayFocoGrafico = _pRW.savType(m_pFocoGrafico != null);

		if (_pRW.IsReading())
		{
			m_pFocoGrafico = null;
			if (bHayFocoGrafico)
			{
				CreaFocoGraficoEnElEmv();
			}
			CreateUnityLight();
		}

		return 0;
	}

	unsafe private CEscenarioMundoVisual GetEmv()
	{
		return Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(m_iEscenario).GetEmv();
	}

	unsafe private void CreaFocoGraficoEnElEmv()
	{
		if (m_bConFocoGrafico)
		{
			m_pFocoGrafico = GetEmv().CrearFoco();
		}
	}

	unsafe private void BorraFocoGraficoDelEmv()
	{
		// Skipped with no scenario (-1), since GetEmv looks the scenario up by index.
		if (m_iEscenario != -1 && m_pFocoGrafico != null)
		{
			GetEmv().BorrarFoco(m_pFocoGrafico);
			m_pFocoGrafico = null;
		}
	}

	unsafe private void RecalcularDatosElipses()
	{
		// Flag set first; the lit ellipse is built around the target along the light-to-target
		// angle, the shadow ellipse 40 units wider on the same foci, and m_fXGiroElipses from the
		// lit one, e.g. a = 15, b = 10 gives -5.
		m_bDatosValidosElipses = true;

		m_Ang.SetFromVector(m_vPosTarget.x - m_vPos.x, m_vPosTarget.y - m_vPos.y);
		float fElongacion = CFoco.CalcElongacionFoco(m_vPos, m_vPosTarget);

		m_ElipseIlu.SetFromRadioElong(m_fRadio, fElongacion, m_vPosTarget, m_Ang);
		m_ElipseAfectaSombra.SetFromOtra(m_ElipseIlu, 40.0f);

		m_fXGiroElipses = m_ElipseIlu.b - m_ElipseIlu.a;
	}

	unsafe private void AseguraDatosElipsesSonValidos()
	{
		if (!m_bDatosValidosElipses)
		{
			RecalcularDatosElipses();
		}
	}

	unsafe private float CalcNivelInterpolacion(TVector3 vPos)
	{
		AseguraDatosElipsesSonValidos();

		float fDist = m_ElipseIlu.CalcDistPuntoAbs(vPos, m_Ang);
		float fDistMaxSombra = m_ElipseAfectaSombra.a * 2.0f;
		float fDistMaxIlu = m_ElipseIlu.a * 2.0f;

		// 0 on the lit ellipse's edge, 1 on the shadow ellipse's, negative inside the lit one and
		// above 1 beyond; e.g. 2a values of 30 and 110 with a focal sum of 70 give (70 - 30) / 80
		// = 0.5.
		return (fDist - fDistMaxIlu) / (fDistMaxSombra - fDistMaxIlu);
	}

	unsafe public void GetTrazaIlu(CTransformacionMundo pTrans, CPolygon2 pPoly)
	{
		GetTrazaElipse(pTrans, pPoly, m_ElipseIlu);
	}

	unsafe public void GetTrazaAfectaSombra(CTransformacionMundo pTrans, CPolygon2 pPoly)
	{
		GetTrazaElipse(pTrans, pPoly, m_ElipseAfectaSombra);
	}

	unsafe public void SetDuenio(CBicho pBicho)
	{
		m_pBichoDuenio = pBicho;
	}

	unsafe private void GetTrazaElipse(CTransformacionMundo pTrans, CPolygon2 pPoly, CFocoLogico.TElipse Elipse)
	{
		AseguraDatosElipsesSonValidos();

		pPoly.Init(NUM_VERTICES_TRAZA);

		TAngulo AngVertice = new TAngulo();
		AngVertice.SetGrados(0.0f);

		float fA2 = Elipse.a * Elipse.a;
		float fB2 = Elipse.b * Elipse.b;

		m_Ang.SinCos(out var fSin, out var fCos);

		TVector3 vGiro = new TVector3(m_fXGiroElipses, 0.0f, 0.0f);
		TVector3 vGiroRotado = new TVector3();
		GlobalMembers.RotateVectorZ(ref vGiroRotado, vGiro, fCos, fSin);

		for (int i = 0; i < NUM_VERTICES_TRAZA; i++)
		{
			// Vertex i sits at 18*i degrees; x = a cos, y = b times the square root of 1 - x²/a²,
			// negated when the angle reads back negative, which traces the lower half.
			AngVertice.SetGrados(18.0f * i);

			float fX = AngVertice.Cos() * Elipse.a;
			float fY = Mathf.Sqrt(Mathf.Abs(1.0f - fX * fX / fA2) * fB2);
			if (AngVertice.GetGrados() < 0.0f)
			{
				fY = -fY;
			}

			TVector3 vVertice = new TVector3(fX, fY, 0.0f);
			TVector3 vVerticeMundo = new TVector3();
			// Rotated to world by the light angle, moved to the target, then offset by
			// -m_fXGiroElipses along the axis to the centre both ellipses share, before mapping to
			// 2D.
			GlobalMembers.RotateVectorZ(ref vVerticeMundo, vVertice, fCos, fSin);
			GlobalMembers.AddVector(ref vVerticeMundo, vVerticeMundo, m_vPosTarget);
			GlobalMembers.SubVector(ref vVerticeMundo, vVerticeMundo, vGiroRotado);

			TVector2 vMapa = new TVector2();
			pTrans.MundoAMapa(ref vMapa, vVerticeMundo);
			pPoly.SetVertex((uint)i, vMapa);
		}
	}

	private CBicho GetBichoDuenio()
	{
		return m_pBichoDuenio;
	}

	unsafe private void CreateUnityLight()
	{
		if (m_gameObject == null)
		{
			// Created once per instance; later calls keep the existing GameObject.
			m_gameObject = GameToUnity.InstantiateSpotLightInWorld(this);
		}
	}
};

public class CFXChichinabo
{
	private const uint CHICHI_GRADIENTE = 0;
	private const uint CHICHI_FADEOUT = 1;
	private const uint CHICHI_FINISHED = 2;

	private bool m_bOk;
	/// <summary>
	/// Moves from CHICHI_GRADIENTE to CHICHI_FADEOUT to CHICHI_FINISHED as Run is called; in
	/// FINISHED Run does nothing.
	/// </summary>
	private uint m_uEstado;
	private int m_iAltura;
	private int m_iAlfaFade;
	private CBitmapRLE16 m_pBitmap;

	public CFXChichinabo()
	{
		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	unsafe public int Init()
	{
		End();		// por si estaba ejecutandose otro
		BorraVars();	// por si estaba ejecutandose otro

		m_bOk = true;
		return 0;
	}

	unsafe public void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	unsafe public void Run(CBitmap pBitmap)
	{
		switch (m_uEstado)
		{
			case CHICHI_GRADIENTE:
				m_pBitmap = null;
				m_pBitmap = GeneraBitmap(pBitmap, m_iAltura, 0);

				// Height grows 6 per Run until it reaches bitmap height + 16; for a 100-pixel
				// bitmap that is 120, after 20 calls.
				m_iAltura += 6;
				if (m_iAltura >= (int)(pBitmap.GetHeight() + 16))
				{
					m_uEstado = CHICHI_FADEOUT;
				}
				break;
			case CHICHI_FADEOUT:
				m_pBitmap = null;
				// Alpha starts at 32 from BorraVars and drops 4 per call, passed as 0 once
				// negative; the ninth call uses 0 and sets -4, ending the effect.
				m_pBitmap = GeneraBitmap(pBitmap, 0, 0, (m_iAlfaFade < 0 ? 0 : m_iAlfaFade));

				m_iAlfaFade -= 4;
				if (m_iAlfaFade <= -4)
				{
					m_uEstado = CHICHI_FINISHED;
				}
				break;
		}
	}

	unsafe public void Draw(CRenderContext pRC, int iX, int iY)
	{
	}

	unsafe public void Reset()
	{
		Init();
	}

	unsafe public bool IsFinished()
	{
		return m_uEstado == CHICHI_FINISHED;
	}

	unsafe public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		// m_bOk goes first and the state fields follow only when it is true; on reading, BorraVars
		// has already set defaults for the rest, and the bitmap is made again on the next Run.
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_uEstado = _pRW.savType(m_uEstado);
			m_iAltura = _pRW.savType(m_iAltura);
			m_iAlfaFade = _pRW.savType(m_iAlfaFade);
		}
		return 0;
	}

	unsafe private void BorraVars()
	{
		m_uEstado = CHICHI_GRADIENTE;
		m_iAltura = 0;
		m_iAlfaFade = 32;
		m_pBitmap = null;
	}

	unsafe private void LiberaVars()
	{
		m_pBitmap = null;
	}

	unsafe private void GeneraLinea(byte[] pData, byte[] pSrc, ushort[] pPal, uint uAncho, ushort uColor, ushort uColorAlias, ref uint uOffset, int iAlfa)
	{
	}

	unsafe private CBitmapRLE16 GeneraBitmap(CBitmap pBitmap, int iAltura, ushort uColorBase, int iAlfaConstante = -1)
	{
		return null;
	}
};
