/*
 * Tooltip part that shows a client's description and can make the Traits part point at itself. For
 * a client implementing ITooltipDescriptionClient, it hides when the text is null or empty and
 * otherwise sets the label. If the text asks for traits, the client supplies traits and the Traits
 * part is in use, that part receives the traits with this part's transform as the target.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TMPro;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;


namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipPanels
{
    /// <summary>
    /// Tooltip part giving this description to the player
    /// </summary>
    public class DescriptionGenericTooltipPart : TPGenericTooltipPart
    {
        [SerializeField]
        private TextMeshProUGUI label;

        protected override void Refresh()
        {
            ITooltipDescriptionClient labelClient = currentClient as ITooltipDescriptionClient;
            if (labelClient != null)
            {
                StringCanDisplayTrait descriptionTextToSet = labelClient.GetDescriptionTooltipText();
                if (descriptionTextToSet == null || string.IsNullOrEmpty(descriptionTextToSet.Text))
                {
                    Hide();
                    return;
                }

                label.text = descriptionTextToSet.Text;

                if(descriptionTextToSet?.ShouldDisplayTrait == true)
                {
                            // Both conditions must hold: the client has to supply traits and the
                            // tooltip has to include the Traits part, or no target is sent.
                            if (!(currentClient is ITooltipTraitsClient) || !currentTooltipTypes.Contains("Traits"))
                            {
                                return;
                            }

                            TPGenericTooltipPart possibleTooltip = currentGenericTooltip.GetTooltipPart("Traits");
                            if (possibleTooltip == null)
                            {
                                return;
                            }

                            if (possibleTooltip is TraitGenericTooltipPart traitGenericPart)
                            {
                                traitGenericPart.TransmitTraitBoxTarget(descriptionTextToSet.Traits, gameObject.transform);
                            }
                }
            }
        }
    }
}
