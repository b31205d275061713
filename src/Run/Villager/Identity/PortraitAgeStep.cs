/*
 * Manages the portrait look of one villager for one age step. It holds the authored candidate body
 * parts (by slot and sex) and color palettes, the parts actually chosen, and the villager traits
 * those choices grant. Copy takes the authored dictionaries, and Init turns them into runtime
 * constrained sets ordered by the portrait build order. After that, InitUsedPortraitElements picks
 * random choices or Deserialize restores saved indices. Every change to a chosen part or palette
 * goes through ChangeBodyPart or ChangeColorPalette, which swap the granted traits when this step
 * is the one displayed. A linked wardrobe layers clothing for the cloth slot, and the step
 * re-checks class-specific parts whenever the villager's class or work changes.
 */
using System.Collections.Generic;

namespace Kingdom.Run.Villager.Identity
{
	public class PortraitAgeStep : Framework.Save.ISerializable
	{
		/// <summary>
		/// Currently chosen part per slot id. Init replaces it with an empty dictionary once the
		/// reference sets are built, and later ChangeBodyPart calls fill it.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, Kingdom.Run.Villager.Identity.BodyPart> BodyParts { get; private set; }
		public System.Collections.Generic.Dictionary<string, Kingdom.Run.Villager.Identity.ColorPalette> ColorPalettes { get; private set; }
		public Kingdom.Run.Villager.Identity.AgeStepId Id { get { return this.id; } }
		public PortraitIdentity PortraitIdentity { get; set; }
		/// <summary>
		/// Runtime candidate sets per slot and then per female flag, built once from the authored
		/// bodyParts in Init; chosen parts and saved indices all refer to these sets.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<bool, Kingdom.Run.Villager.Identity.ConstrainedBodyParts>> RefBodyParts { get; private set; }
		public System.Collections.Generic.Dictionary<string, Kingdom.Run.Villager.Identity.ConstrainedColorPalettes> RefColorPalettes { get; private set; }
		/// <summary>
		/// Index of the step's own cloth in the cloth slot's candidate set, kept so that cloth can
		/// be restored under wardrobe layers and after loading.
		/// </summary>
		public int UnemployedClothIndex { get; private set; }

		[UnityEngine.SerializeField] AgeStepId id;
		[UnityEngine.SerializeField] Dictionary<string, Kingdom.Run.Villager.Identity.ConstrainedColorPalettes> colorPalettes;
		/// <summary>
		/// Authored candidates keyed by slot, then by whether the villager is female.
		/// </summary>
		[UnityEngine.SerializeField] Dictionary<string, Dictionary<bool, Kingdom.Run.Villager.Identity.ConstrainedBodyParts>> bodyParts;
		public Kingdom.Run.Villager.Identity.PortraitAgeStepClothesWardrobe ClothesWardrobe { get; private set; } = new Kingdom.Run.Villager.Identity.PortraitAgeStepClothesWardrobe();
		/// <summary>
		/// Grants the traits of the part and palette the portrait currently uses for this step's id
		/// in each authored slot, skipping any trait the owner refuses.
		/// </summary>
		public void AddPhysicalTraits()
		{
			if (this.colorPalettes != null)
			{
				foreach (var kvp in this.colorPalettes)
				{
					var colorPaletteTraits = this.PortraitIdentity.GetColorPalette(this.Id, kvp.Key);
					if (colorPaletteTraits.Traits != null)
						for (int traitIndex = 0; traitIndex < colorPaletteTraits.Traits.Length; traitIndex++)
						{
							if (this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.CanAddTrait(colorPaletteTraits.Traits[traitIndex]))
								this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.AddTraits(new Trait.Trait[] { colorPaletteTraits.Traits[traitIndex] });
						}
				}
			}
			if (this.bodyParts != null)
			{
				foreach (var kvp in this.bodyParts)
				{
					var bodyPartTraits = this.PortraitIdentity.GetBodyPart(this.Id, kvp.Key);
					if (bodyPartTraits.Traits != null)
						for (int traitIndex = 0; traitIndex < bodyPartTraits.Traits.Length; traitIndex++)
						{
							if (this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.CanAddTrait(bodyPartTraits.Traits[traitIndex]))
								this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.AddTraits(new Trait.Trait[] { bodyPartTraits.Traits[traitIndex] });
						}
				}
			}
		}
		/// <summary>
		/// A new slot is simply added. For an existing slot, passing the same part does nothing;
		/// otherwise the old part's traits are taken away before the swap, but only while this step
		/// is the one displayed for that slot. The new part's traits are then granted under the
		/// same condition.
		/// </summary>
		public void ChangeBodyPart(string bodyPartId, Kingdom.Run.Villager.Identity.BodyPart bodyPart)
		{
			if (!this.BodyParts.ContainsKey(bodyPartId)) this.BodyParts.Add(bodyPartId, bodyPart);
			else
			{
				if (bodyPart == this.BodyParts[bodyPartId])
					return;
				if (this.BodyParts[bodyPartId].Traits != null && this.IsBodyPartUsed(bodyPartId))
				{
					for (int traitIndex = 0; traitIndex < this.BodyParts[bodyPartId].Traits.Length; traitIndex++)
					{
						if (this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.HasTrait(this.BodyParts[bodyPartId].Traits[traitIndex].Id))
							this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.RemoveTrait(this.BodyParts[bodyPartId].Traits[traitIndex].Id);
					}
				}
				this.BodyParts[bodyPartId] = bodyPart;
			}
			if (this.BodyParts[bodyPartId].Traits != null && this.IsBodyPartUsed(bodyPartId))
			{
				for (int traitIndex = 0; traitIndex < this.BodyParts[bodyPartId].Traits.Length; traitIndex++)
				{
					if (this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.CanAddTrait(this.BodyParts[bodyPartId].Traits[traitIndex]))
						this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.AddTraits(new Trait.Trait[] { this.BodyParts[bodyPartId].Traits[traitIndex] });
				}
			}
			// For the cloth slot, records where the new part sits in this step's own set. A part
			// from elsewhere, such as a wardrobe cloth, gives -1 and leaves UnemployedClothIndex
			// unchanged.
			if (bodyPartId == this.PortraitIdentity.ClothId)
			{
				int index = this.RefBodyParts[this.PortraitIdentity.ClothId][this.PortraitIdentity.PhysicalIdentity.Female].GetBodyPartIndex(bodyPart);
				if (index != -1)
					this.UnemployedClothIndex = index;
			}
		}
		/// <summary>
		/// Same flow as ChangeBodyPart, applied to palettes and without the cloth index handling.
		/// </summary>
		public void ChangeColorPalette(string colorPaletteId, Kingdom.Run.Villager.Identity.ColorPalette colorPalette)
		{
			if (!this.ColorPalettes.ContainsKey(colorPaletteId)) this.ColorPalettes.Add(colorPaletteId, colorPalette);
			else
			{
				if (colorPalette == this.ColorPalettes[colorPaletteId])
					return;
				if (this.ColorPalettes[colorPaletteId].Traits != null && this.IsColorPaletteUsed(colorPaletteId))
				{
					for (int traitIndex = 0; traitIndex < this.ColorPalettes[colorPaletteId].Traits.Length; traitIndex++)
					{
						if (this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.HasTrait(this.ColorPalettes[colorPaletteId].Traits[traitIndex].Id))
							this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.RemoveTrait(this.ColorPalettes[colorPaletteId].Traits[traitIndex].Id);
					}
				}
				this.ColorPalettes[colorPaletteId] = colorPalette;
			}
			if (this.ColorPalettes[colorPaletteId].Traits != null && this.IsColorPaletteUsed(colorPaletteId))
			{
				for (int traitIndex = 0; traitIndex < this.ColorPalettes[colorPaletteId].Traits.Length; traitIndex++)
				{
					if (this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.CanAddTrait(this.ColorPalettes[colorPaletteId].Traits[traitIndex]))
						this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.AddTraits(new Trait.Trait[] { this.ColorPalettes[colorPaletteId].Traits[traitIndex] });
				}
			}
		}
		public void ChangeWorkClothes(Kingdom.Run.Villager.Work.Work work)
		{
			this.ClothesWardrobe.ChangeWorkClothes(work);
		}
		/// <summary>
		/// Shares the authored dictionaries with the source rather than copying their contents.
		/// Init must still run to build this step's own runtime sets.
		/// </summary>
		public void Copy(Kingdom.Run.Villager.Identity.PortraitAgeStep portraitAgeStep)
		{
			this.id = portraitAgeStep.id;
			this.colorPalettes = portraitAgeStep.colorPalettes;
			this.bodyParts = portraitAgeStep.bodyParts;
		}
		public void Init(bool reset = false)
		{
			// A reset empties the chosen parts and the clothes layers but keeps the reference
			// sets, and the null checks below then leave those sets as they are.
			if (reset)
			{
				if (this.ColorPalettes != null) this.ColorPalettes.Clear();
				else this.ColorPalettes = new System.Collections.Generic.Dictionary<string, Kingdom.Run.Villager.Identity.ColorPalette>();
				if (this.BodyParts != null) this.BodyParts.Clear(); 
				else this.BodyParts = new System.Collections.Generic.Dictionary<string, Kingdom.Run.Villager.Identity.BodyPart>();
				
				if (this.ClothesWardrobe != null) this.ClothesWardrobe.Clear();
				else this.ClothesWardrobe = new Kingdom.Run.Villager.Identity.PortraitAgeStepClothesWardrobe();
			}
			else
            {
				// Without a reset, the wardrobe is linked to this step so its clothing changes
				// reach the cloth slot.
				this.ClothesWardrobe.LinkedPortraitAgeStep = this;
			}
			// Runs once per instance. Slots are visited in the build order, so an authored slot
			// absent from ColorPalettesOrder gets no reference set; null entries are skipped too.
			if (this.colorPalettes != null && this.RefColorPalettes == null)
			{
				for (int colorPaletteIndex = 0; colorPaletteIndex < this.PortraitIdentity.PortraitBuildOrder.ColorPalettesOrder.Length; colorPaletteIndex++)
				{
					var colorPaletteIndexName = this.PortraitIdentity.PortraitBuildOrder.ColorPalettesOrder[colorPaletteIndex];
					if (this.colorPalettes.ContainsKey(colorPaletteIndexName) && this.colorPalettes[colorPaletteIndexName] != null)
					{
						var constrainedColorPalettes = UnityEngine.ScriptableObject.CreateInstance<Kingdom.Run.Villager.Identity.ConstrainedColorPalettes>();
						constrainedColorPalettes.Copy(this.colorPalettes[colorPaletteIndexName]);
						constrainedColorPalettes.AgeStep = this;
						if (this.RefColorPalettes == null) this.RefColorPalettes = new System.Collections.Generic.Dictionary<string, Kingdom.Run.Villager.Identity.ConstrainedColorPalettes>();
						this.RefColorPalettes.Add(colorPaletteIndexName, constrainedColorPalettes);
					}
				}
				// Chosen palettes start empty once the sets exist; InitUsedPortraitElements or
				// Deserialize fills them.
				this.ColorPalettes = new System.Collections.Generic.Dictionary<string, Kingdom.Run.Villager.Identity.ColorPalette>();
			}
			if (this.bodyParts != null && this.RefBodyParts == null)
			{
				for (int bodyPartsIndex = 0; bodyPartsIndex < this.PortraitIdentity.PortraitBuildOrder.BodyPartsOrder.Length; bodyPartsIndex++)
				{
					var bodyPartsIndexName = this.PortraitIdentity.PortraitBuildOrder.BodyPartsOrder[bodyPartsIndex];
					// Slots whose authored entry is null or has no sex entries get no reference
					// set.
					if (this.bodyParts.ContainsKey(bodyPartsIndexName) && this.bodyParts[bodyPartsIndexName] != null && this.bodyParts[bodyPartsIndexName].Count > 0)
					{
						if (this.RefBodyParts == null) this.RefBodyParts = new System.Collections.Generic.Dictionary<string, Dictionary<bool, Kingdom.Run.Villager.Identity.ConstrainedBodyParts>>();
						this.RefBodyParts.Add(bodyPartsIndexName, new System.Collections.Generic.Dictionary<bool, Kingdom.Run.Villager.Identity.ConstrainedBodyParts>());
						foreach (var isFemale in this.bodyParts[bodyPartsIndexName])
						{
							var constrainedBodyParts = UnityEngine.ScriptableObject.CreateInstance<Kingdom.Run.Villager.Identity.ConstrainedBodyParts>();
							// With the supporter edition, a sex entry's extension set replaces the
							// standard one when it has one.
							if (Kingdom.Application.Extension.ExtensionManager.HasSupporterEdition() &&
								this.bodyParts[bodyPartsIndexName][isFemale.Key].ExtensionBodyParts != null)
							{
								constrainedBodyParts.Copy(this.bodyParts[bodyPartsIndexName][isFemale.Key].ExtensionBodyParts);
							}
							else
							{
								constrainedBodyParts.Copy(this.bodyParts[bodyPartsIndexName][isFemale.Key]);
							}
							constrainedBodyParts.AgeStep = this;
							this.RefBodyParts[bodyPartsIndexName].Add(isFemale.Key, constrainedBodyParts);
						}
					}
				}
				this.BodyParts = new System.Collections.Generic.Dictionary<string, Kingdom.Run.Villager.Identity.BodyPart>();
			}
		}

		/// <summary>
		/// Needs Init first, since it reads the reference sets.
		/// </summary>
		public void InitUsedPortraitElements(Kingdom.Run.Villager.Identity.PortraitAgeStep.PortraitAgeStepSerialized save = null, bool reset = false)
		{
			// A new villager gets a random palette per slot and a random part per slot that suits
			// its current class and sex; a null pick leaves that slot unchosen.
			if (save == null)
			{
				if (this.RefColorPalettes != null)
				{
					foreach (var kvp in this.RefColorPalettes.Keys)
					{
						var randomColorPalette = this.RefColorPalettes[kvp].GetNewColorPalette(true);
						if (randomColorPalette != null)
							this.ChangeColorPalette(kvp, randomColorPalette);
					}
				}
				if (this.RefBodyParts != null)
				{
					foreach (var kvp in this.RefBodyParts.Keys)
					{
						var newBodyPart = this.RefBodyParts[kvp][this.PortraitIdentity.PhysicalIdentity.Female].GetNewBodyPart(this.PortraitIdentity.PhysicalIdentity.Identity.Villager.ClassesOwner.CurrentClass, true);
						if (newBodyPart != null)
							this.ChangeBodyPart(kvp, newBodyPart);
					}
				}
			}
			else
			{
				// On load, Deserialize restores the other slots; here only the cloth slot is set
				// back to the step's own cloth at UnemployedClothIndex.
				if (this.RefBodyParts != null && this.RefBodyParts.ContainsKey(this.PortraitIdentity.ClothId))
				{
					var clothBodyPart = this.RefBodyParts[this.PortraitIdentity.ClothId][this.PortraitIdentity.PhysicalIdentity.Female].GetBodyPart(this.UnemployedClothIndex);
					this.ChangeBodyPart(this.PortraitIdentity.ClothId, clothBodyPart);
				}
			}
			// Each call without reset adds the handlers again, since C# events accept the same
			// handler more than once.
			if (!reset)
            {
				this.PortraitIdentity.PhysicalIdentity.Identity.Villager.ClassesOwner.OnCurrentClassChanged += this.CheckFitWithClass;
				this.PortraitIdentity.PhysicalIdentity.Identity.Villager.OnWorkChanged += this.CheckFitWithClass;
			}
		}
		/// <summary>
		/// True when this step is the villager's current age step. It is also true when this is the
		/// base step and the current step lists the slot with a null or empty set, so the base
		/// step's part stands in for it.
		/// </summary>
		public bool IsBodyPartUsed(string bodyPartId)
		{
			if (this.Id == this.PortraitIdentity.PhysicalIdentity.PhysicalAging.CurrentStepId)
			{
				return true;
			}
			else if (this.Id == this.PortraitIdentity.BaseAgeStep && this.PortraitIdentity.CurrentAgeStep.bodyParts.ContainsKey(bodyPartId) && (this.PortraitIdentity.CurrentAgeStep.bodyParts[bodyPartId] == null || this.PortraitIdentity.CurrentAgeStep.bodyParts[bodyPartId].Count == 0))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Same rule as IsBodyPartUsed, except a palette slot counts as empty only when its entry
		/// is null.
		/// </summary>
		public bool IsColorPaletteUsed(string colorPaletteId)
		{
			if (this.Id == this.PortraitIdentity.PhysicalIdentity.PhysicalAging.CurrentStepId)
			{
				return true;
			}
			else if (this.Id == this.PortraitIdentity.BaseAgeStep && this.PortraitIdentity.CurrentAgeStep.colorPalettes.ContainsKey(colorPaletteId) && this.PortraitIdentity.CurrentAgeStep.colorPalettes[colorPaletteId] == null)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Takes away the traits granted by this step's parts and palettes. When newAgeStep is
		/// given, a trait is kept if the new step's part or palette for the same slot also carries
		/// a trait with that Id.
		/// </summary>
		public void RemovePhysicalTraits(Kingdom.Run.Villager.Identity.PortraitAgeStep newAgeStep = null)
		{
			if (this.colorPalettes != null)
			{
				Kingdom.Run.Villager.Identity.ColorPalette newColorPaletteTraits = null;
				foreach (var kvp in this.colorPalettes)
				{
					var oldColorPaletteTraits = this.PortraitIdentity.GetColorPalette(this.Id, kvp.Key);
					if (newAgeStep != null)
					{
						newColorPaletteTraits = newAgeStep.PortraitIdentity.GetColorPalette(newAgeStep.Id, kvp.Key);
					}
					if (oldColorPaletteTraits.Traits != null)
					{
						for (int traitIndex = 0; traitIndex < oldColorPaletteTraits.Traits.Length; traitIndex++)
						{
							if (this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.HasTrait(oldColorPaletteTraits.Traits[traitIndex].Id))
							{
								if (newColorPaletteTraits == null || newColorPaletteTraits.Traits == null || System.Array.Find(newColorPaletteTraits.Traits, (Trait.Trait aTrait) => { return aTrait.Id == oldColorPaletteTraits.Traits[traitIndex].Id; }) == null)
									this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.RemoveTrait(oldColorPaletteTraits.Traits[traitIndex].Id);
							}
						}
					}
				}
			}
			if (this.bodyParts != null)
			{
				Kingdom.Run.Villager.Identity.BodyPart newBodyPartTraits = null;
				foreach (var kvp in this.bodyParts)
				{
					var oldBodyPartTraits = this.PortraitIdentity.GetBodyPart(this.Id, kvp.Key);
					if (newAgeStep != null)
					{
						newBodyPartTraits = newAgeStep.PortraitIdentity.GetBodyPart(newAgeStep.Id, kvp.Key);
					}
					if (oldBodyPartTraits.Traits != null)
					{
						for (int traitIndex = 0; traitIndex < oldBodyPartTraits.Traits.Length; traitIndex++)
						{
							if (this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.HasTrait(oldBodyPartTraits.Traits[traitIndex].Id))
							{
								if (newBodyPartTraits == null || newBodyPartTraits.Traits == null || System.Array.Find(newBodyPartTraits.Traits, (Trait.Trait aTrait) => { return aTrait.Id == oldBodyPartTraits.Traits[traitIndex].Id; }) == null)
									this.PortraitIdentity.PhysicalIdentity.Identity.Villager.TraitsOwner.RemoveTrait(oldBodyPartTraits.Traits[traitIndex].Id);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Reacts to class or work changes. Any chosen part tied to a class other than the current
		/// one is swapped for a new pick for that class, and then the portrait is redrawn.
		/// </summary>
		void CheckFitWithClass()
        {
			if (this.BodyParts == null || this.BodyParts.Count == 0)
				return;
			// Keys are copied first because ChangeBodyPart writes into BodyParts inside the loop.
			var bodyPartsKeys = new System.Collections.Generic.List<string>(this.BodyParts.Keys);
			for (int bodyPartsKeyIndex = 0; bodyPartsKeyIndex < bodyPartsKeys.Count; bodyPartsKeyIndex++)
			{
				var bodyPartsKey = bodyPartsKeys[bodyPartsKeyIndex];
				if (this.BodyParts[bodyPartsKey].SpecificClass != null && this.BodyParts[bodyPartsKey].SpecificClass.Id != this.PortraitIdentity.PhysicalIdentity.Identity.Villager.ClassesOwner.CurrentClass.Id)
				{
					var newBodyPart = this.RefBodyParts[bodyPartsKey][this.PortraitIdentity.PhysicalIdentity.Female].GetNewBodyPart(this.PortraitIdentity.PhysicalIdentity.Identity.Villager.ClassesOwner.CurrentClass, false);
					this.ChangeBodyPart(bodyPartsKey, newBodyPart);
				}
			}
			this.PortraitIdentity.PhysicalIdentity.Identity.Portrait.Refresh(this.PortraitIdentity.PhysicalIdentity.Identity, false);
		}

		/// <summary>
		/// Each saved entry is a slot key plus an index into that slot's reference set. Null
		/// entries and keys with no reference set are skipped, so Init must have built the sets
		/// first.
		/// </summary>
		public void Deserialize(Framework.Save.ISerializedData serializedData)
		{
			var portraitAgeStepData = serializedData as PortraitAgeStep.PortraitAgeStepSerialized;
			int index = 0;
			if (portraitAgeStepData.ColorPalettes != null)
			{
				for (; index < portraitAgeStepData.ColorPalettes.Length; index++)
				{
					if (portraitAgeStepData.ColorPalettes[index] != null && this.RefColorPalettes.ContainsKey(portraitAgeStepData.ColorPalettes[index].Key))
						this.ChangeColorPalette(portraitAgeStepData.ColorPalettes[index].Key, this.RefColorPalettes[portraitAgeStepData.ColorPalettes[index].Key].GetColorPalette(portraitAgeStepData.ColorPalettes[index].PortraitInfoIndex));
				}
			}
			if (portraitAgeStepData.BodyParts != null)
			{
				index = 0;
				for (; index < portraitAgeStepData.BodyParts.Length; index++)
				{
					if (portraitAgeStepData.BodyParts[index] != null && this.RefBodyParts.ContainsKey(portraitAgeStepData.BodyParts[index].Key))
						this.ChangeBodyPart(portraitAgeStepData.BodyParts[index].Key, this.RefBodyParts[portraitAgeStepData.BodyParts[index].Key][this.PortraitIdentity.PhysicalIdentity.Female].GetBodyPart(portraitAgeStepData.BodyParts[index].PortraitInfoIndex));
				}
			}
			// Set last, so the saved value wins over any index ChangeBodyPart recorded while
			// restoring the cloth slot.
			this.UnemployedClothIndex = portraitAgeStepData.UnemployedClothIndex;
		}
		public Framework.Save.ISerializedData Serialize()
		{
			// Body parts are saved as indices into the reference sets, not as objects.
			bool areBodyPartsUsed = this.BodyParts != null && this.BodyParts.Count > 0;
			PortraitInfoSerialized[] bodyPartsData = areBodyPartsUsed ? new PortraitInfoSerialized[this.BodyParts.Count] : null;
			int index = 0;
			if (areBodyPartsUsed)
			{
				foreach (var kvp in this.BodyParts)
				{
					// When the cloth slot's part is not from this step's set, its entry is skipped
					// and the array keeps a null at the end. For example, three chosen parts with
					// a wardrobe cloth give two entries and one trailing null.
					if (kvp.Key != this.PortraitIdentity.ClothId || this.RefBodyParts[this.PortraitIdentity.ClothId][this.PortraitIdentity.PhysicalIdentity.Female].GetBodyPartIndex(kvp.Value) != -1)
                    {
						bodyPartsData[index] = new PortraitInfoSerialized() { Key = kvp.Key, PortraitInfoIndex = this.RefBodyParts[kvp.Key][this.PortraitIdentity.PhysicalIdentity.Female].GetBodyPartIndex(kvp.Value) };
						index++;
					} //If we are in the cloth group, only spawn the ones from this AgeStep, or we let the game find the right one to use automatically on deserialization
				}
			}
			bool areColorPalettesUsed = this.ColorPalettes != null && this.ColorPalettes.Count > 0;
			PortraitInfoSerialized[] colorPalettesData = areColorPalettesUsed ? new PortraitInfoSerialized[this.ColorPalettes.Count] : null;
			index = 0;
			if (areColorPalettesUsed)
			{
				foreach (var kvp in this.ColorPalettes)
				{
					// Palettes have no such exception: each chosen palette is stored by its index
					// in the slot's reference set.
					colorPalettesData[index] = new PortraitInfoSerialized() { Key = kvp.Key, PortraitInfoIndex = this.RefColorPalettes[kvp.Key].GetColorPaletteIndex(kvp.Value) };
					index++;
				}
			}
			return new PortraitAgeStep.PortraitAgeStepSerialized
			{
				BodyParts = bodyPartsData,
				ColorPalettes = colorPalettesData,
				UnemployedClothIndex = this.UnemployedClothIndex
			};
		}

		/// <summary>
		/// Save form of a step: indices for parts and palettes plus the unemployed cloth index.
		/// </summary>
		public class PortraitAgeStepSerialized : Framework.Save.ISerializedData
		{
			public PortraitInfoSerialized[] BodyParts { get; set; }
			public PortraitInfoSerialized[] ColorPalettes { get; set; }
			public int UnemployedClothIndex { get; set; }
		}
		public class PortraitInfoSerialized : Framework.Save.ISerializedData
		{
			public string Key { get; set; }
			public int PortraitInfoIndex { get; set; }
		}
	}
}
