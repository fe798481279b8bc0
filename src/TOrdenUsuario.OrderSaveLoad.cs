public partial class TOrdenUsuario {
	/// <summary>
	/// Builds a three-step call sequence for one order: GrabaCargaVerbo first, then a leading
	/// helper and a closing helper, both picked from m_Verbo, each given the same _pRW and order.
	/// The method is static with no access modifier, so it is private to TOrdenUsuario and callable
	/// from any part of the partial class. A null pOrdenUsuario throws when the first switch reads
	/// m_Verbo, before _pRW is used; _pRW is only passed on, never dereferenced here. The returned
	/// 0 is constant, so it tells a caller nothing about how the helpers fared.
	/// </summary>
	static int GrabaCargaOrden( ISavRW _pRW , TOrdenUsuario pOrdenUsuario) {
		// Leading helper. Neither switch has a default branch, so for an m_Verbo value with no
		// case this stays null, and the null check near the end skips the call instead of invoking
		// a null delegate.
		pGraba1Delegate pGrabaDelInicio = null;
		// Closing helper, of a separate delegate type. GrabaCargaNada is assigned both here and to
		// the leading variable, so it converts to both pGraba1Delegate and pGraba2Delegate;
		// GrabaCargaModo is assigned only to this variable.
		pGraba2Delegate pGrabaDelFinal = null;
		
		// Both switches read m_Verbo as it is on entry, before GrabaCargaVerbo runs, so nothing
		// that call does to the order affects which helpers are chosen. C# rejects the same
		// constant twice in one switch, so a verb has at most one leading helper. A new Verbo.Val
		// member needs a case here and one in the closing switch; otherwise only GrabaCargaVerbo
		// runs for it.
		switch	( pOrdenUsuario.m_Verbo )	{
			// Worked trace for V_NULO: GrabaCargaVerbo, then GrabaCargaNada as leading helper,
			// then GrabaCargaNada again as closing helper. The four values after it get the same
			// pair.
			case Verbo.Val.V_NULO:								pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DESENFUNDA_PISTOLA:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DESENFUNDA_PISTOLAS:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DESENFUNDA_RIFLE:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_ARMA:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			// GrabaCargaBicho leads for these three and for many unrelated values further down, so
			// a change to what that helper handles reaches far beyond this group.
			case Verbo.Val.V_DISPARA_PISTOLA_A_BICHO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DISPARA_PISTOLAS_A_BICHO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DISPARA_RIFLE_A_BICHO:				pGrabaDelInicio = GrabaCargaBicho;				break;

			// For the DISPARA_*, DISPVENTANA_* and LANZA_CUCHILLO_* groups the target suffix alone
			// fixes the leading helper: _A_BICHO maps to GrabaCargaBicho, _A_POSICION or _A_POS to
			// GrabaCargaPosicion, and _A_DUMMY to GrabaCargaDummy.
			case Verbo.Val.V_DISPARA_PISTOLA_A_POSICION:		pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DISPARA_PISTOLAS_A_POSICION:		pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DISPARA_RIFLE_A_POSICION:			pGrabaDelInicio = GrabaCargaPosicion;			break;

			// GrabaCargaDummy is assigned only to values ending in _A_DUMMY: these three and the
			// DISPVENTANA, BAZOOKA, ARPON, METRALLETA, RIFLECORTO, TIRACHINAS and LANZA_CUCHILLO
			// forms further down.
			case Verbo.Val.V_DISPARA_PISTOLA_A_DUMMY:			pGrabaDelInicio = GrabaCargaDummy;				break;
			case Verbo.Val.V_DISPARA_PISTOLAS_A_DUMMY:			pGrabaDelInicio = GrabaCargaDummy;				break;
			case Verbo.Val.V_DISPARA_RIFLE_A_DUMMY:				pGrabaDelInicio = GrabaCargaDummy;				break;

			// These two are not symmetric: V_METE_MIRA_EN_VENTANA leads with GrabaCargaBicho,
			// while V_SACA_MIRA_DE_VENTANA leads with GrabaCargaNada.
			case Verbo.Val.V_METE_MIRA_EN_VENTANA:				pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SACA_MIRA_DE_VENTANA:				pGrabaDelInicio = GrabaCargaNada;				break;
			
			// V_APUNTA_A_DIRECCION leads with GrabaCargaPosicion, not GrabaCargaAngulo.
			case Verbo.Val.V_APUNTA_A_DIRECCION:				pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			// The _RAW forms reuse GrabaCargaBicho and GrabaCargaPosicion, the same leading
			// helpers as the *_A_BICHO and *_A_POSICION values above.
			case Verbo.Val.V_DISPARA_A_BICHO_RAW:				pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DISPARA_A_POSICION_RAW:			pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			case Verbo.Val.V_ACUCHILLA:							pGrabaDelInicio = GrabaCargaBicho;				break;
			
			// Worked trace for V_VETE_A_PUNTO: GrabaCargaVerbo, GrabaCargaPosicion from here, then
			// GrabaCargaModo from the closing switch. Its neighbour V_DEJA_DE_IR uses
			// GrabaCargaNada in both switches.
			case Verbo.Val.V_VETE_A_PUNTO:						pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DEJA_DE_IR:						pGrabaDelInicio = GrabaCargaNada;				break;
			// GrabaCargaAngulo is chosen for V_AVANZA_SEGUN_PAD, V_BUCEA_SEGUN_PAD,
			// V_TREPA_SEGUN_PAD and V_SAL_DEL_ESCONDITE_CON_ANGULO. The first two close with
			// GrabaCargaModo and the last two with GrabaCargaNada, so sharing a leading helper
			// does not mean sharing a closing one.
			case Verbo.Val.V_AVANZA_SEGUN_PAD:					pGrabaDelInicio = GrabaCargaAngulo;				break;
			
			case Verbo.Val.V_AGACHATE:							pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_LEVANTATE:							pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_AGACHA_LEVANTA:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			// V_TELETRANSPORTATE_A_PUNTO shares GrabaCargaPosicion with V_VETE_A_PUNTO; the two
			// differ only in the closing switch.
			case Verbo.Val.V_TELETRANSPORTATE_A_PUNTO:			pGrabaDelInicio = GrabaCargaPosicion;			break;

			case Verbo.Val.V_MONTA_VEHICULO:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_CONDUCE_A_PUNTO:					pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DEJA_DE_CONDUCIR:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_DE_VEHICULO:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			// V_EMPIEZA_CONTROL_POR_TECLADO and V_TERMINA_CONTROL_POR_TECLADO both lead with
			// GrabaCargaBicho and both close with GrabaCargaNada, so the pair makes identical
			// calls.
			case Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO:		pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_VEHICULO_DISPARA_BICHO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_VEHICULO_DISPARA_POSICION:			pGrabaDelInicio = GrabaCargaPosicion;			break;

			// GrabaCargaInfoTeclado is picked only for V_CONDUCE_SEGUN_TECLADO and
			// V_BUCEA_SEGUN_TECLADO, and both close with GrabaCargaNada.
			case Verbo.Val.V_CONDUCE_SEGUN_TECLADO:				pGrabaDelInicio = GrabaCargaInfoTeclado;		break;
			
			case Verbo.Val.V_SALTA_ZODIAK:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			// V_MONTA_INTERIOR_VEHICULO and both V_SIENTATE_* values lead with GrabaCargaBicho;
			// V_SAL_DE_ASIENTO_ARTILLERO and V_INTERIOR_EXTERIOR_VEHICULO lead with
			// GrabaCargaNada, while V_SAL_POR_ESCOTILLA still leads with GrabaCargaBicho.
			case Verbo.Val.V_MONTA_INTERIOR_VEHICULO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SIENTATE_EN_CONDUCTOR:				pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SIENTATE_EN_ARTILLERO:				pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SAL_DE_ASIENTO_ARTILLERO:			pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_POR_ESCOTILLA:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_INTERIOR_EXTERIOR_VEHICULO:		    pGrabaDelInicio = GrabaCargaNada;				break;
			
			// All three V_USA_TRANSFER* values, plain, ACUATICO and SUMERGIDO, lead with
			// GrabaCargaBicho and close with GrabaCargaModo.
			case Verbo.Val.V_USA_TRANSFER:						pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_COGE_BICHO:						pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DEJA_DE_COGER:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			// GrabaCargaInfoSoltar serves this value and three further down,
			// V_SUELTA_BICHO_DESDE_INVENTARIO, V_DUPLICA_Y_SUELTA and V_CREA_CARGADOR_Y_SUELTA, so
			// a change to that helper affects all four.
			case Verbo.Val.V_SUELTA_BICHO_DESDE_JUEGO:			pGrabaDelInicio = GrabaCargaInfoSoltar;				break;
			
			case Verbo.Val.V_ACTIVA_SENUELO:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DESACTIVA_SENUELO:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_PON_SENUELO:						pGrabaDelInicio = GrabaCargaPosicion;			break;

			// GrabaCargaInfoPosiciones is chosen only for V_ESCALA_MURO and V_ENCARAMATE;
			// V_SUBE_MURO and V_BAJA_MURO lead with GrabaCargaNada.
			case Verbo.Val.V_ESCALA_MURO:						pGrabaDelInicio = GrabaCargaInfoPosiciones;	    break;
			case Verbo.Val.V_SUBE_MURO:						    pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_MURO:							pGrabaDelInicio = GrabaCargaNada;				break;
			
			
			// GrabaCargaInfoIntercambiar covers V_PASA_OBJETO, V_DUPLICA_Y_PASA and
			// V_CREA_CARGADOR_Y_PASA; GrabaCargaInfoColocar is used only for V_COLOCA_OBJETO.
			case Verbo.Val.V_PASA_OBJETO:						pGrabaDelInicio = GrabaCargaInfoIntercambiar;			break;
			case Verbo.Val.V_COLOCA_OBJETO:						pGrabaDelInicio = GrabaCargaInfoColocar;				break;
			
			case Verbo.Val.V_SUELTA_BICHO_DESDE_INVENTARIO:		pGrabaDelInicio = GrabaCargaInfoSoltar;				break;
			case Verbo.Val.V_DUPLICA_Y_SUELTA:					pGrabaDelInicio = GrabaCargaInfoSoltar;				break;
			case Verbo.Val.V_CREA_CARGADOR_Y_SUELTA:				pGrabaDelInicio = GrabaCargaInfoSoltar;				break;			

			// GrabaCargaInfoObjeto is chosen only for V_DUPLICA_EL_OBJETO and V_CREA_CARGADOR,
			// while their *_Y_SUELTA and *_Y_PASA variants use GrabaCargaInfoSoltar and
			// GrabaCargaInfoIntercambiar.
			case Verbo.Val.V_DUPLICA_EL_OBJETO:					pGrabaDelInicio = GrabaCargaInfoObjeto;					break;
			case Verbo.Val.V_CREA_CARGADOR:						pGrabaDelInicio = GrabaCargaInfoObjeto;					break;

			case Verbo.Val.V_DUPLICA_Y_PASA:					pGrabaDelInicio = GrabaCargaInfoIntercambiar;			break;
			case Verbo.Val.V_CREA_CARGADOR_Y_PASA:				pGrabaDelInicio = GrabaCargaInfoIntercambiar;			break;
			
			case Verbo.Val.V_ROTA_UNIFORME:					    pGrabaDelInicio = GrabaCargaBicho;				break;
			
			// The same leading split recurs for ESCALA, POSTE, ASCENSOR, GARFIO and the _CON_PAD
			// forms: the V_USA_* value leads with GrabaCargaBicho, and the PAUSA_*, SUBE_* and
			// BAJA_* values lead with GrabaCargaNada.
			case Verbo.Val.V_USA_ESCALA:					    pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_USA_ACCESO_A_ESCALA:			    pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_PAUSA_ESCALADA:				    pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_SUBE_ESCALA:					    pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_ESCALA:					    pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_ASOMATE_A_ESCALA:				    pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DESCUELGATE:					    pGrabaDelInicio = GrabaCargaNada;				break;
			
			// Here the leading helper follows the target suffix: V_COGE_CADAVER and V_TIRA_MUERTO
			// take GrabaCargaBicho, while V_TIRA_MUERTO_A_POS and V_ENTIERRA_MUERTO take
			// GrabaCargaPosicion.
			case Verbo.Val.V_COGE_CADAVER:					    pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_TIRA_MUERTO:					    pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_TIRA_MUERTO_A_POS:				    pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_ENTIERRA_MUERTO:				    pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			case Verbo.Val.V_NADA_A_PUNTO:					    pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO:			    pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_PARA_NADAR:					    pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_TRANSFER_ACUATICO:			    pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_DISTRAE_A_BICHO:				    pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DEJA_DE_DISTRAER:				    pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_VETE_A_PUNTO_DISTRAYENDO:		    pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			// Both V_ORDENA_* values lead with GrabaCargaPosicion, even V_ORDENA_MIRAR.
			case Verbo.Val.V_ORDENA_IR_A_PUNTO:				    pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_ORDENA_MIRAR:					    pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			// GrabaCargaInfoVallaInteresante is assigned only to V_SALTA_VALLA.
			case Verbo.Val.V_SALTA_VALLA:					    pGrabaDelInicio = GrabaCargaInfoVallaInteresante;			break;
			
			case Verbo.Val.V_SUMERGETE:					        pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_EMERGE:					        pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_BUCEA_A_PUNTO:				        pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_EMERGE_A_ORILLA_EN_PUNTO:		    pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			
			case Verbo.Val.V_PARA_BUCEAR:				        pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_BUCEA_SEGUN_TECLADO:				pGrabaDelInicio = GrabaCargaInfoTeclado;		break;
			
			case Verbo.Val.V_USA_TRANSFER_SUMERGIDO:		    pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_BUCEA_SEGUN_PAD:					pGrabaDelInicio = GrabaCargaAngulo;				break;
			
			case Verbo.Val.V_ENCARAMATE:						pGrabaDelInicio = GrabaCargaInfoPosiciones;			break;
			
			// V_USA_ARMA_ESTATICA and its _DISPARA_BICHO form lead with GrabaCargaBicho; the
			// _DISPARA_POSICION form leads with GrabaCargaPosicion, the same split as the
			// V_VEHICULO_DISPARA_* pair.
			case Verbo.Val.V_USA_ARMA_ESTATICA:					pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_ARMA_ESTATICA_DISPARA_BICHO:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_ARMA_ESTATICA_DISPARA_POSICION:	pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			case Verbo.Val.V_EXAMINA_BICHO:						pGrabaDelInicio = GrabaCargaBicho;					break;
			
			case Verbo.Val.V_EXAMINA_INTERRUPTOR:				pGrabaDelInicio = GrabaCargaBicho;					break;

			case Verbo.Val.V_DEJA_DE_EXAMINAR:					pGrabaDelInicio = GrabaCargaNada;					break;
			
			// GrabaCargaInfoPared leads for these three, the four V_GOLPEA_* values,
			// V_DEJA_ESCALA, V_DEJA_ESCALA_SABANA and V_CUELGA_GARFIO_DE_PARED, and for no other
			// value.
			case Verbo.Val.V_PEGATE_A_PARED:					pGrabaDelInicio = GrabaCargaInfoPared;				break;
			case Verbo.Val.V_VES_SOBRE_PARED:					pGrabaDelInicio = GrabaCargaInfoPared;				break;
			case Verbo.Val.V_CAMBIA_DE_PARED:					pGrabaDelInicio = GrabaCargaInfoPared;				break;
			// V_DESPEGATE_DE_PARED differs from the three values above it: its leading helper is
			// GrabaCargaPosicion rather than GrabaCargaInfoPared.
			case Verbo.Val.V_DESPEGATE_DE_PARED:					pGrabaDelInicio = GrabaCargaPosicion;				break;
			
			case Verbo.Val.V_EMBORRACHA_BICHO:					pGrabaDelInicio = GrabaCargaBicho;					break;
			case Verbo.Val.V_DEJA_DE_EMBORRACHAR:				pGrabaDelInicio = GrabaCargaNada;					break;
				
			case Verbo.Val.V_REPARA_VEHICULO:					pGrabaDelInicio = GrabaCargaBicho;					break;
				
			case Verbo.Val.V_USA_POSTE_CON_CABLE:				pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_GOTO_INICIO_CABLE:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_GOTO_FIN_CABLE:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DEJA_CABLE:						pGrabaDelInicio = GrabaCargaNada;				break;			
			
			// Across the plain, _EN_CABLE and _EN_PARED groups the leading split is the same:
			// ASOMATE_* and CUELATE_* values take GrabaCargaBicho, DEJA_DE_ASOMARTE* values take
			// GrabaCargaNada.
			case Verbo.Val.V_ASOMATE_A_TRANSFER_EN_CABLE:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CABLE:	pGrabaDelInicio = GrabaCargaBicho;				break;
						
			case Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_CABLE:pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_CABLE:pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_USA_POSTE:							pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SUBE_POSTE:							pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_POSTE:							pGrabaDelInicio = GrabaCargaNada;				break;
			
			// V_LANZA_GRANADA, V_LANZA_MOLOTOV and V_LANZA_BOMBA_GAS all lead with
			// GrabaCargaPosicion, and each of their _POR_TRANSFER forms leads with
			// GrabaCargaBicho.
			case Verbo.Val.V_LANZA_GRANADA:							pGrabaDelInicio = GrabaCargaPosicion;				break;
			case Verbo.Val.V_LANZA_GRANADA_POR_TRANSFER:			pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_DETECTA_EXPLOSIVOS:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_VETE_A_PUNTO_DETECTANDO:				pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_GUARDA_DETECTOR:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			// GrabaCargaInfoRaton is assigned only to V_CENTRA_VENTANA_DRAMATICA and its _EN_PARED
			// form.
			case Verbo.Val.V_ASOMATE_A_TRANSFER:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DEJA_DE_ASOMARTE:						pGrabaDelInicio = GrabaCargaNada;				break;			
			case Verbo.Val.V_CENTRA_VENTANA_DRAMATICA:				pGrabaDelInicio = GrabaCargaInfoRaton;				break;
			case Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_APUNTA_POR_TRANSFER:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_APUNTA_RIFLE_POR_VENTANA:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DEJA_DE_APUNTAR_POR_TRANSFER:			pGrabaDelInicio = GrabaCargaNada;				break;

			// The DISPVENTANA_* trio follows the same suffix-to-helper mapping as the DISPARA_*
			// values.
			case Verbo.Val.V_DISPVENTANA_A_POSICION:				pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DISPVENTANA_A_BICHO:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DISPVENTANA_A_DUMMY:					pGrabaDelInicio = GrabaCargaDummy;				break;
			
			case Verbo.Val.V_SALTA_POR_TRANSFER:				pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_DEJA_CANALON:						pGrabaDelInicio = GrabaCargaNada;				break;			
			case Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CANALON:pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_ABRE_CAJA_FUERTE:					pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_USA_TRAMPOLIN:						pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DEJA_DE_TIRARTE_DE_CABEZA:			pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_ATIENDE_USUARIO:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_VUELVE_A_SCRIPT:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_SET_AP_DEPIE:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_SET_AP_ARRODILLADO:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_SET_AP_TUMBADO:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			// V_VIGILA_ZONA leads with GrabaCargaPosicion and V_VIGILA_EN_VENTANA with
			// GrabaCargaBicho; the other values in this stretch lead with GrabaCargaNada.
			case Verbo.Val.V_VIGILA_ZONA:						pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_VIGILA_COMO_ESTES:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_PONTE_DEPIE:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_TUMBATE:							pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ARRODILLATE:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_PARAPETATE_ABAJO:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_PARAPETATE_DE_PIE:					pGrabaDelInicio = GrabaCargaNada;				break;
						
			case Verbo.Val.V_VIGILA_EN_VENTANA:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DEJA_DE_VIGILAR_EN_VENTANA:		    pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_PONTE_EN_MODO_ATAQUE:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_PONTE_EN_MODO_NO_ATAQUE:			pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_GIRA_HACIA_POSICION:				pGrabaDelInicio = GrabaCargaPosicion;				break;
			case Verbo.Val.V_DESAPOSTATE:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			// Of the three CURA* values, V_CURATE leads with GrabaCargaNada while V_CURA_A_BICHO
			// and V_CURATE_DESDE_INVENTARIO lead with GrabaCargaBicho.
			case Verbo.Val.V_CURATE:							pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_CURA_A_BICHO:						pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_CURATE_DESDE_INVENTARIO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_CORTA_ALAMBRADA:					pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_ABRE_CON_SOPLETE:					pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_MANDA_QUE_TE_SIGA:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_MANDA_QUE_ESPERE:					pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_DISPARA_LANZALLAMAS:				pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DEJA_DISPARAR_LANZALLAMAS:			pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DESENFUNDA_LANZALLAMAS:			pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_LANZALLAMAS:				pGrabaDelInicio = GrabaCargaNada;				break;

			// BAZOOKA, ARPON, METRALLETA, RIFLECORTO and TIRACHINAS share one shape: DESENFUNDA_*
			// and ENFUNDA_* lead with GrabaCargaNada, and the three DISPARA_* targets take
			// GrabaCargaBicho, GrabaCargaPosicion or GrabaCargaDummy by suffix.
			case Verbo.Val.V_DISPARA_BAZOOKA_A_BICHO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DISPARA_BAZOOKA_A_DUMMY:			pGrabaDelInicio = GrabaCargaDummy;				break;
			case Verbo.Val.V_DISPARA_BAZOOKA_A_POSICION:		pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DESENFUNDA_BAZOOKA:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_BAZOOKA:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_MIRA_CON_PRISMATICOS:				pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_GUARDA_PRISMATICOS:				pGrabaDelInicio = GrabaCargaNada;				break;
			
			
			case Verbo.Val.V_CUELATE_POR_TRANSFER:				pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_USA_SILBATO:						pGrabaDelInicio = GrabaCargaNada;				break;

			case Verbo.Val.V_USA_ASCENSOR:						pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SUBE_ASCENSOR:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_ASCENSOR:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_PON_BOMBA_ACT_EN_POSICION:			pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_PON_BOMBA_TIEMPO_EN_POSICION:		pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_PON_MINA_EN_POSICION:				pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_PON_MINACONTRACARRO_EN_POSICION:	pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_ACTIVA_BOMBA_1:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ACTIVA_BOMBA_2:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ACTIVA_BOMBA_3:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ACTIVA_BOMBA_4:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ACTIVA_BOMBA_5:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			// V_DESACTIVA_EXPLOSIVO leads with GrabaCargaBicho, as V_DESACTIVA_MINA_MARINA and
			// V_DESACTIVA_DETONADOR do.
			case Verbo.Val.V_DESACTIVA_EXPLOSIVO:				pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_FUERZA_CERRADURA:					pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_FUERZA_CAJA:						pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_ABRE_CON_LLAVE:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_ROMPE_CUELLO:						pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_USA_JERINGUILLA:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DESACTIVA_MINA_MARINA:				pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_ESCONDETE:							pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SAL_DEL_ESCONDITE:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO:		pGrabaDelInicio = GrabaCargaAngulo;				break;
			case Verbo.Val.V_ENTIERRATE:						pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_SAL_DEL_HOYO:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			// Each TREPA_PARED form has its own leading helper: _CON_CABLE uses
			// GrabaCargaInfoAccesoAFachadaDesdeCable, _CON_VALLA uses
			// GrabaCargaInfoAccesoAFachadaDesdeValla, and both the plain form and
			// V_TREPA_PARED_DESDE_AGUA use GrabaCargaInfoAccesoAFachada.
			case Verbo.Val.V_TREPA_PARED_CON_CABLE:				pGrabaDelInicio = GrabaCargaInfoAccesoAFachadaDesdeCable;		break;			
			case Verbo.Val.V_TREPA_PARED_CON_VALLA:				pGrabaDelInicio = GrabaCargaInfoAccesoAFachadaDesdeValla;		break;			
			case Verbo.Val.V_TREPA_PARED:						pGrabaDelInicio = GrabaCargaInfoAccesoAFachada;			break;			
			case Verbo.Val.V_DEJA_DE_TREPAR:					pGrabaDelInicio = GrabaCargaNada;						break;
			// GrabaCargaInfoMoversePorFachada is shared only by V_MUEVETE_POR_PARED and
			// V_SAL_DE_FACHADA.
			case Verbo.Val.V_MUEVETE_POR_PARED:					pGrabaDelInicio = GrabaCargaInfoMoversePorFachada;			break;
			case Verbo.Val.V_ASOMATE_A_TRANSFER_EN_PARED:		pGrabaDelInicio = GrabaCargaBicho;						break;
			case Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED:pGrabaDelInicio = GrabaCargaNada;						break;
			case Verbo.Val.V_CENTRA_VENTANA_DRAMATICA_EN_PARED:	pGrabaDelInicio = GrabaCargaInfoRaton;					break;
			case Verbo.Val.V_CUELATE_POR_TRANSFER_EN_PARED:		pGrabaDelInicio = GrabaCargaBicho;						break;
			case Verbo.Val.V_SAL_DE_FACHADA:					pGrabaDelInicio = GrabaCargaInfoMoversePorFachada;			break;
			case Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_PARED:pGrabaDelInicio = GrabaCargaBicho;					break;
			case Verbo.Val.V_SUBE_POR_PARED:					pGrabaDelInicio = GrabaCargaNada;						break;
			case Verbo.Val.V_BAJA_POR_PARED:					pGrabaDelInicio = GrabaCargaNada;						break;
			
			case Verbo.Val.V_TREPA_SEGUN_PAD:					pGrabaDelInicio = GrabaCargaAngulo;						break;
			
			case Verbo.Val.V_ATONTA:							pGrabaDelInicio = GrabaCargaBicho;						break;
			
			case Verbo.Val.V_GOLPEA_PARED:						pGrabaDelInicio = GrabaCargaInfoPared;						break;
			case Verbo.Val.V_GOLPEA_FUERTE_PARED:				pGrabaDelInicio = GrabaCargaInfoPared;						break;
			case Verbo.Val.V_GOLPEA_PARED_DESDE_PARED:			pGrabaDelInicio = GrabaCargaInfoPared;						break;
			case Verbo.Val.V_GOLPEA_FUERTE_PARED_DESDE_PARED:	pGrabaDelInicio = GrabaCargaInfoPared;						break;
			
			
			case Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR:		pGrabaDelInicio = GrabaCargaBicho;						break;
			
			case Verbo.Val.V_LANZA_MOLOTOV:						pGrabaDelInicio = GrabaCargaPosicion;						break;
			case Verbo.Val.V_LANZA_MOLOTOV_POR_TRANSFER:		pGrabaDelInicio = GrabaCargaBicho;						break;
			
			case Verbo.Val.V_USA_RADIO:							pGrabaDelInicio = GrabaCargaBicho;						break;
			
			case Verbo.Val.V_PEGATE_A_BICHO:					pGrabaDelInicio = GrabaCargaBicho;						break;
			case Verbo.Val.V_DESPEGATE_DE_BICHO:				pGrabaDelInicio = GrabaCargaNada;						break;
			
			case Verbo.Val.V_ROBA:								pGrabaDelInicio = GrabaCargaNada;						break;
			
			case Verbo.Val.V_EMPUJA:							pGrabaDelInicio = GrabaCargaBicho;						break;
			
			case Verbo.Val.V_LANZARCOMIDAPERRO:					pGrabaDelInicio = GrabaCargaPosicion;						break;
			case Verbo.Val.V_LANZARCOMIDAPERRO_NARCOTIZADA:		pGrabaDelInicio = GrabaCargaPosicion;						break;
			case Verbo.Val.V_USARCOMIDAPECES:					pGrabaDelInicio = GrabaCargaBicho;						break;
			
			case Verbo.Val.V_DESENFUNDA_ARPON:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_ARPON_A_BICHO:				pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DISPARA_ARPON_A_POSICION:			pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DISPARA_ARPON_A_DUMMY:				pGrabaDelInicio = GrabaCargaDummy;				break;
			case Verbo.Val.V_ENFUNDA_ARPON:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_LANZARTABACO:						pGrabaDelInicio = GrabaCargaPosicion;						break;
			
			case Verbo.Val.V_TRANSPORTA_OBJETO:					pGrabaDelInicio = GrabaCargaBicho;						break;
			
			case Verbo.Val.V_USA_INTERRUPTOR:					pGrabaDelInicio = GrabaCargaBicho;						break;
			
			case Verbo.Val.V_DESENFUNDA_METRALLETA:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_METRALLETA:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_METRALLETA_A_BICHO:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DISPARA_METRALLETA_A_POSICION:		pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DISPARA_METRALLETA_A_DUMMY:		pGrabaDelInicio = GrabaCargaDummy;				break;
			
			case Verbo.Val.V_DEJA_ESCALA:						pGrabaDelInicio = GrabaCargaInfoPared;				break;
			case Verbo.Val.V_SACA_ESCALA_POR_VENTANA:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DEJA_ESCALA_SABANA:				pGrabaDelInicio = GrabaCargaInfoPared;				break;
			case Verbo.Val.V_SACA_ESCALA_SABANA_POR_VENTANA:	pGrabaDelInicio = GrabaCargaBicho;					break;
			
			case Verbo.Val.V_AMORDAZA:							pGrabaDelInicio = GrabaCargaBicho;				break;

			case Verbo.Val.V_DESENFUNDA_RIFLECORTO:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_RIFLECORTO:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_RIFLECORTO_A_BICHO:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DISPARA_RIFLECORTO_A_POSICION:		pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DISPARA_RIFLECORTO_A_DUMMY:		pGrabaDelInicio = GrabaCargaDummy;				break;
			
			// In this group, V_PON_CEPO, V_EXCAVA_TRAMPA_FOSO, V_RECUERDA_PUNTO_TRAMPA_CABLE and
			// V_TIENDE_TRAMPA_CABLE lead with GrabaCargaPosicion; GrabaCargaInfoCargarTrampa is
			// used only for V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE.
			case Verbo.Val.V_PON_CEPO:							pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_EXCAVA_TRAMPA_FOSO:				pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_RECUERDA_PUNTO_TRAMPA_CABLE:		pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_TIENDE_TRAMPA_CABLE:				pGrabaDelInicio = GrabaCargaPosicion;			break;
			// V_ANULA_TENDER_TRAMPA_CABLE leads with GrabaCargaNada; its closing helper is set in
			// the other switch.
			case Verbo.Val.V_ANULA_TENDER_TRAMPA_CABLE:			pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE:	pGrabaDelInicio = GrabaCargaInfoCargarTrampa;	break;
			
			case Verbo.Val.V_PONTE_TRAJENIEVE:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_PONTE_TRAJE_BUZO:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_PONTE_TRAJE_PRESO:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_PONTE_VESTIDONATACHA:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_QUITAR_TRAJE:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_DISFRAZ_SOLDADO:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_PATRULLERO:			pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_CABO:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_OFICIAL:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_SOLDADONIEVE:			pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_PATRULLERONIEVE:		pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_CABONIEVE:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_OFICIALNIEVE:			pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_SOLDADO_JAPONES:		pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_QUITATE_DISFRAZ:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_LIBERACHUSMA:						pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_INTERROGA_A_BICHO:					pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DEJA_DE_INTERROGAR:				pGrabaDelInicio = GrabaCargaNada;				break;
			
			// GrabaCargaPreguntaInterrogatorio is assigned only to V_PREGUNTA_A_BICHO, which is
			// the one *_A_BICHO value in this method that does not lead with GrabaCargaBicho.
			case Verbo.Val.V_PREGUNTA_A_BICHO:					pGrabaDelInicio = GrabaCargaPreguntaInterrogatorio;	break;
			
			case Verbo.Val.V_DESENFUNDA_TIRACHINAS:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_TIRACHINAS:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_TIRACHINAS_A_BICHO:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DISPARA_TIRACHINAS_A_POSICION:		pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_DISPARA_TIRACHINAS_A_DUMMY:		pGrabaDelInicio = GrabaCargaDummy;				break;
			case Verbo.Val.V_USA_MUNECO:						pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			case Verbo.Val.V_SOPLETEA_BICHO:					pGrabaDelInicio = GrabaCargaBicho;				break;

			case Verbo.Val.V_APOSTAR_ALIADO:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ENCARAR_POSICION:					pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			
			case Verbo.Val.V_COME_DESDE_INVENTARIO:				pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_COME_LATA:							pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_DERRIBAR_PUERTA:					pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_LADRA_DISTRAE:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			// All five V_SAL_DE_VENTANA_A_* values lead with GrabaCargaBicho, as do the six
			// V_SALTA_POR_VENTANA_* values further down.
			case Verbo.Val.V_SAL_DE_VENTANA_A_ESCALA:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SAL_DE_VENTANA_A_SUELO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SAL_DE_VENTANA_A_FACHADA:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SAL_DE_VENTANA_A_GANCHO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SAL_DE_VENTANA_A_CABLE:			pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_PAUSA_ESCALADA_POSTE:				pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_ESCALA:	pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_INTERACTUO_CONTIGO:				pGrabaDelInicio = GrabaCargaBicho;				break;
			
			// GrabaCargaInfoDobleBicho is used only for V_NARCOTIZA_DESDE_INVENTARIO, while
			// V_NARCOTIZA_A_BICHO takes the ordinary GrabaCargaBicho.
			case Verbo.Val.V_NARCOTIZA_A_BICHO:					pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_NARCOTIZA_DESDE_INVENTARIO:		pGrabaDelInicio = GrabaCargaInfoDobleBicho;		break;

			case Verbo.Val.V_PON_BOTELLA_EN_POSICION:			pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_PON_BOTELLA_NARCOTIZADA_EN_POSICION:pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			case Verbo.Val.V_USA_TELEFONO:						pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_CUELGA_TELEFONO:					pGrabaDelInicio = GrabaCargaBicho;				break;

			case Verbo.Val.V_TREPA_PARED_DESDE_AGUA:			pGrabaDelInicio = GrabaCargaInfoAccesoAFachada;	break;
			
			case Verbo.Val.V_ASOMA_BUCEANDO:					pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_DESASOMA_BUCEANDO:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_SALTA_POR_VENTANA_CON_IMPULSO:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_ESCALA:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_CABLE:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_CANALON:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_FACHADA:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_GANCHO:		pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_VE_A_PUNTO_EN_PARACAIDAS:			pGrabaDelInicio = GrabaCargaPosicion;			break;

			case Verbo.Val.V_LANZA_CUCHILLO_A_BICHO:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_LANZA_CUCHILLO_A_DUMMY:			pGrabaDelInicio = GrabaCargaDummy;				break;
			case Verbo.Val.V_LANZA_CUCHILLO_A_POS:				pGrabaDelInicio = GrabaCargaPosicion;			break;

			case Verbo.Val.V_DESLUMBRA_BICHO:					pGrabaDelInicio = GrabaCargaBicho;				break;

			case Verbo.Val.V_VUELVE_CON_DUENO:					pGrabaDelInicio = GrabaCargaBicho;				break;

			case Verbo.Val.V_PON_GARFIO:						pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_GUARDA_PRIMERA_POSICION_CABLE_GARFIO:pGrabaDelInicio = GrabaCargaPosicion;			break;
			
			case Verbo.Val.V_CUELGA_GARFIO_DE_VENTANA:			pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_DESCUELGA_GARFIO_DE_VENTANA:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_CUELGA_GARFIO_DE_PARED:				pGrabaDelInicio = GrabaCargaInfoPared;			break;
			case Verbo.Val.V_ANULA_TENDER_CABLE_GARFIO:			pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_GARFIO:						pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_PAUSA_ESCALADA_GARFIO:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_SUBE_GARFIO:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_GARFIO:						pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_DESCUELGATE_DE_GARFIO:				pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_GARFIO:			pGrabaDelInicio = GrabaCargaBicho;			break;
			
			case Verbo.Val.V_USA_BOMBA_HUMO:					pGrabaDelInicio = GrabaCargaPosicion;			break;
			case Verbo.Val.V_USA_BOMBA_HUMO_EN_VENTANA:			pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_PONTE_TRAJE_NIEVE_ALIADO:			pGrabaDelInicio = GrabaCargaNada;				break;

			case Verbo.Val.V_COGE_A_WHISKY:						pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SUELTA_A_WHISKY:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_LANZA_BOMBA_GAS:							pGrabaDelInicio = GrabaCargaPosicion;				break;
			case Verbo.Val.V_LANZA_BOMBA_GAS_POR_TRANSFER:			pGrabaDelInicio = GrabaCargaBicho;				break;

			case Verbo.Val.V_DESPEGA:						pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_ATERRIZA:						pGrabaDelInicio = GrabaCargaNada;				break;

			case Verbo.Val.V_TOCAR_FLAUTA:						pGrabaDelInicio = GrabaCargaNada;				break;

			case Verbo.Val.V_ACTUAR_SOBRE:						pGrabaDelInicio = GrabaCargaBicho;				break;

			case Verbo.Val.V_COGE_CHICHINABO_DE_INVENTARIO:		pGrabaDelInicio = GrabaCargaBicho;				break;

			case Verbo.Val.V_ABRE_INVENTARIO:					pGrabaDelInicio = GrabaCargaBicho;				break;

			case Verbo.Val.V_MARCA_BICHO_COMO_ESTAN_EXAMINANDOLO:	pGrabaDelInicio = GrabaCargaBicho;			break;
			case Verbo.Val.V_DESMARCA_BICHO_COMO_ESTAN_EXAMINANDOLO:pGrabaDelInicio = GrabaCargaBicho;			break;

			// GrabaCargaEvento is assigned only to V_LANZA_EVENTO.
			case Verbo.Val.V_LANZA_EVENTO:						pGrabaDelInicio = GrabaCargaEvento;			break;

			case Verbo.Val.V_DESACTIVA_DETONADOR:				pGrabaDelInicio = GrabaCargaBicho;				break;
			
			case Verbo.Val.V_USA_POSTE_CON_CABLE_CON_PAD:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SUBE_POSTE_CON_PAD:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_POSTE_CON_PAD:					pGrabaDelInicio = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_ESCALA_CON_PAD:				pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_SUBE_ESCALA_CON_PAD:				pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_ESCALA_CON_PAD:				pGrabaDelInicio = GrabaCargaNada;				break;

			// V_CONFIRMA_PETICION_INTERCAMBIO leads with GrabaCargaBicho, while both CANCELA_*
			// values lead with GrabaCargaNada.
			case Verbo.Val.V_CONFIRMA_PETICION_INTERCAMBIO:		pGrabaDelInicio = GrabaCargaBicho;				break;
			case Verbo.Val.V_CANCELA_PETICION_INTERCAMBIO:		pGrabaDelInicio = GrabaCargaNada;				break;
			case Verbo.Val.V_CANCELA_PROPUESTA_INTERCAMBIO:		pGrabaDelInicio = GrabaCargaNada;				break;			

			}

		// Picks the closing helper from the same entry value of m_Verbo. Only GrabaCargaNada and
		// GrabaCargaModo occur in this switch, so the third call is always one of those two or,
		// for a value with no case, absent.
		switch	( pOrdenUsuario.m_Verbo )	{
			// A value listed in the leading switch but missing here would keep a null closing
			// helper and make only two calls; giving it GrabaCargaNada keeps the third call in
			// place.
			case Verbo.Val.V_NULO:								pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DESENFUNDA_PISTOLA:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DESENFUNDA_PISTOLAS:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DESENFUNDA_RIFLE:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_ARMA:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			// Every DISPARA_* value closes with GrabaCargaNada, so among the BICHO, POSICION and
			// DUMMY forms only the leading helper differs.
			case Verbo.Val.V_DISPARA_PISTOLA_A_BICHO:				pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_DISPARA_PISTOLAS_A_BICHO:			pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_DISPARA_RIFLE_A_BICHO:				pGrabaDelFinal = GrabaCargaNada;					break;

			case Verbo.Val.V_DISPARA_PISTOLA_A_POSICION:			pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_DISPARA_PISTOLAS_A_POSICION:		pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_DISPARA_RIFLE_A_POSICION:			pGrabaDelFinal = GrabaCargaNada;					break;

			case Verbo.Val.V_DISPARA_PISTOLA_A_DUMMY:			pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_DISPARA_PISTOLAS_A_DUMMY:			pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_DISPARA_RIFLE_A_DUMMY:				pGrabaDelFinal = GrabaCargaNada;					break;

			case Verbo.Val.V_METE_MIRA_EN_VENTANA:				pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_SACA_MIRA_DE_VENTANA:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_APUNTA_A_DIRECCION:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_DISPARA_A_BICHO_RAW:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_A_POSICION_RAW:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			// V_ACUCHILLA is the first value in this switch to close with GrabaCargaModo; its
			// sequence is GrabaCargaVerbo, GrabaCargaBicho, GrabaCargaModo.
			case Verbo.Val.V_ACUCHILLA:							pGrabaDelFinal = GrabaCargaModo;				break;
			
			// V_VETE_A_PUNTO and V_AVANZA_SEGUN_PAD both close with GrabaCargaModo though they
			// lead with GrabaCargaPosicion and GrabaCargaAngulo, so GrabaCargaModo follows leading
			// helpers of different kinds.
			case Verbo.Val.V_VETE_A_PUNTO:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_DE_IR:							pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_AVANZA_SEGUN_PAD:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_AGACHATE:							pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_LEVANTATE:							pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_AGACHA_LEVANTA:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			// V_TELETRANSPORTATE_A_PUNTO closes with GrabaCargaNada, so it ends on a different
			// call from V_VETE_A_PUNTO even though both lead with GrabaCargaPosicion.
			case Verbo.Val.V_TELETRANSPORTATE_A_PUNTO:			pGrabaDelFinal = GrabaCargaNada;					break;

			// V_MONTA_VEHICULO and V_CONDUCE_A_PUNTO close with GrabaCargaModo; the other vehicle
			// values through V_CONDUCE_SEGUN_TECLADO close with GrabaCargaNada.
			case Verbo.Val.V_MONTA_VEHICULO:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_CONDUCE_A_PUNTO:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_DE_CONDUCIR:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_DE_VEHICULO:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO:		pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_VEHICULO_DISPARA_BICHO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_VEHICULO_DISPARA_POSICION:			pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_CONDUCE_SEGUN_TECLADO:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_SALTA_ZODIAK:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_MONTA_INTERIOR_VEHICULO:			pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SIENTATE_EN_CONDUCTOR:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SIENTATE_EN_ARTILLERO:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SAL_DE_ASIENTO_ARTILLERO:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_POR_ESCOTILLA:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_INTERIOR_EXTERIOR_VEHICULO:		pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_TRANSFER:						pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_COGE_BICHO:							pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_DE_COGER:						pGrabaDelFinal = GrabaCargaNada;				break;

			// Every value whose leading helper is GrabaCargaInfoSoltar,
			// GrabaCargaInfoIntercambiar, GrabaCargaInfoColocar or GrabaCargaInfoObjeto closes
			// with GrabaCargaNada.
			case Verbo.Val.V_SUELTA_BICHO_DESDE_JUEGO:		        pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_ACTIVA_SENUELO:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DESACTIVA_SENUELO:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_PON_SENUELO:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			// V_ESCALA_MURO closes with GrabaCargaModo after GrabaCargaInfoPosiciones, as
			// V_ENCARAMATE does further down; V_SUBE_MURO and V_BAJA_MURO close with
			// GrabaCargaNada.
			case Verbo.Val.V_ESCALA_MURO:							pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SUBE_MURO:						    pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_MURO:						    pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_PASA_OBJETO:		                pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_COLOCA_OBJETO:		                pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_SUELTA_BICHO_DESDE_INVENTARIO:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DUPLICA_Y_SUELTA:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_CREA_CARGADOR_Y_SUELTA:				pGrabaDelFinal = GrabaCargaNada;				break;						

			case Verbo.Val.V_DUPLICA_EL_OBJETO:					pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_CREA_CARGADOR:						pGrabaDelFinal = GrabaCargaNada;					break;

			case Verbo.Val.V_DUPLICA_Y_PASA:					pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_CREA_CARGADOR_Y_PASA:				pGrabaDelFinal = GrabaCargaNada;					break;

			case Verbo.Val.V_ROTA_UNIFORME:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			// For ESCALA, POSTE, ASCENSOR, GARFIO and the _CON_PAD forms, the V_USA_* value closes
			// with GrabaCargaModo and every PAUSA_*, SUBE_* and BAJA_* value closes with
			// GrabaCargaNada.
			case Verbo.Val.V_USA_ESCALA:							pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_USA_ACCESO_A_ESCALA:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_PAUSA_ESCALADA:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SUBE_ESCALA:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_ESCALA:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_ASOMATE_A_ESCALA:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DESCUELGATE:							pGrabaDelFinal = GrabaCargaNada;				break;
			
			// V_COGE_CADAVER is the only value in this group of four to close with GrabaCargaModo;
			// V_TIRA_MUERTO shares its GrabaCargaBicho leading helper but closes with
			// GrabaCargaNada.
			case Verbo.Val.V_COGE_CADAVER:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_TIRA_MUERTO:						pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_TIRA_MUERTO_A_POS:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ENTIERRA_MUERTO:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_NADA_A_PUNTO:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_PARA_NADAR:							pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_TRANSFER_ACUATICO:				pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_DISTRAE_A_BICHO:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_DE_DISTRAER:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_VETE_A_PUNTO_DISTRAYENDO:			pGrabaDelFinal = GrabaCargaModo;				break;
			
			// Both V_ORDENA_* values close with GrabaCargaNada, like V_VETE_A_PUNTO_DETECTANDO,
			// whereas V_VETE_A_PUNTO_DISTRAYENDO closes with GrabaCargaModo; all four lead with
			// GrabaCargaPosicion.
			case Verbo.Val.V_ORDENA_IR_A_PUNTO:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ORDENA_MIRAR:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_SALTA_VALLA:						pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_SUMERGETE:							pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_EMERGE:								pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_BUCEA_A_PUNTO:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_EMERGE_A_ORILLA_EN_PUNTO:			pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_PARA_BUCEAR:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_BUCEA_SEGUN_TECLADO:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_TRANSFER_SUMERGIDO:				pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_BUCEA_SEGUN_PAD:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			// V_ENCARAMATE and V_USA_ARMA_ESTATICA close with GrabaCargaModo, while the two
			// V_ARMA_ESTATICA_DISPARA_* values close with GrabaCargaNada.
			case Verbo.Val.V_ENCARAMATE:							pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_USA_ARMA_ESTATICA:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_ARMA_ESTATICA_DISPARA_BICHO:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ARMA_ESTATICA_DISPARA_POSICION:		pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_EXAMINA_BICHO:						pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_EXAMINA_INTERRUPTOR:				pGrabaDelFinal = GrabaCargaModo;				break;

			case Verbo.Val.V_DEJA_DE_EXAMINAR:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			// Every value that leads with GrabaCargaInfoPared closes with GrabaCargaModo;
			// V_DESPEGATE_DE_PARED also closes with GrabaCargaModo although it leads with
			// GrabaCargaPosicion.
			case Verbo.Val.V_PEGATE_A_PARED:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_VES_SOBRE_PARED:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_CAMBIA_DE_PARED:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DESPEGATE_DE_PARED:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_EMBORRACHA_BICHO:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_DE_EMBORRACHAR:				pGrabaDelFinal = GrabaCargaNada;				break;
				
			case Verbo.Val.V_REPARA_VEHICULO:					pGrabaDelFinal = GrabaCargaModo;				break;
				
			case Verbo.Val.V_USA_POSTE_CON_CABLE:				pGrabaDelFinal = GrabaCargaModo;				break;

			case Verbo.Val.V_GOTO_INICIO_CABLE:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_GOTO_FIN_CABLE:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DEJA_CABLE:							pGrabaDelFinal = GrabaCargaNada;				break;			
			
			case Verbo.Val.V_ASOMATE_A_TRANSFER_EN_CABLE:		pGrabaDelFinal = GrabaCargaModo;				break;
			// Every CUELATE_POR_TRANSFER_* form closes with GrabaCargaNada; the plain
			// V_CUELATE_POR_TRANSFER further down is the only CUELATE value given GrabaCargaModo.
			case Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CABLE:	pGrabaDelFinal = GrabaCargaNada;				break;
						
			case Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_CABLE:pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_CABLE:pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_POSTE:							pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SUBE_POSTE:							pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_POSTE:							pGrabaDelFinal = GrabaCargaNada;				break;

			// The grenade values, like the LANZA_MOLOTOV and LANZA_BOMBA_GAS pairs, close with
			// GrabaCargaNada in both their plain and _POR_TRANSFER forms.
			case Verbo.Val.V_LANZA_GRANADA:							pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_LANZA_GRANADA_POR_TRANSFER:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_DETECTA_EXPLOSIVOS:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_VETE_A_PUNTO_DETECTANDO:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_GUARDA_DETECTOR:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			// V_ASOMATE_A_TRANSFER and its _EN_CABLE form close with GrabaCargaModo, but
			// V_ASOMATE_A_TRANSFER_EN_PARED closes with GrabaCargaNada, so the three do not share
			// a closing step.
			case Verbo.Val.V_ASOMATE_A_TRANSFER:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_DE_ASOMARTE:					pGrabaDelFinal = GrabaCargaNada;				break;			
			case Verbo.Val.V_CENTRA_VENTANA_DRAMATICA:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO:		pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_APUNTA_POR_TRANSFER:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_APUNTA_RIFLE_POR_VENTANA:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DEJA_DE_APUNTAR_POR_TRANSFER:		pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_DISPVENTANA_A_POSICION:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPVENTANA_A_BICHO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPVENTANA_A_DUMMY:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_SALTA_POR_TRANSFER:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_DEJA_CANALON:							pGrabaDelFinal = GrabaCargaNada;				break;			
			case Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CANALON:	pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_ABRE_CAJA_FUERTE:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_USA_TRAMPOLIN:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_DE_TIRARTE_DE_CABEZA:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_ATIENDE_USUARIO:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_VUELVE_A_SCRIPT:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_SET_AP_DEPIE:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SET_AP_ARRODILLADO:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SET_AP_TUMBADO:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			// Every value from V_VIGILA_ZONA to V_DESAPOSTATE closes with GrabaCargaNada,
			// including those that lead with GrabaCargaPosicion or GrabaCargaBicho.
			case Verbo.Val.V_VIGILA_ZONA:						pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_VIGILA_COMO_ESTES:					pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_PONTE_DEPIE:						pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_TUMBATE:							pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_ARRODILLATE:						pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_PARAPETATE_ABAJO:					pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_PARAPETATE_DE_PIE:					pGrabaDelFinal = GrabaCargaNada;					break;
						
			case Verbo.Val.V_VIGILA_EN_VENTANA:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DEJA_DE_VIGILAR_EN_VENTANA:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_PONTE_EN_MODO_ATAQUE:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_PONTE_EN_MODO_NO_ATAQUE:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_GIRA_HACIA_POSICION:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DESAPOSTATE:							pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_CURATE:								pGrabaDelFinal = GrabaCargaNada;				break;
			// V_CURA_A_BICHO closes with GrabaCargaModo but V_CURATE_DESDE_INVENTARIO closes with
			// GrabaCargaNada, though both lead with GrabaCargaBicho; both V_MANDA_* values close
			// with GrabaCargaNada as well.
			case Verbo.Val.V_CURA_A_BICHO:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_CURATE_DESDE_INVENTARIO:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_CORTA_ALAMBRADA:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_ABRE_CON_SOPLETE:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_MANDA_QUE_TE_SIGA:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_MANDA_QUE_ESPERE:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_DISPARA_LANZALLAMAS:				pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_DEJA_DISPARAR_LANZALLAMAS:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DESENFUNDA_LANZALLAMAS:				pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_ENFUNDA_LANZALLAMAS:				pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_DISPARA_BAZOOKA_A_BICHO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_BAZOOKA_A_DUMMY:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_BAZOOKA_A_POSICION:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DESENFUNDA_BAZOOKA:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_BAZOOKA:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_MIRA_CON_PRISMATICOS:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_GUARDA_PRISMATICOS:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			
			// Worked trace for V_CUELATE_POR_TRANSFER: GrabaCargaVerbo, GrabaCargaBicho, then
			// GrabaCargaModo from here.
			case Verbo.Val.V_CUELATE_POR_TRANSFER:				pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_USA_SILBATO:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_ASCENSOR:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SUBE_ASCENSOR:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_ASCENSOR:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			// The four PON_*_EN_POSICION values close with GrabaCargaModo after
			// GrabaCargaPosicion; the five V_ACTIVA_BOMBA_* values use GrabaCargaNada in both
			// switches.
			case Verbo.Val.V_PON_BOMBA_ACT_EN_POSICION:			pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_PON_BOMBA_TIEMPO_EN_POSICION:		pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_PON_MINA_EN_POSICION:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_PON_MINACONTRACARRO_EN_POSICION:	pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_ACTIVA_BOMBA_1:						pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_ACTIVA_BOMBA_2:						pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_ACTIVA_BOMBA_3:						pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_ACTIVA_BOMBA_4:						pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_ACTIVA_BOMBA_5:						pGrabaDelFinal = GrabaCargaNada;					break;
			
			// V_DESACTIVA_EXPLOSIVO closes with GrabaCargaNada, while V_DESACTIVA_MINA_MARINA and
			// V_DESACTIVA_DETONADOR close with GrabaCargaModo; all three lead with
			// GrabaCargaBicho.
			case Verbo.Val.V_DESACTIVA_EXPLOSIVO:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_FUERZA_CERRADURA:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_FUERZA_CAJA:						pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_ABRE_CON_LLAVE:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_ROMPE_CUELLO:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_USA_JERINGUILLA:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DESACTIVA_MINA_MARINA:				pGrabaDelFinal = GrabaCargaModo;				break;
			
			// V_ESCONDETE and V_ENTIERRATE close with GrabaCargaModo; both SAL_DEL_ESCONDITE forms
			// and V_SAL_DEL_HOYO close with GrabaCargaNada.
			case Verbo.Val.V_ESCONDETE:							pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SAL_DEL_ESCONDITE:					pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO:		pGrabaDelFinal = GrabaCargaNada;					break;
			case Verbo.Val.V_ENTIERRATE:							pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SAL_DEL_HOYO:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			// The three TREPA_PARED forms here and V_TREPA_PARED_DESDE_AGUA all close with
			// GrabaCargaModo, whatever their distinct leading helpers; V_DEJA_DE_TREPAR closes
			// with GrabaCargaNada.
			case Verbo.Val.V_TREPA_PARED_CON_CABLE:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_TREPA_PARED_CON_VALLA:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_TREPA_PARED:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_DE_TREPAR:					    pGrabaDelFinal = GrabaCargaNada;					break;
			// From V_MUEVETE_POR_PARED to V_TREPA_SEGUN_PAD every value closes with
			// GrabaCargaNada, whether it leads with GrabaCargaInfoMoversePorFachada,
			// GrabaCargaBicho, GrabaCargaInfoRaton, GrabaCargaAngulo or GrabaCargaNada.
			case Verbo.Val.V_MUEVETE_POR_PARED:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ASOMATE_A_TRANSFER_EN_PARED:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED:pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_CENTRA_VENTANA_DRAMATICA_EN_PARED:	pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_CUELATE_POR_TRANSFER_EN_PARED:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_DE_FACHADA:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_PARED:pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SUBE_POR_PARED:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_POR_PARED:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_TREPA_SEGUN_PAD:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_ATONTA:								pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_GOLPEA_PARED:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_GOLPEA_FUERTE_PARED:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_GOLPEA_PARED_DESDE_PARED:			pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_GOLPEA_FUERTE_PARED_DESDE_PARED:	pGrabaDelFinal = GrabaCargaModo;				break;
			
			
			case Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR:		pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_LANZA_MOLOTOV:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_LANZA_MOLOTOV_POR_TRANSFER:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_RADIO:							pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_PEGATE_A_BICHO:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DESPEGATE_DE_BICHO:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_ROBA:								pGrabaDelFinal = GrabaCargaNada;				break;
			
			// V_EMPUJA closes with GrabaCargaModo; of the COMIDA values, only V_USARCOMIDAPECES
			// does too, while both LANZARCOMIDAPERRO forms close with GrabaCargaNada.
			case Verbo.Val.V_EMPUJA:								pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_LANZARCOMIDAPERRO:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_LANZARCOMIDAPERRO_NARCOTIZADA:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USARCOMIDAPECES:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_DESENFUNDA_ARPON:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_ARPON_A_BICHO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_ARPON_A_POSICION:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_ARPON_A_DUMMY:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_ARPON:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_LANZARTABACO:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_TRANSPORTA_OBJETO:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_INTERRUPTOR:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_DESENFUNDA_METRALLETA:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_METRALLETA:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_METRALLETA_A_BICHO:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_METRALLETA_A_POSICION:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_METRALLETA_A_DUMMY:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			// All four ESCALA values here close with GrabaCargaModo, although two lead with
			// GrabaCargaInfoPared and two with GrabaCargaBicho.
			case Verbo.Val.V_DEJA_ESCALA:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SACA_ESCALA_POR_VENTANA:			pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_ESCALA_SABANA:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SACA_ESCALA_SABANA_POR_VENTANA:		pGrabaDelFinal = GrabaCargaModo;					break;
			
			case Verbo.Val.V_AMORDAZA:							pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_DESENFUNDA_RIFLECORTO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_RIFLECORTO:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_RIFLECORTO_A_BICHO:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_RIFLECORTO_A_POSICION:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_RIFLECORTO_A_DUMMY:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_PON_CEPO:							pGrabaDelFinal = GrabaCargaNada;				break;
			// In the trap group only V_PON_CEPO closes with GrabaCargaNada; the other five close
			// with GrabaCargaModo.
			case Verbo.Val.V_EXCAVA_TRAMPA_FOSO:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_RECUERDA_PUNTO_TRAMPA_CABLE:		pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_TIENDE_TRAMPA_CABLE:				pGrabaDelFinal = GrabaCargaModo;				break;
			// V_ANULA_TENDER_TRAMPA_CABLE is the only value in this method that leads with
			// GrabaCargaNada and closes with GrabaCargaModo; its sequence is GrabaCargaVerbo,
			// GrabaCargaNada, GrabaCargaModo.
			case Verbo.Val.V_ANULA_TENDER_TRAMPA_CABLE:			pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE:	pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_PONTE_TRAJENIEVE:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_PONTE_TRAJE_BUZO:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_PONTE_TRAJE_PRESO:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_PONTE_VESTIDONATACHA:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_QUITAR_TRAJE:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_DISFRAZ_SOLDADO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_PATRULLERO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_CABO:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_OFICIAL:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_SOLDADONIEVE:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_PATRULLERONIEVE:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_CABONIEVE:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_OFICIALNIEVE:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_DISFRAZ_SOLDADO_JAPONES:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_QUITATE_DISFRAZ:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_LIBERACHUSMA:						pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_INTERROGA_A_BICHO:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_DEJA_DE_INTERROGAR:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_PREGUNTA_A_BICHO:					    pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_DESENFUNDA_TIRACHINAS:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ENFUNDA_TIRACHINAS:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_TIRACHINAS_A_BICHO:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_TIRACHINAS_A_POSICION:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DISPARA_TIRACHINAS_A_DUMMY:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_MUNECO:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_SOPLETEA_BICHO:					pGrabaDelFinal = GrabaCargaModo;				break;

			case Verbo.Val.V_APOSTAR_ALIADO:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ENCARAR_POSICION:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			
			case Verbo.Val.V_COME_DESDE_INVENTARIO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_COME_LATA:							pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_DERRIBAR_PUERTA:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_LADRA_DISTRAE:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			// All five V_SAL_DE_VENTANA_A_* values close with GrabaCargaNada, whereas the six
			// V_SALTA_POR_VENTANA_* values further down close with GrabaCargaModo; both groups
			// lead with GrabaCargaBicho.
			case Verbo.Val.V_SAL_DE_VENTANA_A_ESCALA:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_DE_VENTANA_A_SUELO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_DE_VENTANA_A_FACHADA:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_DE_VENTANA_A_GANCHO:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SAL_DE_VENTANA_A_CABLE:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_PAUSA_ESCALADA_POSTE:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_ESCALA:		pGrabaDelFinal = GrabaCargaNada;					break;
			
			case Verbo.Val.V_INTERACTUO_CONTIGO:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_NARCOTIZA_A_BICHO:					pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_NARCOTIZA_DESDE_INVENTARIO:			pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_PON_BOTELLA_EN_POSICION:			pGrabaDelFinal = GrabaCargaModo;					break;
			case Verbo.Val.V_PON_BOTELLA_NARCOTIZADA_EN_POSICION:pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_USA_TELEFONO:						pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_CUELGA_TELEFONO:					pGrabaDelFinal = GrabaCargaModo;				break;

			case Verbo.Val.V_TREPA_PARED_DESDE_AGUA:			pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_ASOMA_BUCEANDO:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DESASOMA_BUCEANDO:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			// Worked trace for any V_SALTA_POR_VENTANA_* value: GrabaCargaVerbo, GrabaCargaBicho,
			// GrabaCargaModo.
			case Verbo.Val.V_SALTA_POR_VENTANA_CON_IMPULSO:		pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_ESCALA:			pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_CABLE:			pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_CANALON:		pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_FACHADA:		pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SALTA_POR_VENTANA_A_GANCHO:		pGrabaDelFinal = GrabaCargaModo;				break;

			case Verbo.Val.V_VE_A_PUNTO_EN_PARACAIDAS:			pGrabaDelFinal = GrabaCargaNada;					break;

			case Verbo.Val.V_LANZA_CUCHILLO_A_BICHO:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_LANZA_CUCHILLO_A_DUMMY:			pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_LANZA_CUCHILLO_A_POS:				pGrabaDelFinal = GrabaCargaNada;					break;

			case Verbo.Val.V_DESLUMBRA_BICHO:					pGrabaDelFinal = GrabaCargaModo;				break;

			case Verbo.Val.V_VUELVE_CON_DUENO:					pGrabaDelFinal = GrabaCargaModo;					break;

			// The GARFIO values that lead with GrabaCargaPosicion, GrabaCargaBicho or
			// GrabaCargaInfoPared close with GrabaCargaModo; V_ANULA_TENDER_CABLE_GARFIO uses
			// GrabaCargaNada in both switches, unlike V_ANULA_TENDER_TRAMPA_CABLE.
			case Verbo.Val.V_PON_GARFIO:							pGrabaDelFinal = GrabaCargaModo;					break;
			case Verbo.Val.V_GUARDA_PRIMERA_POSICION_CABLE_GARFIO:pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_CUELGA_GARFIO_DE_VENTANA:			pGrabaDelFinal = GrabaCargaModo;					break;
			case Verbo.Val.V_DESCUELGA_GARFIO_DE_VENTANA:		pGrabaDelFinal = GrabaCargaModo;					break;
			case Verbo.Val.V_CUELGA_GARFIO_DE_PARED:				pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_ANULA_TENDER_CABLE_GARFIO:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_GARFIO:						pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_PAUSA_ESCALADA_GARFIO:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_SUBE_GARFIO:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_GARFIO:						pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_DESCUELGATE_DE_GARFIO:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_GARFIO:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_BOMBA_HUMO:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_USA_BOMBA_HUMO_EN_VENTANA:			pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_PONTE_TRAJE_NIEVE_ALIADO:			pGrabaDelFinal = GrabaCargaNada;				break;

			// V_COGE_A_WHISKY closes with GrabaCargaModo after GrabaCargaBicho; V_SUELTA_A_WHISKY
			// uses GrabaCargaNada in both switches.
			case Verbo.Val.V_COGE_A_WHISKY:						pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SUELTA_A_WHISKY:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_LANZA_BOMBA_GAS:							pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_LANZA_BOMBA_GAS_POR_TRANSFER:			pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_DESPEGA:						pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_ATERRIZA:						pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_TOCAR_FLAUTA:						pGrabaDelFinal = GrabaCargaNada;				break;

			// V_ACTUAR_SOBRE, V_COGE_CHICHINABO_DE_INVENTARIO, V_ABRE_INVENTARIO and both MARCA
			// values lead with GrabaCargaBicho yet close with GrabaCargaNada, as does
			// V_LANZA_EVENTO after GrabaCargaEvento.
			case Verbo.Val.V_ACTUAR_SOBRE:						pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_COGE_CHICHINABO_DE_INVENTARIO:		pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_ABRE_INVENTARIO:					pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_MARCA_BICHO_COMO_ESTAN_EXAMINANDOLO:	pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_DESMARCA_BICHO_COMO_ESTAN_EXAMINANDOLO:pGrabaDelFinal = GrabaCargaNada;				break;

			case Verbo.Val.V_LANZA_EVENTO:						pGrabaDelFinal = GrabaCargaNada;				break;

			// V_DESACTIVA_DETONADOR closes with GrabaCargaModo; among the _CON_PAD values that
			// follow, only the two V_USA_* forms do.
			case Verbo.Val.V_DESACTIVA_DETONADOR:				pGrabaDelFinal = GrabaCargaModo;				break;
			
			case Verbo.Val.V_USA_POSTE_CON_CABLE_CON_PAD:		pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SUBE_POSTE_CON_PAD:					pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_POSTE_CON_PAD:					pGrabaDelFinal = GrabaCargaNada;				break;
			
			case Verbo.Val.V_USA_ESCALA_CON_PAD:					pGrabaDelFinal = GrabaCargaModo;				break;
			case Verbo.Val.V_SUBE_ESCALA_CON_PAD:				pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_BAJA_ESCALA_CON_PAD:				pGrabaDelFinal = GrabaCargaNada;				break;
			
			
			// All three intercambio values close with GrabaCargaNada, including
			// V_CONFIRMA_PETICION_INTERCAMBIO, which leads with GrabaCargaBicho.
			case Verbo.Val.V_CONFIRMA_PETICION_INTERCAMBIO:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_CANCELA_PETICION_INTERCAMBIO:		pGrabaDelFinal = GrabaCargaNada;				break;
			case Verbo.Val.V_CANCELA_PROPUESTA_INTERCAMBIO:		pGrabaDelFinal = GrabaCargaNada;				break;			


			}

		// Runs first for every order that reaches this point, including verbs with no case in
		// either switch, so its calls on _pRW always precede those of the two helpers.
		GrabaCargaVerbo( 			_pRW , pOrdenUsuario );

		// Skipped only when m_Verbo matched no case in the leading switch; every case there
		// assigns a method group, which never yields a null delegate.
		if	(pGrabaDelInicio!=null){
			pGrabaDelInicio(			_pRW , pOrdenUsuario);
		}

		// Runs after the leading helper, so for a verb with both helpers the closing helper's
		// calls on _pRW come last; swapping these two blocks would change that order for every
		// such verb.
		if	(pGrabaDelFinal!=null){
			pGrabaDelFinal(			_pRW , pOrdenUsuario);
		}
		
		// Constant result: a failure in GrabaCargaVerbo or a helper is not reflected here, and the
		// only way one can stop this method early is by throwing.
		return 0;
	}


}	// class TOrdenUsuario
