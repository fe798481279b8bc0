using UnityEngine;

public class TRailArista
{
  // Arista tipo Line o Bezier\n
  public TTipoArista enmTipoArista;   
  // Identif\n
  public uint uId;
  // Identif de grupo, solo campo valido si es maniobrable/a\n
  public uint uIdGrupo;
  // Si es maniobrable\n
  public bool bEsDeManiobra;				
   // Nodo de referencia 0\n
  public TRailNodo pNodo0;
  // Id del Nodo de referencia 0, sólo para carga\n
  public uint uNodo0Id;
  // Nodo de referencia 1\n
  public TRailNodo pNodo1;
  // Id del Nodo de referencia 1, sólo para carga\n
  public uint uNodo1Id;
  // Esta variable guarda la componente z de la posición relativa al nodo n0 de referencia del vector de control P2 si la estructura es de tipo CURVA_BEZIER2D, o R1 de tipo CURVA_BEZIER3D\n
  public TVector2 vec2VecControlR1;
  // Esta variable guarda la componente z de la posición relativa al nodo n1 de referencia de los vectores de control P3 si la estructura es de tipo CURVA_BEZIER2D, o R4 de tipo CURVA_BEZIER3D\n
  public TVector2 vec2VecControlR4;
  // Guarda el tamaño de la arista. Cuanto más pequeño y preciso sea, requerirá más recursos de cálculo a la hora de trabajar con la curva\n
  public float fLen;
  // Número de visita de la arista cuando fue visitada para recorrer el sistema en sentido positivo
  public uint m_uNumeroVisita_SentidoDefecto;
  // Número de visita de la arista cuando fue visitada para recorrer el sistema en sentido negativo
  public uint m_uNumeroVisita_SentidoContrario;
  // Estado de la arista. Si está activa o no
  public bool bActiva;
  public TRailArista()
  {
    // All bits set marks an id or group id that has not been assigned.
    uId = 0xffffffff;
    uIdGrupo = 0xffffffff;
    bEsDeManiobra = false;
    pNodo0 = null;
    pNodo1 = null;
    m_uNumeroVisita_SentidoDefecto = 0;
    m_uNumeroVisita_SentidoContrario = 0;
    bActiva = true;
  }

  /// <summary>
  /// Visits are marked by stamping the rail system's current visit number rather than clearing
  /// flags, so every edge counts as unvisited again when that number changes. Each direction is
  /// tracked on its own.
  /// </summary>
  public void SetVisitada(bool bSentidoDefecto)
  {
    // An edge without node 0 or a rail system is never marked, and EstaVisitada returns false for
    // it.
    if(pNodo0 != null && pNodo0.pSistemaRailes != null)
    {
    if(bSentidoDefecto)
    {
      m_uNumeroVisita_SentidoDefecto = pNodo0.pSistemaRailes.GetNumVisitaAristas();
    }
    else
    {
      m_uNumeroVisita_SentidoContrario = pNodo0.pSistemaRailes.GetNumVisitaAristas();
    }
  }
    
  }

  public bool EstaVisitada(bool bSentidoDefecto)
  {
    bool bVisited = false;
    if(pNodo0 != null && pNodo0.pSistemaRailes != null)
    {
    if(bSentidoDefecto)
    {
      bVisited = (m_uNumeroVisita_SentidoDefecto == pNodo0.pSistemaRailes.GetNumVisitaAristas());
    }
    else
    {
      bVisited = (m_uNumeroVisita_SentidoContrario == pNodo0.pSistemaRailes.GetNumVisitaAristas());
    }
    }
    return bVisited;
  }

  public bool EsDeManiobras()
  {
    return bEsDeManiobra;
  }
}
