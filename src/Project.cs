/*
 * Serializable holder for a project's name, filled by Issue's constructor.
 */
using System;

[Serializable]
public class Project
{
    public string name;
}
