/*
 * Every 15th frame, shows exteriorSprite when the selected world viewer's scenario is 2D and
 * interiorSprite otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUD_InteriorExteriorSwitch : MonoBehaviour
{
    public Image theImage;
    public Sprite interiorSprite;
    public Sprite exteriorSprite;

    // Update is called once per frame
    void Update()
    {
        // At 60 frames per second, this check runs four times a second.
        if (Time.frameCount % 15 == 0) 
        {
            CVentanaVisorMundo pVentActiva = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
            theImage.sprite = pVentActiva.GetDescEscenario().Is2D() ? exteriorSprite : interiorSprite;
        }
    }
}
