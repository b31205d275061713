using System.Collections.Generic;
using Framework.Save;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Villager.Legacy
{
    /// <summary>
    /// This class manage all the genetics and past things of a <see cref="Villager"/> such as genetics, class distribution...
    /// </summary>
    public class Legacy : ISerializable
    {
        /// <summary>
        /// A villager made this way has no known parents and is not adopted.
        /// </summary>
        public Legacy(Villager self) : this( self, null, null, false ) { }

        public Legacy(Villager self, Villager parentOwner, Villager parentPartner, bool hasBeenAdopted ) {
            Self = self;

            // Relative and TitleHeredity receive this Legacy, so Self must be set before them.
            Relative = new Relative( this, parentOwner, parentPartner, hasBeenAdopted );
            TitleHeredity = new TitleHeredity( this );
        }

        public Villager Self { get; private set; }

        /// <summary>
        /// Other villagers <see cref="Villager"/> that have been partner of this villager.
        /// </summary>
        public List<Villager> ExPartners { get; private set; } = new List<Villager>();

        /// <summary>
        /// Class that manage the relationship between this villager and the others, the ancestors, the descendants...
        /// </summary>
        public Relative Relative { get; private set; }

        public TitleHeredity TitleHeredity { get; private set; }

        /// <summary>
        /// Check if the other villager is part of the dynasty of this villager, that means if there is any blood relationship in the lineage of this villager <br/>
        /// An optional int argument that can specify a limit for the tree lineage to look into, if put at -1 there is no limit of the research.
        /// </summary>
        public bool HasCommonGeneWithOtherVillager( Villager otherVillager, int lineageDepth = -1 ) {
            if ( Relative.IsSibling( otherVillager ) || Relative.GetSharedParent( otherVillager ) != null
                || Relative.HasInLineage( otherVillager, lineageDepth ) || otherVillager.Legacy.Relative.HasInLineage( Self, lineageDepth ) ) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same tests as the gene check but the lineage is limited to depth 1, catching direct
        /// parent or child only.
        /// </summary>
        public bool IsFromSameFamily( Villager otherVillager ) {
            if ( Relative.IsSibling( otherVillager ) || Relative.GetSharedParent( otherVillager ) != null ) {
                return true;
            }

            int inSameFamilyDepth = 1;
            if ( Relative.HasInLineage( otherVillager, inSameFamilyDepth ) || otherVillager.Legacy.Relative.HasInLineage( Self, inSameFamilyDepth ) ) {
                return true;
            }

            return false;
        }

        #region Serialization

        public class LegacySerialized : ISerializedData
        {
            public string[] ExPartnersId { get; set; }

            public HeritableTitle.HeritableTitlesOwner.HeritableTitlesOwnerSerialized HeritableTitlesOwnerSerialized { get; set; }
            
            public Relative.GeneticSerialized GeneticSerialized { get; set; }
        }

        public void Deserialize( ISerializedData serializedData ) {
            LegacySerialized legacySerialized = serializedData as LegacySerialized;

            #region SocietySystem

            // Ex-partners are resolved from the villager history by id, so the history must be
            // loaded first. An unknown id is skipped.
            for ( int legacyExPartners = 0; legacyExPartners < legacySerialized.ExPartnersId.Length; legacyExPartners++ ) {
                Villager exPartner = TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Find( villager => villager.Id == legacySerialized.ExPartnersId[legacyExPartners] );
                if ( exPartner != null ) {
                    ExPartners.Add( exPartner );
                }
            }

            #endregion

            #region Genetic

            Relative.Deserialize( legacySerialized.GeneticSerialized );

            #endregion

            #region  Heredity

            // Older data may lack titles; a null block leaves the titles from construction as they
            // are.
            if ( legacySerialized.HeritableTitlesOwnerSerialized != null ) {
                TitleHeredity.HeritableTitlesOwner.Deserialize( legacySerialized.HeritableTitlesOwnerSerialized );
            }
            #endregion
        }

        public ISerializedData Serialize() {
            // Only ids are stored; the order of ex-partners is kept.
            string[] exPartnerIds = new string[ExPartners.Count];
            for ( int exPartnerIndex = 0; exPartnerIndex < ExPartners.Count; exPartnerIndex++ ) {
                exPartnerIds[exPartnerIndex] = ExPartners[exPartnerIndex].Id;
            }

            return new LegacySerialized {
                ExPartnersId = exPartnerIds,

                HeritableTitlesOwnerSerialized = TitleHeredity.HeritableTitlesOwner.Serialize() as
                    HeritableTitle.HeritableTitlesOwner.HeritableTitlesOwnerSerialized,

                GeneticSerialized = Relative.Serialize() as
                    Relative.GeneticSerialized
            };
        }

        #endregion
    }
}
