/*
 * Serializable token, base URL and project name, read by API's requests.
 */
using System;

namespace IssueReporting.WebAPI
{
    [Serializable]
    public class IssueReportRoutingSettings
    {
        public string m_Token;
        public string m_URL;
        public string m_IssueProject;
    }
}
