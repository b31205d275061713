// Replacement for the studio's TPLib library (TPLib.UI.Tooltips.TPGenericTooltip): the tooltip built of parts, filled from a tooltip client.
using System;
using System.Collections.Generic;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace TPLib.UI.Tooltips
{
    /// <summary>
    /// Shows, among its parts (found in its children), those whose id is one of the tooltip types, filled from the client.
    /// While shown it listens to the client's refresh requests (IClientUtilsRemoteEvent) and tells the client
    /// (IClientUtilsSetter) when it starts and stops showing it. With no part to show it hides, unless allowed empty.
    /// </summary>
    public class TPGenericTooltip : TooltipBase
    {
        readonly List<TPGenericTooltipPart> parts = new List<TPGenericTooltipPart>();
        ITooltipClient client;
        List<string> tooltipTypes = new List<string>();
        bool allowEvenIfEmpty;
        bool clientAttached;

        /// <summary>Raised each time the tooltip is placed.</summary>
        public event Action OnPositionChanged;

        protected override void Awake()
        {
            base.Awake();
            if (FollowElement != null)
                FollowElement.OnPositionChanged += () => OnPositionChanged?.Invoke();
            parts.AddRange(GetComponentsInChildren<TPGenericTooltipPart>(true));
            foreach (TPGenericTooltipPart part in parts)
                part.SetGenericTooltip(this);
        }

        public TPGenericTooltipPart GetTooltipPart(string partId) => parts.Find(part => part != null && part.PartId == partId);

        public void SetContent(ITooltipClient newClient, List<string> newTooltipTypes, bool newAllowEvenIfEmpty)
        {
            if (!ReferenceEquals(newClient, client))
                DetachClient();
            client = newClient;
            tooltipTypes = newTooltipTypes ?? new List<string>();
            allowEvenIfEmpty = newAllowEvenIfEmpty;
        }

        protected override bool CanBeDisplayed() => client != null && client.CanDisplayTooltip();

        protected override void RefreshContent()
        {
            AttachClient();
            bool anyShown = false;
            foreach (TPGenericTooltipPart part in parts)
            {
                if (part == null)
                    continue;
                if (tooltipTypes.Contains(part.PartId))
                {
                    part.Display(client, tooltipTypes);
                    anyShown |= part.Displayed;
                }
                else
                {
                    part.Hide();
                }
            }

            if (!anyShown && !allowEvenIfEmpty)
                Hide();
        }

        public override void Hide()
        {
            DetachClient();
            base.Hide();
        }

        void AttachClient()
        {
            if (clientAttached || client == null)
                return;
            clientAttached = true;
            if (client is IClientUtilsRemoteEvent remote)
                remote.OnRefreshTooltip += OnClientRefresh;
            if (client is IClientUtilsSetter setter)
                setter.OnClientSet();
        }

        void DetachClient()
        {
            if (!clientAttached)
                return;
            clientAttached = false;
            if (client is IClientUtilsRemoteEvent remote)
                remote.OnRefreshTooltip -= OnClientRefresh;
            if (client is IClientUtilsSetter setter)
                setter.OnClientRemove();
        }

        void OnClientRefresh()
        {
            if (Displayed)
                Refresh();
        }
    }
}
