/*
 * Keeps the single in-progress bug report for the in-game form and sends it through IssuesAPI. The
 * report is built on first access to CurrentIssue, capturing screenshot and output log
 * attachments; text and toggle handlers then edit it and fire optional update callbacks.
 * Submission adds the allowed, valid files, starts the upload coroutine and clears the report,
 * while CommandosOpen and CommandosClose pause and later restore the application mode around the
 * form.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.API;
using System.IO;
using UnityEngine.Networking;
using System;
using Assets._04_Scripts.IssueReporting;
using Assets._04_Scripts;

public class IssueFormManager : MonoBehaviour
{

    public Action<Issue> m_SubmissionSucceededCallback;
    public Action<Issue, string> m_SubmissionFailedCallback;
    public Action<Issue> m_SubmissionStartedCallback;
    public Action m_SummaryUpdatedCallback;
    public Action m_DescriptionUpdatedCallback;
    public Action m_ContextUpdatedCallback;
    static IssueFormManager m_Instance;
    private Issue m_currentIssue;
    CGestorAplicacion.TModo prevModo;

    public static IssueFormManager Instance
    {
        get { return m_Instance; }
        // A second manager destroys its own GameObject and leaves the first as Instance.
        private set
        {
            if (m_Instance != null)
            {
                Destroy(value.gameObject);
                return;
            }
            m_Instance = value;
        }
    }

    string LogFilePath
    {
        get
        {

            // Fixed path under the user profile folder; it is not checked here, and Attachment
            // leaves isValid false when the file is absent.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library/Logs/Unity/Player.log");
        }
    }
    string ScreenshotPath
    {
        get
        {
            // Returns an empty string when no screenshot exists, which UpdateScreenshot treats as
            // nothing to attach.
            string screenshotPath = Application.persistentDataPath + "/IssueScreenshot.jpg";
            if (File.Exists(screenshotPath))
            {
                return screenshotPath;
            }
            else
            {
                return "";
            }
        }
    }
    public Issue CurrentIssue
    {
        get
        {
            // The field is assigned before the Update calls run, so their own CurrentIssue reads
            // return this new issue instead of building another.
            if (m_currentIssue == null)
            {
                m_currentIssue = new Issue("", "", "", "Beta 3", Assets.API.API.RoutingSettings.m_IssueProject);
                m_currentIssue.tags.Add(new Tag("In-game Form"));
                UpdateScreenshot();
                UpdateOutputLog();
                UpdateSaveFile();
            }

            return m_currentIssue;
        }
        private set
        {
            m_currentIssue = value;
        }
    }

    private void Awake()
    {
        // Outside the public beta the object is scheduled for destruction; Destroy takes effect
        // later in the frame, so Instance is still assigned below.
        if (!CommonPersistent.isPublicBeta)
        {
            Debug.LogError("BETA BUG REPORTING IS STILL IN THE BUILD - DELETE ME");
            Destroy(gameObject);
        }
        Instance = this;
    }

    /// <summary>
    /// Each text update writes into the current issue, creating it first if needed, then notifies
    /// the form.
    /// </summary>
    public void UpdateSummary(string newSummary)
    {
        CurrentIssue.summary = newSummary;
        if (m_SummaryUpdatedCallback != null)
        {
            m_SummaryUpdatedCallback();
        }
    }
    public void UpdateDescription(string newDescription)
    {
        CurrentIssue.description = newDescription;
        if (m_DescriptionUpdatedCallback != null)
        {
            m_DescriptionUpdatedCallback();
        }
    }

    public void UpdateContext(string newInfo)
    {
        CurrentIssue.additional_information = newInfo;
        if (m_ContextUpdatedCallback != null)
        {
            m_ContextUpdatedCallback();
        }
    }


    public void SubmitCurrentIssue()
    {
        if (m_SubmissionStartedCallback != null)
        {
            m_SubmissionStartedCallback(CurrentIssue);
        }

        // Attachment is null when its source file was never found, and isValid is false when a
        // check failed; both cases are left out of files.
        if (CurrentIssue.m_ScreenshotAllowed && CurrentIssue.screenshot != null && CurrentIssue.screenshot.isValid)
        {
            CurrentIssue.files.Add(CurrentIssue.screenshot);
        }

        if (CurrentIssue.m_SaveFileAllowed && CurrentIssue.saveFile != null && CurrentIssue.saveFile.isValid)
        {
            CurrentIssue.files.Add(CurrentIssue.saveFile);
        }

        if (CurrentIssue.m_LogAllowed && CurrentIssue.outputLog != null && CurrentIssue.outputLog.isValid)
        {
            CurrentIssue.files.Add(CurrentIssue.outputLog);
        }

        StartCoroutine(IssuesAPI.Create(new Dictionary<string, string>(), CurrentIssue, (Issue i, string err) =>
        {
            // CommandosClose runs only when the matching outcome callback is registered, so
            // without one the mode set by CommandosOpen stays in effect.
            if (err != null)
            {
                Debug.LogError(err);

                if (m_SubmissionFailedCallback != null)
                {
                    m_SubmissionFailedCallback(CurrentIssue, err);
                    CommandosClose();
                }
            }
            else
            {
                Debug.Log("Created Issue");

                if (m_SubmissionSucceededCallback != null)
                {
                    m_SubmissionSucceededCallback(CurrentIssue);
                    CommandosClose();
                }
            }
        }));

        // This runs as soon as the request starts, before its callback, so the next CurrentIssue
        // access builds a fresh issue.
        CurrentIssue = null;
    }
    public void CommandosOpen()
    {
        if (Globals.g_pJuego != null)
        {
            // The mode before opening is remembered for CommandosClose; briefing and interlude are
            // left running, every other mode is switched to pause.
            prevModo = Globals.g_pGestorAplicacion.GetTipoModoActivo();

            switch (prevModo)
            {
                case CGestorAplicacion.TModo.MODO_BRIEFING:
                case CGestorAplicacion.TModo.MODO_INTERLUDIO:
                    break;
                default:
                    Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_PAUSA);
                    break;
            }
        }
    }
    public void CommandosClose()
    {
        if (Globals.g_pJuego != null)
        {
            // Briefing or interlude resume to game mode; a mode that was already pause also goes
            // to game mode, since restoring it would leave the game paused; any other mode is
            // restored as it was.
            switch (prevModo)
            {
                case CGestorAplicacion.TModo.MODO_BRIEFING:
                case CGestorAplicacion.TModo.MODO_INTERLUDIO:
                    Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
                    return;
                default:
                    if (prevModo != CGestorAplicacion.TModo.MODO_PAUSA)
                        Globals.g_pGestorAplicacion.SetModo(prevModo);
                    else
                        Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
                    break;
            }
        }
    }
    public void UpdateScreenshotRestriction(bool allowed)
    {
        CurrentIssue.m_ScreenshotAllowed = allowed;
    }

    public void UpdateSaveFileRestriction(bool allowed)
    {
        CurrentIssue.m_SaveFileAllowed = allowed;
    }

    public void UpdateLogFileRestriction(bool allowed)
    {
        CurrentIssue.m_LogAllowed = allowed;
    }

    /// <summary>
    /// Dropping the reference discards the edits; the next access builds a new issue with fresh
    /// attachments.
    /// </summary>
    public void CancelCurrentIssue()
    {
        CurrentIssue = null;
    }

    public void UpdateScreenshot()
    {
        string screenshotPath = ScreenshotPath;

        // A new Attachment rereads and re-encodes the file, replacing any earlier screenshot.
        if (!string.IsNullOrEmpty(screenshotPath))
            CurrentIssue.screenshot = new Attachment(screenshotPath);
    }

    public void UpdateOutputLog()
    {
        string outputLogPath = LogFilePath;
        if (!string.IsNullOrEmpty(outputLogPath))
            CurrentIssue.outputLog = new Attachment(outputLogPath);

    }



    public void WriteCurrentRoutingSettingsToFile()
    {


    }
    public void UpdateSaveFile()
    {
        string saveFilePath = null;

        if (!string.IsNullOrEmpty(saveFilePath))
            CurrentIssue.saveFile = new Attachment(saveFilePath);
    }
}
