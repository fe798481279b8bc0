/*
 * Drives the in-game issue report window. F1 toggles the window. Opening it captures a screenshot
 * to the persistent data folder, and the window appears only once that file's write time changes.
 * The fields are filled from the form manager's current issue. The manager's update callbacks,
 * added in OnEnable and removed in OnDisable, re-check whether submit may be pressed. When
 * submission starts, the submitted panel replaces the issue panel and a please-wait overlay
 * animates until the manager reports either success, which hides it and selects OK, or failure,
 * which shows a failure text and closes the form five seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IssueReportUI : MonoBehaviour
{
    [SerializeField]
    private GameObject blurBackground;
    [SerializeField]
    Image m_ScreenshotImage;

    [SerializeField] IssueFormManager m_FormManager;
    [SerializeField] Transform m_FormParent;
    [SerializeField] TMP_InputField m_TitleField;
    [SerializeField] TMP_InputField m_DescriptionInputField;
    [SerializeField]
    TMP_InputField m_ContextInputField;
    [SerializeField] Toggle m_ScreenshotToggle;
    [SerializeField] Toggle m_SavefileToggle;

    [SerializeField] public Button m_SubmitButton;
    [Header("Submitted Window")]
    [SerializeField] GameObject m_SubmittedParent;
    [SerializeField] Text m_SubmittedTitleText;

    [SerializeField] GameObject m_IssueParent;
    [SerializeField]
    Button m_OkButton;
    [SerializeField]
    GameObject pleaseWaitOverlay;

    [SerializeField] TextMeshProUGUI pleaseWaitText;
    /// <summary>
    /// Set only by OnSubmissionFailed, where it makes DelayedSelectOkbutton end without selecting
    /// OK; reset whenever the component is enabled or disabled.
    /// </summary>
    private bool failed = false;
    
    /// <summary>
    /// Whether or not the Format GameObject is active
    /// </summary>
    public static bool isCurrentlyOpen;

    /// <summary>
    /// Write time of the screenshot file just before a new capture; OpenAfterScreenCapture waits
    /// until the file's time differs from it.
    /// </summary>
    DateTime prevImageDate = new DateTime();
    
    private void Awake()
    {
        // Starts in the closed state, which also calls CommandosClose on the form manager.
        CloseForm();
        EvaluateSubmitButton();
        
        // we add this to every field. just in case
        m_TitleField.onValidateInput += delegate (string input, int charIndex, char addedChar) { return MyValidate(input, charIndex, addedChar); };
        m_DescriptionInputField.onValidateInput += delegate (string input, int charIndex, char addedChar) { return MyValidate(input, charIndex, addedChar); };
        m_ContextInputField.onValidateInput += delegate (string input, int charIndex, char addedChar) { return MyValidate(input, charIndex, addedChar); };
        blurBackground.SetActive(false);
    }

    void OnEnable()
    {
        failed = false;
        // These subscriptions pair with the removals in OnDisable, so a disabled window gets no
        // callbacks and re-enabling does not add handlers twice.
        m_FormManager.m_SubmissionStartedCallback += OnSubmissionStarted;

        m_FormManager.m_SummaryUpdatedCallback += OnSummaryUpdated;
        m_FormManager.m_DescriptionUpdatedCallback += OnDescriptionUpdated;
        m_FormManager.m_ContextUpdatedCallback += OnContextUpdated;

        m_FormManager.m_SubmissionSucceededCallback += OnSubmissionSuccess;
        m_FormManager.m_SubmissionFailedCallback += OnSubmissionFailed;
        // Re-checked on enable because the current issue may have changed while the window was
        // disabled.
        EvaluateSubmitButton();
    }

    void OnDisable()
    {
        failed = false;
        m_FormManager.m_SubmissionStartedCallback -= OnSubmissionStarted;

        m_FormManager.m_SummaryUpdatedCallback -= OnSummaryUpdated;
        m_FormManager.m_DescriptionUpdatedCallback -= OnDescriptionUpdated;
        m_FormManager.m_ContextUpdatedCallback -= OnContextUpdated;

        m_FormManager.m_SubmissionSucceededCallback -= OnSubmissionSuccess;
        m_FormManager.m_SubmissionFailedCallback -= OnSubmissionFailed;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            // OpenForm toggles, so F1 also closes an open form.
            OpenForm();
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            Application.OpenURL("https://steamcommunity.com/app/1185830/discussions/0/");
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            TestTab();
        }
    }

    /// <summary>
    /// Used to open the form, called from the button to Read Guidelines on the main page
    /// </summary>
    public void OpenForm()
    {
        isCurrentlyOpen = true;
        // If the form is already showing, this call closes it instead; CloseForm resets
        // isCurrentlyOpen after it was set true above.
        if (m_FormParent.gameObject.activeInHierarchy)
        {
            CloseForm();
            return;
        }
        m_FormManager.CommandosOpen();
        prevImageDate = File.GetLastWriteTime(Application.persistentDataPath + "/IssueScreenshot.jpg");
        // Unity writes this file at the end of the frame, not during the call, so the form is
        // shown from a coroutine that waits for the file.
        ScreenCapture.CaptureScreenshot(Application.persistentDataPath + "/IssueScreenshot.jpg");

        // Fields are cleared before being refilled from the current issue.
        m_DescriptionInputField.text = "";
        m_TitleField.text = "";
        m_ContextInputField.text = "";

        m_TitleField.text = m_FormManager.CurrentIssue.summary;
        m_DescriptionInputField.text = m_FormManager.CurrentIssue.description;
        m_ScreenshotToggle.isOn = m_FormManager.CurrentIssue.m_ScreenshotAllowed;
        m_SavefileToggle.isOn = m_FormManager.CurrentIssue.m_SaveFileAllowed;

        StartCoroutine(OpenAfterScreenCapture());
    }

    IEnumerator OpenAfterScreenCapture()
    {
        bool isDone = false;
        // Polls once per frame with no time limit; the form stays hidden until the file's write
        // time changes.
        while (!isDone)
        {
            if (File.GetLastWriteTime(Application.persistentDataPath + "/IssueScreenshot.jpg") != prevImageDate)
            {
                isDone = true;
            }
            yield return null;
        }
        blurBackground.SetActive(true);
        // LoadPNG also re-saves the file as a compressed JPEG, so the manager's UpdateScreenshot
        // below runs on that smaller file.
        m_ScreenshotImage.sprite = LoadPNG(Application.persistentDataPath + "/IssueScreenshot.jpg");
        m_FormManager.UpdateScreenshot();
        m_FormManager.UpdateOutputLog();
        m_FormParent.gameObject.SetActive(true);
        m_IssueParent.SetActive(true);
        m_TitleField.ActivateInputField();
    }

    /// <summary>
    /// Closes the form
    /// </summary>
    public void CloseForm()
    {
        isCurrentlyOpen = false;
        blurBackground.SetActive(false);
        m_FormManager.CommandosClose();
        m_SubmittedParent.SetActive(false);
        m_FormParent.gameObject.SetActive(false);
        m_ScreenshotImage.sprite = null;
        StopCoroutine(OpenAfterScreenCapture());
    }

    /// <summary>
    /// Opens the submitted screen, which is shown after the issue has been submitted
    /// </summary>
    public void OpenSubmittedScreen(Issue issue)
    {
        m_SubmittedTitleText.text = issue.summary;
        m_IssueParent.SetActive(false);
        m_SubmittedParent.SetActive(true);
        StartCoroutine(DelayedSelectOkbutton());
    }

    public void OnSubmissionSuccess(Issue issue)
    {
        pleaseWaitOverlay.SetActive(false);
    }

    public void OnSubmissionFailed(Issue issue, String error)
    {
        pleaseWaitOverlay.SetActive(true);
        // Stops by name, which matches the coroutine started with StartCoroutine in
        // OpenSubmittedScreen.
        StopCoroutine("DelayedSelectOkbutton");
        failed = true;
        pleaseWaitText.text = LocalizationManager.GetTranslation("OpenBeta/BUG_REPORT_WAIT_FAIL");
        // Closes the whole form five seconds after the failure text appears.
        Invoke("CloseForm", 5f);
    }

    /// <summary>
    /// Waiting for the api to return while the window is open
    /// </summary>
    IEnumerator DelayedSelectOkbutton()
    {
        pleaseWaitOverlay.SetActive(true);
        int dotCount = 0;
        // OnSubmissionSuccess hides the overlay, which ends this loop and lets the OK button be
        // selected.
        while (pleaseWaitOverlay.activeSelf)
        {
            if (failed)
            {
                yield break;
            }
            pleaseWaitText.text = LocalizationManager.GetTranslation("OpenBeta/BUG_REPORT_WAIT_TEXT");
            for (int i = 0; i < dotCount; i++)
            {
                pleaseWaitText.text += ".";
            }
            // dotCount goes up on frames whose number is a multiple of 30 and wraps after 3. For
            // example, after frames 30, 60 and 90 the text ends in three dots, and frame 120
            // clears them.
            if (Time.frameCount % 30 == 0)
            {
                if (dotCount < 3)
                {
                    dotCount++;
                }
                else
                {
                    dotCount = 0;
                }
            }
            yield return null;
        }
        m_OkButton.GetComponentInChildren<Button>().Select();
    }


    private Sprite LoadPNG(string path)
    {
        if (File.Exists(path))
        {
            byte[] fileData = File.ReadAllBytes(path);
            // The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image.
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(fileData);
            // Overwrites the screenshot with a quality-50 JPEG of the same image.
            File.WriteAllBytes(Application.persistentDataPath + "/IssueScreenshot.jpg", tex.EncodeToJPG(50));
            return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        return null;
    }

    void OnSubmissionStarted(Issue issue)
    {
        OpenSubmittedScreen(issue);
    }

    #region EVALUATE SUBMIT BUTTON

    void OnDescriptionUpdated()
    {
        EvaluateSubmitButton();
    }

    void OnSummaryUpdated()
    {
        EvaluateSubmitButton();
    }

    void OnContextUpdated()
    {
        EvaluateSubmitButton();
    }

    void EvaluateSubmitButton()
    {
        // Submit is enabled only when summary, description and additional information are all
        // non-empty.
        if (string.IsNullOrEmpty(m_FormManager.CurrentIssue.summary)
            || string.IsNullOrEmpty(m_FormManager.CurrentIssue.description)
            || string.IsNullOrEmpty(m_FormManager.CurrentIssue.additional_information))
        {
            m_SubmitButton.interactable = false;
            return;
        }

        m_SubmitButton.interactable = true;
    }

    /// <summary>
    /// Overide the tab key to use the fields
    /// </summary>
    void TestTab()
    {
        // The checks run in sequence within one call, so a single Tab moves focus from one field
        // toward the next.
        if (m_TitleField.isFocused)
        {
            m_DescriptionInputField.ActivateInputField();
        }

        if (m_DescriptionInputField.isFocused)
        {
            m_ContextInputField.ActivateInputField();
        }

        if (m_ContextInputField.isFocused)
        {
            // With all fields filled, Tab from the context field moves to the submit button.
            if (m_SubmitButton.interactable)
            {
                m_SubmitButton.GetComponentInChildren<Button>().Select();
                return;
            }
            // If both summary and description are empty, the description field is activated last.
            if (string.IsNullOrEmpty(m_FormManager.CurrentIssue.summary))
            {
                m_TitleField.ActivateInputField();
            }
            if (string.IsNullOrEmpty(m_FormManager.CurrentIssue.description))
            {
                m_DescriptionInputField.ActivateInputField();
            }
        }
    }
    #endregion

    /// <summary>
    /// Stops the player from inputting a tab in the input fields
    /// </summary>
    private char MyValidate(string input, int charIndex, char charToValidate)
    {
        if (charToValidate == '\t') // Special tab character
        {
            // Returning zero rejects the character, so it is never inserted.
            return (char)0; // Invalid character
        }
        return charToValidate;
    }
}
