using UnityEngine;
using UnityEngine.UI;

/***************************************************************
 * Version Text
 *
 * Puts the game version in a text gui component.
 ***************************************************************/
[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour
{
	void OnEnable()
	{
		Text text = GetComponent<Text>();
		// Leaves the label unchanged until CommonPersistent has an instance. Runs on every enable,
		// so re-enabling refreshes it.
		if ((text != null) && (CommonPersistent.InstanceAllowNull() != null))
		{
			string versionText = "Version " + CommonPersistent.versionString;
			text.text = versionText;
		}
	}
}
