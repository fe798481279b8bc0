/*
 * Shows a cancel icon in a RawImage using the cursor texture fetched for a bitmap name, and hides
 * that image when the name is the plain arrow cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CancelActionsIcons : MonoBehaviour {
    public RawImage cancelImage;
    
    public string name;

    private CCursoresGraficos m_pTablaCursoresGraficos;
    private CSubInterfaz pSub;
    private CGestorAplicacion pGest;
    private CursorGrafico.Val m_CursorGrafico;

    // Start is called before the first frame update
    void Start()
    {
        pGest = Globals.g_pGestorAplicacion;

    }

    // Update is called once per frame
    void Update()
    {
     
    }

    public void SetCursor(string aBitmapName)
    {
        Texture2D tex = GameCursor.GetCursorTexture(aBitmapName);
		// Only the two arrow names, "Flecha" and "Arrow", hide the icon. Any other name shows the
		// image with whatever texture the lookup returned.
		if (aBitmapName != "Flecha" && aBitmapName != "Arrow") {
			cancelImage.texture = tex;
			cancelImage.gameObject.SetActive(true);
		} else {
			cancelImage.gameObject.SetActive(false);
		}
    }
}
