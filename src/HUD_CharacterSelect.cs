/*
 * Drives the campaign character-select HUD. Start reads the current mission's ally table and fills
 * slot i with ally i's head prefab. It then builds an off-screen head for each slot, with a small
 * camera (and a big one when no console handler exists) rendering into textures that masked
 * RawImages show. GetCurrentValidHeads asks the game's face-manager control which heads are valid,
 * shows those slots and adds late slots for ID_WHISKY and ID_WILSON. Heads, cameras and textures
 * share one slot index, which GetSlotForAliado maps from an ally id, and Update lets each small
 * camera render once every four frames.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This script handles character select managing the set of actual clickable characters (HUD_CharacterSlot) and also the the BigHead (HUD_BigCharacterHead)
/// which is the head rendered front and center in the middle of character select.
/// </summary>
public class HUD_CharacterSelect : MonoBehaviour
{
    /// <summary>
    /// Head model instances by slot index, taken from each slot's HUD_CharacterSlot; its Count
    /// bounds the loops that walk the camera lists and hide or show heads.
    /// </summary>
    private List<GameObject> m_3dHeads = new List<GameObject>(10);
    /// <summary>
    /// Big-view cameras by slot index, created only when ConsoleInteractionHandler.Instance is
    /// null; setBigHeadModel keeps only the selected one active.
    /// </summary>
    private List<GameObject> m_bigRenderCams = new List<GameObject>(10);
    /// <summary>
    /// Small-view cameras by slot index; Update enables them in rotation and WaitForGame forces one
    /// render of each.
    /// </summary>
    private List<GameObject> m_smallRenderCams = new List<GameObject>(10);
    /// <summary>
    /// Small-view textures, inserted at the slot index once per SetHeadToRenderTexture call, as the
    /// camera lists are.
    /// </summary>
    private List<RenderTexture> renderTextures = new List<RenderTexture>();
    public List<RenderTexture> GetRenderTextures()
    {
        return renderTextures;
    }

    /// <summary>
    /// Big-view textures by slot index, filled by the big cameras; setBigHeadModel puts the
    /// selected slot's texture on bigHeadImage.
    /// </summary>
    private List<RenderTexture> renderTexturesOtherAngle = new List<RenderTexture>();
    /// <summary>
    /// Indexed by ally id minus one. In each entry, element 0 is the camera's local position and
    /// element 1 its local Euler angles, and a zero vector makes SetHeadToRenderTexture use its
    /// built-in default.
    /// </summary>
    [SerializeField] private List<CharacterHeadCamData> smallHeadCameraTransform = new List<CharacterHeadCamData>();
    [SerializeField] private List<CharacterHeadCamData> bigHeadCameraTransform = new List<CharacterHeadCamData>();

    [System.Serializable]
    public class CharacterHeadCamData
    {
        public List<Vector3> cameraTransform;
        /// <summary>
        /// Reading past the end yields Vector3.zero instead of throwing, so an entry with no
        /// rotation stored falls back to the default; writing has no such check.
        /// </summary>
        public Vector3 this[int key]
        {
            get
            {
                if (key >= cameraTransform.Count)
                {
                    return Vector3.zero;
                }
                return cameraTransform[key];
            }
            set
            {
                cameraTransform[key] = value;
            }
        }
    }

    // the following two arrays should be set in the same order
    public GameObject[] m_characterSlots;
    /// <summary>
    /// Indexed by ally id minus one, in Start, AddNewSlot and GetHeadPrefab alike.
    /// </summary>
    public GameObject[] m_headPrefabs;
    public GameObject m_skullPrefab;
    private RawImage bigHeadImage;
    /// <summary>
    /// Number of slots in use: set from the mission's ally table in Start and raised by AddNewSlot.
    /// It bounds every slot loop and is the index the next added slot takes.
    /// </summary>
    public int allyCount = 0;

    public List<IdAliado.Val> m_validHeads = new List<IdAliado.Val>();

    /// <summary>
    /// Ally ids in slot order, so position i here is slot i; it stays null if Start returns early,
    /// which SelectCharacter guards against.
    /// </summary>
    private List<IdAliado.Val> m_characterList;
    private CBicho m_selectedCharacterBicho;
    bool m_charactersEnabled;
    public GameObject m_bigHeadContainer;

    private static HUD_CharacterSelect s_instance;

    private const int UPDATE_EVERY_N_FRAMES = 4;
    private int m_roundRobinIndex = 0;

    private void Awake()
    {
        m_charactersEnabled = false;
        s_instance = this;
    }

    /// <summary>
    /// Reused for every GetCurrentValidHeads call; Set starts the walk and End closes it at the end
    /// of each call.
    /// </summary>
    CLinkedListPtrIterator<CControlTerminal> m_CControlTerminal_Iter = new CLinkedListPtrIterator<CControlTerminal>();

    // Use this for initialization
    public void Start()
    {
        // there is no g_pGestorAplicacion if the characters scene runs on its own in editor : DEV MODE ONLY
        if (Globals.g_pGestorAplicacion == null)
        {
            // Without the application object, only slots 0 to 2 keep their scene state; the rest
            // are hidden and nothing else is set up.
            for (int i = 3; i < m_characterSlots.Length; ++i)
            {
                m_characterSlots[i].GetComponent<HUD_CharacterSlot>().gameObject.SetActive(false);
            }
            return;
        }
        CCampaign campaign = Globals.g_pGestorAplicacion.GetCampaign();
        if (campaign == null)
        {
            return;
        }

        // get current mission index
        int iMission = campaign.FindMision(Globals.g_pGlobalInfo.GetMision(), Globals.g_pGlobalInfo.GetDirectorio());
        if (iMission < 0)
        {   // if mission not found, use index = 0
            iMission = 0;
        }
        int iallyCount = campaign.GetInfoMision(iMission).m_iAliados;
        CToken[] aliadoNames = campaign.GetInfoMision(iMission).m_pTablaAliados;
        // The slot count comes from the length of the ally-name table.
        allyCount = aliadoNames.Length;

        // Ensure all slots are hidden by default
        for (int i = 0; i < m_characterSlots.Length; ++i)
        {
            // Every slot starts hidden; GetCurrentValidHeads shows the valid ones once a game is
            // running.
            m_characterSlots[i].GetComponent<HUD_CharacterSlot>().gameObject.SetActive(false);
        }

        m_characterList = new List<IdAliado.Val>();
        int index = 0;
        IdAliado.Val id = IdAliado.Val.ID_NULO;

        // show the buttons part of the campaign
        m_charactersEnabled = true;
        // Ally i fills slot i, so m_characterSlots needs at least as many entries as the table;
        // for example, an ally whose id is 3 takes m_headPrefabs[2].
        for (int i = 0; i < aliadoNames.Length; ++i)
        {
            IdAliado.Val enumIdAliado = IdAliado.GetIdAliadoPorToken(aliadoNames[i].GetString());
            TJVKey key = TInfoTeclado.getKeyForIdAliadoVal(enumIdAliado);
            m_characterList.Add(enumIdAliado);

            int prefabIndex = (int)enumIdAliado - 1;  // -1 because start at 1, not 0 for ID_COMANDO
            if (i == 0)
            {
                index = prefabIndex;
                id = enumIdAliado;
            }
            m_characterSlots[i].GetComponent<HUD_CharacterSlot>().init(m_headPrefabs[prefabIndex], key, enumIdAliado);
        }

        // Must run before setBigHeadModel, which reads bigHeadImage and renderTexturesOtherAngle
        // that this call creates.
        SetHeadsToRenderTextures();

        // Show first character in Big Head Image
        if (ConsoleInteractionHandler.Instance == null)
            setBigHeadModel(m_headPrefabs[index], id);

        // Show characters and state icon (red border, etc) when added to mission. Show new Character slots if already in game
        if (Globals.g_pJuego != null)
        {
            GetCurrentValidHeads();
        }
    }

    /// <summary>
    /// We want all characters to be visible, but there are some in the game that are not invited to the mission...
    /// So we need to check the game object State, and check if the Bichos under HKÂ·BICHOS_PJS are Invited
    /// </summary>
    public void GetCurrentValidHeads()
    {
        m_charactersEnabled = true;
        // Find the control that gestions which heads are valid for current level
        CLinkedListPtr<CControlTerminal> allHeads = ((CControlTerminalGestorCaras)Globals.g_pJuego.GetSupraInterfaz().GetTerminal().FindControl(0, IdElem.Val.ELEM_GESTORCARAS)).GetCurrentValidHeads();
        m_validHeads.Clear();

        // Outside the console HUD every slot is hidden first, so only slots matched in the loop
        // below end up shown.
        if(HUD_ConsoleHUDManager.Instance == null)
        {
            for (int i = 0; i < m_characterSlots.Length; i++)
            {
                m_characterSlots[i].SetActive(false);
            }
        }

        HUD_Inventory.Instance().validHeads.Clear();
        HUD_Inventory.Instance().validHeads.TrimExcess();
        // Walks every valid face control, mapping its element id to an ally id and showing that
        // ally's slot and head.
        m_CControlTerminal_Iter.Set(allHeads, true);
        while (!m_CControlTerminal_Iter.IsAtEnd)
        {
            IdElem.Val aiElement = ((CControlTerminalCara)(CControlTerminal)m_CControlTerminal_Iter).GetIdElem();
            IdAliado.Val id = IdAliado.Val.ID_NULO;
            // Element ids with no case leave id at ID_NULO, so nothing is added to the valid lists
            // for them.
            switch (aiElement)
            {
                case IdElem.Val.ELEM_CARACOMANDO:
                    id = IdAliado.Val.ID_COMANDO;
                    break;
                case IdElem.Val.ELEM_CARAARTIFICIERO:
                    id = IdAliado.Val.ID_ARTIFICIERO;
                    break;
                case IdElem.Val.ELEM_CARAFRANCOTIRADOR:
                    id = IdAliado.Val.ID_FRANCOTIRADOR;
                    break;
                case IdElem.Val.ELEM_CARACONDUCTOR:
                    id = IdAliado.Val.ID_CONDUCTOR;
                    break;
                case IdElem.Val.ELEM_CARALANCHERO:
                    id = IdAliado.Val.ID_LANCHERO;
                    break;
                case IdElem.Val.ELEM_CARAESPIA:
                    id = IdAliado.Val.ID_ESPIA;
                    break;
                case IdElem.Val.ELEM_CARANATACHA:
                    id = IdAliado.Val.ID_NATACHA;
                    break;
                case IdElem.Val.ELEM_CARARATERO:
                    id = IdAliado.Val.ID_RATERO;
                    break;
                case IdElem.Val.ELEM_CARAWHISKY:
                    id = IdAliado.Val.ID_WHISKY;
                    // Whisky and Wilson may be missing from the mission's table, so they get a
                    // slot the first time their face shows up.
                    if (!m_characterList.Contains(IdAliado.Val.ID_WHISKY))
                    {
                        AddNewSlot(id);
                    }
                    break;
                case IdElem.Val.ELEM_CARAWILSON:
                    id = IdAliado.Val.ID_WILSON;
                    if (!m_characterList.Contains(IdAliado.Val.ID_WILSON))
                    {
                        AddNewSlot(id);
                    }
                    break;
            }
            if (id != IdAliado.Val.ID_NULO)
            {
                HUD_Inventory.Instance().validHeads.Add(id);
                m_validHeads.Add(id);
            }
            // add the Whisky slot once Whisky, where the mission has him, is in action
            CBicho pWhisky = IdAliado.GetPunteroAliadoPorId(IdAliado.Val.ID_WHISKY);
            // Checked on every pass; AddNewSlot returns early once Whisky is in m_characterList,
            // so repeats do nothing.
            if (pWhisky != null && pWhisky.GetInfoAliado().FlagsLleva.IsSetFlagNum(60)) // FLAG_ESTA_EN_ACCION
            {
                if (!m_characterList.Contains(IdAliado.Val.ID_WHISKY))
                {
                    AddNewSlot(IdAliado.Val.ID_WHISKY);
                }
            }
            // Looked up after any AddNewSlot above, since that call raised allyCount and so
            // widened the search.
            int slot = GetSlotForAliado(id);
            if (m_characterSlots[slot] != null)
            {
                m_characterSlots[slot].SetActive(true);
            }
            if (m_3dHeads[slot] != null)
            {
                m_3dHeads[slot].SetActive(true);
            }
            m_CControlTerminal_Iter++;
        }
        m_CControlTerminal_Iter.End();
    }

    /// <summary>
    /// Puts an ally into slot allyCount, the first one past those filled so far, then builds its
    /// head and cameras and raises allyCount. For example, with 4 allies Whisky lands in slot 4 and
    /// allyCount becomes 5. Ids already in m_characterList are ignored.
    /// </summary>
    private void AddNewSlot(IdAliado.Val aAllyID)
    {
        if (m_characterList.Contains(aAllyID))
        {
            return;
        }
        HUD_CharacterSlot slot = m_characterSlots[allyCount].GetComponent<HUD_CharacterSlot>();
        TJVKey key = TInfoTeclado.getKeyForIdAliadoVal(aAllyID);
        m_characterList.Add(aAllyID);
        int prefabIndex = (int)aAllyID - 1;  // -1 because start at 1, not 0 for ID_COMANDO
        slot.init(m_headPrefabs[prefabIndex], key, aAllyID);
        m_characterSlots[allyCount].SetActive(true);
        // An empty object serves as the template that SetHeadToRenderTexture clones for its
        // cameras, mask and image, and is destroyed once they exist.
        GameObject blank = new GameObject();
        SetHeadToRenderTexture(allyCount, blank);
        Destroy(blank);
        allyCount++;
    }

    /// <summary>
    /// Builds slot i's render setup: it moves the slot's head model beside the HUD, makes two
    /// 256x256 textures and adds a small camera as a child of the head. Without a console handler
    /// it also adds a big camera, and outside the console HUD it wraps the slot's first child in a
    /// mask holding a RawImage of the small texture. Every list gets an insert at i, so i equal to
    /// the list length appends.
    /// </summary>
    private void SetHeadToRenderTexture(int i, GameObject blank)
    {
        HUD_CharacterSlot slot = m_characterSlots[i].GetComponent<HUD_CharacterSlot>();
        GameObject newObject = slot.GetHeadModel();
        m_3dHeads.Insert(i, newObject);
        // Taken before the mask is added, since the mask then becomes this child's parent.
        Transform spot = m_characterSlots[i].transform.GetChild(0);
        newObject.transform.SetParent(transform.parent);
        // Each head sits 200 units further along x at height 1000, e.g. slot 3 at (600, 1000, 0),
        // so heads stay apart from each other.
        newObject.transform.localPosition = new Vector3(i * 200, 1000, 0);
        newObject.transform.localScale = Vector3.one * 120;
        newObject.transform.Rotate(0, 0, 40);
        RenderTexture renderTexture = new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32);

        renderTextures.Insert(i, renderTexture);
        RenderTexture renderTextureOtherAngle = new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32);

        renderTexturesOtherAngle.Insert(i, renderTextureOtherAngle);
        // Camera data is chosen by ally id minus one, not by slot; element 0 is position and
        // element 1 rotation.
        Vector3 smallPos = smallHeadCameraTransform[((int)slot.GetAliadoID()) - 1][0];
        Vector3 bigPos = bigHeadCameraTransform[((int)slot.GetAliadoID()) - 1][0];
        Vector3 smallRotation = smallHeadCameraTransform[((int)slot.GetAliadoID()) - 1][1];
        Vector3 bigRotation = bigHeadCameraTransform[((int)slot.GetAliadoID()) - 1][1];
        LayerMask myLayerMask = LayerMask.NameToLayer("UI");

        if(ConsoleInteractionHandler.Instance == null)
        {
            GameObject headRenderCamObjectBigHead = Instantiate(blank, newObject.transform);
            m_bigRenderCams.Insert(i, headRenderCamObjectBigHead);
            headRenderCamObjectBigHead.name = "Render Camera Big Head " + i;
            headRenderCamObjectBigHead.transform.localPosition = bigPos == Vector3.zero ? new Vector3(-1.95f, 0.26f, 0.18f) : bigPos;
            headRenderCamObjectBigHead.transform.localEulerAngles = bigRotation == Vector3.zero ? new Vector3(0f, 90f, 0f) : bigRotation;

            Camera headRenderCamBigHead = headRenderCamObjectBigHead.AddComponent<Camera>();
            headRenderCamBigHead.backgroundColor = new Color(0, 0, 0, 0);
            headRenderCamBigHead.fieldOfView = 30;
            headRenderCamBigHead.targetTexture = renderTextureOtherAngle;

            headRenderCamBigHead.clearFlags = CameraClearFlags.Color;
            headRenderCamBigHead.cullingMask = 1 << myLayerMask;
        }


        GameObject headRenderCamObject = Instantiate(blank, newObject.transform);
        m_smallRenderCams.Insert(i, headRenderCamObject);
        headRenderCamObject.name = "Render Camera Small Head " + i;
        headRenderCamObject.transform.localPosition = smallPos == Vector3.zero ? new Vector3(-2.2f, 0.24f, 0.12f) : smallPos;
        headRenderCamObject.transform.localEulerAngles = smallRotation == Vector3.zero ? new Vector3(0f, 90f, 0f) : smallRotation;

        Camera headRenderCam = headRenderCamObject.AddComponent<Camera>();
        headRenderCam.backgroundColor = new Color(0, 0, 0, 0);
        headRenderCam.fieldOfView = 30;
        headRenderCam.targetTexture = renderTexture;

        headRenderCam.clearFlags = CameraClearFlags.Color;
        headRenderCam.cullingMask = 1 << myLayerMask;

        if (HUD_ConsoleHUDManager.Instance == null)
        {
            // The component's child i is taken as slot i's UI, so child order must match
            // m_characterSlots.
            GameObject mask = Instantiate(blank, transform.GetChild(i));
            mask.name = "Mask";
            spot.transform.SetParent(mask.transform);
            mask.AddComponent<Image>();
            // With showMaskGraphic off, the Image only clips its children to the 96 by 123 rect
            // and is not drawn itself.
            mask.AddComponent<Mask>().showMaskGraphic = false;
            RectTransform maskRectTransform = mask.GetComponent<RectTransform>();
            maskRectTransform.transform.localPosition = new Vector3(0f, 8f, 0f);
            maskRectTransform.sizeDelta = new Vector2(96, 123);

            GameObject fullScreenImage = Instantiate(blank, spot);
            fullScreenImage.name = "Rendered Head";
            RawImage img = fullScreenImage.AddComponent<RawImage>();
            img.texture = renderTexture;
            RectTransform imgRectTransform = fullScreenImage.GetComponent<RectTransform>();
            imgRectTransform.anchorMin = Vector2.zero;
            imgRectTransform.anchorMax = Vector2.one;
            imgRectTransform.pivot = Vector2.one * 0.5f;
            imgRectTransform.offsetMin = Vector2.zero;
            imgRectTransform.offsetMax = Vector2.zero;
        }
    }

    /// <summary>
    /// Runs SetHeadToRenderTexture again for slots 0 to allyCount-1; each run inserts the slot's
    /// head plus fresh cameras and textures at those indexes, so earlier entries shift toward the
    /// end of the lists.
    /// </summary>
    public void ResetHeadRenderTextures()
    {
        GameObject blank = new GameObject();
        for (int i = 0; i < allyCount; i++)
        {
            SetHeadToRenderTexture(i, blank);
        }
        Destroy(blank);
    }

    /// <summary>
    /// Like ResetHeadRenderTextures, and also adds the RawImage to m_bigHeadContainer that
    /// setBigHeadModel later fills; that image is only made outside the console HUD.
    /// </summary>
    private void SetHeadsToRenderTextures()
    {
        GameObject blank = new GameObject();
        for (int i = 0; i < allyCount; i++)
        {
            SetHeadToRenderTexture(i, blank);
        }
        if (HUD_ConsoleHUDManager.Instance == null)
        {
            bigHeadImage = m_bigHeadContainer.AddComponent<RawImage>();
            RectTransform bigHeadRectTransform = bigHeadImage.GetComponent<RectTransform>();
        }
        Destroy(blank);
    }

    /// <summary>
    /// Linear search over the first allyCount slots; an id found in none of them returns 0, so
    /// callers then act on slot 0.
    /// </summary>
    private int GetSlotForAliado(IdAliado.Val aliadoId)
    {
        for (int i = 0; i < allyCount; ++i)
        {
            if (m_characterSlots[i].GetComponent<HUD_CharacterSlot>().GetAliadoID() == aliadoId)
            {
                return i;
            }
        }
        return 0;
    }

    // Hide characters when driving or in combat
    public void enableCharacters(bool aState)
    {
        // True rebuilds visibility through GetCurrentValidHeads; false only clears the flag and,
        // outside the console HUD, hides every slot.
        if (aState)
        {
            GetCurrentValidHeads();
        }
        else
        {
            m_charactersEnabled = false;
            if (HUD_ConsoleHUDManager.Instance == null)
            {
                foreach (GameObject slot in m_characterSlots)
                {
                    slot.SetActive(false);
                }
            }
        }
    }

    public bool areCharactersEnabled()
    {
        return m_charactersEnabled;
    }

    public List<IdAliado.Val> getCharacterList()
    {
        return m_characterList;
    }

    // Replace character head with new one taken from a HeadSlot
    public void setBigHeadModel(GameObject aPrefab, IdAliado.Val aID)
    {
        // Skipped when no container is set; otherwise the texture comes from the ally's slot and
        // ShuffleBigRenderCameras leaves only that slot's big camera running.
        if (m_bigHeadContainer != null)
        {
            m_bigHeadContainer.GetComponent<HUD_BigCharacterHead>().SetModel(aPrefab, aID);
            bigHeadImage.texture = renderTexturesOtherAngle[GetSlotForAliado(aID)];
            ShuffleBigRenderCameras(aID);
        }
    }

    /// <summary>
    /// Keeps only the big camera of aID's slot active; null entries are left alone.
    /// </summary>
    private void ShuffleBigRenderCameras(IdAliado.Val aID)
    {
        for (int i = 0; i < m_3dHeads.Count; ++i)
        {
            if (m_bigRenderCams[i] != null)
            {
                if (GetSlotForAliado(aID) == i)
                {
                    m_bigRenderCams[i].SetActive(true);
                }
                else
                {
                    m_bigRenderCams[i].SetActive(false);
                }
            }
        }
    }
    

    public void ShuffleSmallRenderCameras(IdAliado.Val aID)
    {
        for (int i = 0; i < m_3dHeads.Count; ++i)
        {
            if (m_smallRenderCams[i] != null)
            {
                if (GetSlotForAliado(aID) == i)
                {
                    m_smallRenderCams[i].SetActive(true);
                }
                else
                {
                    m_smallRenderCams[i].SetActive(false);
                }
            }
        }
    }

    public void RefreshSmallRenderCameras()
    {
        StartCoroutine(WaitForGame());
    }

    /// <summary>
    /// Checks once per frame until the first small camera exists and the application is in
    /// MODO_JUEGO. It then renders each small camera once by hand, which works even on cameras that
    /// Update has disabled.
    /// </summary>
    IEnumerator WaitForGame()
    {
        yield return new WaitUntil(() => m_smallRenderCams.Count != 0);
        yield return new WaitUntil(() => m_smallRenderCams[0] != null);
        yield return new WaitUntil(() => Globals.g_pGestorAplicacion.GetTipoModoActivo() == CGestorAplicacion.TModo.MODO_JUEGO);
        for (int i = 0; i < m_3dHeads.Count; ++i)
        {
            if (m_smallRenderCams[i] != null)
            {
                m_smallRenderCams[i].GetComponent<Camera>().Render();
            }
        }
    }

    // disables any heads that are not currently active and assures the current head is enabled
    public void disableNonSelectedHeads(IdAliado.Val aID)
    {
        for (int i = 0; i < m_3dHeads.Count; ++i)
        {
            if (m_3dHeads[i] != null)
            {
                if (GetSlotForAliado(aID) == i)
                {
                    m_3dHeads[i].SetActive(true);
                }
                else
                {
                    m_3dHeads[i].SetActive(false);
                }
            }
        }
    }

    public CBicho getSelectedCharacterBicho()
    {
        return m_selectedCharacterBicho;
    }

    public static HUD_CharacterSelect Instance()
    {
        return s_instance;
    }
    private void OnDestroy()
    {
        s_instance = null;
    }

    public void SelectCharacter(IdAliado.Val aCharacterId, CBicho aBicho)
    {
        m_selectedCharacterBicho = aBicho;
        // stop glowing (play click animation) for previous selected slot
        if(m_characterList != null)
        {
            // Position i in m_characterList is slot i, so the matching slot is found by scanning
            // the list.
            for (int i = 0; i < m_characterList.Count; ++i)
            {
                if (m_characterList[i] == aCharacterId)
                {
                    m_characterSlots[i].GetComponent<HUD_CharacterSlot>().onSelectCharacter(false);
                }
            }
        }
        if (ConsoleInteractionHandler.Instance != null)
        {
            ConsoleInteractionHandler.Instance.TriggerCharacterChange();
        }
    }

    public GameObject GetHeadPrefab(IdAliado.Val aCharacterId)
    {
        if (m_headPrefabs != null)
        {
            // Ids below 1 or beyond the array give null instead of throwing.
            int index = (int)aCharacterId - 1;
            if (index >= 0 && index < m_headPrefabs.Length)
            {
                return m_headPrefabs[index];
            }
        }
        return null;
    }

    public GameObject GetSkullPrefab()
    {
        return m_skullPrefab;
    }

    /// <summary>
    /// Here i indexes the camera data directly, with no minus one. An out-of-range i gives a zero
    /// position, while GetSmallHeadRot gives (0, 90, 0), the same default rotation
    /// SetHeadToRenderTexture uses.
    /// </summary>
    public Vector3 GetSmallHeadPos(int i)
    {
        if(i >= smallHeadCameraTransform.Count)
        {
            return new Vector3(0, 0, 0);
        }
        return smallHeadCameraTransform[i][0];
    }
    public Vector3 GetSmallHeadRot(int i)
    {
        if (i >= smallHeadCameraTransform.Count)
        {
            return new Vector3(0, 90, 0);
        }
        return smallHeadCameraTransform[i][1];
    }

    void Update()
    {
        // Console mode and a locked PipRenderTarget leave the cameras' enabled state as it was.
        if (ConsoleInteractionHandler.Instance != null)
        {
            return;
        }

        if (PipRenderTarget.isLocked)
        {
            return;
        }

        m_roundRobinIndex++;

        int camIndex = 0;
        // Round robin: the n-th small camera with a Camera component is enabled only when n % 4
        // equals the frame counter % 4. For example, on counter 5 cameras 1, 5 and 9 render, so
        // each renders every fourth frame.
        int modulusIndex = m_roundRobinIndex % UPDATE_EVERY_N_FRAMES;

        foreach (var renderObj in m_smallRenderCams)
        {
            if(renderObj != null)
            {
                Camera renderCam = renderObj.GetComponent<Camera>();
                if (renderCam != null)
                {
                    renderCam.enabled = (camIndex % UPDATE_EVERY_N_FRAMES) == modulusIndex;
                    camIndex++;
                }
            }
        }
    }
}
