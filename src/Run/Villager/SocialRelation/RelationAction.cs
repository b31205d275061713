/*
 * Base for a player action between two chosen villagers that costs a resource. The cost is
 * serialized with the action, while the two villagers are plain runtime fields set through the
 * Change methods or the property setters. Subclasses supply TriggerAction and may add conditions
 * to CanTriggerAction, which here only checks that the cost is payable.
 */
using Framework;
using Kingdom.Run.Resource;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    [System.Serializable]
    public abstract class RelationAction
    {
        [SerializeField]
        private ResourceCost resourceCost;

        public string CostText
        {
            get
            {
                // Produces the amount, a space, then a TextMeshPro sprite tag named after the
                // resource id, so an amount of 5 shows as 5 followed by that resource's icon.
                return $"{resourceCost.Amount} {$"<sprite name=\"{resourceCost.Resource.Id}\">"}";
            }
        }

        public Kingdom.Run.Resource.ResourceCost ResourceCost
        {
            get
            {
                return resourceCost;
            }
        }

        public bool HasMainVillager
        {
            get
            {
                return mainVillager != null;
            }
        }

        public Villager MainVillager
        {
            get
            {
                return mainVillager;
            }
            set
            {
                mainVillager = value;
            }
        }

        public Villager SecondVillager
        {
            get
            {
                return secondVillager;
            }
            set
            {
                secondVillager = value;
            }
        }

        private Villager mainVillager;

        private Villager secondVillager;

        public void ChangeMainVillager(Villager villager)
        {
            mainVillager = villager;
        }

        public void ChangeSecondVillager(Villager villager)
        {
            secondVillager = villager;
        }

        public void ChangeVillagers(Villager villagerA, Villager villagerB)
        {
            ChangeMainVillager(villagerA);
            ChangeSecondVillager(villagerB);
        }

        public bool CanPay()
        {
            return ResourceCost.IsPayable();
        }

        /// <summary>
        /// Same result as CanPay at this level; overrides add requirements on the villagers.
        /// </summary>
        public virtual bool CanTriggerAction()
        {
            return ResourceCost.IsPayable();
        }

        public abstract void TriggerAction();
    }
}
