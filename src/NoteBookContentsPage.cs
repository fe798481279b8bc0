/*
 * Builds and drives a contents page. OpenPage creates one row per entry of a category across two
 * columns and wires each row's button either to reopen this page on another category or to open
 * the picture info page. Update moves a highlight through the rows with the stick, one step per
 * push, and clicks the highlighted row with ButtonA by calling the EventTrigger handlers directly.
 * OpenPage fills contentItems, which Update reads by index. ClosePage removes the rows before
 * another page opens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NoteBookContentsPage : NotebookPage
{
    [SerializeField]
    TMPro.TextMeshProUGUI contentsTitle;

    [SerializeField]
    GameObject contentsItem;

    [SerializeField]
    Transform contentsPage1;

    [SerializeField]
    Transform contentsPage2;

    /// <summary>
    /// Row triggers in creation order; currentSelectedObjective indexes this list, and OpenPage
    /// clears and rebuilds it.
    /// </summary>
    public List<EventTrigger> contentItems = new List<EventTrigger>();

    int currentSelectedObjective;

    /// <summary>
    /// Stick gesture state: CENTRE waits for a push, a direction is held for one frame, and ACTIVE
    /// blocks further moves until the stick rests.
    /// </summary>
    enum ObjectiveNavigationState
    {
        CENTRE,
        UP,
        DOWN,
        LEFT,
        RIGHT,
        ACTIVE
    }

    ObjectiveNavigationState currentNavState;

    void Start()
    {
    }

    /// <summary>
    /// Each time the page is shown, the highlight restarts at the first row.
    /// </summary>
    private void OnEnable()
    {
        currentSelectedObjective = 0;
        currentNavState = ObjectiveNavigationState.CENTRE;
        NotebookManager.Instance.prevButton.SetActive(true);
        NotebookManager.Instance.nextButton.SetActive(true);
    }

    public void Update()
    {
        if (ConsoleInteractionHandler.Instance == null) return;
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_MANUAL) return;

        // Sends a click with null event data to the highlighted row's EventTrigger, so the same
        // handlers run as for a pointer click.
        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonA))
        {
            if (currentSelectedObjective != -1)
            {
                contentItems[currentSelectedObjective].OnPointerClick(null);
            }
        }

        // The checks run in order, so when both axes pass the dead zone the X direction overwrites
        // the Y one.
        if (currentNavState == ObjectiveNavigationState.CENTRE)
        {
            if (InputManager.GetAxis(InputManager.InputAction.LeftStickY) > InputManager.AxisDeadZoneUp)
            {
                currentNavState = ObjectiveNavigationState.UP;
            }
            if (InputManager.GetAxis(InputManager.InputAction.LeftStickY) < -InputManager.AxisDeadZoneUp)
            {
                currentNavState = ObjectiveNavigationState.DOWN;
            }
            if (InputManager.GetAxis(InputManager.InputAction.LeftStickX) > InputManager.AxisDeadZoneUp)
            {
                currentNavState = ObjectiveNavigationState.RIGHT;
            }
            if (InputManager.GetAxis(InputManager.InputAction.LeftStickX) < -InputManager.AxisDeadZoneUp)
            {
                currentNavState = ObjectiveNavigationState.LEFT;
            }
        }
        else
        {
            // A direction recorded last frame is acted on here once: exit the old row, step, enter
            // the new row, then lock to ACTIVE.
            if (currentNavState == ObjectiveNavigationState.RIGHT || currentNavState == ObjectiveNavigationState.DOWN)
            {
                if (currentSelectedObjective != -1)
                {
                    contentItems[currentSelectedObjective].OnPointerExit(null);
                }

                // At the last row the index stays put, but Exit and Enter still run on that same
                // row.
                if ((currentSelectedObjective + 1) < contentItems.Count)
                {
                    currentSelectedObjective++;
                }
                currentNavState = ObjectiveNavigationState.ACTIVE;
                contentItems[currentSelectedObjective].OnPointerEnter(null);
            }

            if (currentNavState == ObjectiveNavigationState.LEFT || currentNavState == ObjectiveNavigationState.UP)
            {
                if (currentSelectedObjective != -1)
                {
                    contentItems[currentSelectedObjective].OnPointerExit(null);
                }
                if ((currentSelectedObjective - 1) > -1)
                {
                    currentSelectedObjective--;
                }
                currentNavState = ObjectiveNavigationState.ACTIVE;
                contentItems[currentSelectedObjective].OnPointerEnter(null);
            }

            // ACTIVE returns to CENTRE only when both axes are within ±0.1, so a held stick moves
            // just one row.
            if (currentNavState == ObjectiveNavigationState.ACTIVE &&
                InputManager.GetAxis(InputManager.InputAction.LeftStickX) > -0.1f && InputManager.GetAxis(InputManager.InputAction.LeftStickX) < 0.1f &&
                InputManager.GetAxis(InputManager.InputAction.LeftStickY) > -0.1f && InputManager.GetAxis(InputManager.InputAction.LeftStickY) < 0.1f)
            {
                currentNavState = ObjectiveNavigationState.CENTRE;
            }
        }

        // Runs every frame, so the EventSystem selection is reset to the highlighted row.
        EventSystem.current.SetSelectedGameObject(contentItems[currentSelectedObjective].gameObject);
    }

    public void OpenPage(int targetCategory)
    {
        contentItems.Clear();
        currentSelectedObjective = 0;
        currentNavState = ObjectiveNavigationState.CENTRE;

        NotebookManager.Instance.currentCategory = targetCategory;
        NotebookManager.Instance.currentID = 0;

        contentsTitle.gameObject.SetActive(true);

        // Element 0 of the category array is the title; elements from 1 on become rows.
        contentsTitle.text = I2.Loc.LocalizationManager.GetTranslation("Manual/" + NoteBookEntries.mainCategories[(NotebookCategory)targetCategory][0]);

        for (int i = 1; i < NoteBookEntries.mainCategories[(NotebookCategory)targetCategory].Length; ++i)
        {
            // With the console handler present, this entry gets no row, but i still advances, so
            // later rows keep their id and column.
            if ((ConsoleInteractionHandler.Instance != null) && (NoteBookEntries.mainCategories[(NotebookCategory)targetCategory][i] == "MANUAL_TECNICAS_DE_COMANDO_14"))
                continue;
           
            GameObject item;

            // The split uses i, not the number of rows made: for Weapons, with 20 entries, rows 1
            // to 14 go to contentsPage1 and rows 15 to 20 go to contentsPage2.
            if (i <= 14)
            {
                item = Instantiate(contentsItem, contentsPage1);
            }
            else
            {
                item = Instantiate(contentsItem, contentsPage2);
            }
            
            contentItems.Add(item.GetComponent<EventTrigger>());

            var contentItem = item.GetComponent<NoteBookContentsItem>();

            if ((ConsoleInteractionHandler.Instance != null) && (i == 1))
            {
                contentItem.button.Select();
            }

            contentItem.id = i;
            contentItem.itemKey = NoteBookEntries.mainCategories[(NotebookCategory)targetCategory][i];
            contentItem.text.text = I2.Loc.LocalizationManager.GetTranslation("Manual/" + contentItem.itemKey);

            // Recases each space-separated word: "ABC DEF" becomes "Abc Def ", with a trailing
            // space.
            if (contentItem.itemKey == "MANUAL_CABLE_1")
            {
                var stringParts = string.Empty;
                var stringGroup = contentItem.text.text.Split(' ');
                for (var j = 0; j < stringGroup.Length; j++)
                {
                    stringParts += char.ToUpper(stringGroup[j][0]) + stringGroup[j].Substring(1).ToLower() + ' ';
                }

                contentItem.text.text = stringParts;
            }

            // Category 0 rows reopen this page on category id, so row i opens the category whose
            // integer value is i. Categories 1 to 4 pass id - 1 to the info page; for example, row
            // 1 passes 0. Other categories get no listener.
            switch (targetCategory)
            {
                case 0:

                    // contentItem is declared inside the loop, so each listener captures its own
                    // row.
                    contentItem.button.onClick.AddListener(delegate 
                    {
                        ClosePage();
                        OpenPage(contentItem.id);
                    });
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                    contentItem.button.onClick.AddListener(delegate 
                    {
                        ClosePage();
                        NotebookManager.Instance.infoPageWithPicture.GetComponent<NotebookInfoPage>().OpenPage(targetCategory, contentItem.id - 1);
                        NotebookManager.Instance.SwitchCategory(NotebookManager.Instance.infoPageWithPicture);
                    });
                    break;
            }
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so childCount stays the same while
    /// these loops run.
    /// </summary>
    public override void ClosePage()
    {
        contentsTitle.gameObject.SetActive(false);

        for (int i = 0; i < contentsPage1.childCount; ++i)
        {
            Destroy(contentsPage1.GetChild(i).gameObject);
        }

        for (int i = 0; i < contentsPage2.childCount; ++i)
        {
            Destroy(contentsPage2.GetChild(i).gameObject);
        }
    }
}
