/*
 * Gives CMotorPeaton one static forwarding method per STIN_ state, plus two static helpers: one
 * finds the wall that joins two facades, and one checks whether a sector can be walked. Each
 * SubRunCaller takes the motor as a parameter and calls that motor's matching SubRunSTIN_ instance
 * method. It adds no logic of its own and shares no state. Because these methods are static and
 * the instance is passed in, a single method reference can serve every motor without being bound
 * to one object. GetParedComun reads only the two facades it is given. Criteria_SectorTransitable
 * reads only the sector it is given.
 */
using UnityEngine;

public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// Every caller below follows the same pattern: it dereferences pMotorPeaton and calls the
    /// instance method with the same suffix. A null motor therefore raises NullReferenceException
    /// here, and the behaviour of each state lives entirely in the SubRunSTIN_ method. To add a
    /// state, write both the instance method and a forwarder with this exact parameter list, so
    /// every forwarder keeps the same shape.
    /// </summary>
    private static void SubRunCallerSTIN_GIRANDO_EN_GOTOPOS_CABLE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_GIRANDO_EN_GOTOPOS_CABLE(); }
    private static void SubRunCallerSTIN_DETENIDO_CABLE_ANTES_SALTO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_DETENIDO_CABLE_ANTES_SALTO(); }
    private static void SubRunCallerSTIN_SALTANDO_AGUA_DESDE_CABLE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_AGUA_DESDE_CABLE(); }
    private static void SubRunCallerSTIN_COGIENDO_POSTE_DESDE_CABLE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_COGIENDO_POSTE_DESDE_CABLE(); }
    /// <summary>
    /// These three forwarders cover the CANALON states. They are written without inner spacing, but
    /// they behave the same as the rest: one call, nothing before or after it.
    /// </summary>
    private static void SubRunCallerSTIN_COLGANDOSE_DE_CANALON(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_COLGANDOSE_DE_CANALON();}
	private static void SubRunCallerSTIN_PASANDO_CANALON(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_PASANDO_CANALON();}
	private static void SubRunCallerSTIN_VOLVIENDO_VENTANA_DESDE_CANALON(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_VOLVIENDO_VENTANA_DESDE_CANALON();}
    /// <summary>
    /// The SALTANDO_VENTANA forwarders come in PRE_ and non-PRE variants for CANALON, CABLE,
    /// ESCALA, IMPULSADO and FACHADA. Each variant maps to its own instance method, so renaming one
    /// side means renaming its partner here as well.
    /// </summary>
    private static void SubRunCallerSTIN_SALTANDO_VENTANA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA(); }
	private static void SubRunCallerSTIN_SALTANDO_VENTANA_T2(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_T2(); }
    private static void SubRunCallerSTIN_SALTANDO_VENTANA_CANALON(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_CANALON(); }
    private static void SubRunCallerSTIN_SALTANDO_VENTANA_PRE_CABLE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_PRE_CABLE(); }
    private static void SubRunCallerSTIN_SALTANDO_VENTANA_CABLE(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_CABLE();}
    private static void SubRunCallerSTIN_SALTANDO_VENTANA_DESDE_CABLE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_DESDE_CABLE(); }
    /// <summary>
    /// The _T2 forwarders are separate entry points that call separate _T2 instance methods.
    /// Changing the base state does not change its _T2 counterpart.
    /// </summary>
    private static void SubRunCallerSTIN_COLANDOSE_VENTANA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_COLANDOSE_VENTANA(); }
	private static void SubRunCallerSTIN_COLANDOSE_VENTANA_T2(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_COLANDOSE_VENTANA_T2(); }
	private static void SubRunCallerSTIN_SALTANDO_VENTANA_PRE_ESCALA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_PRE_ESCALA(); }
    private static void SubRunCallerSTIN_SALTANDO_VENTANA_ESCALA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_ESCALA(); }
    private static void SubRunCallerSTIN_SALTANDO_VENTANA_PRE_IMPULSADO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_PRE_IMPULSADO(); }
    private static void SubRunCallerSTIN_SALTANDO_VENTANA_IMPULSADO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_IMPULSADO(); } 
	/// <summary>
	/// The water and ZAMBULL states, including the _BUSCADOR and _SIN_ANIM variants, each get a
	/// distinct forwarder. No variant falls through to another variant's handler.
	/// </summary>
	private static void SubRunCallerSTIN_SALTANDO_AGUA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_AGUA(); } 
	private static void SubRunCallerSTIN_ENCARANDO_ZAMBULLIRSE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ENCARANDO_ZAMBULLIRSE(); } 
	private static void SubRunCallerSTIN_ZAMBULLENDOSE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ZAMBULLENDOSE(); } 
	private static void SubRunCallerSTIN_ENCARANDO_ZAMBULLIRSE_BUSCADOR(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ENCARANDO_ZAMBULLIRSE_BUSCADOR(); } 
	private static void SubRunCallerSTIN_ZAMBULLENDOSE_BUSCADOR(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ZAMBULLENDOSE_BUSCADOR(); } 
	private static void SubRunCallerSTIN_ZAMBULLENDOSE_BUSCADOR_SIN_ANIM(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ZAMBULLENDOSE_BUSCADOR_SIN_ANIM(); } 
	private static void SubRunCallerSTIN_SALTANDO_DE_ACANTILADO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_DE_ACANTILADO(); }
    private static void SubRunCallerSTIN_ENCARANDO_ACANTILADO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ENCARANDO_ACANTILADO(); }
    /// <summary>
    /// The two wall-contact states come right before the CAYENDO family. Their order in this file
    /// has no effect at runtime, since each method is separate.
    /// </summary>
    private static void SubRunCallerSTIN_ESPALDANDO_PEGADO_PARED(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ESPALDANDO_PEGADO_PARED(); }
	private static void SubRunCallerSTIN_PEGADO_PARED_ANDANDO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PEGADO_PARED_ANDANDO(); }
	private static void SubRunCallerSTIN_CAYENDO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CAYENDO(); }
	private static void SubRunCallerSTIN_CAYENDO_ATRAVESANDO_INTRANSITABLES(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CAYENDO_ATRAVESANDO_INTRANSITABLES();}
	/// <summary>
	/// One forwarder exists for each CAYENDO variant, with SAFE and INCORPORANDOSE_CAIDA continuing
	/// this group after the blank line. Any variant with no forwarder here cannot be run through
	/// this path.
	/// </summary>
	private static void SubRunCallerSTIN_CAYENDO_AGUA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CAYENDO_AGUA(); }

	private static void SubRunCallerSTIN_CAYENDO_SAFE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CAYENDO_SAFE(); }
	private static void SubRunCallerSTIN_INCORPORANDOSE_CAIDA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_INCORPORANDOSE_CAIDA(); }
	private static void SubRunCallerSTIN_CAYENDO_DE_FACHADA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CAYENDO_DE_FACHADA(); }
	private static void SubRunCallerSTIN_CAMBIANDO_MODO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CAMBIANDO_MODO(); }
    private static void SubRunCallerSTIN_APARTANDOSE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_APARTANDOSE(); }
    private static void SubRunCallerSTIN_PUNTOALCANZADO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PUNTOALCANZADO(); }
    /// <summary>
    /// The door states go from ENCARANDO to DERRIBANDO, then the CRUZADO_UMBRAL and DE_SECTOR
    /// variants, then FRENANDO. Each of them still just forwards a single call.
    /// </summary>
    private static void SubRunCallerSTIN_ENCARANDO_DERRIBAR_PUERTA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ENCARANDO_DERRIBAR_PUERTA(); }
    private static void SubRunCallerSTIN_DERRIBANDO_PUERTA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_DERRIBANDO_PUERTA(); }
	private static void SubRunCallerSTIN_DERRIBANDO_PUERTA_CRUZADO_UMBRAL(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_DERRIBANDO_PUERTA_CRUZADO_UMBRAL(); }
	private static void SubRunCallerSTIN_DERRIBANDO_PUERTA_DE_SECTOR(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_DERRIBANDO_PUERTA_DE_SECTOR(); }
	private static void SubRunCallerSTIN_FRENANDO_TRAS_DERRIBAR_PUERTA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_FRENANDO_TRAS_DERRIBAR_PUERTA(); }

	/// <summary>
	/// The FACHADA forwarders make up the largest group. The POR_ARRIBA, DESDE_AGUA and ENCARA
	/// suffixes each select their own instance method, with nothing shared between them.
	/// </summary>
	private static void SubRunCallerSTIN_AVANZANDO_FACHADA(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_AVANZANDO_FACHADA();}
	private static void SubRunCallerSTIN_AVANZANDO_FACHADA_BUSCADOR(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_AVANZANDO_FACHADA_BUSCADOR();}
	private static void SubRunCallerSTIN_CAMBIANDO_DE_FACHADA(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_CAMBIANDO_DE_FACHADA();}
	private static void SubRunCallerSTIN_PEGANDOSE_A_FACHADA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PEGANDOSE_A_FACHADA(); } 
	private static void SubRunCallerSTIN_PEGANDOSE_A_FACHADA_DESDE_AGUA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PEGANDOSE_A_FACHADA_DESDE_AGUA(); }
	private static void SubRunCallerSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA(); }
	private static void SubRunCallerSTIN_PEGANDOSE_A_FACHADA_ENCARA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PEGANDOSE_A_FACHADA_ENCARA(); } 
	private static void SubRunCallerSTIN_PEGANDOSE_A_FACHADA_ENCARA_DESDE_AGUA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PEGANDOSE_A_FACHADA_ENCARA_DESDE_AGUA(); }
	private static void SubRunCallerSTIN_PEGANDOSE_A_ESCALA_ENCARA_DESDE_AGUA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PEGANDOSE_A_ESCALA_ENCARA_DESDE_AGUA(); }
	private static void SubRunCallerSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA_ENCARA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PEGANDOSE_A_FACHADA_POR_ARRIBA_ENCARA(); }
	private static void SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_FACHADA(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_COLANDOSE_VENTANA_DESDE_FACHADA();}
	private static void SubRunCallerSTIN_COLANDOSE_VENTANA_DESDE_FACHADA_T2(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_COLANDOSE_VENTANA_DESDE_FACHADA_T2();}
	private static void SubRunCallerSTIN_ESCALANDO_VALLA_DESDE_FACHADA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ESCALANDO_VALLA_DESDE_FACHADA(); }
	private static void SubRunCallerSTIN_SALIENDO_POR_ARRIBA_DE_FACHADA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALIENDO_POR_ARRIBA_DE_FACHADA(); }
	private static void SubRunCallerSTIN_ESCALANDO_CANALON_DESDE_FACHADA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ESCALANDO_CANALON_DESDE_FACHADA(); }
    private static void SubRunCallerSTIN_SALTANDO_VENTANA_PRE_FACHADA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_PRE_FACHADA(); }
    private static void SubRunCallerSTIN_SALTANDO_VENTANA_FACHADA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_SALTANDO_VENTANA_FACHADA(); } 
	private static void SubRunCallerSTIN_PASANDO_VALLA_HASTA_FACHADA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PASANDO_VALLA_HASTA_FACHADA(); }
	private static void SubRunCallerSTIN_PASANDO_VALLA_HASTA_FACHADA_ENCARA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_PASANDO_VALLA_HASTA_FACHADA_ENCARA(); }
	private static void SubRunCallerSTIN_ESCALANDO_FACHADA_HACIA_ARRIBA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ESCALANDO_FACHADA_HACIA_ARRIBA(); } 
	private static void SubRunCallerSTIN_ESCALANDO_FACHADA_HACIA_ABAJO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_ESCALANDO_FACHADA_HACIA_ABAJO(); } 
	private static void SubRunCallerSTIN_FACHADA_PUNTO_ALCANZADO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_FACHADA_PUNTO_ALCANZADO(); }
	
    /// <summary>
    /// The CONTROLPAD forwarders follow the same single-call shape as the scripted states. Nothing
    /// here checks or reads input before forwarding.
    /// </summary>
    private static void SubRunCallerSTIN_CONTROLPAD_AVANZANDO(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_CONTROLPAD_AVANZANDO();}
    private static void SubRunCallerSTIN_CONTROLPAD_AVANZANDO_FACHADA(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CONTROLPAD_AVANZANDO_FACHADA(); }
    private static void SubRunCallerSTIN_CONTROLPAD_AVANZANDO_CABLE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CONTROLPAD_AVANZANDO_CABLE(); }
    private static void SubRunCallerSTIN_CONTROLPAD_GIRANDO_EN_CABLE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CONTROLPAD_GIRANDO_EN_CABLE(); }

    private static void SubRunCallerSTIN_CONTROLPAD_FRENANDO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CONTROLPAD_FRENANDO(); }	
	private static void SubRunCallerSTIN_CONTROLPAD_BUCEANDO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CONTROLPAD_BUCEANDO(); }
	private static void SubRunCallerSTIN_CAYENDO_EN_PARACAIDAS(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CAYENDO_EN_PARACAIDAS(); }
	
	/// <summary>
	/// The grappling-cable states (CABLE_GARFIO and TROPEZADO_CON_CABLE) forward the same way as
	/// all the others.
	/// </summary>
	private static void SubRunCallerSTIN_MOVIENDOSE_CON_CABLE_GARFIO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_MOVIENDOSE_CON_CABLE_GARFIO(); }
	private static void SubRunCallerSTIN_RETORNANDO_CON_CABLE_GARFIO(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_RETORNANDO_CON_CABLE_GARFIO(); }
	private static void SubRunCallerSTIN_CAYENDO_TROPEZADO_CON_CABLE(CMotorPeaton pMotorPeaton) { pMotorPeaton.SubRunSTIN_CAYENDO_TROPEZADO_CON_CABLE(); }
	
    private static void SubRunCallerSTIN_APARTANDOSE_DE_PARED(CMotorPeaton pMotorPeaton) {pMotorPeaton.SubRunSTIN_APARTANDOSE_DE_PARED();}

    /// <summary>
    /// Returns the first wall of pSrcFachada whose pDestFachada has the same GetId() as
    /// pDestFachada. Walls are compared by id, not by reference, so a different CFachada object
    /// with an equal id also counts as a match. If either argument is null, or if no wall matches,
    /// the result is null. The method reads only pSrcFachada's wall lists, so GetParedComun(a, b)
    /// can differ from GetParedComun(b, a). Every wall that gets checked must have a non-null
    /// pDestFachada, or the id comparison throws.
    /// </summary>
    private static TParedFachada GetParedComun(CFachada pSrcFachada, CFachada pDestFachada)
	{
		// A null result serves two purposes: it is the "not found" answer, and it is the signal
		// that keeps both loops running.
		TParedFachada LttParedResultado = null;
		if (pSrcFachada != null && pDestFachada != null)
		{
			// The index is declared outside the for statements so the same uint can be reused and
			// reset for the left-side loop.
			uint LuiIndex = 0;
			// Right walls are searched first. The check on LttParedResultado == null ends the loop
			// on the iteration after a match, so later walls are never examined.
			for (; LttParedResultado == null && LuiIndex < pSrcFachada.GetNumParedesDerechas(); LuiIndex++)
			{
				if (pSrcFachada.GetParedDer(LuiIndex).pDestFachada.GetId() == pDestFachada.GetId())
				{
					LttParedResultado = pSrcFachada.GetParedDer(LuiIndex);
				}
			}
			LuiIndex = 0;
			// This loop only starts if the right side found nothing, because its condition checks
			// LttParedResultado first. Suppose the right walls lead to ids 4 and 9, the left wall
			// leads to 9, and pDestFachada has id 9. The match is right wall index 1, and this
			// loop runs zero times, so the left wall is never returned. A facade with no walls on
			// either side gives zero iterations in both loops and returns null.
			for (; LttParedResultado == null && LuiIndex < pSrcFachada.GetNumParedesIzquierdas(); LuiIndex++)
			{
				if (pSrcFachada.GetParedIz(LuiIndex).pDestFachada.GetId() == pDestFachada.GetId())
				{
					LttParedResultado = pSrcFachada.GetParedIz(LuiIndex);
				}
			}
		}
		return LttParedResultado;
	}

    /// <summary>
    /// The &amp;&amp; short-circuits, so EsTransitable is never called on a null sector. A missing
    /// sector counts as not walkable and gives false rather than throwing.
    /// </summary>
    private static bool Criteria_SectorTransitable(TSector pSector)
    {
		return pSector != null && pSector.EsTransitable();
	}
}
