using Kingdom.Run.Couple;
using Kingdom.Run.Villager;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This is the condition for when a villager is married to its ex. (We don't mean "ex of doom" here, we mean when you keep the old couple and re-marry them)
    /// </summary>
    public class AlreadyMarriedCondition : ObjectiveCondition
    {
        private bool alreadyMarried;
        
        protected override bool CheckConditionMet()
        {
            return alreadyMarried;
        }
        
        protected override void RegisterEvents()
        {
            MarriedCouple.OnBeforeVillagersMarried += CheckExs;
        }

        protected override void UnregisterEvents()
        {
            MarriedCouple.OnBeforeVillagersMarried -= CheckExs;
        }
        
        
        private void CheckExs(Villager.Villager villager1, Villager.Villager villager2)
        {
            if (IsConditionMet)
            { return; }

            // Checked from villager1's ex list against villager2's id only.
            alreadyMarried = villager1.Legacy.ExPartners.Find(anEx => anEx.Id == villager2.Id) != null;
            UpdateConditionProgress();
        }
    }
}
