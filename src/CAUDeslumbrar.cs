/// <summary>
/// Turns the character toward the target of a V_DESLUMBRA_BICHO order. Once the turn completes, it
/// sends the target message 250 carrying the iTicksDeslumbrado value of a carried TPB_ESPEJO item.
/// There are two states: GIRANDO, which Run steps, and INACTIVO. Every way out goes through
/// IniciaDesactivacion, which drops own initiative and clears the target.
/// </summary>
public class CAUDeslumbrar : CAcUsuario
{
	private CAUDeslumbrar.TEstado m_Estado;

	private CBicho m_pBichoADeslumbrar;

	public CAUDeslumbrar()
	{
		this.BorraVars();
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
			this.BorraVars();
		}
	}

	public override int Init(CMsb pMsb)
	{
		this.BorraVars();
		return 0 | base.Init(pMsb);
	}

	public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
	{
		return 0 | base.Attach(pBicho, pComporUsuario);
	}

	public override void Run()
	{
		base.Run();
		if (this.m_Estado == CAUDeslumbrar.TEstado.GIRANDO)
		{
			this.Run_Girando();
		}
	}

	/// <summary>
	/// Only V_DESLUMBRA_BICHO is accepted; every other verb returns false and leaves the action as
	/// it is.
	/// </summary>
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool result = true;
		if (pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_DESLUMBRA_BICHO)
		{
			this.GestionaOrdenDeslumbraBicho(pOrdenUsuario);
		}
		else
		{
			result = false;
		}
		return result;
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		this.RecibeOrdenUsuario(pOrdenUsuario);
	}

	public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		this.m_pComporUsuario.ActivaIniciativaPropia(false);
		this.BorraVars();
	}

	public override bool CompruebaEstasActiva()
	{
		return this.m_Estado != CAUDeslumbrar.TEstado.INACTIVO;
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		return true;
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_DESLUMBRAR;
	}

	/// <summary>
	/// Flag 56 is set whenever a TPB_ESPEJO is in the inventory, whether or not the action is
	/// running.
	/// </summary>
	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		if (this.m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ESPEJO) != null)
		{
			pInfoAliado.FlagsLleva.SetFlagNum(56);
		}
	}

	/// <summary>
	/// When reading, the fields are cleared first so a failed base read leaves the action INACTIVO.
	/// The state is stored as a byte.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (this.IsOk())
		{
			this.m_Estado = (CAUDeslumbrar.TEstado)_pRW.savType((byte)this.m_Estado);
			this.m_pBichoADeslumbrar = _pRW.savPtr(this.m_pBichoADeslumbrar);
		}
		return 0;
	}

	private void BorraVars()
	{
		this.m_Estado = CAUDeslumbrar.TEstado.INACTIVO;
		this.m_pBichoADeslumbrar = null;
	}

	/// <summary>
	/// A null target ends the action at once without turning. DP_NULL resets the descriptor before
	/// the target's position and sector are copied in, so no other fields carry over to
	/// EncaraHaciaPosicion.
	/// </summary>
	private void GestionaOrdenDeslumbraBicho(TOrdenUsuario pOrdenUsuario)
	{
		this.m_pBichoADeslumbrar = pOrdenUsuario.u.pBicho;
		if (this.m_pBichoADeslumbrar == null)
		{
			this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
		else
		{
			this.m_pComporUsuario.ActivaIniciativaPropia(true);
			TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
			tDescriptorPosicion.DP_NULL();
			tDescriptorPosicion.Posicion = this.m_pBichoADeslumbrar.GetPos();
			tDescriptorPosicion.pSector = this.m_pBichoADeslumbrar.GetSector();
			this.m_pComporUsuario.EncaraHaciaPosicion(tDescriptorPosicion);
			this.m_Estado = CAUDeslumbrar.TEstado.GIRANDO;
		}
	}

	private void LiberaVars()
	{
	}

	private void Run_Girando()
	{
		CGestorMovimiento.TEstadoEjec estadoMovimiento = this.m_pComporUsuario.GetEstadoMovimiento();
		// The action waits while the turn is still executing, then ends whatever its outcome. The
		// dazzle message is sent only if the turn completed and a mirror with info is still carried.
		if (estadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			return;
		}
		if (estadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			CBicho cBicho = this.m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_ESPEJO);
			if (cBicho != null)
			{
				TInfoEspejo infoEspecial = (TInfoEspejo)cBicho.GetInfoEspecial();
				if (infoEspecial != null)
				{
					this.m_pBichoADeslumbrar.RecibeMensaje(250, new MsgTypeContainer(infoEspecial.iTicksDeslumbrado));
				}
			}
		}
		this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
	}

	private enum TEstado
	{
		INACTIVO,
		GIRANDO
	}
}
