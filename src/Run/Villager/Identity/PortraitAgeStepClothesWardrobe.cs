/*
 * Layers clothes for the cloth slot of one age step. Unemployed, heir, work and event clothes each
 * sit in a named layer with a priority inside a PortraitAgeStepWardrobe. Work, heir and event
 * requests look up the cloth in the global settings wardrobe by step, layer, cloth id and sex,
 * then add or remove that layer. When the wardrobe reports a change, its current part is written
 * into the linked step's cloth slot and the portrait is redrawn. This needs LinkedPortraitAgeStep,
 * which PortraitAgeStep.Init sets when not resetting.
 */
namespace Kingdom.Run.Villager.Identity
{
    public class PortraitAgeStepClothesWardrobe
	{
		public Kingdom.Run.Villager.Identity.PortraitAgeStepWardrobe ClothesWardrobe { get; private set; } = new Kingdom.Run.Villager.Identity.PortraitAgeStepWardrobe();
		/// <summary>
		/// Clothes can change only once this is linked to a step whose reference sets contain the
		/// cloth slot.
		/// </summary>
		public bool CanChangeClothes { get { return this.LinkedPortraitAgeStep != null && this.LinkedPortraitAgeStep.RefBodyParts.ContainsKey(this.LinkedPortraitAgeStep.PortraitIdentity.ClothId); } }

		public void AddClothes(string bodyPartLayerId, Kingdom.Run.Villager.Identity.BodyPart bodyPart, int priority)
        {
			this.ChangeClothesWardrobeBodyPart(bodyPartLayerId, true, priority, bodyPart);
		}
		public void RemoveClothes(string bodyPartLayerId)
        {
			this.ChangeClothesWardrobeBodyPart(bodyPartLayerId, false, 100);
		}

		public void ChangeEventClothes(string bodyPartId)
		{
			if (!this.CanChangeClothes) return;
			this.ChangeClothes(bodyPartId, "EventClothes", Constants.EventClothesPriority);
		}
		public void ChangeHeirClothes(HeritableTitle.HeritableTitle title)
		{
			if (!this.CanChangeClothes) return;
			this.ChangeClothes(title?.HeirClothId, "HeirClothes", Constants.HeirClothesPriority);
		}
		public void ChangeWorkClothes(Work.Work work)
        {
			if (!this.CanChangeClothes) return;
			this.ChangeClothes(work?.ClothId, "WorkClothes", Constants.WorkClothesPriority);
		}

		public void Clear()
        {
            if (this.ClothesWardrobe == null) this.ClothesWardrobe = new Kingdom.Run.Villager.Identity.PortraitAgeStepWardrobe();
			else this.ClothesWardrobe.Clear();
		}
		public void SetUnemployedClothes(Kingdom.Run.Villager.Identity.BodyPart newClothes)
        {
			if (newClothes != null)
			{
				this.ClothesWardrobe.AddBodyPart("UnemployedClothes", newClothes, Constants.UnemployedClothesPriority);
			}
		}

		/// <summary>
		/// A null or empty cloth id removes the layer, so a work with no cloth id takes the work
		/// layer off.
		/// </summary>
		protected void ChangeClothes(string clothId, string wardRobeLayerId, int priority)
		{
			if (!string.IsNullOrEmpty(clothId))
			{
				this.AddClothes(wardRobeLayerId, this.GetClothBodyPart(wardRobeLayerId, clothId), priority);
			}
			else
			{
				this.RemoveClothes(wardRobeLayerId);
			}
		}

		/// <summary>
		/// The portrait is updated only when AddBodyPart or RemoveBodyPart reports a change;
		/// otherwise newBodyPart stays null and RefreshClothesBodyPart does nothing. Adding a null
		/// cloth changes nothing.
		/// </summary>
		protected void ChangeClothesWardrobeBodyPart(string bodyPartId, bool mustAdd, int clothPriority = 100, BodyPart clothBodyPart = null)
		{
			Kingdom.Run.Villager.Identity.BodyPart newBodyPart = null;
			bool haveWardrobeChanged = false;
			if (mustAdd)
            {
				if (clothBodyPart != null)
				{
					haveWardrobeChanged = this.ClothesWardrobe.AddBodyPart(bodyPartId, clothBodyPart, clothPriority);
				}
			}
			else
            {
				haveWardrobeChanged = this.ClothesWardrobe.RemoveBodyPart(bodyPartId);
			}

			CheckUpdateUnemployedClothes();

			if (haveWardrobeChanged)
			{
				newBodyPart = this.ClothesWardrobe.GetCurrentBodyPart();
			}
			this.RefreshClothesBodyPart(newBodyPart);
		}

		/// <summary>
		/// When the wardrobe holds exactly one part, the unemployed layer is added at priority 1
		/// using the step's own cloth at UnemployedClothIndex.
		/// </summary>
		protected void CheckUpdateUnemployedClothes()
        {
			if (this.ClothesWardrobe.BodyPartsNb == 1)
			{
				this.SetUnemployedClothes(this.LinkedPortraitAgeStep.RefBodyParts[this.LinkedPortraitAgeStep.PortraitIdentity.ClothId][this.LinkedPortraitAgeStep.PortraitIdentity.PhysicalIdentity.Female].GetBodyPart(this.LinkedPortraitAgeStep.UnemployedClothIndex));
			}
		}
		protected Kingdom.Run.Villager.Identity.BodyPart GetClothBodyPart(string wardrobeLayerId, string clothId)
        {
			return TPLib.TPSingleton<Kingdom.Application.Generic.SettingsLinker>.Instance.ClothesWardrobe.GetBodyPart(this.LinkedPortraitAgeStep.Id, wardrobeLayerId, clothId, this.LinkedPortraitAgeStep.PortraitIdentity.PhysicalIdentity.Female);
		}

		/// <summary>
		/// Writing through ChangeBodyPart keeps the villager's traits in line with the cloth shown.
		/// </summary>
		protected void RefreshClothesBodyPart(Kingdom.Run.Villager.Identity.BodyPart newBodyPart)
        {
			if (this.LinkedPortraitAgeStep == null)
				return;
			if (newBodyPart != null)
			{
				this.LinkedPortraitAgeStep.ChangeBodyPart(this.LinkedPortraitAgeStep.PortraitIdentity.ClothId, newBodyPart);
				this.LinkedPortraitAgeStep.PortraitIdentity.PhysicalIdentity.Identity.Portrait.Refresh(this.LinkedPortraitAgeStep.PortraitIdentity.PhysicalIdentity.Identity, false);
			}
        }

		public Kingdom.Run.Villager.Identity.PortraitAgeStep LinkedPortraitAgeStep { get; set; }

		/// <summary>
		/// Unemployed is lowest at 1 and event highest at 200, with heir at 50 and work at 100
		/// between them.
		/// </summary>
		public class Constants
        {
			public const int UnemployedClothesPriority = 1;
			public const int HeirClothesPriority = 50;
			public const int WorkClothesPriority = 100;
			public const int EventClothesPriority = 200;
		}
	}
}
