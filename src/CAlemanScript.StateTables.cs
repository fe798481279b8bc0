/*
 * Declares the static, read-only data that the CAlemanScript partial class keeps alongside its
 * behaviour code; this part defines no methods. It holds eight small jump tables of TEST_EV
 * entries for the AtacarALeches sub-runs, then a long run of per-sub-state CASSentidos.TEvento
 * lists. Next come a 146-entry table that pairs each of those lists with a TAccionVista value and
 * a single event, and five TCeldaTblEstados tables of view action plus cursor flag bits. The event
 * lists must stay above the 146-entry table that names them. Static field initializers in one file
 * run in textual order, so a list declared below the table would still be null when the table is
 * built.
 */
using UnityEngine;

public partial class CAlemanScript : CCompor
{
	/// <summary>
	/// Jump table for the MamoneoInicial step of AtacarALeches. Each TEST_EV takes two uint values
	/// and a bool. The two entries here pair 16 (bit 4) with 130 and 8 (bit 3) with 128, both
	/// marked true. The Acercamiento table repeats these same two pairs with false, so the bool is
	/// the only thing that tells the shared entries apart. Like every jump table in this file, it
	/// closes with an argument-less TEST_EV() after its real entries, so any new entry must go
	/// above that line.
	/// </summary>
	private static readonly TEST_EV[] SubRun_In_AtacarALeches_MamoneoInicial_TablaSaltos = new TEST_EV[]
	{
		new TEST_EV(16u, 130u, true),
		new TEST_EV(8u, 128u, true),
		new TEST_EV()
	};

	/// <summary>
	/// Jump table for the Acercamiento step. It holds the (16, 130) and (8, 128) pairs from
	/// MamoneoInicial, flipped to false, and adds (2, 129, true). That gives three distinct second
	/// values, 128, 129 and 130, across three first values that are each a single bit (bits 4, 3
	/// and 1). The closing TEST_EV() stays last.
	/// </summary>
	private static readonly TEST_EV[] SubRun_In_AtacarALeches_Acercamiento_TablaSaltos = new TEST_EV[]
	{
		new TEST_EV(16u, 130u, false),
		new TEST_EV(8u, 128u, false),
		new TEST_EV(2u, 129u, true),
		new TEST_EV()
	};

	/// <summary>
	/// First of two jump tables for the Ataca step. Its single entry (16, 130, true) is identical
	/// to MirandoFijo_TablaSaltos1 and to the first entry of MamoneoInicial. Each is still a
	/// separate array instance, so editing one of them does not change the others.
	/// </summary>
	private static readonly TEST_EV[] SubRun_In_AtacarALeches_Ataca_TablaSaltos1 = new TEST_EV[]
	{
		new TEST_EV(16u, 130u, true),
		new TEST_EV()
	};

	/// <summary>
	/// Second jump table for the Ataca step, holding one entry, (4, 128, true). In MamoneoInicial
	/// and Acercamiento the second value 128 comes with first value 8. Here it comes with 4 (bit
	/// 2), so which first value leads to 128 depends on which table is consulted.
	/// </summary>
	private static readonly TEST_EV[] SubRun_In_AtacarALeches_Ataca_TablaSaltos2 = new TEST_EV[]
	{
		new TEST_EV(4u, 128u, true),
		new TEST_EV()
	};

	/// <summary>
	/// Jump table for the BuscaTarget step, with five real entries before the closing TEST_EV().
	/// Only (2, 129) is marked true. The last three entries carry multi-bit or high-bit first
	/// values, worked out as follows. 234881024 is 0x0E000000, bits 25, 26 and 27 (33554432 +
	/// 67108864 + 134217728). 536870912 is 0x20000000, bit 29. 268435456 is 0x10000000, bit 28.
	/// Together they cover the unbroken run of bits 25 through 29, and all three pair with 130 and
	/// false.
	/// </summary>
	private static readonly TEST_EV[] SubRun_In_AtacarALeches_BuscaTarget_TablaSaltos = new TEST_EV[]
	{
		new TEST_EV(2u, 129u, true),
		new TEST_EV(4u, 128u, false),
		new TEST_EV(234881024u, 130u, false),
		new TEST_EV(536870912u, 130u, false),
		new TEST_EV(268435456u, 130u, false),
		new TEST_EV()
	};

	/// <summary>
	/// Jump table for the MirandoAlrededor step: (2, 129, true) and then (4, 128, true). The
	/// content matches MirandoFijo_TablaSaltos2 exactly, but the two are separate arrays, so
	/// keeping them in step after a change is a manual job.
	/// </summary>
	private static readonly TEST_EV[] SubRun_In_AtacarALeches_MirandoAlrededor_TablaSaltos = new TEST_EV[]
	{
		new TEST_EV(2u, 129u, true),
		new TEST_EV(4u, 128u, true),
		new TEST_EV()
	};

	/// <summary>
	/// First jump table for the MirandoFijo step. Like the Ataca step, MirandoFijo splits its
	/// entries across two arrays. This one holds only (16, 130, true), the same entry as
	/// SubRun_In_AtacarALeches_Ataca_TablaSaltos1.
	/// </summary>
	private static readonly TEST_EV[] SubRun_In_AtacarALeches_MirandoFijo_TablaSaltos1 = new TEST_EV[]
	{
		new TEST_EV(16u, 130u, true),
		new TEST_EV()
	};

	/// <summary>
	/// Second MirandoFijo jump table, equal in content to the MirandoAlrededor table: bit 1 (value
	/// 2) pairs with 129 and bit 2 (value 4) pairs with 128, both true.
	/// </summary>
	private static readonly TEST_EV[] SubRun_In_AtacarALeches_MirandoFijo_TablaSaltos2 = new TEST_EV[]
	{
		new TEST_EV(2u, 129u, true),
		new TEST_EV(4u, 128u, true),
		new TEST_EV()
	};

	/// <summary>
	/// First of the per-sub-state event lists; each list is handed to one or more entries of
	/// ms_TblPrioridadMinYEventosNoHaceCasoSubEstadosIn. The form new TEvento[1] builds a
	/// one-element array whose only element is default(TEvento), the enum's zero value, without
	/// naming any event. Lists that hold real events are instead written out in full, with EV_NULO
	/// as their last element. All of these lists must stay declared above that table, because
	/// static initializers run in textual order.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_NULO = new CASSentidos.TEvento[1];

	/// <summary>
	/// The DIS lists from here to BUSCANDO_SIGUIENDO_ZONA_PERDIDA all use the one-default-element
	/// form, except MIRANDO_ALREDEDOR. Each line still allocates its own array. static readonly
	/// fixes only the field's reference, not the array's contents, so a value written into one
	/// element would be seen by every CAlemanScript instance. It would not be seen by the other DIS
	/// lists.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIS_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIS_BUSCANDO = new CASSentidos.TEvento[1];

	/// <summary>
	/// The only DIS list with named events: EV_VEB_CHIVATAZO, EV_VEB_CADAVER_RECIENTE_VISTO and
	/// EV_VEB_CADAVER_ANTIGUO_VISTO, followed by EV_NULO. It uses the _VISTO variants of the corpse
	/// events. The plain EV_VEB_CADAVER_RECIENTE and EV_VEB_CADAVER_ANTIGUO, which the ATA, ATC and
	/// AEA lists name, do not appear in it.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIS_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CHIVATAZO,
		CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE_VISTO,
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIS_SIGUIENDO_PISTA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIS_DISPARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIS_YENDO_A_TRANSFER = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIS_APUNTANDO_FIJO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIS_BUSCANDOFALLADO_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA = new CASSentidos.TEvento[1];

	/// <summary>
	/// The DIQ lists for ENCARANDO through MIRANDO_ALREDEDOR are all one-default-element arrays. In
	/// the priority table their five entries share EV_VEB_CADAVER_ANTIGUO as the single-event
	/// argument. Only the last of the five is paired with TAV_ESCANEA; the rest are paired with
	/// TAV_VISTA_LIBRE.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIQ_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIQ_MIRANDO_FIJO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIQ_DISPARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIQ_SALIENDO_DE_VENTANA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIQ_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	/// <summary>
	/// The five DIF lists are one-default-element arrays. Their five priority-table entries all
	/// combine TAV_VISTA_LIBRE with EV_VEB_HAB_ALIADO, so within this group only the list argument
	/// differs between entries.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIF_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIF_MIRANDO_FIJO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIF_DISPARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIF_SALIENDO_DE_VENTANA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIF_CAMBIANDO_A_ARMA_PISTOLA = new CASSentidos.TEvento[1];

	/// <summary>
	/// These two DIQ lists are declared after the DIF group rather than with the other DIQ lists.
	/// Where a list sits among the declarations only matters relative to the priority table below,
	/// which must come after any list it passes.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIQ_DISPARANDO_MODO_FRANCOTIRADOR = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIQ_MIRANDO_FIJO_SOY_FRANCOTIRADOR = new CASSentidos.TEvento[1];

	/// <summary>
	/// The two DIM lists use the one-default-element form. In the priority table both are paired
	/// with TAV_VISTA_LIBRE and EV_NULO.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIM_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIM_DISPARADOR = new CASSentidos.TEvento[1];

	/// <summary>
	/// From here through ATC_YENDO_HASTA_ASESINO, eleven consecutive lists share one content:
	/// EV_VEB_CADAVER_ANTIGUO then EV_NULO. Each is its own array. A change meant for the whole
	/// ATA, ATV and ATC family therefore has to be repeated on every line.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATA_ESPERANDO_JUNTO_ALEMAN_ATONTADO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The three ATV lists repeat the single EV_VEB_CADAVER_ANTIGUO event. Their priority-table
	/// entries use EV_NULO rather than a corpse event as the single-event argument. That differs
	/// from the ATA and ATC entries, which pass EV_VEB_CADAVER_ANTIGUO there as well.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATV_YENDO_HASTA_CADAVER = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATV_MIRANDO_MUERTO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATV_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The six ATC lists carry the same single named event as the ATA and ATV lists. In the
	/// priority table, the MIRANDO_ALREDEDOR and YENDO_HASTA_ASESINO entries are paired with
	/// TAV_NO_TOCAR. The other four ATC entries use TAV_ESCANEA or TAV_VISTA_LIBRE.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATC_YENDO_HASTA_PX = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATC_YENDO_HASTA_CADAVER = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATC_MIRANDO_CADAVER = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATC_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATC_DANDO_ALARMA = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATC_YENDO_HASTA_ASESINO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// Lists EV_VEB_CADAVER_ANTIGUO and EV_VEB_CADAVER_RECIENTE before EV_NULO, one more event than
	/// AEA_MIRANDO_ALREDEDOR, which names only the old-corpse event. So the two AEA sub-states
	/// differ in whether the recent-corpse event is in their list.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AEA_YENDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AEA_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// Both FGP lists hold only EV_GOTO_POS before EV_NULO. The FGP priority entries pass
	/// EV_VEB_CADAVER_ANTIGUO as their single event, so the event in the list and the event in the
	/// table entry are different here.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_FGP_YENDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_FGP_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The five GAV lists each hold EV_GOTO_POS_VENTANA and EV_NULO. In the priority table every
	/// GAV entry uses EV_OIR_MOVIMIENTO_PERSONA as its single event. ESPERA_TRAS_LANZAR is the only
	/// GAV entry paired with TAV_NO_TOCAR.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAV_YENDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_VENTANA,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAV_LANZANDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_VENTANA,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAV_ESPERA_TRAS_LANZAR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_VENTANA,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAV_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_VENTANA,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAV_REMATA_FAENA = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_VENTANA,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The five GAG lists each hold EV_GOTO_POS_GRUPO and EV_VEB_GRUPO_ALIADO before EV_NULO. Like
	/// GAV and GAPDP, their priority entries all use EV_OIR_MOVIMIENTO_PERSONA as the single event.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAG_YENDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_GRUPO,
		CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAG_LANZANDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_GRUPO,
		CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAG_LANZANDO_POS = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_GRUPO,
		CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAG_ESPERA_TRAS_LANZAR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_GRUPO,
		CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAG_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_GRUPO,
		CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The three GAPDP lists combine the GAV event with both GAG events: EV_GOTO_POS_VENTANA,
	/// EV_GOTO_POS_GRUPO and EV_VEB_GRUPO_ALIADO, then EV_NULO. Adding an event to the GAV or GAG
	/// lists does not add it here; each set of arrays is written out separately.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAPDP_YENDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_VENTANA,
		CASSentidos.TEvento.EV_GOTO_POS_GRUPO,
		CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAPDP_LANZANDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_VENTANA,
		CASSentidos.TEvento.EV_GOTO_POS_GRUPO,
		CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_GAPDP_ESPERA_TRAS_LANZAR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_GOTO_POS_VENTANA,
		CASSentidos.TEvento.EV_GOTO_POS_GRUPO,
		CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The four ATH lists share a four-event content before EV_NULO: EV_VEB_ALEMAN_APUN,
	/// EV_VED_ALIADO, EV_VED_ALEMAN_DISP and EV_VED_ALEMAN_HERIDO. This is the longest named
	/// content among the event lists here. Their priority entries all use EV_VEB_HAB_ALIADO_VACIO,
	/// and only BUSCANDO is paired with TAV_ESCANEA.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATH_ENCARANDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_ALEMAN_APUN,
		CASSentidos.TEvento.EV_VED_ALIADO,
		CASSentidos.TEvento.EV_VED_ALEMAN_DISP,
		CASSentidos.TEvento.EV_VED_ALEMAN_HERIDO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATH_DISPARANDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_ALEMAN_APUN,
		CASSentidos.TEvento.EV_VED_ALIADO,
		CASSentidos.TEvento.EV_VED_ALEMAN_DISP,
		CASSentidos.TEvento.EV_VED_ALEMAN_HERIDO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATH_BUSCANDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_ALEMAN_APUN,
		CASSentidos.TEvento.EV_VED_ALIADO,
		CASSentidos.TEvento.EV_VED_ALEMAN_DISP,
		CASSentidos.TEvento.EV_VED_ALEMAN_HERIDO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATH_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_ALEMAN_APUN,
		CASSentidos.TEvento.EV_VED_ALIADO,
		CASSentidos.TEvento.EV_VED_ALEMAN_DISP,
		CASSentidos.TEvento.EV_VED_ALEMAN_HERIDO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The AHV, ATP, AYS, AES and ASE lists from here to ASE_ROMPIENDO_SENUELO all use the
	/// one-default-element form. In the priority table each group shares one single event: EV_NULO
	/// for AHV, EV_VEB_PISADA for ATP, EV_OIR_GOLPE_EN_PARED for AYS, EV_OIR_PERRITO for AES and
	/// EV_OIR_SENUELO for ASE.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AHV_YENDO_HASTA_HAB = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AHV_EXAMINANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AHV_MIRANDO_ALREDEDOR_HAB = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATP_YENDO_HASTA_PISADA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATP_MIRANDO_LADOS = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATP_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATP_BUSCANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AYS_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AYS_YENDO_HASTA_SONIDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AYS_MIRANDO_FIJO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AYS_MIRANDO_LADOS = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AES_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AES_MIRANDO_FIJO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ASE_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ASE_YENDO_HASTA_SENUELO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ASE_MIRANDO_FIJAMENTE = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ASE_BUSCANDO_SENUELO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ASE_ROMPIENDO_SENUELO = new CASSentidos.TEvento[1];

	/// <summary>
	/// The two ANI lists name EV_VEB_CHIVATAZO, and their priority entries pass the same
	/// EV_VEB_CHIVATAZO as the single event, so both slots carry the same event. The ANV entries
	/// that follow also use EV_VEB_CHIVATAZO in the table, but their lists name EV_VEB_NINO
	/// instead.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ANI_ENCARANDO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CHIVATAZO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ANI_ESCUCHANDO_CHIVATAZO_DE_NINO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_CHIVATAZO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The two ANV lists hold EV_VEB_NINO before EV_NULO. YENDO_HASTA_NINO is paired with
	/// TAV_ESCANEA and ECHANDO_CHARLA with TAV_VISTA_LIBRE.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ANV_YENDO_HASTA_NINO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_NINO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ANV_ECHANDO_CHARLA = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_NINO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The two lists prefixed ATM here name EV_VEB_MISIONERO, and the table entries that use them
	/// pass EV_VEB_MISIONERO too. A second ATM group further down (DANDO_ALARMA, ESPERANDO,
	/// YENDO_A_PUNTO, MIRANDO_ALREDEDOR) shares the prefix but is a different set of arrays, with
	/// default-element content and EV_VEB_MOLOTOV in its table entries.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATM_YENDO_HASTA_MISIONERO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_MISIONERO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATM_ECHANDO_CHARLA = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_MISIONERO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The three ATE lists hold EV_OIR_EXPLOSION before EV_NULO. The ATD entries that follow in the
	/// priority table also pass EV_OIR_EXPLOSION as their single event, but their own lists are
	/// one-default-element arrays.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATE_YENDO_HASTA_EXPLOSION = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_OIR_EXPLOSION,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATE_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_OIR_EXPLOSION,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATE_MIRANDO_FIJO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_OIR_EXPLOSION,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATD_YENDO_HASTA_SONIDO_DISPARO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATD_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATD_MIRANDO_FIJO = new CASSentidos.TEvento[1];

	/// <summary>
	/// The three DIV lists are declared in order ENCARANDO, MIRANDO_FIJO, DISPARANDO. The priority
	/// table passes the same DISPARANDO array object in three consecutive entries. Any element
	/// written into that array is therefore seen through all three entries.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIV_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIV_MIRANDO_FIJO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DIV_DISPARANDO = new CASSentidos.TEvento[1];

	/// <summary>
	/// This ATD list is declared apart from the other ATD lists, after the DIV group, and matches
	/// where its priority entry sits. That entry follows the three DIV entries and pairs
	/// TAV_VISTA_LIBRE with EV_OIR_PERRITO.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATD_FIJANDO_VISTA_EN_PERRO = new CASSentidos.TEvento[1];

	/// <summary>
	/// The four ATT lists each hold EV_VEB_TABACO before EV_NULO, and their priority entries pass
	/// EV_VEB_TABACO with TAV_VISTA_LIBRE in all four cases.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATT_YENDO_HASTA_TABACO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_TABACO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATT_MIRANDO_FIJO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_TABACO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATT_COGIENDO_TABACO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_TABACO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATT_FUMA_PITILLO = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_TABACO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// In the AVC group, YENDO_A_CANON has the default-element form and its priority entry passes
	/// EV_NULO. GIRANDO_CANON and ENTRANDO_EN_CANON list EV_VEB_ALIADO, and their table entries
	/// pass EV_VEB_ALIADO as well.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AVC_ARTILLERO_YENDO_A_CANON = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AVC_ARTILLERO_GIRANDO_CANON = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AVC_ARTILLERO_ENTRANDO_EN_CANON = new CASSentidos.TEvento[]
	{
		CASSentidos.TEvento.EV_VEB_ALIADO,
		CASSentidos.TEvento.EV_NULO
	};

	/// <summary>
	/// The eight CAE lists are one-default-element arrays. Their priority entries all pass
	/// EV_VEB_CADAVER_ANTIGUO. ENCARANDO_ENEMIGO, DISPARANDO and ESPERANDO_TRAS_DISPARO are paired
	/// with TAV_NO_TOCAR; the other five are paired with TAV_ESCANEA.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CAE_YENDO_A_ARMA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CAE_HACIENDO_NADA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CAE_ENCARANDO_ENEMIGO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CAE_DISPARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CAE_ESPERANDO_TRAS_DISPARO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CAE_BUSCANDO_ENEMIGO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CAE_GIRANDO_HACIA_ANGULO_INICIAL = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CAE_GIRANDO_HACIA_SONIDO = new CASSentidos.TEvento[1];

	/// <summary>
	/// The AIP, ADD, AEF and DDV lists from here to DDV_MIRANDO_ALREDEDOR all use the
	/// default-element form. In the priority table these groups lean towards TAV_NO_TOCAR: all of
	/// DDV and AEF use it, along with the AIP and ADD entries for looking around, sleeping and
	/// waking.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AIP_YENDO_A_PUNTO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AIP_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ADD_IR_A_LA_CAMA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ADD_DURMIENDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ADD_DESPERTANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ADD_YENDO_ORIGEN_SONIDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ADD_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	/// <summary>
	/// AEF_FIJA_VISTA's priority entry is the only one in the table that passes EV_VED_INDEFINIDO.
	/// AEF_MIRANDO_ALREDEDOR passes EV_NULO.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AEF_FIJA_VISTA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AEF_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	/// <summary>
	/// Three DDV entries pass EV_NULO. DDV_MIRANDO_ALREDEDOR instead passes EV_VEB_NINO, and all
	/// four DDV entries use TAV_NO_TOCAR.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DDV_ALELADO_CORTO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DDV_CAE_ATONTADO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DDV_SE_MUERE = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DDV_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	/// <summary>
	/// The seven CET lists are default-element arrays, and their priority entries all pass
	/// EV_VEB_HAB_ALIADO_VACIO. Only YENDO uses TAV_ESCANEA; IR_PUNTO and ESPERA_FIN use
	/// TAV_NO_TOCAR, and the remaining four use TAV_VISTA_LIBRE.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CET_YENDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CET_ENCARANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CET_DESCOLGANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CET_ESPERA_JUNTO_TELEFONO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CET_COLGANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CET_IR_PUNTO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CET_ESPERA_FIN = new CASSentidos.TEvento[1];

	/// <summary>
	/// The four CBT lists are default-element arrays, and their priority entries pair
	/// TAV_VISTA_LIBRE with EV_VEB_NINO in every case.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CBT_YENDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CBT_ESPERA_JUNTO_BOTELLA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CBT_COGIENDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_CBT_PIMPLANDO = new CASSentidos.TEvento[1];

	/// <summary>
	/// The seven AAL lists match the AtacarALeches sub-runs whose jump tables open this file, plus
	/// DANDO_ALARMA, which has no jump table here. Every AAL priority entry uses TAV_NO_TOCAR.
	/// MAMONEO_INICIAL, MIRANDO_FIJO and DANDO_ALARMA pass EV_VEB_HAB_ALIADO; ACERCAMIENTO, ATACA
	/// and BUSCA_TARGET pass EV_VEB_PISTA; MIRANDO_ALREDEDOR passes EV_OIR_MUERTO_VISTO.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AAL_MAMONEO_INICIAL = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AAL_ACERCAMIENTO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AAL_ATACA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AAL_BUSCA_TARGET = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AAL_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AAL_MIRANDO_FIJO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_AAL_DANDO_ALARMA = new CASSentidos.TEvento[1];

	/// <summary>
	/// The two ATG lists are default-element arrays, and both priority entries pair TAV_NO_TOCAR
	/// with EV_VEB_HAB_ALIADO.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATG_YENDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATG_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	/// <summary>
	/// The second ATM group is four default-element arrays, whose priority entries pass
	/// EV_VEB_MOLOTOV with TAV_VISTA_LIBRE. Its names differ from the earlier misionero ATM lists
	/// only after the prefix, so check the full field name when wiring an entry.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATM_DANDO_ALARMA = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATM_ESPERANDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATM_YENDO_A_PUNTO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATM_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	/// <summary>
	/// Stands alone between the ATM and ATF groups, and has no group prefix in its name. Its
	/// priority entry pairs TAV_VISTA_LIBRE with EV_VEB_HAB_ALIADO.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_DANDO_ALARMA_TARGET = new CASSentidos.TEvento[1];

	/// <summary>
	/// The four ATF lists are default-element arrays, and every ATF priority entry uses
	/// TAV_NO_TOCAR. YENDO, AGACHANDOSE and DANDO_ALARMA pass EV_MIRA_LA_TRAMPA_FOSO;
	/// MIRANDO_ALREDEDOR passes EV_NULO.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATF_YENDO = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATF_MIRANDO_ALREDEDOR = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATF_AGACHANDOSE = new CASSentidos.TEvento[1];

	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ATF_DANDO_ALARMA = new CASSentidos.TEvento[1];

	/// <summary>
	/// The last event list declared, and the one passed by the final priority entry. It is placed
	/// directly above the state tables, so any new list added below the priority table could not be
	/// passed by it without reordering.
	/// </summary>
	private static readonly CASSentidos.TEvento[] aEventosNoHaceCaso_SSTI_ENCOGIENDO_HOMBROS = new CASSentidos.TEvento[1];

	/// <summary>
	/// State table of three TCeldaTblEstados cells, each built with an object initializer. Fields
	/// that are not named keep their default values. Every cell in all five state tables uses
	/// TAV_VISTA_LIBRE, so only uFlagsCursor varies. As worked arithmetic, the first two cells hold
	/// 8192 = 0x2000, bit 13 alone. The third holds 8710 = 0x2206 = 8192 + 512 + 4 + 2, which is
	/// bits 13, 9, 2 and 1.
	/// </summary>
	private static readonly CAlemanScript.TCeldaTblEstados[] ms_TblEstadosIv = new CAlemanScript.TCeldaTblEstados[]
	{
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8192u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8192u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u }
	};

	/// <summary>
	/// Four cells, all with uFlagsCursor 8718 = 0x220E. That is 8710 plus 8, so the same bits as
	/// 8710 with bit 3 added. No cell in this table differs from the others.
	/// </summary>
	private static readonly CAlemanScript.TCeldaTblEstados[] ms_TblEstadosPa = new CAlemanScript.TCeldaTblEstados[]
	{
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u }
	};

	/// <summary>
	/// Nineteen cells mixing four flag values: 0, 16, 534 and 8710. 534 = 0x216 = 512 + 16 + 4 + 2,
	/// which equals 8710 without bit 13 and with bit 4 added. Cell 4 (zero-based) is the only one
	/// holding 16, bit 4 on its own. Cells 0, 1, 5, 6 and 16 hold 0, meaning no bits set. Editing
	/// by position means counting from zero, because the cells carry no index of their own.
	/// </summary>
	private static readonly CAlemanScript.TCeldaTblEstados[] ms_TblEstadosGl = new CAlemanScript.TCeldaTblEstados[]
	{
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 0u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 0u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 16u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 0u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 0u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 534u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 534u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 534u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 534u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 0u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 534u }
	};

	/// <summary>
	/// Forty-three cells, mostly 8710 or 8718, which differ only in bit 3 (value 8). Cell 0 holds
	/// 0. Cell 32 (zero-based) holds 518 = 0x206 = 512 + 4 + 2, which is 8710 with bit 13 removed.
	/// It is the only cell in this table without bit 13 other than cell 0. Inserting or removing a
	/// cell shifts every later cell's position.
	/// </summary>
	private static readonly CAlemanScript.TCeldaTblEstados[] ms_TblEstadosIn = new CAlemanScript.TCeldaTblEstados[]
	{
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 0u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 518u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u }
	};

	/// <summary>
	/// Priority table of 146 TCeldaTblPrioridadesSubEstadosIn entries. Each entry is built from
	/// three arguments: a TAccionVista value (TAV_ESCANEA, TAV_VISTA_LIBRE or TAV_NO_TOCAR), one
	/// CASSentidos.TEvento, and one of the lists above. Entry 0 pairs TAV_ESCANEA, EV_NULO and the
	/// SSTI_NULO list; entry 145 pairs TAV_NO_TOCAR, EV_NULO and ENCOGIENDO_HOMBROS. Entries hold
	/// no key, so their meaning rests on their position. This declaration must stay below every
	/// list it passes, or the static initializer would read null fields.
	/// </summary>
	private static readonly CAlemanScript.TCeldaTblPrioridadesSubEstadosIn[] ms_TblPrioridadMinYEventosNoHaceCasoSubEstadosIn = new CAlemanScript.TCeldaTblPrioridadesSubEstadosIn[]
	{
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_NULO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_DIS_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE, aEventosNoHaceCaso_SSTI_DIS_BUSCANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_PISADA, aEventosNoHaceCaso_SSTI_DIS_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE, aEventosNoHaceCaso_SSTI_DIS_SIGUIENDO_PISTA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_DIS_DISPARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE, aEventosNoHaceCaso_SSTI_DIS_YENDO_A_TRANSFER),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE, aEventosNoHaceCaso_SSTI_DIS_APUNTANDO_FIJO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE, aEventosNoHaceCaso_SSTI_DIS_BUSCANDOFALLADO_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE, aEventosNoHaceCaso_SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_DIQ_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_DIQ_MIRANDO_FIJO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_DIQ_DISPARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_DIQ_SALIENDO_DE_VENTANA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_DIQ_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_DIF_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_DIF_MIRANDO_FIJO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_DIF_DISPARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_DIF_SALIENDO_DE_VENTANA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_DIF_CAMBIANDO_A_ARMA_PISTOLA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_DIM_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_DIM_DISPARADOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_ATA_ESPERANDO_JUNTO_ALEMAN_ATONTADO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ATV_YENDO_HASTA_CADAVER),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ATV_MIRANDO_MUERTO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ATV_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_ATC_YENDO_HASTA_PX),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_ATC_YENDO_HASTA_CADAVER),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_ATC_MIRANDO_CADAVER),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_ATC_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_ATC_DANDO_ALARMA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_ATC_YENDO_HASTA_ASESINO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_AEA_YENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_AEA_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_FGP_YENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_FGP_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAV_YENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAV_LANZANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAV_ESPERA_TRAS_LANZAR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAV_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAV_REMATA_FAENA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAG_YENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAG_LANZANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAG_LANZANDO_POS),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAG_ESPERA_TRAS_LANZAR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAG_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAPDP_YENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAPDP_LANZANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA, aEventosNoHaceCaso_SSTI_GAPDP_ESPERA_TRAS_LANZAR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_ATH_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_ATH_DISPARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_ATH_BUSCANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_ATH_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_AHV_YENDO_HASTA_HAB),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_AHV_EXAMINANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_AHV_MIRANDO_ALREDEDOR_HAB),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_PISADA, aEventosNoHaceCaso_SSTI_ATP_YENDO_HASTA_PISADA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_PISADA, aEventosNoHaceCaso_SSTI_ATP_MIRANDO_LADOS),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_PISADA, aEventosNoHaceCaso_SSTI_ATP_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_PISADA, aEventosNoHaceCaso_SSTI_ATP_BUSCANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED, aEventosNoHaceCaso_SSTI_AYS_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED, aEventosNoHaceCaso_SSTI_AYS_YENDO_HASTA_SONIDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED, aEventosNoHaceCaso_SSTI_AYS_MIRANDO_FIJO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED, aEventosNoHaceCaso_SSTI_AYS_MIRANDO_LADOS),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_PERRITO, aEventosNoHaceCaso_SSTI_AES_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_PERRITO, aEventosNoHaceCaso_SSTI_AES_MIRANDO_FIJO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_SENUELO, aEventosNoHaceCaso_SSTI_ASE_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_SENUELO, aEventosNoHaceCaso_SSTI_ASE_YENDO_HASTA_SENUELO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_SENUELO, aEventosNoHaceCaso_SSTI_ASE_MIRANDO_FIJAMENTE),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_SENUELO, aEventosNoHaceCaso_SSTI_ASE_BUSCANDO_SENUELO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_SENUELO, aEventosNoHaceCaso_SSTI_ASE_ROMPIENDO_SENUELO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CHIVATAZO, aEventosNoHaceCaso_SSTI_ANI_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CHIVATAZO, aEventosNoHaceCaso_SSTI_ANI_ESCUCHANDO_CHIVATAZO_DE_NINO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CHIVATAZO, aEventosNoHaceCaso_SSTI_ANV_YENDO_HASTA_NINO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_CHIVATAZO, aEventosNoHaceCaso_SSTI_ANV_ECHANDO_CHARLA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_MISIONERO, aEventosNoHaceCaso_SSTI_ATM_YENDO_HASTA_MISIONERO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_MISIONERO, aEventosNoHaceCaso_SSTI_ATM_ECHANDO_CHARLA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_EXPLOSION, aEventosNoHaceCaso_SSTI_ATE_YENDO_HASTA_EXPLOSION),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_EXPLOSION, aEventosNoHaceCaso_SSTI_ATE_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_EXPLOSION, aEventosNoHaceCaso_SSTI_ATE_MIRANDO_FIJO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_OIR_EXPLOSION, aEventosNoHaceCaso_SSTI_ATD_YENDO_HASTA_SONIDO_DISPARO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_EXPLOSION, aEventosNoHaceCaso_SSTI_ATD_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_EXPLOSION, aEventosNoHaceCaso_SSTI_ATD_MIRANDO_FIJO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_DIV_DISPARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_DIV_DISPARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_DIV_DISPARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_OIR_PERRITO, aEventosNoHaceCaso_SSTI_ATD_FIJANDO_VISTA_EN_PERRO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_TABACO, aEventosNoHaceCaso_SSTI_ATT_YENDO_HASTA_TABACO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_TABACO, aEventosNoHaceCaso_SSTI_ATT_MIRANDO_FIJO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_TABACO, aEventosNoHaceCaso_SSTI_ATT_COGIENDO_TABACO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_TABACO, aEventosNoHaceCaso_SSTI_ATT_FUMA_PITILLO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_AVC_ARTILLERO_YENDO_A_CANON),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_ALIADO, aEventosNoHaceCaso_SSTI_AVC_ARTILLERO_GIRANDO_CANON),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_ALIADO, aEventosNoHaceCaso_SSTI_AVC_ARTILLERO_ENTRANDO_EN_CANON),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_CAE_YENDO_A_ARMA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_CAE_HACIENDO_NADA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_CAE_ENCARANDO_ENEMIGO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_CAE_DISPARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_CAE_ESPERANDO_TRAS_DISPARO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_CAE_BUSCANDO_ENEMIGO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_CAE_GIRANDO_HACIA_ANGULO_INICIAL),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_CAE_GIRANDO_HACIA_SONIDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_AIP_YENDO_A_PUNTO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO, aEventosNoHaceCaso_SSTI_AIP_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ADD_IR_A_LA_CAMA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ADD_DURMIENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ADD_DESPERTANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ADD_YENDO_ORIGEN_SONIDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ADD_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VED_INDEFINIDO, aEventosNoHaceCaso_SSTI_AEF_FIJA_VISTA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_AEF_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_DDV_ALELADO_CORTO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_DDV_CAE_ATONTADO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_DDV_SE_MUERE),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_NINO, aEventosNoHaceCaso_SSTI_DDV_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_ESCANEA, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_CET_YENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_CET_ENCARANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_CET_DESCOLGANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_CET_ESPERA_JUNTO_TELEFONO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_CET_COLGANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_CET_IR_PUNTO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_HAB_ALIADO_VACIO, aEventosNoHaceCaso_SSTI_CET_ESPERA_FIN),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_NINO, aEventosNoHaceCaso_SSTI_CBT_YENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_NINO, aEventosNoHaceCaso_SSTI_CBT_ESPERA_JUNTO_BOTELLA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_NINO, aEventosNoHaceCaso_SSTI_CBT_COGIENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_NINO, aEventosNoHaceCaso_SSTI_CBT_PIMPLANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_AAL_MAMONEO_INICIAL),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_PISTA, aEventosNoHaceCaso_SSTI_AAL_ACERCAMIENTO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_PISTA, aEventosNoHaceCaso_SSTI_AAL_ATACA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_PISTA, aEventosNoHaceCaso_SSTI_AAL_BUSCA_TARGET),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_OIR_MUERTO_VISTO, aEventosNoHaceCaso_SSTI_AAL_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_AAL_MIRANDO_FIJO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_AAL_DANDO_ALARMA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_ATG_YENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_ATG_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_MOLOTOV, aEventosNoHaceCaso_SSTI_ATM_DANDO_ALARMA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_MOLOTOV, aEventosNoHaceCaso_SSTI_ATM_ESPERANDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_MOLOTOV, aEventosNoHaceCaso_SSTI_ATM_YENDO_A_PUNTO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_MOLOTOV, aEventosNoHaceCaso_SSTI_ATM_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_VISTA_LIBRE, CASSentidos.TEvento.EV_VEB_HAB_ALIADO, aEventosNoHaceCaso_SSTI_DANDO_ALARMA_TARGET),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_MIRA_LA_TRAMPA_FOSO, aEventosNoHaceCaso_SSTI_ATF_YENDO),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ATF_MIRANDO_ALREDEDOR),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_MIRA_LA_TRAMPA_FOSO, aEventosNoHaceCaso_SSTI_ATF_AGACHANDOSE),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_MIRA_LA_TRAMPA_FOSO, aEventosNoHaceCaso_SSTI_ATF_DANDO_ALARMA),
		new TCeldaTblPrioridadesSubEstadosIn(TAccionVista.TAV_NO_TOCAR, CASSentidos.TEvento.EV_NULO, aEventosNoHaceCaso_SSTI_ENCOGIENDO_HOMBROS)
	};

	/// <summary>
	/// Twenty-two cells, nearly all 8718 (bits 13, 9, 3, 2 and 1). Cells 0 and 9 (zero-based) hold
	/// 0, and cell 17 holds 8710, the same value without bit 3. As in the other state tables, the
	/// array reference is readonly but its cells are not, so a value assigned into a cell would
	/// affect every CAlemanScript instance.
	/// </summary>
	private static readonly CAlemanScript.TCeldaTblEstados[] ms_TblEstadosSc = new CAlemanScript.TCeldaTblEstados[]
	{
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 0u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 0u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8710u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u },
		new TCeldaTblEstados { tAccVista = TAccionVista.TAV_VISTA_LIBRE, uFlagsCursor = 8718u }
	};
}
