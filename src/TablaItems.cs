/*
 * Builds and queries static lookup tables for the game's item kinds, in two families, simple and
 * multi, each kept in three tables: AVO rows hold an action verb, a deactivation verb and a
 * logical cursor, VO rows hold a cursor and a deactivation verb, and action rows hold only an
 * action verb. The two Inicializa functions reset their family's counters and refill the tables
 * through the private Add helpers, in a fixed order, until one helper finds its table full. The
 * token lookups then create the matching item object, run its Init with the stored row, and return
 * null when nothing matches or Init fails; the Id lookups only construct the matching type. The
 * count and indexed-string functions present all tokens of a family as one flat list. All state is
 * static, so the matching Inicializa must run before any lookup; until then every counter is 0 and
 * every lookup finds nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// Every member is static, so one set of tables is shared by the whole program and the class holds
/// no per-instance state.
/// </summary>
public class TablaItems
{
    //
    // Funciones para Items Simples
    //
    public static int InicializaTablaItemsSimples()
	{
        // Only the counters are reset; array slots keep their old contents until the Add calls
        // below overwrite them in the same order, so calling this a second time rebuilds the same
        // tables instead of appending duplicates.
        s_uContadorIAVOSimple = 0;
		s_uContadorIVOSimple = 0;
		s_uContadorIASimple = 0;

        // The first Add call below replaces this start value; each later line then runs only while
        // the previous call returned 0, so the first Add that finds its table full stops every
        // entry after it and its 1 becomes the return value.
        int iResultado = Base.RET_OK;

        // AVOSimple
        iResultado = AddIAVOSimple("IT_PISTOLA_S", IdItemSimple.Val.IT_PISTOLA_S, IdElem.Val.ELEM_PISTOLA, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLA, TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARMA, CLS.Val.CUR_PISTOLA_S);
        
        // IVOSimple
        if (iResultado == 0) iResultado = AddIVOSimple("IT_CUCHILLO_S", IdItemSimple.Val.IT_CUCHILLO_S, IdElem.Val.ELEM_CUCHILLO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_CUCHILLO_S); 
        // VO entries carry a deactivation verb and a logical cursor but no action verb; most of
        // them pass V_NULO in the deactivation slot.
        if (iResultado == 0) iResultado = AddIVOSimple("IT_CUCHILLO_LANZABLE_S", IdItemSimple.Val.IT_CUCHILLO_LANZABLE_S, IdElem.Val.ELEM_CUCHILLO_LANZABLE, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_LANZAR_CUCHILLO_S); 
        
        // IASimple
        if (iResultado == 0) iResultado = AddIASimple("IT_AGACHARSE_S", IdItemSimple.Val.IT_AGACHARSE_S, IdElem.Val.ELEM_AGACHARSE, TOrdenUsuario.Verbo.Val.V_AGACHATE);
        // Different tokens may share a verb, as this entry and the next both carry V_LEVANTATE;
        // only the token and the Id serve as lookup keys, so verbs and element values need not be
        // unique.
        if (iResultado == 0) iResultado = AddIASimple("IT_LEVANTARSE_NORMAL_S", IdItemSimple.Val.IT_LEVANTARSE_NORMAL_S, IdElem.Val.ELEM_LEVANTARSE_NORMAL, TOrdenUsuario.Verbo.Val.V_LEVANTATE);
        if (iResultado == 0) iResultado = AddIASimple("IT_LEVANTARSE_SIGILO_S", IdItemSimple.Val.IT_LEVANTARSE_SIGILO_S, IdElem.Val.ELEM_LEVANTARSE_SIGILO, TOrdenUsuario.Verbo.Val.V_LEVANTATE);
        if (iResultado == 0) iResultado = AddIASimple("IT_AGACHARSE_LEVANTARSE_S", IdItemSimple.Val.IT_AGACHARSE_LEVANTARSE_S, IdElem.Val.ELEM_AGACHARSE_LEVANTARSE, TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA);
        if (iResultado == 0) iResultado = AddIASimple("IT_SALIR_S", IdItemSimple.Val.IT_SALIR_S, IdElem.Val.ELEM_SALIR, TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO);
        // The group comments above are only a guide: the Add function called decides the table, so
        // this entry goes to the VO table even though it sits among action entries.
        if (iResultado == 0) iResultado = AddIVOSimple("IT_SENUELO_S", IdItemSimple.Val.IT_SENUELO_S, IdElem.Val.ELEM_SENUELO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_SENUELO_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_SENUELOON_S", IdItemSimple.Val.IT_SENUELOON_S, IdElem.Val.ELEM_SENUELOON, TOrdenUsuario.Verbo.Val.V_DESACTIVA_SENUELO);
		if (iResultado == 0) iResultado = AddIASimple("IT_SENUELOOFF_S", IdItemSimple.Val.IT_SENUELOOFF_S, IdElem.Val.ELEM_SENUELOOFF, TOrdenUsuario.Verbo.Val.V_ACTIVA_SENUELO);
		if (iResultado == 0) iResultado = AddIASimple("IT_ZODIAK_S", IdItemSimple.Val.IT_ZODIAK_S, IdElem.Val.ELEM_ZODIAK, TOrdenUsuario.Verbo.Val.V_SUELTA_BICHO_DESDE_JUEGO);
        // AVO entries take both an action verb and a deactivation verb plus a cursor; the entry
        // for IT_SUMERGIR_S further down passes V_NULO as its deactivation verb.
        if (iResultado == 0) iResultado = AddIAVOSimple("IT_RIFLE_S", IdItemSimple.Val.IT_RIFLE_S, IdElem.Val.ELEM_RIFLE, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLE, TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARMA, CLS.Val.CUR_MIRILLA_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_RIFLE_ASOMADO_S", IdItemSimple.Val.IT_RIFLE_ASOMADO_S, IdElem.Val.ELEM_RIFLE_ASOMADO, TOrdenUsuario.Verbo.Val.V_APUNTA_RIFLE_POR_VENTANA);
        if (iResultado == 0) iResultado = AddIASimple("IT_TECLADOON_S", IdItemSimple.Val.IT_TECLADOON_S, IdElem.Val.ELEM_TECLADOON, TOrdenUsuario.Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO);
        if (iResultado == 0) iResultado = AddIASimple("IT_TECLADOOFF_S", IdItemSimple.Val.IT_TECLADOOFF_S, IdElem.Val.ELEM_TECLADOOFF, TOrdenUsuario.Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO);
        if (iResultado == 0) iResultado = AddIASimple("IT_DISFRAZSOLDADO_S", IdItemSimple.Val.IT_DISFRAZSOLDADO_S, IdElem.Val.ELEM_DISFRAZSOLDADO, TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO);
		if (iResultado == 0) iResultado = AddIASimple("IT_DISFRAZCABO_S", IdItemSimple.Val.IT_DISFRAZCABO_S, IdElem.Val.ELEM_DISFRAZCABO, TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_CABO);
		if (iResultado == 0) iResultado = AddIASimple("IT_DISFRAZOFICIAL_S", IdItemSimple.Val.IT_DISFRAZOFICIAL_S, IdElem.Val.ELEM_DISFRAZOFICIAL, TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_OFICIAL);
        // The snow disguises reuse the element values of the plain disguises while keeping their
        // own Ids and verbs, so one element value can belong to more than one item.
        if (iResultado == 0) iResultado = AddIASimple("IT_DISFRAZSOLDADONIEVE_S", IdItemSimple.Val.IT_DISFRAZSOLDADONIEVE_S, IdElem.Val.ELEM_DISFRAZSOLDADO, TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADONIEVE);
		if (iResultado == 0) iResultado = AddIASimple("IT_DISFRAZCABONIEVE_S", IdItemSimple.Val.IT_DISFRAZCABONIEVE_S, IdElem.Val.ELEM_DISFRAZCABO, TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_CABONIEVE);
		if (iResultado == 0) iResultado = AddIASimple("IT_DISFRAZOFICIALNIEVE_S", IdItemSimple.Val.IT_DISFRAZOFICIALNIEVE_S, IdElem.Val.ELEM_DISFRAZOFICIAL, TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_OFICIALNIEVE);
		// V_QUITAR_TRAJE is also the verb of the later suit-removal entries, so several action
		// items issue the same order.
		if (iResultado == 0) iResultado = AddIASimple("IT_DISFRAZCIVIL_S", IdItemSimple.Val.IT_DISFRAZCIVIL_S, IdElem.Val.ELEM_DISFRAZCIVIL, TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE);
		if (iResultado == 0) iResultado = AddIVOSimple("IT_INSIGNIA_S", IdItemSimple.Val.IT_INSIGNIA_S, IdElem.Val.ELEM_INSIGNIA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_GORRA_S);
		// One of the few VO entries with a real deactivation verb instead of V_NULO; the
		// binoculars and interrogation entries further down do the same.
		if (iResultado == 0) iResultado = AddIVOSimple("IT_PINTALABIOS_S", IdItemSimple.Val.IT_PINTALABIOS_S, IdElem.Val.ELEM_PINTALABIOS, TOrdenUsuario.Verbo.Val.V_DEJA_DE_DISTRAER, CLS.Val.CUR_PINTALABIOS_S);
		if (iResultado == 0) iResultado = AddIVOSimple("IT_ESPIAMIRAR_S", IdItemSimple.Val.IT_ESPIAMIRAR_S, IdElem.Val.ELEM_ESPIAMIRAR, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_ESPIAMIRAR_S);
		if (iResultado == 0) iResultado = AddIVOSimple("IT_ESPIAIRA_S", IdItemSimple.Val.IT_ESPIAIRA_S, IdElem.Val.ELEM_ESPIAIRA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_ESPIAIRA_S);
        // The same kind of item can sit in different table types across the two families: here it
        // is an AVO entry, while the multi family registers IT_SUMERGIR_M as an action-only entry.
        if (iResultado == 0) iResultado = AddIAVOSimple("IT_SUMERGIR_S", IdItemSimple.Val.IT_SUMERGIR_S, IdElem.Val.ELEM_SUMERGIR, TOrdenUsuario.Verbo.Val.V_SUMERGETE, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_BUCEAR_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_EMERGER_S", IdItemSimple.Val.IT_EMERGER_S, IdElem.Val.ELEM_EMERGER, TOrdenUsuario.Verbo.Val.V_EMERGE);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_EXAMINAR_S", IdItemSimple.Val.IT_EXAMINAR_S, IdElem.Val.ELEM_EXAMINAR, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_EXAMINAR_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_SELECALICHUSMA_S", IdItemSimple.Val.IT_SELECALICHUSMA_S, IdElem.Val.ELEM_SELECCIONAR, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_SELECALICHUSMA_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_PEGARSE_S", IdItemSimple.Val.IT_PEGARSE_S, IdElem.Val.ELEM_PEGARSE, TOrdenUsuario.Verbo.Val.V_PEGATE_A_PARED);
        if (iResultado == 0) iResultado = AddIASimple("IT_DESPEGARSE_S", IdItemSimple.Val.IT_DESPEGARSE_S, IdElem.Val.ELEM_DESPEGARSE, TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_PARED);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_REPARAR_S", IdItemSimple.Val.IT_REPARAR_S, IdElem.Val.ELEM_REPARAR, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_REPARAR_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_GRANADA_S", IdItemSimple.Val.IT_GRANADA_S, IdElem.Val.ELEM_GRANADA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_GRANADA_S);
        // The three AP entries each carry their own posture verb, so the item chosen decides which
        // posture order is issued.
        if (iResultado == 0) iResultado = AddIASimple("IT_AP_DEPIE_S", IdItemSimple.Val.IT_AP_DEPIE_S, IdElem.Val.ELEM_AP_DEPIE, TOrdenUsuario.Verbo.Val.V_SET_AP_DEPIE);
        if (iResultado == 0) iResultado = AddIASimple("IT_AP_ARRODILLADO_S", IdItemSimple.Val.IT_AP_ARRODILLADO_S, IdElem.Val.ELEM_AP_ARRODILLADO, TOrdenUsuario.Verbo.Val.V_SET_AP_ARRODILLADO);
        if (iResultado == 0) iResultado = AddIASimple("IT_AP_TUMBADO_S", IdItemSimple.Val.IT_AP_TUMBADO_S, IdElem.Val.ELEM_AP_TUMBADO, TOrdenUsuario.Verbo.Val.V_SET_AP_TUMBADO);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_APVEN_S", IdItemSimple.Val.IT_APVEN_S, IdElem.Val.ELEM_APVEN, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_VIGILAR_VENTANA_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_INT_EXT_VEHICULO_S", IdItemSimple.Val.IT_INT_EXT_VEHICULO_S, IdElem.Val.ELEM_INT_EXT_VEHICULO, TOrdenUsuario.Verbo.Val.V_INTERIOR_EXTERIOR_VEHICULO);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_BOTIQUIN_S", IdItemSimple.Val.IT_BOTIQUIN_S, IdElem.Val.ELEM_BOTIQUIN, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_BOTIQUIN_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_TENAZAS_S", IdItemSimple.Val.IT_TENAZAS_S, IdElem.Val.ELEM_TENAZAS, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_TENAZAS_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_SOPLETE_S", IdItemSimple.Val.IT_SOPLETE_S, IdElem.Val.ELEM_SOPLETE, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_SOPLETE_S);
        // Each of these weapon entries pairs a draw verb with its own holster verb, while the
        // pistol and rifle entries above share V_ENFUNDA_ARMA.
        if (iResultado == 0) iResultado = AddIAVOSimple("IT_LANZALLAMAS_S", IdItemSimple.Val.IT_LANZALLAMAS_S, IdElem.Val.ELEM_LANZALLAMAS, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_LANZALLAMAS, TOrdenUsuario.Verbo.Val.V_ENFUNDA_LANZALLAMAS, CLS.Val.CUR_LANZALLAMAS_S);
        if (iResultado == 0) iResultado = AddIAVOSimple("IT_BAZOOKA_S", IdItemSimple.Val.IT_BAZOOKA_S, IdElem.Val.ELEM_BAZOOKA, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_BAZOOKA, TOrdenUsuario.Verbo.Val.V_ENFUNDA_BAZOOKA, CLS.Val.CUR_BAZOOKA_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_PRISMATICOS_S", IdItemSimple.Val.IT_PRISMATICOS_S, IdElem.Val.ELEM_PRISMATICOS, TOrdenUsuario.Verbo.Val.V_GUARDA_PRISMATICOS, CLS.Val.CUR_PRISMATICOS_S);
        if (iResultado == 0) iResultado = AddIAVOSimple("IT_DETECTOR_S", IdItemSimple.Val.IT_DETECTOR_S, IdElem.Val.ELEM_DETECTOR, TOrdenUsuario.Verbo.Val.V_DETECTA_EXPLOSIVOS, TOrdenUsuario.Verbo.Val.V_GUARDA_DETECTOR, CLS.Val.CUR_DETECTOR_S);
		if (iResultado == 0) iResultado = AddIASimple("IT_SILBATO_S", IdItemSimple.Val.IT_SILBATO_S, IdElem.Val.ELEM_SILBATO, TOrdenUsuario.Verbo.Val.V_USA_SILBATO);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_BOMBA_ACT_S", IdItemSimple.Val.IT_BOMBA_ACT_S, IdElem.Val.ELEM_BOMBA_ACT, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_BOMBA_ACT_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_BOMBA_TIEMPO_S", IdItemSimple.Val.IT_BOMBA_TIEMPO_S, IdElem.Val.ELEM_BOMBA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_BOMBA_TIEMPO_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_MINA_S", IdItemSimple.Val.IT_MINA_S, IdElem.Val.ELEM_MINA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_MINA_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_MINACONTRACARRO_S", IdItemSimple.Val.IT_MINACONTRACARRO_S, IdElem.Val.ELEM_MINACONTRACARRO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_MINACONTRACARRO_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_GANZUA_S", IdItemSimple.Val.IT_GANZUA_S, IdElem.Val.ELEM_GANZUA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_GANZUA_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_JERINGUILLA_S", IdItemSimple.Val.IT_JERINGUILLA_S, IdElem.Val.ELEM_JERINGUILLA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_JERINGUILLA_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_PONER_TRAJE_BUZO_S", IdItemSimple.Val.IT_PONER_TRAJE_BUZO_S, IdElem.Val.ELEM_PONER_TRAJE_BUZO, TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_BUZO);
        if (iResultado == 0) iResultado = AddIASimple("IT_QUITAR_TRAJE_BUZO_S", IdItemSimple.Val.IT_QUITAR_TRAJE_BUZO_S, IdElem.Val.ELEM_QUITAR_TRAJE_BUZO, TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_ENTERRARSE_S", IdItemSimple.Val.IT_ENTERRARSE_S, IdElem.Val.ELEM_ENTERRARSE, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_ENTERRARSE_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_GOLPEAR_S", IdItemSimple.Val.IT_GOLPEAR_S, IdElem.Val.ELEM_GOLPEAR, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_GOLPEAR_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_ATACAR_S", IdItemSimple.Val.IT_ATACAR_S, IdElem.Val.ELEM_ATACAR, TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_ATAQUE);
        if (iResultado == 0) iResultado = AddIASimple("IT_NO_ATACAR_S", IdItemSimple.Val.IT_NO_ATACAR_S, IdElem.Val.ELEM_NOATACAR, TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_NO_ATAQUE);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_MOLOTOV_S", IdItemSimple.Val.IT_MOLOTOV_S, IdElem.Val.ELEM_MOLOTOV, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_MOLOTOV_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_PEGARSE_A_BICHO_S", IdItemSimple.Val.IT_PEGARSE_A_BICHO_S, IdElem.Val.ELEM_PEGARSE_A_BICHO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_PEGARSE_A_BICHO_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_COMIDAPERRO_S", IdItemSimple.Val.IT_COMIDAPERRO_S, IdElem.Val.ELEM_COMIDAPERRO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_COMIDAPERRO_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_USARCOMIDAPECES_S", IdItemSimple.Val.IT_USARCOMIDAPECES_S, IdElem.Val.ELEM_COMIDAPECES, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_USARCOMIDAPECES_S);
        if (iResultado == 0) iResultado = AddIAVOSimple("IT_DISPARAR_ARPON_S", IdItemSimple.Val.IT_DISPARAR_ARPON_S, IdElem.Val.ELEM_DISPARAR_ARPON, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_ARPON, TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARPON, CLS.Val.CUR_DISPARAR_ARPON_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_LANZARTABACO_S", IdItemSimple.Val.IT_LANZARTABACO_S, IdElem.Val.ELEM_LANZARTABACO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_LANZARTABACO_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_PONER_VESTIDONATACHA_S", IdItemSimple.Val.IT_PONER_VESTIDONATACHA_S, IdElem.Val.ELEM_PONER_VESTIDONATACHA, TOrdenUsuario.Verbo.Val.V_PONTE_VESTIDONATACHA);
        if (iResultado == 0) iResultado = AddIASimple("IT_PONER_VESTIDONATACHA_JAPO_S", IdItemSimple.Val.IT_PONER_VESTIDONATACHA_JAPO_S, IdElem.Val.ELEM_PONER_VESTIDONATACHA_JAPO, TOrdenUsuario.Verbo.Val.V_PONTE_VESTIDONATACHA);
        if (iResultado == 0) iResultado = AddIASimple("IT_QUITAR_VESTIDONATACHA_S", IdItemSimple.Val.IT_QUITAR_VESTIDONATACHA_S, IdElem.Val.ELEM_QUITAR_VESTIDONATACHA, TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE);
        if (iResultado == 0) iResultado = AddIASimple("IT_PONER_TRAJENIEVE_S", IdItemSimple.Val.IT_PONER_TRAJENIEVE_S, IdElem.Val.ELEM_PONER_TRAJENIEVE, TOrdenUsuario.Verbo.Val.V_PONTE_TRAJENIEVE);
        if (iResultado == 0) iResultado = AddIASimple("IT_QUITAR_TRAJENIEVE_S", IdItemSimple.Val.IT_QUITAR_TRAJENIEVE_S, IdElem.Val.ELEM_QUITAR_TRAJENIEVE, TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE);
        if (iResultado == 0) iResultado = AddIASimple("IT_PONER_TRAJEPRESO_S", IdItemSimple.Val.IT_PONER_TRAJEPRESO_S, IdElem.Val.ELEM_PONER_TRAJE_PRESO, TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_PRESO);
        if (iResultado == 0) iResultado = AddIASimple("IT_QUITAR_TRAJEPRESO_S", IdItemSimple.Val.IT_QUITAR_TRAJEPRESO_S, IdElem.Val.ELEM_QUITAR_TRAJE_PRESO, TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE);
        if (iResultado == 0) iResultado = AddIAVOSimple("IT_METRALLETA_S", IdItemSimple.Val.IT_METRALLETA_S, IdElem.Val.ELEM_METRALLETA, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_METRALLETA, TOrdenUsuario.Verbo.Val.V_ENFUNDA_METRALLETA, CLS.Val.CUR_METRALLETA_S);
		if (iResultado == 0) iResultado = AddIVOSimple("IT_ESCALA_ENROLLABLE_S", IdItemSimple.Val.IT_ESCALA_ENROLLABLE_S, IdElem.Val.ELEM_ESCALA_ENROLLABLE, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_ESCALA_ENROLLABLE_S);
        if (iResultado == 0) iResultado = AddIAVOSimple("IT_RIFLECORTO_S", IdItemSimple.Val.IT_RIFLECORTO_S, IdElem.Val.ELEM_RIFLECORTO, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_RIFLECORTO, TOrdenUsuario.Verbo.Val.V_ENFUNDA_RIFLECORTO, CLS.Val.CUR_RIFLECORTO_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_CEPO_S", IdItemSimple.Val.IT_CEPO_S, IdElem.Val.ELEM_CEPO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_CEPO_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_PALA_S", IdItemSimple.Val.IT_PALA_S, IdElem.Val.ELEM_PALA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_TRAMPAFOSO_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_CABLETRAMPA_S", IdItemSimple.Val.IT_CABLETRAMPA_S, IdElem.Val.ELEM_CABLETRAMPA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_TRAMPACABLE_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_INTERROGAR_S", IdItemSimple.Val.IT_INTERROGAR_S, IdElem.Val.ELEM_INTERROGAR, TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR, CLS.Val.CUR_INTERROGAR_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_MUNECO_S", IdItemSimple.Val.IT_MUNECO_S, IdElem.Val.ELEM_MUNECO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_MUNECO_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_APVEN_ALIADO_S", IdItemSimple.Val.IT_APVEN_ALIADO_S, IdElem.Val.ELEM_APVEN_ALIADO, TOrdenUsuario.Verbo.Val.V_VIGILA_EN_VENTANA);
        if (iResultado == 0) iResultado = AddIASimple("IT_LATA_COMIDA_S", IdItemSimple.Val.IT_LATA_COMIDA_S, IdElem.Val.ELEM_LATA_COMIDA, TOrdenUsuario.Verbo.Val.V_COME_LATA);
        if (iResultado == 0) iResultado = AddIASimple("IT_APOSTAR_NOMAS_S", IdItemSimple.Val.IT_APOSTAR_NOMAS_S, IdElem.Val.ELEM_APOSTAR_NOMAS, TOrdenUsuario.Verbo.Val.V_VIGILA_COMO_ESTES);
        if (iResultado == 0) iResultado = AddIASimple("IT_LADRAR_DISTRAER_S", IdItemSimple.Val.IT_LADRAR_DISTRAER_S, IdElem.Val.ELEM_LADRAR_DISTRAER, TOrdenUsuario.Verbo.Val.V_LADRA_DISTRAE);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_NARCOTICOS_S", IdItemSimple.Val.IT_NARCOTICOS_S, IdElem.Val.ELEM_NARCOTICOS, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_NARCOTIZAR_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_BOTELLA_S", IdItemSimple.Val.IT_BOTELLA_S, IdElem.Val.ELEM_BOTELLA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_USAR_BOTELLA_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_COGER_ZODIAK_S", IdItemSimple.Val.IT_COGER_ZODIAK_S, IdElem.Val.ELEM_COGER_ZODIAK, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_COGER_ZODIAK_S);
        // The five activators differ only in number: each has its own Id, element and
        // V_ACTIVA_BOMBA verb.
        if (iResultado == 0) iResultado = AddIASimple("IT_ACTIVADOR_1_S", IdItemSimple.Val.IT_ACTIVADOR_1_S, IdElem.Val.ELEM_ACTIVADOR_1, TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_1);
        if (iResultado == 0) iResultado = AddIASimple("IT_ACTIVADOR_2_S", IdItemSimple.Val.IT_ACTIVADOR_2_S, IdElem.Val.ELEM_ACTIVADOR_2, TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_2);
        if (iResultado == 0) iResultado = AddIASimple("IT_ACTIVADOR_3_S", IdItemSimple.Val.IT_ACTIVADOR_3_S, IdElem.Val.ELEM_ACTIVADOR_3, TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_3);
        if (iResultado == 0) iResultado = AddIASimple("IT_ACTIVADOR_4_S", IdItemSimple.Val.IT_ACTIVADOR_4_S, IdElem.Val.ELEM_ACTIVADOR_4, TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_4);
        if (iResultado == 0) iResultado = AddIASimple("IT_ACTIVADOR_5_S", IdItemSimple.Val.IT_ACTIVADOR_5_S, IdElem.Val.ELEM_ACTIVADOR_5, TOrdenUsuario.Verbo.Val.V_ACTIVA_BOMBA_5);
        if (iResultado == 0) iResultado = AddIASimple("IT_ASOMAR_BUCEANDO_S", IdItemSimple.Val.IT_ASOMAR_BUCEANDO_S, IdElem.Val.ELEM_ASOMAR_BUCEANDO, TOrdenUsuario.Verbo.Val.V_ASOMA_BUCEANDO);
        if (iResultado == 0) iResultado = AddIASimple("IT_DESASOMAR_BUCEANDO_S", IdItemSimple.Val.IT_DESASOMAR_BUCEANDO_S, IdElem.Val.ELEM_DESASOMAR_BUCEANDO, TOrdenUsuario.Verbo.Val.V_DESASOMA_BUCEANDO);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_GOLPEAR_CON_BOTELLA_S", IdItemSimple.Val.IT_GOLPEAR_CON_BOTELLA_S, IdElem.Val.ELEM_GOLPEAR_CON_BOTELLA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_GOLPEAR_CON_BOTELLA_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_GARFIO_S", IdItemSimple.Val.IT_GARFIO_S, IdElem.Val.ELEM_GARFIO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_GARFIO_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_BOMBA_HUMO_S", IdItemSimple.Val.IT_BOMBA_HUMO_S, IdElem.Val.ELEM_BOMBA_HUMO, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_BOMBA_HUMO_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_TRAJE_NIEVE_ALIADO_S", IdItemSimple.Val.IT_TRAJE_NIEVE_ALIADO_S, IdElem.Val.ELEM_TRAJE_NIEVE_ALIADO, TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_NIEVE_ALIADO);
        if (iResultado == 0) iResultado = AddIASimple("IT_SOLTAR_A_WHISKY_S", IdItemSimple.Val.IT_SOLTAR_A_WHISKY_S, IdElem.Val.ELEM_SOLTAR_A_WHISKY, TOrdenUsuario.Verbo.Val.V_SUELTA_A_WHISKY);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_BOMBA_GAS_S", IdItemSimple.Val.IT_BOMBA_GAS_S, IdElem.Val.ELEM_BOMBA_GAS, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_BOMBA_GAS_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_BOTELLA_NARCOTIZADA_S", IdItemSimple.Val.IT_BOTELLA_NARCOTIZADA_S, IdElem.Val.ELEM_BOTELLA_NARCOTIZADA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_USAR_BOTELLA_NARCOTIZADA_S);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_COMIDA_PERRO_NARCOTIZADA_S", IdItemSimple.Val.IT_COMIDA_PERRO_NARCOTIZADA_S, IdElem.Val.ELEM_COMIDA_PERRO_NARCOTIZADA, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_COMIDA_PERRO_NARCOTIZADA_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_DESPEGAR_S", IdItemSimple.Val.IT_DESPEGAR_S, IdElem.Val.ELEM_DESPEGAR, TOrdenUsuario.Verbo.Val.V_DESPEGA);
        if (iResultado == 0) iResultado = AddIASimple("IT_ATERRIZAR_S", IdItemSimple.Val.IT_ATERRIZAR_S, IdElem.Val.ELEM_ATERRIZAR, TOrdenUsuario.Verbo.Val.V_ATERRIZA);
        if (iResultado == 0) iResultado = AddIASimple("IT_FLAUTA_S", IdItemSimple.Val.IT_FLAUTA_S, IdElem.Val.ELEM_FLAUTA, TOrdenUsuario.Verbo.Val.V_TOCAR_FLAUTA);
        if (iResultado == 0) iResultado = AddIVOSimple("IT_ESCALA_DE_SABANAS_S", IdItemSimple.Val.IT_ESCALA_DE_SABANAS_S, IdElem.Val.ELEM_ESCALA_DE_SABANAS, TOrdenUsuario.Verbo.Val.V_NULO, CLS.Val.CUR_ESCALA_DE_SABANAS_S);
        if (iResultado == 0) iResultado = AddIASimple("IT_DISFRAZSOLDADOJAPONES_S", IdItemSimple.Val.IT_DISFRAZSOLDADOJAPONES_S, IdElem.Val.ELEM_DISFRAZSOLDADOJAPO, TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO_JAPONES);
        // Returns 0 when every entry was stored, otherwise 1 from the first Add whose table was
        // full, with every entry before it kept and none after it added.
        return iResultado;
    }

    /// <summary>
    /// Looks the token up in the AVO table, then the VO table, then the action table, creates an
    /// item of the class matching the first table that holds it, and fills it through Init from
    /// that row. Returns null when the token is in no table or when Init returns anything but 0.
    /// </summary>
    public static CItemSimple CreaeInicializaItemSimplePorToken (string pszToken)
    {
        // Used as a boolean: once set, every loop stops and the later tables are skipped.
        int bSeEncontroToken = 0;
        // Stays 1 unless a matched item's Init returns 0, so an unknown token and a failed Init
        // both end in a null return.
        int iResultado = 1;
        CItemSimple pItemSimple = null;
        
        // Only rows below the counter are searched; slots past it are ignored even if they hold
        // entries from an earlier fill.
        for (uint i = 0; (i < s_uContadorIAVOSimple) && (bSeEncontroToken == 0); i++)
        {
            // Base.stricmp gives 0 on a match; the first matching row wins, so a token stored in
            // more than one table resolves to the earliest table searched.
            if (Base.stricmp(s_aTablaIAVOSimple[i].pszToken, pszToken) == 0)
            {
                pItemSimple = new CItemAVOSimple();               
                
                // Every Init argument comes from the same table row, so the item's verbs, cursor,
                // Id and element are those registered in InicializaTablaItemsSimples.
                if (((CItemAVOSimple)pItemSimple).Init(s_aTablaIAVOSimple[i].pszToken, s_aTablaIAVOSimple[i].VerboAccion, s_aTablaIAVOSimple[i].VerboDesactivacion, s_aTablaIAVOSimple[i].CursorLogico, s_aTablaIAVOSimple[i].Id, s_aTablaIAVOSimple[i].uIdElem) == 0)
                {
                    iResultado = Base.RET_OK;
                }
                // Set even when Init failed, so a matching row whose item cannot be initialised
                // ends the search instead of falling through to the other tables.
                bSeEncontroToken = 1;
            }
        }
        if (bSeEncontroToken == 0)
        {
            for (uint i = 0; (i < s_uContadorIVOSimple) && (bSeEncontroToken == 0); i++)
            {
                if (Base.stricmp(s_aTablaIVOSimple[i].pszToken, pszToken) == 0)
                {
                    pItemSimple = new CItemVOSimple();
                    
                    // This Init takes the cursor before the deactivation verb, the reverse of the
                    // order AddIVOSimple takes them in.
                    if (((CItemVOSimple)pItemSimple).Init(s_aTablaIVOSimple[i].pszToken, s_aTablaIVOSimple[i].CursorLogico, s_aTablaIVOSimple[i].VerboDesactivacion, s_aTablaIVOSimple[i].Id, s_aTablaIVOSimple[i].uIdElem) == 0)
                    {
                        iResultado = Base.RET_OK;
                    }
                   
                    bSeEncontroToken = 1;
                }
            }
        }
        if (bSeEncontroToken == 0)
        {
            for (uint i = 0; (i < s_uContadorIASimple) && (bSeEncontroToken == 0); i++)
            {
                if (Base.stricmp(s_aTablaIASimple[i].pszToken, pszToken) == 0)
                {
                    // Action items get only the action verb; there is no cursor or deactivation
                    // verb to pass.
                    pItemSimple = new CItemAccionSimple();
                   
                    if (((CItemAccionSimple)pItemSimple).Init(s_aTablaIASimple[i].pszToken, s_aTablaIASimple[i].VerboAccion, s_aTablaIASimple[i].Id, s_aTablaIASimple[i].uIdElem)==0)
                    {
                        iResultado = Base.RET_OK;
                    }

                    bSeEncontroToken = 1;
                }
            }
        }
        // On any failure the partly built object is dropped and the caller receives null.
        if (iResultado != Base.RET_OK)
        {
            pItemSimple = null;
        }
        return pItemSimple;
    }

    /// <summary>
    /// Finds which table holds the Id, searching in the same AVO, VO, action order as the token
    /// lookup, and constructs an item of the matching class. No Init call is made here, so the
    /// object carries none of the row's token, verbs or cursor.
    /// </summary>
    public static CItemSimple CreaItemSimplePorId(IdItemSimple.Val Id)
    {
        int bSeEncontrado = 0;
       
        CItemSimple pItemSimple = null;

        for (uint i = 0; (i < s_uContadorIAVOSimple) && (bSeEncontrado == 0); i++)
        {
            if (s_aTablaIAVOSimple[i].Id == Id)
            {
                pItemSimple = new CItemAVOSimple();

                bSeEncontrado = 1;
            }
        }
        if (bSeEncontrado == 0)
        {
            for (uint i = 0; (i < s_uContadorIVOSimple) && (bSeEncontrado == 0); i++)
            {
                if (s_aTablaIVOSimple[i].Id == Id)
                {
                    pItemSimple = new CItemVOSimple();

                    bSeEncontrado = 1;
                }
            }
        }
        if (bSeEncontrado == 0)
        {
            for (uint i = 0; (i < s_uContadorIASimple) && (bSeEncontrado == 0); i++)
            {
                if (s_aTablaIASimple[i].Id == Id)
                {
                    pItemSimple = new CItemAccionSimple();

                    bSeEncontrado = 1;
                }
            }
        }
        // Null when the Id is in none of the three tables, including before the tables are filled.
        return pItemSimple;
    }

    public static int CuentaItemsSimple()
    {
        // Total number of simple entries, e.g. 30 action, 20 VO and 9 AVO rows give 59, which is
        // also the exclusive upper bound for GetItemSimpleStr.
        return (int)(s_uContadorIASimple + s_uContadorIVOSimple + s_uContadorIAVOSimple);
    }

    /// <summary>
    /// Treats the three simple tables as one list ordered action rows first, then VO rows, then AVO
    /// rows; this order differs from the AVO-first search order of the lookups, so a flat index
    /// cannot be used as a position in those searches.
    /// </summary>
    public static String GetItemSimpleStr(int idx)
    {
        String pszGetItemSimpleStr = null;

        // The uint cast turns a negative idx into a value of at least 2147483648, which fails all
        // three range tests and yields null.
        if ((uint)idx < s_uContadorIASimple)
        {
            pszGetItemSimpleStr = s_aTablaIASimple[idx].pszToken;
        }
        else if ((uint)idx < (s_uContadorIASimple + s_uContadorIVOSimple))
        {
            // Rebases the index into the VO table, e.g. with 3 action and 2 VO rows, idx 4 passes
            // the second test and becomes 4 - 3 = 1, the second VO row.
            idx = (int)(idx - s_uContadorIASimple);

            pszGetItemSimpleStr = s_aTablaIVOSimple[idx].pszToken;
        }
        else if ((uint)idx < (s_uContadorIASimple + s_uContadorIVOSimple + s_uContadorIAVOSimple))
        {
            // Rebases past both earlier tables, e.g. with 3 action and 2 VO rows, idx 5 becomes 0,
            // the first AVO row.
            idx = (int)(idx - (s_uContadorIASimple + s_uContadorIVOSimple));

            pszGetItemSimpleStr = s_aTablaIAVOSimple[idx].pszToken;
        }
        // Null when idx is at or beyond the total from CuentaItemsSimple.
        return pszGetItemSimpleStr;
    }

    //
    // Funciones para Items Multiples
    //
    public static int InicializaTablaItemsMulti()
    {
        // As in the simple family, only the counters are reset and the rows are overwritten in
        // order by the Add calls that follow.
        s_uContadorIAVOMulti = 0;
        s_uContadorIVOMulti = 0;
        s_uContadorIAMulti = 0;

        int iResultado = Base.RET_OK;

        // IAMulti
        iResultado = AddIAMulti("IT_AGACHARSE_M", IdItemMulti.Val.IT_AGACHARSE_M, IdElem.Val.ELEM_AGACHARSEM, TOrdenUsuario.Verbo.Val.V_AGACHATE);
        // Same chaining as in the simple family: each Add runs only while the previous one
        // returned 0, and the first full table ends the sequence.
        if (iResultado == 0) iResultado = AddIAMulti("IT_LEVANTARSE_M", IdItemMulti.Val.IT_LEVANTARSE_M, IdElem.Val.ELEM_LEVANTARSEM, TOrdenUsuario.Verbo.Val.V_LEVANTATE);


        // IAVOMulti
        if (iResultado == 0) iResultado = AddIAVOMulti("IT_PISTOLA_M", IdItemMulti.Val.IT_PISTOLA_M, IdElem.Val.ELEM_PISTOLA, TOrdenUsuario.Verbo.Val.V_DESENFUNDA_PISTOLA, TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARMA, CLM.Val.CUR_PISTOLA_M);

        // IAMulti
        if (iResultado == 0) iResultado = AddIAMulti("IT_SALIR_M", IdItemMulti.Val.IT_SALIR_M, IdElem.Val.ELEM_SALIR, TOrdenUsuario.Verbo.Val.V_SAL_DE_VEHICULO);
        // The multi family uses CLM cursor values and IdItemMulti Ids, but the element and verb
        // values come from the same enums as the simple family.
        if (iResultado == 0) iResultado = AddIAMulti("IT_TECLADOON_M", IdItemMulti.Val.IT_TECLADOON_M, IdElem.Val.ELEM_TECLADOON, TOrdenUsuario.Verbo.Val.V_TERMINA_CONTROL_POR_TECLADO);
        if (iResultado == 0) iResultado = AddIAMulti("IT_TECLADOOFF_M", IdItemMulti.Val.IT_TECLADOOFF_M, IdElem.Val.ELEM_TECLADOOFF, TOrdenUsuario.Verbo.Val.V_EMPIEZA_CONTROL_POR_TECLADO);
        if (iResultado == 0) iResultado = AddIAMulti("IT_AGACHARSE_LEVANTARSE_M", IdItemMulti.Val.IT_AGACHARSE_LEVANTARSE_M, IdElem.Val.ELEM_AGACHARSE_LEVANTARSE, TOrdenUsuario.Verbo.Val.V_AGACHA_LEVANTA);
        if (iResultado == 0) iResultado = AddIAMulti("IT_ATACAR_M", IdItemMulti.Val.IT_ATACAR_M, IdElem.Val.ELEM_ATACAR, TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_ATAQUE);
        if (iResultado == 0) iResultado = AddIAMulti("IT_NO_ATACAR_M", IdItemMulti.Val.IT_NO_ATACAR_M, IdElem.Val.ELEM_NOATACAR, TOrdenUsuario.Verbo.Val.V_PONTE_EN_MODO_NO_ATAQUE);
        if (iResultado == 0) iResultado = AddIAMulti("IT_AP_DEPIE_M", IdItemMulti.Val.IT_AP_DEPIE_M, IdElem.Val.ELEM_AP_DEPIE, TOrdenUsuario.Verbo.Val.V_SET_AP_DEPIE);
        if (iResultado == 0) iResultado = AddIAMulti("IT_AP_ARRODILLADO_M", IdItemMulti.Val.IT_AP_ARRODILLADO_M, IdElem.Val.ELEM_AP_ARRODILLADO, TOrdenUsuario.Verbo.Val.V_SET_AP_ARRODILLADO);
        if (iResultado == 0) iResultado = AddIAMulti("IT_AP_TUMBADO_M", IdItemMulti.Val.IT_AP_TUMBADO_M, IdElem.Val.ELEM_AP_TUMBADO, TOrdenUsuario.Verbo.Val.V_SET_AP_TUMBADO);
        // Registered here as action-only, unlike its simple counterpart, which is an AVO entry
        // with a cursor.
        if (iResultado == 0) iResultado = AddIAMulti("IT_SUMERGIR_M", IdItemMulti.Val.IT_SUMERGIR_M, IdElem.Val.ELEM_SUMERGIR, TOrdenUsuario.Verbo.Val.V_SUMERGETE);
        if (iResultado == 0) iResultado = AddIAMulti("IT_EMERGER_M", IdItemMulti.Val.IT_EMERGER_M, IdElem.Val.ELEM_EMERGER, TOrdenUsuario.Verbo.Val.V_EMERGE);
        // This fill stores 13 action rows and 1 AVO row against a capacity of 15 per table, so two
        // more action entries would fill that table and a third would make this return 1.
        return iResultado;
    }

    /// <summary>
    /// Same search as CreaeInicializaItemSimplePorToken over the multi tables, AVO then VO then
    /// action, except that pSubInterfazMultiple is passed as the first Init argument of whichever
    /// item is created. Returns null when the token is unknown or Init does not return 0.
    /// </summary>
    public static CItemMulti CreaeInicializaItemMultiPorToken (string pszToken, CSubInterfazMultiple pSubInterfazMultiple)
    {
        int bSeEncontroToken = 0;
        // Stays 1 unless a matched item's Init returns 0, so both an unknown token and a failed
        // Init end in a null return.
        int iResultado = 1;
        CItemMulti pItemMulti = null;

        // First matching row wins; rows at or past the counter are never compared.
        for (uint i = 0; (i < s_uContadorIAVOMulti) && (bSeEncontroToken == 0); i++)
        {
            if (Base.stricmp(s_aTablaIAVOMulti[i].pszToken, pszToken) == 0)
            {
                pItemMulti = new CItemAVOMulti();

                if (((CItemAVOMulti)pItemMulti).Init(pSubInterfazMultiple, s_aTablaIAVOMulti[i].pszToken, s_aTablaIAVOMulti[i].VerboAccion, s_aTablaIAVOMulti[i].VerboDesactivacion, s_aTablaIAVOMulti[i].CursorLogico, s_aTablaIAVOMulti[i].Id, s_aTablaIAVOMulti[i].uIdElem) == 0)
                {
                    iResultado = Base.RET_OK;
                }

                // Set even when Init failed, so the later tables are not searched for the same
                // token.
                bSeEncontroToken = 1;
            }
        }
        if (bSeEncontroToken == 0)
        {
            // When this table's counter is 0 the loop body never runs and the search moves
            // straight on to the action table.
            for (uint i = 0; i < s_uContadorIVOMulti && (bSeEncontroToken == 0); i++)
            {
                if (Base.stricmp(s_aTablaIVOMulti[i].pszToken, pszToken)==0)
                {
                    pItemMulti = new CItemVOMulti();
                   

                    // As in the simple family, the VO Init takes the cursor before the
                    // deactivation verb.
                    if (((CItemVOMulti)pItemMulti).Init(pSubInterfazMultiple, s_aTablaIVOMulti[i].pszToken, s_aTablaIVOMulti[i].CursorLogico, s_aTablaIVOMulti[i].VerboDesactivacion, s_aTablaIVOMulti[i].Id, s_aTablaIVOMulti[i].uIdElem)==0)
                    {
                        iResultado = Base.RET_OK;
                    }

                    bSeEncontroToken = 1;
                }
            }
        }
        if (bSeEncontroToken == 0)
        {
            for (uint i = 0; (i < s_uContadorIAMulti) && (bSeEncontroToken == 0); i++)
            {
                if (Base.stricmp(s_aTablaIAMulti[i].pszToken, pszToken) == 0)
                {
                    pItemMulti = new CItemAccionMulti();
                    

                    if (((CItemAccionMulti)pItemMulti).Init(pSubInterfazMultiple, s_aTablaIAMulti[i].pszToken, s_aTablaIAMulti[i].VerboAccion, s_aTablaIAMulti[i].Id, s_aTablaIAMulti[i].uIdElem)==0)
                    {
                        iResultado = Base.RET_OK;
                    }
                   
                    bSeEncontroToken = 1;
                }
            }
        }
        // Discards the item on any failure so the caller sees only null.
        if (iResultado != Base.RET_OK)
        {
            pItemMulti = null;
        }
        return pItemMulti;
    }

    /// <summary>
    /// Multi counterpart of CreaItemSimplePorId: finds the table holding the Id and constructs the
    /// matching class, without calling Init.
    /// </summary>
    public static CItemMulti CreaItemMultiPorId(IdItemMulti.Val Id)
    {
        int bSeEncontrado = 0;
        
        CItemMulti pItemMulti = null;

        for (uint i = 0; (i < s_uContadorIAVOMulti) && (bSeEncontrado == 0); i++)
        {
            if (s_aTablaIAVOMulti[i].Id == Id)
            {
                pItemMulti = new CItemAVOMulti();

                bSeEncontrado = 1;
            }
        }
        if (bSeEncontrado == 0)
        {
            for (uint i = 0; (i < s_uContadorIVOMulti) && (bSeEncontrado == 0); i++)
            {
                if (s_aTablaIVOMulti[i].Id == Id)
                {
                    pItemMulti = new CItemVOMulti();

                    bSeEncontrado = 1;
                }
            }
        }
        if (bSeEncontrado == 0)
        {
            for (uint i = 0; (i < s_uContadorIAMulti) && (bSeEncontrado == 0); i++)
            {
                if (s_aTablaIAMulti[i].Id == Id)
                {
                    pItemMulti = new CItemAccionMulti();

                    bSeEncontrado = 1;
                }
            }
        }
        // Null when the Id is in no multi table.
        return pItemMulti;
    }

    public static int CuentaItemsMulti()
    {
        // Total multi entries; with the fill in InicializaTablaItemsMulti this is 14.
        return (int)(s_uContadorIAMulti + s_uContadorIVOMulti + s_uContadorIAVOMulti);
    }

    /// <summary>
    /// Flat view over the multi tables in action, VO, AVO order; with 13 action rows, 0 VO rows and
    /// 1 AVO row, idx 0 to 12 give action tokens, idx 13 gives the AVO token, and 14 or more gives
    /// null.
    /// </summary>
    public static String GetItemMultiStr(int idx)
    {
        String pszGetItemMultiStr = null;

        // A negative idx becomes a very large uint here and falls through every test to null.
        if ((uint)idx < s_uContadorIAMulti)
        {
            pszGetItemMultiStr = s_aTablaIAMulti[idx].pszToken;
        }
        else if ((uint)idx < (s_uContadorIAMulti + s_uContadorIVOMulti))
        {
            // Rebases past the action rows before indexing the VO table.
            idx = idx - (int)s_uContadorIAMulti;
            pszGetItemMultiStr = s_aTablaIVOMulti[idx].pszToken;
        }
        else if ((uint)idx < (s_uContadorIAMulti + s_uContadorIVOMulti + s_uContadorIAVOMulti))
        {
            // Rebases past both earlier tables, e.g. with 13 action and 0 VO rows, idx 13 becomes
            // 0.
            idx = idx - (int)(s_uContadorIAMulti + s_uContadorIVOMulti);
            pszGetItemMultiStr = s_aTablaIAVOMulti[idx].pszToken;
        }
        return pszGetItemMultiStr;
    }

    // Funciones de añadido a las tablas

    private static int AddIVOMulti(string _pszToken, TOrdenUsuario.Verbo.Val _VerboDesactivacion,
            IdItemMulti.Val _Id, IdElem.Val _IdElem, CLM.Val _CursorLogico)
    {
        // Takes the deactivation verb before the Id, unlike the other Add helpers, which put the
        // Id and element right after the token.
        int iResultado = 1;
        // Bound check against the fixed capacity; a full table leaves the array and counter
        // untouched and returns 1.
        if (s_uContadorIVOMulti < N_ELEMENTOS_TABLA_IVOMULTI)
        {
            // Assigning through the array index writes the stored struct itself, since an array
            // element of a struct type is a variable rather than a copy.
            s_aTablaIVOMulti[s_uContadorIVOMulti].pszToken = _pszToken;
            s_aTablaIVOMulti[s_uContadorIVOMulti].VerboDesactivacion = _VerboDesactivacion;
            s_aTablaIVOMulti[s_uContadorIVOMulti].Id = _Id;
            s_aTablaIVOMulti[s_uContadorIVOMulti].uIdElem = _IdElem;
            s_aTablaIVOMulti[s_uContadorIVOMulti].CursorLogico = _CursorLogico;
            // Increment comes after the writes, so the row just filled is the one at the old
            // counter value and only complete rows are ever counted.
            s_uContadorIVOMulti++;
            iResultado = Base.RET_OK;
        }
        return iResultado;
    }
    /// <summary>
    /// Appends one AVO row to the simple tables; returns Base.RET_OK when stored and 1 when all 116
    /// slots are in use.
    /// </summary>
    private static int AddIAVOSimple(string _pszToken, IdItemSimple.Val _Id,
        IdElem.Val _IdElem, TOrdenUsuario.Verbo.Val _VerboAccion, TOrdenUsuario.Verbo.Val _VerboDesactivacion, CLS.Val _CursorLogico)
    {
        int iResultado = 1;
        // Nothing is written when the table is full, so a failed call leaves earlier rows and the
        // counter unchanged.
        if (s_uContadorIAVOSimple < N_ELEMENTOS_TABLA_IAVOSIMPLE)
        {
            s_aTablaIAVOSimple[s_uContadorIAVOSimple].pszToken = _pszToken;
            s_aTablaIAVOSimple[s_uContadorIAVOSimple].Id = _Id;
            s_aTablaIAVOSimple[s_uContadorIAVOSimple].uIdElem = _IdElem;
            s_aTablaIAVOSimple[s_uContadorIAVOSimple].VerboAccion = _VerboAccion;
            s_aTablaIAVOSimple[s_uContadorIAVOSimple].VerboDesactivacion = _VerboDesactivacion;
            s_aTablaIAVOSimple[s_uContadorIAVOSimple].CursorLogico = _CursorLogico;
            // The row becomes visible to the lookups only once the counter moves past it.
            s_uContadorIAVOSimple++;
            iResultado = Base.RET_OK;
        }
        return (iResultado);
    }
    /// <summary>
    /// Appends one VO row to the simple tables, with the same full-table behaviour as
    /// AddIAVOSimple.
    /// </summary>
    private static int AddIVOSimple (string _pszToken, IdItemSimple.Val _Id, IdElem.Val _IdElem, TOrdenUsuario.Verbo.Val _VerboDesactivacion, CLS.Val _CursorLogico)
    {
        int iResultado = 1;
        
        if (s_uContadorIVOSimple < N_ELEMENTOS_TABLA_IVOSIMPLE)
        {
            s_aTablaIVOSimple[s_uContadorIVOSimple].pszToken = _pszToken;
            s_aTablaIVOSimple[s_uContadorIVOSimple].Id = _Id;
            s_aTablaIVOSimple[s_uContadorIVOSimple].uIdElem = _IdElem;
            s_aTablaIVOSimple[s_uContadorIVOSimple].CursorLogico = _CursorLogico;
            s_aTablaIVOSimple[s_uContadorIVOSimple].VerboDesactivacion = _VerboDesactivacion;
           
            s_uContadorIVOSimple++;
           
            iResultado = Base.RET_OK;
        }
        return (iResultado);
    }
    /// <summary>
    /// Appends one action row, storing only the token, Id, element and action verb.
    /// </summary>
    private static int AddIASimple (string _pszToken, IdItemSimple.Val _Id, IdElem.Val _IdElem, TOrdenUsuario.Verbo.Val _VerboAccion)
    {
        int iResultado = 1;

        // The capacity check is the only validation; a duplicate token or Id is stored like any
        // other row, and the lookups then return the first one.
        if (s_uContadorIASimple < N_ELEMENTOS_TABLA_IASIMPLE)
        {
            s_aTablaIASimple[s_uContadorIASimple].pszToken = _pszToken;
            s_aTablaIASimple[s_uContadorIASimple].Id = _Id;
            s_aTablaIASimple[s_uContadorIASimple].uIdElem = _IdElem;
            s_aTablaIASimple[s_uContadorIASimple].VerboAccion = _VerboAccion;
            
            s_uContadorIASimple++;
            
            iResultado = Base.RET_OK;
        }
        return (iResultado);
    }

    //
    // Funciones Multiples
    //
    private static int AddIAVOMulti (string _pszToken, IdItemMulti.Val _Id, IdElem.Val _IdElem, TOrdenUsuario.Verbo.Val _VerboAccion, TOrdenUsuario.Verbo.Val _VerboDesactivacion, CLM.Val _CursorLogico)
    {
        // Appends one AVO row to the multi tables; their capacity is 15, far smaller than the
        // simple tables.
        int iResultado = 1;

        if (s_uContadorIAVOMulti < N_ELEMENTOS_TABLA_IAVOMULTI)
        {
            s_aTablaIAVOMulti[s_uContadorIAVOMulti].pszToken = _pszToken;
            s_aTablaIAVOMulti[s_uContadorIAVOMulti].Id = _Id;
            s_aTablaIAVOMulti[s_uContadorIAVOMulti].uIdElem = _IdElem;
            s_aTablaIAVOMulti[s_uContadorIAVOMulti].VerboAccion = _VerboAccion;
            s_aTablaIAVOMulti[s_uContadorIAVOMulti].VerboDesactivacion = _VerboDesactivacion;
            s_aTablaIAVOMulti[s_uContadorIAVOMulti].CursorLogico = _CursorLogico;

            s_uContadorIAVOMulti++;
            
            iResultado = Base.RET_OK;
        }
        return (iResultado);
    }
    /// <summary>
    /// Appends one action row to the multi tables; this is the table filled most, 13 of its 15
    /// slots.
    /// </summary>
    private static int AddIAMulti (string _pszToken, IdItemMulti.Val _Id, IdElem.Val _IdElem, TOrdenUsuario.Verbo.Val _VerboAccion)
    {
        int iResultado = 1;
        
        if (s_uContadorIAMulti < N_ELEMENTOS_TABLA_IAMULTI)
        {
            s_aTablaIAMulti[s_uContadorIAMulti].pszToken = _pszToken;
            s_aTablaIAMulti[s_uContadorIAMulti].Id = _Id;
            s_aTablaIAMulti[s_uContadorIAMulti].uIdElem = _IdElem;
            s_aTablaIAMulti[s_uContadorIAMulti].VerboAccion = _VerboAccion;
            s_uContadorIAMulti++;
            iResultado = Base.RET_OK;
        }
        return iResultado;
    }

    /// <summary>
    /// One AVO row: the token searched by the token lookup, the Id searched by the Id lookup, and
    /// the values handed to Init.
    /// </summary>
    struct TInfoIAVOSimple
    {
        public String pszToken;
        public IdItemSimple.Val Id;
        public IdElem.Val uIdElem;
        public TOrdenUsuario.Verbo.Val VerboAccion;
        public TOrdenUsuario.Verbo.Val VerboDesactivacion;
        public CLS.Val CursorLogico;
    }
    /// <summary>
    /// One VO row; there is no action verb field, so these items get only a cursor and a
    /// deactivation verb.
    /// </summary>
    struct TInfoIVOSimple
    {
        public String pszToken;
        public IdItemSimple.Val Id;
        public IdElem.Val uIdElem;
        public CLS.Val CursorLogico;
        public TOrdenUsuario.Verbo.Val VerboDesactivacion;
    }
    /// <summary>
    /// One action row; it has neither cursor nor deactivation verb.
    /// </summary>
    struct TInfoIASimple
    {
        public String pszToken;
        public IdItemSimple.Val Id;
        public IdElem.Val uIdElem;
        public TOrdenUsuario.Verbo.Val VerboAccion;
    }
    /// <summary>
    /// Fixed capacities of the simple tables; the Add helpers refuse entries beyond these.
    /// </summary>
    private const int N_ELEMENTOS_TABLA_IAVOSIMPLE = 116;
    private const int N_ELEMENTOS_TABLA_IVOSIMPLE = 116;
    private const int N_ELEMENTOS_TABLA_IASIMPLE = 116;
    /// <summary>
    /// Arrays are allocated once when the type is initialised and are never resized; unused slots
    /// keep default struct values with a null token.
    /// </summary>
    private static TInfoIAVOSimple[] s_aTablaIAVOSimple = new TInfoIAVOSimple[N_ELEMENTOS_TABLA_IAVOSIMPLE];
	private static TInfoIVOSimple[] s_aTablaIVOSimple = new TInfoIVOSimple[N_ELEMENTOS_TABLA_IVOSIMPLE];
	private static TInfoIASimple[] s_aTablaIASimple = new TInfoIASimple[N_ELEMENTOS_TABLA_IASIMPLE];
    /// <summary>
    /// Number of filled rows in each simple table; 0 until InicializaTablaItemsSimples runs, so
    /// lookups and counts see empty tables before then.
    /// </summary>
    private static uint s_uContadorIAVOSimple;
	private static uint s_uContadorIVOSimple;
	private static uint s_uContadorIASimple; 

  
    /// <summary>
    /// Multi rows mirror the simple ones, but use IdItemMulti Ids and CLM cursor values.
    /// </summary>
    struct TInfoIAVOMulti { public String pszToken; public IdItemMulti.Val Id; public IdElem.Val uIdElem; public TOrdenUsuario.Verbo.Val VerboAccion; public TOrdenUsuario.Verbo.Val VerboDesactivacion; public CLM.Val CursorLogico; }
    struct TInfoIVOMulti { public String pszToken; public IdItemMulti.Val Id; public IdElem.Val uIdElem; public CLM.Val CursorLogico; public TOrdenUsuario.Verbo.Val VerboDesactivacion; }
    struct TInfoIAMulti { public String pszToken; public IdItemMulti.Val Id; public IdElem.Val uIdElem; public TOrdenUsuario.Verbo.Val VerboAccion; }
    /// <summary>
    /// Fixed capacities of the multi tables, checked by the multi Add helpers.
    /// </summary>
    private const int N_ELEMENTOS_TABLA_IAVOMULTI = 15;
    private const int N_ELEMENTOS_TABLA_IVOMULTI = 15;
    private const int N_ELEMENTOS_TABLA_IAMULTI = 15;
    /// <summary>
    /// Allocated once at type initialisation; rows past each counter are ignored by every lookup.
    /// </summary>
    private static TInfoIAVOMulti[] s_aTablaIAVOMulti = new TInfoIAVOMulti[N_ELEMENTOS_TABLA_IAVOMULTI];
    private static TInfoIVOMulti[] s_aTablaIVOMulti = new TInfoIVOMulti[N_ELEMENTOS_TABLA_IVOMULTI];
    private static TInfoIAMulti[] s_aTablaIAMulti = new TInfoIAMulti[N_ELEMENTOS_TABLA_IAMULTI];
    /// <summary>
    /// Number of filled rows in each multi table, reset to 0 at the start of
    /// InicializaTablaItemsMulti.
    /// </summary>
    private static uint s_uContadorIAVOMulti;
    private static uint s_uContadorIVOMulti;
    private static uint s_uContadorIAMulti;
}
