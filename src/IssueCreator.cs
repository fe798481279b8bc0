/*
 * Fetches one project's issues through IssuesAPI in a coroutine and writes each issue's summary to
 * the Unity log.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.API;
using UnityEngine.Networking;


public class IssueCreator : MonoBehaviour
{

    public void GetIssuesFromProject(int id)
    {
        StartCoroutine(IssuesAPI.GetIssuesFromProject(id, new Dictionary<string, string>(), (IssueList issues, string err) =>
        {
            // On error the issue list is not read at all; only the error is logged.
            if (err != null)
            {
                Debug.LogError(err);
                return;
            }

            foreach (Issue issue in issues.issues)
            {
                LogIssue(issue);
            }
        }));

    }

    private void LogIssue(Issue issue)
    {
        Debug.Log(issue.summary);
    }
}
