/// <summary>
/// Runs one member's script line by line and holds its current line, variable set, reactivity flags
/// and the line and position to resume from after an interruption. Init must run before Attach or
/// AsignaScript, because it creates the member, status and variable objects. AsignaScript starts a
/// script and can first push the running one onto a ten-slot stack. After starting, and after each
/// AvanzarScript or RecontinuaScript, lines marked QEJE_SIGUESCRIPT are executed here until a
/// QEJE_COMPOR line or the final line is reached. Callers then read that line's parameters through
/// the LineaAct_ accessors. Reaching the final line pops a stacked script if there is one;
/// otherwise it only sets the end flag.
/// </summary>
public class CSigueScript : ISavRWSerialise
{
	/// <summary>
	/// Set true by Init and false by End; End releases the variables only while this is true.
	/// </summary>
	private bool m_bOk;
	/// <summary>
	/// Set when a script has finished; SePuedeAvanzar needs it false. It is also saved and restored
	/// with each stacked script.
	/// </summary>
	private bool m_bIsScriptAtEnd;
	/// <summary>
	/// Starts from the script's initial flags in AsignaScript, is changed by TL_ACTIVA_FLAGS and
	/// TL_DESACTIVA_FLAGS lines, and is copied into each stack slot on a push.
	/// </summary>
	private CFlags m_FlagsReactividad = new CFlags();
	/// <summary>
	/// While true, hook and move lines overwrite the resume position. TL_SET_POS_RECONTINUAR clears
	/// it and TL_ACTUALIZAR_POS_RECONTINUAR sets it from a script value.
	/// </summary>
	private bool m_bSeguirActualizandoPosRecontinuar;
	/// <summary>
	/// While true, hook and move lines overwrite the resume line; TL_SET_ETIQ_RECONTINUAR clears
	/// it.
	/// </summary>
	private bool m_bSeguirActualizandoLinRecontinuar;
	/// <summary>
	/// While true, every QEJE_COMPOR line becomes the resume line. It is cleared by the first hook
	/// or move line and by either explicit resume setting.
	/// </summary>
	private bool m_bActualizarLinRecontinuarACadaLinea;
	/// <summary>
	/// Event id fired by InterrumpeScript; 0 means none is fired. It is set by
	/// TL_SET_EVENTO_INTERRUPCION.
	/// </summary>
	private uint m_uEventoInterrupcion;
	private TAngulo m_AngRecontinuar;
	/// <summary>
	/// Index of the line the interpreter stands on; BorraVars sets it to uint.MaxValue until a
	/// script is assigned.
	/// </summary>
	private uint m_nLineaActual;
	private uint m_uIdLanzamiento;
	/// <summary>
	/// Number of occupied slots in m_aPilaScripts, from 0 up to TAM_PILA_SCRIPTS.
	/// </summary>
	private uint m_uCantScriptsEnPila;
	/// <summary>
	/// Indices of the hidden resume-position and resume-label variables inside m_pCjtoVarScript.
	/// They are found in InicializarVariablesOcultasScript and written by SetPosRecontinuar and
	/// SetLineaRecontinuar.
	/// </summary>
	private uint m_uNumVarPosRecontinuarScript;
	private uint m_uNumVarLinRecontinuarScript;
	/// <summary>
	/// These five names match the string literals that InicializarVariablesOcultasScript passes to
	/// FindVar.
	/// </summary>
	private const string SCP_VAROC_EJECUTOR = "Yo";
	private const string SCP_VAROC_ESTESCRIPT = "EsteScript";
	private const string SCP_VAROC_MIGRUPO = "MiGrupo";
	private const string SCP_POS_RECONTINUAR = "PosRecontinuar";
	private const string SCP_ETI_RECONTINUAR = "EtiqRecontinuar";
	/// <summary>
	/// Line RecontinuaScript jumps back to; uint.MaxValue makes RecontinuaScript do nothing.
	/// </summary>
	private uint m_nLineaRecontinuar;
	/// <summary>
	/// Predefined resume position, taken from the hooked position at start or from hook and move
	/// lines; TL_QUITA_POS_RECONTINUAR sets it to null.
	/// </summary>
	private CPosicion m_pPosRecontinuar;
	/// <summary>
	/// Actual world position and sector recorded by InterrumpeScript, separate from the predefined
	/// m_pPosRecontinuar.
	/// </summary>
	private TDescriptorPosicion m_PosRecontinuar = new TDescriptorPosicion();
	/// <summary>
	/// The bicho returned by GetBichoHabitaculoEnElQueEsta at interruption, or null when the member
	/// is not a bicho.
	/// </summary>
	private CBicho m_pHabitaculoRecontinuar;
	private CScript m_pScript;
	private TMiembroGS m_pMiembro;
	/// <summary>
	/// Private status copy; UpdateStScript copies its fields into the caller's TStScript after a
	/// start or finish.
	/// </summary>
	private TStScript m_pStScript;
	private CCjtoVarScript m_pCjtoVarScript;
	/// <summary>
	/// Slots are created up front and reused; a push fills the slot at index m_uCantScriptsEnPila
	/// rather than allocating a new entry.
	/// </summary>
	private CSigueScript.TDatosScriptEnPila[] m_aPilaScripts = Arrays.NewArray<CSigueScript.TDatosScriptEnPila>(10);
	private const uint TAM_PILA_SCRIPTS = 10u;
	/// <summary>
	/// Reused by RellenarParametrosScript to walk the parameter list; it is released with End after
	/// each walk.
	/// </summary>
	private CLinkedListPtrIterator<CDatoScript> m_CDatoScript_Iter = new CLinkedListPtrIterator<CDatoScript>();
	/// <summary>
	/// Leaves the object not ready; Init must be called before any other use.
	/// </summary>
	public CSigueScript()
	{
		this.m_bOk = false;
	}
	/// <summary>
	/// End releases any previous state, BorraVars resets every field, and then fresh status, member
	/// and empty variable objects are created. It returns 0.
	/// </summary>
	public int Init()
	{
		this.End();
		this.BorraVars();
		this.m_pStScript = new TStScript();
		this.m_pMiembro = new TMiembroGS();
		this.m_pCjtoVarScript = new CCjtoVarScript();
		this.m_pCjtoVarScript.InitVacio(null);
		this.m_bOk = true;
		return 0;
	}
	public void End()
	{
		if (this.IsOk())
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
	/// Needs Init first, because m_pMiembro is null until Init creates it.
	/// </summary>
	public int Attach(CBicho pBicho)
	{
		this.m_pMiembro.SetBicho(pBicho);
		return 0;
	}
	public int Attach(CEntePatrulla pEnte)
	{
		this.m_pMiembro.SetEntePat(pEnte);
		return 0;
	}
	public void Detach()
	{
		this.m_pMiembro.Reset();
	}
	/// <summary>
	/// Starts pDatos.pScript for the attached member, replacing or stacking any running script, and
	/// publishes the new status into pStScript.
	/// </summary>
	public void AsignaScript(TMsgEjecutaScript pDatos, TStScript pStScript)
	{
		if (this.TieneScript())
		{
			// When keeping the current script, it is pushed only if the stack has room and it
			// stands on a QEJE_COMPOR line. Otherwise the new script overwrites it below without
			// FinalizaScript being called.
			if (pDatos.bConservarScriptActual)
			{
				this.MeterScriptActualEnPila();
			}
			else
			{
				// Without keeping, every stacked script is dropped and the current one is
				// finished. This records it as the last finished script in pStScript.
				this.LimpiarPilaScripts();
				this.FinalizaScript(pStScript);
			}
		}
		this.m_pScript = pDatos.pScript;
		this.m_uIdLanzamiento = pDatos.uIdLanzamiento;
		this.m_bIsScriptAtEnd = false;
		// Marks the caller's request as taken.
		pDatos.bLanzado = true;
		this.m_FlagsReactividad.ClearAll();
		// The flags are cleared before setting, so nothing from the previous script survives.
		this.m_FlagsReactividad.Set(this.m_pScript.GetFlagsReactividadInicial().GetVal());
		// Without a script variable template, m_pCjtoVarScript stays as it is: empty after
		// FinalizaScript, or a new empty set after a push.
		if (this.m_pScript.GetCjtoVarScript() != null)
		{
			// Copies the script's variable template first, so the hidden variables and the
			// parameters below have slots to fill.
			this.m_pCjtoVarScript.Init(this.m_pScript.GetCjtoVarScript());
			this.InicializarVariablesOcultasScript();
		}
		// Parameters fill variables by index from 0, so they must come after the template copy.
		this.RellenarParametrosScript(pDatos.pParametros);
		this.m_bSeguirActualizandoPosRecontinuar = true;
		this.m_bSeguirActualizandoLinRecontinuar = true;
		this.m_bActualizarLinRecontinuarACadaLinea = true;
		// Defaults: the resume position is where the member is hooked and the resume line is 0.
		// All three update switches start on.
		this.m_pPosRecontinuar = this.m_pMiembro.GetPosicionEnganchado();
		this.m_nLineaRecontinuar = 0u;
		this.m_uEventoInterrupcion = 0u;
		this.m_nLineaActual = this.m_pScript.AvanzaHastaPrimLineaEjecutable(0u, this.m_pCjtoVarScript);
		this.InterpretarLineasNoValidasParaCompor();
		this.m_pStScript.pScriptAct = this.m_pScript;
		this.m_pStScript.uIdLanzamientoScriptAct = this.m_uIdLanzamiento;
		this.m_pStScript.ActitudScript = TActitudScript.TAS_INDEFINIDO;
		this.UpdateStScript(pStScript);
	}
	/// <summary>
	/// Records the current script and launch id as the last finished ones, empties the variable set
	/// but keeps its object, and publishes the status.
	/// </summary>
	public void FinalizaScript(TStScript pStScript)
	{
		this.m_pStScript.pScriptAct = null;
		this.m_pStScript.pUltScriptFinalizado = this.m_pScript;
		this.m_pStScript.uIdLanzamientoUltScriptFinalizado = this.GetIdLanzamiento();
		this.m_pStScript.ActitudScript = TActitudScript.TAS_INDEFINIDO;
		this.m_bIsScriptAtEnd = true;
		// Must run while m_pScript is still set. If the member is dead or dying, the group's
		// public state flags are set to the value the script configures for that case.
		if (this.m_pMiembro.EstaMuertoOMuriendo())
		{
			this.m_pScript.GetGrupo().SetFlagsEstadoPublico(this.m_pScript.GetFlagsGrupoCuandoMiembroMuere().GetVal());
		}
		this.m_pScript = null;
		this.m_pCjtoVarScript.InitVacio(null);
		this.UpdateStScript(pStScript);
	}
	/// <summary>
	/// Steps past the current line, runs internal lines, and handles the final line. It reads
	/// m_pScript directly, so callers should check SePuedeAvanzar first.
	/// </summary>
	public void AvanzarScript(TStScript pStScript)
	{
		this.AvanzarLinea();
		this.InterpretarLineasNoValidasParaCompor();
		if (this.m_pScript.EsLineaFinal(this.m_nLineaActual))
		{
			this.FinalizarScriptPorLlegarALineaFinal(pStScript);
		}
	}
	/// <summary>
	/// Records the member's position, sector and angle so it can be brought back later, then fires
	/// the interruption event if one was set.
	/// </summary>
	public void InterrumpeScript()
	{
		this.m_PosRecontinuar.Posicion = this.m_pMiembro.GetPos();
		this.m_PosRecontinuar.pSector = this.m_pMiembro.GetSector();
		this.m_AngRecontinuar.CopyFrom(this.m_pMiembro.GetAngulo());
		this.m_pHabitaculoRecontinuar = null;
		if (this.m_uEventoInterrupcion != 0u)
		{
			Globals.g_pMundo.GetIntendencia().LanzarEvento(this.m_uEventoInterrupcion);
		}
		if (this.m_pMiembro.EsTipoBicho())
		{
			this.m_pHabitaculoRecontinuar = this.m_pMiembro.GetBicho().GetBichoHabitaculoEnElQueEsta();
		}
	}
	/// <summary>
	/// Jumps back to the stored resume line and runs any internal lines from there. The
	/// uint.MaxValue sentinel leaves the current line unchanged.
	/// </summary>
	public void RecontinuaScript()
	{
		uint nLineaRecontinuar = this.m_nLineaRecontinuar;
		if (nLineaRecontinuar != 4294967295u)
		{
			this.m_nLineaActual = nLineaRecontinuar;
			this.m_pScript.GetCantLineas();
			this.InterpretarLineasNoValidasParaCompor();
		}
	}
	public void PostCargaBichos()
	{
		if (this.m_pCjtoVarScript != null)
		{
			this.m_pCjtoVarScript.PostCargaBichos();
		}
	}
	public bool TieneScript()
	{
		return this.m_pScript != null;
	}
	public bool IsAtEnd
	{
		get
		{
			return this.m_bIsScriptAtEnd;
		}
	}
	public bool SePuedeAvanzar()
	{
		return this.m_pScript != null && !this.m_bIsScriptAtEnd;
	}
	public CFlags GetFlagsReactividad()
	{
		return this.m_FlagsReactividad;
	}
	/// <summary>
	/// The five flag tests read single bits 1, 2, 4, 8 and 16 of m_FlagsReactividad.
	/// </summary>
	public bool Fl_ReactivoVerEnemigos()
	{
		return this.m_FlagsReactividad.IsSet(1u);
	}
	public bool Fl_ReactivoOirSonidos()
	{
		return this.m_FlagsReactividad.IsSet(2u);
	}
	public bool Fl_SalirDelSitio()
	{
		return this.m_FlagsReactividad.IsSet(4u);
	}
	public bool Fl_AtenderCadaveres()
	{
		return this.m_FlagsReactividad.IsSet(8u);
	}
	public bool Fl_AtenderDistracciones()
	{
		return this.m_FlagsReactividad.IsSet(16u);
	}
	/// <summary>
	/// This is the predefined position set by script lines. GetPosParaRecontinuarConScript gives
	/// the actual place recorded at interruption.
	/// </summary>
	public CPosicion GetPosPredefParaRecontinuarConScript()
	{
		return this.m_pPosRecontinuar;
	}
	public TDescriptorPosicion GetPosParaRecontinuarConScript()
	{
		return this.m_PosRecontinuar;
	}
	public TAngulo GetAngParaRecontinuarConScript()
	{
		return this.m_AngRecontinuar;
	}
	public CBicho GetHabitaculoParaRecontinuarConScript()
	{
		return this.m_pHabitaculoRecontinuar;
	}
	public CScript GetScript()
	{
		return this.m_pScript;
	}
	public CGrupoScript GetGrupo()
	{
		if (this.m_pScript != null)
		{
			return this.m_pScript.GetGrupo();
		}
		return null;
	}
	public uint GetLineaActual()
	{
		return this.m_nLineaActual;
	}
	public uint GetIdLanzamiento()
	{
		return this.m_uIdLanzamiento;
	}
	/// <summary>
	/// The LineaAct_ accessors read parameters of the current line by index and convert them to the
	/// expected type. Each assumes the current line is of the matching line type.
	/// </summary>
	public CScript.TTipoLinea LineaAct_GetTipo()
	{
		return this.m_pScript.GetTipoLinea(this.m_nLineaActual);
	}
	public int LineaAct_GetTiempo_Espera()
	{
		return this.GetDatoLinAct_Numero(0u);
	}
	/// <summary>
	/// A first character of '*' marks the animation as absent; the string must be non-empty, since
	/// indexing [0] of an empty string throws.
	/// </summary>
	public bool LineaAct_HayAnim_Espera()
	{
		return this.LineaAct_GetAnim_Espera()[0] != '*';
	}
	public string LineaAct_GetAnim_Espera()
	{
		return this.GetDatoLinAct_Cadena(1u);
	}
	/// <summary>
	/// Parameters 1 to 3 are shared. Parameter 0 is an XYZ descriptor for TL_IRAPOS and a
	/// predefined position for any other type, so only one of pDPos and pPosicion is filled.
	/// </summary>
	public void LineaAct_GetDatosIrAPos(CScript.TDatosLineaIrAPos pDatosLinea)
	{
		pDatosLinea.EstadoLogico = this.GetDatoLinAct_EstadoLogico(1u);
		pDatosLinea.bCorriendo = this.GetDatoLinAct_Bool(2u);
		pDatosLinea.bSlow = this.GetDatoLinAct_Bool(3u);
		if (this.LineaAct_GetTipo() == CScript.TTipoLinea.TL_IRAPOS)
		{
			pDatosLinea.pDPos = this.GetDatoLinAct_PosXYZEsc(0u);
			return;
		}
		pDatosLinea.pPosicion = this.GetDatoLinAct_PosPredef(0u);
	}
	public TDescriptorPosicion LineaAct_GetDPos_DisparaPos()
	{
		return this.GetDatoLinAct_PosXYZEsc(0u);
	}
	/// <summary>
	/// pTarget is left untouched when parameter 0 names no member or a member that is not a bicho.
	/// </summary>
	public void LineaAct_GetTarget_DisparaMata(TTargetDisparoScript pTarget)
	{
		TMiembroGS datoLinAct_Miembro = this.GetDatoLinAct_Miembro(0u);
		if (datoLinAct_Miembro != null && datoLinAct_Miembro.EsTipoBicho())
		{
			pTarget.pVictima = datoLinAct_Miembro.GetBicho();
			if (pTarget.pVictima != null)
			{
				pTarget.DPos.CopyFrom(pTarget.pVictima.GetDescPos_INSTANCE());
			}
		}
	}
	public CBicho LineaAct_GetTransfer_SetEL()
	{
		return this.GetDatoLinAct_Bicho(0u);
	}
	public string LineaAct_GetNombreRuta_UsaRuta()
	{
		return this.GetDatoLinAct_Cadena(0u);
	}
	public CGestorEstadosLogicos.TEstadoLogico LineaAct_GetEstadoLogico_SetEstadoLogico()
	{
		return this.GetDatoLinAct_EstadoLogico(0u);
	}
	/// <summary>
	/// When parameter 1 names a bicho, the angle is built from the vector running from this member
	/// to it. For example, target (10,0) minus member (4,0) gives (6,0). Otherwise parameter 0
	/// holds the angle.
	/// </summary>
	public TAngulo LineaAct_GetAngulo_SetAngulo()
	{
		CBicho datoLinAct_Bicho = this.GetDatoLinAct_Bicho(1u);
		if (datoLinAct_Bicho != null)
		{
			TVector3 pos = datoLinAct_Bicho.GetPos();
			TVector3 pos2 = this.m_pMiembro.GetPos();
			TVector3 tVector = default(TVector3);
			GlobalMembers.SubVector(ref tVector, pos, pos2);
			TAngulo result = default(TAngulo);
			result.SetFromVector(tVector.x, tVector.y);
			return result;
		}
		return this.GetDatoLinAct_Angulo(0u);
	}
	public void LineaAct_GetDatosPonAnimSecuencia(CScript.TDatosLineaPonAnimSecuencia pDatos)
	{
		pDatos.pszNombre = this.GetDatoLinAct_Cadena(0u);
		pDatos.bMantener = this.GetDatoLinAct_Bool(1u);
	}
	public CPosicion LineaAct_GetPosicion_Engancha()
	{
		return this.GetDatoLinAct_PosPredef(0u);
	}
	public int LineaAct_GetTiempo_VigilaZonaPosAct()
	{
		return this.GetDatoLinAct_Numero(0u);
	}
	public string LineaAct_GetMapaInvasion()
	{
		return this.GetDatoLinAct_Cadena(0u);
	}
	public string LineaAct_GetNodoInicialMapaInvasion()
	{
		return this.GetDatoLinAct_Cadena(1u);
	}
	public TDescriptorPosicion LineaAct_GetDPos_Teleport()
	{
		return this.GetDatoLinAct_PosXYZEsc(0u);
	}
	public bool LineaAct_Get_SetInvisible()
	{
		return this.GetDatoLinAct_Bool(0u);
	}
	public bool LineaAct_Get_EscaneaPorDefecto()
	{
		return this.GetDatoLinAct_Bool(0u);
	}
	/// <summary>
	/// The name is matched by GetModoEspecialByName; an unknown name gives ME_INDEFINIDO.
	/// </summary>
	public TModoEspecial LineaAct_Get_ModoEspecial()
	{
		return this.GetModoEspecialByName(this.GetDatoLinAct_Cadena(0u));
	}
	public int LineaAct_Get_TiempoModoEspecial()
	{
		return this.GetDatoLinAct_Numero(1u);
	}
	public CBicho LineaAct_GetAlambrada_CortaAlambrada()
	{
		return this.GetDatoLinAct_Bicho(0u);
	}
	public string LineaAct_GetNombrePoste()
	{
		return this.GetDatoLinAct_Cadena(0u);
	}
	public CBicho LineaAct_GetBicho_PonteEnHabitaculo()
	{
		return this.GetDatoLinAct_Bicho(0u);
	}
	public int LineaAct_GetTiempo_PonteEnHabitaculo()
	{
		return this.GetDatoLinAct_Numero(1u);
	}
	public CBicho LineaAct_GetCajaBotellas_TestearSiNarcotizada()
	{
		return this.GetDatoLinAct_Bicho(0u);
	}
	public CBicho LineaAct_GetBicho_EntraEnHabitaculo()
	{
		return this.GetDatoLinAct_Bicho(0u);
	}
	/// <summary>
	/// Costumbrista layout: 0 total time, 1 first animation, 2–3 its times, 4 second animation, 5–6
	/// its times, 7–8 the two transitions.
	/// </summary>
	public int LineaAct_GetTiempoTotal_Costumbrista()
	{
		return this.GetDatoLinAct_Numero(0u);
	}
	public string LineaAct_GetAni1_Costumbrista()
	{
		return this.GetDatoLinAct_Cadena(1u);
	}
	public int LineaAct_GetTime1Ani1_Costumbrista()
	{
		return this.GetDatoLinAct_Numero(2u);
	}
	public int LineaAct_GetTime2Ani1_Costumbrista()
	{
		return this.GetDatoLinAct_Numero(3u);
	}
	public string LineaAct_GetTransicion1_Costumbrista()
	{
		return this.GetDatoLinAct_Cadena(7u);
	}
	public bool LineaAct_HayTransicion1_Costumbrista()
	{
		return this.LineaAct_GetTransicion1_Costumbrista()[0] != '*';
	}
	public bool LineaAct_HayAni2_Costumbrista()
	{
		return this.LineaAct_GetAni2_Costumbrista()[0] != '*';
	}
	public string LineaAct_GetAni2_Costumbrista()
	{
		return this.GetDatoLinAct_Cadena(4u);
	}
	public int LineaAct_GetTime1Ani2_Costumbrista()
	{
		return this.GetDatoLinAct_Numero(5u);
	}
	public int LineaAct_GetTime2Ani2_Costumbrista()
	{
		return this.GetDatoLinAct_Numero(6u);
	}
	public string LineaAct_GetTransicion2_Costumbrista()
	{
		return this.GetDatoLinAct_Cadena(8u);
	}
	public bool LineaAct_HayTransicion2_Costumbrista()
	{
		return this.LineaAct_GetTransicion2_Costumbrista()[0] != '*';
	}
	public string LineaAct_GetVariacionAndar()
	{
		return this.GetDatoLinAct_Cadena(0u);
	}
	/// <summary>
	/// Reading and writing walk the same field sequence, so adding or reordering a field changes
	/// the stored layout for both.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		this.m_bOk = _pRW.savType(this.m_bOk);
		this.m_bIsScriptAtEnd = _pRW.savType(this.m_bIsScriptAtEnd);
		this.m_bSeguirActualizandoPosRecontinuar = _pRW.savType(this.m_bSeguirActualizandoPosRecontinuar);
		this.m_bSeguirActualizandoLinRecontinuar = _pRW.savType(this.m_bSeguirActualizandoLinRecontinuar);
		this.m_bActualizarLinRecontinuarACadaLinea = _pRW.savType(this.m_bActualizarLinRecontinuarACadaLinea);
		this.m_uEventoInterrupcion = _pRW.savType(this.m_uEventoInterrupcion);
		this.m_FlagsReactividad.Serialise(_pRW);
		this.m_AngRecontinuar = _pRW.savType(this.m_AngRecontinuar);
		this.m_nLineaActual = _pRW.savType(this.m_nLineaActual);
		this.m_uIdLanzamiento = _pRW.savType(this.m_uIdLanzamiento);
		this.m_uCantScriptsEnPila = _pRW.savType(this.m_uCantScriptsEnPila);
		this.m_uNumVarPosRecontinuarScript = _pRW.savType(this.m_uNumVarPosRecontinuarScript);
		this.m_uNumVarLinRecontinuarScript = _pRW.savType(this.m_uNumVarLinRecontinuarScript);
		this.m_nLineaRecontinuar = _pRW.savType(this.m_nLineaRecontinuar);
		this.m_pPosRecontinuar = _pRW.savPtr(this.m_pPosRecontinuar);
		this.m_PosRecontinuar.Serialise(_pRW);
		this.m_pHabitaculoRecontinuar = _pRW.savPtr(this.m_pHabitaculoRecontinuar);
		this.m_aPilaScripts = _pRW.savSerialiseArray<CSigueScript.TDatosScriptEnPila>(this.m_aPilaScripts);
		// Done last because the variable set and member pointer are rebuilt from the script read
		// there.
		this.miSav(_pRW);
		return 0;
	}
	/// <summary>
	/// Executes QEJE_SIGUESCRIPT lines and advances past them until it stands on a QEJE_COMPOR line
	/// or the final line. The current line is examined before the final-line test, since the loop
	/// is do-while.
	/// </summary>
	private void InterpretarLineasNoValidasParaCompor()
	{
		bool pararEnCompor;
		do
		{
			pararEnCompor = false;
			switch (this.m_pScript.GetDescLinea(this.m_nLineaActual).QuienEjecuta)
			{
			case CScript.TQuienEjecuta.QEJE_SIGUESCRIPT:
				this.InterpretarLineaNoValidaParaCompor();
				this.AvanzarLinea();
				break;
			case CScript.TQuienEjecuta.QEJE_COMPOR:
				this.AccionesSobreLineasValidasParaCompor();
				pararEnCompor = true;
				break;
			default:
				// Any other executor value moves to the first executable line from the current one
				// without executing anything.
				this.m_nLineaActual = this.m_pScript.AvanzaHastaPrimLineaEjecutable(this.m_nLineaActual, this.m_pCjtoVarScript);
				break;
			}
		}
		while (!pararEnCompor && !this.m_pScript.EsLineaFinal(this.m_nLineaActual));
	}
	/// <summary>
	/// Applies the effect of the current internal line. Each case reads its parameters by index
	/// through the current variable set.
	/// </summary>
	private void InterpretarLineaNoValidaParaCompor()
	{
		CScript.TTipoLinea tipoLinea = this.m_pScript.GetTipoLinea(this.m_nLineaActual);
		switch (tipoLinea)
		{
		case CScript.TTipoLinea.TL_SETVAR:
		{
			// Parameter 0 names the target variable and parameter 1 is the value written into it.
			TParScript tParScript = this.m_pScript.Linea_GetPar(this.m_nLineaActual, 0u);
			CDatoScript dato = this.m_pScript.Linea_GetDato(this.m_nLineaActual, 1u, this.m_pCjtoVarScript);
			tParScript.SetDato(dato, this.m_pCjtoVarScript);
			return;
		}
		case CScript.TTipoLinea.TL_ADDVAR:
		{
			uint varNum = this.m_pScript.Linea_GetVar(this.m_nLineaActual, this.m_pCjtoVarScript);
			CDatoScript dato = this.m_pScript.Linea_GetDato(this.m_nLineaActual, 1u, this.m_pCjtoVarScript);
			this.m_pCjtoVarScript.AddVar(varNum, dato, 0u);
			return;
		}
		case CScript.TTipoLinea.TL_GLOGVAR:
		{
			uint varNum = this.m_pScript.Linea_GetVar(this.m_nLineaActual, this.m_pCjtoVarScript);
			CDatoScript dato = this.m_pScript.Linea_GetDato(this.m_nLineaActual, 1u, this.m_pCjtoVarScript);
			this.m_pCjtoVarScript.GlogVar(varNum, dato, 0u);
			return;
		}
		case CScript.TTipoLinea.TL_GLOG:
			this.GetDatoLinAct_Cadena(0u);
			return;
		case CScript.TTipoLinea.TL_LANZAR_SCRIPT:
		{
			// Group index from parameter 0 and script number from parameter 1. An unknown group
			// silently skips the launch.
			uint indice = (uint)DataSimpleScript.DSConv_Numero(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetNumero();
			CGrupoScript grupoByIndice = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByIndice(indice);
			if (grupoByIndice == null)
			{
				return;
			}
			TDatosLanzaScript tDatosLanzaScript = new TDatosLanzaScript();
			tDatosLanzaScript.nScript = (uint)DataSimpleScript.DSConv_Numero(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 1u, this.m_pCjtoVarScript)).GetNumero();
			this.OrdenLanzarScript(tDatosLanzaScript, grupoByIndice);
			return;
		}
		case CScript.TTipoLinea.TL_LANZAR_SCRIPT_NOMBRE:
		{
			// Same as the indexed launch, but the group and the script are looked up by name.
			CGrupoScript grupoByName = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName(DataSimpleScript.DSConv_Cadena(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetCadenaString());
			if (grupoByName == null)
			{
				return;
			}
			TDatosLanzaScript tDatosLanzaScript2 = new TDatosLanzaScript();
			tDatosLanzaScript2.nScript = grupoByName.GetNumScript(DataSimpleScript.DSConv_Cadena(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 1u, this.m_pCjtoVarScript)).GetCadenaString());
			this.OrdenLanzarScript(tDatosLanzaScript2, grupoByName);
			return;
		}
		case CScript.TTipoLinea.TL_ACTIVA_FLAGS:
		{
			// Only the bits named in the parameter change; TL_DESACTIVA_FLAGS clears the same kind
			// of mask.
			uint flagsReact = DataSimpleScript.DSConv_FlagsReact(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetFlags().GetVal();
			this.m_FlagsReactividad.Set(flagsReact);
			return;
		}
		case CScript.TTipoLinea.TL_DESACTIVA_FLAGS:
		{
			uint flagsReact = DataSimpleScript.DSConv_FlagsReact(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetFlags().GetVal();
			this.m_FlagsReactividad.Clear(flagsReact);
			return;
		}
		case CScript.TTipoLinea.TL_ACTIVA_FLAGS_GRUPO:
		{
			// Parameter 0 is a name that the group translates into its configured public-state
			// flag value.
			string cadenaString = DataSimpleScript.DSConv_Cadena(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetCadenaString();
			uint flagConfiguradoEstadoPublico = this.m_pScript.GetGrupo().GetFlagConfiguradoEstadoPublico(cadenaString);
			this.m_pScript.GetGrupo().SetFlagsEstadoPublico(flagConfiguradoEstadoPublico);
			return;
		}
		case CScript.TTipoLinea.TL_SET_ETIQ_RECONTINUAR:
		{
			// Fixes the resume line at the label and stops both automatic line updates.
			uint numLinea = DataSimpleScript.DSConv_Etiqueta(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetNumLinea();
			this.SetLineaRecontinuar(numLinea);
			this.m_bSeguirActualizandoLinRecontinuar = false;
			this.m_bActualizarLinRecontinuarACadaLinea = false;
			return;
		}
		case CScript.TTipoLinea.TL_SET_POS_RECONTINUAR:
		{
			// Fixes the resume position and stops its automatic update and the per-line resume
			// update.
			CPosicion posPredef = DataSimpleScript.DSConv_PosPredef(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetPosPredef();
			this.SetPosRecontinuar(posPredef);
			this.m_bSeguirActualizandoPosRecontinuar = false;
			this.m_bActualizarLinRecontinuarACadaLinea = false;
			return;
		}
		case CScript.TTipoLinea.TL_QUITA_POS_RECONTINUAR:
			this.m_pPosRecontinuar = null;
			return;
		case CScript.TTipoLinea.TL_ACTUALIZAR_POS_RECONTINUAR:
		{
			CDatoScript dato = this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript);
			this.m_bSeguirActualizandoPosRecontinuar = DataSimpleScript.DSConv_Bool(dato).GetBool();
			return;
		}
		case CScript.TTipoLinea.TL_NOTIFICA_APLICACION:
		{
			string cadenaString2 = DataSimpleScript.DSConv_Cadena(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetCadenaString();
			Globals.g_pGestorAplicacion.NotificaMensajeTexto(cadenaString2);
			DataSimpleScript.DSConv_Bool(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 1u, this.m_pCjtoVarScript)).GetBool();
			return;
		}
		case CScript.TTipoLinea.TL_LANZA_EVENTO:
		{
			// Str2Fli turns the string in parameter 0 into the numeric event id that LanzarEvento
			// expects.
			uint flags = Base.Str2Fli(DataSimpleScript.DSConv_Cadena(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetCadenaString());
			Globals.g_pMundo.GetIntendencia().LanzarEvento(flags);
			return;
		}
		case CScript.TTipoLinea.TL_LANZA_WAV_STREAM:
		{
			// File path = speaker directory from parameter 2 + file name from parameter 0. An
			// unknown speaker gives an empty prefix. Parameter 1 names the volume preference.
			string cadenaString3 = DataSimpleScript.DSConv_Cadena(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 0u, this.m_pCjtoVarScript)).GetCadenaString();
			string cadenaString4 = DataSimpleScript.DSConv_Cadena(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 1u, this.m_pCjtoVarScript)).GetCadenaString();
			string cadenaString5 = DataSimpleScript.DSConv_Cadena(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 2u, this.m_pCjtoVarScript)).GetCadenaString();
			string fichero = this.GetDirEspBriefing(cadenaString5);
			fichero += cadenaString3;
			OriginalGame.VolumeType tipoPreferencia = CPreferencias.GetVolumeType(cadenaString4);
			Globals.g_pMundo.GetpSonidosFisicos().PlayStream(fichero, tipoPreferencia, 1f);
			return;
		}
		case CScript.TTipoLinea.TL_LANZA_WAV:
		{
			uint wavID = Base.Str2Fli(this.GetDatoLinAct_Cadena(0u));
			PrimSonidos.Play_SonidoFisico(wavID, 0u, 0.75f, 0f);
			return;
		}
		case CScript.TTipoLinea.TL_LANZA_WAV_POS:
		{
			string cadenaString6 = this.GetDatoLinAct_Cadena(0u);
			TDescriptorPosicion dPos = this.GetDatoLinAct_PosXYZEsc(1u);
			uint wavID2 = Base.Str2Fli(cadenaString6);
			// Positional sounds are skipped when there is no descriptor or no sector.
			if (dPos == null || dPos.pSector == null)
			{
				return;
			}
			PrimSonidos.Play_SonidoFisicoPos(wavID2, dPos.Posicion, dPos.pSector.GetIndiceEscenario(), 0u, null, 0.75f);
			return;
		}
		case CScript.TTipoLinea.TL_LANZA_WAV_BICHO:
		{
			string cadenaString7 = this.GetDatoLinAct_Cadena(0u);
			CBicho bicho = this.GetDatoLinAct_Miembro(1u).GetBicho();
			uint wavID3 = Base.Str2Fli(cadenaString7);
			if (bicho == null)
			{
				return;
			}
			PrimSonidos.Play_SonidoFisicoPos(wavID3, bicho.GetpPos(), bicho.m_nEscenario, 0u, null, 0.75f);
			return;
		}
		case CScript.TTipoLinea.TL_SET_NO_CONTROLABLE_CHUSMA:
			this.m_pMiembro.GetBicho().RecibeMensaje(221, null);
			return;
		case CScript.TTipoLinea.TL_SET_EVENTO_INTERRUPCION:
			// Breaks out of the switch to the assignment below; every other case has already
			// returned.
			break;
		default:
			return;
		}
		this.m_uEventoInterrupcion = Base.Str2Fli(this.GetDatoLinAct_Cadena(0u));
	}
	private void AvanzarLinea()
	{
		this.m_nLineaActual = this.m_pScript.AvanzaLinea(this.m_nLineaActual, this.m_pCjtoVarScript);
	}
	/// <summary>
	/// Resets every field to its empty state, with the current line set to uint.MaxValue as "no
	/// line". It assigns m_FlagsReactividad and m_PosRecontinuar, which the field initialisers
	/// create.
	/// </summary>
	private void BorraVars()
	{
		this.m_nLineaActual = 4294967295u;
		this.m_uIdLanzamiento = 0u;
		this.m_uCantScriptsEnPila = 0u;
		this.m_uNumVarLinRecontinuarScript = 0u;
		this.m_uNumVarPosRecontinuarScript = 0u;
		this.m_nLineaRecontinuar = 0u;
		this.m_uEventoInterrupcion = 0u;
		this.m_pMiembro = null;
		this.m_pScript = null;
		this.m_pStScript = null;
		this.m_pCjtoVarScript = null;
		this.m_pPosRecontinuar = null;
		this.m_pHabitaculoRecontinuar = null;
		this.m_bIsScriptAtEnd = false;
		this.m_bSeguirActualizandoPosRecontinuar = true;
		this.m_bSeguirActualizandoLinRecontinuar = true;
		this.m_bActualizarLinRecontinuarACadaLinea = true;
		this.m_FlagsReactividad.ClearAll();
		this.m_PosRecontinuar.DP_NULL();
		this.m_AngRecontinuar = TAngulo.c_ZeroAng;
	}
	/// <summary>
	/// Drops the owned objects and every stacked variable set; the field values themselves are
	/// reset by BorraVars.
	/// </summary>
	private void LiberaVars()
	{
		this.m_pStScript = null;
		this.m_pMiembro = null;
		this.m_pCjtoVarScript = null;
		this.LimpiarPilaScripts();
	}
	private void UpdateStScript(TStScript pStScript)
	{
		pStScript.pScriptAct = this.m_pStScript.pScriptAct;
		pStScript.pUltScriptFinalizado = this.m_pStScript.pUltScriptFinalizado;
		pStScript.uIdLanzamientoUltScriptFinalizado = this.m_pStScript.uIdLanzamientoUltScriptFinalizado;
		pStScript.uIdLanzamientoScriptAct = this.m_pStScript.uIdLanzamientoScriptAct;
		pStScript.ActitudScript = this.m_pStScript.ActitudScript;
	}
	/// <summary>
	/// Stores the running script's state in the next slot and gives the new script a fresh empty
	/// variable set. Nothing is stored when the stack is full or the current line is not
	/// QEJE_COMPOR.
	/// </summary>
	private void MeterScriptActualEnPila()
	{
		bool noApilar = false;
		if (this.m_uCantScriptsEnPila >= TAM_PILA_SCRIPTS)
		{
			noApilar = true;
		}
		if (this.m_pScript.GetDescLinea(this.m_nLineaActual).QuienEjecuta != CScript.TQuienEjecuta.QEJE_COMPOR)
		{
			noApilar = true;
		}
		if (!noApilar)
		{
			CSigueScript.TDatosScriptEnPila tDatosScriptEnPila = this.m_aPilaScripts[(int)this.m_uCantScriptsEnPila];
			tDatosScriptEnPila.pCjtoVarScript = this.m_pCjtoVarScript;
			tDatosScriptEnPila.pScript = this.m_pScript;
			tDatosScriptEnPila.FlagsReactividad.CopyFrom(this.m_FlagsReactividad);
			tDatosScriptEnPila.nLineaActual = this.m_nLineaActual;
			tDatosScriptEnPila.bIsScriptAtEnd = this.m_bIsScriptAtEnd;
			tDatosScriptEnPila.nLineaRecontinuar = this.m_nLineaRecontinuar;
			tDatosScriptEnPila.pPosRecontinuar = this.m_pPosRecontinuar;
			tDatosScriptEnPila.uEventoInterrupcion = this.m_uEventoInterrupcion;
			// The slot now holds the old variable set, and later changes go to the new one.
			this.m_pCjtoVarScript = new CCjtoVarScript();
			this.m_pCjtoVarScript.InitVacio(null);
			this.m_uCantScriptsEnPila += 1u;
		}
	}
	/// <summary>
	/// Callers check m_uCantScriptsEnPila &gt; 0 first; at zero the decrement would wrap. It
	/// restores the eight stored fields; the launch id and m_pStScript are not part of a slot.
	/// </summary>
	private void SacarScriptDePila()
	{
		this.m_uCantScriptsEnPila -= 1u;
		CSigueScript.TDatosScriptEnPila tDatosScriptEnPila = this.m_aPilaScripts[(int)this.m_uCantScriptsEnPila];
		this.m_pCjtoVarScript = null;
		this.m_pCjtoVarScript = tDatosScriptEnPila.pCjtoVarScript;
		this.m_pScript = tDatosScriptEnPila.pScript;
		this.m_FlagsReactividad.CopyFrom(tDatosScriptEnPila.FlagsReactividad);
		this.m_nLineaActual = tDatosScriptEnPila.nLineaActual;
		this.m_bIsScriptAtEnd = tDatosScriptEnPila.bIsScriptAtEnd;
		this.m_nLineaRecontinuar = tDatosScriptEnPila.nLineaRecontinuar;
		this.m_pPosRecontinuar = tDatosScriptEnPila.pPosRecontinuar;
		this.m_uEventoInterrupcion = tDatosScriptEnPila.uEventoInterrupcion;
	}
	/// <summary>
	/// Drops the variable sets of the occupied slots; the slot objects stay for reuse.
	/// </summary>
	private void LimpiarPilaScripts()
	{
		for (uint i = 0u; i < this.m_uCantScriptsEnPila; i += 1u)
		{
			this.m_aPilaScripts[(int)i].pCjtoVarScript = null;
		}
		this.m_uCantScriptsEnPila = 0u;
	}
	/// <summary>
	/// With a stacked script, it pops it. If the restored line cannot be re-executed, it advances
	/// past it, which can pop again if that script also ends. With an empty stack, it only sets the
	/// end flag, and m_pScript stays assigned.
	/// </summary>
	private void FinalizarScriptPorLlegarALineaFinal(TStScript pStScript)
	{
		if (this.m_uCantScriptsEnPila > 0u)
		{
			this.SacarScriptDePila();
			if (!this.m_pScript.EsLineaReEjecutable(this.m_nLineaActual))
			{
				this.AvanzarScript(pStScript);
				return;
			}
		}
		else
		{
			this.m_bIsScriptAtEnd = true;
		}
	}
	/// <summary>
	/// Hook and move-to-predefined lines record resume data from their position. The first of them
	/// also turns off the per-line update, so after that the resume line changes only through those
	/// lines or a label.
	/// </summary>
	private void AccionesSobreLineasValidasParaCompor()
	{
		CScript.TTipoLinea tipoLinea = this.m_pScript.GetTipoLinea(this.m_nLineaActual);
		if (tipoLinea != CScript.TTipoLinea.TL_IRAPOSPREDEF)
		{
			if (tipoLinea == CScript.TTipoLinea.TL_ENGANCHA_POSICION)
			{
				this.SetVariablesRecontinuarPorPosPredef(this.LineaAct_GetPosicion_Engancha());
			}
		}
		else
		{
			CScript.TDatosLineaIrAPos tDatosLineaIrAPos = new CScript.TDatosLineaIrAPos();
			this.LineaAct_GetDatosIrAPos(tDatosLineaIrAPos);
			this.SetVariablesRecontinuarPorPosPredef(tDatosLineaIrAPos.pPosicion);
		}
		if (this.m_bActualizarLinRecontinuarACadaLinea)
		{
			this.SetLineaRecontinuar(this.m_nLineaActual);
		}
	}
	/// <summary>
	/// On reading, the script is restored first, because the variable set's layout comes from the
	/// script's template. Its parent is then linked to the group's set, and the member's pointer is
	/// looked up again.
	/// </summary>
	private int miSav(ISavRW _pRW)
	{
		Scripts_IncludeInterno.Sav_pScript(ref this.m_pScript, _pRW);
		_pRW.savSerialiseInstance<TStScript>(ref this.m_pStScript);
		_pRW.savSerialiseInstance<TMiembroGS>(ref this.m_pMiembro);
		if (_pRW.IsReading())
		{
			this.m_pCjtoVarScript = new CCjtoVarScript();
			this.m_pCjtoVarScript.InitVacio(null);
			if (this.m_pScript != null && this.m_pScript.GetCjtoVarScript() != null)
			{
				this.m_pCjtoVarScript.Init(this.m_pScript.GetCjtoVarScript());
			}
		}
		this.m_pCjtoVarScript.Serialise(_pRW);
		if (_pRW.IsReading() && this.m_pScript != null)
		{
			this.m_pCjtoVarScript.SetCjtoPadre(this.m_pScript.GetGrupo().GetCjtoVarScript());
		}
		if (_pRW.IsReading() && this.m_pMiembro != null)
		{
			this.m_pMiembro.BuscaPuntero();
		}
		return 0;
	}
	/// <summary>
	/// Turns off the per-line update, then stores the position and the line after the current one
	/// if their switches are still on.
	/// </summary>
	private void SetVariablesRecontinuarPorPosPredef(CPosicion pPosicion)
	{
		this.m_bActualizarLinRecontinuarACadaLinea = false;
		if (this.m_bSeguirActualizandoPosRecontinuar)
		{
			this.SetPosRecontinuar(pPosicion);
		}
		if (this.m_bSeguirActualizandoLinRecontinuar)
		{
			// Using the next line means a resumed script continues after this hook or move instead
			// of repeating it.
			uint nLinea = this.m_pScript.AvanzaLinea(this.m_nLineaActual, this.m_pCjtoVarScript);
			this.SetLineaRecontinuar(nLinea);
		}
	}
	private void OrdenLanzarScript(TDatosLanzaScript pDatos, CGrupoScript pGrupo)
	{
		// Parameter 2 picks the member and parameter 3 tells whether to keep its old script. The
		// launched script gets an empty multi-type parameter list and is started later by the
		// group.
		pDatos.MiembroGS.CopyFrom(DataSimpleScript.DSConv_Miembro(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 2u, this.m_pCjtoVarScript)).GetMiembroGS());
		pDatos.bMantenerAntiguo = DataSimpleScript.DSConv_Bool(this.m_pScript.Linea_GetDato(this.m_nLineaActual, 3u, this.m_pCjtoVarScript)).GetBool();
		pDatos.pParametros = new CDatoScript();
		pDatos.pParametros.Init(TTipoDatoScript.TDS_LISTA_MULTITIPOS);
		pGrupo.LanzarScriptDiferido(pDatos);
	}
	/// <summary>
	/// Fills the five hidden variables: the member, this script's number, the group's number, and
	/// empty resume-position and resume-label values. It reinitialises the same CDatoScript with a
	/// new type before each assignment.
	/// </summary>
	private void InicializarVariablesOcultasScript()
	{
		CDatoScript cDatoScript = new CDatoScript();
		cDatoScript.Init(TTipoDatoScript.TDS_MIEMBRO);
		DataSimpleScript.DSConv_Miembro(cDatoScript).SetMiembroGS(this.m_pMiembro);
		uint numVar = this.m_pCjtoVarScript.FindVar("Yo", 0u);
		this.m_pCjtoVarScript.SetDatoAVar(numVar, cDatoScript, 0u);
		cDatoScript.Init(TTipoDatoScript.TDS_NUMERO);
		DataSimpleScript.DSConv_Numero(cDatoScript).SetNumero((int)this.m_pScript.GetNumeroScript());
		numVar = this.m_pCjtoVarScript.FindVar("EsteScript", 0u);
		this.m_pCjtoVarScript.SetDatoAVar(numVar, cDatoScript, 0u);
		cDatoScript.Init(TTipoDatoScript.TDS_NUMERO);
		DataSimpleScript.DSConv_Numero(cDatoScript).SetNumero((int)this.m_pScript.GetGrupo().GetNumeroGrupo());
		numVar = this.m_pCjtoVarScript.FindVar("MiGrupo", 0u);
		this.m_pCjtoVarScript.SetDatoAVar(numVar, cDatoScript, 0u);
		cDatoScript.Init(TTipoDatoScript.TDS_POSPREDEF);
		numVar = this.m_pCjtoVarScript.FindVar("PosRecontinuar", 0u);
		this.m_pCjtoVarScript.SetDatoAVar(numVar, cDatoScript, 0u);
		// The two indices are kept so SetPosRecontinuar and SetLineaRecontinuar can reach these
		// variables directly.
		this.m_uNumVarPosRecontinuarScript = numVar;
		cDatoScript.Init(TTipoDatoScript.TDS_ETIQUETA);
		numVar = this.m_pCjtoVarScript.FindVar("EtiqRecontinuar", 0u);
		this.m_pCjtoVarScript.SetDatoAVar(numVar, cDatoScript, 0u);
		this.m_uNumVarLinRecontinuarScript = numVar;
	}
	/// <summary>
	/// Copies list elements into variables 0, 1, … in order, up to the smaller of the list length
	/// and the script's parameter count. An element whose type differs from its variable's type is
	/// skipped, and that variable keeps its template value. Example: three elements for two
	/// parameters fill only variables 0 and 1.
	/// </summary>
	private void RellenarParametrosScript(CDatoScript pParametros)
	{
		CDatoListaScript cDatoListaScript = null;
		if (pParametros != null)
		{
			cDatoListaScript = pParametros.GetDatoLista();
		}
		if (cDatoListaScript != null)
		{
			uint cantElementos = cDatoListaScript.GetCantElementos();
			uint cantParametros = this.m_pScript.GetCantParametros();
			this.m_CDatoScript_Iter.Set(cDatoListaScript.GetLista(), true);
			for (uint i = 0u; i < cantElementos && i < cantParametros; i += 1u)
			{
				CDatoScript cDatoScript = (CDatoScript)this.m_CDatoScript_Iter;
				if (cDatoScript.GetTipo() == this.m_pCjtoVarScript.GetDatoVar(i, 0u).GetTipo())
				{
					this.m_pCjtoVarScript.SetDatoAVar(i, cDatoScript, 0u);
				}
				this.m_CDatoScript_Iter++;
			}
			this.m_CDatoScript_Iter.End();
		}
	}
	/// <summary>
	/// For non-simple scripts, the value is also mirrored into the hidden PosRecontinuar variable
	/// so the script can read it.
	/// </summary>
	private void SetPosRecontinuar(CPosicion pPosicion)
	{
		this.m_pPosRecontinuar = pPosicion;
		if (!this.m_pScript.EsSimple())
		{
			DataSimpleScript.DSConv_PosPredef(this.m_pCjtoVarScript.GetDatoVar(this.m_uNumVarPosRecontinuarScript, 0u)).SetPosPredef(pPosicion);
		}
	}
	/// <summary>
	/// For non-simple scripts, the line is also mirrored into the hidden EtiqRecontinuar label
	/// variable.
	/// </summary>
	private void SetLineaRecontinuar(uint nLinea)
	{
		this.m_nLineaRecontinuar = nLinea;
		if (!this.m_pScript.EsSimple())
		{
			DataSimpleScript.DSConv_Etiqueta(this.m_pCjtoVarScript.GetDatoVar(this.m_uNumVarLinRecontinuarScript, 0u)).SetNumLinea(nLinea);
		}
	}
	private CDatoScript GetDatoLinAct(uint nPar)
	{
		return this.m_pScript.Linea_GetDato(this.m_nLineaActual, nPar, this.m_pCjtoVarScript);
	}
	private int GetDatoLinAct_Numero(uint nPar)
	{
		return DataSimpleScript.DSConv_Numero(this.GetDatoLinAct(nPar)).GetNumero();
	}
	private bool GetDatoLinAct_Bool(uint nPar)
	{
		return DataSimpleScript.DSConv_Bool(this.GetDatoLinAct(nPar)).GetBool();
	}
	private string GetDatoLinAct_Cadena(uint nPar)
	{
		return DataSimpleScript.DSConv_Cadena(this.GetDatoLinAct(nPar)).GetCadenaString();
	}
	private TDescriptorPosicion GetDatoLinAct_PosXYZEsc(uint nPar)
	{
		return DataSimpleScript.DSConv_PosXYZEsc(this.GetDatoLinAct(nPar)).GetDPos();
	}
	private CPosicion GetDatoLinAct_PosPredef(uint nPar)
	{
		return DataSimpleScript.DSConv_PosPredef(this.GetDatoLinAct(nPar)).GetPosPredef();
	}
	private TMiembroGS GetDatoLinAct_Miembro(uint nPar)
	{
		return DataSimpleScript.DSConv_Miembro(this.GetDatoLinAct(nPar)).GetMiembroGS();
	}
	private CBicho GetDatoLinAct_Bicho(uint nPar)
	{
		return DataSimpleScript.DSConv_Bicho(this.GetDatoLinAct(nPar)).GetBichoToken().pBicho;
	}
	private TAngulo GetDatoLinAct_Angulo(uint nPar)
	{
		return DataSimpleScript.DSConv_Angulo(this.GetDatoLinAct(nPar)).GetAngulo();
	}
	private CGestorEstadosLogicos.TEstadoLogico GetDatoLinAct_EstadoLogico(uint nPar)
	{
		return DataSimpleScript.DSConv_EstadoLogico(this.GetDatoLinAct(nPar)).GetEstadoLogico();
	}
	/// <summary>
	/// Compares names case-insensitively; any name not listed gives ME_INDEFINIDO.
	/// </summary>
	private TModoEspecial GetModoEspecialByName(string pszNombre)
	{
		TModoEspecial result = TModoEspecial.ME_INDEFINIDO;
		if (Base.EqualStringNoCase(pszNombre, "MODO_VIGIA"))
		{
			result = TModoEspecial.ME_VIGIA;
		}
		else if (Base.EqualStringNoCase(pszNombre, "MODO_FRANCOTIRADOR"))
		{
			result = TModoEspecial.ME_FRANCOTIRADOR;
		}
		else if (Base.EqualStringNoCase(pszNombre, "MODO_TORTURADOR"))
		{
			result = TModoEspecial.ME_TORTURADOR;
		}
		else if (Base.EqualStringNoCase(pszNombre, "MODO_ARTILLERO"))
		{
			result = TModoEspecial.ME_ARTILLERO;
		}
		else if (Base.EqualStringNoCase(pszNombre, "MODO_CONDUCTOR_ARMA_ESTATICA"))
		{
			result = TModoEspecial.ME_CONDUCTOR_ARMA_ESTATICA;
		}
		else if (Base.EqualStringNoCase(pszNombre, "MODO_DORMILON"))
		{
			result = TModoEspecial.ME_DORMILON;
		}
		return result;
	}
	/// <summary>
	/// Maps a speaker name to the briefing sound subdirectory used by TL_LANZA_WAV_STREAM.
	/// </summary>
	public static CSigueScript.Lookup[] st_DatEsp = new CSigueScript.Lookup[]
	{
		new CSigueScript.Lookup
		{
			pszEsp = "RATERO",
			pszDir = "ESA\\LADRON\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "COMANDO",
			pszDir = "ESA\\COMANDO\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "ESPIA",
			pszDir = "ESA\\ESPIA\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "NATACHA",
			pszDir = "ESA\\NATACHA\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "FRANCOTIRADOR",
			pszDir = "ESA\\FRANCO\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "ARTIFICIERO",
			pszDir = "ESA\\ARTIFICIERO\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "LANCHERO",
			pszDir = "ESA\\LANCHERO\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "CONDUCTOR",
			pszDir = "ESA\\CONDUCTOR\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "GHURKA",
			pszDir = "ESA\\GHURKA\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "LAMA",
			pszDir = "ESA\\LAMA\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "NAUFRAGO",
			pszDir = "ESA\\NAUFRAGO\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "PILOTO",
			pszDir = "ESA\\PILOTO\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "SMITH",
			pszDir = "ESA\\SMITH\\"
		},
		new CSigueScript.Lookup
		{
			pszEsp = "TRIPULACION",
			pszDir = "ESA\\TRIPULACION\\"
		}
	};
	/// <summary>
	/// Scans the whole table and keeps the first case-insensitive match; an unknown name gives an
	/// empty string.
	/// </summary>
	private string GetDirEspBriefing(string pszEsp)
	{
		string result = "";
		bool encontrado = false;
		for (uint i = 0u; i < (uint)CSigueScript.st_DatEsp.Length; i += 1u)
		{
			if (!encontrado && Base.EqualStringNoCase(CSigueScript.st_DatEsp[(int)i].pszEsp, pszEsp))
			{
				encontrado = true;
				result = CSigueScript.st_DatEsp[(int)i].pszDir;
			}
		}
		return result;
	}
	/// <summary>
	/// One saved script state on the stack, mirroring the fields that MeterScriptActualEnPila
	/// copies from the running state.
	/// </summary>
	private class TDatosScriptEnPila : ISavRWSerialise
	{
		public CFlags FlagsReactividad = new CFlags();
		public bool bIsScriptAtEnd;
		public uint nLineaActual;
		public uint nLineaRecontinuar;
		public uint uEventoInterrupcion;
		public CPosicion pPosRecontinuar;
		public CCjtoVarScript pCjtoVarScript;
		public CScript pScript;
		public int Serialise(ISavRW _pRW)
		{
			this.bIsScriptAtEnd = _pRW.savType(this.bIsScriptAtEnd);
			this.nLineaActual = _pRW.savType(this.nLineaActual);
			this.nLineaRecontinuar = _pRW.savType(this.nLineaRecontinuar);
			this.uEventoInterrupcion = _pRW.savType(this.uEventoInterrupcion);
			this.FlagsReactividad.Serialise(_pRW);
			this.pPosRecontinuar = _pRW.savPtr(this.pPosRecontinuar);
			this.miSav(_pRW);
			return 0;
		}
		/// <summary>
		/// First writes or reads whether a variable set exists. On reading false, pScript and
		/// pCjtoVarScript are left unchanged; otherwise the set is rebuilt from the script's
		/// template before its values are read.
		/// </summary>
		public int miSav(ISavRW _pRW)
		{
			if (_pRW.savType(this.pCjtoVarScript != null))
			{
				Scripts_IncludeInterno.Sav_pScript(ref this.pScript, _pRW);
				if (_pRW.IsReading())
				{
					this.pCjtoVarScript = new CCjtoVarScript();
					this.pCjtoVarScript.InitVacio(null);
					if (this.pScript != null && this.pScript.GetCjtoVarScript() != null)
					{
						this.pCjtoVarScript.Init(this.pScript.GetCjtoVarScript());
					}
				}
				this.pCjtoVarScript.Serialise(_pRW);
			}
			return 0;
		}
	}
	public class Lookup
	{
		public string pszEsp;
		public string pszDir;
	}
}
