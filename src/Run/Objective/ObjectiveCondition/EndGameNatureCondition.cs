/*
 * Completes when the town's game-finished event reports an outcome equal to targetingVictory, so
 * an objective can require either winning or losing the run.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Kingdom.Run.Town;
	using TPLib;
	using UnityEngine;

	public class EndGameNatureCondition : ObjectiveCondition
	{
		[SerializeField]
		private bool targetingVictory;

		private bool victory;

		protected override bool CheckConditionMet()
		{
			return victory == targetingVictory;
		}

		protected override void RegisterEvents()
		{
			TPSingleton<TownManager>.Instance.OnGameFinished += GameFinished;
		}

		protected override void UnregisterEvents()
		{
			TPSingleton<TownManager>.Instance.OnGameFinished -= GameFinished;
		}

		private void GameFinished(bool victory)
		{
			// Once met, later game-finished events are ignored and the stored outcome is not
			// overwritten.
			if (IsConditionMet) return;

			this.victory = victory;
			UpdateConditionProgress();
		}
	}
}
