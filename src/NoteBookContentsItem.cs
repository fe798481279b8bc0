/*
 * Holds one contents row's id, entry key, button and label references.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoteBookContentsItem : MonoBehaviour
{
    public int id;
    public string itemKey;
    public Button button;
    public TMPro.TextMeshProUGUI text;
}
