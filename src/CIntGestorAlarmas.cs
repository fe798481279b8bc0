using System; // Para Int32
using UnityEngine;

/// <summary>
/// Owns the mission alarms read from LISTA_ALARMAS. An alarm's index is its position in that list,
/// and other classes keep it as an id.
/// </summary>
public class CIntGestorAlarmas: ISavRWSerialise {
	// -=-=- CONSTANTES PUBLICAS -=-=-
	public const uint IND_ALARMA_INVALIDO = 0xFFFFFFFF;

	// -=-=- VARIABLES MIEMBRO -=-=-
	// Indicador de que todo ha ido bien
	bool m_bOk;

	// Array de alarmas
	uint m_uCantAlarmas;
	CIntAlarma[] m_paAlarmas;

	// -=-=- METODOS PUBLICOS -=-=-
	public CIntGestorAlarmas() {
		m_bOk = false;
	}

	// Comprobador de integridad
	public bool IsOk() { return m_bOk; }

	// Inicializador de un gestor de alarmas, como parametro de entrada recibe un objeto Msb que describe las alarmas
	public Int32 Init(CMsb pMsb) {
		// Limpiamos los datos que hubiera de una inicializacion anterior
		End();
		
		// Almacene si han habido errores o no, devolmemos al final del método este valor
		Int32 iRetVal = 0;

		// Readignar a 0 o a null todas las variables miembro de esta clase
		BorraVars();

		// With no Msb or an empty list the manager still counts as initialised, with zero alarms.
		if (pMsb != null) {
			// Obtener la lista de alarmas
			CMsb pMsbLista = pMsb.FindKey("LISTA_ALARMAS");
			if (pMsbLista != null && pMsbLista.GetNumIndexed() > 0) {
				// Crear e inicializar cada una de las alarmas
				m_uCantAlarmas = (uint)pMsbLista.GetNumIndexed();
				m_paAlarmas = Arrays.NewArray<CIntAlarma>(m_uCantAlarmas);
				for (uint i=0; i<m_uCantAlarmas; i++) m_paAlarmas[i].Init(pMsbLista.GetByIndex((int)i));
			}
		}
		
		// Flag que marca todo esta bien
		m_bOk = iRetVal == 0;
		
		// Devolver si ha habido errores 
		return iRetVal;
	}

	// Proceso de liberación
	public void End() {
		if(IsOk()) {
			m_bOk = false;

			LiberaVars();
		}
	}

	// Proceso de refresco
	public void Run() {
		// Refrescar todas las alarmas
		for (uint i=0; i<m_uCantAlarmas; i++) m_paAlarmas[i].Run();
	}

	// Accesores
	public CIntAlarma GetAlarma(string pszNombre, bool bAvisarDeError = true) {
		// Variable de retorno
		CIntAlarma pIntAlarma = null;

		// Buscar el indice de esta alarma
		uint uIndAlarma = GetIndAlarma(pszNombre, bAvisarDeError);

		// Obtenerlo si lo hemos encontrado
		pIntAlarma = GetAlarma (uIndAlarma);

		// Devolver el resultado
		return pIntAlarma;
	}

	/// <summary>
	/// The comparison ignores case. The loop stops at the first match, so a duplicate name resolves
	/// to the lower index. No match returns IND_ALARMA_INVALIDO.
	/// </summary>
	public uint GetIndAlarma(string pszNombre, bool bAvisarDeError = true) {
		uint uIndAlarma = IND_ALARMA_INVALIDO;

		// Buscar el indice de esta alarma
		for (uint i=0;i<m_uCantAlarmas && uIndAlarma==IND_ALARMA_INVALIDO;i++){
			if (Base.stricmp(pszNombre, m_paAlarmas[i].GetNombreString()) == 0) uIndAlarma = i;
		}

		// Devolver el indice
		return uIndAlarma;
	}

	/// <summary>
	/// Any index from the count upward gives null, IND_ALARMA_INVALIDO included. This lets callers
	/// pass an unset index straight through.
	/// </summary>
	public CIntAlarma GetAlarma(uint uInd) {
		CIntAlarma pIntAlarma = null;

		// Tiene q cumplirse que el indice este dentro del rango permitido
		if (uInd >= m_uCantAlarmas) return null;

		// Obtenemos la alarma a partir del indice
		pIntAlarma = m_paAlarmas [uInd];

		// Devolvemos la alarma obtenida
		return pIntAlarma;
	}

	// Proceso tras la carga de bichos
	public void PostCargaBichos() {
		for (uint i=0; i<m_uCantAlarmas; i++) m_paAlarmas[i].PostCargaBichos();
	}

	public void AntesPrimerRun() {
		for (uint i=0; i<m_uCantAlarmas; i++) m_paAlarmas[i].AntesPrimerRun();
	}

	// Serializador de ficheros
	public Int32 Serialise(ISavRW _pRW) {
		// Save order is the state flag, then the count, then the array. It must stay the same for
		// reading and writing.
		m_bOk= _pRW.savType (m_bOk);

		m_uCantAlarmas = _pRW.savType (m_uCantAlarmas);

		m_paAlarmas = _pRW.savSerialiseArray (m_paAlarmas);

		return 0;
	}

	// -=-=- METODOS PRIVADOS =-=-
	// Conjunto de procedimientos internos
	void LiberaVars() {
		// Gestor de alarmas
		m_paAlarmas = null;
	}
	
	/// <summary>
	/// End skips an object that was never initialised, so Init calls this to zero the count as
	/// well.
	/// </summary>
	void BorraVars() {
		// Array de alarmas
		m_uCantAlarmas = 0;
		m_paAlarmas = null;
	}
}
