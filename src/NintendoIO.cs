using UnityEngine;

/// <summary>
/// Instance has a private setter, so only this class can assign it.
/// </summary>
public class NintendoIO : MonoBehaviour
{
    /// <summary>
    /// Global static instance.
    /// </summary>
    public static NintendoIO Instance { get; private set; }
    public static bool isInitialised;
}
