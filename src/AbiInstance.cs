/*
 * Builds and drives a Unity GameObject for one game-side object, using an ABI level entry that
 * supplies geometry prefabs, animations and node names. EnableGeometry instantiates a geometry
 * prefab under this transform, attaches a ModelRender to its renderer, and registers the instance
 * with OriginalGame for updates. Each UpdateGameObject call gets flag bits from
 * VisualDinamicHelper and re-applies visibility, camera mode, layer and door-mask state whenever
 * the bits change. It then places and rotates the object from the game position with a
 * view-dependent offset, and applies node enable bits lazily. CameraOnPreCull is hooked while
 * PipManager is enabled and re-places the object for each PIP or shadow camera. SetAbiEntry must
 * come first, and EnableGeometry must run before the update methods, because they use
 * m_modelRenderComponent and m_rendererChild without checking them.
 */
using System;
using UnityEngine;
using Unity.Mathematics;

/// This is a Unity-specific class that can take an ABI file as input and generate a Unity GameObject from it.
public class AbiInstance : MonoBehaviour, PipRenderTargetSupport, IDisposable
{
    // constants
    private const int       BIP_ROOT_BONE_INDEX = 19;

    // instance variables
    private LevelData.AbiEntry      m_entry;
    /// <summary>
    /// Added to the renderer's GameObject by EnableGeometry and replaced on every geometry swap;
    /// most methods below dereference it without a null check.
    /// </summary>
    private ModelRender             m_modelRenderComponent;
    /// <summary>
    /// Kept here, not only on the ModelRender, so that EnableGeometry can hand the same
    /// pre-generated list to each new ModelRender after a geometry swap.
    /// </summary>
    private ModelRender.PreGeneratedMaskList m_preGeneratedMaskList;

    /// <summary>
    /// Raw angle last written to the transform, compared against TAngulo.m_uiValor; storing a
    /// sentinel here makes the next positioning call rewrite the rotation unless the game angle
    /// happens to equal it.
    /// </summary>
    private uint                    m_lastGameAngle = 0xBBC1BBC2;
    /// <summary>
    /// Coordinate used for s_offscreenPos, where the transform is parked whenever the object is
    /// inactive.
    /// </summary>
    private const float             RENDERER_OFF = 100000000;
    /// <summary>
    /// Stays null until the first successful EnableGeometry, which uses that to register with
    /// OriginalGame's update list once only.
    /// </summary>
    private Renderer                m_renderer;
    /// <summary>
    /// Object whose active state follows the flag bits; EnableGeometry points it at this
    /// component's own GameObject.
    /// </summary>
    private GameObject              m_rendererChild = null;

    /// <summary>
    /// Index list shared by the door and window masks: three quads of four vertices (0-3, 4-7,
    /// 8-11), each drawn as two triangles.
    /// </summary>
    private static readonly int[]   s_triangleList = new int[] {0,2,1,2,3,1, 4,6,5,6,7,5, 8,10,9,10,11,9};
    /// <summary>
    /// Flag bits last applied; UpdateGameObject re-applies state only when the freshly computed
    /// bits differ from this value.
    /// </summary>
    private uint                    m_flags = 0xBBC1BBC2;
    /// <summary>
    /// Game position with y and z swapped into Unity's y-up layout and multiplied by the world
    /// scale, without any view offset.
    /// </summary>
    private Vector3                 m_realPosition = Vector3.zero;
    /// <summary>
    /// Same as m_realPosition, but lowered by the floor height and pushed along the active view's
    /// axis by the scaled floor height.
    /// </summary>
    private Vector3                 m_bodgedPosition = Vector3.zero;
    /// <summary>
    /// Far-away point used instead of deactivating the transform, so an inactive instance stays out
    /// of view.
    /// </summary>
    private static Vector3          s_offscreenPos = new Vector3(RENDERER_OFF, RENDERER_OFF, RENDERER_OFF);

    // Options
    private bool                    m_disableShadowCasting = false;
    /// <summary>
    /// Both options are cached so EnableGeometry can pass them to each new ModelRender it creates.
    /// </summary>
    private bool                    m_useFlatOutlineShader = false;

    // Game referencing
    public CVisualDinamico          m_visualDinamico;
    /// <summary>
    /// Used only by PrePipObjectiveRender, which forces an animation refresh before a PIP render.
    /// </summary>
    public CControladorAnimacion3d  m_anim3D;
    /// <summary>
    /// Cached position from the last placement; assigning TVector3.Invalid forces the next
    /// UpdateGameObjPosition call to recompute both positions.
    /// </summary>
    private TVector3                m_lastGamePosition;
    /// <summary>
    /// Base bits passed to VisualDinamicHelper.GetFlags: 512 comes from SetAlwaysPositionIn3D or
    /// the entry, 16 blocks AddDoorMask, and the disable-in-view setters OR in further bits.
    /// </summary>
    private uint                    m_defaultFlags = 0;
    /// <summary>
    /// While set, UpdateGameObject returns at once; DisableUntilNextAnim sets it and
    /// UpdateNewAnimation clears it.
    /// </summary>
    private bool                    m_disableUpdate = false;
    /// <summary>
    /// Tracks whether CameraOnPreCull is subscribed to Camera.onPreCull, so the handler is added
    /// and removed once only.
    /// </summary>
    private bool                    m_haveDelegate = false;
    /// <summary>
    /// Frame stamp written by SetLocalOffset; the offset is applied only while it matches
    /// CJuego.s_mainLoopUpdateCurrent.
    /// </summary>
    private uint                    m_localOffsetFrame;
    private TVector3                m_localOffset;

    /// <summary>
    /// Transforms indexed like the entry's node names. The array is null until InitialiseNodeList
    /// can resolve it, and slots stay null for names that are not found.
    /// </summary>
    private Transform[]             m_nodeList = null;
    /// <summary>
    /// Bits already applied to node scales; all ones means every node is taken to be at scale one,
    /// as a freshly instantiated prefab is.
    /// </summary>
    private uint                    m_enabledBits0 = 0xFFFFFFFF;
    private uint                    m_enabledBits1 = 0xFFFFFFFF;
    /// <summary>
    /// Bits requested by EnableNodes and applied by FlushNodeUpdates; bit i of the first word maps
    /// to node i and bit i of the second word maps to node 32+i.
    /// </summary>
    private uint                    m_currentBits0 = 0xFFFFFFFF;
    private uint                    m_currentBits1 = 0xFFFFFFFF;
    /// <summary>
    /// Created once by AddMuzzleEffect and reused on later calls.
    /// </summary>
    private ParticleFunctionality   m_muzzleFlashEffect = null;
    /// <summary>
    /// One mask object shared by the door and window paths, so an instance holds at most one of
    /// them.
    /// </summary>
    private GameObject              m_doorMask = null;
    /// <summary>
    /// Frame stamp from SetLocalRotation that the update paths compare to decide when to reset the
    /// root bone's parent rotation.
    /// </summary>
    private uint                    m_localRotation;

    public void SetAbiEntry(LevelData.AbiEntry anEntry)
    {
        // Nearly every other member reads m_entry, so this must be called before EnableGeometry or
        // any getter.
        m_entry = anEntry;
    }
    public LevelData.AbiEntry GetAbiEntry()
    {
        return m_entry;
    }

    public GameObject GetAnimationSkeleton()
    {
        return m_entry.m_animationSkeleton;
    }
    public int GetNumAnimations()
    {
        return m_entry.m_animations.Length;
    }
    /// <summary>
    /// Returns null rather than throwing for an out-of-range index.
    /// </summary>
    public AnimationClip GetAnimationClip(int anIndex)
    {
        if (anIndex >= 0 && anIndex < m_entry.m_animations.Length)
        {
            return m_entry.m_animations[anIndex];
        }
        return null;
    }
    public int GetNumGeometries()
    {
        return m_entry.m_geometries.Length;
    }
    /// <summary>
    /// Returns null both for an out-of-range index and for an empty geometry slot.
    /// </summary>
    public string GetGeometryName(int anIndex)
    {
        if (anIndex >= 0 && anIndex < m_entry.m_geometries.Length)
        {
            if (m_entry.m_geometries[anIndex] != null)
            {
                return m_entry.m_geometries[anIndex].name;
            }
        }
        return null;
    }
    /// <summary>
    /// An out-of-range index is clamped to 0 with a warning; for example, index 5 on three
    /// geometries loads geometry 0. With no geometries, or with an empty slot, it returns null and
    /// changes nothing.
    /// </summary>
    public GameObject EnableGeometry(int anIndex)
    {
        GameObject anInstance = null;
        // attempt to correct invalid values.
        if (anIndex < 0 || anIndex >= m_entry.m_geometries.Length)
        {
            Debug.LogWarning("Object outside of range, this clip will be removed!");
            anIndex = 0;
        }
        if (anIndex >= 0 && anIndex < m_entry.m_geometries.Length)
        {
            if (m_entry.m_geometries[anIndex] != null)
            {
                // m_renderer is null only before the first successful swap, so the instance is
                // added to OriginalGame's update list exactly once.
                if (m_renderer == null)
                {
                    OriginalGame.Instance().AddGameObjectUpdate(this);
                }
                // Cleanup any existing mask first, but save the settings
                ModelRender.MaskList existingMaskList = null;
                // The saved list is later put onto the new ModelRender, and it also marks this
                // call as a swap, which keeps the old flags instead of resetting them.
                if (m_modelRenderComponent != null)
                {
                    existingMaskList = m_modelRenderComponent.GetMaskList();
                }
                // Iterates backwards because detaching shifts child indices. Detaching before
                // Destroy, which Unity defers to the end of the frame, keeps the old geometry out
                // of GetChild(0), which InitialiseNodeList searches.
                for (int i = transform.childCount - 1; i >= 0; --i)
                {
                    Transform child = transform.GetChild(i);
                    child.parent = null;
                    Destroy(child.gameObject);
                }
                // Instantiate the new object
                anInstance = GameObject.Instantiate(
                    m_entry.m_geometries[anIndex],
                    transform
                    );
                anInstance.tag = "ABI";
                m_renderer = anInstance.GetComponentInChildren<Renderer>();
                m_modelRenderComponent = m_renderer.gameObject.AddComponent<ModelRender>();
                m_modelRenderComponent.Init();
                if (existingMaskList != null)
                {
                    // restore settings
                    m_modelRenderComponent.SetMaskList(existingMaskList);
                }

                m_modelRenderComponent.m_abiInstance = this;
                m_modelRenderComponent.m_visualDinamico = m_visualDinamico;
                m_modelRenderComponent.SetDisableShadowCasting(m_disableShadowCasting, m_useFlatOutlineShader);
                if (m_entry.m_moveToDepthLayer)
                {
                    m_modelRenderComponent.SetMoveToDepthLayer(true);
                }
                
                // Re-applies the list stored by AddPreGeneratedMaskList so it survives the swap.
                m_modelRenderComponent.SetPreGeneratedMaskList(m_preGeneratedMaskList);

                // Clearing the list also resets the applied bits to all ones, so the flush
                // rebuilds the list from the new hierarchy and scales to zero any node whose
                // requested bit is off.
                InvalidateNodeList();
                FlushNodeUpdates();
                // The object stays inactive until the flags set bit 32 or bit 128.
                m_rendererChild = gameObject;
                m_rendererChild.SetActive(false);
                // Invalid position and a sentinel angle force the next placement to rewrite both
                // position and rotation.
                m_lastGamePosition = TVector3.Invalid;
                m_lastGameAngle = 0xBBC3BBC4;
                transform.localPosition = s_offscreenPos;
                // if restoring settings then restore flags
                if (existingMaskList != null)
                {
                    // On a swap, the previous m_flags are re-applied to the new model at once
                    // instead of waiting for the flags to change.
                    ReapplyFlags();
                }
                // else fist init then reset flags
                else
                {
                    // First init: the m_flags sentinel makes the first UpdateGameObject see a
                    // change and apply state.
                    m_flags = 0xBBC1BBC2;
                    m_localRotation = 0xBBC1BBC2;
                    // Bit 512, together with bit 64 in the 576 test, makes placement use the real
                    // position instead of the offset one.
                    m_defaultFlags = (uint)(m_entry.m_alwaysPositionIn3D ? 512 : 0);
                }
            }
        }
        return anInstance;
    }
    public ModelRender GetModelRender()
    {
        return m_modelRenderComponent;
    }
    public Renderer GetRenderer()
    {
        return m_renderer;
    }

    /// NB, this is called by Unity, the visible GameObject has been removed.
    private void OnDestroy()
    {
        // Note: If this is called from the game side, after the unity side has been shutdown, then RemoveGameObjectUpdate() simply does nothing.
        OriginalGame.Instance().RemoveGameObjectUpdate(this);
    }
    /// This will be called when the abi instance is destroyed from the game-side.
    public void Dispose()
    {
        // Both this method and OnDestroy unregister, so either the game side or the Unity side can
        // end the updates.
        OriginalGame.Instance().RemoveGameObjectUpdate(this);
    }

    public void SetDisableShadowCasting(bool aSetting, bool aUseFlatOutlineShaderFlag = false)
    {
        // Stored so geometry loaded later gets the same setting, then forwarded to the current
        // ModelRender if one exists.
        m_disableShadowCasting = aSetting;
        m_useFlatOutlineShader = aUseFlatOutlineShaderFlag;
        if (m_modelRenderComponent)
        {
            m_modelRenderComponent.SetDisableShadowCasting(aSetting, m_useFlatOutlineShader);
        }
    }
    public void SetDisableShadowCastingWithFade(bool aSetting)
    {
        // Unlike SetDisableShadowCasting, this leaves m_useFlatOutlineShader as it was.
        m_disableShadowCasting = aSetting;
        if (m_modelRenderComponent)
        {
            m_modelRenderComponent.SetDisableShadowCastingWithFade(aSetting);
        }
    }
    public void SetAlwaysPositionIn3D(bool aSetting)
    {
        if (aSetting)
        {
            // The change takes effect at the next UpdateGameObject only if the computed flags then
            // differ from m_flags.
            m_defaultFlags |= 512u;
        }
        else
        {
            m_defaultFlags &= ~(512u);
        }
    }

    public void SetGameVisualDinamico(CControladorAnimacion3d anAnimator, CVisualDinamico anObj)
    {
        m_visualDinamico = anObj;
        m_anim3D = anAnimator;
        // Needs EnableGeometry to have run first, since m_modelRenderComponent is used without a
        // check.
        m_modelRenderComponent.m_visualDinamico = anObj;
        m_modelRenderComponent.m_anim3D = anAnimator;
    }

    public CVisualDinamico GetVisualDinamico()
    {
        return m_visualDinamico;
    }

    public CBicho getBicho()
    {
        // Always returns null for this type.
        return null;
    }

    public void UpdateGameObject()
    {
        if (m_disableUpdate)
        {
            return;
        }
        // These bits decide visibility, layer and placement; the rest of the method reacts to
        // them.
        uint flags = VisualDinamicHelper.GetFlags(m_visualDinamico, m_defaultFlags);
        if (m_flags != flags)
        {
            // apply flags
            m_flags = flags;
            // Forces repositioning, since the chosen position (real or offset) may depend on the
            // new bits.
            m_lastGamePosition = TVector3.Invalid;

            // 160 is 128|32, so the object is active if either bit is set.
            m_rendererChild.SetActive((m_flags & 160u) != 0);
            // Layer choice: bit 64 selects the interior layer; otherwise bit 256 with bit 32 clear
            // selects the PIP interior layer (for example, flags 384 = 256|128); anything else
            // selects the shadow layer.
            m_modelRenderComponent.SetCameraIs3D((m_flags & 64u) != 0);
            if ((m_flags & 64u) != 0)
            {
                m_modelRenderComponent.SetDefaultLayer(World.layerMaskInterior);
            }
            else if ((m_flags & 32u) == 0 && (m_flags & 256u) != 0)
            {
                m_modelRenderComponent.SetDefaultLayer(PipManager.GetInteriorLayer());
            }
            else
            {
                m_modelRenderComponent.SetDefaultLayer(World.layerMaskShadow);
            }

            if (m_doorMask != null)
            {
                // The door or window mask is shown only while bit 32 is set.
                m_doorMask.SetActive((m_flags & 32u) != 0);
            }

            if (!m_rendererChild.activeSelf)
            {
                // Parked far away so an inactive instance cannot appear at a stale position.
                transform.localPosition = s_offscreenPos;
            }
        }

        if (!m_rendererChild.activeSelf)
        {
            return;
        }

        UpdateGameObjPosition(
            m_visualDinamico.GetAngle(),
            m_visualDinamico.GetPos(),
            m_visualDinamico.GetFloorHeight()
            );

        // Node scaling waits until the ModelRender reports itself visible; the requested bits are
        // kept until then.
        if (m_modelRenderComponent.isVisible)
        {
            FlushNodeUpdates();
        }
        // this flag is used by remote buchas to disable the root bone update.
        if (m_localRotation == OriginalGame.s_mainLoopUpdateIndex && m_nodeList.Length > BIP_ROOT_BONE_INDEX)
        {
            // Runs when the update index has reached the index+1 stamp written by
            // SetLocalRotation, and clears that rotation on the root bone's parent.
            m_nodeList[BIP_ROOT_BONE_INDEX].parent.localRotation = Quaternion.identity;
        }
    }
    public void UpdateGameObject_NoGame()
    {
        // Hides the object and resets m_flags to the default bits, so the next UpdateGameObject
        // that computes other bits re-applies the full state.
        if (m_rendererChild.activeSelf)
        {
            m_flags = m_defaultFlags;
            m_rendererChild.SetActive(false);
            if (m_doorMask != null)
            {
                m_doorMask.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Same steps as the change branch of UpdateGameObject, but it reuses the stored m_flags
    /// instead of recomputing them; EnableGeometry calls it after a swap.
    /// </summary>
    private void ReapplyFlags()
    {
        m_lastGamePosition = TVector3.Invalid;
        m_rendererChild.SetActive((m_flags & 160u) != 0);
        m_modelRenderComponent.SetCameraIs3D((m_flags & 64u) != 0);
        if ((m_flags & 64u) != 0)
        {
            m_modelRenderComponent.SetDefaultLayer(World.layerMaskInterior);
        }
        else if ((m_flags & 32u) == 0 && (m_flags & 256u) != 0)
        {
            m_modelRenderComponent.SetDefaultLayer(PipManager.GetInteriorLayer());
        }
        else
        {
            m_modelRenderComponent.SetDefaultLayer(World.layerMaskShadow);
        }
        if (m_doorMask != null)
        {
            m_doorMask.SetActive((m_flags & 32u) != 0);
        }
        if (!m_rendererChild.activeSelf)
        {
            transform.localPosition = s_offscreenPos;
        }
        if (!m_rendererChild.activeSelf)
        {
            return;
        }
        UpdateGameObjPosition(
            m_visualDinamico.GetAngle(),
            m_visualDinamico.GetPos(),
            m_visualDinamico.GetFloorHeight()
            );
    }
    /// when an animation ends from within the game, hold off updating this object until the game sets a new animation.
    public void DisableUntilNextAnim()
    {
        // Only this flag is set; the object keeps its last position and node state until
        // UpdateNewAnimation clears it.
        m_disableUpdate = true;
    }
    /// when a new animation is set, the update to this object is restored.
    public void UpdateNewAnimation()
    {
        m_disableUpdate = false;
        // Repositions only when visible; hidden objects are caught up by the next
        // UpdateGameObject.
        if (IsVisible())
        {
            UpdateGameObjPosition(
                m_visualDinamico.GetAngle(),
                m_visualDinamico.GetPos(),
                m_visualDinamico.GetFloorHeight()
                );
        }
    }
    public bool IsVisible()
    {
        // Reads ModelRender's isVisible, so it needs EnableGeometry to have run.
        return m_modelRenderComponent.isVisible;
    }

    /// <summary>
    /// Adds any per-frame offset, recomputes both positions when the position changed or the view
    /// was invalidated, keeps the pre-cull hook in step with PipManager, then updates yaw if the
    /// raw angle changed.
    /// </summary>
    private void UpdateGameObjPosition(TAngulo anAngle, TVector3 aPosition, float aFloorHeight)
    {
        // The offset applies only on the frame SetLocalOffset stamped, so callers must set it
        // again each frame they want it.
        if (m_localOffsetFrame == CJuego.s_mainLoopUpdateCurrent)
        {
            aPosition.x += m_localOffset.x;
            aPosition.y += m_localOffset.y;
            aPosition.z += m_localOffset.z;            
        }
        // Uses a per-component compare; TVector3.Invalid stored by other methods makes this test
        // pass.
        if (aPosition.x != m_lastGamePosition.x || aPosition.y != m_lastGamePosition.y || aPosition.z != m_lastGamePosition.z
            || OriginalGame.HasViewBeenInvalidated())
        {
            m_lastGamePosition = aPosition;
            float coordinateHeightScale = aFloorHeight * OriginalGame.Instance().m_coordinateHeightScale;
            float worldScale = OriginalGame.s_worldScale;
            // Game z is vertical, so it becomes Unity y.
            m_realPosition = new Vector3(aPosition.x, aPosition.z, aPosition.y) * worldScale;
            // Example: position (10, 20, 5), floor 2, coordinate scale 0.5 (so the offset is 1),
            // world scale 1. The default view gives (10, 3, 21), view 1 gives (9, 3, 20), view 2
            // gives (10, 3, 19) and view 3 gives (11, 3, 20).
            switch (MapManager.Instance().GetActiveViewIndex())
            {
            default:// ego view
                m_bodgedPosition = new Vector3(aPosition.x, aPosition.z - aFloorHeight, aPosition.y + coordinateHeightScale) * worldScale;
                break;
            case 1:// left view
                m_bodgedPosition = new Vector3(aPosition.x - coordinateHeightScale, aPosition.z - aFloorHeight, aPosition.y) * worldScale;
                break;
            case 2:// down view
                m_bodgedPosition = new Vector3(aPosition.x, aPosition.z - aFloorHeight, aPosition.y - coordinateHeightScale) * worldScale;
                break;
            case 3:// right view
                m_bodgedPosition = new Vector3(aPosition.x + coordinateHeightScale, aPosition.z - aFloorHeight, aPosition.y) * worldScale;
                break;
            }

            // The transform is only moved while bit 32 is set; bit 64 or bit 512 (576) picks the
            // real position.
            if ((m_flags & 32u) != 0)
            {
                transform.localPosition = (m_flags & 576u) != 0 ? m_realPosition : m_bodgedPosition;
                if (m_doorMask)
                {
                    m_doorMask.transform.localPosition = transform.localPosition;
                }
            }
        }

        // avoid conflicting with the pip camera response
        if (!PipRenderTarget.isLocked)
        {
            // Subscribes while PIP is enabled and unsubscribes when it is not; while
            // PipRenderTarget is locked the subscription is left as it is.
            if (PipManager.isEnabled)
            {
                if (!m_haveDelegate)
                {
                    m_haveDelegate = true;
                    Camera.onPreCull += CameraOnPreCull;
                }
            }
            else
            {
                if (m_haveDelegate)
                {
                    m_haveDelegate = false;
                    Camera.onPreCull -= CameraOnPreCull;
                }
            }
        }

        // Rotation is rewritten only when the raw angle value changes.
        if (m_lastGameAngle != anAngle.m_uiValor)
        {
            m_lastGameAngle = anAngle.m_uiValor;
            float extraRotation = 180f;
            // Example: 90 degrees gives 360 - 90 = 270, plus 180 gives a yaw of 450, the same as
            // 90.
            float rotation = 360f - anAngle.GetGrados();

            Vector3 rotationVector = new Vector3(0, extraRotation + rotation, 0);
            transform.localEulerAngles = rotationVector;
        }
    }

    public void SetLocalOffset(TVector3 anOffset)
    {
        // Stamped with OriginalGame.s_mainLoopUpdateIndex; UpdateGameObjPosition applies the
        // offset only while that stamp equals CJuego.s_mainLoopUpdateCurrent.
        m_localOffsetFrame = OriginalGame.s_mainLoopUpdateIndex;
        m_localOffset = anOffset;
    }

    private void OnDisable()
    {
        // A later UpdateGameObjPosition re-subscribes if PipManager is still enabled.
        if (m_haveDelegate)
        {
            m_haveDelegate = false;
            Camera.onPreCull -= CameraOnPreCull;
        }
    }
    /// <summary>
    /// Runs before each camera culls. PIP cameras and the shadow render-texture camera get their
    /// own placement and layer; all other cameras see the transform unchanged.
    /// </summary>
    public void CameraOnPreCull(Camera cam)
    {
        if (m_modelRenderComponent == null)
        {
            return;
        }
        if (PipManager.IsPipCamera(cam))
        {
            // With bit 128, a PIP camera sees the real position; its layer is either the PIP
            // interior layer or a mask refreshed for that camera's view.
            if ((m_flags & 128u) != 0)
            {
                transform.localPosition = m_realPosition;
                if (m_doorMask)
                {
                    m_doorMask.transform.localPosition = transform.localPosition;
                }
                if ((m_flags & 64u) == 0 && (m_flags & 256u) != 0)
                {
                    int layer = PipManager.GetInteriorLayer();
                    m_modelRenderComponent.SetDefaultLayer(layer);
                }
                else
                {
                    bool isPrimaryView = false;
                    // GetCameraView may give null, in which case the mask uses the selected world
                    // viewer instead.
                    CVisorMundo aVisor = PipManager.GetCameraView(cam, ref isPrimaryView);
                    m_modelRenderComponent.RefreshMaskList(
                        aVisor != null ? aVisor : Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo()
                        );
                }
                // Applies pending node bits here as well, since this render may happen while the
                // instance is not otherwise visible.
                FlushNodeUpdates();
            }
            else if ((m_flags & 32u) != 0)
            {
                // Without bit 128 but with bit 32, a PIP camera sees the same placement as the
                // main update.
                transform.localPosition = (m_flags & 576u) != 0 ? m_realPosition : m_bodgedPosition;
                if (m_doorMask)
                {
                    m_doorMask.transform.localPosition = transform.localPosition;
                }
            }
        }
        else if (cam == MapCamera.Instance().m_shadowRenderTextureCamera)
        {
            // For the shadow camera, bit 32 keeps the current position and only sets the layer and
            // mask; without it the object is parked off screen.
            if ((m_flags & 32u) != 0)
            {
                if (m_doorMask)
                {
                    m_doorMask.transform.localPosition = transform.localPosition;
                }
                if ((m_flags & 64u) != 0)
                {
                    m_modelRenderComponent.SetDefaultLayer(World.layerMaskInterior);
                }
                else
                {
                    m_modelRenderComponent.SetDefaultLayer(World.layerMaskShadow);
                    m_modelRenderComponent.RefreshMaskList(Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo());
                }
            }
            else
            {
                transform.localPosition = s_offscreenPos;
            }
        }
    }
    /// <summary>
    /// Invalidates both caches, repositions, refreshes the mask for the selected viewer, then
    /// invalidates the caches and the mask list again, so the next regular update also recomputes
    /// everything.
    /// </summary>
    public void RefreshPositionAndMask()
    {
        if (m_rendererChild.activeSelf)
        {
            m_lastGamePosition = TVector3.Invalid;
            m_lastGameAngle = 0xdeadbeef;
            UpdateGameObjPosition(
                m_visualDinamico.GetAngle(),
                m_visualDinamico.GetPos(),
                m_visualDinamico.GetFloorHeight()
                );

            m_modelRenderComponent.RefreshMaskList(
                Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetVisorMundo()
                );

            // Force next update.
            m_lastGamePosition = TVector3.Invalid;
            m_lastGameAngle = 0xdeadbeef;
            m_modelRenderComponent.GetMaskList().Invalidate();
        }
    }

    public void SetMaskListOverride(AbiInstance aParentInstance)
    {
        // Stamps the current update index with the parent's ModelRender; it has no effect before
        // EnableGeometry has created this instance's ModelRender.
        if (m_modelRenderComponent != null)
        {
            m_modelRenderComponent.m_overrideMaskListUpdate = OriginalGame.s_mainLoopUpdateIndex;
            m_modelRenderComponent.m_overrideMaskListInstance = aParentInstance.m_modelRenderComponent;
        }
    }

    // Nodes

    public void InvalidateNodeList()
    {
        // All-ones applied bits mean the next flush treats every node as enabled and rescales only
        // those whose requested bit is off.
        m_enabledBits0 = m_enabledBits1 = 0xFFFFFFFF;
        m_nodeList = null;
    }
    /// <summary>
    /// The case-insensitive search starts at 1, so node 0 is never returned; it gives -1 when there
    /// is no match or the list cannot be built.
    /// </summary>
    public int GetNodeIndex(string aName)
    {
        if (m_nodeList == null)
        {
            InitialiseNodeList();
        }
        if (m_nodeList != null)
        {
            for(int i = 1; i < m_nodeList.Length; ++i)
            {
                if (m_nodeList[i] != null && Base.stricmp(aName, m_nodeList[i].name) == 0)
                {
                    return i;
                }
            }
        }
        return -1;
    }
    public Transform GetNodeTransform(int anIndex)
    {
        // Does not build the list; it returns null until GetNodeIndex or FlushNodeUpdates has
        // built it.
        if (m_nodeList != null && anIndex < m_nodeList.Length)
        {
            return m_nodeList[anIndex];
        }
        return null;
    }
    public Transform[] GetNodeTransforms()
    {
        return m_nodeList;
    }
    public int GetNodeCount()
    {
        if (m_nodeList != null)
        {
            return m_nodeList.Length;
        }
        // Falls back to the entry's count while the transform list is not yet built.
        return m_entry.GetNodeCount();
    }
    /// Set activity flags, visibility is only calculated when the instance is visible. See FlushNodeUpdates().
    public void EnableNodes(uint aBitSet0, uint aBitSet1)
    {
        // The entry's always-on bits are ORed in, so those nodes cannot be disabled here.
        m_currentBits0 = aBitSet0 | m_entry.m_alwaysOn0;
        m_currentBits1 = aBitSet1 | m_entry.m_alwaysOn1;
    }
    /// <summary>
    /// Scales to zero or one only the nodes whose bit differs from the last applied value; for
    /// example, applied 0xFFFFFFFF and requested 0xFFFFFFFB changes node 2 alone.
    /// </summary>
    public void FlushNodeUpdates()
    {
        if (m_nodeList == null)
        {
            InitialiseNodeList();
        }
        if (m_nodeList == null)
        {
            return;
        }
        if (m_currentBits0 != m_enabledBits0)
        {
            // b becomes 0 after 32 shifts, which ends the loop, so the first word covers nodes
            // 0-31 and the second nodes 32-63; nodes from 64 on are never toggled.
            for(uint i = 0, b = 1; b != 0 && i < m_nodeList.Length; ++i, b <<= 1)
            {
                if (m_nodeList[i] != null && (m_currentBits0 & b) != (m_enabledBits0 & b))
                {
                    bool enabled = (m_currentBits0 & b) != 0;
                    // NB, the models were exported with a "-ive scale transformation on the world parent, which isn't supported by Unity.
                    // We have to 'fake' this by setting the scale to zero to 'disable' it, and one to 'enable'
                    m_nodeList[i].localScale = enabled ? Vector3.one : Vector3.zero;
                }
            }
            // Recorded after the loop so unchanged bits are skipped on the next flush.
            m_enabledBits0 = m_currentBits0;
        }
        if (m_currentBits1 != m_enabledBits1)
        {
            for(uint i = 32, b = 1; b != 0 && i < m_nodeList.Length; ++i, b <<= 1)
            {
                if (m_nodeList[i] != null && (m_currentBits1 & b) != (m_enabledBits1 & b))
                {
                    bool enabled = (m_currentBits1 & b) != 0;
                    // NB, the models were exported with a "-ive scale transformation on the world parent, which isn't supported by Unity.
                    // We have to 'fake' this by setting the scale to zero to 'disable' it, and one to 'enable'
                    m_nodeList[i].localScale = enabled ? Vector3.one : Vector3.zero;
                }
            }
            m_enabledBits1 = m_currentBits1;
        }
    }

    // helpers
    public void InitialiseNodeList()
    {
        // Needs the geometry child to have its own children; otherwise the list stays null and
        // callers act as if there are no nodes.
        if (m_nodeList == null && transform.childCount > 0 && transform.GetChild(0).childCount > 0)
        {
            int nodeCount = m_entry.GetNodeCount();
            m_nodeList = new Transform[nodeCount];
            for (int i = 0; i < nodeCount; ++i)
            {
                string nodeName = m_entry.GetNodeName(i);
                // Each name is tried as given, then with underscores as spaces, then with spaces
                // as underscores; all three compares ignore case.
                m_nodeList[i] = FindChild(transform.GetChild(0), nodeName);
                if (m_nodeList[i] == null)
                {
                    // try with underscore removed,
                    m_nodeList[i] = FindChild(transform.GetChild(0), nodeName.Replace('_', ' '));
                    if (m_nodeList[i] == null)
                    {
                        // maybe we need to replace spaces with underscore.
                        m_nodeList[i] = FindChild(transform.GetChild(0), nodeName.Replace(' ', '_'));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Depth-first pre-order search that returns the first match; a name carrying a "
    /// (UnityEngine.Transform)" suffix also counts as a match.
    /// </summary>
    private static Transform FindChild(Transform aTransform, string aName)
    {
        if (string.Equals(aTransform.name, aName, System.StringComparison.OrdinalIgnoreCase))
        {
            return aTransform;
        }
        if (string.Equals(aTransform.name, aName + " (UnityEngine.Transform)", System.StringComparison.OrdinalIgnoreCase))
        {
            return aTransform;
        }
        for (int i = 0; i < aTransform.childCount; ++i)
        {
            Transform child = aTransform.GetChild(i);
            Transform found = FindChild(child, aName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
    private void AddMuzzleEffect(Transform aParent, GameObject aPrefab)
    {
        // The prefab is instantiated only once; later calls replay the cached effect.
        if (m_muzzleFlashEffect == null)
        {
            if (Instantiate(aPrefab, aParent))
            {
                m_muzzleFlashEffect = GetComponentInChildren<ParticleFunctionality>();
            }
        }
        if (m_muzzleFlashEffect != null)
        {
            m_muzzleFlashEffect.Play(1f);
            // After playing, the parent is scaled to zero, the same way nodes are hidden.
            aParent.localScale = Vector3.zero;
        }
    }

    public void AddDoorMask(CBicho aBicho, CAnimChumis anAnim, float aX0, float aX1, float aHeight, float aStartAngle)
    {
        // Skipped if any mask already exists or default bit 16 is set. Sizes are divided by the
        // object scale, but the position is scaled by the world scale only.
        if (m_doorMask == null && (m_defaultFlags & 16u) == 0)
        {
            m_doorMask = GameToUnity.InstantiatePrefabInWorld(OriginalGame.Instance().m_doorMaskPrefab, "ABI");
            if (m_doorMask)
            {
                m_doorMask.name = "DOORMASK";
                float worldScale = OriginalGame.Instance().m_worldScale / OriginalGame.Instance().m_objectScale.x;
                aX0 *= worldScale;
                aX1 *= worldScale;
                aHeight *= worldScale;

                Mesh mesh = new Mesh();
                m_doorMask.GetComponent<MeshFilter>().mesh = mesh;
                Vector3[] triangleList = new Vector3[12];
                // Example: x0 = -1 and x1 = 3 give a depth of 2. The quads form a top face at
                // aHeight and side walls at x0 and x1.
                float width = math.abs(aX0 + aX1);
                triangleList[0] = new Vector3(aX0, aHeight, 0);
                triangleList[1] = new Vector3(aX1, aHeight, 0);
                triangleList[2] = new Vector3(aX0, aHeight, width);
                triangleList[3] = new Vector3(aX1, aHeight, width);
                triangleList[4] = new Vector3(aX0, 0, width); triangleList[5] = new Vector3(aX0, 0, 0);
                triangleList[6] = new Vector3(aX0, aHeight, width); triangleList[7] = new Vector3(aX0, aHeight, 0);
                triangleList[8] = new Vector3(aX1, 0, 0); triangleList[9] = new Vector3(aX1, 0, width);
                triangleList[10] = new Vector3(aX1, aHeight, 0); triangleList[11] = new Vector3(aX1, aHeight, width);

                mesh.vertices = triangleList;
                mesh.triangles = s_triangleList;
                TVector3 pos = anAnim.GetPosicion();
                Vector3 position = new Vector3(pos.x, pos.z, pos.y);
                position *= OriginalGame.Instance().m_worldScale;
                m_doorMask.transform.localPosition = position;
                float endAngle = aStartAngle;
                m_doorMask.transform.localEulerAngles = new Vector3(0, -endAngle, 0);

                // disable to avoid getting triggered on constructor
                m_doorMask.SetActive(false);
            }

        }
    }
    public void AddWindowMask(CDummy aDummy, TInfoVentana aWindow)
    {
        // The window length is the XY distance between the first two frame base points.
        AddWindowMask(aDummy, GlobalMembers.DistVectorXY(aWindow.BaseMarcoVentana[0], aWindow.BaseMarcoVentana[1]), aWindow.fAlturaMarcoVentana);
    }
    public void AddWindowMask(CDummy aDummy, float aWindowLength, float aWindowHeight)
    {
        // Created only when no mask exists, a visual is set, and its scenario is not 3D.
        if (m_doorMask == null && m_visualDinamico != null && OriginalGame.IsScenario3D((int)m_visualDinamico.m_uEscenario) == false)
        {
            m_doorMask = GameToUnity.InstantiatePrefabInWorld(OriginalGame.Instance().m_doorMaskPrefab, "ABI");
            if (m_doorMask)
            {
                float worldScale = OriginalGame.Instance().m_worldScale / OriginalGame.Instance().m_objectScale.x;
                // The span is widened by 1.2 and mirrored about 0; for example, length 2 at scale
                // 1 gives -2.4 to 2.4.
                float windowWidth = aWindowLength * 1.2f * worldScale;
                float halfWindowHeight = aWindowHeight * worldScale;
                float thickness = OriginalGame.GetLevelData().m_windowMaskOffset * worldScale;

                Mesh mesh = new Mesh();
                m_doorMask.GetComponent<MeshFilter>().mesh = mesh;
                Vector3[] triangleList = new Vector3[12];
                triangleList[0] = new Vector3(thickness, 0, -windowWidth);
                triangleList[1] = new Vector3(thickness, 0, windowWidth);
                triangleList[2] = new Vector3(thickness, halfWindowHeight, -windowWidth);
                triangleList[3] = new Vector3(thickness, halfWindowHeight, windowWidth);
                triangleList[4] = new Vector3(-thickness, 0, -windowWidth); triangleList[5] = new Vector3(thickness, 0, -windowWidth);
                // The end caps span both sides of the thickness and reach twice the height of the
                // front quad.
                triangleList[6] = new Vector3(-thickness, halfWindowHeight * 2, -windowWidth); triangleList[7] = new Vector3(thickness, halfWindowHeight * 2, -windowWidth); 
                triangleList[8] = new Vector3(thickness, 0, windowWidth); triangleList[9] = new Vector3(-thickness, 0, windowWidth);
                triangleList[10] = new Vector3(thickness, halfWindowHeight * 2, windowWidth); triangleList[11] = new Vector3(-thickness, halfWindowHeight * 2, windowWidth);

                mesh.vertices = triangleList;
                mesh.triangles = s_triangleList;
                TVector3 dummyPos = aDummy.GetPos();
                Vector3 position = new Vector3(dummyPos.x, dummyPos.z, dummyPos.y);
                position *= OriginalGame.Instance().m_worldScale;
                m_doorMask.transform.localPosition = position;
                float endAngle = aDummy.GetAngulo().GetGrados();
                m_doorMask.transform.localEulerAngles = new Vector3(0, -endAngle, 0);

                // disable to avoid getting triggered on constructor
                m_doorMask.SetActive(false);
            }

        }
    }
    public void RemoveWindowMask()
    {
        // Destroys whichever mask exists, since doors and windows share the field.
        if (m_doorMask != null)
        {
            Destroy(m_doorMask);
            m_doorMask = null;
        }
    }

    public bool AddPreGeneratedMaskList(CBicho aBicho, CVisualDinamico anObject, bool anOverlapFlag)
    {
        // Stored so later geometry swaps keep it; the return value says whether a list was
        // produced.
        m_preGeneratedMaskList = CVisorMundo.GenerateMaskList(aBicho, anObject, anOverlapFlag);
        m_modelRenderComponent.SetPreGeneratedMaskList(m_preGeneratedMaskList);
        return m_preGeneratedMaskList != null;
    }

    public bool AddPreGeneratedMaskList(CBicho aBicho, float aWidth, float aHeight, bool anOverlapFlag)
    {
        m_preGeneratedMaskList = CVisorMundo.GenerateMaskList(aBicho, aWidth, aHeight, anOverlapFlag);
        m_modelRenderComponent.SetPreGeneratedMaskList(m_preGeneratedMaskList);
        return m_preGeneratedMaskList != null;
    }

    /// <summary>
    /// Acts only on the root bone index and rotates that bone's parent; the index+1 stamp schedules
    /// the identity reset in the update paths.
    /// </summary>
    public void SetLocalRotation(int anIndex, Quaternion aRotation)
    {
        if (anIndex == BIP_ROOT_BONE_INDEX)
        {
            m_localRotation = OriginalGame.s_mainLoopUpdateIndex + 1;
            m_nodeList[anIndex].parent.localRotation = aRotation;
        }
    }

    public void SetLocalNodeRotation(int anIndex, Quaternion aRotation)
    {
        // Checks only the upper bound and needs the node list to be built already.
        if (anIndex < m_nodeList.Length)
        {
            m_nodeList[anIndex].localRotation = aRotation;
        }
    }

    /// <summary>
    /// Prepares the object for a PIP render: it recomputes flags, decides visibility from bit 32
    /// alone, picks interior or shadow layer, repositions, flushes nodes and runs the animation one
    /// 1/60 step.
    /// </summary>
    public void PrePipObjectiveRender(int aScenario)
    {
        if (m_visualDinamico != null)
        {
            // apply non-view-related flags
            m_flags = VisualDinamicHelper.GetFlags(m_visualDinamico, m_defaultFlags);
            m_lastGamePosition = TVector3.Invalid;
            m_lastGameAngle = 0xdeadbeef;

            m_rendererChild.SetActive((m_flags & 32u) != 0);
            if (m_doorMask != null)
            {
                m_doorMask.SetActive((m_flags & 32u) != 0);
            }

            if (!m_rendererChild.activeSelf)
            {
                transform.localPosition = s_offscreenPos;
                return;
            }

            m_modelRenderComponent.SetCameraIs3D((m_flags & 64u) != 0);
            if ((m_flags & 64u) != 0)
            {
                m_modelRenderComponent.SetDefaultLayer(World.layerMaskInterior);
            }
            else
            {
                m_modelRenderComponent.SetDefaultLayer(World.layerMaskShadow);
            }

            // update position regardless of invalidation
            UpdateGameObjPosition(
                m_visualDinamico.GetAngle(),
                m_visualDinamico.GetPos(),
                m_visualDinamico.GetFloorHeight()
                );

            FlushNodeUpdates();
            // make sure anims are run due to hacks that prevent this from happening normally.
            m_anim3D.RefreshAnim((float)(1f / 60f));

            // this flag is used by remote buchas to disable the root bone update.
            if (m_localRotation == OriginalGame.s_mainLoopUpdateIndex && m_nodeList.Length > BIP_ROOT_BONE_INDEX)
            {
                // Same root-bone reset as in UpdateGameObject.
                m_nodeList[BIP_ROOT_BONE_INDEX].parent.localRotation = Quaternion.identity;
            }
        }
    }
    public void PostPipObjectiveRender(int aScenario)
    {
        // Invalidate the flags, prevents the position code from using a bogus position offset
        m_flags = 0xffffffff;
        // With every bit set, the next UpdateGameObject re-applies its full state unless GetFlags
        // returns that same value.
        m_lastGamePosition = TVector3.Invalid;
    }

    public void SetDisableInViewFlags(CBicho aBicho)
    {
        // Bits are only ORed in; nothing in this class clears them.
        m_defaultFlags |= LevelData.GetDisableInViewFlags(aBicho.GetToken());
    }
    public void SetDisableInViewFlags(string aName)
    {
        m_defaultFlags |= LevelData.GetDisableInViewFlags(aName);
    }
}
