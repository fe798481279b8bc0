/*
 * Keeps a list of escape points, each a world position with an optional sector, read from
 * configuration by Init. Each call to GetPuntosHuida rotates the list by one before returning it,
 * so the first point changes from call to call. Serialise stores only the ready flag, not the
 * points.
 */
using UnityEngine;

public class CGestorPuntosHuidaDisimulo
{
	private bool m_bOk;

	private CLinkedListPtrIterator<TDescriptorPosicion> m_TDescriptorPosicion_Iter = new CLinkedListPtrIterator<TDescriptorPosicion>();

	private CLinkedListPtr<TDescriptorPosicion> m_ListaPuntosHuida = new CLinkedListPtr<TDescriptorPosicion>();

	public CGestorPuntosHuidaDisimulo()
	{
		this.m_bOk = false;
	}

	public int Init(CMsb pMsbListaPuntos)
	{
		int result = 0;
		if (pMsbListaPuntos != null)
		{
			this.m_bOk = true;
			// Null children are skipped without error; only a null list makes Init return 1.
			for (int i = 0; i < pMsbListaPuntos.GetNumIndexed(); i++)
			{
				CMsb cMsbPunto = pMsbListaPuntos.GetByIndex(i);
				TDescriptorPosicion descPosPunto = new TDescriptorPosicion();
				// A point without an XYZ key stays at zero, and one without an ESC name keeps a
				// null sector.
				descPosPunto.Posicion = TVector3.Zero;
				descPosPunto.pSector = null;
				if (cMsbPunto != null)
				{
					cMsbPunto.FindKeyedVector3("XYZ", ref descPosPunto.Posicion);
					string text = cMsbPunto.FindKeyedStr("ESC", "");
					if (text.Length > 0)
					{
						// The ESC name picks the scenario map, and the point's 3D sector on that
						// map is stored with it.
						int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(text);
						descPosPunto.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa(idEscenarioMundoVisualByName).FindSector3D(descPosPunto.Posicion);
					}
					this.m_ListaPuntosHuida.Inserta(descPosPunto);
				}
			}
		}
		else
		{
			result = 1;
		}
		return result;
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
		this.BorraListaPuntosHuida();
	}

	public CLinkedListPtr<TDescriptorPosicion> GetPuntosHuida()
	{
		this.CiclaLista();
		return this.m_ListaPuntosHuida;
	}

	public int GetNumPuntosHuida()
	{
		return (int)this.m_ListaPuntosHuida.Cuenta();
	}

	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		this.m_bOk = _pRW.savType(this.m_bOk);
		return 0;
	}

	private void BorraListaPuntosHuida()
	{
		this.m_TDescriptorPosicion_Iter.Set(this.m_ListaPuntosHuida, true);
		while (!this.m_TDescriptorPosicion_Iter.IsAtEnd)
		{
			this.m_TDescriptorPosicion_Iter.BorraAct();
		}
		this.m_TDescriptorPosicion_Iter.End();
	}

	private void CiclaLista()
	{
		TDescriptorPosicion pPtr = null;
		// Moving the first element to the end Cuenta()-1 times brings the last element to the
		// front: [A,B,C] becomes [B,C,A] and then [C,A,B]. Lists with zero or one element are left
		// unchanged.
		for (uint i = 1u; i < this.m_ListaPuntosHuida.Cuenta(); i += 1u)
		{
			this.m_ListaPuntosHuida.SacaPrimero(ref pPtr);
			this.m_ListaPuntosHuida.InsUltimo(pPtr);
		}
	}
}
