/*
 * Scripts a seaplane escape in the "EXTERIOR" scenario as a tick-driven state machine with five
 * states: waiting for EmpiezaHuida, starting the four propeller engines, manoeuvring on the water,
 * flying away, and finished. Run dispatches on m_uEstado every tick, then updates sounds and
 * animators. The plane, wing, shadow and propeller animations are created only when the escape
 * order arrives, so until then the animators and sounds do nothing. Each state hands over by
 * setting m_uEstado, and HaTerminado launches a "CHAC" intendencia event once state 4 is reached.
 * Save and load exchange the whole state, animations included.
 */
using System;
using UnityEngine;

public class CChumi_HuidaHidroavion : CChuminada
{
	public CChumi_HuidaHidroavion()
	{
	}

	/// <summary>
	/// The defaults give 250 ticks of movement on the water and 400 ticks of flight. Returns 0 on
	/// success and 1 on failure; when init fails, the base part is ended again.
	/// </summary>
	public virtual int Init(uint _uTicksRetroceder = 250u, uint _uTicksAvanzar = 400u)
	{
		this.End();
		this.BorraVars();
		this.m_uTicksRetroceder = _uTicksRetroceder;
		this.m_uTicksAvanzar = _uTicksAvanzar;
		bool bFalloBase = base.Init() == 1;
		if (!bFalloBase)
		{
			this.m_bOk = this.init();
			if (!this.m_bOk)
			{
				base.End();
			}
		}
		bool bOk = this.m_bOk;
		int result;
		if (bOk)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override void Run()
	{
		// The codes are 0 waiting, 1 starting engines, 2 manoeuvring, 3 flying. State 4 has no
		// case, so once there only sounds and animators keep running.
		switch (this.m_uEstado)
		{
		case 0u:
			this.run_esperando_orden_huir();
			break;
		case 1u:
			this.run_encendiendo_motores();
			break;
		case 2u:
			this.run_maniobrando();
			break;
		case 3u:
			this.run_volando();
			break;
		}
		this.run_sonidos();
		this.run_animadores();
	}

	public override void Draw(CRenderContext _pRC)
	{
		// Drawing is attempted only while flying. The render context is clipped to the selected
		// world viewer's rectangle, and Init returning 1 means failure.
		if (this.m_uEstado == 3u)
		{
			CVentanaVisorMundo visorMundoSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
			if (visorMundoSeleccionado != null)
			{
				CRenderContext crenderContext = new CRenderContext();
				if (crenderContext.Init(_pRC, visorMundoSeleccionado.GetRectVisorMundo()) != 1)
				{
					this.draw_hidroavion_a_pelo(crenderContext);
				}
			}
		}
	}

	public override bool HaTerminado()
	{
		// Every call made while in state 4 launches the event again, not just the first.
		bool bTerminado = this.m_uEstado == 4u;
		if (bTerminado)
		{
			CIntendencia intendencia = Globals.g_pMundo.GetIntendencia();
			if (intendencia != null)
			{
				intendencia.LanzarEvento(Base.STR2FLI('C', 'H', 'A', 'C'));
			}
		}
		return bTerminado;
	}

	public void LiberaVars()
	{
		// Only the animation references are dropped; spin speeds, timers and positions are kept.
		for (uint uHelice = 0u; uHelice < 4u; uHelice += 1u)
		{
			this.m_aHelices[(int)((UIntPtr)uHelice)].pAnim = null;
		}
		this.m_pAnimHidroavion = null;
		this.m_pAnimAlaHidroavion = null;
		this.m_pAnimSombraHidroavion = null;
	}

	public void BorraVars()
	{
		// init later replaces this -1 with the id of the "EXTERIOR" scenario.
		this.m_iEscenario = -1;
		this.m_bEmpezarHuida = false;
		this.m_uEstado = 0u;
		this.m_uPrimerSonidoArranque = 0u;
		this.m_uSonidoMarcha = 0u;
		this.m_pAnimHidroavion = null;
		this.m_pAnimAlaHidroavion = null;
		this.m_pAnimSombraHidroavion = null;
		this.m_uNumTicksMovimiento = 0u;
		this.m_fAceleracion = 0f;
		this.m_vPosActual = TVector3.Zero;
		this.m_vVel = TVector3.Zero;
		this.m_vPosActual2D = TVector2.Zero;
		this.m_vVel2D = TVector2.Zero;
		for (uint uHelice = 0u; uHelice < 4u; uHelice += 1u)
		{
			this.m_aHelices[(int)((UIntPtr)uHelice)].fVelGiro = 0f;
			this.m_aHelices[(int)((UIntPtr)uHelice)].pAnim = null;
			this.m_aHelices[(int)((UIntPtr)uHelice)].uTicksEncendido = 0u;
			this.m_aHelices[(int)((UIntPtr)uHelice)].bEncendido = false;
			this.m_aHelices[(int)((UIntPtr)uHelice)].vPos = TVector3.Zero;
			this.m_aHelices[(int)((UIntPtr)uHelice)].vPos2D = TVector2.Zero;
		}
	}

	public void EnciendeMotores()
	{
	}

	/// <summary>
	/// This only sets the flag; the waiting state checks it on the next Run and builds the
	/// animations then.
	/// </summary>
	public void EmpiezaHuida()
	{
		this.m_bEmpezarHuida = true;
	}

	private bool init()
	{
		this.m_iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName("EXTERIOR");
		this.m_uEstado = 0u;
		this.m_vPosActual.x = 742f;
		this.m_vPosActual.y = 2200f;
		this.m_vPosActual.z = 0f;
		this.m_vPosActual2D.x = 1000f;
		this.m_vPosActual2D.y = -400f;
		// The ground velocity is the unit vector from (742,2200) to (534,1952) scaled by -4, so it
		// points the opposite way. The difference (-208,-248) has length about 323.7, giving
		// roughly (2.57, 3.06, 0) per tick at full acceleration.
		GlobalMembers.SubVector(ref this.m_vVel, new TVector3(534f, 1952f, 0f), new TVector3(742f, 2200f, 0f));
		GlobalMembers.NormalizeVector(ref this.m_vVel);
		GlobalMembers.ScaleVector(ref this.m_vVel, this.m_vVel, -4f);
		// The flying screen velocity is (431,421) minus (640,284) = (-209,137), length about
		// 249.9, scaled to 20: roughly (-16.7, 11.0) per tick.
		GlobalMembers.SubVector(ref this.m_vVel2D, new TVector2(431f, 421f), new TVector2(640f, 284f));
		GlobalMembers.NormalizeVector(ref this.m_vVel2D);
		GlobalMembers.ScaleVector(ref this.m_vVel2D, this.m_vVel2D, 20f);
		// A non-zero return from any preload fails init, and the || chain stops at the first
		// failure.
		bool bFalloSonido = PrimSonidos.PreloadSonido(Base.STR2FLI('A', 'R', 'R', 'H')) != 0 || PrimSonidos.PreloadSonido(Base.STR2FLI('L', 'M', 'P', 'D')) != 0 || PrimSonidos.PreloadSonido(Base.STR2FLI('L', 'M', 'M', 'O')) != 0 || PrimSonidos.PreloadSonido(Base.STR2FLI('L', 'M', 'M', 'O')) != 0;
		bool bOk;
		if (bFalloSonido)
		{
			bOk = false;
		}
		else
		{
			bOk = true;
		}
		if (!bOk)
		{
			this.LiberaVars();
		}
		return bOk;
	}

	private bool init_hidroavion()
	{
		bool bOk = false;
		TVector3 tvector = default(TVector3);
		// Every animation takes its heading from this same vector, so plane, wing, shadow and
		// propellers all face one direction.
		GlobalMembers.SubVector(ref tvector, new TVector3(534f, 1952f, 0f), new TVector3(742f, 2200f, 0f));
		TAngulo angulo = default(TAngulo);
		angulo.SetFromVector(tvector.x, tvector.y);
		CChumi_HuidaHidroavion.ChangeWaterShaders();
		this.m_pAnimHidroavion = new CAnm2D();
		// CAnm2D.Init returns 1 on failure. A failed animation is set to null and the later ones
		// are not attempted, so init_hidroavion returns false as soon as one is missing.
		if (this.m_pAnimHidroavion.Init(this.m_iEscenario, 4u, CChumi_HuidaHidroavion.avVolRenderAvion, 100f, "HIDROAVION_AGUA.AN2") != 1)
		{
			this.m_pAnimHidroavion.SetAngulo(angulo);
			this.m_pAnimHidroavion.SetPosicion(this.m_vPosActual, -1);
		}
		else
		{
			this.m_pAnimHidroavion = null;
		}
		bOk = (this.m_pAnimHidroavion != null);
		if (bOk)
		{
			this.m_pAnimAlaHidroavion = new CAnm2D();
			if (this.m_pAnimAlaHidroavion.Init(this.m_iEscenario, 4u, CChumi_HuidaHidroavion.avVolRenderAla, 100f, "HIDROAVION_AGUA_ALA.AN2") != 1)
			{
				this.m_pAnimAlaHidroavion.SetAngulo(angulo);
				this.m_pAnimAlaHidroavion.SetPosicion(this.m_vPosActual, -1);
			}
			else
			{
				this.m_pAnimAlaHidroavion = null;
			}
			bOk = (this.m_pAnimAlaHidroavion != null);
		}
		if (bOk)
		{
			this.m_pAnimSombraHidroavion = new CAnm2D();
			if (this.m_pAnimSombraHidroavion != null)
			{
				// The shadow uses a render height of 1 instead of 100, sits one unit below the
				// plane and is drawn as a preferred dynamic visual.
				if (this.m_pAnimSombraHidroavion.Init(this.m_iEscenario, 4u, CChumi_HuidaHidroavion.avVolRenderAvion, 1f, "HIDROAVION_SOMBRA_AGUA.AN2") != 1)
				{
					TVector3 pos = this.m_vPosActual;
					pos.z -= 1f;
					this.m_pAnimSombraHidroavion.SetAngulo(angulo);
					this.m_pAnimSombraHidroavion.SetPosicion(pos, -1);
					this.m_pAnimSombraHidroavion.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_PREFERENTE);
				}
				else
				{
					this.m_pAnimSombraHidroavion = null;
				}
			}
			bOk = (this.m_pAnimSombraHidroavion != null);
		}
		return bOk;
	}

	private bool init_helices()
	{
		bool bOk = true;
		CRandom crandom = new CRandom();
		crandom.Init("HUIDA_EN_HIDROAVION");
		uint uHelice = 0u;
		// The loop stops at the first propeller whose animation fails to load and returns false;
		// propellers already set up keep their animations.
		while (bOk && uHelice < 4u)
		{
			bOk = false;
			// THelice is a class, so thelice refers to the array element itself and the
			// assignments below update m_aHelices directly.
			CChumi_HuidaHidroavion.THelice thelice = this.m_aHelices[(int)((UIntPtr)uHelice)];
			CAnm2D canm2D = new CAnm2D();
			if (canm2D != null)
			{
				if (canm2D.Init(this.m_iEscenario, 4u, CChumi_HuidaHidroavion.avVolRenderHelice, 125f, "HIDROAVION_HELICE.AN2") != 1)
				{
					thelice.pAnim = canm2D;
					// Each propeller gets its own random start delay, which
					// run_encendiendo_motores counts down.
					thelice.uTicksEncendido = crandom.GetRandUnsigned(150u, 10u);
					thelice.vPos = CChumi_HuidaHidroavion.avPosicionesHelices[(int)((UIntPtr)uHelice)];
					thelice.vPos2D = CChumi_HuidaHidroavion.avHotSpotHelices2D[(int)((UIntPtr)uHelice)];
					// The 2D position is the hotspot's offset from (639,378) subtracted from the
					// screen start (1000,-400). For the first propeller: (639,378) minus (322,369)
					// is (317,9), then (1000,-400) minus (317,9) is (683,-409).
					GlobalMembers.SubVector(ref thelice.vPos2D, new TVector2(639f, 378f), CChumi_HuidaHidroavion.avHotSpotHelices2D[(int)((UIntPtr)uHelice)]);
					GlobalMembers.SubVector(ref thelice.vPos2D, new TVector2(1000f, -400f), thelice.vPos2D);
					TVector3 tvector = default(TVector3);
					GlobalMembers.SubVector(ref tvector, new TVector3(534f, 1952f, 0f), new TVector3(742f, 2200f, 0f));
					TAngulo angle = default(TAngulo);
					angle.SetFromVector(tvector.x, tvector.y);
					canm2D.SetAngulo(angle);
					canm2D.SetPosicion(thelice.vPos, -1);
					canm2D.GetSpriteInstance().SetDepthTesting(false);
					bOk = true;
				}
				else
				{
					canm2D = null;
				}
			}
			uHelice += 1u;
		}
		return bOk;
	}

	private bool init_particulas()
	{
		return true;
	}

	private void run_encendiendo_motores()
	{
		uint uAPlenaVelocidad = 0u;
		for (uint uHelice = 0u; uHelice < 4u; uHelice += 1u)
		{
			CChumi_HuidaHidroavion.THelice thelice = this.m_aHelices[(int)((UIntPtr)uHelice)];
			if (!thelice.bEncendido)
			{
				// A propeller waits out its delay, then plays the "ARRH" start sound at its
				// position and counts as switched on. Only the first sound id is kept, because
				// run_sonidos waits for that one to end.
				if (thelice.uTicksEncendido != 0u)
				{
					thelice.uTicksEncendido -= 1u;
				}
				else
				{
					uint uSonido = PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('A', 'R', 'R', 'H'), thelice.vPos, this.m_iEscenario, null, 1f);
					if (this.m_uPrimerSonidoArranque == 0u)
					{
						this.m_uPrimerSonidoArranque = uSonido;
					}
					thelice.bEncendido = true;
				}
			}
			else
			{
				// Once a propeller is on, its spin rises by 0.025 per tick until it reaches 4,
				// which takes 160 ticks. A propeller only counts as at full speed on the tick
				// after it gets there.
				if (thelice.fVelGiro >= 4f)
				{
					uAPlenaVelocidad += 1u;
				}
				else
				{
					thelice.fVelGiro += 0.025f;
				}
			}
		}
		// The state changes only when all four propellers are at full speed in the same pass.
		if (uAPlenaVelocidad == 4u)
		{
			this.m_uEstado = 2u;
		}
	}

	private void run_esperando_orden_huir()
	{
		// The && chain builds the plane animations first and the propellers only if those succeed.
		// If either fails, the state stays 0 and the whole attempt is repeated on the next Run
		// while the flag stays set.
		if (this.m_bEmpezarHuida && this.init_hidroavion() && this.init_helices())
		{
			this.m_uNumTicksMovimiento = this.m_uTicksRetroceder;
			this.m_uEstado = 1u;
		}
	}

	private void run_maniobrando()
	{
		// Acceleration grows by 0.01 per tick from 0 and is held at 1 once it passes 1. After
		// about 101 ticks the plane moves at the full m_vVel.
		if (this.m_fAceleracion > 1f)
		{
			this.m_fAceleracion = 1f;
		}
		else
		{
			this.m_fAceleracion += 0.01f;
		}
		if (this.ve_a_destino())
		{
			// After manoeuvring the sequence takes off and goes to the flying state.
			this.set_estado_volando();
		}
	}

	private void run_volando()
	{
		// Flying counts down m_uTicksAvanzar. On the tick the count reaches 0, the looped engine
		// sound stops and state 4 is set instead of moving.
		if (this.m_uNumTicksMovimiento != 0u)
		{
			this.m_uNumTicksMovimiento -= 1u;
			if (this.m_uNumTicksMovimiento == 0u)
			{
				PrimSonidos.StopSonidoFisicoBuclado(this.m_uSonidoMarcha);
				this.m_uEstado = 4u;
			}
			else
			{
				// Each tick shifts the plane and every propeller's screen position by the same
				// m_vVel2D, so their offsets from each other stay constant.
				GlobalMembers.AddVector(ref this.m_vPosActual2D, this.m_vPosActual2D, this.m_vVel2D);
				for (uint uHelice = 0u; uHelice < 4u; uHelice += 1u)
				{
					GlobalMembers.AddVector(ref this.m_aHelices[(int)((UIntPtr)uHelice)].vPos2D, this.m_aHelices[(int)((UIntPtr)uHelice)].vPos2D, this.m_vVel2D);
				}
			}
		}
	}

	private void run_animadores()
	{
		if (this.m_pAnimHidroavion != null)
		{
			// Plane and wing advance with 0, and propellers with their current spin; only
			// propellers already switched on advance.
			this.m_pAnimHidroavion.Avanza(0f);
			this.m_pAnimAlaHidroavion.Avanza(0f);
			for (uint uHelice = 0u; uHelice < 4u; uHelice += 1u)
			{
				if (this.m_aHelices[(int)((UIntPtr)uHelice)].bEncendido)
				{
					this.m_aHelices[(int)((UIntPtr)uHelice)].pAnim.Avanza(this.m_aHelices[(int)((UIntPtr)uHelice)].fVelGiro);
				}
			}
		}
	}

	private void run_sonidos()
	{
		// The looped "LMPD" engine sound starts only after the first start sound has finished.
		// From then on its emitter follows m_vPosActual every tick.
		if (this.m_uSonidoMarcha == 0u)
		{
			if (this.m_uPrimerSonidoArranque != 0u && !PrimSonidos.EstaSonandoSonidoFisico(this.m_uPrimerSonidoArranque))
			{
				this.m_uSonidoMarcha = PrimSonidos.PlaySonidoFisicoBucladoPos(Base.STR2FLI('L', 'M', 'P', 'D'), this.m_vPosActual, this.m_iEscenario, 1f);
			}
		}
		else
		{
			PrimSonidos.UpdateFocoEmisorBucladoPos(this.m_uSonidoMarcha, this.m_vPosActual, this.m_iEscenario, 1f);
		}
	}

	private void set_estado_volando()
	{
		// Taking off drops the water shadow, hides the propellers and reloads the plane with the
		// air animation, also hidden. It then swaps the "LMPD" loop for "LMMO" and loads the
		// flying tick budget.
		this.m_pAnimSombraHidroavion = null;
		for (uint uHelice = 0u; uHelice < 4u; uHelice += 1u)
		{
			this.m_aHelices[(int)((UIntPtr)uHelice)].pAnim.SetPintable(false);
		}
		this.m_pAnimHidroavion.Init(this.m_iEscenario, 10f, 10f, "HIDROAVION_AIRE.AN2");
		this.m_pAnimHidroavion.SetPintable(false);
		this.m_uNumTicksMovimiento = this.m_uTicksAvanzar;
		PrimSonidos.StopSonidoFisicoBuclado(this.m_uSonidoMarcha);
		this.m_uSonidoMarcha = PrimSonidos.PlaySonidoFisicoBucladoPos(Base.STR2FLI('L', 'M', 'M', 'O'), this.m_vPosActual, this.m_iEscenario, 1f);
		this.m_uEstado = 3u;
	}

	private bool ve_a_destino()
	{
		// The step is m_vVel scaled by the current acceleration. Plane, wing, shadow (one unit
		// lower) and each propeller's world position all move by this same step.
		TVector3 v = this.m_vVel;
		GlobalMembers.ScaleVector(ref v, v, this.m_fAceleracion);
		GlobalMembers.AddVector(ref this.m_vPosActual, this.m_vPosActual, v);
		this.m_pAnimHidroavion.SetPosicion(this.m_vPosActual, -1);
		this.m_pAnimAlaHidroavion.SetPosicion(this.m_vPosActual, -1);
		if (this.m_pAnimSombraHidroavion != null)
		{
			TVector3 pos = this.m_vPosActual;
			pos.z -= 1f;
			this.m_pAnimSombraHidroavion.SetPosicion(pos, -1);
		}
		for (uint uHelice = 0u; uHelice < 4u; uHelice += 1u)
		{
			CChumi_HuidaHidroavion.THelice thelice = this.m_aHelices[(int)((UIntPtr)uHelice)];
			GlobalMembers.AddVector(ref thelice.vPos, thelice.vPos, v);
			thelice.pAnim.SetPosicion(thelice.vPos, -1);
		}
		// This counts down the m_uTicksRetroceder value loaded in run_esperando_orden_huir, and
		// true is returned on the tick it reaches 0.
		this.m_uNumTicksMovimiento -= 1u;
		bool bQuedanTicks = this.m_uNumTicksMovimiento != 0u;
		bool result;
		if (bQuedanTicks)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	private void draw_hidroavion_a_pelo(CRenderContext _pRC)
	{
	}

	public override int Serialise(ISavRW _pRW)
	{
		// Fields are reset before reading, then exchanged in a fixed order that reading and
		// writing must share. The animations are serialised as instances rather than rebuilt.
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (this.IsOk())
		{
			this.m_iEscenario = _pRW.savType(this.m_iEscenario);
			this.m_bEmpezarHuida = _pRW.savType(this.m_bEmpezarHuida);
			this.m_uEstado = _pRW.savType(this.m_uEstado);
			this.m_uPrimerSonidoArranque = _pRW.savType(this.m_uPrimerSonidoArranque);
			this.m_uSonidoMarcha = _pRW.savType(this.m_uSonidoMarcha);
			this.m_uNumTicksMovimiento = _pRW.savType(this.m_uNumTicksMovimiento);
			this.m_fAceleracion = _pRW.savType(this.m_fAceleracion);
			this.m_vPosActual = _pRW.savType(this.m_vPosActual);
			this.m_vVel = _pRW.savType(this.m_vVel);
			this.m_vPosActual2D = _pRW.savType(this.m_vPosActual2D);
			this.m_vVel2D = _pRW.savType(this.m_vVel2D);
			this.m_uTicksRetroceder = _pRW.savType(this.m_uTicksRetroceder);
			this.m_uTicksAvanzar = _pRW.savType(this.m_uTicksAvanzar);
			this.m_aHelices = _pRW.savSerialiseArray<CChumi_HuidaHidroavion.THelice>(this.m_aHelices);
			CAnm2D canm2D = this.m_pAnimHidroavion;
			_pRW.savSerialiseInstance<CAnm2D>(ref canm2D);
			this.m_pAnimHidroavion = canm2D;
			canm2D = this.m_pAnimAlaHidroavion;
			_pRW.savSerialiseInstance<CAnm2D>(ref canm2D);
			this.m_pAnimAlaHidroavion = canm2D;
			canm2D = this.m_pAnimSombraHidroavion;
			_pRW.savSerialiseInstance<CAnm2D>(ref canm2D);
			this.m_pAnimSombraHidroavion = canm2D;
		}
		return 0;
	}

	public static void ChangeWaterShaders()
	{
		// Every renderer under view 0's lighting moves to the shadow layer, and each of its
		// materials gets the no-Z water shader. Unity's Renderer.materials hands back per-renderer
		// material instances, so the shader swap applies to those instances.
		Renderer[] componentsInChildren = MapManager.Instance().GetView(0).GetLighting().GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.gameObject.layer = World.layerMaskShadow;
			Material[] materials = renderer.materials;
			foreach (Material material in materials)
			{
				material.shader = OriginalGame.Instance().m_waterShaderNoZ;
			}
		}
		// The creature found by the "TIBURON_AVION" token, if present, is sent the EST_Wallow_Bk
		// message.
		CBicho bichoPorToken = Globals.g_pMundo.GetBichoPorToken("TIBURON_AVION", true);
		if (bichoPorToken != null)
		{
			bichoPorToken.RecibeMensaje((int)TMensaje.EST_Wallow_Bk, null);
		}
	}

	/// <summary>
	/// World positions of the four propellers, in propeller order; the z of 87 matches
	/// ALTURA_HELICES.
	/// </summary>
	private static TVector3[] avPosicionesHelices = new TVector3[]
	{
		new TVector3
		{
			x = 341f,
			y = 2134f,
			z = 87f
		},
		new TVector3
		{
			x = 447f,
			y = 2030f,
			z = 87f
		},
		new TVector3
		{
			x = 625f,
			y = 1879f,
			z = 87f
		},
		new TVector3
		{
			x = 746f,
			y = 1794f,
			z = 87f
		}
	};

	/// <summary>
	/// Four-corner quads passed as the render volume to CAnm2D.Init. This one serves the plane body
	/// and its shadow; avVolRenderAla serves the wing and avVolRenderHelice each propeller.
	/// </summary>
	private static TVector2[] avVolRenderAvion = new TVector2[]
	{
		new TVector2
		{
			x = -300f,
			y = -40f
		},
		new TVector2
		{
			x = 500f,
			y = -40f
		},
		new TVector2
		{
			x = 500f,
			y = 40f
		},
		new TVector2
		{
			x = -300f,
			y = 40f
		}
	};

	private static TVector2[] avVolRenderAla = new TVector2[]
	{
		new TVector2
		{
			x = 0f,
			y = -600f
		},
		new TVector2
		{
			x = 130f,
			y = -600f
		},
		new TVector2
		{
			x = 130f,
			y = -41f
		},
		new TVector2
		{
			x = 0f,
			y = -41f
		}
	};

	private static TVector2[] avVolRenderHelice = new TVector2[]
	{
		new TVector2
		{
			x = -15f,
			y = -65f
		},
		new TVector2
		{
			x = 0f,
			y = -65f
		},
		new TVector2
		{
			x = 0f,
			y = 65f
		},
		new TVector2
		{
			x = -15f,
			y = 65f
		}
	};

	/// <summary>
	/// Screen hotspots of the propellers, used in init_helices to place each propeller relative to
	/// the plane's 2D start point.
	/// </summary>
	private static TVector2[] avHotSpotHelices2D = new TVector2[]
	{
		new TVector2
		{
			x = 322f,
			y = 369f
		},
		new TVector2
		{
			x = 428f,
			y = 436f
		},
		new TVector2
		{
			x = 607f,
			y = 533f
		},
		new TVector2
		{
			x = 727f,
			y = 589f
		}
	};

	/// <summary>
	/// Four propeller records, indexed 0 to 3 by every loop that walks them.
	/// </summary>
	private CChumi_HuidaHidroavion.THelice[] m_aHelices = Arrays.NewArray<CChumi_HuidaHidroavion.THelice>(4u);

	private const string ANIM_HELICE = "HIDROAVION_HELICE.AN2";

	private const string ANIM_HIDROAVION_AGUA = "HIDROAVION_AGUA.AN2";

	private const string ANIM_HIDROAVION_AGUA_ALA = "HIDROAVION_AGUA_ALA.AN2";

	private const string ANIM_SOMBRA_HIDROAVION_AGUA = "HIDROAVION_SOMBRA_AGUA.AN2";

	private const string ANIM_HIDROAVION_AIRE = "HIDROAVION_AIRE.AN2";

	private const string ESCENARIO_HIDROAVION = "EXTERIOR";

	private const float VELOCIDAD_MANIOBRAS = 4f;

	private const float VELOCIDAD_VOLANDO = 20f;

	private const float ALTURA_VOLRENDER_HELICE = 125f;

	private const float ALTURA_VOLRENDER_AVION = 100f;

	private const float VEL_GIRO_HELICE_NORMAL = 4f;

	private const float INCR_VEL_GIRO_HELICE = 0.025f;

	private const float INCR_VELOCIDAD_MANIOBRAS = 0.01f;

	private const float ALTURA_HELICES = 87f;

	private const uint NUM_HELICES = 4u;

	private const uint NUM_TICKS_ANDAR_HACIA_ATRAS = 250u;

	private const uint NUM_TICKS_ANDAR_HACIA_DELANTE = 400u;

	private const uint ST_ESPERANDO_ORDEN_HUIR = 0u;

	private const uint ST_ENCENDIENDO_MOTORES = 1u;

	private const uint ST_MANIOBRANDO = 2u;

	private const uint ST_VOLANDO = 3u;

	private const uint ST_FIN = 4u;

	private int m_iEscenario;

	private bool m_bEmpezarHuida;

	private uint m_uEstado;

	private uint m_uPrimerSonidoArranque;

	private uint m_uSonidoMarcha;

	private uint m_uNumTicksMovimiento;

	private float m_fAceleracion;

	private TVector3 m_vPosActual;

	private TVector3 m_vVel;

	private TVector2 m_vPosActual2D;

	private TVector2 m_vVel2D;

	private uint m_uTicksRetroceder;

	private uint m_uTicksAvanzar;

	private CAnm2D m_pAnimHidroavion;

	private CAnm2D m_pAnimAlaHidroavion;

	private CAnm2D m_pAnimSombraHidroavion;

	/// <summary>
	/// Holds one propeller's spin speed, start delay, on flag, world and screen positions and
	/// animation; Serialise exchanges them in declaration order.
	/// </summary>
	private class THelice : ISavRWSerialise
	{
		public int Serialise(ISavRW _pRW)
		{
			this.fVelGiro = _pRW.savType(this.fVelGiro);
			this.uTicksEncendido = _pRW.savType(this.uTicksEncendido);
			this.bEncendido = _pRW.savType(this.bEncendido);
			this.vPos = _pRW.savType(this.vPos);
			this.vPos2D = _pRW.savType(this.vPos2D);
			CAnm2D canm2D = this.pAnim;
			_pRW.savSerialiseInstance<CAnm2D>(ref canm2D);
			this.pAnim = canm2D;
			return 0;
		}

		public float fVelGiro;

		public uint uTicksEncendido;

		public bool bEncendido;

		public TVector3 vPos;

		public TVector2 vPos2D;

		public CAnm2D pAnim;
	}
}
