/*
 * Each frame, while SceneLoad.loadLevelOp exists, its progress sets a loading bar's fill, and a
 * spark image is pinned to the fill position and jittered.
 */
using System;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using static UnityEngine.AudioSettings;
using Steamworks;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using Steamworks.Data;

public class LoadingScreenFade : MonoBehaviour
{
	public CanvasGroup m_canvasGroup;

	public GameObject m_loadScreenComponents;

	public UnityEngine.UI.Image m_loadingBar;

	public RectTransform sparkTransform;

	public RectTransform spark;

	private static LoadingScreenFade s_instance;

	private void Update()
	{
		if (SceneLoad.loadLevelOp != null)
		{
			SetLoadingBar(SceneLoad.loadLevelOp.progress);
		}
	}

	public void Reset()
	{
		m_canvasGroup.alpha = 1f;
	}

	private void Start()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		SetLoadingBar(0f);
	}

	private void OnDisable()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public static LoadingScreenFade Instance()
	{
		return s_instance;
	}

	/// <summary>
	/// Fill is 1 minus progress and only falls: progress 0.3 gives 0.7, and a later 0.2 (0.8) is
	/// ignored. On even frames the spark gets a scale from 0.55 to 0.85 and a rotation in whole
	/// degrees from 0 to 359.
	/// </summary>
	public void SetLoadingBar(float amount)
	{
		amount = 1f - amount;
		float scale = UnityEngine.Random.Range(0.55f, 0.85f);
		float z = UnityEngine.Random.Range(0, 360);
		if (spark != null && Time.frameCount % 2 == 0)
		{
			spark.localScale = new Vector3(scale, scale, scale);
			spark.localEulerAngles = new Vector3(0f, 0f, z);
		}
		if (amount < m_loadingBar.fillAmount)
		{
			m_loadingBar.fillAmount = amount;
		}
		sparkTransform.anchorMin = new Vector2(m_loadingBar.fillAmount, sparkTransform.anchorMin.y);
		sparkTransform.anchorMax = new Vector2(m_loadingBar.fillAmount, sparkTransform.anchorMax.y);
		sparkTransform.anchoredPosition = Vector2.zero;
	}
}
