using System; // Para Int32
using UnityEngine;

/// <summary>
/// Links map zones to an intendencia event and an optional alarm. A sound in a zone fires them when
/// its type matches the zone's reaction type. When two alarms are active, only one of them keeps
/// its siren.
/// </summary>
public class CGZonasReact: ISavRWSerialise {
	// -=-=- CONSTANTES PRIVADAS =-=-
	static readonly string[] m_stapszLitTipos = new string[] {
		"SOLO_EXPLOSIONES",
		"TODO_PELIGRO",
		"NO_DISPAROS"
	};
	
	// -=-=- ENUMERADOS PRIVADOS =-=-
	enum TTipoReact: uint {
		/// <summary>
		/// These values index m_stapszLitTipos, so their order must match that table.
		/// </summary>
		TR_SOLO_EXPLOSIONES,
		TR_TODO_PELIGRO,
		TR_NO_DISPAROS,
		
		TR_CANT_TIPOS,
		/// <summary>
		/// Returned for text that is not recognised. Init replaces it with TR_NO_DISPAROS.
		/// </summary>
		TR_DESCONOCIDO = 0xFFFFFFFF
	}
	
	// -=-=- ESTRUCTURAS PRIVADAS =-=-
	class TZonaEvento: ISavRWSerialise {
		// Id del escenario
		public Int32 nEsc;
		
		// Id de la alarma
		public uint uIndAlarma;
		
		// Id de la zona
		public uint nZona;
		// Tipo de perturbación que activa la alarma
		public TTipoReact Tipo;
		
		// Evento a generar
		public uint uEvento;

		// Funciones de serialización
		public Int32 Serialise(ISavRW _pRW) {
			nEsc = _pRW.savType (nEsc);
			uIndAlarma = _pRW.savType (uIndAlarma);
			nZona = _pRW.savType (nZona);
			// The enum is stored as a uint.
			Tipo = (TTipoReact) _pRW.savType ((uint)Tipo);
			uEvento = _pRW.savType (uEvento);

			return 0;
		}
	}

	public CGZonasReact() { m_bOk = false; }
	
	// -=-=- VARIABLES MIEMBRO -=-=-
	// Flag que marca la inicializacion correcta de esta clase	
	bool m_bOk;
	
	// Número de zonas que estan asociadas a tipos de reaccion
	uint m_uCantZonas;
	
	// Array con estas zonas
	TZonaEvento[] m_paZonas;
	
	// Almacenar el índice de la última alarma activada
	uint m_uIndUltimaAlarmaActivada;
	
	// -=-=- METODOS PUBLICOS -=-=-
	// Comprobador de integridad
	public bool IsOk() { return m_bOk; }

	public Int32 Init(CMsb Par) {
		m_uCantZonas = 0;
		m_paZonas = null;
		
		m_bOk = true;
		
		// Reiniciar el activador de la última alarma
		m_uIndUltimaAlarmaActivada = 0xFFFFFFFF;
		
		// En este caso no existe ninguna zona asociada a los sonidos
		if(Par != null && Par.GetNumIndexed() > 0) {
			// Tenemos varias zonas asociadas a distintos tipos de reacción
			m_uCantZonas = (uint)Par.GetNumIndexed();
			m_paZonas = Arrays.NewArray<TZonaEvento>(m_uCantZonas);
			
			for(uint i=0;i<m_uCantZonas;i++) {
				// ESC, ZONA and EVENTO are read without null checks and must be present. TIPO and
				// ALARMA are optional.
				CMsb pZonaMsb = Par.GetByIndex((int)i);
				// TZonaEvento is a class, so filling Temp fills the array element itself.
				TZonaEvento Temp = m_paZonas[i];
				
				// Cargar la zona asociada
				CMsb pMsbEsc = pZonaMsb.FindKey("ESC");
				CMsb pMsbZon = pZonaMsb.FindKey("ZONA");
					
				// Id del evento a la intendencia
				CMsb pMsbIdEve = pZonaMsb.FindKey("EVENTO");
				
				// En caso de haber alarma asociada, cargarla
				CMsb pMsbIdAla = pZonaMsb.FindKey("ALARMA");
				
				// Cargar el tipo de reacción
				CMsb pMsbTipReact = pZonaMsb.FindKey("TIPO");

				// Variable temporal
				string szTemp;

				// Cargamos el escenario
				szTemp = pMsbEsc.GetStr();
				Temp.nEsc = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szTemp);
				
				// Cargamos la zona
				szTemp = pMsbZon.GetStr();
				// The scenario id from ESC is also used as the map index.
				CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)Temp.nEsc);
				CZona pZonAux = pMapa.GetZona (szTemp);

				// Indice de la zona dentro del mapa
				for (uint j = 0; j < pMapa.GetNumZonas(); j++)
				{
					// Se ha encontrado la zona.
					if (pMapa.GetZona(j) == pZonAux)
					{
						// Stores the position of the zone object returned by name. Zones are
						// compared by reference.
						Temp.nZona = j;				
					}
				}
				
				// Y ahora el evento
				szTemp = pMsbIdEve.GetStr();
				Temp.uEvento = Base.Str2Fli(szTemp);
				
				// Cargar el tipo si es que lo hubiera
				if(pMsbTipReact != null) {
					Temp.Tipo = GetTipoReact(pMsbTipReact.GetStr());
				} else { // En caso de no tenerlo configurar por defecto sin disparos
					// With no TIPO, the zone uses TR_NO_DISPAROS.
					Temp.Tipo = TTipoReact.TR_NO_DISPAROS;
				}
				
				// Caso de error configuramos este tipo de reaccion sin disparos
				if(Temp.Tipo == TTipoReact.TR_DESCONOCIDO) {
					Temp.Tipo = TTipoReact.TR_NO_DISPAROS;
				}
				
				// Caso de haber alarma buscar el indice de alarma a partir de su nombre
				if(pMsbIdAla != null) {
					// Cargar el nombre
					szTemp = pMsbIdAla.GetStr();
					
					// Buscar este indice
					Temp.uIndAlarma = Globals.g_pMundo.GetIntendencia().GetGestorAlarmas().GetIndAlarma(szTemp);
				} else {
					// En caso de no tenerlo configurar con el indice de alarma invalido
					Temp.uIndAlarma = 0xFFFFFFFF;
				}
			}
		}
		
		return 0;
	}
	
	public void End() {
		if(m_bOk) {
			m_paZonas = null;
			m_bOk = false;
		}
	}

	// Recibir sonidos
	public void RecibeSonido(TSonLog _pSonLog) {
		// Componentes a buscar
		TSector pSector = _pSonLog.pSector;
		
		// Obtenemos el mapa
		CMapa Mapa = pSector.GetMapa();
		string szMapa = Mapa.GetNombre();
		
		// Buscarlo en todas las zonas existentes
		for(uint i=0;i<m_uCantZonas;i++) {
			// Obtener esta zona
			TZonaEvento ZonaTemp = m_paZonas[i];
			
			// son de estas zonas?
			if (Globals.g_pMundo.GetMundoSectores().GetIndiceMapa(Mapa) == ZonaTemp.nEsc &&
				// pertenece a la lista de sectores de la zona
				pSector.GetEstaEnZona(ZonaTemp.nZona) &&
				// vemos si el tipo reacciona con la zona
				TipoSonidoReaccionaConTipoReac(_pSonLog.uTipoSonido,ZonaTemp.Tipo)){
							
				// Almacenar el evento a lanzar
				Globals.g_pMundo.GetIntendencia().LanzarEvento(ZonaTemp.uEvento);
				
				// Obtener la alarma si es que hay una asociada
				CIntAlarma pIntAlarma = Globals.g_pMundo.GetIntendencia().GetGestorAlarmas().GetAlarma(ZonaTemp.uIndAlarma);
				
				// A zone with no alarm, or an invalid index, only fires its event.
				if(pIntAlarma != null) {
					// Activar
					pIntAlarma.ActivarConTiempoDefault();
					
					CIntAlarma pIntAlarmaUltimaAct;
					// Obtener el activador de la última alarma
					pIntAlarmaUltimaAct = Globals.g_pMundo.GetIntendencia().GetGestorAlarmas().GetAlarma(m_uIndUltimaAlarmaActivada);
					// When a different alarm is still active, only the one with more time left
					// keeps its sound, and a tie keeps the older one. For example, new 10 against
					// old 4 silences the old one.
					if(pIntAlarmaUltimaAct != null && !(pIntAlarmaUltimaAct == pIntAlarma) && pIntAlarmaUltimaAct.EstaActivada()) {				
						// Aunque estén en un orden fijo que vamos probando, no tiene por qué ser así siempre (por eso algunas comprobaciones no tienen el '==')
						if(pIntAlarma.GetTiempoRestante() > pIntAlarmaUltimaAct.GetTiempoRestante()) {
							// Nos quedamos con el sonido de esta alarma
							pIntAlarmaUltimaAct.SetSonidoActivado(false);
						} else {
							// Nos quedamos con el sonido de la alarma anterior
							pIntAlarma.SetSonidoActivado(false);
						}
					}
					
					// Marcar este id como último
					m_uIndUltimaAlarmaActivada = ZonaTemp.uIndAlarma;
				}
				
			}
		}
	}
	
	// Serializador de ficheros
	public Int32 Serialise(ISavRW _pRW) {
		m_bOk = _pRW.savType (m_bOk);

		m_uCantZonas = _pRW.savType (m_uCantZonas);

		m_paZonas = _pRW.savSerialiseArray (m_paZonas);

		// The last alarm index is saved too, so siren selection carries on after loading.
		m_uIndUltimaAlarmaActivada = _pRW.savType (m_uIndUltimaAlarmaActivada);

		return 0;
	}
	
	// -=-=- METODOS PRIVADOS -=-=-
	// Conjunto de procedimientos internos
	string GetLitTipoReact(TTipoReact Tipo) {
		// Variable retorno
		string szLitTipo = "DESCONOCIDO";
		
		// Buscar el literal asociado al tipo pasado por parámetro
		if(Tipo < TTipoReact.TR_CANT_TIPOS) {
			szLitTipo = m_stapszLitTipos[(uint)Tipo];
		}
		
		// Devolver el resultado
		return szLitTipo;
	}
	
	// Devolver el tipo de perturbacion asociado según su literal
	TTipoReact GetTipoReact(string pszLitTipo) {
		// Variables
		TTipoReact TipoReaccion=TTipoReact.TR_DESCONOCIDO;
		
		// Buscar en la tabla el indice asociado a la cadena recibida
		for(uint i=0;i<(uint)TTipoReact.TR_CANT_TIPOS && TipoReaccion == TTipoReact.TR_DESCONOCIDO;i++) {
			// The match ignores case and stops at the first hit. Text not in the table gives
			// TR_DESCONOCIDO.
			if(Base.EqualStringNoCase(pszLitTipo,m_stapszLitTipos[i])) {
				TipoReaccion = (TTipoReact)i;
			}
		}
		
		return TipoReaccion;
	}
	
	// Devolver si un tipo de perturbación debe o no reaccionar al tipo reacción
	bool TipoSonidoReaccionaConTipoReac(uint TipoSonLog, TTipoReact TipoReact) {
		// Reacción estándar
		bool bReacciona = false;
		
		// Variable para ligar el tipo de perturbacion con el tipo de reacciones
		switch(TipoReact) {
			case TTipoReact.TR_SOLO_EXPLOSIONES:
				bReacciona = TipoSonLog == (uint)TipoSonidoLogico.TSL_EXPLOSION;
				break;
				
			case TTipoReact.TR_TODO_PELIGRO:
				bReacciona = true;
				break;
				
			case TTipoReact.TR_NO_DISPAROS:
				// Reacts to every sound except bicho impacts, human noise and gunfire. This is
				// also the type for a missing or unknown TIPO.
				bReacciona = TipoSonLog != (uint)TipoSonidoLogico.TSL_CAER_CUERPO && TipoSonLog != (uint)TipoSonidoLogico.TSL_MOVIMIENTO_PERSONA && TipoSonLog != (uint)TipoSonidoLogico.TSL_DISPARO_PERSONA;
				break;
		}
		
		return bReacciona;
	}
}
