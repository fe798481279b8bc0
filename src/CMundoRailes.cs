/*
 * Holds an array of CSistemaRailes with a separate count and an m_bOk flag. Init first calls End,
 * so it can run again; it then clears the fields, resets the UtilRailes iteration counter and
 * marks the object ready. InitListaSistemas sizes the array, while the getters and index lookup
 * search it linearly. CreaGruposAristasManiobrables acts only while the object is ready.
 */
using UnityEngine;

public class CMundoRailes
{
	//--------------------------------------------------------------------
	// Constructora
	//--------------------------------------------------------------------
	public CMundoRailes()
	{
		m_bOk = false;
	}

	//--------------------------------------------------------------------
	// Inicialización y Final
	//--------------------------------------------------------------------
	public int Init()
	{
		// Por si ya estaba usado
		End();
	
		// Borramos Variables
		BorraVars();

		//Inicializa las iteraciones
		UtilRailes.RAILUT_ResetNumIteration();

		// Nothing in Init can fail, so it always returns RET_OK.
		int iRes = Base.RET_OK;

		// Hemos Acabado
		m_bOk = true;

		return iRes;
	}

	//--------------------------------------------------------------------
	public void End()
	{
		// Releasing happens only when the object is ready, so calling End twice is harmless.
		if( IsOk() )
		{
			// Liberamos Recursos
			LiberaVars();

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
	// Sistemas de Railes
	//--------------------------------------------------------------------
	public uint		GetNumSistemasDeRailes()
	{
		return m_uNumDeSistemasDeRailes;
	}

	//--------------------------------------------------------------------
	public CSistemaRailes GetSistemaRailes( uint i )
	{
		// No range check: an index at or past the array length throws.
		return m_paSistemasDeRailes[i];
	}
	//--------------------------------------------------------------------
	public CSistemaRailes GetSistemaRailesByEscenario( int i )
	{
		// Returns the first system whose GetEscenario equals i, or null when none matches or no
		// systems exist.
		CSistemaRailes pSys = null;
		bool bEncontrado = false;
		for(uint uIndice=0; uIndice<m_uNumDeSistemasDeRailes && !bEncontrado; ++uIndice )
		{
			bEncontrado = m_paSistemasDeRailes[uIndice].GetEscenario() == i;
			if( bEncontrado )
				pSys = m_paSistemasDeRailes[uIndice];
			
		}
		return pSys;
	}

	//--------------------------------------------------------------------
	// Métodos Privados
	//--------------------------------------------------------------------
	private void BorraVars()
	{
		m_uNumDeSistemasDeRailes = 0;
		m_paSistemasDeRailes = null;
		
	}

	//--------------------------------------------------------------------
	private void LiberaVars()
	{
		// Only the array reference is dropped; m_uNumDeSistemasDeRailes keeps its value.
		m_paSistemasDeRailes = null;

	}

	//--------------------------------------------------------------------
	public int InitListaSistemas(uint uNumSys)
	{
		// Any earlier array is discarded first. Zero systems also returns RET_OK, with a null
		// array and a count of 0; the count is set only once the array exists.
		int iRET = Base.RET_FAIL;

		ClearListaSistemas();

		if(uNumSys != 0)
		{
			m_paSistemasDeRailes = Arrays.NewArray<CSistemaRailes>(uNumSys);

			if(m_paSistemasDeRailes != null)
			{
				m_uNumDeSistemasDeRailes = uNumSys;

				iRET = Base.RET_OK;
			}
		}
		else
			iRET = Base.RET_OK;

		return iRET;
	}

    public int GetIndiceSistemaRailes(CSistemaRailes pSistema)
    {
        // Compares references and returns the first matching position, or -1 when the system is
        // not in the array.
        int retValue = -1;
        bool exit = false;

        for (uint i = 0; !exit && i < m_uNumDeSistemasDeRailes; ++i)
        {
            exit = pSistema == m_paSistemasDeRailes[i];
            if (exit) retValue = (int)i;
        }

        return retValue;
    }

    public void ClearListaSistemas()
    {
        m_paSistemasDeRailes = null;
		m_uNumDeSistemasDeRailes = 0;
	}

	public void CreaGruposAristasManiobrables()
	{
		if (IsOk( ))
		{
			// Skipped entirely while not ready, and every slot up to the count is assumed to hold
			// a system.
			for (uint i = 0; i < m_uNumDeSistemasDeRailes; ++i)
			{
				m_paSistemasDeRailes[i].CreaGruposAristasManiobrables();
			}
		}
	}

	//--------------------------------------------------------------------
	// Atributos
	//--------------------------------------------------------------------

	bool			m_bOk;					// Flag de funcionamiento correcto
	uint			m_uNumDeSistemasDeRailes;
	// Array de Sistemas de Railes
	CSistemaRailes[]	m_paSistemasDeRailes;	

};
