/*
 * On Steam builds, decides at Awake whether to show a review prompt panel and keeps its state in
 * PlayerPrefs across launches. Once the player reviews, the panel stays hidden for good. After a
 * dismissal, it comes back after enough play time or launches, depending on checkByPlayTime.
 */
using UnityEngine;

public class WelcomeHandler : MonoBehaviour
{
    [SerializeField]
    GameObject panel;

    [SerializeField]
    bool checkByPlayTime;

    public static int secondsToShowDialog = 60 * 60; //1 hour

    void Awake()
    {
        // Every non-Steam release type simply hides the panel.
        if (OriginalGame.releaseType == OriginalGame.ReleaseType.STEAM)
        {
            if (PlayerPrefs.GetInt("WelcomeReviewDone", 0) == 1)
            {
                Close();
                return;
            }

            if (!PlayerPrefs.HasKey("WelcomeReviewClosed"))
            {
                PlayerPrefs.SetInt("WelcomeReviewClosed", 0);
            }

            // When the closed flag is 0, Awake leaves the panel in whatever active state the scene
            // gave it.
            if (PlayerPrefs.GetInt("WelcomeReviewClosed") == 1)
            {
                Close();

                if (checkByPlayTime) UpdatePlayTime();
                else UpdatePlayCount();
            }
        }
        else
        {
            Close();
        }
    }

    public void TriggerClosed()
    {
        // Resetting the stored play time makes the time threshold start again from zero after each
        // dismissal.
        PlayerPrefs.SetInt("WelcomeReviewClosed", 1);
        if (PlayerPrefs.HasKey("WelcomeMessagePlayTime"))
        {
            PlayerPrefs.SetInt("WelcomeMessagePlayTime", 0);
        }
    }

    public void TriggerReview()
    {
        PlayerPrefs.SetInt("WelcomeReviewDone", 1);
        Close();
    }

    public void Show()
    {
        PlayerPrefs.SetInt("WelcomeReviewClosed", 0);
        panel.SetActive(true);
    }

    public void Close()
    {
        panel.SetActive(false);
    }

    void UpdatePlayTime()
    {
        // Time.time is seconds since startup, so this catches a single session longer than an
        // hour.
        if (Time.time > secondsToShowDialog)
        {
            Show();
        }
        else
        {
            if (PlayerPrefs.HasKey("WelcomeMessagePlayTime"))
            {
                // Stored seconds plus the current session are compared to the limit; for example,
                // 3000 stored plus 700 now gives 3700, which is over 3600, so the panel shows.
                if (PlayerPrefs.GetInt("WelcomeMessagePlayTime") + Time.time > secondsToShowDialog) Show();
            }
            else
            {
                // The time is only recorded when no key exists; later calls read it but never add
                // to it.
                PlayerPrefs.SetInt("WelcomeMessagePlayTime", (int)Time.time);
            }
        }        
    }

    void UpdatePlayCount()
    {
        int playCount = 0;

        if (PlayerPrefs.HasKey("WelcomeMessagePlayCount"))
        {
            playCount = PlayerPrefs.GetInt("WelcomeMessagePlayCount");
        }

        playCount++;
        PlayerPrefs.SetInt("WelcomeMessagePlayCount", playCount);

        // Each launch after a dismissal counts up; when the count goes from 9 to 10, the panel
        // shows and the count resets to 0.
        if (playCount >= 10)
        {
            Show();
            PlayerPrefs.SetInt("WelcomeMessagePlayCount", 0);
        }
    }
}
