using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Automatically scrolls contained objects to bring the currently selected object into view.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
[RequireComponent(typeof(CanvasGroup))]
public class ScrollSelected : MonoBehaviour
{
    public GameObject m_firstItem;

    /// <summary>
    /// The scrollrect we're manipulating
    /// </summary>
    private ScrollRect m_scrollRect;

    /// <summary>
    /// The cangroup containing the scroller - needed to disable clicks while scrolling
    /// </summary>
    private CanvasGroup m_canvas;

    /// <summary>
    /// The transform of the scroll window
    /// </summary>
    private RectTransform m_scrollWWindow;

    /// <summary>
    /// The transform of the scroll contents
    /// </summary>
    private RectTransform m_scrollContent;

    /// <summary>
    /// The item that was selected during the last update
    /// </summary>
    private GameObject m_currentSelected;

    /// <summary>
    /// The mouse position during the last update
    /// </summary>
    private Vector3 m_currentMousePos;

    void Start()
    {
        m_scrollRect = GetComponent<ScrollRect>();
        m_canvas = GetComponent<CanvasGroup>();
        m_scrollWWindow = m_scrollRect.GetComponent<RectTransform>();
        m_scrollContent = m_scrollRect.content;
    }

    void Update()
    {
        // Raycasts stay blocked after an automatic scroll until the mouse moves or the wheel
        // turns.
        if (!m_canvas.blocksRaycasts)
        {
            //scrolling was stopped by mouse movement or wheel scrolling
            if (Input.mousePosition != m_currentMousePos || Input.mouseScrollDelta.y != 0)
            {
                m_canvas.blocksRaycasts = true;
            }
        }

        //find out what's selected
        GameObject currentSelected = EventSystem.current.currentSelectedGameObject;

        //only handle stuff if there is a selected object, it's not the same as last time and it's a direct child of our content
        if (currentSelected && currentSelected != m_currentSelected && currentSelected.transform.parent == m_scrollRect.content.transform)
        {
            m_currentSelected = currentSelected;
            FitSelection();
        }
    }

    /// <summary>
    /// Force fit the current selection into view 
    /// </summary>
    public void FitSelection()
    {
        RectTransform currentSelected = m_currentSelected.GetComponent<RectTransform>();
        if (currentSelected)
        {
            // The first item snaps to the top.
            if (m_firstItem && m_currentSelected == m_firstItem)
            {
                m_scrollRect.verticalNormalizedPosition = 1f;
            }
            else
            {
                //calculate position of current selection in content space
                float selectedBottom = -currentSelected.anchoredPosition.y - (currentSelected.rect.height * (1f - currentSelected.pivot.y));
                float selectedTop = selectedBottom + currentSelected.rect.height;

                //top and bottom visible to the scroll window in content space
                float windowBottom = m_scrollContent.anchoredPosition.y;
                float windowTop = windowBottom + m_scrollWWindow.rect.height;

                //calculate how much they're offset, with bottom taking precedence
                float offset = selectedTop > windowTop ? selectedTop - windowTop : selectedBottom < windowBottom ? selectedBottom - windowBottom : 0;
                if (offset != 0)
                {
                    //apply our offset to the normalized position
                    m_scrollRect.verticalNormalizedPosition = m_scrollRect.verticalNormalizedPosition - offset / (m_scrollContent.rect.height - m_scrollWWindow.rect.height);
                }
            }

            m_currentMousePos = Input.mousePosition;
            // Stops clicks during the scroll so the pointer does not pick a different item.
            m_canvas.blocksRaycasts = false;
        }
    }
}
