/*
 * Maps a game data path to a project asset path, unless an override is listed for it.
 */
using System.Collections.Generic;
using UnityEngine;


public class AssetFromFile 
{
  
    // New scripting mode
    private static Dictionary<string, string> m_remapAssetDictionary = new Dictionary<string, string>()
                                                                    {
                                                                        { "DATA\\MISIONES\\EXAMPLE_TEST.DAT", "OVERRIDE_FILE.DAT" }
                                                                    };


    public static string findAsset(string aString)
    {
        aString = aString.ToUpperInvariant();

        string lOverride;
        // The lookup runs after uppercasing, so keys must be uppercase with backslashes; an
        // override comes back as is, without the "Assets/" prefix.
        if (m_remapAssetDictionary.TryGetValue(aString, out lOverride))
        {
            return lOverride;
        }

        aString = aString.Replace("\\", "/");
        aString = "Assets/" + aString;
        // Example: "data\misiones\x.abi" becomes "Assets/DATA/MISIONES/X.FBX".
        aString = aString.Replace(".ABI", ".FBX");

        return aString;
    }
}
