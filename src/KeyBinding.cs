/*
 * Defines serializable key binding data: KeyBind pairs a default key with primary and secondary
 * action arrays, flags for character selection, notebook and zoom, and delegates that carry out
 * each kind of action. The group classes hold action arrays alone.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using static KeyBindActions;

[Serializable]
public class KeyBind
{
    public int id;
    public KeyCode defaultKeyCode;
    public OptionsGroup optionsGroup;
    public bool rebindableKey = false;
    public bool usableKey;
    public TJVKey[] action;
    public TJVKey[] secondaryAction;
    /// <summary>
    /// Delegates default to the shared KeyBindActions handlers and are marked NonSerialized.
    /// </summary>
    [NonSerialized] public System.Action<TJVKey[]> ExecuteJvkeyAction = KeyBindActions.UseJVKey;

    public bool characterSelect = false;
    public IdAliado.Val characterID;
    [NonSerialized] public System.Action<IdAliado.Val> ExecuteCharSelectAction = KeyBindActions.ChangeCharacter;
    public bool openManual = false;
    [NonSerialized] public System.Action openNotebook = KeyBindActions.OpenNotebookContentPage;
    public bool Zoom = false;

    // Delegates are not saved (the load refuses them), so a loaded binding gets the shared handlers back.
    [System.Runtime.Serialization.OnDeserialized]
    void RestoreActions(System.Runtime.Serialization.StreamingContext context)
    {
        // Newtonsoft runs this OnDeserialized callback after filling the fields, so the three
        // handlers always end up pointing at the shared KeyBindActions methods.
        ExecuteJvkeyAction = KeyBindActions.UseJVKey;
        ExecuteCharSelectAction = KeyBindActions.ChangeCharacter;
        openNotebook = KeyBindActions.OpenNotebookContentPage;
    }
}

[Serializable]
public class KeyBindGroups
{
    public TJVKey[] action;
    public TJVKey[] secondaryAction;
}

[Serializable]
public class KeyBindCharacterGroups {
    public TJVKey[] action;
    public TJVKey[] secondaryAction;
}

[Serializable]
public class KeyBindCommonGroups {
    public TJVKey[] action;
}

[Serializable]
public class KeyBindGeneralGroups {
    public TJVKey[] action;
}
