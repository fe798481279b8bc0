/*
 * Declares a component with no members and no behaviour of its own.
 */
using UnityEngine;

public class HUD_HeadLightFlip : MonoBehaviour
{

}
