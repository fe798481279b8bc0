/*
 * Drives one row of the key rebinding menu, identified by id. Init finds the key currently mapped
 * to the bind with that id and shows its name, greying out binds that cannot be rebound.
 * ChangeKeyBind starts a coroutine that shows a prompt in the front-end or pause menu, waits
 * through NewButtonPressed for an accepted key, then moves or swaps the mapping in
 * configurableKeyBinds and flags KeyBindManager that bindings changed. Update keeps the label in
 * step when a swap from another row or a reset moves this bind to a different key.
 */
using System;
using System.Collections;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

[SerializeField]
public partial class ChangeKeyBinds : MonoBehaviour
{
    /// <summary>
    /// Matched against KeyBind.id in the table to find this row's binding.
    /// </summary>
    public int id;
    public Text keyBindText;
    public Text keyBindName;
    public KeyCode currentKeyCode;
    /// <summary>
    /// Set by NewButtonPressed to the key pressed during the rebind prompt.
    /// </summary>
    public KeyCode newKeyCode;
    public KeyBind thisKeyBind;
    public KeyBindActions keyBindActions;

    public void Init()
    {
        // Keeps the KeyBindActions returned by KeyBindManager; all later lookups and edits on this
        // row go through it.
        keyBindActions = KeyBindManager.Instance().GetKeyBinds();


        // Scans every KeyCode for one present in the table whose bind carries this row's id; if
        // none matches, the row keeps its current fields.
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
        {
            if (KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds.ContainsKey(key) && keyBindActions.configurableKeyBinds[key].id == id)
            {
                currentKeyCode = key;
                thisKeyBind = keyBindActions.configurableKeyBinds[key];
                keyBindText.text = GetStringName();

                if (!keyBindActions.configurableKeyBinds[key].rebindableKey)
                {
                    // Non-rebindable binds lose the row animation and are shown in grey (169, 169,
                    // 169).
                    gameObject.GetComponent<Animator>().enabled = false;
                    keyBindText.color = new Color32(169, 169, 169, 255);
                    keyBindName.color = new Color32(169, 169, 169, 255);
                }

                // The label comes from localization, keyed by this GameObject's name under
                // KeybindStrings/.
                keyBindName.text = LocalizationManager.GetTranslation("KeybindStrings/" + this.gameObject.name);
            }
        }
    }


    void Update()
    {
        //bugfix for binding key rebinds correctly for resetting
        if (keyBindActions.configurableKeyBinds.ContainsValue(thisKeyBind))
        {

            // Finds the first key whose value equals thisKeyBind; if it differs from
            // currentKeyCode, the bind has moved and the shown key is refreshed.
            KeyCode key = keyBindActions.configurableKeyBinds.FirstOrDefault(x => x.Value == thisKeyBind).Key;


            if (key != this.currentKeyCode)
            {
                currentKeyCode = key;
                keyBindText.text = GetStringName();
            }
        }


    }

    public void ChangeKeyBind()
    {
        // currentKeyCode must be a key of the table when this runs; requests on non-rebindable
        // binds are ignored.
        if (!keyBindActions.configurableKeyBinds[currentKeyCode].rebindableKey)
        {
            return;
        }

        this.StartCoroutine(WaitForKeyDown());
    }

    private IEnumerator WaitForKeyDown()
    {
        if (keyBindActions.configurableKeyBinds.ContainsKey(currentKeyCode))
        {
            // The prompt lives in the front-end menu when FEManager exists, otherwise in the pause
            // menu, whose inKeyRebindState is set while waiting.
            if (FEManager.Instance() != null)
            {
                FEManager.Instance().inKeyRebindState = true;
                FEManager.Instance().GetGameobjectByName("OptionsChangeKeyBind").SetActive(true);
            }
            else if (PauseManager.Instance() != null)
            {
                PauseManager.Instance().inKeyRebindState = true;
                PauseManager.Instance().GetGameobjectByName("OptionsChangeKeyBind").SetActive(true);
            }

            // hold up exec of my fn until pred is true
            yield return new WaitUntil(() => { return NewButtonPressed(); });


            // The bind being moved is kept before the table changes.
            KeyBind tempKeyBind = keyBindActions.configurableKeyBinds[currentKeyCode];

            // Example: W maps to Forward and the new key is S. If S is free, W is removed and S
            // maps to Forward; if S maps to Back, the two swap, giving W to Back and S to Forward.
            if (!keyBindActions.configurableKeyBinds.ContainsKey(newKeyCode))
            {
                keyBindActions.configurableKeyBinds.Remove(currentKeyCode);
                keyBindActions.configurableKeyBinds.Add(newKeyCode, tempKeyBind);
            }
            else //swap keys
            {
                // In a swap the other row's label is refreshed by its own Update, which now finds
                // its bind under the old key.
                keyBindActions.configurableKeyBinds[currentKeyCode] = keyBindActions.configurableKeyBinds[newKeyCode];
                keyBindActions.configurableKeyBinds[newKeyCode] = tempKeyBind;
            }

            currentKeyCode = newKeyCode;
            keyBindText.text = GetStringName();
            KeyBindManager.Instance().keybindsChanged = true;

            if (FEManager.Instance() != null)
            {
                FEManager.Instance().inKeyRebindState = false;
                FEManager.Instance().GetGameobjectByName("OptionsChangeKeyBind").SetActive(false);
            }
            else if (PauseManager.Instance() != null)
            {
                PauseManager.Instance().inKeyRebindState = false;
                PauseManager.Instance().GetGameobjectByName("OptionsChangeKeyBind").SetActive(false);
            }
            // The hidden prompt held the selection: it goes back to this row, for the arrows.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    private bool NewButtonPressed()
    {
        // While the issue report window is open in a public beta build, keystrokes are not taken
        // as a new binding.
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
        {
            return false;
        }
        // Escape cancels: the prompt is hidden and selection restored here, and StopAllCoroutines
        // ends the waiting coroutine, so the table is left unchanged.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (FEManager.Instance() != null)
            {
                FEManager.Instance().inKeyRebindState = false;
                FEManager.Instance().GetGameobjectByName("OptionsChangeKeyBind").SetActive(false);
            }
            else if (PauseManager.Instance() != null)
            {
                PauseManager.Instance().inKeyRebindState = false;
                PauseManager.Instance().GetGameobjectByName("OptionsChangeKeyBind").SetActive(false);
            }
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
            this.StopAllCoroutines();
            return false;
        }

        // The first KeyCode in enum order that went down this frame and passes CheckAvailableKeys
        // becomes the new key.
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
        {
            if (Input.GetKeyDown(key) && KeyBindInfo.CheckAvailableKeys(key))
            {
                newKeyCode = key;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Text shown for the current key: its description in the key tables, else the key's name.
    /// </summary>
    private string GetStringName()
    {
        return ((KeyBindInfo.AvailableKeyCodes)currentKeyCode).GetDescription()
            ?? ((KeyBindInfo.NonRebindableKeyCodes)currentKeyCode).GetDescription()
            ?? currentKeyCode.ToString();
    }
}
