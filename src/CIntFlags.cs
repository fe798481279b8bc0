using System; // Para Int32
using UnityEngine;

/// <summary>
/// Named mission flags. A flag's id is its position in the definition list, so stored ids stay
/// valid only while that order is kept.
/// </summary>
public class CIntFlags: ISavRWSerialise {
	// -=-=- CONSTANTES =-=-
	// Didcionario de constantes
	public const uint ID_FLAG_INTENDENCIA_INVALIDO = 0xFFFFFFFF;

	// -=-=- ESTRUCTURAS PRIVADAS =-=-
	// Estructura que describe cada flag
	class TIntFlag: ISavRWSerialise {
		// Marca si esta activado el flag o no
		public bool bActivado;

		// Literal del flag
		public string szLit;

		// Serializador de ficheros
		public int Serialise(ISavRW _pRW) {
			// Reading and writing share these calls, so the field order here is the save format.
			bActivado = _pRW.savType(bActivado);
			szLit = _pRW.savStandardSerialise (szLit);
			return 0;
		}
	}

	// -=-=- VARIABLES MIEMBRO -=-=-
	// Flag que marca que se ha inicializado el array de objetivos
	bool m_bOk;

	// Array de flags de la intendencia
	uint m_uCantFlags;
	TIntFlag[] m_paFlags;

	// -=-=-=-=-=-=- METODOS PUBLICOS -=-=-=-=-=-=-=-
	public CIntFlags() { m_bOk = false; }

	// Inicializador del gestor de objetivos
	// Como parámetro de entrada se le pasa un objeto Msb con la definición de los flags
	public Int32 Init(CMsb Par) 
	{
		// En caso de que ya estuviera inicializado reseteamos sus variables miembro
		End ();
		// End only clears an initialised object, so the array and count are reset here as well.
		m_paFlags = null;
		m_uCantFlags = 0;

		// Flag para comprobar si todo ha ido Ok
		m_bOk = true;
		
		// Cargamos los literales asociados a los flags
		if (Par != null) {
			m_uCantFlags = (uint)Par.GetNumIndexed();
			if (m_uCantFlags > 0) {
				m_paFlags = Arrays.NewArray<TIntFlag>(m_uCantFlags);

				// Inicializamos los flags al valor por defecto
				for(uint i=0;i<m_uCantFlags;i++) {
					// Every flag starts cleared, and its name is the string of the matching
					// indexed entry.
					m_paFlags[i].bActivado = false;
					m_paFlags[i].szLit = Par.GetByIndex((int)i).GetStr();
				}
			}
		}

		return 0;
	}

	// Proceso de limpieza del gestor de objetivos
	public void End() {
		if(IsOk()) {
			m_bOk = false;
			m_paFlags = null;
		}
	}
	
	// Comprobador de integridad
	public bool IsOk() { return m_bOk; } 

	// Obtiene el Id unico de un flag a partir de su nombre
	public uint GetIdByNombre(string pszNombre) {
		uint uFlag = ID_FLAG_INTENDENCIA_INVALIDO;

		// There is no early exit, so with duplicate names the last index wins. An unknown name
		// leaves ID_FLAG_INTENDENCIA_INVALIDO.
		for(uint i=0;i<m_uCantFlags;i++) {
			if(Base.EqualString(m_paFlags[i].szLit, pszNombre)) uFlag = i;
		}

		return uFlag;
	}

	// Comprobadores
	public bool IsTrue(uint uId) { return m_paFlags[uId].bActivado; }

	public bool IsTrue(string pszNombre) {
		// Obtener el ID a partir del nombre
		uint uId = GetIdByNombre(pszNombre);

		// Buscar este id y devolver su valor
		return uId != ID_FLAG_INTENDENCIA_INVALIDO && IsTrue(uId);
	}

	// Asignadores
	public void SetTrueFalse(uint   uId,	 bool b) { m_paFlags[uId].bActivado = b; }

	public void SetTrueFalse(string pszNombre, bool b) {
		// Obtener el ID a partir del nombre
		uint uId = GetIdByNombre(pszNombre);

		// Buscar este id y asignarle el valor
		if (uId != ID_FLAG_INTENDENCIA_INVALIDO) SetTrueFalse(uId, b);
	}

	// Serializador de ficheros
	public Int32 Serialise(ISavRW _pRW) {
		// Save order is the state flag, then the count, then the array. Loading relies on this
		// order.
		m_bOk = _pRW.savType (m_bOk);

		m_uCantFlags = _pRW.savType (m_uCantFlags);
		
		m_paFlags = _pRW.savSerialiseArray (m_paFlags);

		return 0;
	}
}
