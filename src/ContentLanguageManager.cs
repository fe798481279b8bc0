/*
 * Holds two inspector-assigned lists of scene objects, one for PS4 and one for Xbox One.
 */
using UnityEngine;

public class ContentLanguageManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] elemsToRemoveOnPS4 = null;

    [SerializeField]
    private GameObject[] elemsToRemoveOnXBoxOne = null;

    void OnEnable()
    { }

    void Start()
    { }

    void Update()
    { }
}
