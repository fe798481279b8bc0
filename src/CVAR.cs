/*
 * Loads a text file of typed variable lines into a table and looks them up by name, ignoring case.
 * Init reads the file twice. The first pass counts the lines whose prefix, ignoring case, is INT,
 * FLOAT, BOOL or CADENA, and that count sets the array size. The file is then rewound and each
 * such line is parsed into a TVariable. Each getter scans the filled entries in file order and
 * returns the first match, or a fixed default when no name matches. If the file cannot be opened,
 * Init still returns 0 with an empty table.
 */
using System.Globalization;

public class CVAR
{
	public enum TipoVariable
	{
		TIPOFLOAT,
		TIPOINT,
		TIPOBOOL,
		TIPOCADENA
	}

	/// <summary>
	/// One slot per type. Only the slot that matches Tipo is filled, and RangoMin and RangoMax are
	/// set only for int and float variables.
	/// </summary>
	public class TDatos
	{
		public int iValor;
		public float fValor;
		public bool bValor;
		public string pszValor;
	}

	public class TVariable
	{
		public string pszName;
		public CVAR.TipoVariable Tipo;
		public CVAR.TDatos Valor = new CVAR.TDatos();
		public CVAR.TDatos RangoMin = new CVAR.TDatos();
		public CVAR.TDatos RangoMax = new CVAR.TDatos();

		public TVariable(string _pszName, int _iValor, int _iRangoMin, int _iRangoMax)
		{
			this.pszName = _pszName;
			this.Valor.iValor = _iValor;
			this.RangoMin.iValor = _iRangoMin;
			this.RangoMax.iValor = _iRangoMax;
			this.Tipo = CVAR.TipoVariable.TIPOINT;
		}

		public TVariable(string _pszName, float _fValor, float _fRangoMin, float _fRangoMax)
		{
			this.pszName = _pszName;
			this.Valor.fValor = _fValor;
			this.RangoMin.fValor = _fRangoMin;
			this.RangoMax.fValor = _fRangoMax;
			this.Tipo = CVAR.TipoVariable.TIPOFLOAT;
		}

		public TVariable(string _pszName, bool _bValor)
		{
			this.pszName = _pszName;
			this.Valor.bValor = _bValor;
			this.Tipo = CVAR.TipoVariable.TIPOBOOL;
		}

		public TVariable(string _pszName, string pszValor)
		{
			this.pszName = _pszName;
			this.Valor.pszValor = pszValor;
			this.Tipo = CVAR.TipoVariable.TIPOCADENA;
		}
	}

	/// <summary>
	/// Shared empty string that GetCadenaVal returns on a miss.
	/// </summary>
	private static string s_notFound = "";
	private bool m_bOk;
	private string m_pszFile;
	private CVAR.TVariable[] m_TablaVariables;
	/// <summary>
	/// Number of filled entries. It can be less than the table length when a CADENA line is
	/// skipped, leaving null slots at the end.
	/// </summary>
	private int m_iNumVariables;

	public CVAR()
	{
		m_bOk = false;
	}

	// pszFile lowcase
	public int Init(string pszFile)
	{
		int iResult = 0;

		End();

		BorraVars();

		m_pszFile = pszFile;

		CFichero pFichero = Globals.g_pSistemaFicheros.Open(pszFile, CSistemaFicheros.TTipoOpen.READ, true);
		if (pFichero != null)
		{
			string szBuffer = "";
			int iNumVarEnFichero = 0;

			while (!pFichero.Eof())
			{
				szBuffer = pFichero.ReadLn();

				// The four prefixes start with different letters, so a line is counted at most
				// once. A longer word such as INTEGER still counts as INT.
				if (Base.strnicmp(szBuffer, "INT", 3) == 0)
					iNumVarEnFichero++;
				if (Base.strnicmp(szBuffer, "FLOAT", 5) == 0)
					iNumVarEnFichero++;
				if (Base.strnicmp(szBuffer, "BOOL", 4) == 0)
					iNumVarEnFichero++;
				if (Base.strnicmp(szBuffer, "CADENA", 6) == 0)
					iNumVarEnFichero++;
			}

			// The rewind is required because the counting pass left the file at its end.
			pFichero.Seek(0, CFichero.TTipoSeek.SET);
			if (iNumVarEnFichero != 0)
			{
				m_TablaVariables = new CVAR.TVariable[iNumVarEnFichero];
				m_iNumVariables = 0;

				string pszVarName = "";

				while (!pFichero.Eof())
				{
					szBuffer = pFichero.ReadLn();

					if (Base.strnicmp(szBuffer, "INT", 3) == 0)
					{
						// Splits on spaces only, dropping empty entries, and expects keyword,
						// name, value, minimum, maximum. For example, "INT vidas 3 0 9" gives the
						// value 3 with a range of 0 to 9.
						string[] dummyStrings = szBuffer.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

						pszVarName = dummyStrings[1];
						int iValor = int.Parse(dummyStrings[2]);
						int rangomin = int.Parse(dummyStrings[3]);
						int rangomax = int.Parse(dummyStrings[4]);
						CVAR.TVariable voVariable = new CVAR.TVariable(pszVarName, iValor, rangomin, rangomax);
						m_TablaVariables[m_iNumVariables] = voVariable;
						m_iNumVariables++;
					}
					else if (Base.strnicmp(szBuffer, "FLOAT", 5) == 0)
					{
						string[] dummyStrings = szBuffer.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

						pszVarName = dummyStrings[1];
						// Parsed with the invariant culture, so the decimal separator is always a
						// dot, as in "FLOAT vel 1.5 0 10".
						float fValor = (float)double.Parse(dummyStrings[2], CultureInfo.InvariantCulture);
						float rangomin = (float)double.Parse(dummyStrings[3], CultureInfo.InvariantCulture);
						float rangomax = (float)double.Parse(dummyStrings[4], CultureInfo.InvariantCulture);
						CVAR.TVariable voVariable = new CVAR.TVariable(pszVarName, fValor, rangomin, rangomax);
						m_TablaVariables[m_iNumVariables] = voVariable;
						m_iNumVariables++;
					}
					else if (Base.strnicmp(szBuffer, "BOOL", 4) == 0)
					{
						bool bVal = false;
						string[] dummyStrings = szBuffer.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

						pszVarName = dummyStrings[1];
						// The value is true only when the third token equals TRUE ignoring case;
						// any other token gives false.
						if (Base.stricmp(dummyStrings[2], "TRUE") == 0)
							bVal = true;
						CVAR.TVariable voVariable = new CVAR.TVariable(pszVarName, bVal);
						m_TablaVariables[m_iNumVariables] = voVariable;
						m_iNumVariables++;
					}
					else if (Base.strnicmp(szBuffer, "CADENA", 6) == 0)
					{
						string[] dummyStrings = szBuffer.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

						pszVarName = dummyStrings[1];

						// The value is the rest of the line after the first occurrence of the
						// name, with leading spaces skipped and inner spaces kept. For example,
						// "CADENA titulo Hola mundo" gives "Hola mundo".
						int iVar = szBuffer.IndexOf(pszVarName);
						if (iVar > 0)
						{
							iVar += pszVarName.Length;
							while (iVar < szBuffer.Length && szBuffer[iVar] == ' ')
								iVar++;

							CVAR.TVariable voVariable = new CVAR.TVariable(pszVarName, szBuffer.Substring(iVar));

							m_TablaVariables[m_iNumVariables] = voVariable;
							m_iNumVariables++;
						}
					}
				}
			}

			Globals.g_pSistemaFicheros.Close(pFichero);
		}

		if (iResult == 0)
			m_bOk = true;
		else
			LiberaVars();


		if (!IsOk())
			return 1;

		return 0;
	}

	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return (m_bOk);
	}

	/// <summary>
	/// Returns -1 on a miss, which cannot be told apart from a stored -1. Tipo is not checked, so
	/// asking for a float variable returns its unused int slot, 0.
	/// </summary>
	public int GetIntVal(string _pszName)
	{
		int retVal = -1;
		bool bFind = false;

		for (int i = 0; i < m_iNumVariables && !bFind; ++i)
		{
			if (Base.stricmp(m_TablaVariables[i].pszName, _pszName) == 0)
			{
				retVal = m_TablaVariables[i].Valor.iValor;
				bFind = true;
			}
		}

		return retVal;
	}

	public float GetFloatVal(string _pszName)
	{
		// Returns -1.0f when no name matches.
		float retVal = -1.0f;
		bool bFind = false;

		for (int i = 0; i < m_iNumVariables && !bFind; ++i)
		{
			if (Base.stricmp(m_TablaVariables[i].pszName, _pszName) == 0)
			{
				retVal = m_TablaVariables[i].Valor.fValor;
				bFind = true;
			}
		}

		return retVal;
	}

	public bool GetBoolVal(string _pszName)
	{
		// Returns false when no name matches.
		bool retVal = false;
		bool bFind = false;

		for (int i = 0; i < m_iNumVariables && !bFind; ++i)
		{
			if (Base.stricmp(m_TablaVariables[i].pszName, _pszName) == 0)
			{
				retVal = m_TablaVariables[i].Valor.bValor;
				bFind = true;
			}
		}

		return retVal;
	}

	public string GetCadenaVal(string _pszName)
	{
		for (int i = 0; i < m_iNumVariables; ++i)
			if (Base.stricmp(m_TablaVariables[i].pszName, _pszName) == 0)
				return m_TablaVariables[i].Valor.pszValor;
		return s_notFound;
	}

	protected CVAR.TVariable GetInfoVal(string _pszName)
	{
		// Returns null when the name is absent; with duplicate names the earliest line wins.
		CVAR.TVariable retVal = null;
		bool bFind = false;

		for (int i = 0; i < m_iNumVariables && !bFind; ++i)
		{
			if (Base.stricmp(m_TablaVariables[i].pszName, _pszName) == 0)
			{
				retVal = m_TablaVariables[i];
				bFind = true;
			}
		}

		return retVal;
	}

	// WARNING!:NO HAY QUE UTILIZAR ESTE TIPO DE ACCESO!! ES SOLO PARA TEMERIDADES DE ACCESO INDEXADO!!! PROVISIONAL
	protected CVAR.TVariable GetInfoVal(int iIndice)
	{
		// Returns null before any table exists. Slots at or beyond GetNumVar() can still be null.
		if (m_TablaVariables == null)
			return null;
		return m_TablaVariables[iIndice];
	}

	// WARNING!:NO HAY QUE UTILIZAR ESTE TIPO DE ACCESO!! ES SOLO PARA TEMERIDADES DE ACCESO INDEXADO!!! PROVISIONAL
	protected int GetNumVar()
	{
		return m_iNumVariables;
	}


	private void BorraVars()
	{
		m_TablaVariables = null;
		// m_iNumVariables,m_bOk no es preciso
		m_pszFile = "";
	}

	private void LiberaVars()
	{
		m_TablaVariables = null;
		m_iNumVariables = 0;
		// m_bOk no es preciso
		m_pszFile = "";
	}
}
