/*
 * Renders a trait's tooltip text as a bold localized name, an optional duration line and one line
 * per trait effect. Refresh is hooked to localization changes in Awake and to the dating debug
 * toggle in Start, and both hooks are removed in OnDestroy.
 */
using Kingdom.Run.Town;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
    public class TraitDescriptionDisplay : TraitDisplay
    {
        public static class Constants
        {
            public const string LockedDescriptionString = "???";
        }
        
        [SerializeField] 
        private TextMeshProUGUI descriptionText;
        
        public override void Refresh()
        {
            if (LinkedTrait == null)
            {
                return;
            }
            
            // Assigning rather than appending here rebuilds the text from scratch, so repeated
            // Refresh calls do not accumulate lines.
            descriptionText.text = "<b>" + Localizer.Get(LinkedTrait.NameLocaKey) + "</b>";
            // Permanent traits get no duration line, and neither do traits whose
            // CanDisplayDaysDuration was turned off, as ProcreateTraitEffect.Init does.
            if (!LinkedTrait.Permanent && LinkedTrait.CanDisplayDaysDuration)
            {
                descriptionText.text += "\n" + Localizer.Format("Service_Tooltip_Duration" , LinkedTrait.DaysDuration);
            }
            
            if (LinkedTrait.RefTraitEffects != null)
            {
                for (var i = 0; i < LinkedTrait.RefTraitEffects.Length; i++)
                {
                    // Each effect adds its FullEffectDescLocalised on its own line: its
                    // description followed by its styled value.
                    descriptionText.text += "\n" + LinkedTrait.RefTraitEffects[i].FullEffectDescLocalised;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged -= Refresh;
            }

            Localizer.onLocalize -= Refresh;
        }

        private void Awake()
        {
            // Subscribing in Awake rather than Start means a language change that happens before
            // Start still rebuilds the text.
            Localizer.onLocalize += Refresh;
        }

        private void Start()
        {
            TPSingleton<TownManager>.Instance.DatingOwner.OnShowDebugChanged += Refresh;
        }
    }
}
