/*
 * Abstract base for one effect of an upgrade level: subclasses clone themselves through
 * CreateInstance and Copy, and EnableEffect and DisableEffect apply and undo their change.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [Serializable]
    public abstract class BuildingUpgradeEffect
    {
        public BuildingUpgradeEffects BuildingUpgradeEffects { get; set; }

        #region Line

        public abstract void Copy(BuildingUpgradeEffect effectToCopy);

        public abstract BuildingUpgradeEffect CreateInstance();

        public abstract void DisableEffect();

        public abstract void EnableEffect();

        public abstract void Init();

        #endregion
    }
}
