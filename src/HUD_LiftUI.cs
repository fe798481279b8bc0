using UnityEngine;
/// <summary>
/// Hides the lift panel once the selected character is no longer inside a vehicle
/// </summary>
public class HUD_LiftUI : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // This assumes a character is always selected while the panel is active.
        CBicho pBicho = MiscConsolas.Pri_GetBichoSeleccionado();

        if (pBicho.GetBichoHabitaculoEnElQueEsta() == null)
        {
            this.gameObject.SetActive(false);
        }
    }
}
