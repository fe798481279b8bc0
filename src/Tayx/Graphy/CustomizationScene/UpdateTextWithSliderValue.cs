/*
 * Mirrors a slider's value in the Text on the same GameObject, updating it on every change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tayx.Graphy.CustomizationScene
{
    [RequireComponent(typeof(Text))]
    public class UpdateTextWithSliderValue : MonoBehaviour
    {
        [SerializeField]
        private Slider m_slider;

        private Text m_text;

        // ###########################################################################################
        // MONO BEHAVIOUR METHODS
        // ###########################################################################################

        /// <inheritdoc />
        private void Start()
        {
            // RequireComponent keeps a Text present, and it is fetched before the listener is
            // added, so it is set before any UpdateText call.
            m_text = GetComponent<Text>();
            m_slider.onValueChanged.AddListener(UpdateText);
        }

        // ###########################################################################################
        // PRIVATE METHODS
        // ###########################################################################################

        private void UpdateText(float value)
        {
            // Uses default float formatting under the current culture, so 0.5 may read as 0,5.
            m_text.text = value.ToString();
        }
    }
}
