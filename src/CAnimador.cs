/*
 * Runs the visual side of one game entity. It loads an animation description through a manager
 * shared by all instances, owns the controller that plays its sequences, and registers a dynamic
 * visual in the scenario's visual world. Each tick it keeps that visual's position, angle,
 * ordering and sort position in step. One of the Init variants must succeed before anything else
 * runs. After that, Run advances per-tick logic, particle effects and sounds, while BeforeDraw
 * pushes the transforms to the visual. Every change of sequence passes through
 * ReflejarComoSecuenciaActual, which refreshes ordering, aspect, geometry, particles, node
 * visibility and shadow. Animators can be chained so that a parent drives its attached child's Run
 * and Update. Serialise and sav_registro write and rebuild the whole state.
 */
using UnityEngine;
using static GlobalMembers;

public class CAnimador : ISavRWSerialise
{
	public enum TSecSimple_ALE
	{
		SEC_ALE_ROMPER_SENUELO = 657,
	}
	/// <summary>
	/// Skeleton joint indices. The pelvis, hand and foot entries go to FindPosJointSecActual(int)
	/// to place flames and splashes on the body.
	/// </summary>
	public const int Bip01 = 19;

	public const int Bip01_Pelvis = 20;

	public const int Bip01_L_Calf = 22;

	public const int Bip01_R_Calf = 25;

	public const int Bip01_L_UpperArm = 32;

	public const int Bip01_L_Forearm = 33;

	public const int Bip01_R_UpperArm = 36;

	public const int Bip01_R_Forearm = 37;

	public const int Bip01_L_Hand = 34;

	public const int Bip01_R_Hand = 38;

	public const int Bip01_L_Foot = 23;

	public const int Bip01_R_Foot = 26;

	/// <summary>
	/// Local offset for the rowing splash. RunParticulas_Chapoteos rotates it by the facing angle
	/// and adds it to the "remo" joint and the entity position.
	/// </summary>
	private static TVector3 POS_REL_VOLRENDER_CHAPOTEO_REMAR = new TVector3(-20f, -20f, -15f);

	private const float ALTURA_VOLCOLISION_MUERTO = 0f;

	private const float FACTOR_AUMENTO_RADIO_VOLCOLISION_MUERTO = 1.5f;

	private const float LANZALLAMAS_VOLRENDER_ANCHO = 20f;

	private const float LANZALLAMAS_VOLRENDER_LARGO = 120f;

	private const float LANZALLAMAS_VOLRENDER_ALTO = 10f;

	private const float LANZALLAMAS_VOLRENDER_TRACELINE = 140f;

	/// <summary>
	/// Ticks between recomputations of the surface-bubble target. The emitter moves a fiftieth of
	/// the gap each tick, so it reaches the new point in about this many ticks.
	/// </summary>
	private const int TICKS_ACTUALIZACION_POS_BUBBLES_SUPERFICIE = 50;

	private const int ALTURA_ALIASTOTAL = 8000;

	/// <summary>
	/// Set through SetLanzaSecuencias, reset to true by BorraVars and saved by Serialise.
	/// </summary>
	protected bool m_bLanzaSecuencias;

	/// <summary>
	/// When false, a new sequence that carries a blood type ends the running blood system before
	/// launching a fresh one.
	/// </summary>
	protected bool m_bBloodExtraoficial;

	private CGestorAnimacionSprites m_pGestorAnimacionSprites;

	/// <summary>
	/// Copied from the global no-blood parameter in BorraVars. While false, Anim_LaunchBlood and
	/// RunParticulas skip blood entirely.
	/// </summary>
	protected bool m_bBloodAllowed;

	protected bool m_bCacheNextRender;

	/// <summary>
	/// Length in frames of the current sequence, 1 by default. A child synchronised to this
	/// animator divides this animator's frame by it to get a normalised position.
	/// </summary>
	protected float m_fLongSecActual;

	/// <summary>
	/// Angle from the previous Run. CompensaGiroVolumen subtracts it from the current angle to get
	/// the turn made in this tick.
	/// </summary>
	protected TAngulo m_UltAngulo;

	protected TVector3 m_vecUltPos;

	/// <summary>
	/// Set at the start of each painted Run. RunParticulas_HumoTabaco uses it to choose between
	/// fading the smoke out and ending it at once.
	/// </summary>
	protected bool m_bPintadoEnTickAnterior;

	protected TSector m_pUltSector;

	protected TSector m_pSectorAct;

	protected TAngulo m_AnguloAct;

	protected TVector3 m_VecPosAct;

	protected string m_pszToken;

	/// <summary>
	/// Playback controller. Anim_SetAni replaces it, copying the old controller's data across
	/// first. Almost every forwarding method checks it for null.
	/// </summary>
	public CCtrlAnim m_pCtrlAnim;

	/// <summary>
	/// True only after an Init variant succeeds. End frees resources only when this is set, so End
	/// on a fresh or failed instance does nothing.
	/// </summary>
	private bool m_bOk;

	private TipoCirculoSeleccion m_TipoCirculoSeleccion;

	private int m_TipoPegoteExpresion;

	private bool m_bCacheEstatico;

	private uint m_uMaximasEntradasCacheEstatico;

	public CInfoAnim m_pInfoAnim;

	public CVisualDinamico m_pVisualDinamico;

	/// <summary>
	/// Number of the current sequence, with uint.MaxValue meaning none. Anim_SetAni uses it to
	/// resume the same sequence after the animation file changes.
	/// </summary>
	protected uint m_nSecuenciaAct;

	/// <summary>
	/// Cached description of the current sequence. ReflejarComoSecuenciaActual keeps it in step
	/// with m_nSecuenciaAct, and it is null when the number is unknown.
	/// </summary>
	private TSecuencia m_pSecuenciaAct;

	/// <summary>
	/// Entity this animator is hooked onto through Engancha. When that entity is a vehicle with a
	/// 3D model, this controller's model is linked to that model.
	/// </summary>
	private CBicho m_pBichoAQEE;

	/// <summary>
	/// Child whose Run and Update this animator calls itself, after the child's own calls were
	/// skipped because it has a parent.
	/// </summary>
	private CBicho m_pBichoHijoEnganchadoAvance;

	/// <summary>
	/// Parent that drives this animator. While set, Run and Update return early unless the parent
	/// is the caller.
	/// </summary>
	private CBicho m_pBichoPadreEnganchadoAvance;

	/// <summary>
	/// 3D model graphic placed in slot 1 of the dynamic visual. It is created once by
	/// CrearVisualesGraficos.
	/// </summary>
	private CVisualGraficoModelo3d m_pVisual3d;

	/// <summary>
	/// Selection circle sprite kept in slot 0 of the dynamic visual. It exists only while a circle
	/// type is set and the preference allows circles.
	/// </summary>
	private CVisualGraficoSprite m_pVisualSpriteSeleccion;

	/// <summary>
	/// Expression sprite kept in slot 4 of the dynamic visual. It is drawn 15 units above the head
	/// joint.
	/// </summary>
	private CVisualGraficoSprite m_pVisualSpritePegoteExpresion;

	/// <summary>
	/// Animation description manager shared by all animators. It is created by Inicializa_General
	/// and cleared by DesInicializa_General.
	/// </summary>
	private static CGestorAnis m_pGestorAnis;

	/// <summary>
	/// Bitmaps for the burning-man effect. While this is null, Anim_HombreEnLlamas(true) does
	/// nothing.
	/// </summary>
	private static CBitmap[] m_papBitmapsHombreEnllamas;

	private static uint m_nBitmapsHombreEnllamas;

	/// <summary>
	/// Blood particle system whose visual sits in slot 2. It is dropped when finished or when
	/// pintable changes.
	/// </summary>
	private CPSystemBlood m_pBlood;

	/// <summary>
	/// Bubble particle system whose visual sits in slot 3. It is restarted on every sequence
	/// change.
	/// </summary>
	private CPSystemBubbles m_pBubbles;

	private CGestorParticulas m_pParticulasBubblesSuperficie;

	private CGestorParticulas m_pParticulasSoplete;

	private CGestorParticulas m_pParticulasChapoteo;

	private CGestorParticulas m_pParticulasChapoteoRemar;

	private CGestorParticulas m_pParticulasChapoteoOrilla;

	private CGestorParticulas m_pParticulasHumoTabaco;

	private CPSystemHombreEnLLamas m_pHombreEnllamas;

	private CPSystemLanzaLLamas m_pLanzallamas;

	/// <summary>
	/// Plane the flamethrower particles collide against. It is rebuilt every tick from the wall or
	/// floor found by a trace ahead of the nozzle.
	/// </summary>
	private CParticula3D.TColisionPlane m_pColisionPlaneLanzallamas;

	private bool m_bPintable;

	/// <summary>
	/// Reference position frozen while the current sequence has flag 2. An x of float.MaxValue
	/// means not yet captured, and the next Update captures it.
	/// </summary>
	private TVector3 m_vPosFijaVisualDinamico_Ref;

	/// <summary>
	/// Ordering position frozen while the current sequence has flag 4. It uses the same
	/// float.MaxValue sentinel in x.
	/// </summary>
	private TVector3 m_vPosFijaVisualDinamico_Ord;

	/// <summary>
	/// Ordering position set by Anim_FuerzaPosOrdenacion. While m_bOrdenSetPosOrdenAPelo is true it
	/// overrides every other ordering position.
	/// </summary>
	private TVector3 m_vPosFijaVisualDinamico_Ord_PorOrden;

	private bool m_bOrdenSetPosOrdenAPelo;

	/// <summary>
	/// Scenario index that owns the dynamic visual. Transfer changes it only after the visual has
	/// been moved.
	/// </summary>
	private int m_nEscenario;

	/// <summary>
	/// Entity used for logical sounds, for the display object's token and for mask overrides on a
	/// chained child.
	/// </summary>
	public CBicho m_pBichoSonidosLogicos;

	/// <summary>
	/// Animator-level fixes of position and angle. They take precedence over the sequence-level
	/// fixes in Update.
	/// </summary>
	private bool m_bFijarVisualDinamicoNivelAnimador_Ref;

	private TVector3 m_vPosFijaVisualDinamicoNivelAnimador_Ref;

	private bool m_bFijarAnguloVisualDinamicoNivelAnimador_Ref;

	private TAngulo m_AnguloFijaVisualDinamico;

	private string m_sFileAni;

	/// <summary>
	/// Normalised frame that UpdateFrameNormalizado pushes to the controller. It is saved with the
	/// state.
	/// </summary>
	private float m_fFrameAbsolutoNormalizado;

	/// <summary>
	/// Both are raised whenever a sequence or transition is launched. The first is cleared at the
	/// end of Run, the second at the end of Update.
	/// </summary>
	private bool m_bSecuenciaRecienLanzada;

	private bool m_bPrimerUpdateDesdeSecuenciaRecienLanzada;

	/// <summary>
	/// A forced geometry blocks both the per-sequence geometry change and any second forcing until
	/// Anim_QuitaGeometriaForzada runs.
	/// </summary>
	private bool m_bGeometriaForzadaActiva;

	private int m_iGeometriaForzada;

	/// <summary>
	/// Rotational scratch data shared by all animators. FindOffsetJoints fills it from a controller
	/// and reads it back at once, so its contents are only meaningful inside that call.
	/// </summary>
	private static CInfoRotacional_Objetos3d s_InfoRotacional_Objetos3d_Animador = new CInfoRotacional_Objetos3d();

	/// <summary>
	/// Read from MOTIONBLUR_CORRIENDO in Init and saved with the state.
	/// </summary>
	private bool m_bHasMotionBlur;

	/// <summary>
	/// Visual type flags. Each Anim_SetVisualComo* call sets its own flag and clears the others it
	/// knows about. The forced flag stops sequence flags from turning preferente off.
	/// </summary>
	private bool m_bVisualDinamicoPreferente;

	private bool m_bVisualDinamicoPreferenteForzado;

	private bool m_bVisualDinamicoUltimo;

	private bool m_bVisualDinamicoUltimoConMascaras;

	private bool m_bVisualDinamicoFondo;

	/// <summary>
	/// Current aspect, plus whether it was forced by Anim_FuerzaAspecto rather than taken from the
	/// sequence.
	/// </summary>
	private TipoAspecto m_Aspecto;

	private bool m_bAspectoForzado;

	/// <summary>
	/// Silhouette helper, created lazily by SetUsaSilueta and saved as a serialisable instance.
	/// </summary>
	private CUsaSilueta m_pUsaSilueta;

	/// <summary>
	/// Per-tick step of the surface-bubble emitter, plus the ticks left before its target is
	/// recomputed.
	/// </summary>
	private TVector3 m_vDirPosBubblesSuperficie;

	private int m_iTicksActualizacionPosBubblesSuperficie;

	/// <summary>
	/// Main loop update index and value of the last frame read. GetFotogramaActual queries the
	/// controller at most once per loop update.
	/// </summary>
	private uint m_cacheFotogramaActualIndex;

	private float m_cacheFotogramaActualValue;

	/// <summary>
	/// One-shot bazooka smoke effect. Any earlier one is ended whenever a sequence is reflected.
	/// </summary>
	private CVPSHumoDisparoTanque m_bazookaParticle;

	/// <summary>
	/// Reusable one-element arrays, so FindOffsetJointSecActual(int) does not allocate on each
	/// call.
	/// </summary>
	private int[] aiJoint_FindOffsetJointSecActual = new int[1];

	private TVector3[] vPosJointLocal_FindOffsetJointSecActual = new TVector3[1] { new TVector3(0f, 0f, 0f) };

	public CCtrlAnim GetCtrlAnim()
	{
		return m_pCtrlAnim;
	}

	/// <summary>
	/// Must run before any Init, since Anim_SetAni loads through m_pGestorAnis. It prepares the
	/// shared rotational scratch data and the static animation info.
	/// </summary>
	public static void Inicializa_General()
	{
		uint[] nJointsOrder = new uint[2];
		s_InfoRotacional_Objetos3d_Animador.Init(60u, nJointsOrder);
		CInfoAnim.InitStatic();
		m_pGestorAnis = new CGestorAnis();
		m_pGestorAnis.Init();
	}

	/// <summary>
	/// Releases the shared manager and bitmaps. Animators created afterwards cannot load animations
	/// until Inicializa_General runs again.
	/// </summary>
	public static void DesInicializa_General()
	{
		m_pGestorAnis = null;
		m_papBitmapsHombreEnllamas = null;
		CInfoAnim.EndStatic();
	}

	public static void Run_General()
	{
	}

	/// <summary>
	/// Starts not ok, so an End before Init leaves all fields alone.
	/// </summary>
	public CAnimador()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Builds the animator from keyed data. ORDENACION_PREFERENTE and MOTIONBLUR_CORRIENDO are
	/// optional flags, while VOL and ANIM are required. Returns 0 on success and 1 when the visual
	/// cannot be created or either required key is missing or fails; on failure the partial
	/// resources are freed.
	/// </summary>
	public virtual int Init(string pszToken, CMsb pMsb, int nEscenario, bool bConSombra)
	{
		int iError = 0;
		// End runs before BorraVars so the old visual is removed while m_nEscenario still names
		// its scenario, because BorraVars resets the index to 0.
		End();
		BorraVars();
		m_nEscenario = nEscenario;
		m_pszToken = pszToken;
		if (iError == 0)
		{
			// The preferente flag must be read before CrearVisualDinamico, because the visual type
			// is fixed at creation from these flags.
			m_bVisualDinamicoPreferente = pMsb.FindKeyedBool("ORDENACION_PREFERENTE", false);
			if (m_bVisualDinamicoPreferente)
			{
				m_bVisualDinamicoPreferenteForzado = true;
			}
			CrearVisualDinamico();
			m_bHasMotionBlur = pMsb.FindKeyedBool("MOTIONBLUR_CORRIENDO", false);
		}
		if (m_pVisualDinamico != null)
		{
			if (iError == 0)
			{
				// The volume must exist before ANIM is read. Anim_SetAni adds graphics to the same
				// dynamic visual, so VOL must be present and must parse.
				CMsb pMsbVol = pMsb.FindKey("VOL");
				int iErrorVolumen = 1;
				if (pMsbVol != null)
				{
					iErrorVolumen = Init_Volumen(pMsbVol);
				}
				if (pMsbVol != null && iErrorVolumen != 0)
				{
					iError = 1;
				}
				if (pMsbVol == null)
				{
					iError = 1;
				}
			}
			if (iError == 0)
			{
				CMsb pMsbAnim = pMsb.FindKey("ANIM");
				int iErrorAni = 1;
				if (pMsbAnim != null)
				{
					iErrorAni = Init_FicheroAni(pMsbAnim);
				}
				if (pMsbAnim != null && iErrorAni != 0)
				{
					iError = 1;
				}
				if (pMsbAnim == null)
				{
					iError = 1;
				}
			}
		}
		else
		{
			iError = 1;
		}
		if (iError == 0)
		{
			m_bOk = true;
		}
		else
		{
			LiberaVars();
		}
		// Whatever Anim_SetAni may have re-hooked, the animator leaves Init unattached to any
		// entity.
		m_pBichoAQEE = null;
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Builds the animator without keyed data. The cylinder volume is set after the animation
	/// loads, because Anim_SetAni is what first creates the model graphic. Anim_SetAni returns 0 or
	/// 1, so "!= 1" means the load succeeded.
	/// </summary>
	public virtual int Init_ConVolCilindrico(int nEscenario, string _pszani, float _fradio, float _faltura, bool bConSombra)
	{
		int result = 0;
		End();
		BorraVars();
		m_nEscenario = nEscenario;
		CrearVisualDinamico();
		if (m_pVisualDinamico != null && Anim_SetAni(_pszani) != 1)
		{
			CrearVisualesGraficos();
			SetVolumenCilindrico(_fradio, _faltura);
			m_bOk = true;
		}
		if (!m_bOk)
		{
			LiberaVars();
		}
		if (!m_bOk)
		{
			return 1;
		}
		return result;
	}

	/// <summary>
	/// Same flow with a polygon volume, set before loading the animation. Anim_SetAni still creates
	/// the model graphic. Returns 1 when the visual or the animation fails.
	/// </summary>
	public virtual int Init_ConVolPoligonal(int nEscenario, string pszAni, int nVertices, TVector2[] aVertices, float fAltura, bool bConSombra)
	{
		int result = 0;
		End();
		BorraVars();
		m_nEscenario = nEscenario;
		CrearVisualDinamico();
		if (m_pVisualDinamico != null)
		{
			SetVolumenPoligonal(nVertices, aVertices, fAltura);
			if (Anim_SetAni(pszAni) != 1)
			{
				m_bOk = true;
			}
		}
		if (!m_bOk)
		{
			LiberaVars();
		}
		if (!m_bOk)
		{
			return 1;
		}
		return result;
	}

	/// <summary>
	/// Frees resources only for a successfully initialised animator, then marks it not ok so a
	/// second call does nothing.
	/// </summary>
	public virtual void End()
	{
		if (IsOk())
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Moves the visual into the preferente ordering class in the scenario's visual world, unless
	/// it is already there. A forced call latches the choice so sequence flags cannot undo it.
	/// Anim_Muerto and sequence flags call it unforced.
	/// </summary>
	public void Anim_SetVisualComoPreferente(bool bForzado = true)
	{
		if (!m_bVisualDinamicoPreferente)
		{
			Globals.g_pMundo.GetDescEscenario(m_nEscenario).GetEmv().SetTipoVisualDinamico(m_pVisualDinamico, ETipoVisualDinamico.TVD_PREFERENTE);
			m_bVisualDinamicoPreferente = true;
			m_bVisualDinamicoFondo = false;
			m_bVisualDinamicoUltimo = false;
			m_bVisualDinamicoUltimoConMascaras = false;
		}
		if (bForzado)
		{
			m_bVisualDinamicoPreferenteForzado = true;
		}
	}

	/// <summary>
	/// Moves the visual into the último class. This does not change the preferente forced latch.
	/// </summary>
	public void Anim_SetVisualComoUltimo(bool bForzado = true)
	{
		if (!m_bVisualDinamicoUltimo)
		{
			Globals.g_pMundo.GetDescEscenario(m_nEscenario).GetEmv().SetTipoVisualDinamico(m_pVisualDinamico, ETipoVisualDinamico.TVD_ULTIMO);
			m_bVisualDinamicoPreferente = false;
			m_bVisualDinamicoFondo = false;
			m_bVisualDinamicoUltimo = true;
			m_bVisualDinamicoUltimoConMascaras = false;
		}
	}

	/// <summary>
	/// Same as Anim_SetVisualComoUltimo, but for the class that also applies masks.
	/// </summary>
	public void Anim_SetVisualComoUltimoConMascaras(bool bForzado = true)
	{
		if (!m_bVisualDinamicoUltimoConMascaras)
		{
			Globals.g_pMundo.GetDescEscenario(m_nEscenario).GetEmv().SetTipoVisualDinamico(m_pVisualDinamico, ETipoVisualDinamico.TVD_ULTIMO_CON_MASCARAS);
			m_bVisualDinamicoPreferente = false;
			m_bVisualDinamicoFondo = false;
			m_bVisualDinamicoUltimo = false;
			m_bVisualDinamicoUltimoConMascaras = true;
		}
	}

	/// <summary>
	/// Moves the visual to the fondo class and clears the other class flags.
	/// </summary>
	public void Anim_SetVisualComoFondo(bool bForzado = true)
	{
		if (!m_bVisualDinamicoFondo)
		{
			Globals.g_pMundo.GetDescEscenario(m_nEscenario).GetEmv().SetTipoVisualDinamico(m_pVisualDinamico, ETipoVisualDinamico.TVD_FONDO);
			m_bVisualDinamicoPreferente = false;
			m_bVisualDinamicoFondo = true;
			m_bVisualDinamicoUltimo = false;
			m_bVisualDinamicoUltimoConMascaras = false;
		}
	}

	/// <summary>
	/// Restores the normal class only when the visual is in exactly one of último or preferente. A
	/// visual in fondo or último con máscaras keeps its class. The preferente flags and the forced
	/// latch are cleared in every case.
	/// </summary>
	public void Anim_SetVisualComoNoPreferente()
	{
		CEscenarioMundoVisual pEmv = Globals.g_pMundo.GetDescEscenario(m_nEscenario).GetEmv();
		if (m_bVisualDinamicoUltimo && !m_bVisualDinamicoPreferente)
		{
			pEmv.SetTipoVisualDinamico(m_pVisualDinamico, ETipoVisualDinamico.TVD_NORMAL);
			m_bVisualDinamicoUltimo = false;
		}
		else if (!m_bVisualDinamicoUltimo && m_bVisualDinamicoPreferente)
		{
			pEmv.SetTipoVisualDinamico(m_pVisualDinamico, ETipoVisualDinamico.TVD_NORMAL);
		}
		m_bVisualDinamicoPreferente = false;
		m_bVisualDinamicoPreferenteForzado = false;
	}

	/// <summary>
	/// Shows or hides the selection circle in slot 0. The sprite is created on first use and filled
	/// by UpdateGraficoCirculoSeleccion. With circles disabled in the preferences the sprite is
	/// removed and the stored type is left unchanged, so the old type comes back if Anim_SetAni
	/// reapplies it.
	/// </summary>
	public void Anim_SetCirculoSeleccion(TipoCirculoSeleccion TipoCirculoSeleccion)
	{
		if (Globals.g_pPreferencias.GetCirculosSeleccion())
		{
			m_TipoCirculoSeleccion = TipoCirculoSeleccion;
			if (TipoCirculoSeleccion != 0)
			{
				if (m_pVisualSpriteSeleccion == null)
				{
					m_pVisualSpriteSeleccion = new CVisualGraficoSprite("");
					m_pVisualSpriteSeleccion.Init();
					m_pVisualDinamico.SetVisualGrafico(m_pVisualSpriteSeleccion, 0u);
				}
				UpdateGraficoCirculoSeleccion();
			}
			else if (m_pVisualSpriteSeleccion != null)
			{
				m_pVisualDinamico.SetVisualGrafico(null, 0u);
				m_pVisualSpriteSeleccion.End();
				m_pVisualSpriteSeleccion = null;
			}
		}
		else if (m_pVisualSpriteSeleccion != null)
		{
			m_pVisualDinamico.SetVisualGrafico(null, 0u);
			m_pVisualSpriteSeleccion.End();
			m_pVisualSpriteSeleccion = null;
		}
	}

	/// <summary>
	/// Shows the expression sprite in slot 4 for a non-zero type, creating it on first use. Type 0
	/// removes the sprite and unbinds the slot.
	/// </summary>
	public void Anim_SetPegoteExpresion(int Tipo)
	{
		m_TipoPegoteExpresion = Tipo;
		if (Tipo != 0)
		{
			if (m_pVisualSpritePegoteExpresion == null)
			{
				m_pVisualSpritePegoteExpresion = new CVisualGraficoSprite("PEGOTE EXPRESSION");
				m_pVisualSpritePegoteExpresion.Init();
				m_pVisualDinamico.SetVisualGrafico(m_pVisualSpritePegoteExpresion, 4u);
			}
			UpdateGraficoPegoteExpresion();
			return;
		}
		if (m_pVisualSpritePegoteExpresion != null)
		{
			m_pVisualDinamico.SetVisualGrafico(null, 4u);
			m_pVisualSpritePegoteExpresion.End();
			m_pVisualSpritePegoteExpresion = null;
		}
	}

	/// <summary>
	/// Only numbers 1 to 20 are mapped to a type. Any other number is ignored and the current
	/// expression stays.
	/// </summary>
	public void Anim_SetPegoteExpresion_Numero(uint iNumero)
	{
		if (iNumero >= 1 && iNumero <= 20)
		{
			Anim_SetPegoteExpresion(TiposPegoteExpresion.PEGOTES_GetTipoPegotePorNumero(iNumero));
		}
	}

	/// <summary>
	/// On death, the render volume is flattened to a cap of 0, and a cylinder (type 1) is widened
	/// by half: radius 20 becomes 30. The visual is then made preferente without forcing. Passing
	/// false changes nothing.
	/// </summary>
	public void Anim_Muerto(bool bMuerto)
	{
		if (bMuerto)
		{
			CGraphicVolume volume = m_pVisualDinamico.GetVolume();
			if (volume != null)
			{
				volume.SetHorizontalCap(0f);
				if (volume.GetType() == 1)
				{
					volume.SetRadius(volume.GetRadius() * 1.5f);
				}
			}
			Anim_SetVisualComoPreferente(false);
		}
	}

	public void Anim_Quieto(bool bQuieto)
	{
	}

	/// <summary>
	/// Freezes the visual's reference position at vPos until Anim_QuitaFijarVisualDinamico_Ref.
	/// This overrides any position frozen by a sequence flag.
	/// </summary>
	public void Anim_FijarVisualDinamico_Ref(TVector3 vPos)
	{
		m_vPosFijaVisualDinamicoNivelAnimador_Ref = vPos;
		m_bFijarVisualDinamicoNivelAnimador_Ref = true;
	}

	/// <summary>
	/// Freezes the visual's angle. The angle is copied into the same field that sequence flag 4096
	/// uses, so the two share one stored value.
	/// </summary>
	public void Anim_FijarAnguloVisualDinamico_Ref(TAngulo Angulo)
	{
		m_AnguloFijaVisualDinamico.CopyFrom(Angulo);
		m_bFijarAnguloVisualDinamicoNivelAnimador_Ref = true;
	}

	public void Anim_QuitaFijarVisualDinamico_Ref()
	{
		m_bFijarVisualDinamicoNivelAnimador_Ref = false;
	}

	public void Anim_QuitaFijarAnguloVisualDinamico_Ref()
	{
		m_bFijarAnguloVisualDinamicoNivelAnimador_Ref = false;
	}

	/// <summary>
	/// Forces the ordering position used by Update, ahead of every other ordering rule.
	/// </summary>
	public void Anim_FuerzaPosOrdenacion(TVector3 pPos)
	{
		m_vPosFijaVisualDinamico_Ord_PorOrden = pPos;
		m_bOrdenSetPosOrdenAPelo = true;
	}

	public void Anim_QuitaFuerzaPosOrdenacion()
	{
		m_bOrdenSetPosOrdenAPelo = false;
	}

	/// <summary>
	/// Puts the node on the forced-off list and takes it off the forced-on list, so the two lists
	/// never disagree about it. Each helper reapplies the current sequence's visibility.
	/// </summary>
	public void Anim_ApagaNodo(string pszNodo)
	{
		UpdateNodosVisiblesApagadosObligatoriamente(pszNodo, bPagar: true);
		UpdateNodosVisiblesEncendidosObligatoriamente(pszNodo, bPagar: false);
	}

	/// <summary>
	/// Mirror of Anim_ApagaNodo: the node goes onto the forced-on list and off the forced-off list.
	/// </summary>
	public void Anim_EnciendeNodo(string pszNodo)
	{
		UpdateNodosVisiblesApagadosObligatoriamente(pszNodo, bPagar: false);
		UpdateNodosVisiblesEncendidosObligatoriamente(pszNodo, bPagar: true);
	}

	/// <summary>
	/// Builds a vertical clipping window from a ground segment. With vp1=(0,0,0), vp2=(10,0,0) and
	/// fAltura 50, the corners are (0,0,0), (10,0,0), (10,0,50), (0,0,50), visited in a loop.
	/// </summary>
	public void Anim_SetRecorte(TVector3 vp1, TVector3 vp2, float fAltura)
	{
		if (m_pCtrlAnim != null)
		{
			TVector3 vp1Alto = vp1;
			TVector3 vp2Alto = vp2;
			vp1Alto.z += fAltura;
			vp2Alto.z += fAltura;
			TVector3[] aVentana = new TVector3[4] { vp1, vp2, vp2Alto, vp1Alto };
			if (m_pCtrlAnim != null)
			{
				m_pCtrlAnim.PonVentanaEnMundo(aVentana);
			}
		}
	}

	public void Anim_QuitaRecorte()
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.QuitaVentana();
		}
	}

	public void Anim_SetPoste(TVector3 vPosteMundo, uint uRadioPoste)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.PonPosteEnMundo(vPosteMundo, uRadioPoste);
		}
	}

	public void Anim_QuitaPoste()
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.QuitaPoste();
		}
	}

	/// <summary>
	/// Loads an animation file through the shared manager and switches to a fresh controller,
	/// copying the old controller's data and frame position across. Graphics and sprites are
	/// rebuilt for the new controller, and the previous sequence is resumed when the new file has
	/// it. Returns 1 when the file cannot be loaded, leaving the current state untouched; returns 0
	/// otherwise.
	/// </summary>
	public int Anim_SetAni(string _pszFileAni)
	{
		int iResult = 1;
		CInfoAnim pInfoAnim = m_pGestorAnis.CargaInfoAnim(_pszFileAni);
		if (pInfoAnim != null)
		{
			m_pInfoAnim = pInfoAnim;
			m_sFileAni = pInfoAnim.GetNombre();
			CBicho pBichoAQEE = m_pBichoAQEE;
			// The hook onto a parent model is undone before the controller is replaced and
			// restored afterwards, so the link is made on the new controller.
			if (EstaEnganchadoAAlguien())
			{
				pBichoAQEE = m_pBichoAQEE;
				Desengancha();
			}
			CrearVisualesGraficos();
			CCtrlAnim pNuevoCtrlAnim = m_pInfoAnim.CreaCtrlAnim(false);
			float fFrameNormalizado = 0f;
			if (m_pCtrlAnim != null)
			{
				m_pCtrlAnim.ClonaDatosAOtroControlador(pNuevoCtrlAnim);
				fFrameNormalizado = m_pCtrlAnim.GetFotogramaActualNormalizado();
				m_pCtrlAnim.End();
				m_pCtrlAnim = null;
			}
			m_pCtrlAnim = pNuevoCtrlAnim;
			// Both sprites are ended and re-created through their setters, so they bind to the new
			// controller's frame data with the stored types.
			if (m_pVisualSpritePegoteExpresion != null)
			{
				m_pVisualSpritePegoteExpresion.End();
				m_pVisualSpritePegoteExpresion = null;
			}
			Anim_SetPegoteExpresion(m_TipoPegoteExpresion);
			if (m_pVisualSpriteSeleccion != null)
			{
				m_pVisualSpriteSeleccion.End();
				m_pVisualSpriteSeleccion = null;
			}
			Anim_SetCirculoSeleccion(m_TipoCirculoSeleccion);
			if (pBichoAQEE != null)
			{
				Engancha(pBichoAQEE);
			}
			bool bSecuenciaRecuperada = false;
			// Resumes the old sequence at the same relative position. With a 40-frame sequence at
			// normalised frame 0.25 it restarts at frame 10.
			if (m_nSecuenciaAct != uint.MaxValue && m_pInfoAnim.GetTieneSecuencia(m_nSecuenciaAct))
			{
				int iLongitudSec = m_pInfoAnim.GetSecuencia(m_nSecuenciaAct).iLongitudSec;
				SetSecuenciaNumero(m_nSecuenciaAct, iLongitudSec * fFrameNormalizado);
				bSecuenciaRecuperada = true;
				if (m_pCtrlAnim != null && m_pCtrlAnim.GetControladorAnimacion3d() != null)
				{
					// Creates the display object if needed and updates it once, so the new model
					// shows at once instead of on the next tick.
					if (!m_pCtrlAnim.GetControladorAnimacion3d().GetDisplayObject(aCreateFlag: false))
					{
						GameObject gameObject = m_pCtrlAnim.GetControladorAnimacion3d().GetDisplayObject(aCreateFlag: true);
						if (gameObject != null)
						{
							GameToUnity.SetGameVisualDinamico(gameObject, m_pCtrlAnim.GetControladorAnimacion3d(), m_pVisualDinamico, (m_pBichoSonidosLogicos != null) ? m_pBichoSonidosLogicos.GetToken() : null);
						}
					}
					m_pCtrlAnim.GetControladorAnimacion3d().Update();
				}
			}
			// Without a sequence to resume, the first available of sequences 6, 5 and 4 is used,
			// then the file's first sequence. If the file has none, no sequence is set.
			if (!bSecuenciaRecuperada)
			{
				if (m_pInfoAnim.GetTieneSecuencia(6u))
				{
					SetSecuenciaNumero(6u);
				}
				else if (m_pInfoAnim.GetTieneSecuencia(5u))
				{
					SetSecuenciaNumero(5u);
				}
				else if (m_pInfoAnim.GetTieneSecuencia(4u))
				{
					SetSecuenciaNumero(4u);
				}
				else
				{
					uint firstNumSec = m_pInfoAnim.GetFirstNumSec();
					if (firstNumSec != uint.MaxValue)
					{
						SetSecuenciaNumero(firstNumSec);
					}
				}
			}
			iResult = 0;
		}
		return iResult;
	}

	/// <summary>
	/// Starts or stops the burning-man effect in slot 5. The system is created once and reactivated
	/// on later calls. Stopping only deactivates it; RunParticulas_Lanzallamas ends it and frees
	/// the slot when it finishes.
	/// </summary>
	public void Anim_HombreEnLlamas(bool bHombreEnllamas)
	{
		if (bHombreEnllamas)
		{
			if (m_pHombreEnllamas == null)
			{
				if (m_papBitmapsHombreEnllamas == null)
				{
					return;
				}
				m_pHombreEnllamas = null;
				TVector3 pos = new TVector3
				{
					x = 0f,
					y = 0f,
					z = 3f
				};
				m_pHombreEnllamas = new CPSystemHombreEnLLamas();
				m_pHombreEnllamas.Init(m_papBitmapsHombreEnllamas, m_nBitmapsHombreEnllamas, pos, 8u, m_nEscenario);
				m_pHombreEnllamas.ActivarSistema(aForcePlayFlag: false);
				CVisualParticulas3D pVisualParticulas = new CVisualParticulas3D();
				pVisualParticulas.Init(m_pHombreEnllamas);
				m_pVisualDinamico.SetVisualGrafico(pVisualParticulas, 5u);
			}
			else
			{
				m_pHombreEnllamas.ActivarSistema(aForcePlayFlag: false);
			}
		}
		else if (m_pHombreEnllamas != null)
		{
			m_pHombreEnllamas.DesactivarSistema();
		}
	}

	/// <summary>
	/// Hooks for subclasses; the base class ignores wounded, free, turn, advance and idle modes.
	/// </summary>
	public virtual void Anim_SetSecHerido(uint nSecHerido)
	{
	}

	public virtual void Anim_QuitaSecHerido()
	{
	}

	public virtual void Anim_SetSecLibre(uint nSecLibre, float fSecLibreFrame, float fVelAvance = 1f)
	{
	}

	public virtual void Anim_SetVelAvanceSecLibre(float fVelAvance)
	{
	}

	public virtual void Anim_QuitaSecLibre()
	{
	}

	public virtual void Anim_SetModoGiro(TModoGiro mg, TAngulo GiroRealDeseado)
	{
	}

	public virtual void Anim_SetModoAvance(TModoAvance ma)
	{
	}

	public virtual void Anim_SetModoQuieto(TModoQuieto mq)
	{
	}

	public virtual void Anim_SetSecuenciaQuietoEspecial(uint nSecEspecial)
	{
	}

	public virtual void Anim_SetModoGiroAnimal(TModoGiroAnimal Modo, TAngulo GiroRealDeseado)
	{
	}

	public virtual void Anim_SetModoAvanceAnimal(TModoAvanceAnimal Modo)
	{
	}

	public virtual void Anim_SetModoQuietoAnimal(TModoQuietoAnimal Modo)
	{
	}

	/// <summary>
	/// This and the following Anim_Set*, Anim_Quita* and Anim_FijaPosicion* calls forward to the
	/// controller filter of the same name and do nothing while no controller exists.
	/// </summary>
	public void Anim_SetGiraSuspension(TAngulo angLongitudinal, TAngulo angTransversal)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetGiraSuspension(angLongitudinal, angTransversal);
		}
	}

	public void Anim_SetElevaSuspension(float fValorElevacion)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetElevaSuspension(fValorElevacion);
		}
	}

	/// <summary>
	/// Returns the model's default root height, or 0 when the controller, frame data or model is
	/// missing.
	/// </summary>
	public float Anim_GetAlturaChasisDefecto()
	{
		float result = 0f;
		if (m_pCtrlAnim != null && m_pCtrlAnim.GetFrameData() != null && m_pCtrlAnim.GetFrameData().m_pModelo != null)
		{
			result = m_pCtrlAnim.GetFrameData().m_pModelo.GetPosRootDefecto().z;
		}
		return result;
	}

	public void Anim_SetInhibeAngulaCabeza(bool bInhibeAngulaCabeza)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInhibeAngulaCabeza(bInhibeAngulaCabeza);
		}
	}

	public void Anim_SetAngulaCabezaHaciaPunto(bool bQuiere, TVector3 pvecTarget)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAngulaCabezaHaciaPunto(bQuiere, pvecTarget);
		}
	}

	public void Anim_SetAngulaCabeza(bool bQuiere, TAngulo Ang)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAngulaCabeza(bQuiere, Ang);
		}
	}

	public void Anim_SetInclinacionHumano(float fAngle)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInclinacionHumano(fAngle);
		}
	}

	public void Anim_SetInclinacionFoco(float fAngle)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInclinacionFoco(fAngle);
		}
	}

	public void Anim_SetEncorvamientoHumano(float fPiernas, float fBrazos)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetEncorvamientoHumano(fPiernas, fBrazos);
		}
	}

	public void Anim_SetInclinacionAnimal(float fAngle)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInclinacionAnimal(fAngle);
		}
	}

	public void Anim_SetInclinacionHumanoEnVehiculo(float fAlfa, float fBeta)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInclinacionHumanoEnVehiculo(fAlfa, fBeta);
		}
	}

	public void Anim_SetInclinacionMultipleHumano(float fInclinacionPiernas, float fInclinacionTronco)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInclinacionMultipleHumano(fInclinacionPiernas, fInclinacionTronco);
		}
	}

	public void Anim_SetTorsionTiburon(float fCabeza, float fDorsal, float fAntecola, float fCola)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetTorsionTiburon(fCabeza, fDorsal, fAntecola, fCola);
		}
	}

	public void Anim_SetTorsionMorsa(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetTorsionMorsa(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
		}
	}

	public void Anim_SetTorsionCocodrilo(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetTorsionCocodrilo(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
		}
	}

	public void Anim_SetInclinacionTiburon(float fCabeza, float fDorsal, float fAntecola, float fCola)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInclinacionTiburon(fCabeza, fDorsal, fAntecola, fCola);
		}
	}

	public void Anim_SetInclinacionMorsa(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInclinacionMorsa(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
		}
	}

	public void Anim_SetInclinacionCocodrilo(float fPecho, float fCuello, float fCola1, float fCola2, float fCola3, float fCola4)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInclinacionCocodrilo(fPecho, fCuello, fCola1, fCola2, fCola3, fCola4);
		}
	}

	public void Anim_SetEjeGiroEnZHumano(TVector3 pPosRefGiroEnZ)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetEjeGiroEnZHumano(pPosRefGiroEnZ);
		}
	}

	public void Anim_SetAnguloEjeGiroEnZHumano(TAngulo Ang)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAnguloEjeGiroEnZHumano(Ang);
		}
	}

	public void Anim_QuitaEjeGiroEnZHumano()
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_QuitaEjeGiroEnZHumano();
		}
	}

	public void Anim_FijaPosicionDisparo(TVector3 pDestPos)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_FijaPosicionDisparo(pDestPos);
		}
	}

	public void Anim_QuitaFijarPosicionDisparo()
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_QuitaFijarPosicionDisparo();
		}
	}

	public void Anim_SetAperturaPuertasAscensor(float fOffsetApertura)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAperturaPuertasAscensor(fOffsetApertura);
		}
	}

	public void Anim_SetEjeGiroEnZ(TVector3 pPosRefGiroEnZ)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetEjeGiroEnZ(pPosRefGiroEnZ);
		}
	}

	public void Anim_SetAnguloEjeGiroEnZ(TAngulo Ang)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAnguloEjeGiroEnZ(Ang);
		}
	}

	public void Anim_QuitaEjeGiroEnZ()
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_QuitaEjeGiroEnZ();
		}
	}

	public void Anim_SetGiraRuedasLateral(TAngulo Ang)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetGiraRuedasLateral(Ang);
		}
	}

	public void Anim_SetGiraRuedasTraserasLateral(TAngulo Ang)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetGiraRuedasTraserasLateral(Ang);
		}
	}

	public void Anim_SetGiraRuedasAvance(TAngulo Ang)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetGiraRuedasAvance(Ang);
		}
	}

	public void Anim_SetGiraRuedasAvance(TAngulo AngFR, TAngulo AngFL, TAngulo AngRR, TAngulo AngRL)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetGiraRuedasAvance(AngFR, AngFL, AngRR, AngRL);
		}
	}

	public void Anim_SetElevaRuedas(bool bElevaRuedaFR, bool bElevaRuedaFL, bool bElevaRuedaRR, bool bElevaRuedaRL, float fDeltaRuedaFR, float fDeltaRuedaFL, float fDeltaRuedaRR, float fDeltaRuedaRL)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetElevaRuedas(bElevaRuedaFR, bElevaRuedaFL, bElevaRuedaRR, bElevaRuedaRL, fDeltaRuedaFR, fDeltaRuedaFL, fDeltaRuedaRR, fDeltaRuedaRL);
		}
	}

	public void Anim_SetAvanceCadenaL(float fAvance)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAvanceCadenaL(fAvance);
		}
	}

	public void Anim_SetAvanceCadenaR(float fAvance)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAvanceCadenaR(fAvance);
		}
	}

	public void Anim_SetInclinacionCanon(float fAngle)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetInclinacionCanon(fAngle);
		}
	}

	public void Anim_SetGiroTorreta(float fAngle)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetGiroTorreta(fAngle);
		}
	}

	public void Anim_SetRetrocesoTubo(float fAngle)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetRetrocesoTubo(fAngle);
		}
	}

	public void Anim_SetAperturaTapa(float fAngle)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAperturaTapa(fAngle);
		}
	}

	public void Anim_SetAperturaTapa_Torreta(float fAngle)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAperturaTapa_Torreta(fAngle);
		}
	}

	public void Anim_SetAperturaTapa_Trasera(float fAngle)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetAperturaTapa_Trasera(fAngle);
		}
	}

	public void Anim_SetSuspensionRuedaL(uint nRueda, float fAltura)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetSuspensionRuedaL(nRueda, fAltura);
		}
	}

	public void Anim_SetSuspensionRuedaR(uint nRueda, float fAltura)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetSuspensionRuedaR(nRueda, fAltura);
		}
	}

	public void Anim_SetSuspensionRueda(uint nRueda, float fAltura)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetSuspensionRueda(nRueda, fAltura);
		}
	}

	public void Anim_SetGiroArbitrario(float fX, float fY, float fZ)
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.Filtro_SetGiroArbitrario(fX, fY, fZ);
		}
	}

	/// <summary>
	/// -1 means no sequence. Otherwise the representative frames of the given sequence are turned
	/// on, with the current sequence and default nodes as context.
	/// </summary>
	public void Anim_ActivaFramesRepresentativos(int _iIdSeq)
	{
		if (_iIdSeq != -1)
		{
			TSecuencia secuencia = m_pInfoAnim.GetSecuencia((uint)_iIdSeq);
			if (secuencia != null)
			{
				m_pCtrlAnim.Anim_ActivaFramesRepresentativos(m_pInfoAnim.GetDatosAnimacion3d(), secuencia, m_pSecuenciaAct, m_pInfoAnim.GetNodosPorDefecto(), m_pInfoAnim.GetNumSecEnAbi(m_nSecuenciaAct));
			}
		}
	}

	/// <summary>
	/// Changes only the height of the cap; the volume's shape is kept.
	/// </summary>
	public void Anim_SetAlturaVolRender(float fAltura)
	{
		CGraphicVolume volume = m_pVisualDinamico.GetVolume();
		if (volume != null)
		{
			volume.SetHorizontalCap(fAltura);
		}
	}

	/// <summary>
	/// Writes the radius only when the render volume is a cylinder (type 1), and returns whether it
	/// did. Otherwise pfRadio is left untouched.
	/// </summary>
	public bool Anim_GetRadioVolRender(ref float pfRadio)
	{
		bool result = false;
		CGraphicVolume volume = ((m_pVisualDinamico != null) ? m_pVisualDinamico.GetVolume() : null);
		if (volume != null && volume.GetType() == 1)
		{
			pfRadio = volume.GetRadius();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Changes the radius only for a cylinder, and only when the new radius is positive; returns
	/// whether it changed.
	/// </summary>
	public bool Anim_SetRadioVolRender(float fNuevoRadio)
	{
		bool result = false;
		CGraphicVolume volume = ((m_pVisualDinamico != null) ? m_pVisualDinamico.GetVolume() : null);
		if (volume != null && volume.GetType() == 1 && fNuevoRadio > 0f)
		{
			volume.SetRadius(fNuevoRadio);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Replaces the volume with a four-vertex box, with corners set in the order (-x,+y), (+x,+y),
	/// (+x,-y), (-x,-y) and then capped at fAltura. A height of 0 or less, or a missing volume,
	/// leaves the volume unchanged.
	/// </summary>
	public void Anim_SetVolRenderCaja(float fAltura, float fXNegativa, float fXPositiva, float fYNegativa, float fYPositiva)
	{
		CGraphicVolume volume = ((m_pVisualDinamico != null) ? m_pVisualDinamico.GetVolume() : null);
		TVector2 v = default(TVector2);
		if (fAltura > 0f && volume != null)
		{
			volume.InitPolygon(4u);
			v = new TVector2(fXNegativa, fYPositiva);
			volume.SetVertex(0u, v);
			v = new TVector2(fXPositiva, fYPositiva);
			volume.SetVertex(1u, v);
			v = new TVector2(fXPositiva, fYNegativa);
			volume.SetVertex(2u, v);
			v = new TVector2(fXNegativa, fYNegativa);
			volume.SetVertex(3u, v);
			volume.SetHorizontalCap(fAltura);
		}
	}

	/// <summary>
	/// Scales a polygon volume (type 2) about its origin. Each vertex is multiplied by fFactor, and
	/// the cap is rebuilt as horizontal from the negated, scaled plane distance: dist -40 with
	/// factor 1.5 gives a cap at 60.
	/// </summary>
	public void Anim_ProporcionaVolRenderPoligonal(float fFactor)
	{
		CGraphicVolume volumen = GetVolumen();
		if (volumen != null && volumen.GetType() == 2)
		{
			for (uint uVertice = 0u; uVertice < volumen.GetNVertices(); uVertice++)
			{
				TVector2 v = default(TVector2);
				volumen.GetVertex(uVertice, ref v);
				ScaleVector(ref v, v, fFactor);
				volumen.SetVertex(uVertice, v);
			}
			TPlane3 plane = default(TPlane3);
			volumen.GetPlaneCap(ref plane);
			volumen.SetHorizontalCap(0f - plane.dist * fFactor);
		}
	}

	/// <summary>
	/// Sets an arbitrary cap plane, and only on a polygon volume.
	/// </summary>
	public void Anim_SetCapVolRender(TPlane3 Cap)
	{
		CGraphicVolume volume = ((m_pVisualDinamico != null) ? m_pVisualDinamico.GetVolume() : null);
		if (volume != null && volume.GetType() == 2)
		{
			volume.SetPlaneCap(Cap);
		}
	}

	/// <summary>
	/// Clears any forced geometry first, since Anim_SetGeometriaForzada refuses while one is
	/// active. Then the aspect's geometry is forced and the sequence geometry is reapplied where
	/// nothing is forced.
	/// </summary>
	public void Anim_FuerzaAspecto(TipoAspecto Aspecto)
	{
		m_bGeometriaForzadaActiva = false;
		Anim_SetAspecto(Aspecto, bForzado: true);
		ReflejarComoSecuenciaActual_PosibleCambioGeometria();
	}

	/// <summary>
	/// Returns to the current sequence's aspect, which also clears the forced flag.
	/// </summary>
	public void Anim_QuitaFuerzaAspecto()
	{
		Anim_SetAspecto(TipoAspecto.ASPECTO_DEFAULT);
		ReflejarComoSecuenciaActual_PosibleCambioGeometria();
	}

	public bool Anim_TieneAspecto(TipoAspecto Aspecto)
	{
		if (m_pInfoAnim != null)
		{
			return m_pInfoAnim.TieneAspecto(Aspecto);
		}
		return false;
	}

	/// <summary>
	/// Returns -1 for a null name, otherwise the ID from the animation info.
	/// </summary>
	public int Anim_GetIdGeometria(string pszName)
	{
		int result = -1;
		if (pszName != null)
		{
			result = m_pInfoAnim.GetGeometriaID(pszName);
		}
		return result;
	}

	/// <summary>
	/// Forces a geometry by name. It fails, returning false, when the name is null, unknown (-1) or
	/// a forced geometry is already active; Anim_QuitaGeometriaForzada must run first to change it.
	/// </summary>
	public bool Anim_SetGeometriaForzada(string pszName)
	{
		bool result = false;
		if (pszName != null && !m_bGeometriaForzadaActiva)
		{
			m_iGeometriaForzada = m_pInfoAnim.GetGeometriaID(pszName);
			if (m_iGeometriaForzada != -1)
			{
				m_pCtrlAnim.SetGeometria((uint)m_iGeometriaForzada);
				m_bGeometriaForzadaActiva = true;
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Same as the name version, but with an ID; only -1 is rejected.
	/// </summary>
	public bool Anim_SetGeometriaForzada(int iId)
	{
		bool result = false;
		if (iId != -1 && !m_bGeometriaForzadaActiva)
		{
			m_iGeometriaForzada = iId;
			m_pCtrlAnim.SetGeometria((uint)m_iGeometriaForzada);
			m_bGeometriaForzadaActiva = true;
			result = true;
		}
		return result;
	}

	public bool Anim_EstaActivadaGeometriaForzada()
	{
		return m_bGeometriaForzadaActiva;
	}

	/// <summary>
	/// Releases a forced geometry. The current sequence's geometry is restored, or the file's
	/// default when the sequence has none (-1).
	/// </summary>
	public void Anim_QuitaGeometriaForzada()
	{
		if (!m_bGeometriaForzadaActiva)
		{
			return;
		}
		m_bGeometriaForzadaActiva = false;
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.iGeometria != -1)
		{
			m_pCtrlAnim.SetGeometria((uint)m_pSecuenciaAct.iGeometria);
		}
		else
		{
			m_pCtrlAnim.SetGeometria(m_pInfoAnim.GetGeometriaPorDefecto());
		}
	}

	/// <summary>
	/// Sets transparency on the model graphic in slot 1, with fAlfa in 0..1 mapped to 0..32: 0.5
	/// becomes 16.
	/// </summary>
	public void Anim_EnableAlfaModelo3d(float fAlfa)
	{
		if (m_pVisualDinamico != null)
		{
			CVisualGrafico visualGrafico = m_pVisualDinamico.GetVisualGrafico(1u);
			if (visualGrafico != null)
			{
				visualGrafico.EnableAlfa((uint)(int)(fAlfa * 32f));
			}
		}
	}

	public void Anim_DisableAlfaModelo3d()
	{
		if (m_pVisualDinamico != null)
		{
			CVisualGrafico visualGrafico = m_pVisualDinamico.GetVisualGrafico(1u);
			if (visualGrafico != null)
			{
				visualGrafico.DisableAlfa();
			}
		}
	}

	public void SetLanzaSecuencias(bool bLanza)
	{
		m_bLanzaSecuencias = bLanza;
	}

	public virtual TModoAvance GetModoAvanceActual()
	{
		return TModoAvance.MA_NINGUNO;
	}

	/// <summary>
	/// Per-tick logic. It runs only when pintable, and for a chained child only when the parent is
	/// the caller. It stores the new sector, angle and position, runs sequence extras, subclass
	/// logic and particles, then advances the controller and sprites. Finally it runs the child, so
	/// a child always ticks right after its parent.
	/// </summary>
	public void Run(TSector pSector, TAngulo Angulo, TVector3 VecPos, bool bSoyTuPadreDeAvance = false)
	{
		if ((m_pBichoPadreEnganchadoAvance == null || bSoyTuPadreDeAvance) && m_bPintable)
		{
			m_bPintadoEnTickAnterior = true;
			m_pSectorAct = pSector;
			m_AnguloAct = Angulo;
			m_VecPosAct = VecPos;
			RunExtrasSecuencia();
			RunParticular();
			RunParticulas();
			// Cleared here so GetSecuenciaRecienLanzada is true only during the first Run after a
			// launch.
			m_bSecuenciaRecienLanzada = false;
			m_UltAngulo = m_AnguloAct;
			if (m_bPintadoEnTickAnterior)
			{
				m_pCtrlAnim.Run();
				UpdateGraficoCirculoSeleccion();
				UpdateGraficoPegoteExpresion();
				m_vecUltPos = m_VecPosAct;
				m_pUltSector = m_pSectorAct;
				if (m_pBichoHijoEnganchadoAvance != null)
				{
					if (m_pBichoSonidosLogicos != null && m_pBichoHijoEnganchadoAvance != null)
					{
						// The child takes its mask list from the parent's display instance before
						// running, so both hide the same parts.
						AbiInstance abiPadre = m_pBichoSonidosLogicos.GetAbiInstance();
						if (abiPadre != null)
						{
							AbiInstance abiHijo = m_pBichoHijoEnganchadoAvance.GetAbiInstance();
							if (abiHijo != null)
							{
								abiHijo.SetMaskListOverride(abiPadre);
							}
						}
					}
					m_pBichoHijoEnganchadoAvance.GetAnimador().Run(m_pBichoHijoEnganchadoAvance.GetSector(), m_pBichoHijoEnganchadoAvance.GetAngulo(), m_pBichoHijoEnganchadoAvance.m_DescPos.Posicion, bSoyTuPadreDeAvance: true);
				}
			}
		}
	}

	/// <summary>
	/// Creates the silhouette helper if needed and runs it; returns false while no helper exists.
	/// </summary>
	public bool RunSilueta()
	{
		bool result = false;
		SetUsaSilueta();
		if (m_pUsaSilueta != null)
		{
			result = m_pUsaSilueta.Run();
		}
		return result;
	}

	public virtual void RunParticular()
	{
	}

	/// <summary>
	/// Skips the draw update for scenarios that are not painted this tick.
	/// </summary>
	public void BeforeDraw(TAngulo Angulo, TDescriptorPosicion DescPos, uint uEscenario)
	{
		if (Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)uEscenario).IsPintadoDuranteEsteTick())
		{
			BeforeDrawParticular(Angulo, DescPos, uEscenario);
		}
	}

	/// <summary>
	/// Subclasses may override this to add work before draw; the base only runs Update.
	/// </summary>
	public virtual void BeforeDrawParticular(TAngulo Angulo, TDescriptorPosicion DescPos, uint uEscenario)
	{
		Update(Angulo, DescPos, uEscenario);
	}

	/// <summary>
	/// Always unhooks from the previous parent first. The new parent is stored in every case, but
	/// the models are linked only when the parent is a vehicle whose animator has a 3D model and
	/// this animator has its own model and controller.
	/// </summary>
	public void Engancha(CBicho pPadre)
	{
		Desengancha();
		m_pBichoAQEE = pPadre;
		if (m_pBichoAQEE != null && m_pBichoAQEE.GetAnimador() != null && m_pBichoAQEE.GetAnimador().m_pVisual3d != null && m_pVisual3d != null && m_pCtrlAnim != null && m_pBichoAQEE.GetTipoBicho() == TipoBicho.TPB_VEHICULO && m_pBichoAQEE.GetAnimador().m_pVisual3d.GetModelo3D() != null)
		{
			m_pCtrlAnim.EnganchaModeloObjeto3D(m_pBichoAQEE.GetAnimador().m_pVisual3d.GetModelo3D());
		}
	}

	/// <summary>
	/// Unlinks the models only when both sides have 3D visuals, and clears the stored parent in
	/// every case.
	/// </summary>
	public void Desengancha()
	{
		if (m_pBichoAQEE != null && m_pBichoAQEE.GetAnimador() != null && m_pBichoAQEE.GetAnimador().m_pVisual3d != null && m_pVisual3d != null && m_pCtrlAnim != null)
		{
			m_pCtrlAnim.DesenganchaModeloObjeto3D();
		}
		m_pBichoAQEE = null;
	}

	public bool EstaEnganchadoAAlguien()
	{
		return m_pBichoAQEE != null;
	}

	/// <summary>
	/// Called on the child. It registers pHijo on the parent's animator so the parent runs it, and
	/// stores pPadre so this animator's own Run and Update wait for the parent.
	/// </summary>
	public void EnganchaAvance(CBicho pHijo, CBicho pPadre)
	{
		if (pPadre != null && pPadre.GetAnimador() != null && pHijo != null)
		{
			pPadre.GetAnimador().MeEnganchoATuAvance(pHijo);
		}
		m_pBichoPadreEnganchadoAvance = pPadre;
	}

	/// <summary>
	/// Removes this animator from its parent's child slot and forgets the parent.
	/// </summary>
	public void DesenganchaAvance()
	{
		if (m_pBichoPadreEnganchadoAvance != null && m_pBichoPadreEnganchadoAvance.GetAnimador() != null)
		{
			m_pBichoPadreEnganchadoAvance.GetAnimador().MeDesenganchoDeTuAvance();
		}
		m_pBichoPadreEnganchadoAvance = null;
	}

	public void MeEnganchoATuAvance(CBicho pHijo)
	{
		m_pBichoHijoEnganchadoAvance = pHijo;
	}

	public void MeDesenganchoDeTuAvance()
	{
		m_pBichoHijoEnganchadoAvance = null;
	}

	/// <summary>
	/// Playable length of the current sequence. With a start frame, the length counts from that
	/// frame: length 40 and start 10 give 31. The result is never below 1, and it is 1 when the
	/// sequence is unknown.
	/// </summary>
	public int GetLongitudSecActual()
	{
		int result = 1;
		TSecuencia secuencia = m_pInfoAnim.GetSecuencia(m_nSecuenciaAct);
		if (secuencia != null)
		{
			if (secuencia.fFrameEmpieza < 0f)
			{
				result = secuencia.iLongitudSec;
			}
			else
			{
				result = (int)(secuencia.iLongitudSec - secuencia.fFrameEmpieza + 1f);
				if (result < 1)
				{
					result = 1;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Advance step of the current sequence, or 0 without a sequence.
	/// </summary>
	public float GetPasoAnimAvanceSecActual()
	{
		float result = 0f;
		if (m_pSecuenciaAct != null)
		{
			result = m_pSecuenciaAct.fPasoAnimAvance;
		}
		return result;
	}

	/// <summary>
	/// Same rule as GetLongitudSecActual, applied to any sequence number.
	/// </summary>
	public int GetLongitudSecuencia(uint nSecuencia)
	{
		int result = 1;
		TSecuencia secuencia = m_pInfoAnim.GetSecuencia(nSecuencia);
		if (secuencia != null)
		{
			if (secuencia.fFrameEmpieza < 0f)
			{
				result = secuencia.iLongitudSec;
			}
			else
			{
				result = (int)(secuencia.iLongitudSec - secuencia.fFrameEmpieza + 1f);
				if (result < 1)
				{
					result = 1;
				}
			}
		}
		return result;
	}

	public uint GetNumSecActual()
	{
		return m_nSecuenciaAct;
	}

	/// <summary>
	/// The controller's frame is read at most once per main loop update and cached. Later calls in
	/// the same update return the cached value even after the controller has advanced.
	/// </summary>
	public float GetFotogramaActual()
	{
		if (m_cacheFotogramaActualIndex != OriginalGame.s_mainLoopUpdateIndex)
		{
			m_cacheFotogramaActualIndex = OriginalGame.s_mainLoopUpdateIndex;
			m_cacheFotogramaActualValue = ((m_pCtrlAnim != null) ? m_pCtrlAnim.GetFotogramaActual() : 0f);
		}
		return m_cacheFotogramaActualValue;
	}

	/// <summary>
	/// Zeroes the output first, so an unknown sequence yields a zero vector.
	/// </summary>
	public void GetPosRelGenSecuencia(uint nSeq, ref TVectorCyl pVec)
	{
		SetZero(ref pVec);
		TSecuencia secuencia = m_pInfoAnim.GetSecuencia(nSeq);
		if (secuencia != null)
		{
			pVec.CopyFrom(secuencia.vPosRelGen);
		}
	}

	public TAngulo GetAngGenSecuencia(uint nSeq)
	{
		TAngulo result = default(TAngulo);
		result.SetZero();
		TSecuencia secuencia = m_pInfoAnim.GetSecuencia(nSeq);
		if (secuencia != null)
		{
			result.CopyFrom(secuencia.AngGen);
		}
		return result;
	}

	public bool GetPonerFinalTrasHerido(uint nSecuencia)
	{
		bool result = false;
		TSecuencia secuencia = m_pInfoAnim.GetSecuencia(nSecuencia);
		if (secuencia != null)
		{
			result = secuencia.bPonFinalTrasHerido;
		}
		return result;
	}

	/// <summary>
	/// Shows or hides the visual. The flamethrower is ended and blood is ended and unbound from
	/// slot 2. The other particle managers are dropped, so effects restart from scratch when a
	/// sequence asks for them again.
	/// </summary>
	public void SetPintable(bool bPintable)
	{
		if (m_pVisualDinamico != null)
		{
			m_pVisualDinamico.Show(bPintable);
		}
		if (m_pLanzallamas != null)
		{
			m_pLanzallamas.End();
			m_pLanzallamas = null;
			m_pColisionPlaneLanzallamas = null;
		}
		m_pParticulasSoplete = null;
		m_pParticulasChapoteo = null;
		m_pParticulasChapoteoOrilla = null;
		m_pParticulasChapoteoRemar = null;
		m_pParticulasBubblesSuperficie = null;
		m_pParticulasHumoTabaco = null;
		m_pParticulasSoplete = null;
		if (m_pBlood != null)
		{
			m_pBlood.End();
			m_pBlood = null;
			m_pVisualDinamico.SetVisualGrafico(null, 2u);
		}
		m_bPintable = bPintable;
	}

	/// <summary>
	/// Creates the silhouette helper only for an initialised animator with a visual, bound with the
	/// same parameters miSav uses after loading.
	/// </summary>
	public void SetUsaSilueta()
	{
		if (m_bOk && m_pUsaSilueta == null && m_pVisualDinamico != null)
		{
			m_pUsaSilueta = new CUsaSilueta();
			if (m_pUsaSilueta != null)
			{
				m_pUsaSilueta.Init();
				m_pUsaSilueta.SetVisualDinamico(m_pVisualDinamico, 1, 6);
			}
		}
	}

	public uint GetFrameMarcaTiempoSecActual(string szNombreMarca = null)
	{
		return GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, szNombreMarca);
	}

	public uint GetFrameMarcaTiempoNumSec(uint uNumSec, string szNombreMarca = null)
	{
		return m_pInfoAnim.GetFrameMarcaTiempoNumSec(uNumSec, szNombreMarca);
	}

	/// <summary>
	/// True when nSeq is current and the frame, truncated, equals nFrame: frame 12.7 matches 12.
	/// </summary>
	public bool EstaSecEnFrame(uint nSeq, uint nFrame)
	{
		bool result = false;
		if (nSeq == m_nSecuenciaAct)
		{
			result = (uint)GetFotogramaActual() == nFrame;
		}
		return result;
	}

	/// <summary>
	/// Only sequences with exactly one time mark can match. The truncated current frame is compared
	/// with that mark's frame.
	/// </summary>
	public bool EstaSecEnMarcaTiempo(uint nSeq)
	{
		bool result = false;
		if (nSeq == m_nSecuenciaAct && m_pSecuenciaAct != null && m_pSecuenciaAct.uCantMarcasTiempo == 1)
		{
			result = (uint)GetFotogramaActual() == m_pSecuenciaAct.paMarcasTiempo[0].uFrame;
		}
		return result;
	}

	public bool TieneMarcaTiempo(uint nSeq)
	{
		bool result = false;
		TSecuencia secuencia = m_pInfoAnim.GetSecuencia(nSeq);
		if (secuencia != null)
		{
			result = secuencia.TieneMarcaTiempo();
		}
		return result;
	}

	public bool SecExiste(uint nSeq)
	{
		if (m_pInfoAnim.GetSecuencia(nSeq) == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs after a load. The model link is rebuilt from the parent controller's frame data, and
	/// the sprite manager is fetched again because it is not saved.
	/// </summary>
	public void PostCarga()
	{
		if (m_pBichoAQEE != null && m_pBichoAQEE.GetAnimador() != null && m_pBichoAQEE.GetAnimador().m_pVisual3d != null && m_pCtrlAnim != null)
		{
			m_pCtrlAnim.EnganchaModeloObjeto3D(m_pBichoAQEE.GetAnimador().m_pCtrlAnim.GetFrameData().m_pModelo);
		}
		m_pGestorAnimacionSprites = Globals.g_pJuego.GetGestorAnimacionSprites();
	}

	/// <summary>
	/// Binds the model graphic to the controller's frame data and filter, and fetches the sprite
	/// manager.
	/// </summary>
	public void PostInit()
	{
		if (m_pVisual3d != null && m_pCtrlAnim != null)
		{
			m_pVisual3d.SetFrameData(m_pCtrlAnim.GetFrameData(), m_pCtrlAnim.GetFiltro());
		}
		m_pGestorAnimacionSprites = Globals.g_pJuego.GetGestorAnimacionSprites();
	}

	/// <summary>
	/// Links to the parent vehicle's model when Engancha ran before that model existed, and only if
	/// no link is in place yet.
	/// </summary>
	public void PostInitEnganche()
	{
		if (m_pBichoAQEE != null && m_pCtrlAnim != null && !m_pCtrlAnim.EnganchadoModeloObjeto3D() && m_pBichoAQEE.GetTipoBicho() == TipoBicho.TPB_VEHICULO && m_pBichoAQEE.GetAnimador().m_pVisual3d.GetModelo3D() != null)
		{
			m_pCtrlAnim.EnganchaModeloObjeto3D(m_pBichoAQEE.GetAnimador().m_pVisual3d.GetModelo3D());
		}
	}

	/// <summary>
	/// Moves the visual to another scenario's visual world. The flamethrower is ended, and splash
	/// managers are moved with the visual. Position and angle are reapplied at once, taking the
	/// parent's angle when the sequence has flag 256. Nothing happens when the scenario is
	/// unchanged.
	/// </summary>
	public void Transfer(int nEscenario, TSector pSector)
	{
		if (m_nEscenario == nEscenario)
		{
			return;
		}
		CDescEscenario descOrigen = Globals.g_pMundo.GetDescEscenario(m_nEscenario);
		CDescEscenario descDestino = Globals.g_pMundo.GetDescEscenario(nEscenario);
		if (descOrigen != null && descOrigen.GetEmv() != null && descDestino != null && descDestino.GetEmv() != null)
		{
			descOrigen.GetEmv().MoverVisualDinamico(descDestino.GetEmv(), m_pVisualDinamico);
			if (m_pLanzallamas != null)
			{
				m_pLanzallamas.End();
				m_pLanzallamas = null;
				m_pColisionPlaneLanzallamas = null;
			}
			if (m_pParticulasChapoteo != null)
			{
				m_pParticulasChapoteo.Transfer((uint)nEscenario);
			}
			if (m_pParticulasChapoteoRemar != null)
			{
				m_pParticulasChapoteoRemar.Transfer((uint)nEscenario);
			}
			if (m_pParticulasChapoteoOrilla != null)
			{
				m_pParticulasChapoteoOrilla.Transfer((uint)nEscenario);
			}
			m_nEscenario = nEscenario;
			if (m_bPintable)
			{
				m_pVisualDinamico.SetPos(m_VecPosAct);
				m_pVisualDinamico.SetAngle(m_AnguloAct);
				if (m_pBichoPadreEnganchadoAvance != null && m_pBichoPadreEnganchadoAvance.GetAnimador() != null && m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(256u))
				{
					m_pVisualDinamico.SetAngle(m_pBichoPadreEnganchadoAvance.GetAnimador().m_pVisualDinamico.GetAngle());
				}
			}
		}
		// A flamethrower is still alive here only when one of the scenarios had no visual world,
		// so it is deactivated instead of moved.
		if (m_pLanzallamas != null)
		{
			m_pLanzallamas.DesactivarSistema();
		}
	}

	public void SetBichoSonidosLogicos(CBicho pBicho)
	{
		m_pBichoSonidosLogicos = pBicho;
	}

	public virtual TModoHerido QueModoHeridoCorresponde()
	{
		return TModoHerido.MH_NINGUNO;
	}

	public virtual bool PodriaPonerSecuenciaAsociadaModoHerido(TModoHerido ModoHerido)
	{
		return false;
	}

	/// <summary>
	/// Reshapes the render volume into a cylinder; always returns 0, even without a volume.
	/// </summary>
	public int SetVolumenCilindrico(float fRadio, float fAltura)
	{
		int result = 0;
		if (m_pVisualDinamico != null)
		{
			CGraphicVolume volume = m_pVisualDinamico.GetVolume();
			if (volume != null)
			{
				volume.InitCylinder(fRadio, fAltura);
			}
		}
		return result;
	}

	/// <summary>
	/// Copies nVertices entries of aVertices into the volume, so the array must hold at least that
	/// many. Then caps the volume at fAltura; always returns 0.
	/// </summary>
	public int SetVolumenPoligonal(int nVertices, TVector2[] aVertices, float fAltura)
	{
		int result = 0;
		if (m_pVisualDinamico != null)
		{
			CGraphicVolume volume = m_pVisualDinamico.GetVolume();
			if (volume != null)
			{
				volume.InitPolygon((uint)nVertices);
				for (int i = 0; i < nVertices; i++)
				{
					volume.SetVertex((uint)i, aVertices[i]);
				}
				volume.SetHorizontalCap(fAltura);
			}
		}
		return result;
	}

	public void TEST_RecargaTexturasBicho()
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.TEST_RecargaTexturasBicho();
		}
	}

	/// <summary>
	/// Resolves joint names to IDs, reporting unknown names, and looks up their offsets. Returns 1
	/// when nJoints is 0 or any name is unknown; an unknown joint gets a zero offset.
	/// </summary>
	public int FindOffsetJoints(int nJoints, string[] papszJoints, TVector3[] paPos)
	{
		int result = 1;
		if (nJoints != 0)
		{
			int[] aiJoints = new int[nJoints];
			for (int i = 0; i < nJoints; i++)
			{
				aiJoints[i] = m_pInfoAnim.GetJointID(papszJoints[i], bShowError: true);
			}
			result = FindOffsetJoints(nJoints, aiJoints, paPos);
			aiJoints = null;
		}
		return result;
	}

	/// <summary>
	/// Single-joint version: paPos receives the offset, and only nJoints 1 is handled. Any other
	/// count returns 1 without touching paPos.
	/// </summary>
	public int FindOffsetJoints(int nJoints, string papszJoints, ref TVector3 paPos)
	{
		int result = 1;
		if (nJoints == 1)
		{
			int[] aiJoints = new int[1];
			TVector3[] aPos = new TVector3[1];
			aiJoints[0] = m_pInfoAnim.GetJointID(papszJoints, bShowError: true);
			aPos[0] = TVector3.Zero;
			result = FindOffsetJoints(nJoints, aiJoints, aPos);
			paPos = aPos[0];
			aiJoints = null;
			aPos = null;
		}
		return result;
	}

	/// <summary>
	/// Fills the shared rotational data from the controller, then reads each joint's offset
	/// relative to the entity. An ID of -1 yields zero and a result of 1. Without a controller,
	/// paPos is untouched and the result is 0.
	/// </summary>
	public int FindOffsetJoints(int nJoints, int[] paiJoints, TVector3[] paPos)
	{
		int result = 0;
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.CalculaInfoRotAsincrona(s_InfoRotacional_Objetos3d_Animador);
			for (int i = 0; i < nJoints; i++)
			{
				if (paiJoints[i] != -1)
				{
					paPos[i] = s_InfoRotacional_Objetos3d_Animador.GetEstadoJoint((uint)paiJoints[i]);
				}
				else
				{
					paPos[i] = TVector3.Zero;
					result = 1;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Offset of a named joint in the current pose. The joint counts as found only when a current
	/// sequence exists, that sequence is present in the animation data, and the lookup succeeds.
	/// </summary>
	public TVector3 FindOffsetJointSecActual(string pszJoint, ref bool pFound)
	{
		TVector3 result = TVector3.Zero;
		string[] papszJoints = new string[1] { pszJoint };
		TVector3[] aPos = new TVector3[1] { new TVector3(0f, 0f, 0f) };
		pFound = false;
		if (m_pSecuenciaAct != null && m_pInfoAnim.GetNumSecEnAbi(m_nSecuenciaAct) != uint.MaxValue && FindOffsetJoints(1, papszJoints, aPos) == 0)
		{
			result = aPos[0];
			pFound = true;
		}
		return result;
	}

	/// <summary>
	/// Rotates pvOffsetASumar by the current facing angle in the horizontal plane, then adds it to
	/// the joint offset. At 90 degrees an offset of (3,0,0) becomes (0,3,0). The result is still
	/// relative, so callers add m_VecPosAct.
	/// </summary>
	public TVector3 FindPosJointSecActual(string pszJoint, TVector3 pvOffsetASumar)
	{
		TVector3 result = default(TVector3);
		bool pFound = false;
		TVector3 vOffsetJoint = FindOffsetJointSecActual(pszJoint, ref pFound);
		float fCos = m_AnguloAct.Cos();
		float fSin = m_AnguloAct.Sin();
		result.x = vOffsetJoint.x + (pvOffsetASumar.x * fCos - pvOffsetASumar.y * fSin);
		result.y = vOffsetJoint.y + (pvOffsetASumar.x * fSin + pvOffsetASumar.y * fCos);
		result.z = vOffsetJoint.z + pvOffsetASumar.z;
		return result;
	}

	public TVector3 FindPosJointSecActual(string pszJoint)
	{
		bool pFound = false;
		return FindOffsetJointSecActual(pszJoint, ref pFound);
	}

	/// <summary>
	/// Despite the parameter name, this takes a joint index.
	/// </summary>
	public TVector3 FindPosJointSecActual(int pszJoint)
	{
		bool pFound = false;
		return FindOffsetJointSecActual(pszJoint, ref pFound);
	}

	/// <summary>
	/// Index version using the reusable arrays. For -1, pFound is left as the caller set it and
	/// zero is returned.
	/// </summary>
	public TVector3 FindOffsetJointSecActual(int iJoint, ref bool pFound)
	{
		TVector3 result = TVector3.Zero;
		if (iJoint != -1)
		{
			aiJoint_FindOffsetJointSecActual[0] = iJoint;
			pFound = false;
			if (m_pSecuenciaAct != null && m_pInfoAnim.GetNumSecEnAbi(m_nSecuenciaAct) != uint.MaxValue && FindOffsetJoints(1, aiJoint_FindOffsetJointSecActual, vPosJointLocal_FindOffsetJointSecActual) == 0)
			{
				result = vPosJointLocal_FindOffsetJointSecActual[0];
				pFound = true;
			}
		}
		return result;
	}

	public TVector3 FindPosJointSecActual(int iJoint, TVector3 pvOffsetASumar)
	{
		TVector3 result = default(TVector3);
		bool pFound = false;
		TVector3 vOffsetJoint = FindOffsetJointSecActual(iJoint, ref pFound);
		float fCos = m_AnguloAct.Cos();
		float fSin = m_AnguloAct.Sin();
		result.x = vOffsetJoint.x + (pvOffsetASumar.x * fCos - pvOffsetASumar.y * fSin);
		result.y = vOffsetJoint.y + (pvOffsetASumar.x * fSin + pvOffsetASumar.y * fCos);
		result.z = vOffsetJoint.z + pvOffsetASumar.z;
		return result;
	}

	/// <summary>
	/// Safe before loading: false when no animation info exists.
	/// </summary>
	public bool TieneSecuencia(uint nSeq)
	{
		if (m_pInfoAnim == null || m_pInfoAnim.GetSecuencia(nSeq) == null)
		{
			return false;
		}
		return true;
	}

	public void Anim_SetFrameAbsolutoNormalizado(float fPosAnim)
	{
		m_fFrameAbsolutoNormalizado = fPosAnim;
	}

	public float Anim_GetFrameAbsolutoNormalizado()
	{
		return m_fFrameAbsolutoNormalizado;
	}

	public void Anim_DesactivaSilueta()
	{
		if (m_pUsaSilueta != null)
		{
			m_pUsaSilueta.SetSilueta(TipoSiluetaAnimador.SILUETA_NINGUNA, false);
		}
	}

	public void Anim_ActivaSilueta(TipoSiluetaAnimador Silueta, bool bEnmascarable = false)
	{
		if (m_pUsaSilueta != null)
		{
			m_pUsaSilueta.SetSilueta(Silueta, bEnmascarable);
		}
	}

	public void Anim_SetColorSilueta(byte r, byte g, byte b)
	{
		if (m_pUsaSilueta != null)
		{
			m_pUsaSilueta.SetColor(r, g, b);
		}
	}

	/// <summary>
	/// Starts a blood burst at the chest joint, unless blood is disallowed or a burst is already
	/// running. Type 0 uses 32 particles and type 1 uses 60; other types create nothing. The visual
	/// goes to slot 2, and a failed Init leaves no system. The burst plays only once.
	/// </summary>
	public void Anim_LaunchBlood(int iBloodType)
	{
		TVector3 pos = default(TVector3);
		if (!m_bBloodAllowed || m_pBlood != null)
		{
			return;
		}
		AddVector(ref pos, m_VecPosAct, FindPosJointSecActual(m_pInfoAnim.GetNodoPecho(), TVector3.Zero));
		switch (iBloodType)
		{
		case 0:
			m_pBlood = new CPSystemBlood();
			if (m_pBlood.Init(32u, pos, TVector3.Zero, 0, m_nEscenario) != 1)
			{
				m_pBlood.ActivarSistema(aForcePlayFlag: false);
				CVisualParticulas3D pVisualSangre = new CVisualParticulas3D();
				pVisualSangre.Init(m_pBlood);
				m_pVisualDinamico.SetVisualGrafico(pVisualSangre, 2u);
			}
			else
			{
				m_pBlood = null;
			}
			break;
		case 1:
			m_pBlood = new CPSystemBlood();
			if (m_pBlood.Init(60u, pos, TVector3.Zero, 1, m_nEscenario) != 1)
			{
				m_pBlood.ActivarSistema(aForcePlayFlag: false);
				CVisualParticulas3D pVisualSangreIntensa = new CVisualParticulas3D();
				pVisualSangreIntensa.Init(m_pBlood);
				m_pVisualDinamico.SetVisualGrafico(pVisualSangreIntensa, 2u);
			}
			else
			{
				m_pBlood = null;
			}
			break;
		}
		m_bBloodExtraoficial = false;
		if (m_pBlood != null)
		{
			m_pBlood.SetOnce(bOnce: true);
		}
	}

	public bool Anim_HayTransicionEnCurso()
	{
		if (m_pCtrlAnim == null)
		{
			return false;
		}
		return m_pCtrlAnim.HayTransicionEnCurso();
	}

	/// <summary>
	/// Blends two sequences by hand. The frame is shifted by the primary sequence's start frame: -1
	/// with start 10 gives 10, and 5 gives 15. On success the primary becomes the current sequence.
	/// The launch flags are raised even on failure.
	/// </summary>
	public int Anim_SetInterpolacionManual(uint nSecPrincipal, uint nSecSecundaria, float fFactor = 1f, float fFrame = -1f, uint uSentido = 1u)
	{
		int iResult = 1;
		TSecuencia pSecPrincipal = m_pInfoAnim.GetSecuencia(nSecPrincipal);
		TSecuencia pSecSecundaria = m_pInfoAnim.GetSecuencia(nSecSecundaria);
		if (pSecPrincipal != null && pSecSecundaria != null && m_pCtrlAnim != null)
		{
			float fFrameReal = fFrame;
			if (pSecPrincipal.fFrameEmpieza > 0f)
			{
				if (fFrameReal < 0f)
				{
					fFrameReal = 0f;
				}
				fFrameReal += pSecPrincipal.fFrameEmpieza;
			}
			iResult = m_pCtrlAnim.SetInterpolacionManual(m_pInfoAnim.GetNumSecEnAbi(nSecPrincipal), m_pInfoAnim.GetNumSecEnAbi(nSecSecundaria), fFactor, fFrameReal, uSentido);
			if (iResult != 1)
			{
				ReflejarComoSecuenciaActual(nSecPrincipal);
			}
		}
		m_bSecuenciaRecienLanzada = true;
		m_bPrimerUpdateDesdeSecuenciaRecienLanzada = true;
		return iResult;
	}

	/// <summary>
	/// Puts the bitmap for the circle type onto the sprite. It needs the sprite manager, which
	/// PostInit or PostCarga provide.
	/// </summary>
	protected void UpdateGraficoCirculoSeleccion()
	{
		if (m_TipoCirculoSeleccion != 0 && m_pVisualSpriteSeleccion != null && m_pGestorAnimacionSprites != null)
		{
			switch (m_TipoCirculoSeleccion)
			{
			case TipoCirculoSeleccion.TYPE1:
				m_pVisualSpriteSeleccion.SetFrameData(m_pGestorAnimacionSprites.GetBitmap(CGestorAnimacionSprites.TTipoAnimacion.SELECCION1), 0u);
				break;
			case TipoCirculoSeleccion.TYPE2:
				m_pVisualSpriteSeleccion.SetFrameData(m_pGestorAnimacionSprites.GetBitmap(CGestorAnimacionSprites.TTipoAnimacion.SELECCION2), 0u);
				break;
			}
		}
	}

	/// <summary>
	/// Places the expression sprite 15 units above the head joint and picks the bitmap for the
	/// current type.
	/// </summary>
	protected void UpdateGraficoPegoteExpresion()
	{
		if (m_TipoPegoteExpresion != 0 && m_pVisualSpritePegoteExpresion != null && m_pGestorAnimacionSprites != null)
		{
			bool pFound = false;
			TVector3 drawOffSet = FindOffsetJointSecActual(m_pInfoAnim.GetNodoCabeza(), ref pFound);
			drawOffSet.z += 15f;
			m_pVisualSpritePegoteExpresion.SetDrawOffSet(drawOffSet);
			m_pVisualSpritePegoteExpresion.SetFrameData(m_pGestorAnimacionSprites.GetBitmap(TiposPegoteExpresion.PEGOTES_GetTipoAnimacionPorPegote(m_TipoPegoteExpresion)), 0u);
		}
	}

	protected void UpdateNodosDesdeInicioHasta(float _fFrameFinal)
	{
		UpdateNodosDeSecuenciaDesdeInicioHasta(m_pSecuenciaAct, _fFrameFinal);
	}

	/// <summary>
	/// Rebuilds node visibility as if the sequence had played from frame 0 up to, but not
	/// including, _fFrameFinal. Every per-tick entry is applied in order, and the forced lists are
	/// reapplied after each entry so they keep precedence. A frame of -1 skips the work.
	/// </summary>
	protected void UpdateNodosDeSecuenciaDesdeInicioHasta(TSecuencia _pSeq, float _fFrameFinal)
	{
		if (_fFrameFinal == -1f || _pSeq == null || m_pCtrlAnim == null)
		{
			return;
		}
		m_pCtrlAnim.SetNodosVisiblesApagaObligatoriamente();
		m_pCtrlAnim.SetNodosVisiblesEnciendeObligatoriamente();
		uint uNumNodosPorTick = (uint)_pSeq.iNumNodosPorTick;
		for (int iFrame = 0; iFrame < (int)_fFrameFinal; iFrame++)
		{
			for (uint uNodo = 0u; uNodo < uNumNodosPorTick; uNodo++)
			{
				if (_pSeq.aNodosPorTick[uNodo].iFrame == iFrame)
				{
					m_pCtrlAnim.SetNodosVisiblesEnciende(_pSeq.aNodosPorTick[uNodo].auNodosEnciende);
					m_pCtrlAnim.SetNodosVisiblesApaga(_pSeq.aNodosPorTick[uNodo].auNodosApaga);
					m_pCtrlAnim.SetNodosVisiblesApagaObligatoriamente();
					m_pCtrlAnim.SetNodosVisiblesEnciendeObligatoriamente();
				}
			}
		}
	}

	/// <summary>
	/// Decides whether a sequence is entered with a transition. The first rule that applies wins.
	/// The target forbidding transitions means a cut. Otherwise a transition that the current
	/// sequence defines toward the target is used. A caller table (bHayInfoTransPorTabla) keeps the
	/// caller's arguments. After that comes the target's rule for coming from any sequence, then
	/// the current sequence's rule for going to any sequence; without any rule the caller's
	/// arguments stand. Returns 1 when the sequence is unknown.
	/// </summary>
	protected int LanzaNumSecMirarTransicion(uint nSecuencia, bool bHayInfoTransPorTabla = false, bool bConTransicion = false, uint uTicks = 0u, bool bSincronizada = false, float fFrame = -1f, uint uSentido = 1u)
	{
		int result = 1;
		bool bDecidido = false;
		TSecuencia secuencia = m_pInfoAnim.GetSecuencia(nSecuencia);
		if (secuencia != null)
		{
			bool bTieneInfoTransiciones = secuencia.TieneInfoTransiciones();
			TTransiciones pInfoTransiciones = secuencia.pInfoTransiciones;
			if (bTieneInfoTransiciones && !pInfoTransiciones.PermitesQueTeHaganTransicion())
			{
				bConTransicion = false;
				bDecidido = true;
			}
			if (!bDecidido && m_pSecuenciaAct != null && m_pSecuenciaAct.TieneInfoTransiciones())
			{
				TAnimTransicion pTransicion = GetTransicionDefinidaHacia(nSecuencia);
				if (pTransicion != null)
				{
					bConTransicion = pTransicion.HayTransicion();
					uTicks = pTransicion.uTicks;
					bSincronizada = pTransicion.bSincronizada;
					bDecidido = true;
				}
			}
			if (!bDecidido && bHayInfoTransPorTabla)
			{
				bDecidido = true;
			}
			if (!bDecidido && bTieneInfoTransiciones)
			{
				TTransiciones pInfoTransicionesNueva = secuencia.pInfoTransiciones;
				if (pInfoTransicionesNueva.EstaDefinidaDeTodas())
				{
					bConTransicion = pInfoTransicionesNueva.HayTransicionDeTodas();
					uTicks = pInfoTransicionesNueva.uTicksDeTodas;
					bSincronizada = false;
					bDecidido = true;
				}
			}
			if (!bDecidido && m_pSecuenciaAct != null && m_pSecuenciaAct.TieneInfoTransiciones())
			{
				TTransiciones pInfoTransicionesActual = m_pSecuenciaAct.pInfoTransiciones;
				if (!bDecidido && pInfoTransicionesActual.EstaDefinidaATodas())
				{
					bConTransicion = pInfoTransicionesActual.HayTransicionATodas();
					uTicks = pInfoTransicionesActual.uTicksATodas;
					bSincronizada = false;
					bDecidido = true;
				}
			}
			if (bConTransicion)
			{
				result = SetTransicionANumSec(nSecuencia, uTicks, bSincronizada, fFrame, uSentido);
			}
			else
			{
				result = SetSecuenciaNumero(nSecuencia, fFrame, uSentido);
			}
		}
		return result;
	}

	/// <summary>
	/// Pushes position, reference, ordering and angle to the dynamic visual, then forwards the
	/// frame data to the model. A chained child is skipped unless the parent calls it. After this
	/// animator is done, its child is updated with the child's own position.
	/// </summary>
	protected void Update(TAngulo Angulo, TDescriptorPosicion DescPos, uint uEscenario, bool bSoyTuPadreDeAvance = false)
	{
		TVector3 vOrg = default(TVector3);
		if (m_pBichoPadreEnganchadoAvance != null && !bSoyTuPadreDeAvance)
		{
			return;
		}
		if (m_bPintable)
		{
			TVector3 vPosOrdenacion = DescPos.Posicion;
			TVector3 vPosReferencia = DescPos.Posicion;
			TAngulo anguloCopy = Angulo;
			if (m_pBichoPadreEnganchadoAvance != null && m_pBichoPadreEnganchadoAvance.GetAnimador() != null && m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(256u))
			{
				anguloCopy.CopyFrom(m_pBichoPadreEnganchadoAvance.GetAnimador().m_pVisualDinamico.GetAngle());
			}
			if (m_pSecuenciaAct != null)
			{
				// Flag 4 freezes the ordering position at the first Update after it appears.
				// Leaving the flag resets the sentinel so the next use captures a new position.
				if (m_pSecuenciaAct.Flags.IsSet(4u))
				{
					if (m_vPosFijaVisualDinamico_Ord.x == float.MaxValue)
					{
						m_vPosFijaVisualDinamico_Ord = DescPos.Posicion;
					}
				}
				else
				{
					m_vPosFijaVisualDinamico_Ord.x = float.MaxValue;
				}
				// Flag 2 does the same for the reference position.
				if (m_pSecuenciaAct.Flags.IsSet(2u))
				{
					if (m_vPosFijaVisualDinamico_Ref.x == float.MaxValue)
					{
						m_vPosFijaVisualDinamico_Ref = DescPos.Posicion;
					}
				}
				else
				{
					m_vPosFijaVisualDinamico_Ref.x = float.MaxValue;
				}
				// On the first Update after a launch, flag 8 shifts the frozen ordering position
				// by the sequence's relative displacement, rotated by the angle. Flag 4096
				// captures the angle to hold.
				if (m_bPrimerUpdateDesdeSecuenciaRecienLanzada)
				{
					if (m_pSecuenciaAct.Flags.IsSet(8u))
					{
						AddVector(ref m_vPosFijaVisualDinamico_Ord, m_vPosFijaVisualDinamico_Ord, Angulo, m_pSecuenciaAct.vPosRelGen);
					}
					if (m_pSecuenciaAct.Flags.IsSet(4096u))
					{
						m_AnguloFijaVisualDinamico.CopyFrom(Angulo);
					}
				}
				if (m_pSecuenciaAct.Flags.IsSet(4u))
				{
					vPosOrdenacion = m_vPosFijaVisualDinamico_Ord;
				}
				// Animator-level overrides are checked after the sequence flags, so they win.
				if (m_bOrdenSetPosOrdenAPelo)
				{
					vPosOrdenacion = m_vPosFijaVisualDinamico_Ord_PorOrden;
				}
				if (m_pSecuenciaAct.Flags.IsSet(2u))
				{
					vPosReferencia = m_vPosFijaVisualDinamico_Ref;
				}
				if (m_bFijarVisualDinamicoNivelAnimador_Ref)
				{
					vPosReferencia = m_vPosFijaVisualDinamicoNivelAnimador_Ref;
				}
				if (m_pSecuenciaAct.Flags.IsSet(4096u))
				{
					anguloCopy.CopyFrom(m_AnguloFijaVisualDinamico);
				}
				if (m_bFijarAnguloVisualDinamicoNivelAnimador_Ref)
				{
					anguloCopy.CopyFrom(m_AnguloFijaVisualDinamico);
				}
				// Flag 16 applies the sequence's ordering displacement as the visual's origin;
				// otherwise the origin is zero.
				if (m_pSecuenciaAct.Flags.IsSet(16u))
				{
					vOrg = m_pSecuenciaAct.vDesplazamiento_Ord;
				}
				else
				{
					vOrg = TVector3.Zero;
				}
				m_pVisualDinamico.SetOrg(vOrg);
			}
			m_pVisualDinamico.SetDescPosMundo(DescPos);
			m_pVisualDinamico.SetEscenario(uEscenario);
			m_pVisualDinamico.SetPosReferencia(vPosReferencia);
			m_pVisualDinamico.SetPosOrdenacion(vPosOrdenacion);
			m_pVisualDinamico.SetAngle(anguloCopy);
		}
		if (m_pVisual3d != null && m_pCtrlAnim != null)
		{
			m_pVisual3d.SetFrameData(m_pCtrlAnim.GetFrameData(), m_pCtrlAnim.GetFiltro());
		}
		m_bPrimerUpdateDesdeSecuenciaRecienLanzada = false;
		if (m_pBichoHijoEnganchadoAvance != null)
		{
			m_pBichoHijoEnganchadoAvance.GetAnimador().Update(m_pBichoHijoEnganchadoAvance.GetAngulo(), m_pBichoHijoEnganchadoAvance.GetpDescPos(), (uint)m_pBichoHijoEnganchadoAvance.m_nEscenario, bSoyTuPadreDeAvance: true);
		}
	}

	/// <summary>
	/// Flag 1 of the current sequence, false without a sequence.
	/// </summary>
	protected bool SecActEsAvanceManual()
	{
		bool result = false;
		if (m_pSecuenciaAct != null)
		{
			result = m_pSecuenciaAct.Flags.IsSet(1u);
		}
		return result;
	}

	/// <summary>
	/// Flag 8192 of the current sequence, false without a sequence.
	/// </summary>
	protected bool SecActEsPonerYOlvidar()
	{
		bool result = false;
		if (m_pSecuenciaAct != null)
		{
			result = m_pSecuenciaAct.Flags.IsSet(8192u);
		}
		return result;
	}

	protected bool SecuenciaIsAtEnd()
	{
		bool result = false;
		if (m_pCtrlAnim != null)
		{
			result = m_pCtrlAnim.SecuenciaIsAtEnd();
		}
		return result;
	}

	protected uint GetSentido()
	{
		uint result = 1u;
		if (m_pCtrlAnim != null)
		{
			result = m_pCtrlAnim.GetSentido();
		}
		return result;
	}

	/// <summary>
	/// Advances the controller by fFramesAvance, unless the sequence follows a parent (flag 256).
	/// Then it copies the parent's relative position: parent frame 15 of 30 gives 0.5, and a parent
	/// length of 1 gives 0. Afterwards it updates node visibility, adopts a sequence the controller
	/// switched to by itself, and plays the sounds passed since the previous frame.
	/// </summary>
	protected void AvanzaAnimacion(float fFramesAvance)
	{
		float fAntesDeAvanzar = 0f;
		float fUltimoFrame = 0f;
		if (m_pCtrlAnim != null)
		{
			fAntesDeAvanzar = GetFotogramaActual();
			fUltimoFrame = fAntesDeAvanzar;
			bool bSincronizadoConPadre = false;
			if (m_pBichoPadreEnganchadoAvance != null && m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(256u))
			{
				CAnimador pAnimadorPadre = m_pBichoPadreEnganchadoAvance.GetAnimador();
				if (pAnimadorPadre != null)
				{
					bSincronizadoConPadre = true;
					if (pAnimadorPadre.m_fLongSecActual == 1f)
					{
						m_pCtrlAnim.SetFotogramaActualNormalizado(0f);
					}
					else
					{
						m_pCtrlAnim.AvanzaAnimacion(0f);
						m_pCtrlAnim.SetFotogramaActualNormalizado(pAnimadorPadre.GetFotogramaActual() / pAnimadorPadre.m_fLongSecActual);
					}
				}
			}
			if (!bSincronizadoConPadre)
			{
				m_pCtrlAnim.AvanzaAnimacion(fFramesAvance);
				if (fAntesDeAvanzar >= fFramesAvance)
				{
					fAntesDeAvanzar -= fFramesAvance;
				}
				// The previous frame is taken back to before this advance, wrapping through the
				// frame count: at frame 2 with an advance of 5 on 30 frames, it becomes 27.
				fUltimoFrame -= fFramesAvance;
				if (fUltimoFrame < 0f)
				{
					fUltimoFrame += m_pCtrlAnim.GetFotogramas();
				}
			}
			float fDespuesDeAvanzar = GetFotogramaActual();
			UpdateNodosVisiblesPorAvanceAnimacion(fAntesDeAvanzar, fDespuesDeAvanzar);
			// The controller may have chained into another sequence. Its name is mapped back to a
			// number, and that sequence is reflected so flags and effects follow it.
			if (m_pSecuenciaAct != null && m_pCtrlAnim.GetSeqIdx() != m_pInfoAnim.GetNumSecEnAbi(m_nSecuenciaAct) && m_pCtrlAnim != null)
			{
				uint uSecuencia = CInfoAnim.ENUMSEC_FindByName(m_pCtrlAnim.GetSeqName(), false);
				if (m_pInfoAnim.GetSecuencia(uSecuencia) != null)
				{
					ReflejarComoSecuenciaActual(uSecuencia);
					m_bPrimerUpdateDesdeSecuenciaRecienLanzada = true;
				}
			}
		}
		LanzarSonidoFrameSecuenciaAct(fUltimoFrame);
	}

	protected void UpdateFrameNormalizado()
	{
		if (m_pCtrlAnim != null)
		{
			m_pCtrlAnim.SetFotogramaActualNormalizado(m_fFrameAbsolutoNormalizado);
		}
	}

	/// <summary>
	/// Corrects the held angle when a sequence's built-in turn differs from the turn wanted. The
	/// tick's turn is scaled by excess over wanted: a sequence turning 90 for a wanted 60 has an
	/// excess of 30, so a 6 degree tick moves the held angle by 6*30/60 = 3, against the direction
	/// of the turn.
	/// </summary>
	protected void CompensaGiroVolumen(TAngulo TotalGiroSecuencia, TAngulo GiroRealDeseado)
	{
		TAngulo AngGiroTick = default(TAngulo);
		AngGiroTick.SetResta(m_AnguloAct, m_UltAngulo);
		TAngulo AngExceso = default(TAngulo);
		AngExceso.SetResta(TotalGiroSecuencia, GiroRealDeseado);
		float fCompensacion;
		if (AngGiroTick.EsPositivo())
		{
			fCompensacion = AngGiroTick.GetGrados() * AngExceso.GetGrados() / GiroRealDeseado.GetGrados();
			m_AnguloFijaVisualDinamico.SetResta(m_AnguloFijaVisualDinamico, TAngulo.MakeAnguloGrados(fCompensacion));
			return;
		}
		AngGiroTick.SetResta(TAngulo.c_ZeroAng, AngGiroTick);
		fCompensacion = AngGiroTick.GetGrados() * AngExceso.GetGrados() / GiroRealDeseado.GetGrados();
		m_AnguloFijaVisualDinamico.SetSuma(m_AnguloFijaVisualDinamico, TAngulo.MakeAnguloGrados(fCompensacion));
	}

	protected bool GetSecuenciaRecienLanzada()
	{
		return m_bSecuenciaRecienLanzada;
	}

	/// <summary>
	/// Resets every field to its initial state. The frozen positions use an x of float.MaxValue as
	/// the not-captured sentinel. The blood permission is read from the global parameter. Init and
	/// Serialise call this before filling the fields.
	/// </summary>
	private void BorraVars()
	{
		m_pGestorAnimacionSprites = null;
		m_bLanzaSecuencias = true;
		m_bBloodExtraoficial = false;
		m_bBloodAllowed = false;
		m_bCacheNextRender = false;
		m_fLongSecActual = 1f;
		m_UltAngulo = TAngulo.c_ZeroAng;
		m_vecUltPos = TVector3.Zero;
		m_bPintadoEnTickAnterior = true;
		m_pUltSector = null;
		m_pSectorAct = null;
		m_AnguloAct = TAngulo.c_ZeroAng;
		m_VecPosAct = TVector3.Zero;
		m_pszToken = null;
		m_pCtrlAnim = null;
		m_TipoCirculoSeleccion = TipoCirculoSeleccion.NONE;
		m_TipoPegoteExpresion = 0;
		m_bCacheEstatico = false;
		m_uMaximasEntradasCacheEstatico = 0u;
		m_pInfoAnim = null;
		m_pVisualDinamico = null;
		m_nSecuenciaAct = uint.MaxValue;
		m_pSecuenciaAct = null;
		m_pBichoAQEE = null;
		m_pBichoHijoEnganchadoAvance = null;
		m_pBichoPadreEnganchadoAvance = null;
		m_pVisual3d = null;
		m_pVisualSpriteSeleccion = null;
		m_pVisualSpritePegoteExpresion = null;
		m_pBlood = null;
		m_pBubbles = null;
		m_pParticulasBubblesSuperficie = null;
		m_pParticulasSoplete = null;
		m_pParticulasChapoteo = null;
		m_pParticulasChapoteoRemar = null;
		m_pParticulasChapoteoOrilla = null;
		m_pParticulasHumoTabaco = null;
		m_pHombreEnllamas = null;
		m_pLanzallamas = null;
		m_pColisionPlaneLanzallamas = null;
		m_bPintable = true;
		m_vPosFijaVisualDinamico_Ref.x = float.MaxValue;
		m_vPosFijaVisualDinamico_Ord.x = float.MaxValue;
		m_vPosFijaVisualDinamico_Ord_PorOrden = TVector3.Zero;
		m_bOrdenSetPosOrdenAPelo = false;
		m_nEscenario = 0;
		m_pBichoSonidosLogicos = null;
		m_bFijarVisualDinamicoNivelAnimador_Ref = false;
		m_vPosFijaVisualDinamicoNivelAnimador_Ref.x = float.MaxValue;
		m_bFijarAnguloVisualDinamicoNivelAnimador_Ref = false;
		m_AnguloFijaVisualDinamico = TAngulo.c_ZeroAng;
		m_sFileAni = "";
		m_fFrameAbsolutoNormalizado = 0f;
		m_bSecuenciaRecienLanzada = false;
		m_bPrimerUpdateDesdeSecuenciaRecienLanzada = false;
		m_bGeometriaForzadaActiva = false;
		m_iGeometriaForzada = 0;
		m_bHasMotionBlur = false;
		m_bVisualDinamicoPreferente = false;
		m_bVisualDinamicoPreferenteForzado = false;
		m_bVisualDinamicoUltimo = false;
		m_bVisualDinamicoUltimoConMascaras = false;
		m_bVisualDinamicoFondo = false;
		m_Aspecto = TipoAspecto.ASPECTO_DEFAULT;
		m_bAspectoForzado = false;
		m_pUsaSilueta = null;
		m_vDirPosBubblesSuperficie = TVector3.Zero;
		m_iTicksActualizacionPosBubblesSuperficie = TICKS_ACTUALIZACION_POS_BUBBLES_SUPERFICIE;
		bool bNoQuieroSangre = Globals.g_pParametrosGlobales.GetPorIndice_Bool_NO_QUIERO_SANGRE;
		m_bBloodAllowed = !bNoQuieroSangre;
	}

	/// <summary>
	/// Removes the dynamic visual from its scenario's visual world and drops the particle systems,
	/// the controller and the silhouette. m_bOk is left for the caller to clear.
	/// </summary>
	private void LiberaVars()
	{
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(m_nEscenario);
		if (descEscenario != null && descEscenario.GetEmv() != null && m_pVisualDinamico != null)
		{
			descEscenario.GetEmv().BorrarVisualDinamico(m_pVisualDinamico);
			m_pVisualDinamico = null;
		}
		m_pBlood = null;
		m_pBubbles = null;
		m_pParticulasBubblesSuperficie = null;
		m_pParticulasSoplete = null;
		m_pParticulasChapoteo = null;
		m_pParticulasChapoteoRemar = null;
		m_pParticulasChapoteoOrilla = null;
		m_pParticulasHumoTabaco = null;
		m_pLanzallamas = null;
		m_pHombreEnllamas = null;
		m_pColisionPlaneLanzallamas = null;
		m_sFileAni = "";
		m_pCtrlAnim = null;
		m_pUsaSilueta = null;
	}

	/// <summary>
	/// Reads the file name from the key's value and loads it; returns 1 on any load failure.
	/// </summary>
	private int Init_FicheroAni(CMsb pMsb)
	{
		int result = 0;
		string pszFileAni = pMsb.GetStr();
		if (Anim_SetAni(pszFileAni) != 0)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Reads ALTURA as given and RADIO multiplied by aRescale (20 with 1.75 gives 35). A missing
	/// key counts as 0, and the method always returns 0.
	/// </summary>
	private int Init_Circle(CMsb pDatos, CVisualDinamico pVisualDinamico, float aRescale)
	{
		int result = 0;
		CGraphicVolume volume = pVisualDinamico.GetVolume();
		float fRadio = 0f;
		float fAltura = 0f;
		if (result == 0)
		{
			CMsb pMsbAltura = pDatos.FindKey("ALTURA");
			if (pMsbAltura != null)
			{
				fAltura = pMsbAltura.GetFloat();
			}
			else
			{
				fAltura = 0f;
			}
		}
		if (result == 0)
		{
			CMsb pMsbRadio = pDatos.FindKey("RADIO");
			if (pMsbRadio != null)
			{
				fRadio = pMsbRadio.GetFloat() * aRescale;
			}
			else
			{
				fRadio = 0f;
			}
		}
		volume.InitCylinder(fRadio, fAltura);
		return result;
	}

	/// <summary>
	/// Reads the VERTICES list into a polygon that must be forceable into a convex
	/// counter-clockwise shape. It is then copied into the volume and capped at ALTURA, or 0
	/// without it. An optional TAPA of exactly three points replaces the cap with the plane through
	/// them. Returns 1 for no vertices, a polygon that cannot be made convex, or a TAPA with any
	/// other count.
	/// </summary>
	private int Init_Polygon(CMsb pDatos, CVisualDinamico pVisualDinamico, float aRescale)
	{
		int result = 0;
		CGraphicVolume volume = m_pVisualDinamico.GetVolume();
		CMsb pMsbVertices = pDatos.FindKey("VERTICES");
		if (pMsbVertices != null)
		{
			int numIndexed = pMsbVertices.GetNumIndexed();
			if (numIndexed != 0)
			{
				int iVertice = 0;
				CPolygon2 polygon = new CPolygon2();
				polygon.Init((uint)numIndexed);
				for (; iVertice < numIndexed && result == 0; iVertice++)
				{
					CMsb pMsbVertice = pMsbVertices.GetByIndex(iVertice);
					if (pMsbVertice != null)
					{
						TVector2 wp = default(TVector2);
						pMsbVertice.GetVector2(ref wp);
						polygon.SetVertex((uint)iVertice, wp);
					}
				}
				if (!CPolygon2.ForceConvexoAntiHorario(polygon))
				{
					result = 1;
				}
				else
				{
					volume.InitPolygon((uint)numIndexed);
					iVertice = 0;
					while (iVertice < numIndexed)
					{
						volume.SetVertex((uint)iVertice, polygon.GetVertex((uint)iVertice));
						iVertice++;
					}
					polygon.End();
					volume.SetHorizontalCap(0f);
					CMsb pMsbAltura = pDatos.FindKey("ALTURA");
					if (pMsbAltura != null)
					{
						float fAltura = pMsbAltura.GetFloat();
						volume.SetHorizontalCap(fAltura);
					}
					CMsb pMsbTapa = pDatos.FindKey("TAPA");
					if (pMsbTapa != null)
					{
						numIndexed = pMsbTapa.GetNumIndexed();
						if (numIndexed != 3)
						{
							result = 1;
						}
						else
						{
							TPlane3 plane = default(TPlane3);
							TVector3 vert = default(TVector3);
							pMsbTapa.GetByIndex(0).GetVector3(ref vert);
							TVector3 vert2 = default(TVector3);
							pMsbTapa.GetByIndex(1).GetVector3(ref vert2);
							TVector3 vert3 = default(TVector3);
							pMsbTapa.GetByIndex(2).GetVector3(ref vert3);
							SetPlane(ref plane, vert, vert2, vert3);
							volume.SetPlaneCap(plane);
						}
					}
				}
			}
			else
			{
				result = 1;
			}
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Item 0 names the shape ("Cilindro" or "Poligono") and item 1 holds its data; both shapes use
	/// a rescale of 1.75. A missing type or an unknown name returns 1.
	/// </summary>
	private int Init_Volumen(CMsb pMsb)
	{
		int result = 0;
		string pszTipo = "";
		if (result == 0)
		{
			CMsb pMsbTipo = pMsb.GetByIndex(0);
			if (pMsbTipo != null)
			{
				pszTipo = pMsbTipo.GetStr();
			}
			else
			{
				pszTipo = "Desconocido";
			}
			if (pMsbTipo == null)
			{
				result = 1;
			}
		}
		if (result == 0)
		{
			CMsb pMsbDatos = pMsb.GetByIndex(1);
			if (Base.strcmp(pszTipo, "Cilindro") == 0)
			{
				if (Init_Circle(pMsbDatos, m_pVisualDinamico, 1.75f) != 0)
				{
					result = 1;
				}
			}
			else if (Base.strcmp(pszTipo, "Poligono") == 0)
			{
				if (Init_Polygon(pMsbDatos, m_pVisualDinamico, 1.75f) != 0)
				{
					result = 1;
				}
			}
			else
			{
				result = 1;
			}
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Saves or loads the parts that depend on the animation file. On load, the description is
	/// reloaded and the visual and model graphic are re-created before the volume, because the
	/// volume lives in the visual. The controller is then restored through the description. The
	/// sequence, display object, particles and sprites are rebuilt, followed by aspect, silhouette
	/// and the chain links.
	/// </summary>
	private int miSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			m_pInfoAnim = m_pGestorAnis.CargaInfoAnim(m_sFileAni);
			CrearVisualDinamico();
			CrearVisualesGraficos();
		}
		miSavVolumen(_pRW);
		m_pCtrlAnim = m_pInfoAnim.GrabaCargaCtrlAnim(_pRW, m_pCtrlAnim);
		m_pCtrlAnim.ActualizaMaterialesCadenas(m_pInfoAnim);
		if (_pRW.IsReading())
		{
			m_pSecuenciaAct = m_pInfoAnim.GetSecuencia(m_nSecuenciaAct);
			if (m_pVisualDinamico != null)
			{
				m_pVisualDinamico.Show(m_bPintable);
				GameObject gameObject = m_pCtrlAnim.GetControladorAnimacion3d().GetDisplayObject(aCreateFlag: true);
				if (gameObject != null)
				{
					GameToUnity.SetGameVisualDinamico(gameObject, m_pCtrlAnim.GetControladorAnimacion3d(), m_pVisualDinamico, (m_pBichoSonidosLogicos != null) ? m_pBichoSonidosLogicos.GetToken() : null);
				}
			}
			ReflejarComoSecuenciaActual_Actualiza_Particulas();
			ReflejarComoSecuenciaActual_Actualiza_Lanzallamas();
			Anim_SetCirculoSeleccion(m_TipoCirculoSeleccion);
			Anim_SetPegoteExpresion(m_TipoPegoteExpresion);
		}
		m_bAspectoForzado = _pRW.savType(m_bAspectoForzado);
		m_Aspecto = (TipoAspecto)_pRW.savType((byte)m_Aspecto);
		if (_pRW.IsReading())
		{
			Anim_SetAspecto(m_Aspecto, m_bAspectoForzado);
		}
		_pRW.savSerialiseInstance(ref m_pUsaSilueta);
		if (m_pVisualDinamico != null && _pRW.IsReading() && m_pUsaSilueta != null)
		{
			m_pUsaSilueta.SetVisualDinamico(m_pVisualDinamico, 1, 6);
			m_pUsaSilueta.PostCarga();
		}
		m_pBichoPadreEnganchadoAvance = _pRW.savPtr(m_pBichoPadreEnganchadoAvance);
		m_pBichoHijoEnganchadoAvance = _pRW.savPtr(m_pBichoHijoEnganchadoAvance);
		return 0;
	}

	/// <summary>
	/// Writes the volume type, then its data. A cylinder stores radius and height. A polygon stores
	/// its vertex count, cap plane and each vertex, and on load it is re-created before the
	/// vertices are set. Other types store only the tag.
	/// </summary>
	private int miSavVolumen(ISavRW _pRW)
	{
		CGraphicVolume volume = m_pVisualDinamico.GetVolume();
		uint uTipo = _pRW.savType(volume.GetType());
		switch (uTipo)
		{
		case 1u:
		{
			float fRadio = volume.GetRadius();
			float fAltura = volume.GetHeight();
			fRadio = _pRW.savType(fRadio);
			fAltura = _pRW.savType(fAltura);
			if (_pRW.IsReading())
			{
				volume.InitCylinder(fRadio, fAltura);
			}
			break;
		}
		case 2u:
		{
			uint uNumVertices = _pRW.savType(volume.GetNVertices());
			TPlane3 plane = default(TPlane3);
			if (_pRW.IsWriting())
			{
				volume.GetPlaneCap(ref plane);
			}
			plane = _pRW.savType(plane);
			if (_pRW.IsReading())
			{
				volume.InitPolygon(uNumVertices, plane);
			}
			for (uint uVertice = 0u; uVertice < uNumVertices; uVertice++)
			{
				if (_pRW.IsWriting())
				{
					TVector2 data = default(TVector2);
					volume.GetVertex(uVertice, ref data);
					_pRW.savType(data);
				}
				else
				{
					TVector2 data = _pRW.savType(TVector2.Zero);
					volume.SetVertex(uVertice, data);
				}
			}
			break;
		}
		}
		return 0;
	}

	/// <summary>
	/// Creates the dynamic visual in the current scenario's visual world. Its class is chosen in
	/// this priority: último con máscaras, último, preferente, fondo, normal. Without a visual
	/// world the field stays null, and Init then fails.
	/// </summary>
	private void CrearVisualDinamico()
	{
		CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(m_nEscenario);
		if (descEscenario != null && descEscenario.GetEmv() != null)
		{
			if (m_bVisualDinamicoUltimoConMascaras)
			{
				m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_ULTIMO_CON_MASCARAS);
			}
			else if (m_bVisualDinamicoUltimo)
			{
				m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_ULTIMO);
			}
			else if (m_bVisualDinamicoPreferente)
			{
				m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_PREFERENTE);
			}
			else if (m_bVisualDinamicoFondo)
			{
				m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_FONDO);
			}
			else
			{
				m_pVisualDinamico = descEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
			}
		}
	}

	/// <summary>
	/// Creates the model graphic once, reserves seven graphic slots and puts the model in slot 1.
	/// The other slots are 0 selection, 2 blood, 3 bubbles, 4 expression and 5 burning man.
	/// </summary>
	private void CrearVisualesGraficos()
	{
		if (m_pVisual3d == null)
		{
			m_pVisual3d = new CVisualGraficoModelo3d();
			m_pVisual3d.Init();
			m_pVisualDinamico.SetNumVisualesGraficos(7u);
			m_pVisualDinamico.SetVisualGrafico(m_pVisual3d, 1u);
		}
	}

	private int SetSecuenciaNumero(uint nSecuencia, float fFrame = -1f, uint uSentido = 1u)
	{
		return SetSecuenciaNumero_LowLevel(nSecuencia, fFrame, uSentido);
	}

	/// <summary>
	/// Jumps straight to a sequence. A frame of -1 means the controller's default, but a sequence
	/// with a start frame shifts it: -1 with start 10 becomes 10. The sequence is reflected as
	/// current even if the controller rejects it; 1 is returned only when the number is unknown.
	/// </summary>
	private int SetSecuenciaNumero_LowLevel(uint nSecuencia, float fFrame = -1f, uint uSentido = 1u)
	{
		int result = 1;
		TSecuencia secuencia = m_pInfoAnim.GetSecuencia(nSecuencia);
		if (secuencia != null)
		{
			float fFrameReal = fFrame;
			if (secuencia.fFrameEmpieza > 0f)
			{
				if (fFrameReal < 0f)
				{
					fFrameReal = 0f;
				}
				fFrameReal += secuencia.fFrameEmpieza;
			}
			result = SetSecuenciaInterno(m_pInfoAnim.GetNumSecEnAbi(nSecuencia), secuencia.auNodosEnciende, secuencia.auNodosApaga, fFrameReal, uSentido);
			ReflejarComoSecuenciaActual(nSecuencia);
		}
		return result;
	}

	/// <summary>
	/// Same as SetSecuenciaNumero_LowLevel, but with a blended transition of nTicks.
	/// </summary>
	private int SetTransicionANumSec(uint nSecuencia, uint nTicks, bool bSincronizada = false, float fFrame = -1f, uint uSentido = 1u)
	{
		int result = 1;
		TSecuencia secuencia = m_pInfoAnim.GetSecuencia(nSecuencia);
		if (secuencia != null)
		{
			float fFrameReal = fFrame;
			if (secuencia.fFrameEmpieza > 0f)
			{
				if (fFrameReal < 0f)
				{
					fFrameReal = 0f;
				}
				fFrameReal += secuencia.fFrameEmpieza;
			}
			result = SetTransicionInterno(m_pInfoAnim.GetNumSecEnAbi(nSecuencia), secuencia.auNodosEnciende, secuencia.auNodosApaga, (int)nTicks, bSincronizada, fFrameReal, uSentido);
			ReflejarComoSecuenciaActual(nSecuencia);
		}
		return result;
	}

	/// <summary>
	/// Asks the controller to play the animation-data sequence and raises both launch flags.
	/// Without a controller it returns 0.
	/// </summary>
	private int SetSecuenciaInterno(uint uNumEnAbi, uint[] auNodosEnciende, uint[] auNodosApaga, float fFrame = -1f, uint uSentido = 1u)
	{
		int result = 0;
		if (m_pCtrlAnim != null)
		{
			result = m_pCtrlAnim.SetSecuencia(uNumEnAbi, fFrame, uSentido);
		}
		m_bSecuenciaRecienLanzada = true;
		m_bPrimerUpdateDesdeSecuenciaRecienLanzada = true;
		return result;
	}

	/// <summary>
	/// A synchronised transition is requested from the controller with flag value 2; otherwise no
	/// flags are passed.
	/// </summary>
	private int SetTransicionInterno(uint uNumEnAbi, uint[] auNodosEnciende, uint[] auNodosApaga, int nTicksTransicion, bool bSincronizada = false, float fFrame = -1f, uint uSentido = 1u)
	{
		int result = 0;
		if (m_pCtrlAnim != null)
		{
			uint uFlagsTransicion = 0u;
			if (bSincronizada)
			{
				uFlagsTransicion = 2u;
			}
			result = m_pCtrlAnim.SetTransicion(uNumEnAbi, (uint)nTicksTransicion, uFlagsTransicion, fFrame, uSentido);
		}
		m_bSecuenciaRecienLanzada = true;
		m_bPrimerUpdateDesdeSecuenciaRecienLanzada = true;
		return result;
	}

	/// <summary>
	/// On first use, binds the display instance to this visual and token. It then applies node
	/// visibility in a fixed order (defaults, sequence on, sequence off, forced off, forced on), so
	/// a forced-on node ends up visible. Shadow casting follows bApagaSombra.
	/// </summary>
	private void UpdateNodosVisiblesYSombra(uint[] auNodosEnciende, uint[] auNodosApaga, bool bApagaSombra)
	{
		if (m_pCtrlAnim != null)
		{
			AbiInstance abiInstance = m_pCtrlAnim.GetControladorAnimacion3d().GetOrConstructAbiInstance();
			if (abiInstance != null)
			{
				if (abiInstance.m_visualDinamico == null)
				{
					abiInstance.SetGameVisualDinamico(m_pCtrlAnim.GetControladorAnimacion3d(), m_pVisualDinamico);
					string pszToken = ((m_pBichoSonidosLogicos != null) ? m_pBichoSonidosLogicos.GetToken() : null);
					if (pszToken != null)
					{
						abiInstance.SetDisableInViewFlags(pszToken);
					}
				}
				abiInstance.SetDisableShadowCastingWithFade(bApagaSombra);
			}
			m_pCtrlAnim.SetNodosVisiblesPorDefecto(m_pInfoAnim.GetNodosPorDefecto());
			m_pCtrlAnim.SetNodosVisiblesEnciende(auNodosEnciende);
			m_pCtrlAnim.SetNodosVisiblesApaga(auNodosApaga);
			m_pCtrlAnim.SetNodosVisiblesApagaObligatoriamente();
			m_pCtrlAnim.SetNodosVisiblesEnciendeObligatoriamente();
			m_pCtrlAnim.SetSombraActiva(!bApagaSombra);
		}
	}

	/// <summary>
	/// Returns the existing display object without creating one; null when none exists yet.
	/// </summary>
	public GameObject GetGameObject()
	{
		if (m_pCtrlAnim == null)
		{
			return null;
		}
		return m_pCtrlAnim.GetControladorAnimacion3d().GetDisplayObject(aCreateFlag: false);
	}

	/// <summary>
	/// Visibility is kept as two 32-bit node masks. Every per-tick entry whose frame is at or
	/// before the current frame is applied in table order, switching nodes on and then off. With
	/// entries at frames 5 and 12 and the current frame 8, only the first applies.
	/// </summary>
	private void UpdateNodosVisiblesPorAvanceAnimacion(float fAntesDeAvanzar, float fDespuesDeAvanzar)
	{
		if (m_pSecuenciaAct != null && m_pCtrlAnim != null && m_pSecuenciaAct.iNumNodosPorTick != 0)
		{
			uint uNodos0 = m_pCtrlAnim.m_auNodosActual[0];
			uint uNodos1 = m_pCtrlAnim.m_auNodosActual[1];
			int iFrame = (int)fDespuesDeAvanzar;
			for (int i = 0; i < m_pSecuenciaAct.iNumNodosPorTick; i++)
			{
				if (iFrame >= m_pSecuenciaAct.aNodosPorTick[i].iFrame)
				{
					uNodos0 |= m_pSecuenciaAct.aNodosPorTick[i].auNodosEnciende[0];
					uNodos1 |= m_pSecuenciaAct.aNodosPorTick[i].auNodosEnciende[1];
					uNodos0 &= ~m_pSecuenciaAct.aNodosPorTick[i].auNodosApaga[0];
					uNodos1 &= ~m_pSecuenciaAct.aNodosPorTick[i].auNodosApaga[1];
				}
			}
			m_pCtrlAnim.SetNodosVisibles(uNodos0, uNodos1);
		}
	}

	private CGraphicVolume GetVolumen()
	{
		CGraphicVolume result = null;
		if (m_pVisualDinamico != null)
		{
			result = m_pVisualDinamico.GetVolume();
		}
		return result;
	}

	/// <summary>
	/// Makes nSecuencia current and applies everything the sequence carries: length, ordering
	/// class, aspect, geometry, particles, bazooka smoke, flamethrower, texture swaps, node
	/// visibility, and shadow from flag 32768. An unknown number leaves m_pSecuenciaAct null and
	/// applies nothing.
	/// </summary>
	private void ReflejarComoSecuenciaActual(uint nSecuencia)
	{
		m_nSecuenciaAct = nSecuencia;
		m_pSecuenciaAct = m_pInfoAnim.GetSecuencia(m_nSecuenciaAct);
		if (m_pSecuenciaAct != null)
		{
			m_fLongSecActual = m_pSecuenciaAct.iLongitudSec;
			ReflejarComoSecuenciaActual_PosibleCambioOrdenacionPreferente();
			ReflejarComoSecuenciaActual_PosibleCambioAspecto();
			ReflejarComoSecuenciaActual_PosibleCambioGeometria();
			ReflejarComoSecuenciaActual_Actualiza_Particulas();
			ReflejarComoSecuenciaActual_Actualiza_Bazoca();
			ReflejarComoSecuenciaActual_Actualiza_Lanzallamas();
			ReflejarComoSecuenciaActual_CompruebaMultiTexturas();
			UpdateNodosVisiblesYSombra(m_pSecuenciaAct.auNodosEnciende, m_pSecuenciaAct.auNodosApaga, m_pSecuenciaAct.Flags.IsSet(32768u));
		}
	}

	/// <summary>
	/// Returns the first transition the current sequence defines toward the target, or null.
	/// </summary>
	private TAnimTransicion GetTransicionDefinidaHacia(uint nNuevaSecuencia)
	{
		TAnimTransicion result = null;
		if (m_pSecuenciaAct != null)
		{
			TTransiciones pInfoTransiciones = m_pSecuenciaAct.pInfoTransiciones;
			for (uint uTransicion = 0u; uTransicion < pInfoTransiciones.uCantTransicionesDef; uTransicion++)
			{
				TAnimTransicion pTransicion = pInfoTransiciones.paTransiciones[uTransicion];
				if (pTransicion.nSecuencia == nNuevaSecuencia)
				{
					result = pTransicion;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Plays each sound whose frame lies in [previous, current). The previous frame is rounded: 9.6
	/// becomes 10. When the sequence wrapped, for example previous 28, current 3, length 30, sounds
	/// at 28 to 30 and below 3 play. Logical sounds need the sound entity. Footstep marks then play
	/// by sector, in the forward case only when their frame equals the rounded previous frame.
	/// </summary>
	private void LanzarSonidoFrameSecuenciaAct(float fLastFrame)
	{
		float fFrameActual = GetFotogramaActual();
		float fFrameAnterior = (int)(fLastFrame + 0.5f);
		if (m_pSectorAct != null && m_pSecuenciaAct != null && m_pSecuenciaAct.TieneSonidos())
		{
			for (uint uSonido = 0u; uSonido < m_pSecuenciaAct.uCantSonidos; uSonido++)
			{
				TSonidoAnim sonido = m_pSecuenciaAct.paSonidos[uSonido];
				float fFrameSonido = sonido.uFrame;
				bool bToca;
				if (fFrameAnterior <= fFrameActual)
				{
					bToca = fFrameSonido >= fFrameAnterior && fFrameSonido < fFrameActual;
				}
				else
				{
					bToca = (fFrameSonido >= fFrameAnterior && fFrameSonido <= GetLongitudSecActual()) || fFrameSonido < fFrameActual;
				}
				if (!bToca)
				{
					continue;
				}
				if (sonido.bLogico)
				{
					if (m_pBichoSonidosLogicos != null)
					{
						PrimSonidos.PlaySonidoFisicoYLogico(sonido.uFli, m_VecPosAct, m_pSectorAct, m_pBichoSonidosLogicos, sonido.fVol);
					}
				}
				else
				{
					PrimSonidos.PlaySonidoFisicoPos(sonido.uFli, m_VecPosAct, m_pSectorAct.GetIndiceEscenario(), null, sonido.fVol);
				}
			}
		}
		if (m_pSectorAct == null || m_pSecuenciaAct == null || m_pSecuenciaAct.GetNumMarcasTiempoPasos() <= 0)
		{
			return;
		}
		for (uint uPaso = 0u; uPaso < m_pSecuenciaAct.GetNumMarcasTiempoPasos(); uPaso++)
		{
			TMarcaTiempoPasos marcaPasos = m_pSecuenciaAct.GetMarcasTiempoPasos()[uPaso];
			bool bTocaPaso;
			if (fFrameAnterior <= fFrameActual)
			{
				bTocaPaso = marcaPasos.uFrame == fFrameAnterior && marcaPasos.uFrame < fFrameActual;
			}
			else
			{
				bTocaPaso = marcaPasos.uFrame >= fFrameAnterior || marcaPasos.uFrame < fFrameActual;
			}
			if (bTocaPaso)
			{
				RregistroSonidosPasos.PlaySonidoPasosSegunSector(m_VecPosAct, m_pSectorAct, marcaPasos.bCorriendo, marcaPasos.fVolumen);
			}
		}
	}

	/// <summary>
	/// Adds or removes a node on the forced-off list, then reapplies the current sequence's
	/// visibility. An unknown node name skips the list change but still reapplies.
	/// </summary>
	private void UpdateNodosVisiblesApagadosObligatoriamente(string pszNodo, bool bPagar)
	{
		if (m_pCtrlAnim != null)
		{
			int jointID = m_pInfoAnim.GetJointID(pszNodo, bShowError: true);
			if (jointID != -1)
			{
				if (bPagar)
				{
					m_pCtrlAnim.SetNodosVisiblesApagaObligatoriamente_Apaga(jointID);
				}
				else
				{
					m_pCtrlAnim.SetNodosVisiblesApagaObligatoriamente_NoApaga(jointID);
				}
			}
			if (m_pSecuenciaAct != null)
			{
				UpdateNodosVisiblesYSombra(m_pSecuenciaAct.auNodosEnciende, m_pSecuenciaAct.auNodosApaga, m_pSecuenciaAct.Flags.IsSet(32768u));
			}
		}
	}

	/// <summary>
	/// Counterpart for the forced-on list.
	/// </summary>
	private void UpdateNodosVisiblesEncendidosObligatoriamente(string pszNodo, bool bPagar)
	{
		if (m_pCtrlAnim != null)
		{
			int jointID = m_pInfoAnim.GetJointID(pszNodo, bShowError: true);
			if (jointID != -1)
			{
				if (bPagar)
				{
					m_pCtrlAnim.SetNodosVisiblesEnciendeObligatoriamente_Enciende(jointID);
				}
				else
				{
					m_pCtrlAnim.SetNodosVisiblesEnciendeObligatoriamente_NoEnciende(jointID);
				}
			}
			if (m_pSecuenciaAct != null)
			{
				UpdateNodosVisiblesYSombra(m_pSecuenciaAct.auNodosEnciende, m_pSecuenciaAct.auNodosApaga, m_pSecuenciaAct.Flags.IsSet(32768u));
			}
		}
	}

	/// <summary>
	/// A chained child follows its parent. The parent's sequence is mapped to an associated one,
	/// which is launched synchronised when it differs from the current one. Flag 256 copies the
	/// parent's angle.
	/// </summary>
	private void RunExtrasSecuencia()
	{
		if (m_pBichoPadreEnganchadoAvance != null && m_pBichoPadreEnganchadoAvance.GetAnimador() != null)
		{
			int secuenciaAsociada = AsociacionSecuencias.GetSecuenciaAsociada(m_pBichoPadreEnganchadoAvance.GetAnimador().GetNumSecActual());
			if (secuenciaAsociada != -1 && secuenciaAsociada != GetNumSecActual())
			{
				LanzaNumSecMirarTransicion((uint)secuenciaAsociada, bHayInfoTransPorTabla: false, bConTransicion: false, 0u, bSincronizada: true);
			}
			if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(256u))
			{
				m_pVisualDinamico.SetAngle(m_pBichoPadreEnganchadoAvance.GetAnimador().m_pVisualDinamico.GetAngle());
			}
		}
	}

	/// <summary>
	/// Runs each effect family. Sequence flags are read only while the scenario is visible, so in a
	/// hidden scenario only systems already running continue, winding down. 0x600 covers the two
	/// bubble flags (512, 1024), 0x80 the torch, 0x70000 the three splash flags and 0x200000 the
	/// smoke.
	/// </summary>
	private void RunParticulas()
	{
		if (m_pLanzallamas != null || m_pHombreEnllamas != null)
		{
			RunParticulas_Lanzallamas();
		}
		if (m_bBloodAllowed && m_pBlood != null)
		{
			RunParticulas_Blood();
		}
		if (m_pSecuenciaAct == null)
		{
			return;
		}
		int iFlags = 0;
		if (Globals.g_pMundo.EsVisibleEscenario(m_nEscenario))
		{
			iFlags = (int)m_pSecuenciaAct.Flags.m_uFlags;
		}
		if ((iFlags & 0x600) != 0 || m_pBubbles != null || m_pParticulasBubblesSuperficie != null)
		{
			RunParticulas_Bubbles();
		}
		if ((iFlags & 0x80) != 0 || m_pParticulasSoplete != null)
		{
			RunParticulas_Soplete();
		}
		if ((iFlags & 0x70000) != 0 || m_pParticulasChapoteo != null || m_pParticulasChapoteoOrilla != null || m_pParticulasChapoteoRemar != null)
		{
			RunParticulas_Chapoteos();
		}
		if ((iFlags & 0x200000) != 0 || m_pParticulasHumoTabaco != null)
		{
			RunParticulas_HumoTabaco();
		}
	}

	/// <summary>
	/// Places the flamethrower at the nozzle joint, pointing along the facing angle. A trace 140
	/// units ahead finds a wall or floor, which becomes a bounce plane for the particles, and the
	/// plane is cleared when nothing is hit. The system is ended once it finishes.
	/// </summary>
	private void RunParticulas_Lanzallamas()
	{
		if (m_pLanzallamas != null)
		{
			TVector3 vPosPunta = default(TVector3);
			TVector3 vOffsetPunta = FindPosJointSecActual(m_pInfoAnim.GetNodoPuntaLanzallamas(), TVector3.Zero);
			if (m_bFijarVisualDinamicoNivelAnimador_Ref)
			{
				AddVector(ref vPosPunta, m_vPosFijaVisualDinamicoNivelAnimador_Ref, vOffsetPunta);
			}
			else
			{
				AddVector(ref vPosPunta, m_VecPosAct, vOffsetPunta);
			}
			TVector3 vDir = new TVector3(m_AnguloAct.Cos(), m_AnguloAct.Sin(), 0f);
			m_pLanzallamas.SetRot(vDir);
			m_pLanzallamas.SetPos(vPosPunta);
			CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById(m_nEscenario);
			if (pMapa != null)
			{
				bool bColision = false;
				TSector outSector = null;
				TPared outPared = null;
				TVector3 vImpacto = default(TVector3);
				TVector3 vFinTrace = new TVector3(vPosPunta.x + vDir.x * 140f, vPosPunta.y + vDir.y * 140f, vPosPunta.z);
				TSector pSectorInicial = pMapa.FindSector3D(vPosPunta);
				// A blocked trace that reports a wall or sector counts as a hit.
				if (pSectorInicial != null && !pMapa.TraceLineVisible(vPosPunta, vFinTrace, pSectorInicial, ref outSector, ref vImpacto, ref outPared) && (outPared != null || outSector != null))
				{
					bColision = true;
					DistVector(vPosPunta, vImpacto);
				}
				if (bColision)
				{
					if (m_pColisionPlaneLanzallamas == null)
					{
						m_pColisionPlaneLanzallamas = new CParticula3D.TColisionPlane();
					}
					TVector3 vTercerPunto = default(TVector3);
					TVector2 vInicial;
					TVector2 vFinal = default(TVector2);
					TVector3 vert = default(TVector3);
					TVector3 vert2 = default(TVector3);
					// When a sector rather than a wall was hit, the exit or entry wall of that
					// sector along the trace is looked up, and a third point is taken on the floor
					// beyond it.
					if (outPared == null)
					{
						TVector3 vTrace = default(TVector3);
						SubVector(ref vTrace, vFinTrace, vPosPunta);
						TVector2 vTrace2d = default(TVector2);
						vTrace2d.x = vTrace.x;
						vTrace2d.y = vTrace.y;
						if (pSectorInicial == outSector)
						{
							outSector.GetMapa().GetLambdaSalidaSector(outSector, vPosPunta, vTrace2d, ref outPared);
							if (outPared != null)
							{
								vInicial = outPared.GetCoordInicial();
								vFinal = outPared.GetCoordFinal();
								vert = new TVector3(vInicial.x, vInicial.y, outPared.GetZFinal());
								vert2 = new TVector3(vFinal.x, vFinal.y, outPared.GetZInicial());
							}
						}
						else
						{
							outSector.GetMapa().GetLambdaEntradaSector(outSector, vPosPunta, vTrace2d, ref outPared);
							if (outPared != null)
							{
								vInicial = outPared.GetCoordInicial();
								vFinal = outPared.GetCoordFinal();
								vert = new TVector3(vInicial.x, vInicial.y, outPared.GetZInicial());
								vert2 = new TVector3(vFinal.x, vFinal.y, outPared.GetZFinal());
							}
						}
						if (outPared != null)
						{
							vTercerPunto = new TVector3(vFinal.x + vTrace2d.x, vFinal.y + vTrace2d.y, outSector.GetAltura(vFinal.x + vTrace2d.x, vFinal.y + vTrace2d.y));
						}
					}
					else
					{
						// For a wall hit, the plane is vertical. It passes through the wall's
						// endpoints at z 0 and a point one unit up.
						vInicial = outPared.GetCoordInicial();
						vFinal = outPared.GetCoordFinal();
						vTercerPunto = new TVector3(vFinal.x, vFinal.y, 1f);
						vert = new TVector3(vFinal.x, vFinal.y, 0f);
						vert2 = new TVector3(vInicial.x, vInicial.y, 0f);
					}
					TVector2 vSegIni = new TVector2(vert.x, vert.y);
					TVector2 vSegFin = new TVector2(vert2.x, vert2.y);
					// If the nozzle lies on the positive side of the wall segment, the third point
					// is mirrored in z so the plane normal turns to face the other way.
					if (outPared != null && Geometry.geom2d_signed_dist_point_to_segment(vPosPunta.x, vPosPunta.y, vSegIni.x, vSegIni.y, vSegFin.x - vSegIni.x, vSegFin.y - vSegIni.y) > 0f)
					{
						vTercerPunto.z *= -1f;
					}
					SetPlane(ref m_pColisionPlaneLanzallamas.Plane, vert, vert2, vTercerPunto);
					NormalizePlane(ref m_pColisionPlaneLanzallamas.Plane, m_pColisionPlaneLanzallamas.Plane);
					m_pColisionPlaneLanzallamas.Flags = 2u;
					m_pColisionPlaneLanzallamas.fCoeficienteRebote = 0.2f;
					m_pLanzallamas.SetPlanosColision(1u, m_pColisionPlaneLanzallamas);
				}
				else
				{
					m_pColisionPlaneLanzallamas = null;
					m_pLanzallamas.SetPlanosColision(0u, null);
				}
			}
			m_pLanzallamas.Run();
			if (m_pLanzallamas.IsFinished())
			{
				m_pLanzallamas.End();
				m_pLanzallamas = null;
				m_pColisionPlaneLanzallamas = null;
			}
		}
		// The burning-man flames follow the pelvis, offset by (0,3,2) rotated by the facing angle.
		// Slot 5 is freed when the system finishes.
		if (m_pHombreEnllamas != null)
		{
			TVector3 vOffsetLlamas = new TVector3
			{
				x = 0f,
				y = 3f,
				z = 2f
			};
			TVector3 vPosLlamas = FindPosJointSecActual(Bip01_Pelvis, vOffsetLlamas);
			AddVector(ref vPosLlamas, vPosLlamas, m_VecPosAct);
			m_pHombreEnllamas.SetPos(vPosLlamas);
			m_pHombreEnllamas.Run();
			if (m_pHombreEnllamas.IsFinished())
			{
				m_pHombreEnllamas.End();
				m_pHombreEnllamas = null;
				m_pVisualDinamico.SetVisualGrafico(null, 5u);
			}
		}
	}

	/// <summary>
	/// Blood type 1 follows the chest each tick; type 0 stays where it started. Slot 2 is freed
	/// when the burst finishes.
	/// </summary>
	private void RunParticulas_Blood()
	{
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.iBloodType == 1)
		{
			TVector3 pos = default(TVector3);
			AddVector(ref pos, m_VecPosAct, FindPosJointSecActual(m_pInfoAnim.GetNodoPecho(), TVector3.Zero));
			m_pBlood.SetPos(pos);
		}
		m_pBlood.Run();
		if (m_pBlood.IsFinished())
		{
			m_pBlood = null;
			m_pVisualDinamico.SetVisualGrafico(null, 2u);
		}
	}

	/// <summary>
	/// Flag 512 emits bubbles from the head while the scenario is visible, creating the system on
	/// first use and giving it the scenario's colours. Without the flag, a running system is cut
	/// off at once.
	/// </summary>
	private void RunParticulas_Bubbles()
	{
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(512u))
		{
			if (Globals.g_pMundo.EsVisibleEscenario(m_nEscenario))
			{
				TVector3 vPosCabeza = default(TVector3);
				AddVector(ref vPosCabeza, m_VecPosAct, FindPosJointSecActual(m_pInfoAnim.GetNodoCabeza(), TVector3.Zero));
				if (m_pBubbles == null)
				{
					m_pBubbles = new CPSystemBubbles();
					if (m_pBubbles.Init(30u, vPosCabeza, TVector3.Zero, 80u, false) != 1)
					{
						CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(m_nEscenario);
						if (descEscenario != null)
						{
							m_pBubbles.SetColors(descEscenario.GetBubblesColorR1(), descEscenario.GetBubblesColorG1(), descEscenario.GetBubblesColorB1(), descEscenario.GetBubblesColorR2(), descEscenario.GetBubblesColorG2(), descEscenario.GetBubblesColorB2());
						}
						m_pBubbles.ActivarSistema(aForcePlayFlag: false);
						CVisualParticulas3D pVisualBurbujas = new CVisualParticulas3D();
						pVisualBurbujas.Init(m_pBubbles);
						m_pVisualDinamico.SetVisualGrafico(pVisualBurbujas, 3u);
					}
				}
				else
				{
					m_pBubbles.ActivarSistema(aForcePlayFlag: false);
				}
				if (m_pBubbles != null)
				{
					if (m_pBubbles.IsFinished())
					{
						m_pBubbles.ApagarSistemaBruscamente();
						m_pBubbles.End();
					}
					else
					{
						m_pBubbles.SetPos(vPosCabeza);
						m_pBubbles.Run();
					}
				}
			}
		}
		else if (m_pBubbles != null)
		{
			m_pBubbles.ApagarSistemaBruscamente();
			m_pBubbles.End();
		}
		// Flag 1024 drives surface bubbles in the dive exit scenario. Without it, the emitter
		// fades out and is dropped once finished.
		if (m_pSecuenciaAct == null || !m_pSecuenciaAct.Flags.IsSet(1024u))
		{
			if (m_pParticulasBubblesSuperficie != null)
			{
				m_pParticulasBubblesSuperficie.DesactivaParticulas();
				m_pParticulasBubblesSuperficie.Run();
				if (m_pParticulasBubblesSuperficie.IsFinished())
				{
					m_pParticulasBubblesSuperficie = null;
				}
			}
			return;
		}
		int destinoSalidaBuceo = Globals.g_pMundo.GetDestinoSalidaBuceo(m_nEscenario);
		if (Globals.g_pMundo.EsVisibleEscenario(destinoSalidaBuceo))
		{
			if (destinoSalidaBuceo != -1)
			{
				TVector3 vPosSuperficie = default(TVector3);
				// Every 50 ticks the head position is projected onto the water surface of the exit
				// scenario. The emitter then glides there: a 100-unit gap gives a step of 2 per
				// tick.
				if (m_pParticulasBubblesSuperficie == null || m_iTicksActualizacionPosBubblesSuperficie <= 0)
				{
					AddVector(ref vPosSuperficie, m_VecPosAct, FindPosJointSecActual(m_pInfoAnim.GetNodoCabeza(), TVector3.Zero));
					TSector pSectorAgua = Globals.g_pMundo.GetMapaSectoresById(destinoSalidaBuceo).FindSectorCriteria(vPosSuperficie, FindSectorAcuatico);
					vPosSuperficie.z = ((pSectorAgua != null) ? pSectorAgua.GetAltura(vPosSuperficie) : vPosSuperficie.z);
					if (m_pParticulasBubblesSuperficie != null)
					{
						TVector3 vPosAnterior = m_pParticulasBubblesSuperficie.GetPos();
						m_vDirPosBubblesSuperficie.x = (vPosSuperficie.x - vPosAnterior.x) / 50f;
						m_vDirPosBubblesSuperficie.y = (vPosSuperficie.y - vPosAnterior.y) / 50f;
						m_vDirPosBubblesSuperficie.z = 0f;
					}
					if (m_pParticulasBubblesSuperficie == null)
					{
						m_pParticulasBubblesSuperficie = new CGestorParticulas();
						if (m_pParticulasBubblesSuperficie.Init((uint)destinoSalidaBuceo, vPosSuperficie, m_AnguloAct, 1u, 10f, 5f, false) != 1)
						{
							m_pParticulasBubblesSuperficie.SetParticula(0, 8, vPosSuperficie, TVector3.Zero, 0, -1);
							m_pParticulasBubblesSuperficie.EnganchaAnimador(this);
						}
					}
					m_iTicksActualizacionPosBubblesSuperficie = TICKS_ACTUALIZACION_POS_BUBBLES_SUPERFICIE;
				}
				AddVector(ref vPosSuperficie, m_pParticulasBubblesSuperficie.GetPos(), m_vDirPosBubblesSuperficie);
				m_pParticulasBubblesSuperficie.SetPos(vPosSuperficie);
				m_pParticulasBubblesSuperficie.UpdatePosParticula(0, vPosSuperficie);
				m_iTicksActualizacionPosBubblesSuperficie--;
			}
			if (m_pParticulasBubblesSuperficie != null)
			{
				m_pParticulasBubblesSuperficie.Run();
			}
		}
	}

	/// <summary>
	/// Flag 128 drives a torch flame and sparks at the torch tip. Their active frames come from the
	/// INI/FIN_LLAMA and INI/FIN_CHISPAS marks, defaulting to the whole sequence, and the sparks
	/// sit 20 units ahead of the flame. Without the flag, the manager is dropped.
	/// </summary>
	private void RunParticulas_Soplete()
	{
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(128u))
		{
			TVector3 vDir = default(TVector3);
			TVector3 vPosLlama = default(TVector3);
			TVector3 vPosChispas = default(TVector3);
			TVector3 vOffsetPunta = FindPosJointSecActual(m_pInfoAnim.GetNodoPuntaSoplete(), TVector3.Zero);
			RotateVectorZ(ref vDir, new TVector3(1f, 0f, 0f), m_AnguloAct.Cos(), m_AnguloAct.Sin());
			vPosLlama.x = m_VecPosAct.x + vOffsetPunta.x + vDir.y * 3.5f;
			vPosLlama.y = m_VecPosAct.y + vOffsetPunta.y + vDir.y * 3.5f;
			vPosLlama.z = m_VecPosAct.z + vOffsetPunta.z + 6f;
			AddVector(ref vPosChispas, vPosLlama, new TVector3(vDir.x * 20f, vDir.y * 20f, 0f));
			if (m_pParticulasSoplete == null)
			{
				m_pParticulasSoplete = new CGestorParticulas();
				if (m_pParticulasSoplete != null)
				{
					if (m_pParticulasSoplete.Init((uint)m_nEscenario, vPosLlama, m_AnguloAct, 2u, 12f, 10f, false) != 1)
					{
						int iIniLlama = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "INI_LLAMA");
						int iFinLlama = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "FIN_LLAMA");
						int iIniChispas = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "INI_CHISPAS");
						int iFinChispas = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "FIN_CHISPAS");
						iIniLlama = ((iIniLlama == -1) ? 0 : iIniLlama);
						iFinLlama = ((iFinLlama == -1) ? (GetLongitudSecActual() - 1) : iFinLlama);
						iIniChispas = ((iIniChispas == -1) ? 0 : iIniChispas);
						iFinChispas = ((iFinChispas == -1) ? (GetLongitudSecActual() - 1) : iFinChispas);
						m_pParticulasSoplete.SetParticula(0, 7, vPosLlama, new TVector3(vDir.x * 4f, vDir.y * 4f, 0f), iIniLlama, iFinLlama);
						m_pParticulasSoplete.SetParticula(1, 6, vPosChispas, new TVector3(0f, 0f, 3.3f), iIniChispas, iFinChispas);
						m_pParticulasSoplete.EnganchaAnimador(this);
					}
					else
					{
						m_pParticulasSoplete = null;
					}
				}
			}
			if (m_pParticulasSoplete != null)
			{
				m_pParticulasSoplete.SetPos(vPosLlama);
				m_pParticulasSoplete.SetAngulo(m_AnguloAct);
				m_pParticulasSoplete.UpdatePosParticula(0, vPosLlama);
				m_pParticulasSoplete.UpdatePosParticula(1, vPosChispas);
				m_pParticulasSoplete.Run();
			}
		}
		else if (m_pParticulasSoplete != null)
		{
			m_pParticulasSoplete = null;
		}
	}

	/// <summary>
	/// Flag 65536 drives six splash particles: two for the hands and four for the feet. Each fires
	/// at its CHAPOTEO_* mark, with the feet pulled 5 units back along the facing. When the flag
	/// goes, the manager is deactivated and kept until it finishes.
	/// </summary>
	private void RunParticulas_Chapoteos()
	{
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(65536u))
		{
			if (m_pParticulasChapoteo == null)
			{
				m_pParticulasChapoteo = new CGestorParticulas();
				if (m_pParticulasChapoteo != null)
				{
					if (m_pParticulasChapoteo.Init((uint)m_nEscenario, m_VecPosAct, m_AnguloAct, 6u, 50f, 10f, false) != 1)
					{
						int iFrameHandL = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "CHAPOTEO_HANDL");
						int iFrameHandR = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "CHAPOTEO_HANDR");
						int iFrameFootL = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "CHAPOTEO_FOOTL");
						int iFrameFootR = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "CHAPOTEO_FOOTR");
						int iFrameFootL2 = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "CHAPOTEO_FOOTL2");
						int iFrameFootR2 = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "CHAPOTEO_FOOTR2");
						m_pParticulasChapoteo.SetParticula(0, 0, TVector3.Zero, new TVector3(0f, 0f, 3.5f), iFrameHandL, -1);
						m_pParticulasChapoteo.SetParticula(1, 0, TVector3.Zero, new TVector3(0f, 0f, 3.5f), iFrameHandR, -1);
						m_pParticulasChapoteo.SetParticula(2, 1, TVector3.Zero, new TVector3(0f, 0f, 1.5f), iFrameFootL, -1);
						m_pParticulasChapoteo.SetParticula(3, 1, TVector3.Zero, new TVector3(0f, 0f, 1.5f), iFrameFootR, -1);
						m_pParticulasChapoteo.SetParticula(4, 1, TVector3.Zero, new TVector3(0f, 0f, 1.5f), iFrameFootL2, -1);
						m_pParticulasChapoteo.SetParticula(5, 1, TVector3.Zero, new TVector3(0f, 0f, 1.5f), iFrameFootR2, -1);
						m_pParticulasChapoteo.EnganchaAnimador(this);
					}
					else
					{
						m_pParticulasChapoteo = null;
					}
				}
			}
			else
			{
				m_pParticulasChapoteo.ActivaParticulas();
			}
			if (m_pParticulasChapoteo != null)
			{
				m_pParticulasChapoteo.SetPos(m_VecPosAct);
				m_pParticulasChapoteo.SetAngulo(m_AnguloAct);
				TVector3 vPosHandL = default(TVector3);
				TVector3 vPosHandR = default(TVector3);
				TVector3 vPosFootL = default(TVector3);
				TVector3 vPosFootR = default(TVector3);
				AddVector(ref vPosHandL, m_VecPosAct, FindPosJointSecActual(Bip01_L_Hand));
				AddVector(ref vPosHandR, m_VecPosAct, FindPosJointSecActual(Bip01_R_Hand));
				AddVector(ref vPosFootL, m_VecPosAct, FindPosJointSecActual(Bip01_L_Foot));
				AddVector(ref vPosFootR, m_VecPosAct, FindPosJointSecActual(Bip01_R_Foot));
				AddVector(ref vPosFootL, vPosFootL, new TVector3(m_AnguloAct.Cos() * -5f, m_AnguloAct.Sin() * -5f, 0f));
				AddVector(ref vPosFootR, vPosFootR, new TVector3(m_AnguloAct.Cos() * -5f, m_AnguloAct.Sin() * -5f, 0f));
				m_pParticulasChapoteo.UpdatePosParticula(0, GameToUnity.UpdateToBodgedPos(vPosHandL));
				m_pParticulasChapoteo.UpdatePosParticula(1, GameToUnity.UpdateToBodgedPos(vPosHandR));
				m_pParticulasChapoteo.UpdatePosParticula(2, GameToUnity.UpdateToBodgedPos(vPosFootL));
				m_pParticulasChapoteo.UpdatePosParticula(3, GameToUnity.UpdateToBodgedPos(vPosFootL));
				m_pParticulasChapoteo.UpdatePosParticula(4, GameToUnity.UpdateToBodgedPos(vPosFootR));
				m_pParticulasChapoteo.UpdatePosParticula(5, GameToUnity.UpdateToBodgedPos(vPosFootR));
				m_pParticulasChapoteo.Run();
			}
		}
		else if (m_pParticulasChapoteo != null)
		{
			if (m_pParticulasChapoteo.IsFinished())
			{
				m_pParticulasChapoteo = null;
			}
			else
			{
				m_pParticulasChapoteo.DesactivaParticulas();
				m_pParticulasChapoteo.Run();
			}
		}
		// Flag 262144 splashes at the feet, lifted 1 unit, at the PASOL and PASOR marks, and only
		// on shore terrain.
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(262144u) && m_pSectorAct != null && m_pSectorAct.EsTerrenoOrilla())
		{
			if (m_pParticulasChapoteoOrilla == null)
			{
				m_pParticulasChapoteoOrilla = new CGestorParticulas();
				if (m_pParticulasChapoteoOrilla != null)
				{
					if (m_pParticulasChapoteoOrilla.Init((uint)m_nEscenario, m_VecPosAct, m_AnguloAct, 2u, 10f, 10f, false) != 1)
					{
						int iFramePasoL = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "PASOL");
						int iFramePasoR = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "PASOR");
						m_pParticulasChapoteoOrilla.SetParticula(0, 0, TVector3.Zero, new TVector3(0f, 0f, 3.5f), iFramePasoL, -1);
						m_pParticulasChapoteoOrilla.SetParticula(1, 0, TVector3.Zero, new TVector3(0f, 0f, 3.5f), iFramePasoR, -1);
						m_pParticulasChapoteoOrilla.EnganchaAnimador(this);
					}
					else
					{
						m_pParticulasChapoteoOrilla = null;
					}
				}
			}
			else
			{
				m_pParticulasChapoteoOrilla.ActivaParticulas();
			}
			if (m_pParticulasChapoteoOrilla != null)
			{
				m_pParticulasChapoteoOrilla.SetPos(m_VecPosAct);
				m_pParticulasChapoteoOrilla.SetAngulo(m_AnguloAct);
				TVector3 vPosPieL = default(TVector3);
				TVector3 vPosPieR = default(TVector3);
				AddVector(ref vPosPieL, m_VecPosAct, FindPosJointSecActual(23));
				AddVector(ref vPosPieR, m_VecPosAct, FindPosJointSecActual(26));
				AddVector(ref vPosPieL, vPosPieL, new TVector3(0f, 0f, 1f));
				AddVector(ref vPosPieR, vPosPieR, new TVector3(0f, 0f, 1f));
				m_pParticulasChapoteoOrilla.UpdatePosParticula(0, GameToUnity.UpdateToBodgedPos(vPosPieL));
				m_pParticulasChapoteoOrilla.UpdatePosParticula(1, GameToUnity.UpdateToBodgedPos(vPosPieR));
				m_pParticulasChapoteoOrilla.Run();
			}
		}
		else if (m_pParticulasChapoteoOrilla != null)
		{
			if (m_pParticulasChapoteoOrilla.IsFinished())
			{
				m_pParticulasChapoteoOrilla = null;
			}
			else
			{
				m_pParticulasChapoteoOrilla.DesactivaParticulas();
				m_pParticulasChapoteoOrilla.Run();
			}
		}
		// Flag 131072 splashes at the oar, at the CHAPUZON_REMO mark. The angle is zero because
		// the position already includes the rotated offset.
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(131072u))
		{
			TVector3 vPosRemo = default(TVector3);
			RotateVectorZ(ref vPosRemo, POS_REL_VOLRENDER_CHAPOTEO_REMAR, m_AnguloAct.Cos(), m_AnguloAct.Sin());
			AddVector(ref vPosRemo, vPosRemo, FindPosJointSecActual("remo"));
			AddVector(ref vPosRemo, vPosRemo, m_VecPosAct);
			if (m_pParticulasChapoteoRemar == null)
			{
				m_pParticulasChapoteoRemar = new CGestorParticulas();
				if (m_pParticulasChapoteoRemar != null)
				{
					if (m_pParticulasChapoteoRemar.Init((uint)m_nEscenario, vPosRemo, TAngulo.c_ZeroAng, 1u, 4f, 5f, false) != 1)
					{
						int iFrameRemo = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "CHAPUZON_REMO");
						m_pParticulasChapoteoRemar.SetParticula(0, 0, TVector3.Zero, new TVector3(0f, 0f, 3.5f), iFrameRemo, -1);
						m_pParticulasChapoteoRemar.EnganchaAnimador(this);
					}
					else
					{
						m_pParticulasChapoteoRemar = null;
					}
				}
			}
			else
			{
				m_pParticulasChapoteoRemar.ActivaParticulas();
			}
			if (m_pParticulasChapoteoRemar != null)
			{
				m_pParticulasChapoteoRemar.SetPos(vPosRemo);
				m_pParticulasChapoteoRemar.SetAngulo(TAngulo.c_ZeroAng);
				m_pParticulasChapoteoRemar.UpdatePosParticula(0, GameToUnity.UpdateToBodgedPos(vPosRemo));
				m_pParticulasChapoteoRemar.Run();
			}
		}
		else if (m_pParticulasChapoteoRemar != null)
		{
			if (m_pParticulasChapoteoRemar.IsFinished())
			{
				m_pParticulasChapoteoRemar = null;
			}
			else
			{
				m_pParticulasChapoteoRemar.DesactivaParticulas();
				m_pParticulasChapoteoRemar.Run();
			}
		}
	}

	/// <summary>
	/// Flag 2097152 emits smoke 5 units in front of the head, drifting forward and up, and needs at
	/// least one time mark. A second puff is configured only with more than two marks, and each
	/// puff only when both of its marks exist.
	/// </summary>
	private void RunParticulas_HumoTabaco()
	{
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(2097152u) && m_pSecuenciaAct.uCantMarcasTiempo > 0)
		{
			TVector3 vPosHumo = default(TVector3);
			AddVector(ref vPosHumo, m_VecPosAct, FindPosJointSecActual(m_pInfoAnim.GetNodoCabeza(), TVector3.Zero));
			vPosHumo.x += m_AnguloAct.Cos() * 5f;
			vPosHumo.y += m_AnguloAct.Sin() * 5f;
			if (m_pParticulasHumoTabaco == null)
			{
				m_pParticulasHumoTabaco = new CGestorParticulas();
				if (m_pParticulasHumoTabaco != null)
				{
					TVector3 vVelHumo = default(TVector3);
					vVelHumo.x = m_AnguloAct.Cos() * 0.5f;
					vVelHumo.y = m_AnguloAct.Sin() * 0.5f;
					vVelHumo.z = 0.5f;
					if (m_pParticulasHumoTabaco.Init((uint)m_nEscenario, vPosHumo, m_AnguloAct, 2u, 5f, 20f, false) != 1)
					{
						uint uCantMarcasTiempo = m_pSecuenciaAct.uCantMarcasTiempo;
						if (uCantMarcasTiempo > 0)
						{
							int iIniHumo1 = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "INI_HUMO_1");
							int iFinHumo1 = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "FIN_HUMO_1");
							if (iIniHumo1 != -1 && iFinHumo1 != -1)
							{
								m_pParticulasHumoTabaco.SetParticula(0, 11, vPosHumo, vVelHumo, iIniHumo1, iFinHumo1);
							}
						}
						if (uCantMarcasTiempo > 2)
						{
							int iIniHumo2 = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "INI_HUMO_2");
							int iFinHumo2 = (int)m_pInfoAnim.GetFrameMarcaTiempoNumSec(m_nSecuenciaAct, "FIN_HUMO_2");
							if (iIniHumo2 != -1 && iFinHumo2 != -1)
							{
								m_pParticulasHumoTabaco.SetParticula(1, 11, vPosHumo, vVelHumo, iIniHumo2, iFinHumo2);
							}
						}
						m_pParticulasHumoTabaco.EnganchaAnimador(this);
					}
					else
					{
						m_pParticulasHumoTabaco = null;
					}
				}
			}
			if (m_pParticulasHumoTabaco != null)
			{
				m_pParticulasHumoTabaco.UpdatePosParticula(0, vPosHumo);
				m_pParticulasHumoTabaco.UpdatePosParticula(1, vPosHumo);
				m_pParticulasHumoTabaco.Run();
			}
		}
		else if (m_pParticulasHumoTabaco != null)
		{
			if (m_pParticulasHumoTabaco.IsFinished())
			{
				m_pParticulasHumoTabaco.End();
				m_pParticulasHumoTabaco = null;
			}
			else if (m_bPintadoEnTickAnterior)
			{
				m_pParticulasHumoTabaco.DesactivaParticulas();
				m_pParticulasHumoTabaco.Run();
			}
			else
			{
				m_pParticulasHumoTabaco.End();
				m_pParticulasHumoTabaco = null;
			}
		}
	}

	/// <summary>
	/// Applies the sequence's geometry against the file default, unless a geometry is forced.
	/// </summary>
	private void ReflejarComoSecuenciaActual_PosibleCambioGeometria()
	{
		if (m_pSecuenciaAct != null && m_pCtrlAnim != null && !m_bGeometriaForzadaActiva)
		{
			m_pCtrlAnim.ActualizaGeometriaDeseada(m_pInfoAnim.GetGeometriaPorDefecto(), (uint)m_pSecuenciaAct.iGeometria);
		}
	}

	/// <summary>
	/// On each new sequence, a non-negative blood type relaunches blood, ending the current burst
	/// unless it was marked extraoficial. Smoke sequences restart the smoke manager. Bubbles are
	/// always ended and unbound from slot 3, so Run re-creates them when needed.
	/// </summary>
	private void ReflejarComoSecuenciaActual_Actualiza_Particulas()
	{
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.iBloodType != -1 && m_bBloodAllowed)
		{
			if (m_pBlood != null && !m_bBloodExtraoficial)
			{
				m_pBlood.End();
				m_pBlood = null;
			}
			Anim_LaunchBlood(m_pSecuenciaAct.iBloodType);
			m_bBloodExtraoficial = false;
		}
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(2097152u))
		{
			if (m_pParticulasHumoTabaco != null)
			{
				m_pParticulasHumoTabaco.End();
			}
			m_pParticulasHumoTabaco = null;
		}
		if (m_pBubbles != null)
		{
			m_pBubbles.End();
			m_pBubbles = null;
			m_pVisualDinamico.SetVisualGrafico(null, 3u);
		}
	}

	/// <summary>
	/// Any previous smoke is ended. Flag 32 fires a new one-shot smoke at the bazooka tip along the
	/// facing angle; if the world refuses it, the reference is dropped.
	/// </summary>
	private void ReflejarComoSecuenciaActual_Actualiza_Bazoca()
	{
		if (m_bazookaParticle != null)
		{
			m_bazookaParticle.End();
			m_bazookaParticle = null;
		}
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(32u))
		{
			TVector3 vPosPunta = default(TVector3);
			AddVector(ref vPosPunta, m_VecPosAct, FindPosJointSecActual(m_pInfoAnim.GetNodoPuntaBazooka()));
			if (m_bazookaParticle == null)
			{
				m_bazookaParticle = new CVPSHumoDisparoTanque();
				Globals.g_pMundo.GetDescEscenario(m_nEscenario).GetEmv();
				m_bazookaParticle.Init(vPosPunta, new TVector3(m_AnguloAct.Cos(), m_AnguloAct.Sin(), 0f), m_nEscenario);
				if (Globals.g_pMundo.MeteParticulaEnMundo(m_bazookaParticle) != 0)
				{
					m_bazookaParticle = null;
				}
			}
		}
	}

	/// <summary>
	/// Flag 64 starts the flamethrower, or forces it to play again if it exists, but only once the
	/// model has a display object. Other sequences deactivate it and let it finish in
	/// RunParticulas_Lanzallamas.
	/// </summary>
	private void ReflejarComoSecuenciaActual_Actualiza_Lanzallamas()
	{
		if (m_pSecuenciaAct != null && m_pSecuenciaAct.Flags.IsSet(64u) && GetGameObject() != null)
		{
			if (m_pLanzallamas == null)
			{
				m_pLanzallamas = new CPSystemLanzaLLamas();
				m_pLanzallamas.Init(GameToUnity.ParticleSystem.flameThrower, m_VecPosAct, TVector3.Zero, m_nEscenario);
				m_pLanzallamas.ActivarSistema(aForcePlayFlag: false);
				CVisualParticulas3D pVisualLlamas = new CVisualParticulas3D();
				pVisualLlamas.Init(m_pLanzallamas);
			}
			else
			{
				m_pLanzallamas.ActivarSistema(aForcePlayFlag: true);
			}
		}
		else if (m_pLanzallamas != null)
		{
			m_pLanzallamas.DesactivarSistema();
		}
	}

	/// <summary>
	/// Tells the controller which material swaps the sequence wants among the file's materials.
	/// </summary>
	private void ReflejarComoSecuenciaActual_CompruebaMultiTexturas()
	{
		if (m_pSecuenciaAct != null && m_pCtrlAnim != null)
		{
			m_pCtrlAnim.ActualizaTraduccionMaterialesDeseados((int)m_pInfoAnim.GetNumMateriales(), m_pSecuenciaAct.iNumMultiTexturas, m_pSecuenciaAct.paMultiTexturas);
		}
	}

	/// <summary>
	/// Re-resolves the aspect from the new sequence unless an aspect was forced.
	/// </summary>
	private void ReflejarComoSecuenciaActual_PosibleCambioAspecto()
	{
		if (!m_bAspectoForzado && m_pSecuenciaAct != null)
		{
			Anim_SetAspecto(TipoAspecto.ASPECTO_DEFAULT);
		}
	}

	/// <summary>
	/// Flag 1048576 makes the visual preferente and its absence makes it normal again. A forced
	/// preferente is left alone.
	/// </summary>
	private void ReflejarComoSecuenciaActual_PosibleCambioOrdenacionPreferente()
	{
		if (m_pSecuenciaAct != null && !m_bVisualDinamicoPreferenteForzado)
		{
			if (m_pSecuenciaAct.Flags.IsSet(1048576u))
			{
				Anim_SetVisualComoPreferente(bForzado: false);
			}
			else
			{
				Anim_SetVisualComoNoPreferente();
			}
		}
	}

	/// <summary>
	/// ASPECTO_DEFAULT resolves to the current sequence's aspect and is never kept forced. A
	/// non-zero aspect with a geometry in the aspect table forces that geometry and applies its
	/// material translation when it has one. Any other outcome clears the aspect, the forced
	/// geometry and the material translation. Nothing happens without animation info and
	/// controller.
	/// </summary>
	private void Anim_SetAspecto(TipoAspecto Aspecto, bool bForzado = false)
	{
		bool bQuitarAspecto = true;
		if (m_pInfoAnim != null && m_pCtrlAnim != null)
		{
			if (Aspecto == TipoAspecto.ASPECTO_DEFAULT)
			{
				bForzado = false;
				if (m_pSecuenciaAct != null)
				{
					Aspecto = m_pSecuenciaAct.Aspecto;
				}
			}
			if (Aspecto != 0)
			{
				TTablaAspectos tablaAspectos = m_pInfoAnim.GetTablaAspectos();
				if (tablaAspectos != null)
				{
					int iGeometria = tablaAspectos.aGeometrias[(uint)Aspecto];
					if (iGeometria != -1)
					{
						Anim_SetGeometriaForzada(iGeometria);
						int iTraduccion = tablaAspectos.aOffTraducciones[(uint)Aspecto];
						if (iTraduccion != -1)
						{
							m_pCtrlAnim.SetTraduccionMateriales(tablaAspectos.aTraduccionMateriales[(uint)iTraduccion]);
						}
						m_Aspecto = Aspecto;
						bQuitarAspecto = false;
					}
				}
			}
			m_bAspectoForzado = bForzado;
			if (bQuitarAspecto)
			{
				m_Aspecto = TipoAspecto.ASPECTO_DEFAULT;
				m_bAspectoForzado = false;
				Anim_QuitaGeometriaForzada();
				m_pCtrlAnim.SetTraduccionMateriales(null);
			}
		}
	}

	/// <summary>
	/// Field order on write must match the order on read. On load, BorraVars runs first. miSav runs
	/// last because it needs m_sFileAni, m_nSecuenciaAct, m_nEscenario and the chain pointers
	/// already read. A not-ok animator saves only its ok flag.
	/// </summary>
	public virtual int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_bLanzaSecuencias = _pRW.savType(m_bLanzaSecuencias);
			m_pSectorAct = _pRW.savPtr(m_pSectorAct);
			m_AnguloAct = _pRW.savType(m_AnguloAct);
			m_VecPosAct = _pRW.savType(m_VecPosAct);
			m_bCacheEstatico = _pRW.savType(m_bCacheEstatico);
			m_uMaximasEntradasCacheEstatico = _pRW.savType(m_uMaximasEntradasCacheEstatico);
			m_nSecuenciaAct = _pRW.savType(m_nSecuenciaAct);
			m_fFrameAbsolutoNormalizado = _pRW.savType(m_fFrameAbsolutoNormalizado);
			m_bCacheNextRender = _pRW.savType(m_bCacheNextRender);
			m_bBloodExtraoficial = _pRW.savType(m_bBloodExtraoficial);
			m_bBloodAllowed = _pRW.savType(m_bBloodAllowed);
			m_bFijarVisualDinamicoNivelAnimador_Ref = _pRW.savType(m_bFijarVisualDinamicoNivelAnimador_Ref);
			m_vPosFijaVisualDinamicoNivelAnimador_Ref = _pRW.savType(m_vPosFijaVisualDinamicoNivelAnimador_Ref);
			m_bFijarAnguloVisualDinamicoNivelAnimador_Ref = _pRW.savType(m_bFijarAnguloVisualDinamicoNivelAnimador_Ref);
			m_AnguloFijaVisualDinamico = _pRW.savType(m_AnguloFijaVisualDinamico);
			m_TipoCirculoSeleccion = (TipoCirculoSeleccion)_pRW.savType((byte)m_TipoCirculoSeleccion);
			m_TipoPegoteExpresion = _pRW.savType(m_TipoPegoteExpresion);
			m_bPintable = _pRW.savType(m_bPintable);
			m_vPosFijaVisualDinamico_Ref = _pRW.savType(m_vPosFijaVisualDinamico_Ref);
			m_vPosFijaVisualDinamico_Ord = _pRW.savType(m_vPosFijaVisualDinamico_Ord);
			m_vPosFijaVisualDinamico_Ord_PorOrden = _pRW.savType(m_vPosFijaVisualDinamico_Ord_PorOrden);
			m_bOrdenSetPosOrdenAPelo = _pRW.savType(m_bOrdenSetPosOrdenAPelo);
			m_nEscenario = _pRW.savType(m_nEscenario);
			m_fLongSecActual = _pRW.savType(m_fLongSecActual);
			m_UltAngulo = _pRW.savType(m_UltAngulo);
			m_vecUltPos = _pRW.savType(m_vecUltPos);
			m_pBichoAQEE = _pRW.savPtr(m_pBichoAQEE);
			m_pBichoHijoEnganchadoAvance = _pRW.savPtr(m_pBichoHijoEnganchadoAvance);
			m_pBichoPadreEnganchadoAvance = _pRW.savPtr(m_pBichoPadreEnganchadoAvance);
			m_pBichoSonidosLogicos = _pRW.savPtr(m_pBichoSonidosLogicos);
			m_pUltSector = _pRW.savPtr(m_pUltSector);
			m_sFileAni = _pRW.savStandardSerialise(m_sFileAni);
			m_bGeometriaForzadaActiva = _pRW.savType(m_bGeometriaForzadaActiva);
			m_iGeometriaForzada = _pRW.savType(m_iGeometriaForzada);
			m_bHasMotionBlur = _pRW.savType(m_bHasMotionBlur);
			m_bVisualDinamicoPreferente = _pRW.savType(m_bVisualDinamicoPreferente);
			m_bVisualDinamicoPreferenteForzado = _pRW.savType(m_bVisualDinamicoPreferenteForzado);
			m_bVisualDinamicoUltimo = _pRW.savType(m_bVisualDinamicoUltimo);
			m_bVisualDinamicoUltimoConMascaras = _pRW.savType(m_bVisualDinamicoUltimoConMascaras);
			m_bVisualDinamicoFondo = _pRW.savType(m_bVisualDinamicoFondo);
			m_vDirPosBubblesSuperficie = _pRW.savType(m_vDirPosBubblesSuperficie);
			m_iTicksActualizacionPosBubblesSuperficie = _pRW.savType(m_iTicksActualizacionPosBubblesSuperficie);
			miSav(_pRW);
		}
		return 0;
	}

	public static string RegistroName(CAnimador pObj)
	{
		return RegistroAnimadores.GetTipoAnimador(pObj);
	}

	public static CAnimador RegistroCreate(string pszNombre)
	{
		return RegistroAnimadores.CreaAnimador(pszNombre);
	}

	/// <summary>
	/// Writes the registered type name, or an empty name for null. On load, a non-empty name
	/// creates an instance through the registry before its fields are read, and an empty name
	/// yields null.
	/// </summary>
	public static CAnimador sav_registro(ISavRW _pRW, CAnimador aThis)
	{
		string pszNombre = _pRW.savStandardSerialise((aThis != null) ? RegistroName(aThis) : "");
		if (_pRW.IsReading())
		{
			aThis = ((pszNombre.Length > 0) ? RegistroCreate(pszNombre) : null);
		}
		if (aThis != null)
		{
			aThis.Serialise(_pRW);
		}
		return aThis;
	}

	/// <summary>
	/// Sector predicate for FindSectorCriteria: matches water terrain when looking for the surface
	/// in RunParticulas_Bubbles.
	/// </summary>
	private static bool FindSectorAcuatico(TSector pSector)
	{
		return pSector.EsTerrenoAcuatico();
	}
}
