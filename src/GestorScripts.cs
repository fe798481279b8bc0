/*
 * Implements the concrete simple script values Numero, EstadoLogico, Angulo, Bool, PosXYZEsc,
 * PosPredef, Bicho, Miembro and FlagsReact, each overriding hooks of TDatoSimpleScript. A value is
 * filled either by LeerDesdeMsb, which reads one token from a CMsb reader and returns 0 or a
 * non-zero failure, or by AsignaDatoSimpleScript, which copies from another value with the same
 * tag. Comparisons take a CDatoScript and reach its data through DataSimpleScript.DSConv_ casts,
 * some after switching on its tag. The Bool value turns EsTrue, EsIgualA and EsMenorQue of other
 * data into operator results, and each Serialise handles the base part before its own fields.
 */
using System;


// ##########################################
//   Datos
// ##########################################



// ------------------
// ==== Numero
// ------------------

public class TDatoSimpleScript_Numero : TDatoSimpleScript
{
	/// <summary>
	/// Stored integer; zero after Reset.
	/// </summary>
	int iNumero;

	public TDatoSimpleScript_Numero( ) { Reset(); }

	public override void Reset( )
	{
		this.iNumero = 0;
	}

	/// <summary>
	/// Reads one integer from the reader; a null reader keeps the current value and returns 1 as
	/// the failure code.
	/// </summary>
	public override int LeerDesdeMsb( CMsb pMsb, string pszScript, string pszGrupo, UInt32 nLinea, TValSimbolBool pValSimbolBool = null )
	{
		int ret = 0;

		if( pMsb != null )
		{
			iNumero = pMsb.GetInt();
		}
		else
		{
			ret = 1;
		}
		return ret;
	}

	public override void AsignaDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_Numero pDato = DataSimpleScript.DSConv_Numero( _pDato );

		// The null test covers a null argument, which the cast passes through; the tag test keeps
		// a value whose GetTipo differs from being copied.
		if( pDato != null && GetTipo() == pDato.GetTipo() )
			this.iNumero = pDato.iNumero;
	}

	public override void AddDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_Numero pDato = DataSimpleScript.DSConv_Numero( _pDato );

		// Adds instead of replacing: a Numero holding 7 given a Numero holding 5 ends up with 12.
		if( pDato != null && GetTipo() == pDato.GetTipo() )
			this.iNumero += pDato.iNumero;
	}



	public override void GetLitLog( ref string pszLit, UInt32 size )
	{
		// InvariantCulture with D gives just the digits and any minus sign, so -42 is written as
		// "-42" whatever the current culture.
		pszLit = string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0:D}", iNumero );
	}

	public override bool EsTrue( )
	{
		// Only strictly positive numbers count as true: 3 is true, while 0 and -3 are false.
		bool ret = this.iNumero > 0;		// Falsea para Numero
		return ret;
	}


	public override bool EsIgualA( CDatoScript pDato )
	{
		bool ret = false;
		switch( pDato.GetTipo() )
		{
		case TTipoDatoScript.TDS_NUMERO:
			ret = (DataSimpleScript.DSConv_Numero( pDato ).GetNumero() == iNumero );
			break;

		case TTipoDatoScript.TDS_ANGULO:
			// The GetGrados value is truncated toward zero by the int cast, so 45.9 equals the
			// number 45 and -0.5 equals 0.
			ret = ((int)DataSimpleScript.DSConv_Angulo( pDato ).GetAngulo().GetGrados() == iNumero );
			break;

		// Any other tag yields false, so a Numero never equals a Bool or a PosPredef.
		default:
			break;
		}
			
		return ret;
	}



	/// <summary>
	/// Uses the same truncation as EsIgualA: 44 is less than an Angulo of 45.9, but 45 is not.
	/// Unhandled tags yield false, which the Bool operators then read as not less.
	/// </summary>
	public override bool EsMenorQue( CDatoScript pDato )
	{
		bool ret = false;

		switch( pDato.GetTipo() )
		{

		case TTipoDatoScript.TDS_NUMERO:
			ret = ( iNumero < DataSimpleScript.DSConv_Numero( pDato ).GetNumero() );
			break;
 
		case TTipoDatoScript.TDS_ANGULO:
			ret = ( iNumero < (int)DataSimpleScript.DSConv_Angulo( pDato ).GetAngulo().GetGrados() );
			break;

		default:
			break;
		}

		return ret;
	}


	/// <summary>
	/// Changes the number directly, without the null and tag tests of AddDatoSimpleScript.
	/// </summary>
	public override void AddNum( int iVal ) { iNumero += iVal; }

	public int GetNumero() { return iNumero; }
	public void SetNumero( int _iNumero ){ this.iNumero = _iNumero; }


 
	//---- Serialiga/Deserializa

	public override Int32 Serialise( ISavRW _pRW )
	{
		// The base part comes first; the same method runs for both directions, so the order of
		// fields here must stay fixed.
		base.Serialise( _pRW );

		iNumero = _pRW.savType( iNumero );	// Nota el valor de des/serializacion se guarda en iNumero, para sobreescribirlo este valor siempre debe de ser el de des/serialización

		return 0;
	}




}





// ----------------------
// ==== EstadoLogico
// ----------------------


public class TDatoSimpleScript_EstadoLogico : TDatoSimpleScript
{
	/// <summary>
	/// Current state; EL_INVALIDO after Reset, which is also the only state EsTrue reports as
	/// false.
	/// </summary>
	CGestorEstadosLogicos.TEstadoLogico EstadoLogico;

	public TDatoSimpleScript_EstadoLogico( ) { Reset(); }

	public override void Reset( )
	{
		this.EstadoLogico = CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO;
	}


	public override int LeerDesdeMsb( CMsb pMsb, string pszScript, string pszGrupo, UInt32 nLinea, TValSimbolBool pValSimbolBool = null )
	{
		int ret = 0;
		if( pMsb != null )
		{
			// Init_EstadoLogico writes the parsed state into the field through ref and receives
			// the script, group and line of the token.
			Scripts_IncludeInterno.Init_EstadoLogico( pMsb, true, ref EstadoLogico, pszScript, pszGrupo, nLinea );
		}
		else
		{
			ret = 1;
		}
		return ret;
	}



	public override void AsignaDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_EstadoLogico pDato = DataSimpleScript.DSConv_EstadoLogico( _pDato );
		if( pDato != null && GetTipo() == pDato.GetTipo() )
			this.EstadoLogico = pDato.EstadoLogico;
	}



	/// <summary>
	/// Text used in place of a GetLitEstadoLogico lookup when the state is EL_INVALIDO.
	/// </summary>
	static readonly string k_sEL_INVALIDO = "EL_INVALIDO";
	public override void GetLitLog( ref string pszLit, UInt32 size )
	{
		if( EstadoLogico != CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO )
			pszLit = CGestorEstadosLogicos.GetLitEstadoLogico( EstadoLogico );
		else
			pszLit = k_sEL_INVALIDO;
	}



	public override bool EsTrue( )
	{
		return ( this.EstadoLogico != CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO );
	}


	public override bool EsIgualA( CDatoScript pDato )
	{
		// Converts without testing the tag, so the argument must hold an EstadoLogico; the result
		// is plain enum equality.
		return ( DataSimpleScript.DSConv_EstadoLogico( pDato ).GetEstadoLogico() == EstadoLogico );
	}


	public CGestorEstadosLogicos.TEstadoLogico GetEstadoLogico() { return this.EstadoLogico; }


	public override Int32 Serialise( ISavRW _pRW )
	{
		base.Serialise( _pRW );

		// The enum is stored as a 32-bit unsigned value and cast back to the enum after the call.
		EstadoLogico = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType( (UInt32)EstadoLogico );
		return 0;
	}
}




// ------------------
// ==== Angulo
// ------------------


public class TDatoSimpleScript_Angulo : TDatoSimpleScript
{
	/// <summary>
	/// Angulo value; Reset clears it in place through SetZero.
	/// </summary>
	TAngulo Angulo;

	public TDatoSimpleScript_Angulo( ) { Reset(); }

	public override void Reset( )
	{
		this.Angulo.SetZero();
	}

	public override int LeerDesdeMsb( CMsb pMsb, string pszScript, string pszGrupo, UInt32 nLinea, TValSimbolBool pValSimbolBool = null )
	{
		int ret = 0;
		if( pMsb != null )
		{
			// The float read from the reader is given to SetGrados.
			Angulo.SetGrados( pMsb.GetFloat() );
		}
		else
		{
			ret = 1;
		}
		return ret;
	}



	public override void AsignaDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_Angulo pDato = DataSimpleScript.DSConv_Angulo( _pDato );
		if( pDato != null && GetTipo() == pDato.GetTipo() )
			this.Angulo.CopyFrom( pDato.Angulo );
	}



	public override void GetLitLog( ref string pszLit, UInt32 size )
	{
		// Logs the GetGrados value truncated to an integer, so 30.7 is written as 30.
		pszLit = string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0:D}", (int)Angulo.GetGrados() );
	}



	/// <summary>
	/// Any value for which EsZero is false counts as true.
	/// </summary>
	public override bool EsTrue( ) { return ( !this.Angulo.EsZero() ); }
	public override bool EsIgualA( CDatoScript pDato )
	{
		bool ret = false;
		switch( pDato.GetTipo() )
		{
		case TTipoDatoScript.TDS_NUMERO:
			ret = ((int)Angulo.GetGrados() == DataSimpleScript.DSConv_Numero( pDato ).GetNumero() );
			break;

		case TTipoDatoScript.TDS_ANGULO:
			// Angulo to Angulo uses TAngulo's EsIgual, while Angulo to Numero compares truncated
			// GetGrados; other tags leave false.
			ret = Angulo.EsIgual( DataSimpleScript.DSConv_Angulo( pDato ).GetAngulo() );
			break;
		}

		return ret;
	}



	public override bool EsMenorQue( CDatoScript pDato )
	{
		bool ret = false;
		switch( pDato.GetTipo() )
		{
		case TTipoDatoScript.TDS_NUMERO:
			ret = ( (int)Angulo.GetGrados() < DataSimpleScript.DSConv_Numero( pDato ).GetNumero() );
			break;

		case TTipoDatoScript.TDS_ANGULO:
			// Mirrors EsIgualA: TAngulo's EsMenorQue for two Angulo values, truncated GetGrados
			// against a Numero, false for anything else.
			ret = Angulo.EsMenorQue( DataSimpleScript.DSConv_Angulo( pDato ).GetAngulo() );
			break;

		} // switch

		return ret;
	}



	public TAngulo GetAngulo() { return Angulo; }

	public void SetAngulo( TAngulo Ang ){ Angulo.CopyFrom( Ang ); }


	//---- Serialiga/Deserializa

	public override Int32 Serialise( ISavRW _pRW )
	{
		base.Serialise( _pRW );

		// As with Numero, the result of savType is assigned back to the field.
		Angulo = _pRW.savType( Angulo );
		return 0;
	}


}



// -----------------
// ==== Bool
// -----------------

public class TDatoSimpleScript_Bool : TDatoSimpleScript
{
	bool bValor;

	public TDatoSimpleScript_Bool( ) { Reset(); }

	public override void Reset( )
	{
		this.bValor = false;
	}

	public override int LeerDesdeMsb( CMsb pMsb, string pszScript, string pszGrupo, UInt32 nLinea, TValSimbolBool pValSimbolBool = null )
	{
		int ret = 0;
		// Default literals; pValSimbolBool can replace either one, and a null or empty replacement
		// keeps the default, so a symbol with only pszLitTrue set to "YES" accepts YES or FALSE.
		string pszLitTrue = "TRUE";
		string pszLitFalse = "FALSE";

		if( pValSimbolBool != null )
		{
			if( !String.IsNullOrEmpty( pValSimbolBool.pszLitTrue ) ) pszLitTrue = pValSimbolBool.pszLitTrue;
			if( !String.IsNullOrEmpty( pValSimbolBool.pszLitFalse ) ) pszLitFalse = pValSimbolBool.pszLitFalse;
		}

		if( pMsb != null )
		{
			string pszValue = pMsb.GetStr();
			// Compared with Base.EqualStringNoCase; text matching neither literal leaves bValor
			// unchanged and returns 1.
			if( Base.EqualStringNoCase( pszValue, pszLitTrue ) )
			{
				bValor = true;
			}
			else if( Base.EqualStringNoCase( pszValue, pszLitFalse ) )
			{
				bValor = false;
			}
			else
			{
				ret = 1;
			}
		}
		else
		{
			ret = 1;
		}
		return ret;
	}



	public override void AsignaDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_Bool pDato = DataSimpleScript.DSConv_Bool( _pDato );
		if( pDato != null && GetTipo() == pDato.GetTipo() )
			this.bValor = pDato.bValor;
	}

	/// <summary>
	/// Always logs TRUE or FALSE, even when the value was read with other literals.
	/// </summary>
	public override void GetLitLog( ref string pszLit, UInt32 size ) { pszLit = ( bValor ? "TRUE" : "FALSE" ); }

	public override bool EsTrue( ) { return this.bValor; }
	public override bool EsIgualA( CDatoScript pDato ) { return DataSimpleScript.DSConv_Bool( pDato ).GetBool() == bValor; }

	/// <summary>
	/// Stores the result of an operator applied to two other data, built only from EsTrue, EsIgualA
	/// and EsMenorQue. Greater-than swaps the operands, so 5 &gt; 3 is evaluated as 3 &lt; 5. NOT
	/// and TRUE read only pDato1, and an operator not listed leaves bValor unchanged.
	/// </summary>
	public override void CalcularConOperador( CDatoScript pDato1, TOperadorRel Oper, CDatoScript pDato2 )
	{
		switch( Oper )
		{
		case TOperadorRel.OPR_AND: bValor = ( pDato1.EsTrue() && pDato2.EsTrue() ); break;
		case TOperadorRel.OPR_OR: bValor = ( pDato1.EsTrue() || pDato2.EsTrue() ); break;
		case TOperadorRel.OPR_NOT: bValor = ( !pDato1.EsTrue() ); break;
		case TOperadorRel.OPR_TRUE: bValor = ( pDato1.EsTrue() ); break;
		case TOperadorRel.OPR_IGUAL: bValor = pDato1.EsIgualA( pDato2 ); break;
		case TOperadorRel.OPR_MENOR: bValor = pDato1.EsMenorQue( pDato2 ); break;
		case TOperadorRel.OPR_MAYOR: bValor = pDato2.EsMenorQue( pDato1 ); break;
		case TOperadorRel.OPR_DISTINTO: bValor = !pDato1.EsIgualA( pDato2 ); break;
		// A >= B is evaluated as A == B or B < A: for numbers 4 and 4 the equality holds, for 5
		// and 4 the second test holds.
		case TOperadorRel.OPR_MAYOR_IGUAL: bValor = ( pDato1.EsIgualA( pDato2 ) || pDato2.EsMenorQue( pDato1 ) ); break;
		case TOperadorRel.OPR_MENOR_IGUAL: bValor = ( pDato1.EsIgualA( pDato2 ) || pDato1.EsMenorQue( pDato2 ) ); break;

		default: break;
		}
	}


	
	public bool GetBool() { return this.bValor; }
	public void SetBool( bool _bValor ) { this.bValor = _bValor; }



	public override Int32 Serialise( ISavRW _pRW )
	{
		base.Serialise( _pRW );

		bValor = _pRW.savType( bValor );
		return 0;
	}

}



// ##########################################
// ==== PosXYZEsc
// ##########################################

public class TDatoSimpleScript_PosXYZEsc : TDatoSimpleScript
{
	/// <summary>
	/// Position plus sector, created with the object and then reset or overwritten in place.
	/// </summary>
	TDescriptorPosicion DPos = new TDescriptorPosicion();

	public TDatoSimpleScript_PosXYZEsc( ) { Reset(); }

	public override void Reset( )
	{
		this.DPos.DP_NULL();
	}


	public override int LeerDesdeMsb( CMsb pMsb, string pszScript, string pszGrupo, UInt32 nLinea, TValSimbolBool pValSimbolBool = null )
	{
		int ret = 0;
		if( pMsb != null )
		{
			// Unlike the EstadoLogico reader, the result of Init_DPos is passed back as the result
			// of this read.
			ret = Scripts_IncludeInterno.Init_DPos( pMsb, true, DPos, pszScript, pszGrupo, nLinea, true );	// TRUE para que el sistema de coordenadas sea el del Sector
		}
		else
		{
			ret = 1;
		}
		return ret;
	}



	public override void AsignaDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_PosXYZEsc pDato = DataSimpleScript.DSConv_PosXYZEsc( _pDato );
		if( pDato != null && GetTipo() == pDato.GetTipo() )
		{
			// Only Posicion and pSector are copied here, whereas SetDPos copies the whole
			// descriptor through CopyFrom.
			DPos.Posicion = pDato.DPos.Posicion;
			DPos.pSector = pDato.DPos.pSector;
		}
	}



	public override void GetLitLog( ref string pszLit, UInt32 size )
	{
		int iIndice = -1;
		string pszNull = "<SECTOR NULL>";
		if( DPos.pSector != null )
		{
			pszNull = "";
			iIndice = DPos.pSector.GetIndiceEscenario();
		}

		// Each coordinate is right-aligned in five characters with one decimal, followed by the
		// GetIndiceEscenario value: (12.5, 0, -3) with index 2 gives "( 12.5   0.0  -3.0 2)", and
		// without a sector "( 12.5   0.0  -3.0 -1<SECTOR NULL>)".
		pszLit = string.Format( System.Globalization.CultureInfo.InvariantCulture, "({0,5:f1} {1,5:f1} {2,5:f1} {3:D}{4})", DPos.Posicion.x, DPos.Posicion.y, DPos.Posicion.z, iIndice, pszNull );
	}


	public override bool EsIgualA( CDatoScript pDato )
	{
		// Compares both descriptors with SonExactamenteIguales; no tag is tested, so the argument
		// must hold a PosXYZEsc.
		return TDescriptorPosicion.SonExactamenteIguales( DataSimpleScript.DSConv_PosXYZEsc( pDato ).GetDPos(), DPos );
	}


	/// <summary>
	/// Copies into the owned descriptor through CopyFrom rather than replacing the field.
	/// </summary>
	public void SetDPos( TDescriptorPosicion _DPos ) { DPos.CopyFrom( _DPos ); }
	public TDescriptorPosicion GetDPos() { return DPos; }


	//---- Serialiga/Deserializa

	public override Int32 Serialise( ISavRW _pRW )
	{
		base.Serialise( _pRW );

		DPos.Serialise( _pRW );
		return 0;
	}

}





// ------------------
// ==== PosPredef
// ------------------

public class TDatoSimpleScript_PosPredef : TDatoSimpleScript
{

	/// <summary>
	/// Reference taken from GetBancoPosiciones, or null after Reset or a failed read.
	/// </summary>
	CPosicion pPosicion;

	public TDatoSimpleScript_PosPredef( ) { Reset(); }

	public override void Reset( )
	{
		this.pPosicion = null;
	}

	public override int LeerDesdeMsb( CMsb pMsb, string pszScript, string pszGrupo, UInt32 nLinea, TValSimbolBool pValSimbolBool = null )
	{
		int ret = 0;

		if( pMsb != null )
		{
			string pszValue = pMsb.GetStr();
			// Looks the token up by name through Globals.g_pMundo; an unknown name leaves the
			// field null and returns 1.
			pPosicion = Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName( pszValue );
			if( pPosicion == null )
				ret = 1;
		}
		else
		{
			ret = 1;
		}
		return ret;
	}



	public override void AsignaDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_PosPredef pDato = DataSimpleScript.DSConv_PosPredef( _pDato );
		if( pDato != null && GetTipo() == pDato.GetTipo() )
			this.pPosicion = pDato.pPosicion;
	}



	public override void GetLitLog( ref string pszLit, UInt32 size )
	{
		if( pPosicion != null )
			pszLit = pPosicion.GetNombre();
		else
			pszLit = "NULL";
	}


	/// <summary>
	/// True only when a position is set and its HayOcupante returns true.
	/// </summary>
	public override bool EsTrue( ) { return ( pPosicion != null && pPosicion.HayOcupante() ); }
	public override bool EsIgualA( CDatoScript pDato )
	{
		// Compares the two references with ==, so both values must refer to the same CPosicion.
		return ( pPosicion == DataSimpleScript.DSConv_PosPredef( pDato ).GetPosPredef() );
	}


	public CPosicion GetPosPredef() { return pPosicion; }
	public void SetPosPredef( CPosicion pPos ) { pPosicion = pPos; }


	//---- Serialiga/Deserializa

	public override Int32 Serialise( ISavRW _pRW )
	{
		base.Serialise( _pRW );

		// savPtr handles the reference, and its result is assigned back to the field.
		pPosicion = _pRW.savPtr( pPosicion );
		return 0;
	}

}



// ------------------
// ==== Bicho
// ------------------


public class TDatoSimpleScript_Bicho : TDatoSimpleScript
{
	/// <summary>
	/// Token plus resolved pBicho; this class has no constructor, and Reset leaves both untouched.
	/// </summary>
	TBichoToken Bicho = new TBichoToken();

	public override void Reset( )
	{
	}

	public override int LeerDesdeMsb( CMsb pMsb, string pszScript, string pszGrupo, UInt32 nLinea, TValSimbolBool pValSimbolBool = null )
	{
		int ret = 0;

		if( pMsb != null )
		{
			// Fills Bicho from the token; the pointer is looked up later in PostCargaBichos.
			// Returns 0 in every case, including a null reader.
			TBichoToken.LeerBichoTokenDesdeMsb( pMsb, Bicho );
		}
		return ret;
	}



	public override void AsignaDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_Bicho pDato = DataSimpleScript.DSConv_Bicho( _pDato );
		if( pDato != null && GetTipo() == pDato.GetTipo() )
		{
			// Takes the other value's pBicho and then calls BuscaToken to set this token from it.
			this.Bicho.pBicho = pDato.Bicho.pBicho;
			this.Bicho.BuscaToken();
		}
	}



	public override int PostCargaBichos( )
	{
		// A token of "-" makes the lookup optional: BuscaPuntero is still called with false and
		// its result is replaced by 0. Any other token makes the lookup mandatory and its result
		// is returned.
		bool bObligatorio = !Base.EqualStringNoCase( this.Bicho.szToken, "-" );
		int ret = Bicho.BuscaPuntero( bObligatorio );
		if( !bObligatorio )
			ret = 0;
		return ret;
	}


	public override void GetLitLog( ref string pszLit, UInt32 size )
	{
		pszLit = Bicho.szToken;
	}


	public override bool EsTrue( )
	{
		// True once pBicho is set.
		return ( this.Bicho.pBicho != null );
	}
	public override bool EsIgualA( CDatoScript pDato )
	{
		bool ret = false;
		switch( pDato.GetTipo() )
		{	
		case TTipoDatoScript.TDS_BICHO:
			ret = ( this.Bicho.EsIgualA( DataSimpleScript.DSConv_Bicho( pDato ).GetBichoToken() ) );
			break;

		// Against a Miembro, the Miembro decides through EsElBicho whether it refers to this
		// pBicho.
		case TTipoDatoScript.TDS_MIEMBRO:
			ret = ( DataSimpleScript.DSConv_Miembro( pDato ).GetMiembroGS().EsElBicho( Bicho.pBicho ) );
			break;
		}
		return ret;
	}



	public TBichoToken GetBichoToken() { return this.Bicho; }



	//---- Serialiga/Deserializa

	public override Int32 Serialise( ISavRW _pRW )
	{
		base.Serialise( _pRW );

		Bicho.Serialise( _pRW );
		return 0;
	}
}




// ------------------
// ==== Miembro
// ------------------


public class TDatoSimpleScript_Miembro : TDatoSimpleScript
{
	/// <summary>
	/// Owned TMiembroGS; Reset creates it on the first call and resets it in place afterwards, so
	/// it is non-null once constructed.
	/// </summary>
	TMiembroGS pMiembroGS;

	public TDatoSimpleScript_Miembro( ) { this.pMiembroGS = null; Reset(); }

	public override void Reset( )
	{
		if( this.pMiembroGS == null )
			this.pMiembroGS = new TMiembroGS();
		else
			this.pMiembroGS.Reset();
	}

	public override int LeerDesdeMsb( CMsb pMsb, string pszScript, string pszGrupo, UInt32 nLinea, TValSimbolBool pValSimbolBool = null )
	{
		int ret = 0;

		if( pMsb != null )
		{
			// Reads into the owned object; returns 0 in every case, including a null reader.
			TMiembroGS.LeerMiembroGSDesdeMsb( pMsb, this.pMiembroGS );
		}
		return ret;
	}



	public override void AsignaDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_Miembro pDato = DataSimpleScript.DSConv_Miembro( _pDato );
		// Goes through SetMiembroGS, which copies into the owned object instead of sharing the
		// other value's instance.
		if( pDato != null && GetTipo() == pDato.GetTipo() )
			SetMiembroGS( pDato.pMiembroGS );
	}


	/// <summary>
	/// The lookup is delegated to the TMiembroGS, and its result returned unchanged.
	/// </summary>
	public override int PostCargaBichos( ) { return pMiembroGS.BuscaPuntero(); }


	/// <summary>
	/// Logs the token held by the TMiembroGS.
	/// </summary>
	public override void GetLitLog( ref string pszLit, UInt32 size ) { pszLit = pMiembroGS.GetToken(); }


	public override bool EsTrue( )
	{
		return ( (pMiembroGS != null) && pMiembroGS.HayPunteroValido() );
	}


	public override bool EsIgualA( CDatoScript pDato )
	{
		bool ret = false;
		TTipoDatoScript Tipo = pDato.GetTipo();

		if( Tipo == TTipoDatoScript.TDS_BICHO )
		{
			CBicho pBicho = DataSimpleScript.DSConv_Bicho( pDato ).GetBichoToken().pBicho;
			// Against a Bicho, only its pBicho is passed to EsElBicho; the Bicho's token plays no
			// part.
			ret = pMiembroGS.EsElBicho( pBicho );
		}
		else if( Tipo == TTipoDatoScript.TDS_MIEMBRO )
		{
			ret = pMiembroGS.EsIgualA( DataSimpleScript.DSConv_Miembro( pDato ).GetMiembroGS() );
		}
		return ret;
	}



	public TMiembroGS GetMiembroGS() { return pMiembroGS; }



	public void SetMiembroGS( TMiembroGS _pMiembro )
	{
		// A null argument is ignored and the current contents kept.
		if( _pMiembro != null )
			this.pMiembroGS.CopyFrom( _pMiembro );
	}



	public void SetMiembroGS( string pszToken )
	{
		// Cleared first so nothing from the previous contents remains before SetPorToken.
		pMiembroGS.Reset();
		this.pMiembroGS.SetPorToken( pszToken );
	}



	//---- Serialiga/Deserializa

	private int miSav( ISavRW _pRW )
	{
		// Writes only the TMiembroGS; Serialise handles the base part before calling this.
		pMiembroGS.Serialise( _pRW );
		return 0;
	}


	public override Int32 Serialise( ISavRW _pRW )
	{
		base.Serialise( _pRW );

		miSav( _pRW );
		return 0;
	}

}




// ------------------
// ==== TDatoSimpleScript_FlagsReact
// ------------------

public class TDatoSimpleScript_FlagsReact : TDatoSimpleScript
{
	/// <summary>
	/// Flag set, cleared with ClearAll on Reset.
	/// </summary>
	CFlags Flags = new CFlags();

	public TDatoSimpleScript_FlagsReact( ) { Reset(); }

	public override void Reset( )
	{
		this.Flags.ClearAll();
	}

	public override int LeerDesdeMsb( CMsb pMsb, string pszScript, string pszGrupo, UInt32 nLinea, TValSimbolBool pValSimbolBool = null )
	{
		int ret = 0;
		if( pMsb != null )
		{
			// Returns the result of LeerFlagsReactividadDesdeMsb; a null reader returns 0 and
			// leaves the flags unchanged.
			ret = Scripts_IncludeInterno.LeerFlagsReactividadDesdeMsb( pMsb, Flags, pszScript, pszGrupo, nLinea );
		}
		return ret;
	}


	public override void AsignaDatoSimpleScript( TDatoSimpleScript _pDato )
	{
		// Este casteo solo vale cuando son de tipos que coinciden, para esto hay funciones MacroCompTipoDatoScript();
		TDatoSimpleScript_FlagsReact pDato = DataSimpleScript.DSConv_FlagsReact( _pDato );
		if( pDato != null && GetTipo() == pDato.GetTipo() )
			this.Flags.CopyFrom( pDato.Flags );
	}



	public override void GetLitLog( ref string pszLit, UInt32 size )
	{
		Scripts_IncludeInterno.GetStringFlagsReactividadScript( this.Flags, ref pszLit, false );
	}

	public override bool EsTrue( )
	{
		// True when any bit of GetVal is set.
		return ( this.Flags.GetVal() != 0 );
	}


	public override bool EsIgualA( CDatoScript pDato )
	{
		// Equal only when the full GetVal values match; no tag is tested, so the argument must
		// hold a FlagsReact.
		return ( DataSimpleScript.DSConv_FlagsReact( pDato ).GetFlags().GetVal() == Flags.GetVal() );
	}

	public CFlags GetFlags() { return Flags; }



	//---- Serialiga/Deserializa

	public override Int32 Serialise( ISavRW _pRW )
	{
		base.Serialise( _pRW );

		// The flags serialise themselves after the base part.
		Flags.Serialise( _pRW );
		return 0;
	}

}
