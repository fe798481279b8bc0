/*
 * Sits between the ally's script logic and its movement, animation, sensing and weapon components.
 * Movement and animation calls are passed on to m_pGMov and m_pGestorAnim, with running allowed
 * only in EL_NORMAL. SetFlagsSegunTipoChusma works out the visibility, sight and cursor flag sets
 * from the chusma type and the m_uFlagsChusma bitfield, and PonFlagsEnBicho then copies them onto
 * the bicho, so the two are normally called as a pair. RunTesteosVarios handles the pending
 * request bits in m_uFlagsChusma, clearing each as it goes. The setup methods attach the weapon
 * and view either from the initial ani or from a parametric definition, and the script-mode
 * methods dispatch and tear down the script state machine.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CAliadoScript : CCompor
{
	/// <summary>
	/// Running is kept only in EL_NORMAL: a crouched call with bCorriendo true moves at
	/// GetVel(false, false) and passes false on. The result is whatever m_pGMov.VeABicho returns.
	/// Being declared new, it hides the base member, so a call made through a CCompor reference
	/// reaches the base version instead.
	/// </summary>
	public new int VeteABicho(CBicho pBicho, bool bCorriendo, CGestorEstadosLogicos.TEstadoLogico EstadoLogico, TTipoUso TipoUsoPuntoManejo)
	{
		bCorriendo = (bCorriendo && EstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
		return this.m_pGMov.VeABicho(pBicho, this.GetVel(bCorriendo, false), bCorriendo, EstadoLogico, this.GetTipoMovilidad(), this.GetFlagsMovimiento(), TipoUsoPuntoManejo);
	}

	/// <summary>
	/// Delegates with EL_NORMAL, so the running request is passed through unchanged.
	/// </summary>
	public int EligeCaminoMasCorto(TDescriptorPosicion[] pPosiciones, int iNumPosiciones, bool bCorriendo, ref uint pIndicePosicionElegida)
	{
		return this.EligeCaminoMasCorto(pPosiciones, iNumPosiciones, bCorriendo, ref pIndicePosicionElegida, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
	}

	/// <summary>
	/// The index of the chosen position comes back through pIndicePosicionElegida; running is
	/// limited by the same EL_NORMAL rule as VeteABicho.
	/// </summary>
	public int EligeCaminoMasCorto(TDescriptorPosicion[] pPosiciones, int iNumPosiciones, bool bCorriendo, ref uint pIndicePosicionElegida, CGestorEstadosLogicos.TEstadoLogico EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
	{
		bCorriendo = (bCorriendo && EstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
		return this.m_pGMov.EligeCaminoMasCorto(pPosiciones, iNumPosiciones, ref pIndicePosicionElegida, this.GetVel(bCorriendo, false), bCorriendo, EstadoLogico, this.GetTipoMovilidad(), this.GetFlagsMovimiento());
	}

	/// <summary>
	/// The same running rule applies; the final argument to the motion manager is always false
	/// here.
	/// </summary>
	public int PasaPorTransfer(CBicho pBichoTransfer, bool bCorriendo = false, CGestorEstadosLogicos.TEstadoLogico EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
	{
		bCorriendo = (bCorriendo && EstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
		return this.m_pGMov.PasaPorTransfer(pBichoTransfer, this.GetVel(bCorriendo, false), bCorriendo, EstadoLogico, this.GetTipoMovilidad(), this.GetFlagsMovimiento(), false);
	}

	/// <summary>
	/// Always uses the fast turn type; there is no option for a slow turn.
	/// </summary>
	public void EncaraHaciaPosicion(TDescriptorPosicion DescPosDest)
	{
		this.m_pGMov.GiraHaciaPos(DescPosDest, TipoGiro.TIPO_GIRO_RAPIDO);
	}

	/// <summary>
	/// Pausa, Despausa, Para and Frena forward straight to the motion manager and keep no state
	/// here; several script-state exits also call Para.
	/// </summary>
	public void Pausa()
	{
		this.m_pGMov.Pausa();
	}

	public void Despausa()
	{
		this.m_pGMov.Despausa();
	}

	public void Para()
	{
		this.m_pGMov.Para();
	}

	public void Frena()
	{
		this.m_pGMov.Frena();
	}

	public bool CompruebaCambiandoPostura()
	{
		return this.m_pGMov.TestEstaCambiandoDePostura();
	}

	/// <summary>
	/// Deliberately empty: the notification is accepted and ignored.
	/// </summary>
	public void NotificaAcaboDePasarPorTransfer(CBicho pBichoTransfer)
	{
	}

	/// <summary>
	/// true maps to EL_NORMAL and false to EL_AGACHADO, both without a transfer bicho.
	/// </summary>
	public void Levanta(bool bLevanta)
	{
		if (bLevanta)
		{
			this.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
		}
		else
		{
			this.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO, null);
		}
	}

	public void CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico EstadoNuevo, CBicho pTransfer = null)
	{
		this.m_pGMov.CambiaPostura(EstadoNuevo, pTransfer);
	}

	/// <summary>
	/// Unlike CambiaEstadoLogico, this goes through CambiaPosturaASaco and never takes a transfer
	/// bicho.
	/// </summary>
	public void CambiaEstadoLogicoASaco(CGestorEstadosLogicos.TEstadoLogico EstadoNuevo)
	{
		this.m_pGMov.CambiaPosturaASaco(EstadoNuevo, null);
	}

	public void QuitaSecuencia()
	{
		this.m_pGestorAnim.QuitaSecuencia();
	}

	public void PonSecuencia(uint NumSec)
	{
		this.m_pGestorAnim.PonSecuencia(NumSec);
	}

	public int GetNumFramesSecuencia(uint NumSec)
	{
		return this.m_pGestorAnim.GetNumFramesSecuencia(NumSec);
	}

	public bool CompruebaSecuenciaEstaEnMarcaDeTiempo(uint NumSec)
	{
		// The motion manager's second argument is always passed as null from here.
		return this.m_pGestorAnim.CompruebaSecuenciaEstaEnMarcaDeTiempo(NumSec, null);
	}

	public TVectorCyl GetPosRelativaASecuencia(uint NumSec)
	{
		return this.m_pGestorAnim.GetPosRelativaASecuencia(NumSec);
	}

	public TAngulo GetAnguloRelativoASecuencia(uint NumSec)
	{
		return this.m_pGestorAnim.GetAnguloRelativoASecuencia(NumSec);
	}

	public void EnganchaBichoParaAnimacion(CBicho pBichoAEnganchar)
	{
		this.m_pGestorAnim.EnganchaBichoParaAnimacion(pBichoAEnganchar);
	}

	public void DesenganchaBicho()
	{
		this.m_pGestorAnim.DesenganchaBicho();
	}

	/// <summary>
	/// The impact is not handled directly; it is routed through this object's own message handler
	/// as message code 5.
	/// </summary>
	public new void RecibidoImpacto(TMsgImpacto pImpacto)
	{
		this.RecibeMensaje(5, pImpacto);
	}

	/// <summary>
	/// Returns null when there is no shooter component.
	/// </summary>
	public string GetNombrePistola()
	{
		string result = null;
		if (this.m_pDisparador != null)
		{
			result = this.m_pDisparador.GetNombreArma();
		}
		return result;
	}

	/// <summary>
	/// Returns false if any of bits 8, 128, 262144, 524288 or 1048576 is set in m_uFlagsChusma. For
	/// example, flags 130 (128 + 2) give false, while flags 2 give true.
	/// </summary>
	public bool EsUtil()
	{
		bool result = true;
		if ((this.m_uFlagsChusma & 8U) != 0U || (this.m_uFlagsChusma & 128U) != 0U || (this.m_uFlagsChusma & 262144U) != 0U || (this.m_uFlagsChusma & 524288U) != 0U || (this.m_uFlagsChusma & 1048576U) != 0U)
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Only rewrites the fields m_nFlagsVisibilidad, m_uFlagsAQuienVeo and m_uFlagsCursor; the
	/// bicho sees them only after PonFlagsEnBicho. Some cases also change m_uFlagsChusma, or the
	/// vigilador and senses directly.
	/// </summary>
	private void SetFlagsSegunTipoChusma(int _iTipo)
	{
		// Bit 2 of m_uFlagsChusma is read as the armed state; RunTesteosVarios compares it with
		// the shooter's real state.
		bool bArmado = (this.m_uFlagsChusma & 2U) != 0U;
		// Controls whether cursor bit 128 is added after the switch; only the TCH_ALEMAN case
		// turns it off.
		bool bAnadirFlagCursor = true;
		switch ((CAliadoScript.ETIPO_CHUSMA)_iTipo)
		{
		case CAliadoScript.ETIPO_CHUSMA.TCH_ALEMAN:
			this.m_nFlagsVisibilidad.ClearAll();
			this.m_nFlagsVisibilidad.Set(0);
			this.m_uFlagsAQuienVeo.ClearAll();
			this.m_uFlagsAQuienVeo.Set(1);
			this.m_uFlagsAQuienVeo.Set(14);
			// Assigns rather than ORs, so earlier cursor bits are dropped. For example, with
			// chusma bit 16 clear the cursor becomes 16 | 64 = 80.
			this.m_uFlagsCursor = 16U;
			if ((this.m_uFlagsChusma & 16U) == 0U)
			{
				this.m_uFlagsCursor |= 64U;
			}
			bAnadirFlagCursor = false;
			break;
		case CAliadoScript.ETIPO_CHUSMA.TCH_ALIADO_NORMAL:
			this.m_uFlagsAQuienVeo.ClearAll();
			this.m_nFlagsVisibilidad.ClearAll();
			if (bArmado)
			{
				this.m_uFlagsAQuienVeo.Set(0);
				this.m_uFlagsAQuienVeo.Set(3);
				this.m_uFlagsAQuienVeo.Set(31);
			}
			else
			{
				this.m_uFlagsAQuienVeo.Set(31);
			}
			// Visibility bit 14 is set only while chusma bit 32768 is clear; RunTesteosVarios
			// clears that bit and rebuilds.
			if ((this.m_uFlagsChusma & 32768U) == 0U)
			{
				this.m_nFlagsVisibilidad.Set(14);
			}
			// This case ORs into the cursor instead of assigning, so bits set earlier, for example
			// by SetExaminable, survive.
			this.m_uFlagsCursor |= 16U;
			if ((this.m_uFlagsChusma & 16U) == 0U)
			{
				this.m_uFlagsCursor |= 64U;
			}
			// The bazooka state is recomputed on every call, from whether the shooter has
			// ARMA_ALIADO_BAZOOKA with ammo. Sight bit 16 is changed both here and in the
			// vigilador's live set, so the vigilador is updated even before PonFlagsEnBicho runs.
			this.m_bSoyBazokero = false;
			if (this.m_pDisparador != null)
			{
				this.m_bSoyBazokero = this.m_pDisparador.CheckArmaConBalas(IdArma.Val.ARMA_ALIADO_BAZOOKA);
			}
			if (this.m_bSoyBazokero)
			{
				this.m_uFlagsAQuienVeo.Set(16);
				if (this.m_pVigilador != null)
				{
					this.m_pVigilador.GetFlagsAQuienVeo().Set(16);
				}
				if (this.m_pSentidosCh != null)
				{
					this.m_pSentidosCh.SetTengoBazooka(this.m_bSoyBazokero);
				}
			}
			else
			{
				this.m_uFlagsAQuienVeo.Clear(16);
				if (this.m_pVigilador != null)
				{
					this.m_pVigilador.GetFlagsAQuienVeo().Clear(16);
				}
				if (this.m_pSentidosCh != null)
				{
					this.m_pSentidosCh.SetTengoBazooka(this.m_bSoyBazokero);
				}
			}
			break;
		case CAliadoScript.ETIPO_CHUSMA.TCH_ALIADO_PRISIONERO:
			this.m_nFlagsVisibilidad.ClearAll();
			this.m_nFlagsVisibilidad.Set(31);
			this.m_uFlagsAQuienVeo.ClearAll();
			if ((this.m_uFlagsChusma & 16U) == 0U)
			{
				// Applies only when chusma bit 16 is clear: cursor 256 if chusma bit 8 is set,
				// otherwise 64. Bit 64 of m_uFlagsChusma is then set.
				this.m_uFlagsCursor = (((this.m_uFlagsChusma & 8U) != 0U) ? 256U : 64U);
			}
			this.m_uFlagsChusma |= 64U;
			break;
		case CAliadoScript.ETIPO_CHUSMA.TCH_ALIADO_PRISIONERO_LIBERADO:
			if (bArmado)
			{
				this.m_uFlagsAQuienVeo.ClearAll();
				this.m_uFlagsAQuienVeo.Set(0);
				this.m_uFlagsAQuienVeo.Set(3);
				this.m_uFlagsAQuienVeo.Set(31);
			}
			else
			{
				this.m_uFlagsAQuienVeo.ClearAll();
				this.m_uFlagsAQuienVeo.Set(31);
			}
			this.m_uFlagsCursor = 16U;
			if ((this.m_uFlagsChusma & 16U) == 0U)
			{
				this.m_uFlagsCursor |= 64U;
			}
			this.m_nFlagsVisibilidad.ClearAll();
			this.m_nFlagsVisibilidad.Set(14);
			// 4294967231 is ~64, so this clears the chusma bit 64 that the prisoner case sets.
			this.m_uFlagsChusma &= 4294967231U;
			break;
		case CAliadoScript.ETIPO_CHUSMA.TCH_RYAN:
			// Besides the usual sets, this type marks bit 1 in the bicho's special-mission flags.
			this.m_pBicho.GetFlagsEspecialMision().Set(1U);
			if (bArmado)
			{
				this.m_uFlagsAQuienVeo.ClearAll();
				this.m_uFlagsAQuienVeo.Set(0);
				this.m_uFlagsAQuienVeo.Set(3);
				this.m_uFlagsAQuienVeo.Set(31);
			}
			else
			{
				this.m_uFlagsAQuienVeo.ClearAll();
				this.m_uFlagsAQuienVeo.Set(31);
			}
			this.m_nFlagsVisibilidad.ClearAll();
			this.m_nFlagsVisibilidad.Set(14);
			this.m_uFlagsCursor = 16U;
			if ((this.m_uFlagsChusma & 16U) == 0U)
			{
				this.m_uFlagsCursor |= 64U;
			}
			break;
		// Both civilian types share the sight bits 2, 19, 20, 21 and 27, and have their senses
		// turned on for incapacitated bichos.
		case CAliadoScript.ETIPO_CHUSMA.TCH_CIVIL:
		case CAliadoScript.ETIPO_CHUSMA.TCH_CIVIL_ALEMAN:
			this.m_uFlagsAQuienVeo.ClearAll();
			this.m_nFlagsVisibilidad.ClearAll();
			this.m_uFlagsAQuienVeo.Set(2);
			this.m_uFlagsAQuienVeo.Set(20);
			this.m_uFlagsAQuienVeo.Set(21);
			this.m_uFlagsAQuienVeo.Set(19);
			this.m_uFlagsAQuienVeo.Set(27);
			if (this.m_pSentidosCh != null)
			{
				this.m_pSentidosCh.SetVerIncapacitados(true);
			}
			break;
		// Leaves m_uFlagsAQuienVeo as it was.
		case CAliadoScript.ETIPO_CHUSMA.TCH_CIVIL_MANEJABLE:
			this.m_nFlagsVisibilidad.ClearAll();
			if ((this.m_uFlagsChusma & 16U) == 0U)
			{
				this.m_uFlagsCursor = 64U;
			}
			break;
		case CAliadoScript.ETIPO_CHUSMA.TCH_CIVIL_CON_INVENTARIO:
			this.m_uFlagsAQuienVeo.ClearAll();
			this.m_nFlagsVisibilidad.ClearAll();
			this.m_nFlagsVisibilidad.Set(42);
			break;
		// Unknown types clear all three sets; cursor bit 128 can still be added below.
		default:
			this.m_nFlagsVisibilidad.ClearAll();
			this.m_uFlagsAQuienVeo.ClearAll();
			this.m_uFlagsCursor = 0U;
			break;
		}
		// Applies only when the case allowed it and chusma bits 16384 and 16 are both clear. For
		// example, an unknown type with flags 0 ends with cursor 128.
		if (bAnadirFlagCursor && (this.m_uFlagsChusma & 16384U) == 0U && (this.m_uFlagsChusma & 16U) == 0U)
		{
			this.m_uFlagsCursor |= 128U;
		}
	}

	/// <summary>
	/// Copies the computed sets onto the bicho and its dummy, if one exists. The cursor is forced
	/// to 0 while chusma bit 128 is set. The vigilador is updated only when it exists and IsOk
	/// returns true. Bando 1 gets cursor bit 2 after the copy, so that Set has to follow
	/// Establecer.
	/// </summary>
	private void PonFlagsEnBicho()
	{
		this.m_pBicho.GetFlagsVisibilidad().Establecer(this.m_nFlagsVisibilidad);
		if (this.m_pBicho.GetDummy() != null)
		{
			this.m_pBicho.GetDummy().GetFlagsVisibilidad().Establecer(this.m_nFlagsVisibilidad);
		}
		this.m_pBicho.GetFlagsCursor().Establecer(((this.m_uFlagsChusma & 128U) != 0U) ? 0U : this.m_uFlagsCursor);
		if (this.m_pVigilador != null && this.m_pVigilador.IsOk())
		{
			this.m_pVigilador.GetFlagsAQuienVeo().Establecer(this.m_uFlagsAQuienVeo);
		}
		if (this.m_pBicho.GetTipoBando() == 1U)
		{
			this.m_pBicho.GetFlagsCursor().Set(2U);
		}
	}

	/// <summary>
	/// Each block consumes one request bit of m_uFlagsChusma and clears it, so it acts once per
	/// request. Blocks run in a fixed order, so later blocks see the changes made by earlier ones.
	/// </summary>
	private void RunTesteosVarios()
	{
		if ((this.m_uFlagsChusma & 33554432U) != 0U)
		{
			// 4261412863 is ~33554432. Bit 128 then makes EsUtil false and the cursor 0. Clearing
			// 4096 (the mask 4294963199) stops Run_MOD_SCRIPT from firing.
			this.m_uFlagsChusma &= 4261412863U;
			this.m_uFlagsChusma |= 128U;
			if (Globals.g_pJuego != null && Globals.g_pJuego.GetSupraInterfaz() != null)
			{
				Globals.g_pJuego.GetSupraInterfaz().DeseleccionaManejable(this.m_pBicho);
			}
			this.m_uFlagsChusma &= 4294963199U;
			this.SetFlagsSegunTipoChusma(this.m_iTipoChusma);
			this.PonFlagsEnBicho();
		}
		if ((this.m_uFlagsChusma & 8192U) != 0U)
		{
			// 4294959103 is ~8192. Bits 16384 (~ 4294950911) and 32768 (~ 4294934527) are cleared,
			// and the flags are rebuilt only if one of them was set.
			this.m_uFlagsChusma &= 4294959103U;
			bool bReconstruirFlags = false;
			if ((this.m_uFlagsChusma & 16384U) != 0U)
			{
				this.m_uFlagsChusma &= 4294950911U;
				bReconstruirFlags = true;
			}
			if ((this.m_uFlagsChusma & 32768U) != 0U)
			{
				this.m_uFlagsChusma &= 4294934527U;
				bReconstruirFlags = true;
			}
			if (bReconstruirFlags)
			{
				this.SetFlagsSegunTipoChusma(this.m_iTipoChusma);
				this.PonFlagsEnBicho();
			}
		}
		if ((this.m_uFlagsChusma & 2048U) != 0U)
		{
			// Being armed needs both an armed shooter and CompruebaHayArmaValidaParaChusma. Action
			// is taken only when the result differs from bit 2. For example, with bit 2 set and
			// the shooter unarmed: SetArma(false), firing stops, and a bicho that is apostado
			// changes posture and goes idle.
			bool bArmado = (this.m_pDisparador != null) ? this.m_pDisparador.EstaArmado() : false;
			if (bArmado)
			{
				bArmado = this.m_pBicho.CompruebaHayArmaValidaParaChusma();
			}
			if ((this.m_uFlagsChusma & 2U) != 0U != bArmado)
			{
				this.SetArma(bArmado);
				if (bArmado && this.m_pDisparador != null)
				{
					this.m_pDisparador.SeleccionaArmaOptima();
				}
				else
				{
					if (this.m_pDisparador != null && this.m_pDisparador.EstaDisparando())
					{
						this.m_pDisparador.Para();
					}
					if (this.m_pBicho.EstaApostado())
					{
						this.m_pGMov.CambiaPostura(this.GetEstadoLogicoMasAdecuadoParaMoverse(), null);
						this.PonEnEstado_STI_HACIENDO_NADA();
					}
				}
				this.SetFlagsSegunTipoChusma(this.m_iTipoChusma);
				this.PonFlagsEnBicho();
			}
			// 4294965247 is ~2048; the request is cleared whether or not anything changed.
			this.m_uFlagsChusma &= 4294965247U;
		}
		if ((this.m_uFlagsChusma & 16777216U) != 0U)
		{
			// 4278190079 is ~16777216. This publishes the flags and clears bicho flag 32768. With
			// chusma bit 1 set, the bicho is also put into world list 8. DesataPrisionero raises
			// this request.
			this.m_uFlagsChusma &= 4278190079U;
			this.PonFlagsEnBicho();
			if (this.m_pBicho.GetFlags().IsSet(32768U))
			{
				this.m_pBicho.GetFlags().Clear(32768U);
			}
			if ((this.m_uFlagsChusma & 1U) != 0U)
			{
				Globals.g_pMundo.MeteBichoEnListas(this.m_pBicho, 8U, true);
			}
		}
		// Handled only while bicho flag 33554432 is clear; otherwise bit 32 stays pending for
		// later calls. With a TPB_TRAJEGENERICO in the inventory, a sound is chosen by a
		// case-insensitive match on the initial ani (none if nothing matches) before the disguise
		// state; without one, the previous state is restored.
		if ((this.m_uFlagsChusma & 32U) != 0U && !this.m_pBicho.GetFlags().IsSet(33554432U))
		{
			if (this.m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TRAJEGENERICO) != null)
			{
				if (Base.stricmp(this.m_szAniInicial, "PresoAme.ani") == 0)
				{
					Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial(this.m_pBicho, TTiposSonidosEspeciales.TS_PRESO_USA_COLDITZ);
				}
				else if (Base.stricmp(this.m_szAniInicial, "PresoFrances.ani") == 0)
				{
					Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial(this.m_pBicho, TTiposSonidosEspeciales.TS_PRESO_FRA_COLDITZ);
				}
				else if (Base.stricmp(this.m_szAniInicial, "PresoHolan.ani") == 0)
				{
					Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial(this.m_pBicho, TTiposSonidosEspeciales.TS_PRESO_HOL_COLDITZ);
				}
				else if (Base.stricmp(this.m_szAniInicial, "PresoIngles.ani") == 0)
				{
					Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial(this.m_pBicho, TTiposSonidosEspeciales.TS_PRESO_ENG_COLDITZ);
				}
				this.PonEnEstado_STI_ESPERANDO_PARA_PONERSE_EL_DISFRAZ();
			}
			else
			{
				this.PonEnEstado_ANTERIOR_AL_ESTADO_ACTUAL();
			}
			// 4294967263 is ~32.
			this.m_uFlagsChusma &= 4294967263U;
		}
	}

	/// <summary>
	/// Enabling needs a cuadricula; without one, even a true request clears cursor bit 16 (~
	/// 4294967279) and chusma bit 4 (~ 4294967291). PonFlagsEnBicho then overwrites the bicho's
	/// cursor from m_uFlagsCursor anyway.
	/// </summary>
	private void SetExaminable(bool _bExaminable)
	{
		if (_bExaminable && this.m_pBicho.GetCuadricula() != null)
		{
			this.m_pBicho.GetFlagsCursor().Set(16U);
			this.m_uFlagsCursor |= 16U;
			this.m_uFlagsChusma |= 4U;
		}
		else
		{
			this.m_pBicho.GetFlagsCursor().Clear(16U);
			this.m_uFlagsCursor &= 4294967279U;
			this.m_uFlagsChusma &= 4294967291U;
		}
		this.PonFlagsEnBicho();
	}

	private bool TestEstaEnZonaIntendencia(uint _uZona)
	{
		return Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(this.m_pBicho, _uZona);
	}

	/// <summary>
	/// Clears bit 8 (4294967287 is ~8), requests publication through bit 16777216 and sets type 5.
	/// When unarmed, it also clears bits 2 and 4096. The bicho receives the flags only when
	/// RunTesteosVarios later consumes the request.
	/// </summary>
	private void DesataPrisionero()
	{
		this.m_uFlagsChusma &= 4294967287U;
		this.m_uFlagsChusma |= 16777216U;
		this.m_iTipoChusma = 5;
		if (!((this.m_pDisparador != null) ? this.m_pDisparador.EstaArmado() : false))
		{
			this.m_uFlagsChusma &= 4294967293U;
			this.m_uFlagsChusma &= 4294963199U;
			this.m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma = true;
		}
		this.SetFlagsSegunTipoChusma(this.m_iTipoChusma);
	}

	/// <summary>
	/// The flag chooses between setup from the initial ani and setup from the parametric
	/// definition.
	/// </summary>
	private int SetupChusma(bool _bParametrico)
	{
		if (!_bParametrico)
		{
			return this.SetupChusmaNormal();
		}
		return this.SetupChusmaParametrico();
	}

	/// <summary>
	/// Returns 0 without any setup when there is no inventory or the type is 10; otherwise 1,
	/// unless Attach returns something else. With virtual weapons the ani's weapon type goes to
	/// Attach. Otherwise, when bit 512 is clear, the ani's weapon is created (plus the Ali1.ani
	/// weapon for AliBazokero.ani); when bit 512 is set and the weapon is the script rifle, only
	/// the fusil node is hidden.
	/// </summary>
	private int SetupChusmaNormal()
	{
		int result = 1;
		if (!this.m_bSinInventario && this.m_iTipoChusma != 10)
		{
			if (Globals.g_pParametrosGlobales.GetArmaVirtual())
			{
				TipoBicho tpbArma = ArmaInventario.GetTipoBichoArmaDelAni(this.m_pBicho, this.m_szAniInicial);
				if (this.m_pDisparador != null)
				{
					result = this.m_pDisparador.Attach(this.m_pBicho, this.m_szAniInicial, tpbArma);
				}
			}
			else
			{
				if ((this.m_uFlagsChusma & 512U) == 0U)
				{
					ArmaInventario.CreaArmaEnInventarioDelAni(this.m_pBicho, this.m_szAniInicial);
					if (Base.stricmp(this.m_szAniInicial, "AliBazokero.ani") == 0)
					{
						ArmaInventario.CreaArmaEnInventarioDelAni(this.m_pBicho, "Ali1.ani");
					}
				}
				else if (ArmaInventario.GetIdArmaDelAni(this.m_pBicho, this.m_szAniInicial) == IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL)
				{
					this.m_pBicho.Anim_ApagaNodo("fusil");
				}
				if (this.m_pDisparador != null)
				{
					result = this.m_pDisparador.Attach(this.m_pBicho, this.m_szAniInicial, TipoBicho.TPB_NULL);
				}
			}
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// If no definition matches m_TipoParametrico, nothing is set up and 1 is returned. ANIM_NULO
	/// keeps the current ani. The appearance supplies bEsJapo for the weapon id. A weapon is
	/// created only for a nonzero type with bit 512 clear, but the type still reaches Attach when
	/// 512 is set.
	/// </summary>
	private int SetupChusmaParametrico()
	{
		int result = 1;
		params_ch.DEF_CHUSMA defChusmaPorNombre = params_ch.DefChusmaPorNombre(this.m_TipoParametrico.GetString());
		if (defChusmaPorNombre != null)
		{
			TipoBicho tipoBicho = TipoBicho.TPB_NULL;
			if (Base.stricmp(defChusmaPorNombre.Anim.GetString(), "ANIM_NULO") != 0)
			{
				this.m_szAniInicial = defChusmaPorNombre.Anim.GetString();
			}
			if (defChusmaPorNombre.pArma != null)
			{
				TDescApariencia tdescApariencia = new TDescApariencia();
				IdentificacionAni.AniIdentif_GetDesc(tdescApariencia, this.m_szAniInicial);
				tipoBicho = (TipoBicho)defChusmaPorNombre.pArma.uTipoBichoArma;
				if (tipoBicho != 0 && (this.m_uFlagsChusma & 512U) == 0U)
				{
					CBicho pNueva = null;
					ArmaInventario.CreaArmaEnInventario(this.m_pBicho, ArmaInventario.ARMINV_TPBArma_2_IdArma(this.m_pBicho, tipoBicho, tdescApariencia.bEsJapo, true), tdescApariencia.bEsJapo, ref pNueva, true);
				}
			}
			if (this.m_pDisparador != null)
			{
				result = this.m_pDisparador.Attach(this.m_pBicho, this.m_szAniInicial, tipoBicho);
			}
			if (defChusmaPorNombre.pVista != null && this.m_pVigilador != null)
			{
				// The angles in the definition are given in degrees and converted here; once the
				// ranges are set, SetVistaNormal and ActualizaVista apply them.
				this.m_pVigilador.SetAmplitudReducida(TAngulo.MakeAnguloGrados(defChusmaPorNombre.pVista.fAmplitudCorta));
				this.m_pVigilador.SetAmplitudNormal(TAngulo.MakeAnguloGrados(defChusmaPorNombre.pVista.fAmplitudNormal));
				this.m_pVigilador.SetAmplitudAmpliada(TAngulo.MakeAnguloGrados(defChusmaPorNombre.pVista.fAmplitudLarga));
				this.m_pVigilador.SetRangoCorto(defChusmaPorNombre.pVista.fRangoCorto);
				this.m_pVigilador.SetRangoNormal(defChusmaPorNombre.pVista.fRangoNormal);
				this.m_pVigilador.SetRangoLargo(defChusmaPorNombre.pVista.fRangoLargo);
				this.m_pVigilador.SetVistaNormal();
				this.m_pVigilador.ActualizaVista();
			}
			if ((this.m_uFlagsChusma & 131072U) != 0U)
			{
				// With bit 131072 set, m_DCH is filled and inserted into the global view group,
				// creating the group if it does not exist. The same record is then shared with the
				// senses, the vigilador, the shooter and the bicho; ActualizaDCH keeps its weapon
				// type current afterwards.
				this.m_DCH.uIDG = this.m_uGrupoVistaGlobal;
				this.m_DCH.pCH = this.m_pBicho;
				this.m_DCH.TV.Clear();
				this.m_DCH.uFlags = 0U;
				this.m_DCH.TPB_Arma = (TipoBicho)((defChusmaPorNombre.pArma != null) ? ((int)defChusmaPorNombre.pArma.uTipoBichoArma) : 0);
				this.m_DCH.fAlcanceArma = (defChusmaPorNombre.pVista != null) ? defChusmaPorNombre.pVista.fRangoLargo : 0f;
				if (!vista_comp.ExisteGrupo(this.m_uGrupoVistaGlobal))
				{
					vista_comp.CreaGrupo(this.m_uGrupoVistaGlobal);
				}
				vista_comp.InsertaEnGrupo(this.m_uGrupoVistaGlobal, this.m_DCH);
				if (this.m_pSentidosCh != null)
				{
					this.m_pSentidosCh.SetVistaCompartida(true, this.m_DCH);
				}
				if (this.m_pVigilador != null)
				{
					this.m_pVigilador.SetVistaCompartida(true, this.m_DCH);
				}
				if (this.m_pDisparador != null)
				{
					this.m_pDisparador.SetVistaCompartida(true, this.m_DCH);
				}
				this.m_pBicho.SetDatosVistaCompartidaChusma(this.m_DCH);
			}
		}
		return result;
	}

	/// <summary>
	/// Acts only with bit 131072 set. Without a shooter the weapon type becomes TPB_NULL, so m_DCH
	/// drops its weapon.
	/// </summary>
	private void ActualizaDCH()
	{
		if ((this.m_uFlagsChusma & 131072U) != 0U)
		{
			TipoBicho btpb_IdArma = TipoBicho.TPB_NULL;
			if (this.m_pDisparador != null)
			{
				ArmaInventario.ARMINV_IdArmaToIdBicho(this.m_pBicho, this.m_pDisparador.GetTipoArmaSeleccionada(), ref btpb_IdArma, false, false);
			}
			if (btpb_IdArma != this.m_DCH.TPB_Arma)
			{
				this.m_DCH.TPB_Arma = btpb_IdArma;
			}
		}
	}

	/// <summary>
	/// Attaches each script action in list order and stops at the first nonzero result. A null
	/// entry counts as failure 1; an empty list returns 0.
	/// </summary>
	private int LigaAccionesScript(CBicho pBicho)
	{
		int iResult = 0;
		LinkedListNode<CAcScript> linkedListNode = this.m_ListaAcScript.realList.First;
		while (linkedListNode != null && iResult == 0)
		{
			CAcScript pAcScript = linkedListNode.Value;
			if (pAcScript != null)
			{
				iResult = pAcScript.Attach(pBicho);
			}
			else
			{
				iResult = 1;
			}
			linkedListNode = linkedListNode.Next;
		}
		return iResult;
	}

	/// <summary>
	/// The exit hooks run while the old sub-state and state are still stored, because the new state
	/// is assigned only at the end.
	/// </summary>
	private void SetEstadoSc(CAliadoScript.TEstadoScript EstadoScriptNuevo)
	{
		this.AlSalirDel_SubEstado();
		this.AlSalirDel_Estado();
		this.SetModo(CAliadoScript.TModoGlobal.MOD_SCRIPT);
		this.m_EstadoScript = EstadoScriptNuevo;
	}

	private void SetSubEstadoSc(CAliadoScript.TSubEstadoScript SubEstadoScriptNuevo)
	{
		this.AlSalirDel_SubEstado();
		this.m_SubEstadoScript = SubEstadoScriptNuevo;
	}

	private void AlSalirDel_ModoSc()
	{
		// Uses Set with the stored visibility, whereas PonFlagsEnBicho uses Establecer.
		this.m_pBicho.GetFlagsVisibilidad().Set(this.m_nFlagsVisibilidad);
	}

	private void AlSalirDel_EstadoSc()
	{
		// Movement states stop the motion manager, hooked and watching states switch off the
		// periscope, and several states make the bicho apartable again. A running sequence is
		// removed unless the bicho is dead or dying.
		switch (this.m_EstadoScript)
		{
		case CAliadoScript.TEstadoScript.STS_ESPERANDO:
			this.m_pBicho.SetApartable(true);
			break;
		case CAliadoScript.TEstadoScript.STS_YENDO_A_POSICION:
			this.m_pGMov.Para();
			break;
		case CAliadoScript.TEstadoScript.STS_SIGUIENDO_RUTA:
			this.m_pGMov.Para();
			break;
		case CAliadoScript.TEstadoScript.STS_CAMBIANDO_DE_ESTADO_LOGICO:
			this.m_pGMov.Para();
			break;
		case CAliadoScript.TEstadoScript.STS_ANGULANDOSE:
			this.m_pGMov.Para();
			break;
		case CAliadoScript.TEstadoScript.STS_ENGANCHANDOSE_A_POSICION:
			this.m_pBicho.GetVista().DesactivaPeriscopio();
			break;
		case CAliadoScript.TEstadoScript.STS_YENDO_ENGANCHANDOSE_A_POSICION:
			this.m_pBicho.GetVista().DesactivaPeriscopio();
			break;
		case CAliadoScript.TEstadoScript.STS_VIGILANDO_ZONA:
			this.m_pBicho.GetVista().DesactivaPeriscopio();
			this.m_pBicho.SetApartable(true);
			break;
		case CAliadoScript.TEstadoScript.STS_PON_ANIM_COSTUMBRISTA:
			this.m_pBicho.SetApartable(true);
			break;
		case CAliadoScript.TEstadoScript.STS_LANZANDO_SECUENCIA:
			if (!this.m_pBicho.EstaMuertoOMuriendo())
			{
				this.QuitaSecuencia();
			}
			this.m_pBicho.SetApartable(true);
			break;
		}
		this.m_EstadoScript = CAliadoScript.TEstadoScript.STS_NULO;
	}

	private void AlSalirDel_SubEstadoSc()
	{
		// All PAC sub-states share one exit routine; any other sub-state only resets to SSTS_NULO.
		switch (this.m_SubEstadoScript)
		{
		case CAliadoScript.TSubEstadoScript.SSTS_PAC_INIT:
		case CAliadoScript.TSubEstadoScript.SSTS_PAC_INIT_ANIMACIONES_CENTRALES:
		case CAliadoScript.TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1:
		case CAliadoScript.TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2:
		case CAliadoScript.TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION1:
		case CAliadoScript.TSubEstadoScript.SSTS_PAC_PONIENDO_TRANSICION2:
			this.SalDelSubEstado_PAC();
			break;
		}
		this.m_SubEstadoScript = CAliadoScript.TSubEstadoScript.SSTS_NULO;
	}

	private void Run_MOD_SCRIPT()
	{
		// Sensed events come before the script: an event that is handled skips the script state
		// for this call. Types 7 and 8 flee on seeing an enemy. Other types fire at enemy events
		// only while bit 4096 is set, after choosing a weapon for the target. An event that is not
		// handled falls through to the script state, and states not listed do nothing.
		bool bEventoAtendido = false;
		if (this.m_pSentidosCh != null && this.m_pSentidosCh.TestHayEventoInteres())
		{
			CSentidosChusma.TSensacion eventoInteres = this.m_pSentidosCh.GetEventoInteres();
			switch (this.m_iTipoChusma)
			{
			case 7:
			case 8:
				switch (eventoInteres.Evento)
				{
				case CSentidosChusma.TEvento.EV_VER_ENEMIGO:
					this.PonEnEstado_STI_HUYENDO_DESPUES_DE_VER_MUERTO();
					bEventoAtendido = true;
					break;
				}
				break;
			default:
				switch (eventoInteres.Evento)
				{
				case CSentidosChusma.TEvento.EV_VER_ENEMIGO:
				case CSentidosChusma.TEvento.EV_VER_HAB_ENEMIGO:
				case CSentidosChusma.TEvento.EV_OIR_DISPARO_ENEMIGO:
				case CSentidosChusma.TEvento.EV_COL_ENEMIGO:
				case CSentidosChusma.TEvento.EV_OIR_HAB_ENEMIGO:
					if ((this.m_uFlagsChusma & 4096U) != 0U)
					{
						this.SeleccionaArmaSegunTipoBicho(eventoInteres.TargetVisto.GetBichoAunqueSeaDummy());
						this.PonEnEstado_STI_DISPARANDO(eventoInteres.TargetVisto);
						bEventoAtendido = true;
					}
					break;
				}
				break;
			}
		}
		if (!bEventoAtendido)
		{
			switch (this.m_EstadoScript)
			{
			case CAliadoScript.TEstadoScript.STS_EJECUTANDO_LINEAS_SCRIPT:
				this.Run_STS_EJECUTANDO_LINEAS_SCRIPT();
				break;
			case CAliadoScript.TEstadoScript.STS_ESPERANDO:
				this.Run_STS_ESPERANDO();
				break;
			case CAliadoScript.TEstadoScript.STS_YENDO_A_POSICION:
				this.Run_STS_YENDO_A_POSICION();
				break;
			case CAliadoScript.TEstadoScript.STS_DISPARANDO:
				this.Run_STS_DISPARANDO();
				break;
			case CAliadoScript.TEstadoScript.STS_SIGUIENDO_RUTA:
				this.Run_STS_SIGUIENDO_RUTA();
				break;
			case CAliadoScript.TEstadoScript.STS_CAMBIANDO_DE_ESTADO_LOGICO:
				this.Run_STS_CAMBIANDO_DE_ESTADO_LOGICO();
				break;
			case CAliadoScript.TEstadoScript.STS_ANGULANDOSE:
				this.Run_STS_ANGULANDOSE();
				break;
			case CAliadoScript.TEstadoScript.STS_APOSTANDOSE:
				this.Run_STS_APOSTANDOSE();
				break;
			case CAliadoScript.TEstadoScript.STS_ENGANCHANDOSE_A_POSICION:
				this.Run_STS_ENGANCHANDOSE_A_POSICION();
				break;
			case CAliadoScript.TEstadoScript.STS_YENDO_ENGANCHANDOSE_A_POSICION:
				this.Run_STS_YENDO_ENGANCHANDOSE_A_POSICION();
				break;
			case CAliadoScript.TEstadoScript.STS_VIGILANDO_ZONA:
				this.Run_STS_VIGILANDO_ZONA();
				break;
			case CAliadoScript.TEstadoScript.STS_PON_ANIM_COSTUMBRISTA:
				this.Run_STS_PON_ANIM_COSTUMBRISTA();
				break;
			case CAliadoScript.TEstadoScript.STS_LANZANDO_SECUENCIA:
				this.Run_STS_LANZANDO_SECUENCIA();
				break;
			case CAliadoScript.TEstadoScript.STS_EMERGIENDO:
				this.Run_STS_EMERGIENDO();
				break;
			}
		}
	}

	/// <summary>
	/// Entering this state runs the current exit hooks and switches the global mode to MOD_SCRIPT.
	/// </summary>
	private void PonEnEstado_STS_EJECUTANDO_LINEAS_SCRIPT()
	{
		this.SetEstadoSc(CAliadoScript.TEstadoScript.STS_EJECUTANDO_LINEAS_SCRIPT);
	}
}
