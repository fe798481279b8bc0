/*
 * Drives a picture-in-picture window made of a border camera's viewport rectangle with the Pip's
 * own camera inset inside it, laid out in reference pixels and converted to viewport fractions.
 * Callers queue actions through AddAction, which fills m_statusList with sequences such as Hide,
 * Show, Hold or Hide, Disable and starts the first entry through NextAction. Each frame
 * UpdateAction runs the current action: Show and Hide scroll m_currentPos between an off-screen
 * point and m_pos, and Hold snaps to m_pos. Update then re-applies the rectangles only when
 * position or size changed.
 */
using Unity.Mathematics;
using UnityEngine;
using System.Collections.Generic;

public class PipViewportHandler : MonoBehaviour
{
    /// <summary>
    /// Reference resolution: m_size, m_pos, m_currentPos and m_borderSize are in these pixels and
    /// are divided by it to get viewport fractions in 0..1, so the layout follows the real screen
    /// size.
    /// </summary>
    public const float PRETEND_SCREEN_SIZE_X = 1920.0f;
    public const float PRETEND_SCREEN_SIZE_Y = 1080.0f;

    /// <summary>
    /// Corner that m_pos is measured from; x grows away from that corner horizontally and y
    /// vertically.
    /// </summary>
    public enum Origin
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public enum PipAction
    {
        Disable,
        Show,
        Hold,
        Hide
    }

    public Origin m_origin;
    public Vector2 m_size;
    public Vector2 m_pos;
    public float m_borderSize;
    public Pip m_pip;
    public Camera m_borderCamera;
    public Camera m_currentCamera;

    /// <summary>
    /// Animated position in reference pixels, moved by Scroll between GetOffscreenPos() and m_pos.
    /// </summary>
    public Vector2 m_currentPos = Vector2.zero;
    /// <summary>
    /// Values last passed to ApplySettings; Update compares against them to skip rebuilding
    /// rectangles on frames where nothing moved.
    /// </summary>
    private Vector2 m_oldPos = Vector2.zero;
    private Vector2 m_oldSize = Vector2.zero;
    private PipAction m_currentAction;

    /// <summary>
    /// Scroll progress per second; 1/5.5 gives about 0.18 s for a full slide.
    /// </summary>
    private const float TIME_SCALE = 5.5f;
    /// <summary>
    /// Slide progress clamped to 0..1, where 0 is off-screen and 1 is at m_pos.
    /// </summary>
    private float m_currentScrollPos;

    private struct PipStatus
    {
        public PipAction m_action;
        public Pip.GameState m_gameState;
    };
    /// <summary>
    /// Pending actions; index 0 is the one NextAction starts next.
    /// </summary>
    private List<PipStatus> m_statusList = new List<PipStatus>();

    void Awake()
    {
        // Starts at the rest position with cameras off, so nothing shows until an action is
        // queued.
        m_currentPos = m_pos;
        ApplySettings();
        m_pip.DisableCameras();
        m_borderCamera.enabled = false;
    }

    void Update()
    {
        UpdateAction();
        if (m_currentPos != m_oldPos || m_size != m_oldSize)
        {
            ApplySettings();
        }
    }

    private void ApplySettings()
    {
        m_oldSize = m_size;
        m_oldPos = m_currentPos;
        Vector2 pos = GetCurrentPos();
        Vector2 size = GetSize();
        float borderSize = GetBorderSize();

        // The border camera gets the full rectangle and the Pip camera gets it shrunk by the
        // border on every side. Example: a 10 px border gives 10/1920 ≈ 0.0052, so x and y move in
        // by 0.0052 and width and height shrink by 0.0104. The same normalized amount is used on
        // both axes.
        var rect = new Rect(pos, size);
        m_borderCamera.rect = rect;
        rect.x += borderSize;   rect.y += borderSize;
        borderSize *= 2.0f;
        rect.width -= borderSize;    rect.height -= borderSize;
        m_pip.SetCameraRect(rect);
    }

    private Vector2 GetSize()
    {
        return new Vector2(m_size.x / PRETEND_SCREEN_SIZE_X, m_size.y / PRETEND_SCREEN_SIZE_Y);
    }

    private Vector2 GetPos()
    {
        Vector2 result = new Vector2(m_pos.x / PRETEND_SCREEN_SIZE_X, m_pos.y / PRETEND_SCREEN_SIZE_Y);
        Vector2 size = GetSize();

        switch (m_origin)
        {
            case Origin.TopLeft:
                result.y = 1.0f - result.y - size.y;
                break;
            case Origin.TopRight:
                result.x = 1.0f - result.x - size.x;
                result.y = 1.0f - result.y - size.y;
                break;
            case Origin.BottomRight:
                result.x = 1.0f - result.x - size.x;
                break;
        }
        return result;
    }

    /// <summary>
    /// Converts m_currentPos to the bottom-left viewport origin that a camera rect uses. Example
    /// with TopLeft, m_currentPos (100, 50) and m_size (480, 270): y = 50/1080 ≈ 0.046 and height
    /// is 0.25, so y becomes 1 - 0.046 - 0.25 ≈ 0.704. BottomLeft needs no change.
    /// </summary>
    private Vector2 GetCurrentPos()
    {
        Vector2 result = new Vector2(m_currentPos.x / PRETEND_SCREEN_SIZE_X, m_currentPos.y / PRETEND_SCREEN_SIZE_Y);
        Vector2 size = GetSize();

        switch (m_origin)
        {
            case Origin.TopLeft:
                result.y = 1.0f - result.y - size.y;
                break;
            case Origin.TopRight:
                result.x = 1.0f - result.x - size.x;
                result.y = 1.0f - result.y - size.y;
                break;
            case Origin.BottomRight:
                result.x = 1.0f - result.x - size.x;
                break;
        }
        return result;
    }

    /// <summary>
    /// Places the window one full size beyond the screen edge nearest its origin, in the
    /// origin-relative pixels of m_pos. For TopLeft, x = -width puts it past the left edge; for
    /// TopRight and BottomRight the flipped x puts it past the right edge; for BottomLeft, y =
    /// -height puts it below the bottom. The other coordinate keeps m_pos, so the slide runs along
    /// one axis.
    /// </summary>
    private Vector2 GetOffscreenPos()
    {
        Vector2 result = m_pos;
        switch (m_origin)
        {
            case Origin.TopLeft:
                result.x = -m_size.x;
                break;
            case Origin.TopRight:
                result.x = -m_size.x;
                break;
            case Origin.BottomLeft:
                result.y = -m_size.y;
                break;
            case Origin.BottomRight:
                result.x = -m_size.x;
                break;
        }
        return result;
    }

    private float GetBorderSize()
    {
        return m_borderSize / PRETEND_SCREEN_SIZE_X;
    }

    /// <summary>
    /// Rebuilds the queue so transitions stay ordered. While Show or Hold runs, the queue is
    /// dropped and, unless the request is itself Hide, a Hide is queued first so the window slides
    /// out before the new content. During Hide a repeated Hide is ignored and other requests
    /// append. While disabled, a Hide is ignored and anything else replaces the queue. Example:
    /// current Hold and AddAction(Show, s) give [Hide, Show, Hold]; NextAction starts Hide and
    /// leaves [Show, Hold].
    /// </summary>
    public void AddAction(PipAction anAction, Pip.GameState someState)
    {
        PipStatus status = new PipStatus();
        if (m_currentAction == PipAction.Show || m_currentAction == PipAction.Hold)
        {
            //actions already in progress
            m_statusList.Clear();
            if (anAction != PipAction.Hide)
            {
                status.m_action = PipAction.Hide;
                m_statusList.Add(status);
            }
        }
        else if (m_currentAction == PipAction.Hide)
        {
            if (anAction == PipAction.Hide)
            {
                return;
            }
        }
        else if (anAction == PipAction.Hide)
        {
            return;
        }
        else
        {
            m_statusList.Clear();
        }
        

        status.m_action = anAction;
        status.m_gameState = someState;
        m_statusList.Add(status);

        // Show is followed by Hold so the window stays at m_pos after sliding in; Hide is followed
        // by Disable so cameras turn off after sliding out.
        switch (anAction)
        {
            case PipAction.Show:
                status.m_action = PipAction.Hold;
                m_statusList.Add(status);
                break;
            case PipAction.Hide:
                status.m_action = PipAction.Disable;
                m_statusList.Add(status);
                break;
            case PipAction.Disable:
            case PipAction.Hold:
                break;
        }

        NextAction();
    }

    /// <summary>
    /// Not Unity's parameterless frame callback; it runs only when called. Pushes a new game state
    /// into a visible window, where float.MaxValue for angle or inclination means the scenario's
    /// default. It is ignored unless Show or Hold is current, or when the scenario has no
    /// description.
    /// </summary>
    public void Update(Pip.GameState aNewState)
    {
        if (m_currentAction == PipAction.Show || m_currentAction == PipAction.Hold)
        {
            var escenario = Globals.g_pMundo.GetDescEscenario(aNewState.m_scenario);
            if (escenario != null)
            {
                if (aNewState.m_angle == float.MaxValue)
                {
                    aNewState.m_angle = escenario.GetAnguloCamaraDefecto();
                }
                if (aNewState.m_inclination == float.MaxValue)
                {
                    aNewState.m_inclination = escenario.GetInclinacionDefecto();
                }
                m_pip.SetGameState(aNewState);
                m_pip.UpdateCamera();
            }
        }
    }

    public PipAction GetAction()
    {
        return m_currentAction;
    }

    private void UpdateAction()
    {
        switch (m_currentAction)
        {
            case PipAction.Disable:
                // Polling here lets actions queued while disabled start.
                NextAction();
                break;
            case PipAction.Show:
                // Waits while map views are still loading and not yet loaded.
                if (!MapManager.Instance().haveViewsLoaded() && MapManager.Instance().isLoadingViews())
                    break;
                bool onEnable = false;
                // Keeps the border camera in step with the Pip: when the border's enabled flag
                // equals isHidden they disagree, so the border is flipped.
                if (m_borderCamera.enabled == m_pip.isHidden)
                {
                    m_borderCamera.enabled = !m_borderCamera.enabled;
                    if (m_borderCamera.enabled)
                        onEnable = true;
                }
                // Only on the frame the border turns on, this picks the interior camera for 3D
                // scenarios and the exterior one otherwise, turning all cameras off first when the
                // type changes.
                if (m_borderCamera.enabled && onEnable)
                {
                    if (OriginalGame.IsScenario3D(m_pip.GetScenario()))
                    {
                        if (m_currentCamera != m_pip.m_interiorCamera)
                        {
                            m_pip.DisableCameras();
                        }
                        m_currentCamera = m_pip.m_interiorCamera;
                        m_pip.EnableInternalCamera();
                    }
                    else
                    {
                        if (m_currentCamera != m_pip.m_exteriorCamera)
                        {
                            m_pip.DisableCameras();
                        }
                        m_currentCamera = m_pip.m_exteriorCamera;
                        m_pip.EnableExternalCamera();
                    }
                }
                // Example at 60 fps: the step is 1/60 × 5.5 ≈ 0.092, so after about 11 frames
                // progress reaches 1 and NextAction starts Hold.
                Scroll(Time.deltaTime * TIME_SCALE);
                if (m_currentScrollPos >= 1.0f)
                {
                    NextAction();
                }
                QuitIfScenarioLost();
                break;
            case PipAction.Hold:
                if (m_borderCamera.enabled == m_pip.isHidden)
                {
                    m_borderCamera.enabled = !m_borderCamera.enabled;
                }
                // NextAction runs on every Hold frame; with an empty queue it returns and Hold
                // continues, while a queued entry replaces it.
                m_currentPos = m_pos;
                NextAction();
                QuitIfScenarioLost();
                break;
            case PipAction.Hide:
                if (m_borderCamera.enabled == m_pip.isHidden)
                {
                    m_borderCamera.enabled = !m_borderCamera.enabled;
                }
                // A negative step slides back toward GetOffscreenPos(); at 0 the queued Disable
                // starts.
                Scroll(-Time.deltaTime * TIME_SCALE);
                if (m_currentScrollPos <= 0.0f)
                {
                    NextAction();
                }
                QuitIfScenarioLost();
                break;
        }
    }

    /// <summary>
    /// Applies only to radar Pips. For 2D scenarios it quits when the loaded map index differs from
    /// the map id of the scenario's file, and it also quits whenever the Pip reports it is not
    /// enabled.
    /// </summary>
    private void QuitIfScenarioLost()
    {
        if (m_pip.m_type == Pip.Type.Radar)
        {
            int scenario = m_pip.GetScenario();
            if (Globals.g_pMundo != null)
            {
                var escenario = Globals.g_pMundo.GetDescEscenario(scenario);
                if (escenario != null && escenario.Is2D()) {
                    int thisMapIndex = MapData.Instance().GetMapIndex();
                    int currentMapIndex = MapData.Instance().MapIdFromName(Globals.g_pGlobalInfo.GetDirectorio(), Globals.g_pGlobalInfo.GetMision(), Globals.g_pMundo.GetGestorEscenarios().GetY64Filename(scenario));
                    if (thisMapIndex != currentMapIndex)
                    {
                        QuitImmediately();
                    }
                }
            }
            if (!m_pip.IsEnabled())
            {
                QuitImmediately();
            }

        }
    }

    public int GetScenario()
    {
        return m_pip.GetScenario();
    }

    /// <summary>
    /// Clears the queue and turns all cameras off, leaving m_currentAction and the scroll progress
    /// unchanged.
    /// </summary>
    public void QuitImmediately()
    {
        m_statusList.Clear();
        m_pip.DisableCameras();
        m_borderCamera.enabled = false;
    }

    /// <summary>
    /// Starts the first queued action and removes it. Show resolves the default angle and
    /// inclination, sets the game state, enables the camera matching the scenario's dimension,
    /// turns on the border and moves the window off-screen so the slide begins at the edge. With no
    /// scenario description only the action changes. Hold and Hide do nothing here because
    /// UpdateAction drives them.
    /// </summary>
    private void NextAction()
    {
        if (m_statusList.Count == 0)
        {
            return;
        }
        m_currentAction = m_statusList[0].m_action;
        switch (m_currentAction)
        {
            case PipAction.Disable:
                m_pip.DisableCameras();
                m_borderCamera.enabled = false;
                break;
            case PipAction.Show:
                var gameState = m_statusList[0].m_gameState;
                var escenario = Globals.g_pMundo.GetDescEscenario(gameState.m_scenario);
                if (escenario != null)
                {
                    if(gameState.m_angle == float.MaxValue)
                    {
                        gameState.m_angle = escenario.GetAnguloCamaraDefecto();
                    }
                    if (gameState.m_inclination == float.MaxValue)
                    {
                        gameState.m_inclination = escenario.GetInclinacionDefecto();
                    }
                    m_pip.SetGameState(gameState);
                    if (escenario.Is3D())
                    {
                        m_currentCamera = m_pip.m_interiorCamera;
                        m_pip.EnableInternalCamera();
                    }
                    else
                    {
                        m_currentCamera = m_pip.m_exteriorCamera;
                        m_pip.EnableExternalCamera();
                    }
                    m_borderCamera.enabled = true;
                    m_currentPos = GetOffscreenPos();
                    ApplySettings();
                }
                break;
        }
        m_statusList.RemoveAt(0);
    }


    /// <summary>
    /// Example with TopLeft, m_pos (20, 20) and width 480: the start is (-480, 20), so at progress
    /// 0.5 m_currentPos is (-230, 20).
    /// </summary>
    private void Scroll(float aScrollStep)
    {
        m_currentScrollPos = math.clamp(m_currentScrollPos + aScrollStep, 0.0f, 1.0f);
        Vector2 start = GetOffscreenPos();
        m_currentPos = Vector2.Lerp(start, m_pos, m_currentScrollPos);
    }
}
