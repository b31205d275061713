/*
 * Writes a slider's value into a TextMeshPro label, rounded to an integer and inserted as argument
 * {0} of stringToFormat.
 */
using TMPro;
using UnityEngine;

namespace Kingdom.Application.Generic
{
    public class SliderAdaptText : MonoBehaviour
    {
        [SerializeField] TMP_Text sliderValueText = null;
        [SerializeField] string stringToFormat = null;

        public void AdaptText(float value)
        {
            // Mathf.RoundToInt rounds halves to the nearest even integer, so 2.5 shows as 2 and
            // 3.5 as 4.
            sliderValueText.text = string.Format(stringToFormat, Mathf.RoundToInt(value));
        }
    }
}
