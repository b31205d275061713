/*
 * Sets a TextMeshPro label's text and colour, the colour looked up by id in a serialized colour
 * dictionary.
 */
namespace Kingdom.Run.Misc
{
    using TMPro;
    using TPLib;
    using UnityEngine;
    using UnityEngine.UI;

    public class ColoredTextMeshProUGUI : MonoBehaviour
    {
        [SerializeField] private DataColorDictionary colorDictionary;
        [SerializeField] private TextMeshProUGUI label;

        /// <summary>
        /// A null argument skips that part, so passing only an id recolours the label without
        /// touching its text.
        /// </summary>
        public void UpdateAll(string text = null, string id = null)
        {
            if (text != null)
                UpdateText(text);

            if (id != null)
                UpdateColor(id);
        }

        public void UpdateColor(string id)
        {
            label.color = colorDictionary.GetColorById(id).Value;
        }

        public void UpdateText(string text)
        {
            label.text = text;
        }
    }
}
