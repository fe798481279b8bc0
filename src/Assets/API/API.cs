/*
 * Static helpers for an issue-tracking web service. Path builds a URL from the shared base
 * address. Get and Post start a Unity coroutine through Request, which sends an authorized request
 * and passes the finished UnityWebRequest to a callback. The callback checks the status and then
 * calls RequestResponse or RequestError. RoutingSettings supplies the base URL and token to every
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IssueReporting.WebAPI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.API
{
    public abstract class API
    {
        public const string CONTENT_TYPE_JSON = "application/json";

        private static IssueReportRoutingSettings m_RoutingSettings;
        public static IssueReportRoutingSettings RoutingSettings
        {
            get
            {
                // Created on first read and cached, so later requests reuse one token and base
                // URL.
                if (m_RoutingSettings == null)
                {
                    m_RoutingSettings = new IssueReportRoutingSettings {
                        m_IssueProject = "Commandos 2 HD Remaster - Closed Beta",
                        m_Token = "<API_TOKEN>",
                        m_URL = "https://issues.example/api/rest/"
                    };
                }
                return m_RoutingSettings;
            }
        }

        internal static string Path(string path, Dictionary<string, string> properties)
        {
            // Substitution runs after concatenation, so keys inside the base URL are replaced too.
            return Resolve(RoutingSettings.m_URL + path, properties);
        }

        internal static string Resolve(string path, Dictionary<string, string> properties)
        {
            // Each pair acts on the previous result, in enumeration order; "issues/{id}" with
            // {"{id}": "7"} gives "issues/7". A null dictionary throws here.
            foreach (var pair in properties)
            {
                path = path.Replace(pair.Key, pair.Value);
            }
            
            return path;
        }

        internal static string RequestError(UnityWebRequest request)
        {
            var error = string.Empty;
            if (request.downloadHandler != null)
            {
                error = request.downloadHandler.text;
            }

            return string.Format("[api#error] request status code: {0}, data: ========= response: {1}, error: {2} ==========",
                request.responseCode, error, request.error);
        }
        
        internal static T RequestResponse<T>(UnityWebRequest request)
        {
            try
            {
                // A missing download handler or malformed JSON throws; the message is logged and
                // default(T) is returned.
                var response = JsonConvert.DeserializeObject<T>(request.downloadHandler.text);
                return response;
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Being an iterator, this body runs only when the enumerator is advanced. The callback
        /// then gets the request whatever its status, and methods other than GET or POST send
        /// nothing and call nothing.
        /// </summary>
        internal static IEnumerator Request(string url, string method, string data = null, Action<UnityWebRequest> onComplete = null)
        {
            switch (method)
            {
                case "GET":
                {
                    var request = UnityWebRequest.Get(url);
                    
                    request.SetRequestHeader("Authorization", RoutingSettings.m_Token);
                    yield return request.SendWebRequest();
                        
                    if (onComplete != null)
                    {
                        onComplete.Invoke(request);
                    }
                        
                    break;
                }
                case "POST":
                {
                    var request = UnityWebRequest.Post(url, data);
                        
                    request.method = "POST";
                    // Replacing the handlers that Post created makes the body exactly the UTF-8
                    // bytes of data and buffers the reply for reading.
                    request.downloadHandler = new DownloadHandlerBuffer();
                    request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(data));
                    request.SetRequestHeader("Authorization", RoutingSettings.m_Token);
                    request.SetRequestHeader("Content-Type", CONTENT_TYPE_JSON);
                    yield return request.SendWebRequest();
                            
                    
                    if (onComplete != null)
                    {
                        onComplete.Invoke(request);
                    }
                        
                    break;
                }
            }
        }

        internal static IEnumerator Post(string url, object o, Action<UnityWebRequest> onComplete = null)
        {
            // JsonUtility runs at call time, not when the coroutine starts, so any exception it
            // raises reaches the caller.
            return Request(url, "POST", JsonUtility.ToJson(o), onComplete);
        }

        internal static IEnumerator Get(string url, Action<UnityWebRequest> onComplete = null)
        {
            return Request(url, "GET", null, onComplete);
        }

        internal static Action<T1, T2> WrapCallback<T1, T2>(Action<T1, T2> onCompleteCallback)
        {
            // A null callback becomes a no-op, so callers never need to check it.
            return onCompleteCallback ?? ((_arg1, _arg2) => { });
        }

    }
}
