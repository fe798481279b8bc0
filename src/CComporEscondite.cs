/*
 * Behaviour component that turns its bicho into a hideout that other bichos enter and leave
 * through messages. Init reads capacity and entry flags into a TInfoEscondite, and Attach
 * registers that info as the bicho's special info. RecibeMensaje admits or releases bichos through
 * the CEscondite that the info links to. Each admitted bicho gets a visibility countdown, and the
 * hideout joins the visible and run lists. Run ticks the countdowns down and takes the hideout out
 * of both lists once they run out, nothing targets it, or no hidden bicho is alive. Serialise
 * saves the info, the CEscondite and the phase together.
 */
using VEC3 = TVector3;
using VEC2 = TVector2;
using static Base;


public class CComporEscondite : CCompor {
	private const int	DEF_CUANTOS_CABEN	=1;
	/// <summary>
	/// Number of Run ticks an admitted bicho stays in the visible list: starting at 30, it counts
	/// down to 0 over 30 runs and is removed on the 31st.
	/// </summary>
	private const uint TIEMPO_BICHO_VISIBLE = 30;

    #region PaquetesEstado
    private const uint ST_NADA = 0;
	private const uint ST_VISIBLE	= 1;
	#endregion

	#region Variables
	/// <summary>
	/// ST_VISIBLE from an admission until Run or a release takes the hideout out of the lists; Run
	/// does nothing in ST_NADA.
	/// </summary>
	private uint m_uestado;
    /// <summary>
    /// Reused iterator for estan_todos_muertos; it is ended after each scan.
    /// </summary>
    private CLinkedListPtrIterator<TInfoBichoEscondido> m_TInfoBichoEscondido_Iter = new CLinkedListPtrIterator<TInfoBichoEscondido>();
    private TInfoEscondite m_info = new TInfoEscondite();
    private CEscondite m_escondite = new CEscondite();
    #endregion

    // Constructor
    public CComporEscondite() {
		m_bOk = false;
	}
	
	// ------------  FUNCIONES HEREDADAS -------------
	public override int Init( /*const*/ CMsb _pdata)
	{
		// Tears down any earlier setup and zeroes the counters before reading, so a repeated Init
		// starts from an empty hideout.
		End();
		BorraVars();
		int ret = base.Init(_pdata);
		if (ret!=Base.RET_FAIL) {
			m_info.bCuadricula = _pdata.FindKeyedBool("CUADRICULA", false);
			m_info.bsolocanijos = _pdata.FindKeyedBool("SOLO_CANIJOS", false);
			m_info.bhayqueagacharse = _pdata.FindKeyedBool("AGACHARSE", false);
			// Capacity defaults to 1 when CUANTOS_CABEN is absent; occupancy starts at 0, and the
			// info is linked to this component's CEscondite so GetListaBichosEscondidos can reach
			// the hidden list.
			m_info.ucuantoscaben = (uint)_pdata.FindKeyedInt("CUANTOS_CABEN", DEF_CUANTOS_CABEN);
			m_info.ucuantoshay = 0;
			m_info.pEscondite = m_escondite;
		}
		return ret;
	}
	
	public override void End() {
		// Tears down only when IsOk(), so a second End(), or an End() before a successful Init,
		// does nothing.
		if (IsOk()) {
			LiberaVars();
			base.End();
			m_bOk = false;
		}
	}

	public void BorraVars() {
		m_info.ucuantoscaben = 0;
		m_info.ucuantoshay = 0;
		m_info.bsolocanijos = false;
        m_uestado = ST_NADA;
	}

	public void LiberaVars() {
        for (CLinkedListIterator < TInfoEscondite.TItemHistorial > iter = new CLinkedListIterator<TInfoEscondite.TItemHistorial>(m_info.BichosVisibles, true); !iter.IsAtEnd; iter++)
        {
            TInfoEscondite.TItemHistorial pItemEsc = (TInfoEscondite.TItemHistorial)iter;
        }
        m_info.BichosVisibles.End();
    }
	
	public override int Attach(CBicho pBicho)
	{
		base.Attach(pBicho);
		// Registering m_info as the type info is what lets the static
		// GetEsconditeContieneAlgunoVivoQueNoSeDeBando read this hideout through GetInfoEspecial.
		m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCONDITE, m_info);
		m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_ESCONDITE);
		m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ESCONDITE);
		m_escondite.Init(pBicho);
		if (m_info.bCuadricula)  m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_EXAMINABLE);
		return Base.RET_OK;
	}
	public override void Detach() {
		m_pBicho.GetFlagsVisibilidad().Clear((int)CBicho.TFlagsVisibilidad.FL_VIS_ESCONDITE);
		m_pBicho.GetFlagsUsable().Clear(CBicho.TFlagsUsar.FU_ESCONDITE);
		m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);		// Siempre tipo bicho NULL.
		base.Detach();
	}

	public override void RecibeMensaje(int _imsg, object _uparam) {
        TMensaje imsg = (TMensaje)_imsg;
        switch (imsg) {
		case TMensaje.MSG_ERES_IMPACTADO:
			m_escondite.Msg_EresImpactado((TMsgImpacto)_uparam);
			break;
		case TMensaje.MSG_METE_BICHO_EN_ESCONDITE: {
				CBicho pBicho = (CBicho)_uparam;
			    TInfoEscondite.TItemHistorial pItemEsc;
				// The conditions short-circuit in order, so InsertaBicho_Ret is tried only when
				// there is room and, for SOLO_CANIJOS hideouts, the bicho has the canijo flag;
				// with 1 place and 1 inside, nothing is inserted.
				if (
					(m_info.ucuantoshay<m_info.ucuantoscaben)
					&& ((!m_info.bsolocanijos) || pBicho.GetFlags().IsSet(CBicho.TFlags.FL_BICHO_CANIJO))			// cumple las condiciones
					&& (m_escondite.InsertaBicho_Ret(pBicho)!=Base.RET_FAIL)									// consigue meterlo en el escondite
					) {
					m_info.ucuantoshay++;
					// The hidden bicho stops moving and holds a still pose that matches whether it
					// prefers to crouch.
					pBicho.Anim_SetModoAvance(TModoAvance.MA_NINGUNO);
					if (pBicho.EstaPreferentementeAgachado())	pBicho.Anim_SetModoQuieto(TModoQuieto.MQ_CUERPO_A_TIERRA);
					else						pBicho.Anim_SetModoQuieto(TModoQuieto.MQ_DE_PIE);

					// Lo metemos en la listas
					if ((m_pBicho.GetEstadoListas().GetFlags() & (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI) == 0) { Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI, true); }
					// Like the visible list above, the run list is joined only when its flag is
					// clear, so repeated admissions never add the hideout twice.
					if ((m_pBicho.GetEstadoListas().GetFlags() & (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC) == 0) { Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC, true); }

					// Admission opens the visibility phase: the bicho is appended to
					// BichosVisibles with a fresh countdown for Run to tick down.
					m_uestado = ST_VISIBLE;
					pItemEsc = new TInfoEscondite.TItemHistorial();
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
				// When no exit towards the requested map point is found, the bicho leaves where it
				// stands, facing the reverse of its current angle.
				if (!CEscondite.CalculaPosDeSalidaDeEscondite(tDescPosSalida, ref tAngSalida, m_pBicho, pParam.pBichoASacar, pParam.vPosMapaDest))
				{
					tDescPosSalida.Posicion = pParam.pBichoASacar.GetPos();
					tDescPosSalida.pSector = pParam.pBichoASacar.GetSector();
					tAngSalida.SetResta(pParam.pBichoASacar.GetAngulo(), TAngulo.c_180_Ang);
				}
				SacaBichoDeEscondite(pParam.pBichoASacar, tDescPosSalida, tAngSalida);
			}
			break;
		case TMensaje.MSG_SACA_BICHO_DE_ESCONDITE_ANG: {
				TParam_MsgSacaBichoDeEscondite_Ang pParam = (TParam_MsgSacaBichoDeEscondite_Ang)_uparam;
				TDescriptorPosicion tDescPosSalida = new TDescriptorPosicion();
				TAngulo tAngSalida = new TAngulo();
				// The sweep leaves pSector null when no valid sector exists around the hideout,
				// which triggers the same leave-in-place fallback.
				calc_pos_salida(pParam.tAngDeseado, tDescPosSalida, ref tAngSalida);
				if (tDescPosSalida.pSector == null)
				{
					tDescPosSalida.Posicion = pParam.pBichoASacar.GetPos();
					tDescPosSalida.pSector = pParam.pBichoASacar.GetSector();
					tAngSalida.SetResta(pParam.pBichoASacar.GetAngulo(), TAngulo.c_180_Ang);
				}
				SacaBichoDeEscondite(pParam.pBichoASacar, tDescPosSalida, tAngSalida);
			}
			break;
		case TMensaje.MSG_SACA_BICHO_DE_ESCONDITE_EN_DESCPOS: {
				TParam_MsgSacaBichoDeEsconditeEnDescPos pParam = (TParam_MsgSacaBichoDeEsconditeEnDescPos)_uparam;
				// The caller supplies the exit position and angle, so no search or fallback is
				// done.
				SacaBichoDeEscondite(pParam.pBichoASacar, pParam.DescPos, pParam.Angulo);

			}
			break;
		}
	}

	public override void Run() 
	{
		if (m_uestado == ST_VISIBLE) {
			if (m_info.BichosVisibles.Cuenta() > 0) { 
				// Descuenta tiempo en los bichos que estan visibles.
				TInfoEscondite.TItemHistorial pItemEsc;
				CLinkedListIterator<TInfoEscondite.TItemHistorial> iter = new CLinkedListIterator<TInfoEscondite.TItemHistorial>(m_info.BichosVisibles, true);
				while (!iter.IsAtEnd) {
					pItemEsc = (TInfoEscondite.TItemHistorial)iter;
					// The iterator moves on with iter++ only for surviving entries; an expired
					// entry is removed with BorraAct instead.
					if (pItemEsc.uTiempoVisible >0) { pItemEsc.uTiempoVisible--; iter++; }
					else { pItemEsc = null; iter.BorraAct();  }					
				}
			}
			
			// The hideout leaves both lists when no hidden bicho is alive, which is also true when
			// none is hidden, or when no visible entries remain and nobody targets it.
			if (estan_todos_muertos() || (m_info.BichosVisibles.Cuenta() == 0 && (!m_pBicho.GetEncuesta().CompruebaEresTargetDeAlguien()))) {
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI | (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC, true);
				m_uestado = ST_NADA;
			}
		}
	}

    public override void PostInit()
    {
        m_pBicho.ActualizaPosicionZonaSeleccion();
    }

    private bool estan_todos_muertos()
    {
        bool hayunovivo = false;
        // Stops at the first living bicho; an empty list leaves hayunovivo false, so the method
        // returns true.
        m_TInfoBichoEscondido_Iter.Set(m_escondite.GetListaBichosEscondidos(), true);
        while (!hayunovivo && !m_TInfoBichoEscondido_Iter.IsAtEnd)
        {
            hayunovivo = !((TInfoBichoEscondido)m_TInfoBichoEscondido_Iter).pBicho.EstaMuerto();
            m_TInfoBichoEscondido_Iter++;
        }
        m_TInfoBichoEscondido_Iter.End();
        return !hayunovivo;
    }

    /// <summary>
    /// Sweeps outward from the desired angle in 10-degree steps that alternate in direction: +10,
    /// -20, +30, and so on. The loop ends when a valid sector is found or the full circle has been
    /// swept, leaving the sector null if none exists.
    /// </summary>
    private void calc_pos_salida(TAngulo _tAngDeseado, TDescriptorPosicion _tDescPosSalida, ref TAngulo _tAngSalida)
	{
		CMapa pMapa = m_pBicho.GetSector().GetMapa();
		if (pMapa!=null) {
			bool bsentido = false;
			VEC3 vPosSalida=new VEC3();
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
				// The exit point of the collision volume along tAngGiro is computed relative to
				// the bicho and then moved to world space by adding the bicho's position.
				CVolColision.CalcPuntoSalidaVolColision(m_pBicho.GetVolColision(), tAngGiro, ref vPosSalida, ref tAngSuma, 0.1f);
				GlobalMembers.AddVector(ref vPosSalida, vPosSalida, m_pBicho.GetPos());

				TSector pSectSalida = pMapa.FindSector3D(vPosSalida);
				if (pSectSalida!=null && CSEC.SectorEsValido(pSectSalida, m_pBicho, TTipoMovilidad.TMOV_ALIADO, 0))
				{	
					_tDescPosSalida.Posicion = vPosSalida;
					// The height comes from the found sector at that point, so the caller gets a
					// grounded position.
					_tDescPosSalida.Posicion.z = pSectSalida.GetAltura(vPosSalida);
					_tDescPosSalida.pSector = pSectSalida;
					_tAngSalida = tAngGiro;
				} else {				
					// Busca segun la dirección de salida esperada de la puerta: 
					tAngGiro.SetSuma(tAngGiro, tDiferencial_giro);
					// Traced from a desired angle d, the angles tried are d, d+10, d+10, d, d+20,
					// d-10, d+30, d-20 and onward, because the step added goes 10, 0, -10, 20,
					// -30, 40. Over 38 tries this reaches d+180 and d-170.
					if (bsentido) tDiferencial_giro.SetSuma(tDiferencial_giro, TAngulo.MakeAnguloGrados(10.0f));
					else tDiferencial_giro.SetResta(tDiferencial_giro, TAngulo.MakeAnguloGrados(10.0f));

					tDiferencial_giro.SetResta(TAngulo.c_ZeroAng, tDiferencial_giro);
					bsentido = !bsentido;
					ipasos++;
				}
			}
		}
	}
	
	// OJO : SALIDAS DE ESCONDITE : Con la salida actual de el escondite los bichos pueden salir a árboles y otros caminos (en vez de sólo a sectores de Collision).
	private void SacaBichoDeEscondite(CBicho pBichoASacar, TDescriptorPosicion DescPosSalida, TAngulo AnguloSalida)
	{
        // The counter and the visible list change only when CEscondite actually releases the
        // bicho.
        if (m_escondite.SacaBichoEnPos_Ret(pBichoASacar, DescPosSalida, AnguloSalida) != Base.RET_FAIL) {
            // Si esta visible, lo saca.
            m_info.ucuantoshay--;
			bool bencontrado = false;
            CLinkedListIterator<TInfoEscondite.TItemHistorial> iter = new CLinkedListIterator<TInfoEscondite.TItemHistorial>(m_info.BichosVisibles, true);
            // Only the first matching entry is removed; a bicho whose countdown already expired is
            // not in the list and leaves it unchanged.
            while (!bencontrado && !iter.IsAtEnd)
            {
                if (((TInfoEscondite.TItemHistorial)iter).pBicho == pBichoASacar)
                {
                    iter.BorraAct();
                    bencontrado = true;
                }
                else { iter++; }
            }
			// Si ya no hay visibles, borramos tb a este bicho de listas (no merece la pena)
			if ((m_pBicho.GetEstadoListas().GetFlags() & (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI) != 0 && m_info.BichosVisibles.Cuenta() == 0) {
				// Leaving the lists here ends the visibility phase at once instead of waiting for
				// Run.
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho,(uint)CEstadoListas.FlagsListasBichos.FL_LISTA_VISI | (uint)CEstadoListas.FlagsListasBichos.FL_LISTA_EJEC, true);
				m_uestado = ST_NADA;
			}
		}
	}

	public override int Serialise(ISavRW _pRW)
    {
		// Reading starts from zeroed counters; base data, info, CEscondite and state are read in
		// the same order they are written.
		if (_pRW.IsReading()) BorraVars();
		base.Serialise(_pRW);

		if (IsOk()) {
			m_info.Serialise(_pRW);
			m_escondite.Serialise(_pRW);
			m_uestado = _pRW.savType(m_uestado);
			// After loading, the type is registered again and the info is relinked to this
			// CEscondite, because the saved info does not include that link.
			if (_pRW.IsReading())  m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCONDITE, m_info);
			m_info.pEscondite = m_escondite;
		}
		return 0;
	}

	#region Funciones STATIC
	/// <summary>
	/// One iterator shared by every call of the static search; it is ended after each use.
	/// </summary>
	static CLinkedListPtrIterator<TInfoBichoEscondido> s_TInfoBichoEscondido_Iter = new CLinkedListPtrIterator<TInfoBichoEscondido>();
	public static bool GetEsconditeContieneAlgunoVivoQueNoSeDeBando(CBicho pBichoEscondite, uint uTipoBando)

	{
		bool bret = false;
		// A bicho that is not a TPB_ESCONDITE hideout, or has no special info, gives false.
		if (pBichoEscondite != null && pBichoEscondite.GetTipoBicho() == TipoBicho.TPB_ESCONDITE && pBichoEscondite.GetInfoEspecial() != null)
		{
			TInfoEscondite pInfoEscondite = (TInfoEscondite)pBichoEscondite.GetInfoEspecial();
			if (pInfoEscondite.GetListaBichosEscondidos() != null)
			{
				// The loop stops after the first hidden bicho that is non-null, belongs to a
				// different bando and is neither dead nor dying.
				for (s_TInfoBichoEscondido_Iter.Set(pInfoEscondite.GetListaBichosEscondidos(), true); !s_TInfoBichoEscondido_Iter.IsAtEnd && !bret; s_TInfoBichoEscondido_Iter++) {
					TInfoBichoEscondido pInfoBicho = (TInfoBichoEscondido)s_TInfoBichoEscondido_Iter;
					bret = pInfoBicho.pBicho != null && pInfoBicho.pBicho.GetTipoBando() != uTipoBando && !pInfoBicho.pBicho.EstaMuertoOMuriendo(); 
				}
				s_TInfoBichoEscondido_Iter.End();

			}
		}

		return bret;
	}

	public static TAngulo GetAnguloSalidaEscondite(VEC2 _vPosSalidaMapa, CTransformacionMundo _pTransMundo, VEC3 _vPosEscondite)
	{
		TAngulo tAnguloSalida = new TAngulo();
		VEC3 vPosDest = new VEC3();
		// The map point is placed in world space at the hideout's height, and the angle is that of
		// the horizontal vector from the hideout to it, e.g. a point straight along world +x gives
		// the +x direction.
		_pTransMundo.MapaAMundo(ref vPosDest, _vPosSalidaMapa, _vPosEscondite.z);
		tAnguloSalida.SetFromVector(vPosDest.x - _vPosEscondite.x, vPosDest.y - _vPosEscondite.y);
		return tAnguloSalida;
	}
	#endregion
}
