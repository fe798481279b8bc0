/*
 * Serializable tag that holds one name, given at construction.
 */
using System;

namespace Assets._04_Scripts.IssueReporting
{
    [Serializable]
    public class Tag
    {
        public string name;

        public Tag(string name)
        {
            this.name = name;
        }
    }
}
