using UnityEngine;

public class NXProfiler : MonoBehaviour
{
    void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
