//
// Clase miscons
//
public static class MiscConsolas
{
  /// <summary>
  /// Stick deflection must exceed this radius before any direction is read.
  /// </summary>
  public const float MIN_RADIO_MOVIMIENTO = 100f;
  public const float MIN_ANGULO_MOVIMIENTO_ARRIBA = 60f;
  public const float MAX_ANGULO_MOVIMIENTO_ARRIBA = 120f;
  /// <summary>
  /// The right sector wraps through 0, so its minimum is larger than its maximum. It is checked
  /// with OR instead of AND.
  /// </summary>
  public const float MIN_ANGULO_MOVIMIENTO_DERECHA = 300f;
  public const float MAX_ANGULO_MOVIMIENTO_DERECHA = 60f;
  public const float MIN_ANGULO_MOVIMIENTO_ABAJO = 240f;
  public const float MAX_ANGULO_MOVIMIENTO_ABAJO = 300f;
  public const float MIN_ANGULO_MOVIMIENTO_IZQUIERDA = 120f;
  public const float MAX_ANGULO_MOVIMIENTO_IZQUIERDA = 240f;

  /*
  ****************************************
  Entradilla: 
    * Ya sea hay cons ó no hay consola, getsubinterfaz siempre hay que mirar si es null
  ****************************************
  */
  public static CSubInterfaz Pri_GetSubInterfazSeleccionado()
  {
    return Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
  }


  /*
  ****************************************
  Entradilla: 
    * Ya sea hay cons ó no hay consola, getbicho siempre hay que mirar si es null
  ****************************************
  */
  public static CBicho Pri_GetBichoSeleccionado()
  {
    if (Globals.g_pJuego != null && Globals.g_pJuego.GetSupraInterfaz() != null && Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() != null)
    {
      // Only the exact type CSubInterfazMultiple returns the first selected bicho; subclasses fall
      // through to GetBicho.
      if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetType() == typeof(CSubInterfazMultiple))
      {
        return Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetListaBichosSeleccionados().GetPrimero();
      }
      else
      {
        return Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho();
      }
      
    }
    return null;
  }


  /*
  ****************************************
  Entradilla: 
    * Si no hay VentanaVisorMundo , devuelve null
  ****************************************
  */
  public static CVentanaVisorMundo Pri_GetVentanaVisorMundo()
  {
    CVentanaVisorMundo pVisorMundo = null;
    // Unlike Pri_GetBichoSeleccionado, this assumes g_pJuego is not null.
    CGestorVentanasVisor pGestorVentanas = Globals.g_pJuego.GetGestorVentanasVisor();
    if (pGestorVentanas != null)
    {
      pVisorMundo = pGestorVentanas.GetVisorMundoSeleccionado();
    }    
    return pVisorMundo;
  }


  /*
  ****************************************
  Entradilla: 
    * Comprueba si el Radio calculado es superior a un mínimo.
    * Por debajo del valor MIN_RADIO_MOVIMIENTO no se tendrá en cuenta el movimiento.
  ****************************************
  */
  public static bool CompruebaHaHabidoMovimientoJoystick(float fRadio)
  {
    if (fRadio > MIN_RADIO_MOVIMIENTO)
    {
      return true;
    }
    return false;
  }

  public static bool CompurebaHaHabidoMovimientoJoystickHaciaArriba(float fAngulo)
  {
    // The sector bounds are inclusive, so 60 and 120 count as up. The boundary angles 60, 120, 240
    // and 300 each match two directions.
    if (fAngulo >= MIN_ANGULO_MOVIMIENTO_ARRIBA && fAngulo <= MAX_ANGULO_MOVIMIENTO_ARRIBA)
    {
      return true;
    }
    return false;
  }

  public static bool CompurebaHaHabidoMovimientoJoystickHaciaIzquierda(float fAngulo)
  {
    if (fAngulo >= MIN_ANGULO_MOVIMIENTO_IZQUIERDA && fAngulo <= MAX_ANGULO_MOVIMIENTO_IZQUIERDA)
    {
      return true;
    }
    return false;
  }

  public static bool CompurebaHaHabidoMovimientoJoystickHaciaAbajo(float fAngulo)
  {
    if (fAngulo >= MIN_ANGULO_MOVIMIENTO_ABAJO && fAngulo <= MAX_ANGULO_MOVIMIENTO_ABAJO)
    {
      return true;
    }
    return false;
  }
  public static bool CompurebaHaHabidoMovimientoJoystickHaciaDerecha(float fAngulo)
  {
    if (fAngulo >= MIN_ANGULO_MOVIMIENTO_DERECHA || fAngulo <= MAX_ANGULO_MOVIMIENTO_DERECHA)
    {
      return true;
    }
    return false;
  }

  /*
  ****************************************
  IN:
    * pBicho: Bicho el cual queremos comprobar si puede o no puede desplazarse por el entorno.
  OUT:
    * True si puede desplazarse, false si no puede desplazarse. 
  NOTAS:
    * El bicho a tener en cuenta es El Bicho seleccionado de la SubInterfaz (todit unit) que hay en la Interfaz
      de Desplazamiento de la Consola.
  ****************************************
  */
  public static bool BichoPuedeDesplazarse(CBicho pBicho)
  {
    // A bicho looking through a window cannot move, and a null bicho counts as able to move.
    bool bPuedeDesplazarse = true;
    if (pBicho != null && pBicho.CompruebaEstaMirandoPorVentana())
    {
      bPuedeDesplazarse = false;
    }

    return bPuedeDesplazarse;
  }
}
