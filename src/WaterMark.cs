/*
 * Each frame sets this object's CanvasGroup alpha to one minus m_fadeCanvas's alpha, so the two
 * cross-fade.
 */
using UnityEngine;

public class WaterMark : MonoBehaviour
{
    
    public CanvasGroup m_fadeCanvas;
    private CanvasGroup m_canvasGroup;
    
    void Start()
    {
        m_canvasGroup = gameObject.GetComponent<CanvasGroup>();
    }
    
    void Update()
    {
        m_canvasGroup.alpha = 1.0f - m_fadeCanvas.alpha;
    }
    
}
