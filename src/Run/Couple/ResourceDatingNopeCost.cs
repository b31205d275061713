/*
 * Prices the dismissal of a dating profile. The amount is zero while the profiled villager holds
 * any of the meeting space's nope resource; otherwise it comes from a formula adjusted by the
 * difficulty modifier. MeetingSpace keeps the profile current through ChangeDatingProfile and
 * calls Init to prepare the formula.
 */
using Kingdom.Application.Formula;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Sirenix.Serialization;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple
{
    [System.Serializable]
    public class ResourceDatingNopeCost : ResourceCost
    {
        [SerializeField]
        private Formula costFormula;

        public DatingProfile DatingProfile { get; private set; }
        public override bool AmountVisible => false;
        public override int Amount
        {
            get
            {
                if (DatingProfile != null && DatingProfile.LinkedVillager.ResourcesOwner.GetResourceById(TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.RefNopeResource.Id).CurrentValue > 0)
                {
                    return 0;
                }

                // Town parameters are resolved before the formula is read. The result is floored,
                // so 3.7 becomes 3.
                FormulaManager.FindGenericTownParameters(costFormula.Expression);
                float amount = (float)costFormula.Expression.Value;
                if (DifficultyModifier != null)
                {
                    amount = DifficultyModifier.GetModifiedValue(amount, GetDifficultyModifierFormula());
                }

                return Mathf.FloorToInt(amount);
            }
        }
        public override bool IsConsumption => true;

        public ResourceDatingNopeCost(Resource.Resource resource, int cost, bool canBeDiscounted) : base(resource, cost, canBeDiscounted)
        {
        }

        public void ChangeDatingProfile(DatingProfile newDatingProfile)
        {
            if (newDatingProfile == DatingProfile)
            {
                return;
            }

            DatingProfile = newDatingProfile;
        }

        public void Init()
        {
            costFormula.Init();
        }
    }
}
