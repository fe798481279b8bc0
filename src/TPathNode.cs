/*
 * Holds one step of a path: a type tag, the owning sector, index parameters whose meaning depends
 * on the type, and an optional change of movement with its source point. Clear puts every field
 * into an unset state and CopyFrom copies each field across. Serialise hands a subset of the
 * fields to a save reader/writer and keeps what it returns.
 */
using System;

public class TPathNode
{
    public enum TTipoNodo { NODO_SECTOR, NODO_SECTOR_AUTOTRANSFERIDO, NODO_ESCALA, NODO_ACCESO_ESCALA, NODO_TRANSFER, NODO_PUERTA_SECTOR, NODO_BARRA, NODO_VALLA,
                            NODO_ENCARAMARSE, NODO_ACANTILADO, NODO_OBJETIVO_ATAQUE };
    public enum TTipoCambio { CHNG_NADAR, CHNG_ZAMBULLIMIENTO, CHNG_ANDAR, CHNG_AGACHA, CHNG_DEPIE }

    /// <summary>
    /// Selects how nParam, nLinkParam and nLinkSubParam are to be read, per the notes beside them.
    /// </summary>
    public TPathNode.TTipoNodo enmType;
    public TSector pOwnerSector;
    public UInt32 uIdCjtoTramos;
    public UInt32 nParam;                   // Es el m_uiCjtoSubTramoIndex en barra o barrote o valla o link, para valla aux el primer param, acantilado/paredEscalable n el 0 transf/puertaEntradaSector cjtando en el 1
    public UInt32 nLinkParam;               // destinPrimerTramo en  barra o barrote o valla o link
    public Int32 nLinkSubParam;             // destinSubtramo en  barra o barrote o valla o link
    public UInt32 uIndex;

    // Un membrecito marrano
    public Boolean bHayCambio;
    public TTipoCambio enmTipoCambio;
    public TVector3 vec3PuntoCambioSrc;

    public TPathNode()
    {
        Clear();
    }

    /// <summary>
    /// True for both the plain and the auto-transferred sector kinds; IsSectorSimple and
    /// IsSectorAutoTransfer tell them apart.
    /// </summary>
    public Boolean IsSector()
    {
        return ((enmType == TTipoNodo.NODO_SECTOR) || (enmType == TTipoNodo.NODO_SECTOR_AUTOTRANSFERIDO));
    }

    public Boolean IsSectorAutoTransfer()
    {
        return (enmType == TTipoNodo.NODO_SECTOR_AUTOTRANSFERIDO);
    }

    public Boolean IsSectorSimple()
    {
        return (enmType == TTipoNodo.NODO_SECTOR);
    }

    public Boolean IsEscala()
    {
        return (enmType == TTipoNodo.NODO_ESCALA);
    }
    public Boolean IsAccesoEscala()
    {
        return (enmType == TTipoNodo.NODO_ACCESO_ESCALA);
    }
    public Boolean IsTransfer()
    {
        return (enmType == TTipoNodo.NODO_TRANSFER);
    }
    public Boolean IsBarra()
    {
        return (enmType == TTipoNodo.NODO_BARRA);
    }

    public Boolean IsValla()
    {
        return (enmType == TTipoNodo.NODO_VALLA);
    }

    public Boolean IsParedEncaramable()
    {
        return (enmType == TTipoNodo.NODO_ENCARAMARSE);
    }

    public Boolean IsPuertaSector()
    {
        return (enmType == TTipoNodo.NODO_PUERTA_SECTOR);
    }

    public Boolean IsParedAcantilado()
    {
        return (enmType == TTipoNodo.NODO_ACANTILADO);
    }

    public void Clear()
    {
        enmType = TTipoNodo.NODO_SECTOR;
        pOwnerSector = null;
        // MaxValue in the unsigned fields and -1 in the signed one mark these indices as unset.
        uIdCjtoTramos = UInt32.MaxValue;
        nParam = UInt32.MaxValue;
        nLinkParam = UInt32.MaxValue;
        nLinkSubParam = -1;
        uIndex = 0;

        bHayCambio = false;
        // With no change pending, the kind defaults to walking and the point to the origin.
        enmTipoCambio = TTipoCambio.CHNG_ANDAR;
        GlobalMembers.SetVector(ref vec3PuntoCambioSrc, 0.0f, 0.0f, 0.0f);
    }

    public void CopyFrom(TPathNode aSrc)
    {
        enmType = aSrc.enmType;
        pOwnerSector = aSrc.pOwnerSector;
        uIdCjtoTramos = aSrc.uIdCjtoTramos;
        nParam = aSrc.nParam;
        nLinkParam = aSrc.nLinkParam;
        nLinkSubParam = aSrc.nLinkSubParam;
        uIndex = aSrc.uIndex;

        bHayCambio = aSrc.bHayCambio;
        enmTipoCambio = aSrc.enmTipoCambio;
        vec3PuntoCambioSrc = aSrc.vec3PuntoCambioSrc;
    }

    public Int32 Serialise(ISavRW _pRW)
    {
        // Enums go through as single bytes, which holds while each enum has fewer than 256 members
        // (11 and 5 here). uIdCjtoTramos, nLinkSubParam and uIndex are not passed, so they keep
        // the values the node already had.
        enmType = (TTipoNodo)(_pRW.savType((Byte)enmType));
        pOwnerSector = _pRW.savPtr(pOwnerSector);
        nParam = _pRW.savType(nParam);
        nLinkParam = _pRW.savType(nLinkParam);

        bHayCambio = _pRW.savType(bHayCambio);
        enmTipoCambio = (TTipoCambio)(_pRW.savType((Byte)enmTipoCambio));
        vec3PuntoCambioSrc = _pRW.savType(vec3PuntoCambioSrc);

        return 0;
    }
}
