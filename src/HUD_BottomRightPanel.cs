/*
 * Drives a bottom-right HUD panel: it forwards button callbacks to HudOutputToGame, routes item
 * state to the multi and bottom action panels, shows one energy bar, and polls the configured key
 * binds every frame. Items are looked up by interface ID through a 166-slot table that Awake
 * builds from m_items. Each Update checks the game mode to toggle a blocking image and the
 * additionals panel, runs key bind actions under a short cooldown shared with CharSelectHotkey,
 * and ends by calling OnEndUpdateItemsAndControls on the panels, while
 * OnStartUpdateItemsAndControls waits for an outside caller. ClearAllItems clears the panels only
 * when the selected character has changed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HUD_BottomRightPanel : MonoBehaviour
{
    /// <summary>
    /// SetEnergyBars swaps these three sprites into the one fill bar: red for effort, green for
    /// oxygen and blue for resistance.
    /// </summary>
    public Sprite m_redFillBarImage;
    public Sprite m_greenFillBarImage;
    public Sprite m_blueFillBarImage;

    /// <summary>
    /// A single Image is reused for all three bars; its fillAmount is a 0 to 1 fraction set from a
    /// percentage.
    /// </summary>
    public Image m_filleBarImage;
    /// <summary>
    /// Optional container for the bar. It is switched on when a bar is shown and switched off when
    /// none is available.
    /// </summary>
    public GameObject m_fillBarParentObject;

    /// <summary>
    /// Lookup does not depend on a slot's position here, because SetItemsInOrder places each entry
    /// by its own m_itemInterfazID.
    /// </summary>
    [NamedArray(new string[]
    {
        "0 Pistol",
        "1 Machine Gun",
        "2 Rifle",
        "3 Knife",
        "4 Throwing Knife",
        "5 Crouch",
        "6 Stand Up Normal",
        "7 Stand Up Stealth",
        "8 Crouch / Stand Up",
        "9 Crouch Multi?",
        "10 Stand Up Multi?",
        "11 Exit Vehicle",
        "12 Time Bomb",
        "13 Activator Bomb",
        "14 Decoy",
        "15 Decoy On",
        "16 Decoy Off",
        "17 Zodiak",
        "18 Sniper Rifle",
        "19 Sniper Rifle Peaking?",
        "20 Keyboard On",
        "21 Keyboard Off",
        "22 Soldier Costume",
        "23 Corporal Costume",
        "24 Officer Costume",
        "25 Civilian Costume",
        "26 Japanese Soldier Costume",
        "27 Distract",
        "28 Lipstick",
        "29 Spy Look",
        "30 Spy Go",
        "31 Dive",
        "32 Surface",
        "33 Examine",
        "34 Select?",
        "35 Stick/Cling?",
        "36 Break Away",
        "37 Bottle",
        "38 Repair",
        "39 Grenade",
        "40 Throw Tobacco",
        "41 Mine Detector",
        "42 Exit Vehicle??",
        "43 First Aid Kit",
        "44 Wire Cutters",
        "45 Blowtorch",
        "46 Flamethrower",
        "47 Bazooka",
        "48 Binoculars",
        "49 Whistle",
        "50 Mine",
        "51 Anti Tank Mine",
        "52 Equip Diving Suit",
        "53 Remove Diver Suit",
        "54 Put On Natasha Dress",
        "55 Put On Natasha Japanese Dress",
        "56 Take Off Natasha Dress",
        "57 Put On Snow Suit",
        "58 Take Off Snow Suit",
        "59 Put On Prisoner Suit",
        "60 Take Off Prisoner Suit",
        "61 Lock Pick",
        "62 Syringe",
        "63 Bury",
        "64 Hit/Strike",
        "65 Molotov",
        "66 Sneak Steal",
        "67 Food",
        "68 Fish Food",
        "69 Shoot Harpoon",
        "70 Rope Ladder",
        "71 Trap",
        "72 Shovel",
        "73 Trip Wire",
        "74 Weapons?",
        "75 Act/Perform?",
        "76 Release/Drop?",
        "77 Action?",
        "78 Backpack",
        "79 Chusma Backpack?",
        "80 Ravine",
        "81 Line Of Sight",
        "82 Road/Path",
        "83 Collector?",
        "84 Road Background/Botom?",
        "85 Collection Something?",
        "86 Camera",
        "87 Map",
        "88 Line Of Sight/Fondo?",
        "89 Fondo Faces?",
        "90 Bottom Bar?",
        "91 Notebook",
        "92 Face Manager",
        "93 Comando Face?",
        "94 Sapper Face?",
        "95 Sniper Face",
        "96 Driver Face",
        "97 Diver Face",
        "98 Spy Face",
        "99 Natasha Face",
        "100 Thief Face",
        "101 Ryan Face?",
        "102 Whisky Face",
        "103 Wilson Face",
        "104 Notebook?",
        "105 Interrogation/Question?",
        "106 Set Free/Break Free?",
        "107 Ally Stand",
        "108 Ally Lying Down",
        "109 Ally Crouch",
        "110 Ally Peek Window",
        "111 Ally Attack",
        "112 Ally Don't Attack",
        "113 Scroll Backpack?",
        "114 Scroll Several?",
        "115 Scroll Faces",
        "116 Fixed Backpack Scroll",
        "117 Fixed Several Scroll",
        "118 Fixed Faces Scroll",
        "119 Scroll Faces Left",
        "120 Scroll Faces Right",
        "121 Some Bar?",
        "122 Life Bar",
        "123 Face Selection?",
        "124 Faces Multiple",
        "125 Undefined Faces",
        "126 Weapons Backpack",
        "127 Backpack Act?",
        "128 Drop Backpack",
        "129 Action Backpack",
        "130 Recbatch?",
        "131 Play Batch?",
        "132 Stop Batch?",
        "133 Play Batch Global?",
        "134 Stop Batch Global",
        "135 Interrogate/Question?",
        "136 Doll/Dummy?",
        "137 Ally Window?",
        "138 Food Can",
        "139 Attack Coverage",
        "140 Bark Distract",
        "141 Drug Bottle",
        "142 Pickup Zodiak",
        "143 Activator 1",
        "144 Activator 2",
        "145 Activator 3",
        "146 Activator 4",
        "147 Activator 5",
        "148 Peak While Diving",
        "149 Dive Back In",
        "150 Hit With Bottle",
        "151 Ryan Radio",
        "152 Radio Parachute",
        "153 Grappling Hook",
        "154 Smoke Bomb",
        "155 Ally Snow Suit",
        "156 Gas Grenade",
        "157 Drop Whisky",
        "158 Druged Bottle",
        "159 Druged Dog Food",
        "160 Take Off Baloon",
        "161 Land Baloon",
        "162 Wilsons Trumpet",
        "163 Something With KY Cage",
        "164 Sheet Ladder",
        "Last Something?"
    })]
    public HudItem[] m_items;


    public GameObject m_popOutPanel;
    /// <summary>
    /// m_actionPanelMulti is used without a null check everywhere, while m_actionPanelBottom is
    /// optional and is tested before each call.
    /// </summary>
    public HUD_ActionPanelMulti m_actionPanelMulti;
    public HUD_ActionPanelBottom m_actionPanelBottom;
    /// <summary>
    /// ConsoleAdditionalsToggle hides this panel outside game mode and brings it back on return.
    /// </summary>
    public HUD_Additionals m_additionals;

    public HUD_ActivatorItem[] m_activators;
    public Image m_bigCharacterHealthImage;
    /// <summary>
    /// Active whenever the application is not in MODO_JUEGO, covering the panel.
    /// </summary>
    public GameObject blockImage;

    /// <summary>
    /// The last character ClearAllItems acted on; comparing it with currentChar turns repeated
    /// calls for the same selection into no-ops.
    /// </summary>
    private CBicho prevChar = null;
    private CBicho currentChar = null;

    /// <summary>
    /// Table indexed by interface ID, with null in every slot that no item claims.
    /// </summary>
    private HudItem[] m_itemsInOrder;

    /// <summary>
    /// Hotkey cooldown in seconds, shared by Update and CharSelectHotkey. Each call of either
    /// method while it is positive subtracts one frame's deltaTime. For example, 0.1 at about
    /// 0.0167 s per frame lasts six frames.
    /// </summary>
    private float lastFrame = 0f;

    /// <summary>
    /// Sampled at the start of Update; CharSelectHotkey reads whatever value the last Update
    /// stored.
    /// </summary>
    private bool holdingLeftCtrl;
    /// <summary>
    /// Set when ConsoleAdditionalsToggle hides the additionals panel, so that only a panel it hid
    /// is shown again.
    /// </summary>
    private bool additionaWereEnabled;
    
    
    /// <summary>
    /// aFill is used directly as Image.fillAmount, so callers pass a 0 to 1 fraction; nothing
    /// happens without an assigned image.
    /// </summary>
    public void setBigCharacterHealth(float aFill)
    {
        if (m_bigCharacterHealthImage != null)
        {
            m_bigCharacterHealthImage.fillAmount = aFill;
        }
    }
    
    public void onWaterPeak()
    {
        HudOutputToGame.Instance().StopWaterPeak();
    }


    public void onStopWaterPeak()
    {
        HudOutputToGame.Instance().WaterPeak();
    }

    public void onExitVehicle()
    {
        HudOutputToGame.Instance().ExitVehicle();
    }

    public void onDive()
    {
        HudOutputToGame.Instance().Dive();
    }

    public void onEmerge()
    {
        HudOutputToGame.Instance().Emerge();
    }

    public void onTottleStandCrawl()
    {
        HudOutputToGame.Instance().ToggleStandCrawl();
    }

    public void onSelectExamine()
    {
        HudOutputToGame.Instance().SelectExamine();
    }

    public void OnSelectAttackCoverage()
    {
        HudOutputToGame.Instance().SelectAttackCoverage();
    }

    public void ClearPopoutItems()
    {
        m_actionPanelMulti.ClearPopoutItems();
    }

    /// <summary>
    /// Each guard returns early if the game, the interface or its active sub-interface is missing,
    /// leaving the panels untouched.
    /// </summary>
    public void ClearAllItems()
    {
        if (Globals.g_pJuego == null)
        {
            return;
        }
        if (Globals.g_pJuego.GetSupraInterfaz() == null)
        {
            return;
        }
        if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == null)
        {
            return;
        }

        // If there are 2 or more characters selected, select the first character in the selection.
        if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo() == Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple())
        {
            // With a multiple selection, the first character in the selected list stands for the
            // whole group.
            currentChar = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().GetListaBichosSeleccionados().GetPrimero();
        }

        // If there is only one character selected, select that character.
        else
        {
            // If the active sub-interface has no character, currentChar keeps its old value, so
            // the change test below sees no change and nothing is cleared.
            if (Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho() != null)
            {
                currentChar = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo().GetBicho();
            }
        }

        // If no new character has been selected, return.
        if (currentChar != prevChar)
        {
            // The new character is recorded before clearing, so the next call with the same
            // selection returns early.
            prevChar = currentChar;
        }
        else
        {
            return;
        }

        // Clear all items.
        m_actionPanelMulti.ClearAllItems();
        // Unity's object bool conversion skips the bottom panel when it is unassigned or
        // destroyed.
        if (m_actionPanelBottom)
        {
            m_actionPanelBottom.ClearAllItems();
        }
    }

    /// <summary>
    /// Only one bar is shown, chosen in priority order: effort, then oxygen, then resistance. The
    /// percentages are scaled to a fill fraction.
    /// </summary>
    public void SetEnergyBars(IdElem.Val _IdElem, bool _bDisponible, bool _bGrupoPrincipalInterfazActivo, bool _bDisponibleOxigeno, bool _bDisponibleEsfuerzo, bool _bDisponibleResistencia, int _iPorcentajeOxigeno, int _iPorcentajeEsfuerzo, int _iPorcentajeResistencia, int _iPesoOxigeno, int _iPesoEsfuerzo, int _iPesoResistencia)
    {
        if (this.m_filleBarImage == null)
        {
            return;
        }
        // SetActive is called only when the state differs from _bDisponible.
        if (this.m_filleBarImage.gameObject.activeSelf != _bDisponible)
        {
            this.m_filleBarImage.gameObject.SetActive(_bDisponible);
        }
        // Effort wins when several flags are set; oxygen and resistance are shown only when the
        // flags above them are false.
        if (_bDisponibleEsfuerzo)
        {
            this.m_filleBarImage.sprite = this.m_redFillBarImage;
            // 0.01 times the percentage gives the fill fraction; for example, 75 becomes 0.75 and
            // 100 a full bar.
            this.m_filleBarImage.fillAmount = 0.01f * _iPorcentajeEsfuerzo;
            if (this.m_fillBarParentObject)
            {
                if (!this.m_fillBarParentObject.activeSelf)
                {
                    this.m_fillBarParentObject.SetActive(true);
                    // Both branches return here, so the parent is switched on at most once and
                    // otherwise left as it is.
                    return;
                }
                return;
            }
        }
        else if (_bDisponibleOxigeno)
        {
            this.m_filleBarImage.sprite = this.m_greenFillBarImage;
            this.m_filleBarImage.fillAmount = 0.01f * _iPorcentajeOxigeno;
            if (this.m_fillBarParentObject)
            {
                if (!this.m_fillBarParentObject.activeSelf)
                {
                    this.m_fillBarParentObject.SetActive(true);
                    return;
                }
                return;
            }
        }
        else if (_bDisponibleResistencia)
        {
            this.m_filleBarImage.sprite = this.m_blueFillBarImage;
            this.m_filleBarImage.fillAmount = 0.01f * _iPorcentajeResistencia;
            if (this.m_fillBarParentObject)
            {
                if (!this.m_fillBarParentObject.activeSelf)
                {
                    this.m_fillBarParentObject.SetActive(true);
                    return;
                }
            }
        }
        else
        {
            // With no bar available, the image is hidden even if the _bDisponible step above had
            // just shown it.
            this.m_filleBarImage.gameObject.SetActive(false);
            if (this.m_fillBarParentObject && this.m_fillBarParentObject.activeSelf)
            {
                this.m_fillBarParentObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Buttons are only shown or hidden; every other item, including a null lookup result, is
    /// passed on to both action panels with its highlight and lock flags.
    /// </summary>
    public void SetItem(IdElem.Val _IdElem, bool isActiveFlag, bool isHighlighted, bool isLocked)
    {
        HudItem hudItem = FindItem(_IdElem);
        // Unity's null check makes an ID with no mapped item fall through to the panel calls with
        // null.
        if (hudItem && hudItem.isButton())
        {
            (hudItem.gameObject).SetActive(isActiveFlag);
            return;
        }

        m_actionPanelMulti.SetItem(hudItem, isActiveFlag, isHighlighted, isLocked);
        if (m_actionPanelBottom)
        {
            m_actionPanelBottom.SetItem(hudItem, isActiveFlag, isHighlighted, isLocked);
        }
    }

    public void Awake()
    {
        SetItemsInOrder();
    }

    public void SetItemsInOrder()
    {
        // Slots 0 to 165, one for each interface ID the table accepts.
        m_itemsInOrder = new HudItem[166];

        for (int i = 0; i < 166; i++)
        {
            m_itemsInOrder[i] = null;
        }

        for (int i = 0; i < m_items.Length; i++)
        {
            // IDs of 166 or more are skipped. When two items share an ID, the later entry in
            // m_items overwrites the earlier one.
            if ((int)m_items[i].m_itemInterfazID < 166)
            {
                m_itemsInOrder[(int)m_items[i].m_itemInterfazID] = m_items[i];
            }
        }
    }

    /// <summary>
    /// Builds the table lazily if this runs before Awake. Callers must pass an ID below 166, since
    /// the value indexes the array directly.
    /// </summary>
    public HudItem FindItem(IdElem.Val aItemInterfazID)
    {
        if (m_itemsInOrder == null)
        {
            SetItemsInOrder();
        }
        return m_itemsInOrder[(int)aItemInterfazID];
    }


    /// <summary>
    /// Forwards the start of an item update pass to both action panels; Update calls the matching
    /// end step on the panels every frame.
    /// </summary>
    public void OnStartUpdateItemsAndControls()
    {
        m_actionPanelMulti.OnStartUpdateItemsAndControls();
        if (m_actionPanelBottom)
        {
            m_actionPanelBottom.OnStartUpdateItemsAndControls();
        }
    }

    /// <summary>
    /// Kept empty; Update calls the panels' end methods directly instead.
    /// </summary>
    public void OnEndUpdateItemsAndControls()
    {
    }

    /// <summary>
    /// Scans every key code for a character-select or notebook binding and fires the first
    /// character-select press it finds, then starts the 0.1 s cooldown.
    /// </summary>
    public void CharSelectHotkey()
    {
        // Incrementing the enum also visits unnamed values; the ContainsKey check below filters
        // them out.
        for (KeyCode jvbind = KeyCode.None; jvbind <= KeyCode.Joystick8Button19; jvbind++)
        {
            // While the cooldown runs, the loop breaks on its first pass, so one call subtracts
            // one deltaTime and checks no keys.
            if (lastFrame > 0)
            {
                lastFrame -= Time.deltaTime;
                break;
            }
            else
            {
                // Only keys present in the configurable bind table and marked usable are
                // considered.
                if (KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds.ContainsKey(jvbind) &&
                    KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].usableKey)
                {
                    // Notebook
                    if (Input.GetKeyDown(jvbind) && KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].openManual &&
                        Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO && !holdingLeftCtrl)
                    {
                        // Opening the notebook does not break the loop or start a cooldown, so
                        // other keys are still checked in the same call.
                        KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].openNotebook();
                    }
                    else if (Input.GetKeyDown(jvbind) && KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].characterSelect &&
                             !KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].Zoom)
                    {
                        KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].ExecuteJvkeyAction(KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].action);
                        // The cooldown stops a second character-select action for about 0.1 s.
                        lastFrame = 0.1f;
                        break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Runs the per-frame HUD work: mode-dependent visibility, key bind actions, easy mode keys,
    /// and the panels' end-of-update step.
    /// </summary>
    public void Update()
    {
        // This early return also skips the panels' OnEndUpdateItemsAndControls for the frame.
        if (CommonPersistent.isPublicBeta)
        {
            if (IssueReportUI.isCurrentlyOpen)
            {
                return;
            }
        }
        
        ConsoleAdditionalsToggle();
        
        
        // Check if left control key is being held.
        holdingLeftCtrl = Input.GetKey(KeyCode.LeftControl);
        // True for any mode other than MODO_JUEGO, so menus and other screens count as char select
        // here.
        bool inCharSelect = !(Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO);

        // Block the panel while not in game mode.
        if (blockImage != null && blockImage.activeSelf != inCharSelect)
        {
            // Toggled only on a change, keeping blockImage in step with inCharSelect.
            blockImage.SetActive(inCharSelect);
        }

        // If current cursor is active...
        if (Globals.g_pGestorAplicacion.IsCursorActive())
        {
            // For each configurable keyboard key...
            for (KeyCode jvbind = KeyCode.None; jvbind <= KeyCode.Joystick8Button19; jvbind++)
            {
                // Count down the hotkey cooldown.
                if (lastFrame > 0)
                {
                    // Same cooldown handling as CharSelectHotkey: one decrement per frame, with no
                    // keys read until it expires.
                    lastFrame -= Time.deltaTime;
                    break;
                }
                else
                {
                    // Check if the current key doesn't correspond to left Ctrl key
                    if (((int)jvbind != 306) &&
                        KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds.ContainsKey(jvbind) &&
                        KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].usableKey)
                    {
                        // If a configurable key is being pressed and its zoom flag is false...
                        if (Input.GetKeyDown(jvbind) &&
                            ! KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].Zoom)
                        {
                            // Close the minimap
                            if (MiniMap.Instance.minimap.activeSelf && (int)jvbind != 290)
                            {
                                // Any bound key press that qualifies calls OpenMiniMap while the
                                // minimap is open, except key code 290, which leaves it open.
                                MiniMap.Instance.OpenMiniMap();
                            }

                            // If current configurable key's notebook flag is true and in game mode, open the notebook
                            if (KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].openManual &&
                                Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO && !holdingLeftCtrl)
                            {
                                // The notebook branch neither breaks nor starts a cooldown, so the
                                // scan goes on to the remaining keys.
                                KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].openNotebook();
                            }

                            // Else...
                            else
                            {
                                // If left Ctrl key is not being held, execute the key's action
                                if (!holdingLeftCtrl)
                                {
                                    // Without Ctrl the primary action runs, and the
                                    // HotkeySetThingie calls below then update the item selection
                                    // for the same key.
                                    KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].ExecuteJvkeyAction(KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].action);
                                }
                                // Else if left Ctrl key is being held, check if current configurable key has a secondary action and execute it.
                                else
                                {
                                    // With Ctrl held, only a non-null secondary action runs.
                                    if (KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].secondaryAction != null)
                                    {
                                        KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].ExecuteJvkeyAction(KeyBindManager.Instance().GetKeyBinds().configurableKeyBinds[jvbind].secondaryAction);
                                    }
                                    // Continue skips the selection update, the cooldown and the
                                    // break, so several Ctrl combinations can fire in one frame.
                                    continue;
                                }

                                // Activate HotkeySetThingie.
                                HUD_ActionPanelMulti.Instance().HotkeySetThingie(HUD_ActionPanelMulti.Instance().m_activeWeaponList, ref HUD_ActionPanelMulti.Instance().characterItemDictionary.selectedItems[HUD_ActionPanelMulti.Instance().cCharacter].weaponSelectedItem, ref HUD_ActionPanelMulti.Instance().m_WeaponButton, jvbind);
                                // Together with the weapon call above, the key is offered to the
                                // scenery, two-press and one-press lists. Each call gets the
                                // current character's selected-item slot and the matching button
                                // by ref, so it can change them.
                                HUD_ActionPanelMulti.Instance().HotkeySetThingie(HUD_ActionPanelMulti.Instance().m_activeScenaryList, ref HUD_ActionPanelMulti.Instance().characterItemDictionary.selectedItems[HUD_ActionPanelMulti.Instance().cCharacter].scenarySelectedItem, ref HUD_ActionPanelMulti.Instance().m_scenaryButton, jvbind);
                                HUD_ActionPanelMulti.Instance().HotkeySetThingie(HUD_ActionPanelMulti.Instance().m_activeTwoPressList, ref HUD_ActionPanelMulti.Instance().characterItemDictionary.selectedItems[HUD_ActionPanelMulti.Instance().cCharacter].twoPressSelectedItem, ref HUD_ActionPanelMulti.Instance().m_twoPressButton, jvbind);
                                HUD_ActionPanelMulti.Instance().HotkeySetThingie(HUD_ActionPanelMulti.Instance().m_activeOnePressList, ref HUD_ActionPanelMulti.Instance().characterItemDictionary.selectedItems[HUD_ActionPanelMulti.Instance().cCharacter].onePressSelectedItem, ref HUD_ActionPanelMulti.Instance().m_onePressButton, jvbind);
                                // After a primary action the scan stops and the cooldown blocks
                                // further hotkeys for about 0.1 s.
                                lastFrame = 0.1f;

                                break;
                            }
                        }
                    }
                }
            }
        }

        // When easy mode is allowed, releasing Insert sets both _Bestia flags to true and
        // releasing Delete sets both to false. Insert is tested first, so it wins if both are
        // released in one frame.
        if (CommonPersistent.allowEasyPeasy || OriginalGame.allowEasyPeasy)
        {
            if (Input.GetKeyUp(KeyCode.Insert))
            {
                Globals.g_pGestorAplicacion.SetIsInvulnerable_Bestia(true);
                Globals.g_pGestorAplicacion.SetIsInvisiblePorAlemanes_Bestia(true);
            }
            else if (Input.GetKeyUp(KeyCode.Delete))
            {
                Globals.g_pGestorAplicacion.SetIsInvulnerable_Bestia(false);
                Globals.g_pGestorAplicacion.SetIsInvisiblePorAlemanes_Bestia(false);
            }
        }
        
        // Closes the item update pass on both panels every frame, whether or not a key was
        // handled.
        m_actionPanelMulti.OnEndUpdateItemsAndControls();
        if (m_actionPanelBottom)
        {
            m_actionPanelBottom.OnEndUpdateItemsAndControls();
        }
    }

    /// <summary>
    /// Does nothing unless a ConsoleInteractionHandler instance exists. Outside game mode it hides
    /// a visible additionals panel and remembers doing so; back in game mode it shows the panel
    /// again.
    /// </summary>
    private void ConsoleAdditionalsToggle()
    {
        if (ConsoleInteractionHandler.Instance == null)
        {
            return;
        }

        if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO && m_additionals.gameObject.activeSelf)
        {
            // The flag marks that this method hid the panel, so a panel that was already hidden
            // stays hidden on return.
            additionaWereEnabled = true;
            m_additionals.gameObject.SetActive(false);
        }
        else if (additionaWereEnabled && Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO)
        {
            // The flag is cleared first, so the panel is restored only once per hide.
            additionaWereEnabled = false;
            m_additionals.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the panel's visibility directly without touching additionaWereEnabled, so
    /// ConsoleAdditionalsToggle can still show it again later.
    /// </summary>
    public void EnableAdditionalsPanel(bool aState)
    {
        m_additionals.gameObject.SetActive(aState);
    }

    /// <summary>
    /// This and the two methods below forward single additional elements, by interface ID, to
    /// m_additionals.
    /// </summary>
    public void addAdditional(IdElem.Val aUiElementId)
    {
        m_additionals.addAdditional(aUiElementId);
    }

    public void enableAdditional(IdElem.Val aUiElementId, bool aSetting)
    {
        m_additionals.enableAdditional(aUiElementId, aSetting);
    }

    public void lockAdditional(IdElem.Val aUiElementId, bool aSetting)
    {
        m_additionals.lockAdditional(aUiElementId, aSetting);
    }
}
