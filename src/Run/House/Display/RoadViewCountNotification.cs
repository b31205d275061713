/*
 * Notification badge for the road view. It counts living villagers who need attention: adult
 * homeless members of a family, and owners of housed couples at risk. GetCount recomputes both
 * counters on each call. The tooltip lines read the counters stored by the last count, so they
 * reflect the latest refresh. A static couple-risk event, added in Init and removed in Delete,
 * triggers the refresh. Each refresh also raises OnRefreshTooltip.
 */
using Kingdom.Application.Generic.Notification;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using System;
using System.Collections.Generic;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.House.Display
{
    public class RoadViewCountNotification : CountNotificationDisplay, GenericTooltipSystem.TooltipClientInterfaces.ITooltipMinimalisticClient, TooltipClassInterface.ITooltipClient
    {
        private int homelessCount;

        private int coupleAtRiskCount;

        int Count
        {
            get
            {
                return homelessCount + coupleAtRiskCount;
            }
        }

        /// <summary>
        /// Both counters are reset and rebuilt on each call. For example, two homeless adults and
        /// one at-risk couple give 2 + 1 = 3.
        /// </summary>
        protected override int GetCount()
        {
            homelessCount = 0;
            coupleAtRiskCount = 0;
            for (int i = 0; i < TPSingleton<Town.TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                Villager.Villager villager = TPSingleton<Town.TownManager>.Instance.VillagerOwner.LivingVillagers[i];
                // Villagers without a family are not counted.
                if (villager.Family != null)
                {
                    // A family with no liveable makes an adult homeless. Because of the else-if, a
                    // villager adds to at most one counter.
                    if (villager.Family.Liveable == null && villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult)
                    {
                        homelessCount++;
                    }
                    else if (villager.Family.MarriedCouple.IsOwner(villager) && villager.Family.MarriedCouple.IsAtRisk())
                    {
                        coupleAtRiskCount++;
                    }
                }
            }
            return homelessCount + coupleAtRiskCount;
        }

        protected override void RefreshNotification()
        {
            base.RefreshNotification();
            // Lets an open tooltip rebuild its lines from the counters just recomputed.
            OnRefreshTooltip?.Invoke();
        }

        protected override void Start()
        {
            base.Start();
            if (TooltipDisplayer)
            {
                TooltipDisplayer.SetTooltipClient(this, true);
            }
        }

        protected override void Init()
        {
            base.Init();
            // The event is static, so Delete removes this handler again.
            global::Kingdom.Run.Couple.Couple.OnHousedCoupleRiskCouldChanged += RefreshNotification;
        }

        protected override void Delete()
        {
            base.Delete();
            global::Kingdom.Run.Couple.Couple.OnHousedCoupleRiskCouldChanged -= RefreshNotification;
        }

        public bool CanDisplayTooltip()
        {
            return Count != 0;
        }

        public GenericTooltipSystem.TooltipClientInterfaces.IconString[] GetTooltipLines()
        {
            // Each count adds one line only when it is positive, using the plural key above 1.
            // Icons are left null. With 2 homeless adults and 1 couple at risk, the list gets a
            // plural homeless line and a singular couple line.
            List<GenericTooltipSystem.TooltipClientInterfaces.IconString> list = new List<GenericTooltipSystem.TooltipClientInterfaces.IconString>();
            GenericTooltipSystem.TooltipClientInterfaces.IconString item;
            if (homelessCount > 0)
            {
                item = new GenericTooltipSystem.TooltipClientInterfaces.IconString(null, null);
                // The number is wrapped in a TextMeshPro "Number" style tag before it is passed to
                // the localized sentence.
                item.Text = Localizer.Format((homelessCount > 1) ? "NotificationTooltip_Sentence_Homeless_Plural" : "NotificationTooltip_Sentence_Homeless_Singular", $"<style=\"Number\">{string.Empty}{homelessCount}</style>");
                item.Icon = null;
                list.Add(item);
            }
            if (coupleAtRiskCount > 0)
            {
                item = new GenericTooltipSystem.TooltipClientInterfaces.IconString(null, null);
                item.Text = Localizer.Format((coupleAtRiskCount > 1) ? "NotificationTooltip_Sentence_Couple_Plural" : "NotificationTooltip_Sentence_Couple_Singular", $"<style=\"Number\">{string.Empty}{coupleAtRiskCount}</style>");
                item.Icon = null;
                list.Add(item);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Starting with an empty delegate means the event always has at least one handler.
        /// </summary>
        public event Action OnRefreshTooltip = delegate { };
    }
}
