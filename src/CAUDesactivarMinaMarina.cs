/// <summary>
/// Moves the character to a sea mine, turns it to face the mine and plays sequence 656 on it,
/// through a state machine that Run steps once per tick. An order naming the mine starts the
/// approach. Each stage checks Misc.CompruebaPuedeSoltarMinaSub through puedoDesactivar, and the
/// action ends if that check fails. The mine gets message 126 when it is claimed, 125 when it is
/// left during the sequence and 127 when it is left before that. Serialise saves the state, the
/// mine pointer and the claim flag, so a loaded game resumes mid-approach.
/// </summary>
public class CAUDesactivarMinaMarina : CAcUsuario
{
	private CAUDesactivarMinaMarina.eEstado m_uEstado;
	private CBicho m_pMina;
	/// <summary>
	/// True from the moment message 126 is sent to m_pMina until BorraVars runs. It decides whether
	/// a mine left before the sequence stage is sent message 127.
	/// </summary>
	private bool m_bDesactivando;

	public CAUDesactivarMinaMarina()
	{
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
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
		CAUDesactivarMinaMarina.eEstado uEstado = this.m_uEstado;
		switch (uEstado)
		{
			case CAUDesactivarMinaMarina.eEstado.E_YENDO:
				{
					this.runYendo();
					break;
				}
			case CAUDesactivarMinaMarina.eEstado.E_GIRANDO:
				{
					this.runGirando();
					break;
				}
			case CAUDesactivarMinaMarina.eEstado.E_DESACTIVANDO:
				{
					this.runDesactivando();
					break;
				}
		}
	}

	/// <summary>
	/// Returns false only for a non-null order with an unhandled verb, so a null order counts as
	/// accepted. V_BUCEA_SEGUN_TECLADO is accepted without changing anything, which keeps the
	/// current approach or sequence running.
	/// </summary>
	public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		bool aceptada = true;
		if (pOrdenUsuario != null)
		{
			TOrdenUsuario.Verbo.Val verbo = pOrdenUsuario.m_Verbo;
			switch (verbo)
			{
				case TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_TECLADO:
					{
						break;
					}
				case TOrdenUsuario.Verbo.Val.V_PARA_BUCEAR:
				case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
					{
						this.ordenDejarDeIr(pOrdenUsuario);
						break;
					}
				default:
					{
						if (verbo != TOrdenUsuario.Verbo.Val.V_DESACTIVA_MINA_MARINA)
						{
							aceptada = false;
							break;
						}
						else
						{
							this.ordenDesactivaMinaMarina(pOrdenUsuario);
							break;
						}
					}
			}
		}
		return aceptada;
	}

	public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
	{
		this.RecibeOrdenUsuario(pOrdenUsuario);
	}

	/// <summary>
	/// For ACTIVACION_DE_OTRA_ACCION only the frames of sequence 656 are activated, and the
	/// sequence and movement are left alone. Any other nonzero motive removes the sequence and
	/// stops movement. The mine is then released: it gets 125 if the sequence stage was reached, or
	/// 127 if it was only claimed. The release must happen before BorraVars, because that clears
	/// m_pMina and the flag.
	/// </summary>
	public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
	{
		if (motivo != 0)
		{
			if (motivo != TMotivoDesactivacion.ACTIVACION_DE_OTRA_ACCION)
			{
				this.m_pComporUsuario.QuitaSecuencia();
				this.m_pComporUsuario.Para();
			}
			else
			{
				this.m_pComporUsuario.ActivaFramesRepresentativos(656u);
			}
		}
		if (this.m_uEstado != CAUDesactivarMinaMarina.eEstado.E_DESACTIVANDO)
		{
			if (this.m_bDesactivando)
			{
				this.m_pMina.RecibeMensaje(127, this.m_pBicho);
			}
		}
		else
		{
			this.m_pMina.RecibeMensaje(125, this.m_pBicho);
		}
		this.m_pComporUsuario.ActivaIniciativaPropia(false);
		this.BorraVars();
	}

	public override bool CompruebaEstasActiva()
	{
		return this.m_uEstado != CAUDesactivarMinaMarina.eEstado.E_INACTIVO;
	}

	public override bool CompruebaPuedesSerDesactivada()
	{
		return true;
	}

	public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
	{
		if (this.m_pBicho != null && this.m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
		{
			pInfoAliado.FlagsPuedeUsar.Set(0x20000);
		}
	}

	public override IdAU.Val GetId()
	{
		return IdAU.Val.ID_AU_DESACTIVAR_MINA_MARINA;
	}

	/// <summary>
	/// When reading, the fields are cleared first, so if the base read leaves IsOk false the action
	/// stays inactive instead of keeping state from before the load.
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
			this.m_uEstado = (CAUDesactivarMinaMarina.eEstado)_pRW.savType((byte)this.m_uEstado);
			this.m_pMina = _pRW.savPtr(this.m_pMina);
			this.m_bDesactivando = _pRW.savType(this.m_bDesactivando);
		}
		return 0;
	}

	/// <summary>
	/// While the sequence runs, the mine is re-checked every tick. Once the animation stops
	/// executing, the action ends whatever the outcome. The state is still E_DESACTIVANDO at that
	/// point, so the mine gets message 125.
	/// </summary>
	private void runDesactivando()
	{
		if (this.m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
		{
			if (this.m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO)
			{
				this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
			else
			{
				this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
		else
		{
			if (!this.puedoDesactivar())
			{
				this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
			}
		}
	}

	private void runGirando()
	{
		if (this.m_pComporUsuario.GetEstadoMovimiento() != CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
			this.ordenDesactivar();
		}
	}

	/// <summary>
	/// STE_CUMPLIDO moves on to the turn and STE_FALLADO ends the action. While the approach is
	/// executing the mine is re-checked; any other movement state just waits.
	/// </summary>
	private void runYendo()
	{
		CGestorMovimiento.TEstadoEjec estadoMovimiento = this.m_pComporUsuario.GetEstadoMovimiento();
		switch (estadoMovimiento)
		{
			case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
				{
					if (!this.puedoDesactivar())
					{
						this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
						break;
					}
					else
					{
						break;
					}
				}
			case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
				{
					this.ordenGirar();
					break;
				}
			case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
				{
					this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
					break;
				}
		}
	}

	private void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
	{
		this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
	}

	/// <summary>
	/// The new mine is written to m_pMina before puedoDesactivar, because the check reads that
	/// field. On failure the previous mine is restored, so IniciaDesactivacion releases the mine
	/// that was really claimed. Repeating the order for the mine already in E_DESACTIVANDO changes
	/// nothing.
	/// </summary>
	private void ordenDesactivaMinaMarina(TOrdenUsuario pOrdenUsuario)
	{
		bool mismaMina = false;
		CBicho pBicho = this.m_pMina;
		this.m_pMina = pOrdenUsuario.u.pBicho;
		if (!this.puedoDesactivar())
		{
			this.m_pMina = pBicho;
			this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
		else
		{
			if (this.m_uEstado == CAUDesactivarMinaMarina.eEstado.E_DESACTIVANDO)
			{
				if (pBicho != null)
				{
					if (pBicho == this.m_pMina)
					{
						mismaMina = true;
					}
					else
					{
						this.m_pComporUsuario.QuitaSecuencia();
					}
				}
			}
			// Example: in E_YENDO toward mine A with the flag set, an order for mine B sends 127
			// to A and resets the state. Then the character goes to B, and B gets 126 if
			// VeteABicho returns 0.
			if (!mismaMina)
			{
				// A previously handled mine is told it is no longer handled before the new one is claimed.
				if (pBicho != null && pBicho != this.m_pMina)
				{
					if (this.m_uEstado == CAUDesactivarMinaMarina.eEstado.E_DESACTIVANDO)
					{
						pBicho.RecibeMensaje(125, this.m_pBicho);
					}
					else if (this.m_bDesactivando)
					{
						pBicho.RecibeMensaje(127, this.m_pBicho);
					}
					this.m_bDesactivando = false;
					this.m_uEstado = CAUDesactivarMinaMarina.eEstado.E_INACTIVO;
				}
				bool correr = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
				CGestorEstadosLogicos.TEstadoLogico estadoLogicoMasAdecuadoParaMoverse = this.m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
				if (this.m_pComporUsuario.VeteABicho(this.m_pMina, correr, estadoLogicoMasAdecuadoParaMoverse, TTipoUso.USO_APROXIMAR) == 0)
				{
					this.m_pMina.RecibeMensaje(126, this.m_pBicho);
					this.m_pComporUsuario.ActivaIniciativaPropia(true);
					this.m_bDesactivando = true;
					this.m_uEstado = CAUDesactivarMinaMarina.eEstado.E_YENDO;
				}
				else
				{
					this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
				}
			}
		}
	}

	/// <summary>
	/// The heading comes from the x and y components of the vector from the character to the mine.
	/// The state changes to E_GIRANDO only once that turn has been issued.
	/// </summary>
	private void ordenGirar()
	{
		if (!this.puedoDesactivar())
		{
			this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
		else
		{
			TVector3 tVector3 = new TVector3();
			GlobalMembers.SubVector(ref tVector3, this.m_pMina.GetPos(), this.m_pBicho.GetPos());
			TAngulo tAngulo = new TAngulo();
			tAngulo.SetFromVector(tVector3.x, tVector3.y);
			this.m_pComporUsuario.GiraSobreMundo(tAngulo);
			this.m_uEstado = CAUDesactivarMinaMarina.eEstado.E_GIRANDO;
		}
	}

	private void ordenDesactivar()
	{
		if (!this.puedoDesactivar())
		{
			this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
		}
		else
		{
			this.m_pComporUsuario.PonSecuencia(656u);
			this.m_uEstado = CAUDesactivarMinaMarina.eEstado.E_DESACTIVANDO;
		}
	}

	private bool puedoDesactivar()
	{
		return Misc.CompruebaPuedeSoltarMinaSub(this.m_pMina, this.m_pBicho);
	}

	private void BorraVars()
	{
		this.m_uEstado = CAUDesactivarMinaMarina.eEstado.E_INACTIVO;
		this.m_pMina = null;
		this.m_bDesactivando = false;
	}

	private void LiberaVars()
	{
	}

	private enum eEstado
	{
		E_INACTIVO,
		E_YENDO,
		E_GIRANDO,
		E_DESACTIVANDO
	}
}
