using UnityEngine;

/// <summary>
/// Holds the notebook's pages and switches between them: one page object is active at a time.
/// Also keeps the category and entry shown, which the pages and Notebook read to step back.
/// </summary>
public class NotebookManager : MonoBehaviour
{
    /// <summary>
    /// The in-game notebook; the copy in the pause menu only registers when no other exists.
    /// </summary>
    public static NotebookManager Instance { get; private set; }

    [Header("Pages")]
    public GameObject contentsPage;
    public GameObject infoPageWithPicture;
    public GameObject objectivePage;

    [Header("Buttons")]
    public GameObject prevButton;
    public GameObject nextButton;

    /// <summary>
    /// True on the notebook held by the pause menu, where objectives cannot open a view.
    /// </summary>
    public bool isPauseMenuInstance;

    /// <summary>
    /// 0 is the contents root; 1 to 4 are the NotebookCategory sections.
    /// </summary>
    public int currentCategory;
    /// <summary>
    /// Entry index inside the category, from 0, as NoteBookEntries.noteBookData indexes it.
    /// </summary>
    public int currentID;
    public bool openedThroughInventory;
    /// <summary>
    /// Set while the reader came from the punch entry (category 3, entry 1), so backing out of the
    /// hit entries of category 4 returns there.
    /// </summary>
    public bool m_inHitMenu;

    private GameObject m_currentPage;
    private bool m_consoleObjectivesOpen;

    private void Awake()
    {
        if (Instance == null || !isPauseMenuInstance)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public NoteBookContentsPage GetNotebookContentPage()
    {
        return contentsPage.GetComponent<NoteBookContentsPage>();
    }

    public NotebookInfoPage GetNotebookInfoPage()
    {
        return infoPageWithPicture.GetComponent<NotebookInfoPage>();
    }

    public NotebookObjectivesPage GetNotebookObjectivePage()
    {
        return objectivePage.GetComponent<NotebookObjectivesPage>();
    }

    /// <summary>
    /// Closes every other page that is showing and shows aPage. The page's own OpenPage fills it.
    /// </summary>
    public void SwitchCategory(GameObject aPage)
    {
        ClosePageObject(contentsPage, aPage);
        ClosePageObject(infoPageWithPicture, aPage);
        ClosePageObject(objectivePage, aPage);

        m_currentPage = aPage;
        if (m_currentPage != null)
        {
            m_currentPage.SetActive(true);
        }
    }

    private void ClosePageObject(GameObject aPage, GameObject aKeepPage)
    {
        if (aPage != null && aPage != aKeepPage && aPage.activeSelf)
        {
            NotebookPage page = aPage.GetComponent<NotebookPage>();
            if (page != null)
            {
                page.ClosePage();
            }
            aPage.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the info page straight on an entry, as the game asks when it opens a manual section.
    /// </summary>
    public void TurnToSpecificPage(int aCategory, int anEntry)
    {
        SwitchCategory(infoPageWithPicture);
        GetNotebookInfoPage().OpenPage(aCategory, anEntry);
    }

    /// <summary>
    /// The objective view is showing on a console pad: the notebook's pad overlay and the page
    /// buttons give way to it.
    /// </summary>
    public void ConsoleOpenObjectives()
    {
        m_consoleObjectivesOpen = true;
        prevButton.SetActive(false);
        nextButton.SetActive(false);
        if (ConsoleInteractionHandler.Instance != null)
        {
            ConsoleInteractionHandler.Instance.notebookOverlay.SetActive(false);
        }
    }

    public void ConsoleCloseObjectives()
    {
        if (m_consoleObjectivesOpen)
        {
            m_consoleObjectivesOpen = false;
            if (ConsoleInteractionHandler.Instance != null)
            {
                ConsoleInteractionHandler.Instance.notebookOverlay.SetActive(true);
            }
        }
    }
}
