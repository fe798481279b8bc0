using UnityEngine;

/// <summary>
/// Node of a rail system; outgoing edges are held in an array whose valid length is
/// uNumAristasSalientes.
/// </summary>
public class TRailNodo
{
  // Id del Nodo\n
  public uint uId;			// 4Bytes	
  // Escenario propietario del nodo\n
  public uint uEscenario;
  // SistemaRailes propietario del nodo.\n
  public CSistemaRailes pSistemaRailes;
  // Posición en mundo de world del vivi base tomada del pivot del mismo. Este método deberá colocar los railes con respecto a las dimensiones del vivi para alinearlo correctamente con el mesh del prefab.\n
  public TVector3 vec3Pos;
  //Número de aristas\n
  public uint uNumAristasSalientes;
  // Array de aristas salientes, no debe superar, por lo tanto, la constante TAM_MAX_VIVIRAILES_BASE\n
  public TRailArista[] ppAristasSalientes;	

  public TRailNodo()
  {
    pSistemaRailes = null;
    ppAristasSalientes = null;
  }

}
