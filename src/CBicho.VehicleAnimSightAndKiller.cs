/*
 * Routes animation, silhouette and geometry requests to whichever animator a creature owns, and
 * keeps the creature's sight, spotlight, killer and attacker records. Most Anim_ members forward
 * to m_pAnimador and do nothing, or return a neutral value, when it is null. The silhouette
 * members pick their targets by creature type: door components get every animator they hold,
 * others get the 3D animator or else the 2D one, and the silhouette animator and root dummy are
 * also reached by most of them. PostCarga and PostInit pass load and init down to the motor,
 * animators, component and actions in a fixed order and then reset per-creature state. The rest
 * reads or writes fields consulted elsewhere: who killed this creature and from where, how many
 * attackers it has, flash flags, and walk and run speeds.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CBicho : CReceptorMensajes {
	

	/// <summary>
	/// Forwards the six bend values unchanged; with no 3D animator the call is dropped and nothing
	/// is stored for later.
	/// </summary>
	public void Anim_SetInclinacionMorsa(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetInclinacionMorsa( fPecho, fCuello, fCola1, fCola2, fCola3, fCola4 );
		}
	}
	public void Anim_SetInclinacionCocodrilo(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetInclinacionCocodrilo( fPecho, fCuello, fCola1, fCola2, fCola3, fCola4 );
		}
	}
	
	/// <summary>
	/// The pole position and radius are kept only by the animator; call Anim_QuitaPoste to clear
	/// them.
	/// </summary>
	public void Anim_SetPoste(TVector3 vPosteMundo, uint uRadioPoste) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetPoste( vPosteMundo, uRadioPoste );
		}
	}
	public void Anim_QuitaPoste() {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_QuitaPoste();
		}
	}

	/// <summary>
	/// Forwards to the animator's Anim_SetAni, so the file name reaches the animator under a
	/// different method name.
	/// </summary>
	public void Anim_CargaFicheroAni(string pszFileAni) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetAni( pszFileAni );
		}
	}
	
	public void Anim_SetAperturaPuertasAscensor(float fOffsetApertura) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetAperturaPuertasAscensor( fOffsetApertura );
		}
	}
	public void Anim_SetElevaSuspension(float fValorElevacion) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetElevaSuspension( fValorElevacion );
		}
	}
	public void Anim_SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetGiraSuspension(angLongitudinal, angTransversal);
		}
	}
	/// <summary>
	/// Returns 0 when there is no 3D animator, so callers cannot tell a zero-height chassis from a
	/// missing animator.
	/// </summary>
	public float Anim_GetAlturaChasisDefecto() {
		float fAltura = 0;
		if(m_pAnimador != null) {
			fAltura = m_pAnimador.Anim_GetAlturaChasisDefecto();
		}
		return fAltura;
	}
	
	public void Anim_SetAvanceCadenaL(float fAvance) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetAvanceCadenaL( fAvance );
		}
	}
	public void Anim_SetAvanceCadenaR(float fAvance) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetAvanceCadenaR( fAvance );
		}
	}

	public void Anim_SetGiroTorreta(float fAngle) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetGiroTorreta(fAngle);
		}
	}
	public void Anim_SetRetrocesoTubo(float fAngle) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetRetrocesoTubo(fAngle);
		}
	}
	public void Anim_SetAperturaTapa(float fAngle) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetAperturaTapa(fAngle);
		}
	}
	public void Anim_SetAperturaTapa_Torreta(float fAngle) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetAperturaTapa_Torreta(fAngle);
		}
	}
	public void Anim_SetAperturaTapa_Trasera(float fAngle) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetAperturaTapa_Trasera(fAngle);
		}
	}
	public void Anim_SetInclinacionCanon(float fAngle) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetInclinacionCanon(fAngle);
		}
	}
	public void Anim_SetSuspensionRuedaL(uint nRueda, float fAltura) {	// values 0 to 1
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetSuspensionRuedaL( nRueda, fAltura );
		}
	}
	public void Anim_SetSuspensionRuedaR(uint nRueda, float fAltura) {	// values 0 to 1
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetSuspensionRuedaR( nRueda, fAltura );
		}
	}
	public void Anim_SetSuspensionRueda(uint nRueda, float fAltura) {	// values 0 to 1
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetSuspensionRueda( nRueda, fAltura );
		}
	}

	public void Anim_SetGiraRuedasLateral(TAngulo Ang) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetGiraRuedasLateral( Ang );
		}
	}
	public void Anim_SetGiraRuedasTraserasLateral(TAngulo Ang) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetGiraRuedasTraserasLateral( Ang );
		}
	}
	public void Anim_SetGiraRuedasAvance(TAngulo Ang) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetGiraRuedasAvance( Ang );
		}
	}
	public void Anim_SetGiraRuedasAvance(TAngulo AngFR, TAngulo AngFL, TAngulo AngRR, TAngulo AngRL) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetGiraRuedasAvance( AngFR, AngFL, AngRR, AngRL );
		}
	}
	
	public void Anim_SetElevaRuedas(bool bElevaRuedaFR, bool bElevaRuedaFL, bool bElevaRuedaRR, bool bElevaRuedaRL,
			float fDeltaRuedaFR, float fDeltaRuedaFL, float fDeltaRuedaRR, float fDeltaRuedaRL) {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_SetElevaRuedas(bElevaRuedaFR, bElevaRuedaFL, bElevaRuedaRR, bElevaRuedaRL,
										fDeltaRuedaFR, fDeltaRuedaFL, fDeltaRuedaRR, fDeltaRuedaRL);
		}
	}
	
	/// <summary>
	/// ASPECTO_DEFAULT removes any forced aspect instead of forcing it; every other value forces
	/// that aspect on the animator.
	/// </summary>
	public void Anim_SetAspecto(TipoAspecto Aspecto) {
		if(m_pAnimador != null) {
			if(Aspecto == TipoAspecto.ASPECTO_DEFAULT) {	// ASPECTONORMAL siempre se escribe en ese aspecto automaticamente.
				m_pAnimador.Anim_QuitaFuerzaAspecto();
			}
			else {
				m_pAnimador.Anim_FuerzaAspecto(Aspecto);
			}
		}
	}

	/// <summary>
	/// The &amp;&amp; short-circuit keeps the animator from being touched when it is null, giving
	/// false.
	/// </summary>
	public bool Anim_TieneAspecto(TipoAspecto Aspecto) {
		return ((m_pAnimador != null) && m_pAnimador.Anim_TieneAspecto(Aspecto));
	}
	/// <summary>
	/// Door creatures send the request to each animator of their door component. Sector doors send
	/// it only to the left and right animators whose IsOk holds. Others use the 3D animator, then
	/// the 2D one, and build a virtual silhouette from the selection zone when neither exists. The
	/// root dummy, if any, follows in every case. The bUsarZonaSeleccion argument is not read here.
	/// </summary>
	public void Anim_SetUsaSilueta(bool bUsarZonaSeleccion = false) {
		TipoBicho btp = GetTipoBicho();
		switch(btp)
		{
			case TipoBicho.TPB_PUERTA:
			{
				// The cast assumes a TPB_PUERTA creature always carries a CComporPuerta; any other
				// component type throws InvalidCastException.
				CComporPuerta pc = (CComporPuerta)GetCompor();
				for(int iAnim = 0; iAnim < pc.GetNumAnimadores(); ++iAnim) {
					pc.GetAnimador((uint)iAnim).SetUsaSilueta();
				}
				break;
			}
			case TipoBicho.TPB_PUERTASECTOR:
			{
				CComporPuertaSector pc = (CComporPuertaSector)GetCompor();
				if(pc.GetAnimLeft().IsOk()) {
					pc.GetAnimLeft().SetUsaSilueta();
				}
				if(pc.GetAnimRight().IsOk()) {
					pc.GetAnimRight().SetUsaSilueta();
				}
				break;
			}
			default:
				if(m_pAnimador != null) {
					m_pAnimador.SetUsaSilueta();
				}
				else if(m_pAnimador2d != null) {
					m_pAnimador2d.SetUsaSilueta();
				}
				else {
					CreaSiluetaVirtual_ZonaSeleccion();
				}
				break;
		}
		if(GetDummy() != null) {
			GetDummy().Anim_SetUsaSilueta();
		}
	}
	/// <summary>
	/// Same type routing as Anim_SetUsaSilueta, but with no virtual-silhouette fallback, and the
	/// silhouette animator is switched off too, after the type-specific targets and before the
	/// dummy.
	/// </summary>
	public void Anim_DesactivaSilueta() {
		TipoBicho btp = GetTipoBicho();
		switch(btp) {
			case TipoBicho.TPB_PUERTA: {
				CComporPuerta pc = (CComporPuerta)GetCompor();
				for(int iAnim = 0; iAnim < pc.GetNumAnimadores(); ++iAnim) {
					pc.GetAnimador((uint)iAnim).Anim_DesactivaSilueta();
				}
				break;
			}
			case TipoBicho.TPB_PUERTASECTOR: {
				CComporPuertaSector pc = (CComporPuertaSector)GetCompor();
				if(pc.GetAnimLeft().IsOk()) {
					pc.GetAnimLeft().Anim_DesactivaSilueta();
				}
				if(pc.GetAnimRight().IsOk()) {
					pc.GetAnimRight().Anim_DesactivaSilueta();
				}
				break;
			}
			default:
				if(m_pAnimador != null) {
					m_pAnimador.Anim_DesactivaSilueta();
				}
				else if(m_pAnimador2d != null) {
					m_pAnimador2d.Anim_DesactivaSilueta();
				}
				break;
		}
		if(m_pAnimadorSilueta != null) {
			m_pAnimadorSilueta.Anim_DesactivaSilueta();
		}
		if(GetDummy() != null) {
			GetDummy().Anim_DesactivaSilueta();
		}
	}
	/// <summary>
	/// Applies one silhouette type to the same set of targets as Anim_DesactivaSilueta, in the same
	/// order, so turning on and off reach matching animators.
	/// </summary>
	public void Anim_ActivaSilueta(TipoSiluetaAnimador TipoSilueta) {
		TipoBicho btp = GetTipoBicho();
		switch(btp) {
			case TipoBicho.TPB_PUERTA: {
				CComporPuerta pc = (CComporPuerta)GetCompor();
				for(int iAnim = 0; iAnim < pc.GetNumAnimadores(); ++iAnim) {
					pc.GetAnimador((uint)iAnim).Anim_ActivaSilueta(TipoSilueta);
				}
				break;
			}
			case TipoBicho.TPB_PUERTASECTOR: {
				CComporPuertaSector pc = (CComporPuertaSector)GetCompor();
				if(pc.GetAnimLeft().IsOk()) {
					pc.GetAnimLeft().Anim_ActivaSilueta(TipoSilueta);
				}
				if(pc.GetAnimRight().IsOk()) {
					pc.GetAnimRight().Anim_ActivaSilueta(TipoSilueta);
				}
				break;
			}
			default:
				if(m_pAnimador != null) {
					m_pAnimador.Anim_ActivaSilueta(TipoSilueta);
				}
				else if(m_pAnimador2d != null) {
					m_pAnimador2d.Anim_ActivaSilueta(TipoSilueta);
				}
				break;
		}
		if(m_pAnimadorSilueta != null) {
			m_pAnimadorSilueta.Anim_ActivaSilueta(TipoSilueta);
		}
		if(GetDummy() != null) {
			GetDummy().Anim_ActivaSilueta(TipoSilueta);
		}
	}
	/// <summary>
	/// Sends the colour to the same targets as Anim_ActivaSilueta; a target skipped there is
	/// skipped here too.
	/// </summary>
	public void Anim_SetColorSilueta(byte r, byte g, byte b) {
		TipoBicho btp = GetTipoBicho();
		switch(btp) {
			case TipoBicho.TPB_PUERTA: {
				CComporPuerta pc = (CComporPuerta)GetCompor();
				for(int iAnim = 0; iAnim < pc.GetNumAnimadores(); ++iAnim) {
					pc.GetAnimador((uint)iAnim).Anim_SetColorSilueta(r, g, b);
				}
				break;
			}
			case TipoBicho.TPB_PUERTASECTOR: {
				CComporPuertaSector pc = (CComporPuertaSector)GetCompor();
				if(pc.GetAnimLeft().IsOk()) {
					pc.GetAnimLeft().Anim_SetColorSilueta(r, g, b);
				}
				if(pc.GetAnimRight().IsOk()) {
					pc.GetAnimRight().Anim_SetColorSilueta(r, g, b);
				}
				break;
			}
			default:
				if(m_pAnimador != null) {
					m_pAnimador.Anim_SetColorSilueta(r, g, b);
				}
				else if(m_pAnimador2d != null) {
					m_pAnimador2d.Anim_SetColorSilueta(r, g, b);
				}
				break;
		}
		if(m_pAnimadorSilueta != null) {
			m_pAnimadorSilueta.Anim_SetColorSilueta(r, g, b);
		}
		if(GetDummy() != null) {
			GetDummy().Anim_SetColorSilueta(r, g, b);
		}
	}
	// El color de la silueta que se aplicará en los objetos interesantes:
	public void Anim_SetColorSiluetaInteresante(byte r, byte g, byte b) {
		// Only stores the colour and raises m_bTieneColorSiluetaInteresante; no animator is
		// touched here, and the flag is never cleared in this code.
		m_ColorSiluetaInteresante.r = r;
		m_ColorSiluetaInteresante.g = g;
		m_ColorSiluetaInteresante.b = b;
		m_bTieneColorSiluetaInteresante = true;
	}
	
	// Para saber el id de una geometria a partir de su nombre:
	public int Anim_GetIdGeometria(string pszName) {
		// -1 stands for no match; it is also returned when there is no 3D animator.
		int iId = -1;
		if(m_pAnimador != null) {
			iId = m_pAnimador.Anim_GetIdGeometria(pszName);
		}
		return iId;
	}
	// Para activar/desactivar las geometrias que queramos:
	public bool Anim_SetGeometriaForzada(string pszName) {
		// False both when the animator refuses the name and when there is no animator.
		bool bOk = false;
		if(m_pAnimador != null) {
			bOk = m_pAnimador.Anim_SetGeometriaForzada(pszName);
		}
		return bOk;
	}
	public bool Anim_SetGeometriaForzada(int iId) {
		bool bOk = false;
		if(m_pAnimador != null) {
			bOk = m_pAnimador.Anim_SetGeometriaForzada(iId);
		}
		return bOk;
	}
	public bool Anim_EstaActivadaGeometriaForzada() {
		bool bActivada = false;
		if(m_pAnimador != null) {
			bActivada = m_pAnimador.Anim_EstaActivadaGeometriaForzada();
		}
		return bActivada;
	}
	public void Anim_QuitaGeometriaForzada() {
		if(m_pAnimador != null) {
			m_pAnimador.Anim_QuitaGeometriaForzada();
		}
	}
	

	
	/// <summary>
	/// Scans the avoidable entities in the current sector and returns the first one that is in the
	/// same escenario and whose collision volume, at its own position and angle, contains this
	/// creature's position. It returns null when the sector has none or none matches.
	/// m_DescPos.pSector must be non-null, since it is dereferenced before any check.
	/// </summary>
	public TAlgoEsquivable CalcPeatonDentroDeUnEsquivable() {
		if(m_DescPos.pSector.TieneBichosEsquivables()) {
			CDynamicSet<TAlgoEsquivable> pconjuntoBichosEsquivables = m_DescPos.pSector.m_pEntesEsquivables;
			int iNum = pconjuntoBichosEsquivables.Cuenta();
			for(int i=0; i<iNum; i++) {
				// Reads the backing array directly, bounded by Cuenta, so only the first iNum
				// slots are trusted.
				TAlgoEsquivable pEsquivable = pconjuntoBichosEsquivables.m_paElementos[i];
				if(pEsquivable.GetEscenario() == m_nEscenario) {
					if(CVolColision.SiIntersecaPuntualConVolumen(m_DescPos.Posicion, pEsquivable.GetVolColision(), pEsquivable.GetPosicion(), pEsquivable.GetAngulo())) {
						return pEsquivable;
					}
				}
			}
		}
		return null;
	}
	
	
	
	/// <summary>
	/// The old animator is simply replaced; nothing is released or notified, and null may be passed
	/// to detach the animator.
	/// </summary>
	public void PonAnimador(CAnimador _pAnimador) {
		if(m_pAnimador != null) {
			m_pAnimador = null;
		}
		m_pAnimador = _pAnimador;
	}
	public void PonAnimador2D(CAnm2D _pAnm2d) {
		if(m_pAnimador2d != null) {
			m_pAnimador2d = null;
		}
		m_pAnimador2d = _pAnm2d;
	}

	/// <summary>
	/// Hides the node of the weapon currently carried; when the component reports no weapon node,
	/// nothing changes.
	/// </summary>
	public void QuitaNodoArma() {
		string sNodo = "";
		if(m_pCompor.GetStrNodoArmaQueLLevas(ref sNodo)) {
			Anim_ApagaNodo(sNodo);
		}
	}
	/// <summary>
	/// Mirror of QuitaNodoArma: turns the carried weapon's node back on.
	/// </summary>
	public void PonNodoArma() {
		string sNodo = "";
		if(m_pCompor.GetStrNodoArmaQueLLevas(ref sNodo)) {
			Anim_EnciendeNodo(sNodo);
		}
	}
	
	public void SetPosTablaSonidosESA(int pos) {
		m_PosTablaSonidosESA = pos;
	}
	
	public int GetPosTablaSonidosESA() {
		return m_PosTablaSonidosESA;
	}
	
	/// <summary>
	/// These two flags are plain stores read back by the Comprueba methods below; nothing else here
	/// acts on them.
	/// </summary>
	public void ActivaIniciativaPropia(bool bActiva) {
		m_bIniciativaPropia = bActiva;
	}
	public void ActivaPuedoSerDetenido(bool bActiva) {
		m_bPuedoSerDetenido = bActiva;
	}
	public bool CompruebaTienesIniciativaPropia() {
		return m_bIniciativaPropia;
	}
	public bool CompruebaPuedesSerDetenido() {
		return m_bPuedoSerDetenido;
	}
	
	// Para saber si uno de mis bichos está visto por otro bicho de la segunda lista:
	public bool TestVeoBicho(CBicho _pBicho) {
		bool bVisto = false;
		// 	Puedo estar viendo al Bicho de dos maneras:
		CDynamicSet<TBichoViendose> pConjuntoVistaActual = m_pVista.GetConjuntoBichosViendose();
		for(int i=0; i<pConjuntoVistaActual.Cuenta(); i++) {
			if(_pBicho == pConjuntoVistaActual.GetpElem(i).pBicho) {
				bVisto = true;
		break;
			}
		}
		// 1) Estoy viendo un bicho iluminándolo con un flash:
		if(bVisto == false) {
			if(m_Flags.IsSet(TFlags.FL_ASOCIADO_A_FOCO) && (m_pFocoAsociado != null)) {
				LinkedListNode<CBicho> pNodoFoco = m_pFocoAsociado.GetListaBichosIluminados().realList.First;
				while(pNodoFoco != null && !bVisto) {
					if(_pBicho == pNodoFoco.Value) {
						bVisto = true;
					}
					pNodoFoco = pNodoFoco.Next;
				}
			}
		}
		return bVisto;
	}
	/// <summary>
	/// Same two-step test as TestVeoBicho, applied to dummies: the seen-dummies set first, then the
	/// spotlight's illuminated dummies.
	/// </summary>
	public bool TestVeoDummy(CDummy _pDummy) {
		bool bVisto = false;
		// 	Puedo estar viendo al Dummy de dos maneras:
		CDynamicSet<TDummyViendose> pConjuntoVistaActual = m_pVista.GetConjuntoDummysViendose();
		for(int i=0; i<pConjuntoVistaActual.Cuenta(); i++) {
			if(_pDummy == pConjuntoVistaActual.GetpElem(i).pDummy) {
				bVisto = true;
		break;
			}
		}
		// 1) Estoy viendo un bicho iluminándolo con un flash:
		if(bVisto == false) {
			if(m_Flags.IsSet(TFlags.FL_ASOCIADO_A_FOCO) && (m_pFocoAsociado != null)) {
				LinkedListNode<CDummy> pNodoFoco = m_pFocoAsociado.GetListaDummysIluminados().realList.First;
				while(pNodoFoco != null && !bVisto) {
					if(_pDummy == pNodoFoco.Value) {
						bVisto = true;
					}
					pNodoFoco = pNodoFoco.Next;
				}
			}
		}
		return bVisto;
	}
	

	/// <summary>
	/// Keeps FL_ASOCIADO_A_FOCO in step with the reference, so the sight tests can rely on the
	/// flag; passing null detaches the spotlight and clears the flag.
	/// </summary>
	public void SetFocoAsociado(CFocoLogico _pFL) {
		m_pFocoAsociado = _pFL;
		if(_pFL != null) {
			m_Flags.Set(TFlags.FL_ASOCIADO_A_FOCO);
		}
		else {
			m_Flags.Clear(TFlags.FL_ASOCIADO_A_FOCO);
		}
	}
	
	public CFocoLogico GetFocoAsociado() {
		return m_pFocoAsociado;
	}

	public DATOS_CH GetDatosVistaCompartidaChusma() {
		return m_pDatosVistaCompartidaChusma;
	}
	public void SetDatosVistaCompartidaChusma(DATOS_CH _pDCH) {
		m_pDatosVistaCompartidaChusma = _pDCH;
	}

	public CBicho GetPorQuienHasSidoAtendido() {
		return m_pMuertoHeSidoAtendidoPor;
	}
	
	public void SetPorQuienHasSidoAtendido(CBicho _pBicho) {
		m_pMuertoHeSidoAtendidoPor = _pBicho;
	}

	// Solo sirve para bichos sospechosos:
	public bool TestMuertoAtendido() {
		// True only when an attender is recorded and is not dead or dying. With no attender, or a
		// dead one, the result is false.
		if(m_pMuertoHeSidoAtendidoPor != null) {
			if(m_pMuertoHeSidoAtendidoPor.EstaMuertoOMuriendo()) {	// a veces los dos mueren a la vez...
				// Está muerto, no le cuento nada.
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Called after loading. It passes load completion to the motor, habitaculum user and 3D
	/// animator, then re-arms the silhouettes. Next come the component and façade registration. It
	/// ends by resetting the tramo tracking, running the shot-animation manager and setting flags.
	/// The 2D and silhouette animators get PostCarga only when they already use a silhouette.
	/// </summary>
	public void PostCarga() {
		if(m_pMotor != null) {
			m_pMotor.PostCarga();
		}
		if(m_pUsaHab != null) {
			m_pUsaHab.PostCarga();
		}
		if(m_pAnimador != null) {
			m_pAnimador.PostCarga();
		}
		if(m_pAnimador2d != null) {
			if( m_pAnimador2d.TieneUsaSilueta() ) {
				m_pAnimador2d.SetUsaSilueta();
				m_pAnimador2d.PostCarga();
			}
		}
		if(m_pAnimadorSilueta != null) {
			if( m_pAnimadorSilueta.TieneUsaSilueta() ) {
				// A selection-zone virtual silhouette is rebuilt from m_pZonaSeleccion; any other
				// silhouette type uses the animator's own setup.
				if(m_uTipoSiluetaVirtual == (uint)TTipoSiluetaVirtual.TSV_ZONASELECCION) {
					m_pAnimadorSilueta.SetUsaSilueta( m_pZonaSeleccion );
				}
				else {
					m_pAnimadorSilueta.SetUsaSilueta();
				}
				m_pAnimadorSilueta.PostCarga();
			}
		}	

		if(m_pCompor != null) {
			m_pCompor.PostCarga();
		}

		// Somos parte de una fachada?
		if(m_pFachadaEnLaQueEsta != null) {
			// Re-registers this creature in its façade after loading.
			m_pFachadaEnLaQueEsta.AddBicho(this);
		}

		// Los bichos tienen fluctante el fichero de colision.
		m_PosTramosCreados.x = 1e8f;
		// All three axes are set to 1e8 and the visit counter to 0, so the stored tramo position
		// starts far from any normal coordinate.
		m_PosTramosCreados.y = 1e8f;
		m_PosTramosCreados.z = 1e8f;
		m_uNumVisitaTramos = 0;
		if(m_pGestorAnimDisparo != null) {
			m_pGestorAnimDisparo.Run();
		}
		SetYippeeFlags();
	}


	/// <summary>
	/// Initialisation runs in this order: motor, sight, habitaculum user, habitaculum, 3D animator,
	/// world registration, component, then each action in list order.
	/// </summary>
	public void PostInit() {
		if(m_pMotor != null) {
			m_pMotor.PostInit();
		}
		if(m_pVista != null) {
			m_pVista.PostInit();
		}
		if(m_pUsaHab != null) {
			m_pUsaHab.PostInit();
		}

		if(m_pHabitaculo != null) {
			m_pHabitaculo.PostInit();
		}

		if(m_pAnimador != null) {
			m_pAnimador.PostInit();
		}

		// Creatures with either kind of animator are registered in the world's animated list
		// exactly once per PostInit call.
		if(m_pAnimador != null || m_pAnimador2d != null) {
			Globals.g_pMundo.MeteBichoEnListaConAnimador(this);
		}
		if(m_pCompor != null) {
			m_pCompor.PostInit();	// ponemos a todos los comportamientos activos del bicho
		}
		LinkedListNode<CAccion> pNodoAccion = m_ListaAcciones.realList.First;
		while(pNodoAccion != null) {
			pNodoAccion.Value.PostInit();
			pNodoAccion = pNodoAccion.Next;
		}
		// The selection zone is placed at the current position and angle before a selection-zone
		// virtual silhouette is created.
		ActualizaPosicionZonaSeleccion();
		if(m_uTipoSiluetaVirtual == (uint)TTipoSiluetaVirtual.TSV_ZONASELECCION) {
			CreaSiluetaVirtual_ZonaSeleccion();
		}
		SetYippeeFlags();
	}
	
	
	/// <summary>
	/// The six Notifica methods forward straight to m_pEncuesta, which must be non-null; each start
	/// notice has a matching stop notice.
	/// </summary>
	public void Notifica_TeEstoyDisparando(CBicho pBichoQueDispara) {
		m_pEncuesta.MeEstanDisparando(pBichoQueDispara);
	}
	public void Notifica_TeEstoyApuntando(CBicho pBichoQueApunta) {
		m_pEncuesta.MeEstanApuntando(pBichoQueApunta);
	}
	public void Notifica_TeTomoDeTarget(CBicho pBichoQueTomaDeTarget) {
		m_pEncuesta.SoyTargetDeAlguien(pBichoQueTomaDeTarget);
	}
	
	public void Notifica_TeDejoDeDisparar(CBicho pBichoQueDejaDeDisparar) {
		m_pEncuesta.DejanDeDispararme(pBichoQueDejaDeDisparar);
	}
	public void Notifica_TeDejoDeApuntar(CBicho pBichoQueDejaDeApuntar) {
		m_pEncuesta.DejanDeApuntarme(pBichoQueDejaDeApuntar);
	}
	public void Notifica_TeDejoDeTarget(CBicho pBichoQueDejaDeTenermeDeTarget) {
		m_pEncuesta.DejoDeSerTarget(pBichoQueDejaDeTenermeDeTarget);
	}
	
	/// <summary>
	/// Inserting checks EstaInsertado first so the root dummy is never listed twice. Removal walks
	/// the list and unlinks only the first node holding that dummy. The dummy's own selectable flag
	/// is set in both branches.
	/// </summary>
	public void SetDummySeleccionable(bool bSel) {
		// Asegurarse de que no esta ya definido (DUMMY 84->85):
		bool bYaInsertado = Globals.g_pMundo.GetListaDummysSeleccionables().EstaInsertado(GetDummy());
		
		if(bSel) {
			if(!bYaInsertado) {
				Globals.g_pMundo.GetListaDummysSeleccionables().Inserta(GetDummy());
			}
		}
		else {
			CDummy pDummyRaiz = GetDummy();
			// Quitarlo de ListaDummysSeleccionables:
			LinkedListNode<CDummy> node = Globals.g_pMundo.GetListaDummysSeleccionables().realList.First;
			while(node != null) {
				if(node.Value == pDummyRaiz) {
					Globals.g_pMundo.GetListaDummysSeleccionables().realList.Remove(node);
					break;
				}
				node = node.Next;
			}
		}
		GetDummy().SetSeleccionable(bSel);
	}
	
	/// <summary>
	/// The counter is not clamped, so each QuitaAtacante needs a matching SumaAtacante or the count
	/// can drop below zero.
	/// </summary>
	public void SumaAtacante() {
		m_iNumAtacantes++;
	}
	public void QuitaAtacante() {
		m_iNumAtacantes--;
	}
	public int GetNumAtacantes() {
		return m_iNumAtacantes;
	}
	public void SetTipoAsesinato(uint _uTipo) {
		m_uTipoAsesinato = _uTipo;
	}
	public uint GetTipoAsesinato() {
		return m_uTipoAsesinato;
	}

	/// <summary>
	/// Height comes from the collision volume, or 0 without one. Position is skipped for
	/// TPB_ESCALA_SABANA and TPB_ASIENTOESCONDITE, and for hooks whose info reports height 314 or
	/// more. Angle and escenario are updated in every case while a selection zone exists.
	/// </summary>
	public void ActualizaPosicionZonaSeleccion() {
		if(m_pZonaSeleccion != null) {
			float yAux = 0;
			if(m_pVolColision != null) {
				yAux = m_pVolColision.GetAltura();
			}
			if(GetTipoBicho() != TipoBicho.TPB_ESCALA_SABANA && GetTipoBicho() != TipoBicho.TPB_ASIENTOESCONDITE) {
				bool bActualizaPosicion = true;
				// Los ganchos de cortina no se actualizan nunca porque ese no es su color:
				if(GetTipoBicho() == TipoBicho.TPB_GANCHO) {
					TInfoGancho pInfo = (TInfoGancho)GetInfoEspecial();
					if(pInfo != null && pInfo.GetAltura() >= 314) {
						bActualizaPosicion = false;
					}
				}
				if(bActualizaPosicion) {
					m_pZonaSeleccion.SetPos(m_DescPos.Posicion, yAux);
				}
			}
			m_pZonaSeleccion.SetAng(m_Angulo);
			m_pZonaSeleccion.SetEscenario(m_nEscenario);
		}
	}

	public bool TestMeMatoUnBichoAgachado() {
		// These three tests compare the kill type stored by SetTipoAsesinato; at most one of them
		// can be true.
		return (m_uTipoAsesinato == (uint)TTipoAsesino.TA_BICHO_AGACHADO);
	}
	public bool TestMeMatoDesdeUnaVentana() {
		return (m_uTipoAsesinato == (uint)TTipoAsesino.TA_DESDE_VENTANA);
	}
	public bool TestMeMatoUnGrupoEnemigo() {
		return (m_uTipoAsesinato == (uint)TTipoAsesino.TA_GRUPO_ENEMIGO);
	}


	public void SetBichoQueMeMato(CBicho pBichoAsesino) {
		m_pBichoQueMeMato = pBichoAsesino;
	}

	/// <summary>
	/// Both positions are copied with CopyFrom, so later changes to the caller's descriptors do not
	/// reach the stored ones; the escenario argument is not read.
	/// </summary>
	public void SetPosicionDesdeLaQueMeMataron(TDescriptorPosicion PosicionDelAsesino, TDescriptorPosicion PosAsesinoEnVentana, int iEscenario_YA_NO_SE_USA=-1) {
		m_DescPosDesdeLaQueMeMataron.CopyFrom(PosicionDelAsesino);
		m_DescPosVentanaDesdeLaQueMeMataron.CopyFrom(PosAsesinoEnVentana);
	}
	
	public CBicho GetBichoQueMeMato() {
		return m_pBichoQueMeMato;
	}
	/// <summary>
	/// Returns a fresh descriptor. The position outside the window is used when it has a sector,
	/// otherwise the window position. Example: a kill recorded with only the window filled in gives
	/// a copy of the window position.
	/// </summary>
	public TDescriptorPosicion GetPosDesdeLaQueMeMataron() {
		TDescriptorPosicion pDesc = new TDescriptorPosicion();
		// Tengo dos posibilidades: que estuviera en sitio fuera de cobertura o dentro.
		// Aquí damos la posición asociada al sitio en cobertura porque damos preferencia a ese.
		if(m_DescPosDesdeLaQueMeMataron.pSector != null) {
			pDesc.CopyFrom(m_DescPosDesdeLaQueMeMataron);
		}
		else {
			pDesc.CopyFrom(m_DescPosVentanaDesdeLaQueMeMataron);
		}
		return pDesc;
	}
	
	public void GetPosDesdeLaQueMeMataron(TDescriptorPosicion pDescPosDesdeLaQueMeMataron, TDescriptorPosicion pDescPosVentanaDesdeLaQueMeMataron) {
		int iEscenario = 0;
		GetPosDesdeLaQueMeMataron(pDescPosDesdeLaQueMeMataron, pDescPosVentanaDesdeLaQueMeMataron, ref iEscenario);
	}

	/// <summary>
	/// Either output may be null and is then skipped; the escenario is always written, using the
	/// same preference as GetEscenarioDesdeElQueMeMataron.
	/// </summary>
	public void GetPosDesdeLaQueMeMataron(TDescriptorPosicion pDescPosDesdeLaQueMeMataron, TDescriptorPosicion pDescPosVentanaDesdeLaQueMeMataron, ref int piEscenario) {
		if(pDescPosDesdeLaQueMeMataron != null) {
			pDescPosDesdeLaQueMeMataron.CopyFrom(m_DescPosDesdeLaQueMeMataron);
		}
		if(pDescPosVentanaDesdeLaQueMeMataron != null) {
			pDescPosVentanaDesdeLaQueMeMataron.CopyFrom(m_DescPosVentanaDesdeLaQueMeMataron);
		}
		piEscenario = GetEscenarioDesdeElQueMeMataron();
	}
	
	public int GetEscenarioDesdeElQueMeMataron() {
		// Prefers the non-window sector; -1 results when neither position has a sector.
		TSector pSector = (m_DescPosDesdeLaQueMeMataron.pSector!=null)? m_DescPosDesdeLaQueMeMataron.pSector: m_DescPosVentanaDesdeLaQueMeMataron.pSector;
		if(pSector == null) {
			return -1;
		}
		return pSector.GetIndiceEscenario();
	}
	
	public void SetVentanaDesdeLaQueMeMataron(CBicho _pVentana) {
		m_pVentanaDesdelaQueMeMato = _pVentana;
	}
	public CBicho GetVentanaDesdeLaQueMeMataron() {
		return m_pVentanaDesdelaQueMeMato;
	}

	/// <summary>
	/// True when at least two live members of this creature's side stand close by. It scans hash
	/// cells covering 100 units on each side of the position and counts same-side creatures whose
	/// Dist2VectorXY is below 10000f, the square of that 100. A dead or dying creature, or one with
	/// no sector or hash, gives false. This creature is counted too if it sits in a scanned cell,
	/// since its own distance is 0.
	/// </summary>
	public bool FormoParteDeUnGrupoDeEnemigos() {
		bool bHayOtros = false;
		if(!EstaMuertoOMuriendo()) {
			uint uveces = 0;
			// Clearing every visit mark first lets SetVisitado stop a creature in several cells
			// from being counted twice; this also overwrites visit marks set by any other scan.
			Globals.g_pMundo.ResetVisitaBichos();
			if(m_DescPos.pSector != null) {
				CHashBicho pHashBichos = m_DescPos.pSector.GetMapa().GetHashBichos();
				if(pHashBichos != null) {
					
					// Sólo consideramos multiobjetivos en los 200mts alrededor:
					TVectorI2 IJminCelda = pHashBichos.GetIJCeldaUnsafe(m_DescPos.Posicion.x-100, m_DescPos.Posicion.y-100);
					TVectorI2 IJmaxCelda = pHashBichos.GetIJCeldaUnsafe(m_DescPos.Posicion.x+100, m_DescPos.Posicion.y+100);
				
					for(int j = IJminCelda.y; j<=IJmaxCelda.y; j++) {
						if(j<0 || j>=pHashBichos.GetDimY()) {
							continue;
						}
						for(int i = IJminCelda.x; i<=IJmaxCelda.x; i++) {
							if(i<0 || i>=pHashBichos.GetDimX()) {
								continue;
							}
							TCelda pCelda = pHashBichos.GetCelda(i, j);
							if(pCelda != null && !pCelda.ConjuntoBichos.IsVacio()) {
								CBicho[] aBichos = pCelda.ConjuntoBichos.m_paElementos;
								int iNumElementos = pCelda.ConjuntoBichos.Cuenta();
								
								for(int k = 0; k<iNumElementos; k++) {
									CBicho pBicho = aBichos[k];
									if(pBicho != null) {
										if(!pBicho.GetVisitado()) {
											if(pBicho.GetTipoBando() == GetTipoBando()) {
												if(GlobalMembers.Dist2VectorXY(m_DescPos.Posicion , pBicho.m_DescPos.Posicion ) < 10000f) {
													pBicho.SetVisitado();
													uveces++;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Example: this creature plus one ally 60 units away gives uveces=2 and true; alone it
			// gives 1 and false.
			if(uveces>=2) {
				bHayOtros = true;
			}
		}
		return bHayOtros;
	}
	
	public bool TieneJPGAsociado() {
		// An empty token means no image is attached; m_sTokenJPG must not be null.
		return (m_sTokenJPG.Length > 0);
	}
	
	/// <summary>
	/// Builds a relative path by appending the token to the fixed folder prefix and asks the
	/// application manager to show it; nothing happens with an empty token.
	/// </summary>
	public void MuestraJPGAsociado() {
		if(m_sTokenJPG.Length > 0) {
			string sNombreJPG = "DATA\\OBJETOSESPECIALES\\";
			sNombreJPG += m_sTokenJPG;
			
			Globals.g_pGestorAplicacion.PeticionIrAVerJPG(sNombreJPG);
		}
	}
	
	// Para saber si el objeto puede ser flasheado en el inventario.
	// No queremos que se flasheen armas, botiquines, objetos que ya hemos cogido:
	public bool CompruebaEsFlasheableEnInventario() {
		// Not flashable when any bit of mask 48u is set among the pick-up flags, or when the
		// creature is a generic suit; all others can flash.
		bool bFlash = true;
		if(GetFlagsCogible().IsAnySet(48u)) {
			bFlash = false;
		}
		if(GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO) {
			bFlash = false;
		}
		return bFlash;
	}
	
	/// <summary>
	/// The three flash triggers differ only in what they arm: a timer of 10 for a click, a pending
	/// flag for a selection, a timer of 1 for a container, each with its own flash bit.
	/// </summary>
	public void FlasheaPorClick() {
		m_iTiempoFlasheadoPorClick = 10;
		FlagsFlash_Set(CFlashBichoConstants.TFLASHBICHO_POR_CLICK);
	}
	
	public void FlasheaPorSeleccion() {
		m_bPendienteLanzarFlasheadoPorSeleccion = true;
		FlagsFlash_Set(CFlashBichoConstants.TFLASHBICHO_POR_SELECCION);
	}
	
	public void FlasheaPorContenedor() {
		m_iTiempoFlasheadoPorContenedor = 1;
		FlagsFlash_Set(CFlashBichoConstants.TFLASHBICHO_POR_VERAINVENTARIO);
	}
	
	// Esto solo se lanza la primera vez que se tiene el objeto, y muestra un dialogo:
	public bool SacaExplicacionBichoSiTipoNoExplicado(bool bForzar = false) {
		// Without bForzar, the dialog is shown only for a type not yet explained whose pick-up
		// flags are non-zero and include none of weapon, intelligence, transportable, armable or
		// mission. bForzar shows it even for an already explained type. Example: a first-seen
		// plain pick-up item opens the manual; the second one of that type does not.
		bool bMostradoHastaAhora = Globals.g_pMundo.EstaTipoBichoEnArrayExplicados( GetTipoBicho() );
		bool bSoltarDialogo = bForzar;
		if(!bSoltarDialogo && !bMostradoHastaAhora) {
			// Solo para CLASE_DE_BICHOS_COGIBLES (no armas):
			if(GetFlagsCogible().GetVal()>0 && !GetFlagsCogible().IsSet(TFlagsCoger.FC_ARMA) && !GetFlagsCogible().IsSet(TFlagsCoger.TCOGF_INTELIGENCIA) && !GetFlagsCogible().IsSet(TFlagsCoger.FC_TRANSPORTABLE) && !GetFlagsCogible().IsSet(TFlagsCoger.TCOGF_ARMABLE) && !GetFlagsCogible().IsSet(TFlagsCoger.TCOGF_MISION)) {
				bSoltarDialogo = true;
			}
		}
		
		if(bSoltarDialogo) {
			// Para que no aperezca una segunda ocasión en la misión:
			Globals.g_pMundo.MeteTipoBichoEnArrayExplicados( GetTipoBicho() );
			
			string sToken = AyudaBichos.ObtenerAyudaBicho(this);
			if(!string.IsNullOrEmpty(sToken) && ConsoleInteractionHandler.Instance == null) {
				Globals.g_pManual.SetModo(CManual.Origin.Bicho, sToken);
				Globals.g_pGestorAplicacion.PeticionIrAManual();
			}
		}
		return bSoltarDialogo;
	}
	
	/// <summary>
	/// The speed table wins. Without an entry, fixed values by type apply, and types not listed
	/// give -1 as a "no speed" marker.
	/// </summary>
	public float GetVelocidadAndar() {
		float fVelocidad = -1;
		TInfoVelComando pInfo = TablaInfo.FindInfoVelComandoPorBicho(this);
		if(pInfo != null) {
			fVelocidad = pInfo.fVelocidadAndar;
		}
		else {
			switch(GetTipoBicho()) {
				case TipoBicho.TPB_PATRULLERO:
				case TipoBicho.TPB_SOLDADO:
					fVelocidad = 3f;
				
					break;
				case TipoBicho.TPB_MUNECO:
					fVelocidad = 15f;
					break;
				case TipoBicho.TPB_COCODRILO:
					fVelocidad = 6f;
					break;
				case TipoBicho.TPB_MORSA:
				case TipoBicho.TPB_PINGUINO:
					fVelocidad = 2.5f;
					break;
			}
		}
		return fVelocidad;
	}
	
	/// <summary>
	/// Same lookup order and fallback values as GetVelocidadAndar, but reads the table's run speed
	/// field.
	/// </summary>
	public float GetVelocidadCorrer() {
		float fVelocidad = -1;
		TInfoVelComando pInfo = TablaInfo.FindInfoVelComandoPorBicho(this);
		if(pInfo != null) {
			fVelocidad = pInfo.fVelocidadCorrer;
		}
		else {
			switch(GetTipoBicho()) {
				case TipoBicho.TPB_PATRULLERO:
				case TipoBicho.TPB_SOLDADO:
					fVelocidad = 3f;
					break;
				case TipoBicho.TPB_MUNECO:
					fVelocidad = 15f;
					break;
				case TipoBicho.TPB_COCODRILO:
					fVelocidad = 6f;
					break;
				case TipoBicho.TPB_MORSA:
				case TipoBicho.TPB_PINGUINO:
					fVelocidad = 2.5f;
					break;
			}
		}
		return fVelocidad;
	}
}
