/*
 * Pit-style hideout component that keeps its data in a TInfoEsconditeFosa and registers it as
 * TPB_ESCONDITEFOSA. Admitted bicho are counted against capacity, stopped and given a visibility
 * countdown, and the pit joins the visible and run lists. Run ticks the countdowns and leaves both
 * lists once none remain and nothing targets it. Releases do not leave the lists themselves. Only
 * the angle-based release message searches around the pit for an exit. After setup and after
 * loading, do_patch swaps in a fixed polygon selection zone for four specific tokens.
 */
using VEC3 = TVector3;
using VEC2 = TVector2;
using static Base;

public class TInfoEsconditeFosa
{
    #region Interface
    public uint GetMaxNumPlazas()
	{ return ucuantoscaben; }

	/// <summary>
	/// Free places are capacity minus occupancy: 3 places with 1 inside gives 2.
	/// </summary>
	public uint GetNumSitiosLibres()
	{ return ucuantoscaben - ucuantoshay; }

	public bool EsParaCanijos()
	{ return bsolocanijos; }

	public bool HayQueAgacharse()
	{ return bhayqueagacharse; }

	public CLinkedList<TItemHistorial> GetBichosVisibles()
	{ return BichosVisibles; }
	/// <summary>
	/// Forwards to the linked CEscondite, so pEscondite must already be set; Init and Serialise set
	/// it.
	/// </summary>
	public CLinkedListPtr<TInfoBichoEscondido> GetListaBichosEscondidos()
	{ return pEscondite.GetListaBichosEscondidos(); }
    #endregion

    /// <summary>
    /// Capacity read from CUANTOS_CABEN, and the number of bicho currently hidden, which the
    /// component keeps up to date.
    /// </summary>
    public uint ucuantoscaben;
	public uint ucuantoshay;

	public bool bsolocanijos;
	public bool bCuadricula;
	public bool bhayqueagacharse;

	public CLinkedList<TItemHistorial> BichosVisibles = new CLinkedList<TItemHistorial>();	// De los que están dentro del edificio, los que están visibles.
	/// <summary>
	/// Not saved; the component relinks it in Init and after loading.
	/// </summary>
	public CEscondite pEscondite = null;

	public int Serialise(ISavRW _pRW)
	{
		// This field order is the save format; reading and writing follow the same sequence.
		ucuantoscaben = _pRW.savType(ucuantoscaben);
		ucuantoshay = _pRW.savType(ucuantoshay);
		bsolocanijos = _pRW.savType(bsolocanijos);
		bCuadricula = _pRW.savType(bCuadricula);
		bhayqueagacharse = _pRW.savType(bhayqueagacharse);
		_pRW.SavSerialiseList(BichosVisibles);
		return Base.RET_OK;
	}

	/// <summary>
	/// One visible-history entry: the bicho and the Run ticks it stays listed.
	/// </summary>
	public class TItemHistorial : ISavRWSerialise
	{
		public CBicho pBicho;
		public uint uTiempoVisible;
		public int Serialise(ISavRW _pRW)
		{
			// The bicho is stored as a pointer reference through savPtr, followed by its remaining
			// ticks.
			pBicho = _pRW.savPtr(pBicho);
			uTiempoVisible = _pRW.savType(uTiempoVisible);
			return Base.RET_OK;
		}
	}
}

#region Clase base
public class CComporEsconditeFosa : CCompor {
	private const int	DEF_CUANTOS_CABEN	=1;
	/// <summary>
	/// Countdown per admitted bicho: 30 decrements, then removal on the next Run.
	/// </summary>
	private const int TIEMPO_BICHO_VISIBLE = 30;

	#region PaquetesEstado
	private const uint ST_NADA = 0;
    private const uint ST_VISIBLE = 1;
	#endregion

	#region Variables
	private uint m_uestado;
	private TInfoEsconditeFosa m_info = new TInfoEsconditeFosa();
	private CEscondite m_escondite = new CEscondite();
	#endregion

	public CComporEsconditeFosa() {}
	
	// ------------  FUNCIONES HEREDADAS -------------
	public override int Init( /*const*/ CMsb pMsb)
	{
		// Tears down any earlier setup and zeroes the counters so a repeated Init starts empty.
		End();
		BorraVars();
		int ret = base.Init(pMsb);
		if (ret != Base.RET_FAIL) {			
			m_info.bCuadricula = pMsb.FindKeyedBool("CUADRICULA", false);
			m_info.bsolocanijos = pMsb.FindKeyedBool("SOLO_CANIJOS", false);
			m_info.bhayqueagacharse = pMsb.FindKeyedBool("AGACHARSE", false);
			m_info.ucuantoscaben = (uint)pMsb.FindKeyedInt("CUANTOS_CABEN", DEF_CUANTOS_CABEN);
			m_info.ucuantoshay = 0;
			m_info.pEscondite = m_escondite;
		}
		return ret;
	}

	public override void End() {
		if (IsOk()) {
			LiberaVars();
			base.End();
		}
	}

	public override void Run() {
		// There is no emptiness or all-dead check here; the list is ticked down, and expired
		// entries are removed with BorraAct instead of iter++.
		if (m_uestado == ST_VISIBLE) {
			// Descuenta tiempo en los bichos que estan visibles.
            TInfoEsconditeFosa.TItemHistorial pItemEsc;
		    CLinkedListIterator<TInfoEsconditeFosa.TItemHistorial> iter = new CLinkedListIterator<TInfoEsconditeFosa.TItemHistorial>(m_info.BichosVisibles, true);
		    while (!iter.IsAtEnd) {
                pItemEsc = (TInfoEsconditeFosa.TItemHistorial)iter;
				if (pItemEsc.uTiempoVisible > 0)
				{
					pItemEsc.uTiempoVisible--;
					iter++;
				}
				else
				{
                    pItemEsc = null;
					iter.BorraAct();
				}
			}
				
			// The pit leaves both lists only after every countdown has expired and nobody targets
			// it; releases leave this to Run.
			if (m_info.BichosVisibles.Cuenta()==0 && (! m_pBicho.GetEncuesta().CompruebaEresTargetDeAlguien())) {
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI | (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC, true);
				m_uestado = ST_NADA;
			}
		}	
	}

	public override int Attach(CBicho pBicho) {
		int ret = base.Attach(pBicho);
		// Flags and type are set only when the base attach succeeded, and its result is passed
		// through.
		if (ret == Base.RET_OK) {
			if (m_info.bCuadricula) m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_EXAMINABLE);
			// Registering m_info under TPB_ESCONDITEFOSA lets
			// GetEsconditeFosaContieneAlgunoVivoQueNoSeDeBando cast the special info.
			m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCONDITEFOSA, m_info);
			m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_ESCONDITEFOSA);
			m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ESCONDITE);
			m_escondite.Init(pBicho);
		}
		return ret;
	}

	public override void Detach() {
		m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ESCONDITE);
		m_pBicho = null;
		base.Detach();
	}

	public void BorraVars() {
		m_info.ucuantoscaben = 0;
		m_info.ucuantoshay = 0;
		m_info.bsolocanijos = false;
		m_info.bhayqueagacharse = false;
        m_uestado = ST_NADA;
	}

	public void LiberaVars() {
		for (CLinkedListIterator< TInfoEsconditeFosa.TItemHistorial > iter = new CLinkedListIterator<TInfoEsconditeFosa.TItemHistorial>(m_info.BichosVisibles, true); !iter.IsAtEnd; iter++)
		{
            TInfoEsconditeFosa.TItemHistorial pItemEsc = (TInfoEsconditeFosa.TItemHistorial)iter;
		}
		m_info.BichosVisibles.End();
	}

	public override void RecibeMensaje(int _imsg, object _uparam) {
        TMensaje imsg = (TMensaje)_imsg;
        switch (imsg) {
		case TMensaje.MSG_ERES_IMPACTADO:
			m_escondite.Msg_EresImpactado((TMsgImpacto)_uparam);
			break;
		case TMensaje.MSG_METE_BICHO_EN_ESCONDITE: {
				CBicho pBicho = (CBicho)_uparam;
				// Short-circuit order: InsertaBicho_Ret runs only when there is a free place and,
				// for SOLO_CANIJOS pits, a canijo bicho.
				if (
					(m_info.ucuantoshay<m_info.ucuantoscaben)
					&& ((!m_info.bsolocanijos) ||  pBicho.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_CANIJO))				// cumple las condiciones
					&& (m_escondite.InsertaBicho_Ret(pBicho)!=Base.RET_FAIL)									// consigue meterlo en el escondite
					)
				{
					m_info.ucuantoshay++;
					pBicho.Anim_SetModoAvance(TModoAvance.MA_NINGUNO);
					// Both lists are joined in one call, without first checking their flags.
					Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI | (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC, true);	// lo metemos en las listas de escondidos y escuchables

					// Admission opens the visibility phase, and the bicho's history entry gives
					// Run its countdown.
					m_uestado = ST_VISIBLE;
                    TInfoEsconditeFosa.TItemHistorial pItemEsc = new TInfoEsconditeFosa.TItemHistorial();
					if (pItemEsc!=null) {
						pItemEsc.pBicho = pBicho;
						pItemEsc.uTiempoVisible = TIEMPO_BICHO_VISIBLE;
						m_info.BichosVisibles.InsUltimo(pItemEsc);
					}
				}
			}
			break;
		case TMensaje.MSG_SACA_BICHO_DE_ESCONDITE: {
				TParam_MsgSacaBichoDeEscondite pParam = (TParam_MsgSacaBichoDeEscondite)_uparam;
				TDescriptorPosicion tDescPosSalida = new TDescriptorPosicion();
				TAngulo tAngSalida = new TAngulo();
				// This message ignores the requested map point and releases the bicho at its own
				// position, facing opposite its current angle.
				tDescPosSalida.Posicion = pParam.pBichoASacar.GetPos();
				tDescPosSalida.pSector = pParam.pBichoASacar.GetSector();
				tAngSalida.SetResta(pParam.pBichoASacar.GetAngulo(), TAngulo.c_180_Ang);
				SacaBichoDeEscondite(pParam.pBichoASacar, tDescPosSalida, tAngSalida);
			}
			break;
		case TMensaje.MSG_SACA_BICHO_DE_ESCONDITE_ANG: {
				TParam_MsgSacaBichoDeEscondite_Ang pParam = (TParam_MsgSacaBichoDeEscondite_Ang)_uparam;
				TDescriptorPosicion tDescPosSalida = new TDescriptorPosicion();
				TAngulo tAngSalida = new TAngulo();
				calc_pos_salida(pParam.tAngDeseado, tDescPosSalida, ref tAngSalida);
				// This calc_pos_salida leaves the height unset, so it is taken from the found
				// sector before the release.
				if (tDescPosSalida.pSector!=null) tDescPosSalida.Posicion.z = tDescPosSalida.pSector.GetAltura(tDescPosSalida.Posicion);
				else
				{
					// With no valid direction around the pit, the character leaves where it stands.
					tDescPosSalida.Posicion = pParam.pBichoASacar.GetPos();
					tDescPosSalida.pSector = pParam.pBichoASacar.GetSector();
					tAngSalida.SetResta(pParam.pBichoASacar.GetAngulo(), TAngulo.c_180_Ang);
				}
				SacaBichoDeEscondite(pParam.pBichoASacar, tDescPosSalida, tAngSalida);
			}			
			break;
		case TMensaje.MSG_SACA_BICHO_DE_ESCONDITE_EN_DESCPOS: {
				TParam_MsgSacaBichoDeEsconditeEnDescPos pParam = (TParam_MsgSacaBichoDeEsconditeEnDescPos)_uparam;
				// Position and angle come straight from the caller, with no search or fallback.
				SacaBichoDeEscondite(pParam.pBichoASacar, pParam.DescPos, pParam.Angulo);

			}
			break;
	    }
	}
	

	public override void PostInit()
	{
		m_pBicho.ActualizaPosicionZonaSeleccion();
		// The selection-zone patch runs here and again in PostCarga, so loaded objects get it too.
		do_patch();
	}

	public override void PostCarga()
	{
		do_patch();
	}

	public void SacaBichoDeEscondite(CBicho pBichoASacar, TDescriptorPosicion DescPosSalida, TAngulo AnguloSalida)
	{
		// Only a release that CEscondite accepts changes occupancy and the visible list.
		if (m_escondite.SacaBichoEnPos_Ret(pBichoASacar, DescPosSalida, AnguloSalida) != Base.RET_FAIL) {
            // Si esta visible, lo saca.
            m_info.ucuantoshay--;
			bool bencontrado = false;
			CLinkedListIterator< TInfoEsconditeFosa.TItemHistorial> iter = new CLinkedListIterator<TInfoEsconditeFosa.TItemHistorial>(m_info.BichosVisibles, true);
            // Only the first matching entry is removed; a bicho whose countdown already expired is
            // not found.
            while (!bencontrado && !iter.IsAtEnd)
            {
                if (((TInfoEsconditeFosa.TItemHistorial)iter).pBicho == pBichoASacar)
                {
                    iter.BorraAct();
                    bencontrado = true;
                }
                else { iter++; }
			}
		}
	}

	public override int Serialise(ISavRW _pRW)
    {
		// Reading starts from zeroed counters; base data, info, CEscondite and state keep one
		// order for both reading and writing.
		if (_pRW.IsReading()) BorraVars();
		base.Serialise(_pRW);

		if (IsOk()) {
			m_info.Serialise(_pRW);
			m_escondite.Serialise(_pRW);
			m_uestado = _pRW.savType(m_uestado);
			if (_pRW.IsReading())  m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCONDITEFOSA, m_info);
			// The info is relinked after loading, because the saved info does not include its
			// CEscondite.
			m_info.pEscondite = m_escondite;
		}
		return Base.RET_OK;
	}

	#region Funciones privados
	/// <summary>
	/// Alternating 10-degree sweep around the desired angle, until a valid sector is found or the
	/// whole turn is swept, leaving the sector null if none exists.
	/// </summary>
	private void calc_pos_salida(TAngulo _tAngDeseado, TDescriptorPosicion _tDescPosSalida, ref TAngulo _tAngSalida)
	{
		CMapa pMapa = m_pBicho.GetSector().GetMapa();
		if (pMapa!=null) {
			bool bsentido = false;
			VEC3 vPosSalida = new VEC3();
			TAngulo tAngGiro = _tAngDeseado;
			TAngulo tDiferencial_giro = TAngulo.MakeAnguloGrados(10.0f);
			TAngulo tAngSuma = new TAngulo();
			int ipasos = 0;
			// A null sector is the not-found result that the caller checks.
			_tDescPosSalida.pSector = null;
			// Los pasos alternados repiten dos ángulos, así que hacen falta 38 intentos para
			// cubrir la vuelta completa de 10 en 10 grados.
			while (_tDescPosSalida.pSector == null && ipasos < 38)
			{
				CVolColision.CalcPuntoSalidaVolColision(m_pBicho.GetVolColision(), tAngGiro, ref vPosSalida, ref tAngSuma, 0.1f);
				// The exit point relative to the bicho is moved to world space by adding its
				// position.
				GlobalMembers.AddVector(ref vPosSalida, vPosSalida, m_pBicho.GetPos());

				TSector pSectSalida = pMapa.FindSector3D(vPosSalida);
				if (pSectSalida != null && CSEC.SectorEsValido(pSectSalida, m_pBicho, TTipoMovilidad.TMOV_ALIADO, 0))
				{
					_tDescPosSalida.Posicion = vPosSalida;
					_tDescPosSalida.pSector = pSectSalida;
					// The position is returned without a height; the caller sets z from this
					// sector.
					_tAngSalida = tAngGiro;
				}
				else
				{	
					// Busca segun la dirección de salida esperada de la puerta: 
					tAngGiro.SetSuma(tAngGiro, tDiferencial_giro);
					// Traced from a desired angle d, the tries are d, d+10, d+10, d, d+20, d-10,
					// d+30 and onward, because the step added goes 10, 0, -10, 20, -30.
					if (bsentido) tDiferencial_giro.SetSuma(tDiferencial_giro, TAngulo.MakeAnguloGrados(10.0f));
					else tDiferencial_giro.SetResta(tDiferencial_giro, TAngulo.MakeAnguloGrados(10.0f));
	
					tDiferencial_giro.SetResta(TAngulo.c_ZeroAng, tDiferencial_giro);
					bsentido = !bsentido;
					ipasos++;
				}
			}
		}
	}
	
	private void do_patch()
	{
		// A zone that is already Poly3d is left alone, so PostCarga does not replace a zone that
		// was patched before.
		if (m_pBicho.GetZonaSeleccion().GetTipoZonaSeleccion() == (int)CZonaSeleccion.ZONASELECCION_POLY3D) return;
		// Only these four tokens get the patch; every other pit keeps its own zone.
		if (strcmp(m_pBicho.GetToken(),"ESCON_CAMA_SBE04_1")==0 || strcmp(m_pBicho.GetToken(),"ESCON_CAMA_SBE04_2")==0 ||
			strcmp(m_pBicho.GetToken(),"ESCON_CAMA_SBE04_3")==0 || strcmp(m_pBicho.GetToken(),"ESCON_CAMA_SBE04_4")==0)
		{
			// The rectangle spans x from -40 to 0 and y from -40 to 40, 40 by 80 units, and is
			// placed at the bicho's position and turned to its angle.
			CPolygon2 poly = new CPolygon2();
			poly.Init(4);
			poly.SetVertex(0, new VEC2(0.0f, 40.0f));
			poly.SetVertex(1, new VEC2(-40.0f, 40.0f));
			poly.SetVertex(2, new VEC2(-40.0f, -40.0f));
			poly.SetVertex(3, new VEC2(0.0f, -40.0f));
			CZonaSelPoly3d pZonaSelPoly = (CZonaSelPoly3d)RegistroZonaSeleccion.CreaZonaSeleccion("Poly3d");
			// If the factory returns null, the old zone stays.
			if (pZonaSelPoly != null)
			{
				pZonaSelPoly.Init(poly, 30);
				pZonaSelPoly.SetPos(m_pBicho.GetPos(), 0);
				pZonaSelPoly.SetAng(m_pBicho.GetAngulo());
				m_pBicho.SetZonaSeleccion(pZonaSelPoly);
			}
		}
	}
	#endregion
	
	#region Funciones STATIC
	/// <summary>
	/// One iterator shared by every call of the static search, ended after each use.
	/// </summary>
	static CLinkedListPtrIterator<TInfoBichoEscondido> s_TInfoBichoEscondido_Iter = new CLinkedListPtrIterator<TInfoBichoEscondido>();
	public static bool GetEsconditeFosaContieneAlgunoVivoQueNoSeDeBando(CBicho pBichoEscondite, uint uTipoBando)

	{
		bool bret = false;
		// Only TPB_ESCONDITEFOSA bichos with special info are examined; anything else gives false.
		if (pBichoEscondite != null && pBichoEscondite.GetTipoBicho() == TipoBicho.TPB_ESCONDITEFOSA && pBichoEscondite.GetInfoEspecial() != null)
		{
			TInfoEsconditeFosa pInfoEscondite = (TInfoEsconditeFosa)pBichoEscondite.GetInfoEspecial();
			if (pInfoEscondite.GetListaBichosEscondidos() != null)
			{
				// The loop stops at the first hidden bicho that is non-null, of another bando and
				// neither dead nor dying.
				for (s_TInfoBichoEscondido_Iter.Set(pInfoEscondite.GetListaBichosEscondidos(), true); !s_TInfoBichoEscondido_Iter.IsAtEnd && !bret; s_TInfoBichoEscondido_Iter++) {
					TInfoBichoEscondido pInfoBicho = (TInfoBichoEscondido)s_TInfoBichoEscondido_Iter;
					bret = pInfoBicho.pBicho != null && pInfoBicho.pBicho.GetTipoBando() != uTipoBando && !pInfoBicho.pBicho.EstaMuertoOMuriendo(); 
				}
				s_TInfoBichoEscondido_Iter.End();

			}
		}

		return bret;
	}
	#endregion
}
#endregion
