/// <summary>
/// A cursor mode that turns clicks into a user order for the selected unit, aimed at units for
/// which GetHabitaculo() returns a habitaculo with bit 0 of its flags set. Init stores two cursor
/// graphics and three verbs. GetCursorGrafico and EvVisor_ClickEnMundo both decide through
/// EsSensibleABicho, so the icon shown over a unit matches the verb a click sends. Every click that
/// has a selected unit ends in MandaOrden, even when no branch set a verb. Serialise writes or
/// reads the five fields after the base state, so their order is part of the saved data.
/// </summary>
public class CCursorRepararSimple : CCursorLogicoSimple {
	public CCursorRepararSimple()
	{
	}

	/// <summary>
	/// Clears the fields first, so if base.Init fails they hold DEFECTO and V_NULO instead of
	/// earlier values. Returns 0 on success and 1 when the object is not ok afterwards. Any verb
	/// left out defaults to V_NULO.
	/// </summary>
	public virtual int Init(CursorGrafico.Val _Cursor, CursorGrafico.Val _CursorActivo, TOrdenUsuario.Verbo.Val _VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO)
	{
		BorraVars();
		if (base.Init() == 0)
		{
			this.m_nCursor = _Cursor;
			this.m_nCursorActivo = _CursorActivo;
			this.m_VerboDefecto = _VerboDefecto;
			this.m_VerboObjeto = _VerboObjeto;
			this.m_VerboBotonDerecho = _VerboBotonDerecho;
		}
		if (!this.IsOk())
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Tears down only when initialised, so calling End twice, or before Init, does nothing.
	/// </summary>
	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	/// <summary>
	/// A unit counts as a target only if it has a habitaculo and that habitaculo's flag value 1 is
	/// set. A unit with no habitaculo is never a target.
	/// </summary>
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool sensible = false;
		CHabitaculo habitaculo = pBicho.GetHabitaculo();
		if (habitaculo != null && (habitaculo.GetnFlags() & 1U) != 0U)
		{
			sensible = true;
		}
		return sensible;
	}

	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
	{
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val cursor = this.m_nCursor;
		CBicho pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;
		if (pBichoBajoCursor != null && this.EsSensibleABicho(pBichoBajoCursor, pBichoSeleccionado))
		{
			cursor = this.m_nCursorActivo;
		}
		return cursor;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if (pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TOrdenUsuario torden = new TOrdenUsuario();
			torden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			TEvInput.TTipo tipo = pInfoPulsacion.pEvInput.Tipo;
			// A right release takes the else branch. Any event type other than a left click or
			// double click sets nothing and sends the default order.
			if (tipo != TEvInput.TTipo.RIGHTUNCLICK)
			{
				if (tipo == TEvInput.TTipo.LEFTDOUBLECLICK || tipo == TEvInput.TTipo.LEFTCLICK)
				{
					if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
					{
						torden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					}
					// nFlagsAux takes the values of FL_NADA_DEBAJO and FL_BICHO_SENSIBLE_DEBAJO.
					// It becomes 1 only when a target unit is under the cursor.
					uint nFlagsAux = 0U;
					if (pDescPosCursor.pBichoBajoCursor != null && this.EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
					{
						nFlagsAux |= 1U;
						torden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
					}
					if (nFlagsAux == 0U)
					{
						// With nothing targetable under the cursor, the click position is used
						// only if a default verb was given. Otherwise the order keeps its default
						// values.
						if (this.m_VerboDefecto != TOrdenUsuario.Verbo.Val.V_NULO)
						{
							torden.u.Pos.Posicion = pDescPosCursor.PosMundo;
							torden.u.Pos.pSector = pDescPosCursor.pSector;
							torden.m_Verbo = this.m_VerboDefecto;
						}
					}
					else
					{
						torden.m_Verbo = this.m_VerboObjeto;
					}
				}
			}
			else if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(128U))
			{
				// A right release sets the right-button verb only when ally flag 128 is set.
				// CompruebaBotonDerechoDesactiva tests the same flag.
				torden.m_Verbo = this.m_VerboBotonDerecho;
			}
			// Sent on every path, including those where no verb was chosen.
			this.MandaOrden(torden, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		// Stays true unless the unit has ally info with flag 128 set.
		bool result = true;
		TInfoAliado infoAliado = pBichoManejable.GetInfoAliado();
		if (infoAliado != null && infoAliado.FlagsGenerales.IsSet(128U))
		{
			result = false;
		}
		return result;
	}

	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;
		// Clearing before loading means that a failed base read leaves the defaults, not the
		// previous values.
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		result = base.Serialise(_pRW);
		if (this.IsOk() && result == 0)
		{
			// Each cursor is stored as a byte and each verb as a 16-bit value. This order must be
			// the same for saving and loading.
			this.m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)this.m_nCursor);
			this.m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)this.m_nCursorActivo);
			this.m_VerboDefecto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)this.m_VerboDefecto);
			this.m_VerboObjeto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)this.m_VerboObjeto);
			this.m_VerboBotonDerecho = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)this.m_VerboBotonDerecho);
		}
		return result;
	}

	private void BorraVars()
	{
		this.m_nCursor = CursorGrafico.Val.DEFECTO;
		this.m_nCursorActivo = CursorGrafico.Val.DEFECTO;
		this.m_VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO;
		this.m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
		this.m_VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO;
	}

	private void LiberaVars()
	{
	}

	private const uint FL_NADA_DEBAJO = 0U;

	private const uint FL_BICHO_SENSIBLE_DEBAJO = 1U;

	private CursorGrafico.Val m_nCursor;

	private CursorGrafico.Val m_nCursorActivo;

	private TOrdenUsuario.Verbo.Val m_VerboDefecto;

	private TOrdenUsuario.Verbo.Val m_VerboObjeto;

	private TOrdenUsuario.Verbo.Val m_VerboBotonDerecho;
}
