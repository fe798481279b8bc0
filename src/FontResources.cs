/*
 * Loads the TextMeshPro button sprite set from Resources: the Xbox set when the PC controller is
 * an Xbox pad, the PS4 set otherwise. The scale string is appended to the name, so "2.0" loads
 * "ButtonSprites/XBOX_Scaled2.0".
 */
using UnityEngine;
using TMPro;

public class FontResources : MonoBehaviour {

    public static TMP_SpriteAsset getFontSpriteAsset(string aScaleAsString)
    {
        string lFilename = "";

        if (InputManager.Instance().m_pcController == InputManager.pcController.XBOX_PAD)
        {
            lFilename = "ButtonSprites/XBOX_Scaled" + aScaleAsString;
        }
        else
        {
            lFilename = "ButtonSprites/PS4_Scaled" + aScaleAsString;
        }

        return Resources.Load<TMP_SpriteAsset>(lFilename);
    }

}
