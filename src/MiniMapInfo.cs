/*
 * Maps mission names to minimap data. Both getters compare the current mission name with
 * Enum.GetNames and use the matching index, cast back to Levels, as the dictionary key. This
 * relies on the enum's default sequential values. An unknown mission yields Vector2.zero, which
 * leaves MiniMap's mapSize at zero and stops its markers from being placed.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniMapInfo
{
    /// <summary>
    /// Member names must equal mission strings exactly. A member with no entry in minimapLevelData
    /// makes the dictionary indexer throw when that mission is played.
    /// </summary>
    public enum Levels
    {
        TU01,
        TU02,
        TU01A,
        TU04,
        TU01J,
        TU03,
        SB_NOCTURNA,
        SB,
        HL,
        BU,
        KW,
        IS,
        PT,
        RY,
        CZ,
        PA,
        TU05
    }
    /// <summary>
    /// minimapCentre becomes spawnTransform's local position, and the larger side of
    /// viewZeroMapSize becomes MiniMap's mapSize. TU01, TU01A and TU01J share the same values.
    /// </summary>
    public static Dictionary<Levels, MiniMapData> minimapLevelData = new Dictionary<Levels, MiniMapData>()
    {
        //LEVEL 1
        {Levels.TU01, new MiniMapData() {minimapCentre = new Vector2(-.53f, .56f), viewZeroMapSize = new Vector2(63.8f, 69.9f)}},
        //LEVEL 2
        {Levels.TU02, new MiniMapData() {minimapCentre = new Vector2(.01f, .38f), viewZeroMapSize = new Vector2(108.8f, 64)}},
        //LEVEL 3
        {Levels.TU01A, new MiniMapData() {minimapCentre = new Vector2(-.53f, .56f), viewZeroMapSize = new Vector2(63.8f, 69.9f)}},
        //LEVEL 4-1
        {Levels.TU04, new MiniMapData() {minimapCentre = new Vector2(.43f,-1.05f), viewZeroMapSize = new Vector2(105,128.1f)}},
        //LEVEL 4-2
        {Levels.TU01J, new MiniMapData() {minimapCentre = new Vector2(-.53f, .56f), viewZeroMapSize = new Vector2(63.8f, 69.9f)}},
        // LEVEL 5 
        {Levels.TU03, new MiniMapData() {minimapCentre = new Vector2(-.03f, .39f), viewZeroMapSize = new Vector2(93.8f, 93.2f)}},
        //LEVEL 6
        {Levels.SB_NOCTURNA, new MiniMapData() { minimapCentre = new Vector2(2.16f,1.91f), viewZeroMapSize = new Vector2(202.5f, 180.5f)}},
        //LEVEL 7
        {Levels.SB, new MiniMapData() { minimapCentre = new Vector2(1.73f,-.15f), viewZeroMapSize = new Vector2(225, 262)}},
        //LEVEL 8
        {Levels.HL, new MiniMapData() { minimapCentre = new Vector2(1.73f,0.04f), viewZeroMapSize = new Vector2(228.8f, 180.5f)}},
        //LEVEL 9
        {Levels.BU, new MiniMapData() { minimapCentre = new Vector2(0.81f,-1.19f), viewZeroMapSize = new Vector2(210f, 186.3f)}},
        //LEVEL 10
        {Levels.KW, new MiniMapData() { minimapCentre = new Vector2(2.12f,-.52f), viewZeroMapSize = new Vector2(247.6f, 180.5f)}},
        //LEVEL 11
        {Levels.IS, new MiniMapData() { minimapCentre = new Vector2(.42f,-1.65f), viewZeroMapSize = new Vector2(303.8f, 256.2f)}},
        //LEVEL 12
        {Levels.PT, new MiniMapData() { minimapCentre = new Vector2(0.13f,-1.19f), viewZeroMapSize = new Vector2(247.6f, 215.5f)}},
        //LEVEL 13
        {Levels.RY, new MiniMapData() { minimapCentre = new Vector2(-3.31f,.65f), viewZeroMapSize = new Vector2(161.3f, 168.9f)}},
        //LEVEL 14
        {Levels.CZ, new MiniMapData() { minimapCentre = new Vector2(1.71f,0.39f), viewZeroMapSize = new Vector2(247.6f, 262.1f)}},
        //LEVEL 15
        {Levels.PA, new MiniMapData() { minimapCentre = new Vector2(3.89f,-2.34f), viewZeroMapSize = new Vector2(322.6f, 314.5f)}},
        //LEVEL 16
        {Levels.TU05, new MiniMapData() { minimapCentre = new Vector2(.35f,-.85f), viewZeroMapSize = new Vector2(41.3f, 128.1f)}},
    };

    /// <summary>
    /// Scans every name without breaking early; enum names are unique, so at most one matches.
    /// </summary>
    public static Vector2 GetCurrentMapSize()
    {
        string[] values = System.Enum.GetNames(typeof(Levels));
        Vector2 mapSize = Vector2.zero;
        for (int i = 0; i < values.Length; i++)
        {
            if (Globals.g_pGlobalInfo.GetMision() == values[i])
            {
                mapSize = minimapLevelData[(Levels)i].viewZeroMapSize;
            }

        }
        return mapSize;
    }

    /// <summary>
    /// Same lookup as GetCurrentMapSize, returning the centre offset instead.
    /// </summary>
    public static Vector2 GetCurrentMiniMapCentre()
    {
        string[] values = System.Enum.GetNames(typeof(Levels));
        Vector2 mapCentre = Vector2.zero;
        for (int i = 0; i < values.Length; i++)
        {
            if (Globals.g_pGlobalInfo.GetMision() == values[i])
            {
                mapCentre = minimapLevelData[(Levels)i].minimapCentre;
            }

        }
        return mapCentre;
    }
}
