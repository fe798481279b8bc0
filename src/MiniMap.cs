/*
 * Draws a minimap of the current mission. Each frame it reads character entries from the
 * CVentanaControlTerminalLibreta singleton, spawns or updates one marker per entry under
 * spawnTransform, and scales their world positions into map space. It also frames the area the
 * main camera sees with boxSelect. init is started from Update once mapImage is found; it loads
 * the mission's map texture and sets the map size and centre from MiniMapInfo, and until it has
 * run mapSize stays zero, so Update returns before placing markers. RotateMap, ViewBounds and
 * GetOriginalPos all switch on the same active view index 0–3, so their cases must stay in step.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MiniMap : MonoBehaviour
{
    public Image boxSelect;
    public RectTransform interactiveSpawn;
    public GameObject minimap;
    public RectTransform spawnTransform;

    public GameObject miniMapCharacters;
    public GameObject miniMapBounds;
    public GameObject inDoorsLabel;

    [Header("Console")]
    public bool isConsole;
    public ScrollRect minimapScroll;
    public float scrollRectOffset;
    /// <summary>
    /// Markers currently spawned, one per tracked character, matched to fetched entries by
    /// reference to the character object.
    /// </summary>
    List<BichoEntry> bichoE = new List<BichoEntry>();

    public float mapSizeX;
    public float mapSizeY;
    /// <summary>
    /// Larger of mapSizeX and mapSizeY, set by init. It is zero before init runs, or when the
    /// mission has no table entry, and Update skips marker placement while it is zero.
    /// </summary>
    float mapSize;

    /// <summary>
    /// Found lazily in Update from the minimap's children; a null value here is what starts init.
    /// </summary>
    RawImage mapImage;

    Camera mainCamera;

    public bool pauseMenuVersion = false;
    /// <summary>
    /// Set only by the copy that is not the pause-menu version, so a pause-menu copy never replaces
    /// it.
    /// </summary>
    public static MiniMap Instance;

    /// <summary>
    /// Seconds since ConsoleCamera was last active; OpenMiniMap ignores requests until this passes
    /// 0.2 s.
    /// </summary>
    private float consoleCameraTimer;
    /// <summary>
    /// Blocks new toggles while the scale tween is running.
    /// </summary>
    private bool isTransitioning;
    /// <summary>
    /// Open state for the tweened path only; the other path in OpenMiniMap toggles
    /// minimap.activeSelf instead.
    /// </summary>
    private bool isOpen;


    public void Awake()
    {       
    }

    /// <summary>
    /// Coroutine started once by Update. It waits for the application manager, looks the mission up
    /// in the campaign, then picks the map texture. It uses the mission's own image under
    /// Resources/MapImages, the TU01 image for any mission name five characters long, and otherwise
    /// makes the map transparent.
    /// </summary>
    IEnumerator init()
    {
        consoleCameraTimer = 0;

        if (mapImage.texture != null)
        {
            yield return null;
        }
        // Globals.g_pGestorAplicacion is used on the next line, so the coroutine stalls here until
        // it exists.
        yield return new WaitUntil(() => { return Globals.g_pGestorAplicacion != null; });

        if (!pauseMenuVersion)
        {
            Instance = this;
        }
        Globals.g_pGestorAplicacion.GetCampaign().FindMision(Globals.g_pGlobalInfo.GetMision(), Globals.g_pGlobalInfo.GetDirectorio());

        if (Resources.Load<Texture2D>("MapImages/" + Globals.g_pGlobalInfo.GetMision()) != null && Globals.g_pGlobalInfo.GetMision().Length != 5)
        {
            mapImage.texture = Resources.Load<Texture2D>("MapImages/" + Globals.g_pGlobalInfo.GetMision());
        }
        else if (Globals.g_pGlobalInfo.GetMision() != null && Globals.g_pGlobalInfo.GetMision().Length == 5)
        {
            mapImage.texture = Resources.Load<Texture2D>("MapImages/TU01");
        }
        else
        {
            mapImage.color = Color.clear;
        }

        mapSizeX = MiniMapInfo.GetCurrentMapSize().x;
        mapSizeY = MiniMapInfo.GetCurrentMapSize().y;


        // Markers are scaled against a square map, so the larger side is used; TU02 (108.8 × 64)
        // gives 108.8.
        mapSize = mapSizeX > mapSizeY ? mapSizeX : mapSizeY;

        // Places the marker container at the per-mission centre offset from MiniMapInfo.
        spawnTransform.localPosition = new Vector3(MiniMapInfo.GetCurrentMiniMapCentre().x, MiniMapInfo.GetCurrentMiniMapCentre().y, 0);

        // Cached for the raycasts in ViewBounds.
        mainCamera = Camera.main;
    }

    /// <summary>
    /// Tracks the console timer and starts init once. All map work is skipped unless the game is
    /// running, the minimap is shown and the mode is play, manual or in-game menu. After that it
    /// handles clicks, rotation and the indoors check. Markers and the view frame are refreshed
    /// only when mapSize is non-zero.
    /// </summary>
    void Update()
    {
        if (ConsoleCamera.isActive)
        {
            consoleCameraTimer = 0;
        }
        else
        {
            //console isnt active so increment timer
            consoleCameraTimer += Time.deltaTime;
        }

        // mapImage doubles as the init-once flag: init starts only on the frame the image is first
        // found.
        if (mapImage == null)
        {
            mapImage = minimap.GetComponentInChildren<RawImage>();
            StartCoroutine("init");
        }
        // && binds tighter than ||, so the three mode tests form one group: the method returns
        // when the mode is none of play, manual or in-game menu.
        if (!OriginalGame.IsRunning() || !minimap.activeSelf || Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_JUEGO && Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_MANUAL && Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_MENUINGAME)
        {
            return;
        }
        // A mouse press over any UI button except the one name excluded in IsPointerOverUIButton
        // toggles the minimap; the pause-menu version never does.
        if (IsPointerOverUIButton())
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                if (minimap.activeSelf && !pauseMenuVersion)
                {
                    OpenMiniMap();
                }
            }
        }

        RotateMap();
        // Any scene index other than 0 counts as indoors and hides the map.
        CheckIfIndoors(Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario());

        if (mapSize == 0)
        {
            return;
        }

        // Brings bichoE in line with the current CVentanaControlTerminalLibreta entries before
        // positions are written.
        GetMinimapEntries();

        if (bichoE.Count == 0)
        {
            return;
        }

        // A marker's local position is its world position times m_worldScale, divided by one tenth
        // of the map size. With mapSize 100, sizeDelta is 10, so a character at x 50 with
        // m_worldScale 1 sits at local x 5.
        for (int i = 0; i < bichoE.Count; i++)
        {
            float xPos = bichoE[i].m_bichoPos.x * OriginalGame.Instance().m_worldScale;
            float yPos = bichoE[i].m_bichoPos.y * OriginalGame.Instance().m_worldScale;
            float yAdjust = 0;

            // console SB map is different size from others
            if (Globals.g_pGlobalInfo.GetMision() == "SB")
            {
                yAdjust = 22;
            }
            // Depends only on mapSize and the mission, so every marker sees the same value.
            // MoveCameraToMinimapPos reads it back to invert the mapping.
            spawnTransform.sizeDelta = new Vector2(mapSize / 10, (mapSize + yAdjust) / 10);
            bichoE[i].m_rectTransform.localPosition = new Vector3(xPos / spawnTransform.sizeDelta.x, yPos / spawnTransform.sizeDelta.y);
            bichoE[i].m_image.color = bichoE[i].m_color;
        }

        ViewBounds();
    }

    /// <summary>
    /// Walks the entries with InitBichoEntryParsing, then FetchNextBichoEntry until it returns
    /// null. Only entries whose character passes GetAbiInstance are used. A new character gets a
    /// marker cloned from miniMapCharacters, named by its token, with its first child toggled by
    /// m_hasBorder. For characters already tracked, the inner loop removes the markers of dead
    /// characters and copies any changed position, colour or border flag onto the matching entry.
    /// </summary>
    void GetMinimapEntries()
    {
        if (Globals.g_pJuego == null || Globals.g_pJuego.GetSupraInterfaz() == null)
        {
            return;
        }
        CVentanaControlTerminalLibreta libreta = CVentanaControlTerminalLibreta.Instance();

        if (libreta == null)
        {
            return;
        }

        libreta.InitBichoEntryParsing();
        CVentanaControlTerminalLibreta.BichoEntry bicho;
        while ((bicho = libreta.FetchNextBichoEntry()) != null)
        {

            if (bicho.m_bicho.GetAbiInstance())
            {
                if (!ContainsBicho(bicho.m_bicho))
                {
                    GameObject spawnObj = Instantiate(miniMapCharacters, spawnTransform.transform);
                    spawnObj.transform.GetChild(0).gameObject.SetActive(bicho.m_hasBorder);
                    spawnObj.name = bicho.m_bicho.GetToken();
                    BichoEntry bicEntry = SetUpEntry(bicho.m_bicho, bicho.m_color, bicho.m_pos, bicho.m_hasBorder, spawnObj.GetComponent<RectTransform>(), spawnObj.GetComponent<Image>());
                    bichoE.Add(bicEntry);
                }
                // Also true right after a spawn, so a new entry goes through the same pass.
                if (ContainsBicho(bicho.m_bicho))
                {
                    for (int i = 0; i < bichoE.Count; i++)
                    {
                        if (bichoE[i].m_bicho.EstaMuerto())
                        {
                            // The marker's GameObject is destroyed together with its list entry.
                            Destroy(bichoE[i].m_rectTransform.gameObject);
                            bichoE.RemoveAt(i);
                        }
                        else if (bichoE[i].m_bicho == bicho.m_bicho)
                        {
                            // Child 0 is toggled only when something changed; the stored position
                            // is applied to the RectTransform later in Update.
                            if (bichoE[i].m_bichoPos != bicho.m_pos || bichoE[i].m_color != bicho.m_color || bichoE[i].m_hasBorder != bicho.m_hasBorder)
                            {
                                bichoE[i].m_color = bicho.m_color;
                                bichoE[i].m_hasBorder = bicho.m_hasBorder;
                                bichoE[i].m_bichoPos = bicho.m_pos;
                                bichoE[i].m_rectTransform.GetChild(0).gameObject.SetActive(bichoE[i].m_hasBorder);
                            }
                        }
                    }
                }
            }

        }

    }

    /// <summary>
    /// Packs the fetched values, plus the spawned marker's RectTransform and Image, into a
    /// BichoEntry.
    /// </summary>
    BichoEntry SetUpEntry(CBicho _bicho, Color _color, Vector2 _pos, bool _hasBorder, RectTransform _rectTransform, Image _image)
    {
        BichoEntry b = new BichoEntry()
        {
            m_bicho = _bicho,
            m_color = _color,
            m_bichoPos = _pos,
            m_hasBorder = _hasBorder,
            m_rectTransform = _rectTransform,
            m_image = _image,
        };
        return b;
    }

    /// <summary>
    /// Linear search by reference equality on the character object; it is called twice for each
    /// fetched entry.
    /// </summary>
    bool ContainsBicho(CBicho bicho)
    {
        for (int i = 0; i < bichoE.Count; i++)
        {
            if (bichoE[i].m_bicho == bicho)
            {
                return true;
            }
        }
        return false;
    }

    public bool isMiniMapOpen()
    {
        return isOpen;
    }

    /// <summary>
    /// Toggles the minimap, but does nothing within 0.2 s of the console camera being active. When
    /// a ConsoleInteractionHandler exists, it runs a LeanTween scale on y between 0 and 1 over
    /// 0.001 s. On opening, the object is activated at tween start; on closing, it is deactivated
    /// at completion. Without the handler it just toggles minimap's active state.
    /// </summary>
    public void OpenMiniMap()
    {
        if (consoleCameraTimer < .2f)
        {
            Debug.Log("MINIMAP --> Skip");
            return;
        }
        if (ConsoleInteractionHandler.Instance != null && isTransitioning == false)
        {
            if (ConsoleCharacterHandler.Instance.dockedWheel.overrideFromAdditional)
            {
                //setup for additional content, functionality prevented by the setting of the boolean.
                return;
            }

            isTransitioning = true;
            // Sets the start scale explicitly, so the tween always starts from the current state's
            // end value.
            minimap.transform.localScale = isOpen == true ? new Vector3(1, 1, 1) : new Vector3(1, 0f, 1);
            LeanTween.scale(minimap, isOpen == true ? new Vector3(1, 0f, 1) : new Vector3(1, 1, 1), .001f).setOnStart(() =>
            {
                if (isOpen == false)
                {
                    minimap.SetActive(true);
                }
            }
            ).setOnComplete(() =>
            {
                if (isOpen == true)
                {
                    minimap.SetActive(false);
                }
                // isOpen and isTransitioning change only on completion, so a second toggle during
                // the tween is refused.
                isOpen = !isOpen;
                isTransitioning = false;
            });

            return;
        }
        minimap.SetActive(!minimap.activeSelf);
    }

    /// <summary>
    /// Views 1 and 3 turn the image a quarter turn in opposite directions. Any other index leaves
    /// the last rotation in place.
    /// </summary>
    void RotateMap()
    {
        switch (MapManager.Instance().GetActiveViewIndex())
        {
            case 0:
                mapImage.transform.localRotation = Quaternion.Euler(0, 0, 0);
                break;
            case 1:
                mapImage.transform.localRotation = Quaternion.Euler(0, 0, 270);
                break;
            case 2:
                mapImage.transform.localRotation = Quaternion.Euler(0, 0, 180);

                break;
            case 3:
                mapImage.transform.localRotation = Quaternion.Euler(0, 0, 90);

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Switches between map mode and the indoors label. Each branch acts only when inDoorsLabel's
    /// state differs, so the writes happen once per transition. A missing texture also counts as
    /// indoors, so ViewBounds can use inDoorsLabel.activeSelf alone as its skip test.
    /// </summary>
    void CheckIfIndoors(int index)
    {
        if (index != 0 || mapImage.texture == null)
        {
            if (!inDoorsLabel.activeSelf)
            {
                mapImage.color = Color.clear;
                boxSelect.gameObject.SetActive(false);
                spawnTransform.gameObject.SetActive(false);
                inDoorsLabel.SetActive(true);
            }
        }
        else if (index == 0 && mapImage.texture != null && inDoorsLabel.activeSelf)
        {
            mapImage.color = Color.white;
            boxSelect.gameObject.SetActive(true);
            spawnTransform.gameObject.SetActive(true);
            inDoorsLabel.SetActive(false);
        }
    }

    /// <summary>
    /// Outlines on the minimap what the main camera sees. It casts rays along the camera's forward
    /// from screen points (30, 30) and (width − 30, height − 30), converts each hit with
    /// GetOriginalPos and scales it as markers are scaled. It then orders the corners for the view
    /// index and writes them into boxSelect.
    /// </summary>
    void ViewBounds()
    {
        int index = MapManager.Instance().GetActiveViewIndex();
        if (inDoorsLabel.activeSelf || index < 0)
        {
            return;
        }

        MeshRenderer m = MapManager.Instance().m_views[index].m_BackgroundObject.GetComponent<MeshRenderer>();

        float realSizeX = m.bounds.size.x;
        float realSizeZ = m.bounds.size.z;

        // Uses the larger horizontal extent of the active view's background mesh, so the scale is
        // square.
        float size = realSizeX > realSizeZ ? realSizeX : realSizeZ;

        Vector3 worldSize = new Vector2(size, size);

        Vector3 topLeft = Vector3.zero;
        Vector3 botRight = Vector3.zero;

        // If a ray misses, its corner stays at zero.
        if (Physics.Raycast(mainCamera.ScreenToWorldPoint(new Vector3(30, 30)), mainCamera.transform.forward, out RaycastHit hit))
        {
            Debug.DrawLine(mainCamera.ScreenToWorldPoint(new Vector3(30, 30)), hit.point);
            TVector3 oPos = GetOriginalPos(new Vector3(hit.point.x, hit.point.y, hit.point.z));
            // Same formula as marker placement, but divided by the background mesh size: with size
            // 200 and m_worldScale 1, x 40 maps to 40 / 20 = 2.
            float xPos = oPos.x * OriginalGame.Instance().m_worldScale / (worldSize.x / 10);
            float yPos = oPos.y * OriginalGame.Instance().m_worldScale / (worldSize.y / 10);

            topLeft = new Vector3(xPos, yPos, 0);
        }
        if (Physics.Raycast(mainCamera.ScreenToWorldPoint(new Vector3(Screen.width - 30, Screen.height - 30)), mainCamera.transform.forward, out RaycastHit hit2))
        {
            Debug.DrawLine(mainCamera.ScreenToWorldPoint(new Vector3(Screen.width - 30, Screen.height - 30)), hit2.point);
            TVector3 oPos = GetOriginalPos(new Vector3(hit2.point.x, hit2.point.y, hit2.point.z));
            float xPos = oPos.x * OriginalGame.Instance().m_worldScale / (worldSize.x / 10);
            float yPos = oPos.y * OriginalGame.Instance().m_worldScale / (worldSize.y / 10);

            botRight = new Vector3(xPos, yPos, 0);
        }

        Vector2 mapFrameTopLeft = Vector2.zero;
        Vector2 mapFrameBottomRight = Vector2.zero;
        // Rotated views change which hit forms which corner. View 2 exchanges both corners; views
        // 1 and 3 swap only x or only y between them.
        switch (index)
        {
            case 0:
                mapFrameTopLeft = topLeft;
                mapFrameBottomRight = botRight;
                break;
            case 1:
                mapFrameTopLeft = new Vector2(botRight.x, topLeft.y);
                mapFrameBottomRight = new Vector2(topLeft.x, botRight.y);
                break;
            case 2:
                mapFrameTopLeft = botRight;
                mapFrameBottomRight = topLeft;

                break;
            case 3:
                mapFrameTopLeft = new Vector2(topLeft.x, botRight.y);
                mapFrameBottomRight = new Vector2(botRight.x, topLeft.y);
                break;
            default:
                break;
        }


        // Offsets take the corner values times 10. anchoredPosition is set afterwards, which moves
        // the rect while keeping its size.
        boxSelect.rectTransform.offsetMin = new Vector2(mapFrameTopLeft.x, mapFrameTopLeft.y) * 10;
        boxSelect.rectTransform.offsetMax = new Vector2(mapFrameBottomRight.x, mapFrameBottomRight.y) * 10;
        boxSelect.rectTransform.anchoredPosition = new Vector2(mapFrameTopLeft.x, mapFrameTopLeft.y);
        // Moved to last sibling so it draws over its siblings.
        boxSelect.transform.SetAsLastSibling();

    }

    /// <summary>
    /// Handles a pointer event. A right click toggles the map. A left click, when this is not the
    /// pause-menu copy and the indoors label is hidden, turns the local click point back into world
    /// units and centres the selected world view there. It multiplies by sizeDelta and divides by
    /// m_worldScale, the inverse of marker placement: with sizeDelta 10 and scale 1, local (5, 2)
    /// centres on (50, 20).
    /// </summary>
    public void MoveCameraToMinimapPos(BaseEventData data)
    {
        PointerEventData pointData = data as PointerEventData;
        if (pointData.button == PointerEventData.InputButton.Right)
        {
            OpenMiniMap();
            return;
        }
        if (pauseMenuVersion || inDoorsLabel.activeSelf)
        {
            return;
        }
        // Returns when the pointer cannot be projected onto spawnTransform's plane.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
        spawnTransform, pointData.position, pointData.pressEventCamera,
         out Vector2 point))
        {
            return;
        }
        float xPos = point.x * spawnTransform.sizeDelta.x;
        float yPos = point.y * spawnTransform.sizeDelta.y;
        xPos /= OriginalGame.Instance().m_worldScale;
        yPos /= OriginalGame.Instance().m_worldScale;

        Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().CentrarEnMundo(new TVector3(xPos, yPos, 0f));
    }

    /// <summary>
    /// Converts a Unity world point to game coordinates. Applying the inverse of a translation-only
    /// matrix at the point to World's position yields World minus the point. The switch then picks
    /// and negates axes to undo the view rotation, and the result is divided by m_worldScale. For
    /// view 0, point (12, 0, 5) with World at (2, 0, 1) and scale 1 gives (10, 4, 0); an unknown
    /// index gives zero.
    /// </summary>
    public static TVector3 GetOriginalPos(Vector3 originalVector3)
    {
        int index = MapManager.Instance().GetActiveViewIndex();

        float xPos = 0f;
        float yPos = 0f;

        Matrix4x4 m = Matrix4x4.TRS(originalVector3, Quaternion.identity, new Vector3(1f, 1f, 1f));
        Vector3 vector = m.inverse.MultiplyPoint3x4(World.Instance().transform.position);
        switch (index)
        {
            case 0:
                //equal to original
                xPos = vector.x * -1;
                yPos = vector.z * -1;
                break;
            case 1:
                xPos = vector.z;
                yPos = vector.x * -1;
                break;
            case 2:
                xPos = vector.x;
                yPos = vector.z;
                break;
            case 3:
                xPos = vector.z * -1;
                yPos = vector.x;
                break;
            default:
                break;
        }

        Vector3 originalPos = new Vector3(xPos, 0, yPos);
        originalPos /= OriginalGame.Instance().m_worldScale;
        // Swapping z and y puts the second game axis in y and leaves z at 0.
        return new TVector3(originalPos.x, (originalPos.z), originalPos.y);
    }

    //only used to stop minimap being closed
    private bool IsPointerOverUIButton()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject.GetComponent<Button>())
            {
                if ((results[i].gameObject.name) != "MapButton    ")//weird name in the game so reads as one length off
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// One tracked character's marker: the last fetched position, colour and border flag, plus the
    /// marker's RectTransform and Image, which Update writes to.
    /// </summary>
    public class BichoEntry
    {
        public CBicho m_bicho;
        /// <summary>
        /// Game position before scaling; Update multiplies it by m_worldScale every frame.
        /// </summary>
        public Vector2 m_bichoPos;
        public Color m_color;
        public bool m_hasBorder;
        public RectTransform m_rectTransform;
        public Image m_image;
    }
}
