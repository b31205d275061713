/*
 * Displays one target's group of effects: a title naming the target, and one row per effect that
 * has a description. The tooltip calls TryChangeEffects first, which stores the target and effects
 * and reports whether any effect is describable. Refresh then builds the title and fills a growing
 * pool of rows. For couple titles, the title lookup reads the CoupleId values written on the event
 * slots.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Localisation;
using Kingdom.Run.TownEvent.EventEffect;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Kingdom.Run.TownEvent.EventTooltip
{
    public class EventChoiceTooltipEffectGroup : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI effectsGroupTitle;
        
        [SerializeField] private List<EventChoiceTooltipEffect> eventChoiceTooltipEffects;
        [SerializeField] private EventChoiceTooltipEffect effectPrefab;
        [SerializeField] private RectTransform effectParent;

        [SerializeField] private Image effectBackground;
        [SerializeField] private Sprite[] effectBackgroundSprites;

        private TargetId linkedActor;
        private EventEffect.EventEffect[] linkedEffects;

        /// <summary>
        /// Set by TryChangeEffects; Refresh does nothing while it is false.
        /// </summary>
        private bool hasDisplayableEffects;
        
        public class Constants
        {
            public const string MissingActor = "<color=red>Missing Actor</color>";
        }

        public bool TryChangeEffects(TargetId newActor,EventEffect.EventEffect[] newEffects)
        {
            linkedActor = newActor;
            linkedEffects = newEffects;
            
            CheckDisplayableEffects();
            return hasDisplayableEffects;
        }
        
        public void Refresh()
        {
            if (linkedEffects == null || linkedEffects.Length == 0 || !hasDisplayableEffects )
                return;

            // A background sprite is picked at random on each refresh; the sprite array must be
            // non-empty.
            effectBackground.sprite = effectBackgroundSprites[Random.Range(0, effectBackgroundSprites.Length)];
            
            // Title
            RefreshText();

            // Check enough effect gameObject
            CheckEnoughEffect();

            // Fill and hide others
            int k = 0;
            // i walks the effects and k walks the rows, so describable effects fill rows from the
            // front. For example, effects [described, undescribed, described] use rows 0 and 1,
            // and the loop after this one hides row 2 onward.
            for (int i = 0; i < eventChoiceTooltipEffects.Count ; i++)
            {
                bool activeState = i < linkedEffects.Length && linkedEffects[i].HasDescription;
                if (activeState)
                {
                    eventChoiceTooltipEffects[k].gameObject.SetActive(true);
                    eventChoiceTooltipEffects[k].ChangeEffect(linkedEffects[i]);
                    eventChoiceTooltipEffects[k].Refresh();
                    k++;
                }
            }
            for (int i = k; i < eventChoiceTooltipEffects.Count; i++)
            {
                eventChoiceTooltipEffects[i].gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// A couple title uses the married couple owner's last name, or the villager's own last
        /// name without a family. The lookup takes the first couple-tagged slot with a villager.
        /// Other targets are looked up in the popup's current event slots by actor id.
        /// </summary>
        protected override void RefreshText()
        {
            if (linkedActor != TargetId.None)
            {
                EventSlot linkedSlot = null;

                if (linkedActor.ToString().Contains("Couple"))
                {
                    foreach (var slot in TPSingleton<UILinker>.Instance.EventPopup.EventContent.Event.Slots)
                    {
                        if (slot.Value.CoupleId == (CoupleId)linkedActor)
                        {
                            if (slot.Value.Villager != null)
                            {
                                effectsGroupTitle.text = Localizer.Format("EventTooltip_Couple", slot.Value.Villager.Family != null ? slot.Value.Villager.Family.MarriedCouple.Owner.Identity.LastName : slot.Value.Villager.Identity.LastName);
                                return;
                            }
                        }
                    }
                }
                
                // The name test uses the enum member's name, not its value.
                if (linkedActor.ToString().Contains("Social"))
                {
                    effectsGroupTitle.text = Localizer.Get("EventTooltip_Social");
                    return;
                }
                
                // Looks up the slot by actor id. A missing slot leaves the fallback title.
                if (TPSingleton<UILinker>.Instance.EventPopup.EventContent != null)
                    TPSingleton<UILinker>.Instance.EventPopup.EventContent.Event.Slots.TryGetValue((ActorId)linkedActor, out linkedSlot);

                // The red "Missing Actor" text is shown when no slot or villager is found,
                // including a couple with no tagged slot.
                effectsGroupTitle.text = Localizer.Format("EventTooltip_Actor", linkedSlot != null && linkedSlot.Villager != null ? linkedSlot.Villager.Identity.FullName : Constants.MissingActor);
            }
            else
            {
                effectsGroupTitle.text = Localizer.Get("EventTooltip_ActorNone");
            }
        }
        
        /// <summary>
        /// Stops at the first effect that has a description; a null or empty array leaves the flag
        /// false.
        /// </summary>
        private void CheckDisplayableEffects()
        {
            hasDisplayableEffects = false;
            if (linkedEffects != null && linkedEffects.Length != 0)
            {
                for (int i = 0; i < linkedEffects.Length; i++)
                {
                    if (linkedEffects[i].HasDescription)
                    {
                        hasDisplayableEffects = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Adds rows until there is one per linked effect. Extra rows are hidden by Refresh and
        /// never destroyed.
        /// </summary>
        private void CheckEnoughEffect()
        {
            if (linkedEffects == null || eventChoiceTooltipEffects.Count >= linkedEffects.Length)
                return;
            
            for (int i = eventChoiceTooltipEffects.Count; i < linkedEffects.Length; i++)
            {
                eventChoiceTooltipEffects.Add(Instantiate(effectPrefab, effectParent));
            }
        }
    }
}
