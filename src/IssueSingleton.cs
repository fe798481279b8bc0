using UnityEngine;

/// <summary>
/// The first instance stays; later ones destroy their GameObject in Start.
/// </summary>
public class IssueSingleton : MonoBehaviour
{
    private static IssueSingleton m_Instance;
    // Start is called before the first frame update
    void Start()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
        }
        else if (m_Instance != this)
        {
            Destroy(gameObject);
        }
    }

}
