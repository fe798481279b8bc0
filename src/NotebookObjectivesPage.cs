/*
 * Builds the notebook's objectives page by writing the localized group headings into a linked pair
 * of TextMesh Pro pages, inserting each objective's description under its heading, and reading the
 * laid-out text to place a checkbox and invisible hover/click buttons beside each objective.
 * OnEnable clears and rebuilds everything, GenerateObjectiveList and SpawnCheckboxesAndButtons do
 * the text insertion and placement, and MoveMapToText places the map under the last line once the
 * frame has rendered. A click, from the mouse or from Update's stick navigation and A button,
 * saves the current viewer state in OnObjectiveClicked and starts ChangeView, which shows either a
 * guide image with a target arrow or a page of help text. TooglePageChildren later restores the
 * saved scenario or camera, and openingPIP blocks gamepad input while a view change runs.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NotebookObjectivesPage : NotebookPage
{
    [SerializeField]
    private TextMeshProUGUI objectivePage1;
    [SerializeField]
    private TextMeshProUGUI objectivePage2;
    [SerializeField]
    private RectTransform mapTransform;
    [SerializeField]
    private RectTransform checkBox;
    public RectTransform buttonPrefab;
    public RawImage notebookOverlayGuide;
    public GameObject notebookButtons;
    public bool inPIPMode = false;
    public bool openingPIP = false;
    string primaryObjectives;
    string secondaryObjectives;
    string clueObjectives;
    /// <summary>
    /// Each objective's description with its trailing newline, in the order the objectives were
    /// inserted.
    /// </summary>
    private List<string> objectiveStrings = new List<string>();
    private List<RectTransform> mainCheckBoxes = new List<RectTransform>();
    private List<RectTransform> secondaryCheckBoxes = new List<RectTransform>();
    private List<RectTransform> secretCheckBoxes = new List<RectTransform>();
    /// <summary>
    /// Buttons and triggers are added in pairs by SpawnButton, so the same index refers to the same
    /// button in both lists; Update navigates by this index, so one objective that wraps across
    /// both pages takes two steps.
    /// </summary>
    private List<Button> textInteractButtons = new List<Button>();
    private List<EventTrigger> textInteractTriggers = new List<EventTrigger>();
    public Image mapImage;
    [NamedArray(new string[] { "Objective Map", "Help Text" })]
    public GameObject[] parentObject;
    public RectTransform arrowPivotTransform;
    public RectTransform arrowTransform;
    private string[] levelList = { "TU01", "TU02", "TU03", "TU04", "TU05", "PA", "CZ", "BU", "IS", "KW", "RY", "SH", "TK", "HL", "PT", "SB", "SB_NOCTURNA", "MISSING_17", "MISSING_18", "TU01A", "TU01J", "ITK" };
    /// <summary>
    /// Words are counted by splitting on these characters with empty entries removed, so runs of
    /// spaces or line breaks do not add words.
    /// </summary>
    private char[] delimiters = { ' ', '\r', '\n' };
    private NotebookManager notebookManager;
    /// <summary>
    /// -1 means no button is selected by gamepad navigation; Update only fires triggers for indexes
    /// 0 and up.
    /// </summary>
    private int currentSelectedObjective = -1;
    /// <summary>
    /// Stick navigation states: a push past the dead zone sets a direction, Update acts on it once
    /// and moves to ACTIVE, and only a centred stick returns to CENTRE, so holding the stick moves
    /// the selection one step.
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
    private ObjectiveNavigationState currentNavState = ObjectiveNavigationState.CENTRE;
    //HELP TEXT SETUP
    //dictionary == object+explanation ID key and then number of explainers as value
    public static Dictionary<string, int> helpTextDictionary = new Dictionary<string, int>()
    {
        { "TU01_OBJECTIVOS_TEXTO_COSA1", 6 },
        { "TU01_OBJECTIVOS_TEXTO_COSA2", 7 },
        { "TU01_OBJECTIVOS_TEXTO_COSA3", 3 },
        { "TU01_OBJECTIVOS_TEXTO_COSA4", 3 },
        { "TU01_OBJECTIVOS_TEXTO_COSA5", 3 },
        { "TU01_OBJECTIVOS_TEXTO_COSA6", 3 },
        { "TU02_OBJECTIVOS_TEXTO_COSA1", 4 },
        { "TU02_OBJECTIVOS_TEXTO_COSA2", 3 },
        { "TU02_OBJECTIVOS_TEXTO_COSA3", 3 },
        { "TU02_OBJECTIVOS_TEXTO_COSA4", 4 },
        { "TU02_OBJECTIVOS_TEXTO_COSA5", 3 },
        { "TU02_OBJECTIVOS_TEXTO_COSA6", 5 },
        { "TU02_OBJECTIVOS_TEXTO_COSA7", 3 },
    };

    /// <summary>
    /// Frame number of the last map view change; ChangeView waits until at least three frames have
    /// passed since it.
    /// </summary>
    private int lastFrame = 0;
    /// <summary>
    /// Scenario, camera and full viewer state captured in OnObjectiveClicked before the view
    /// changes, read back by TooglePageChildren(true).
    /// </summary>
    int prevEscenario;
    int prevCamera;
    CGestorVentanasVisor.TEstadoActualVisores savedViews;
    /// <summary>
    /// Stops any running view change or map placement coroutine when the page closes.
    /// </summary>
    public override void ClosePage()
    {
        StopAllCoroutines();
    }

    private void Awake()
    {
        // Taken from a parent, so the page must sit under a NotebookManager; SpawnButton reads it.
        notebookManager = GetComponentInParent<NotebookManager>();
    }

    private void OnEnable()
    {
        // Per-language spacing and size for both pages; the word counts and line positions used
        // later depend on the resulting layout, so this runs before any text is built.
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "ja":
            case "zh-CN":
            case "zh-TW":
                objectivePage1.lineSpacing = 13;
                objectivePage2.lineSpacing = 13;
                break;
            case "ko":
                objectivePage1.lineSpacing = 19;
                objectivePage2.lineSpacing = 19;
                break;
            case "ru":
                objectivePage1.lineSpacing = 64;
                objectivePage2.lineSpacing = 64;
                objectivePage1.fontSize = 16;
                objectivePage2.fontSize = 16;
                objectivePage1.characterSpacing = -4f;
                objectivePage2.characterSpacing = -4f;
                break;
            case "pl":
                objectivePage1.fontSize = 19;
                objectivePage1.lineSpacing = 36;
                objectivePage2.fontSize = 19;
                objectivePage2.lineSpacing = 36;
                objectivePage1.characterSpacing = -7f;
                objectivePage2.characterSpacing = -7f;
                break;
            case "de":
                objectivePage1.characterSpacing = -0.6f;
                objectivePage2.characterSpacing = -0.6f;
                break;
            default:
                objectivePage1.lineSpacing = 44;
                objectivePage2.lineSpacing = 44;
                break;
        }

        primaryObjectives = LocalizationManager.GetTranslation("Manual/GLOBAL_OBJE");
        secondaryObjectives = LocalizationManager.GetTranslation("Manual/GLOBAL_SOBJ");
        clueObjectives = LocalizationManager.GetTranslation("Manual/GLOBAL_OPIS");

        // The three headings go in centred, and each is followed by a left-align tag and a
        // newline. The objectives are later inserted just before the next heading's centre tag, so
        // they land left-aligned under the heading above it.
        objectivePage1.text = primaryObjectives + "<align=left>\n<align=center>" + secondaryObjectives + "<align=left>\n<align=center>" + clueObjectives + "<align=left>\n";
        // Rebuilds textInfo for both pages, including the linked overflow page, so the word and
        // line counts read in GenerateObjectiveList match the new text.
        objectivePage1.ForceMeshUpdate();
        objectivePage2.ForceMeshUpdate();

        // Objects spawned by the previous build are destroyed. Each trigger is a component on a
        // button object, so it goes with its button and its list only needs clearing.
        DestroyObjectsInList(mainCheckBoxes);
        DestroyObjectsInList(secondaryCheckBoxes);
        DestroyObjectsInList(secretCheckBoxes);
        DestroyObjectsInList(textInteractButtons);
        mainCheckBoxes.Clear();
        secondaryCheckBoxes.Clear();
        secretCheckBoxes.Clear();
        textInteractButtons.Clear();
        textInteractTriggers.Clear();
        objectiveStrings.Clear();
        currentSelectedObjective = -1;
        currentNavState = ObjectiveNavigationState.CENTRE;
        // If the application manager is missing, levelId stays 0 and the list is still built. Only
        // a mission lookup that returns -1 stops the build, leaving the headings alone on the
        // page.
        int levelId = 0;
        if (Globals.g_pGestorAplicacion != null)
        {
            levelId = Globals.g_pGestorAplicacion.GetCampaign().FindMision(Globals.g_pGlobalInfo.GetMision(), Globals.g_pGlobalInfo.GetDirectorio());
        }
        if (levelId == -1)
        {
            return;
        }
        // The page arrows are hidden while objectives are shown.
        if (NotebookManager.Instance != null)
        {
            NotebookManager.Instance.prevButton.SetActive(false);
            NotebookManager.Instance.nextButton.SetActive(false);
        }
        GenerateObjectiveList();
    }

    /// <summary>
    /// Goes through each group in turn, inserts every objective's description into the page text,
    /// then places its checkbox and buttons from the new layout. Word counts are taken before each
    /// insertion, so the index of the new text's first word is the old count less the heading words
    /// that follow the insertion point.
    /// </summary>
    private void GenerateObjectiveList()
    {
        string curText = "";
        int previousWord = 0;
        int previousWordPage2 = 0;
        int previousLineCount = 0;
        int previousLineCount2 = 0;
        int index = 0;

        // Walks the groups by incrementing the enum from PRIMARY to SECRET, so it depends on that
        // declaration order. Empty groups are skipped with no text or checkbox.
        for (GameObjectives.Group curGroup = GameObjectives.Group.PRIMARY; curGroup <= GameObjectives.Group.SECRET; curGroup += 1)
        {
            GameObjectives.RefreshGroup(curGroup);
            if (GameObjectives.GetNumObjectives(curGroup) == 0)
            {
                continue;
            }


            int numWords = 0;
            int numWords2 = 0;
            for (int i = 0; i < GameObjectives.GetNumObjectives(curGroup); i++)
            {
                // Page 1 uses the TextMesh Pro word count, while page 2's count comes from
                // splitting its parsed text.
                numWords = objectivePage1.textInfo.wordCount;
                numWords2 = objectivePage2.GetParsedText().Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries).Length;

                bool aComplete = GameObjectives.IsComplete(curGroup, i);
                // Line counts before the insertion; SpawnButton subtracts them from the new count
                // to find how many lines this objective takes.
                previousLineCount = objectivePage1.textInfo.lineCount;
                previousLineCount2 = objectivePage2.textInfo.lineCount;
                index = (int)GameObjectives.GetInfoId(curGroup, i);
                // The trailing newline is part of the stored text, so later highlight matching
                // includes it.
                curText = GameObjectives.GetDescription(curGroup, i) + System.Environment.NewLine;
                int numWordsAddText = curText.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries).Length;
                switch (curGroup)
                {
                    default:
                        break;
                    case GameObjectives.Group.PRIMARY:
                        {
                            // The 14 characters before the secondary heading are the
                            // "<align=center>" tag written in OnEnable, so the insertion falls
                            // right after the preceding newline, under the primary heading.
                            previousWord = objectivePage1.text.LastIndexOf(secondaryObjectives) - 14;
                            // Example: with 12 words on page 1 before insertion and a two-word
                            // secondary heading, page 1's index is 12 - (1 + 2) = 9.
                            int extraSecObjectiveWordCount = secondaryObjectives.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries).Length;
                            objectivePage1.text = objectivePage1.text.Insert(previousWord, curText);
                            string testString2 = objectivePage2.GetParsedText();
                            // Once text has overflowed onto page 2, the offset is dropped if the
                            // text from page 2's first visible character onward contains the
                            // secondary heading.
                            if (testString2.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries).Length != 0)
                            {
                                string testString = objectivePage1.text.Substring(objectivePage2.firstVisibleCharacter);
                                if (testString.Contains(secondaryObjectives))
                                {
                                    extraSecObjectiveWordCount = 0;
                                }
                            }
                            SpawnCheckboxesAndButtons(curText, numWords - (1 + extraSecObjectiveWordCount), numWords2 - (extraSecObjectiveWordCount), mainCheckBoxes, previousLineCount, previousLineCount2, index, curGroup, i);
                            // A checkbox is only added when the word index was in range. If none
                            // was added, the count check skips indexing with i.
                            if (mainCheckBoxes.Count > i)
                            {
                                mainCheckBoxes[i].transform.GetChild(0).gameObject.SetActive(aComplete);
                            }
                            break;
                        }
                    case GameObjectives.Group.SECONDARY:
                        {
                            // Secondary objectives go in the same way, just before the clue
                            // heading's centre tag, with an offset of one word on page 1 and none
                            // on page 2.
                            previousWord = objectivePage1.text.LastIndexOf(clueObjectives);
                            objectivePage1.text = objectivePage1.text.Insert(previousWord - 14, curText);
                            string testString = objectivePage1.linkedTextComponent.GetParsedText();

                            SpawnCheckboxesAndButtons(curText, numWords - 1, numWords2, secondaryCheckBoxes, previousLineCount, previousLineCount2, index, curGroup, i);
                            if (secondaryCheckBoxes.Count > i)
                            {
                                secondaryCheckBoxes[i].transform.GetChild(0).gameObject.SetActive(aComplete);
                            }
                            break;
                        }
                    case GameObjectives.Group.SECRET:
                        {
                            // Secret objectives go at the end of the text, so no heading follows
                            // them; page 1 uses the raw count and page 2 adds one.
                            objectivePage1.text += curText;

                            SpawnCheckboxesAndButtons(curText, numWords, numWords2 + 1, secretCheckBoxes, previousLineCount, previousLineCount2, index, curGroup, i);
                            if (secretCheckBoxes.Count > i)
                            {
                                secretCheckBoxes[i].transform.GetChild(0).gameObject.SetActive(aComplete);
                            }
                            break;
                        }
                }
                // Kept in insertion order, across all groups.
                objectiveStrings.Add(curText);
            }


            // Started once for each group that has objectives. Each run waits for the end of the
            // frame and places the map from the layout at that point.
            StartCoroutine(MoveMapToText());
        }
    }

    /// <summary>
    /// Chooses the page where the new objective starts and places its checkbox and button there.
    /// Page 2 is used when it holds words and at least as many as the new text, otherwise page 1.
    /// An out-of-range word index logs a warning and spawns nothing, which is why callers check the
    /// checkbox count before indexing.
    /// </summary>
    private void SpawnCheckboxesAndButtons(string textToAdd, int wordIndexPage1, int wordIndexPage2, List<RectTransform> listToAdd, int previousLineCount1, int previousLineCount2, int index, GameObjectives.Group aGroup, int objectiveIndex)
    {
        Vector3 worldPosit1 = Vector3.zero;
        Vector3 worldPosit2 = Vector3.zero;
        // The text was changed just before this call, so textInfo is refreshed before any
        // character positions are read.
        objectivePage1.ForceMeshUpdate();
        objectivePage2.ForceMeshUpdate();
        int totalWordCount = objectivePage2.GetParsedText().Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries).Length;
        if (objectivePage2.GetParsedText().Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries).Length != 0 && totalWordCount >= textToAdd.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries).Length)
        {
            if (wordIndexPage2 >= 0 && wordIndexPage2 < objectivePage2.textInfo.wordInfo.Length)
            {
                int charIndex = objectivePage2.textInfo.wordInfo[wordIndexPage2].firstCharacterIndex;
                // The bottom-right of the word's first character, offset by the page's local y,
                // puts the checkbox on the same line in this object's space.
                worldPosit2 = objectivePage2.textInfo.characterInfo[charIndex].bottomRight + new Vector3(0, objectivePage2.rectTransform.localPosition.y, 0);

                // Page 2's checkboxes sit at a fixed x of 46; page 1's use -311 below.
                SpawnCheckBox(46, worldPosit2.y, listToAdd);
                SpawnButton(objectivePage2, wordIndexPage2, previousLineCount2, 0, false, textToAdd, index, aGroup, objectiveIndex);
            }
            else
            { 
                Debug.LogWarning("[NOTEBOOK] Invalid index - Page 2 --> " + wordIndexPage2 + " - Len: " + objectivePage2.textInfo.wordInfo.Length);
            }
        }
        else
        {
            if (wordIndexPage1 >= 0 && wordIndexPage1 < objectivePage1.textInfo.wordInfo.Length)
            {
                int charIndex = objectivePage1.textInfo.wordInfo[wordIndexPage1].firstCharacterIndex;
                worldPosit1 = objectivePage1.textInfo.characterInfo[charIndex].bottomRight + new Vector3(0, objectivePage1.rectTransform.localPosition.y, 0);


                SpawnCheckBox(-311, worldPosit1.y, listToAdd);
                SpawnButton(objectivePage1, wordIndexPage1, previousLineCount1, 0, true, textToAdd, index, aGroup, objectiveIndex);
                // If page 1's visible text doesn't contain the whole description, it wrapped onto
                // page 2, so a second button covers the part there, starting at page 2's word
                // index.
                if (!objectivePage1.GetParsedText().Contains(textToAdd))
                {
                    SpawnButton(objectivePage2, wordIndexPage2, previousLineCount2, -1, false, textToAdd, index, aGroup, objectiveIndex);
                }
            }
            else
            {
                Debug.LogWarning("[NOTEBOOK] Invalid index - Page 1 --> " + wordIndexPage1 + " - Len: " + objectivePage1.textInfo.wordInfo.Length);
            }
        }
    }

    /// <summary>
    /// Creates a checkbox under this object at the given x, 5 units below the given y, and records
    /// it in the group's list.
    /// </summary>
    private void SpawnCheckBox(float xPos, float yPos, List<RectTransform> listToPass)
    {
        RectTransform newCheckbox = Instantiate(checkBox, transform);
        newCheckbox.anchoredPosition = new Vector2(xPos, yPos - 5);
        listToPass.Add(newCheckbox);
    }
    /// <summary>
    /// Places an invisible button at the objective's first word and sizes it to the lines the
    /// objective added. It wires hover highlight, click-to-view and the help callback onto the
    /// button's EventTrigger. Nothing is spawned in the pause menu instance, so there the lists
    /// stay empty and gamepad selection never leaves -1.
    /// </summary>
    private void SpawnButton(TextMeshProUGUI page, int loc1, int prev, int buttonSizeAdjust, bool page1, string objectiveText, int pictureIndex, GameObjectives.Group aGroup, int objectiveIndex)
    {
        if (notebookManager.isPauseMenuInstance)
        {
            return;
        }
        Vector3 worldPosit1 = Vector3.zero;
        // Page 1 buttons go at x -183 and page 2 buttons at 183.
        float xPos = page1 ? -183 : 183;
        float newSize = 0;
        worldPosit1 = (page.textInfo.characterInfo[page.textInfo.wordInfo[loc1].firstCharacterIndex]).topRight + new Vector3(0, page.rectTransform.localPosition.y, 0);
        // Lines added by this objective. Example: the line count went from 5 to 7, so the height
        // is 2 × 30 = 60. A change of 0, as when the text went to the other page, is raised to 1
        // line.
        newSize = page.textInfo.lineCount - prev;
        if (newSize == 0)
            newSize = 1;
        RectTransform newButton = Instantiate(buttonPrefab, transform);
        newButton.anchoredPosition = new Vector2(xPos, worldPosit1.y + 10);
        newButton.sizeDelta = new Vector2(newButton.sizeDelta.x, (newSize * 30));
        Button newButtonButton = newButton.GetComponent<Button>();
        // Navigation mode None keeps the UI event system from moving between these buttons; Update
        // does its own selection through the triggers list.
        Navigation customNav = new Navigation();
        customNav.mode = Navigation.Mode.None;
        newButtonButton.navigation = customNav;
        textInteractButtons.Add(newButtonButton);
        EventTrigger trigger = newButtonButton.GetComponent<EventTrigger>();
        textInteractTriggers.Add(trigger);
        // Hover enter wraps the objective text in colour tags and hover exit removes them.
        AddEventTriggers(newButton.GetComponent<EventTrigger>(), EventTriggerType.PointerEnter, true, objectiveText);
        AddEventTriggers(newButton.GetComponent<EventTrigger>(), EventTriggerType.PointerExit, false, objectiveText);
        GameObjectives.Group group = aGroup;
        // A click adds two entries, run in order: the objective view change with tooltip, then the
        // help callback with the objective's info id.
        AddEventTriggers(newButton.GetComponent<EventTrigger>(), EventTriggerType.PointerClick, false, objectiveText, group, objectiveIndex);
        AddEventTriggers(newButton.GetComponent<EventTrigger>(), EventTriggerType.PointerClick, pictureIndex);
    }

    /// <summary>
    /// Colours an objective by replacing its description in page 1's text with a colour-tagged
    /// copy, and reverses that replacement to remove the colour. Replace changes every occurrence,
    /// so identical descriptions are coloured together. Only the highlight branch forces a mesh
    /// rebuild of both pages.
    /// </summary>
    private void HighlightText(bool highlight, string text)
    {
        if (highlight)
        {
            string highlightString = "<color=red>" + text + "<color=black>";
            objectivePage1.text = objectivePage1.text.Replace(text, highlightString);
            objectivePage1.ForceMeshUpdate();
            objectivePage2.ForceMeshUpdate();
            return;
        }
        else
        {
            string highlightString = "<color=red>" + text + "<color=black>";
            objectivePage1.text = objectivePage1.text.Replace(highlightString, text);
        }

    }

    private void OpenHelpScreen(int i)
    {
        return;
    }

    /// <summary>
    /// Shows or hides every child of this page and the notebook buttons. On enabling, it returns
    /// the world viewer to its state from before the last objective click, so OnObjectiveClicked
    /// must have run first to fill the saved values.
    /// </summary>
    public void TooglePageChildren(bool enabled)
    {
        int count = transform.childCount;
        notebookButtons.SetActive(enabled);
        for (int i = 0; i < count; i++)
        {
            transform.GetChild(i).gameObject.SetActive(enabled);
        }

        if (enabled)
        {
            CVentanaVisorMundo visor = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
            // If the click moved the viewer to another scenario, the saved view state is restored
            // and the view masks are refreshed. Otherwise only the saved camera is put back.
            if (visor.GetEscenario() != prevEscenario)
            {
                var v = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
                Globals.g_pJuego.GetGestorVentanasVisor().RestoreEstadoActualVisores(savedViews, 1);

                Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo().RefreshViewMaskList();
                return;
            }

            visor.SetCamara(prevCamera);
        }
    }

    //event trigger adding methods
    //This one is for highlighting instruction text
    private void AddEventTriggers(EventTrigger eventTrigger, EventTriggerType triggerType, bool someBool, string objectiveTxt)
    {
        var onHowerEnter = new EventTrigger.Entry();

        // Change the trigger we use.
        onHowerEnter.eventID = triggerType;
        // The lambda captures this call's arguments, so each button keeps its own objective text.
        onHowerEnter.callback.AddListener((eventData) => {
            HighlightText(someBool, objectiveTxt);
        });
        eventTrigger.triggers.Add(onHowerEnter);
    }

    //This one is for objective clicks
    private void AddEventTriggers(EventTrigger eventTrigger, EventTriggerType triggerType, bool someBool, string objectiveTxt, GameObjectives.Group aGroup, int anObjectiveIndex)
    {
        var onHowerEnter = new EventTrigger.Entry();

        // Change the trigger we use.
        onHowerEnter.eventID = triggerType;
        // OnObjectiveClicked may return early on a right click, but the highlight removal and
        // tooltip below still run.
        onHowerEnter.callback.AddListener((eventData) => {
            OnObjectiveClicked(aGroup, anObjectiveIndex, eventData);
            HighlightText(someBool, objectiveTxt);
            HUD_GameToUnity.Instance().SetupObjectiveTooltip(objectiveTxt);
        });
        eventTrigger.triggers.Add(onHowerEnter);
    }

    /// <summary>
    /// Adds a pointer click entry that passes the objective's info id to OpenHelpScreen.
    /// </summary>
    private void AddEventTriggers(EventTrigger eventTrigger, EventTriggerType triggerType, int i)
    {
        var onHowerEnter = new EventTrigger.Entry();

        // Change the trigger we use.
        onHowerEnter.eventID = triggerType;
        onHowerEnter.callback.AddListener((eventData) => {
            OpenHelpScreen(i);

        });
        eventTrigger.triggers.Add(onHowerEnter);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the objects linger until then; callers clear
    /// the list separately.
    /// </summary>
    private void DestroyObjectsInList(List<RectTransform> listToAdd)
    {
        for (int i = 0; i < listToAdd.Count; i++)
        {
            Destroy(listToAdd[i].gameObject);
        }
    }

    private void DestroyObjectsInList(List<Button> listToAdd)
    {
        for (int i = 0; i < listToAdd.Count; i++)
        {
            Destroy(listToAdd[i].gameObject);
        }
    }


    private void ArrowPosition(float posX, float posY)
    {

    }

    /// <summary>
    /// Returns the map size for the given orientation: 0 and 2 keep it, 1 and 3 swap x and y, and
    /// any other value gives zero. Example: (200, 100) with orientation 1 gives (100, 200).
    /// ChangeView passes the camera index here.
    /// </summary>
    public Vector2 AdjustMapAxis(int orientation, Vector2 sizeValue)
    {
        Vector2 adjustedVector = Vector2.zero;

        switch (orientation)
        {
            case 0:
                adjustedVector.x = sizeValue.x;
                adjustedVector.y = sizeValue.y;
                break;
            case 1:
                adjustedVector.x = sizeValue.y;
                adjustedVector.y = sizeValue.x;
                break;

            case 2:
                adjustedVector.x = sizeValue.x;
                adjustedVector.y = sizeValue.y;
                break;

            case 3:
                adjustedVector.x = sizeValue.y;
                adjustedVector.y = sizeValue.x;
                break;
        }

        return adjustedVector;
    }

    /// <summary>
    /// Places the map below the objectives once the text has been laid out for the frame.
    /// </summary>
    private IEnumerator MoveMapToText()
    {
        yield return new WaitForEndOfFrame();

        Vector3 worldPosit2 = Vector3.zero;
        Vector3 worldPosit3 = Vector3.zero;

        // When page 2 holds characters, the map moves vertically to the bottom of page 2's last
        // character, offset by page 2's local y.
        if (objectivePage2.textInfo.characterCount != 0)
        { 
             worldPosit2 = objectivePage2.textInfo.characterInfo[objectivePage2.textInfo.characterCount - 1].bottomRight + new Vector3(0, objectivePage2.rectTransform.localPosition.y, 0);
            mapTransform.anchoredPosition = new Vector2(mapTransform.anchoredPosition.x, worldPosit2.y);
        }
        else
        {
            // Otherwise it uses page 1's last character: above 30 the map moves to x -185 at that
            // height, and at 30 or below it keeps its x and goes to y 205.
            worldPosit3 = (objectivePage1.textInfo.characterInfo[objectivePage1.textInfo.characterCount - 1].bottomRight);
            if (worldPosit3.y > 30)
            {
                mapTransform.anchoredPosition = new Vector2(-185f, worldPosit3.y);
            }
            else
            {
                mapTransform.anchoredPosition = new Vector2(mapTransform.anchoredPosition.x, 205f);
            }
        }
    }

    /// <summary>
    /// Per-frame gamepad navigation over the objective buttons, only in manual mode, with a console
    /// handler present and no view change opening.
    /// </summary>
    private void Update()
    {
        if (openingPIP) return;
        if (ConsoleInteractionHandler.Instance == null) return;
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_MANUAL)
        {
            return;
        }

        // The A button fires the selected button's click entries with null event data. Update has
        // already returned when there is no console handler, so OnObjectiveClicked skips the
        // mouse-button cast.
        if (InputManager.GetButtonDown(InputManager.InputAction.ButtonA))
        {
            if (currentSelectedObjective != -1)
            {
                textInteractTriggers[currentSelectedObjective].OnPointerClick(null);
            }
        }
        // The checks run in order, so a diagonal push ends as left or right, since the horizontal
        // checks come last.
        if (currentNavState == ObjectiveNavigationState.CENTRE)
        {
            if (InputManager.GetAxis(InputManager.InputAction.LeftStickY) > InputManager.AxisDeadZoneUp)//up
            {
                currentNavState = ObjectiveNavigationState.UP;
            }
            if (InputManager.GetAxis(InputManager.InputAction.LeftStickY) < -InputManager.AxisDeadZoneUp)//down
            {
                currentNavState = ObjectiveNavigationState.DOWN;
            }
            if (InputManager.GetAxis(InputManager.InputAction.LeftStickX) > InputManager.AxisDeadZoneUp)//right
            {
                currentNavState = ObjectiveNavigationState.RIGHT;
            }

            if (InputManager.GetAxis(InputManager.InputAction.LeftStickX) < -InputManager.AxisDeadZoneUp)//left
            {
                currentNavState = ObjectiveNavigationState.LEFT;
            }
        }
        else
        {
            // Right or down: un-highlight the current button and step forward, stopping at the
            // last button, then highlight the new one. From -1 the first step selects 0.
            if ((currentNavState == ObjectiveNavigationState.RIGHT) || (currentNavState == ObjectiveNavigationState.DOWN))
            {
                if (currentSelectedObjective != -1)
                {
                    textInteractTriggers[currentSelectedObjective].OnPointerExit(null);
                }
                if ((currentSelectedObjective + 1) < textInteractButtons.Count)
                {
                    currentSelectedObjective++;
                }
                currentNavState = ObjectiveNavigationState.ACTIVE;
                if (currentSelectedObjective >= 0 && currentSelectedObjective < textInteractTriggers.Count)
                {
                    textInteractTriggers[currentSelectedObjective].OnPointerEnter(null);
                }
            }
            if ((currentNavState == ObjectiveNavigationState.LEFT) || (currentNavState == ObjectiveNavigationState.UP))
            {
                if (currentSelectedObjective != -1)
                {
                    textInteractTriggers[currentSelectedObjective].OnPointerExit(null);
                }
                // Left or up: step back, stopping at 0. From -1 the index stays -1, so nothing is
                // highlighted and the warning is logged.
                if ((currentSelectedObjective - 1) > -1)
                {
                    currentSelectedObjective--;
                }
                currentNavState = ObjectiveNavigationState.ACTIVE;
                if (currentSelectedObjective >= 0 && currentSelectedObjective < textInteractTriggers.Count)
                {
                    textInteractTriggers[currentSelectedObjective].OnPointerEnter(null);
                }
                else
                {
                    Debug.LogWarning("[NOTEBOOKOBJECTIVE] --> index overflow");
                }
            }

            // Back to CENTRE only when both axes are within ±0.1, so the next step needs the stick
            // released first.
            if ((currentNavState == ObjectiveNavigationState.ACTIVE) && InputManager.GetAxis(InputManager.InputAction.LeftStickX) > -0.1f && InputManager.GetAxis(InputManager.InputAction.LeftStickX) < 0.1f && InputManager.GetAxis(InputManager.InputAction.LeftStickY) > -0.1f && InputManager.GetAxis(InputManager.InputAction.LeftStickY) < 0.1f)
            {
                currentNavState = ObjectiveNavigationState.CENTRE;
            }
        }
    }

    /// <summary>
    /// Shows the clicked objective either as a guide image with a target arrow or as help text.
    /// Which one depends on whether a guide sprite exists for the mission and the objective's
    /// camera index. openingPIP is set while it waits and cleared at the end of either path.
    /// </summary>
    IEnumerator ChangeView(GameObjectives.Group anObjectiveGroup, int anObjectiveIndex)
    {
        int camIndex = GameObjectives.PipCamera(anObjectiveGroup, anObjectiveIndex);
        inPIPMode = true;
        // No guide image: the help text is built from numbered translation keys. Example: an
        // explanation id with value 3 in helpTextDictionary reads keys "_1" to "_3", each followed
        // by a newline. An id not in the dictionary gives empty text.
        if (!Resources.Load<Sprite>("NotebookObjectiveGuides/" + Globals.g_pGlobalInfo.GetMision() + "/" + camIndex))
        {
            string addText = "";
            if (helpTextDictionary.ContainsKey(GameObjectives.GetExplanationId(anObjectiveGroup, anObjectiveIndex)))
            {
                for (int i = 1; i <= helpTextDictionary[GameObjectives.GetExplanationId(anObjectiveGroup, anObjectiveIndex)]; i++)
                {
                    addText += LocalizationManager.GetTranslation("Manual/" + GameObjectives.GetExplanationId(anObjectiveGroup, anObjectiveIndex) + "_" + i) + "\n";
                }
            }
            TextMeshProUGUI helpPage1 = parentObject[1].transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI helpPage2 = parentObject[1].transform.GetChild(1).GetComponent<TextMeshProUGUI>();
            switch (LocalizationManager.CurrentLanguageCode)
            {
                case "ja":
                case "zh-CN":
                case "zh-TW":
                    helpPage1.lineSpacing = 13;
                    helpPage1.lineSpacing = 13;
                    helpPage2.lineSpacing = 13;
                    helpPage2.lineSpacing = 13;
                    break;
                case "ko":
                    helpPage1.lineSpacing = 19;
                    helpPage1.lineSpacing = 19;
                    helpPage2.lineSpacing = 19;
                    helpPage2.lineSpacing = 19;
                    break;
                case "ru":
                    helpPage1.lineSpacing = 64;
                    helpPage1.lineSpacing = 64;
                    helpPage1.fontSize = 20;
                    helpPage1.fontSize = 20;
                    helpPage2.lineSpacing = 64;
                    helpPage2.lineSpacing = 64;
                    helpPage2.fontSize = 20;
                    helpPage2.fontSize = 20;
                    break;
                case "pl":
                    helpPage1.fontSize = 20;
                    helpPage1.lineSpacing = 36;
                    helpPage1.lineSpacing = 36;
                    helpPage2.fontSize = 20;
                    helpPage2.lineSpacing = 36;
                    helpPage2.lineSpacing = 36;
                    break;
                default:
                    helpPage1.lineSpacing = 44;
                    helpPage1.lineSpacing = 44;
                    helpPage2.lineSpacing = 44;
                    helpPage2.lineSpacing = 44;
                    break;
            }
            // While openingPIP is true, Update returns at once, so stick input cannot change the
            // selection mid-transition.
            openingPIP = true;
            yield return new WaitUntil(() => MapManager.Instance().haveViewsLoaded());
            GameObjectives.SetTarget(anObjectiveGroup, anObjectiveIndex);
            GameObjectives.EnablePip(anObjectiveGroup, anObjectiveIndex, GameObjectives.PipType.STEP1);
            GameObjectives.EnablePip(anObjectiveGroup, anObjectiveIndex, GameObjectives.PipType.STEP2);
            GameObjectives.RefreshGroup(GameObjectives.Group.PRIMARY);
            if (ConsoleInteractionHandler.Instance != null)
            {
                // inPIPMode was set true at the start of this coroutine, so this wait passes at
                // once unless the field has been set false since.
                yield return new WaitUntil(() => inPIPMode);
            }
            TooglePageChildren(false);
            // The help text goes to the first text child of the help object, which is then shown
            // in place of the hidden page children.
            parentObject[1].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = addText;
            parentObject[1].transform.GetChild(0).GetComponent<TextMeshProUGUI>().ForceMeshUpdate();
            parentObject[1].SetActive(true);
            openingPIP = false;
            if (ConsoleInteractionHandler.Instance)
            {
                notebookManager.ConsoleOpenObjectives();
            }
            yield break;
        }

        openingPIP = true;
        var visor = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        var escenario = visor.GetEscenario();
        visor.SetCamara(camIndex);
        yield return new WaitUntil(() => MapManager.Instance().haveViewsLoaded());

        // Waits until at least three frames after the previous view change. lastFrame starts at 0,
        // so the first wait ends by frame 3.
        yield return new WaitUntil(() => Time.frameCount >= lastFrame + 3);
        lastFrame = Time.frameCount;
        GameObjectives.SetTarget(anObjectiveGroup, anObjectiveIndex);
        GameObjectives.EnablePip(anObjectiveGroup, anObjectiveIndex, GameObjectives.PipType.STEP1);
        GameObjectives.EnablePip(anObjectiveGroup, anObjectiveIndex, GameObjectives.PipType.STEP2);
        GameObjectives.RefreshGroup(GameObjectives.Group.PRIMARY);
        if (ConsoleInteractionHandler.Instance != null)
        {
            yield return new WaitUntil(() => inPIPMode);
        }
        TooglePageChildren(false);
        // The same resource path as the existence check above, so the sprite is known to load
        // here.
        mapImage.sprite = Resources.Load<Sprite>("NotebookObjectiveGuides/" + Globals.g_pGlobalInfo.GetMision() + "/" + camIndex);
        float imageDimension = mapImage.sprite.texture.height;
        // Height is a float, so this is floating-point division: a 1024 × 512 texture gives a
        // ratio of 2.
        float imageRatio = mapImage.sprite.texture.width / imageDimension;
        mapImage.GetComponent<AspectRatioFitter>().aspectRatio = imageRatio;
        parentObject[0].SetActive(true);
        // The map rect's height divided by 518 goes into oldX and its width divided by 652 into
        // oldY, and they size the arrow pivot as (width part, height part).
        float oldX = mapImage.GetComponent<RectTransform>().rect.height / 518;
        float oldY = mapImage.GetComponent<RectTransform>().rect.width / 652;
        arrowPivotTransform.sizeDelta = new Vector2(oldY, oldX);
        Vector3 worldPosit3 = UnityToGame.GetUnityPos(GameObjectives.GetTargetMapPos(anObjectiveGroup, anObjectiveIndex));
        //Changed arrow pos to new map manager map size
        float scenarioXScale = AdjustMapAxis(camIndex, MiniMapInfo.GetCurrentMapSize()).x;
        float scenarioYScale = AdjustMapAxis(camIndex, MiniMapInfo.GetCurrentMapSize()).y;
        float newX = 0;
        float newY = 0;
        // The target's world x and z are shifted by half the map size and divided by the full size
        // to give a 0–1 fraction. Example: size 100 and x 25 give (50 + 25) / 100 = 0.75, times
        // oldY.
        newX = oldY * ((scenarioXScale / 2 + worldPosit3.x) / (scenarioXScale));
        newY = oldX * ((scenarioYScale / 2 + worldPosit3.z) / (scenarioYScale));
        arrowTransform.anchoredPosition = new Vector3(newX, newY, 0);
        openingPIP = false;
        if (ConsoleInteractionHandler.Instance)
        {
            notebookManager.ConsoleOpenObjectives();
        }
    }

    /// <summary>
    /// Stopping coroutines mid-transition would otherwise leave openingPIP true and block
    /// navigation, so it is cleared here along with the objective picture-in-picture.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
        openingPIP = false;
        GameObjectives.DisablePip();
    }

    /// <summary>
    /// Records the viewer's scenario, camera and full state for TooglePageChildren, switches to the
    /// objective's scenario if needed, then starts ChangeView. Without a console handler, right
    /// mouse clicks are ignored.
    /// </summary>
    private void OnObjectiveClicked(GameObjectives.Group anObjectiveGroup, int anObjectiveIndex, BaseEventData eventData)
    {
        // The cast is reached only when there is no console handler, since the && stops at the
        // first operand otherwise; gamepad clicks pass null event data and only happen with a
        // handler present.
        if (!ConsoleInteractionHandler.Instance && ((PointerEventData)eventData).button == PointerEventData.InputButton.Right)
        {
            return;
        }
        CVentanaVisorMundo visor = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        prevEscenario = visor.GetEscenario();
        prevCamera = visor.GetCamara();
        savedViews = Globals.g_pJuego.GetGestorVentanasVisor().SaveEstadoActualVisores();
        int targetEscenario = 0;
        int mapEscenario = GameObjectives.GetTargetMapScenario(anObjectiveGroup, anObjectiveIndex);
        // The objective's scenario is used only if it is 2D; otherwise the target is scenario 0.
        if (Globals.g_pMundo.GetDescEscenario(mapEscenario).Is2D())
        {
            targetEscenario = mapEscenario;
        }
        // The scenario is changed only when it differs, after the previous one has been saved
        // above.
        if (visor.GetEscenario() != targetEscenario)
        {
            visor.SetEscenarioExternamente(targetEscenario);
        }
        StartCoroutine(ChangeView(anObjectiveGroup, anObjectiveIndex));
    }
}
