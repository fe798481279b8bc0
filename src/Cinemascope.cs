/*
 * Draws letterbox bars over the screen during briefing mode, together with a talking character
 * head and an optional full-screen bitmap overlay. Start stores the one live instance in a static
 * field, and until then the static helpers EnableCinemascope and SetBitmapOverlay do nothing while
 * IsEnabled returns false. Each frame Update forces the canvas alpha to 0 outside briefing mode
 * and resizes the bars to the current aspect ratio while they are visible. It also hides
 * everything while a video plays, and clears the shown face once the group is invisible.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Cinemascope : MonoBehaviour
{
    /// <summary>
    /// Fraction of the full bar height used when no overlay is shown: at 16:9 each bar is 1080 *
    /// 0.25 = 270 units tall.
    /// </summary>
    public float m_barSize = 0.25f;

    public CanvasGroup m_canvasGroup;
    public RectTransform m_topTransform;
    public RectTransform m_bottomTransform;
    public Image m_overlayImage;

    public HUD_BigCharacterHead m_characterHead;
    public GameObject BriefingText;
    /// <summary>
    /// IDS_INVALID means no head is shown; SelectCharacterFace compares against this so it does not
    /// reload the same model.
    /// </summary>
    private TIdSecuencia3D m_currentFaceId = TIdSecuencia3D.IDS_INVALID;

    private static Cinemascope s_instance;
    private bool m_isVideoPlaying;
    /// <summary>
    /// Captured in Awake, before any resize, so SetHeight always scales from the original position
    /// and never from an already adjusted one.
    /// </summary>
    private Vector3 m_startHeadPos;

    const float SCREEN_HEIGHT = 1080;

    /// <summary>
    /// Starts at 0; the bars and head are only touched when the computed height differs from this
    /// cached value.
    /// </summary>
    private float m_lastHeight;
    private bool m_overlayEnabled;

    void Awake()
    {
        m_startHeadPos = m_characterHead.transform.localPosition;
    }

    void Start()
    {
        s_instance = this;
        // Clears the overlay at startup so m_overlayEnabled is false and the overlay image is
        // hidden.
        EnableOverlay( null);
    }

    void OnDestroy()
    {
        // Only clears the static if it still points here, so a newer instance that replaced it
        // keeps its reference.
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    public void SetAlpha(float alpha)
    {
        if ( alpha != m_canvasGroup.alpha)
        {
            m_canvasGroup.alpha = alpha;
        }
    }
    public void Update()
    {
        // While the video flag is set the bars stay hidden; once the video ends the alpha goes
        // back to 1 in the same frame.
        if (m_isVideoPlaying)
        {
            m_isVideoPlaying = GameToUnity.IsPlayingVideo();
            SetAlpha(m_isVideoPlaying ? 0 : 1);
        }
        else
        {
            // Outside briefing mode the bars are forced hidden, so the branch below then clears
            // the face.
            if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_BRIEFING)
            {
                SetAlpha(0);
            }

            if (m_canvasGroup.alpha > 0)
            {
                SetHeight();
                // Only checked while visible, so a video that starts during a briefing switches to
                // the hidden branch on the next frame.
                m_isVideoPlaying = GameToUnity.IsPlayingVideo();
            }
            else
            {
                if (m_currentFaceId != TIdSecuencia3D.IDS_INVALID)
                {
                    SelectCharacterFace(TIdSecuencia3D.IDS_INVALID);
                }
            }
        }

    }

    public void SetHeight()
    {
        float screenRatio = (float)Screen.width / (float)Screen.height;
        // Height in a 1920-wide reference space: at 16:9 (ratio 1.778) this gives 1080, and at a
        // ratio of 2.333 about 823.
        float height1080 = 1920 / screenRatio;
        // With an overlay each bar spans the full height; without one, 823 * 0.25 gives bars of
        // about 206 at a ratio of 2.333.
        float height = m_overlayEnabled ? height1080 : height1080 * m_barSize;

        if (height != m_lastHeight)
        {
            m_lastHeight = height;
            m_topTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, height);
            m_bottomTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, height);

            Vector3 headPos = m_startHeadPos;
            // Scales the head's y inversely with the aspect ratio relative to 16:9: it is
            // unchanged at 16:9 and multiplied by about 0.76 at a ratio of 2.333.
            headPos.y = headPos.y / screenRatio * (16.0f / 9.0f);
            m_characterHead.transform.localPosition = headPos;


            // Very wide screens (ratio 2.3 or more) get a smaller head scale of 1.5 instead of 2.
            Vector3 scale = screenRatio >= 2.3f ? new Vector3( 1.5f, 1.5f, 1.5f) : new Vector3(2, 2, 2);
            m_characterHead.transform.localScale = scale;
        }
    }

    public void SelectCharacterFace(TIdSecuencia3D aFaceId)
    {
        // A repeated id is ignored, so Update can call this every frame without resetting the
        // model.
        if (aFaceId != m_currentFaceId)
        {
            m_currentFaceId = aFaceId;

            IdAliado.Val characterId = IdAliado.Val.ID_NULO;
            GameObject go = null;
            if (aFaceId != TIdSecuencia3D.IDS_INVALID)
            {
                characterId = TablaAnimsCarasInterfaz.GetCharacterIdFromFaceId(aFaceId);
                go = HUD_CharacterSelect.Instance().GetHeadPrefab(characterId);
            }

            m_characterHead.SetModel(go, characterId);
        }
    }

    public void FlushFaceAnims()
    {
        SelectCharacterFace(TIdSecuencia3D.IDS_INVALID);
    }


    void EnableOverlay( Texture2D aTexture)
    {
        // The flag is set even when m_overlayImage is null, so SetHeight still switches to
        // full-height bars on its next visible frame.
        m_overlayEnabled = aTexture != null;

        if (m_overlayImage != null )
        {
            if (m_overlayEnabled)
            {
                // Each call builds a new sprite covering the whole texture, with a centred pivot
                // and 100 pixels per unit.
                Sprite sprite = Sprite.Create(aTexture, new Rect(0.0f, 0.0f, aTexture.width, aTexture.height), new Vector2(0.5f, 0.5f), 100.0f);

                m_overlayImage.sprite = sprite;
                m_overlayImage.gameObject.SetActive(true);
            }
            else
            {

                m_overlayImage.gameObject.SetActive( false);
                m_overlayImage.sprite = null;
            }
        }
    }


    public static Cinemascope Instance()
    {
        return s_instance;
    }

    public static void EnableCinemascope( bool aSetting)
    {
        if ( s_instance != null)
        {
            s_instance.SetAlpha(aSetting ? 1 : 0);
        }
    }

    public static bool IsEnabled()
    {
        // Counts as enabled only while an instance exists and its canvas alpha is above zero.
        return s_instance != null && s_instance.m_canvasGroup.alpha > 0;
    }

    public static void SetBitmapOverlay( Texture2D aTexture)
    {
        if (s_instance != null)
        {
            s_instance.EnableOverlay(aTexture);
        }
    }


}
