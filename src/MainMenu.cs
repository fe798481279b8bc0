/*
 * Runs the main menu's startup: it sets the text language, shows the welcome panel and plays the
 * intro movie list with the frontend hidden. The movies play only on the first menu start of the
 * process, which the static s_hasPlayedMovie records. The player's stopped event drives the chain:
 * each stop plays the next entry, and after the last one it unsubscribes and restores the
 * frontend. Pressing ButtonA in Update, and the player's interrupted event, only call Stop on the
 * current movie.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// \ingroup LOC_GDD_Menus_MainMenu
public class MainMenu : MonoBehaviour
{
    public GameObject m_welcomePanel;
    /// <summary>
    /// Played in array order through m_introMovieIndex, and the array's length decides when the
    /// sequence ends.
    /// </summary>
    string[] m_introMovies = { "QuatetroLogo",
                                "NorlaroLogo",
                                "GaldaVia", 
                                "RalleliaLogo", 
                                "DATA\\WOFIP\\DATALE00.POP" //WoFip intro movie
    };

    [Header("Frontend Base Objects")]
    public GameObject m_feCanvas;
    public GameObject m_background;
    /// <summary>
    /// Static, so the value outlives this component: a later menu start in the same process skips
    /// the movies and shows the frontend at once.
    /// </summary>
    static bool s_hasPlayedMovie = false;
    /// <summary>
    /// Index of the movie now playing in m_introMovies.
    /// </summary>
    int m_introMovieIndex;

    void Start()
    {
        OriginalGame.SetLanguage(OriginalGameOptions.TextLanguage);
        if (m_welcomePanel)
        {
            m_welcomePanel.SetActive(true);
        }

        PlayIntroMovie();
    }


    void Update()
    {
        GameVideoPlayer videoPlayer = GameVideoPlayer.Instance();
        if ((videoPlayer != null) && videoPlayer.enabled)
        {
            if (videoPlayer.IsPlaying() && InputManager.GetButtonDown(InputManager.InputAction.ButtonA))
            {
                QuitIntroMovie(videoPlayer);
            }
        }
    }

    private void PlayIntroMovie()
    {
        if (!s_hasPlayedMovie)
        {
            // Set before the player lookup. If no player exists, the movies are never tried again
            // and the frontend is left untouched.
            s_hasPlayedMovie = true;
            m_introMovieIndex = 0;
            GameVideoPlayer videoPlayer = GameVideoPlayer.Instance();
            if (videoPlayer != null)
            {
                videoPlayer.videoInterrupted += QuitIntroMovie;
                videoPlayer.videoStopped += StopIntroMovie;
                // Only the first movie is started here; StopIntroMovie starts each later one.
                videoPlayer.Play(m_introMovies[m_introMovieIndex]);
                HideFrontend(true);
                return;
            }
        }
        else
        {
            HideFrontend(false);
        }
    }
    private void QuitIntroMovie(GameVideoPlayer aVideoPlayer)
    {
        aVideoPlayer.Stop();
    }

    private void StopIntroMovie(GameVideoPlayer aVideoPlayer)
    {
        // Advances on each stop. With five entries, the stop after index 4 makes the index 5,
        // which ends the sequence.
        m_introMovieIndex++;
        if (m_introMovieIndex >= m_introMovies.Length)
        {
            // Unsubscribing means later videos on the shared player no longer advance this list or
            // re-show the frontend.
            aVideoPlayer.videoInterrupted -= QuitIntroMovie;
            aVideoPlayer.videoStopped -= StopIntroMovie;
            HideFrontend(false);
        }
        else
        {
            aVideoPlayer.Play(m_introMovies[m_introMovieIndex]);
        }
    }

    /// <summary>
    /// True hides the menu objects and the cursor, switches the camera to a solid-color clear, and
    /// turns off post-processing and background music; false restores each of them. Camera.main and
    /// FEManager.Instance() are used without a null check, so both must exist.
    /// </summary>
    void HideFrontend(bool aSetting)
    {
        // Hide Menus
        if (m_background != null)
        {
            m_background.SetActive(!aSetting);
        }

        if (m_feCanvas != null)
        {
            m_feCanvas.SetActive(!aSetting);
        }

        GameCursor.HideCursor(aSetting);

        // Disable 3D Elements
        Camera mainCamera = Camera.main;
        mainCamera.clearFlags = aSetting ? CameraClearFlags.SolidColor : CameraClearFlags.Skybox;

        PostProcessLayer postProcessLayer = mainCamera.GetComponent<PostProcessLayer>();
        if (postProcessLayer)
        {
            postProcessLayer.enabled = !aSetting;
        }

        PostProcessVolume postProcessVolume = mainCamera.GetComponent<PostProcessVolume>();
        if (postProcessVolume)
        {
            postProcessVolume.enabled = !aSetting;
        }

        AudioUI audio = FEManager.Instance().GetComponent<AudioUI>();
        if (audio)
        {
            audio.EnableBackgroundMusic(!aSetting);
        }
    }

    /// <summary>
    /// Maps a button index from 0 to 6 to a page, choosing a German variant for some of them when
    /// the I2 Localization language is German. Any other index leaves url empty, so nothing is
    /// opened.
    /// </summary>
    public void OpenSocial(int aSocial)
    {
        bool isGerman = I2.Loc.LocalizationManager.CurrentLanguage == "German";
        string url = "";
        switch (aSocial)
        {
            case 0:
                url = isGerman ? "https://blog.publisher.example/de/newsletter/" : "https://blog.publisher.example/en/newsletter/";
                break;
            case 1:
                url = isGerman ? "http://www.facebook.com/examplepublisherDE" : "http://www.facebook.com/examplepublisher";
                break;
            case 2:
                url = "http://www.twitch.tv/examplepublisher";
                break;
            case 3:
                url = isGerman ? "http://www.twitter.com/examplepublisherDE" : "http://www.twitter.com/examplepublisher";
                break;
            case 4:
                url = "https://www.youtube.com/user/examplepublisher";
                break;
            case 5:
                url = "https://store.steampowered.com/recommended/recommendgame/STEAM_APP_ID";
                break;
            case 6:
                url = "https://steamcommunity.com/app/STEAM_APP_ID/discussions/2";
                break;
        }
        if (url != "")
        {
            Application.OpenURL(url);
        }
    }
}
