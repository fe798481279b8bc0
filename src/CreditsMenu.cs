using UnityEngine;

/// <summary>
/// The Credits Menu.
/// </summary>
public class CreditsMenu : MonoBehaviour
{
}
