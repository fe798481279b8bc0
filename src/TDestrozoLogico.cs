/*
 * Holds one logical destruction record: its code, the scenario ids it covers, and the world
 * sectors, facades and doors it affects. Serialise saves or loads these in a fixed field order.
 */
using UnityEngine;

public class TDestrozoLogico : ISavRWSerialise
{
    // Miembros.
    public uint uFliDestrozo;
    /// <summary>
    /// The Destroza loops index aEscenarios from 0 to nEscenarios - 1, so the count must match the
    /// array length.
    /// </summary>
    public uint nEscenarios;
    public int[] aEscenarios;
    public CLinkedListPtr<TSector> ListaSectores = new CLinkedListPtr<TSector>();
    public CLinkedListPtr<CFachada> ListaFachadas = new CLinkedListPtr<CFachada>();
    public CLinkedListPtr<CBicho> ListaPuertasActivables = new CLinkedListPtr<CBicho>();

    public TDestrozoLogico()
    {
        aEscenarios = null;
        nEscenarios = 0;
    }
    
	public int Serialise(ISavRW _pRW)
    {
		uFliDestrozo = _pRW.savType(uFliDestrozo);
		nEscenarios = _pRW.savType(nEscenarios);
		aEscenarios = _pRW.savStandardSerialise(aEscenarios);
		_pRW.SavSerialisePtrList(ListaSectores);
		_pRW.SavSerialisePtrList(ListaFachadas);
		_pRW.SavSerialisePtrList(ListaPuertasActivables);
		return 0;
	}
}
