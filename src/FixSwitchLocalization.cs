/*
 * Calls Fix once, on the first Update, using bFixed so later frames skip it.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class FixSwitchLocalization : MonoBehaviour
{

    private bool bFixed = false;
    public void Awake()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        if(!bFixed)
        {
            bFixed = true;
            Fix();
        }
    }

    private void Fix()
    {
    }
}
