/*
 * Gives a vector's normal by rotating it +90 degrees: (1,0) becomes (0,1).
 */
using UnityEngine;

public static class MapaDefs
{
    public static void HallaNormal(ref TVector2 pvDestino, TVector2 pvOrigen)
    {
        pvDestino.x = -pvOrigen.y;
        pvDestino.y = pvOrigen.x;
    }
}
