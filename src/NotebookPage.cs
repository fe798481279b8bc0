using UnityEngine;

/// <summary>
/// Base of the notebook's pages (contents, info, objectives). NotebookManager shows one page at a
/// time and calls ClosePage on the page it leaves, so each page clears what it built.
/// </summary>
public abstract class NotebookPage : MonoBehaviour
{
    public abstract void ClosePage();
}
