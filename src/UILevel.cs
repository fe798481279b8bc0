/*
 * Plain data holder for one level's image, name and ID.
 */
using UnityEngine;
using TMPro;

public class UILevel : MonoBehaviour
{
    public Sprite m_levelImage;
    public string m_levelName;
    public int m_levelID;
}
