/*
 * Holds a reference to either a creature (CBicho) or a special collision volume (TVolColEspecial),
 * and answers scenario, position, sector, angle and collision-volume queries by forwarding them to
 * whichever one is set. Each Init overload clears both fields before setting one, so after Init at
 * most one is set, while ClonaDesdeOtro and CopyFrom copy both fields as they stand. For a volume,
 * the "Cercano" getters and GetEscenario fall back from pSector to pSectorSecundario. Serialise
 * stores nothing, and when reading it leaves the holder empty.
 */
using Debug = UnityEngine.Debug;

// Representa, para volumenes de colisión, bichos, o volumenes de colis especiales.
public class TAlgoEsquivable
{
    private CBicho pBicho;
    private TVolColEspecial pVolColEspecial;

    ////////////////////////////////////////////////////////////////////////////////////////////////
    ///
    /// INIT
    /// 
    ////////////////////////////////////////////////////////////////////////////////////////////////
    public TAlgoEsquivable() { pBicho = null; pVolColEspecial = null; }

    public void Init() { pBicho = null; pVolColEspecial = null; }
    public void Init( CBicho _pBicho) { pBicho = _pBicho; pVolColEspecial = null; }
    public void Init( TVolColEspecial _pVolCol) { pVolColEspecial = _pVolCol; pBicho = null; }
    /// <summary>
    /// Clears both fields, then calls the matching one-argument overload, checking the creature
    /// first. An empty source leaves this holder empty.
    /// </summary>
    public void Init( TAlgoEsquivable _esq)
    {
	    pBicho = null;
	    pVolColEspecial = null;
        if (_esq.EsUnBicho()) {  Init(_esq.GetBicho()); }
        else if (_esq.EsUnVolEspecial()) {  Init(_esq.GetVolEspecial()); }
    }

    /// <summary>
    /// Exact negation of EstaVacio.
    /// </summary>
    public bool IsOk() { return pBicho != null || pVolColEspecial != null; }
    public bool EsIgualQue( TAlgoEsquivable _Otro)
    {
        // Compares references, not positions. Two empty holders are equal, and a creature holder
        // never equals a volume holder.
        return ((GetBicho() == _Otro.GetBicho()) && (GetVolEspecial() == _Otro.GetVolEspecial()));
    }
    

    ////////////////////////////////////////////////////////////////////////////////////////////////
    ///
    /// METODOS CONSTRUCTIVOS
    /// 
    ////////////////////////////////////////////////////////////////////////////////////////////////
    public bool EstaVacio() { return pBicho == null && pVolColEspecial == null; }
   
    public void ClonaDesdeOtro(TAlgoEsquivable Otro)
    {
        pBicho = Otro.pBicho;
	    pVolColEspecial = Otro.pVolColEspecial;
    }


    ////////////////////////////////////////////////////////////////////////////////////////////////
    ///
    /// METODOS GET
    /// 
    ////////////////////////////////////////////////////////////////////////////////////////////////

    public bool EsUnBicho() { return pBicho != null; }
    public bool EsUnVolEspecial() { return pVolColEspecial != null; }

    public CBicho GetBicho() { return pBicho; }
    public TVolColEspecial GetVolEspecial() { return pVolColEspecial; }

    /// <summary>
    /// Assumes the holder is not empty: with no creature it reads the volume without a null check.
    /// The secondary sector's scenario is used only when the volume's primary sector is null.
    /// </summary>
    public int GetEscenario()
    {
        return (pBicho != null)
            ? pBicho.m_nEscenario
            : ((pVolColEspecial.pSector == null)
                ? pVolColEspecial.pSectorSecundario.GetIndiceEscenario()
                : pVolColEspecial.pSector.GetIndiceEscenario());
    }

    // Devuelve Posicion
    public TVector3 GetPosicion() { return (pBicho != null) ? pBicho.m_DescPos.Posicion : pVolColEspecial.vPos; }

    /// <summary>
    /// Unlike GetSectorCercano, this returns only the volume's primary sector, so it gives null
    /// when that sector is unset.
    /// </summary>
    public TSector GetSector() { return (pBicho != null) ? pBicho.GetSector() : ((pVolColEspecial != null) ? pVolColEspecial.pSector : null); }
    
	// Devuelve Posicion 
    public TVector3 GetPosicionCercana() { return (pBicho != null) ? pBicho.m_DescPos.Posicion : ((pVolColEspecial.pSector != null) ? pVolColEspecial.vPos : pVolColEspecial.vPosSecundaria); }
    
    // Devuelve el sector
    public TSector GetSectorCercano() { return (pBicho != null) ? pBicho.GetSector() : ((pVolColEspecial == null) ? null : ((pVolColEspecial.pSector != null) ? pVolColEspecial.pSector : pVolColEspecial.pSectorSecundario)); }

    // Devuelve el angulo
    public TAngulo GetAngulo() { return (pBicho != null) ? pBicho.GetAngulo() : pVolColEspecial.tAng; }

    // Devuelve el volumen de colision
    public CVolColision GetVolColision() { return (pBicho != null) ? pBicho.GetVolColision() : ((pVolColEspecial == null) ? null : pVolColEspecial.pVolCol); }

    public int Serialise(ISavRW _pRW)
    {
	    // Nothing is written or read, and the result is always 0. On load both references are
	    // cleared, so the holder comes back empty until it is set again.
	    if (_pRW.IsReading())
	    {
		    pBicho = null;
		    pVolColEspecial = null;
	    }

	    return 0;
    }
    /// <summary>
    /// Same field copy as ClonaDesdeOtro: the referenced objects are shared, not duplicated.
    /// </summary>
    public void CopyFrom(TAlgoEsquivable aSrc)
    {
	    pBicho = aSrc.pBicho;
	    pVolColEspecial = aSrc.pVolColEspecial;
    }
};
