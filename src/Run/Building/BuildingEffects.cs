/*
 * Groups a building's optional production, mentoring and passive effect sets and forwards each
 * call to whichever of them exists, so callers never check the parts for null themselves. Init
 * needs Building to be assigned first, because it hands that building to the passive effects and
 * links the production effects back to this object. Production triggers also increase
 * TriedToProduceCount, which Init resets to zero. Serialize writes only the production part;
 * mentoring and passive effects are not saved here.
 */
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Run.Building.BuildingPassive;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using UnityEngine;

namespace Kingdom.Run.Building
{
	[System.Serializable]
	public class BuildingEffects : ISerializable
	{

		[SerializeField, SerializeReference] 
        private BuildingProductionEffects buildingProductionEffects;
        [SerializeField, SerializeReference] private BuildingMentoringEffects buildingMentoringEffects;

		[SerializeField, SerializeReference] private BuildingPassiveEffects passiveEffects;

		
		#region Getter / Setter

        public Kingdom.Run.Building.Building Building { get; set; }

        public bool HasConditions => buildingProductionEffects != null && buildingProductionEffects.HasConditions;
		public bool HasPassiveEffects => passiveEffects != null && passiveEffects.HasPassiveEffects;
		public bool HasProdEffects => buildingProductionEffects != null && buildingProductionEffects.HasProdEffects;

		public BuildingPassiveEffects PassiveEffects => passiveEffects;

		public BuildingProductionEffects ProductionsEffects => buildingProductionEffects;
		public BuildingMentoringEffects MentoringEffects => buildingMentoringEffects;
		
		public int TriedToProduceCount { get; set; }
		#endregion


		#region Methods Public
		
		/// <summary>
		/// With no production effects there are no conditions that could fail, so the slot is
		/// accepted.
		/// </summary>
		public bool TryApplyConditions(WorkerSlot workerSlot)
		{
			if (buildingProductionEffects == null)
			{
				return true;
			}

			return buildingProductionEffects.TryApplyConditions(workerSlot);
		}

		public void EnablePassiveEffects()
		{
			passiveEffects?.EnableEffects();
		}
		

		/// <summary>
		/// Passive text comes first, then production text, joined by a newline. A part is included
		/// only when its Has flag is true, not merely when its object exists. If neither flag is
		/// true, the result is an empty string.
		/// </summary>
		public string GetDescriptionLoca()
		{
			List<string> descriptionParts = new List<string>();
			AddDescriptionPart(HasPassiveEffects, passiveEffects?.GetDescriptionLoca(), ref descriptionParts);
			AddDescriptionPart(HasProdEffects, buildingProductionEffects?.GetDescriptionLoca(), ref descriptionParts);
			
			return descriptionParts.Count > 0 
				? string.Join("\n", descriptionParts.ToArray()) 
				: string.Empty;
		}

        #endregion

        #region Methods Public

		/// <summary>
		/// The back-reference is set before the production effects initialise. The passive effects
		/// receive the owning building before their own Init runs, so Building must already be set.
		/// </summary>
		public void Init()
		{
			if (buildingProductionEffects != null)
			{
                buildingProductionEffects.BuildingEffects = this;
			}

			buildingProductionEffects?.Init();
			buildingMentoringEffects?.Init();
            TriedToProduceCount = 0;
            passiveEffects?.ChangeBuilding(Building);
			passiveEffects?.Init();
		}
		
		public void EnableProductionEffects() => buildingProductionEffects?.EnableProductionEffects();
		
		public void RemoveProductionEffects(WorkerSlot oldWorkerSlot) => buildingProductionEffects?.RemoveProductionEffects(oldWorkerSlot);
		
		public void TriggerMentoringEffects(WorkerSlot workerSlot) => MentoringEffects?.TriggerEffects(workerSlot);
		
		/// <summary>
		/// The counter goes up on every call, whatever the production effects did or whether they
		/// exist at all.
		/// </summary>
		public void TriggerProductionEffects(WorkerSlot workerSlot, bool skipConditions = false)
		{
			buildingProductionEffects?.TriggerProductionEffects(workerSlot, skipConditions);
			TriedToProduceCount++;
		}

		public void TriggerServiceEffects(WorkerSlot workerSlot, bool applyConditions = true)
		{
			buildingProductionEffects?.TriggerServiceEffects(workerSlot, applyConditions);
		}
		#endregion

		#region Methods Private

		private void AddDescriptionPart(bool condition, string newPart, ref List<string> descriptionParts)
		{
			if (condition)
			{
				descriptionParts.Add(newPart);
			}
		}

        #endregion


        
        
        public class BuildingEffectsSerialized : ISerializedData
        {
            public BuildingProductionEffects.BuildingProdEffectsSerialized BuildingProdEffectsSerialized { get; set; }
        }

        
        public void Deserialize(ISerializedData serializedData)
        {
	        BuildingEffectsSerialized serialized = serializedData as BuildingEffectsSerialized;
	        
	        buildingProductionEffects?.Deserialize(serialized.BuildingProdEffectsSerialized);
        }

        public ISerializedData Serialize()
        {
	        // Production state is written only when HasProdEffects is true; otherwise the field is
	        // left null.
	        return new BuildingEffectsSerialized()
	        {
		        BuildingProdEffectsSerialized = HasProdEffects ? ProductionsEffects.Serialize() as BuildingProductionEffects.BuildingProdEffectsSerialized : null,
	        };
        }
    }
}
