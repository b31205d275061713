/*
 * Filter-bar toggle bound to one SocialRelationFilter, keeping the filter's FilterEnabled and its
 * own isOn in step in both directions. It reports whether it is on for a given relation id, and
 * offers no tooltip and no localized name.
 */
using Kingdom.Run.Villager.FilterBar.Toggle;
using UnityEngine.EventSystems;

namespace Kingdom.Run.Villager.SocialRelation
{
    public class SocialRelationHUDFilterToggle : FilterToggle, IPointerEnterHandler, IPointerExitHandler
    {
        public SocialRelationFilter LinkedSocialRelationFilter { get; protected set; }

        public override void ChangeFilter(bool enable)
        {
            base.ChangeFilter(enable);

            // Copies isOn after the base call, so the filter receives whatever state the base
            // settled on; an unbound toggle changes only itself.
            if (LinkedSocialRelationFilter != null)
            {
                LinkedSocialRelationFilter.FilterEnabled = isOn;
            }
        }

        public bool IsMatchingFilter(string filterToCheck)
        {
            return isOn && LinkedSocialRelationFilter.Id == filterToCheck;
        }

        public virtual void SetSocialRelationFilter(SocialRelationFilter newSocialRelationFilter)
        {
            LinkedSocialRelationFilter = newSocialRelationFilter;
            isOn = LinkedSocialRelationFilter.FilterEnabled;
        }

        public override bool CanDisplayTooltip()
        {
            return false;
        }

        public override string GetLocalizedFilterName()
        {
            return string.Empty;
        }
    }
}
