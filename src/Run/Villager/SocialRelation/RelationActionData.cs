/*
 * Editor asset that pairs one RelationAction with its localization keys and exposes the action's
 * cost, villagers and checks through pass-through members. Callers choose villagers with the
 * Change methods and then call TriggerAction. Every call goes to the single action instance held
 * by this asset, so the villagers set last on this asset are the ones the action uses.
 */
using Kingdom.Run.Resource;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    [CreateAssetMenu(fileName = "Social Relation Action Data", menuName = "Kingdom/SocialRelation/Social Relation Action Data")]
    public class RelationActionData : ScriptableObject
    {
        /// <summary>
        /// Reads through the wrapped action's cost; the asset has no resource field of its own.
        /// </summary>
        public Kingdom.Run.Resource.Resource RefResource
        {
            get
            {
                return relationAction.ResourceCost.Resource;
            }
        }

        public ResourceCost ResourceCost
        {
            get
            {
                return relationAction.ResourceCost;
            }
        }

        public string LocalizationKey
        {
            get
            {
                return localizationKey;
            }
        }

        public string TitleLocalizationKey
        {
            get
            {
                return titleLocalizationKey;
            }
        }

        public string DescriptionLocalizationKey
        {
            get
            {
                return descriptionLocalizationKey;
            }
        }

        public string[] EffectLocalizationKey
        {
            get
            {
                return effectLocalizationKey;
            }
        }

        public string EmphaseLocalizationKey
        {
            get
            {
                return emphaseLocalizationKey;
            }
        }

        public string CostText
        {
            get
            {
                return relationAction.CostText;
            }
        }

        public bool HasMainVillager
        {
            get
            {
                return relationAction.HasMainVillager;
            }
        }

        public Villager MainVillager
        {
            get
            {
                return relationAction.MainVillager;
            }
        }

        public Villager SecondVillager
        {
            get
            {
                return relationAction.SecondVillager;
            }
        }

        [SerializeField]
        private string localizationKey = string.Empty;

        [SerializeField]
        private string titleLocalizationKey = string.Empty;

        [SerializeField]
        private string descriptionLocalizationKey = string.Empty;

        /// <summary>
        /// SerializeReference lets this field hold any concrete RelationAction subclass, such as
        /// SayHiRelationAction or StopRelationAction, chosen in the inspector. Every forwarding
        /// member below reads it.
        /// </summary>
        [SerializeField]
        [SerializeReference]
        private RelationAction relationAction;

        [SerializeField]
        private string emphaseLocalizationKey = string.Empty;

        /// <summary>
        /// An array, so one action can list several effect lines.
        /// </summary>
        [SerializeField]
        private string[] effectLocalizationKey;

        /// <summary>
        /// Virtual so a derived asset can add conditions on top of the wrapped action's own check.
        /// </summary>
        public virtual bool CanTriggerAction()
        {
            return relationAction.CanTriggerAction();
        }

        public virtual bool CanPay()
        {
            return relationAction.CanPay();
        }

        /// <summary>
        /// MainVillager and SecondVillager have no setters in this class, so these methods are the
        /// only way this asset changes them.
        /// </summary>
        public void ChangeMainVillager(Villager villagerA)
        {
            relationAction.ChangeMainVillager(villagerA);
        }

        public void ChangeSecondVillager(Villager villager)
        {
            relationAction.ChangeSecondVillager(villager);
        }

        public void TriggerAction()
        {
            relationAction.TriggerAction();
        }
    }
}
