namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Kingdom.Run.Couple;
	using Kingdom.Run.Villager;
	using Kingdom.Run.Villager.Topic;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using TPLib.Log;
	using UnityEngine;

	/// <summary>
	/// Objective condition : when a weeding goes right, count amount of topic.
	/// If a topic correspondance is found, count it.
	/// The condition is met once the targeted amount of topic is reached. This condition is used in the heritage condition too.
	/// </summary>
	public class MarriedWithTopicsCondition : ObjectiveCondition
	{
		/// <summary>
		/// One expected topic and whether it must be liked or disliked.
		/// </summary>
		[Serializable]
		public class MarriedTopic
		{
			[SerializeField]
			private Topic targetTopic;
			[SerializeField]
			private bool isLiked;

			public Topic TargetTopic => targetTopic;
			public bool IsLiked => isLiked;
		}

		[SerializeField]
		private MarriedTopic[] marriedTopics;

		[SerializeField]
		private int minimumTopicNeeded;

		protected int currentAmountOfTopic;
		protected MarriedTopic[] MarriedTopics => marriedTopics;
		protected int MinimumTopicNeeded => minimumTopicNeeded;

		protected override bool CheckConditionMet()
		{
			// With minimumTopicNeeded at zero or below, any wedding meets the condition.
			return currentAmountOfTopic >= minimumTopicNeeded;
		}

		protected override void RegisterEvents()
		{
			MarriedCouple.OnVillagersMarried += CheckTopics;
		}

		protected virtual void CheckTopics(Villager villagerA, Villager villagerB)
		{
			// Pools both spouses' topics, so a topic held by either one counts.
			List<Topic> topics = new();
			topics.AddRange(villagerA.TopicsOwner.Topics.Values);
			topics.AddRange(villagerB.TopicsOwner.Topics.Values);

			// Counting restarts for each wedding; progress is not carried between couples.
			currentAmountOfTopic = 0;

			for (int i = 0; i < marriedTopics.Length; i++)
			{
				if (currentAmountOfTopic >= minimumTopicNeeded) break;

				// Takes the first pooled topic with that id, villager A's before villager B's, so
				// B's copy is ignored when A holds it with the other like state.
				Topic topic = topics.FirstOrDefault(x => x.Id == marriedTopics[i].TargetTopic.Id);

				if (topic != null && topic.IsLiked == marriedTopics[i].IsLiked)
				{
					currentAmountOfTopic++;

					// Progress is only pushed once the minimum is reached; partial counts are
					// never reported.
					if (CheckConditionMet())
					{
						UpdateConditionProgress();
						break;
					}
				}
			}
		}

		protected override void UnregisterEvents()
		{
			MarriedCouple.OnVillagersMarried -= CheckTopics;
		}
	}
}
