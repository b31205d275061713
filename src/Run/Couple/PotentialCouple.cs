/*
 * Pairs two villagers who are dating but not yet married, and tracks their affection from
 * construction until events are unsubscribed. Marry puts a sovereign first as owner. It then
 * either raises OnReadyToMarry for listeners or, when town events are disabled, marries the couple
 * directly through MarriedCouple.TryMarry.
 */
using System;
using Framework.Save;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Sirenix.Serialization;
using UnityEngine;

namespace Kingdom.Run.Couple
{
    public class PotentialCouple : Couple, ISerializable
    {
        public static event Action<Villager.Villager, Villager.Villager> OnReadyToMarry = (a, b) => { };

        public PotentialCouple(Villager.Villager owner, Villager.Villager partner) : base(owner, partner)
        {
            CoupleAffection.StartCheck();
        }

        /// <summary>
        /// Success needs affection at or above DatingSpace's minimum to match; without affection
        /// tracking it is false.
        /// </summary>
        public bool IsSuccessful => CoupleAffection != null && CoupleAffection.GetAffection(false) >= DatingSpace.Instance.MinimumAffectionToMatch;

        /// <summary>
        /// Resets the event to an empty handler, so raising it never hits a null delegate.
        /// </summary>
        public static void ClearMarryEvent()
        {
            OnReadyToMarry = (a, b) => { };
        }

        public override bool IsMarried()
        {
            return false;
        }

        public void Marry()
        {
            Villager.Villager owner = Owner;
            Villager.Villager partner = Partner;

            if (MarriedCoupleMerger.IsThereSovereign(Owner, Partner, out bool isFirstSovereign))
            {
                owner = isFirstSovereign ? Owner : Partner;
                partner = isFirstSovereign ? Partner : Owner;
            }

            if (!TownEvent.EventOwner.EventDisabled)
            {
                OnReadyToMarry(owner, partner);
            }
            else
            {
                MarriedCouple.TryMarry(this, true);
            }
        }

        public void RemoveCoupleEvents()
        {
            CoupleAffection.StopCheck();
        }

        protected override void UnSubscribeEvents()
        {
            base.UnSubscribeEvents();
            RemoveCoupleEvents();
        }

        /// <summary>
        /// Villagers that are missing are saved with null ids.
        /// </summary>
        public override ISerializedData Serialize()
        {
            return new PotentialCoupleSerialized
            {
                CoupleAffectionSerialized = CoupleAffection?.Serialize() as Affection.CoupleAffection.CoupleAffectionSerialized,
                OwnerId = Owner != null ? Owner.Id : null,
                PartnerId = Partner != null ? Partner.Id : null
            };
        }

        public class PotentialCoupleSerialized : CoupleSerialized
        {

        }
    }
}
