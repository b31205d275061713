/*
 * Spends a configured resource cost when the event fires, and describes the effect by the amount
 * and the resource Id.
 */
namespace Kingdom.Run.TownEvent.EventEffect
{
    using Kingdom.Run.Resource;
    using Kingdom.Run.TownEvent;
    using Kingdom.Run.TownEvent.EventEffect;
    using TPLib.Localization;
    using UnityEngine;
    using UnityEngine.Serialization;

    public class UseResourceEventEffect : EventEffect
    {
        [SerializeField]
        private ResourceCost resourceCost;

        /// <summary>
        /// The second argument is the raw resource Id, not a localized name.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, [resourceCost.Amount, resourceCost.Resource.Id]);

        public override void Copy(EventEffect effectToCopy)
        {
            var copyInstance = effectToCopy as UseResourceEventEffect;
            this.resourceCost = copyInstance.resourceCost;
        }

        public override EventEffect CreateInstance()
        {
            return new UseResourceEventEffect();
        }

        public override void Init()
        {

        }

        public override void TriggerEffect()
        {
            // Pays the cost with no IsPayable check of its own.
            this.resourceCost.Pay();
        }
    }
}
