/*
 * Keeps one persistent object across scene loads. The first Awake claims the static instance,
 * marks it to survive loads, sets a 60 fps target, quality level 0 and no screen sleep, and builds
 * the number string cache. Any later copy destroys its own GameObject before doing any setup. The
 * static build flags read VersionString.BUILD_TYPE, not the m_buildType field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CommonPersistent : MonoBehaviour
{
    public enum BuildType
    {
        DEVELOPMENT,
        PublicBeta,
        Release,
        Submission
    }

    private static CommonPersistent s_instance;

    public string    m_version;

    public BuildType m_buildType;

    public static CommonPersistent Instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Returns the same field as Instance; both are null before the first Awake runs.
    /// </summary>
    public static CommonPersistent InstanceAllowNull()
    {
        return s_instance;
    }

    void Awake()
    {
        if ( s_instance )
        {
            // Destroying the duplicate's whole GameObject keeps a copy from a reloaded scene from
            // repeating the setup.
            Destroy( gameObject );
            return;
        }

        s_instance = this;

        DontDestroyOnLoad( this );

        Application.targetFrameRate = 60;
        QualitySettings.SetQualityLevel( 0 ); // everything off
        Screen.sleepTimeout = -1; // never sleep

        NumberStringCache.makeNumbers();
    }

    static public string versionString
    {
        get 
        {
            return VersionString.VERSION;
        }
    }

    static public bool isPublicBeta
    {
        get { return VersionString.BUILD_TYPE == BuildType.PublicBeta; }
    }

    static public bool isRelease
    {
        get { return VersionString.BUILD_TYPE == BuildType.Release; }
    }

    static public bool isDevelopment
    {
        get { return VersionString.BUILD_TYPE == BuildType.DEVELOPMENT; }
    }

    /// <summary>
    /// Allowed only in DEVELOPMENT builds, the same test as isDevelopment.
    /// </summary>
    static public bool allowEasyPeasy
    {
        get { return VersionString.BUILD_TYPE == BuildType.DEVELOPMENT; }
    }
}
