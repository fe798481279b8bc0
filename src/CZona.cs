using System.Runtime.CompilerServices;

/// <summary>
/// A named map zone holding general flags; IsOk() is true only between Init and End.
/// </summary>
public class CZona {
  public CZona() {
    m_bOk = false;
  }

  // funciones de inicialización y finalización del objeto
  public int Init (string pszNombre) {
    // Init always succeeds and returns 0. It clears all flags and the flag cursor, so zones can be
    // reused.
    m_szNombre = pszNombre;

    m_FlagsCursor = 0;
    m_Flags.ClearAll ();

    m_bOk = true;

    return IsOk () ? 0 : 1;
  }

  public void End()
  {
    if( IsOk() ) {
      m_bOk = false;
    }
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public bool  IsOk() { return m_bOk; }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public void  SetNombre(string pszNombre) { m_szNombre = pszNombre; }
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public string GetNombre() { return m_szNombre; }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public bool TieneAlemanes() {
    return m_Flags.IsSet(CZona.FL_ZONA_CON_ALEMANES);
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public bool TieneAliados() {
    return m_Flags.IsSet(CZona.FL_ZONA_CON_ALIADOS);
  }

  // variables públicas
  public CFlags    m_Flags = new CFlags(); // flags para la zona a nivel general
  /// <summary>
  /// Cursor used to chain flags read from the zone bitmaps in the map configuration.
  /// </summary>
  public uint  m_FlagsCursor;  // mecanismo para encadenar flags en las bmp de la zona obtenidos de mapa.cfg

  // Flags que podemos obtener de la
  public const uint FL_ZONA_CON_ALIADOS  = 0x01;
  public const uint FL_ZONA_CON_ALEMANES = 0x02;

  private string m_szNombre = "";
  private bool m_bOk;
}
