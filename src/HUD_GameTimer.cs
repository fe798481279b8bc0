/*
 * Each frame, reads minutes, seconds and tenths from the game's counter and, when the getter
 * reports values, writes them into m_text as m:ss:t.
 */
using TMPro;
using UnityEngine;

public class HUD_GameTimer : MonoBehaviour
{
	public TextMeshProUGUI m_text;

	private int m_currentTime = -1;

	private void Update()
	{
		if (Globals.g_pJuego != null)
		{
			int aMinsValue = 0;
			int aSecsValue = 0;
			int aTenthsValue = 0;
			if (Globals.g_pJuego.GetValoresContadorSupra(ref aMinsValue, ref aSecsValue, ref aTenthsValue))
			{
				UpdateTimer(aMinsValue, aSecsValue, aTenthsValue);
			}
		}
	}

	private void UpdateTimer(int aMinsValue, int aSecsValue, int aTenthsValue)
	{
		// Folds the parts into tenths for the change check: 1 min, 5 s and 3 tenths give 3 + 50 +
		// 600 = 653, shown as 1:05:3.
		int totalTenths = aTenthsValue + aSecsValue * 10 + aMinsValue * 60 * 10;
		if (totalTenths != m_currentTime)
		{
			string text = string.Format("{0}:{1:D2}:{2}", aMinsValue, aSecsValue, aTenthsValue);
			m_text.text = text;
		}
	}
}
