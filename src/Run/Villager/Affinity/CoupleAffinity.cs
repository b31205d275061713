namespace Kingdom.Run.Villager.Affinity
{
    using System;
    using Kingdom.Run.Villager;

    /// <summary>
    /// Represent an instance of affinity between two separate villagers.
    /// </summary>
    public class CoupleAffinity
    {
        /// <summary>
        /// Linked couple of this affinity instance.
        /// </summary>
        public Couple.Couple LinkedCouple { get; }

        /// <summary>
        /// Event triggered when the affinity has changed.
        /// </summary>
        public event Action OnAffinityChanged = () => { };

        /// <summary>
        /// Represent an instance of affinity between two separate villagers.
        /// </summary>
        /// <param name="linkedCouple">Linked couple of this affinity instance.</param>
        public CoupleAffinity(Couple.Couple linkedCouple)
        {
            // Subscribing to owner and partner changes keeps the villager listeners in line with
            // whoever is in the couple.
            this.LinkedCouple = linkedCouple;
            LinkedCouple.OnOwnerChanged += ChangeOwnerEvent;
            LinkedCouple.OnPartnerChanged += ChangePartnerEvent;

            // Init if the owner has been initialized.
            // Villagers from VillagerOwner will be initialized in TownStep
            if (LinkedCouple.Owner.IsInitialized)
            {
                // If the owner is not initialised yet, InitVillagers has to be called later or no
                // villager events are heard.
                InitVillagers();
            }
        }

        // Used to remember current villagers in couple.
        // Some "StatChanged" are triggered in villager inspector and will not remove event listener correctly.
        // It it better to have a cache instead using the get method.
        private Villager currentOwner;
        /// <summary>
        /// Keeping the last villager lets the old one be unsubscribed after the couple already
        /// points to the new one.
        /// </summary>
        private Villager currentPartner;

        /// <summary>
        /// Get the affinity between the owner and the partner, or 0 if the couple is not created.
        /// </summary>
        public float GetAffinity()
        {
            // Only a married couple has an affinity; otherwise the result is 0 no matter who the
            // villagers are.
            if (!LinkedCouple.IsMarried()) { return 0f; }

            return CoupleAffinityCalculation.GetAffinity(LinkedCouple.Owner, LinkedCouple.Partner, false);
        }

        /// <summary>
        /// Retreive villagers and initialize all listener about toward this couple.
        /// </summary>
        public void InitVillagers()
        {
            // Running both handlers also works as a resubscribe: with nothing cached yet nothing
            // is removed and both villagers are subscribed.
            ChangeOwnerEvent();
            ChangePartnerEvent();
        }

        #region Villagers change

        /// <summary>
        /// Triggered when the owner villager has changed for this couple.
        /// </summary>
        private void ChangeOwnerEvent()
        {
            // The cache is updated only after the swap, so the old villager can still be
            // unsubscribed.
            ChangeVillagerEvent(currentOwner, LinkedCouple.Owner);
            currentOwner = LinkedCouple.Owner;
        }

        /// <summary>
        /// Triggered when the partner villager has changed for this couple.
        /// </summary>
        private void ChangePartnerEvent()
        {
            ChangeVillagerEvent(currentPartner, LinkedCouple.Partner);
            currentPartner = LinkedCouple.Partner;
        }

        /// <summary>
        /// Method to manage the trigger of the <seealso cref="OnAffinityChanged"/> event when the villager has changed.
        /// If the old villager is not null, then unsubscribe its events listener. This part is important if the couple has been
        /// destroyed because of a reallocation for example and we want to avoid affinity change with obsolete villager.
        /// If the new villager is not null, then subscribe to its events listener.
        /// </summary>
        /// <param name="oldVillager">The old villager which has been changed (can be null).</param>
        /// <param name="newVillager">The new villager which has been assigned (can be null).</param>
        private void ChangeVillagerEvent(Villager oldVillager, Villager newVillager)
        {
            // Each removal must match the additions below one for one, or a removed villager would
            // keep firing this couple's event.
            if (oldVillager != null)
            {
                // Topics changed
                oldVillager.TopicsOwner.OnTopicsChanged -= TriggerOnAffinityChanged;

                // Class changed
                oldVillager.ClassesOwner.OnCurrentClassChanged -= TriggerOnAffinityChanged;

                // Age changed (on birthday)
                oldVillager.Identity.PhysicalIdentity.PhysicalAging.OnBirthday -= TriggerOnAffinityChanged;

                // Stats changed
                oldVillager.StatsOwner.GetStatById("Charisma").OnStatChanged -= TriggerOnAffinityChanged;
                // The stats are looked up by id string, so the ids here and in the block below
                // must stay identical.
                oldVillager.StatsOwner.GetStatById("Morale").OnStatChanged -= TriggerOnAffinityChanged;

                // Passive changed
                oldVillager.PassiveBonus.OnAffinityBonusChanged -= TriggerOnAffinityChanged;
            }

            if (newVillager != null)
            {
                // Topics changed
                newVillager.TopicsOwner.OnTopicsChanged += TriggerOnAffinityChanged;

                // Class changed
                newVillager.ClassesOwner.OnCurrentClassChanged += TriggerOnAffinityChanged;

                // Age changed (on birthday)
                newVillager.Identity.PhysicalIdentity.PhysicalAging.OnBirthday += TriggerOnAffinityChanged;

                // Stats changed
                newVillager.StatsOwner.GetStatById("Charisma").OnStatChanged += TriggerOnAffinityChanged;
                newVillager.StatsOwner.GetStatById("Morale").OnStatChanged += TriggerOnAffinityChanged;

                // Passive changed
                newVillager.PassiveBonus.OnAffinityBonusChanged += TriggerOnAffinityChanged;
            }
        }

        /// <summary>
        /// Trigger the <seealso cref="OnAffinityChanged"/> if the couple is created.
        /// </summary>
        private void TriggerOnAffinityChanged()
        {
            // Changes to an unmarried couple are dropped, which matches GetAffinity returning 0
            // for them.
            if (LinkedCouple.IsMarried())
            {
                OnAffinityChanged();
            }
        }

        #endregion Villagers change
    }
}
