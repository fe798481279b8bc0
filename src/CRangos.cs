using UnityEngine;

public class TRango
{
  public TRangos uIdRango;			// Este dato no se utiliza, está para tenerlo un poco más claro el sistema.
  public uint uMedallasNecesarias;
  public uint uIdLiteral;			// Este dato no se utiliza, pero lo guardamos para tenerlo claro y cara a cara con el número del rango. Además es más fácil acceder a los literales.
}

public class Rangos
{
  /// <summary>
  /// Ordered by medals required, ascending; both lookups rely on this order and on there being
  /// exactly 11 entries.
  /// </summary>
  private static TRango[] g_aTablaRangos =
  {
    new TRango {uIdRango = TRangos.RANGO_INICIAL, uMedallasNecesarias = 0, uIdLiteral = Base.STR2FLI('R', '0', '0', '0')},
    new TRango {uIdRango = TRangos.RANGO_PRIMERO, uMedallasNecesarias = 3, uIdLiteral = Base.STR2FLI('R', '0', '0', '2')},
    new TRango {uIdRango = TRangos.RANGO_SEGUNDO, uMedallasNecesarias = 6, uIdLiteral = Base.STR2FLI('R', '0', '0', '3')},
    new TRango {uIdRango = TRangos.RANGO_TERCERO, uMedallasNecesarias = 10, uIdLiteral = Base.STR2FLI('R', '0', '0', '4')},
    new TRango {uIdRango = TRangos.RANGO_CUARTO, uMedallasNecesarias = 14, uIdLiteral = Base.STR2FLI('R', '0', '0', '5')},
    new TRango {uIdRango = TRangos.RANGO_QUINTO, uMedallasNecesarias = 19, uIdLiteral = Base.STR2FLI('R', '0', '0', '6')},
    new TRango {uIdRango = TRangos.RANGO_SEXTO, uMedallasNecesarias = 24, uIdLiteral = Base.STR2FLI('R', '0', '0', '7')},
    new TRango {uIdRango = TRangos.RANGO_SEPTIMO, uMedallasNecesarias = 29, uIdLiteral = Base.STR2FLI('R', '0', '0', '8')},
    new TRango {uIdRango = TRangos.RANGO_OCTAVO, uMedallasNecesarias = 35, uIdLiteral = Base.STR2FLI('R', '0', '0', '9')},
    new TRango {uIdRango = TRangos.RANGO_NOVENO, uMedallasNecesarias = 41, uIdLiteral = Base.STR2FLI('R', '0', '1', '0')},
    new TRango {uIdRango = TRangos.RANGO_DECIMO, uMedallasNecesarias = 48, uIdLiteral = Base.STR2FLI('R', '0', '1', '1')}
  };

  // Aquí el parámetro lo recibe como número de rango, pero la tabla g_aTablaRangos está ordenada por orden de méritos.
  //  Es decir, no puedo asegurar que en el array el rango idRango esté en la posición idRango. Por eso, busco el rango iterando.
  public static string GogeLiteralRango(uint uIdRango)
  {
    // Starts at 1, so an id matching only entry 0 or no entry at all falls back to entry 0's
    // literal.
    uint i = 1;

    while(i < 11 && (uint)g_aTablaRangos[i].uIdRango != uIdRango)
    {
      i++;
    }
    uint uIdLiteral = i < 11  ? g_aTablaRangos[i].uIdLiteral : g_aTablaRangos[0].uIdLiteral;

    return Globals.g_pGestorStrGlobal.FindString(uIdLiteral, false);
  }

  // Recibiendo el número de medallas devuelve el rango.
  public static TRangos CogeIdRangoPorMedallas(uint iMedallas)
  {
    // Starting at 1 means zero medals always gives the initial rank. Example: 12 medals pass 3, 6
    // and 10 and stop at 14, giving the rank at index 3; 48 or more gives the last rank.
    int i = 1;

    // Buscas a partir del rango 1 (primero). Si las medallas del jugador son superiores o iguales, ya ha llegado a ese rango, sigue la iteración
    while(i < 11 && iMedallas >= g_aTablaRangos[i].uMedallasNecesarias)
    {
      i++;
    }
    // Sacas el rango. Lo que te llevas. Que es el anterior a aquel en el que te has quedado parado.
    return g_aTablaRangos[i - 1].uIdRango;
  }
}
