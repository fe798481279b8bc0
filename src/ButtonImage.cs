using UnityEngine;

/// <summary>
/// Component with empty Start and Update; it currently does nothing.
/// </summary>
public class ButtonImage : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
