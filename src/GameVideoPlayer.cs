/*
 * Plays full-screen cutscene videos by game file name and keeps one persistent instance, which
 * callers reach through Instance(). Play maps the name to a VidoeLookup entry and silences game
 * audio. It then uses a clip assigned in the inspector or loads an addressable .mp4. SetClip sets
 * up far-plane rendering and language audio in SetCommon, and a coroutine starts playback once the
 * clip is prepared. m_playIsPending and m_stopIsPending cover the async gap, so IsPlaying is true
 * from the request onward and a load that finishes after Stop does not play. Listeners get
 * videoStarted, videoStopped and videoInterrupted events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

public class GameVideoPlayer : MonoBehaviour
{
    /// <summary>
    /// One audio track of a video; LanguageTrack compares its m_name with the language code,
    /// ignoring case.
    /// </summary>
    [System.Serializable]
    public class Track
    {
        public string m_name;
        public AudioClip m_audioClip;
    }

    /// <summary>
    /// Inspector entry that binds a game file name (m_gameName) to a directly assigned clip or to
    /// an addressable asset name, together with its language tracks.
    /// </summary>
    [System.Serializable]
    public class VidoeLookup
    {
        public string m_gameName;
        public string m_assetName;
        public VideoClip m_clip;
        public Track[] m_tracks;
        public string m_clipName = "";

        /// <summary>
        /// Returns the index of the first track whose name equals the code, ignoring case. It
        /// returns 0 for a match at index 0, for no match and for null tracks, and SetCommon treats
        /// 0 as no separate audio. For tracks named "en" and "fr" and the code "FR", the result is
        /// 1.
        /// </summary>
        public int LanguageTrack(string aLanguageCode)
        {
            if (m_tracks != null)
            {
                for (int i = 0; i < m_tracks.Length; i++)
                {
                    if (string.Compare(aLanguageCode, m_tracks[i].m_name, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }
    }

    public VidoeLookup[] m_videos;
    
    /// <summary>
    /// Set by the first Awake; later copies remove themselves, so every caller shares this one
    /// player.
    /// </summary>
    private static GameVideoPlayer s_instance;
    /// <summary>
    /// Read only when a clip is set up, so a change affects the next video and not one already
    /// playing.
    /// </summary>
    private static string s_languageCode = "";

    private string m_clipname;
    private VideoPlayer m_unityVideoComponent;
    private AudioSource m_unityAudioComponent;

    /// <summary>
    /// True from a play request until the VideoPlayer raises started, so IsPlaying also covers the
    /// load and prepare time.
    /// </summary>
    private bool m_playIsPending;
    /// <summary>
    /// Set by VideoPlayerStop and cleared only by the next play request; while it is set, SetClip
    /// and SetUrl halt the player instead of starting it.
    /// </summary>
    private bool m_stopIsPending;
    /// <summary>
    /// Incremented on each play request; a load callback applies its clip only if its captured id
    /// is still the latest.
    /// </summary>
    private int m_playRequestId;

    /// <summary>
    /// Fallback playing state that Play uses when nothing real started; Update counts m_pretendTime
    /// down from 1 second.
    /// </summary>
    private bool m_isPretendPlaying;
    private float m_pretendTime;

    public void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(this);
            VideoPlayerCreate();
        }
        else if (s_instance != this)
        {
            // A duplicate removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    public static GameVideoPlayer Instance()
    {
        return s_instance;
    }

    private VidoeLookup FindAssetName(string aGameFileName)
    {
        if (m_videos != null)
        {
            foreach (var vidoe in m_videos)
            {
                if (string.Compare(aGameFileName, vidoe.m_gameName, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return vidoe;
                }
            }
        }

        return null;
    }

    private void VideoPlayerCreate()
    {
        // Adds the VideoPlayer and AudioSource to this GameObject once. Code starts playback
        // rather than playOnAwake, and started and loopPointReached go to the handlers below.
        if (m_unityVideoComponent == null)
        {

            m_unityVideoComponent = gameObject.AddComponent<VideoPlayer>();
            m_unityAudioComponent = gameObject.AddComponent<AudioSource>();
            m_unityVideoComponent.playOnAwake = false;
            m_unityVideoComponent.aspectRatio = VideoAspectRatio.Stretch;
            m_unityVideoComponent.audioOutputMode = VideoAudioOutputMode.AudioSource;
            m_unityVideoComponent.started += VideoStartedEvent;
            m_unityVideoComponent.loopPointReached += VideoFinishedEvent;
        }
    }

    private void VideoPlayerPlay(VidoeLookup aVideo)
    {
        // Marks the play as pending and clears any earlier stop before loading, so IsPlaying is
        // true at once and an old stop no longer blocks SetClip.
        m_playIsPending = true;
        m_stopIsPending = false;
        m_playRequestId++;
        int requestId = m_playRequestId;

        // Silences all game audio channels before the video's own sound starts.
        OriginalGame.Instance().StopAllAudioChannels();

        if (aVideo.m_clip != null)
        {
            SetClip(aVideo, aVideo.m_clip);
            // The assigned clip is used once; later plays of this entry take the addressable path
            // below.
            aVideo.m_clip = null;
        }
        else
        {
            // The default key is the asset name under Assets/Video with an .mp4 extension. Names
            // starting with DATAL are remapped to short names: DATALEKA.pop and DATALKA.pop both
            // resolve to Assets/Video/KA.mp4. A DATAL name with no listed match keeps the default
            // key.
            string assetName = "Assets/Video/" + aVideo.m_assetName + ".mp4";
            if(aVideo.m_assetName.StartsWith("DATAL"))
            {
                if(aVideo.m_assetName == "DATALE00.pop")
                {
                    assetName = "Assets/Video/00.mp4";
                }
                if(aVideo.m_assetName == "DATALE01.pop")
                {
                    assetName = "Assets/Video/01.mp4";
                }

                if(aVideo.m_assetName == "DATALEKA.pop" || aVideo.m_assetName == "DATALKA.pop")
                {
                    assetName = "Assets/Video/KA.mp4";
                }
                if(aVideo.m_assetName == "DATALEKB.pop" || aVideo.m_assetName == "DATALKB.pop")
                {
                    assetName = "Assets/Video/KB.mp4";
                }
                
                if(aVideo.m_assetName == "DATALEKH.pop" || aVideo.m_assetName == "DATALKH.pop")
                {
                    assetName = "Assets/Video/KH.mp4";
                }
                
                if(aVideo.m_assetName == "DATALEKL.pop" || aVideo.m_assetName == "DATALKL.pop")
                {
                    assetName = "Assets/Video/KL.mp4";
                }
                
                if(aVideo.m_assetName == "DATALKLL.pop")
                {
                    assetName = "Assets/Video/KLL.mp4";
                }
                
                if(aVideo.m_assetName == "DATALEKN.pop" || aVideo.m_assetName == "DATALKN.pop")
                {
                    assetName = "Assets/Video/KN.mp4";
                }
                
                if(aVideo.m_assetName == "DATALEKS.pop" || aVideo.m_assetName == "DATALKS.pop")
                {
                    assetName = "Assets/Video/KS.mp4";
                }
                
                if(aVideo.m_assetName == "DATALEKT.pop" || aVideo.m_assetName == "DATALKT.pop")
                {
                    assetName = "Assets/Video/KT.mp4";
                }
                
                if(aVideo.m_assetName == "DATALEKU.pop" || aVideo.m_assetName == "DATALKU.pop")
                {
                    assetName = "Assets/Video/KU.mp4";
                }
                
                if(aVideo.m_assetName == "DATALEKW.pop" || aVideo.m_assetName == "DATALKW.pop")
                {
                    assetName = "Assets/Video/KW.mp4";
                }
                
                if(aVideo.m_assetName == "DATALEKY.pop" || aVideo.m_assetName == "DATALKY.pop")
                {
                    assetName = "Assets/Video/KY.mp4";
                }
                
                if(aVideo.m_assetName == "DATALEKZ.pop" || aVideo.m_assetName == "DATALKZ.pop")
                {
                    assetName = "Assets/Video/KZ.mp4";
                }
            }

            // The completion callback may run after Stop. SetClip checks m_stopIsPending so a late
            // load does not start playing, and a load superseded by a newer Play is not set.
            UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<VideoClip>(assetName).Completed += (op) =>
            {
                if (op.Result != null)
                {
                    // A load that finishes after a newer Play is not applied; request 3 completing
                    // when m_playRequestId is already 4 sets no clip.
                    if (requestId == m_playRequestId)
                    {
                        SetClip(aVideo, op.Result);
                    }
                    // The loaded asset is registered even when a newer request superseded it.
                    AddressablesLists.addAsset(op.Result);
                }
                else
                {
                    UnityEngine.Debug.LogError("Cannot load addressable: " + assetName);
                }
            };
        }
    }

    /// <summary>
    /// Halts the VideoPlayer, and the separate AudioSource when a language clip is loaded. It
    /// leaves flags and events untouched, so the stop, finish and cancelled-load paths can all use
    /// it.
    /// </summary>
    private void VideoPlayerStopCore()
    {
        if (m_unityVideoComponent != null)
        {
            m_unityVideoComponent.Stop();
        }

        if (m_unityAudioComponent && m_unityAudioComponent.clip != null)
        {
            m_unityAudioComponent.Stop();
        }
    }

    private void VideoPlayerStop()
    {
        // Acts only while a video is playing or pending, so a Stop with nothing running raises no
        // videoStopped.
        if (m_unityVideoComponent != null && VideoPlayerIsPlaying())
        {
            m_stopIsPending = true;
            m_playIsPending = false;

            VideoPlayerStopCore();

            // Clears the clip and calls the finish handler directly, so listeners get videoStopped
            // just as on a natural end.
            m_unityVideoComponent.clip = null;
            VideoFinishedEvent(m_unityVideoComponent);
        }
    }

    private bool VideoPlayerIsPlaying()
    {
        // A pending play counts as playing before the VideoPlayer reports isPlaying.
        return (m_unityVideoComponent != null && (m_unityVideoComponent.isPlaying || m_playIsPending));
    }


    private void SetCommon(VidoeLookup aVideo)
    {
        // Chooses audio routing from the tracks, then starts the prepare-and-play coroutine;
        // m_tracks must be non-null here because its Length is read.
        int numTracks = aVideo.m_tracks.Length;
        if (numTracks > 1)
        {
            // A result of 0 means the first track or no match; either way no separate clip is
            // used.
            int tracknum = aVideo.LanguageTrack(s_languageCode);

            if (tracknum > 0)
            {
                // Clears the VideoPlayer's target AudioSource for each track index, so the
                // AudioSource plays only the chosen clip, which PlayVideoCore starts.
                for (ushort i = 0; i < numTracks; i++)
                {
                    m_unityVideoComponent.SetTargetAudioSource(i, null);
                }

                if (aVideo.m_tracks[tracknum].m_audioClip != null)
                {
                    Debug.Log("[VIDEPOLAYER] Add audio: " + aVideo.m_tracks[tracknum].m_audioClip.name + " - Track index: " + tracknum + "(" + GameVideoPlayer.s_languageCode + ")");
                }

                m_unityVideoComponent.audioOutputMode = VideoAudioOutputMode.AudioSource;
                m_unityAudioComponent.clip = aVideo.m_tracks[tracknum].m_audioClip;
                m_unityAudioComponent.playOnAwake = false;
                m_unityAudioComponent.loop = false;
            }
            else
            {
                m_unityAudioComponent.clip = null;
                m_unityVideoComponent.audioOutputMode = VideoAudioOutputMode.AudioSource;
            }
        }
        else
        {
            m_unityAudioComponent.clip = null;
            // With zero or one track, the video's audio goes only to the API and not to the
            // AudioSource.
            m_unityVideoComponent.audioOutputMode = VideoAudioOutputMode.APIOnly;
        }
        

        StartCoroutine(playAfterPrepared());
    }

    private void SetClip(VidoeLookup aVideo, VideoClip aClip)
    {
        // A stop that arrives while the clip is loading wins: the player is halted instead of
        // started.
        if (!m_stopIsPending)
        {
            m_unityVideoComponent.clip = aClip;
            m_unityVideoComponent.source = VideoSource.VideoClip;
            m_unityVideoComponent.targetCamera = Camera.main;
            m_unityVideoComponent.renderMode = VideoRenderMode.CameraFarPlane;
            SetCommon(aVideo);
        }
        else
        {
            VideoPlayerStopCore();
        }
    }

    /// <summary>
    /// Same gating as SetClip, but the player takes its video from a URL.
    /// </summary>
    private void SetUrl(VidoeLookup aVideo, string url)
    {
        if (!m_stopIsPending)
        {
            Debug.Log("[VIDEOPLAYER] Play video from url: " + url);
            m_unityVideoComponent.source = VideoSource.Url;
            m_unityVideoComponent.url = url;
            m_unityVideoComponent.targetCamera = Camera.main;
            m_unityVideoComponent.renderMode = VideoRenderMode.CameraFarPlane;
            SetCommon(aVideo);
        }
        else
        {
            VideoPlayerStopCore();
        }
    }

    private void PlayVideoCore()
    {
        m_unityVideoComponent.aspectRatio = VideoAspectRatio.Stretch;
        m_unityVideoComponent.Play();
        // The separate language audio starts together with the video; with no clip set, sound
        // comes only from the video's own routing.
        if (m_unityAudioComponent && m_unityAudioComponent.clip != null)
        {
            m_unityAudioComponent.Play();
        }
    }

    /// <summary>
    /// Polls isPrepared once per frame after Prepare, then plays.
    /// </summary>
    private IEnumerator playAfterPrepared()
    {
        m_unityVideoComponent.Prepare();
        while (!m_unityVideoComponent.isPrepared)
        {
            yield return null;
        }
        PlayVideoCore();
    }

    public delegate void VideoPlayerEventHandler(GameVideoPlayer sender);
    public event VideoPlayerEventHandler videoStarted;
    public event VideoPlayerEventHandler videoStopped;

    private void VideoStartedEvent(VideoPlayer aPlayer)
    {
        // Playback has really begun, so pending is cleared and IsPlaying now follows isPlaying.
        m_playIsPending = false;
        videoStarted?.Invoke(this);
    }

    private void VideoFinishedEvent(VideoPlayer aPlayer)
    {
        // Runs on loopPointReached and is also called directly by VideoPlayerStop.
        VideoPlayerStopCore();
        videoStopped?.Invoke(this);
    }

    public void Play(string aFilename)
    {
        // Stops any current or pretend video first, which raises videoStopped if a video was
        // playing.
        Stop();

        // An unknown name plays nothing and falls through to the pretend timer below.
        VidoeLookup video = FindAssetName(aFilename);
        if (video != null)
        {
            VideoPlayerPlay(video);
        }

        // When there's no video to play, start a fake one for 1 second, so some game logic goes so far as
        // so as to give the impression that something is played. Without it, we might see zooms or other
        // visual effects stop immediately if they are stopped when the video stops.
        if (!IsPlaying())
        {
            m_isPretendPlaying = true;
            m_pretendTime = 1.0f;
        }
    }

    public void Stop()
    {
        m_isPretendPlaying = false;
        VideoPlayerStop();
    }

    public bool IsPlaying()
    {
        // True for a real video, a pending load or the pretend timer.
        return VideoPlayerIsPlaying() || m_isPretendPlaying;
    }

    public static void SetLanguageCode(string aLanguageCode)
    {
        s_languageCode = aLanguageCode;
    }

    public event VideoPlayerEventHandler videoInterrupted;

    private void Update()
    {
        if (m_isPretendPlaying)
        {
            // Pretend playback ends through Stop once about 1 second of frame time has passed;
            // Stop clears the flag.
            m_pretendTime -= Time.deltaTime;
            if (m_pretendTime <= 0.0f)
            {
                Stop();
            }
        }
        else if (VideoPlayerIsPlaying())
        {
            if (CommonPersistent.isPublicBeta && IssueReportUI.isCurrentlyOpen)
            {
                // Don't stop the video if a feedback popup is open
            }
            else if (Input.GetMouseButtonDown(0) ||
                     Input.GetMouseButtonDown(1) ||
                     Input.GetKeyDown(KeyCode.Escape) ||
                     InputManager.GetButtonDown(InputManager.InputAction.ButtonA) ||
                     InputManager.GetButtonDown(InputManager.InputAction.Start))
            {
                // Only the event is raised; the video keeps playing until a listener calls Stop.
                videoInterrupted?.Invoke(this);
            }
        }
    }

    private void OnDestroy()
    {
    }
}
