/*
 * Static lookup tables shared by every CBicho instance: they pair enum values with strings, or
 * animation file names with grid data. The color table gives a name string for each
 * TColorPuntoLibreta value, and the TPB table does the same for TipoBicho values. The animation
 * table ties each .ani file to a pair of numbers, a TipoCuadricula category and an optional second
 * file name, and the short weapon table lists three grid categories. All four are plain public
 * static arrays, built once by their static field initializers. This file declares no methods, so
 * the order of entries and the exact string spellings are the only contract these tables carry. A
 * static boolean flag sits alongside them.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class CBicho : CReceptorMensajes
{
	/// <summary>
	/// Eight entries, each pairing a TColorPuntoLibreta value with a name string, running from
	/// COLORPUNTOLIBRETA_INDEFINIDO to COLORPUNTOLIBRETA_DEPENDEBANDO. The field is public, static
	/// and not readonly, so any code can replace the array or overwrite one of its entries, and
	/// every CBicho sees the change at once. If a caller indexes this array by the enum's numeric
	/// value instead of matching the Color field, then inserting or reordering entries would shift
	/// every later name onto the wrong color.
	/// </summary>
	public static CBicho.TInfoColorPuntoLibreta[] s_TablaInfoColoresLibreta = new CBicho.TInfoColorPuntoLibreta[] { new CBicho.TInfoColorPuntoLibreta
	{
		// Each name is the enum identifier with its COLORPUNTOLIBRETA_ prefix removed and any
		// remaining underscores dropped. For example, COLORPUNTOLIBRETA_ALEMAN_INUTIL becomes
		// "ALEMANINUTIL". A string built by calling ToString on the enum would therefore not equal
		// these names, so comparisons have to go through this table.
		Color = CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO,
		pszNameColor = "INDEFINIDO"
	}, new CBicho.TInfoColorPuntoLibreta
	{
		Color = CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALIADO,
		pszNameColor = "ALIADO"
	}, new CBicho.TInfoColorPuntoLibreta
	{
		Color = CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL,
		pszNameColor = "ALEMANINUTIL"
	}, new CBicho.TInfoColorPuntoLibreta
	{
		Color = CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO,
		pszNameColor = "ALEMANATONTADO"
	}, new CBicho.TInfoColorPuntoLibreta
	{
		Color = CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN,
		pszNameColor = "ALEMAN"
	}, new CBicho.TInfoColorPuntoLibreta
	{
		Color = CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ANIMAL,
		pszNameColor = "ANIMAL"
	}, new CBicho.TInfoColorPuntoLibreta
	{
		Color = CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_OBJETO,
		pszNameColor = "OBJETO"
	}, new CBicho.TInfoColorPuntoLibreta
	{
		Color = CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_DEPENDEBANDO,
		pszNameColor = "DEPENDEBANDO"
	} };

	/// <summary>
	/// Twenty-six entries tie an animation file name to the arguments 4 and 6, a TipoCuadricula
	/// category and a second file name. Every entry passes the same 4 and 6, so the rows differ
	/// only in file, category and second name. The categories split as eleven CUADRICULA_PISTOLERO,
	/// ten CUADRICULA_FUSILERO, one CUADRICULA_BAZOKERO and four CUADRICULA_PERSONA. The fifth
	/// argument is the empty string everywhere except the six Gurka rows, where it is the first
	/// name with F inserted before the extension: "GurkaBolsa.ani" gives "GurkaBolsaF.ani". Like
	/// the other tables, this array is public, static and writable.
	/// </summary>
	public static TRelacionAniTamanoCuadricula[] s_TablaRelacionAniTamanoCuadricula = new TRelacionAniTamanoCuadricula[]
	{
		new TRelacionAniTamanoCuadricula("Ali1.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("Ali2.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("Ali3.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("AliFus1.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, ""),
		new TRelacionAniTamanoCuadricula("AliFus2.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, ""),
		new TRelacionAniTamanoCuadricula("AliFus3.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, ""),
		new TRelacionAniTamanoCuadricula("Ryan.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("RyanFus.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, ""),
		new TRelacionAniTamanoCuadricula("AliBazokero.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_BAZOKERO, ""),
		new TRelacionAniTamanoCuadricula("AmSub1.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("AmSub2.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("AmSub3.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("AmSubOfi.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("AmSubCap.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("PresoGuinnes.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("PilotoAli.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PISTOLERO, ""),
		new TRelacionAniTamanoCuadricula("Gurka.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, "GurkaF.ani"),
		new TRelacionAniTamanoCuadricula("GurkaBolsa.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, "GurkaBolsaF.ani"),
		new TRelacionAniTamanoCuadricula("GurkaGorro.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, "GurkaGorroF.ani"),
		new TRelacionAniTamanoCuadricula("GurkaGorroBolsa.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, "GurkaGorroBolsaF.ani"),
		new TRelacionAniTamanoCuadricula("GurkaHerido.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, "GurkaHeridoF.ani"),
		new TRelacionAniTamanoCuadricula("GurkaSinMangas.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_FUSILERO, "GurkaSinMangasF.ani"),
		new TRelacionAniTamanoCuadricula("PresoAme.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PERSONA, ""),
		new TRelacionAniTamanoCuadricula("PresoIngles.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PERSONA, ""),
		new TRelacionAniTamanoCuadricula("PresoFrances.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PERSONA, ""),
		new TRelacionAniTamanoCuadricula("PresoHolan.ani", 4, 6, TipoCuadricula.Val.CUADRICULA_PERSONA, "")
	};

	/// <summary>
	/// Three rows, listing CUADRICULA_FUSILERO, CUADRICULA_PISTOLERO and CUADRICULA_BAZOKERO in
	/// that order. CUADRICULA_PERSONA, which the animation table above uses for four files, has no
	/// row here. The initializer fixes the array length at three, so covering another category
	/// means adding a row here rather than relying on the enum.
	/// </summary>
	public static TTipoArmaChusmaEnCoordenadas[] s_aTipoArmaChusmaEnCoordenadas = new TTipoArmaChusmaEnCoordenadas[]
	{
		new TTipoArmaChusmaEnCoordenadas
		{
			// Only tipo is set in each row. Every other member of TTipoArmaChusmaEnCoordenadas
			// keeps its default value (zero, false or null) unless other code assigns it later.
			tipo = TipoCuadricula.Val.CUADRICULA_FUSILERO
		},
		new TTipoArmaChusmaEnCoordenadas
		{
			tipo = TipoCuadricula.Val.CUADRICULA_PISTOLERO
		},
		new TTipoArmaChusmaEnCoordenadas
		{
			tipo = TipoCuadricula.Val.CUADRICULA_BAZOKERO
		}
	};

	/// <summary>
	/// Maps TipoBicho values to strings, starting with TPB_NULL and ending with
	/// TPB_ASCENSOR_INTERESCENARIOS. Most strings repeat the enum identifier exactly, but not all
	/// of them. This table, and not the enum's ToString, therefore defines the spelling used for
	/// each value. A TipoBicho value added to the enum has no string here until a row is written
	/// for it. Like the other tables, the array is public, static and not readonly, so its rows can
	/// be changed at run time and the change is shared by all instances.
	/// </summary>
	public static TStringDeTPB[] s_aTablaStringsTPB = new TStringDeTPB[]
	{
		new TStringDeTPB
		{
			// The first row already shows a spelling difference: TPB_NULL is written "TPB_NULO".
			// Likewise, TPB_RIFLEFRANCO becomes "TPB_RIFLE_FRANCO" and TPB_ACCESOCABLE becomes
			// "TPB_ACCESO_CABLE". Any search of this table by string must use these spellings
			// rather than the identifiers.
			TPB = TipoBicho.TPB_NULL,
			pszString = "TPB_NULO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_VENTANA,
			pszString = "TPB_VENTANA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PUERTA,
			pszString = "TPB_PUERTA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ESCALA,
			pszString = "TPB_ESCALA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_VALLA,
			pszString = "TPB_VALLA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_SENUELO,
			pszString = "TPB_SENUELO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOMBA,
			pszString = "TPB_BOMBA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOMBA_ACT,
			pszString = "TPB_BOMBA_ACT"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PATRULLERO,
			pszString = "TPB_PATRULLERO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PISADA,
			pszString = "TPB_PISADA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BARCA,
			pszString = "TPB_BARCA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PISTOLA,
			pszString = "TPB_PISTOLA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_RIFLE,
			pszString = "TPB_RIFLE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_RIFLEFRANCO,
			pszString = "TPB_RIFLE_FRANCO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CUCHILLO,
			pszString = "TPB_CUCHILLO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_UNIFORME,
			pszString = "TPB_UNIFORME"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CARGADOR,
			pszString = "TPB_CARGADOR"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOTELLA,
			pszString = "TPB_BOTELLA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ACCESOCABLE,
			pszString = "TPB_ACCESO_CABLE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_TABACO,
			pszString = "TPB_TABACO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CAJAFUERTE,
			pszString = "TPB_CAJAFUERTE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_TRAMPOLIN,
			pszString = "TPB_TRAMPOLIN"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ANIMAL,
			pszString = "TPB_ANIMAL"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_VEHICULO,
			pszString = "TPB_VEHICULO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_VEHICULO_INTERIOR,
			pszString = "TPB_VEHICULO_INTERIOR"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ASIENTO_CONDUCTOR,
			pszString = "TPB_ASIENTO_CONDUCTOR"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ASIENTO_ARTILLERO,
			pszString = "TPB_ASIENTO_ARTILLERO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ESCOTILLA,
			pszString = "TPB_ESCOTILLA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CHUSMA,
			pszString = "TPB_CHUSMA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOTIQUIN,
			pszString = "TPB_BOTIQUIN"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_SOLDADO,
			pszString = "TPB_SOLDADO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ALAMBRADA,
			pszString = "TPB_ALAMBRADA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_TENAZAS,
			pszString = "TPB_TENAZAS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ASCENSOR,
			pszString = "TPB_ASCENSOR"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_SOPLETE,
			pszString = "TPB_SOPLETE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_LANZALLAMAS,
			pszString = "TPB_LANZALLAMAS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BAZOOKA,
			pszString = "TPB_BAZOOKA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_GRANADA,
			pszString = "TPB_GRANADA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_DETECTOR,
			pszString = "TPB_DETECTOR"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_MINA,
			pszString = "TPB_MINA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_MINACONTRACARRO,
			pszString = "TPB_MINACONTRACARRO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_LLAMA,
			pszString = "TPB_LLAMA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PRISMATICOS,
			pszString = "TPB_PRISMATICOS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CAJA,
			pszString = "TPB_CAJA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_SILBATO,
			pszString = "TPB_SILBATO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_MINA_SUBMARINA,
			pszString = "TPB_MINA_SUBMARINA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_NINO,
			pszString = "TPB_NINO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_EQUIPO_BUCEO,
			pszString = "TPB_EQUIPO_BUCEO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_GANZUA,
			pszString = "TPB_GANZUA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_JERINGUILLA,
			pszString = "TPB_JERINGUILLA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PISTA,
			pszString = "TPB_PISTA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ESCONDITE,
			pszString = "TPB_ESCONDITE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PUERTASECTOR,
			pszString = "TPB_PUERTASECTOR"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_POSTE,
			pszString = "TPB_POSTE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ACCESOESCALA,
			pszString = "TPB_ACCESOESCALA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_MOLOTOV,
			pszString = "TPB_MOLOTOV"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_METRALLETA,
			pszString = "TPB_METRALLETA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_RADIO,
			pszString = "TPB_RADIO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_RADIO_SIMPLE,
			pszString = "TPB_RADIO_SIMPLE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_COMIDA_PERRO,
			pszString = "TPB_COMIDA_PERRO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_COMIDA_PECES,
			pszString = "TPB_COMIDA_PECES"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ARPON,
			pszString = "TPB_ARPON"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BANCO_PECES,
			pszString = "TPB_ARPON_PECES"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CAJA_GRANADAS,
			pszString = "TPB_CAJA_GRANADAS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_EXPLOTABLE,
			pszString = "TPB_EXPLOTABLE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ESCONDITEFOSA,
			pszString = "TPB_ESCONDITEFOSA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BARRIL,
			pszString = "TPB_BARRIL"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_VESTIDONATACHA,
			pszString = "TPB_VESTIDONATACHA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_INTERRUPTOR,
			pszString = "TPB_INTERRUPTOR"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_VAPOR,
			pszString = "TPB_VAPOR"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ESCALA_ENROLLABLE,
			pszString = "TPB_ESCALA_ENROLLABLE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CEPO,
			pszString = "TPB_CEPO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PALA,
			pszString = "TPB_PALA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_TRAMPA_FOSO,
			pszString = "TPB_TRAMPA_FOSO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_MORSA,
			pszString = "TPB_MORSA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PINGUINO,
			pszString = "TPB_PINGUINO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CABLETRAMPA,
			pszString = "TPB_CABLETRAMPA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_TRAMPACABLE,
			pszString = "TPB_TRAMPACABLE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_RAMPA,
			pszString = "TPB_RAMPA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CAJADELORO,
			pszString = "TPB_CAJADELORO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_TRAJEGENERICO,
			pszString = "TPB_TRAJEGENERICO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_MOCHILA,
			pszString = "TPB_MOCHILA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_AMPOLLA,
			pszString = "TPB_AMPOLLA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_LLAVE,
			pszString = "TPB_LLAVE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_TIRACHINAS,
			pszString = "TPB_TIRACHINAS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ENIGMA,
			pszString = "TPB_ENIGMA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_MUNECO,
			pszString = "TPB_MUNECO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PUERTA_CORREDIZA,
			pszString = "TPB_PUERTA_CORREDIZA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_PUERTA_GARAJE,
			pszString = "TPB_PUERTA_GARAJE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_DOCS_ENIGMA,
			pszString = "TPB_DOCS_ENIGMA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_SANTO_Y_SENA,
			pszString = "TPB_SANTO_Y_SENA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_VALLA_ELECTRIFICABLE,
			pszString = "TPB_VALLA_ELECTRIFICABLE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_GRANADA_GRANADERO,
			pszString = "TPB_GRANADA_GRANADERO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ACTIVADOR,
			pszString = "TPB_ACTIVADOR"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_LATA_COMIDA,
			pszString = "TPB_LATA_COMIDA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ARMARIO,
			pszString = "TPB_ARMARIO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CODIGOSRADIO,
			pszString = "TPB_CODIGOSRADIO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_TELEFONO,
			pszString = "TPB_TELEFONO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_NARCOTICOS,
			pszString = "TPB_NARCOTICOS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CAJADEBOTELLAS,
			pszString = "TPB_CAJADEBOTELLAS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_LUZALARMA,
			pszString = "TPB_LUZALARMA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ASIENTO,
			pszString = "TPB_ASIENTO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ESPEJO,
			pszString = "TPB_ESPEJO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOMBA_HUMO,
			pszString = "TPB_BOMBA_HUMO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ASIENTOESCONDITE,
			pszString = "TPB_ASIENTOESCONDITE"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_GANCHO,
			pszString = "TPB_GANCHO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_COLUMNAHUMO,
			pszString = "TPB_COLUMNAHUMO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_TRAPOS,
			pszString = "TPB_TRAPOS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_SPRITE_CON_RUTA,
			pszString = "TPB_SPRITE_CON_RUTA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOMBA_GAS,
			pszString = "TPB_BOMBA_GAS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_EXPLOSION_GAS,
			pszString = "TPB_EXPLOSION_GAS"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOTEHUMO,
			pszString = "TPB_BOTEHUMO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOTELLA_NARCOTIZADA,
			pszString = "TPB_BOTELLA_NARCOTIZADA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_COMIDA_PERRO_NARCOTIZADA,
			pszString = "TPB_COMIDA_PERRO_NARCOTIZADA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_GLOBOAEROSTATICO,
			pszString = "TPB_GLOBOAEROSTATICO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_RODILLOS_ENIGMA,
			pszString = "TPB_RODILLOS_ENIGMA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_JAULA_BAMBU_ACUATICA,
			pszString = "TPB_JAULA_BAMBU_ACUATICA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOMBA_RETARDO,
			pszString = "TPB_BOMBA_RETARDO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_MONO_ORO,
			pszString = "TPB_MONO_ORO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_EXPLOSION_MOLOTOV,
			pszString = "TPB_EXPLOSION_MOLOTOV"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_FOGATA,
			pszString = "TPB_FOGATA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_NOTIFICADOR_IMPACTO,
			pszString = "TPB_NOTIFICADOR_IMPACTO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ESCALA_SABANA,
			pszString = "TPB_ESCALA_SABANA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_CHICHINABO,
			pszString = "TPB_CHICHINABO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_COCODRILO,
			pszString = "TPB_COCODRILO"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_DOCS_COLDITZ,
			pszString = "TPB_DOCS_COLDITZ"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_BOYA,
			pszString = "TPB_BOYA"
		},
		new TStringDeTPB
		{
			TPB = TipoBicho.TPB_ASCENSOR_INTERESCENARIOS,
			pszString = "TPB_ASCENSOR_INTERESCENARIOS"
		}
	};

	/// <summary>
	/// Static flag shared by every CBicho instance, false until something assigns it. Being public
	/// and not readonly, any code can set it, and all instances see the new value at once.
	/// </summary>
	public static bool s_currentDebugDummy = false;
}
