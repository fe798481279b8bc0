/*
 * Maps ally identifiers to their text tokens, English display names and the world creatures that
 * play them. A static table indexed by IdAliado.Val holds one token per slot.
 * InicializaTablaPunterosAliados fills its creature references from Globals.g_pMundo and stamps
 * each found creature with its id, and FinalizaTablaPunterosAliados clears them again. Lookups by
 * id, token or creature all read this shared table, so lookups by id return null until
 * initialization has run.
 */
using System.Collections.Generic;

public class TAliado
{
  public string pszToken;
  public CBicho pBicho;
}

public class IdAliado
{
  /// <summary>
  /// NUM_ALIADOS equals the length of s_Aliados, and GetPunteroAliadoPorId uses it as the exclusive
  /// upper bound, so ids from ID_CANTIDAD upward have no slot in the table.
  /// </summary>
  public const int NUM_ALIADOS = 12;

  public enum Val
  {
    ID_NULO        = 0,
    ID_COMANDO     = 1,
    ID_FRANCOTIRADOR= 2,
    ID_CONDUCTOR   = 3,
    ID_ARTIFICIERO = 4,
    ID_ESPIA       = 5,
    ID_LANCHERO    = 6,
    ID_NATACHA     = 7,
    ID_RATERO      = 8,
    ID_WHISKY      = 9,
    ID_WILSON      = 10,
    ID_CHUSMA      = 11,
    ID_CANTIDAD    = 12,
    ID_SKULL       = 13,
    ID_CURIE       = 14,
    ID_COMONDANTE_MERCENARIOS = 15,
    ID_ROYAEL      = 16,
    ID_PANCHO      = 17,
    ID_ESTEVE      = 18,
    ID_CAMALEON    = 19
  }

  /// <summary>
  /// Built lazily by the first call to GetIdAliadoPorToken and then kept for every later call.
  /// </summary>
  static Dictionary<string, IdAliado.Val> s_stringToIdLookup = null;

  /// <summary>
  /// Position in the array is the numeric id: entry 0 is the ID_NULO placeholder with a null token,
  /// and entries 1 to 11 hold the tokens in enum order.
  /// </summary>
  static TAliado[] s_Aliados = 
  {
    new TAliado() { pszToken = null, pBicho = null },
    new TAliado() { pszToken = "COMANDO", pBicho = null },
    new TAliado() { pszToken = "FRANCOTIRADOR", pBicho = null },
    new TAliado() { pszToken = "CONDUCTOR", pBicho = null },
    new TAliado() { pszToken = "ARTIFICIERO", pBicho = null },
    new TAliado() { pszToken = "ESPIA", pBicho = null },
    new TAliado() { pszToken = "LANCHERO", pBicho = null },
    new TAliado() { pszToken = "NATACHA", pBicho = null },
    new TAliado() { pszToken = "RATERO", pBicho = null },
    new TAliado() { pszToken = "WHISKY", pBicho = null },
    new TAliado() { pszToken = "WILSON", pBicho = null },
    new TAliado() { pszToken = "CHUSMA", pBicho = null },
  };

  public static string GetEnglishNameForAliadoID(IdAliado.Val id) 
  {
    // Ids without a case, such as ID_SKULL (13), return "Default".
    switch(id)
    {
      case Val.ID_NULO: return "NULL";
      case Val.ID_COMANDO: return "GreenBeret";
      case Val.ID_FRANCOTIRADOR: return "Sniper";
      case Val.ID_CONDUCTOR: return "Driver";
      case Val.ID_ARTIFICIERO: return "Sapper";
      case Val.ID_ESPIA: return "Spy";
      case Val.ID_LANCHERO: return "Diver";
      case Val.ID_NATACHA: return "Natasha";
      case Val.ID_RATERO: return "Thief";
      case Val.ID_WHISKY: return "Whiskey";
      case Val.ID_WILSON: return "Wilson";
      case Val.ID_CHUSMA: return "Ally";
      default: return  "Default";
    }
  }

  public static void InicializaTablaPunterosAliados()
  {
    // Clears every assigned slot before the world is queried again.
    FinalizaTablaPunterosAliados();

    s_Aliados[    (int)Val.ID_COMANDO].pBicho         = Globals.g_pMundo.GetBichoPorToken("COMANDO", false);
    s_Aliados[    (int)Val.ID_FRANCOTIRADOR].pBicho   = Globals.g_pMundo.GetBichoPorToken("FRANCOTIRADOR", false);
    s_Aliados[    (int)Val.ID_CONDUCTOR].pBicho       = Globals.g_pMundo.GetBichoPorToken("CONDUCTOR", false);
    s_Aliados[    (int)Val.ID_ARTIFICIERO].pBicho     = Globals.g_pMundo.GetBichoPorToken("ARTIFICIERO", false);
    s_Aliados[    (int)Val.ID_ESPIA].pBicho           = Globals.g_pMundo.GetBichoPorToken("ESPIA", false);
    s_Aliados[    (int)Val.ID_LANCHERO].pBicho        = Globals.g_pMundo.GetBichoPorToken("LANCHERO", false);
    s_Aliados[    (int)Val.ID_NATACHA].pBicho         = Globals.g_pMundo.GetBichoPorToken("NATACHA", false);
    s_Aliados[    (int)Val.ID_RATERO].pBicho          = Globals.g_pMundo.GetBichoPorToken("RATERO", false);
    s_Aliados[    (int)Val.ID_WHISKY].pBicho          = Globals.g_pMundo.GetBichoPorToken("WHISKY", false);
    s_Aliados[    (int)Val.ID_WILSON].pBicho          = Globals.g_pMundo.GetBichoPorToken("WILSON", false);

    // Writing the id back into each found creature is what GetIdAliadoPorBicho later returns.
    // Slots whose token was not found stay null and are skipped, and the loop covers indices 1 to
    // 11.
    for ( int i = 1; i < s_Aliados.Length; i++ ) 
    {
      if ( s_Aliados[i].pBicho != null ) 
      {
        s_Aliados[i].pBicho.idAliado = (Val)i;
      }
    }
  }

  public static void FinalizaTablaPunterosAliados()
  {
    s_Aliados[(int)Val.ID_COMANDO].pBicho       = null;
    s_Aliados[(int)Val.ID_FRANCOTIRADOR].pBicho = null;
    s_Aliados[(int)Val.ID_CONDUCTOR].pBicho     = null;
    s_Aliados[(int)Val.ID_ARTIFICIERO].pBicho   = null;
    s_Aliados[(int)Val.ID_ESPIA].pBicho         = null;
    s_Aliados[(int)Val.ID_LANCHERO].pBicho      = null;
    s_Aliados[(int)Val.ID_NATACHA].pBicho       = null;
    s_Aliados[(int)Val.ID_RATERO].pBicho        = null;
    s_Aliados[(int)Val.ID_WHISKY].pBicho        = null;
    s_Aliados[(int)Val.ID_WILSON].pBicho        = null;
  }

  public static CBicho GetPunteroAliadoPorId(IdAliado.Val Id)
  {
    int indice = (int)Id;
    // Only 1 to 11 index the table, so ID_NULO (0) and ID_SKULL (13) both give null rather than an
    // out-of-range access.
    if( indice<=0 || indice>=NUM_ALIADOS ) return null;

    return s_Aliados[indice].pBicho;
  }

  public static IdAliado.Val GetIdAliadoPorToken(string pszToken)
  {
    if (s_stringToIdLookup == null) 
    { 
      s_stringToIdLookup = new();
      for ( int i = 1; i < s_Aliados.Length; i++ ) 
      { 
        // Keys come from entries 1 to 11 only, so the null token of entry 0 is never added.
        s_stringToIdLookup.Add(s_Aliados[i].pszToken, (Val)i);
      }
    }

    Val Id;
    // The dictionary uses the default string comparison, which is case-sensitive, so "comando"
    // maps to ID_NULO while "COMANDO" maps to ID_COMANDO. A null token makes TryGetValue throw.
    if (!s_stringToIdLookup.TryGetValue(pszToken, out Id))
    {
      Id = Val.ID_NULO;
    }

    return Id;
  }

  public static IdAliado.Val GetIdAliadoPorBicho(CBicho pBicho)
  {
    // Returns the id stamped by InicializaTablaPunterosAliados. pBicho must not be null.
    return pBicho.idAliado;
  }
}
