/*
 * Loads and plays scripted scenes and defines the line types that drive a briefing sequence.
 * CInterludio reads a data file section by section: a resource library, a window size with an
 * optional background, a list of 3D characters and a script. Each Run first advances every
 * character's animation and then lets CInterludioScript start the commands due on its current
 * tick, stepping them until each reports completion. The CLineaBriefing classes each read their
 * own keys from an entry, act once on the owning CBriefing, a world viewer or global game state
 * when their first run is announced, and count down a per-line timer.
 */
using System.Globalization;
using UnityEngine;

// Interlude
public class CInterludio
{
	public CInterludio()
	{
		this.m_characters = new CLinkedList<CInterludio.TCharacter>();
		this.m_script = new CInterludioScript();
		this.BorraVars();
	}

	/// <summary>
	/// Returns 0 on success and 1 on failure, and IsOk reports the same outcome afterwards. End
	/// runs first, so calling Init again releases what an earlier successful Init built.
	/// </summary>
	public int Init(string _pszfilename, TVectorI2 _vwndpos, bool bFillFondo = false)
	{
		this.End();
		this.m_bok = this.init_all(_pszfilename, _vwndpos, bFillFondo);
		if (!this.m_bok)
		{
			return 1;
		}
		return 0;
	}

	public void End()
	{
		// Release only happens after a successful Init, because m_bok is the only record that the
		// resources exist.
		if (!this.m_bok)
		{
			return;
		}
		this.LiberaVars();
		this.BorraVars();
	}

	public bool IsOk()
	{
		return this.m_bok;
	}

	public bool Run()
	{
		this.run_characters();
		return this.m_script.Run();
	}

	public void Draw(CRenderContext _prc)
	{
	}

	public bool HaTerminado()
	{
		return this.m_script.HasFinished();
	}

	public void BorraVars()
	{
		this.m_bok = false;
		this.m_vwndpos = TVectorI2.Zero;
		this.m_uwndwidth = 0U;
		this.m_uwndheight = 0U;
		this.m_pbackground = null;
		this.m_presourcelib = null;
		this.m_bFillFondo = false;
	}

	public void LiberaVars()
	{
		if (this.m_presourcelib != null)
		{
			this.m_presourcelib.End();
			this.m_presourcelib = null;
		}
		// The loop's step is BorraAct rather than ++, so each pass drops the current node and the
		// list ends up empty, after its references to the animation and the visual have been
		// cleared.
		for (CLinkedListIterator<CInterludio.TCharacter> iterator = new CLinkedListIterator<CInterludio.TCharacter>(this.m_characters, true); !iterator.IsAtEnd; iterator.BorraAct())
		{
			CInterludio.TCharacter character = (CInterludio.TCharacter)iterator;
			character.panim = null;
			character.pvisualgraph = null;
		}
		// The script is ended last, after the characters it may point to have been dropped.
		this.m_script.End();
	}

	private bool init_all(string _pszfilename, TVectorI2 _vwndpos, bool bFillFondo = false)
	{
		bool ok = false;
		this.m_vwndpos = _vwndpos;
		this.m_bFillFondo = bFillFondo;
		// Every name in the data file is read relative to the same folder prefix. For example,
		// "intro.msb" becomes "DATA\INTERLUDIOS\intro.msb".
		string pszFilename = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "DATA\\INTERLUDIOS\\", _pszfilename);
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(pszFilename, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE, null);
		if (infoCMsb != null && infoCMsb.IsOk())
		{
			CMsb msb = infoCMsb.GetMsb();
			// The sections are parsed in a fixed order and joined with &&, so the first failing
			// section skips all later ones. The order matters: init_window looks up its background
			// in the resource library that init_grl_lib has just created.
			ok = (this.init_grl_lib(msb.FindKey("GRL_LIB")) && this.init_window(msb.FindKey("VENTANA")) && this.init_elements(msb.FindKey("ELEMENTOS")) && this.init_script(msb.FindKey("SCRIPT")));
			// The parsed data is unloaded as soon as its values have been copied out, whether or
			// not parsing succeeded, so nothing later may keep a CMsb taken from it.
			Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		}
		return ok;
	}

	private bool init_grl_lib(CMsb _pmsbgrllib)
	{
		bool result = false;
		if (_pmsbgrllib != null)
		{
			this.m_presourcelib = new CGraphicsResourceLibrary();
			if (this.m_presourcelib != null)
			{
				// The library's XML path uses the same folder prefix as the interlude file.
				string pszXMLPath = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "DATA\\INTERLUDIOS\\", _pmsbgrllib.GetStr());
				this.m_presourcelib.Init(pszXMLPath);
				result = this.m_presourcelib.IsOk();
			}
		}
		return result;
	}

	private bool init_window(CMsb _pmsbwindow)
	{
		bool ok = false;
		if (_pmsbwindow != null)
		{
			this.m_uwndwidth = (uint)_pmsbwindow.FindKeyedInt("ANCHO", 0);
			this.m_uwndheight = (uint)_pmsbwindow.FindKeyedInt("ALTO", 0);
			// A zero or missing width or height fails the whole window section.
			if (this.m_uwndwidth != 0U && this.m_uwndheight != 0U)
			{
				ok = true;
				// The background is optional. If the key is present, though, the bitmap must
				// resolve by name in the resource library, or the window section fails.
				CMsb msbBackground = _pmsbwindow.FindKey("BITMAP_FONDO");
				if (msbBackground != null)
				{
					this.m_pbackground = this.m_presourcelib.GetBitmapByName(msbBackground.GetStr());
					ok = (this.m_pbackground != null);
				}
			}
		}
		return ok;
	}

	private bool init_elements(CMsb _pmsbelements)
	{
		bool result = false;
		if (_pmsbelements != null)
		{
			result = this.init_characters(_pmsbelements.FindKey("PERSONAJES"));
		}
		return result;
	}

	private bool init_characters(CMsb _pmsbcharacters)
	{
		bool result = false;
		if (_pmsbcharacters != null)
		{
			uint numIndexed = (uint)_pmsbcharacters.GetNumIndexed();
			// An empty character list counts as a failure, just as a missing section does.
			if (numIndexed != 0U)
			{
				result = true;
				// The loop stops at the first character that fails, and the characters already
				// added stay in m_characters.
				for (uint index = 0U; result && index < numIndexed; index++)
				{
					result = this.init_character(_pmsbcharacters.GetByIndex((int)index));
				}
			}
		}
		return result;
	}

	private bool init_character(CMsb _pmsbcharacter)
	{
		CInterludio.TCharacter character = new CInterludio.TCharacter();
		if (character != null)
		{
			CVisualGraficoModelo3d visualGraph = new CVisualGraficoModelo3d();
			// A return of 1 from the visual's Init is the failure code. The new character is then
			// dropped and nothing is added to the list.
			if (visualGraph != null && visualGraph.Init() == 1)
			{
				visualGraph = null;
				character = null;
			}
			else
			{
				character.pvisualgraph = visualGraph;
				character.sztoken = _pmsbcharacter.FindKey("TOKEN").GetStr();
				character.panim = Globals.g_pMundo.GetGestorDatosAnimacion().CreaControladorAnimacion3d(_pmsbcharacter.FindKey("ABI").GetStr());
				_pmsbcharacter.FindKeyedVector2("POS_BASE", ref character.vposbase);
				_pmsbcharacter.FindKey("ANGULO").GetAngulo(ref character.tang);
				// Looping starts off for every character, whatever the data says.
				character.bloopseq = false;
				// Characters are appended in file order, and GetCharacterByToken searches them in
				// that order.
				this.m_characters.InsUltimo(character);
			}
		}
		return character != null;
	}

	private bool init_script(CMsb _pmsbscript)
	{
		// The script's Init returns 1 on failure, so any other value counts as success. This
		// interlude is passed on to every command's Init.
		return _pmsbscript != null && this.m_script.Init(this, _pmsbscript) != 1;
	}

	private void run_characters()
	{
		for (CLinkedListIterator<CInterludio.TCharacter> iterator = new CLinkedListIterator<CInterludio.TCharacter>(this.m_characters, true); !iterator.IsAtEnd; iterator++)
		{
			CInterludio.TCharacter character = (CInterludio.TCharacter)iterator;
			// The current frame is copied to the visual before the animation advances, so what is
			// shown lags the controller by one step. Each call advances every animation by exactly
			// 1.
			character.pvisualgraph.SetFrameData(character.panim.GetFrameData(), null);
			character.panim.AvanzaAnimacion(1f);
		}
	}

	public CInterludio.TCharacter GetCharacterByToken(string _psztoken)
	{
		CInterludio.TCharacter result = null;
		// The search stops at the first match. If two characters share a token, the one loaded
		// first is always returned, and null comes back when no token matches.
		for (CLinkedListIterator<CInterludio.TCharacter> iterator = new CLinkedListIterator<CInterludio.TCharacter>(this.m_characters, true); result == null && !iterator.IsAtEnd; iterator++)
		{
			CInterludio.TCharacter character = (CInterludio.TCharacter)iterator;
			if (Base.strcmp(_psztoken, character.sztoken) == 0)
			{
				result = character;
			}
		}
		return result;
	}

	/// <summary>
	/// True only between a successful Init and the next End, and it gates End.
	/// </summary>
	private bool m_bok;

	private TVectorI2 m_vwndpos;

	private bool m_bFillFondo;

	private uint m_uwndwidth;

	private uint m_uwndheight;

	private CGraphicsResourceLibrary m_presourcelib;

	private CBitmap m_pbackground;

	private CLinkedList<CInterludio.TCharacter> m_characters;

	private CInterludioScript m_script;

	/// <summary>
	/// One animated 3D figure. It is located by sztoken and moved each tick by run_characters.
	/// </summary>
	public class TCharacter
	{
		public TVector2 vposbase;

		public TAngulo tang;

		public CControladorAnimacion3d panim;

		public CVisualGraficoModelo3d pvisualgraph;

		public bool bloopseq;

		public string sztoken = "";
	}
}

// Script
public class CInterludioScript
{
	public CInterludioScript()
	{
		this.m_commands = new CLinkedList<CScriptCommand>();
		this.m_runningcommands = new CLinkedList<CScriptCommand>();
		this.BorraVars();
	}

	/// <summary>
	/// Mirrors CInterludio.Init: it returns 0 on success and 1 on failure, and it ends any earlier
	/// successful state first.
	/// </summary>
	public int Init(CInterludio _pinterludio, CMsb _pdata)
	{
		this.End();
		this.m_bok = this.init_commands(_pinterludio, _pdata);
		if (!this.m_bok)
		{
			return 1;
		}
		return 0;
	}

	public void End()
	{
		if (!this.m_bok)
		{
			return;
		}
		this.LiberaVars();
		this.BorraVars();
	}

	public bool IsOk()
	{
		return this.m_bok;
	}

	public void BorraVars()
	{
		this.m_bok = false;
		this.m_ucurrenttick = 0U;
	}

	public void LiberaVars()
	{
		// Both loops use BorraAct as their step, so they simply empty the running list and then
		// the pending list.
		for (CLinkedListIterator<CScriptCommand> iterator = new CLinkedListIterator<CScriptCommand>(this.m_runningcommands, true); !iterator.IsAtEnd; iterator.BorraAct())
		{
		}
		for (CLinkedListIterator<CScriptCommand> iterator2 = new CLinkedListIterator<CScriptCommand>(this.m_commands, true); !iterator2.IsAtEnd; iterator2.BorraAct())
		{
		}
	}

	/// <summary>
	/// Each call is one tick. Commands due now are moved in, and every running command is stepped:
	/// one whose Run returns true is finished and removed, while the others stay for the next tick.
	/// The tick counter then advances. The result is true once both lists are empty.
	/// </summary>
	public bool Run()
	{
		this.setup_running_commands();
		CLinkedListIterator<CScriptCommand> iterator = new CLinkedListIterator<CScriptCommand>(this.m_runningcommands, true);
		while (!iterator.IsAtEnd)
		{
			CScriptCommand command = (CScriptCommand)iterator;
			if (command.Run())
			{
				// BorraAct takes the place of ++ here, so a removed node is never skipped past
				// twice.
				iterator.BorraAct();
			}
			else
			{
				iterator++;
			}
		}
		this.m_ucurrenttick += 1U;
		return this.m_commands.Cuenta() == 0U && this.m_runningcommands.Cuenta() == 0U;
	}

	public bool HasFinished()
	{
		return this.m_commands.Cuenta() == 0U && this.m_runningcommands.Cuenta() == 0U;
	}

	/// <summary>
	/// Every indexed child is one command, and parsing stops at the first bad one. An empty section
	/// yields a script with no commands, and that script reports finished after its first Run.
	/// </summary>
	private bool init_commands(CInterludio _pinterludio, CMsb _pcommands)
	{
		bool ok = true;
		uint numIndexed = (uint)_pcommands.GetNumIndexed();
		for (uint index = 0U; ok && index < numIndexed; index++)
		{
			ok = this.init_command(_pinterludio, _pcommands.GetByIndex((int)index));
		}
		return ok;
	}

	private bool init_command(CInterludio _pinterludio, CMsb _pcommand)
	{
		CScriptCommand command = null;
		// Each entry is positional: index 0 is the start tick, index 1 is the type name and index
		// 2 is the type's own data.
		uint initTick = (uint)_pcommand.GetByIndex(0).GetInt();
		string typeName = _pcommand.GetByIndex(1).GetStr();
		CMsb commandData = _pcommand.GetByIndex(2);
		CInterludioScript.TCommandType type = CInterludioScript.get_comm_type_by_str(typeName);
		// LanzaSecuencia is the only type accepted. Any other name fails this command and, through
		// init_commands, the whole script.
		if (type != CInterludioScript.TCommandType.CT_LANZASECUENCIA)
		{
			return false;
		}
		command = new CSC_LaunchAnim();
		if (command != null)
		{
			if (command.Init(_pinterludio, commandData) != 1)
			{
				// The tick is set after Init because the base Init overwrites it with
				// uint.MaxValue.
				command.SetInitTick(initTick);
				// Commands are kept in file order, and setup_running_commands depends on that
				// order.
				this.m_commands.InsUltimo(command);
			}
			else
			{
				command = null;
			}
		}
		return command != null;
	}

	public static CInterludioScript.TCommandType get_comm_type_by_str(string _pstr)
	{
		if (Base.strcmp(_pstr, "LanzaSecuencia") == 0)
		{
			return CInterludioScript.TCommandType.CT_LANZASECUENCIA;
		}
		return CInterludioScript.TCommandType.CT_INVALIDO;
	}

	/// <summary>
	/// Only the leading run of pending commands whose tick equals the current tick is moved. The
	/// first one that doesn't match stops the scan, so commands after it wait. For example, with
	/// ticks 0, 0, 5, tick 0 moves the first two, ticks 1 to 4 move nothing, and tick 5 moves the
	/// third.
	/// </summary>
	private void setup_running_commands()
	{
		bool matching = true;
		CLinkedListIterator<CScriptCommand> iterator = new CLinkedListIterator<CScriptCommand>(this.m_commands, true);
		while (matching && !iterator.IsAtEnd)
		{
			CScriptCommand command = (CScriptCommand)iterator;
			if (this.m_ucurrenttick == command.GetTick())
			{
				this.m_runningcommands.InsUltimo(command);
				iterator.BorraAct();
			}
			else
			{
				matching = false;
			}
		}
	}

	private bool m_bok;

	/// <summary>
	/// Counts the calls to Run since Init. It starts at 0, and command ticks are compared with it.
	/// </summary>
	private uint m_ucurrenttick;

	private CLinkedList<CScriptCommand> m_commands;

	private CLinkedList<CScriptCommand> m_runningcommands;

	public enum TCommandType
	{
		CT_LANZASECUENCIA,
		CT_INVALIDO
	}
}

// Scripts
public class CScriptCommand
{
	public CScriptCommand()
	{
		this.BorraVars();
	}

	/// <summary>
	/// The tick is set to uint.MaxValue until the owner calls SetInitTick. The return follows the
	/// script's convention: 0 for success and 1 for failure.
	/// </summary>
	public virtual int Init(CInterludio _pinterludio, CMsb _pdata)
	{
		this.End();
		this.m_pinterludio = _pinterludio;
		this.m_utick = uint.MaxValue;
		this.m_bok = true;
		if (!this.m_bok)
		{
			return 1;
		}
		return 0;
	}

	public virtual void End()
	{
		if (!this.m_bok)
		{
			return;
		}
		this.LiberaVars();
		this.BorraVars();
	}

	public bool IsOk()
	{
		return this.m_bok;
	}

	public void BorraVars()
	{
		this.m_bok = false;
		this.m_utick = 0U;
		this.m_pinterludio = null;
	}

	public void LiberaVars()
	{
	}

	public void SetInitTick(uint _utick)
	{
		this.m_utick = _utick;
	}

	public uint GetTick()
	{
		return this.m_utick;
	}

	/// <summary>
	/// Returning true means the command has finished. The base class therefore finishes on the
	/// first tick it runs.
	/// </summary>
	public virtual bool Run()
	{
		return true;
	}

	public virtual void Draw(CRenderContext UnnamedParameter)
	{
	}

	protected bool m_bok;

	protected CInterludio m_pinterludio;

	private uint m_utick;
}

public class CLineaBriefing
{
	public CLineaBriefing()
	{
		this.m_bOk = false;
	}

	/// <summary>
	/// Resets both timers and the first-run flag, then reads TIMER, which defaults to 0. A null
	/// entry is accepted and leaves the timer at 0.
	/// </summary>
	public virtual int Init(CBriefing pBriefing, CMsb pmsbLinea)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		this.m_pBriefing = pBriefing;
		if (pmsbLinea != null)
		{
			this.m_iTimerMax = pmsbLinea.FindKeyedInt("TIMER", 0);
		}
		if (iError == 0)
		{
			this.m_bOk = true;
		}
		else
		{
			this.LiberaVars();
			iError = Base.RET_FAIL_TRAP();
		}
		return iError;
	}

	public virtual void End()
	{
		if (this.m_bOk)
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	/// <summary>
	/// Counts one tick down and reports whether any remain. For example, after the first run with
	/// TIMER 3, the results are true at 2, true at 1 and false at 0.
	/// </summary>
	public virtual bool Run()
	{
		this.m_iTimerActual--;
		return this.m_iTimerActual > 0;
	}

	public virtual void Draw(CRenderContext prc)
	{
	}

	public virtual void NotificaPrimerRun()
	{
	}

	public virtual void NotificaMensajeTextoRecibido(string pszMensaje)
	{
	}

	public virtual void NotificaEventoRecibido(uint uEv)
	{
	}

	public virtual void NotificaUltimoRunAntesDePasarASiguienteLinea()
	{
	}

	/// <summary>
	/// A line with TIMER 0 asks to go on within the same frame.
	/// </summary>
	public virtual bool ContinuarEjecutandoMismoFrame()
	{
		return this.m_iTimerMax == 0;
	}

	public virtual void SetTimer(int iNumTicks)
	{
		this.m_iTimerActual = iNumTicks;
	}

	public bool IsNotificadoPrimerRun()
	{
		return this.m_bNotificadoPrimerRun;
	}

	/// <summary>
	/// The timer is decremented once inside Run and again here, and the line continues if either
	/// check is still positive. For example, with TIMER 3 the first call goes 3→2→1 and returns
	/// true, and the second goes 1→0→-1 and returns false.
	/// </summary>
	public bool EjecutarLinea()
	{
		bool result = this.Run();
		this.m_iTimerActual--;
		return result | (this.m_iTimerActual > 0);
	}

	/// <summary>
	/// With the timer at 0, the next decrement takes it below zero, so Run and EjecutarLinea both
	/// report that the line is done.
	/// </summary>
	public virtual void TerminaEjecucionForzosamente()
	{
		this.SetTimer(0);
	}

	/// <summary>
	/// Must run before the first Run: it fires the subclass hook, marks the line as notified and
	/// loads the countdown from TIMER.
	/// </summary>
	public void SeVaHaEjecutarElPrimerRun()
	{
		this.NotificaPrimerRun();
		this.m_bNotificadoPrimerRun = true;
		this.m_iTimerActual = this.m_iTimerMax;
	}

	protected void SetTimerMax(int iTimer)
	{
		this.m_iTimerMax = iTimer;
	}

	private void BorraVars()
	{
		this.m_iTimerMax = 0;
		this.m_iTimerActual = 0;
		this.m_bNotificadoPrimerRun = false;
	}

	private void LiberaVars()
	{
	}

	public const string SEC_POR_DEFECTO_ANIM_CARAS3D = "HABLAR";

	public const string SEC_POR_DEFECTO_MANTENER_ANIM_CARAS3D = "QUIETO";

	protected CBriefing m_pBriefing;

	private bool m_bOk;

	private int m_iTimerMax;

	private int m_iTimerActual;

	private bool m_bNotificadoPrimerRun;
}

public class CLineaBriefing_OPERASOBREVISOR : CLineaBriefing
{
	public CLineaBriefing_OPERASOBREVISOR()
	{
	}

	/// <summary>
	/// Returns 1 on failure, unlike its subclasses, which return Base.RET_FAIL_TRAP(). Success
	/// depends on base.Init having set IsOk.
	/// </summary>
	public override int Init(CBriefing pBriefing, CMsb pmsbLinea)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0)
		{
			// VISOR is an index into the viewer windows of the current format, and it is checked
			// only when the first run is announced.
			this.m_iVisor = pmsbLinea.FindKeyedInt("VISOR", 0);
			if (iError != 0)
			{
				this.LiberaVars();
				base.End();
			}
		}
		if (!this.IsOk())
		{
			return 1;
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override bool Run()
	{
		return base.Run();
	}

	private void BorraVars()
	{
		this.m_iVisor = 0;
		this.m_pVisor = null;
	}

	private void LiberaVars()
	{
	}

	protected virtual void NotificaPrimerRunDeUnaOperacionSobreVisor()
	{
	}

	/// <summary>
	/// The viewer is resolved only when the index lies in [0, count). Otherwise m_pVisor stays
	/// null, which Init set through BorraVars, and every subclass hook skips its work on null. The
	/// hook is called in either case.
	/// </summary>
	public override void NotificaPrimerRun()
	{
		CGestorVentanasVisor gestorVisores = Globals.g_pJuego.GetGestorVentanasVisor();
		if (gestorVisores != null && this.m_iVisor >= 0 && this.m_iVisor < gestorVisores.GetCantVisoresFormatoActual())
		{
			this.m_pVisor = gestorVisores.GetVentanaVisorMundo(this.m_iVisor);
		}
		this.NotificaPrimerRunDeUnaOperacionSobreVisor();
	}

	protected int m_iVisor;

	protected CVentanaVisorMundo m_pVisor;
}

public class CLineaBriefing_SETPOS : CLineaBriefing_OPERASOBREVISOR
{
	public CLineaBriefing_SETPOS()
	{
	}

	public override int Init(CBriefing pBriefing, CMsb pmsbLinea)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0)
		{
			// POS is read as a 3D position. BorraVars has already zeroed it, which keeps the
			// origin when the key is missing.
			pmsbLinea.FindKeyedVector3("POS", ref this.m_Pos);
			if (iError != 0)
			{
				this.LiberaVars();
				base.End();
			}
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
		this.m_Pos.x = 0f;
		this.m_Pos.y = 0f;
		this.m_Pos.z = 0f;
	}

	private void LiberaVars()
	{
	}

	protected override void NotificaPrimerRunDeUnaOperacionSobreVisor()
	{
		if (this.m_pVisor != null)
		{
			// Camera smoothing is switched off before the jump. Goto keeps the viewer's current
			// zoom and changes only the position.
			OriginalGame.Instance().smoothCamera = false;
			this.m_pVisor.Goto(this.m_Pos, this.m_pVisor.GetZoom());
		}
	}

	private TVector3 m_Pos;
}

public class CLineaBriefing_SETZOOM : CLineaBriefing_OPERASOBREVISOR
{
	public CLineaBriefing_SETZOOM()
	{
	}

	public override int Init(CBriefing pBriefing, CMsb pmsbLinea)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0)
		{
			// ZOOM defaults to 1. ZOOM_INI is read only when PROGRESIVO is set, and is otherwise
			// left at the 1 from BorraVars.
			this.m_fZoom = pmsbLinea.FindKeyedFloat("ZOOM", 1f);
			if (iError != 0)
			{
				this.LiberaVars();
				base.End();
			}
			this.m_bProgresivo = pmsbLinea.FindKeyedBool("PROGRESIVO", false);
			if (this.m_bProgresivo)
			{
				this.m_fZoomIni = pmsbLinea.FindKeyedFloat("ZOOM_INI", 1f);
			}
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
		this.m_fZoom = 1f;
		this.m_fZoomIni = 1f;
		this.m_bProgresivo = false;
	}

	private void LiberaVars()
	{
	}

	protected override void NotificaPrimerRunDeUnaOperacionSobreVisor()
	{
		if (this.m_pVisor != null)
		{
			// A progressive zoom goes from ZOOM_INI to ZOOM through the viewer. Otherwise ZOOM is
			// applied at once as a user zoom.
			if (this.m_bProgresivo)
			{
				this.m_pVisor.HazZoomProgresivo(this.m_fZoomIni, this.m_fZoom);
				return;
			}
			this.m_pVisor.UserZoom(this.m_fZoom);
		}
	}

	private float m_fZoom;

	private float m_fZoomIni;

	private bool m_bProgresivo;
}

public class CLineaBriefing_SETESCENARIO : CLineaBriefing_OPERASOBREVISOR
{
	public CLineaBriefing_SETESCENARIO()
	{
	}

	public override int Init(CBriefing pBriefing, CMsb pmsbLinea)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0)
		{
			CMsb msbBicho = pmsbLinea.FindKey("BICHO");
			CMsb msbPos = pmsbLinea.FindKey("POS");
			if (msbBicho != null)
			{
				string tokenBicho = msbBicho.GetStr();
				// The creature is looked up by token now, but its position is read only at first
				// run, so the centre follows where it is at that moment.
				this.m_pBicho = Globals.g_pMundo.GetBichoPorToken(tokenBicho, true);
			}
			if (msbPos != null)
			{
				msbPos.GetVector3(ref this.m_vCenter);
			}
			string nombreEscenario = pmsbLinea.FindKeyedStr("ESCENARIO", "");
			if (nombreEscenario.Length > 0)
			{
				// The scenario name is converted to an id here. An empty name leaves m_nEscenario
				// at -1, and then no scenario is ever applied.
				this.m_nEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(nombreEscenario);
			}
			this.m_iCamara = pmsbLinea.FindKeyedInt("CAMARA", -1);
			// float.MaxValue, the default for INCLINACION and ANGULO, is passed on to SetEscenario
			// unchanged whenever a key is missing.
			this.m_fInclinacion = pmsbLinea.FindKeyedFloat("INCLINACION", float.MaxValue);
			this.m_fAngulo = pmsbLinea.FindKeyedFloat("ANGULO", float.MaxValue);
			this.m_iGirar = pmsbLinea.FindKeyedInt("GIRAR", 0);
			this.m_fZoom = pmsbLinea.FindKeyedFloat("ZOOM", 1f);
			// The rotating angle starts at ANGULO and is advanced by Run.
			this.m_fAnguloTemp = this.m_fAngulo;
			if (iError != 0)
			{
				this.LiberaVars();
				base.End();
			}
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// When GIRAR is positive, every tick reapplies the scenario at the current rotating angle and
	/// then adds GIRAR to it. For example, with ANGULO 90 and GIRAR 2 the ticks use 90, 92, 94 and
	/// so on. The countdown itself comes from the base Run.
	/// </summary>
	public override bool Run()
	{
		if (this.m_iGirar > 0 && this.m_nEscenario != -1 && this.m_pVisor != null)
		{
			this.m_pVisor.SetEscenario(this.m_nEscenario, this.m_vCenter, this.m_iCamara, this.m_fInclinacion, this.m_fAnguloTemp, this.m_fZoom);
			this.m_fAnguloTemp += this.m_iGirar;
		}
		return base.Run();
	}

	private void BorraVars()
	{
		this.m_vCenter.x = 0f;
		this.m_vCenter.y = 0f;
		this.m_vCenter.z = 0f;
		this.m_nEscenario = -1;
		this.m_iCamara = -1;
		this.m_fInclinacion = float.MaxValue;
		this.m_fAngulo = float.MaxValue;
		this.m_fZoom = 1f;
		this.m_pBicho = null;
		this.m_iGirar = 0;
		this.m_fAnguloTemp = 0f;
	}

	private void LiberaVars()
	{
	}

	protected override void NotificaPrimerRunDeUnaOperacionSobreVisor()
	{
		if (this.m_pVisor != null)
		{
			if (this.m_pBicho != null)
			{
				// Following a creature replaces any POS from the data with its position raised by
				// 17 on z. For example, a creature at (10, 20, 0) gives a centre of (10, 20, 17).
				this.m_vCenter = this.m_pBicho.GetPos();
				this.m_vCenter.z += 17f;
			}
			if (this.m_nEscenario != -1)
			{
				this.m_pVisor.SetEscenario(this.m_nEscenario, this.m_vCenter, this.m_iCamara, this.m_fInclinacion, this.m_fAngulo, this.m_fZoom);
			}
		}
	}

	private int m_nEscenario;

	private TVector3 m_vCenter;

	private int m_iCamara;

	private float m_fInclinacion;

	private float m_fAngulo;

	private float m_fZoom;

	private CBicho m_pBicho;

	private float m_fAnguloTemp;

	private int m_iGirar;
}

public class CLineaBriefing_SETCAMARA : CLineaBriefing_OPERASOBREVISOR
{
	public CLineaBriefing_SETCAMARA()
	{
	}

	public override int Init(CBriefing pBriefing, CMsb pmsbLinea)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0)
		{
			// CAMARA defaults to 0 when the entry lacks it, even though BorraVars resets the field
			// to -1.
			this.m_iCamara = pmsbLinea.FindKeyedInt("CAMARA", 0);
			if (iError != 0)
			{
				this.LiberaVars();
				base.End();
			}
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
		this.m_iCamara = -1;
	}

	private void LiberaVars()
	{
	}

	protected override void NotificaPrimerRunDeUnaOperacionSobreVisor()
	{
		if (this.m_pVisor != null)
		{
			this.m_pVisor.SetCamara(this.m_iCamara);
		}
	}

	private int m_iCamara;
}

public class CLineaBriefing_RUNJUEGO : CLineaBriefing
{
	public CLineaBriefing_RUNJUEGO()
	{
	}

	/// <summary>
	/// The flag comes from the caller, not from the entry, so the same line type can switch running
	/// on or off.
	/// </summary>
	public int Init(CBriefing pBriefing, CMsb pmsbLinea, bool bRunJuego)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0)
		{
			this.m_bRunJuego = bRunJuego;
			if (iError != 0)
			{
				this.LiberaVars();
				base.End();
			}
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
		this.m_bRunJuego = false;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Only records the choice on the owning briefing. The base countdown still governs how long
	/// the line lasts.
	/// </summary>
	public override void NotificaPrimerRun()
	{
		this.m_pBriefing.SetRunJuego(this.m_bRunJuego);
	}

	private bool m_bRunJuego;
}

public class CLineaBriefing_DRAWJUEGO : CLineaBriefing
{
	public CLineaBriefing_DRAWJUEGO()
	{
	}

	public int Init(CBriefing pBriefing, CMsb pmsbLinea, bool bDrawJuego)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0)
		{
			this.m_bDrawJuego = bDrawJuego;
			if (pmsbLinea != null)
			{
				// PARASIEMPRE is read only when an entry is given, and it matters only when
				// drawing is being switched off.
				this.m_bParaSiempre = pmsbLinea.FindKeyedBool("PARASIEMPRE", false);
			}
			if (iError != 0)
			{
				this.LiberaVars();
				base.End();
			}
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
		this.m_bDrawJuego = false;
		this.m_bParaSiempre = false;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Switching drawing on also switches on the game's global drawing and the world's ambient
	/// sounds. Switching it off always silences ambient sounds, but turns off global drawing only
	/// when PARASIEMPRE is set.
	/// </summary>
	public override void NotificaPrimerRun()
	{
		this.m_pBriefing.SetDrawJuego(this.m_bDrawJuego);
		if (this.m_bDrawJuego)
		{
			Globals.g_pJuego.SetDrawActivado(true);
			if (Globals.g_pMundo != null)
			{
				CGestorSonidosAmbiente gestorSonidos = Globals.g_pMundo.GetGestorSonidosAmbiente();
				if (gestorSonidos != null)
				{
					gestorSonidos.ActivaSonidos();
					return;
				}
			}
		}
		else
		{
			if (this.m_bParaSiempre)
			{
				Globals.g_pJuego.SetDrawActivado(false);
			}
			if (Globals.g_pMundo != null)
			{
				CGestorSonidosAmbiente gestorSonidosAmbiente = Globals.g_pMundo.GetGestorSonidosAmbiente();
				if (gestorSonidosAmbiente != null)
				{
					gestorSonidosAmbiente.DesactivaSonidos();
				}
			}
		}
	}

	private bool m_bDrawJuego;

	private bool m_bParaSiempre;
}

public class CLineaBriefing_SOUND_OFF : CLineaBriefing
{
	public CLineaBriefing_SOUND_OFF()
	{
	}

	public override int Init(CBriefing pBriefing, CMsb pmsbLinea)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0 && iError != 0)
		{
			this.LiberaVars();
			base.End();
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// The stream and static sound states are reset only when the briefing isn't running the game.
	/// </summary>
	public override void NotificaPrimerRun()
	{
		if (!this.m_pBriefing.GetRunJuego())
		{
			Globals.g_pGestorStream.ResetEstadoActual();
			Globals.g_pGestorStatic.ResetEstadoActual();
		}
	}
}

public class CLineaBriefing_SETVOLUMEN_CERO : CLineaBriefing
{
	public CLineaBriefing_SETVOLUMEN_CERO()
	{
	}

	public override int Init(CBriefing pBriefing, CMsb pmsbLinea)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0 && iError != 0)
		{
			this.LiberaVars();
			base.End();
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// The current volume is stored on the briefing before it is set to zero, so a later
	/// RESTOREVOLUMEN line can put it back.
	/// </summary>
	public override void NotificaPrimerRun()
	{
		this.m_pBriefing.SetVolumenGuardado(Globals.g_pSoundDevice.GetVolumen());
		Globals.g_pSoundDevice.SetVolumen(0f);
	}
}

public class CLineaBriefing_RESTOREVOLUMEN : CLineaBriefing
{
	public CLineaBriefing_RESTOREVOLUMEN()
	{
	}

	public override int Init(CBriefing pBriefing, CMsb pmsbLinea)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0 && iError != 0)
		{
			this.LiberaVars();
			base.End();
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Applies whatever volume the briefing holds, so it restores the right level only after a
	/// SETVOLUMEN_CERO line has saved one.
	/// </summary>
	public override void NotificaPrimerRun()
	{
		Globals.g_pSoundDevice.SetVolumen(this.m_pBriefing.GetVolumenGuardado());
	}
}

public class CLineaBriefing_SETINVULNERABLE : CLineaBriefing
{
	public CLineaBriefing_SETINVULNERABLE()
	{
	}

	/// <summary>
	/// The flag comes from the caller and is stored only after base.Init succeeds.
	/// </summary>
	public int Init(CBriefing pBriefing, CMsb pmsbLinea, bool bActivar)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0)
		{
			if (iError != 0)
			{
				this.LiberaVars();
				base.End();
			}
			if (iError == 0)
			{
				this.m_bActivar = bActivar;
			}
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
		this.m_bActivar = false;
	}

	private void LiberaVars()
	{
	}

	public override void NotificaPrimerRun()
	{
		Globals.g_pGestorAplicacion.SetInvulnerableJuego(this.m_bActivar);
	}

	private bool m_bActivar;
}

public class CLineaBriefing_STARTGENERICO : CLineaBriefing
{
	public CLineaBriefing_STARTGENERICO()
	{
	}

	/// <summary>
	/// The start type comes from the caller. Since this overload adds a parameter, it doesn't
	/// replace the base Init and is a separate entry point.
	/// </summary>
	public virtual int Init(CBriefing pBriefing, CMsb pmsbLinea, CBriefing.TTipoStart TipoStart)
	{
		int iError = 0;
		this.End();
		this.BorraVars();
		if (base.Init(pBriefing, pmsbLinea) == 0)
		{
			this.m_TipoStart = TipoStart;
			if (iError != 0)
			{
				this.LiberaVars();
				base.End();
			}
		}
		if (!this.IsOk())
		{
			return Base.RET_FAIL_TRAP();
		}
		return 0;
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// Instead of acting at once, the line registers itself with the briefing as a background
	/// process. The briefing then drives it through EjecutaBackGround.
	/// </summary>
	public override void NotificaPrimerRun()
	{
		this.m_pBriefing.InsertaProcesoBackGround(this);
	}

	public virtual void NotificaUltimoRunBackGroung()
	{
	}

	public virtual void RunBackGround()
	{
	}

	public virtual void DrawBackGround(CRenderContext prc)
	{
	}

	public virtual void Pausar()
	{
	}

	public virtual void Despausar()
	{
	}

	public CBriefing.TTipoStart GetTipoStart()
	{
		return this.m_TipoStart;
	}

	/// <summary>
	/// Keeps returning true until a subclass flags the background work as done, then counts down
	/// the after-done timer. With that timer at 3, the call that flags completion returns true at
	/// 2, the next returns true at 1 and the one after returns false at 0. With 0, the flagging
	/// call itself returns false.
	/// </summary>
	public bool EjecutaBackGround()
	{
		this.RunBackGround();
		if (this.m_bHasAcabadoBackGround)
		{
			this.m_iTimerActualDespuesAcabarBackGround--;
			return this.m_iTimerActualDespuesAcabarBackGround > 0;
		}
		return true;
	}

	/// <summary>
	/// Latches only the first change to true and loads the after-done countdown at that moment.
	/// Passing false, or true a second time, changes nothing.
	/// </summary>
	protected void SetHasAcabadoBackGround(bool bAcabadoBackGround)
	{
		if (!this.m_bHasAcabadoBackGround && bAcabadoBackGround)
		{
			this.m_bHasAcabadoBackGround = bAcabadoBackGround;
			this.m_iTimerActualDespuesAcabarBackGround = this.m_iTimerMaxDespuesAcabarBackGround;
		}
	}

	/// <summary>
	/// Must be set before the background work is flagged as done, because the countdown is copied
	/// only at that first flag.
	/// </summary>
	protected void SetTimerMaxDespuesAcabar(int iTimer)
	{
		this.m_iTimerMaxDespuesAcabarBackGround = iTimer;
	}

	private void BorraVars()
	{
		this.m_bHasAcabadoBackGround = false;
		this.m_iTimerMaxDespuesAcabarBackGround = 0;
		this.m_iTimerActualDespuesAcabarBackGround = 0;
		this.m_TipoStart = CBriefing.TTipoStart.UNDEF;
	}

	private void LiberaVars()
	{
	}

	protected CBriefing.TTipoStart m_TipoStart;

	private bool m_bHasAcabadoBackGround;

	private int m_iTimerMaxDespuesAcabarBackGround;

	private int m_iTimerActualDespuesAcabarBackGround;
}
