/*
 * Turns a press held for holdTime seconds on a multi-action button into a right-click on that
 * button. OnPress stores the button and starts timing, and Update adds frame time until holdTime
 * is reached. It then closes the panel's menu if it is open, stops holding and calls OnRightClick
 * once. Releasing earlier resets the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabletInventoryOpen : MonoBehaviour
{
    private HUD_MultiActionButton multiActionButton;
    private HUD_ActionPanelMulti actionPanelMulti;
    public float holdTime;
    public float timeHeld;
    public Button button;
    public bool holding;
    // Start is called before the first frame update
    void Start()
    {
        actionPanelMulti = GetComponent<HUD_ActionPanelMulti>();
    }

    // Update is called once per frame
    void Update()
    {
        if (holding)
        {
            if (timeHeld < holdTime)
            {
                timeHeld += Time.deltaTime;
            }
            else
            {
                if (actionPanelMulti.m_menu.gameObject.activeSelf)
                {
                    actionPanelMulti.closeMenu();
                }
                // timeHeld is not reset here, and only OnRelease sets it back to zero.
                holding = false;
                multiActionButton.OnRightClick();
            }
        }
    }
    public void OnPress(HUD_MultiActionButton multiButton)
    {
        multiActionButton = multiButton;
        holding = true;
    }

    public void OnRelease()
    {
        timeHeld = 0;
        holding = false;
        return;
    }


}
