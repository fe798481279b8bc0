using UnityEngine;
using System;

/// <summary>
/// Tracks the mission's chichinabos. It checks that their count matches the coleccionario and that
/// their ids form 0..n-1, keeps a table of the ones found, and sets an intendencia flag once all
/// are found.
/// </summary>
public class CGestorChichinabos: ISavRWSerialise {
	// -=-=- VARIABLES MIEMBRO -=-=-
	// El gestor se ha inicializado correctamente
	bool m_bOk;
	
	// Todos los chichinabos están presentes y en orden
	bool m_bChichinabosCorrectos;
	
	// Número total de chichinabos
	uint m_uNumTotalChichinabos;
	
	// Id del flas asociado a que todos los chichinabos han sido conseguidos
	uint m_uIdFlagTodosConseguidos;
	
	// Número de chichinabos que han sido conseguidos
	uint m_uNumChichinabosConseguidos;
	
	// Tabla con los chichinabos conseguidos y no conseguidos
	bool[] m_pabChichinabosConseguidos;
	
	// Iteradores de la lista de Bichos
	CLinkedListPtrIterator<CBicho> 			m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
	/// <summary>
	/// AntesPrimerRun walks the world list with this iterator. InsertaChichinaboOrdenadamente moves
	/// m_CBicho_Iter over the sorted list inside that same loop, so the two must stay separate
	/// objects.
	/// </summary>
	CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_CBicho_Plus_Iter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();
	
	// -=-=- METODOS PUBLICOS -=-=-
	// Constructor
	public CGestorChichinabos() { m_bOk = false; }
	
	// Inicializador del gestor de chichinabos
	// Como parámetro de entrada se le pasa un objeto Msb con la definición del gestor de chichinabos
	public int Init(CMsb pMsb) {
		// Limpiar posibles reinicializaciones
		End();
		// Sets the flag id to invalid. With no Msb it stays that way, and the completion flag is
		// never set.
		BorraVars();
		
		if(pMsb != null) {
			// Nombre del flag asociado a que todos los chichinabos hayan sido encontrados
			string szFlag = pMsb.FindKeyedStr("FLAG_TODOS_CONSEGUIDOS","");
			
			// Obtener su ID
			m_uIdFlagTodosConseguidos = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(szFlag);
		}
		
		// Inicialización completa
		m_bOk = true;
		return 0;
	}
	
	// Limpieza de variables del gestor de chichinabos
	public void End() {
		if(IsOk()) {
			// Liberar variables miembro
			LiberaVars();
			
			m_bOk = false;
		}
	}
	
	// Comprobador de integridad
	public bool IsOk() { return m_bOk; } 
	
	// Recuento y verificación de los chichinabos de la misión antes del primer refresco
	public void AntesPrimerRun() {
		// Lista con todos los chichinabos de la misión
		CLinkedListPtrPlus<CBicho> pLBichos;
		CBicho 			  pBicho;
		
		// Lista con los chichinabos indexados según su tipo
		CLinkedListPtr<CBicho> pLChicos_Indexados = new CLinkedListPtr<CBicho>();
		
		CColeccionario pColeccionario = null;
		
		// Obtener el puntero a la lista de bichos
		pLBichos = Globals.g_pMundo.GetListaBichos();
		
		// Buscamos todos los chichinabos que haya en la lista de bichos y almacenamos estos punteros en una lista paralela
		m_CBicho_Plus_Iter.Init(pLBichos,true);
		
		// Inicializar la cuenta de chichinabos
		m_uNumTotalChichinabos = 0;
		m_uNumChichinabosConseguidos = 0;
		while(!m_CBicho_Plus_Iter.IsAtEnd) {
			// Obtener el puntero a este bicho
			pBicho = (CBicho)(m_CBicho_Plus_Iter);
			
			// Comprobamos si es un chichinabo
			if(pBicho.GetTipoBicho() == TipoBicho.TPB_CHICHINABO) {
				// Almacenar este chichinabo en la lista paralela de chichinabos
				InsertaChichinaboOrdenadamente(pLChicos_Indexados,pBicho);
				m_uNumTotalChichinabos++;
			}
			
			// Seguir con el bucle
			m_CBicho_Plus_Iter++;
		}
		m_CBicho_Plus_Iter.End();
		
		// Comprobar que los Chichinabos están ordenados adecuadamente y no faltan ninguno
		m_bChichinabosCorrectos = true;
		// Comrpbación 1: Que el coleccionario sea el válido según el número de chichinabos
		if(Globals.g_pJuego == null) {
			m_bChichinabosCorrectos = false;
		}
		
		if(m_bChichinabosCorrectos) {
			pColeccionario = Globals.g_pJuego.GetColeccionario();
			if(pColeccionario == null || !pColeccionario.HayColeccionario()) {
				// Without a coleccionario the mission counts as having no chichinabos, even if
				// some were found in the list. It still stays correct.
				m_uNumTotalChichinabos = 0;
				
			// Si existe el número de chichinabos debe ser consecuente
			} else if(pColeccionario.GetNumeroChichiNabos() != m_uNumTotalChichinabos) {
				// A count mismatch marks the set incorrect. Every query then reports zero or
				// false.
				m_bChichinabosCorrectos = false;
			}
		}
		
		
		// Comprobación 2, si hay chichinabos hacer la verificación correspondiente
		if(m_bChichinabosCorrectos) {
			// Verificación correspondiente, si es que hay chichinabos
			if(m_uNumTotalChichinabos > 0) {
				// Verificar su secuencia con los chichinabos recien creados
				m_CBicho_Iter.Init(pLChicos_Indexados,true);
				
				// The sorted ids must be exactly 0, 1, 2 and so on. For example, ids 0,1,3 fail at
				// position 2, and ids 0,0,1 fail at position 1.
				Int32 i = 0;
				while(!m_CBicho_Iter.IsAtEnd && m_bChichinabosCorrectos) {
					if(i != ((TInfoChichinabo)((CBicho)(m_CBicho_Iter)).GetInfoEspecial()).iNumChichinabo)
					{
						m_bChichinabosCorrectos = false;
					}
					
					m_CBicho_Iter++;		// Siguiente chichinabo
					i++;					// Siguiente valor del iterador
				}
				m_CBicho_Iter.End();
			}
			
			// Si la comprobación es correcta entonces crear la tabla de chichinabos conseguidos
			if(m_bChichinabosCorrectos) {
				// Crear una tabla con la marca de chichinabos conseguidos y no conseguidos
				CrearTablaChichinabosConseguidos();
			}
		}
	}
	
	// Saber si los chichinabos de la misión son correctos
	public bool ChichinabosSonCorrectos() {return m_bChichinabosCorrectos; }
	
	// Marcar a un chichinabo como consegeuido en la tabla.
	public void NotificaChichinaboConseguido(int iId) {
		// Comprobar que el chichinabo es consistente
		if(m_bChichinabosCorrectos && iId>=0 && iId<m_uNumTotalChichinabos && !EstaChichinaboConseguido(iId)) {
			// Consegir el chichinabo
			m_pabChichinabosConseguidos[iId] = true;
			// Only an in-range id not yet found gets here, so a repeated pickup never counts
			// twice.
			m_uNumChichinabosConseguidos++;
		}
		
		// Comprobar si hemos conseguido todos los chichinabos entonces marcar el flag si es que se ha asociado a algun objeto
		if(EstanTodosConseguidos() && m_uIdFlagTodosConseguidos != CIntFlags.ID_FLAG_INTENDENCIA_INVALIDO) {
			// This check runs on every call, ignored ids included, so once all are found each call
			// sets the flag again.
			Globals.g_pMundo.GetIntendencia().GetFlags().SetTrueFalse(m_uIdFlagTodosConseguidos,true);
		}
	}
	
	// Devolver el número total de chichinabos de la misión
	public uint GetNumTotalChichinabos() {
		uint uNum = 0;
		
		// Sólo si los chichinabos son consistente
		if(m_bChichinabosCorrectos) uNum = m_uNumTotalChichinabos;
		
		return uNum;
	}
	
	// Devolver el número de chichinabos consegidos
	public uint GetNumChichinabosConseguidos() {
		uint uNum = 0;
		
		// Sólo si los chichinabos son consistente
		if(m_bChichinabosCorrectos) uNum = m_uNumChichinabosConseguidos;
		
		return uNum;
	}
	
	// Saber si se han conseguido todos los chichinabos
	public bool EstanTodosConseguidos() {
		bool bConseguidos = false;
		
		// Condición necesaria: que el número de chichinabos consistente y que no sea cero
		if(m_bChichinabosCorrectos && m_uNumTotalChichinabos>0) {
			// A total of zero never counts as complete. A mission without chichinabos therefore
			// never sets the flag.
			bConseguidos = (m_uNumChichinabosConseguidos == m_uNumTotalChichinabos);
		}
		
		return bConseguidos;
	}
	
	// Saber si un chichinabo ha sido conseguido
	public bool EstaChichinaboConseguido(int iId) {
		bool bEstaConseguido = false;
		
		// Condición necesaria: que el chichinabo sea consistente y el Id correcto
		if(m_bChichinabosCorrectos && iId>=0 && iId<m_uNumTotalChichinabos) {
			bEstaConseguido = m_pabChichinabosConseguidos[iId];
		}
		
		return bEstaConseguido;
	}
	
	// Añade todos los chichinabos a la tabla
	public void ConsigueTodosLosChichinabos() {
		// Condición necesaria: que el número de chichinabos consistente y que no sea cero
		if(m_bChichinabosCorrectos && m_uNumTotalChichinabos>0) {
			for(uint i=0;i<m_uNumTotalChichinabos;i++) {
				if(!EstaChichinaboConseguido((int)i)) {
					// Uses the normal notification path so the count and the completion flag
					// change exactly as they would on a real pickup.
					NotificaChichinaboConseguido((int)i);
				}
			}
		}
	}
	
	// Devolver si estamos en una misión en la que hay chichinabos
	public bool LaMisionActualTieneChichiNabos() {
		bool bHayChichiNabos = false;
		
		if(m_bChichinabosCorrectos) {
			bHayChichiNabos = (m_uNumTotalChichinabos != 0);
		}
		
		return bHayChichiNabos;
	}
	
	
	// Serializador de ficheros
	public Int32 Serialise(ISavRW _pRW) {
		m_bOk = _pRW.savType (m_bOk);

		m_bChichinabosCorrectos = _pRW.savType (m_bChichinabosCorrectos);

		m_uNumTotalChichinabos = _pRW.savType (m_uNumTotalChichinabos);

		m_uIdFlagTodosConseguidos = _pRW.savType (m_uIdFlagTodosConseguidos);

		m_uNumChichinabosConseguidos =  _pRW.savType (m_uNumChichinabosConseguidos);

		// The table is null when the set is incorrect or empty.
		m_pabChichinabosConseguidos = _pRW.savStandardSerialise (m_pabChichinabosConseguidos);

		return 0;
	}
	
	// -=-=- METODOS PRIVADOS -=-=-
	// Borrar variables
	void BorraVars() {
		m_bChichinabosCorrectos = false;
		m_uNumTotalChichinabos = 0u;
		m_uNumChichinabosConseguidos = 0u;
		m_pabChichinabosConseguidos = null;
		
		// Flag que marca que si se han vonsguido todos los chichinabos se marca un flag en la intendencia
		m_uIdFlagTodosConseguidos = CIntFlags.ID_FLAG_INTENDENCIA_INVALIDO;
	}
	
	// Liberar variables
	void LiberaVars() {
		m_pabChichinabosConseguidos = null;
	}
	
	// Método para insertar ordenadamente los punteros a Bichos del tipo chichinabo según su id
	void InsertaChichinaboOrdenadamente(CLinkedListPtr<CBicho> pLista, CBicho pChichinabo) {
		// Obtener el ID del nuevo chichinabo
		Int32 iId = ((TInfoChichinabo)pChichinabo.GetInfoEspecial()).iNumChichinabo;
		Int32 iIdActual;
		
		bool bInsertado = false;
		
		// Inicializar el iterador
		m_CBicho_Iter.Set(pLista,true);
		while(!m_CBicho_Iter.IsAtEnd && !bInsertado) {
			// Obtener el Id de este elemento
			iIdActual = ((TInfoChichinabo)((CBicho)(m_CBicho_Iter)).GetInfoEspecial()).iNumChichinabo;
			
			// Tenemos que insertar el nuevo chichinabo antes de este puntero
			if(iId < iIdActual) {
				// The comparison is strict, so an equal id goes after the ones already there.
				m_CBicho_Iter.InsAntes(pChichinabo);
				bInsertado = true;
			} else {
				m_CBicho_Iter++;	// Seguir con el siguiente puntero de la lista
			}
		} 
		m_CBicho_Iter.End();
		
		// Caso de que el nuevo iterador sea mayor que todos los anteriores lo insertamos al final de la lista
		if(!bInsertado) {
			// Covers an empty list and an id larger than every existing one.
			pLista.Inserta(pChichinabo);
		}
	}
	
	// Método para crear la tabla de chichinabos conseguidos
	void CrearTablaChichinabosConseguidos() {
		// Crear o borrar la tabla de chichinabos conseguidos
		if(m_bChichinabosCorrectos && m_uNumTotalChichinabos>0) {
			m_pabChichinabosConseguidos = new bool[m_uNumTotalChichinabos];
			for(uint i=0;i<m_uNumTotalChichinabos;i++) {
				m_pabChichinabosConseguidos[i] = false;
			}
			
			// Inicialmente, no hay ninguno conseguido
			m_uNumChichinabosConseguidos = 0u;
		}
	}
}
