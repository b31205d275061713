/*
 * VSync toggle that mirrors OptionSettings: refresh sets it without notify, and player changes go
 * to ChangeVSync.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Option.OptionPopup
{ 
    public class OptionPopupVSync : MonoBehaviour
    {
        [SerializeField] Toggle vSyncToggle;

        public void Refresh()
        {
            vSyncToggle.SetIsOnWithoutNotify(OptionSettings.GetCurrentVSyncEnable());
        }

        public void OnToggleValueChanged(bool isToggled)
        {
            OptionSettings.ChangeVSync(isToggled);
        }
    }
}
