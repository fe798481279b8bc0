/*
 * Wraps one weapon held by a carrier. From the weapon's TipoBicho and the carrier's side it
 * derives an IdArma.Val. From that id it then derives a priority, a visibility flag, a clip
 * requirement and a concrete CShoot subclass, which it creates and owns. Either Init overload must
 * run before the query methods return meaningful values. End ends the CShoot and resets most
 * fields, but m_uMarca and m_uTipoBichoArma keep their values. Serialise writes or reads the
 * fields in a fixed order and restores m_IdArma before MiSav, because MiSav uses it to choose the
 * concrete CShoot type.
 */
using UnityEngine;

public class CArmaGestionada : ISavRWSerialise
{
	private bool m_bOk;
	/// <summary>
	/// Mark set and read by callers. BorraVars does not clear it, and Serialise stores it only when
	/// m_bOk is true.
	/// </summary>
	private uint m_uMarca;
	private CBicho m_pBichoPortador;
	/// <summary>
	/// Null when the weapon was set up through the TipoBicho overload of Init.
	/// </summary>
	private CBicho m_pBichoArma;
	/// <summary>
	/// Owned by this object: NewShootArma creates it and DelShootArma calls End on it before
	/// dropping it.
	/// </summary>
	private CShoot m_pShootArma;
	/// <summary>
	/// Every other derived value comes from this id. ARMA_NULO means the side and weapon type
	/// matched no weapon.
	/// </summary>
	private IdArma.Val m_IdArma;
	private TipoBicho m_uTipoBichoArma;
	private bool m_bRequiereCargador;
	private bool m_bFuncionaPorVisibilidad;
	private uint m_uPrioridad;

	public CArmaGestionada()
	{
		BorraVars();
	}

	/// <summary>
	/// Example: an Aliado carrier (side 0) with a TPB_RIFLEFRANCO weapon gives ARMA_ALIADO_FUSIL,
	/// priority 40, visibility true, a clip requirement and a CShootRifleFranco.
	/// </summary>
	public int Init(CBicho pBichoArma, CBicho pBichoPortador)
	{
		m_bOk = true;
		m_pBichoArma = pBichoArma;
		m_pBichoPortador = pBichoPortador;
		m_uTipoBichoArma = pBichoArma.GetTipoBicho();
		// m_IdArma must be set here, before the priority, visibility and shoot steps, because all
		// three are looked up from it.
		m_IdArma = GetTipoShootArma(m_uTipoBichoArma, pBichoPortador);
		m_bRequiereCargador = CheckRequiereCargador(m_uTipoBichoArma, pBichoPortador);
		m_uPrioridad = GetPrioridadArma(m_IdArma);
		m_bFuncionaPorVisibilidad = CheckFuncionaPorVisibilidad(m_IdArma);
		NewShootArma(m_IdArma, pBichoPortador);
		return m_bOk ? 0 : 1;
	}

	/// <summary>
	/// Same derivation as the other overload but with no weapon object, so GetBichoArma returns
	/// null. CCargadorGestionado.CheckSoportaArma dereferences that value, so it cannot be used
	/// with such a weapon.
	/// </summary>
	public int Init(TipoBicho uTipoBichoArma, CBicho pBichoPortador)
	{
		m_bOk = true;
		m_pBichoArma = null;
		m_pBichoPortador = pBichoPortador;
		m_uTipoBichoArma = uTipoBichoArma;
		m_IdArma = GetTipoShootArma(m_uTipoBichoArma, pBichoPortador);
		m_bRequiereCargador = CheckRequiereCargador(m_uTipoBichoArma, pBichoPortador);
		m_uPrioridad = GetPrioridadArma(m_IdArma);
		m_bFuncionaPorVisibilidad = CheckFuncionaPorVisibilidad(m_IdArma);
		NewShootArma(m_IdArma, pBichoPortador);
		return m_bOk ? 0 : 1;
	}

	public void End()
	{
		LiberaVars();
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public void BorraVars()
	{
		m_bOk = false;
		m_pBichoPortador = null;
		m_pBichoArma = null;
		m_pShootArma = null;
		m_IdArma = IdArma.Val.ARMA_NULO;
		m_bRequiereCargador = false;
		m_bFuncionaPorVisibilidad = false;
		m_uPrioridad = 0U;
	}

	public void LiberaVars()
	{
		// Must run before BorraVars, which only nulls m_pShootArma and would skip calling End on
		// it.
		DelShootArma();
		BorraVars();
		m_bOk = false;
	}

	// Query methods
	public CBicho GetBichoArma() { return m_pBichoArma; }
	public CBicho GetBichoPortador() { return m_pBichoPortador; }
	public CShoot GetShootArma() { return m_pShootArma; }
	public IdArma.Val GetTipo() { return m_IdArma; }
	public TipoBicho GetTipoBichoArma() { return m_uTipoBichoArma; }
	public bool RequiereCargador() { return m_bRequiereCargador; }
	public bool FuncionaPorVisibilidad() { return m_bFuncionaPorVisibilidad; }
	public uint GetPrioridad() { return m_uPrioridad; }
	/// <summary>
	/// False when the carrier's side and weapon type produced no weapon id, for example any neutral
	/// carrier.
	/// </summary>
	public bool CheckValida() { return m_IdArma != IdArma.Val.ARMA_NULO; }
	public uint GetMarca() { return m_uMarca; }
	public void SetMarca(uint uMarca) { m_uMarca = uMarca; }

	public int Serialise(ISavRW _pRW)
	{
		// Clearing on read keeps pointers from the previous state from surviving when the saved
		// m_bOk turns out false.
		if (_pRW.IsReading())
			BorraVars();

		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_uMarca = _pRW.savType(m_uMarca);
			m_pBichoPortador = _pRW.savPtr(m_pBichoPortador);
			m_pBichoArma = _pRW.savPtr(m_pBichoArma);
			// The enums are stored as single bytes. The read and write sequences share these
			// calls, so their order must not change.
			m_IdArma = (IdArma.Val)_pRW.savType((byte)m_IdArma);
			m_uTipoBichoArma = (TipoBicho)_pRW.savType((byte)m_uTipoBichoArma);
			m_bRequiereCargador = _pRW.savType(m_bRequiereCargador);
			m_bFuncionaPorVisibilidad = _pRW.savType(m_bFuncionaPorVisibilidad);
			m_uPrioridad = _pRW.savType(m_uPrioridad);
			// Has to come after m_IdArma is restored, since the id decides which CShoot type MiSav
			// reads or writes.
			MiSav(_pRW);
		}
		return 0;
	}

	// Private methods
	private bool NewShootArma(IdArma.Val _anIdArma, CBicho pBichoPortador)
	{
		// Ends any previous shoot first, so calling Init again does not leave the old one without
		// its End call.
		DelShootArma();
		switch (_anIdArma)
		{
		case IdArma.Val.ARMA_ALEMAN_Z:
			m_pShootArma = new CShootMetralleta();
			break;
		case IdArma.Val.ARMA_ALEMAN_PISTOLA:
		case IdArma.Val.ARMA_COMANDO_PISTOLAS:
		case IdArma.Val.ARMA_ALIADO_PISTOLA:
		case IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA:
		case IdArma.Val.ARMA_CHUSMA_PISTOLA:
			m_pShootArma = new CShootPistola();
			break;
		case IdArma.Val.ARMA_ALIADO_FUSIL:
		case IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO:
		case IdArma.Val.ARMA_CHUSMA_RIFLEFRANCO:
			m_pShootArma = new CShootRifleFranco();
			break;
		case IdArma.Val.ARMA_ALEMAN_FUSIL:
		case IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL:
		case IdArma.Val.ARMA_CHUSMA_FUSIL:
			m_pShootArma = new CShootFusil();
			break;
		case IdArma.Val.ARMA_ALIADO_BAZOOKA:
		case IdArma.Val.ARMA_CHUSMA_BAZOOKA:
			m_pShootArma = new CShootBazooka();
			break;
		case IdArma.Val.ARMA_ALEMAN_ARPON:
		case IdArma.Val.ARMA_ALIADO_ARPON:
		case IdArma.Val.ARMA_CHUSMA_ARPON:
			m_pShootArma = new CShootArpon();
			break;
		case IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO:
		case IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO:
		case IdArma.Val.ARMA_CHUSMA_GRANADA_GRANADERO:
			m_pShootArma = new CShootGranadaGranadero();
			break;
		// ARMA_NULO and any unlisted id fall here and leave m_pShootArma null.
		default:
			break;
		}
		// A shoot whose Init returns non-zero is ended and dropped, and the result is then true
		// exactly when no shoot object remains.
		if (m_pShootArma != null && m_pShootArma.Init(pBichoPortador) != 0)
		{
			DelShootArma();
		}
		return m_pShootArma == null;
	}

	private void DelShootArma()
	{
		if (m_pShootArma != null)
		{
			m_pShootArma.End();
			m_pShootArma = null;
		}
	}

	/// <summary>
	/// Unlisted ids, including ARMA_NULO and the CHUSMA ones, get 0. ARMA_ALIADO_FUSIL and
	/// ARMA_ALEMAN_RIFLEFRANCO get the highest value, 40.
	/// </summary>
	private uint GetPrioridadArma(IdArma.Val _anIdArma)
	{
		uint u = 0U;
		switch (_anIdArma)
		{
		case IdArma.Val.ARMA_ALEMAN_Z: u = 30U; break;
		case IdArma.Val.ARMA_ALEMAN_PISTOLA:
		case IdArma.Val.ARMA_COMANDO_PISTOLAS:
		case IdArma.Val.ARMA_ALIADO_PISTOLA:
		case IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA: u = 10U; break;
		case IdArma.Val.ARMA_ALEMAN_FUSIL:
		case IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL: u = 20U; break;
		case IdArma.Val.ARMA_ALIADO_FUSIL:
		case IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO: u = 40U; break;
		case IdArma.Val.ARMA_ALIADO_BAZOOKA: u = 30U; break;
		case IdArma.Val.ARMA_ALEMAN_ARPON:
		case IdArma.Val.ARMA_ALIADO_ARPON: u = 5U; break;
		case IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO:
		case IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO: u = 30U; break;
		default: break;
		}
		return u;
	}

	/// <summary>
	/// Only the four ids in the second group give true. Everything else, including unlisted ids,
	/// stays false.
	/// </summary>
	private bool CheckFuncionaPorVisibilidad(IdArma.Val _anIdArma)
	{
		bool b = false;
		switch (_anIdArma)
		{
		case IdArma.Val.ARMA_ALEMAN_Z:
		case IdArma.Val.ARMA_ALEMAN_PISTOLA:
		case IdArma.Val.ARMA_COMANDO_PISTOLAS:
		case IdArma.Val.ARMA_ALIADO_PISTOLA:
		case IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA:
		case IdArma.Val.ARMA_ALEMAN_FUSIL:
		case IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL:
		case IdArma.Val.ARMA_ALIADO_BAZOOKA:
		case IdArma.Val.ARMA_ALEMAN_ARPON:
		case IdArma.Val.ARMA_ALIADO_ARPON: b = false; break;
		case IdArma.Val.ARMA_ALIADO_FUSIL:
		case IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO:
		case IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO:
		case IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO: b = true; break;
		default: break;
		}
		return b;
	}

	/// <summary>
	/// Side 0 uses the Aliado table, 1 the Aleman table and 2 the Neutral one. Any other side value
	/// leaves ARMA_NULO.
	/// </summary>
	private IdArma.Val GetTipoShootArma(TipoBicho uTipoBichoArma, CBicho pBichoPortador)
	{
		IdArma.Val a = IdArma.Val.ARMA_NULO;
		switch (pBichoPortador.GetTipoBando())
		{
		case 0: a = GetTipoShootArmaAliado(uTipoBichoArma); break;
		case 2: a = GetTipoShootArmaNeutral(uTipoBichoArma); break;
		case 1: a = GetTipoShootArmaAleman(uTipoBichoArma); break;
		}
		return a;
	}

	/// <summary>
	/// Neutral carriers always get ARMA_NULO, so they end up with no shoot object and priority 0.
	/// </summary>
	private IdArma.Val GetTipoShootArmaNeutral(TipoBicho uTipoBichoArma)
	{
		return IdArma.Val.ARMA_NULO;
	}

	private IdArma.Val GetTipoShootArmaAliado(TipoBicho uTipoBichoArma)
	{
		IdArma.Val a = IdArma.Val.ARMA_NULO;
		switch (uTipoBichoArma)
		{
		case TipoBicho.TPB_PISTOLA: a = IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA; break;
		case TipoBicho.TPB_RIFLE: a = IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL; break;
		case TipoBicho.TPB_BAZOOKA: a = IdArma.Val.ARMA_ALIADO_BAZOOKA; break;
		case TipoBicho.TPB_ARPON: a = IdArma.Val.ARMA_ALIADO_ARPON; break;
		case TipoBicho.TPB_RIFLEFRANCO: a = IdArma.Val.ARMA_ALIADO_FUSIL; break;
		// TPB_METRALLETA maps to ARMA_ALEMAN_Z on this side as well, so both sides share that id,
		// its priority of 30 and CShootMetralleta.
		case TipoBicho.TPB_METRALLETA: a = IdArma.Val.ARMA_ALEMAN_Z; break;
		case TipoBicho.TPB_GRANADA_GRANADERO: a = IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO; break;
		}
		return a;
	}

	/// <summary>
	/// This table has no TPB_BAZOOKA case, so a bazooka held by this side yields ARMA_NULO.
	/// </summary>
	private IdArma.Val GetTipoShootArmaAleman(TipoBicho uTipoBichoArma)
	{
		IdArma.Val a = IdArma.Val.ARMA_NULO;
		switch (uTipoBichoArma)
		{
		case TipoBicho.TPB_PISTOLA: a = IdArma.Val.ARMA_ALEMAN_PISTOLA; break;
		case TipoBicho.TPB_RIFLE: a = IdArma.Val.ARMA_ALEMAN_FUSIL; break;
		case TipoBicho.TPB_RIFLEFRANCO: a = IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO; break;
		case TipoBicho.TPB_METRALLETA: a = IdArma.Val.ARMA_ALEMAN_Z; break;
		case TipoBicho.TPB_ARPON: a = IdArma.Val.ARMA_ALEMAN_ARPON; break;
		case TipoBicho.TPB_GRANADA_GRANADERO: a = IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO; break;
		}
		return a;
	}

	/// <summary>
	/// Only an Aliado carrier with TPB_RIFLEFRANCO ends up true. The other two sides always answer
	/// false.
	/// </summary>
	private bool CheckRequiereCargador(TipoBicho uTipoBichoArma, CBicho pBichoPortador)
	{
		bool b = false;
		switch (pBichoPortador.GetTipoBando())
		{
		case 0: b = CheckRequiereCargadorAliado(uTipoBichoArma); break;
		case 2: b = CheckRequiereCargadorNeutral(uTipoBichoArma); break;
		case 1: b = CheckRequiereCargadorAleman(uTipoBichoArma); break;
		}
		return b;
	}

	private bool CheckRequiereCargadorNeutral(TipoBicho uTipoBichoArma)
	{
		return false;
	}

	private bool CheckRequiereCargadorAliado(TipoBicho uTipoBichoArma)
	{
		bool b = false;
		switch (uTipoBichoArma)
		{
		case TipoBicho.TPB_PISTOLA: b = false; break;
		case TipoBicho.TPB_RIFLE: b = false; break;
		case TipoBicho.TPB_BAZOOKA: b = false; break;
		case TipoBicho.TPB_RIFLEFRANCO: b = true; break;
		case TipoBicho.TPB_METRALLETA: b = false; break;
		case TipoBicho.TPB_ARPON: b = false; break;
		case TipoBicho.TPB_GRANADA_GRANADERO: b = false; break;
		}
		return b;
	}

	private bool CheckRequiereCargadorAleman(TipoBicho uTipoBichoArma)
	{
		return false;
	}

	// ===== MiSav (serialization switch) =====
	private int MiSav(ISavRW _pRW)
	{
		// The as cast yields null when the current shoot has a different type. The default branch
		// uses CShootPistola, which also covers ARMA_CHUSMA_PISTOLA.
		switch (m_IdArma)
		{
		case IdArma.Val.ARMA_ALEMAN_Z:
			m_pShootArma = _pRW.savSerialiseInstanceNoRef(m_pShootArma as CShootMetralleta);
			break;
		case IdArma.Val.ARMA_ALEMAN_PISTOLA:
		case IdArma.Val.ARMA_COMANDO_PISTOLAS:
		case IdArma.Val.ARMA_ALIADO_PISTOLA:
		case IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA:
			m_pShootArma = _pRW.savSerialiseInstanceNoRef(m_pShootArma as CShootPistola);
			break;
		case IdArma.Val.ARMA_ALIADO_FUSIL:
		case IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO:
		case IdArma.Val.ARMA_CHUSMA_RIFLEFRANCO:
			m_pShootArma = _pRW.savSerialiseInstanceNoRef(m_pShootArma as CShootRifleFranco);
			break;
		case IdArma.Val.ARMA_ALEMAN_FUSIL:
		case IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL:
		case IdArma.Val.ARMA_CHUSMA_FUSIL:
			m_pShootArma = _pRW.savSerialiseInstanceNoRef(m_pShootArma as CShootFusil);
			break;
		case IdArma.Val.ARMA_ALIADO_BAZOOKA:
		case IdArma.Val.ARMA_CHUSMA_BAZOOKA:
			m_pShootArma = _pRW.savSerialiseInstanceNoRef(m_pShootArma as CShootBazooka);
			break;
		case IdArma.Val.ARMA_ALEMAN_ARPON:
		case IdArma.Val.ARMA_ALIADO_ARPON:
		case IdArma.Val.ARMA_CHUSMA_ARPON:
			m_pShootArma = _pRW.savSerialiseInstanceNoRef(m_pShootArma as CShootArpon);
			break;
		case IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO:
		case IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO:
		case IdArma.Val.ARMA_CHUSMA_GRANADA_GRANADERO:
			m_pShootArma = _pRW.savSerialiseInstanceNoRef(m_pShootArma as CShootGranadaGranadero);
			break;
		default:
			m_pShootArma = _pRW.savSerialiseInstanceNoRef(m_pShootArma as CShootPistola);
			break;
		}
		return 0;
	}
}
