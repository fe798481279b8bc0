/// <summary>
/// Makes a bicho a pole that can be climbed. TInfoPoste holds the pole's height, radius, occluder
/// position, facing angle, an optional alternative climb position and an optional cable, and
/// CalculaPuntoParaSubir turns these into the point where a climb starts. CComporPoste fills that
/// info from the CMsb data in Init. Attach takes the facing angle and registers the info as
/// TPB_POSTE. PostInit then sizes the cylinder selection zone, looks up the cable by its token and
/// may move the bicho, so it needs the world to be loaded.
/// </summary>
public class TInfoPoste
{
	// vars
	public float faltura;
	public int iradio;

	public bool bHayPosEscAlt;
	public TVector3 vPosEscAlt;

	public TVector3 vpos;
	public TAngulo tang;
	public CCable pcable;

	// propios
	public float GetAltura() { return faltura; }
	public TVector3 GetPosPosteOclusor() { return vpos; }
	public int GetRadPosteOclusor() { return iradio; }
	public TAngulo GetAngEncaramiento() { return tang; }
	/// <summary>
	/// The out position is written even when the flag is false, so callers must check the return
	/// value.
	/// </summary>
	public bool GetPosEscalarAlternativa(ref TVector3 _pvRetPos) { _pvRetPos = (vPosEscAlt); return bHayPosEscAlt; }

	public bool TieneCable()
	{
		if (pcable == null) { return false; }
		return true;
	}
	public CCable GetCable()
	{
		return pcable;
	}

	/// <summary>
	/// Returns true and fills pDescPos only when the chosen point lands in a sector that is
	/// walkable and not a wire fence; z is then taken from that sector's height.
	/// </summary>
	public bool CalculaPuntoParaSubir(CBicho pPoste, TDescriptorPosicion pDescPos)
	{
		float[] f_out = new float[2];
		bool bres = false;

		if (pcable != null)
		{
			// es el caso del cable de la parada del chutney ...
			TVector2 vEje = new TVector2();
			GlobalMembers.SetVector(ref vEje, (pcable.GetPosFin().x - pcable.GetPosIni().x), (pcable.GetPosFin().y - pcable.GetPosIni().y));

			// ahora visto desde el punto bicho... hay que encontrar la X al pie de la perpendicular que corta en la recta
			TVector3 vPunto = GetPosPosteOclusor();

			// debe existir.
			if (true == GetPosEscalarAlternativa(ref vPunto))
			{
				pDescPos.Posicion = vPunto;

				pDescPos.pSector = pPoste.GetSector().GetMapa().FindSectorDirec(pPoste.GetPos(), pDescPos.Posicion, pPoste.GetSector());

                bres = true;
			}
			else
			{
				vPunto = pPoste.GetPos();

				// Searches the cable segment, from its start along vEje, for points 4.5 * 72 = 324
				// units from the pole. Only the result codes 1 and 2 are accepted.
				int iResSegmento = Geometry.geom2d_point_in_segment_distant_to_point(pcable.GetPosIni().x, pcable.GetPosIni().y, vEje.x, vEje.y, vPunto.x, vPunto.y, 4.5f * 72.0f, ref f_out[0], ref f_out[1]);
				if (iResSegmento >= 1 && iResSegmento <= 2)
				{
					// existe... pero es un posible... no el valido.
					float fk;
					// The first parameter is used when it lies within the segment's 0 to 1 range;
					// otherwise the second is used without a range check. The point is start + fk
					// * axis, with z filled in at the end.
					if (f_out[0] >= 0.0f && f_out[0] <= 1.0f)
					{
						fk = f_out[0];
					}
					else
					{
						fk = f_out[1];
					}
					pDescPos.Posicion.x = ((fk) * vEje.x) + (pcable.GetPosIni().x);
					pDescPos.Posicion.y = ((fk) * vEje.y) + (pcable.GetPosIni().y);

					bres = true;
				}
			}
		}
		else
		{
			// caso normal de posteoclusor estatico.
			pDescPos.Posicion.x = ((pPoste.GetPos().x) - (((float)pPoste.GetAngulo().Cos()) * 18.0f));
			pDescPos.Posicion.y = ((pPoste.GetPos().y) - (((float)pPoste.GetAngulo().Sin()) * 18.0f));
			bres = true;
		}

		if (bres)
		{
			pDescPos.pSector = pPoste.GetSector().GetMapa().FindSectorDirec(pPoste.GetPos(), pDescPos.Posicion, pPoste.GetSector());
			// Every branch passes this check, so even the alternative climb position is rejected
			// when its sector is missing, not walkable, or a wire fence.
			bres = (pDescPos.pSector != null && pDescPos.pSector.EsTransitable() && !pDescPos.pSector.EsAlambrada());
			if (bres)
			{
				pDescPos.Posicion.z = pDescPos.pSector.GetAltura(pDescPos.Posicion);
			}
		}

		// result:
		return bres;
	}

	public int Serialise(ISavRW _pRW)
	{
		faltura = _pRW.savType(faltura);
		iradio = _pRW.savType(iradio);
		bHayPosEscAlt = _pRW.savType(bHayPosEscAlt);
		vPosEscAlt = _pRW.savType(vPosEscAlt);
		vpos = _pRW.savType(vpos);
		tang = _pRW.savType(tang);
		pcable = _pRW.savPtr(pcable);

		return (0);
	}


}

public class CComporPoste : CCompor
{
	// vars
	bool m_bhayposbicho;
	TVector3 m_posbicho;
	/// <summary>
	/// Cable token read in Init; it is turned into the pcable reference in PostInit, after all
	/// objects exist.
	/// </summary>
	string m_szcable;
	private TInfoPoste m_infoposte = new TInfoPoste();

	public CComporPoste()
	{
		m_bOk = false;
	}

	// redefinibles

	public override int Init(CMsb _pdata)
	{
		End();

		BorraVars();

		int i_res = base.Init(_pdata);

		if (i_res == Base.RET_OK)
		{
			m_infoposte.faltura = _pdata.FindKeyedFloat("ALTURA", 0.0f);
			m_infoposte.iradio = _pdata.FindKeyedInt("RADIO_POSTE_OCLUSOR", 0);
			_pdata.FindKeyedVector3("POSICION_POSTE_OCLUSOR", ref m_infoposte.vpos);
			m_szcable = _pdata.FindKeyedStr("CABLE", "");

			if (_pdata.FindKey("POSICION_BICHO") != null)
			{
				m_bhayposbicho = true;
				_pdata.FindKeyedVector3("POSICION_BICHO", ref m_posbicho);
			}

			CMsb pMsbPosEscAlt = _pdata.FindKey(("POSICION_ESCALAR_ALTERNATIVA"));
			if (pMsbPosEscAlt != null)
			{
				m_infoposte.bHayPosEscAlt = true;
				pMsbPosEscAlt.GetVector3(ref m_infoposte.vPosEscAlt);
			}

			// The component only becomes ok when base.Init succeeds; any other case returns
			// RET_FAIL.
			m_bOk = true;
		}

		if (!(m_bOk)) { return Base.RET_FAIL; }
		return Base.RET_OK;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	public override int Attach(CBicho _pbicho)
	{
		int i_res = base.Attach(_pbicho);
		if (i_res == Base.RET_OK)
		{
			// The facing angle is taken from the bicho at attach time, not from the data.
			m_infoposte.tang = m_pBicho.GetAngulo();
			m_pBicho.SetTipoBicho(TipoBicho.TPB_POSTE, m_infoposte);
			// This usable flag is set here and cleared in Detach.
			m_pBicho.GetFlagsUsable().Set(16777216u);
			m_pBicho.SetVisibleEnLibreta(false);
		}

		return (i_res);
	}

	public override void Detach()
	{
		m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);
		m_pBicho.GetFlagsUsable().Clear(16777216u);
		base.Detach();
	}

	public override void PostInit()
	{
		// Assumes the bicho's selection zone is a cylinder; its height and fixed position come
		// from the pole info.
		CZonaSelCilindro pZCilin = ((CZonaSelCilindro)(m_pBicho.GetZonaSeleccion()));

		pZCilin.SetAltura(m_infoposte.GetAltura());
		pZCilin.SetPosFijada(m_infoposte.GetPosPosteOclusor());

		if (m_szcable.Length > 0)
		{
			m_infoposte.pcable = Globals.g_pMundo.FindCablePorToken(m_szcable);
		}

		if (m_bhayposbicho)
		{
			// When POSICION_BICHO was given, the bicho is moved there and its sector is looked up
			// again in its scenario's map.
			m_pBicho.SetPos(m_posbicho);
			TSector pSector = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.m_nEscenario).FindSector3D(m_posbicho);
			m_pBicho.SetSector(pSector);
		}
	}

	// propios
	public void BorraVars()
	{
		m_infoposte.faltura = 0.0f;
		m_infoposte.iradio = 0;
		m_infoposte.vpos = TVector3.Zero;
		m_infoposte.pcable = null;

		m_infoposte.bHayPosEscAlt = false;
		m_infoposte.vPosEscAlt = TVector3.Zero;

		m_infoposte.tang.SetGrados(0.0f);

		m_bhayposbicho = false;
		m_posbicho = TVector3.Zero;
		m_szcable = "";
	}

	public void LiberaVars()
	{
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			m_infoposte.Serialise(_pRW);
			// Along with the info, only the bicho position is written; on load the pcable
			// reference comes back through the pointer inside TInfoPoste.
			m_posbicho = _pRW.savType(m_posbicho);

			if (_pRW.IsReading())
			{
				m_pBicho.SetTipoBicho(TipoBicho.TPB_POSTE, m_infoposte);
			}
		}

		return (0);
	}
}
