/*
 * Builds and drives a radial character wheel. Init lays the ConsoleCharacterHandler slots around a
 * circle, turns the slot after the last ally into a group-select button, and gives each ally slot
 * a head render texture and a half-cleared sprite mask. Update polls the controller each frame:
 * holding the left bumper for menuHoldTime in game mode opens the wheel, releasing it closes it,
 * and while the wheel is open the left stick picks a slot through PointerOn.
 * ToggleCharacterWheelFocus flips isDocked and tweens position, fade and slot scales, handing UI
 * focus to or from HUD_ConsoleHUDManager. Init must run before any slot can be picked, and slot
 * index allyCount is treated throughout as the group-select entry.
 */
using System.Collections;
using System.Collections.Generic;
using Coffee.UIExtensions;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class HUD_CharacterWheelHandler : MonoBehaviour
{
    //Each instance of this class contains its own array of RenderTextures for the corresponding ally
    [Header("Main GameObjects")]
    [HideInInspector]
    public List<RenderTexture> renderTextures = new List<RenderTexture>();

    [SerializeField] private TextMeshProUGUI characterTitle;
    [SerializeField] private TextMeshProUGUI characterInfo;
    /// <summary>
    /// Raw images showing each ally's head render texture, index-aligned with the slots; Init
    /// appends a null for the group-select slot so lookups by slot index stay in range and the null
    /// checks skip that slot.
    /// </summary>
    private List<RawImage> rawImages = new List<RawImage>();
    private GameObject previousCharacter;
    /// <summary>
    /// -1 means no slot has been highlighted yet, which makes PointerOn skip shrinking a previous
    /// slot.
    /// </summary>
    private int previousActiveIndex = -1;

    [Header("Adjustable parameters")]
    [SerializeField] private float menuHoldTime = 0.5f;
    /// <summary>
    /// Multipliers applied on top of slotScale to the highlighted slot and to the other slots while
    /// the wheel is open.
    /// </summary>
    [SerializeField] private float expanded_ActiveUIScaleFactor = 1.33f;
    [SerializeField] private float expanded_InActiveUIScaleFactor = 0.85f;
    /// <summary>
    /// Base scale of every slot, derived in Init from the ally count.
    /// </summary>
    private float slotScale = 0f;
    /// <summary>
    /// Number of allies, and also the slot index of the group-select button, which sits just after
    /// the last ally slot; being a float, it is cast to int where used as an index.
    /// </summary>
    public float allyCount;
    /// <summary>
    /// True while the wheel is collapsed; ToggleCharacterWheelFocus reads it as the state before
    /// the toggle and flips it as its last step.
    /// </summary>
    public bool isDocked = true;
    private CanvasGroup canvasGroup;
    [SerializeField] private SpriteRenderer ringSpriteRenderer;
    /// <summary>
    /// Degrees covered by each slot's sector: 360 divided by the slot count including group select.
    /// </summary>
    private float angleOffset;
    /// <summary>
    /// Slot currently highlighted; ButtonA cycles uniforms for this slot.
    /// </summary>
    private int currentActiveIndex = 0;


    [Header("Radial UI")]
    public Sprite groupSelectIcon;
    public Sprite groupSelectBack;
    public Sprite groupSelectHighlight;
    public Sprite interiorRing, exteriorRing;


    //Hold buttons
    [SerializeField] private Image holdRadial;
    private GameObject radialButton;

    //Animations
    private RectTransform wheelRectTransform;
    [SerializeField] private float menuTransitionTime;
    /// <summary>
    /// Collapsed position the wheel tweens back to when closing; set in Init.
    /// </summary>
    private Vector3 startPos;
    /// <summary>
    /// Seconds the left bumper has been held, driving holdRadial's fill.
    /// </summary>
    private float currentHoldTime = 0;

    public List<Sprite> maskSprites;
    void Start()
    {
        // The hold button is the grandparent of holdRadial; Update hides it while the multi-select
        // menu is active.
        radialButton = holdRadial.transform.parent.parent.gameObject;
    }
    /// <summary>
    /// Must run after allyCount is set, since it derives angleOffset and slotScale and fills
    /// renderTextures and rawImages with allyCount+1 entries each. The wheel starts invisible, and
    /// circleObject only serves as a template for the instantiated icon before being destroyed at
    /// the end.
    /// </summary>
    public void Init() {
        GameObject circleObject = new GameObject();
        UpdateText("", "");
        canvasGroup = gameObject.AddComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;
        ringSpriteRenderer.color = new Color(255, 255, 255, 0f);
        wheelRectTransform = GetComponent<RectTransform>();
        startPos = new Vector3(0, -128, 0);
        // Example: allyCount 4 gives 5 slots, angleOffset 72, scaleReduction 0.25 and slotScale
        // 0.875; with 2 allies slotScale is 1, and each extra ally shrinks slots by a further
        // 1/16.
        angleOffset = 360 / (allyCount + 1);
        float scaleReduction = (allyCount - 2) / 8;
        slotScale = 1 - (scaleReduction / 2);
        float circleRadiusOffset = 218.7f;
        for (int i = 0; i < allyCount + 1; i++) {
            ConsoleCharacterHandler.Instance.characterSlots[i].SetActive(true);
            HUD_CharacterSlot characterSlot = ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_CharacterSlot>();
            // Slots are spaced evenly; negating both cos and sin puts slot 0 at the left, (-218.7,
            // 0), and each later slot 360/(allyCount+1) degrees further on, which is the layout
            // isFocused's angle-to-index mapping matches.
            float angle = i * ((Mathf.PI * 2) / (allyCount + 1));
            Vector2 pos = new Vector2(Mathf.Cos(angle) * -circleRadiusOffset, Mathf.Sin(angle) * -circleRadiusOffset);
            ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<RectTransform>().anchoredPosition = pos;
        }

        // The slot at index allyCount becomes the group-select button: its head raw image is
        // hidden and its Button is replaced so the new one's listener starts group select.
        HUD_CharacterSlot last = ConsoleCharacterHandler.Instance.characterSlots[(int)allyCount].GetComponent<HUD_CharacterSlot>();
        RectTransform lastRect = ConsoleCharacterHandler.Instance.characterSlots[(int)allyCount].GetComponent<RectTransform>();
        last.m_headContainer.transform.GetChild(1).gameObject.SetActive(false);
        // DestroyImmediate removes the old Button and its listeners within this frame, before the
        // new Button is added.
        DestroyImmediate(ConsoleCharacterHandler.Instance.characterSlots[(int)allyCount].GetComponent<Button>());
        Button button = ConsoleCharacterHandler.Instance.characterSlots[(int)allyCount].AddComponent<Button>();
        button.onClick.AddListener(() => ConsoleCharacterHandler.Instance.StartGroupSelect());
        button.GetComponent<Image>().sprite = groupSelectBack;
        // The icon is a copy of the empty template with an Image added, stretched over the button
        // and inset 16 units on each side; the highlight below is instead outset 4 units.
        Image ringIconImage = Instantiate(circleObject, button.transform).AddComponent<Image>();
        ringIconImage.sprite = groupSelectIcon;
        ringIconImage.preserveAspect = true;
        ringIconImage.rectTransform.anchorMin = Vector2.zero;
        ringIconImage.rectTransform.anchorMax = Vector2.one;
        ringIconImage.rectTransform.offsetMin = new Vector2(16, 16);
        ringIconImage.rectTransform.offsetMax = new Vector2(-16, -16);

        Image groupSelectHIghlightImage = button.transform.GetChild(3).GetComponent<Image>();
        groupSelectHIghlightImage.sprite = groupSelectHighlight;
        groupSelectHIghlightImage.rectTransform.anchorMin = Vector2.zero;
        groupSelectHIghlightImage.rectTransform.anchorMax = Vector2.one;
        groupSelectHIghlightImage.rectTransform.offsetMin = new Vector2(-4, -4);
        groupSelectHIghlightImage.rectTransform.offsetMax = new Vector2(4, 4);

        // The group slot's mask uses the same back sprite, and its children 1 and 2 are hidden.
        button.transform.GetChild(0).GetComponent<SpriteMask>().sprite = groupSelectBack;
        button.transform.GetChild(1).gameObject.SetActive(false);
        button.transform.GetChild(2).gameObject.SetActive(false);
        // Only ally slots get scaled and get head visuals here; the group slot keeps its existing
        // scale.
        for (int i = 0; i < allyCount; i++) {
            ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<RectTransform>().localScale = Vector3.one * slotScale;
            HUD_CharacterSlot characterSlot = ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_CharacterSlot>();
            Transform headContainer = characterSlot.m_headContainer.transform;
            
            // The i-th render texture from HUD_CharacterSelect is paired by index with slot i.
            RenderTexture rt = HUD_CharacterSelect.Instance().GetRenderTextures()[i];
            renderTextures.Add(rt);
            
            GameObject headImage = headContainer.GetChild(0).gameObject;
            GameObject rawImageObject = headContainer.transform.GetChild(1).gameObject;

            RawImage image = rawImageObject.GetComponent<RawImage>();
            SpriteMask theMask = headImage.GetComponent<SpriteMask>();

            // The mask is built a frame later by the coroutine, from whatever the render texture
            // holds at that point.
            StartCoroutine(CreateHeadMask(rt, theMask));

            image.texture = rt;
            rawImages.Add(image);
            var uiEffect = image.gameObject.GetComponent<UIEffect>();

            // Registering the head's UIEffect lets HUD_ControlUIEffects tint it with the rest of
            // the slot; effectFactor 0 starts it with no effect.
            ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_ControlUIEffects>().uiEffects.Add(uiEffect);
            uiEffect.effectFactor = 0;
            
            // Stretches the raw image to fill the head container exactly.
            RectTransform theRect = rawImageObject.GetComponent<RectTransform>();
            theRect.anchorMin = Vector2.zero;
            theRect.anchorMax = Vector2.one;
            theRect.pivot = Vector2.one * 0.5f;
            theRect.offsetMin = Vector2.zero;
            theRect.offsetMax = Vector2.zero;
        }

        // Placeholders for the group-select slot keep both lists one entry longer than the ally
        // count, so index allyCount is valid and the rawImages null checks skip it.
        rawImages.Add(null);
        renderTextures.Add(new RenderTexture(128,128,16));
        Destroy(circleObject);
    }

    /// <summary>
    /// Asks HUD_CharacterSelect to reset its head textures, rebuilds renderTextures from them in
    /// slot order, then appends a null to rawImages and a new 128x128 texture for the group slot.
    /// </summary>
    public void RestoreHeadImages() {
        
        HUD_CharacterSelect.Instance().ResetHeadRenderTextures();
        renderTextures.Clear();
        for (int i = 0; i < allyCount; i++) {
            RenderTexture rt = HUD_CharacterSelect.Instance().GetRenderTextures()[i];
            renderTextures.Add(rt);
        }

        rawImages.Add(null);
        renderTextures.Add(new RenderTexture(128, 128, 16));
    }

    /// <summary>
    /// Copies rt into a readable Texture2D through RenderTexture.active and ReadPixels, clears its
    /// lower half to transparent, and uses the result as theMask's sprite, so the mask keeps only
    /// the upper half of the head. The one-frame wait delays the read until the next frame.
    /// </summary>
    private IEnumerator CreateHeadMask(RenderTexture rt, SpriteMask theMask) {
        yield return null;
        RenderTexture.active = rt;
        Texture2D maskTexture = new Texture2D(rt.width, rt.height);
        maskTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        maskTexture.Apply(); 
        for (int i = 0; i < rt.width; i++) {
            // Texture rows start at the bottom, so for a 128-pixel-high texture rows 0 to 63 are
            // cleared.
            for (int j = 0; j < rt.height * 0.5f; j++) {
                maskTexture.SetPixel(i, j, Color.clear);
            }
        }
        maskTexture.Apply();
        
        // A zero pivot anchors the sprite at its bottom-left corner, which the fixed offset and
        // scale below are set against.
        theMask.sprite = Sprite.Create(maskTexture, new Rect(new Vector2(0, 0), new Vector2(rt.width, rt.height)), Vector2.zero);
        theMask.transform.localPosition = new Vector3(-72, -72, 0);
        theMask.transform.localScale = new Vector3(56, 56, 1);
    }
    
    /// <summary>
    /// Opens the wheel when isDocked is true and closes it otherwise; every branch below reads
    /// isDocked as it was before the final flip. Opening hands UI focus to this wheel and switches
    /// to inventory mode; closing restores the HUD, which returns to game mode, and confirms the
    /// highlighted character.
    /// </summary>
    private void ToggleCharacterWheelFocus() {
        // Starts from the character currently in control, refreshing its uniforms unless it is the
        // group-select slot.
        previousActiveIndex = ConsoleCharacterHandler.Instance.GetCurrentCharacterId();
        if (previousActiveIndex != allyCount) {
            ConsoleInteractionHandler.Instance.consoleUniform.GetUniformsForCharacter(IdAliado.GetPunteroAliadoPorId(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(previousActiveIndex)));
        }
        currentActiveIndex = previousActiveIndex;
        CVentanaVisorMundo rViewport = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        ringSpriteRenderer.sprite = rViewport.GetDescEscenario().Is2D() ? exteriorRing : interiorRing;
        // Opening tweens the wheel to the origin and fades it and the ring from 0 to 1; closing
        // reverses both, toward startPos and 0.
        LeanTween.move(wheelRectTransform, isDocked ? Vector3.zero : startPos, menuTransitionTime).setEase(LeanTweenType.easeOutCirc);
        LeanTween.value(gameObject, (isDocked ? 0 : 1), (isDocked ? 1 : 0), menuTransitionTime)
            .setOnUpdate((value) => {
                canvasGroup.alpha = value;
                ringSpriteRenderer.color = new Color(255, 255, 255, value);
            }).setEase(LeanTweenType.linear);

        for (int i = 0; i < ConsoleCharacterHandler.Instance.characterSlots.Length; i++) {
            // Closing: slots return to base scale and heads are dimmed to half grey.
            if (!isDocked) {
                ConsoleCharacterHandler.Instance.characterSlots[i].transform.localScale = Vector3.one * slotScale;
                if(i < rawImages.Count && rawImages[i] != null) {
                    rawImages[i].color = new Color(0.5f, 0.5f, 0.5f);
                }
            }
            else {
                // Opening: with slotScale 0.875, the current slot grows to about 1.164 and the
                // others shrink to about 0.744.
                if (i != ConsoleCharacterHandler.Instance.GetCurrentCharacterId()) {
                    ConsoleCharacterHandler.Instance.characterSlots[i].transform.localScale = Vector3.one * slotScale * expanded_InActiveUIScaleFactor;
                    if (i < rawImages.Count && rawImages[i] != null) {
                        // Only when the valid-head count differs from allyCount are other slots
                        // marked: those whose ally is absent from m_validHeads get the full grey
                        // effect, and the rest have it removed.
                        if(HUD_CharacterSelect.Instance().m_validHeads.Count != allyCount) {
                            ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_ControlUIEffects>().uiEffect.effectFactor = HUD_CharacterSelect.Instance().m_validHeads.Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(i)) ? 0 : 1;
                            ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_ControlUIEffects>().uiEffect.effectColor = HUD_CharacterSelect.Instance().m_validHeads.Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(i)) ? Color.white : Color.gray;
                            ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_ControlUIEffects>().ApplyToAll();
                        }
                        rawImages[i].color = new Color(0.5f, 0.5f, 0.5f);
                    }
                    continue;
                }
                ConsoleCharacterHandler.Instance.characterSlots[i].transform.localScale = Vector3.one * slotScale * expanded_ActiveUIScaleFactor;
                
                // The current slot is shown without the grey effect even if an earlier opening had
                // marked it.
                if (ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_ControlUIEffects>().uiEffect.effectFactor == 1) {
                    ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_ControlUIEffects>().uiEffect.effectFactor = 0;
                    ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_ControlUIEffects>().uiEffect.effectColor = Color.white;
                    ConsoleCharacterHandler.Instance.characterSlots[i].GetComponent<HUD_ControlUIEffects>().ApplyToAll();
                }
                if (i < rawImages.Count && rawImages[i] != null) {
                    rawImages[i].color = new Color(1f,1f,1f);// Character was selected
                }
            }
        }

        // Closing: shows the docked wheel, resets all HUD categories, and confirms the highlighted
        // character through SelectCharacter.
        if (!isDocked) {
            ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(true);
            HUD_ConsoleHUDManager.Instance.ResetAllUI();
            ConsoleCharacterHandler.Instance.SelectCharacter();// Character select
        }
        else {
            // Opening: force makes PointerOn highlight the current slot even though
            // previousActiveIndex already equals it, and leaves the other slots at the scales set
            // above.
            ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(false);
            HUD_ConsoleHUDManager.Instance.SetActiveUICategory(gameObject);
            Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_INVENTARIO);
            PointerOn(currentActiveIndex, true);
        }
        isDocked = !isDocked;
    }

    /// <summary>
    /// Maps the left stick to a slot while the wheel is open; input within 0.3 on both axes is
    /// ignored.
    /// </summary>
    private void isFocused() {
        if (Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickY)) < 0.3f && Mathf.Abs(InputManager.GetAxis(InputManager.InputAction.LeftStickX)) < 0.3f) return;
        float unitCircle = Mathf.Atan2(InputManager.GetAxis(InputManager.InputAction.LeftStickY), InputManager.GetAxis(InputManager.InputAction.LeftStickX)) * Mathf.Rad2Deg; // get the angle the left stick is being pointed at
        // Adding 180 turns the stick angle to match the slot layout, and half a sector centres
        // each sector on its slot. With angleOffset 72, stick left gives 180+180+36 = 396,
        // normalised to 36, index 0 (the left slot); stick down gives -90+180+36 = 126, index 1.
        float joystickAngle = normaliseAngle(unitCircle + 180 + (angleOffset / 2));
        // Guards the division below for when Init has not yet set angleOffset.
        if (angleOffset == 0.0f) return;
        // Because the normalised angle is below 360, index ranges from 0 to allyCount.
        int index = (int)(joystickAngle / angleOffset);// convert the joystick angle to the proper index
        // Only a slot whose ally has a valid head, or the group-select slot, can be highlighted.
        if ((ConsoleCharacterHandler.Instance.characterSlots[index] != null && HUD_CharacterSelect.Instance().m_validHeads.Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(index))) || index == allyCount) {
            PointerOn(index);
        }
    }

    private void UpdateText(string title, string info) {
        characterTitle.text = title;
        characterInfo.text = info;
    }

    //Functionality handlers
    public void PointerOn(int index, bool force = false) {
        // Highlights slot index: it updates the title and info text, makes the slot the current
        // character, grows it and brightens its head, then shrinks and dims the previous slot and
        // loads uniforms. Repeating the same index does nothing unless force is set.
        if (previousActiveIndex == index && !force) return;
        currentActiveIndex = index;
        //Localize text based on index
        
        if(index < ConsoleCharacterHandler.Instance.allyCount) {
            // The localization key is built from the ally's English name with Title and Info
            // suffixes; indices at or past the handler's allyCount show the group-select text
            // instead.
            string key = "CharacterDescriptions/"+IdAliado.GetEnglishNameForAliadoID(ConsoleCharacterHandler.Instance.alliesForMission[index]);
            UpdateText(LocalizationManager.GetTranslation(key+"Title"), LocalizationManager.GetTranslation(key+"Info"));
        }else{
            UpdateText(LocalizationManager.GetTranslation("CharacterDescriptions/GroupSelectTitle"), LocalizationManager.GetTranslation("CharacterDescriptions/GroupSelectInfo"));
        }
        
        // Pending tweens on the new slot, and on the previous one unless forced, are cancelled
        // first so the new scale tweens do not compete with earlier ones.
        LeanTween.cancel(ConsoleCharacterHandler.Instance.characterSlots[index]);
        //This handles the previous active state. 
        if (previousActiveIndex >= 0 && !force) LeanTween.cancel(ConsoleCharacterHandler.Instance.characterSlots[previousActiveIndex]);

        //This tells the global character handler what the players currently selected character is
        //Used to determine the active character and switching
        ConsoleCharacterHandler.Instance.SetCurrentCharacterId(index, false);

        //Shows the active character object in the wheel
        ConsoleCharacterHandler.Instance.characterSlots[index].transform.GetChild(3).gameObject.SetActive(true);

        //Increases slot index and resets rendertexture to default
        LeanTween.scale(ConsoleCharacterHandler.Instance.characterSlots[index], Vector3.one * slotScale * expanded_ActiveUIScaleFactor, 0.25f).setEase(LeanTweenType.easeOutCirc);       

        // Index allyCount holds null here, so the group slot has no head to brighten.
        if (rawImages[index] != null) {
            rawImages[index].color = Color.white;
        }

        // Child 5 of the group slot is lit only when the group slot is the one highlighted, and is
        // greyed otherwise.
        if (index == allyCount)
            ConsoleCharacterHandler.Instance.characterSlots[index].transform.GetChild(5).GetComponent<Image>().color = new Color(1f,1f,1f);
        else
            ConsoleCharacterHandler.Instance.characterSlots[(int)allyCount].transform.GetChild(5).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);

        // With force, the previous slot is left as it is, since ToggleCharacterWheelFocus has
        // already sized the slots.
        if (previousActiveIndex >= 0 && !force) {
            //Shrinks the other active slot from previous use
            LeanTween.scale(ConsoleCharacterHandler.Instance.characterSlots[previousActiveIndex], Vector3.one * slotScale * expanded_InActiveUIScaleFactor, 0.10f).setEase(LeanTweenType.easeInCirc);
            if (rawImages[previousActiveIndex] != null) {
                rawImages[previousActiveIndex].color = new Color(0.5f, 0.5f, 0.5f);
            }
            //Hides the active character object
            ConsoleCharacterHandler.Instance.characterSlots[previousActiveIndex].transform.GetChild(3).gameObject.SetActive(false);
        }

        // Remembered so the next call knows which slot to shrink.
        previousActiveIndex = index;

        // An ally shows its own uniforms; the group slot calls SetUniformBichoAndName instead.
        if (index != allyCount) {
            ConsoleInteractionHandler.Instance.consoleUniform.GetUniformsForCharacter(IdAliado.GetPunteroAliadoPorId(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(index)));
        }
        else {
            ConsoleInteractionHandler.Instance.consoleUniform.SetUniformBichoAndName();
        }
    }

    public void OnSelectCharacter(GameObject characterSlot) {
        previousCharacter = characterSlot;
    }

    /// <summary>
    /// Each frame: polls the stick while the wheel is open, shows or hides the hold button around
    /// the multi-select menu, then tracks the left-bumper hold that opens and closes the wheel, and
    /// ButtonA for uniforms.
    /// </summary>
    void Update()    {
        if (!isDocked) isFocused();//If the wheel is drawn, update the wheel logic

        //If a radial menu is activated, deactivate the wheel open radial UI object
        if (ConsoleInteractionHandler.Instance.multiSelect.isActive) {
            radialButton.SetActive(false);
            holdRadial.fillAmount = 0;
        }
        //Otherwise, wait until the radial UI is no longer in use to activate to avoid graphical bugging and prevent the wheel from being opened while radial menu is out
        else if (!radialButton.activeInHierarchy) { 
            radialButton.SetActive(true);
        }

        // In sub mode only the left-bumper release is handled, closing an open wheel and freeing
        // the shared hold owner; the return skips all hold tracking.
        if (ConsoleInteractionHandler.Instance.isSubModeActive()) {
            if (!ConsoleCamera.isActive && InputManager.GetButtonUp(InputManager.InputAction.LeftBumper)) {

                currentHoldTime = 0;
                holdRadial.fillAmount = 0;

                if (!isDocked) {
                    ToggleCharacterWheelFocus();
                }
                ConsoleInteractionHandler.Instance.receivingHoldFrom = null;
            }
            return;
        }

        // While the right bumper is held no hold accumulates, and any hold already in progress is
        // reset.
        if (InputManager.GetButton(InputManager.InputAction.RightBumper)) {
            if(currentHoldTime > 0) {
                Debug.Log("[HUD] Right bumper pressed... reset timer...");
                currentHoldTime = 0;
                holdRadial.fillAmount = 0;
            }            
        }
        else {
            //If the control key is being pressed and held - AND the current controlled wheel is not set
            if (!ConsoleCamera.isActive && 
            InputManager.GetButton(InputManager.InputAction.LeftBumper) 
            && isDocked && (ConsoleInteractionHandler.Instance.receivingHoldFrom == null || ConsoleInteractionHandler.Instance.receivingHoldFrom == this)) {
                // receivingHoldFrom is shared across handlers; claiming it keeps another handler
                // from accumulating the same hold.
                currentHoldTime += Time.deltaTime;
                ConsoleInteractionHandler.Instance.receivingHoldFrom = this;
                // The fill stays empty for the first third of menuHoldTime; with menuHoldTime 0.5
                // it appears after about 0.167 s and reads 0.5 at 0.25 s.
                holdRadial.fillAmount = currentHoldTime > menuHoldTime / 3f ? (float)(currentHoldTime / menuHoldTime) : 0;
                
                //Triggers the character wheel
                if (currentHoldTime >= menuHoldTime && !ConsoleInteractionHandler.Instance.isSubModeActive() && Globals.g_pGestorAplicacion.GetTipoModoActivo()==CGestorAplicacion.TModo.MODO_JUEGO) {
                    // After this call isDocked is false, so continuing to hold does not retrigger
                    // the toggle.
                    ToggleCharacterWheelFocus();
                }
                
            }
        } 
        
        //If the key is released, clear the current holdtime
        if (!ConsoleCamera.isActive && InputManager.GetButtonUp(InputManager.InputAction.LeftBumper)) {

            // Releasing the bumper clears the hold, closes an open wheel, and frees the shared
            // hold owner.
            currentHoldTime = 0;
            holdRadial.fillAmount = 0;

            if (!isDocked) {
                ToggleCharacterWheelFocus();
            }
            ConsoleInteractionHandler.Instance.receivingHoldFrom = null;
        }

        // ButtonA cycles the highlighted ally's uniform; it does nothing on the group slot.
        if (InputManager.GetButtonUp(InputManager.InputAction.ButtonA) && !isDocked && currentActiveIndex != allyCount) {
            ConsoleInteractionHandler.Instance.consoleUniform.CycleUniform(IdAliado.GetPunteroAliadoPorId(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(currentActiveIndex)));
        }
    }

    //This function changes an angle to fall within 0 - 360
    private float normaliseAngle(float angle) {
        // C# remainder keeps the sign of the input, so -30 stays -30 and then becomes 330, while
        // 396 becomes 36.
        angle %= 360;
        if (angle < 0) angle += 360;
        return angle;
    }
}
