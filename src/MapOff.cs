/*
 * F9 toggles TheMap on or off, except while the issue report is open in public beta.
 */
using UnityEngine;

public class MapOff : MonoBehaviour
{
    public GameObject TheMap;

    private void Update()
    {
        if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
            return;

        if (Input.GetKeyDown(KeyCode.F9))
        {
            TheMap.SetActive(!TheMap.activeSelf);
        }
    }
}
