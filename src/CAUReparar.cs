/*
 * Sends a character to a vehicle on order and, on arrival, plays a positional sound at the
 * vehicle, with Run advancing a small state machine each tick. A repair order stores the vehicle,
 * takes own initiative and starts the approach; arriving crouched first switches to the normal
 * stance and finishes once that completes. A stop order during the approach either brakes and
 * waits for the braking to end, or deactivates at once. Every path ends in IniciaDesactivacion,
 * which stops movement, drops initiative and returns to INACTIVA.
 */
using System;
using UnityEngine;
using static Base;


public class CAUReparar : CAcUsuario
{
	private enum TEstado
	{
		YENDO_A_REPARAR,
		LEVANTANDOSE_PARA_REPARAR,
		FRENANDO,
		INACTIVA
	}

	private const float VOL_SONIDOS	= 0.75f;
	private TEstado	m_uEstado;
	private CBicho m_pVehiculoEstropeado;

	public CAUReparar() : base()
	{

	}


#region PUBLIC
	public override void End()
	{
		if (IsOk())
		{ 
			LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// Fields are reset first; the result comes from IsOk after base.Init, not from the return
	/// value of base.Init.
	/// </summary>
	public override Int32 Init(CMsb pMsb)
	{
		BorraVars();

		base.Init(pMsb);

		if (IsOk() == false)
			return RET_FAIL;

		return RET_OK;
	}


	/// <summary>
	/// State is cleared before attaching, so a reattached action starts INACTIVA with no vehicle.
	/// </summary>
	public override Int32 Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		Int32 iRetorno = RET_FAIL;
		BorraVars();
		if (base.Attach(pBicho, pComporUsuario) == RET_OK)
		{
			iRetorno = RET_OK;
		}
		return iRetorno;
	}

	public override void Run()
	{
		base.Run();

		// INACTIVA has no case, so an inactive action does nothing beyond base.Run.
		switch (m_uEstado)
		{
			case TEstado.YENDO_A_REPARAR:
				Run_YendoAReparar();
				break;

			case TEstado.LEVANTANDOSE_PARA_REPARAR:
				Run_LevantandoseParaReparar();
				break;

			case TEstado.FRENANDO:
				Run_Frenando();
				break;
		}
	}

	public override Boolean RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		Boolean bRetorno = true;

		// Only the stop and repair verbs are acted on; bRetorno stays true for every verb.
		switch (pOrdenUsuario.m_Verbo)
		{
			case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
				GestionaOrdenDejaDeIr(pOrdenUsuario);
				break;

			case TOrdenUsuario.Verbo.Val.V_REPARA_VEHICULO:
				GestionaOrdenReparaVehiculo(pOrdenUsuario);
				break;
		}

		return bRetorno;
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		m_pComporUsuario.Para();
		m_pComporUsuario.ActivaIniciativaPropia(false);
		m_uEstado = TEstado.INACTIVA;
	}

	public override Boolean CompruebaEstasActiva()
	{
		return (m_uEstado != TEstado.INACTIVA);
	}
	
	public override Boolean CompruebaPuedesSerDesactivada()
	{
		return true;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		base.RellenaInfoAliado(pInfoAliado);
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_REPARAR;
	}

	/// <summary>
	/// After the base data, only the state as a byte and the vehicle pointer are saved, in this
	/// order.
	/// </summary>
	public override Int32 Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			m_uEstado = (TEstado)_pRW.savType((Byte)m_uEstado);
			m_pVehiculoEstropeado = _pRW.savPtr(m_pVehiculoEstropeado);
		}

		return RET_OK;
	}
#endregion

	
#region PRIVATE
	private void Run_YendoAReparar()
	{
		CGestorMovimiento.TEstadoEjec EstadoMov = m_pComporUsuario.GetEstadoMovimiento();
		// The approach is abandoned if the vehicle reference is null or the vehicle has flag 1u
		// set; the same check is repeated after standing up.
		if (m_pVehiculoEstropeado != null && !m_pVehiculoEstropeado.GetFlags().IsSet(1u))
		{
			switch (EstadoMov)
			{
				case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
					// Arrival while crouched goes through LEVANTANDOSE_PARA_REPARAR, whose stance
					// change is waited on through the movement state.
					if (!m_pBicho.EstaAgachado())
					{
						Pri_ReparaVehiculo(m_pVehiculoEstropeado);
						IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					}
					else
					{
						m_pComporUsuario.CambiaEstadoLogico(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
						m_uEstado = TEstado.LEVANTANDOSE_PARA_REPARAR;
					}
					break;

				case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
					IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					break;
			}
		}
		else
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}

	private void Run_LevantandoseParaReparar()
	{
		if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			// On success the order-done sound plays before the vehicle sound; if the vehicle fails
			// the check by now, the refusal effect plays instead, and both paths end the action.
			if (m_pVehiculoEstropeado != null && !m_pVehiculoEstropeado.GetFlags().IsSet(1u))
			{
				PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
				Pri_ReparaVehiculo(m_pVehiculoEstropeado);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	private void Run_Frenando()
	{
		// Braking ends the action whether it completes or fails.
		if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
		{
			IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
	}


	private void GestionaOrdenReparaVehiculo(TOrdenUsuario pOrdenUsuario)
	{
		// A null vehicle leaves the order ignored and the state unchanged. Otherwise the approach
		// runs in CORRE mode and in the logical state the character reports as best; if VeteABicho
		// does not return RET_OK, the refusal effect plays and the action ends.
		if (pOrdenUsuario.u.pBicho != null)
		{
			m_pVehiculoEstropeado = pOrdenUsuario.u.pBicho;

			m_pComporUsuario.ActivaIniciativaPropia(true);
			bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
			CGestorEstadosLogicos.TEstadoLogico EstadoLogicoAdecuado = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
			if (m_pComporUsuario.VeteABicho(m_pVehiculoEstropeado, bCorre, EstadoLogicoAdecuado, TTipoUso.USO_APROXIMAR) == RET_OK)
			{
				PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
				m_uEstado = TEstado.YENDO_A_REPARAR;
			}
			else
			{
				PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
	{
		// Stop is handled only while approaching: in the normal stance the character brakes and
		// waits in FRENANDO, in any other stance it stops at once.
		if (m_uEstado == TEstado.YENDO_A_REPARAR)
		{
			if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
			{
				m_uEstado = TEstado.FRENANDO;
				m_pComporUsuario.Frena();
			}
			else
			{
				IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	private void Pri_ReparaVehiculo(CBicho pVehiculo)
	{
		// Played at the vehicle's position and scenario, with the character's token, at volume
		// VOL_SONIDOS (0.75).
		PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('R', 'E', 'P', 'A'), pVehiculo.GetPos(), pVehiculo.m_nEscenario, m_pBicho.GetToken(), VOL_SONIDOS);
	}

	/// <summary>
	/// Used by Init, by Attach and before a save read, so each leaves the action inactive with no
	/// vehicle.
	/// </summary>
	private void BorraVars()
	{
		m_uEstado = TEstado.INACTIVA;
		m_pVehiculoEstropeado = null;
	}

	private void LiberaVars()
	{
	}
#endregion

}
