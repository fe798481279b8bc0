/*
 * Enables the attached Text once at Start. OnInputChanged only fetches the Text component when it
 * is missing, so it changes nothing that is displayed, and Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text counterpart of <see cref="HUD_ShowConsoleButtonImage"/>
/// </summary>
[RequireComponent(typeof(Text))]
public class HUD_ShowConsoleButtonText : MonoBehaviour
{
    readonly bool isMenu = true;
    Text aText;

    void Awake()
    {
        aText = GetComponent<Text>();

    }

    void Start()
    {
        if (InputManager.Instance() != null)
        {
            OnInputChanged();
        }

        aText.enabled = true;
    }

    public void OnInputChanged()
    {
        if (aText == null)
            aText = GetComponent<Text>();
    }

    void Update()
    {
    }
}
