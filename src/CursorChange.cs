/*
 * Empty MonoBehaviour: declares no fields, methods or Unity callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CursorChange : MonoBehaviour
{
	
}
