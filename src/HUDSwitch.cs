using UnityEngine;

public class HUDSwitch : MonoBehaviour
{
    /// <summary>
    /// Alternates the two layers on each H press, starting with the PC layer.
    /// </summary>
    public GameObject PCHUDLayer; //HUD layer intended for original mouse and keyboard layout
    public GameObject ConsoleHUDLayer; //HUD layer intended for controllers
    int count;

    private void Update() // this checks if 'h' is pressed and turns off on layer and turns on the other
    {
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
            return;

        if (Input.GetKeyDown(KeyCode.H))
        {
            if (count == 0)
            {
                PCHUDLayer.SetActive(true);
                ConsoleHUDLayer.SetActive(false);
            }
            if (count == 1)
            {
                PCHUDLayer.SetActive(false);
                ConsoleHUDLayer.SetActive(true);
            }
            count += 1;
            // Keeps count at 0 or 1.
            if (count == 2)
                count = 0;
        }
    }
}
