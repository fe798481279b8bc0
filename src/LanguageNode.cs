/*
 * Holds one public language string for other code to read, with no behaviour.
 */
using UnityEngine;

public class LanguageNode : MonoBehaviour
{
	public string m_language;
}
