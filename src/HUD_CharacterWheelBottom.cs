/*
 * Drives a five-slot rotating character wheel on the HUD: Next and Previous move the selected slot
 * index around the ring, switch ConsoleCharacterHandler to the matching character, and tween the
 * slots' rotation and head scale. UpdateHeads gives the selected slot a big frame and its two
 * neighbours small frames, fills them from the expanded wheel's render textures, and greys heads
 * whose ally is not in HUD_CharacterSelect's valid list. Update refreshes health bars every frame
 * and rebuilds heads when that list's size changes. In game mode it also swaps the ring sprite for
 * 2D scenes and turns a left-bumper release into Next. A Moving flag, cleared by LockStep after
 * transitionTime, blocks overlapping steps, and LockStep keeps stepping in the same direction
 * while the character it lands on is not valid. Init must run before UpdateHeads or a step, since
 * only Init assigns characterWheel and the starting slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUD_CharacterWheelBottom : MonoBehaviour
{
    /// <summary>
    /// One entry per wheel position; Next and Previous hardcode five positions (indices 0 to 4),
    /// and the frame, head, bar and effect arrays below are indexed by the same slot number, so
    /// each needs one element per slot.
    /// </summary>
    public GameObject[] Slots;

    /// <summary>
    /// UpdateHeads toggles each slot's big and small frame as a pair and relies on child order: big
    /// frames use child 5 as the alternate element and children 1-4 as decoration, small frames
    /// child 4 and children 0-3.
    /// </summary>
    [Header("Frame References")] public GameObject[] smallFrames;

    public GameObject[] bigFrames;

    [Header("Image references")] public RawImage[] headContainers;
    public Image[] healthBars;
    public RawImage[] bigHeadContainers;
    public Image[] bigHealthBars;
    public Image[] contextBars;

    [Header("Sprites")] public SpriteRenderer circleSprite;
    public Sprite interiorRing;
    public Sprite exteriorRing;

    [Header("Adjustable Params")] public float transitionTime = .1f;
    /// <summary>
    /// Rotation of the slot that crosses the wrap point on a step; the other four turn 40 degrees
    /// each, so 4 × 40 + 200 = 360 degrees in total per step.
    /// </summary>
    float flipDegrees = 200;
    /// <summary>
    /// Scale tweened onto the selected slot's first child; the slot just left is tweened back to
    /// Vector3.one.
    /// </summary>
    public float selectedHeadScale;
    public HUD_ControlUIEffects[] effects;

    HUD_CharacterWheelHandler characterWheel;
    /// <summary>
    /// Index into Slots of the selected position, kept in 0..4 by the wrap logic in Next and
    /// Previous; Init starts it at 2.
    /// </summary>
    int currentSelected;

    /// <summary>
    /// Set at the start of Next or Previous and cleared by LockStep after transitionTime, so steps
    /// requested mid-transition are dropped; OnEnable clears it because deactivating the GameObject
    /// stops a pending LockStep, which would otherwise leave it set.
    /// </summary>
    bool Moving;

    Texture2D groupSelectIcon;

    /// <summary>
    /// When true, Update swallows one left-bumper release and resets this flag instead of calling
    /// Next.
    /// </summary>
    public bool overrideFromAdditional;

    /// <summary>
    /// Size of the valid-head list last seen; Update compares the live count against it to detect a
    /// change and rebuild heads.
    /// </summary>
    int startValidHeads;

    public void Init()
    {
        startValidHeads = HUD_CharacterSelect.Instance().m_validHeads.Count;
        characterWheel = ConsoleCharacterHandler.Instance.expandedWheel;
        // The wheel opens with the middle of the five slots selected, and that slot's head is
        // enlarged right away.
        currentSelected = 2;

        LeanTween.scale(Slots[currentSelected].transform.GetChild(0).gameObject, Vector3.one * selectedHeadScale,
                .15f);

        InitHeads();

        // Heads start fully transparent and fade to white over 0.05 s after a 1.25 s delay, so
        // they stay invisible until that delay has passed.
        for (int i = 0; i < Slots.Length; i++)
        {
            bigHeadContainers[i].color = Color.clear;
            headContainers[i].color = Color.clear;

            LeanTween.color(bigHeadContainers[i].gameObject, Color.white, .05f).setDelay(1.25f);
            LeanTween.color(headContainers[i].gameObject, Color.white, .05f).setDelay(1.25f);
        }
    }

    /// <summary>
    /// Last fill fraction written per slot; Awake sizes it to healthBars and seeds it with -99.9 so
    /// the first comparison in UpdateHealth differs and the bars get written.
    /// </summary>
    float[] m_healthCurrent;

    /// <summary>
    /// Reads the health percentage of the current, next and previous characters, scales it to a
    /// fill fraction (75 becomes 0.75) and writes it to the selected slot and its two neighbours,
    /// touching the Images only when the value changed. Slots two away from the selection keep
    /// whatever they last showed.
    /// </summary>
    private void UpdateHealth()
    {
        ConsoleCharacterHandler consoleCharacterHandler = ConsoleCharacterHandler.Instance;

        float health =
            UnityToGame.GetCharacterHealthPercentage(
                consoleCharacterHandler.GetAliadoIDForSlot(consoleCharacterHandler.GetCurrentCharacterId())) * 0.01f;

        int index = currentSelected;
        if (m_healthCurrent[index] != health)
        {
            m_healthCurrent[index] = health;
            healthBars[index].fillAmount = health;
            bigHealthBars[index].fillAmount = health;
        }
        health =
            UnityToGame.GetCharacterHealthPercentage(
                consoleCharacterHandler.GetAliadoIDForSlot(consoleCharacterHandler.GetNextCharacterId())) * 0.01f;

        // Wrap forward: with five head containers and currentSelected 4, the next slot is 0.
        index = (currentSelected + 1) == headContainers.Length ? 0 : currentSelected + 1;
        if (m_healthCurrent[index] != health)
        {
            m_healthCurrent[index] = health;
            healthBars[index].fillAmount = health;
            bigHealthBars[index].fillAmount = health;
        }

        health =
            UnityToGame.GetCharacterHealthPercentage(
                consoleCharacterHandler.GetAliadoIDForSlot(consoleCharacterHandler.GetPrevCharacterId())) * 0.01f;

        // Wrap backward: currentSelected 0 maps to the last slot, 4 when there are five
        // containers.
        index = (currentSelected) == 0 ? headContainers.Length - 1 : currentSelected - 1;
        if (m_healthCurrent[index] != health)
        {
            m_healthCurrent[index] = health;
            healthBars[index].fillAmount = health;
            bigHealthBars[index].fillAmount = health;
        }
    }

    /// <summary>
    /// Resets every slot's UI effect to factor 0 and white, clearing any greying so UpdateHeads can
    /// reapply it only to the slots it fills.
    /// </summary>
    public void InitHeads()
    {
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].uiEffect.effectFactor = 0;
            effects[i].uiEffect.effectColor = Color.white;
            effects[i].ApplyToAll();
        }
    }

    /// <summary>
    /// Rebuilds the selected slot and its two neighbours from the handler's current, next and
    /// previous ids. An id equal to the last render-texture index is drawn differently: the head is
    /// hidden, the frame's own Image is disabled and the alternate child is shown. Any other id
    /// shows its render texture and is greyed when its ally is not in the valid-head list.
    /// </summary>
    public void UpdateHeads()
    {
        int currentID = ConsoleCharacterHandler.Instance.GetCurrentCharacterId();
        int nextID = ConsoleCharacterHandler.Instance.GetNextCharacterId();
        int prevID = ConsoleCharacterHandler.Instance.GetPrevCharacterId();

        // Clear all effects first; the branches below reapply them only for the three visible
        // slots.
        InitHeads();

        if (currentID != characterWheel.renderTextures.Count - 1)
        {
            bigFrames[currentSelected].SetActive(true);
            smallFrames[currentSelected].SetActive(false);
            bigHeadContainers[currentSelected].texture = characterWheel.renderTextures[currentID];
            bigHeadContainers[currentSelected].gameObject.SetActive(true);
            bigHeadContainers[currentSelected].color = Color.white;
            // With an empty list every Contains check below would fail and grey the head, so the
            // valid heads are requested first.
            if (HUD_CharacterSelect.Instance().m_validHeads.Count == 0)
            {
                Debug.Log("NO VALID HEADS");
                HUD_CharacterSelect.Instance().GetCurrentValidHeads();
            }
            IdAliado.Val allyId = ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(currentID);
            // Factor 0 with white leaves a valid ally's head as is; factor 1 with grey marks an
            // ally that is not in the valid list.
            effects[currentSelected].uiEffect.effectFactor =
                HUD_CharacterSelect.Instance().m_validHeads.Contains(allyId) ? 0 : 1;
            effects[currentSelected].uiEffect.effectColor =
                HUD_CharacterSelect.Instance().m_validHeads.Contains(allyId) ? Color.white : Color.grey;
            effects[currentSelected].ApplyToAll();


            bigFrames[currentSelected].transform.GetChild(5).gameObject.SetActive(false);
            bigFrames[currentSelected].GetComponent<Image>().enabled = true;
            // The frame pops from half size to full over transitionTime each time heads are
            // rebuilt.
            bigFrames[currentSelected].transform.localScale = Vector3.one * .5f;
            LeanTween.scale(bigFrames[currentSelected], Vector3.one, transitionTime);
            for (int i = 1; i < 5; i++)
                bigFrames[currentSelected].transform.GetChild(i).gameObject.SetActive(true);

            // Points the bottom-right panel's fill bar at this slot's context bar, so the panel
            // draws into whichever slot is selected.
            HUD_GameToUnity.Instance().m_bottomRightPanel.m_filleBarImage = contextBars[currentSelected];
        }
        else
        {
            // Last render-texture id: the big frame stays up but shows child 5 instead of the head
            // and decoration.
            bigFrames[currentSelected].SetActive(true);
            smallFrames[currentSelected].SetActive(false);
            bigHeadContainers[currentSelected].gameObject.SetActive(false);

            bigFrames[currentSelected].transform.GetChild(5).gameObject.SetActive(true);
            bigFrames[currentSelected].GetComponent<Image>().enabled = false;
            for (int i = 1; i < 5; i++)
                bigFrames[currentSelected].transform.GetChild(i).gameObject.SetActive(false);
        }

        // Next neighbour slot, wrapping from the last index to 0; this branch and its else differ
        // only in that index.
        if (currentSelected + 1 == headContainers.Length)
        {
            if (ConsoleCharacterHandler.Instance.GetNextCharacterId() != characterWheel.renderTextures.Count - 1)
            {
                smallFrames[0].SetActive(true);
                bigFrames[0].SetActive(false);
                headContainers[0].texture = characterWheel.renderTextures[ConsoleCharacterHandler.Instance.GetNextCharacterId()];
                effects[0].uiEffect.effectFactor = HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(nextID)) ? 0 : 1;
                effects[0].uiEffect.effectColor = HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(nextID)) ? Color.white : Color.grey;
                effects[0].ApplyToAll();
                // Neighbour heads are drawn at half brightness, while the selected head is set to
                // white.
                headContainers[0].color = new Color(.5f, .5f, .5f, 1f);
                headContainers[0].gameObject.SetActive(true);
                smallFrames[0].transform.GetChild(4).gameObject.SetActive(false);
                smallFrames[0].transform.GetComponent<Image>().enabled = true;
                for (int i = 0; i < 4; i++)
                    smallFrames[0].transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                smallFrames[0].SetActive(true);
                bigFrames[0].SetActive(false);
                headContainers[0].gameObject.SetActive(false);
                smallFrames[0].transform.GetChild(4).gameObject.SetActive(true);
                smallFrames[0].transform.GetComponent<Image>().enabled = false;
                for (int i = 0; i < 4; i++)
                    smallFrames[0].transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        else
        {
            if (ConsoleCharacterHandler.Instance.GetNextCharacterId() != characterWheel.renderTextures.Count - 1)
            {
                smallFrames[currentSelected + 1].SetActive(true);
                bigFrames[currentSelected + 1].SetActive(false);
                headContainers[currentSelected + 1].texture =
                    characterWheel.renderTextures[ConsoleCharacterHandler.Instance.GetNextCharacterId()];
                effects[currentSelected + 1].uiEffect.effectFactor = HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(nextID)) ? 0 : 1;
                effects[currentSelected + 1].uiEffect.effectColor = HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(nextID))
                    ? Color.white
                    : Color.grey;
                effects[currentSelected + 1].ApplyToAll();
                headContainers[currentSelected + 1].color = new Color(.5f, .5f, .5f, 1f);
                headContainers[currentSelected + 1].gameObject.SetActive(true);
                smallFrames[currentSelected + 1].transform.GetChild(4).gameObject.SetActive(false);
                smallFrames[currentSelected + 1].transform.GetComponent<Image>().enabled = true;
                for (int i = 0; i < 4; i++)
                    smallFrames[currentSelected + 1].transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                smallFrames[currentSelected + 1].SetActive(true);
                bigFrames[currentSelected + 1].SetActive(false);
                headContainers[currentSelected + 1].gameObject.SetActive(false);
                smallFrames[currentSelected + 1].transform.GetChild(4).gameObject.SetActive(true);
                smallFrames[currentSelected + 1].transform.GetComponent<Image>().enabled = false;
                for (int i = 0; i < 4; i++)
                    smallFrames[currentSelected + 1].transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        // Previous neighbour slot, wrapping from 0 to the literal index 4, so this side depends on
        // there being exactly five slots.
        if (currentSelected - 1 < 0)
        {
            if (ConsoleCharacterHandler.Instance.GetPrevCharacterId() != characterWheel.renderTextures.Count - 1)
            {
                smallFrames[4].SetActive(true);
                bigFrames[4].SetActive(false);
                headContainers[4].texture = characterWheel.renderTextures[ConsoleCharacterHandler.Instance.GetPrevCharacterId()];
                effects[4].uiEffect.effectFactor = HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(prevID)) ? 0 : 1;
                effects[4].uiEffect.effectColor = HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(prevID)) ? Color.white : Color.grey;
                effects[4].ApplyToAll();
                headContainers[4].color = new Color(.5f, .5f, .5f, 1f);
                headContainers[4].gameObject.SetActive(true);
                smallFrames[4].transform.GetChild(4).gameObject.SetActive(false);
                smallFrames[4].transform.GetComponent<Image>().enabled = true;
                for (int i = 0; i < 4; i++)
                    smallFrames[4].transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                smallFrames[4].SetActive(true);
                bigFrames[4].SetActive(false);
                headContainers[4].gameObject.SetActive(false);
                smallFrames[4].transform.GetChild(4).gameObject.SetActive(true);
                smallFrames[4].transform.GetComponent<Image>().enabled = false;
                for (int i = 0; i < 4; i++)
                    smallFrames[4].transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        else
        {
            if (ConsoleCharacterHandler.Instance.GetPrevCharacterId() != characterWheel.renderTextures.Count - 1)
            {
                smallFrames[currentSelected - 1].SetActive(true);
                bigFrames[currentSelected - 1].SetActive(false);
                headContainers[currentSelected - 1].texture =
                    characterWheel.renderTextures[ConsoleCharacterHandler.Instance.GetPrevCharacterId()];
                effects[currentSelected - 1].uiEffect.effectFactor = HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(prevID)) ? 0 : 1;
                effects[currentSelected - 1].uiEffect.effectColor = HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(prevID)) ? Color.white : Color.grey;
                effects[currentSelected - 1].ApplyToAll();
                headContainers[currentSelected - 1].color = new Color(.5f, .5f, .5f, 1f);
                headContainers[currentSelected - 1].gameObject.SetActive(true);
                smallFrames[currentSelected - 1].transform.GetChild(4).gameObject.SetActive(false);
                smallFrames[currentSelected - 1].transform.GetComponent<Image>().enabled = true;
                for (int i = 0; i < 4; i++)
                    smallFrames[currentSelected - 1].transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                smallFrames[currentSelected - 1].SetActive(true);
                bigFrames[currentSelected - 1].SetActive(false);
                headContainers[currentSelected - 1].gameObject.SetActive(false);
                smallFrames[currentSelected - 1].transform.GetChild(4).gameObject.SetActive(true);
                smallFrames[currentSelected - 1].transform.GetComponent<Image>().enabled = false;
                for (int i = 0; i < 4; i++)
                    smallFrames[currentSelected - 1].transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    void Awake()
    {
        // Sized from healthBars, but UpdateHealth indexes it by slot, so healthBars needs at least
        // one entry per slot.
        m_healthCurrent = new float[healthBars.Length];

        for (var i = 0; i < m_healthCurrent.Length; i++)
        {
            m_healthCurrent[i] = -99.9f;
        }
    }

    void OnEnable()
    {
        Moving = false;
    }

    /// <summary>
    /// Steps the selection one slot forward and switches the handler to its next character, then
    /// tweens every slot: the new selection grows, the slot it left shrinks back, the slot two
    /// ahead turns by flipDegrees and the rest by 40 degrees, all negative about local z.
    /// </summary>
    public void Next()
    {
        if (Moving)
        {
            Debug.Log("Cannot change character!");
            return;
        }

        Moving = true;
        StopCoroutine("SetSelection");
        StartCoroutine(LockStep(true));

        if (MiscConsolas.Pri_GetSubInterfazSeleccionado() == null)
            StartCoroutine(ConsoleCharacterHandler.Instance.SelectDefaultCharacter());

        // While a CSubInterfazMultiple or CSubInterfazChusma sub-interface is selected, a forward
        // step restores lastCharacterBeforeAlly instead of turning the wheel; Moving stays set
        // until LockStep clears it.
        if (MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() == typeof(CSubInterfazMultiple) ||
            MiscConsolas.Pri_GetSubInterfazSeleccionado().GetType() == typeof(CSubInterfazChusma))
        {
            ConsoleCharacterHandler.Instance.SetCurrentCharacterId(
                ConsoleCharacterHandler.Instance.GetSlotIdForAliadoId(ConsoleCharacterHandler.Instance
                    .lastCharacterBeforeAlly), false);
            ConsoleCharacterHandler.Instance.SelectCharacter();
            return;
        }

        int next = currentSelected;
        int corner = 0;

        // Wrap forward over five slots: 4 becomes 0, anything else goes up by one.
        if (next + 1 != (5))
            next += 1;
        else
            next = 0;

        // The corner is two slots ahead of the new selection, mod 5: selection 3 gives 5 − 5 = 0,
        // selection 1 gives 3. That slot gets the large turn.
        if (next + 2 >= (5))
            corner = next + 2 - 5;
        else
            corner = next + 2;

        currentSelected = next;

        Debug.Log("Move to next character --> " + currentSelected);

        // Moves the handler to its next character so it stays in step with the slot index just
        // changed.
        ConsoleCharacterHandler.Instance.SetCurrentCharacterId(ConsoleCharacterHandler.Instance.GetNextCharacterId(), false);
        ConsoleCharacterHandler.Instance.SelectCharacter();

        for (int i = 0; i < 5; i++)
        {
            if (i == next)
            {
                LeanTween.scale(Slots[i].transform.GetChild(0).gameObject, Vector3.one * selectedHeadScale, .15f);
                // The slot just left is the one before the new selection, wrapping to 4 when the
                // selection is 0.
                if (i - 1 >= 0)
                {
                    LeanTween.scale(Slots[i - 1].transform.GetChild(0).gameObject, Vector3.one, .15f);
                }
                else
                {
                    LeanTween.scale(Slots[4].transform.GetChild(0).gameObject, Vector3.one, .15f);
                }
            }

            if (i == corner)
            {
                LeanTween.rotateAroundLocal(Slots[i], Vector3.forward, -flipDegrees, transitionTime);
            }
            else
            {
                LeanTween.rotateAroundLocal(Slots[i], Vector3.forward, -40, transitionTime);
            }

            LeanTween.rotateZ(Slots[i].transform.GetChild(0).gameObject, -Slots[i].transform.rotation.z,
                transitionTime);
        }
    }

    /// <summary>
    /// Mirror of Next: steps back one slot, switches the handler to its previous character and
    /// turns the slots by positive angles. Unlike Next it returns silently while Moving is set and
    /// has no sub-interface check.
    /// </summary>
    public void Previous()
    {
        if (Moving)
            return;
        StopCoroutine("SetSelection");
        Moving = true;

        StartCoroutine(LockStep(false));
        int previous = currentSelected;
        int corner = 0;

        // Wrap backward: 0 becomes 4, anything else goes down by one.
        if (previous - 1 >= 0)
            previous -= 1;
        else
            previous = 4;

        // The corner is two slots behind the new selection, mod 5: selection 1 gives −1 + 5 = 4,
        // selection 3 gives 1.
        if (previous - 2 < 0)
            corner = previous - 2 + 5;
        else
            corner = previous - 2;

        currentSelected = previous;

        ConsoleCharacterHandler.Instance.SetCurrentCharacterId(ConsoleCharacterHandler.Instance.GetPrevCharacterId(), false);
        ConsoleCharacterHandler.Instance.SelectCharacter();

        for (int i = 0; i < 5; i++)
        {
            if (i == previous)
            {
                LeanTween.scale(Slots[i].transform.GetChild(0).gameObject, Vector3.one * selectedHeadScale, .15f);

                // The slot just left is the one after the new selection, wrapping from 4 to 0.
                if (i + 1 != 5)
                    LeanTween.scale(Slots[i + 1].transform.GetChild(0).gameObject, Vector3.one, .15f);
                else
                    LeanTween.scale(Slots[0].transform.GetChild(0).gameObject, Vector3.one, .15f);
            }

            if (i == corner)
            {
                LeanTween.rotateAroundLocal(Slots[i], Vector3.forward, flipDegrees, transitionTime);
            }
            else
            {
                LeanTween.rotateAroundLocal(Slots[i], Vector3.forward, 40, transitionTime);
            }

            LeanTween.rotateZ(Slots[i].transform.GetChild(0).gameObject, -Slots[i].transform.rotation.z,
                transitionTime);
        }
    }

    /// <summary>
    /// Waits one transitionTime and unlocks stepping. Then, if the character landed on has an ally
    /// id missing from the valid-head list and its id is not allyCount, it steps again in the same
    /// direction. Chained steps thus pass over invalid characters one transition at a time, and
    /// landing on the allyCount id ends the chain even when that id is not listed.
    /// </summary>
    IEnumerator LockStep(bool isNext)
    {
        yield return new WaitForSeconds(transitionTime);

        Moving = false;

        int currentChar = ConsoleCharacterHandler.Instance.GetCurrentCharacterId();

        if (isNext)
        {
            if (!HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(currentChar)) &&
                currentChar != ConsoleCharacterHandler.Instance.allyCount)
                Next();
        }
        else
        {
            if (!HUD_CharacterSelect.Instance().m_validHeads
                    .Contains(ConsoleCharacterHandler.Instance.GetAliadoIDForSlot(currentChar)) &&
                currentChar != ConsoleCharacterHandler.Instance.allyCount)
                Previous();
        }
    }

    void Update()
    {
        UpdateHealth();

        // A change in the valid-head count, up or down, triggers a rebuild so the greying matches
        // the new list.
        if (HUD_CharacterSelect.Instance() != null && startValidHeads != HUD_CharacterSelect.Instance().m_validHeads.Count)
        {
            startValidHeads = HUD_CharacterSelect.Instance().m_validHeads.Count;
            UpdateHeads();
        }

        // Everything below runs only while the active mode is MODO_JUEGO.
        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO ||
            Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_MANUAL)
            return;

        // The 2D check runs every 15th frame, and the sprite changes only when the result flips;
        // since m_isCircle2D starts false, the sprite set in the inspector stays until a 2D scene
        // is first seen.
        if (Time.frameCount % 15 == 0)
        {
            bool is2d = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetDescEscenario()
                .Is2D();
            if (m_isCircle2D != is2d)
            {
                m_isCircle2D = is2d;
                circleSprite.sprite = is2d ? exteriorRing : interiorRing;
            }

        }

        // A left-bumper release steps forward unless the console camera is active, and the hold
        // source on ConsoleInteractionHandler is cleared after the step.
        if (!ConsoleCamera.isActive && InputManager.GetButtonUp(InputManager.InputAction.LeftBumper))
        {
            if (overrideFromAdditional)
            {
                overrideFromAdditional = false;
                return;
            }

            Next();
            ConsoleInteractionHandler.Instance.receivingHoldFrom = null;
        }
    }

    /// <summary>
    /// Last 2D state applied to circleSprite: true shows exteriorRing, false shows interiorRing.
    /// </summary>
    private bool m_isCircle2D = false;
}
