/*
 * Shows which sex a villager's affinity points to by choosing a background sprite for that sex and
 * toggling two icon displays. It also acts as a single-word tooltip client. Refresh hides the
 * first icon for Male and the second for Female. It tells each shown icon to use the two-icon
 * position only when the sex is None, then raises OnRefreshTooltip so the tooltip text from
 * GetWord can update.
 */
namespace Kingdom.Run.Villager.Affinity.Display
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Sirenix.OdinInspector;
    using TPLib;
    using TPLib.Localization;
    using TPLib.UI.Tooltips;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using Kingdom.Run.Resource;

    public class SexAffinitiesGroup : SerializedMonoBehaviour, ITooltipSingleWordClient
    {
        public Identity.PhysicalIdentity.Sex LinkedSex { get; set; }

        /// <summary>
        /// Linked identity of this variant display.
        /// </summary>
        public Identity.Identity LinkedIdentity { get; private set; }

        /// <summary>
        /// Event triggered when the tooltip is asking to refresh.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        [SerializeField] private Image sexAffinityGroupBG;
        /// <summary>
        /// Keyed by sex; a sex missing from the dictionary leaves the current background sprite in
        /// place, because Refresh checks ContainsKey first.
        /// </summary>
        [SerializeField] private Dictionary<Identity.PhysicalIdentity.Sex, Sprite> sexAffinityGroupBGSprites;

        /// <summary>
        /// Array of SexAffinityDislay;
        /// </summary>
        [SerializeField] private SexAffinityDisplay[] sexAffinityDisplays = new SexAffinityDisplay[2];

        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        /// <summary>
        /// Localization key that GetWord formats, with the localized name of LinkedSex as its
        /// argument.
        /// </summary>
        [SerializeField] private string tooltipLocaKey;

        public void ChangeIdentity(Identity.Identity newIdentity)
        {
            if (newIdentity == LinkedIdentity) { return; }

            LinkedIdentity = newIdentity;
        }

        public void Refresh()
        {
            // Refresh bg.
            if(sexAffinityGroupBG != null && sexAffinityGroupBGSprites.ContainsKey(LinkedSex))
            {
                sexAffinityGroupBG.sprite = sexAffinityGroupBGSprites[LinkedSex];
            }

            // Traced cases: Female shows only the first icon in its single position, Male shows
            // only the second, None shows both in their two-icon positions, and Both shows both in
            // their single positions.
            bool needDisplay = LinkedSex != Identity.PhysicalIdentity.Sex.Male ;

            // Do not refresh display that we dont need
            sexAffinityDisplays[0].gameObject.SetActive(needDisplay);

            // Refresh Affinity icon when needed
            if (needDisplay)
            {
                sexAffinityDisplays[0].Refresh(LinkedSex == Identity.PhysicalIdentity.Sex.None);
            }

            // Toggle Affinity icon when needed
            needDisplay = LinkedSex != Identity.PhysicalIdentity.Sex.Female;
            sexAffinityDisplays[1].gameObject.SetActive(needDisplay);

            if (needDisplay)
            {
                sexAffinityDisplays[1].Refresh(LinkedSex == Identity.PhysicalIdentity.Sex.None);
            }

            // Raised after every refresh so a visible tooltip can rebuild its word from the new
            // LinkedSex.
            TriggerOnRefreshTooltip();
        }

        private void Start()
        {
            // Registers this component as the tooltip client only when a displayer is assigned;
            // the null-conditional call skips registration otherwise.
            tooltipDisplayer?.SetTooltipClient(this, true);
        }

        public bool CanDisplayTooltip()
        {
            return true;
        }

        public string GetWord()
        {
            return Localizer.Format(tooltipLocaKey, Identity.PhysicalIdentity.GetSexLoca(LinkedSex));
        }

        private void TriggerOnRefreshTooltip()
        {
            OnRefreshTooltip();
        }
    }
}
