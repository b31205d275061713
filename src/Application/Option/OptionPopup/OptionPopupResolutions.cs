/*
 * Resolution dropdown filled from the resolutions OptionSettings reports; picking one passes its
 * index to ChangeResolution.
 */
using UnityEngine;
using TMPro;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionPopupResolutions : MonoBehaviour
    {
        [SerializeField] TMP_Dropdown dropdown;
        public void Refresh()
        {

            dropdown.ClearOptions();
            dropdown.AddOptions(OptionSettings.GetAvailableResolutionsString());

            int index = OptionSettings.GetCurrentResolutionIndex();
            // -1 means the current resolution is not in the list, so no option is selected
            // explicitly.
            if (index != -1)
            {
                dropdown.SetValueWithoutNotify(index);
            }
        }

        public void OnDropdownValueChanged(int newValue)
        {
            OptionSettings.ChangeResolution(newValue);
        }
    }
}
