/*
 * Serializable bug report with text fields, category, project, tags and attachments. The
 * constructor turns each non-empty path into an Attachment in files; screenshot, output log and
 * save file stay separate until submission adds the ones still allowed and valid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Assets._04_Scripts.IssueReporting;

[Serializable]
public class Issue
{
    public string summary;
    public string description;
    public string additional_information;
    public Category category;
    public Project project;
    public List<Attachment> files = new List<Attachment>();
    public List<Tag> tags = new List<Tag>();

    public Attachment screenshot;
    public Attachment outputLog;
    public Attachment saveFile;

    /// <summary>
    /// All three allow flags start true, so each optional attachment is sent unless a form toggle
    /// turns it off.
    /// </summary>
    public bool m_ScreenshotAllowed = true;
    public bool m_SaveFileAllowed = true;
    public bool m_LogAllowed = true;

    public Issue(string summary, string description, string additionalInfo, string category, string projectName, params string[] attachmentPaths)
    {
        // Process the attachments so they're more easily accessible for HTTP requests later
        List<Attachment> processedAttachments = new List<Attachment>();
        for (int i = 0; i < attachmentPaths.Length; i++)
        {
            // Null or empty paths are skipped; any other path is kept even if Attachment leaves
            // isValid false for a missing or oversized file.
            if (string.IsNullOrEmpty(attachmentPaths[i]))
            {
                continue;
            }

            processedAttachments.Add(new Attachment(attachmentPaths[i]));
        }

        // Store data
        this.summary = summary;
        this.description = description;

        this.category = new Category() { name = category };
        this.project = new Project() { name = projectName };
        this.files.AddRange(processedAttachments);
    }
}
