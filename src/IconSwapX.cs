/*
 * Shows one icon from iconArray at a time, starting with the first, and moves to the next on each
 * O key press, wrapping after the last.
 */
using UnityEngine;

public class IconSwapX : MonoBehaviour
{
    public GameObject[] iconArray;
    int index = 0;

    private void Awake()
    {
        foreach (GameObject icon in iconArray)
        {
            icon.SetActive(false);
        }
        iconArray[index].SetActive(true);
        Debug.Log("Icon array length: " + iconArray.Length.ToString());
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.O))
        {
            iconArray[index].SetActive(false);
            index++;
            // With three icons, index 2 steps to 3 and wraps back to 0.
            if (index == iconArray.Length)
                index = 0;
            iconArray[index].SetActive(true);

            Debug.Log("Index: " + index.ToString());
        }
    }
}
