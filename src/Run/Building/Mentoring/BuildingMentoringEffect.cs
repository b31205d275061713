/*
 * An abstract base for mentoring effects, which each give an Id, a description, Init,
 * TriggerEffect and save hooks. The tooltip sprite is the custom sprite only when
 * overrideTooltipSprite is set; otherwise it is null.
 */
using System;
using Framework.Save;
using Kingdom.Run.Building.BuildingProduction;
using UnityEngine;

namespace Kingdom.Run.Building.Mentoring
{
	[Serializable]
	public abstract class BuildingMentoringEffect : ISerializable
	{
		public abstract class BuildingMentoringEffectSerialized : ISerializedData
		{
		}

		[SerializeField]
		private bool overrideTooltipSprite;

		[SerializeField]
		private Sprite customTooltipSprite;

		public abstract string DescriptionLoca { get; }

		public abstract string Id { get; }

		/// <summary>
		/// Subclasses use this key with Localizer.Format, so each Id needs a matching localization
		/// entry.
		/// </summary>
		protected string DescriptionKey => "Mentoring_Effect_Description_" + Id;

		public virtual Sprite TooltipSprite
		{
			get
			{
				if (!overrideTooltipSprite)
				{
					return null;
				}
				return customTooltipSprite;
			}
		}

		public abstract void Init();

		public abstract void TriggerEffect(WorkerSlot workerSlot);

		public abstract void Deserialize(ISerializedData serializedData);

		public abstract ISerializedData Serialize();
	}
}
