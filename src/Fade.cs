/*
 * Drives a CanvasGroup's alpha as a load overlay, holding it at 1 while a frontend video plays or
 * a level or its map views load, otherwise fading it out at 5 per second. Once fully faded outside
 * the frontend it hides the load screen parts and clears GameUIManager's loading image. The first
 * enabled Fade becomes the static instance used by gameIsHidden and FadeUp.
 */
using UnityEngine;

public class Fade : MonoBehaviour
{
	public CanvasGroup m_canvasGroup;
    public GameObject m_loadScreenComponents;
    public bool m_isFrontend = false;

    private static Fade s_instance;


    void Update()
    {
        float alpha = m_canvasGroup.alpha;

        if (m_isFrontend) {
            if (GameVideoPlayer.Instance().IsPlaying()) {
                alpha = 1f;
            } else {
                // Example: at 60 fps each frame subtracts about 0.083, so a fade from 1 takes
                // about 12 frames, clamped at 0.
                alpha = Mathf.Max(alpha - Time.deltaTime * 5, 0);
            }
        } else if(!PipRenderTarget.isLocked) {
            bool loading = LevelSelect.s_runGameCodeFlag && OriginalGame.IsLoading();
			MapManager mapManager = MapManager.Instance();
            if (!loading && (!mapManager.isLoadingViews() || mapManager.haveViewsLoaded())) {
				alpha = Mathf.Max(alpha - Time.deltaTime * 5, 0);

                // The activeSelf check makes the cleanup run once per fade-out.
                if (alpha == 0 && m_loadScreenComponents.activeSelf) {
                    m_loadScreenComponents.SetActive(false);
                    GameUIManager.ClearLoadingImage();
                }
			} else {
				alpha = 1f;
			}
        }
        if (alpha != m_canvasGroup.alpha) {
			m_canvasGroup.alpha = alpha;
		}
    }

    public void Reset() {
	    m_canvasGroup.alpha = 1;
    }

    void Start()
    {
        if (s_instance == null) {
            s_instance = this;
        }
    }

    void OnEnable() {
        if (s_instance == null) {
            s_instance = this;
        }
    }

    void OnDisable() {
        if(s_instance == this) {
            s_instance = null;
        }
    }

    public static Fade Instance() {
        return s_instance;
    }

    public static bool gameIsHidden => s_instance != null && s_instance.m_canvasGroup.alpha >= 1;

    public static void FadeUp(UnityEngine.Events.UnityAction action = null) {
        // Tweens alpha from 0 to 1 over half a second, then runs the optional callback; requires a
        // live instance.
        LeanTween.value(s_instance.gameObject, 0, 1, .5f) //(go, start, end, time)
        .setOnUpdate((float val) =>
        {
            s_instance.m_canvasGroup.alpha = val;
        })
        .setOnComplete(() =>
        {
            if (action != null) {
                action();
            }
        });
    }
}
