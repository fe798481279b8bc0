using UnityEngine;

public class CGestorGruposAliados
{
  /// <summary>
  /// Groups are indexed 0..8; no method checks the index, so callers must keep iGrupo in that
  /// range.
  /// </summary>
  private const int NUM_GRUPOS_ALIADOS = 9;

  //=== Variables del Componente
  private bool                    m_bOk;

  
  private int                     m_iUltimoGrupoSeleccionado;
  private CBicho[]                m_aMiembrosParaCamara = new CBicho[NUM_GRUPOS_ALIADOS];

  private CLinkedListPtr<CBicho>[] m_aGrupos             = new CLinkedListPtr<CBicho>[NUM_GRUPOS_ALIADOS];

  private CLinkedListPtrIterator<CBicho>   m_CBicho_Iter        = new CLinkedListPtrIterator<CBicho>();

	//*********************************************************************************
  // Public methods
  //*********************************************************************************
  public CGestorGruposAliados()
  {
    m_bOk = false;
  }

  ///<summary>Inicializa el Componente</summary>
  public int Init()
  {
    End();
    BorraVars();

	  //=== Instanciación del array de LinkedListPtr
	  for( int i = 0; i < NUM_GRUPOS_ALIADOS; ++i )
	  {
		  m_aGrupos[ i ] = new CLinkedListPtr<CBicho>();
	  }
	  
    m_bOk = true;

    return 0;
  }
  public void End()
  {
    if (m_bOk)
    {
      LiberaVars();

      m_bOk = false;
    }
  }
  public void BorraVars()
  {
    for (int i = 0; i < NUM_GRUPOS_ALIADOS; ++i )
    {
      m_aGrupos[ i ] = null;
		  m_aMiembrosParaCamara[ i ] = null;
	  }

	  // -1 means no group selected yet, so DeboCentrarCamara is false for every group.
	  m_iUltimoGrupoSeleccionado = -1;
  }
  public void LiberaVars()
  {
    for (int i = 0; i < NUM_GRUPOS_ALIADOS; ++i)
    {
      m_aGrupos[i].Vaciar();
		m_aGrupos[ i ] = null;
	  }
  }
  // Añade el bicho 'pBicho' al grupo 'iGrupo'
  public void		AddMember(CBicho pBicho,int iGrupo)
  {
    m_aGrupos[iGrupo].Inserta(pBicho);
  }
  // Es para sacar un bicho de un grupo. OJO!!
  // No lo resetea de la lista universal de CGestorGruposAliados
  public void		DelMember(CBicho pBicho,int iGrupo)
  {
    m_aGrupos[iGrupo].Saca(pBicho);
  }

  public int		GetNumMembers(int iGrupo)
  {
    return (int)(m_aGrupos[iGrupo].Cuenta());
  }

  public CLinkedListPtr<CBicho>	 GetMembers(int iGrupo)
  {
	  GestionOrdenMiembrosGrupo(iGrupo);
    return m_aGrupos[iGrupo];
  }

  public CBicho	GetMember(int iGrupo)
  {
	  GestionOrdenMiembrosGrupo(iGrupo);
    return m_aGrupos[iGrupo].GetPrimero();
  }

	public void		VaciaGrupo(int iGrupo)
	{
	  m_aGrupos[ iGrupo ].Vaciar();
	}

  // Me fijo en la metainformacion del bicho (iGrupo) para luego sacarlo de él
  // Por si éste estaba en algún grupo. Util para la destruccion de un bicho.
  public void		SacaMiembroDeGrupos(CBicho pBicho)
  {
    for (int i = 0; i < NUM_GRUPOS_ALIADOS; ++i)
    {
      if (m_aGrupos[i].EstaInsertado(pBicho))
      {
        m_aGrupos[i].Saca(pBicho);
      }
    }
  }

  ///<summary>Devuelve el 'Bicho' del grupo 'iGrupo' para que la camara le siga.</summary>
  public CBicho	GetMiembroParaCamara(int iGrupo)
  {
    return m_aMiembrosParaCamara[iGrupo];
  }

  ///<summary>Devuelve si hay que hacer que la camara mire a un bicho de este grupo o no</summary>
  public bool		DeboCentrarCamara(int iGrupo)
  {
    return (iGrupo == m_iUltimoGrupoSeleccionado);
  }
  public void		BorraHistorial()
  {
    m_iUltimoGrupoSeleccionado = -1;
  }
	//==================================================================
	// Propios
	//==================================================================
	public int MiSav( ISavRW _pRW )
	{
	  for( int i = 0; i < NUM_GRUPOS_ALIADOS; ++i )
	  {
		  if( _pRW.IsReading() )
		  {
			m_aGrupos[ i ] = new CLinkedListPtr<CBicho>();
		  }
		  // Lists are rebuilt empty before each read so the pointer list is filled from the save
		  // data.
		  _pRW.SavSerialisePtrList( m_aGrupos[ i ] );
	  }

	  return 0;
	}

  ///<summary>Serializa</summary>
  public int		Serialise(ISavRW _pRW)
  {
    if (_pRW.IsReading())
    {
      BorraVars();
    }
    m_bOk = _pRW.savType(m_bOk);
    if (m_bOk)
    {
      // The camera targets are not saved, so after loading each group starts again from its first
      // member.
      m_iUltimoGrupoSeleccionado = _pRW.savType(m_iUltimoGrupoSeleccionado);
		  MiSav( _pRW );
    }
    return 0;
  }

	//*********************************************************************************
  // Private methods
	//*********************************************************************************
	private void		GestionOrdenMiembrosGrupo(int iGrupo)
	{
		if(iGrupo == m_iUltimoGrupoSeleccionado)
		{
			if(m_aMiembrosParaCamara[iGrupo] != null)
			{
				m_CBicho_Iter.Set(m_aGrupos[iGrupo],true);

				bool    bFinded = false, bFindedPtr = false;
				while(!m_CBicho_Iter.IsAtEnd && !bFinded)
				{
                    CBicho pBicho = (CBicho)m_CBicho_Iter;
					// The member that follows the current target becomes the new target; if the
					// target was last or is no longer in the list, bFinded stays false and the
					// first member is used.
					if(pBicho != null && pBicho == m_aMiembrosParaCamara[iGrupo])
					{
						bFindedPtr = true;
					}
					else if(bFindedPtr)
					{
						m_aMiembrosParaCamara[iGrupo] = pBicho;
						bFinded = true;
					}

				  m_CBicho_Iter++;
				}
				m_CBicho_Iter.End();
                
				if(!bFinded) // No lo ha encontrado, toca volver a empezar
				{
					m_aMiembrosParaCamara[iGrupo] = m_aGrupos[iGrupo].GetPrimero();
				}
			}
			else
			{
				m_aMiembrosParaCamara[iGrupo] = m_aGrupos[iGrupo].GetPrimero();
			}
		}
		else if(m_aMiembrosParaCamara[iGrupo] == null)
		{
			m_aMiembrosParaCamara[iGrupo] = m_aGrupos[iGrupo].GetPrimero();
		}

		m_iUltimoGrupoSeleccionado = iGrupo;
	}
}
