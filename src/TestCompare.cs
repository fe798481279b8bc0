/*
 * Lets two model pairs be viewed in turn. The old and new soldier start visible with the camera
 * focused on the new soldier, and each release of the Return key switches between the soldier pair
 * and the commando pair. The camera focus is set once in Start and does not follow the switch.
 */
using UnityEngine;

public class TestCompare : MonoBehaviour
{
    public GameObject old_german_solider;
    public GameObject new_german_solider;
    public GameObject old_commando;
    public GameObject new_commando;

    int modelSet;

    // Start is called before the first frame update
    void Start()
    {
        MapCamera.Instance().SetFocusObject(new_german_solider);
        old_german_solider.SetActive(true);
        new_german_solider.SetActive(true);
        old_commando.SetActive(false);
        new_commando.SetActive(false);
        modelSet = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Return))
        {
            modelSet++;
            // modelSet only holds 0 or 1, so each Return press alternates the pairs.
            if (modelSet > 1)
            {
                modelSet = 0;
            }

            switch (modelSet)
            {
                case 0:
                    old_german_solider.SetActive(true);
                    new_german_solider.SetActive(true);
                    old_commando.SetActive(false);
                    new_commando.SetActive(false);
                    break;

                case 1:
                    old_german_solider.SetActive(false);
                    new_german_solider.SetActive(false);
                    old_commando.SetActive(true);
                    new_commando.SetActive(true);
                    break;
            }
        }
    }
}
