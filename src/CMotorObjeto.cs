/*
 * A motor for objects that never move in a straight line but can turn in place. Init reads the
 * turn limits from configuration, and PostInit copies the bicho's sector and angle into the
 * pending state. After that, Gira sets a target angle and enters the turning state, which sets
 * flag bit 1. While that bit is set, each Run steps the pending angle toward the target. It then
 * checks the pending state against sector rules and other bichos' collision volumes, and either
 * commits it to the bicho or ends the turn as failed.
 */
using UnityEngine;

public class CMotorObjeto : CMotor
{
	public override int Init(CMsb pMsb, CBicho pBicho)
	{
		int result = 1;
		// End runs first so that a motor that is initialised again drops its old state before
		// BorraVars resets every field.
		End();
		this.BorraVars();
		// The base returns 0 on success. On failure this method returns 1 and undoes the partial
		// setup.
		if (base.Init(pMsb, pBicho) == 0)
		{
			// Both configuration values are in degrees. VELANGULARMAX defaults to 45 and
			// ACELANGULAR defaults to 5 when the key is missing.
			CMsb cmsb = pMsb.FindKey("VELANGULARMAX");
			if (cmsb != null)
			{
				this.m_VelAngMax = TAngulo.MakeAnguloGrados(cmsb.GetFloat());
			}
			else
			{
				this.m_VelAngMax = TAngulo.MakeAnguloGrados(45f);
			}
			CMsb cmsb2 = pMsb.FindKey("ACELANGULAR");
			if (cmsb2 != null)
			{
				this.m_AcelAngMax = TAngulo.MakeAnguloGrados(cmsb2.GetFloat());
			}
			else
			{
				this.m_AcelAngMax = TAngulo.MakeAnguloGrados(5f);
			}
			this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
			this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_SIN_HACER_NADA);
			this.m_uTipoMotor = 4u;
			result = 0;
		}
		else
		{
			this.LiberaVars();
			base.End();
		}
		return result;
	}

	public override void End()
	{
		if (IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override bool IsOk()
	{
		return base.IsOk();
	}

	public override void Run()
	{
		// Flag bit 1 is set only by SetEstado(STIN_GIRANDO), so a motor that is idle, dead, done
		// or failed skips this block.
		if ((this.GetFlags() & 1u) != 0u)
		{
			if (this.m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				// While the bicho is inside a habitáculo the turn is dropped. The internal state
				// is left unchanged.
				this.DesactivaFlags(1u);
			}
			else
			{
				this.CalculaNuevoEstadoEstaticoDinamico();
				// The stepped angle is committed only if the sector is valid and no other bicho
				// blocks it. Otherwise a turn in progress becomes STIN_FALLADO.
				if (this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico) && !this.OtrosBichosImpidenMoverme(this.m_EstadoEstaticoDinamico))
				{
					this.ConfirmaEstaticoDinamico();
				}
				else
				{
					this.AnulaEstaticoDinamico();
				}
			}
		}
		base.Run();
	}

	public override void Para()
	{
		// State value 1 is STIN_MUERTO. Every command in this class is ignored once the motor is
		// dead.
		if (this.m_uEstado != 1u)
		{
			this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_SIN_HACER_NADA);
			this.SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
		}
	}

	public override bool Transfer(TSector pSector, TVector3 Pos, TAngulo Ang, bool bChequeaFisica = true, CBicho.TEstadoFisico EstFisDest = CBicho.TEstadoFisico.FST_NINGUNO)
	{
		bool result = false;
		if (this.m_uEstado != 1u)
		{
			this.m_EstadoEstaticoDinamico.Posicion = Pos;
			this.m_EstadoEstaticoDinamico.pSector = pSector;
			this.m_EstadoEstaticoDinamico.Ang.CopyFrom(Ang);
			// When bChequeaFisica is false the sector check is skipped and the transfer always
			// succeeds. STIN_PUNTOALCANZADO also reports ST_CUMPLIDO through SetEstado.
			if (!bChequeaFisica || this.PosicionEnMapaEsLegal(this.m_EstadoEstaticoDinamico))
			{
				this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_PUNTOALCANZADO);
				this.m_pBicho.Transfer(Pos, pSector, Ang);
				result = true;
			}
			else
			{
				this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_FALLADO);
				result = false;
			}
		}
		return result;
	}

	public override bool Teleport(TSector pSector, TVector3 Pos, TAngulo Ang, bool b = true)
	{
		return this.Transfer(pSector, Pos, Ang, b, CBicho.TEstadoFisico.FST_NINGUNO);
	}

	public override void SetVelGiro(TAngulo VelAng)
	{
		this.m_VelAngDeseada.CopyFrom(VelAng);
	}

	public override void Gira(TAngulo Ang)
	{
		if (this.m_uEstado != 1u)
		{
			TAngulo angulo = this.m_pBicho.GetAngulo();
			angulo = angulo.GetDistancia(Ang);
			// A target less than 1 degree away counts as already reached, so no turn is started.
			if (angulo.EsMenorQue(TAngulo.MakeAnguloGrados(1f)))
			{
				this.m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_ANDANDO);
				this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_PUNTOALCANZADO);
				this.SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
				return;
			}
			this.m_AngDeseado.CopyFrom(Ang);
			this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_GIRANDO);
			this.SetEstadoPublico(CMotor.TEstado.ST_EJECUTANDO);
		}
	}

	public override void Pausa()
	{
		// Value 5 is STIN_PAUSADO. Skipping it stops a second pause from overwriting the saved
		// state with PAUSADO itself.
		if (this.m_uEstado != 1u && this.m_uEstado != 5u)
		{
			this.m_uEstadoPausa = this.m_uEstado;
			this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_PAUSADO);
		}
	}

	public override void Despausa()
	{
		if (this.m_uEstado != 1u && this.m_uEstado == 5u)
		{
			// The saved state is assigned directly, not through SetEstado. Pausing did not clear
			// flag bit 1, so an interrupted turn picks up again on the next Run.
			this.m_uEstado = this.m_uEstadoPausa;
		}
	}

	public override void BorraFisica()
	{
		if (this.m_uEstado != 1u)
		{
			this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_SIN_HACER_NADA);
			this.SetEstadoPublico(CMotor.TEstado.ST_SIN_HACER_NADA);
		}
	}

	public override void Muerete()
	{
		if (this.m_uEstado != 1u)
		{
			// Flag bit 2 is set only here, when the motor dies.
			this.ActivaFlags(2u);
			this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_MUERTO);
			this.SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
			this.SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
		}
	}

	public override TVector2 GetVecVel()
	{
		// Objects have no linear motion, so the linear velocity and speed always read as zero.
		return TVector2.Zero;
	}

	public override float GetVelDeseada()
	{
		return 0f;
	}

	public override TAngulo GetAngDeseado()
	{
		return this.m_AngDeseado;
	}

	public override TAngulo GetVelAng()
	{
		return this.m_VelAngActual;
	}

	public override TAngulo GetVelAngDeseada()
	{
		return this.m_VelAngDeseada;
	}

	public override bool TengoIniciativaMovimiento()
	{
		bool result = true;
		CMotorObjeto.TEstadoInterno teStadoInterno = (CMotorObjeto.TEstadoInterno)this.m_uEstado;
		// Only STIN_GIRANDO and STIN_SOLO_SIENDO_IMPULSADO return true. The range 4..6 also covers
		// STIN_PAUSADO.
		if (teStadoInterno == CMotorObjeto.TEstadoInterno.STIN_SIN_HACER_NADA || teStadoInterno == CMotorObjeto.TEstadoInterno.STIN_MUERTO)
		{
			result = false;
		}
		else if (teStadoInterno >= CMotorObjeto.TEstadoInterno.STIN_PUNTOALCANZADO && teStadoInterno <= CMotorObjeto.TEstadoInterno.STIN_FALLADO)
		{
			result = false;
		}
		return result;
	}

	public override bool EstaPausado()
	{
		return this.m_uEstado == 5u;
	}

	/// <summary>
	/// Impulses have no effect on objects, and ImpulsoAsumible always refuses them.
	/// </summary>
	public override void RecibeImpulso(TImpulso Impulso)
	{
	}

	protected override bool ImpulsoAsumible(TEstadoEstaticoDinamico EstEstDin)
	{
		return false;
	}

	protected override void LimpiaImpulsos()
	{
	}

	public override void PostInit()
	{
		if (this.IsOk())
		{
			this.m_EstadoEstaticoDinamico.pSector = this.m_pBicho.GetSector();
			this.m_EstadoEstaticoDinamico.Ang.CopyFrom(this.m_pBicho.GetAngulo());
			this.m_EstadoEstaticoDinamico.VelAng = TAngulo.c_ZeroAng;
			this.m_VelAngActual.SetGrados(0f);
			// The old-state copy starts equal to the pending state, so both describe the bicho's
			// starting orientation.
			this.m_AntiguoEstEstDin.CopyFrom(this.m_EstadoEstaticoDinamico);
		}
	}

	public void SetEstado(CMotorObjeto.TEstadoInterno Estado)
	{
		this.m_uEstado = (uint)Estado;
		// SetEstado is the only place that sets or clears flag bit 1, which gates the work done in
		// Run. The end states also publish ST_CUMPLIDO or ST_FALLADO.
		switch (Estado)
		{
		case CMotorObjeto.TEstadoInterno.STIN_SIN_HACER_NADA:
			this.DesactivaFlags(1u);
			break;
		case CMotorObjeto.TEstadoInterno.STIN_MUERTO:
			this.DesactivaFlags(1u);
			break;
		case CMotorObjeto.TEstadoInterno.STIN_GIRANDO:
			this.ActivaFlags(1u);
			break;
		case CMotorObjeto.TEstadoInterno.STIN_SOLO_SIENDO_IMPULSADO:
		case CMotorObjeto.TEstadoInterno.STIN_PAUSADO:
			break;
		case CMotorObjeto.TEstadoInterno.STIN_PUNTOALCANZADO:
			this.DesactivaFlags(1u);
			this.SetEstadoPublico(CMotor.TEstado.ST_CUMPLIDO);
			break;
		case CMotorObjeto.TEstadoInterno.STIN_FALLADO:
			this.DesactivaFlags(1u);
			this.SetEstadoPublico(CMotor.TEstado.ST_FALLADO);
			break;
		default:
			break;
		}
	}

	private int MiSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// On load the sector-criteria delegate is rebuilt, because it is not among the saved
			// fields.
			this.m_pFCriterioSectorValido = new FN_SECTOR_CRITERIA(CMotorObjeto.CondicionesValidezSectoresObjeto);
		}
		return 0;
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// When loading, fields are cleared first, so any value that is not in the stream
			// starts from its reset state.
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (this.IsOk())
		{
			// Reads and writes share this exact order. Adding or reordering a field changes the
			// save layout.
			this.m_uEstado = _pRW.savType(this.m_uEstado);
			this.m_uEstadoPausa = _pRW.savType(this.m_uEstadoPausa);
			this.m_EstadoEstaticoDinamico.Serialise(_pRW);
			this.m_AntiguoEstEstDin.Serialise(_pRW);
			this.m_AngDeseado = _pRW.savType(this.m_AngDeseado);
			this.m_VelAngMax = _pRW.savType(this.m_VelAngMax);
			this.m_VelAngDeseada = _pRW.savType(this.m_VelAngDeseada);
			this.m_VelAngActual = _pRW.savType(this.m_VelAngActual);
			this.m_AcelAngMax = _pRW.savType(this.m_AcelAngMax);
			this.MiSav(_pRW);
		}
		return 0;
	}

	protected override bool BichoImpideMoverme(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho)
	{
		return this.OtroBichoColisionaMiMovimiento(EstEstDin, pOtroBicho, pOtroBicho.GetPos(), pOtroBicho.GetAngulo());
	}

	public override bool OtroBichoColisionaMiMovimiento(TEstadoEstaticoDinamico EstEstDin, CBicho pOtroBicho, TVector3 PosicionOtro, TAngulo AnguloOtro)
	{
		CVolColision volColision = pOtroBicho.GetVolColision();
		// A collision is possible only if both bichos are on the same map, the other has a
		// collision volume, and its collision type is lower than this bicho's. The pending
		// position must also lie inside the other's volume.
		bool colisiona = volColision != null && pOtroBicho.GetSector() != null && this.m_pBicho.GetSector() != null && object.ReferenceEquals(pOtroBicho.GetSector().GetMapa(), this.m_pBicho.GetSector().GetMapa()) && pOtroBicho.GetTipoColision() < this.m_pBicho.GetTipoColision() && CVolColision.SiIntersecaPuntualConVolumen(EstEstDin.Posicion, volColision, PosicionOtro, AnguloOtro);
		if (colisiona)
		{
			float techo = EstEstDin.Posicion.z + this.m_pBicho.GetVolColision().GetAltura();
			float techoOtro = PosicionOtro.z + volColision.GetAltura();
			// This is a vertical overlap test. For example, my base at z=0 with height 2 gives a
			// top of 2. Another bicho at z=3 is above that top, so there is no collision.
			bool sinSolape = EstEstDin.Posicion.z > techoOtro || PosicionOtro.z > techo;
			colisiona = !sinSolape;
		}
		return colisiona;
	}

	protected override bool PosicionEnMapaEsLegal(TEstadoEstaticoDinamico EstEstDin)
	{
		// The check looks at the motor's own pending sector, not at the argument. All callers in
		// this class pass m_EstadoEstaticoDinamico.
		return this.m_EstadoEstaticoDinamico.pSector != null && CMotorObjeto.CondicionesValidezSectoresObjeto(this.m_EstadoEstaticoDinamico.pSector);
	}

	public override bool OtrosBichosImpidenMoverme(TEstadoEstaticoDinamico EstEstDin)
	{
		return base.OtrosBichosImpidenTeleportarme(EstEstDin);
	}

	protected override TEstadoEstaticoDinamico GetpEstadoEstaticoDinamico()
	{
		return this.m_EstadoEstaticoDinamico;
	}

	private void ConfirmaEstaticoDinamico()
	{
		CMotorObjeto.TEstadoInterno teStadoInterno = (CMotorObjeto.TEstadoInterno)this.m_uEstado;
		if (teStadoInterno == CMotorObjeto.TEstadoInterno.STIN_GIRANDO)
		{
			// Reaching the target is tested on the already stepped pending angle. The angle is
			// committed to the bicho even when the turn ends in this same call.
			if (this.m_EstadoEstaticoDinamico.Ang.GetDistancia(this.m_AngDeseado).GetGrados() < 1f)
			{
				this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_PUNTOALCANZADO);
			}
			this.ConfirmaEstaticoDinamicoAngular(this.m_EstadoEstaticoDinamico);
		}
	}

	protected override void ConfirmaEstaticoDinamicoAngular(TEstadoEstaticoDinamico EstEstDin)
	{
		// The current angular velocity is updated only on commit, so the acceleration in
		// CalculaGiro builds only from steps that were accepted.
		this.m_VelAngActual.CopyFrom(this.m_EstadoEstaticoDinamico.VelAng);
		this.m_pBicho.SetAngulo(this.m_EstadoEstaticoDinamico.Ang);
	}

	private void AnulaEstaticoDinamico()
	{
		CMotorObjeto.TEstadoInterno teStadoInterno = (CMotorObjeto.TEstadoInterno)this.m_uEstado;
		if (teStadoInterno == CMotorObjeto.TEstadoInterno.STIN_GIRANDO)
		{
			this.SetEstado(CMotorObjeto.TEstadoInterno.STIN_FALLADO);
		}
	}

	private void CalculaGiro()
	{
		// The velocity changes by m_AcelAngMax per call until it is within 10 degrees of the
		// desired velocity, then takes that value. For example, from 0 toward 45 it goes to 5,
		// then 10, and so on, until 40, after which it jumps to 45.
		TAngulo a = this.m_VelAngActual.GetDistancia(this.m_VelAngDeseada);
		if (a.GetGrados() > 10f)
		{
			if (this.m_VelAngActual.SentidoPositivoMasCercano(this.m_VelAngDeseada))
			{
				this.m_EstadoEstaticoDinamico.VelAng.SetSuma(this.m_VelAngActual, this.m_AcelAngMax);
			}
			else
			{
				this.m_EstadoEstaticoDinamico.VelAng.SetResta(this.m_VelAngActual, this.m_AcelAngMax);
			}
		}
		else
		{
			this.m_EstadoEstaticoDinamico.VelAng.CopyFrom(this.m_VelAngDeseada);
		}
		a = this.m_pBicho.GetAngulo();
		a = a.GetDistancia(this.m_AngDeseado);
		// If the remaining angle is larger than one step, the angle advances by one step in the
		// direction SentidoPositivoMasCercano chooses. Otherwise it lands exactly on the target
		// with zero velocity. For example, with 30 degrees left and a step of 5, the angle moves
		// 5.
		if (a.EsMayorQue(this.m_EstadoEstaticoDinamico.VelAng))
		{
			a = this.m_pBicho.GetAngulo();
			if (a.SentidoPositivoMasCercano(this.m_AngDeseado))
			{
				this.m_EstadoEstaticoDinamico.Ang.SetSuma(this.m_pBicho.GetAngulo(), this.m_EstadoEstaticoDinamico.VelAng);
				return;
			}
			this.m_EstadoEstaticoDinamico.Ang.SetResta(this.m_pBicho.GetAngulo(), this.m_EstadoEstaticoDinamico.VelAng);
			return;
		}
		else
		{
			this.m_EstadoEstaticoDinamico.VelAng.SetGrados(0f);
			this.m_EstadoEstaticoDinamico.Ang.Set(this.m_AngDeseado);
		}
	}

	protected virtual void CalculaNuevoEstadoEstaticoDinamico()
	{
		CMotorObjeto.TEstadoInterno teStadoInterno = (CMotorObjeto.TEstadoInterno)this.m_uEstado;
		if (teStadoInterno == CMotorObjeto.TEstadoInterno.STIN_GIRANDO)
		{
			this.CalculaGiro();
		}
	}

	private void BorraVars()
	{
		this.m_uEstado = 0u;
		this.m_uEstadoPausa = 0u;
		base.BorraEstadoEstaticoDinamico(this.m_EstadoEstaticoDinamico);
		base.BorraEstadoEstaticoDinamico(this.m_AntiguoEstEstDin);
		this.m_AngDeseado.SetZero();
		this.m_VelAngMax.SetZero();
		this.m_VelAngActual.SetZero();
		this.m_AcelAngMax.SetZero();
		// The desired turn speed is reset to 45 degrees rather than zero, so Gira can rotate
		// without a prior SetVelGiro call.
		this.SetVelGiro(TAngulo.MakeAnguloGrados(45f));
	}

	private void LiberaVars()
	{
	}

	private static bool CondicionesValidezSectoresObjeto(TSector pSector)
	{
		// A sector is valid for an object if it is transitable or has a farola, and it is not
		// marked as soon to become impassable.
		return (pSector.EsTransitable() || pSector.TieneFarola()) && !pSector.EsProximamenteIntransitable();
	}

	private const float VELOCIDAD_ANGULAR_MAX_DEFECTO = 45f;

	private const float ACELERACION_ANGULAR_MAX_DEFECTO = 5f;

	private const float UMBRAL_CERCANIA_ANGULO = 1f;

	/// <summary>
	/// This holds a TEstadoInterno value stored as uint. It is saved as is and compared against raw
	/// numbers elsewhere in this class.
	/// </summary>
	private uint m_uEstado;

	private uint m_uEstadoPausa;

	private TAngulo m_AngDeseado;

	private TAngulo m_VelAngMax;

	private TAngulo m_VelAngDeseada;

	private TAngulo m_VelAngActual;

	private TAngulo m_AcelAngMax;

	/// <summary>
	/// The pending, not yet committed state is built by CalculaGiro and Transfer and then checked
	/// before it is applied to the bicho.
	/// </summary>
	private TEstadoEstaticoDinamico m_EstadoEstaticoDinamico = new TEstadoEstaticoDinamico();

	private TEstadoEstaticoDinamico m_AntiguoEstEstDin = new TEstadoEstaticoDinamico();

	/// <summary>
	/// The numeric order matters: TengoIniciativaMovimiento tests the range
	/// STIN_PUNTOALCANZADO..STIN_FALLADO, and other methods compare against 1 and 5.
	/// </summary>
	public enum TEstadoInterno : int
	{
		STIN_SIN_HACER_NADA,
		STIN_MUERTO,
		STIN_GIRANDO,
		STIN_SOLO_SIENDO_IMPULSADO,
		STIN_PUNTOALCANZADO,
		STIN_PAUSADO,
		STIN_FALLADO
	}
}
