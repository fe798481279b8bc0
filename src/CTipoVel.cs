/*
 * Maps speed names from script text to CTipoVel.TTipo; any name other than VEL_NORMAL, VEL_RAPIDA
 * and VEL_TURBO gives VEL_NULA, which CEscalaRail replaces with the caller's default speed.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class CTipoVel
{
    public enum TTipo
    {
        VEL_NULA,
        VEL_NORMAL,
        VEL_RAPIDA,
        VEL_TURBO,
        VEL_CANTIDAD
    }

    public static CTipoVel.TTipo GetTipoVelPorStr(string pszTipoVel)
    {
        if (Base.stricmp("VEL_NORMAL", pszTipoVel) == 0)
        {
            return CTipoVel.TTipo.VEL_NORMAL;
        }
        if (Base.stricmp("VEL_RAPIDA", pszTipoVel) == 0)
        {
            return CTipoVel.TTipo.VEL_RAPIDA;
        }
        if (Base.stricmp("VEL_TURBO", pszTipoVel) == 0)
        {
            return CTipoVel.TTipo.VEL_TURBO;
        }
        return CTipoVel.TTipo.VEL_NULA;
    }
}
