/*
 * A saved record of an edge index with a float parameter and a usage flag; new instances start
 * unused.
 */
using UnityEngine;

public class TAristaCambioTipoMovimiento : ISavRWSerialise
{
    public uint uArista;
    public float fLambda;
    public bool bUsado;

    public int Serialise(ISavRW _pRW) {
        uArista = _pRW.savType(uArista);
        fLambda = _pRW.savType(fLambda);
        bUsado = _pRW.savType(bUsado);
        return Base.RET_OK;
    }
    public TAristaCambioTipoMovimiento() {
        bUsado = false;
    }
}
