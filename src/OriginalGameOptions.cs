/*
 * Exposes the player's settings as static properties over the Globals.g_pPreferencias store
 * (difficulty goes through Dificultad) and pushes the saved values into Unity. ApplyUnityOptions
 * applies volume, resolution, quality level, anti-aliasing and frame-rate cap in that order, then
 * sets s_haveUpdated. ApplyResolutionChange reads that flag to force its first run even when the
 * screen already matches. Resolution changes match the stored size against Screen.resolutions,
 * then update Screen, Globals and OriginalGame together. The text and audio language getters fall
 * back to defaults when nothing is stored, without writing the default back.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Unity.Mathematics;

/**
 * Class that exposes the set of available options. It contains wrappers for the settings the game allows the player to
 * modify and some additional logic
 */
public static class OriginalGameOptions
{
    /**
     * Flag that lets us know if we should trigger an update to apply the previously selected options
     */
    public static bool s_haveUpdated;
    /** Max screen width and max screen height supported by the current device */
    public static int s_maxScreenWidth, s_maxScreenHeight;
    /// <summary>
    /// True when the last resolution set by ApplyResolutionChange equals the largest width and
    /// height seen in Screen.resolutions; only that method sets it.
    /// </summary>
    public static bool s_isFullResolution;

    /**
     * Apply all the unity options the user has saved previously
     */
    public static void ApplyUnityOptions()
    {
        // The stored master volume is clamped to the range 0 to 0.9999, so a stored 1.0 reaches
        // the listener as 0.9999.
        AudioListener.volume = math.clamp(MasterVolume, 0f, 0.9999f);
        // The per-category volumes are applied after the listener volume has been set.
        OriginalGame.Instance().ApplyAllVolumes();

        // Runs while s_haveUpdated is still false on the first call, so the resolution path is
        // taken even if the screen already has the stored size.
        ApplyResolutionChange();

        QualitySettings.SetQualityLevel(QualityLevel);

        ApplyFullScreenAntiAlias();

        // The stored value is an index, not a rate: 0 gives -1 (no explicit target), 1 gives 60
        // and 2 gives 30. Any other index leaves targetFrameRate unchanged.
        switch (RefreshRate)
        {
            case 0:
                Application.targetFrameRate = -1;
                break;
            case 1:
                Application.targetFrameRate = 60;
                break;
            case 2:
                Application.targetFrameRate = 30;
                break;
        }

        s_haveUpdated = true;
    }
    /// <summary>
    /// Applies the stored size and fullscreen flag. An exact entry in Screen.resolutions is used as
    /// is. Otherwise, with setNearest, the nearest fitting size is used and saved back to
    /// preferences. Every other path ends in the parameterless Globals.UpdateGameResolution.
    /// </summary>
    public static void ApplyResolutionChange(bool setNearest = false)
    {
        int screenWidth = ScreenWidth;
        int screenHeight = ScreenHeight;
        // Work is done only if the stored size or fullscreen flag differs from the current screen,
        // or if options have never been applied.
        if (screenWidth != Screen.width || screenHeight != Screen.height || IsFullscreen != Screen.fullScreen || !s_haveUpdated)
        {
            var resolutions = Screen.resolutions;
            // With an empty resolution list this defaults to 640x480. No exact match can then be
            // found, so setNearest falls back to that size.
            int closestResolutionWidth = resolutions.Length > 0 ? resolutions[0].width : 640;
            int closestResolutionHeight = resolutions.Length > 0 ? resolutions[0].height : 480;
            for (int i = 0; i < resolutions.Length; ++i)
            {
                // Width and height are maximised separately, so the pair need not be a listed
                // resolution. The statics are never reset, so they keep the largest values seen
                // across calls.
                s_maxScreenWidth = math.max(resolutions[i].width, s_maxScreenWidth);
                s_maxScreenHeight = math.max(resolutions[i].height, s_maxScreenHeight);
                // The running maxima become the candidate while they still fit inside the stored
                // size. Example: stored 1600x900 with entries 1280x720 then 1920x1080 gives
                // 1280x720 after the first entry; the second does not fit, so that candidate
                // stays. A stored width or height of 0 accepts every step and ends on the maxima.
                if ((s_maxScreenWidth <= screenWidth && s_maxScreenHeight <= screenHeight) || screenWidth == 0 || screenHeight == 0)
                {
                    closestResolutionWidth = s_maxScreenWidth;
                    closestResolutionHeight = s_maxScreenHeight;
                }
            }

            // Read once so the match branch and the nearest branch both use the same mode.
            bool isFullScreen = IsFullscreen;
            
            for (int i = 0; i < resolutions.Length; ++i)
            {
                var resolution = resolutions[i];
                // Both dimensions must match one listed entry exactly; the first such entry wins.
                if (screenWidth == resolution.width && screenHeight == resolution.height)
                {
                    // The cursor is unlocked while the mode switches. It is confined again
                    // afterwards only when fullscreen.
                    Cursor.lockState = CursorLockMode.None;
                    // Compared against the maxima from the first loop, so this is true only at the
                    // largest width and height on offer.
                    s_isFullResolution = screenWidth == s_maxScreenWidth && screenHeight == s_maxScreenHeight;
                    Debug.Log("Set resolution = w:" + screenWidth + "  - h:" + screenHeight);
                    Screen.SetResolution(screenWidth, screenHeight, isFullScreen);
                    // Globals and OriginalGame are notified only after Screen.SetResolution has
                    // been called.
                    Globals.UpdateGameResolution(screenWidth, screenHeight);
                    OriginalGame.Instance().RequestResolutionChange();
                    Debug.Log(" - setting direct " + screenWidth + "x" + screenHeight + (isFullScreen ? "FULLSCREEN" : "WINDOWED"));
                    Cursor.lockState = isFullScreen ? CursorLockMode.Confined : CursorLockMode.None;
                    // Returning here skips the parameterless update at the end of the method.
                    return;
                }
            }

            if (setNearest)
            {
                Cursor.lockState = CursorLockMode.None;
                // The chosen size is written back to preferences, so a later call finds an exact
                // match and skips this branch.
                ScreenWidth = closestResolutionWidth;
                ScreenHeight = closestResolutionHeight;
                s_isFullResolution = closestResolutionWidth == s_maxScreenWidth && closestResolutionHeight == s_maxScreenHeight;
                Debug.Log("Set resolution = w:" + closestResolutionWidth + "  - h:" + closestResolutionHeight);
                Screen.SetResolution(closestResolutionWidth, closestResolutionHeight, isFullScreen);
                Globals.UpdateGameResolution(closestResolutionWidth, closestResolutionHeight);
                OriginalGame.Instance().RequestResolutionChange();
                Debug.Log(" - setting nearest " + closestResolutionWidth + "x" + closestResolutionHeight + (isFullScreen ? "FULLSCREEN" : "WINDOWED"));
                Cursor.lockState = isFullScreen ? CursorLockMode.Confined : CursorLockMode.None;
                return;
            }

        }
        // Reached when nothing changed, or when no exact match was found and setNearest is false.
        Globals.UpdateGameResolution();
    }
    
    /**
     * Apply anti-aliasing to the current scene
     */
    public static void ApplyFullScreenAntiAlias()
    {
        // Only the main camera's PostProcessLayer is changed; if it has none, nothing happens.
        PostProcessLayer myPpl = Camera.main.GetComponent<PostProcessLayer>();

        if (myPpl != null)
        {
            if (IsAntiAliasEnabled)
            {
                // Enabling anti-aliasing always selects FXAA; no other mode is offered here.
                myPpl.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
            }
            else
            {
                myPpl.antialiasingMode = PostProcessLayer.Antialiasing.None;
            }
        }
    }

    #region Option accessors

    /**
     * Gets/Sets the scroll speed
     */
    public static float ScrollSpeed
    {
        get
        {
            return Globals.g_pPreferencias.GetScrollSpeed();
        }
        set
        {
            Globals.g_pPreferencias.SetScrollSpeed(value);
        }
    }
    /**
     * Gets/Sets the viewcone alpha value
     */
    public static float ViewconeAlpha
    {
        get
        {
            return Globals.g_pPreferencias.GetViewconeAlpha();
        }
        set
        {
            Globals.g_pPreferencias.SetViewconeAlpha(value);
        }
    }
    /**
     * Gets/Sets the outline alpha value
     */
    public static float OutlineAlpha
    {
        get
        {
            return Globals.g_pPreferencias.GetOutlineAlpha();
        }
        set
        {
            Globals.g_pPreferencias.SetOutlineAlpha(value);
        }
    }
    /**
     * Gets/Sets the difficulty
     */
    public static int Difficulty
    {
        get
        {
            // Dificultad keeps the level as an unsigned value, which this property converts to and
            // from int.
            return (int)Dificultad.GetNivelDificultadActual();
        }
        set
        {
            Dificultad.SetNivelDificultadActual((uint)value);
        }
    }
    /**
     * Gets/Sets the controller
     */
    public static int Controller
    {
        get
        {
            return Globals.g_pPreferencias.GetController();
        }
        set
        {
            Globals.g_pPreferencias.SetController(value);
        }
    }
    /**
     * Gets/Sets the vibration setting
     */
    public static bool IsVibrationEnabled
    {
        get
        {
            return Globals.g_pPreferencias.GetVibration();
        }
        set
        {
            Globals.g_pPreferencias.SetVibration(value);
        }
    }
    /**
     * Gets/Sets the save reminder setting
     */
    public static bool IsSaveReminderEnabled
    {
        get
        {
            return Globals.g_pPreferencias.GetSaveReminder();
        }
        set
        {
            Globals.g_pPreferencias.SetSaveReminder(value);
        }
    }
    /**
     * Gets/Sets the master volume
     */
    public static float MasterVolume
    {
        get
        {
            return Globals.g_pPreferencias.GetVolumenGeneral();
        }
        set
        {
            Globals.g_pPreferencias.SetVolumenGeneral(value);
        }
    }
    /**
     * Gets/Sets the music volume
     */
    public static float MusicVolume
    {
        get
        {
            return Globals.g_pPreferencias.GetVolumenMusicaJuego();
        }
        set
        {
            Globals.g_pPreferencias.SetVolumenMusicaJuego(value);
        }
    }
    /**
     * Gets/Sets the sfx volume
     */
    public static float SfxVolume
    {
        get
        {
            return Globals.g_pPreferencias.GetVolumenEfectosJuego();
        }
        set
        {
            Globals.g_pPreferencias.SetVolumenEfectosJuego(value);
        }
    }
    /**
     * Gets/Sets the allies volume
     */
    public static float AlliesVolume
    {
        get
        {
            return Globals.g_pPreferencias.GetVolumenAllied();
        }
        set
        {
            Globals.g_pPreferencias.SetVolumenAllied(value);
        }
    }
    /**
     * Gets/Sets the briefing volume
     */
    public static float BriefingVolume
    {
        get
        {
            return Globals.g_pPreferencias.GetVolumenBriefing();
        }
        set
        {
            Globals.g_pPreferencias.SetVolumenBriefing(value);
        }
    }
    /**
     * Gets/Sets whether DisplaySubtitles or not
     */
    public static bool ShouldDisplaySubtitles
    {
        get
        {
            return Globals.g_pPreferencias.GetSubtitles();
        }
        set
        {
            Globals.g_pPreferencias.SetSubtitles(value);
        }
    }
    /**
     * Gets/Sets the screen width
     */
    public static int ScreenWidth
    {
        get
        {
            return Globals.g_pPreferencias.GetScreenWidth();
        }
        set
        {
            Globals.g_pPreferencias.SetScreenWidth(value);
        }
    }
    /**
     * Gets/Sets the screen height
     */
    public static int ScreenHeight
    {
        get
        {
            return Globals.g_pPreferencias.GetScreenHeight();
        }
        set
        {
            Globals.g_pPreferencias.SetScreenHeight(value);
        }
    }
    /**
     * Gets/Sets the quality level
     */
    public static int QualityLevel
    {
        get
        {
            return Globals.g_pPreferencias.GetQualityLevel();
        }
        set
        {
            Globals.g_pPreferencias.SetQualityLevel(value);
        }
    }
    /**
     * Gets/Sets whether anti-aliasing is on or not
     */
    public static bool IsAntiAliasEnabled
    {
        get
        {
            return Globals.g_pPreferencias.GetAntiAlias();
        }
        set
        {
            Globals.g_pPreferencias.SetAntiAlias(value);
        }
    }
    /**
     * Gets/Sets whether the game will run on fullscreen or windowed mode
     */
    public static bool IsFullscreen
    {
        get
        {
            return Globals.g_pPreferencias.GetFullscreen();
        }
        set
        {
            Globals.g_pPreferencias.SetFullscreen(value);
        }
    }
    /**
     * Gets/Sets the max frame rate
     */
    public static int RefreshRate
    {
        get
        {
            return Globals.g_pPreferencias.GetRefreshRate();
        }
        set
        {
            Globals.g_pPreferencias.SetRefreshRate(value);
        }
    }
    /**
     * Gets/Sets the text language ID
     */
    public static string TextLanguage
    {
        get
        {
            string language = Globals.g_pPreferencias.GetTextLanguage();
            // A null or empty stored value falls back to OriginalGame's default language. The
            // fallback is not saved, so the getter keeps returning it until a value is set.
            if (string.IsNullOrEmpty(language))
            {
                language = OriginalGame.Instance().getDefaultLanguage();
            }
            return language;
        }
        set
        {
            Globals.g_pPreferencias.SetTextLanguage(value);
        }
    }
    /**
     * Gets/Sets the audio language ID
     */
    public static string AudioLanguage
    {
        get
        {
            string language = Globals.g_pPreferencias.GetAudioLanguage();
            // Falls back to TextLanguage, which can itself fall back to the game default. With
            // neither language stored, both getters return the same default.
            if (string.IsNullOrEmpty(language))
            {
                language = TextLanguage;
            }
            return language;
        }
        set
        {
            Globals.g_pPreferencias.SetAudioLanguage(value);
        }
    }
    /**
     * Gets/Sets whether the player has rated the app
     */
    public static bool HasRatedApp
    {
        get
        {
            return Globals.g_pPreferencias.GetHasRatedApp();
        }
        set
        {
            Globals.g_pPreferencias.SetHasRatedApp(value);
        }
    }

    #endregion
}
