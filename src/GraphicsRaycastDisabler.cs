/*
 * MonoBehaviour with an empty Awake; attaching it performs no work.
 */
using UnityEngine;
using UnityEngine.UI;


public class GraphicsRaycastDisabler : MonoBehaviour
{
    void Awake()
    {
    }

    
}
