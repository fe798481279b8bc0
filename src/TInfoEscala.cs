/// <summary>
/// Holds the state of one climbable link between a lower and an upper sector: end points and
/// positions, the walls used to go up and down, optional destinations in another scenario,
/// deployment and sheet flags, and counts of the creatures using it. Most members only return a
/// field. The logic lives in the sheet rule of GetSectorBajo, in QuitaDeCama and SetNumSabanas, and
/// in the Inc/Dec counters. These clear FC_GENERICO in the owner's GetFlagsCogible() flags while
/// anyone is on a deployable, non-submarine, non-automatic instance, and set it again once all
/// three counts reach zero. Serialise moves every field through one ISavRW in a fixed order.
/// </summary>
public class TInfoEscala
{
	public float fAltura;
	public float fAlturaSabana;
	public TVector3 PuntoAlto;
	public TVector3 PuntoBajo;
	public TVector3 m_v3PosArriba;
	public TVector3 m_v3PosAbajo;
	public TVector3 PuntoParaAsomarseAlEscenarioDeArriba;
	public TSector pSecAlto;
	public TSector pSecBajo;
	public TPared pParedSubida;
	public TPared pParedBajada;
	public TSector pSectorSubidaOtroEscenario;
	public TVector3 puntosubida;
	public TAngulo angulosubida;
	public TSector pSectorBajadaOtroEscenario;
	public TVector3 puntobajada;
	public TAngulo angulobajada;
	public TSector pSectorSubidaPorVentanaOtroEscenario;
	public TVector3 v3PuntoSubidaPorVentanaOtroEscenario;
	public TAngulo aAnguloSubidaPorVentanaOtroEscenario;
	/// <summary>
	/// Created with the instance because Serialise calls this descriptor's own Serialise on it
	/// directly and never assigns a new one.
	/// </summary>
	public TDescriptorPosicion DescPosEscalaUnaVezEnrollada = new TDescriptorPosicion();
	public TAngulo AngUnaVezEnrollada;
	public bool bEsEscalaDesplegable;
	public bool bEstaDesplegada;
	public bool bEstaDesplegadaSobreValla;
	public bool bEstaDesplegadaDesdeVentana;
	public bool bEsUsable;
	public bool bEsAutomatica;
	public bool bEsDeSubmarino;
	public bool bEsSabana;
	public bool bEstaEnCama;
	public bool bTocaSuelo;
	public float fLongitudSabana;
	public uint uNumSabanas;
	public bool bDibujarComoNoPreferente;
	public CBicho pVentana;
	public CBicho pOwner;
	/// <summary>
	/// Unsigned counts checked together by HayAlguienEnLaEscala; the Dec methods stop at zero
	/// rather than wrap.
	/// </summary>
	public uint uNumBichosSubiendo;
	public uint uNumBichosBajando;
	public uint uNumBichosParados;

	public float GetAltura()
	{
		return fAltura;
	}

	public TVector3 GetPuntoAlto()
	{
		return PuntoAlto;
	}

	public TSector GetSectorAlto()
	{
		return pSecAlto;
	}

	public TPared GetParedSubida()
	{
		return pParedSubida;
	}

	public TVector3 GetPosAlto()
	{
		return m_v3PosArriba;
	}

	public TVector3 GetPosBajo()
	{
		return m_v3PosAbajo;
	}

	public TVector3 GetPuntoBajo()
	{
		return PuntoBajo;
	}

	/// <summary>
	/// With the default bForzar = true this always returns pSecBajo. With false, a sheet whose
	/// bTocaSuelo is false returns null: bEsSabana = true and bTocaSuelo = false give null, while
	/// bTocaSuelo = true gives pSecBajo.
	/// </summary>
	public TSector GetSectorBajo(bool bForzar = true)
	{
		if (!bForzar && bEsSabana && !bTocaSuelo)
		{
			return null;
		}
		return pSecBajo;
	}

	public TPared GetParedBajada()
	{
		return pParedBajada;
	}

	public TVector3 GetPuntoParaAsomarseAlEscenarioDeArriba()
	{
		return PuntoParaAsomarseAlEscenarioDeArriba;
	}

	/// <summary>
	/// True exactly when the upper sector in the other scenario is set; the matching point and
	/// angle come from GetPuntoSubida and GetAnguloSubida.
	/// </summary>
	public bool SubeAOtroEscenario()
	{
		if (pSectorSubidaOtroEscenario == null)
		{
			return false;
		}
		return true;
	}

	public TSector GetSectorSubidaOtroEscenario()
	{
		return pSectorSubidaOtroEscenario;
	}

	public TVector3 GetPuntoSubida()
	{
		return puntosubida;
	}

	public TAngulo GetAnguloSubida()
	{
		return angulosubida;
	}

	public bool BajaAOtroEscenario()
	{
		if (pSectorBajadaOtroEscenario == null)
		{
			return false;
		}
		return true;
	}

	public TSector GetSectorBajadaOtroEscenario()
	{
		return pSectorBajadaOtroEscenario;
	}

	public TVector3 GetPuntoBajada()
	{
		return puntobajada;
	}

	public TAngulo GetAnguloBajada()
	{
		return angulobajada;
	}

	public bool SubeAOtroEscenarioPorVentana()
	{
		if (pSectorSubidaPorVentanaOtroEscenario == null)
		{
			return false;
		}
		return true;
	}

	public TSector GetSectorSubidaVentanaOtroEscenario()
	{
		return pSectorSubidaPorVentanaOtroEscenario;
	}

	public TVector3 GetPuntoSubidaVentanaOtroEscenario()
	{
		return v3PuntoSubidaPorVentanaOtroEscenario;
	}

	public TAngulo GetAnguloSubidaVentanaOtroEscenario()
	{
		return aAnguloSubidaPorVentanaOtroEscenario;
	}

	public bool EsDesplegable()
	{
		return bEsEscalaDesplegable;
	}

	public bool EstaDesplegada()
	{
		return bEstaDesplegada;
	}

	public bool EstaDesplegadaSobreValla()
	{
		return bEstaDesplegadaSobreValla;
	}

	public bool EstaDesplegadaDesdeVentana()
	{
		return bEstaDesplegadaDesdeVentana;
	}

	public bool PuedeSerUsada()
	{
		return bEsUsable;
	}

	public bool EsAutomatica()
	{
		return bEsAutomatica;
	}

	public bool EsSabana()
	{
		return bEsSabana;
	}

	/// <summary>
	/// Also requires bEsSabana, so a bEstaEnCama left true on a non-sheet still reports false.
	/// </summary>
	public bool EstaEnCama()
	{
		return bEsSabana && bEstaEnCama;
	}

	public void QuitaDeCama()
	{
		// Does nothing unless this is a sheet, it is in bed and an owner exists, so calling it
		// twice changes state only once.
		if (bEsSabana && bEstaEnCama && pOwner != null)
		{
			bEstaEnCama = false;
			// The cast to CVolColisionCilindro depends on this shape check; other volume shapes
			// keep their size.
			if (pOwner.GetVolColision().GetFormaVolumen() == CVolColision.FormaVolumen.FORMAVOL_CILINDRICO)
			{
				((CVolColisionCilindro)pOwner.GetVolColision()).SetRadio(12f);
			}
			// Switches the owner's handling point after the bed flag is already cleared.
			pOwner.Cambia_PuntoManejo("ESCALA_DESENROLLABLE");
		}
	}

	public uint GetNumSabanas()
	{
		return uNumSabanas;
	}

	public bool GetTocaSuelo()
	{
		return bTocaSuelo;
	}

	public bool EsDeSubmarino()
	{
		return bEsDeSubmarino;
	}

	public void SetNumSabanas(uint uNum)
	{
		// While deployed the request is ignored, so the sheet count only changes while folded.
		if (!EstaDesplegada())
		{
			uNumSabanas = uNum;
		}
	}

	public float GetAlturaSabana()
	{
		return fAlturaSabana;
	}

	public void SetLongitudSabana(float fLong)
	{
		fLongitudSabana = fLong;
	}

	public float GetLongitudSabana()
	{
		return fLongitudSabana;
	}

	public CBicho GetVentanaDesdeLaCualEstaDesplegada()
	{
		// Returns null unless deployed from a window, even if pVentana still holds an object.
		if (!bEstaDesplegadaDesdeVentana)
		{
			return null;
		}
		return pVentana;
	}

	public bool HayAlguienEnLaEscala()
	{
		return uNumBichosSubiendo != 0 || uNumBichosBajando != 0 || uNumBichosParados != 0;
	}

	public uint GetNumBichosSubiendo()
	{
		return uNumBichosSubiendo;
	}

	public uint GetNumBichosBajando()
	{
		return uNumBichosBajando;
	}

	public uint GetNumBichosParados()
	{
		return uNumBichosParados;
	}

	/// <summary>
	/// Each field is assigned what savType or savPtr returns for it. The order of these calls sets
	/// the sequence of values, so reordering, adding or removing one changes what later values are
	/// matched to. Sectors, walls and creatures go through savPtr; the rest go through savType.
	/// Always returns 0.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		fAltura = _pRW.savType(fAltura);
		fAlturaSabana = _pRW.savType(fAlturaSabana);
		PuntoAlto = _pRW.savType(PuntoAlto);
		PuntoBajo = _pRW.savType(PuntoBajo);
		m_v3PosArriba = _pRW.savType(m_v3PosArriba);
		m_v3PosAbajo = _pRW.savType(m_v3PosAbajo);
		PuntoParaAsomarseAlEscenarioDeArriba = _pRW.savType(PuntoParaAsomarseAlEscenarioDeArriba);
		pSecAlto = _pRW.savPtr(pSecAlto);
		pSecBajo = _pRW.savPtr(pSecBajo);
		pParedSubida = _pRW.savPtr(pParedSubida);
		pParedBajada = _pRW.savPtr(pParedBajada);
		pSectorSubidaOtroEscenario = _pRW.savPtr(pSectorSubidaOtroEscenario);
		puntosubida = _pRW.savType(puntosubida);
		angulosubida = _pRW.savType(angulosubida);
		pSectorBajadaOtroEscenario = _pRW.savPtr(pSectorBajadaOtroEscenario);
		puntobajada = _pRW.savType(puntobajada);
		angulobajada = _pRW.savType(angulobajada);
		pSectorSubidaPorVentanaOtroEscenario = _pRW.savPtr(pSectorSubidaPorVentanaOtroEscenario);
		v3PuntoSubidaPorVentanaOtroEscenario = _pRW.savType(v3PuntoSubidaPorVentanaOtroEscenario);
		aAnguloSubidaPorVentanaOtroEscenario = _pRW.savType(aAnguloSubidaPorVentanaOtroEscenario);
		// Serialised in place through the object created by the field initializer rather than
		// reassigned.
		DescPosEscalaUnaVezEnrollada.Serialise(_pRW);
		AngUnaVezEnrollada = _pRW.savType(AngUnaVezEnrollada);
		bEsEscalaDesplegable = _pRW.savType(bEsEscalaDesplegable);
		bEstaDesplegada = _pRW.savType(bEstaDesplegada);
		bEstaDesplegadaSobreValla = _pRW.savType(bEstaDesplegadaSobreValla);
		bEstaDesplegadaDesdeVentana = _pRW.savType(bEstaDesplegadaDesdeVentana);
		bEsUsable = _pRW.savType(bEsUsable);
		bEsAutomatica = _pRW.savType(bEsAutomatica);
		bEsDeSubmarino = _pRW.savType(bEsDeSubmarino);
		bEsSabana = _pRW.savType(bEsSabana);
		bEstaEnCama = _pRW.savType(bEstaEnCama);
		bTocaSuelo = _pRW.savType(bTocaSuelo);
		fLongitudSabana = _pRW.savType(fLongitudSabana);
		uNumSabanas = _pRW.savType(uNumSabanas);
		bDibujarComoNoPreferente = _pRW.savType(bDibujarComoNoPreferente);
		pVentana = _pRW.savPtr(pVentana);
		pOwner = _pRW.savPtr(pOwner);
		uNumBichosSubiendo = _pRW.savType(uNumBichosSubiendo);
		uNumBichosBajando = _pRW.savType(uNumBichosBajando);
		uNumBichosParados = _pRW.savType(uNumBichosParados);
		return 0;
	}

	public void IncNumBichosSubiendo()
	{
		// Counts the arrival before touching the flag; the flag is cleared even if it is already
		// clear.
		uNumBichosSubiendo++;
		if (pOwner != null && EsDesplegable() && !EsDeSubmarino() && !EsAutomatica())
		{
			pOwner.GetFlagsCogible().Clear(CBicho.TFlagsCoger.FC_GENERICO);
		}
	}

	public void DecNumBichosSubiendo()
	{
		// Guard keeps the unsigned count from wrapping below zero on an unmatched call.
		if (uNumBichosSubiendo != 0)
		{
			uNumBichosSubiendo--;
		}
		// Sets the flag again only when all three counts are zero. With one creature climbing and
		// one stopped, this call leaves uNumBichosParados = 1, so the flag stays clear.
		if (!HayAlguienEnLaEscala() && pOwner != null && EsDesplegable() && !EsDeSubmarino() && !EsAutomatica())
		{
			pOwner.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
		}
	}

	public void IncNumBichosBajando()
	{
		// Same flag rule as IncNumBichosSubiendo, applied to creatures going down.
		uNumBichosBajando++;
		if (pOwner != null && EsDesplegable() && !EsDeSubmarino() && !EsAutomatica())
		{
			pOwner.GetFlagsCogible().Clear(CBicho.TFlagsCoger.FC_GENERICO);
		}
	}

	public void DecNumBichosBajando()
	{
		// Same zero guard as the other decrements.
		if (uNumBichosBajando != 0)
		{
			uNumBichosBajando--;
		}
		// A creature still climbing or stopped keeps the flag clear here.
		if (!HayAlguienEnLaEscala() && pOwner != null && EsDesplegable() && !EsDeSubmarino() && !EsAutomatica())
		{
			pOwner.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
		}
	}

	public void IncNumBichosParados()
	{
		// A stopped creature counts as being on it, so it also clears the flag.
		uNumBichosParados++;
		if (pOwner != null && EsDesplegable() && !EsDeSubmarino() && !EsAutomatica())
		{
			pOwner.GetFlagsCogible().Clear(CBicho.TFlagsCoger.FC_GENERICO);
		}
	}

	public void DecNumBichosParados()
	{
		// Same zero guard as the other decrements.
		if (uNumBichosParados != 0)
		{
			uNumBichosParados--;
		}
		// Last of the three exits; with all counts at zero and the owner qualifying, FC_GENERICO
		// is set again.
		if (!HayAlguienEnLaEscala() && pOwner != null && EsDesplegable() && !EsDeSubmarino() && !EsAutomatica())
		{
			pOwner.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
		}
	}
}
