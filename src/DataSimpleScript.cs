// ##########################################
// #####    NUEVAS TRANSFORMADAS DataSimpleScript_*.cpp
// ##########################################

public class DataSimpleScript
{
	// Macro que comprueba que pDato es de Tipo.
	// Habria que poner #ifdef _DEBUG pero da problemas
	public static void MacroCompTipoDatoScript( TDatoSimpleScript pDato, TTipoDatoScript Tipo )
	{
	}



	/// <summary>
	/// Reinterprets a generic simple value as TDatoSimpleScript_Etiqueta. The explicit reference
	/// cast returns null for a null argument and throws InvalidCastException for an object of
	/// another runtime type, so callers get either that subtype, null, or an exception.
	/// </summary>
	public static TDatoSimpleScript_Etiqueta DSConv_Etiqueta( TDatoSimpleScript pDato )
	{
		// Each DSConv_ pair in this class follows the same two steps, the MacroCompTipoDatoScript
		// call with the expected TTipoDatoScript tag and then the cast; a new script type needs
		// both overloads with its own tag.
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_ETIQUETA );

		return (TDatoSimpleScript_Etiqueta)(pDato);
	}
	
	/// <summary>
	/// Overload for a full CDatoScript: it unwraps the simple value with GetDatoSimple and converts
	/// that, so a null pDato throws NullReferenceException instead of returning null.
	/// </summary>
	public static TDatoSimpleScript_Etiqueta DSConv_Etiqueta( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_ETIQUETA );

		return (TDatoSimpleScript_Etiqueta)(pDato.GetDatoSimple());
	}

	public static TDatoSimpleScript_Cadena DSConv_Cadena( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_CADENA );

		return (TDatoSimpleScript_Cadena)(pDato);
	}

	public static TDatoSimpleScript_Cadena DSConv_Cadena( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_CADENA );

		return (TDatoSimpleScript_Cadena)(pDato.GetDatoSimple());
	}

	/// <summary>
	/// Used by the Numero value's AsignaDatoSimpleScript and AddDatoSimpleScript, which then test
	/// the result for null and compare GetTipo before touching its field.
	/// </summary>
	public static TDatoSimpleScript_Numero DSConv_Numero( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_NUMERO );

		return (TDatoSimpleScript_Numero)(pDato);
	}


	/// <summary>
	/// The comparison methods of Numero and Angulo switch on GetTipo before calling this overload,
	/// so there the cast only meets data tagged TDS_NUMERO.
	/// </summary>
	public static TDatoSimpleScript_Numero DSConv_Numero( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_NUMERO );

		return (TDatoSimpleScript_Numero)(pDato.GetDatoSimple());
	}


	public static TDatoSimpleScript_PosXYZEsc DSConv_PosXYZEsc( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_POSXYZESC );

		return (TDatoSimpleScript_PosXYZEsc)(pDato);
	}


	public static TDatoSimpleScript_PosXYZEsc DSConv_PosXYZEsc( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_POSXYZESC );

		return (TDatoSimpleScript_PosXYZEsc)(pDato.GetDatoSimple());
	}


	public static TDatoSimpleScript_PosPredef DSConv_PosPredef( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_POSPREDEF );

		return (TDatoSimpleScript_PosPredef)(pDato);
	}



	public static TDatoSimpleScript_PosPredef DSConv_PosPredef( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_POSPREDEF );

		return (TDatoSimpleScript_PosPredef)(pDato.GetDatoSimple());
	}



	/// <summary>
	/// Reached from Numero and Angulo comparisons only after the TDS_ANGULO tag has been matched.
	/// </summary>
	public static TDatoSimpleScript_Angulo DSConv_Angulo( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_ANGULO );
		return (TDatoSimpleScript_Angulo)(pDato);
	}



	public static TDatoSimpleScript_Angulo DSConv_Angulo( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_ANGULO );
		return (TDatoSimpleScript_Angulo)(pDato.GetDatoSimple());
	}



	public static TDatoSimpleScript_EstadoLogico DSConv_EstadoLogico( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_ESTADOLOGICO );

		return (TDatoSimpleScript_EstadoLogico)(pDato);
	}



	/// <summary>
	/// EstadoLogico's EsIgualA calls this overload without testing the tag first, so a datum of
	/// another type makes the cast throw.
	/// </summary>
	public static TDatoSimpleScript_EstadoLogico DSConv_EstadoLogico( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_ESTADOLOGICO );

		return (TDatoSimpleScript_EstadoLogico)(pDato.GetDatoSimple());
	}



	public static TDatoSimpleScript_Bool DSConv_Bool( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_BOOL );
		return (TDatoSimpleScript_Bool)(pDato);
	}



	public static TDatoSimpleScript_Bool DSConv_Bool( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_BOOL );
		return (TDatoSimpleScript_Bool)(pDato.GetDatoSimple());
	}



	/// <summary>
	/// Bicho data is converted here both by the Bicho value and by the Miembro value, which passes
	/// the resulting pBicho to EsElBicho.
	/// </summary>
	public static TDatoSimpleScript_Bicho DSConv_Bicho( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_BICHO );
		return (TDatoSimpleScript_Bicho)(pDato);
	}




	public static TDatoSimpleScript_Bicho DSConv_Bicho( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_BICHO );
		return (TDatoSimpleScript_Bicho)(pDato.GetDatoSimple());
	}



	/// <summary>
	/// The Bicho value's EsIgualA uses the CDatoScript overload to reach a Miembro and call
	/// EsElBicho on it.
	/// </summary>
	public static TDatoSimpleScript_Miembro DSConv_Miembro( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_MIEMBRO );
		return (TDatoSimpleScript_Miembro)(pDato);
	}


	public static TDatoSimpleScript_Miembro DSConv_Miembro( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_MIEMBRO );
		return (TDatoSimpleScript_Miembro)(pDato.GetDatoSimple());
	}



	/// <summary>
	/// FlagsReact comparisons use this cast and then compare whole GetVal results, so two values
	/// are equal only when every bit matches.
	/// </summary>
	public static TDatoSimpleScript_FlagsReact DSConv_FlagsReact( TDatoSimpleScript pDato )
	{
		MacroCompTipoDatoScript( pDato, TTipoDatoScript.TDS_FLAGSREACT );

		return (TDatoSimpleScript_FlagsReact)(pDato);
	}



	public static TDatoSimpleScript_FlagsReact DSConv_FlagsReact( CDatoScript pDato )
	{
		MacroCompTipoDatoScript( pDato.GetDatoSimple(), TTipoDatoScript.TDS_FLAGSREACT );

		return (TDatoSimpleScript_FlagsReact)(pDato.GetDatoSimple());
	}




}
