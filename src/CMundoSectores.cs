/*
 * Wraps the game's CMapa array with its count and an m_bOk flag. Init either adopts the caller's
 * array or allocates one of nulls, then stamps each non-null map's m_mapIndex with its position.
 * GetIndiceMapa reads that stamp back instead of searching.
 */
using System;

public class CMundoSectores
{
	//--------------------------------------------------------------------
	// Constructora
	//--------------------------------------------------------------------
	public CMundoSectores()
	{
		m_bOk = false;
		m_paMapas	= null;
		m_uNumMapas	= 0;

	}

	//--------------------------------------------------------------------
	// Inicialización y Final
	//--------------------------------------------------------------------
	public int Init(uint uNumMapas, CMapa[] paMapas)
	{
		int iRES = Base.RET_FAIL;
		// Numero de sectores
		m_uNumMapas = uNumMapas;

		// With a null argument, an array of m_uNumMapas empty slots is created; otherwise the
		// caller's array is used as is, and its Length is not checked against uNumMapas.
		if (paMapas== null)
		{
			// Array de Mapas
			m_paMapas	= new CMapa[m_uNumMapas];
		}
		else
		{
			m_paMapas = paMapas;
		}

		// Each non-null map learns its own slot, so a map at position 2 ends with m_mapIndex 2;
		// null slots are skipped.
		for (int i = 0; i < m_paMapas.Length; ++i)
			if (m_paMapas[i] != null)
				m_paMapas[i].m_mapIndex = i;

		// Todo Correcto
		if( m_paMapas != null )
			m_bOk = true;

		// m_paMapas is never null at this point, so Init ends with RET_OK.
		if( !IsOk() )
			iRES = Base.RET_FAIL;
		else
			iRES = Base.RET_OK;
		

		return iRES;
}

	//--------------------------------------------------------------------
	public void End()
	{		
		if( IsOk() )
		{
			m_paMapas = null;
			// Ya no estamos Ok
			m_bOk = false;				
		}
	}

	//--------------------------------------------------------------------
	public bool IsOk()
	{
		return m_bOk;
	}

	//--------------------------------------------------------------------
	// Sistemas de Sectores
	//--------------------------------------------------------------------
	public uint		GetNumMapas()
	{
		return m_uNumMapas;
	}

	//--------------------------------------------------------------------
	public CMapa GetMapa( uint uIndice )
	{
		return m_paMapas[uIndice];
	}
	/// <summary>
	/// Same lookup with a signed index; neither overload checks the range.
	/// </summary>
	public CMapa GetMapa( int uIndice )
	{
		return m_paMapas[uIndice];
	}
//--------------------------------------------------------------------
	public int GetIndiceMapa( CMapa pMapa )
	{
		// Reads the stamp set by Init rather than searching, so a map that never passed through
		// Init returns whatever m_mapIndex already holds.
		return pMapa.m_mapIndex;
	}

	//--------------------------------------------------------------------
	// Atributos
	//--------------------------------------------------------------------

	bool					m_bOk;					// Flag de funcionamiento correcto
		
	CMapa[]					m_paMapas;				// array de mapas del juego

	uint					m_uNumMapas;			// numero de mapas del array
};
