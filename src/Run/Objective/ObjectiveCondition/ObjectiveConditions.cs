/*
 * Holds an objective's ordered conditions and wires each one to the objective's completion check.
 * Init numbers and initialises them; for a fresh objective it also subscribes them at once, while
 * for a saved objective Deserialize subscribes only those still unmet. Serialization stores one
 * entry per condition, matched back by array position.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Framework.Save;
	using UnityEngine;

	public class ObjectiveConditions : ISerializable
	{
		public class ObjectiveConditionsSerialized : ISerializedData
		{
			public ObjectiveCondition.ObjectiveConditionSerialized[] ConditionsSerialized { get; set; }
		}

		[SerializeField]
		private ObjectiveCondition[] conditions = new ObjectiveCondition[0];

		public ObjectiveCondition[] Conditions => conditions;

		public IObjectiveConditionContainer LinkedObjective { get; set; }

		public bool AreConditionsMet()
		{
			for (int i = 0; i < Conditions.Length; i++)
			{
				// An empty condition array counts as all met.
				if (Conditions[i].IsConditionMet == false) return false;
			}

			return true;
		}

		public void Init(ISerializedData serializedData)
		{
			for (int i = 0; i < Conditions.Length; i++)
			{
				// The array position becomes the index used in each condition's localization key.
				Conditions[i].ConditionIndex = i;
				Conditions[i].LinkedObjective = LinkedObjective;
				Conditions[i].Init();

				// With saved data, subscription is left to Deserialize, which must run after Init
				// so that it does not overwrite the state Init resets.
				if (serializedData == null)
				{
					Conditions[i].OnConditionMet += LinkedObjective.CheckObjectiveCompleted;
					Conditions[i].AddListeners();
				}
			}
		}

		public void RemoveConditionsListeners()
		{
			for (int i = 0; i < Conditions.Length; i++)
			{
				Conditions[i].OnConditionMet -= LinkedObjective.CheckObjectiveCompleted;
				Conditions[i].RemoveListeners();
			}
		}

		public void ForceConditionsMet()
		{
			for (int i = 0; i < Conditions.Length; i++)
			{
				Conditions[i].ForceConditionMet();
			}
		}

		public void Deserialize(ISerializedData serializedData)
		{
			// Saved entries are matched to conditions by position; entries beyond the array are
			// ignored, and conditions without an entry get no listeners.
			ObjectiveConditionsSerialized data = serializedData as ObjectiveConditionsSerialized;
			if (data.ConditionsSerialized != null && data.ConditionsSerialized.Length > 0)
			{
				for (int i = 0; i < data.ConditionsSerialized.Length; i++)
				{
					if (i < Conditions.Length)
					{
						Conditions[i].Deserialize(data.ConditionsSerialized[i]);

						// if not already fulfilled
						if (!Conditions[i].IsConditionMet && LinkedObjective != null)
						{
							Conditions[i].OnConditionMet += LinkedObjective.CheckObjectiveCompleted;
							Conditions[i].AddListeners();
						}
					}
				}
			}
		}

		public ISerializedData Serialize()
		{
			ObjectiveCondition.ObjectiveConditionSerialized[] data = new ObjectiveCondition.ObjectiveConditionSerialized[Conditions.Length];

			for (int i = 0; i < Conditions.Length; i++)
			{
				// Each subclass's serialized type derives from ObjectiveConditionSerialized, so
				// the cast keeps a full entry for each of these conditions.
				data[i] = Conditions[i].Serialize() as ObjectiveCondition.ObjectiveConditionSerialized;
			}

			return new ObjectiveConditionsSerialized()
			{
				ConditionsSerialized = data,
			};
		}
	}
}
