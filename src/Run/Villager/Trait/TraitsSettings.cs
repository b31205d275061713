/*
 * A settings asset that holds tuning values for trait picking and inheritance, plus caches of
 * trait templates grouped by category. Init must run before GetListTrait, because the cached lists
 * stay null until Init builds them from the town's trait items. GetListTrait hands out fresh
 * copies of the templates, so callers can change or remove entries without touching the cache.
 * GetTraitIdentityLimit gives per-sub-category caps, and a runtime flag says whether dormant
 * traits are shown.
 */
using System.Collections.Generic;
using TPLib;
using Kingdom.Run.Town;
using Kingdom.Application.Formula;
using Sirenix.OdinInspector;
using UnityEngine;
using Trait = Kingdom.Run.Villager.Trait.Trait;

namespace Kingdom.Run.Villager.Trait 
{ 
    [CreateAssetMenu(fileName = "Traits Settings", menuName = "Kingdom/Trait/Traits Settings", order = 0)]
    public class TraitsSettings : SerializedScriptableObject
    {
        public AspirationTraitsSettings AspirationTraitsSettings => aspirationTraitsSettings;
        /// <summary>
        /// Chance between 0 and 1 checked against a random roll: for an external villager, a roll
        /// above it means no congenital trait at all.
        /// </summary>
        public float ExternalEugenics => externalEugenics;
        /// <summary>
        /// Chance that an external villager's congenital pool keeps only positive traits; otherwise
        /// it keeps only negative ones.
        /// </summary>
        public float ExternalGoodEugenics => externalGoodEugenics;
        /// <summary>
        /// Added to a trait's transmission coefficient for each parent carrying it. With base 1 and
        /// boost 1, a congenital trait two parents carry gets 1 + 2 × 1 = 3; adopted children get
        /// only the base.
        /// </summary>
        public float ParentBoost => parentBoost;
        public float BaseCoef => baseCoef;
        /// <summary>
        /// Multiplier for the stop entry's weight in baby transmission after each trait is given,
        /// truncated to int: at 1.5, a weight of 4 becomes 6, then 9.
        /// </summary>
        public float MultiplicatorCoef => multiplicatorCoef;
        public int AspirationEvolCycle => aspirationEvolCycle;
        [SerializeField, Range(-1, 1)] float aspirationEvolChance = 1;
        public float AspirationEvolChance => aspirationEvolChance;
        [SerializeField] int aspirationEvolCycle = 1;
        [SerializeField] float externalEugenics = 0.3f;
        [SerializeField] float externalGoodEugenics = 0.5f;
        [SerializeField] float parentBoost = 1f;
        [SerializeField] float baseCoef = 1f;
        [SerializeField] float multiplicatorCoef = 1.5f;
        [SerializeField] Formula aspirationEvolBoost = null;
        [SerializeField] Sprite[] backgroundIdentityLevelSprites = null;
        public Formula AspirationEvolBoost => aspirationEvolBoost;
        public Sprite[] BackgroundIdentityLevelSprites => backgroundIdentityLevelSprites;
        [SerializeField] AspirationTraitsSettings aspirationTraitsSettings = null;
        /// <summary>
        /// Chance that a born villager's aspiration pool keeps only traits related to the parents'
        /// works; otherwise it keeps only the unrelated ones.
        /// </summary>
        [SerializeField] float aspirationSharing = 0.5f;
        public float AspirationSharing => aspirationSharing;

        [SerializeField] private float[] upgradableTraitLvlMod;
        public float[] UpgradableTraitLvlMod => upgradableTraitLvlMod;

        /// <summary>
        /// Couple affection at or above this raises positive personality traits and lowers negative
        /// ones during teen and adult transmission; below it, the two are swapped.
        /// </summary>
        [SerializeField] float thresholdPositiveAffection = 0.5f;
        /// <summary>
        /// Example: with both impacts at 2 and affection above the threshold, a positive trait with
        /// coefficient 5 goes to 7 and a negative one goes to 3.
        /// </summary>
        [SerializeField] int impactPositiveTrait = 2;
        [SerializeField] int impactNegativeTrait = 2;
        public int ImpactPositiveTrait => impactPositiveTrait;
        public int ImpactNegativeTrait => impactNegativeTrait;
        public float ThresholdPositiveAffection => thresholdPositiveAffection;





        private List<Trait> listRelationTraits = null, listPersonalityTraits = null, listCongenitalTraits = null,
            listAspirationTraits = null, listWorkTraits = null,
            listLifeTraits = null,
            listNeedTraits = null,
            listServiceTraits = null,
            listPhysicalTraits = null;

        [SerializeField] int personalityCountLimit = 3;
        [SerializeField] int congenitalCountLimit = 3;
        [SerializeField] int aspirationCountLimit = 1;

        private bool displayDormantTrait = false;

        public void Init()
        {
            aspirationTraitsSettings.Init();
            displayDormantTrait = false;

            listRelationTraits = new List<Trait>();
            listPersonalityTraits = new List<Trait>();
            listCongenitalTraits = new List<Trait>();
            listAspirationTraits = new List<Trait>();
            listWorkTraits = new List<Trait>();
            listLifeTraits = new List<Trait>();
            listNeedTraits = new List<Trait>();
            listServiceTraits = new List<Trait>();
            listPhysicalTraits = new List<Trait>();

            // Relation, Life and Physical items are grouped by category alone; every other item is
            // grouped by its sub-category.
            for (int i = 0; i < TPSingleton<TownManager>.Instance.TraitItems.Items.Length; i++)
            {
                GetReferenceListTrait(TPSingleton<TownManager>.Instance.TraitItems.Items[i].GetCategory(), TPSingleton<TownManager>.Instance.TraitItems.Items[i].GetSubCategory()).Add(TPSingleton<TownManager>.Instance.TraitItems.Items[i]);
            }
            // The homeless trait lives outside the items array, so it is appended to the life list
            // separately.
            listLifeTraits.Add(TPSingleton<TownManager>.Instance.TraitItems.HomelessTrait);
        }




        /// <summary>
        /// Relation, Life and Physical ignore the sub-category. Any other category is resolved by
        /// sub-category, and an unmatched sub-category returns null instead of a list.
        /// </summary>
        public List<Trait> GetListTrait(Trait.EnumCategory category, Trait.EnumSubCategory subCategory)
        {
            switch (category)
            {
                case Trait.EnumCategory.Relation:
                    return CopyList(listRelationTraits);
                case Trait.EnumCategory.Life:
                    return CopyList(listLifeTraits);
                case Trait.EnumCategory.Physical:
                    return CopyList(listPhysicalTraits);
                default:
                    switch (subCategory)
                    {
                        case Trait.EnumSubCategory.Personnality:
                            return CopyList(listPersonalityTraits);
                        case Trait.EnumSubCategory.Congenital:
                            return CopyList(listCongenitalTraits);
                        case Trait.EnumSubCategory.Aspiration:
                            return CopyList(listAspirationTraits);
                        case Trait.EnumSubCategory.Work:
                            return CopyList(listWorkTraits);
                        case Trait.EnumSubCategory.Need:
                            return CopyList(listNeedTraits);
                        case Trait.EnumSubCategory.Service:
                            return CopyList(listServiceTraits);
                        default:
                            return null;
                    }
            }
        }

        /// <summary>
        /// Same mapping as GetListTrait, but it returns the cached lists themselves so Init can
        /// fill them.
        /// </summary>
        private List<Trait> GetReferenceListTrait(Trait.EnumCategory category, Trait.EnumSubCategory subCategory)
        {
            switch (category)
            {
                case Trait.EnumCategory.Relation:
                    return listRelationTraits;
                case Trait.EnumCategory.Life:
                    return listLifeTraits;
                case Trait.EnumCategory.Physical:
                    return listPhysicalTraits;
                default:
                    switch (subCategory)
                    {
                        case Trait.EnumSubCategory.Personnality:
                            return listPersonalityTraits;
                        case Trait.EnumSubCategory.Congenital:
                            return listCongenitalTraits;
                        case Trait.EnumSubCategory.Aspiration:
                            return listAspirationTraits;
                        case Trait.EnumSubCategory.Work:
                            return listWorkTraits;
                        case Trait.EnumSubCategory.Need:
                            return listNeedTraits;
                        case Trait.EnumSubCategory.Service:
                            return listServiceTraits;
                        default:
                            return null;
                    }
            }
        }

        /// <summary>
        /// Creates a new Trait per entry and copies the template into it, keeping the source order.
        /// Callers can then set transmission coefficients, levels or durations on the copies
        /// without altering the cache.
        /// </summary>
        private List<Trait> CopyList(List<Trait> referenceList)
        {
            List<Trait> tempList = new List<Trait>();
            for (int i = 0; i < referenceList.Count; i++)
            {
                tempList.Add(ScriptableObject.CreateInstance<Trait>());
                tempList[i].Copy(referenceList[i]);
            }

            return tempList;
        }

        /// <summary>
        /// Work shares the aspiration limit; any other sub-category gives 0.
        /// </summary>
        public int GetTraitIdentityLimit(Trait.EnumSubCategory subCategory)
        {
            switch (subCategory)
            {
                case Trait.EnumSubCategory.Personnality: return personalityCountLimit;
                case Trait.EnumSubCategory.Congenital: return congenitalCountLimit;
                case Trait.EnumSubCategory.Aspiration: return aspirationCountLimit;
                case Trait.EnumSubCategory.Work: return aspirationCountLimit;
                default: return 0;
            }
        }

        public bool DisplayDormantTrait => displayDormantTrait;

        /// <summary>
        /// Sets the flag read through DisplayDormantTrait; Init sets it back to false.
        /// </summary>
        public void ChangeDisplayDormant(bool display)
        {
            displayDormantTrait = display;
        }
    }
}
