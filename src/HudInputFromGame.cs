/*
 * An empty component with no fields or behaviour.
 */
using UnityEngine;

public class HudInputFromGame : MonoBehaviour
{
}
