/*
 * Serializable holder for an issue category's name, filled by Issue's constructor.
 */
using System;

[Serializable]
public class Category
{
    public string name;
}
