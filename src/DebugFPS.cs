/*
 * Shows a debug overlay in a TextMeshPro label on the same object. Each frame it builds the FPS,
 * memory in megabytes and a readout of the slowest frame while loading, unless a static override
 * string has been set. The label is written only when the text changes. A rotating spinner
 * character at the end shows that frames are still advancing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Profiling;

public class DebugFPS : MonoBehaviour
{
	TextMeshProUGUI myText;

	float maxDeltaTime = 0;
	int updateIdx = 0;
	string mem;
	/// <summary>
	/// Spinner frames, indexed by updateIdx; the index moves one step per frame.
	/// </summary>
	char[] updateStr = { '\\', '|', '/', '-' };
	string m_currentString = "";

	// Start is called before the first frame update
	void Start()
	{
		maxDeltaTime = 0;
		myText = GetComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// Shared by every DebugFPS. No member here clears it, so once set, the override stays on.
	/// </summary>
	private static bool s_overrideText = false;
	private static string s_overrideTextString = string.Empty;

	public static void setOverrideString(string aString)
	{
		s_overrideText = true;
		s_overrideTextString = aString;
	}

	// Update is called once per frame
	void Update()
	{
		string contents = null;
		if (s_overrideText == true)
		{
			contents = s_overrideTextString;
		}
		else
		{
			// Integer division truncates to whole megabytes; for example, 5,767,168 bytes gives 5.
			long reservedMem = Profiler.GetTotalReservedMemoryLong() / (1024 * 1024);
			long allocatedMem = Profiler.GetTotalAllocatedMemoryLong() / (1024 * 1024);
			long unusedMem = Profiler.GetTotalUnusedReservedMemoryLong() / (1024 * 1024);

			// A smoothDeltaTime of 0.016 gives 62.5, which the cast truncates to 62.
			string fps = ((int)(1f / Time.smoothDeltaTime)).ToString();
			string maxDeltaTimeString = "";
			if (OriginalGame.IsLoading())
			{
				// The slowest frame is tracked only while loading. Every other state resets it to
				// 0, so the next load starts fresh.
				if (Time.deltaTime > maxDeltaTime)
				{
					maxDeltaTime = Time.deltaTime;
				}
				maxDeltaTimeString = "[LOADING]. Max delta time: " + maxDeltaTime + "s \n\r";
			}
			else if (OriginalGame.isLoadingMissionUpdate())
			{
				maxDeltaTime = 0;
				maxDeltaTimeString = "[MissionUpdate]\n\r";
			}
			else
			{
				maxDeltaTime = 0;
			}
			
			updateIdx++;
			// Cycles 0, 1, 2, 3, 0 to stay inside updateStr.
			if (updateIdx > 3)
			{
				updateIdx = 0;
			}

			contents =
				maxDeltaTimeString +
				"FPS: " + fps + "\n\r" +
				"Mem Reserved: " + reservedMem + ", All: " + allocatedMem + ", Unused: " + unusedMem + " Mb\n\r" +
			    updateStr[updateIdx];
		}

		// In override mode this avoids writing the same string again. Otherwise the spinner makes
		// the contents differ every frame.
		if (contents != null && contents != m_currentString)
		{
			m_currentString = contents;
			myText.text = contents;
		}
	}
}
