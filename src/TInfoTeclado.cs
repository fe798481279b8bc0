/// <summary>
/// A static table that links keyboard keys 1–9 to allies, their face element and a command token,
/// with linear searches in each direction; each instance is one row. Key 9 appears twice, WHISKY
/// before WILSON. Searches by key take the first row whose ally still exists, so key 9 gives WILSON
/// only when WHISKY's pointer is null.
/// </summary>
public class TInfoTeclado
{
	public int m_Tecla;
	public IdAliado.Val m_IdAliado;
	public IdElem.Val m_IdElemCaraAliado;
	public string m_pszToken;

	public TInfoTeclado(Base.KEY aKey, IdAliado.Val anId, IdElem.Val anElem, string aString)
	{
		m_Tecla = (int)aKey;
		m_IdAliado = anId;
		m_IdElemCaraAliado = anElem;
		m_pszToken = aString;
	}

	// KEYS input
	public static TJVKey getKeyForIdAliadoVal( IdAliado.Val aVal)
	{
		// WILSON is handled before the scan. Any other ally's row index is added to the first
		// select key: ARTIFICIERO at index 3 gives JVK_SELECCIONAR_ALIADO_1 + 3. Allies not in the
		// table fall back to the first key.
		if(aVal == IdAliado.Val.ID_WILSON)
		{
			return TJVKey.JVK_SELECCIONAR_ALIADO_9;
		} 
		// Check para aliados 1-8
		for( int i = 0; i < s_aTInfoTeclado.Length; i++)
		{
			// NOTE Vamos a asumir por seguridad que el enum es consecutivo !
			if( aVal == s_aTInfoTeclado[i].m_IdAliado)
			{
				return (TJVKey)( (int)TJVKey.JVK_SELECCIONAR_ALIADO_1 + i);
			}
		}
		return TJVKey.JVK_SELECCIONAR_ALIADO_1;
	}

	public static string BuscaComandoPorTecla(int _Tecla)
	{
		bool lFound = false;
		string lpszString = null;

		for(int i = 0; 
			i < s_aTInfoTeclado.Length && !lFound;
		i++)
		{
			// Rows whose ally no longer exists are skipped, and null comes back when no row for
			// the key has a live ally.
			if(s_aTInfoTeclado[i].m_Tecla == _Tecla )
			{
				//Compruebo que el que está como comando puede ser utilizado aún
				if(IdAliado.GetPunteroAliadoPorId(s_aTInfoTeclado[i].m_IdAliado)!=null)
				{
					lpszString=s_aTInfoTeclado[i].m_pszToken;
					lFound=true;
				}
			}
		}
		return lpszString;
	}

	public static string BuscaComandoPorIdAliado(IdAliado.Val _IdAliado)
	{
		bool lFound = false;
		string lpszString = null;

		for(int i = 0; 
			i < s_aTInfoTeclado.Length && !lFound;
		i++)
		{
			// Unlike the key search, this does not check that the ally exists; the result is null
			// only when the ally is absent from the table.
			if(s_aTInfoTeclado[i].m_IdAliado == _IdAliado )
			{				
					lpszString=s_aTInfoTeclado[i].m_pszToken;
					lFound=true;				
			}
		}
		return lpszString;
	}

	public static IdAliado.Val BuscaIdAliadoPorTecla(int iTecla)
	{
		// ID_NULO is both the not-found result and the loop's stop condition.
		IdAliado.Val lFound = IdAliado.Val.ID_NULO;
		for( uint i = 0; i <  s_aTInfoTeclado.Length 
			&& lFound == IdAliado.Val.ID_NULO; //Encontrado el primero
		i++)
		{
			if(s_aTInfoTeclado[i].m_Tecla == iTecla )
			{
				//Compruebo que aún existe
				if(IdAliado.GetPunteroAliadoPorId(s_aTInfoTeclado[i].m_IdAliado)!=null)
				{
					lFound=s_aTInfoTeclado[i].m_IdAliado;
				}
			}
		}
		return lFound;
	}

	// Comprueba si la tecla del primer comando es mayor que la del segundo
	public static bool CompruebaTeclaEsMayorQue(string pszTokenComando1, string pszTokenComando2)
	{ 
		
		bool bEs=false;

		int iTecla1=0;
		int iTecla2=0;
		// The loop stops once both keys are nonzero, and their integer values are then compared. A
		// token that matches nothing leaves its key at 0, so an unknown first token gives false.
		// Because of the else-if, two equal tokens set only iTecla1.
		for(int i = 0;
			i < s_aTInfoTeclado.Length && (iTecla1==0 || iTecla2==0);
		i++)
		{
			if(Base.stricmp(pszTokenComando1,s_aTInfoTeclado[i].m_pszToken)==0)
			{
				iTecla1=s_aTInfoTeclado[i].m_Tecla;
			}
			else if(Base.stricmp(pszTokenComando2,s_aTInfoTeclado[i].m_pszToken)==0)
			{
				iTecla2=s_aTInfoTeclado[i].m_Tecla;
			}
		}
		if(iTecla1>iTecla2)
		{
			bEs=true;
		}
		return bEs;
	}

	public static IdElem.Val BuscaIdElemPorIdAliado(IdAliado.Val _IdAliado )
	{
		// ELEM_NULO comes back when the ally has no row.
		IdElem.Val lFound = IdElem.Val.ELEM_NULO;
		bool i = false;
		for(int j=0; 
		j <s_aTInfoTeclado.Length && !i;
		j++)
		{
			if(s_aTInfoTeclado[j].m_IdAliado == _IdAliado)
			{
				lFound= s_aTInfoTeclado[j].m_IdElemCaraAliado;
				i=true;
			}
		}
		return lFound;
	}
	
	private static TInfoTeclado[] s_aTInfoTeclado = {
			new TInfoTeclado( Base.KEY.KEY_1, IdAliado.Val.ID_COMANDO, IdElem.Val.ELEM_CARACOMANDO, "COMANDO"),
			new TInfoTeclado( Base.KEY.KEY_2, IdAliado.Val.ID_FRANCOTIRADOR, IdElem.Val.ELEM_CARAFRANCOTIRADOR, "FRANCOTIRADOR"),
			new TInfoTeclado( Base.KEY.KEY_3, IdAliado.Val.ID_LANCHERO, IdElem.Val.ELEM_CARALANCHERO, "LANCHERO"),
			new TInfoTeclado( Base.KEY.KEY_4, IdAliado.Val.ID_ARTIFICIERO, IdElem.Val.ELEM_CARAARTIFICIERO, "ARTIFICIERO"),
			new TInfoTeclado( Base.KEY.KEY_5, IdAliado.Val.ID_CONDUCTOR, IdElem.Val.ELEM_CARACONDUCTOR, "CONDUCTOR"),
			new TInfoTeclado( Base.KEY.KEY_6, IdAliado.Val.ID_ESPIA, IdElem.Val.ELEM_CARAESPIA, "ESPIA"),
			new TInfoTeclado( Base.KEY.KEY_7, IdAliado.Val.ID_NATACHA, IdElem.Val.ELEM_CARANATACHA, "NATACHA"),			
			new TInfoTeclado( Base.KEY.KEY_8, IdAliado.Val.ID_RATERO, IdElem.Val.ELEM_CARARATERO, "RATERO"),
			new TInfoTeclado( Base.KEY.KEY_9, IdAliado.Val.ID_WHISKY, 	IdElem.Val.ELEM_CARAWHISKY, "WHISKY"),
			new TInfoTeclado( Base.KEY.KEY_9, IdAliado.Val.ID_WILSON, 	IdElem.Val.ELEM_CARAWILSON, "WILSON")
	};
}
