/// <summary>
/// Runs a targeting cursor for the selected character's chosen item in one of three modes: stepping
/// between on-screen characters and dummies, an undecided state with no target, or a free cursor
/// over world positions. IniciaModoTarget must run first: it records the shooter and item, builds
/// the candidate list and picks the starting mode. After that, Run is called each update and
/// EvJoystick_Input handles button presses. The candidate list, selected target and cursor position
/// are shared state that every mode handler reads and rewrites. Releasing button A sends an order
/// using the item's verb against the target or position, then always leaves target mode.
/// </summary>
public class CICModoTarget
{
	private const float OFFSET_MAXIMO_ANALOGICO = 20f;
	/// <summary>
	/// Distance in world units ahead of the shooter, along its facing, where the free cursor starts
	/// when IniciaModoTarget falls back to position mode.
	/// </summary>
	private const float SEPARACION_INICIAL_DISPAROPOS = 70f;

	private bool m_bOk;
	/// <summary>
	/// Current mode; only SetModo writes it, so the cursor and terminal side effects of a mode
	/// change always happen.
	/// </summary>
	private CICModoTarget.TModo m_Modo;
	private CBicho m_pBicho;
	/// <summary>
	/// Item being used; it selects the cursor flags, the validity tests and the verbs placed in the
	/// final order.
	/// </summary>
	private IdElem.Val		m_IdArma;
	private CInterfazConsolas	m_pInterfazConsolas;
	/// <summary>
	/// Cursor position in visor (screen) coordinates. It is read and written by the position mode,
	/// by target tracking and by the initial placement.
	/// </summary>
	private TVectorI2 m_PosCursor;
	/// <summary>
	/// Candidates for bicho mode. ObtieneTargetsPosibles clears and refills it, and the next and
	/// previous selection walk it in its sorted order.
	/// </summary>
	private CLinkedList<TTarget> m_ListaTargets = new CLinkedList<TTarget>();
	private TTarget m_SelectedTarget = new TTarget();
	/// <summary>
	/// These iterators are members reused across methods, so each loop that uses one closes it with
	/// End before another loop can reuse it.
	/// </summary>
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
	private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();
	private CLinkedListPtrIterator<CDummy> m_CDummy_Iter = new CLinkedListPtrIterator<CDummy>();

	public CICModoTarget()
	{
		this.m_bOk = false;
	}

	/// <summary>
	/// Calls End and clears the references before storing the new interface. With a null argument
	/// the object stays not ok. The method always returns 0.
	/// </summary>
	public int Init(CInterfazConsolas pInterfazConsolas = null)
	{
		this.End();
		this.BorraVars();

		if(pInterfazConsolas != null)
		{
			this.m_pInterfazConsolas = pInterfazConsolas;
			this.m_bOk = true;
		}
		return 0;
	}

	/// <summary>
	/// Calls LiberaVars only when Init succeeded, so calling End twice or before Init does nothing.
	/// </summary>
	public void End()
	{
		if(this.m_bOk)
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
	/// Dispatches one update to the handler for the current mode. In bicho and undecided modes,
	/// TenemosQuePasarAPosicional is checked first and can switch to position mode instead of
	/// running the handler for that frame.
	/// </summary>
	public void Run()
	{
		TVectorI2 Offsets = new TVectorI2();
		switch(this.m_Modo)
		{
		case TModo.MODO_BICHOS:
			if(TenemosQuePasarAPosicional(Offsets))
			{
				this.SetModo(TModo.MODO_POSICION);
			}
			else
			{
				this.Run_Modo_Bichos();
			}
			break;
		case TModo.MODO_INDECISO:
			if(TenemosQuePasarAPosicional(Offsets))
			{
				this.SetModo(TModo.MODO_POSICION);
			}
			else
			{
				this.Run_Modo_Indeciso();
			}
			break;
		case TModo.MODO_POSICION:
			this.Run_Modo_Posicion(Offsets);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Rebuilds the candidate list every update. If the selected target is still a candidate it
	/// stays selected, otherwise the nearest one is chosen, and the cursor follows it. With no
	/// candidates, the selection is cleared.
	/// </summary>
	public void Run_Modo_Bichos()
	{
		this.ObtieneTargetsPosibles();
		if(this.m_ListaTargets.Cuenta() > 0)
		{
			this.m_SelectedTarget.CopyFrom(this.SearchCurrentTarget());
			this.ActualizaCursorEnCabezonDeTarget(this.m_SelectedTarget);
		}
		else
		{
			TTarget.ClearTarget(this.m_SelectedTarget);
		}
	}

	/// <summary>
	/// Undecided mode keeps no target; a left or right press in ButtonDownModoIndeciso is what
	/// returns to bicho mode.
	/// </summary>
	public void Run_Modo_Indeciso()
	{
		TTarget.ClearTarget(this.m_SelectedTarget);
	}

	/// <summary>
	/// Moves the free cursor by the stick offsets, keeps it inside the world viewer, and colours it
	/// by whether a shot there would be valid.
	/// </summary>
	public void Run_Modo_Posicion(TVectorI2 Offsets)
	{
		CVentanaVisorMundo pVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();

		// Posición del cursor.
		this.m_PosCursor.x += (int)(Offsets.x * 128.0f);
		this.m_PosCursor.y += (int)(Offsets.y * 128.0f);

		// Acotamos cursor para no salirnos de la ventana.
		TRect rect = pVentana.GetRectVisorMundo();
		// The clamp includes the far edge: with rect.x 10 and rect.w 300, x ends in the range 10
		// to 310.
		if(this.m_PosCursor.x < rect.x)
		{
			this.m_PosCursor.x = rect.x;
		}
		else if(this.m_PosCursor.x > rect.x + rect.w)
		{
			this.m_PosCursor.x = rect.x + rect.w;
		}
		if(this.m_PosCursor.y < rect.y)
		{
			this.m_PosCursor.y = rect.y;
		}
		else if(this.m_PosCursor.y > rect.y + rect.h)
		{
			this.m_PosCursor.y = rect.y + rect.h;
		}

		// Cursor a Mapa
		CTransformacionVisor pTransVisor = pVentana.GetTransformacionVisor();
		TVector2 PosMapa = new TVector2();
		pTransVisor.VisorAMapa(ref PosMapa, this.m_PosCursor);

		// Miramos si hay algún bicho (o dummy) bajo el cursor.
		TTarget BichoBajoCursor = new TTarget();
		this.CalcBichoBajoCursor(BichoBajoCursor, PosMapa, new CFlags(TablasConsolas.GetFlagsCursorPorIdElem(this.m_IdArma)));

		// Miramos a ver si la posición que está en el cursor es buena.
		// Si hay un bicho es buena, si no, miramos a ver si cuela como posición.
		bool bCursorDeColor = true;
		// A character or dummy under the cursor is enough. With neither, the point must map to a
		// sector and pass the item's position test, or the cursor is drawn with the other graphic.
		if(BichoBajoCursor.pBicho == null && BichoBajoCursor.pDummy == null)
		{
			TDescriptorPosicion DescMundo = new TDescriptorPosicion();
			TransformaVisorAMundo(DescMundo, this.m_PosCursor);
			if(DescMundo.pSector == null || !this.PosTargetEsValida(DescMundo.Posicion))
			{
				bCursorDeColor = false;
			}
		}

		if(bCursorDeColor)
		{
			this.MuestraCursorEnVisor(this.m_PosCursor, CursorGrafico.Val.PUNTOMIRAGEN);
		}
		else
		{
			this.MuestraCursorEnVisor(this.m_PosCursor, CursorGrafico.Val.NPUNTOMIRAGEN);
		}
	}

	public void EvJoystick_Input(TEvInput pEvInput)
	{
		switch(pEvInput.Tipo)
		{
		case TEvInput.TTipo.JOYBUTTONDOWN:
			this.GestionaJoyButtonDown(pEvInput.Joystick.nNumBoton);
			break;
		case TEvInput.TTipo.JOYBUTTONUP:
			this.GestionaJoyButtonUp(pEvInput.Joystick.nNumBoton);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Entry point for target mode. If there are candidates and the item has non-zero cursor flags,
	/// the nearest candidate is selected in bicho mode. Otherwise, flag values 0 and 2 fall back to
	/// position mode, and any other value exits target mode at once.
	/// </summary>
	public void IniciaModoTarget(IdElem.Val IdArma, CBicho pBichoSel)
	{
		this.m_pBicho = pBichoSel;
		this.m_IdArma = IdArma;

		this.ObtieneTargetsPosibles();

		// Nada a lo que apuntar, a modo Posición.
		if(this.m_ListaTargets.Cuenta() == 0 || TablasConsolas.GetFlagsCursorPorIdElem(IdArma) == 0)
		{
			// Sólo en estos casos dejamos al cursor ir a Posición, el resto se aborta.
			if(TablasConsolas.GetFlagsCursorPorIdElem(this.m_IdArma) == 2u ||
				TablasConsolas.GetFlagsCursorPorIdElem(this.m_IdArma) == 0)
			{
				this.SetModo(TModo.MODO_POSICION);

				// Cursor al frente del bicho, para que no empiece tapado por el propio bicho.
				TVector3 PosCursor = new TVector3();
				float sina, cosa;
				// Places the cursor SEPARACION_INICIAL_DISPAROPOS units along the facing; at angle
				// 0 it lands 70 units further along x at the shooter's height, then it is
				// converted to visor coordinates.
				this.m_pBicho.GetAngulo().SinCos(out sina, out cosa);
				PosCursor.x = this.m_pBicho.GetPos().x + cosa * SEPARACION_INICIAL_DISPAROPOS;
				PosCursor.y = this.m_pBicho.GetPos().y + sina * SEPARACION_INICIAL_DISPAROPOS;
				PosCursor.z = this.m_pBicho.GetPos().z;
				this.TransformaMundoAVisor(ref this.m_PosCursor, PosCursor);
			}
			else
			{
				this.m_pInterfazConsolas.SalDeModoTarget();
			}
		}
		else
		{
			// The selection is copied before SetModo because SetModo for bicho mode puts the
			// cursor on m_SelectedTarget.
			this.m_SelectedTarget.CopyFrom(this.GetTargetMasCercano());
			this.SetModo(TModo.MODO_BICHOS);
		}
	}

	// Private
	private void SetModo(CICModoTarget.TModo Modo)
	{
		switch(Modo)
		{
		case TModo.MODO_BICHOS:
			this.ActualizaCursorEnCabezonDeTarget(this.m_SelectedTarget);
			break;
		case TModo.MODO_INDECISO:
			Globals.g_pJuego.GetSupraInterfaz().GetTerminal().OcultaCursorConsolas();
			break;
		case TModo.MODO_POSICION:
			break;
		default:
			break;
		}

		this.m_Modo = Modo;
	}

	/// <summary>
	/// Asks the world for characters and dummies of interest, using the item's cursor flags and the
	/// shooter's position and facing. It keeps only those that pass the on-screen and item tests
	/// and records each one's angle relative to the shooter's facing, then sorts the list with
	/// CInterfazConsolas.FnOrdenacionMayorQue.
	/// </summary>
	private void ObtieneTargetsPosibles()
	{
		// Empties the list first so candidates from the previous update never carry over.
		this.m_ListaTargets.End();

		// Preparamos para lanzar.
		CFlags FlagsCheck = new CFlags(TablasConsolas.GetFlagsCursorPorIdElem(this.m_IdArma));
		CLinkedListPtr<CBicho> ListaResultado = new CLinkedListPtr<CBicho>();
		CLinkedListPtr<CDummy> ListaDummysResultado = new CLinkedListPtr<CDummy>();

		Globals.g_pMundo.GetBichosInteresantesPaDisparar(ListaResultado, ListaDummysResultado, this.m_pBicho.GetDescPos_INSTANCE(), this.m_pBicho.GetAngulo(), FlagsCheck);

		TTarget Target = new TTarget();

		// Bichos.
		Target.pDummy = null;
		for(this.m_CBicho_Iter.Set(ListaResultado, true); !this.m_CBicho_Iter.IsAtEnd; this.m_CBicho_Iter++)
		{
			CBicho pBicho = (CBicho)this.m_CBicho_Iter;
			if(pBicho != null)
			{
				if(this.BichoTargetEsValido(pBicho))
				{
					// Each Inserta stores Target itself, so a new Target follows every Inserta;
					// otherwise every entry would end up as the last bicho or dummy found.
					Target.pBicho = pBicho;
					TAngulo AngBichoRel = new TAngulo();
					AngBichoRel.SetAtan2(pBicho.GetPos().y - this.m_pBicho.GetPos().y, pBicho.GetPos().x - this.m_pBicho.GetPos().x);
					// AngRel is the shooter's facing minus the bearing to the target, computed
					// with Atan2 over the xy difference, so a target straight ahead gives zero.
					Target.AngRel.SetResta(this.m_pBicho.GetAngulo(), AngBichoRel);
					this.m_ListaTargets.Inserta(Target);
					Target = new TTarget();
				}
			}
		}
		this.m_CBicho_Iter.End();

		// Dummys
		Target.pBicho = null;
		for(this.m_CDummy_Iter.Set(ListaDummysResultado, true); !this.m_CDummy_Iter.IsAtEnd; this.m_CDummy_Iter++)
		{
			CDummy pDummy = (CDummy)this.m_CDummy_Iter;
			if(pDummy != null)
			{
				if(this.DummyTargetEsValido(pDummy))
				{
					Target.pDummy = pDummy;
					TAngulo AngDummyRel = new TAngulo();
					AngDummyRel.SetAtan2(pDummy.GetPos().y - this.m_pBicho.GetPos().y, pDummy.GetPos().x - this.m_pBicho.GetPos().x);
					Target.AngRel.SetResta(this.m_pBicho.GetAngulo(), AngDummyRel);
					this.m_ListaTargets.Inserta(Target);
					Target = new TTarget();
				}
			}
		}
		this.m_CDummy_Iter.End();

		this.m_ListaTargets.BubbleSort(new CLinkedList<TTarget>.pFnOrdenacionMayorQue(CInterfazConsolas.FnOrdenacionMayorQue));
	}

	/// <summary>
	/// Returns a new copy. It holds the entry that exactly matches the current selection if one is
	/// still listed, otherwise the nearest candidate, and it is cleared when the list is empty.
	/// </summary>
	private TTarget SearchCurrentTarget()
	{
		TTarget Resultado = new TTarget();
		TTarget.ClearTarget(Resultado);

		if(this.m_ListaTargets.Cuenta() > 0)
		{
			// Si el que estaba apuntado sigue en la lista, lo mantenemos.
			bool bEncontrado = false;
			for(CLinkedListIterator<TTarget> Iter = new CLinkedListIterator<TTarget>(this.m_ListaTargets, true); !Iter.IsAtEnd && !bEncontrado; Iter++)
			{
				TTarget Elemento = (TTarget)Iter;
				if(TTarget.TargetsExactos(Elemento, this.m_SelectedTarget))
				{
					bEncontrado = true;
					Resultado.CopyFrom(Elemento);
				}
			}
			// Si no está, apuntamos al más cercano.
			if(!bEncontrado)
			{
				Resultado.CopyFrom(this.GetTargetMasCercano());
			}
		}
		return Resultado;
	}

	/// <summary>
	/// Linear scan for the smallest squared distance from the shooter. The -1 marks that nothing
	/// has been seen yet, which works because squared distances are never negative, so the first
	/// entry is always taken. Entries with no character read the dummy's position, and every entry
	/// built by ObtieneTargetsPosibles has one of the two set.
	/// </summary>
	private TTarget GetTargetMasCercano()
	{
		TTarget Resultado = new TTarget();
		TTarget.ClearTarget(Resultado);

		if(this.m_ListaTargets.Cuenta() > 0)
		{
			float MenorDistanciaCuadrada = -1.0f;
			for(CLinkedListIterator<TTarget> Iter = new CLinkedListIterator<TTarget>(this.m_ListaTargets, true); !Iter.IsAtEnd; Iter++)
			{
				TTarget target = (TTarget)Iter;
				TVector3 PosTarget = TVector3.Zero;
				if(target.pBicho != null)
				{
					PosTarget = target.pBicho.GetPos();
				}
				else
				{
					PosTarget = target.pDummy.GetPos();
				}

				float DistanciaCuadrada = GlobalMembers.Dist2Vector(this.m_pBicho.GetPos(), PosTarget);
				if(MenorDistanciaCuadrada == -1.0f || DistanciaCuadrada < MenorDistanciaCuadrada)
				{
					MenorDistanciaCuadrada = DistanciaCuadrada;
					// Keeps the list element itself, not a copy; callers copy it with CopyFrom
					// into their own target.
					Resultado = ((TTarget)Iter);
				}
			}
		}
		return Resultado;
	}

	/// <summary>
	/// True only when the offsets are non-zero and the item's cursor flags equal exactly 2.
	/// </summary>
	private bool TenemosQuePasarAPosicional(TVectorI2 Offsets)
	{
		return ((Offsets.x != 0 || Offsets.y != 0) && TablasConsolas.GetFlagsCursorPorIdElem(this.m_IdArma) == 2u);
	}

	/// <summary>
	/// Button presses are handled by mode: the handler for the current mode decides what each
	/// direction button does.
	/// </summary>
	private void GestionaJoyButtonDown(JOYIC iNumButton)
	{
		switch(this.m_Modo)
		{
		case TModo.MODO_BICHOS:
			this.ButtonDownModoBichos(iNumButton);
			break;
		case TModo.MODO_POSICION:
			this.ButtonDownModoPosicion(iNumButton);
			break;
		case TModo.MODO_INDECISO:
			this.ButtonDownModoIndeciso(iNumButton);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Up or down in position mode drops to undecided mode, which hides the cursor.
	/// </summary>
	private void ButtonDownModoPosicion(JOYIC iNumButton)
	{
		switch(iNumButton)
		{
		case JOYIC.BOTON_CURSOR_U:
		case JOYIC.BOTON_CURSOR_D:
			this.SetModo(TModo.MODO_INDECISO);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Left and right step through the sorted candidates and move the cursor onto the new
	/// selection; up or down goes to undecided mode.
	/// </summary>
	private void ButtonDownModoBichos(JOYIC iNumButton)
	{
		switch(iNumButton)
		{
		case JOYIC.BOTON_CURSOR_R:
			this.SeleccionaSiguienteClockwise();
			this.ActualizaCursorEnCabezonDeTarget(this.m_SelectedTarget);
			break;
		case JOYIC.BOTON_CURSOR_L:
			this.SeleccionaSiguienteAnticlockwise();
			this.ActualizaCursorEnCabezonDeTarget(this.m_SelectedTarget);
			break;
		case JOYIC.BOTON_CURSOR_U:
		case JOYIC.BOTON_CURSOR_D:
			this.SetModo(TModo.MODO_INDECISO);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Left or right first picks the neighbour of the stored selection, then re-enters bicho mode,
	/// which moves the cursor onto that selection.
	/// </summary>
	private void ButtonDownModoIndeciso(JOYIC iNumButton)
	{
		switch(iNumButton)
		{
		case JOYIC.BOTON_CURSOR_R:
			this.SeleccionaSiguienteClockwise();
			this.SetModo(TModo.MODO_BICHOS);
			break;
		case JOYIC.BOTON_CURSOR_L:
			this.SeleccionaSiguienteAnticlockwise();
			this.SetModo(TModo.MODO_BICHOS);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Only releasing A has an effect. It fires at the selected target in bicho mode, or at
	/// whatever is under the cursor in position mode. In undecided mode nothing is fired. In every
	/// mode the release then leaves target mode and hides the cursor.
	/// </summary>
	private void GestionaJoyButtonUp(JOYIC iNumButton)
	{
		switch(iNumButton)
		{
		case JOYIC.BOTON_A:
			switch(this.m_Modo)
			{
			case TModo.MODO_BICHOS:
				if(this.m_SelectedTarget.pBicho != null || this.m_SelectedTarget.pDummy != null)
				{
					this.DisparaATarget(this.m_SelectedTarget);
				}
				break;
			case TModo.MODO_POSICION:
				CTransformacionVisor pTransVisor = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetTransformacionVisor();
				TVector2 PosMapa = new TVector2();
				pTransVisor.VisorAMapa(ref PosMapa, this.m_PosCursor);

				// Miramos si hay bicho o dummy bajo el cursor, y generamos el target en plan automático.
				TTarget BichoBajoCursor = new TTarget();
				this.CalcBichoBajoCursor(BichoBajoCursor, PosMapa, new CFlags(TablasConsolas.GetFlagsCursorPorIdElem(this.m_IdArma)));
				// A character or dummy under the cursor takes priority. Only when there is none is
				// the point treated as a world position, and an order is sent only if it maps to a
				// sector and passes PosTargetEsValida.
				if(BichoBajoCursor.pBicho != null || BichoBajoCursor.pDummy != null)
				{
					this.DisparaATarget(BichoBajoCursor);
				}
				else
				{
					// Miramos si hay sector bajo la posición, y disparamos con los verbos de posiciones si es así.
					TDescriptorPosicion Desc = new TDescriptorPosicion();
					TransformaVisorAMundo(Desc, this.m_PosCursor);

					if(Desc.pSector != null && this.PosTargetEsValida(Desc.Posicion))
					{
						TOrdenUsuario Orden = new TOrdenUsuario();
						Orden.RellenaValoresPorDefecto();

						CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
						Orden.m_Modo = TOrdenUsuario.Modo.Val.ANDA;
						Orden.m_Verbo = TablasConsolas.GetVerboPosicionPorIdElem(this.m_IdArma);
						Orden.u.Pos.Posicion = Desc.Posicion;
						Orden.u.Pos.pSector = Desc.pSector;

						pSubInterfaz.MandaOrden(Orden, false);
					}
				}
				break;
			default:
				break;
			}

			// Sale del modo target de todas formas.
			this.m_pInterfazConsolas.SalDeModoTarget();
			Globals.g_pJuego.GetSupraInterfaz().GetTerminal().OcultaCursorConsolas();
			break;
		default:
			break;
		}
	}

	private void SeleccionaSiguienteClockwise()
	{
		this.m_SelectedTarget.CopyFrom(this.CalcNextTarget());
	}

	private void SeleccionaSiguienteAnticlockwise()
	{
		this.m_SelectedTarget.CopyFrom(this.CalcPreviousTarget());
	}

	/// <summary>
	/// Finds the selection in the list and returns the entry after it, wrapping to the first. For
	/// example, with A, B, C and C selected, the result is A. If the selection is not in the list,
	/// or the list is empty, the result comes back cleared.
	/// </summary>
	private TTarget CalcNextTarget()
	{
		TTarget Resultado = new TTarget();
		TTarget.ClearTarget(Resultado);

		if(this.m_ListaTargets.Cuenta() > 0)
		{
			bool bEncontrado = false;
			for(CLinkedListIterator<TTarget> Iter = new CLinkedListIterator<TTarget>(this.m_ListaTargets, true); !Iter.IsAtEnd && !bEncontrado; Iter++)
			{
				if(TTarget.TargetsExactos((TTarget)Iter, this.m_SelectedTarget))
				{
					Iter++;
					if(Iter.IsAtEnd)
					{
						Resultado.CopyFrom(this.m_ListaTargets.GetPrimero());
					}
					else
					{
						Resultado = ((TTarget)Iter);
					}
					bEncontrado = true;
				}
			}
		}

		return Resultado;
	}

	/// <summary>
	/// Tracks the previous entry while scanning. With A, B, C, selecting B gives A. Selecting A
	/// finds the previous entry still cleared, so it wraps to C. If there is no match the result
	/// stays cleared.
	/// </summary>
	private TTarget CalcPreviousTarget()
	{
		TTarget Resultado = new TTarget();
		TTarget.ClearTarget(Resultado);

		TTarget ElementoAnterior = new TTarget();
		ElementoAnterior.CopyFrom(Resultado);

		if(this.m_ListaTargets.Cuenta() > 0)
		{
			bool bEncontrado = false;
			for(CLinkedListIterator<TTarget> Iter = new CLinkedListIterator<TTarget>(this.m_ListaTargets, true); !Iter.IsAtEnd && !bEncontrado; Iter++)
			{
				TTarget ElementoActual = (TTarget)Iter;
				if(TTarget.TargetsExactos(ElementoActual, this.m_SelectedTarget))
				{
					if(ElementoAnterior.pBicho == null && ElementoAnterior.pDummy == null)
					{
						Resultado.CopyFrom(this.m_ListaTargets.GetUltimo());
					}
					else
					{
						Resultado.CopyFrom(ElementoAnterior);
					}
					bEncontrado = true;
				}
				ElementoAnterior.CopyFrom(ElementoActual);
			}
		}

		return Resultado;
	}

	/// <summary>
	/// A character qualifies if its feet or its head position is inside the world viewer and the
	/// item's test passes. Firearms use the shot test for that weapon with the shooter's ally
	/// range. Melee, examine and similar items always pass. Grenade, tobacco and gas keep just the
	/// on-screen result.
	/// </summary>
	private bool BichoTargetEsValido(CBicho pBicho)
	{
		TVector3 PosCabeza = new TVector3();
		TestVisibilidad.CalcPosCabeza(ref PosCabeza, pBicho, 0.0f);

		bool bValido = this.PosDentroDeVisor(pBicho.GetPos()) || this.PosDentroDeVisor(PosCabeza);

		if(bValido)
		{
			switch(this.m_IdArma)
			{
			case IdElem.Val.ELEM_PISTOLA:
				bValido = SHOOT.Aliado_TestDisparaPistolaBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_METRALLETA:
				bValido = SHOOT.Aliado_TestDisparaMetralletaBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_RIFLECORTO:
				bValido = SHOOT.Aliado_TestDisparaRifleBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_RIFLE:
				bValido = SHOOT.Aliado_TestDisparaRifleMirillaBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_DISPARAR_ARPON:
				bValido = SHOOT.Aliado_TestDisparaArponBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_BAZOOKA:
				bValido = SHOOT.Aliado_TestDisparaBazookaBicho(this.m_pBicho, pBicho, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_CUCHILLO:
			case IdElem.Val.ELEM_INSIGNIA:
			case IdElem.Val.ELEM_PINTALABIOS:
			case IdElem.Val.ELEM_EXAMINAR:
				bValido = true;
				break;
			case IdElem.Val.ELEM_PEGARSE_A_BICHO:
				bValido = true;
				break;
			case IdElem.Val.ELEM_GRANADA:
			case IdElem.Val.ELEM_LANZARTABACO:
			case IdElem.Val.ELEM_BOMBA_GAS:
				break;
			case IdElem.Val.ELEM_GOLPEAR:
				bValido = true;
				break;
			default:
				break;
			}
		}

		return bValido;
	}

	private bool DummyTargetEsValido(CDummy pDummy)
	{
		// Head height is the collision volume's height above the dummy's position, or 50 units
		// when it has no volume.
		TVector3 PosCabeza = pDummy.GetPos();
		if(pDummy.GetVolColision() != null)
		{
			PosCabeza.z += pDummy.GetVolColision().GetAltura();
		}
		else
		{
			PosCabeza.z += 50.0f;
		}

		bool bValido = this.PosDentroDeVisor(pDummy.GetPos()) || this.PosDentroDeVisor(PosCabeza);

		if(bValido)
		{
			switch(this.m_IdArma)
			{
			case IdElem.Val.ELEM_PISTOLA:
				bValido = SHOOT.Aliado_TestDisparaPistolaDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_METRALLETA:
				bValido = SHOOT.Aliado_TestDisparaMetralletaDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_RIFLECORTO:
				bValido = SHOOT.Aliado_TestDisparaRifleDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_RIFLE:
				bValido = SHOOT.Aliado_TestDisparaRifleMirillaDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_DISPARAR_ARPON:
				bValido = SHOOT.Aliado_TestDisparaArponDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_BAZOOKA:
				bValido = SHOOT.Aliado_TestDisparaBazookaDummy(this.m_pBicho, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
				break;
			case IdElem.Val.ELEM_CUCHILLO:
			case IdElem.Val.ELEM_INSIGNIA:
			case IdElem.Val.ELEM_PINTALABIOS:
			case IdElem.Val.ELEM_EXAMINAR:
				bValido = true;
				break;
			case IdElem.Val.ELEM_PEGARSE_A_BICHO:
				bValido = true;
				break;
			case IdElem.Val.ELEM_GRANADA:
			case IdElem.Val.ELEM_LANZARTABACO:
			case IdElem.Val.ELEM_BOMBA_GAS:
				break;
			case IdElem.Val.ELEM_GOLPEAR:
				bValido = true;
				break;
			default:
				break;
			}
		}

		return bValido;
	}

	/// <summary>
	/// Only firearms and the thrown items have a position test; grenade and gas share the grenade
	/// test. Every other item, and any unlisted one, gives false.
	/// </summary>
	private bool PosTargetEsValida(TVector3 pPos)
	{
		bool bEsValida = false;
		switch(this.m_IdArma)
		{
		case IdElem.Val.ELEM_PISTOLA:
			bEsValida = SHOOT.Aliado_TestDisparaPistolaPos(this.m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
			break;
		case IdElem.Val.ELEM_METRALLETA:
			bEsValida = SHOOT.Aliado_TestDisparaMetralletaPos(this.m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
			break;
		case IdElem.Val.ELEM_RIFLECORTO:
			bEsValida = SHOOT.Aliado_TestDisparaRiflePos(this.m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
			break;
		case IdElem.Val.ELEM_RIFLE:
			bEsValida = SHOOT.Aliado_TestDisparaRifleMirillaPos(this.m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
			break;
		case IdElem.Val.ELEM_DISPARAR_ARPON:
			bEsValida = SHOOT.Aliado_TestDisparaArponPos(this.m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
			break;
		case IdElem.Val.ELEM_BAZOOKA:
			bEsValida = SHOOT.Aliado_TestDisparaBazookaPos(this.m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
			break;
		case IdElem.Val.ELEM_CUCHILLO:
		case IdElem.Val.ELEM_INSIGNIA:
		case IdElem.Val.ELEM_PINTALABIOS:
		case IdElem.Val.ELEM_EXAMINAR:
			break;
		case IdElem.Val.ELEM_GRANADA:
			bEsValida = SHOOT.Aliado_TestDisparaGranadaPos(this.m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
			break;
		case IdElem.Val.ELEM_BOMBA_GAS:
			bEsValida = SHOOT.Aliado_TestDisparaGranadaPos(this.m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
			break;
		case IdElem.Val.ELEM_LANZARTABACO:
			bEsValida = SHOOT.Aliado_TestLanzaTabacoPos(this.m_pBicho, pPos, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(this.m_pBicho)));
			break;
		case IdElem.Val.ELEM_PEGARSE_A_BICHO:
			break;
		case IdElem.Val.ELEM_GOLPEAR:
			break;
		default:
			break;
		}

		return bEsValida;
	}

	/// <summary>
	/// Builds a default order in walk mode. The verb and target depend on the entry: a character is
	/// used if set, otherwise the dummy. The order goes to the active sub-interface.
	/// </summary>
	private void DisparaATarget(TTarget Target)
	{
		TOrdenUsuario Orden = new TOrdenUsuario();
		Orden.RellenaValoresPorDefecto();

		CSubInterfaz pSubInterfaz = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
		Orden.m_Modo = TOrdenUsuario.Modo.Val.ANDA;
		if(Target.pBicho != null)
		{
			Orden.m_Verbo = TablasConsolas.GetVerboBichoPorIdElem(this.m_IdArma);
			Orden.u.pBicho = Target.pBicho;
		}
		else
		{
			Orden.m_Verbo = TablasConsolas.GetVerboDummyPorIdElem(this.m_IdArma);
			Orden.u.pDummy = Target.pDummy;
		}

		pSubInterfaz.MandaOrden(Orden, false);
	}

	/// <summary>
	/// Truncates the map point to integers, for example 12.7 becomes 12. Characters in the
	/// preferred selection list are checked first, then the selectable ones, and each loop stops at
	/// the first match. Dummies are checked on their own afterwards, so both fields can end up set,
	/// and DisparaATarget then uses the character. A candidate must be in the shooter's scenario,
	/// contain the point, share a cursor flag and pass the validity test.
	/// </summary>
	private void CalcBichoBajoCursor(TTarget pTarget, TVector2 PosMapa, CFlags FlagsCursor)
	{
		TVectorI2 PosMundo = new TVectorI2();
		PosMundo.x = (int)PosMapa.x;
		PosMundo.y = (int)PosMapa.y;

		TTarget.ClearTarget(pTarget);

		CTransformacionMundo pTransMundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetTransformacionMundo();

		// Primero miramos la lista de bichos preferenciales al seleccionar bichos.
		var	pLista = Globals.g_pMundo.GetListaBichosSelecPref();
		this.m_CBicho_Plus_Iter.Set(pLista, true);
		while(!this.m_CBicho_Plus_Iter.IsAtEnd && pTarget.pBicho == null)
		{
			CBicho pBicho = (CBicho)this.m_CBicho_Plus_Iter;
			if(pBicho != null)
			{
				if(pBicho.m_nEscenario == this.m_pBicho.m_nEscenario && pBicho.GetZonaSeleccion().ContieneAlPunto(pTransMundo, PosMundo))
				{
					if(pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()))
					{
						if(this.BichoTargetEsValido(pBicho))
						{
							pTarget.pBicho = pBicho;
						}
					}
				}
			}
			this.m_CBicho_Plus_Iter++;
		}
		this.m_CBicho_Plus_Iter.End();

		// Después miramos la lista de bichos seleccionables.
		pLista = Globals.g_pMundo.GetListaBichosSeleccionables();
		this.m_CBicho_Plus_Iter.Init(pLista, true);
		while(!this.m_CBicho_Plus_Iter.IsAtEnd && pTarget.pBicho == null)
		{
			CBicho pBicho = (CBicho)this.m_CBicho_Plus_Iter;
			if(pBicho != null)
			{
				if(pBicho.m_nEscenario == this.m_pBicho.m_nEscenario && pBicho.GetZonaSeleccion().ContieneAlPunto(pTransMundo, PosMundo))
				{
					if(pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()))
					{
						if(this.BichoTargetEsValido(pBicho))
						{
							pTarget.pBicho = pBicho;
						}
					}
				}
			}
			this.m_CBicho_Plus_Iter++;
		}
		this.m_CBicho_Plus_Iter.End();

		this.m_CDummy_Iter.Set(Globals.g_pMundo.GetListaDummysSeleccionables(), true);
		while(!this.m_CDummy_Iter.IsAtEnd && pTarget.pDummy == null)
		{
			CDummy pDummy = (CDummy)this.m_CDummy_Iter;
			if(pDummy != null)
			{
				// A dummy is considered only when it has an owning character. Its scenario is read
				// from its sector, and its cursor flags are taken from the owning character.
				if(pDummy.GetBicho() != null && pDummy.GetSector().GetIndiceEscenario() == this.m_pBicho.m_nEscenario && pDummy.GetZonaSeleccion().ContieneAlPunto(pTransMundo, PosMundo))
				{
					if(pDummy.GetBicho().GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()))
					{
						if(this.DummyTargetEsValido(pDummy))
						{
							pTarget.pDummy = pDummy;
						}
					}
				}
			}
			this.m_CDummy_Iter++;
		}
		this.m_CDummy_Iter.End();
	}

	/// <summary>
	/// Places the cursor at the target's head position if that position is inside the world viewer,
	/// and at its base position otherwise. An inactive dummy or an empty target hides the cursor
	/// instead.
	/// </summary>
	private void ActualizaCursorEnCabezonDeTarget(TTarget Target)
	{
		if(Target.pBicho != null)
		{
			// Posición al lado de la cabeza
			TVector3 Posicion = new TVector3();
			TestVisibilidad.CalcPosCabeza(ref Posicion, Target.pBicho, 0.0f);

			if(this.PosDentroDeVisor(Posicion))
			{
				this.TransformaMundoAVisor(ref this.m_PosCursor, Posicion);
			}
			else
			{
				this.TransformaMundoAVisor(ref this.m_PosCursor, Target.pBicho.GetPos());
			}
			this.MuestraCursorEnVisor(this.m_PosCursor, CursorGrafico.Val.PUNTOMIRAGEN);
		}
		else
		{
			if(Target.pDummy != null && Target.pDummy.EstaActivo())
			{
				// Posición al lado de la cabeza
				TVector3 Posicion = Target.pDummy.GetPos();
				if(Target.pDummy.GetVolColision() != null)
				{
					Posicion.z += Target.pDummy.GetVolColision().GetAltura();
				}
				else
				{
					Posicion.z += 50.0f;
				}

				if(this.PosDentroDeVisor(Posicion))
				{
					this.TransformaMundoAVisor(ref this.m_PosCursor, Posicion);
				}
				else
				{
					this.TransformaMundoAVisor(ref this.m_PosCursor, Target.pDummy.GetPos());
				}
				this.MuestraCursorEnVisor(this.m_PosCursor, CursorGrafico.Val.PUNTOMIRAGEN);
			}
			else
			{
				Globals.g_pJuego.GetSupraInterfaz().GetTerminal().OcultaCursorConsolas();
			}
		}
	}

	/// <summary>
	/// Shows the aim cursor over a world point by converting it to visor coordinates; it does not
	/// change m_PosCursor.
	/// </summary>
	private void MuestraCursorEnMundo(TVector3 Posicion)
	{
		TVectorI2 PosVisor = new TVectorI2();
		this.TransformaMundoAVisor(ref PosVisor, Posicion);

		Globals.g_pJuego.GetSupraInterfaz().GetTerminal().MuestraCursorConsolas(CursorGrafico.Val.PUNTOMIRAGEN, PosVisor);
	}

	private void MuestraCursorEnVisor(TVectorI2 Posicion, CursorGrafico.Val Cursor)
	{
		Globals.g_pJuego.GetSupraInterfaz().GetTerminal().MuestraCursorConsolas(Cursor, Posicion);
	}

	/// <summary>
	/// Converts world coordinates to map coordinates and then to visor coordinates, using the
	/// currently selected world viewer.
	/// </summary>
	private void TransformaMundoAVisor(ref TVectorI2 pPosVisor, TVector3 Posicion)
	{
		CVentanaVisorMundo pVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
		CTransformacionMundo pTransMundo = pVentana.GetTransformacionMundo();
		CTransformacionVisor pTransVisor = pVentana.GetTransformacionVisor();

		TVector2 PosMapa = new TVector2();
		pTransMundo.MundoAMapa(ref PosMapa, Posicion);
		pTransVisor.MapaAVisor(ref pPosVisor, PosMapa);
	}

	/// <summary>
	/// Reverse conversion from visor to map, then to a sector and world position through the map of
	/// the viewer's scenario. When the scenario index is negative, pDescPos is left as the caller
	/// passed it.
	/// </summary>
	private void TransformaVisorAMundo(TDescriptorPosicion pDescPos, TVectorI2 PosVisor)
	{
		CVentanaVisorMundo pVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
		int iIndiceEscenario = pVentana.GetEscenario();
		if(iIndiceEscenario >= 0)
		{
			CTransformacionMundo pTransMundo = pVentana.GetTransformacionMundo();
			CTransformacionVisor pTransVisor = pVentana.GetTransformacionVisor();

			TVector2 PosMapa = new TVector2();
			pTransVisor.VisorAMapa(ref PosMapa, PosVisor);
			Globals.g_pMundo.GetMundoSectores().GetMapa((uint)(iIndiceEscenario)).CalcPosCursorMundo(PosMapa, pTransMundo, ref pDescPos.pSector, ref pDescPos.Posicion);
		}
	}

	private bool PosDentroDeVisor(TVector3 Pos)
	{
		CVentanaVisorMundo pVentana = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
		return pVentana.Contains(Pos);
	}

	/// <summary>
	/// Clears the shooter, the interface and the selection; the candidate list and the cursor
	/// position are not touched here.
	/// </summary>
	void BorraVars()
	{
		this.m_pBicho = null;
		this.m_pInterfazConsolas = null;
		TTarget.ClearTarget(this.m_SelectedTarget);
	}

	void LiberaVars()
	{
	}

	/// <summary>
	/// The cursor modes: stepping between candidates, undecided with nothing selected, and free
	/// position aiming.
	/// </summary>
	private enum TModo : int
	{
		MODO_BICHOS,
		MODO_INDECISO,
		MODO_POSICION
	}
}
