/*
 * Lets a selected option step through values with the left and right arrow keys or the left stick.
 * The actual step is delegated to a handler that returns the new label. That label is written to a
 * Text and, if a method name is set, sent by SendMessage to the GameDefaultPrefs component on the
 * OriginalGame object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OptionEnum : MonoBehaviour
{
    /// <summary>
    /// The handler receives the step (-1, 0 or +1) and returns a label; a null label leaves the
    /// display and the prefs unchanged.
    /// </summary>
    public delegate string FetchEnumLabel(int aChange);
    public Text m_valueTargetString = null;

    /// <summary>
    /// The handler is assigned from code at runtime and is not serialized by Unity.
    /// </summary>
    [System.NonSerialized]
    public FetchEnumLabel m_enumHandler = null;

    private GameDefaultPrefs defaultPrefs;
    public string defaultPrefsMethodToCall;

    /// <summary>
    /// This latch makes one stick push produce one step. For example, a stick at 0.9 steps once and
    /// does nothing more while held; it re-arms only once the stick is back inside ±0.1.
    /// </summary>
    private bool axisDown = false;
    private AudioUI m_audioUI;
    private ButtonSelectHighlighted buttonSelectHighlighted;

    void Start()
    {
        m_audioUI = GetComponent<AudioUI>();
        buttonSelectHighlighted = GetComponent<ButtonSelectHighlighted>();
    }


    void Update()
    {
        // Input is ignored while the issue report window is open in the public beta.
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
        {
            return;
        }

        // Arrow keys act only on frames where they go down and this object is the selected one.
        // Right steps before playing the highlight sound; left plays it first.
        if (Input.GetKeyDown(KeyCode.RightArrow) && EventSystem.current.currentSelectedGameObject == this.gameObject)
        { 
            UpdateEnum(1);

            if (this.m_audioUI)
            {
                this.m_audioUI.StartSoundEffect(buttonSelectHighlighted.m_AudioHighlight);
            }
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow) && EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            if (this.m_audioUI)
            {
                this.m_audioUI.StartSoundEffect(buttonSelectHighlighted.m_AudioHighlight);
            }

            UpdateEnum(-1);
        }

        // Push is measured against InputManager.AxisDeadZoneUp, but release is measured against a
        // fixed ±0.1 window, so the stick must come close to centre before it can step again.
        if (InputManager.GetAxis(InputManager.InputAction.LeftStickX) > InputManager.AxisDeadZoneUp && EventSystem.current.currentSelectedGameObject == this.gameObject && !axisDown)
        {
            if (this.m_audioUI)
            {
                this.m_audioUI.StartSoundEffect(buttonSelectHighlighted.m_AudioHighlight);
            }

            axisDown = true;
            UpdateEnum(1);
        }
        if (InputManager.GetAxis(InputManager.InputAction.LeftStickX) < -InputManager.AxisDeadZoneUp && EventSystem.current.currentSelectedGameObject == this.gameObject && !axisDown)
        {
            if (this.m_audioUI)
            {
                this.m_audioUI.StartSoundEffect(buttonSelectHighlighted.m_AudioHighlight);
            }

            axisDown = true;
            UpdateEnum(-1);
        }
        if (InputManager.GetAxis(InputManager.InputAction.LeftStickX) > -0.1f && InputManager.GetAxis(InputManager.InputAction.LeftStickX) < 0.1f && axisDown && EventSystem.current.currentSelectedGameObject == this.gameObject)
        {
            axisDown = false;
        }
    }

    /// <summary>
    /// Event hook for previous option source
    /// </summary>
    public void OnDecreaseEnum()
    {
        UpdateEnum(-1);
    }

    /// <summary>
    /// Event hook for next option source
    /// </summary>
    public void OnIncreaseEnum()
    {
        UpdateEnum(1);
    }

    /// <summary>
    /// The default of 0 passes no step to the handler.
    /// </summary>
    public void UpdateEnum(int aChange = 0)
    {
        if (m_enumHandler != null)
        {
            string result = m_enumHandler(aChange);
            if ((m_valueTargetString != null) && (result != null))
            {
                m_valueTargetString.text = result;

                // GameDefaultPrefs is looked up lazily on the first non-null label and then
                // cached.
                if (defaultPrefs == null)
                {
                    defaultPrefs = OriginalGame.Instance().gameObject.GetComponent<GameDefaultPrefs>();
                }
                // An empty method name skips the SendMessage. Otherwise Unity calls the named
                // method with the label on each component of that GameObject.
                if (defaultPrefsMethodToCall != "")
                {
                    defaultPrefs.SendMessage(defaultPrefsMethodToCall, result);
                }
            }
        }
    }
}
