/*
 * Maps action names to factory functions for CAccion and its subclasses. Each table entry pairs a
 * name with a constructor delegate and caches the runtime type of what that delegate builds.
 * InicializaTablaRegistroAccion fills every cached type at once, while CreaAccion fills only the
 * entry it uses. GetTipoAccion turns an object back into its name by matching that cached type. An
 * entry whose type is not yet cached gives null there.
 */
using Unity.Mathematics;

public class RegistroAccion
{
  public class TipoRegistroCAccion
  {
    public delegate CAccion ctorFuncionDelegate();

    public readonly string Nombre;
    public ctorFuncionDelegate ctorFuncion;
    /// <summary>
    /// This is null until an instance has been built through this entry.
    /// </summary>
    public System.Type VMT;

    public TipoRegistroCAccion( string aName, ctorFuncionDelegate aDelegate)
    {
      Nombre = aName;
      ctorFuncion = aDelegate;
    }
  }

  public static TipoRegistroCAccion[] TablaRegistroCAccion =
  {
    new TipoRegistroCAccion( "Accion", ConstructorCasteado_CAccion ),
    new TipoRegistroCAccion( "Ac_DejarPisadasLogicas", ConstructorCasteado_CAcDejarPisadasLogicas ),
    new TipoRegistroCAccion( "Ac_DejarPisadasGraficas", ConstructorCasteado_CAcDejarPisadasGraficas ),
  };

  /// <summary>
  /// Walks the table comparing names with Base.strcmp; returns null when no name matches.
  /// </summary>
  public static TipoRegistroCAccion GetRegistro_CAccion(string pszNombre)
  {
    for (int i = 0 ; i < TablaRegistroCAccion.Length ; i++) 
    {
      if (Base.strcmp(TablaRegistroCAccion[i].Nombre, pszNombre) == 0)
      {
        return TablaRegistroCAccion[i];
      }
    }
    return null;
  }

  public static CAccion CreaAccion(string pszNombre)
  {
    CAccion pObjeto = null;
    
    TipoRegistroCAccion pReg = GetRegistro_CAccion(pszNombre);
    if (pReg != null)
    {
      // Each call builds a new instance and refreshes the entry's cached type.
      pObjeto = pReg.ctorFuncion();

      pReg.VMT = pObjeto.GetType();
    }
    return pObjeto;
  }

  public static string GetTipoAccion(CAccion pObj)
  {
    // Si el objeto es nulo, retornas nulo.
    if (pObj != null)
    {
      int i;
      // The match must be on the exact type, so a subclass of a registered type is not matched.
      for (i = 0; i < TablaRegistroCAccion.Length; i++)
      {
        // Se compara el tipo registrado con el tipo del objeto
        if (TablaRegistroCAccion[i].VMT == pObj.GetType())
        {
          return TablaRegistroCAccion[i].Nombre;
        }
      }
    }
    return null;
  }

  public static string GetNombreAccion(uint iNum)
  {
    // The index follows the table's order; an index past the end gives null.
    if (iNum<TablaRegistroCAccion.Length)
      return(TablaRegistroCAccion[iNum].Nombre);
    return(null);
  }

  public static uint GetCantAccion()
  {
    return((uint)TablaRegistroCAccion.Length);
  }

  public static void InicializaTablaRegistroAccion()
  {
    for (uint i = 0; i < TablaRegistroCAccion.Length; i++)
    {
      // Builds one instance per entry, used only to record its type.
      CAccion pObj = TablaRegistroCAccion[i].ctorFuncion();
      TablaRegistroCAccion[i].VMT = pObj.GetType();
    }
  }

  ///////////
  // Métodos privados
  ///////////
  static CAccion Constructor_CAccion() { return new CAccion(); }
  /// <summary>
  /// These wrappers return CAccion so they fit ctorFuncionDelegate.
  /// </summary>
  static CAccion ConstructorCasteado_CAccion() { return Constructor_CAccion(); }

  static CAcDejarPisadasLogicas Constructor_CAcDejarPisadasLogicas() { return new CAcDejarPisadasLogicas(); }
  static CAccion ConstructorCasteado_CAcDejarPisadasLogicas() { return Constructor_CAcDejarPisadasLogicas(); }

static CAcDejarPisadasGraficas Constructor_CAcDejarPisadasGraficas() { return new CAcDejarPisadasGraficas(); }
  static CAccion ConstructorCasteado_CAcDejarPisadasGraficas() { return Constructor_CAcDejarPisadasGraficas(); }
}
