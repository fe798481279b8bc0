/*
 * Spins and fills a circular save indicator while enabled: a 0-to-1 value ping-pongs over one
 * second with easeInOutCirc and is cancelled on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ConsoleSaveIndicator : MonoBehaviour
{
    public Image circleImage;
    public Image saveIcon;

    private void OnEnable()
    {
        this.gameObject.transform.localRotation = Quaternion.identity;
        LeanTween.cancel(this.gameObject);
        LeanTween.value(this.gameObject, 0f, 1f, 1f).setEase(LeanTweenType.easeInOutCirc).setOnUpdate(value => {
            // Each update turns the object 180 × value × deltaTime degrees about z and sets the
            // fill to the value. The fill direction becomes clockwise at exactly 0 and
            // counterclockwise at exactly 1.
            this.gameObject.transform.Rotate(Vector3.forward, 180 * value * Time.deltaTime);
            circleImage.fillAmount = value;
            if (value == 0)
            {
                circleImage.fillClockwise = true;
            }
            if(value == 1)
            {
                circleImage.fillClockwise = false;
            }
        }).setLoopPingPong();
    }

    private void OnDisable()
    {
        LeanTween.cancel(this.gameObject);
    }
}
