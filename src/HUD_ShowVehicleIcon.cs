/*
 * On enable, maps the vehicle the selected character sits in to a VehicleIconType and uses it to
 * index the forward and reverse sprite arrays. Each array therefore needs one entry per enum
 * value, NONE included, which is 11 entries. A balloon instead shows hotAirBalloonUI, deactivates
 * this object and returns before any sprite is set. A lift shows liftUI and deactivates this
 * object, but the sprites are still set, using NONE. Vehicle types with no case also keep NONE.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Swaps whether a vehicle info icon is displayed or not, and which is displayed.
/// </summary>
public class HUD_ShowVehicleIcon : MonoBehaviour
{
    /// <summary>
    /// The declaration order is the array index. No case below maps to Panzer or Scout.
    /// </summary>
    public enum VehicleIconType
    {
        Anfibo,
        Kubel,
        L3000,
        Lancha,
        Panzer,
        Scout,
        Tiger,
        Willis,
        Zodiak,
        Elephant,
        NONE
    }

    [SerializeField] Sprite[] forwardSprites;
    [SerializeField] Sprite[] reverseSprites;

    [SerializeField] Image forwardImage;
    [SerializeField] Image reverseImage;

    [SerializeField] public GameObject hotAirBalloonUI;
    [SerializeField] GameObject liftUI;


    private void OnEnable()
    {
        // Find which vehicle index we are supposed to be displaying, and change the sprites appropritately.
        VehicleIconType vehicleIconType = VehicleIconType.NONE;

        CBicho currentControlledBicho = MiscConsolas.Pri_GetBichoSeleccionado();
        // When the character is in no vehicle, or the vehicle has no habitaculo, vehicleIconType
        // stays NONE and the NONE sprites are shown.
        if (currentControlledBicho != null &&
            currentControlledBicho.GetBichoHabitaculoEnElQueEsta() != null &&
            currentControlledBicho.GetBichoHabitaculoEnElQueEsta().GetHabitaculo() != null)
        {
            CHabitaculo.TType habitaculoType = currentControlledBicho.GetBichoHabitaculoEnElQueEsta().GetHabitaculo().GetTipo();

            //Disable balloon panel upon swapping out of balloon
            if (hotAirBalloonUI.activeInHierarchy == true)
            {
                UnityEngine.Debug.Log("[BALLOON] --> Deactivate");
                hotAirBalloonUI.SetActive(false);
            }

            switch(habitaculoType)
            {
                case CHabitaculo.TType.TANQUE_ANFIBIO:
                    vehicleIconType = VehicleIconType.Anfibo;
                    break;

                case CHabitaculo.TType.LANCHA_MOTORA:
                    vehicleIconType = VehicleIconType.Lancha;
                    break;

                case CHabitaculo.TType.PATRULLERA:
                    vehicleIconType = VehicleIconType.Kubel;
                    break;

                case CHabitaculo.TType.CAMION:
                    vehicleIconType = VehicleIconType.L3000;
                    break;

                case CHabitaculo.TType.WILLIS:
                    vehicleIconType = VehicleIconType.Willis;
                    break;

                case CHabitaculo.TType.ZODIAC:
                    vehicleIconType = VehicleIconType.Zodiak;
                    break;

                case CHabitaculo.TType.TANQUE:
                    vehicleIconType = VehicleIconType.Tiger;
                    break;

                case CHabitaculo.TType.ELEFANTE:
                    vehicleIconType = VehicleIconType.Elephant;
                    break;

                case CHabitaculo.TType.GLOBO:
                    //Enable balloon panel upon soldier entry
                    UnityEngine.Debug.Log("[BALLOON] --> Activate");
                    hotAirBalloonUI.SetActive(true);
                    this.gameObject.SetActive(false);
                    // Returning here skips the sprite assignment below.
                    return;

                //Ascensor UI Logic
                case CHabitaculo.TType.ASCENSOR:
                    liftUI.SetActive(true);
                    this.gameObject.SetActive(false);
                    // break, not return, so the NONE sprites are still assigned while this object
                    // is being deactivated.
                    break;
                
                default:
                    break;
            }

            
        }
        


        // The enum is cast to its index, e.g. Tiger is 6, so forwardSprites[6] and
        // reverseSprites[6] are used.
        forwardImage.sprite = forwardSprites[(int)vehicleIconType];
        reverseImage.sprite = reverseSprites[(int)vehicleIconType];
    }
}
