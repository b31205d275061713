/*
 * Holds the effects a heritable title runs when a designated heir or a title is revoked. Init
 * links every effect to LinkedTitle and initializes it, so LinkedTitle has to be set first; the
 * trigger methods then run the matching list on a villager.
 */
namespace Kingdom.Run.Villager.HeritableTitle
{
	using System;
	using HeritableTitleEffect;
	using UnityEngine;

	[Serializable]
	public class HeritableTitleEffects
	{
		#region SERIALIZED_FIELDS

		/// <summary>
		/// SerializeReference lets the array hold any concrete HeritableTitleEffect subclass.
		/// </summary>
		[SerializeField, SerializeReference, Tooltip("Effects triggered when a designated heir has been revoked")]
		private HeritableTitleEffect.HeritableTitleEffect[] revokeDesignatedHeirEffects;

		[SerializeField, SerializeReference, Tooltip("Effects triggered when a title has been revoked")]
		private HeritableTitleEffect.HeritableTitleEffect[] revokeTitleEffects;

		#endregion

		#region PROPERTIES

		public HeritableTitle                                                  LinkedTitle                     { get; set; }
		public HeritableTitleEffect.HeritableTitleEffect[] RevokeDesignatedHeirEffects => revokeDesignatedHeirEffects;
		public HeritableTitleEffect.HeritableTitleEffect[] RevokeTitleEffects          => revokeTitleEffects;

		#endregion

		#region METHODS

		public void Init()
		{
			if (revokeDesignatedHeirEffects != null && revokeDesignatedHeirEffects.Length > 0)
			{
				for (int i = 0; i < revokeDesignatedHeirEffects.Length; i++)
				{
					// The link is set before Init, so an effect's own Init can already use its
					// title.
					revokeDesignatedHeirEffects[i].HeritableTitle = LinkedTitle;

					revokeDesignatedHeirEffects[i].Init();
				}
			}

			if (revokeTitleEffects != null && revokeTitleEffects.Length > 0)
			{
				for (int i = 0; i < revokeTitleEffects.Length; i++)
				{
					revokeTitleEffects[i].HeritableTitle = LinkedTitle;

					revokeTitleEffects[i].Init();
				}
			}
		}

		public void TriggerRevokeDesignatedHeirEffects(Villager villager)
		{
			// Exiled villagers receive no effects from either list.
			if (villager.IsExiled) return;

			if (revokeDesignatedHeirEffects != null && revokeDesignatedHeirEffects.Length > 0)
			{
				for (int i = 0; i < revokeDesignatedHeirEffects.Length; i++)
				{
					// Effects run in array order; a null or empty list does nothing.
					revokeDesignatedHeirEffects[i].TriggerEffect(villager);
				}
			}
		}

		public void TriggerRevokeTitleEffects(Villager villager)
		{
			if (villager.IsExiled) return;

			if (revokeTitleEffects != null && revokeTitleEffects.Length > 0)
			{
				for (int i = 0; i < revokeTitleEffects.Length; i++)
				{
					revokeTitleEffects[i].TriggerEffect(villager);
				}
			}
		}

		#endregion
	}
}
