/*
 * Base for tooltips that list the mentoring effects of a building slot. SetContent stores the
 * effects and slot and moves the villager-changed subscription to the new slot. An open tooltip
 * therefore refreshes its content when the slot's villager changes, and hides when it no longer
 * qualifies. Subclasses fill in RefreshEffects, and the base re-runs its refresh on each
 * localization change, subscribed in Awake and removed in OnDestroy.
 */
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Villager;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPDebug = TPLib.Log.TPDebug;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display
{
    public abstract class MentoringEffectsTooltip : TooltipBase
    {
        public BuildingMentoringEffect[] Effects { get; protected set; }
        public BuildingSlot BuildingSlot { get; protected set; }

        public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;

        public virtual void SetContent(BuildingMentoringEffect[] newEffects, BuildingSlot newBuildingSlot)
        {
            // Unsubscribes from the previous slot first, so a replaced slot no longer triggers
            // this tooltip.
            if (BuildingSlot != null)
            {
                BuildingSlot.OnVillagerChanged -= RefreshOnVillagerChanged;
            }
            
            Effects = newEffects;
            BuildingSlot = newBuildingSlot;

            if (newBuildingSlot != null)
            {
                newBuildingSlot.OnVillagerChanged += RefreshOnVillagerChanged;
            }
        }
        
        protected override void Awake()
        {
            base.Awake();
            
            Localizer.onLocalize += RefreshTextAndMove;
        }

        /// <summary>
        /// Unlike the displayer's check, this also rejects an empty effects array.
        /// </summary>
        protected override bool CanBeDisplayed()
        {
            return BuildingSlot != null
                   && BuildingSlot.Villager != null
                   && Effects != null
                   && Effects.Length > 0;
        }

        protected override void RefreshContent()
        {
            RefreshEffects();
        }

        protected void OnDestroy()
        {
            Localizer.onLocalize -= RefreshTextAndMove;
        }

        protected virtual void RefreshEffects()
        {
        }

        protected void RefreshTextAndMove()
        {
            // Refreshes only while the follow element has data to position against.
            if (DirectedFollowElement.CurrentFollowDatas != null)
            {
                base.Refresh();
            }
        }

        protected virtual void RefreshOnVillagerChanged(Villager.Villager newVillager)
        {
            // Ignored while the tooltip is hidden. For example, when the villager leaves the slot,
            // Villager becomes null, CanBeDisplayed fails and the open tooltip hides.
            if (BuildingSlot != null && Displayed)
            {
                if (CanBeDisplayed())
                {
                    RefreshContent();
                }
                else
                {
                    base.Hide();
                }
            }
        }
    }
}
