/*
 * Plays one Animator state by name, optionally after a start delay, and then again every
 * m_repeatTime seconds. m_currentTime runs negative during the delay and counts up to zero, where
 * the state restarts from time 0. After that it counts to m_repeatTime, and subtracting rather
 * than zeroing keeps the leftover time.
 */
using UnityEngine;

public class TestAnimation : MonoBehaviour
{
    public string m_animationName;
    public float m_repeatTime;
    public float m_delay;
    public float m_playbackSpeed;
    Animator m_animator;
    float m_currentTime;

    void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (m_delay > 0.0f)
        {
            m_currentTime = -m_delay;
        }
        else if (m_animator && !string.IsNullOrEmpty(m_animationName))
        {
            m_animator.Play(m_animationName);
        }
        // A zero m_playbackSpeed leaves the Animator's own speed unchanged.
        if (m_animator && m_playbackSpeed != 0.0f)
        {
            m_animator.speed = m_playbackSpeed;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_currentTime < 0.0f)
        {
            m_currentTime += Time.deltaTime;
            if (m_currentTime >= 0.0f)
            {
                m_animator.Play(m_animationName, 0, 0);
            }
        }
        else if (m_repeatTime > 0.0f)
        {
            m_currentTime += Time.deltaTime;
            if (m_currentTime >= m_repeatTime)
            {
                // Example: with m_repeatTime 2 and m_currentTime 2.03, the next cycle starts at
                // 0.03.
                m_currentTime -= m_repeatTime;
                m_animator.Play(m_animationName, 0, 0);
            }
        }
    }
}
