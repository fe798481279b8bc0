/*
 * Picks an alternate inventory sprite for a Colditz document item once, at Start, from the
 * document count in the item's special info. The value iDocs acts as a bit set: 1 is the book, 2
 * the ref and 4 the map. Sums of these pick the combined sprites, so 3 (1 plus 2) is the
 * ref-and-book sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColditzDocs : MonoBehaviour
{

    [SerializeField]
    private InventoryItemData data;

    [SerializeField]
    string docType;

    public Sprite colditzBook;
    public Sprite colditzRef;
    public Sprite colditzMap;
    public Sprite colditzRefBook;
    public Sprite colditzMapBook;
    public Sprite colditzMapRef;
    public Sprite colditzAll;

    // Use this for initialization
    void Start()
    {
        TInfoDocsColditz d = (TInfoDocsColditz)data.GetBicho().GetInfoEspecial();

        docType = ((TInfoDocsColditzFlags)(d.iDocs)).ToString();

        // Values outside 1 to 7, such as 0, match no case and leave m_altSprite as it was.
        switch (d.iDocs)
        {
            case 1:
                data.m_altSprite = colditzBook;
                break;

            case 2:
                data.m_altSprite = colditzRef;
                break;

            case 3:
                data.m_altSprite = colditzRefBook;
                break;

            case 4:
                data.m_altSprite = colditzMap;
                break;

            case 5:
                data.m_altSprite = colditzMapBook;
                break;

            case 6:
                data.m_altSprite = colditzMapRef;
                break;

            case 7:
                data.m_altSprite = colditzAll;
                break;
        }


        // setAltSprite runs only when a sprite is present, so an unassigned sprite field skips it.
        if (data.m_altSprite != null)
        {
            data.setAltSprite();
        }
    }

}
