/*
 * Met when the town manager exists, has a road, and that road reports it can buy a new house. Any
 * missing piece yields false.
 */
using Kingdom.Run.Town;
using TPLib;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialCanBuildHouseCondition : TutorialCondition
    {
        public override bool IsConditionMet()
        {
            return TPSingleton<TownManager>.Exist() 
                   && TPSingleton<TownManager>.Instance.Road != null
                   && TPSingleton<TownManager>.Instance.Road.CanBuyNewHouse();
        }
    }
}
