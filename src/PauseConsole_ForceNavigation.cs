/*
 * At start, replaces the third save slot's navigation with explicit up and down targets, leaving
 * left and right with no target.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseConsole_ForceNavigation:MonoBehaviour
{
	[SerializeField] private Button saveSlot3;
	[SerializeField] private Button navUp;
	[SerializeField] private Button navDown;

    public void Start()
    {
        Navigation navigation = new Navigation()
        {
            mode = Navigation.Mode.Explicit,
            selectOnDown = navDown,
            selectOnUp = navUp,
        };

        saveSlot3.navigation = navigation;
    }
}
