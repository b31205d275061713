/*
 * Compares one villager class's satisfaction, as tracked by the castle, with a threshold: either
 * at least the value or strictly below it. It also builds a tooltip showing the class and its
 * current satisfaction. Both methods first check that the castle is built, because the
 * satisfaction table is read through the castle.
 */
namespace Kingdom.Run.TownEvent.EventCondition
{
    using Kingdom.Run.Resource;
    using Kingdom.Run.Town;
    using Kingdom.Run.Villager.Class;
    using TPLib;
    using TPLib.Localization;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;

    [System.Serializable]
    public class SatisfactionEventCondition : EventCondition
    {
        [SerializeField]
        private Class classToTarget;

		[SerializeField]
		[Tooltip("If true is it strictly less than Satisfaction Value or if false greater or equal to Satisfaction Value.")]
		private bool inferior;

		[SerializeField]
        private int satisfactionValue;

        public override void Copy(EventCondition conditionToCopy)
        {
            SatisfactionEventCondition copyInstance = conditionToCopy as SatisfactionEventCondition;
            this.classToTarget = copyInstance.classToTarget;
            this.inferior = copyInstance.inferior;
            this.satisfactionValue = copyInstance.satisfactionValue;
        }

        public override EventCondition CreateInstance()
        {
            return new SatisfactionEventCondition();
        }

        public override void Init()
        {

        }

        public override bool IsConditionMet()
        {
            // Without a built castle the condition fails whatever inferior is set to, even when a
            // below-threshold check would otherwise pass.
            if (!TownManager.Instance.BuildingOwner.Castle.IsBuilt)
            {
                TownManager.Instance.EventOwner.Log($"SatisfactionEventCondition is not met because the castle is not built.", CLogLevel.Important);
                return false;
            }

            // Example with satisfactionValue 50 and a current value of 50: inferior false gives 50
            // >= 50, which is met; inferior true gives 50 < 50, which is not met. The class Id
            // must be a key of ClassesSatisfaction.
            bool isConditionMet = inferior ? TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[this.classToTarget.Id].CurrentValue < this.satisfactionValue :
                                             TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[this.classToTarget.Id].CurrentValue >= this.satisfactionValue;

            if (!isConditionMet)
            {
                TownManager.Instance.EventOwner.Log($"SatisfactionEventCondition is not met because we need the value of {this.classToTarget.Id} to be {(this.inferior ? "less" : "equal or higher")} than {this.satisfactionValue}.", CLogLevel.Important);
            }

            return isConditionMet;
        }

        public override string GetLocalizedTextForEventTooltip()
        {
            if (!TownManager.Instance.BuildingOwner.Castle.IsBuilt)
            {
                // An unbuilt castle shows a fixed (0) in place of a lookup in the satisfaction
                // table.
                return $"<b>{Localizer.Format("EventTooltip_Satisfaction", Localizer.Get(this.classToTarget.NameLocaKey))}</b> (0)";

            }
            else
            {
                return $"<b>{Localizer.Format("EventTooltip_Satisfaction", Localizer.Get(this.classToTarget.NameLocaKey))}</b> ({TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[this.classToTarget.Id].CurrentValue.ToString()})";

            }
        }
    }
}
