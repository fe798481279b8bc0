/*
 * Data holder pairing a boolean flag with a 2D direction.
 */
using UnityEngine;

/// <MB Terreno de carreteras>
public class TInfoMakeSecAng
{
    public bool bTrasAlgunTramo;

    public TVector2 vec2DireccionAvance;

    public TInfoMakeSecAng()
    {
        // Only the flag is initialised here.
        bTrasAlgunTramo = false;
    }
}
