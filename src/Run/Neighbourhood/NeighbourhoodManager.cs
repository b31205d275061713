/*
 * Singleton manager that owns runtime copies of the neighbourhood owner, recruitment and trading
 * systems, and saves or restores them as one record. Init builds each runtime object in three
 * steps: it creates a fresh ScriptableObject, copies the inspector template into it, and
 * initialises it with the matching part of an optional save. This keeps runtime state on new
 * instances, separate from the templates. Serialize and Deserialize pass the three sub-records
 * straight through, so Init must have run first.
 */
using Framework;
using Framework.Save;
using Kingdom.Run.Neighbourhood.Neighbour;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood
{
	public class NeighbourhoodManager : Manager<NeighbourhoodManager>, ISerializable
	{
		/// <summary>
		/// Inspector templates, read only as copy sources in Init; the public properties below
		/// expose the runtime copies instead.
		/// </summary>
		[SerializeField] private Neighbour.NeighboursOwner neighbourOwner;
		[SerializeField] private NeighbourRecruitment neighbourRecruitment;
		[SerializeField] private NeighbourTrading neighbourTrading;

		public Neighbour.NeighboursOwner NeighbourOwner { get; private set; }
		public NeighbourRecruitment NeighbourRecruitment { get; private set; }
		public NeighbourTrading NeighbourTrading { get; private set; }

		public void Init(NeighbourhoodManagerSerialized neighbourhoodManagerSave = null)
		{
			// Only the registered singleton instance builds its state; a duplicate manager returns
			// with its three properties left null.
			if (TPSingleton<NeighbourhoodManager>.Instance != this)
			{
				return;
			}

			this.NeighbourOwner = ScriptableObject.CreateInstance<Neighbour.NeighboursOwner>();
			this.NeighbourOwner.Copy(this.neighbourOwner);
			// With no save, the ?. passes null to each Init.
			this.NeighbourOwner.Init(neighbourhoodManagerSave?.NeighbourOwnerSerialized);
			
			this.NeighbourRecruitment = ScriptableObject.CreateInstance<NeighbourRecruitment>();
			this.NeighbourRecruitment.Copy(this.neighbourRecruitment);
			this.NeighbourRecruitment.Init(neighbourhoodManagerSave?.NeighbourRecruitmentSerialized);
			
			this.NeighbourTrading = ScriptableObject.CreateInstance<NeighbourTrading>();
			this.NeighbourTrading.Copy(this.neighbourTrading);
			this.NeighbourTrading.Init(neighbourhoodManagerSave?.NeighbourTradingSerialized);
		}

		public void Deserialize(ISerializedData serializedData)
		{
			var deserializedData = serializedData as NeighbourhoodManagerSerialized;
			// The ! only silences the nullable warning; a null or wrongly typed record still
			// throws here.
			this.NeighbourOwner.Deserialize(deserializedData!.NeighbourOwnerSerialized);
			this.NeighbourRecruitment.Deserialize(deserializedData.NeighbourRecruitmentSerialized);
			this.NeighbourTrading.Deserialize(deserializedData.NeighbourTradingSerialized);
		}

		public ISerializedData Serialize()
		{
			// Each as cast yields null, rather than throwing, for a sub-record of another type.
			return new NeighbourhoodManagerSerialized
			{
				NeighbourOwnerSerialized = this.NeighbourOwner.Serialize() as Neighbour.NeighboursOwner.NeighbourOwnerSerialized,
				NeighbourRecruitmentSerialized = this.NeighbourRecruitment.Serialize() as NeighbourRecruitment.NeighbourRecruitmentSerialized,
				NeighbourTradingSerialized = this.NeighbourTrading.Serialize() as NeighbourTrading.NeighbourTradingSerialized
			};
		}

		public class NeighbourhoodManagerSerialized : ISerializedData
		{
			public Neighbour.NeighboursOwner.NeighbourOwnerSerialized NeighbourOwnerSerialized { get; set; }
			public NeighbourRecruitment.NeighbourRecruitmentSerialized NeighbourRecruitmentSerialized { get; set; }
			public NeighbourTrading.NeighbourTradingSerialized NeighbourTradingSerialized { get; set; }
		}
	}
}
