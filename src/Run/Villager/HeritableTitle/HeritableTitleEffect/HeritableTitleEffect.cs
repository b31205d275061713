/*
 * Base for effects tied to a heritable title: each subclass supplies an id, a localized
 * description and what happens to a villager when it triggers. HeritableTitleEffects sets
 * HeritableTitle on each effect and then calls its Init.
 */
namespace Kingdom.Run.Villager.HeritableTitle.HeritableTitleEffect
{
	using System;
	using TPLib;

	[Serializable]
	public abstract class HeritableTitleEffect
	{
		//  ██████╗ ██████╗  ██████╗ ██████╗ ███████╗██████╗ ████████╗██╗███████╗███████╗
		//  ██╔══██╗██╔══██╗██╔═══██╗██╔══██╗██╔════╝██╔══██╗╚══██╔══╝██║██╔════╝██╔════╝
		//  ██████╔╝██████╔╝██║   ██║██████╔╝█████╗  ██████╔╝   ██║   ██║█████╗  ███████╗
		//  ██╔═══╝ ██╔══██╗██║   ██║██╔═══╝ ██╔══╝  ██╔══██╗   ██║   ██║██╔══╝  ╚════██║
		//  ██║     ██║  ██║╚██████╔╝██║     ███████╗██║  ██║   ██║   ██║███████╗███████║
		//  ╚═╝     ╚═╝  ╚═╝ ╚═════╝ ╚═╝     ╚══════╝╚═╝  ╚═╝   ╚═╝   ╚═╝╚══════╝╚══════╝

		#region PROPERTIES

		public abstract string EffectDescLocalised { get; }
		
		/// <summary>
		/// Derived from Id, e.g. an Id of AddTrait gives HeritableTitleEffect_Description_AddTrait;
		/// subclasses may override it.
		/// </summary>
		public virtual string EffectDescLocaKey => "HeritableTitleEffect_Description_" + Id;

		public abstract string Id { get; }

		/// <summary>
		/// The title this effect belongs to, assigned before Init runs.
		/// </summary>
		public HeritableTitle HeritableTitle { get; set; }

		#endregion

		#region METHODS

		#region PUBLIC

		#region STATIC
		#endregion

		#region CLASS & STRUCT
		#endregion

		#region INHERITED
		#endregion

		#region ABSTRACT

		public abstract void Init();

		/// <summary>
		/// owner is the villager the effect acts on.
		/// </summary>
		public abstract void TriggerEffect(Villager owner);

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
	}
}
