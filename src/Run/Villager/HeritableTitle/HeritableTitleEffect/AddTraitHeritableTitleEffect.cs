/*
 * A heritable title effect that gives the villager the configured trait when triggered. It
 * describes itself with a localized text built from its effect key and the trait's localized name,
 * and its Init has nothing to prepare.
 */
namespace Kingdom.Run.Villager.HeritableTitle.HeritableTitleEffect
{
	using System;
	using TPLib.Localization;
	using UnityEngine;

	[Serializable]
	public class AddTraitHeritableTitleEffect : HeritableTitleEffect
	{
		#region FIELDS

		#region SERIALIZED

		/// <summary>
		/// The single trait added by TriggerEffect and named in the description;
		/// EffectDescLocalised reads its NameLocaKey, so it has to be assigned.
		/// </summary>
		[SerializeField]
		private Trait.Trait trait;

		#endregion

		#region NOT SERIALIZED
		#endregion

		#endregion

		//  ███╗   ███╗███████╗████████╗██╗  ██╗ ██████╗ ██████╗ ███████╗
		//  ████╗ ████║██╔════╝╚══██╔══╝██║  ██║██╔═══██╗██╔══██╗██╔════╝
		//  ██╔████╔██║█████╗     ██║   ███████║██║   ██║██║  ██║███████╗
		//  ██║╚██╔╝██║██╔══╝     ██║   ██╔══██║██║   ██║██║  ██║╚════██║
		//  ██║ ╚═╝ ██║███████╗   ██║   ██║  ██║╚██████╔╝██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝   ╚═╝   ╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝

		#region METHODS

		#region PUBLIC

		#region STATIC
		#endregion

		#region CLASS & STRUCT
		#endregion

		#region INHERITED

		public override void Init()
		{

		}

		public override void TriggerEffect(Villager owner)
		{
			// The trait is added without a trait source, and the flags are passed through to
			// AddTraits unchanged.
			TraitSource.TraitSource source = null;

			owner.TraitsOwner.AddTraits(new[] { trait }, false, false, false, true, source);
		}

		#endregion

		#region ABSTRACT
		#endregion

		#region VIRTUAL
		#endregion

		#endregion

		#region PROTECTED

		#region STATIC
		#endregion

		#region CLASS & STRUCT
		#endregion

		#region INHERITED
		#endregion

		#region ABSTRACT
		#endregion

		#region VIRTUAL
		#endregion

		#endregion

		#region PRIVATE

		#region STATIC
		#endregion

		#region CLASS & STRUCT
		#endregion

		#region INHERITED
		#endregion

		#region ABSTRACT
		#endregion

		#region VIRTUAL
		#endregion

		#endregion

		#endregion

		//  ██████╗ ██████╗  ██████╗ ██████╗ ███████╗██████╗ ████████╗██╗███████╗███████╗
		//  ██╔══██╗██╔══██╗██╔═══██╗██╔══██╗██╔════╝██╔══██╗╚══██╔══╝██║██╔════╝██╔════╝
		//  ██████╔╝██████╔╝██║   ██║██████╔╝█████╗  ██████╔╝   ██║   ██║█████╗  ███████╗
		//  ██╔═══╝ ██╔══██╗██║   ██║██╔═══╝ ██╔══╝  ██╔══██╗   ██║   ██║██╔══╝  ╚════██║
		//  ██║     ██║  ██║╚██████╔╝██║     ███████╗██║  ██║   ██║   ██║███████╗███████║
		//  ╚═╝     ╚═╝  ╚═╝ ╚═════╝ ╚═╝     ╚══════╝╚═╝  ╚═╝   ╚═╝   ╚═╝╚══════╝╚══════╝

		#region PROPERTIES

		public Trait.Trait Trait => trait;

		/// <summary>
		/// With the id AddTrait, the inherited EffectDescLocaKey becomes
		/// HeritableTitleEffect_Description_AddTrait.
		/// </summary>
		public override string Id => Constants.Id;

		/// <summary>
		/// The localized trait name is the format argument of the effect's description text.
		/// </summary>
		public override string EffectDescLocalised => Localizer.Format(EffectDescLocaKey, Localizer.Get(trait.NameLocaKey));
		#endregion
	}

	/// <summary>
	/// Holds the id string this effect reports through Id.
	/// </summary>
	public class Constants
	{
		public const string Id = "AddTrait";
	}
}
