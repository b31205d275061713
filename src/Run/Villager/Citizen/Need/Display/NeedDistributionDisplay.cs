/*
 * Sends one NeedOwner to a set of per-category need displays. Whenever the owner reports that a
 * new need is available, it sends the owner to all of them again and refreshes them.
 * FillEmptyNeedBox creates locked slots in the matching category for each level of each range in
 * the town's need level distribution.
 */
using Framework;
using Kingdom.Run.Town;
using Sirenix.Utilities;
using System.Linq;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Need.Display
{
	public class NeedDistributionDisplay : MonoBehaviour
	{
		#region Serialized
		[SerializeField]
		private NeedCategoryDisplay[] needCategoryDisplays;
		#endregion Serialized

		#region Fields/Properties
		private NeedOwner needOwner;
		#endregion Fields/Properties

		public void ChangeNeedOwner(NeedOwner newNeedOwner)
		{
			// Returns early for the same owner, so the event handler is never added twice.
			if(newNeedOwner == needOwner)
			{
				return;
			}

			if(needOwner != null)
			{
				needOwner.OnNewNeedAvailable -= ChangeNeedOwnerForCategories;
			}

			needOwner = newNeedOwner;

			if(needOwner != null)
			{
				needOwner.OnNewNeedAvailable += ChangeNeedOwnerForCategories;
			}

            // Categories receive the owner even when it is null.
            needCategoryDisplays.ForEach(x => x.ChangeNeedOwner(needOwner));
        }

		public void FillEmptyNeedBox()
		{
            for (int j = 0; j < TownManager.Instance.NeedLevelDistribution.NeedLevels.Length; j++)
            {
                NeedLevelDistribution.NeedLevel needLevel = TownManager.Instance.NeedLevelDistribution.NeedLevels[j];
                // The loop runs Length() + 1 times from LevelNeeded.x. For example, if Length()
                // returns 2 with x = 2, levels 2, 3 and 4 are visited.
                for (int k = 0; k < needLevel.LevelNeeded.Length() + 1; k++)
                {
                    int level = needLevel.LevelNeeded.x + k;
                    // The category comes from the first need of the level entry. Levels whose
                    // category has no display are skipped.
                    NeedCategoryDisplay categoryLayout = needCategoryDisplays.FirstOrDefault(x => x.NeedCategory == needLevel.Need[0].Need.Category);
                    if(categoryLayout != null)
					{
                        // Subtracting 1 gives the zero-based level that need displays use, since
                        // NeedDisplay shows targetLevel + 1.
                        categoryLayout.CreateLockedNeed(level - 1);
					}
                }
            }
        }

        public void Refresh()
        {
            foreach(NeedCategoryDisplay needLayout in needCategoryDisplays)
            {
                needLayout.Refresh();
            }
        }

        private void ChangeNeedOwnerForCategories()
		{
            needCategoryDisplays.ForEach(x => x.ChangeNeedOwner(needOwner));
            Refresh();
		}
	}
}
