/*
 * Holds named escape positions inside the map, loaded from configuration in two steps. Init
 * collects the names listed under the POSICIONES key. PostInit uses the world's position bank to
 * turn each name into a CPosicion, drops names the bank does not know, and empties the name list.
 * After that, lookups and Serialise work only on the resolved positions.
 */
using UnityEngine;

/// <summary>
/// Holds one position name between Init and PostInit.
/// </summary>
public class TPosicionHuida
{
	public string Nombre;

	public int Serialise(ISavRW _pRW)
	{
		this.Nombre = _pRW.savStandardSerialise(this.Nombre);
		return 0;
	}
}

public class CGestorPuntosHuidaDentroDelMapa : ISavRWSerialise
{
	private bool m_bOk;

	private CLinkedListPtrIterator<TPosicionHuida> m_TPosicionHuida_Iter = new CLinkedListPtrIterator<TPosicionHuida>();

	private CLinkedListPtrIterator<CPosicion> m_CPosicion_Iter = new CLinkedListPtrIterator<CPosicion>();

	private CLinkedListPtr<TPosicionHuida> m_ListaTokensPosiciones = new CLinkedListPtr<TPosicionHuida>();

	private CLinkedListPtr<CPosicion> m_ListaPosiciones = new CLinkedListPtr<CPosicion>();

	public CGestorPuntosHuidaDentroDelMapa()
	{
		this.m_bOk = false;
	}

	public int Init(CMsb pMsbGestor)
	{
		int result = 0;
		this.BorraVars();
		if (pMsbGestor != null)
		{
			CMsb cMsb = pMsbGestor.FindKey("POSICIONES");
			if (cMsb != null)
			{
				// Each indexed child gives one name. A null child sets the error result, but the
				// loop goes on with the remaining children.
				for (int i = 0; i < cMsb.GetNumIndexed(); i++)
				{
					CMsb cMsbPosicion = cMsb.GetByIndex(i);
					if (cMsbPosicion != null)
					{
						TPosicionHuida tposicionHuida = new TPosicionHuida();
						if (tposicionHuida != null)
						{
							tposicionHuida.Nombre = cMsbPosicion.GetStr();
							this.m_ListaTokensPosiciones.Inserta(tposicionHuida);
						}
						else
						{
							result = 1;
						}
					}
					else
					{
						result = 1;
					}
				}
			}
			else
			{
				result = 1;
			}
		}
		else
		{
			result = 1;
		}
		// m_bOk is set only when no step failed, so End releases nothing after a failed Init.
		if (result == 0)
		{
			this.m_bOk = true;
		}
		return result;
	}

	public void PostInit()
	{
		this.m_TPosicionHuida_Iter.Set(this.m_ListaTokensPosiciones, true);
		while (!this.m_TPosicionHuida_Iter.IsAtEnd)
		{
			TPosicionHuida tposicionHuida = (TPosicionHuida)this.m_TPosicionHuida_Iter;
			CPosicion posicionByName = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName(tposicionHuida.Nombre);
			// Unknown names are skipped without error, so GetNumPosiciones can be lower than the
			// number of configured names.
			if (posicionByName != null)
			{
				this.m_ListaPosiciones.Inserta(posicionByName);
			}
			this.m_TPosicionHuida_Iter++;
		}
		this.m_TPosicionHuida_Iter.End();
		// Once the names are resolved they are not needed, and only m_ListaPosiciones holds data
		// from here on.
		this.BorraListaTokensPosiciones();
	}

	public void End()
	{
		bool bOk = this.m_bOk;
		if (bOk)
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	public void BorraVars()
	{
	}

	public void LiberaVars()
	{
		this.BorraListaPosiciones();
	}

	public CLinkedListPtr<CPosicion> GetPosiciones()
	{
		return this.m_ListaPosiciones;
	}

	public CPosicion GetPosicion(string NombrePosicion)
	{
		// The iterator is a shared field that Set resets on every call.
		this.m_CPosicion_Iter.Set(this.m_ListaPosiciones, true);
		bool encontrado = false;
		CPosicion result = null;
		while (!this.m_CPosicion_Iter.IsAtEnd && !encontrado)
		{
			CPosicion cposicion = (CPosicion)this.m_CPosicion_Iter;
			// Names are compared case-insensitively with stricmp, and null entries are passed
			// over. The first match ends the loop; with no match the result stays null.
			if (cposicion != null && Base.stricmp(cposicion.GetNombre(), NombrePosicion) == 0)
			{
				result = cposicion;
				encontrado = true;
			}
			this.m_CPosicion_Iter++;
		}
		this.m_CPosicion_Iter.End();
		return result;
	}

	public int GetNumPosiciones()
	{
		return (int)this.m_ListaPosiciones.Cuenta();
	}

	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		this.m_bOk = _pRW.savType(this.m_bOk);
		bool bOk = this.m_bOk;
		if (bOk)
		{
			// Only the resolved positions are stored, as pointers. The name list is not saved
			// because PostInit has already emptied it.
			_pRW.SavSerialisePtrList(this.m_ListaPosiciones);
		}
		return 0;
	}

	private void BorraListaTokensPosiciones()
	{
		this.m_TPosicionHuida_Iter.Set(this.m_ListaTokensPosiciones, true);
		while (!this.m_TPosicionHuida_Iter.IsAtEnd)
		{
			// The loop only ends if BorraAct moves the iterator past the removed entry, so it runs
			// until the list is empty.
			this.m_TPosicionHuida_Iter.BorraAct();
		}
		this.m_TPosicionHuida_Iter.End();
	}

	private void BorraListaPosiciones()
	{
		this.m_CPosicion_Iter.Set(this.m_ListaPosiciones, true);
		while (!this.m_CPosicion_Iter.IsAtEnd)
		{
			this.m_CPosicion_Iter.BorraAct();
		}
		this.m_CPosicion_Iter.End();
	}
}
