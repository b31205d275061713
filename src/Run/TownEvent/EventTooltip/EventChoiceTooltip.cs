/*
 * Builds the tooltip for one event choice. SetContent only stores the choice; RefreshContent does
 * the work. RefreshContent buckets the choice's effects by target (town-wide None, Social, a
 * married couple, or a single actor). It orders those buckets with ReorderTargets and fills a
 * growing pool of effect group widgets, one per bucket. Finally, it assembles the sub-event
 * influence text from profiling, condition and connection checks. Couple grouping writes CoupleId
 * onto the event slots. ReorderTargets and the effect groups' titles read that value back, so the
 * slots must be processed in this order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Localisation;
using Kingdom.Run.TownEvent.EventEffect;
using Kingdom.Run.TownEvent.EventSound;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Profiling;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ScrollRect = UnityEngine.UI.ScrollRect;

namespace Kingdom.Run.TownEvent.EventTooltip
{
    public class EventChoiceTooltip : TooltipBase
    {
        /// <summary>
        /// Pool of group widgets, kept in display order. It only grows, through
        /// CheckEnoughEffectGroups; unused entries are deactivated rather than destroyed.
        /// </summary>
        [SerializeField] private List<EventChoiceTooltipEffectGroup> effectGroups;
        [SerializeField] private EventChoiceTooltipEffectGroup effectGroupPrefab;
        [SerializeField] private RectTransform effectGroupParent;
        [SerializeField] private GameObject subEventFeedback;
        
        [SerializeField] private Scrollbar scrollBar;
        [SerializeField] private ScrollRect scrollRect;

        [SerializeField] private AdaptablePreferredHeight adaptablePreferredHeight;
        [SerializeField] private VerticalLayoutGroup verticalLayoutGroup;

        [SerializeField] private RectTransform rectTransformContent;
        [SerializeField] private RectTransform rectTransformViewPort;
        
        /// <summary>
        /// Offset added to the couple owner's actor id to form the couple's TargetId. For example,
        /// an owner with ActorId value 2 and the default gap 5 gives TargetId value 7, which is
        /// also cast to CoupleId.
        /// </summary>
        [SerializeField] private int gapActorCoupleIndex = 5;
        
        private EventChoice currentChoice;
        
        [SerializeField] private TextMeshProUGUI labelSubCheck;
        
        /// <summary>
        /// Null when the follow element is not directed; the displayer calls it with a
        /// null-conditional.
        /// </summary>
        public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;

        public ScrollRect ScrollRect => scrollRect;
        
        /// <summary>
        /// Written by EventChoiceTooltipDisplayer before the tooltip is displayed.
        /// </summary>
        public Direction BackgroundArrowDirection
        {
            get;
            set;
        }

        public void SetContent(EventChoice newChoice)
        {
            // Reference comparison; passing the same choice again changes nothing.
            if (newChoice == currentChoice)
                return;

            currentChoice = newChoice;
        }

        protected override bool CanBeDisplayed()
        {
            // Shows the tooltip if the choice has effects, or has sub-events that ask for
            // feedback. `&&` binds tighter than `||`, so the sub-event pair is evaluated as one
            // term.
            return currentChoice != null && (currentChoice.HasEffects || currentChoice.HasSubEvents && currentChoice.ShouldShowSubEventFeedback);
        }
        
        protected override void RefreshContent()
        {
            if (currentChoice == null)
                return;
            
            // One list per target, in the order the effects appear in the choice; the later
            // reorder only moves whole groups.
            Dictionary<TargetId, List<EventEffect.EventEffect>> effectsOrderedByTarget = new Dictionary<TargetId, List<EventEffect.EventEffect>>();
            for (int i = 0; i < currentChoice.ChoiceEffects.Length; i++)
            {
                // Effects that fall through every case, or General effects that are not
                // actor-targeted, are grouped under None, the town-wide group.
                TargetId target = TargetId.None;
                
                // Get effect category and stockage
                switch (currentChoice.ChoiceEffects[i].TooltipCategory)
                {
                    case EventTooltipCategory.General:
                        
                        // Casting ActorId to TargetId relies on the two enums sharing numeric
                        // values for actors.
                        ActorTargetEventEffect actorTargetEventEffect = currentChoice.ChoiceEffects[i] as ActorTargetEventEffect;
                        if (actorTargetEventEffect != null)
                            target = (TargetId)(actorTargetEventEffect).ActorTargetId;

                        break;
                    case EventTooltipCategory.Social:
                        target = TargetId.Social;
                        break;
                    case EventTooltipCategory.Couple:
                        
                        ActorTargetEventEffect coupleTargetEventEffect = currentChoice.ChoiceEffects[i] as ActorTargetEventEffect;
                        if (coupleTargetEventEffect != null)
                        {
                            // Finds the slot playing the effect's target actor. The outer break
                            // then stops after the first matching slot.
                            foreach (var slot in currentChoice.Event.Slots)
                            {
                                if (slot.Value.ActorId == coupleTargetEventEffect.ActorTargetId)
                                {
                                    // Looks for the actor's spouse among the other slots. Either
                                    // way round, the couple id is always based on the owner's
                                    // actor id, so both spouses get the same id. If no spouse is
                                    // in the event, target stays None.
                                    foreach (var otherSlot in currentChoice.Event.Slots)
                                    {
                                        // To prevent issue if their are two marriage
                                        // Consider the bride the owner
                                        if (slot.Value.Villager.Family?.MarriedCouple.Owner == slot.Value.Villager)
                                        {
                                            // Check if it is his slot partner
                                            if (slot.Value.Villager.Family?.MarriedCouple.Partner == otherSlot.Value.Villager)
                                            {
                                                // Here the current slot is the owner, so its own
                                                // actor id is the base.
                                                target = (TargetId)((int)slot.Value.ActorId + gapActorCoupleIndex);
                                                // Both slots are tagged so that ReorderTargets and
                                                // the group title can find the couple's members.
                                                slot.Value.CoupleId = (CoupleId)target;
                                                otherSlot.Value.CoupleId = (CoupleId)target;
                                                break;
                                            }
                                        }

                                        // Consider the groom the owner
                                        if (slot.Value.Villager.Family?.MarriedCouple.Partner == slot.Value.Villager)
                                        {
                                            // Check if it is his slot partner
                                            if (slot.Value.Villager.Family?.MarriedCouple.Owner == otherSlot.Value.Villager)
                                            {
                                                // Here the current slot is the partner, so the other
                                                // slot, the owner, supplies the base actor id.
                                                target = (TargetId)((int)otherSlot.Value.ActorId + gapActorCoupleIndex);
                                                slot.Value.CoupleId = (CoupleId)target;
                                                otherSlot.Value.CoupleId = (CoupleId)target;
                                                break;
                                            }
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                        break;
                }

                // The first effect for a target creates its list.
                if (!effectsOrderedByTarget.ContainsKey(target))
                    effectsOrderedByTarget.Add(target, new List<EventEffect.EventEffect>());
                
                effectsOrderedByTarget[target].Add(currentChoice.ChoiceEffects[i]);
            }

            // Order targets
            List<TargetId> targets = new List<TargetId>(effectsOrderedByTarget.Keys);
            // The dictionary's key order is not meaningful, so the display order comes entirely
            // from ReorderTargets.
            targets = ReorderTargets(targets,effectsOrderedByTarget);
            
            // Effect group displayer
            CheckEnoughEffectGroups(targets.Count);
            // A widget index follows the ordered target index. A widget whose group has no
            // describable effect is hidden, which can leave a gap in the pool.
            for (int i = 0; i < effectGroups.Count; i++)
            {
                effectGroups[i].gameObject.SetActive(i < targets.Count);
                
                if (i < targets.Count)
                {
                    if (effectGroups[i].TryChangeEffects(targets[i], effectsOrderedByTarget[targets[i]].ToArray()))
                    {
                        effectGroups[i].Refresh();
                    }
                    else
                    {
                        effectGroups[i].gameObject.SetActive(false);
                    }
                }
            }

            // Sub Check content
            RefreshContentSubEvent();

            // Forces layout sizes to update now, after widgets were toggled, so the tooltip is
            // measured with its new content in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(tooltipPanel);
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransformContent);
        }

        /// <summary>
        /// Collects influence text from every sub-event into one label. Each appended piece is
        /// separated from the previous one by a blank line, and only when the builder already has
        /// content, so there is no leading gap.
        /// </summary>
        private void RefreshContentSubEvent()
        {
            // Hidden first, so a choice without sub-event text does not keep a previous choice's
            // label.
            labelSubCheck.gameObject.SetActive(false);
            if (currentChoice.HasSubEvents && currentChoice.ChoiceSubEvents is { Length: > 0 })
            {
                StringBuilder builder = new StringBuilder();

                foreach (var eventContent in currentChoice.ChoiceSubEvents)
                {
                    GetContentSubEventProfiling(eventContent, ref builder);
                    GetContentSubEventCondition(eventContent, ref builder);
                    GetContentSubEventConnection(eventContent, ref builder);
                }
                
                if (builder.Length != 0)
                {
                    labelSubCheck.gameObject.SetActive(true);
                    labelSubCheck.text = builder.ToString();
                    // Moved after the effect groups so the influence text is shown at the bottom.
                    labelSubCheck.transform.SetAsLastSibling();
                }
            }
            
            // The generic sub-event feedback is shown only when the choice has no effects at all;
            // it is placed first among the siblings.
            if (currentChoice.HasSubEvents && currentChoice.ShouldShowSubEventFeedback && currentChoice.ChoiceEffects.Length == 0)
            {
                subEventFeedback.SetActive(true);
                subEventFeedback.transform.SetAsFirstSibling();
            }
            else
            {
                subEventFeedback.SetActive(false);
            }
        }

        /// <summary>
        /// Each actor profile is resolved to the villager in that actor's slot, and actors not cast
        /// in this event are skipped. And-groups and Or-groups are expanded into their member
        /// profilings. Each non-empty text becomes "influenced by &lt;first name&gt;" followed by
        /// that text.
        /// </summary>
        private void GetContentSubEventProfiling(EventContent subEvent, ref StringBuilder stringBuilder)
        {
            if (subEvent.SubCheck == null)
                return;

            if (subEvent.SubCheck.SubEventProfiling == null)
                return;

            if (subEvent.SubCheck.SubEventProfiling.ActorProfiles == null)
                return;

            foreach (var actorProfile in subEvent.SubCheck.SubEventProfiling.ActorProfiles)
            {
                Villager.Villager villager = GetVillagerWithActorId(currentChoice, actorProfile.ActorId);
                
                // Check null refr
                if (villager == null)
                    continue;
            
                if (actorProfile.Profiling is GroupAndProfiling)
                {
                    foreach (var profiling in (actorProfile.Profiling as GroupAndProfiling).Profilings)
                    {
                        if (profiling.GetLocalizedTextForEventTooltip(villager) != string.Empty)
                        {
                            if (stringBuilder.Length != 0)
                                stringBuilder.AppendLine().AppendLine();
                            stringBuilder.AppendFormat(Localizer.Get("EventTooltip_InfluencedByVillager"), villager.Identity.FirstName);
                            stringBuilder.AppendSpace();
                            stringBuilder.Append(profiling.GetLocalizedTextForEventTooltip(villager));
                        }
                    }
                }
                else if (actorProfile.Profiling is GroupOrProfiling)
                {
                    foreach (var profiling in (actorProfile.Profiling as GroupOrProfiling).Profilings)
                    {
                        if (profiling.GetLocalizedTextForEventTooltip(villager) != string.Empty)
                        {
                            if (stringBuilder.Length != 0)
                                stringBuilder.AppendLine().AppendLine();
                            stringBuilder.AppendFormat(Localizer.Get("EventTooltip_InfluencedByVillager"), villager.Identity.FirstName);
                            stringBuilder.AppendSpace();
                            stringBuilder.Append(profiling.GetLocalizedTextForEventTooltip(villager));
                        }
                    }
                }
                else
                {
                    if (actorProfile.Profiling.GetLocalizedTextForEventTooltip(villager) != string.Empty)
                    {
                        if (stringBuilder.Length != 0)
                            stringBuilder.AppendLine().AppendLine();
                        stringBuilder.AppendFormat(Localizer.Get("EventTooltip_InfluencedByVillager"), villager.Identity.FirstName);
                        stringBuilder.AppendSpace();
                        stringBuilder.Append(actorProfile.Profiling.GetLocalizedTextForEventTooltip(villager));
                    }
                }
            }
        }
        
        /// <summary>
        /// Conditions are not tied to a villager, so the prefix is the plain "influenced by" string
        /// with no name.
        /// </summary>
        private void GetContentSubEventCondition(EventContent subEvent, ref StringBuilder stringBuilder)
        {
            if (subEvent.SubCheck == null)
                return;
            
            if (subEvent.SubCheck.SubEventConditions == null)
                return;
            
            if (subEvent.SubCheck.SubEventConditions.Conditions == null)
                return;

            foreach (var condition in subEvent.SubCheck.SubEventConditions.Conditions)
            {
                if (condition.GetLocalizedTextForEventTooltip() != string.Empty)
                {
                    if (stringBuilder.Length != 0)
                        stringBuilder.AppendLine().AppendLine();
                    stringBuilder.Append(Localizer.Get("EventTooltip_InfluencedBy")).AppendSpace().Append(condition.GetLocalizedTextForEventTooltip());
                }
            }
        }
        
        /// <summary>
        /// Both ends of each connection must be cast in the event. The prefix names the connecting
        /// actor, while the connection text is built for the target.
        /// </summary>
        private void GetContentSubEventConnection(EventContent subEvent, ref StringBuilder stringBuilder)
        {
            if (subEvent.SubCheck == null)
                return;
            
            if (subEvent.SubCheck.SubEventConnections == null)
                return;
            
            if (subEvent.SubCheck.SubEventConnections.ActorConnections == null)
                return;
            
            foreach (var actorConnection in subEvent.SubCheck.SubEventConnections.ActorConnections)
            {
                Villager.Villager actor = GetVillagerWithActorId(currentChoice, actorConnection.ActorId);
                
                if (actor == null)
                    continue;
                
                foreach (var connection in actorConnection.Connections)
                {
                    Villager.Villager target = GetVillagerWithActorId(currentChoice, connection.TargetId);
                    
                    if (target == null)
                        continue;
                    
                    if (connection.GetLocalizedTextForEventTooltip(target) != string.Empty)
                    {
                        if (stringBuilder.Length != 0)
                            stringBuilder.AppendLine().AppendLine();
                        stringBuilder.AppendFormat(Localizer.Get("EventTooltip_InfluencedByVillager"), actor.Identity.FirstName).AppendSpace().Append(connection.GetLocalizedTextForEventTooltip(target));
                    }
                }
            }
        }
        
        /// <summary>
        /// Sorts by enum value, then builds the final order: None first, then Social, then each
        /// couple followed by its member actors, then the remaining single actors. Targets whose
        /// enum name contains none of "Couple" or "Actor", and that are not None or Social, are
        /// dropped. Classification uses the enum names, so renaming TargetId members changes the
        /// grouping.
        /// </summary>
        private List<TargetId> ReorderTargets(List<TargetId> actors, Dictionary<TargetId, List<EventEffect.EventEffect>> effectsOrderedByTarget)
        {
            // First Order
            actors.Sort();
            
            // Insert actors in the order we want
            List<TargetId> orderedTargetId = new List<TargetId>();

            // Order couple first
            List<TargetId> orderedCoupleIds = new List<TargetId>();
            foreach (var targetId in actors)
            {
                // A couple id is followed by its member actor ids. A member is added only if it
                // has its own effect group and has not already been placed with another couple.
                if (targetId.ToString().Contains("Couple"))
                {
                    orderedCoupleIds.Add(targetId);
                    int nbActorsInTheStack = 0;

                    // Get actorId with same couple id
                    foreach (var slot in currentChoice.Event.Slots)
                    {
                        if (slot.Value.CoupleId == (CoupleId)targetId)
                        {
                            if (effectsOrderedByTarget.ContainsKey((TargetId)slot.Value.ActorId) && effectsOrderedByTarget.ContainsKey(targetId) && !orderedCoupleIds.Contains((TargetId)slot.Value.ActorId))
                            {
                                orderedCoupleIds.Add((TargetId)slot.Value.ActorId);
                                nbActorsInTheStack++;
                            }
                        }
                    }

                    // Make sure the couple owner appears first. 
                    // It is important cause the couple owner will be handle like a single villager (face picture)
                    if (nbActorsInTheStack == 2)
                    {
                        // Runs when both spouses were added; the last two entries are the spouses
                        // in slot order. If the last one is the owner, it is moved ahead of the
                        // partner. For example, [Couple, A2, A1] with A1 as owner becomes [Couple,
                        // A1, A2].
                        foreach (var slot in currentChoice.Event.Slots)
                        {
                            if ((TargetId)slot.Value.ActorId == orderedCoupleIds[orderedCoupleIds.Count - 1])
                            {
                                if (slot.Value.Villager.Family?.MarriedCouple.Owner == slot.Value.Villager)
                                {
                                    orderedCoupleIds.RemoveAt(orderedCoupleIds.Count - 1);
                                    orderedCoupleIds.Insert(orderedCoupleIds.Count - 1, (TargetId)slot.Value.ActorId);
                                }
                            }
                        }
                    }
                }
            }
            
            // Order Actors (the couple actors will not be included here because we want to keep the head villager of the couple in first place
            List<TargetId> orderedActorIds = new List<TargetId>();
            foreach (var targetId in actors)
            {
                // Actors already listed under a couple are excluded, so each actor's group appears
                // once.
                if (targetId.ToString().Contains("Actor") && effectsOrderedByTarget.ContainsKey(targetId) && !orderedActorIds.Contains(targetId) && !orderedCoupleIds.Contains(targetId))
                    orderedActorIds.Add(targetId);
            }

            // Other effect
            foreach (var targetId in actors)
            {
                // Order town effect first
                if (targetId == TargetId.None &&  effectsOrderedByTarget.ContainsKey(targetId) && !orderedTargetId.Contains(targetId))
                    orderedTargetId.Add(targetId);
            }
            // Social is appended after None, so the town-wide group always leads.
            foreach (var targetId in actors)
            {
                // Order society effect
                if (targetId == TargetId.Social &&  effectsOrderedByTarget.ContainsKey(targetId) && !orderedTargetId.Contains(targetId))
                    orderedTargetId.Add(targetId);
            }
            
            // End of ordering
            for (int i = 0; i < orderedCoupleIds.Count; i++)
            {
                orderedTargetId.Add(orderedCoupleIds[i]);
            }
            for (int i = 0; i < orderedActorIds.Count; i++) 
            { 
                orderedTargetId.Add(orderedActorIds[i]);
            }
            
            return orderedTargetId;
        }

        /// <summary>
        /// Grows the pool by instantiating prefabs under effectGroupParent until it holds
        /// groupNeededCount widgets; it never shrinks the pool.
        /// </summary>
        private void CheckEnoughEffectGroups(int groupNeededCount)
        {
            if (currentChoice == null)
                return;

            if (effectGroups.Count >= groupNeededCount)
                return;
            
            for (int i = effectGroups.Count; i < groupNeededCount; i++)
            {
                effectGroups.Add(Instantiate(effectGroupPrefab, effectGroupParent));
            }
        }

        /// <summary>
        /// Linear search over the event's slots; returns the first slot's villager, or null if no
        /// slot plays that actor.
        /// </summary>
        private Villager.Villager GetVillagerWithActorId(EventChoice eventChoice, ActorId actorId)
        {
            foreach (var slot in eventChoice.Event.Slots)
            {
                if (slot.Value.ActorId == actorId)
                    return slot.Value.Villager;
            }

            return null;
        }
    }
}
