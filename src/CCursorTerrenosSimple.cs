

/// <summary>
/// Configurable cursor that checks the terrain under the pointer against a list of accepted
/// TipoTerreno values given to Init. Over an accepted sector it shows m_nCursor, and a left click
/// orders m_nVerbo at that point. Elsewhere it shows m_nCursorProhibido, and a click falls back to
/// m_nVerboDefecto when that is not V_NULO. Creatures with the FC_ZODIAK flag on water-related
/// terrain are clickable and produce V_MONTA_VEHICULO. The right-button verb and whether the right
/// button deactivates the cursor also come from Init, and Serialise saves all of this
/// configuration.
/// </summary>
public class CCursorTerrenosSimple : CCursorLogicoSimple
{
	/// <summary>
	/// Capacity of Terrenos. Init and Serialise index it up to m_iNumTerrenos, which must stay at
	/// or below 20 or an IndexOutOfRangeException follows.
	/// </summary>
	private const int max_terrenos = 20;

	private CursorGrafico.Val m_nCursor;
	private CursorGrafico.Val m_nCursorProhibido;
	private TOrdenUsuario.Verbo.Val m_nVerbo;
	private TOrdenUsuario.Verbo.Val m_nVerboDefecto;
	private TOrdenUsuario.Verbo.Val m_nVerboBotonDerecho;
	private bool m_bBotonDerechoDesactiva;

	/// <summary>
	/// Number of valid leading entries in Terrenos; both lookups ignore the slots beyond it.
	/// </summary>
	private int m_iNumTerrenos;
	private TipoTerreno[] Terrenos = new TipoTerreno[max_terrenos];
	
	public CCursorTerrenosSimple()
	{
	}
	
	///
	/// pListaTerrenos es un array con max_Terrenos o más elementos
	///
	public int Init(CursorGrafico.Val _Cursor, CursorGrafico.Val _CursorProhibido, 
					TOrdenUsuario.Verbo.Val _Verbo = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO, 
					int iNumTerrenos = 0, TipoTerreno[] pListaTerrenos = null, bool _bBotonDerechoDesactiva = true)
	{
		// Fields are assigned only if base.Init returns 0; otherwise they keep the BorraVars
		// values and IsOk decides the return. Exactly iNumTerrenos entries are copied, so with the
		// default count of 0 a null list is never read.
		BorraVars();
		if(base.Init() == 0)
		{
			m_nCursor = _Cursor;
			m_nCursorProhibido = _CursorProhibido;
			m_nVerbo = _Verbo;
			m_nVerboDefecto = _VerboDefecto;
			m_nVerboBotonDerecho = _VerboBotonDerecho;
			m_iNumTerrenos = iNumTerrenos;
			m_bBotonDerechoDesactiva = _bBotonDerechoDesactiva;
			
			int i;
			for(i=0; i<m_iNumTerrenos; ++i)
			{
				Terrenos[i] = pListaTerrenos[i];
			}
		}
			
		if(!this.IsOk())
		{
			return 1;
		}
		return 0;
	}
	
	public override void End()
	{
		if(this.IsOk())
		{
			LiberaVars();
			base.End();
		}
	}
	
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		TSector pSector = pBicho.GetSector();
		// The creature's sector is read with no null test. A creature qualifies only when it has
		// the FC_ZODIAK flag and stands on deep water, shore or submarine terrain.
		return pBicho.GetFlagsCogible().IsSet(CBicho.TFlagsCoger.FC_ZODIAK)
			&& (pSector.EsTerrenoAguaProfunda() || pSector.EsTerrenoOrilla() || pSector.EsTerrenoSubmarino());
	}
	
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
	{
		return false;
	}
	
	
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		// The forbidden cursor is the default, and it is also used when no sector is under the
		// pointer.
		CursorGrafico.Val nCursor = m_nCursorProhibido;

		if(pDescPosCursor.pSector != null)
		{
			uint uTipo = pDescPosCursor.pSector.GetTipoTerreno();
			bool bEsterrenoBueno = false;

			//Recorremos la lista de tipos buenos
			int i;
			// Linear search that stops at the first match. With Terrenos {X, Y} and a sector of
			// type Y, i=0 misses, i=1 hits, and the cursor becomes m_nCursor.
			for(i=0; i<m_iNumTerrenos && !bEsterrenoBueno; ++i)
			{
				if( (uint) Terrenos[i] == uTipo)
				{
					bEsterrenoBueno = true;
				}
			}
			
			if(bEsterrenoBueno)
			{
				nCursor = m_nCursor;
			}
		}
		
		return nCursor;
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		return m_bBotonDerechoDesactiva;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		TOrdenUsuario orden = new TOrdenUsuario();
		orden.RellenaValoresPorDefecto();

		TDescPosicionCursor pos = pInfoPulsacion.pDescPosCursor;
		// Computed the same way as in GetCursorGrafico, so the chosen verb matches the cursor
		// shown.
		bool bEsterrenoBueno = false;
		uint uTipo;
		int i;

		//Mira si el terreno es el adecuado
		if(pos.pSector != null)
		{
			uTipo = pos.pSector.GetTipoTerreno();

			//Recorremos la lista de tipos buenos
			for(i=0; i<this.m_iNumTerrenos && !bEsterrenoBueno; i++)
			{
				if( (uint) Terrenos[i] == uTipo)
				{
					bEsterrenoBueno = true;
				}
			}
		}

		//Modo en funcion del click
		if(pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
		{
			// Only the mode changes here; the verb for a double click is chosen by the left-click
			// case below.
			orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
		}

		switch (pInfoPulsacion.pEvInput.Tipo)
		{
			case TEvInput.TTipo.LEFTCLICK: 
			case TEvInput.TTipo.LEFTDOUBLECLICK: 
			{
				// A sensitive creature takes priority over the terrain; the sector is used only
				// when no creature is under the cursor or that creature is not sensitive.
				if(pos.pBichoBajoCursor != null
					&& EsSensibleABicho(pos.pBichoBajoCursor, pBichoSeleccionado))
				{
					if(pos.pBichoBajoCursor.GetFlagsCogible().IsSet(CBicho.TFlagsCoger.FC_ZODIAK))
					{
						//Para los vahiculos de agua
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO;
						orden.u.pBicho = pos.pBichoBajoCursor;
					}
				}
				else if(pos.pSector != null)
				{
					//Para los terrenos de agua y los terrenos normales
					orden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
					orden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;

					// Accepted terrain gets m_nVerbo. Otherwise m_nVerboDefecto is used unless it
					// is V_NULO, in which case the verb from RellenaValoresPorDefecto remains even
					// though the position is filled.
					if(bEsterrenoBueno)
					{
						orden.m_Verbo = this.m_nVerbo;
					}
					else if(m_nVerboDefecto != TOrdenUsuario.Verbo.Val.V_NULO)
					{
						orden.m_Verbo = this.m_nVerboDefecto;
					}
				}
			}
			break;

			case TEvInput.TTipo.RIGHTUNCLICK: 
			{
				// Comprueba que es un aliado
				TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
				// The configured right-button verb is used only when the ally flags have bit 128u
				// set.
				if(pInfoAliado.FlagsGenerales.IsSet(128u))
				{
					orden.m_Verbo = this.m_nVerboBotonDerecho;
				}
			}	
			break;
		}
		
		/* Lanzar orden */
		this.MandaOrden(orden, false);
	}

	public override int Serialise(ISavRW _pRW)
	{
		int iError = 0;
		if(_pRW.IsReading())
		{
			BorraVars();
		}

		iError = base.Serialise(_pRW);
		if(this.IsOk() && iError == 0)
		{
			// Enum fields are narrowed to byte or short for storage and cast back, so their values
			// must fit those widths; writing and reading follow this same field order.
			m_nCursor = (CursorGrafico.Val) _pRW.savType((byte)m_nCursor);
			m_nCursorProhibido = (CursorGrafico.Val) _pRW.savType((byte)m_nCursorProhibido);
			m_nVerbo = (TOrdenUsuario.Verbo.Val) _pRW.savType((short)m_nVerbo);
			m_nVerboDefecto = (TOrdenUsuario.Verbo.Val) _pRW.savType((short)m_nVerboDefecto);
			m_nVerboBotonDerecho = (TOrdenUsuario.Verbo.Val) _pRW.savType((short)m_nVerboBotonDerecho);
			m_bBotonDerechoDesactiva = _pRW.savType(m_bBotonDerechoDesactiva);
			// The count comes before the entries, so on load the loop reads exactly as many
			// terrain bytes as were written.
			m_iNumTerrenos = _pRW.savType(m_iNumTerrenos);
			for(int i = 0; i < m_iNumTerrenos; i++)
			{
				Terrenos[i] = (TipoTerreno) _pRW.savType((byte)Terrenos[i]);
			}
		}

		return iError;
	}
	
	private void BorraVars()
	{
		// m_iNumTerrenos and Terrenos are not reset here; they keep their contents until Init or
		// loading overwrites them.
		m_nCursor				= CursorGrafico.Val.DEFECTO;
		m_nCursorProhibido		= CursorGrafico.Val.DEFECTO;
		m_nVerbo				= TOrdenUsuario.Verbo.Val.V_NULO;
		m_nVerboDefecto			= TOrdenUsuario.Verbo.Val.V_NULO;
		m_nVerboBotonDerecho	= TOrdenUsuario.Verbo.Val.V_NULO;
		m_bBotonDerechoDesactiva= false;
	}
	
	private void LiberaVars()
	{
	}
}
