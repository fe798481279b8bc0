/*
 * Empty MonoBehaviour: declares no fields, methods or Unity callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorManager : MonoBehaviour
{
	
}
