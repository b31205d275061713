/*
 * Holds the tuning values for computing affinity between two villagers: a base chance, per-topic
 * and mutual bonuses and maluses, an orientation malus, a same-class bonus, an age window with its
 * bonus, and a stat with a bonus range. There is no logic here. Each private serialized field is
 * edited in the Unity inspector and exposed through a read-only property.
 */
using System;
using Kingdom.Application.Formula;
using Kingdom.Run.Stat;
using UnityEngine;

namespace Kingdom.Run.Couple
{
	/// <summary>
	/// Serializable lets Unity store this object as a nested field inside a component or asset, so
	/// the values are kept with that owner.
	/// </summary>
	[Serializable]
	public class AffinitySettings
	{
		#region Inspector

		/// <summary>
		/// These getters only read the fields, so the values can change only through the inspector
		/// or deserialization.
		/// </summary>
		public float AgeBonusValue => ageBonusValue;

		public int AgeRange => ageRange;

		public float BaseChance => baseChance;

		public float MutualAgreementUniqueBonus => mutualAgreementUniqueBonus;

		public float MutualDisagreementUniqueMalus => mutualDisagreementUniqueMalus;

		public float SexualOrientationIncompatibleMalus => sexualOrientationIncompatibleMalus;

		/// <summary>
		/// This bonus and the malus below cover the two opposite cases of both villagers having an
		/// opinion on a topic.
		/// </summary>
		public float TopicSameInterestBonus => topicSameInterestBonus;
		public float TopicDifferentInterestMalus => topicDifferentInterestMalus;

		public float TopicLikedNotMutualBonus => topicLikedNotMutualBonus;

		public float TopicDislikedNotMutualMalus => topicDislikedNotMutualMalus;

		/// <summary>
		/// Gets the stat that gives a bonus.
		/// </summary>
		public Stat.Stat StatBonus => statBonus;

		/// <summary>
		/// Gets the range of the stat bonus.
		/// </summary>
		public Vector2 StatBonusRange => statBonusRange;

		/// <summary>
		/// The property name differs from its backing field sameClassBonus.
		/// </summary>
		public float SameClassBonusValue => sameClassBonus;

		/// <summary>
		/// Range attributes only restrict the inspector slider; values loaded from serialized data
		/// are not clamped by them.
		/// </summary>
		[SerializeField] [Range(0f, 1f)] private float baseChance = 0.2f;

		[SerializeField] [Range(0f, 1f)] [Tooltip("A bonus when both villagers have an agreement on a topic, or both validate a condition on a 'neutral' liked topic for each other.")]
		private float mutualAgreementUniqueBonus = 0.025f;

		[SerializeField] [Range(0f, 1f)] [Tooltip("A malus when both villagers have a disagreement on a topic, or both validate a condition on a 'neutral' disliked topic for each other.")]
		private float mutualDisagreementUniqueMalus = 0.02f;

		[SerializeField] [Range(0f, 1f)] [Tooltip("A malus when a villager is paired when someone NOT corresponding to their sexual orientation.(can be applied 2 times)")]
		private float sexualOrientationIncompatibleMalus = 0.25f;

		[SerializeField] [Range(0f, 1f)] [Tooltip("A bonus when 2 villagers have the same interest on a topic (they both like or dislike the topic)")]
		private float topicSameInterestBonus = 0.0425f;

		[SerializeField] [Range(0f, 1f)] [Tooltip("A malus when 2 villagers have a different interest on a topic (one likes it and the other dislikes it)")]
		private float topicDifferentInterestMalus = 0.0375f;

		[SerializeField] [Range(0f, 1f)] [Tooltip("A bonus when a villager likes a topic but the other has no opinion on it and matches at least one condition of the topic")]
		private float topicLikedNotMutualBonus = 0.015f;

		[SerializeField] [Range(0f, 1f)] [Tooltip("A malus when a villager dislikes a topic but the other has no opinion on it and matches at least one condition of the topic")]
		private float topicDislikedNotMutualMalus = 0.01f;

		/// <summary>
		/// Gets the stat that gives a bonus.
		/// </summary>
		[SerializeField] private Stat.Stat statBonus;

		[SerializeField] [Range(0f, 1f)] private float sameClassBonus = 0.05f;

		/// <summary>
		/// The value is an int with a float-typed Range, so the inspector shows an integer slider
		/// from 0 to 15.
		/// </summary>
		[SerializeField] [Range(0f, 15f)] private int ageRange = 5;

		/// <summary>
		/// This bonus is kept separate from ageRange, which only defines the window in which it
		/// applies.
		/// </summary>
		[SerializeField] [Range(0f, 1f)] private float ageBonusValue = 0.04f;

		/// <summary>
		/// Gets the range of the stat bonus.
		/// </summary>
		[SerializeField] private Vector2 statBonusRange = new Vector2(-0.05f, 0.05f);

		#endregion
	}
}
