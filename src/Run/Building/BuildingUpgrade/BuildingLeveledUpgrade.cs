/*
 * One level of a building upgrade that can be locked or unlocked. Init builds the runtime effects
 * and costs from the serialized templates. TryUnlock pays the cost unless forced, then Unlock
 * enables the level's effects and sets the parent upgrade's current level to this index. Lock
 * disables the effects and steps the current level back by one. Copy should run before Init, and
 * BuildingUpgrade must be set before Init and before any lock change.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Resource;
using System;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [Serializable]
    public class BuildingLeveledUpgrade : IUnlockable
    {
        [SerializeField] private Sprite refLevelIcon;
        [SerializeField] private ResourceCost refUnlockCost;
        [SerializeField, SerializeReference] private BuildingUpgradeEffects refLevelEffects;

        /// <summary>
        /// Example: a parent upgrade Id "Mill" at LevelIndex 2 gives "Mill_2".
        /// </summary>
        public string Id => string.Format("{0}_{1}", this.BuildingUpgrade.Id, LevelIndex);
        public bool IsLocked { get; protected set; }
        public Sprite LevelIcon => refLevelIcon;
        public int LevelIndex { get; set; }
        public ResourceCosts UnlockCosts { get; protected set; }

        public BuildingUpgradeEffects LevelEffects { get; protected set; }
        public BuildingUpgrade BuildingUpgrade { get; set; }

        public event Action OnLockedChanged = () => { };

        public event Action OnPayed = () => { };

        public bool CanUnlock()
        {
            // A level with no cost can always be unlocked.
            if (UnlockCosts == null)
                return true;

            return UnlockCosts.IsPayable();
        }

        public void Copy(BuildingLeveledUpgrade leveledToCopy)
        {
            refUnlockCost = leveledToCopy.refUnlockCost;
            // These are reference assignments, so both levels point at the same effects template;
            // Init later builds its own LevelEffects from it through BuildingUpgradeEffects.Copy.
            refLevelEffects = leveledToCopy.refLevelEffects;
            refLevelIcon = leveledToCopy.refLevelIcon;
        }

        public void Init()
        {
            LevelEffects = new BuildingUpgradeEffects();
            LevelEffects.Copy(refLevelEffects);
            LevelEffects.BuildingUpgrade = this.BuildingUpgrade;
            LevelEffects.Init();

            // Every level starts locked, so the first Unlock passes its guard and enables the
            // effects.
            IsLocked = true;

            if (refUnlockCost != null)
                UnlockCosts = new ResourceCosts(refUnlockCost, true);
        }

        public void Lock()
        {
            // The guard makes repeated Lock calls harmless, so effects are not disabled twice.
            if (IsLocked)
                return;

            IsLocked = true;

            LevelEffects?.DisableEffects();

            // Example: locking level 3 sets the current level to 2, and locking level 0 sets it to
            // -1.
            this.BuildingUpgrade.SetCurrentLevel(LevelIndex - 1);

            OnLockedChanged();
        }

        public bool TryUnlock(bool forceUnlock = false)
        {
            if (!CanUnlock() && !forceUnlock)
                return false;

            // A forced unlock skips both the OnPayed event and the payment.
            if (!forceUnlock)
            {
                // OnPayed fires before the costs are taken.
                OnPayed();
                UnlockCosts?.Pay();
            }

            Unlock();

            return true;
        }

        public void Unlock()
        {
            if (!IsLocked)
                return;

            IsLocked = false;

            LevelEffects?.EnableEffects();

            this.BuildingUpgrade.SetCurrentLevel(LevelIndex);

            OnLockedChanged();
        }
    }
}
