/*
 * Keeps a set of HUD category panels and fades between them: one category can be brought in while
 * the rest fade out, or all can be faded back in, alongside a blur overlay. Awake pairs each
 * category with a CanvasGroup in a list sharing its indices, and publishes the first instance as
 * Instance for other HUD code such as the character wheel. Fades run for 0.1 s through LeanTween
 * and activate or deactivate the panel when they finish.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

public class HUD_ConsoleHUDManager : MonoBehaviour
{
    [SerializeField] private GameObject[] uiCategories;
    [SerializeField] private CanvasGroup blurCanvasGroup;

    private List<CanvasGroup> canvasGroups = new List<CanvasGroup>();

    public HUD_ControllerButtonToMultiAction activeItem;

    public static HUD_ConsoleHUDManager Instance { get; private set; }

    private void Awake()
    {
        // Only the first instance becomes Instance; later ones still set up their own groups.
        if (Instance == null)
            Instance = this;

        // A CanvasGroup is added where missing so every category can be faded; canvasGroups[i]
        // belongs to uiCategories[i].
        foreach (GameObject categoryObject in uiCategories)
        {
            CanvasGroup categoryCanvasGroup = categoryObject.GetComponent<CanvasGroup>();
            if (categoryCanvasGroup == null)
                categoryCanvasGroup = categoryObject.AddComponent<CanvasGroup>();
            
            canvasGroups.Add(categoryCanvasGroup);
        }
    }

    /// <summary>
    /// Passing null as uiCategory fades every category out.
    /// </summary>
    public void SetActiveUICategory(GameObject uiCategory, bool triggerBlur = true)
    {
        if(triggerBlur)TriggerBlur(1f);

        for (int i = 0; i < uiCategories.Length; i++)
        {
            bool isActiveCategory = false;

            if (uiCategory != null)
                isActiveCategory = uiCategories[i] == uiCategory;

            if (isActiveCategory) // This is the active UI category, make active
                TriggerFade(canvasGroups[i], 1f, uiCategories[i], true);
            else // Deactivate
                TriggerFade(canvasGroups[i], 0f, uiCategories[i], false);
        }
    }
    /// <summary>
    /// Tweens from 0 rather than from the current alpha.
    /// </summary>
    void TriggerBlur(float to) {
        LeanTween.value(gameObject, 0f, to, 0.1f)
        .setOnUpdate((float val) =>
        {
            blurCanvasGroup.alpha = val;
        });
    }
    private void TriggerFade(CanvasGroup canvasGroup, float to, GameObject categoryObject, bool setActive)
    {
        // The tween is tied to categoryObject, which lets ShowItemPanel cancel it; an object named
        // ItemPanel is never deactivated at the end of a fade.
        LeanTween.value(categoryObject, canvasGroup.alpha, to, 0.1f)
        .setOnUpdate((float val) =>
        {
            if(canvasGroup != null)
                canvasGroup.alpha = val;
        })
        .setOnComplete(() =>
        {
            if(categoryObject != null && categoryObject.name != "ItemPanel")
                categoryObject.SetActive(setActive);
            
        });
    }

    public void ShowItemPanel() {
        // Cancels any pending fade on the second category so it cannot hide the panel afterwards,
        // then shows it at full alpha at once.
        LeanTween.cancel(uiCategories[1]);
        uiCategories[1].SetActive(true);
        canvasGroups[1].alpha = 1;
        
    }

    /// <summary>
    /// Removes the blur, restores game mode, and fades in and reactivates every category.
    /// </summary>
    public void ResetAllUI() {
        TriggerBlur(0f);
        Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_JUEGO);
        for (int i = 0; i < uiCategories.Length; i++) {
            TriggerFade(canvasGroups[i], 1f, uiCategories[i], true);
        }
    }
    
    // Update is called once per frame
    private void Update()
    {
        
    }
}
