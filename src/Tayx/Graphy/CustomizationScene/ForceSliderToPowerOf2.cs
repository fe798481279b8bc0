/*
 * Snaps a UI slider to the nearest listed power of two each time its value changes, by registering
 * a listener in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tayx.Graphy.CustomizationScene
{
    public class ForceSliderToPowerOf2 : MonoBehaviour
    {
        [SerializeField]
        private Slider m_slider;

        private Text m_text;

        /// <summary>
        /// Kept in ascending order; on a tie the strict comparison below keeps the earlier, smaller
        /// entry, so 384 snaps to 256.
        /// </summary>
        private int[] m_powerOf2Values =
            {
                128,
                256, 
                512,
                1024,
                2048,
                4096,
                8192
            };

        // ###########################################################################################
        // MONO BEHAVIOUR METHODS
        // ###########################################################################################

        /// <inheritdoc />
        private void Start()
        {
            m_slider.onValueChanged.AddListener(UpdateValue);
        }

        // ###########################################################################################
        // PRIVATE METHODS
        // ###########################################################################################

        private void UpdateValue(float value)
        {
            int closestPowerIndex = 0;
            int closestDifference = 100000;

            for (int i = 0; i < m_powerOf2Values.Length; i++)
            {
                // The float is truncated first; for 700 the differences are 572, 444, 188, 324 and
                // larger, so 512 wins.
                int wisePowerDifference = Mathf.Abs((int) value - m_powerOf2Values[i]);
                if (wisePowerDifference < closestDifference)
                {
                    closestDifference = wisePowerDifference;
                    closestPowerIndex = i;
                }
            }

            // Writing the slider fires onValueChanged again, but the snapped value maps to itself,
            // so the second call changes nothing further.
            m_slider.value = m_powerOf2Values[closestPowerIndex];
        }
    }

}
