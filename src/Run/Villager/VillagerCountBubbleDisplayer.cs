/*
 * Shows a localized bubble, from the shared generic bubble pool, when a villager is born, is
 * welcomed as a neighbour, dies or is exiled. Each handler formats its message with the villager's
 * full name. It passes the displayer's FollowDatas only when OverrideFollowDatas is set, and null
 * otherwise.
 */
namespace Kingdom.Run.Villager
{
	using Application.Generic.Feedback;
	using Application.Generic.Pool;
	using Kingdom.Run.Town;
	using TPLib;
	using TPLib.Localization;

	/// <summary>
	/// Subscribes in Start and unsubscribes in OnDestroy; the TownManager's events only when it
	/// still exists, which avoids touching it during teardown.
	/// </summary>
	public class VillagerCountBubbleDisplayer : GenericBubbleDisplayer
	{
		private void OnDestroy()
		{
			// The birth event is reached through VillagersOwner rather than the TownManager
			// instance, so it is unsubscribed without the existence check.
			VillagersOwner.OnVillagerBirth            -= ShowNewVillager;
			if (TPSingleton<TownManager>.Exist())
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved  -= ShowVillagerDied;
				TPSingleton<TownManager>.Instance.VillagerOwner.OnNeighbourWelcomed -= ShowWelcomedNeighbour;
			}
		}

		private void ShowNewVillager(Villager newVillager)
		{
			TPSingleton<PoolLinker>.Instance.GenericBubblePool.ShowBubble(Localizer.Format("VillagerCount_Bubble_NewBorn", newVillager.Identity.FullName), OverrideFollowDatas ? FollowDatas : null);
		}

		private void ShowWelcomedNeighbour(Villager newVillager)
		{
			TPSingleton<PoolLinker>.Instance.GenericBubblePool.ShowBubble(Localizer.Format("VillagerCount_Bubble_WelcomedNeighbour", newVillager.Identity.FullName), OverrideFollowDatas ? FollowDatas : null);
		}

		/// <summary>
		/// The removal event covers both death and exile; IsDead chooses which message is shown.
		/// </summary>
		private void ShowVillagerDied(Villager exiledVillager)
		{
			// A removed villager that is not dead gets the exile message.
			if (exiledVillager.IsDead)
			{
				TPSingleton<PoolLinker>.Instance.GenericBubblePool.ShowBubble(Localizer.Format("VillagerCount_Bubble_Death", exiledVillager.Identity.FullName), OverrideFollowDatas ? FollowDatas : null);
			}
			else
			{
				TPSingleton<PoolLinker>.Instance.GenericBubblePool.ShowBubble(Localizer.Format("VillagerCount_Bubble_Exile", exiledVillager.Identity.FullName), OverrideFollowDatas ? FollowDatas : null);
			}
		}

		private void Start()
		{
			VillagersOwner.OnVillagerBirth            += ShowNewVillager;
			// Unlike OnDestroy, this reads the TownManager instance without checking that it
			// exists, so the TownManager must be set up before this component starts.
			TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved  += ShowVillagerDied;
			TPSingleton<TownManager>.Instance.VillagerOwner.OnNeighbourWelcomed += ShowWelcomedNeighbour;
		}
	}
}
