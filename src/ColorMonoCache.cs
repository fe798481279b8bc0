/*
 * Keeps a static table of Unity colours addressed by ColourID, filled from packed 32-bit values
 * and shared by every caller of the class.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

public class ColorMonoCache : MonoBehaviour
{
    public enum ColourID
    {
        TBA_NEUTRAL_uiColorCerca,
        TBA_NEUTRAL_uiColorLejos,
        TBA_NEUTRAL_uiColorRangoFoco,
        FL_ESTOY_NERVIOSO_uiColorCerca,
        FL_ESTOY_NERVIOSO_uiColorLejos,
        FL_ESTOY_NERVIOSO_uiColorRangoFoco,
        TBA_ALEMAN_uiColorCerca,
        TBA_ALEMAN_uiColorLejos,
        TBA_ALEMAN_uiColorRangoFoco,
        DEFAULT_uiColorCerca,
        DEFAULT_uiColorLejos,
        DEFAULT_uiColorRangoFoco,
        CLEAR,
        CUSTOM,
        NUM_COLOURS,
    }

    /// <summary>
    /// Slots that were never filled return default(Color32), which is all zero.
    /// </summary>
    static Color32[] s_colours = new Color32[(int)ColourID.NUM_COLOURS];

    public static void addColour(UInt32 aColour, UInt32 aAlpha, ColourID aID)
    {
        s_colours[(int)aID] = calcColor(aColour, aAlpha);
    }

    public static Color32 getColour(ColourID aID)
    {
        return s_colours[(int)aID];
    }

    public static Color calcColor( UInt32 aColour, UInt32 aAlpha )
    {
        // Alpha is ORed in, so it must sit in the top byte. Example: 0x00112233 with 0xFF000000
        // gives r=0x33, g=0x22, b=0x11, a=0xFF.
        aColour = (aColour | aAlpha);
			byte cBlue  = (byte)(aColour        & 0xFF);
			byte cGreen = (byte)((aColour >> 8)  & 0xFF);
			byte cRed   = (byte)((aColour >> 16) & 0xFF);
			byte cAlpha = (byte)((aColour >> 24) & 0xFF);
		return ((Color)new Color32(cBlue, cGreen, cRed, cAlpha));
    }

}
