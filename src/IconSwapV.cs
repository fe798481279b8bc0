/*
 * Shows one icon from iconArray at a time, starting with the first, and moves to the next on each
 * U key press, wrapping after the last.
 */
using UnityEngine;

public class IconSwapV : MonoBehaviour
{
    public GameObject[] iconArray;
    int index = 0;

    private void Awake()
    {
		// An empty array skips setup, and Update then returns early, so no index is read.
		if(iconArray.Length == 0)
			return;
        foreach (GameObject icon in iconArray)
        {
            icon.SetActive(false);
        }
        iconArray[index].SetActive(true);
        Debug.Log("Icon array length: " + iconArray.Length.ToString());
    }

    private void Update()
    {
		if (iconArray.Length == 0)
			return;
        if (Input.GetKeyDown(KeyCode.U))
        {
            iconArray[index].SetActive(false);
            index++;
            if (index == iconArray.Length)
                index = 0;
            iconArray[index].SetActive(true);

            Debug.Log("Index: " + index.ToString());
        }
    }
}
