using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One manual entry with its picture: the title comes from the category's contents key, the text
/// from the entry's manual lines and the picture from NoteBookData.
/// </summary>
public class NotebookInfoPage : NotebookPage
{
    [SerializeField]
    TextMeshProUGUI titleText;

    [SerializeField]
    TextMeshProUGUI bodyText;

    [SerializeField]
    Image entryImage;

    /// <summary>
    /// aCategory is 1 to 4 and anEntry indexes NoteBookEntries.noteBookData[aCategory] from 0; the
    /// contents key of the same entry sits one place further on, past the category title.
    /// </summary>
    public void OpenPage(int aCategory, int anEntry)
    {
        NotebookManager.Instance.currentCategory = aCategory;
        NotebookManager.Instance.currentID = anEntry;

        // The punch entry leads to the hit entries of category 4; any other entry ends that path.
        if (aCategory == 3 && anEntry == 1)
        {
            NotebookManager.Instance.m_inHitMenu = true;
        }
        else if (aCategory != 4 || anEntry < 13 || anEntry > 15)
        {
            NotebookManager.Instance.m_inHitMenu = false;
        }

        string[] categoryKeys = NoteBookEntries.mainCategories[(NotebookCategory)aCategory];
        if (anEntry + 1 < categoryKeys.Length)
        {
            titleText.text = I2.Loc.LocalizationManager.GetTranslation("Manual/" + categoryKeys[anEntry + 1]);
        }

        NoteBookData data = NoteBookEntries.noteBookData[aCategory][anEntry];
        StringBuilder body = new StringBuilder();
        for (int i = 1; i <= data.manualLines; i++)
        {
            if (i > 1)
            {
                body.Append('\n');
            }
            body.Append(I2.Loc.LocalizationManager.GetTranslation("Manual/" + data.itemKey + "_" + i));
        }
        bodyText.text = body.ToString();

        entryImage.sprite = data.itemImage;
        entryImage.gameObject.SetActive(data.itemImage != null);

        titleText.gameObject.SetActive(true);
        bodyText.gameObject.SetActive(true);
    }

    public override void ClosePage()
    {
        titleText.gameObject.SetActive(false);
        bodyText.gameObject.SetActive(false);
        entryImage.sprite = null;
    }
}
