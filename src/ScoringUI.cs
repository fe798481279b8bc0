/*
 * Plays the end-of-mission score screen. Enabling it loads the score counts and texts, then fades
 * the canvas group in. Medals are then spawned one category at a time, each medal sliding to its
 * slot, and each finished category pulses. Finally the timer runs and the three info panels pop.
 * The steps chain through tween callbacks and one coroutine, sharing the index fields as a cursor.
 * A click, Escape or advance press sets skipVisuals; after that, each frame places one remaining
 * medal instantly, and once all are placed another press leaves the screen.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class ScoringUI : MonoBehaviour
{
	public GameObject medalPrefab;
	public Transform[] medalSpawnLoc;
	public GameObject headerPanel;
	public GameObject[] medalPanels;
	public GameObject[] infoPanels;
	public int[] medalAmount;
	public AnimationCurve timerFalloff;
	/// <summary>
	/// End value of the currentTime tween, and the value set directly once skipping has placed
	/// every medal.
	/// </summary>
	int time = 600;

	public float medalPanelSpeed = 0.2f;
	public float medalSpeed = 0.4f;
	int medalPanelIndex = 0;
	/// <summary>
	/// Cursor shared by the normal and skip paths: medalAmountIndex is the category and
	/// currentMedalIndex the medal within it.
	/// </summary>
	int currentMedalIndex = 0;
	int medalAmountIndex = 0;
	int infoPanelIndex = 0;
	float currentTime = 0;
	CanvasGroup canvasGroup;
	bool skipVisuals = false;
	GameObject movingMedal;

	[Header("Info Panel Text")]
	public TextMeshProUGUI elapsedTime;
	public TextMeshProUGUI difficultyLevel;
	public TextMeshProUGUI timesLoaded;

	void Start()
	{
	}

	void Update()
	{
		if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen) { return; }

		// Cancelling the moving medal's tween also drops its completion callback, so the cursor is
		// not advanced; SkipAnims then recreates that medal in place.
		if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape) || InputManager.ButtonAdvance())
		{
			StopAllCoroutines();
			skipVisuals = true;
			if (movingMedal != null)
			{
				LeanTween.cancel(movingMedal);
				Destroy(movingMedal);
				movingMedal = null;
			}
		}
		// Once set, skipping stays on, so SkipAnims runs on every following frame.
		if(skipVisuals) { StopAllCoroutines(); SkipAnims();}
	}

	void SkipAnims()
	{
		if (medalAmountIndex < medalAmount.Length)
		{
			if (currentMedalIndex < medalAmount[medalAmountIndex])
			{
				GameObject medalObj = Instantiate(medalPrefab, medalSpawnLoc[medalAmountIndex]);
				medalObj.GetComponent<UnityEngine.UI.Image>().color = new Color(255f, 255f, 255f, 1f);
				// Medal i sits at x = −220 − 40i, so the third medal (i = 2) lands at −300.
				medalObj.transform.localPosition = new Vector3(-220 + -40 * currentMedalIndex, medalObj.transform.localPosition.y, medalObj.transform.localPosition.z);
				currentMedalIndex ++;
			}
			else
			{
				if (medalAmountIndex < medalAmount.Length)
				{
					currentMedalIndex = 0;
					medalAmountIndex ++;
				}
			}
		}
		else
		{
			currentTime = time;
			if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen) { return; }

			// If every medal was already placed, the same press that set skipVisuals is seen here
			// too and leaves the screen at once.
			if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape) || InputManager.ButtonAdvance())
			{
				CGestorChichinabos aGestorChichinabos = Globals.g_pMundo.GetIntendencia().GetGestorChichinabos();
				// When GetNumChichinabosConseguidos equals GetNumTotalChichinabos outside
				// MODO_COLECCIONARIO, the bonus book action runs instead of the mission complete
				// menu.
				if (aGestorChichinabos.GetNumTotalChichinabos() == aGestorChichinabos.GetNumChichinabosConseguidos() && Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_COLECCIONARIO)
				{
					HUD_GameToUnity.Instance().m_topRightPanel.onBonusBookPressed();
				}
				else
				{
					GameUIManager.ActivateMissionCompleteMenu();
	                gameObject.SetActive(false);
				}
			}
		}
	}

	void OnEnable()
	{
		// The score must be loaded before the fade, whose completion starts spawning from
		// medalAmount; canvasGroup must be fetched before FadeInCanvasGroup uses it.
		UodateStatus();
		canvasGroup = GetComponent<CanvasGroup>();
		FadeInCanvasGroup();
	}

	void FadeInCanvasGroup()
	{
		LeanTween.value(canvasGroup.gameObject, 0, 1, 0.45f).setOnUpdate((float val) =>
		{
			canvasGroup.alpha = val;
		}).setOnComplete(() =>
		{
			SpawnMedals();
		});
	}

	void DisplayTopBanner()
	{
		if(skipVisuals) { return; }
		LeanTween.moveY(headerPanel.GetComponent<RectTransform>(), 0, 0.3f).setOnComplete(() =>
		{
			DisplayMedalPanels();
		});
	}

	/// <summary>
	/// Slides each medal panel to local x 0 in turn through its completion callback, then starts
	/// the medals.
	/// </summary>
	void DisplayMedalPanels()
	{
		if(skipVisuals) { return; }
		if (medalPanelIndex < medalPanels.Length)
		{
			LeanTween.moveLocalX(medalPanels[medalPanelIndex], 0, medalPanelSpeed).setOnComplete(() =>
			{
				medalPanelIndex ++;
				DisplayMedalPanels();
			}).setEaseOutBack();
		}
		else
		{
			SpawnMedals();
		}
	}

	/// <summary>
	/// Each medal fades in over 0.45 s while sliding for medalSpeed seconds, and its completion
	/// spawns the next one. A category with zero medals goes straight to the pulse; after the last
	/// category come the info panels.
	/// </summary>
	void SpawnMedals()
	{
		if(skipVisuals) { return; }
		if (medalAmountIndex < medalAmount.Length)
		{
			if (currentMedalIndex < medalAmount[medalAmountIndex])
			{
				GameObject medalObj = Instantiate(medalPrefab, medalSpawnLoc[medalAmountIndex]);
				UnityEngine.UI.Image medalImage = medalObj.GetComponent<UnityEngine.UI.Image>();
				movingMedal = medalObj;

				LeanTween.value(medalObj, 0, 1, 0.45f).setOnUpdate((float val) =>
				{
					medalImage.color = new Color(255f, 255f, 255f, val);
				});
				
				LeanTween.moveLocalX(medalObj, -220 + -40 * currentMedalIndex, medalSpeed).setOnComplete(() =>
				{
					movingMedal = null;
					currentMedalIndex ++;
					SpawnMedals();
				});
			}
			else
			{
				if (medalAmountIndex < medalAmount.Length)
				{
					StartCoroutine(DelayBetweenCategories());
				}
			}
		}
		else
		{
			DisplayInfoPanels();
		}
	}

	void DisplayInfoPanels()
	{
		if(skipVisuals) { return; }
		// Runs currentTime to time over 2 s along timerFalloff, then pops panels 0, 1 and 2 in
		// turn to 1.25× and back, so at least three infoPanels are needed.
		LeanTween.value(currentTime, time, 2).setEase(timerFalloff).setOnUpdate((float val) =>
		{
			currentTime = val;
		}).setOnComplete(()=> {
			LeanTween.scale(infoPanels[0].gameObject, new Vector3(1.25f, 1.25f, 1.25f), 0.2f).setEaseOutBack().setOnComplete(()=> {
				LeanTween.scale(infoPanels[0].gameObject, new Vector3(1f, 1f, 1f), 0.2f).setOnComplete(()=> {
					LeanTween.scale(infoPanels[1].gameObject, new Vector3(1.25f, 1.25f, 1.25f), 0.2f).setEaseOutBack().setOnComplete(()=> {
						LeanTween.scale(infoPanels[1].gameObject, new Vector3(1f, 1f, 1f), 0.2f).setOnComplete(()=> {
							LeanTween.scale(infoPanels[2].gameObject, new Vector3(1.25f, 1.25f, 1.25f), 0.2f).setEaseOutBack().setOnComplete(()=> {
								LeanTween.scale(infoPanels[2].gameObject, new Vector3(1f, 1f, 1f), 0.2f);
							});
						});
					});
				});
			});
		});
	}

	IEnumerator DelayBetweenCategories()
	{
		if(skipVisuals) { yield return null; }
		yield return new WaitForSeconds(0.15f);
		// Captured so the restore callbacks scale back the category that was pulsed, whatever
		// medalAmountIndex holds later.
		int pulsedIndex = medalAmountIndex;
		LeanTween.scale(medalPanels[medalAmountIndex], new Vector3(1.05f, 1.05f, 1.05f), 0.1f).setEaseOutBack().setOnComplete(()=> {
			LeanTween.scale(medalPanels[pulsedIndex], new Vector3(1f, 1f, 1f), 0.1f);
		});
		LeanTween.scale(medalSpawnLoc[medalAmountIndex].gameObject, new Vector3(1.25f, 1.25f, 1.25f), 0.1f).setEaseOutBack().setOnComplete(()=> {
			LeanTween.scale(medalSpawnLoc[pulsedIndex].gameObject, new Vector3(1f, 1f, 1f), 0.1f);
		});

		// A category's pause totals 0.4 s: 0.15 s before the pulse and 0.25 s after it, before the
		// cursor moves on.
		yield return new WaitForSeconds(0.25f);
		currentMedalIndex = 0;
		medalAmountIndex ++;
		SpawnMedals();
	}

	/// <summary>
	/// Fills nine categories, so medalAmount needs at least nine entries; if the score is not
	/// valid, the inspector values stay. A time of 1 h 5 m 9 s shows as 01:05:09.
	/// </summary>
	void UodateStatus()
	{
		GameScoreIngame gameScoreIngame = new GameScoreIngame();
		if(gameScoreIngame.IsValid())
		{
			medalAmount[0] = gameScoreIngame.m_missionTime;
			medalAmount[1] = gameScoreIngame.m_secondObjectives;
			medalAmount[2] = gameScoreIngame.m_neutralizedEnemies;
			medalAmount[3] = gameScoreIngame.m_neutralizedEnemiesNotShot;
			medalAmount[4] = gameScoreIngame.m_neutralizedEnemiesNotKilled;
			medalAmount[5] = gameScoreIngame.m_notInjured;
			medalAmount[6] = gameScoreIngame.m_notDetected;
			medalAmount[7] = gameScoreIngame.m_visitedAreas;
			medalAmount[8] = gameScoreIngame.m_merit;

			elapsedTime.text = gameScoreIngame.m_hours.ToString("00") + ":" + gameScoreIngame.m_minutes.ToString("00") + ":" + gameScoreIngame.m_seconds.ToString("00");
			difficultyLevel.text = UnityToGame.GetDifficultyString(gameScoreIngame.m_difficulty);
			timesLoaded.text = gameScoreIngame.m_loadedCount.ToString();
		}
	}
}
