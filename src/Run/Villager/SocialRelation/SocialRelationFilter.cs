/*
 * Inspector asset for one relation filter, identified by id, whose on/off state is kept in
 * FilterEnabled at runtime. Init resets that state to the configured start value. Serialize and
 * Deserialize carry the state across saves, keyed by id.
 */
using Framework.Save;
using Kingdom.Application.Generic.ScriptableData;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
	[CreateAssetMenu(fileName = "Social Relation Filter", menuName = "Kingdom/SocialRelation/Social Relation Filter")]
	public class SocialRelationFilter : SerializedScriptableObject, ISerializable, IIdentifiableScriptableObject
	{
        [SerializeField]
        private string id;

        [SerializeField]
        private bool filterEnabledOnStart = true;

        public string Id
        {
            get
            {
                return id;
            }
        }

        public bool FilterEnabledOnStart
		{
			get
			{
				return filterEnabledOnStart;
			}
		}

		public bool FilterEnabled { get; set; }

        public string IdentifierId => id;

        public bool IdentifierIdVisible => false;

        public virtual void Init()
		{
			FilterEnabled = FilterEnabledOnStart;
		}

		public void Deserialize(ISerializedData serializedData)
		{
			SocialRelationFilterSerialized filterSerialized = serializedData as SocialRelationFilterSerialized;
			// Saved data for a different id is ignored, so a mismatched entry never overwrites
			// this filter's current state.
			if (Id == filterSerialized.Id)
			{
				FilterEnabled = filterSerialized.FilterEnabled;
			}
		}

		public ISerializedData Serialize()
		{
            return new SocialRelationFilterSerialized()
            {
                Id = Id,
                FilterEnabled = FilterEnabled
            };
        }

        public class SocialRelationFilterSerialized : ISerializedData
        {
            public string Id { get; set; }
            public bool FilterEnabled { get; set; }
        }
    }
}
