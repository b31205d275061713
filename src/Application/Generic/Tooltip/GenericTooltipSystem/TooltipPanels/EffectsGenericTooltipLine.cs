/*
 * A single effect line in a tooltip; SetText writes the given string straight into its label.
 */
using TMPro;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipPanels
{
    public class EffectsGenericTooltipLine : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI label;

        public void SetText(string text)
        {
            label.text = text;
        }
        
    }
}
