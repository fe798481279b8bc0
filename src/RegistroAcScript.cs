/*
 * Creates script action objects of nine kinds by name, using a fixed table in which each entry
 * pairs a name with a factory delegate that returns the base type CAcScript. CreaAcScript looks up
 * an entry by name, runs its factory and stores the new object's runtime type in that entry's VMT.
 * GetTipoAcScript maps the other way, from an object's type back to its name. It finds only
 * entries whose VMT has already been filled, either by InicializaTablaRegistroAcScript or by an
 * earlier CreaAcScript call for that name.
 */
using UnityEngine;

public class RegistroAcScript
{
	public class TipoRegistroCAcScript
	{
		public delegate CAcScript ctorFuncionDelegate();

		public readonly string Nombre;

		public ctorFuncionDelegate ctorFuncion;

		/// <summary>
		/// Stays null until the entry's factory has run once; GetTipoAcScript compares it to the
		/// exact runtime type, so an instance of a subclass does not match.
		/// </summary>
		public System.Type VMT;

		public TipoRegistroCAcScript(string aName, ctorFuncionDelegate aDelegate)
		{
			Nombre = aName;
			ctorFuncion = aDelegate;
		}
	}

	/// <summary>
	/// The order of entries fixes the index that GetNombreAcScript and GetCantAcScript expose, so
	/// inserting an entry shifts the index of every entry after it.
	/// </summary>
	public static TipoRegistroCAcScript[] TablaRegistroCAcScript = new TipoRegistroCAcScript[9]
	{
		new TipoRegistroCAcScript("ASGoTo", ConstructorCasteado_CASGoto),
		new TipoRegistroCAcScript("ASUsarEscala", ConstructorCasteado_CASUsarEscala),
		new TipoRegistroCAcScript("ASUsarTransfer", ConstructorCasteado_CASUsarTransfer),
		new TipoRegistroCAcScript("ASCambiarPostura", ConstructorCasteado_CASCambiarPostura),
		new TipoRegistroCAcScript("ASGuia", ConstructorCasteado_CASGuia),
		new TipoRegistroCAcScript("ASUsarRadio", ConstructorCasteado_CASUsarRadio),
		new TipoRegistroCAcScript("ASAbrirPuertaInterior", ConstructorCasteado_CASAbrirPuertaInterior),
		new TipoRegistroCAcScript("ASEntrarEnVehiculo", ConstructorCasteado_CASEntrarEnVehiculo),
		new TipoRegistroCAcScript("ASActuarSobre", ConstructorCasteado_CASActuarSobre)
	};

	/// <summary>
	/// Scans the table linearly and returns the first entry for which Base.strcmp gives 0, or null
	/// when no name matches.
	/// </summary>
	public static TipoRegistroCAcScript GetRegistro_CAcScript(string pszNombre)
	{
		for (uint i = 0u; i < TablaRegistroCAcScript.Length; i++)
		{
			if (Base.strcmp(TablaRegistroCAcScript[i].Nombre, pszNombre) == 0)
			{
				return TablaRegistroCAcScript[i];
			}
		}
		return null;
	}

	public static CAcScript CreaAcScript(string pszNombre)
	{
		CAcScript cAcScript = null;
		TipoRegistroCAcScript registro_CAcScript = GetRegistro_CAcScript(pszNombre);
		// An unknown name skips creation, so callers get null rather than an exception.
		if (registro_CAcScript != null)
		{
			cAcScript = registro_CAcScript.ctorFuncion();
			// Each call sets VMT again, to the same type every time, because each factory always
			// builds one fixed class.
			registro_CAcScript.VMT = cAcScript.GetType();
		}
		return cAcScript;
	}

	public static string GetTipoAcScript(CAcScript pObj)
	{
		// GetType throws on a null pObj, so callers must pass an object.
		System.Type recibidoTipo = pObj.GetType();
		for (uint i = 0u; i < TablaRegistroCAcScript.Length; i++)
		{
			if (TablaRegistroCAcScript[i].VMT == recibidoTipo)
			{
				return TablaRegistroCAcScript[i].Nombre;
			}
		}
		return null;
	}

	public static string GetNombreAcScript(uint iNum)
	{
		// Indices 0 to 8 are valid; for example 8 returns "ASActuarSobre", while 9 or any higher
		// index returns null.
		if (iNum < TablaRegistroCAcScript.Length)
		{
			return TablaRegistroCAcScript[iNum].Nombre;
		}
		return null;
	}

	public static uint GetCantAcScript()
	{
		return (uint)TablaRegistroCAcScript.Length;
	}

	private static CASGoto Constructor_CASGoto()
	{
		return new CASGoto();
	}

	/// <summary>
	/// Returns the base type so that it fits ctorFuncionDelegate; the ASGoTo table entry uses it.
	/// </summary>
	private static CAcScript ConstructorCasteado_CASGoto()
	{
		return new CASGoto();
	}

	private static CASUsarEscala Constructor_CASUsarEscala()
	{
		return new CASUsarEscala();
	}

	private static CAcScript ConstructorCasteado_CASUsarEscala()
	{
		return new CASUsarEscala();
	}

	private static CASUsarTransfer Constructor_CASUsarTransfer()
	{
		return new CASUsarTransfer();
	}

	private static CAcScript ConstructorCasteado_CASUsarTransfer()
	{
		return new CASUsarTransfer();
	}

	private static CASCambiarPostura Constructor_CASCambiarPostura()
	{
		return new CASCambiarPostura();
	}

	private static CAcScript ConstructorCasteado_CASCambiarPostura()
	{
		return new CASCambiarPostura();
	}

	private static CASGuia Constructor_CASGuia()
	{
		return new CASGuia();
	}

	private static CAcScript ConstructorCasteado_CASGuia()
	{
		return new CASGuia();
	}

	private static CASUsarRadio Constructor_CASUsarRadio()
	{
		return new CASUsarRadio();
	}

	private static CAcScript ConstructorCasteado_CASUsarRadio()
	{
		return new CASUsarRadio();
	}

	private static CASAbrirPuertaInterior Constructor_CASAbrirPuertaInterior()
	{
		return new CASAbrirPuertaInterior();
	}

	private static CAcScript ConstructorCasteado_CASAbrirPuertaInterior()
	{
		return new CASAbrirPuertaInterior();
	}

	private static CASEntrarEnVehiculo Constructor_CASEntrarEnVehiculo()
	{
		return new CASEntrarEnVehiculo();
	}

	private static CAcScript ConstructorCasteado_CASEntrarEnVehiculo()
	{
		return new CASEntrarEnVehiculo();
	}

	private static CASActuarSobre Constructor_CASActuarSobre()
	{
		return new CASActuarSobre();
	}

	private static CAcScript ConstructorCasteado_CASActuarSobre()
	{
		return new CASActuarSobre();
	}

	/// <summary>
	/// Builds one throwaway instance per entry only to record its type, so that GetTipoAcScript can
	/// resolve names before any CreaAcScript call.
	/// </summary>
	public static void InicializaTablaRegistroAcScript()
	{
		for (uint i = 0u; i < TablaRegistroCAcScript.Length; i++)
		{
			CAcScript cAcScript = TablaRegistroCAcScript[i].ctorFuncion();
			TablaRegistroCAcScript[i].VMT = cAcScript.GetType();
		}
	}
}
