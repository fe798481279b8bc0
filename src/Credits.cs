using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class Credits : MonoBehaviour
{
    //This script will take the key's of the credits and parse them into individual text boxes to be displayed in the scroll window
    public List<string> keyList = new List<string>();
    public GameObject m_creditSlot = null;
    public ScrollRect scrollRect;
    public Transform spawnParent;
    public Button backButton;

    // Use this for initialization
    void Start()
    {
        // Drops the first term as the category entry and the last as credits_end. At least two
        // terms must exist, or RemoveAt throws.
        keyList = I2.Loc.LocalizationManager.GetTermsList("Credits");
        keyList.RemoveAt(0);   //remove the term category from the list

        for (int i = 0; i < keyList.Count; i++)
        {
            //isloate the key from the term category
            keyList[i] = keyList[i].Replace("Credits/", string.Empty);
        }
        //remove the credits_end term
        keyList.RemoveAt(keyList.Count - 1);

        //now put in the blanks at the start of the scroll list
        for (int i = 0; i < 6; i++)
        {
            // Padding slots switch on every child as stored in the prefab, so the list starts and
            // ends with six filler rows.
            GameObject creditSlot = GameObject.Instantiate(m_creditSlot, spawnParent);
            for (int ii = 0; ii < creditSlot.transform.childCount; ii++)
            { creditSlot.transform.GetChild(ii).gameObject.SetActive(true); }
        }


        //now go through the list of terms and make the changes where required
        GameObject temp = null;
        for (int i = 0; i < keyList.Count; i++)
        {
            // GROUP keys fill child 0 and TITLE keys child 1 of a new slot; any other key appends
            // a line to child 2 of the latest slot. For GROUP_A, TITLE_B, N1, N2 this gives two
            // slots, the second listing N1 and N2.
            if (keyList[i].Contains("GROUP"))
            {
                temp = GameObject.Instantiate(m_creditSlot, spawnParent);
                temp.name = "CreditSlot_" + i.ToString();
                Text tText = temp.transform.GetChild(0).GetComponent<Text>();
                tText.text = I2.Loc.LocalizationManager.GetTranslation("Credits/" + keyList[i]);
                tText.gameObject.SetActive(true);
            }
            if (keyList[i].Contains("TITLE"))
            {
                temp = GameObject.Instantiate(m_creditSlot, spawnParent);
                temp.name = "CreditSlot_" + i.ToString();
                Text tText = temp.transform.GetChild(1).GetComponent<Text>();
                tText.text = I2.Loc.LocalizationManager.GetTranslation("Credits/" + keyList[i]);
                tText.gameObject.SetActive(true);
            }
            else if (!keyList[i].Contains("GROUP"))
            {
                Text tText = temp.transform.GetChild(2).GetComponent<Text>();
                tText.text = tText.text + I2.Loc.LocalizationManager.GetTranslation("Credits/" + keyList[i]) + "\n";
                tText.gameObject.SetActive(true);

            } 
        }

        //now put in the blanks at the end of the scorll list
        for (int i = 0; i < 6; i++)
        {
            GameObject creditSlot = GameObject.Instantiate(m_creditSlot, spawnParent);
            for (int ii = 0; ii < creditSlot.transform.childCount; ii++)
            { creditSlot.transform.GetChild(ii).gameObject.SetActive(true); }
        }
    }

    void OnEnable()
    {
        // In a ScrollRect, 1 is the top and 0 the bottom, so this scrolls down over 180 seconds
        // and then presses Back.
        LeanTween.value(base.gameObject, 1, 0, 180).setOnUpdate((float val) =>
        {
            scrollRect.normalizedPosition = new Vector2(0, val);
        }
        ).setOnComplete(() =>
        {
            backButton.onClick.Invoke();
        }
        );
    }

    void OnDisable()
    {
        // Cancelling stops both the scroll and its completion callback; enabling again starts from
        // the top.
        LeanTween.cancel(base.gameObject);

    }
}
