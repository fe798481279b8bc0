/*
 * Issue-service endpoints built on API. Create posts an issue and GetIssuesFromProject lists a
 * project's issues. Each returns a coroutine for the caller to run and reports through a callback
 * that receives either a result and null or null and an error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IssueReporting.WebAPI;
using UnityEngine;

namespace Assets.API
{
    internal class IssuesAPI : API
    {
        private static readonly string ISSUES_PATH = "issues";
        private static readonly string PROJECT_ID_PARAM = "?project_id=";
        
        public static IEnumerator Create(Dictionary<string, string> properties, Issue issue, Action<Issue, string> onCompleteCallback = null)
        {
            var onComplete = WrapCallback(onCompleteCallback);

            // Only Path and the JSON serialization run inside this try; sending happens later
            // inside the coroutine, and its failures arrive through the status check instead.
            try
            {
                return Post(Path(ISSUES_PATH, properties), issue, request =>
                {
                    // Success requires exactly 201; any other code, including other 2xx codes,
                    // becomes an error message.
                    if (request.isNetworkError || request.responseCode != 201)
                    {
                        onComplete.Invoke(null, RequestError(request));
                        return;
                    }

                    onComplete.Invoke(RequestResponse<Issue>(request), null);
                });    
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                onComplete.Invoke(null, e.Message);
            }

            // Reached only after a setup exception, so callers must handle a null enumerator.
            return null;
        }
        
        public static IEnumerator GetIssuesFromProject(int projectId, Dictionary<string ,string> properties,
            Action<IssueList, string> onCompleteCallback)
        {
            var onComplete = WrapCallback(onCompleteCallback);

            try
            {
                // With projectId 5 the relative path is "issues?project_id=5" before placeholder
                // substitution.
                return Get(Path(ISSUES_PATH + PROJECT_ID_PARAM + projectId, properties), request =>
                {
                    if (request.isNetworkError || request.responseCode != 200)
                    {
                        onComplete.Invoke(null, RequestError(request));
                        return;
                    }

                    onComplete.Invoke(RequestResponse<IssueList>(request), null);
                });    
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                
                onComplete.Invoke(null, e.Message);
            }

            return null;
        }

    }
}
