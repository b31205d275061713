/*
 * Lets serialized tutorial data name one of four player-accessible targets without holding a
 * reference to it. Each concrete subclass resolves its target only when
 * GetAccessibleToPlayerTarget is called, by reading a property from the town or neighbourhood
 * manager singleton.
 */
namespace Kingdom.Run.Tutorial
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using TPLib;
    using TPLib.Debugging;
    using TMPro;
    using Kingdom.Application.Generic;
    using Kingdom.Run.Town;
    using Kingdom.Run.Neighbourhood;

    [Serializable]
    public abstract class TutorialAccessibleToPlayerTarget
    {
        /// <summary>
        /// The lookup is deferred to this call, so the result reflects whatever the manager holds
        /// at that moment, not at serialization time.
        /// </summary>
        public abstract IAccessibleToPlayer GetAccessibleToPlayerTarget();
    }

    [Serializable]
    public class TutorialAccessibleToPlayerBuildingOwner : TutorialAccessibleToPlayerTarget
    {
        public override IAccessibleToPlayer GetAccessibleToPlayerTarget()
        {
            return TPSingleton<TownManager>.Instance.BuildingOwner;
        }
    }

    [Serializable]
    public class TutorialAccessibleToPlayerRoad : TutorialAccessibleToPlayerTarget
    {
        public override IAccessibleToPlayer GetAccessibleToPlayerTarget()
        {
            return TPSingleton<TownManager>.Instance.Road;
        }
    }

    [Serializable]
    public class TutorialAccessibleToPlayerNeighbourRecruitment : TutorialAccessibleToPlayerTarget
    {
        public override IAccessibleToPlayer GetAccessibleToPlayerTarget()
        {
            // Unlike the other three targets, this one reads from the neighbourhood manager rather
            // than the town manager.
            return TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment;
        }
    }

    [Serializable]
    public class TutorialAccessibleToPlayerDatingOwner : TutorialAccessibleToPlayerTarget
    {
        public override IAccessibleToPlayer GetAccessibleToPlayerTarget()
        {
            return TPSingleton<TownManager>.Instance.DatingOwner;
        }
    }
}
