/*
 * Shows one effect's localized description in a text field. Refresh and RefreshText both skip when
 * no effect is linked, and ChangeEffect ignores the effect that is already linked.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.TownEvent.EventEffect;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventTooltip
{
    public class EventChoiceTooltipEffect : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI effectDescription;
        
        private EventEffect.EventEffect linkedEffect;

        public void ChangeEffect(EventEffect.EventEffect eventEffect)
        {
            if (eventEffect == linkedEffect)
                return;
            
            linkedEffect = eventEffect;
        }

        public void Refresh()
        {
            if (linkedEffect == null)
                return;

            RefreshText();
        }
        
        protected override void RefreshText()
        {
            if (linkedEffect == null)
                return;
            
            // Reads the effect's localized description at refresh time, so the text follows the
            // current language.
            effectDescription.text = linkedEffect.DescriptionLoca;
        }
    }
}
