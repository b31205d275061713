/*
 * Holds the set of relation filters and saves or loads their enabled states as one array. Init
 * resets every filter to its start value, Serialize writes one entry per item in item order, and
 * Deserialize matches each saved entry back to a filter by id. Init has to run before Deserialize,
 * because running it afterwards would reset every loaded state.
 */
using Framework.Save;
using Kingdom.Application.Generic.ScriptableData;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
	[CreateAssetMenu(fileName = "Social Relation Filter Items", menuName = "Kingdom/SocialRelation/Social Relation Filter Items")]
	public class SocialRelationFilterItems : ScriptableObjectsItems<SocialRelationFilter>, ISerializable
    {
        public override void Init()
        {
            base.Init();

            if(Items != null)
            {
                if(Items.Length > 0)
                {
                    for(int i = 0; i < Items.Length; i++)
                    {
                        // Each filter takes its FilterEnabledOnStart value here.
                        Items[i].Init();
                    }
                }
            }
        }

        public void Deserialize(ISerializedData serializedData)
		{
			SocialRelationFilterItemsSerialized itemsSerialized = serializedData as SocialRelationFilterItemsSerialized;
			if (itemsSerialized.FiltersSerialized.Length > 0)
			{
				foreach (SocialRelationFilter.SocialRelationFilterSerialized socialRelationFilterSerialized in itemsSerialized.FiltersSerialized)
				{
					// Entries whose id matches no current filter are skipped. Filters that have no
					// entry in the save keep the value Init gave them.
					SocialRelationFilter item = GetItem(socialRelationFilterSerialized.Id);
					if (item != null)
					{
						item.Deserialize(socialRelationFilterSerialized);
					}
				}
			}
		}

		public ISerializedData Serialize()
		{
			SocialRelationFilter.SocialRelationFilterSerialized[] filtersSerialized = new SocialRelationFilter.SocialRelationFilterSerialized[Items.Length];
			if (Items != null && Items.Length > 0)
			{
				for (int i = 0; i < Items.Length; i++)
				{
					// Entries keep the index of their item, so saved order follows the asset's
					// item order.
					filtersSerialized[i] = Items[i].Serialize() as SocialRelationFilter.SocialRelationFilterSerialized;
				}
			}
			var socialRelationFilterItemsSerialized = new SocialRelationFilterItemsSerialized()
			{
				FiltersSerialized = filtersSerialized
			};

			return socialRelationFilterItemsSerialized;
		}

		public class SocialRelationFilterItemsSerialized : ISerializedData
		{
			public SocialRelationFilter.SocialRelationFilterSerialized[] FiltersSerialized { get; set; }
		}
	}
}
