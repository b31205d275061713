/*
 * Shows the icon for the linked affection's level, taken from the couple affection settings held
 * by the town's dating owner. With no affection bound, the level for 0 is used.
 */
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.Affection
{
    public class AffectionIconDisplay : AffectionDisplay
    {
        [SerializeField] private Image affectionImage;

        public override void Refresh()
        {
            var level = CoupleAffection.GetAffectionLevel(LinkedAffection?.GetAffection() ?? 0);
            affectionImage.sprite = TPSingleton<TownManager>.Instance.DatingOwner.CoupleAffectionSettings.GetAffectionIcon(level);
        }
    }
}
