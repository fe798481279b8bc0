using UnityEngine;

/// <summary>
/// Shows one icon at a time, starting with the first, and moves to the next on Z, wrapping to the
/// start.
/// </summary>
public class IconSwap : MonoBehaviour
{
    public GameObject[] iconArray;
    int index = 0;

    private void Awake()
    {
        foreach (GameObject icon in iconArray) //turns all icons off
        {
            icon.SetActive(false);
        }
        // An empty array throws here and again on each keypress.
        iconArray[index].SetActive(true); //turns first icon on
        Debug.Log("Icon array length: " + iconArray.Length.ToString());
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Z)) //Checks to see if Z is pressed, turns off current icon and turns the next icon in the array
        {
            iconArray[index].SetActive(false);
            index++;
            // Wraps past the last entry back to index 0.
            if (index == iconArray.Length)
                index = 0;
            iconArray[index].SetActive(true);

            Debug.Log("Index: " + index.ToString());
        }
    }
}
