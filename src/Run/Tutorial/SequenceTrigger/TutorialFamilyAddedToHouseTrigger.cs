/*
 * Launches whenever a house raises its static detailed-change event while a family is assigned to
 * it. Any later change to a house that already has a family launches again, not only the moment
 * the family arrives.
 */
namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialFamilyAddedToHouseTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText => "A family has been added to a house";

        public override void AddListener()
        {
            Kingdom.Run.House.House.OnDetailedHouseChanged += CheckHouseFamilyChanged;
        }

        public override void RemoveListener()
        {
            Kingdom.Run.House.House.OnDetailedHouseChanged -= CheckHouseFamilyChanged;
        }

        protected virtual void CheckHouseFamilyChanged(Kingdom.Run.House.House house)
        {
            if (house != null 
                && house.Family != null)
            {
                LaunchTrigger();
            }
        }
    }
}
