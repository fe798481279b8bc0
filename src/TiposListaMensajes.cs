/*
 * Defines the records a patrol's logic uses for what it has seen and heard: TBichoVisto pairs a
 * CBicho with a position snapshot, and TDummyVisto pairs a CDummy with its own snapshot and one of
 * its CBicho. There are also message payloads, a copy of a sound log entry (TMiTSonLog), a
 * predictor that extrapolates where a target is heading (TPosTargetIntuida) and the target holder
 * CTargetVisto. Positions are copied into TDescriptorPosicion at assignment or on Actualiza, so
 * they do not follow the object afterwards. CTargetVisto wraps one TBichoVisto and one
 * TDummyVisto, and its kind follows whichever slot holds a reference. Each Serialise writes
 * references with savPtr and values with savType in a fixed order per type.
 */
using System;

// ------------------------------------------------------------------------------------------------------------------------
//                                                   MENSAJES
// ------------------------------------------------------------------------------------------------------------------------

#region CTargetVisto
public class TBichoVisto
{
    public CBicho pBicho;
    public TDescriptorPosicion DescPosVisto = new TDescriptorPosicion();

    // Constructores
    public TBichoVisto() { BorraVars(); }
    /// <summary>
    /// Needs a non-null CBicho, because Actualiza reads its position at once.
    /// </summary>
    public TBichoVisto(CBicho _pBicho) { pBicho = _pBicho; Actualiza(); }
    public TBichoVisto(CBicho _pBicho, TDescriptorPosicion pDescPos) { pBicho = _pBicho; DescPosVisto.CopyFrom(pDescPos); }
    public TBichoVisto(CBicho _pBicho, TSector pSector, TVector3 vPos)
    {
        pBicho = _pBicho;
        DescPosVisto.pSector = pSector;
        DescPosVisto.Posicion = vPos;
    }

    public  CBicho GetBicho() { return pBicho; }
    public  TDescriptorPosicion GetpDescPosVisto() { return DescPosVisto; }
    public  TDescriptorPosicion GetDescPosVisto() { return DescPosVisto; }

    public  void BorraVars()
    {
        pBicho = null;
        DescPosVisto.DP_NULL();
    }

    /// <summary>
    /// Takes a fresh snapshot of the CBicho's position; between calls DescPosVisto keeps the last
    /// one.
    /// </summary>
    public  void Actualiza()
    {
        DescPosVisto.CopyFrom(pBicho.GetDescPos_INSTANCE());
    }

    /// <summary>
    /// The reference comes first and the descriptor second, in both directions.
    /// </summary>
    public Int32 Serialise(ISavRW _pRW)
    {
        pBicho = _pRW.savPtr(pBicho);
        DescPosVisto.Serialise(_pRW);
        return 0;
    }

    public void CopyFrom(TBichoVisto aSrc)
    {
        pBicho = aSrc.pBicho;
        DescPosVisto.CopyFrom(aSrc.DescPosVisto);
    }

    /// <summary>
    /// Returns 0 for the same CBicho with an equal descriptor and -1 otherwise. It never returns a
    /// positive value, so it only tests equality.
    /// </summary>
    public Int32 memcmp (TBichoVisto anOther)
    {
        if (pBicho != anOther.pBicho) { return -1; }
        if (DescPosVisto.memcmp(anOther.DescPosVisto) != 0) { return -1; }
        return 0;
    }
}

public class TDummyVisto
{
    public CDummy pDummy;
    public TDescriptorPosicion DescPosVisto = new TDescriptorPosicion();
    public TDescriptorPosicion DescPosBicho = new TDescriptorPosicion();

    // Constructores
    public TDummyVisto() { BorraVars(); }
    /// <summary>
    /// Needs a CDummy whose GetBicho() is non-null, since Actualiza reads both positions.
    /// </summary>
    public TDummyVisto(CDummy _pDummy) { pDummy = _pDummy; Actualiza(); }

    public CDummy GetDummy() { return pDummy; }
    public TDescriptorPosicion GetpDescPosVisto() { return DescPosVisto; }
    public TDescriptorPosicion GetpDescPosBicho() { return DescPosBicho; }

    public void BorraVars()
    {
        pDummy = null;
        DescPosVisto.DP_NULL();
        DescPosBicho.DP_NULL();
    }

    /// <summary>
    /// Stores two snapshots at once: the CDummy's position and its CBicho's position.
    /// </summary>
    public void Actualiza()
    {
        DescPosVisto.CopyFrom(pDummy.GetDescPos());
        DescPosBicho.CopyFrom(pDummy.GetBicho().GetDescPos_INSTANCE());
    }

    public Int32 Serialise(ISavRW _pRW)
    {
        pDummy = _pRW.savPtr(pDummy);
        DescPosVisto.Serialise(_pRW);
        DescPosBicho.Serialise(_pRW);
        return 0;
    }

    public void CopyFrom(TDummyVisto aSrc)
    {
        pDummy = aSrc.pDummy;
        DescPosVisto.CopyFrom(aSrc.DescPosVisto);
        DescPosBicho.CopyFrom(aSrc.DescPosBicho);
    }

    /// <summary>
    /// Same equality-only result as TBichoVisto.memcmp, checking the CDummy and both descriptors.
    /// </summary>
    public Int32 memcmp(TDummyVisto anOther)
    {
        if (pDummy != anOther.pDummy) { return -1; }
        if (DescPosVisto.memcmp(anOther.DescPosVisto) != 0) { return -1; }
        if (DescPosBicho.memcmp(anOther.DescPosBicho) != 0) { return -1; }
        return 0;
    }
}

#endregion

#region CPatrullaInfoBichoViendose
/// <summary>
/// Payload that carries both seen records and a state; the state enum has separate values for the
/// CBicho case and the CDummy case.
/// </summary>
public class TMsgDimeLoQueHaces
{
	public enum TEstado
	{
		ST_NINGUNO = 0,
		ST_APUNTANDO_BICHO,
		ST_APUNTANDO_DUMMY,
		ST_DISPARANDO_BICHO,
		ST_DISPARANDO_DUMMY,
		ST_HERIDO_BICHO,
		ST_HERIDO_DUMMY,
	};

	public TBichoVisto	BichoVisto = new TBichoVisto();
	public TDummyVisto	DummyVisto = new TDummyVisto();
    public TEstado	    Estado;
}

/// <summary>
/// Carries only a CBicho record, so its state enum has no separate CDummy values.
/// </summary>
public class TMsgTarget
{
	public enum TEstado
	{
		ST_NINGUNO = 0,
		ST_APUNTANDO,
		ST_DISPARANDO,
		ST_HERIDO,
	};

	public TBichoVisto	BichoVisto = new TBichoVisto();
	public TEstado	    Estado;
}


/// <summary>
/// Same layout as TMsgTarget, with ST_NULO as the zero state.
/// </summary>
public class TMsgQueHaces
{
	public enum TEstado
	{
		ST_NULO = 0,
		ST_APUNTANDO,
		ST_DISPARANDO,
		ST_HERIDO,
	};

	public TBichoVisto	BichoVisto = new TBichoVisto();
	public TEstado	    Estado;
}

#endregion

#region CPatrullaInfoBichoViendose
public class TMsgMeQuieroSentar
{
	public CBicho pBicho;
	public Int32	Error;
}
#endregion

#region TBichoDetras
public class TBichoDetras
{
	public CBicho	pBicho;
	public float	fOffsetX;
	public float	fOffsetY;
	public float	fDist2Ideal;

	/// <summary>
	/// Writes the reference, then both offsets and fDist2Ideal, in that order.
	/// </summary>
	public Int32 Serialise(ISavRW _pRW)
	{
		pBicho = _pRW.savPtr(pBicho);
		fOffsetX = _pRW.savType(fOffsetX);
		fOffsetY = _pRW.savType(fOffsetY);
		fDist2Ideal = _pRW.savType(fDist2Ideal);
		return 0;
	}
}
#endregion

// ------------------------------------------------------------------------------------------------------------------------
//                               TMiTSonLog   -->  Log para controlar los sonidos
// ------------------------------------------------------------------------------------------------------------------------
public class TMiTSonLog
{
    public uint uID;
    public uint uFli;
    public uint uTipoSonido;
    public float fRadio_2;
    public uint uTiempoRestante;
    public TDescriptorPosicion DescPos = new TDescriptorPosicion();
    public CBicho pBicho;       // El bicho que produjo el sonido

    /// <summary>
    /// Only uID and the references are set here; the other numeric fields start at zero anyway.
    /// </summary>
    public TMiTSonLog() 
    {   
        uID = 0;
        DescPos.pSector = null;
        pBicho = null;
    }

    // Constructores
    public static implicit operator TMiTSonLog(TSonLog SonLog)
    {
        // Lets a TSonLog be used wherever a TMiTSonLog is expected. Each conversion allocates a
        // new instance and puts Posicion and pSector into DescPos.
        TMiTSonLog aLog = new TMiTSonLog();

        aLog.uID = SonLog.uID;
        aLog.uFli = SonLog.uFli;
        aLog.uTipoSonido = SonLog.uTipoSonido;
        aLog.fRadio_2 = SonLog.fRadio_2;
        aLog.uTiempoRestante = SonLog.uTiempoRestante;
        aLog.DescPos.Posicion = SonLog.Posicion;
        aLog.DescPos.pSector = SonLog.pSector;
        aLog.pBicho = SonLog.pBicho;

        return aLog;
    }

    /// <summary>
    /// The descriptor is copied with CopyFrom, while the CBicho reference stays shared with the
    /// source.
    /// </summary>
    public void CopyFrom(TMiTSonLog SonLog) 
    {    
        uID = SonLog.uID;
        uFli = SonLog.uFli;
        uTipoSonido = SonLog.uTipoSonido;
        fRadio_2 = SonLog.fRadio_2;
        uTiempoRestante = SonLog.uTiempoRestante;
        DescPos.CopyFrom(SonLog.DescPos);
        pBicho = SonLog.pBicho;
    }

    /// <summary>
    /// Same mapping as the implicit conversion, but fills this instance in place instead of
    /// allocating a new one.
    /// </summary>
    public void Set(TSonLog aLog)
    {
        uID = aLog.uID;
        uFli = aLog.uFli;
        uTipoSonido = aLog.uTipoSonido;
        fRadio_2 = aLog.fRadio_2;
        uTiempoRestante = aLog.uTiempoRestante;
        DescPos.Posicion = aLog.Posicion;
        DescPos.pSector = aLog.pSector;
        pBicho = aLog.pBicho;
    }

    public TMiTSonLog Copy()
    {
        TMiTSonLog aCopy = new TMiTSonLog();
        aCopy.CopyFrom(this);
        return aCopy;
    }

    /// <summary>
    /// Clears every field, with the descriptor cleared through DP_NULL.
    /// </summary>
    public void Borra()
    {
        uID = 0;
        uFli = 0;
        uTipoSonido = 0;
        fRadio_2 = 0;
        uTiempoRestante = 0;
        pBicho = null;
        DescPos.DP_NULL();
    }

    public Int32 Serialise(ISavRW _pRW) 
    {    
	    uID = _pRW.savType(uID);
	    uFli = _pRW.savType(uFli);
	    uTipoSonido = _pRW.savType(uTipoSonido);
	    fRadio_2 = _pRW.savType(fRadio_2);
	    uTiempoRestante = _pRW.savType(uTiempoRestante);
        DescPos.Serialise(_pRW);
	    // The CBicho reference is serialised last, after the descriptor.
	    pBicho = _pRW.savPtr(pBicho);

        return 0;
    }
}

public class TPosTargetIntuida
{
	public  TPosTargetIntuida() 
	{
		BorraVars();
	}

	/// <summary>
	/// Keeps two snapshots of a target, one turn apart. Example for the same CBicho: calls in turns
	/// 10 and 11 leave the turn-10 position in DescPosAnterior and the turn-11 position in
	/// DescPosActual. If the next call comes in turn 13, the gap is 2, so both are set to the
	/// turn-13 position. A second call within turn 11 also copies the turn-11 position into
	/// DescPosAnterior. Switching to a different target resets both snapshots to that target's
	/// position.
	/// </summary>
	public void Intuye(CTargetVisto pTarget)
	{
		UInt32 uVueltaAct = (UInt32)Globals.g_pJuego.GetVueltaPartida();
		CBicho pBichoAEnemigo = pTarget.GetBichoAunqueSeaDummy();

		// uVueltaAct - uVuelta is unsigned, so a stored turn ahead of the current one wraps to a
		// large value and also restarts the history.
		if (pTarget.GetBichoAunqueSeaDummy() != pBicho || uVueltaAct - uVuelta > 1) // Si cambiamos de enemigo o pasaron muchas vueltas desde la última vez borro
		{
			DescPosAnterior.CopyFrom(pTarget.GetDescPos());		
		}
		else
		{
			DescPosAnterior.CopyFrom(DescPosActual);			// este sería el último que leí en el ciclo anterior
		}

		// The current position is only refreshed once per turn, so extra calls in the same turn for
		// the same target do not overwrite it.
		if (uVueltaAct != uVuelta || pBichoAEnemigo != pBicho)
		{
			DescPosActual.CopyFrom(pTarget.GetDescPos());
		}

		// Actualizo los flags
		uVuelta = uVueltaAct;
		// The targets are compared through GetBichoAunqueSeaDummy, so a CDummy and its CBicho
		// count as the same target.
		pBicho = pBichoAEnemigo;
	}

	public TDescriptorPosicion GetDescPosUltima()
	{
		return DescPosActual;
	}

	/// <summary>
	/// Builds a new descriptor on each call and never changes the stored snapshots.
	/// </summary>
	public TDescriptorPosicion GetDescPosIntuida()
    {
        TDescriptorPosicion IntuiPos = new TDescriptorPosicion();
	    IntuiPos.DP_NULL();

        // If either snapshot lacks a sector, nothing is extrapolated and the fallback below
        // returns the last position.
        if (DescPosActual.pSector != null
            && DescPosAnterior.pSector != null)
        {
		    // Si están en el mismo sector..
		    if (DescPosActual.pSector.GetIndiceEscenario() == DescPosAnterior.pSector.GetIndiceEscenario())
		    {
				TVector3 vMov = new TVector3();
			    // Obtengo el vector de movimiento y lo que más vale es en qué sector queda
			    GlobalMembers.SubVector(ref vMov, DescPosActual.Posicion, DescPosAnterior.Posicion);
                // Extrapolates from DescPosActual along vMov with the factor 20.0f.
                GlobalMembers.AddScaledVector(ref IntuiPos.Posicion, DescPosActual.Posicion, vMov, 20.0f);

                // Miramos si hay muros y lo guradamos en IntuiPos
                DescPosActual.pSector.GetMapa().TraceLineMoveConMovilidadYEsquivables(DescPosActual.Posicion, IntuiPos.Posicion,
														DescPosActual.pSector, TTipoMovilidad.TMOV_ALEMAN, ref IntuiPos.pSector, ref IntuiPos.Posicion, null, pBicho);
		    }
            else
            {
                // Guardamos el sector
                IntuiPos.CopyFrom(DescPosActual);
            }
        }

        // Covers every path that left no sector, including a trace that gave a null sector.
        if (IntuiPos.pSector == null)
        {
            IntuiPos.CopyFrom(DescPosActual);
        }

        return IntuiPos;
    }

	public Int32 Serialise(ISavRW _pRW)
	{
		pBicho = _pRW.savPtr(pBicho);
		DescPosActual.Serialise(_pRW);
		DescPosAnterior.Serialise(_pRW);
		// uVuelta is saved as well, so the turn-gap check still works after a load.
		uVuelta = _pRW.savType(uVuelta);

		return 0;
	}

	CBicho pBicho;
	TDescriptorPosicion DescPosActual = new TDescriptorPosicion();
	TDescriptorPosicion DescPosAnterior = new TDescriptorPosicion();
	/// <summary>
	/// Turn of the last Intuye call, compared with GetVueltaPartida to detect gaps.
	/// </summary>
	uint uVuelta;

	void BorraVars()
	{
		DescPosActual.DP_NULL();
		DescPosAnterior.DP_NULL();

		pBicho = null;
		uVuelta = 0;
	}
}

/// <summary>
/// SetAliado and GetAliadoADetener store and read one CBicho, and SetAliadoQueVoyADetener and
/// VaADetenerAAlguienYa store and read the other. None of them checks for null or for a value that
/// is already set.
/// </summary>
public class TPatrullaInfoAliadoDetener
{
	CBicho pAliadoADetener;
	CBicho pAliadoQueYaVasADetener;				// Para evitar que 2 aliados se asignen detenido al mismo

	public void BorraVars() 
	{
		pAliadoADetener = null;
		pAliadoQueYaVasADetener = null;
	}

	// Esta lo llama el que quiere detenerse
	public void SetAliado(CBicho _pBicho) { pAliadoADetener = _pBicho; }

	// Esta lo llama el que va a detener a otro
	public CBicho VaADetenerAAlguienYa() { return pAliadoQueYaVasADetener; }
	public void SetAliadoQueVoyADetener(CBicho _pBicho) { pAliadoQueYaVasADetener= _pBicho; }
	public CBicho GetAliadoADetener() { return pAliadoADetener;	}
}

#region CTargetVisto
/// <summary>
/// Holds one target, either a CBicho or a CDummy, each with its position snapshot, plus a flag for
/// being seen at short range. Every check tests the CBicho slot first, so that slot wins if both
/// are set.
/// </summary>
public class CTargetVisto : ISavRWSerialise
{
	public enum TTipoTarget
	{
		TARG_NINGUNO = 0,
		TARG_DUMMY,
		TARG_BICHO,
	};

	/// <summary>
	/// Copies both slots and the flag, so unlike Asigna(CTargetVisto) it also carries over an
	/// inactive slot.
	/// </summary>
	public void CopyFrom(CTargetVisto aSrc)
	{
		m_BichoVisto.CopyFrom(aSrc.m_BichoVisto);
		m_DummyVisto.CopyFrom(aSrc.m_DummyVisto);
		m_bVistoRangoCorto = aSrc.m_bVistoRangoCorto;
	}

	/// <summary>
	/// Equality only: -1 on any difference in the flag or either record, 0 otherwise.
	/// </summary>
	public Int32 memcmp(CTargetVisto anOther)
	{
		if (m_bVistoRangoCorto != anOther.m_bVistoRangoCorto) { return -1; }
		if (m_BichoVisto.memcmp(anOther.m_BichoVisto) != 0) { return -1; }
		if (m_DummyVisto.memcmp(anOther.m_DummyVisto) != 0) { return -1; }
		return 0;
	}

	public void reUse() { BorraVars(); } 

	// Para cuando se reusa de la cache

	//-----------------------
	// Constructores
	public CTargetVisto() { BorraVars(); }

	public CTargetVisto(CTargetVisto aSrc) { CopyFrom(aSrc); }

	public void Init() { BorraVars(); }
	public void Clear() { BorraVars(); }

	/// <summary>
	/// Every Asigna clears both slots and the short-range flag first (Init does this through
	/// BorraVars), so an earlier target of the other kind never remains. A null CBicho leaves the
	/// target empty and the flag false.
	/// </summary>
	public void Asigna(CBicho pBicho)
	{
		BorraVars();
		if (pBicho != null)
		{
			m_BichoVisto.pBicho = pBicho;
			m_BichoVisto.Actualiza();
		}
	}
	public void Asigna(CDummy pDummy)
	{
		Init();
		if (pDummy != null)
		{
			m_DummyVisto.pDummy = pDummy;
			m_DummyVisto.Actualiza();
		}
	}
	public void Asigna(CBicho pBicho, TDescriptorPosicion pDescPos)
	{
		BorraVars();
		if (pBicho != null)
		{
			m_BichoVisto.pBicho = pBicho;
			m_BichoVisto.DescPosVisto.CopyFrom(pDescPos);
		}
	}

	/// <summary>
	/// Needs pDummy.GetBicho() non-null, because that CBicho's current position is stored next to
	/// the given one.
	/// </summary>
	public void Asigna(CDummy pDummy, TDescriptorPosicion pDescPos)
	{
		Init();
		if (pDummy != null)
		{
			m_DummyVisto.pDummy = pDummy;
			m_DummyVisto.DescPosVisto.CopyFrom(pDescPos);

			// Guardo el sector que estaba viendo el que me esta dando pDescPos que es un bicho
			m_DummyVisto.DescPosBicho.CopyFrom(pDummy.GetBicho().GetDescPos_INSTANCE());
		}
	}

		// Consruye con un objeto que participa
	public void Asigna(TBichoVisto pBichoVisto)
	{
		// Copies the record as it is, even with a null CBicho, and the short-range flag stays
		// false.
		BorraVars();

		// OJO!!!!!!!!!!!!!!Solo funciona bien con TBichoVisto's , no hace nada con los demás
		m_BichoVisto.CopyFrom(pBichoVisto);
	}
	public void Asigna(TDummyVisto pDummyVisto)
	{
		// Copies the CDummy record with both of its snapshots; the short-range flag stays false.
		BorraVars();

		// OJO!!!!!!!!!!!!!!Solo funciona bien con TDummyVisto's , no hace nada con los demás
		m_DummyVisto.CopyFrom(pDummyVisto);
	}
	/// <summary>
	/// Copies only the source's active slot, the CBicho one if both are set, together with its
	/// short-range flag. An empty source leaves this target empty.
	/// </summary>
	public void Asigna(CTargetVisto pTargetVisto)
	{
		Init();
		if (pTargetVisto.EsBicho())
		{
			m_BichoVisto.pBicho = pTargetVisto.m_BichoVisto.pBicho;
			m_BichoVisto.DescPosVisto.CopyFrom(pTargetVisto.m_BichoVisto.DescPosVisto);
			m_bVistoRangoCorto = pTargetVisto.m_bVistoRangoCorto;
		}
		else if (pTargetVisto.EsDummy())
		{
			m_DummyVisto.pDummy = pTargetVisto.m_DummyVisto.pDummy;
			m_DummyVisto.DescPosVisto.CopyFrom(pTargetVisto.m_DummyVisto.DescPosVisto);
			m_DummyVisto.DescPosBicho.CopyFrom(pTargetVisto.m_DummyVisto.DescPosBicho);
			m_bVistoRangoCorto = pTargetVisto.m_bVistoRangoCorto;
		}
	}

	public void Asigna(TBichoViendose _pBichoViendose)
	{
		Init();
		if (_pBichoViendose != null)
		{
			CBicho pBicho = _pBichoViendose.pBicho;
			if (pBicho != null)
			{
				m_BichoVisto.pBicho = pBicho;
				m_BichoVisto.DescPosVisto.CopyFrom(_pBichoViendose.DescPos);
				// Unlike the CBicho and TBichoVisto overloads, this one takes the short-range flag
				// from the seen entry.
				m_bVistoRangoCorto = _pBichoViendose.bRangoCorto;
			}
		}
	}
	public void Asigna(TDummyViendose _pDummyViendose)
	{
		Init();
		if (_pDummyViendose != null)
		{
			CDummy pDummy = _pDummyViendose.pDummy;
			if (pDummy != null)
			{
				m_DummyVisto.pDummy = pDummy;
				m_DummyVisto.DescPosVisto.CopyFrom(_pDummyViendose.DescPos);
				// Needs the CDummy's CBicho to be non-null, since its current position is read
				// here.
				m_DummyVisto.DescPosBicho.CopyFrom(pDummy.GetBicho().GetDescPos_INSTANCE());
				m_bVistoRangoCorto = _pDummyViendose.bRangoCorto;
			}
		}
	}

	// Actualizo al target visto (copio la determinación actual del BichoVisto o DummyVisto)
	public void Actualiza()
	{
		// Refreshes only the active slot from the live object; an empty target is left as it is.
		if (EsBicho())
		{
			m_BichoVisto.Actualiza();
		}
		else if (EsDummy())
		{
			m_DummyVisto.Actualiza();
		}
	}

	// Si objetos están asignados
	public bool Asignado() { return (m_BichoVisto.GetBicho() != null || m_DummyVisto.GetDummy() != null); }
	public bool IsOk() { return true; }

	public void BorraVars()
	{
		m_BichoVisto.BorraVars();
		m_DummyVisto.BorraVars();

		m_bVistoRangoCorto = false;
	}

	// Tipo de objeto que tengo asignado
	public bool EsBicho() { return m_BichoVisto.pBicho != null; }
	public bool EsDummy() { return m_DummyVisto.pDummy != null; }

	public CBicho GetBicho() { return m_BichoVisto.pBicho; }
	public CDummy GetDummy() { return m_DummyVisto.pDummy; }
	/// <summary>
	/// For a CDummy target this returns the CBicho behind it, so callers can treat both kinds
	/// alike. It returns null when the target is empty.
	/// </summary>
	public CBicho GetBichoAunqueSeaDummy()
	{
		CBicho pBicho = null;
		if (EsBicho())
		{
			pBicho = GetBicho();
		}
		else if (EsDummy())
		{
			pBicho = GetDummy().GetBicho();
		}
		return pBicho;
	}

	// Devuelve tipo de target
	public TTipoTarget GetTipo()
	{
		if (m_BichoVisto.pBicho != null)
			return TTipoTarget.TARG_BICHO;
		else if (m_DummyVisto.pDummy != null)
			return TTipoTarget.TARG_DUMMY;
		else	// si no es nada, está limpio; no apunta a nada
			return TTipoTarget.TARG_NINGUNO;
	}

	public TBichoVisto GetpBichoVisto() { return m_BichoVisto; }
	public TDummyVisto GetpDummyVisto() { return m_DummyVisto; }
	public TBichoVisto GetBichoVisto() { return m_BichoVisto; }
	public TDummyVisto GetDummyVisto() { return m_DummyVisto; }

	// Devuelven el DescPos del que estoy viendo (Aunque esté mirando un dummy devuelve el DescPos del bicho objetivo)
	public TDescriptorPosicion GetpDescPos()
	{
		// Any target that is not a CBicho, including an empty one, gets the CDummy slot's seen
		// descriptor, which is the CDummy's own position and not its CBicho's.
		if (!EsBicho())
		{
			return m_DummyVisto.GetpDescPosVisto();
		}
		else
		{
			return m_BichoVisto.GetpDescPosVisto();
		}
	}
	public TDescriptorPosicion GetDescPos()
	{
		return GetpDescPos();
	}

	// Devuelven el DescPos del bicho que estoy viendo exáctamente, si estoy mirando un dummy me devuelve el sector del bicho nó el del dummy
	public TDescriptorPosicion GetpDescPosBicho()
	{
		// For a CDummy this returns the CBicho snapshot stored beside it; an empty target gets the
		// cleared CDummy descriptor.
		if (!EsBicho())
		{
			return m_DummyVisto.GetpDescPosBicho();
		}
		else
		{
			return m_BichoVisto.GetpDescPosVisto();
		}
	}
	public TDescriptorPosicion GetDescPosBicho()
	{
		return GetpDescPosBicho();
	}

	// Devuelve el escenario del target: Sacado del DescPosVisto
	public Int32 GetEscenario()
	{
		// Gives -1 for an empty target. An assigned target must have a non-null sector in its seen
		// descriptor.
		Int32 lEscenario = -1;
		if (EsBicho())
		{
			lEscenario = m_BichoVisto.DescPosVisto.pSector.GetIndiceEscenario();
		}
		else if (EsDummy())
		{
			lEscenario = m_DummyVisto.DescPosVisto.pSector.GetIndiceEscenario();
		}
		return lEscenario;
	}

	public bool VistoEnRangoCorto() { return m_bVistoRangoCorto; }

	// operator==
	public static bool operator==(CTargetVisto o1, CTargetVisto o2)
	{
		// Two nulls are equal and a null against a non-null is not; otherwise Equals decides.
		if (o1 is null) { return o2 is null ; }
		return o1.Equals(o2);
	}

	public static bool operator!=(CTargetVisto o1, CTargetVisto o2)
	{
		return !(o1 == o2);
	}

	// Equals
	public override bool Equals(object o)
	{
		// Equality looks only at which CBicho or CDummy is referenced, never at positions or the
		// short-range flag. An empty target equals only another empty one, and a CDummy target
		// never equals a CBicho target.
		CTargetVisto b = o as CTargetVisto;
		if (!(b is null)) 
		{
			if (EsBicho())
			{
				return GetBicho() == b.GetBicho();
			}
			else if (EsDummy())
			{
				return GetDummy() == b.GetDummy();
			}
            else
            {
                // Estoy vacío
                return !b.Asignado();
            }
		}
		return false;
	}

	// GetHashCode()
	public override Int32 GetHashCode()
	{
		return base.GetHashCode();
	}

	// Serializacion
	public Int32 Serialise(ISavRW _pRW)
	{
		// Both slots are always written, active or not, followed by the flag.
		m_BichoVisto.Serialise(_pRW);
		m_DummyVisto.Serialise(_pRW);
		m_bVistoRangoCorto = _pRW.savType(m_bVistoRangoCorto);
		return 0;
	}

	// Data Members Privados
	TBichoVisto m_BichoVisto = new TBichoVisto();
	TDummyVisto m_DummyVisto = new TDummyVisto();
	bool m_bVistoRangoCorto;
}
#endregion
