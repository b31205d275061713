/*
 * Forwards the roll-up finish call to the assigned trading space; if TradingSpace is unassigned,
 * the call throws.
 */
using Kingdom.Run.Neighbourhood.NeighbourhoodPopup;
using UnityEngine;

public class NeighbourhoodPopupTradingRollUpAnimation : MonoBehaviour
{
    public NeighbourhoodPopupTradingSpace TradingSpace;

    public void FinishedRollUpAnimation()
    {
        TradingSpace.FinishedRollUpAnimation();
    }
}
