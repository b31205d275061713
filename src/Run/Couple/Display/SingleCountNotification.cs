/*
 * Notification counting living adult villagers who are not married, refreshed when any couple
 * breaks up. It also serves as its own tooltip client. GetCount stores its result in count, which
 * the tooltip methods read, so the tooltip shows the last computed value. Init subscribes to the
 * static break-up event and Delete unsubscribes.
 */
using Kingdom.Application.Generic.Notification;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Town;
using System;
using System.Collections.Generic;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Couple.Display
{
    public class SingleCountNotification : CountNotificationDisplay, ITooltipMinimalisticClient
    {
        private int count = 0;

        /// <summary>
        /// Starts with an empty handler, so invoking it never meets a null delegate.
        /// </summary>
        public event Action OnRefreshTooltip = delegate { };

        // Override Functions

        protected override void Delete()
        {
            base.Delete();

            // The event is static and outlives this object, so the handler must be removed here.
            MarriedCouple.OnAfterBreakingUp -= RefreshNotification;
        }

        protected override int GetCount()
        {
            // Reset so each call recounts from scratch.
            count = 0;

            for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                // A villager counts only when not married and an adult.
                if (!(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Family.MarriedCouple.IsMarried()) && TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Identity.PhysicalIdentity.PhysicalAging.IsAnAdult)
                {
                    count += 1;
                }
            }

            return count;
        }

        protected override void Init()
        {
            base.Init();

            MarriedCouple.OnAfterBreakingUp += RefreshNotification;
        }

        protected override void RefreshNotification()
        {
            base.RefreshNotification();

            // Tooltip listeners rebuild after the base refresh has recomputed the count.
            OnRefreshTooltip?.Invoke();
        }

        protected override void Start()
        {
            base.Start();

            if (TooltipDisplayer != null)
            {
                TooltipDisplayer.SetTooltipClient(this, true);
            }
        }

        public bool CanDisplayTooltip()
        {
            return count != 0;
        }

        public IconString[] GetTooltipLines()
        {
            List<IconString> iconString = new List<IconString>();

            // A zero count gives an empty array of lines.
            if (count != 0)
            {
                // A count of 1 uses the singular key and anything above 1 the plural one. The
                // number is wrapped in the Number style.
                iconString.Add(new IconString
                {
                    Text = Localizer.Format(count > 1 ? "NotificationTooltip_Sentence_Single_Plural" : "NotificationTooltip_Sentence_Single_Singular", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, count)),
                    Icon = null,
                });
            }

            return iconString.ToArray();
        }
    }
}
