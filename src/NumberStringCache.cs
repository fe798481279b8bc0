/*
 * Caches decimal strings for 0 to 100 so that showing common numbers reuses strings. makeNumbers
 * must run before any in-range lookup, because the getters index the lists directly.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class NumberStringCache : MonoBehaviour
{
    private static List<string> s_number_stringsD1 = new List<string>(101);
    private static List<string> s_number_stringsD2 = new List<string>(101);

    public static void makeNumbers()
    {
        for (int i = 0; i < 101; ++i)
        {
            // D1 adds no padding (7 gives "7"), and D2 pads to two digits (7 gives "07", 100 stays
            // "100").
            s_number_stringsD1.Add(i.ToString("D" + 1));
            s_number_stringsD2.Add(i.ToString("D" + 2));
        }
    }

    /// <summary>
    /// Values outside 0 to 100, such as -3 or 250, are formatted fresh on each call.
    /// </summary>
    public static String getNumberD1(int aNumber)
    {
        if (aNumber >= 0 && aNumber <= 100)
            return s_number_stringsD1[aNumber];
        else
            return aNumber.ToString("D" + 1);
    }

    public static String getNumberD2(int aNumber)
    {
        if (aNumber >= 0 && aNumber <= 100)
            return s_number_stringsD2[aNumber];
        else
            return aNumber.ToString("D" + 1);
    }
}
