/*
 * Reports whether trading with neighbours is available. It republishes that answer through
 * CheckConditionChanged each time the trading object signals an availability change.
 */
using Kingdom.Run.Neighbourhood;
using TPLib;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialTradingAvailableCondition : TutorialConditionWithListener
    {
        public override void AddListener()
        {
            // Skipped when the neighbourhood manager or its trading object is missing, in which
            // case no changes are published.
            if (TPSingleton<NeighbourhoodManager>.Exist()
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading != null)
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnTradeAvailableChanged += CheckConditionChanged;
            }
        }

        public override bool IsConditionMet()
        {
            // Any missing piece yields false rather than throwing.
            return TPSingleton<NeighbourhoodManager>.Exist()
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading != null
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.IsTradingAvailable;
        }

        public override void RemoveListener()
        {
            if (TPSingleton<NeighbourhoodManager>.Exist()
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading != null)
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnTradeAvailableChanged -= CheckConditionChanged;
            }
        }
    }
}
