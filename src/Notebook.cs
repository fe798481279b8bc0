/*
 * Controls the in-game notebook window. OnOpenNotebook fills the exit hint, marks the window open
 * and may jump to the page for a given section, and OnCloseNotebook hides it again. While open,
 * Update swaps between the normal and picture-in-picture hint labels. It also handles back input
 * from Escape, the right mouse button, gamepad B or Start, which either closes the notebook,
 * leaves picture-in-picture on the objectives page, or steps back through pages in GoToPrevPages.
 * All page access goes through NotebookManager.Instance.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

public class Notebook : MonoBehaviour {
    public Text m_labelOrigin;
    public Text m_labelSection;
    public TextMeshProUGUI helpText;
    public TextMeshProUGUI helpTextPip;
    private Vector3 originalHelpTextPos = Vector3.zero;  
    private bool m_isOpen;
    /// <summary>
    /// Holds the last section jumped to. Reopening with the same section keeps the current page,
    /// and closing clears it so the next open jumps again.
    /// </summary>
    private string prevString;

    private void	Start()
	{
		if (m_labelOrigin != null)
		{
			m_labelOrigin.text = "";
		}

		if (m_labelSection != null)
		{
			m_labelSection.text = "";
		}
	}

    public void OnEnable()
    {
        // Both hint labels get this sprite asset when FontResources finds it; otherwise they keep
        // their current asset.
        TMP_SpriteAsset vAsset = FontResources.getFontSpriteAsset("1.3");
        if (vAsset != null)
        {
            helpText.spriteAsset = vAsset;
            helpTextPip.spriteAsset = vAsset;
        }
    }

    /// <summary>
    /// Raycasts all UI under the mouse position and reports whether any hit object has a Button
    /// component.
    /// </summary>
    private bool IsPointerOverUIButton() {
        var eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        for (int i = 0; i < results.Count; i++) {
            if (results[i].gameObject.GetComponent<Button>()) {
                return true;
			}
        }

        return false;
    }

    private void Update() {
		if(!m_isOpen)
		{
			return;
		}

		if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen) return;

		// The full hint shows outside picture-in-picture unless the previous mode was the
		// inventory. The PIP hint takes over only once PIP has finished opening.
		if (!NotebookManager.Instance.GetNotebookObjectivePage().inPIPMode && !helpText.gameObject.activeInHierarchy && Globals.g_pGestorAplicacion.GetTipoModoActivoAnterior() != CGestorAplicacion.TModo.MODO_INVENTARIO){
			helpText.gameObject.SetActive(true);
            helpTextPip.gameObject.SetActive(false);
        } else if(NotebookManager.Instance.GetNotebookObjectivePage().inPIPMode && helpText.gameObject.activeInHierarchy && !NotebookManager.Instance.GetNotebookObjectivePage().openingPIP) {
            helpText.gameObject.SetActive(false);
            helpTextPip.gameObject.SetActive(true);
        }

		// On the objectives page this input closes the notebook outside PIP. Once PIP has finished
		// opening, it instead hides the overlay guide and both parent objects, disables PIP and
		// restores the page's children.
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Mouse1))
		{
			if (NotebookManager.Instance.GetNotebookObjectivePage().gameObject.activeSelf)
			{
				if (!NotebookManager.Instance.GetNotebookObjectivePage().inPIPMode)
				{
					GameToUnity.CloseNotebook();
				}
				else if (!NotebookManager.Instance.GetNotebookObjectivePage().openingPIP)
				{
					NotebookManager.Instance.GetNotebookObjectivePage().notebookOverlayGuide.gameObject.SetActive(false);
					NotebookManager.Instance.GetNotebookObjectivePage().parentObject[0].SetActive(false);
					NotebookManager.Instance.GetNotebookObjectivePage().parentObject[1].SetActive(false);
					GameObjectives.DisablePip();
					NotebookManager.Instance.GetNotebookObjectivePage().TooglePageChildren(true);
					NotebookManager.Instance.GetNotebookObjectivePage().inPIPMode = false;
				}
            }

			// On the contents or info page the same input steps back one level instead.
			if (NotebookManager.Instance.GetNotebookContentPage().gameObject.activeSelf || NotebookManager.Instance.GetNotebookInfoPage().gameObject.activeSelf)
			{
				GoToPrevPages();
			}
		}

		// Because && binds tighter than ||, a Start press acts even when
		// ConsoleInteractionHandler.Instance is null, while a B release needs the handler.
		if (ConsoleInteractionHandler.Instance != null && InputManager.GetButtonUp(InputManager.InputAction.ButtonB) || InputManager.GetButtonDown(InputManager.InputAction.Start))
		{
			if (NotebookManager.Instance.GetNotebookObjectivePage().gameObject.activeSelf)
			{
				if (!NotebookManager.Instance.GetNotebookObjectivePage().inPIPMode)
				{
					GameToUnity.CloseNotebook();
				}
				else if (!NotebookManager.Instance.GetNotebookObjectivePage().openingPIP)
				{
					// Unlike the keyboard path, this path first lets NotebookManager close the
					// objectives, then does the same PIP teardown.
					NotebookManager.Instance.ConsoleCloseObjectives();
					NotebookManager.Instance.GetNotebookObjectivePage().notebookOverlayGuide.gameObject.SetActive(false);
					NotebookManager.Instance.GetNotebookObjectivePage().parentObject[0].SetActive(false);
					NotebookManager.Instance.GetNotebookObjectivePage().parentObject[1].SetActive(false);
					GameObjectives.DisablePip();
					NotebookManager.Instance.GetNotebookObjectivePage().TooglePageChildren(true);
					NotebookManager.Instance.GetNotebookObjectivePage().inPIPMode = false;
				}

            }

			if (NotebookManager.Instance.GetNotebookContentPage().gameObject.activeSelf || NotebookManager.Instance.GetNotebookInfoPage().gameObject.activeSelf)
			{
				GoToPrevPages();
			}
		}
	}

	private void	GoToPrevPages()
	{
		// Category 0 is treated as the top level, so backing out from it closes the notebook.
		if (NotebookManager.Instance.currentCategory != 0)
		{
			// A notebook that jumped straight to an entry in OnOpenNotebook closes instead of
			// stepping back, and clears the flag for the next open.
			if (NotebookManager.Instance.openedThroughInventory)
			{
				NotebookManager.Instance.openedThroughInventory = false;
				GameToUnity.CloseNotebook();
				return;
			}

			if (NotebookManager.Instance.GetNotebookInfoPage().gameObject.activeSelf)
			{
				if(NotebookManager.Instance.currentCategory == 4)
				{
					// Entries 13, 14 and 15 of category 4, when reached from the hit menu, return
					// to page 3, 1 of the picture info page instead of the contents list.
					if(NotebookManager.Instance.currentID == 13 || NotebookManager.Instance.currentID == 14 || NotebookManager.Instance.currentID == 15)
					{
						if(NotebookManager.Instance.m_inHitMenu)
						{
							NotebookManager.Instance.SwitchCategory(NotebookManager.Instance.infoPageWithPicture);
							NotebookManager.Instance.GetNotebookInfoPage().OpenPage(3, 1);
							return;
						}
					}
				}

				// Other info pages return to their category's contents listing, and the contents
				// page itself returns to listing 0.
				NotebookManager.Instance.SwitchCategory(NotebookManager.Instance.contentsPage);
				NotebookManager.Instance.GetNotebookContentPage().OpenPage(NotebookManager.Instance.currentCategory);
			} else
			{
				NotebookManager.Instance.SwitchCategory(NotebookManager.Instance.contentsPage);
				NotebookManager.Instance.GetNotebookContentPage().OpenPage(0);
			}
		}
		else
		{
            NotebookManager.Instance.openedThroughInventory = false;
            GameToUnity.CloseNotebook();
        }

    }

    public void	OnOpenNotebook(CManual.Origin anOrigin, string aSection)
	{
       
        if (helpText)
        {
			int gamepadType = 0;
			// The same localized exit text is parsed for both labels with gamepad type 0.
			helpText.text = KeyBindInfo.ParseHotKey(I2.Loc.LocalizationManager.GetTranslation("Additionals/NOTEBOOK_EXIT"), false, gamepadType); 
            helpTextPip.text = KeyBindInfo.ParseHotKey(I2.Loc.LocalizationManager.GetTranslation("Additionals/NOTEBOOK_EXIT"), false, gamepadType);
            RectTransform helpTextRectTransform = helpText.GetComponent<RectTransform>();

          
        }
        m_isOpen = true;
		gameObject.SetActive(true);

		// A null section reopens wherever the notebook was. A new section marks the open as coming
		// from the inventory and turns to the category (index 0) and item (index 1) returned by
		// the lookup, when it returns an array.
		if (aSection != null && aSection != prevString)
		{
			NotebookManager.Instance.openedThroughInventory = true;

			int[] gotopage = NoteBookEntries.GetCategoryAndItemFromOriginalGame(aSection);
			if (gotopage != null)
			{
				NotebookManager.Instance.TurnToSpecificPage(gotopage[0], gotopage[1]);
			}

			prevString = aSection;
		}
    }

	public void OnCloseNotebook()
	{
		m_isOpen = false;
		gameObject.SetActive(false);
		prevString = null;
    }
}
