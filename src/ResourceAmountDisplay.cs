/*
 * Base display for a resource amount. ChangeAmount stores a new ResourceAmount only when it is a
 * different reference, and the base version does not update the text. Refresh writes Amount into
 * the text and does nothing until an amount with a resource is set.
 */
using Kingdom.Run.Resource;
using TMPro;
using UnityEngine;

namespace Kingdom
{
    public abstract class ResourceAmountDisplay : MonoBehaviour
    {
        public ResourceAmount ResourceAmount { get; private set; }
        [SerializeField]
        private TextMeshProUGUI amountText;

        private int resourcePreviousValue;

        protected TextMeshProUGUI AmountText => amountText;

        public virtual void ChangeAmount(ResourceAmount newAmount)
        {
            if (ReferenceEquals(newAmount, ResourceAmount))
            {
                return;
            }

            ResourceAmount = newAmount;
        }

        public virtual void Refresh()
        {
            if (ResourceAmount == null || ResourceAmount.Resource == null)
            {
                return;
            }

            amountText.text = $"{ResourceAmount.Amount}";
        }
    }
}
