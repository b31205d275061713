namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Kingdom.Run.Couple;
	using Kingdom.Run.Villager;
	using Kingdom.Run.Villager.Topic;
	using System.Linq;

	/// <summary>
	/// Objective condition : When a wedding happens, count the topics both villagers share with the targeted like or dislike
	/// </summary>
	public class MarriedWithCommonTopicsCondition : MarriedWithTopicsCondition
	{
		/// <summary>
		/// Unlike the base class, a topic counts only when both villagers hold it with the targeted
		/// like or dislike.
		/// </summary>
		protected override void CheckTopics(Villager villagerA, Villager villagerB)
		{
			// The count restarts for every wedding; matches from earlier couples are never added
			// together.
			currentAmountOfTopic = 0;

			for (int i = 0; i < MarriedTopics.Length; i++)
			{
				// Stops scanning once enough shared topics are found.
				if (currentAmountOfTopic >= MinimumTopicNeeded) break;

				Topic topicA = villagerA.TopicsOwner.Topics.Values.FirstOrDefault(x => x.Id == MarriedTopics[i].TargetTopic.Id);
				Topic topicB = villagerB.TopicsOwner.Topics.Values.FirstOrDefault(x => x.Id == MarriedTopics[i].TargetTopic.Id);

				// If villager A and B have a common topic
				if (topicA != null && topicA.IsLiked == MarriedTopics[i].IsLiked && topicB != null && topicB.IsLiked == MarriedTopics[i].IsLiked)
				{
					currentAmountOfTopic++;

					if (CheckConditionMet())
					{
						UpdateConditionProgress();
						break;
					}
				}
			}
		}
	}
}
