/*
 * A MonoBehaviour type for Xbox One system support that declares no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class XboxOneSystemSupport : MonoBehaviour
{
}
