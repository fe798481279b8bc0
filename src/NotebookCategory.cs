/// <summary>
/// Notebook sections, in the order of NoteBookEntries.mainCategories. Callers cast the page
/// number to it, so MainMenu (the contents root) must stay 0 and General 4.
/// </summary>
public enum NotebookCategory
{
    MainMenu = 0,
    Weapons = 1,
    Equipment = 2,
    CommandoTechniques = 3,
    General = 4
}
