/*
 * Resource group row inside the attic popup. It dims the row and blocks input when the resource is
 * neither produced nor has any production, and it shows either the resume or the details holder.
 * Besides the base display's events, it listens to the resource's OnProductionChanged. It
 * re-applies the dimming rule on produced changes, on production changes and after base refreshes
 * that CanRefresh allows.
 */
using System;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Attic.AtticPopup
{
    public class AtticResourceDisplay : ResourceGroupDisplay, IResourceProductionChangedListener
    {
        [SerializeField, Range(0, 1)] float alphaOnDeactivated = 0.5f;
        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] CanvasGroup resumeHolder, detailsHolder;

        public override void RefreshOnProducedChanged(bool produced)
        {
            if (!CheckCanRefreshOrDirty())
                return;

            base.RefreshOnProducedChanged(produced);
            // The row is fully opaque and interactable when produced or HasProduction is true;
            // with alphaOnDeactivated at 0.5, an unproduced resource with no production shows at
            // half opacity and ignores input.
            canvasGroup.alpha = produced || LinkedResource.ResourceProduction.HasProduction() ? 1 : alphaOnDeactivated;
            canvasGroup.interactable = produced || LinkedResource.ResourceProduction.HasProduction();
        }

        public void ChangeView(bool displayAsResume)
        {
            // Only the alpha values swap, so the hidden holder is transparent but still active.
            resumeHolder.alpha = displayAsResume ? 1 : 0;
            detailsHolder.alpha = displayAsResume ? 0 : 1;
        }

        public void RefreshOnProductionChanged()
        {
            if (!CheckCanRefreshOrDirty()) return;
            // Same rule as RefreshOnProducedChanged, but reads IsProduced from the resource
            // instead of taking it as an argument.
            canvasGroup.alpha = LinkedResource.IsProduced || LinkedResource.ResourceProduction.HasProduction() ? 1 : alphaOnDeactivated;
            canvasGroup.interactable = LinkedResource.IsProduced || LinkedResource.ResourceProduction.HasProduction();
            LogRefresh();
        }

        protected override void RegisterEvents(Resource.Resource newResource)
        {
            base.RegisterEvents(newResource);
            newResource.OnProductionChanged += RefreshOnProductionChanged;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            // Relies on LinkedResource still being the resource that RegisterEvents subscribed on
            // after the base unregistration has run.
            LinkedResource.OnProductionChanged -= RefreshOnProductionChanged;
        }

        protected override void TriggerEventsOnRefresh()
        {
            base.TriggerEventsOnRefresh();
            // Skipped when CanRefresh is false, so the dimming rule only runs on refreshes the
            // base allows.
            if (!CanRefresh)
                return;

            RefreshOnProductionChanged();
        }
    }
}
