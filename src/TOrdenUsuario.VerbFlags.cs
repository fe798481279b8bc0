/*
 * Maps each user-order verb to a flag set through one static lookup, GetFlagsOrdenPorVerbo, which
 * needs no instance state and can be called at any time. Each call builds its own CFlags value,
 * clears it, and sets one flag chosen by a switch over TOrdenUsuario.Verbo.Val: either DB.OBJ_SECT
 * or DB.OBJ_USER. Every listed case sets exactly one of those two and nothing else. A verb with no
 * case gets no Set call, so its result keeps only the state left by ClearAll. Most verbs map to
 * DB.OBJ_USER. DB.OBJ_SECT goes to a smaller set, mostly the object, inventory and event verbs.
 */
using System;
using UnityEngine;

public partial class TOrdenUsuario
{
	/// <summary>
	/// Gets its result by switching on Verbo and making a single Set call. For V_PASA_OBJETO, the
	/// value returned has been cleared and then given DB.OBJ_SECT. For V_ACUCHILLA it has been
	/// cleared and then given DB.OBJ_USER. There is no default branch, so a verb added to the enum
	/// without a case here is returned with no flag set and raises no error.
	/// </summary>
	public static CFlags GetFlagsOrdenPorVerbo(TOrdenUsuario.Verbo.Val Verbo)
	{
		// A new CFlags is built on every call, so each caller gets its own result and a change one
		// caller makes to it cannot reach the result of another call.
		CFlags Flags=new CFlags();

		// ClearAll runs before the switch, so whatever state the constructor leaves, the one flag
		// set below is the only one this method adds. It is also all that an unlisted verb comes
		// back with.
		Flags.ClearAll();

		// C# rejects duplicate case labels at compile time, so each verb value can reach at most
		// one case. Every case ends in break; none falls through into the next.
		switch(Verbo)
		{
		// V_NULO maps to DB.OBJ_SECT, not DB.OBJ_USER, so the empty verb still returns with one
		// flag set and never comes back cleared.
		case TOrdenUsuario.Verbo.Val.V_NULO:
			Flags.Set(DB.OBJ_SECT);
			break;
		// The draw-weapon verbs, starting here for pistol, both pistols and rifle, all set
		// DB.OBJ_USER. So does V_ENFUNDA_ARMA, which holsters.
		case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLAS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARMA:
			Flags.Set(DB.OBJ_USER);
			break;
		// The nine shooting verbs that follow cover pistol, pistols and rifle aimed at a creature,
		// a position or a dummy. All nine set DB.OBJ_USER, so the target kind does not change the
		// flag.
		case TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLAS_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLAS_A_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_DUMMY:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLAS_A_DUMMY:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_DUMMY:
			Flags.Set(DB.OBJ_USER);
			break;
		// Putting the sight into a window and taking it out map to the same flag, DB.OBJ_USER.
		// Paired start and stop verbs in this table share one flag unless a case says otherwise.
		case TOrdenUsuario.Verbo.Val.V_METE_MIRA_EN_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SACA_MIRA_DE_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION:
			Flags.Set(DB.OBJ_USER);
			break;
		// The RAW shooting variants set DB.OBJ_USER, the same flag as the weapon-specific shooting
		// verbs above.
		case TOrdenUsuario.Verbo.Val.V_DISPARA_A_BICHO_RAW:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_A_POSICION_RAW:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ACUCHILLA:
			Flags.Set(DB.OBJ_USER);
			break;
		// V_VETE_A_PUNTO sets DB.OBJ_USER. Its stop verb, V_DEJA_DE_IR just below, sets
		// DB.OBJ_SECT instead. Starting and stopping a move therefore return different flags.
		case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO:
			Flags.Set(DB.OBJ_USER);
			break;
		// One of the few non-object verbs that map to DB.OBJ_SECT. Changing it to DB.OBJ_USER
		// would make it match V_VETE_A_PUNTO.
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
			Flags.Set(DB.OBJ_SECT);
			break;
		// The pad-driven move verb and the crouch, stand and toggle verbs after it all set
		// DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_AVANZA_SEGUN_PAD:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_AGACHATE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LEVANTATE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TELETRANSPORTATE_A_PUNTO:
			Flags.Set(DB.OBJ_USER);
			break;
		// The vehicle verbs that follow all set DB.OBJ_USER. That covers mounting, driving to a
		// point, stopping, getting out, keyboard control on and off, vehicle fire at a creature or
		// position, and keyboard steering.
		case TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CONDUCE_SEGUN_TECLADO:
			Flags.Set(DB.OBJ_USER);
			break;
		// The seat and hatch verbs for the vehicle interior, from V_SALTA_ZODIAK down to
		// V_INTERIOR_EXTERIOR_VEHICULO, keep DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_SALTA_ZODIAK:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_MONTA_INTERIOR_VEHICULO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SIENTATE_EN_CONDUCTOR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SIENTATE_EN_ARTILLERO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DE_ASIENTO_ARTILLERO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_POR_ESCOTILLA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_INTERIOR_EXTERIOR_VEHICULO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER:
			Flags.Set(DB.OBJ_USER);
			break;
		// V_COGE_BICHO and V_DEJA_DE_COGER set DB.OBJ_USER. The next verb,
		// V_SUELTA_BICHO_DESDE_JUEGO, sets DB.OBJ_SECT, so this group does not share a single
		// flag.
		case TOrdenUsuario.Verbo.Val.V_COGE_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_COGER:
			Flags.Set(DB.OBJ_USER);
			break;
		// Maps to DB.OBJ_SECT, as the inventory release V_SUELTA_BICHO_DESDE_INVENTARIO further
		// down does.
		case TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_JUEGO:
			Flags.Set(DB.OBJ_SECT);
			break;
		// The decoy verbs (activate, deactivate, place) and the wall-climb verbs below them all
		// set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_ACTIVA_SENUELO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESACTIVA_SENUELO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PON_SENUELO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ESCALA_MURO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUBE_MURO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BAJA_MURO:
			Flags.Set(DB.OBJ_USER);
			break;
		// From here through V_ROTA_UNIFORME every case sets DB.OBJ_SECT. That is ten verbs in a
		// row: passing, placing, releasing from inventory, duplicating and creating a magazine,
		// each alone or combined with release or pass.
		case TOrdenUsuario.Verbo.Val.V_PASA_OBJETO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_COLOCA_OBJETO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_INVENTARIO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_DUPLICA_Y_SUELTA:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_CREA_CARGADOR_Y_SUELTA:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_DUPLICA_EL_OBJETO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_CREA_CARGADOR:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_DUPLICA_Y_PASA:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_CREA_CARGADOR_Y_PASA:
			Flags.Set(DB.OBJ_SECT);
			break;
		// V_ROTA_UNIFORME is the last DB.OBJ_SECT case in this run. The ladder verbs after it
		// return to DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_ROTA_UNIFORME:
			Flags.Set(DB.OBJ_SECT);
			break;
		// The ladder verbs (use, access, pause, up, down, lean out, let go) all set DB.OBJ_USER.
		// So do the _CON_PAD ladder variants near the end of the switch.
		case TOrdenUsuario.Verbo.Val.V_USA_ESCALA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ASOMATE_A_ESCALA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESCUELGATE:
			Flags.Set(DB.OBJ_USER);
			break;
		// The corpse verbs (pick up, throw, throw to a position, bury) all set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_COGE_CADAVER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TIRA_MUERTO_A_POS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENTIERRA_MUERTO:
			Flags.Set(DB.OBJ_USER);
			break;
		// The swimming verbs here and the diving verbs further down, including every transfer used
		// in or under water, all set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PARA_NADAR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_ACUATICO:
			Flags.Set(DB.OBJ_USER);
			break;
		// The distract verbs and the two order-giving verbs, V_ORDENA_IR_A_PUNTO and
		// V_ORDENA_MIRAR, set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_DISTRAE_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_DISTRAER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO_DISTRAYENDO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ORDENA_IR_A_PUNTO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ORDENA_MIRAR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SALTA_VALLA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUMERGETE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_EMERGE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BUCEA_A_PUNTO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_EMERGE_A_ORILLA_EN_PUNTO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PARA_BUCEAR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_TECLADO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_SUMERGIDO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BUCEA_SEGUN_PAD:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENCARAMATE:
			Flags.Set(DB.OBJ_USER);
			break;
		// The static-weapon verbs and the examine verbs set DB.OBJ_USER. Stopping an examine,
		// V_DEJA_DE_EXAMINAR, uses the same flag.
		case TOrdenUsuario.Verbo.Val.V_USA_ARMA_ESTATICA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ARMA_ESTATICA_DISPARA_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ARMA_ESTATICA_DISPARA_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_EXAMINA_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_EXAMINA_INTERRUPTOR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_EXAMINAR:
			Flags.Set(DB.OBJ_USER);
			break;
		// The wall-hug verbs set DB.OBJ_USER, except V_VES_SOBRE_PARED just below, which sets
		// DB.OBJ_SECT.
		case TOrdenUsuario.Verbo.Val.V_PEGATE_A_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		// The one DB.OBJ_SECT case among the wall-hug verbs. Moving it into the surrounding
		// DB.OBJ_USER group would change the flag its callers see.
		case TOrdenUsuario.Verbo.Val.V_VES_SOBRE_PARED:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_CAMBIA_DE_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_EMBORRACHA_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_EMBORRACHAR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_REPARA_VEHICULO:
			Flags.Set(DB.OBJ_USER);
			break;
		// The pole-with-cable verbs and every transfer lean or hang reached from a cable set
		// DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_GOTO_INICIO_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_GOTO_FIN_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_POSTE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUBE_POSTE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BAJA_POSTE:
			Flags.Set(DB.OBJ_USER);
			break;
		// Throwing a grenade directly and throwing it through a transfer map to the same flag. The
		// molotov and gas-bomb pairs below follow the same pattern.
		case TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZA_GRANADA_POR_TRANSFER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DETECTA_EXPLOSIVOS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO_DETECTANDO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_GUARDA_DETECTOR:
			Flags.Set(DB.OBJ_USER);
			break;
		// The transfer lean, aim and window-fire verbs from here to V_DISPVENTANA_A_DUMMY all set
		// DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CENTRA_VENTANA_DRAMATICA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_APUNTA_POR_TRANSFER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_APUNTA_RIFLE_POR_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_APUNTAR_POR_TRANSFER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPVENTANA_A_DUMMY:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SALTA_POR_TRANSFER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_CANALON:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CANALON:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ABRE_CAJA_FUERTE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_TRAMPOLIN:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_TIRARTE_DE_CABEZA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ATIENDE_USUARIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_VUELVE_A_SCRIPT:
			Flags.Set(DB.OBJ_USER);
			break;
		// The V_SET_AP posture verbs and the guard, stance and take-cover verbs that follow set
		// DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_SET_AP_DEPIE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SET_AP_ARRODILLADO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SET_AP_TUMBADO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_VIGILA_ZONA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_VIGILA_COMO_ESTES:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PONTE_DEPIE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TUMBATE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ARRODILLATE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PARAPETATE_ABAJO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PARAPETATE_DE_PIE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_VIGILA_EN_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_VIGILAR_EN_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_ATAQUE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_NO_ATAQUE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_GIRA_HACIA_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESAPOSTATE:
			Flags.Set(DB.OBJ_USER);
			break;
		// Healing yourself and healing a creature set DB.OBJ_USER, but V_CURATE_DESDE_INVENTARIO
		// sets DB.OBJ_SECT. The flag follows the inventory source, not the act of healing.
		case TOrdenUsuario.Verbo.Val.V_CURATE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CURA_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		// Matches the other DESDE_INVENTARIO cases, V_COME_DESDE_INVENTARIO and
		// V_NARCOTIZA_DESDE_INVENTARIO, which also set DB.OBJ_SECT.
		case TOrdenUsuario.Verbo.Val.V_CURATE_DESDE_INVENTARIO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_CORTA_ALAMBRADA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ABRE_CON_SOPLETE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_MANDA_QUE_TE_SIGA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_MANDA_QUE_ESPERE:
			Flags.Set(DB.OBJ_USER);
			break;
		// The flamethrower verbs (fire, stop firing, draw, holster) and the bazooka verbs below
		// set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_DISPARA_LANZALLAMAS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DISPARAR_LANZALLAMAS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_LANZALLAMAS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENFUNDA_LANZALLAMAS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_DUMMY:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_BAZOOKA_A_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_BAZOOKA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENFUNDA_BAZOOKA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_MIRA_CON_PRISMATICOS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_GUARDA_PRISMATICOS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_SILBATO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_ASCENSOR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUBE_ASCENSOR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BAJA_ASCENSOR:
			Flags.Set(DB.OBJ_USER);
			break;
		// The four placement verbs, for two bomb kinds, a mine and an anti-tank mine, set
		// DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_PON_BOMBA_ACT_EN_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PON_BOMBA_TIEMPO_EN_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PON_MINA_EN_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PON_MINACONTRACARRO_EN_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		// V_ACTIVA_BOMBA_1 through V_ACTIVA_BOMBA_5 are five separate cases that all set
		// DB.OBJ_USER. A sixth numbered verb would need its own case, or it would come back
		// cleared.
		case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_1:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_2:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_3:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_4:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_5:
			Flags.Set(DB.OBJ_USER);
			break;
		// V_DESACTIVA_EXPLOSIVO sets DB.OBJ_USER. V_DESACTIVA_DETONADOR near the end sets
		// DB.OBJ_SECT.
		case TOrdenUsuario.Verbo.Val.V_DESACTIVA_EXPLOSIVO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_FUERZA_CERRADURA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_FUERZA_CAJA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ABRE_CON_LLAVE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ROMPE_CUELLO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_JERINGUILLA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESACTIVA_MINA_MARINA:
			Flags.Set(DB.OBJ_USER);
			break;
		// The hide verbs, including the exit with an angle, and the dig-in and leave-the-hole
		// verbs set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_ESCONDETE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DEL_ESCONDITE_CON_ANGULO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENTIERRATE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DEL_HOYO:
			Flags.Set(DB.OBJ_USER);
			break;
		// The wall-climbing verbs from here to V_TREPA_SEGUN_PAD all set DB.OBJ_USER. That
		// includes every transfer lean or hang made from a wall.
		case TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_VALLA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TREPA_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_TREPAR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_MUEVETE_POR_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ASOMATE_A_TRANSFER_EN_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_ASOMARTE_A_TRANSFER_EN_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CENTRA_VENTANA_DRAMATICA_EN_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_EN_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DE_FACHADA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_ASOMADO_EN_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUBE_POR_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BAJA_POR_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TREPA_SEGUN_PAD:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ATONTA:
			Flags.Set(DB.OBJ_USER);
			break;
		// Hitting a wall normally or hard sets DB.OBJ_USER. The _DESDE_PARED versions just below
		// set DB.OBJ_SECT, so the same action returns different flags depending on where it
		// starts.
		case TOrdenUsuario.Verbo.Val.V_GOLPEA_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_GOLPEA_FUERTE_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		// Both wall-hit verbs made from the wall set DB.OBJ_SECT, unlike their ground versions
		// above.
		case TOrdenUsuario.Verbo.Val.V_GOLPEA_PARED_DESDE_PARED:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_GOLPEA_FUERTE_PARED_DESDE_PARED:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV_POR_TRANSFER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_RADIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PEGATE_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ROBA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_EMPUJA:
			Flags.Set(DB.OBJ_USER);
			break;
		// The dog-food verbs, plain and drugged, and the fish-food verb set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_LANZARCOMIDAPERRO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZARCOMIDAPERRO_NARCOTIZADA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USARCOMIDAPECES:
			Flags.Set(DB.OBJ_USER);
			break;
		// The harpoon verbs (draw, fire at creature, position or dummy, holster) follow the same
		// DB.OBJ_USER pattern as the other weapon families.
		case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_ARPON:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_ARPON_A_DUMMY:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARPON:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZARTABACO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TRANSPORTA_OBJETO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_INTERRUPTOR:
			Flags.Set(DB.OBJ_USER);
			break;
		// The submachine-gun and short-rifle families below also set DB.OBJ_USER for every draw,
		// holster and fire case.
		case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_METRALLETA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENFUNDA_METRALLETA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_METRALLETA_A_DUMMY:
			Flags.Set(DB.OBJ_USER);
			break;
		// The ladder and sheet-ladder verbs for leaving or dropping one through a window set
		// DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_DEJA_ESCALA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SACA_ESCALA_POR_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_ESCALA_SABANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SACA_ESCALA_SABANA_POR_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_AMORDAZA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLECORTO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENFUNDA_RIFLECORTO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLECORTO_A_DUMMY:
			Flags.Set(DB.OBJ_USER);
			break;
		// The trap verbs (snare, pit, and the cable-trap steps to remember a point, lay, cancel
		// and load an explosive) set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_PON_CEPO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_EXCAVA_TRAMPA_FOSO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_RECUERDA_PUNTO_TRAMPA_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TIENDE_TRAMPA_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ANULA_TENDER_TRAMPA_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CARGA_EXPLOSIVO_EN_TRAMPA_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		// The suit and costume verbs from here to V_QUITATE_DISFRAZ, including removal, set
		// DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJENIEVE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_BUZO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_PRESO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PONTE_VESTIDONATACHA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_PATRULLERO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_CABO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_OFICIAL:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADONIEVE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_PATRULLERONIEVE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_CABONIEVE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_OFICIALNIEVE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO_JAPONES:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_QUITATE_DISFRAZ:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LIBERACHUSMA:
			Flags.Set(DB.OBJ_USER);
			break;
		// The interrogate, stop-interrogating and question verbs set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_INTERROGA_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DEJA_DE_INTERROGAR:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PREGUNTA_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		// The slingshot family sets DB.OBJ_USER in all five cases, like the other weapon families.
		case TOrdenUsuario.Verbo.Val.V_DESENFUNDA_TIRACHINAS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENFUNDA_TIRACHINAS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_DUMMY:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_MUNECO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SOPLETEA_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_APOSTAR_ALIADO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ENCARAR_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		// Eating from inventory and eating a can both set DB.OBJ_SECT.
		case TOrdenUsuario.Verbo.Val.V_COME_DESDE_INVENTARIO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_COME_LATA:
			Flags.Set(DB.OBJ_SECT);
			break;
		// Breaking a door and the window-exit verbs below, to a ladder, the ground, a facade, a
		// hook or a cable, set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_DERRIBAR_PUERTA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LADRA_DISTRAE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_ESCALA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_SUELO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_FACHADA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_GANCHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SAL_DE_VENTANA_A_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA_POSTE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_ESCALA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_INTERACTUO_CONTIGO:
			Flags.Set(DB.OBJ_USER);
			break;
		// Drugging a creature directly sets DB.OBJ_USER. The inventory version just below sets
		// DB.OBJ_SECT.
		case TOrdenUsuario.Verbo.Val.V_NARCOTIZA_A_BICHO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_NARCOTIZA_DESDE_INVENTARIO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_PON_BOTELLA_EN_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PON_BOTELLA_NARCOTIZADA_EN_POSICION:
			Flags.Set(DB.OBJ_USER);
			break;
		// The phone verbs and the water-climb and diving-lean verbs set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_USA_TELEFONO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELGA_TELEFONO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TREPA_PARED_DESDE_AGUA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ASOMA_BUCEANDO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESASOMA_BUCEANDO:
			Flags.Set(DB.OBJ_USER);
			break;
		// Each jump-through-window verb, with a run-up or to a ladder, cable, gutter, facade or
		// hook, sets DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_CON_IMPULSO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_ESCALA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CABLE:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CANALON:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_FACHADA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_GANCHO:
			Flags.Set(DB.OBJ_USER);
			break;
		// From here through V_DESLUMBRA_BICHO, every case sets DB.OBJ_SECT: the parachute move and
		// all three knife throws.
		case TOrdenUsuario.Verbo.Val.V_VE_A_PUNTO_EN_PARACAIDAS:
			Flags.Set(DB.OBJ_SECT);
			break;
		// The knife throws set DB.OBJ_SECT, while V_ACUCHILLA, the melee knife verb near the top,
		// sets DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_BICHO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_DUMMY:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZA_CUCHILLO_A_POS:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESLUMBRA_BICHO:
			Flags.Set(DB.OBJ_SECT);
			break;
		// V_VUELVE_CON_DUENO and all the hook verbs after it, through
		// V_MIRAR_POR_VENTANA_DESDE_GARFIO, set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_VUELVE_CON_DUENO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PON_GARFIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_GUARDA_PRIMERA_POSICION_CABLE_GARFIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELGA_GARFIO_DE_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESCUELGA_GARFIO_DE_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CUELGA_GARFIO_DE_PARED:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ANULA_TENDER_CABLE_GARFIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_GARFIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PAUSA_ESCALADA_GARFIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUBE_GARFIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BAJA_GARFIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESCUELGATE_DE_GARFIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_MIRAR_POR_VENTANA_DESDE_GARFIO:
			Flags.Set(DB.OBJ_USER);
			break;
		// The smoke-bomb verbs, the allied snow suit, the pick-up and drop verbs for
		// V_COGE_A_WHISKY, the gas-bomb throws, take-off, landing, the flute and V_ACTUAR_SOBRE
		// all set DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_USA_BOMBA_HUMO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_BOMBA_HUMO_EN_VENTANA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_NIEVE_ALIADO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_COGE_A_WHISKY:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUELTA_A_WHISKY:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZA_BOMBA_GAS_POR_TRANSFER:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESPEGA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ATERRIZA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_TOCAR_FLAUTA:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_ACTUAR_SOBRE:
			Flags.Set(DB.OBJ_USER);
			break;
		// The six cases from here to V_DESACTIVA_DETONADOR all set DB.OBJ_SECT. They cover taking
		// an item from inventory, opening the inventory, marking and unmarking a creature as being
		// examined, firing an event and disabling a detonator.
		case TOrdenUsuario.Verbo.Val.V_COGE_CHICHINABO_DE_INVENTARIO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_ABRE_INVENTARIO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_MARCA_BICHO_COMO_ESTAN_EXAMINANDOLO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESMARCA_BICHO_COMO_ESTAN_EXAMINANDOLO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_LANZA_EVENTO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_DESACTIVA_DETONADOR:
			Flags.Set(DB.OBJ_SECT);
			break;
		// The pad-driven pole and ladder verbs set DB.OBJ_USER, the same flag as their non-pad
		// versions earlier in the switch.
		case TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE_CON_PAD:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUBE_POSTE_CON_PAD:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BAJA_POSTE_CON_PAD:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_USA_ESCALA_CON_PAD:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_SUBE_ESCALA_CON_PAD:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_BAJA_ESCALA_CON_PAD:
			Flags.Set(DB.OBJ_USER);
			break;
		// Confirming an exchange request sets DB.OBJ_SECT, while both cancel verbs below set
		// DB.OBJ_USER.
		case TOrdenUsuario.Verbo.Val.V_CONFIRMA_PETICION_INTERCAMBIO:
			Flags.Set(DB.OBJ_SECT);
			break;
		case TOrdenUsuario.Verbo.Val.V_CANCELA_PETICION_INTERCAMBIO:
			Flags.Set(DB.OBJ_USER);
			break;
		case TOrdenUsuario.Verbo.Val.V_CANCELA_PROPUESTA_INTERCAMBIO:
			Flags.Set(DB.OBJ_USER);
			break;
		}

		// Returned with one flag set for a listed verb, or with only the ClearAll state for any
		// verb not listed.
		return Flags;

	}



}
