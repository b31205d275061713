/*
 * Switches the attic popup between a resume view and a details view. Each toggle flips
 * displayAsResume, relabels the control, tells every AtticResourceDisplay which holder to show and
 * raises OnViewModeChanged with the new mode. The label follows language changes from Start until
 * OnDestroy.
 */
using System;
using Sirenix.Utilities;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Attic.AtticPopup
{
    [RequireComponent(typeof(Button))]
    public class AtticChangeView : MonoBehaviour
    {
        [SerializeField] TMPro.TextMeshProUGUI label;
        [SerializeField] AtticResourceDisplay[] resourceDisplays;

        [SerializeField] bool displayAsResume = true;

        public event Action<bool> OnViewModeChanged = a => { };

        public void ToggleModeView()
        {
            displayAsResume = !displayAsResume;
            // The label names the mode the next press leads to, so resume mode shows the Details
            // key and details mode shows the Resume key.
            label.text = Localizer.Get(displayAsResume ? "AtticPopup_Details" : "AtticPopup_Resume");
            resourceDisplays.ForEach(x => x.ChangeView(displayAsResume));
            OnViewModeChanged(displayAsResume);
        }

        void Start()
        {
            // Start puts every display in resume mode and shows the Details label without reading
            // displayAsResume, so the flag's default of true is what keeps the label and the
            // displays in step.
            resourceDisplays.ForEach(x => x.ChangeView(true));
            label.text = Localizer.Get("AtticPopup_Details");
            Localizer.onLocalize += OnLocalize;
        }

        void OnLocalize()
        {
            label.text = Localizer.Get(displayAsResume ? "AtticPopup_Details" : "AtticPopup_Resume"); 
        }

        void OnDestroy()
        {
            Localizer.onLocalize -= OnLocalize;
        }
    }
}
