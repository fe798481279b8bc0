/*
 * Builds a pop-up action menu for the touch HUD when the selected world view's cursor is over a
 * non-ally object. GetBichosInRadius refreshes the view's cursor description at the last cursor
 * position and rejects no object, the player itself or an ally. CheckContext then walks the
 * usables table, keeps each entry that is valid for the target's cursor, pick-up and usable flags
 * and whose check passes, and names it through englishNames by verb. OpenActionOverlay spawns one
 * prefab item per action during a scale-up tween, and CloseActionOverlay scales the overlay to
 * zero before clearing the items. The static Instance and the overlayActive flag link the two
 * sides, and Update closes the menu on a character change or a multi-touch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabletInteractionHandler : MonoBehaviour
{

    // Set in the Unity editor
    [SerializeField]
    private float lockBreakThreshold = 0.5f;
    [SerializeField]
    private RectTransform actionOverlay;		// The UI view that stores & displays action menu items.
    [SerializeField]
    private GameObject actionMenuItemPrefab;	// The prefab used to spawn actions in the menu.

    // UI States

    private float currentLock;
    /// <summary>
    /// Set only by the first instance to run Awake, and other scripts reach the handler through it.
    /// </summary>
    public static TabletInteractionHandler Instance { get; private set; }

    [SerializeField] private HUD_MultiActionButton[] actionButtons;  //4 hud multi action buttons
    /// <summary>
    /// True from OpenActionOverlay until CloseActionOverlay. While it is set, CheckContext builds
    /// nothing, and a further OpenActionOverlay call closes the menu instead of opening it.
    /// </summary>
    private bool overlayActive;
    private Vector3 actionCursor;
    private bool isHighlightingBicho;

    /// <summary>
    /// Set by GetBichosInRadius to show whether the object under the cursor can be acted on.
    /// </summary>
    public bool interactable;
    public IdAliado.Val currentCharacter;
    /// <summary>
    /// Update compares this with currentCharacter to spot a character switch and then copies the
    /// new value across.
    /// </summary>
    public IdAliado.Val previousCharacter;


    /// <summary>
    /// Indexed directly by (int)Verbo, so entry order must follow the verb numbering. A verb value
    /// at or beyond the array length throws IndexOutOfRangeException.
    /// </summary>
    private string[] englishNames = new string[] { " ", "Gun desenfunda", "Unwinding pistols", "Uniform rifle", "Enfunda arma", "Shoot gun to biche", "Shoot pistols to bicho", "Shoot rifle to bicho", "Shoot gun to position", "Shoot guns in position", "Shoot rifle to position", "Shoot gun to dummy", "Shoot guns to dummy", "Shoot rifle to dummy", "Mete looks in window", "Shut out of window", "Point to address", "Shoot bicho raw", "Shoot to raw position", "Blade", "Go to point", "Stop going", "Advance according to pad", "Get down", "Get up", "Agacha levanta", "Teletransportate a point", "Move vehicle", "Drive to point", "Stop driving", "Vehicle salt", "Start control by keyboard", "End keyboard control", "Vehiculo dispara bicho", "Vehicle shots position", "Drive according to keyboard", "Zodiak salta", "Interior mount vehicle", "Sit on driver", "Sit in artillero", "Artillero seat salt", "Salon by escotilla", "Exterior interior vehicle", "Enter", "Pick Up", "Leave to catch", "Loose bit from play", "Activa senuelo", "Deactivate senuelo", "Pon senuelo", "Scale muro", "Sube wall", "Low wall", "Pass object", "Place object", "Loose bit from inventory", "Duplicate and release", "Create loader and release", "Duplicate the object", "Create charger", "Duplicate and pass", "Create charger and pass", "Uniform rota", "Usa scale", "Usa access to scale", "Scaled pause", "Climb scale", "Low scale", "Peek", "Discontinue", "Pick up body", "Dead strip", "Strip dead to pos", "Dead burial", "Nothing to point", "Water salt in point", "To swim", "Usa water transfer", "Distract a bicho", "Stop distraer", "Go to point distraying", "Orders go to point", "Order to look", "Salta valla", "Sumergete", "Emerges", "Bucea a punto", "Emerge to shore in point", "For diving", "Bucea segun keyboard", "Usa submerged transfer", "Bucea segun pad", "Encaramate", "Usa static arm", "Static gun shot bich", "Static fire shots position", "Examine", "Examine switch", "Stop examining", "Stick to wall", "You see on wall", "Change of wall", "Wall away", "Emborracha bicho", "Leave of emborrachar", "Repair vehicle", "Usa post with cable", "Goto home cable", "Goto end cable", "Leave cable", "Peek", "Cuelate by transfer from cable", "Stopping asomarte to transfer in cable", "Cuelate by transfer asomado in cable", "Usa post", "Sube post", "Lower post", "Launch granada", "Launch granada by transfer", "Detects explosives", "Go to point detecting", "Guard detector", "Peek", "Stop asomarte", "Centa ventana dramatica", "Cuelate by transfer asomado", "Point by transfer", "Rifle appoints for window", "Leave to point by transfer", "Dispventana in position", "Dispventana a bicho", "Dispventana to dummy", "Jump for transfer", "Lets canalon", "Cuelate for transfer from canalon", "Opens box", "Usa trampolin", "Stop taking your head", "Attend user", "Return to script", "Set ap depie", "Set ap arrodillado", "Set ap tumbado", "Vigila zona", "Watch how you are", "Stand up", "Tumbate", "Get on your knees", "Parapetate down", "Parapetate of foot", "Watch in window", "Stop watching in window", "Get in attack mode", "Put in no attack mode", "It turns towards position", "Disappoint", "Curate", "Cure a bicho", "Curate from inventory", "Cut fence", "Open with torch", "Send that follows you", "Send that you wait", "Shoot lanzallamas", "Let the lanzallamas shoot", "Desenfunda lanzallamas", "Enfunda lanzallamas", "Shoot bazooka a bicho", "Shoot bazooka to dummy", "Shoot bazooka to position", "Desenfunda bazooka", "Enfunda bazooka", "Look with prismatics", "Guarda prismaticos", "Cuelate by transfer", "Usa whistle", "Usa ascensor", "Sube lift", "Low elevator", "Pon act pump in position", "Pump time in position", "Pon mina in position", "Pon minacontracarro in position", "Activa pump 1", "Active pump 2", "Active pump 3", "Active pump 4", "Active pump 5", "Disarm", "Closure force", "Lockpick", "Open with key", "Break neck", "Usa syringe", "Off marine mine", "Hide", "Salon of the escondite", "Escondite salt with angle", "Entire", "Salt of the hole", "Trepa wall with cable", "Trepa wall with valley", "Trepa wall", "Stop treparing", "Move by wall", "Peek", "Stop going to move to wall", "Centra window dramatica in wall", "Cuelate by transfer in wall", "Facade salt", "Cuelate by transfer asomado in wall", "Climb by wall", "Low by wall", "Trip according to pad", "Atonta", "Hit wall", "Hit strong wall", "Hits wall from wall", "Hit strong wall from wall", "Open closes interior door", "Launch molotov", "Lanza molotopor transfer", "Usa radio", "Stick a biche", "Buggy dispatch", "Roba", "Push", "Lanzarcomidaperro", "Lanzarcomidaperro narcotizada", "Using commissions", "Arpon desfunction", "Shoot arpon a bicho", "Shoot arpon to position", "Shoot arpon a dummy", "Enfunda arpon", "Lanzartabaco", "Transports object", "Usa switch", "Underground metrallet", "Enfunda metralleta", "Shoot metrallet to bicho", "Shoot metal to position", "Shoot metal to dummy", "Leave scale", "Show scale by window", "Leave sabana scale", "Saca escala sabana by window", "Tie Up", "Uniform riflecorto", "Enfunda riflecorto", "Shoot riflecorto a bicho", "Shoot riflecorto to position", "Shoot riflecorto a dummy", "Pon cepo", "Excava foso trap", "Remember cable trap point", "Tend cable trap", "Cancel tender cable trap", "Explosive load in cable trap", "Put trajenieve", "Put on a diver suit", "Put on a prison suit", "Ponte vestidonatacha", "Remove suit", "Usa soldier disguise", "Usa patrullero disguise", "Usa cape disguise", "Usa official disguise", "Usa soldadonieve disguise", "Usa patrulleronieve disguise", "Usa cabonieve costume", "Usa officialnieve costume", "Usa japanese soldier disguise", "Remove disguise", "Liberachusma", "Interrogate to bicho", "Stop interrogating", "Question to bicho", "Desenfunda tirachinas", "Enfunda tirachinas", "Shoot tirachinas a bicho", "Shoot shots in position", "Shoot tirachinas a dummy", "Usa muneco", "Sopletea bicho", "Bet ally", "Face position", "Eat from inventory", "Eat lata", "Delete door", "Ladra distrae", "Scale window salt", "Salon from window to floor", "Salon from window to facade", "Window salon to hook", "Cable window salt", "Pausa escalada poste", "Look by window from scale", "I interact with you", "Narcotiza a bicho", "Narcotiza from inventory", "Put bottle in position", "Pon bottle narcotizada in position", "Usa telephone", "Hang telephone", "Trepa wall from water", "Asoma buceando", "Desasoma diving", "Jump for window with impulse", "Skip by window", "Jump window to cable", "Jump for window to canalon", "Jump for window to facade", "Jump for window to hook", "Go to point in parachute", "Launch knife to bicho", "Launch knife to dummy", "Launch knife to pos", "Shit biche", "Come back with owner", "Pon garfio", "Save first position cable garfio", "Cuenga garfio de ventana", "Discard window chop", "Hanging hook of wall", "Cancel tender cable garfio", "Usa garfio", "Garfied escape pause", "Climb Post", "Baja garfio", "Descuelgate de garfio", "Look by window from garfio", "Usa smoke pump", "Usa smoke pump in window", "Put snow suit allied", "Get a whiskey", "Release whiskey", "Launch gas pump", "Launch gas pump by transfer", "Takes off", "Lands", "Play the flute", "Acting about", "Catch chichinabo inventory", "Open inventory", "Mark bicho as they are examining it", "Discard bicho as you are examining it", "Launch event", "Off detonator", "Climb post", "Sube post with pad", "Low post with pad", "Usa scale with pad", "Up scale with pad", "Low scale with pad", "Confirm exchange request", "Cancel petition exchange", "Cancel proposal exchange" };

    private float
        actionMenuItemHeight = 32;      // The height of each item in the action menu

    public List<CBicho> bichosInRange = new List<CBicho>();

    void Awake()
    {
        // Instances that wake after the first one leave Instance pointing at the first.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Starts at zero scale so the overlay is invisible until OpenActionOverlay tweens it up.
        actionOverlay.transform.localScale = Vector3.zero;
    }


    /// <summary>
    /// Looks only at the single object under the view's last cursor position. playerObject serves
    /// as a null guard and as the object to exclude.
    /// </summary>
    public void GetBichosInRadius(CBicho playerObject)
    {
        if (playerObject == null) {
            return;
        }

        TDescPosicionCursor unnused = new TDescPosicionCursor();
        CVentanaVisorMundo VisorMundo = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        // The cursor description is computed at the last cursor coordinates before asking which
        // object lies there. The descriptor itself is not read afterwards.
        VisorMundo.CalculaDescripcionPosicionCursorVisor(unnused, VisorMundo.m_LastPosCursorX, VisorMundo.m_LastPosCursorY);

        CBicho cursorBicho = VisorMundo.GetBichoSobreCursorSinTenerEnCuentaTipo();

        // An empty cursor, the player's own object or any ally marks the target as not
        // interactable and closes an open menu.
        if (cursorBicho == null || cursorBicho == playerObject || cursorBicho.EsAliado())
        {
            interactable = false;
            CloseActionOverlay();
            return;
        }
        interactable = true;
        Debug.Log(cursorBicho.GetToolTip(false));
        // The acting character is resolved again from currentCharacter rather than taken from
        // playerObject.
        CheckContext(UnityToGame.GetOriginalGameObjectForPlayer(currentCharacter), cursorBicho);
    }

    private void CheckContext(CBicho currentCharacter, CBicho otherBicho)
    {

        // An already open menu is left as it is, so a new target is ignored until the menu closes.
        if (overlayActive) {
            return;
        }

        CSubInterfaz SubInterfazActiva = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();

        List<TInfoUsable> actionInfo = new List<TInfoUsable>();
        List<string> actionNames = new List<string>();

        //iterates through usables table
        for (int i = 0; i < TablasConsolas.GetNumPosiblesUsables(); i++)
        {
            // Returns null for table entries that do not apply to the target's three flag sets,
            // and those entries are skipped.
            TInfoUsable unusedInfo = TablasConsolas.GetInfoUsableSiValidoPorIndice(i, otherBicho.GetFlagsCursor().GetVal(), otherBicho.GetFlagsCogible().GetVal(), otherBicho.GetFlagsUsable().GetVal());
           
            //used as replacement for outline action names
                string actionText = null;
            
            if (unusedInfo != null)
            {

                // An entry with no check function is always offered. Otherwise its check receives
                // the acting character, the target and null.
                if (unusedInfo.pnfChequea == null || unusedInfo.pnfChequea(currentCharacter, otherBicho, null))
                {

                    TInfoBichoInteresante infoBicho = new TInfoBichoInteresante();
                    infoBicho.RellenaValoresPorDefecto();
                    //store usable info for triggering contextual
                    infoBicho.InfoUsable.CopyFrom(unusedInfo);
                    infoBicho.pBicho = otherBicho;

                    if(actionText != null)
                    {
                        actionNames.Add(actionText);
                    } else
                    {
                        // Example: an entry whose Verbo is 1 is listed as englishNames[1].
                        actionNames.Add(englishNames[(int)unusedInfo.Verbo]);
                    }

                        
                    // actionNames and actionInfo grow together, so index i in both describes the
                    // same action, which OpenActionOverlay relies on when pairing them.
                    actionInfo.Add(infoBicho.InfoUsable);

                }
            }
        }

        // With no applicable action, nothing opens and interactable stays true.
        if (actionInfo.Count > 0)
        {
                OpenActionOverlay(actionNames, Camera.main.WorldToScreenPoint(UnityToGame.GetUnityPos(currentCharacter)), actionInfo, otherBicho);
        }



    }

    private void SwitchView()
    {

    }

    //used for contextual movements fired when touching a bicho
    public void TriggerContextual(TInfoUsable actionInfo, CBicho otherBicho)
    {
        CSubInterfaz SubInterfazActiva = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
        TOrdenUsuario OrdenInterpretada = new TOrdenUsuario();
        OrdenInterpretada.RellenaValoresPorDefecto();
        OrdenInterpretada.m_Verbo = actionInfo.Verbo;
        OrdenInterpretada.m_Modo = TOrdenUsuario.Modo.Val.ANDA;
        OrdenInterpretada.u.pBicho = otherBicho;
        SubInterfazActiva.MandaOrden(OrdenInterpretada, false);
    }

    /// <summary>
    /// Open and store values based on contextual objects/suspects
    /// 
    /// </summary>
    /// <param name="actionNames"></param>
    /// <param name="screenPos"></param>
    /// <param name="actionInfos"></param>
    /// <param name="otherBicho"></param>
    public void OpenActionOverlay(List<string> actionNames, Vector2 screenPos, List<TInfoUsable> actionInfos, CBicho otherBicho)
    {
        // Acts as a toggle: calling it while a menu is open only closes that menu.
        if (overlayActive)
        {
            CloseActionOverlay();
            return;
        }

        ClearActionOverlay();
        overlayActive = true;

        Vector2 localPointerPos;
        // Reads the first touch, so at least one finger must be down. The menu is lifted 100
        // pixels per action. Example: 3 actions and a touch at y=500 give y=800.
        Vector2 actionInputPos = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y + (actionNames.Count * 100));
        // The screen point is converted into the canvas's local space using the canvas camera,
        // then turned back into a world position for the overlay.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            actionOverlay.GetComponentInParent<Canvas>().transform as RectTransform, actionInputPos,
            actionOverlay.GetComponentInParent<Canvas>().worldCamera, out localPointerPos);

        actionOverlay.position = actionOverlay.GetComponentInParent<Canvas>().transform.TransformPoint(localPointerPos);


        // Cancelling first stops a pending close tween, whose completion would otherwise clear the
        // items spawned below.
        LeanTween.cancel(actionOverlay);
        // Items are spawned when the 0.1-second scale-up to 1.4 begins, so they grow with the
        // overlay.
        LeanTween.scale(actionOverlay, new Vector3(1.4f, 1.4f, 1.0f), 0.1f).setEase(LeanTweenType.easeOutBack).setOnStart( () =>
        {
            

            for (int i = 0; i < actionNames.Count; ++i)
            {
                GameObject menuItemObject = Instantiate(actionMenuItemPrefab, actionOverlay);
                // Resets the item's own scale so that only the overlay's tween affects its size.
                menuItemObject.transform.localScale = Vector3.one;

                HUD_ActionOverlayElement currentElement = menuItemObject.GetComponent<HUD_ActionOverlayElement>();

                currentElement.actionText.text = actionNames[i];
                currentElement.otherBicho = otherBicho;
                // Stores the target and usable info on the item, paired by the same index as its
                // label.
                currentElement.infoUsable = actionInfos[i];

            }

        }).setOnComplete(() =>
        {
  
            // Spacing is 16 while the menu is open and goes back to 15 after closing.
            actionOverlay.GetComponent<VerticalLayoutGroup>().spacing = 16;
        });
    }

    /// <summary>
    /// overlayActive drops at once, but the items are removed only when the 0.1-second shrink
    /// finishes. Repeated calls restart that shrink each time.
    /// </summary>
    public void CloseActionOverlay()
    {
        overlayActive = false;

        LeanTween.cancel(actionOverlay);
        LeanTween.scale(actionOverlay, Vector3.zero, 0.1f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {

            ClearActionOverlay();
            //set layout spacing
            actionOverlay.GetComponent<VerticalLayoutGroup>().spacing = 15;
        });
    }

    // Clears current items from the action menu
    private void ClearActionOverlay()
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink during the
        // loop and every child is visited.
        for (int i = 0; i < actionOverlay.childCount; ++i)
        {
            Destroy(actionOverlay.GetChild(i).gameObject);
        }
        // Mark cursor as not highlighting
        isHighlightingBicho = false;
    }


    private void Update()
    {
        // Close the overlay when they change characters
        if (previousCharacter != currentCharacter)
        {
            // Switching characters closes the menu built for the previous one.
            CloseActionOverlay();
            previousCharacter = currentCharacter;
        }

        // Two or more touches close the menu on every such frame, including during two-finger
        // camera drags.
        if(Input.touchCount >= 2)
        {
            CloseActionOverlay();
        }
    }

    //Temp Move for context check debugging
    public void KrcTest()
    {
        // Resolves the current character's game object and runs the target check for it. The
        // long-press right-click path in the touch input script calls this.
        CBicho playerObject = UnityToGame.GetOriginalGameObjectForPlayer(currentCharacter);
        GetBichosInRadius(playerObject);
    }

}
