///////////////////////////////////////////////////////////////////////////////
//
// CPoke
//
// NOTA: No es capaz de detectar repetición. Para eso funciona mucho mejor
// el GetKeyDown.
//
///////////////////////////////////////////////////////////////////////////////
public class CPoke
{
  protected int m_iPos;
  protected string m_szCadena = "";

//-----------------------------------------------------------------------------
// CPoke
//-------
  public CPoke(string pszCadena)
  {
    m_szCadena = pszCadena;
    m_iPos = 0;
  }

//-----------------------------------------------------------------------------
// Process
//---------
  public bool ProcessKey(char cTecla) {
    // Procesa el Key metido. Si el tamaño de la cadena es 0 no hace nada...
    if(m_iPos < m_szCadena.Length) {
      // On a wrong key the match restarts, and that key may itself start a new match. Fed "AAB"
      // for "AB", the second A keeps the position at 1, then B completes the match.
      if(m_szCadena[m_iPos] == cTecla) {
        m_iPos++;
      } else {
        // Resetea la entrada.
        m_iPos = 0;
        // Ahora miramos si la tecla pulsada es la primera.
        if(m_szCadena[m_iPos] == cTecla) {
          m_iPos++;
        }      
      }
    }
    
    // Once the match is complete the position stays at the end, so every later call returns true.
    // An empty sequence is always true.
    return m_iPos >= m_szCadena.Length;
  }
}
