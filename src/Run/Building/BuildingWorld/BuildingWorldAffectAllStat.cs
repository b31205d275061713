/*
 * Shows the short localized description of a building's all-stat passive effect and rewrites it
 * whenever that effect reports a change.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingPassive;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
    public class BuildingWorldAffectAllStat : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI affectAllStatText;

        public AffectAllStatsPassiveEffect AffectAllStatsPassiveEffect { get; private set; }
        
        /// <summary>
        /// Moves the change subscription from the old effect to the new one; passing the current
        /// effect does nothing, and null only unsubscribes. It does not redraw, so callers follow
        /// it with Refresh.
        /// </summary>
        public void ChangeEffect(AffectAllStatsPassiveEffect newEffect)
        {
            if (newEffect == AffectAllStatsPassiveEffect)
            {
                return;
            }

            if (AffectAllStatsPassiveEffect != null)
            {
                AffectAllStatsPassiveEffect.OnPassiveEffectChanged -= RefreshText;
            }

            if (newEffect != null)
            {
                newEffect.OnPassiveEffectChanged += RefreshText;
            }

            AffectAllStatsPassiveEffect = newEffect;
        }
        
        public void Refresh()
        {
            RefreshText();
        }

        protected override void RefreshText()
        {
            // With no effect, the text keeps whatever it last showed.
            if (AffectAllStatsPassiveEffect == null)
            {
                return;
            }
            
            affectAllStatText.text = AffectAllStatsPassiveEffect.ShortDescriptionLoca;
        }
    }
}
