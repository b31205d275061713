// Replacement for the studio's TPLib library (TPLib.UI.Tooltips.TPGenericTooltipPart): one part (title, description...) of the generic tooltip.
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace TPLib.UI.Tooltips
{
    /// <summary>
    /// A part is shown when its PartId is among the displayer's tooltip types; Refresh fills it from the client
    /// (and hides it when the client has nothing for it).
    /// </summary>
    public abstract class TPGenericTooltipPart : SerializedMonoBehaviour
    {
        [SerializeField] private string partId;

        protected ITooltipClient currentClient;
        protected List<string> currentTooltipTypes = new List<string>();
        protected TPGenericTooltip currentGenericTooltip;

        /// <summary>Raised when the part is shown or hidden.</summary>
        public event Action OnDisplayChanged;

        public string PartId => partId;

        public bool Displayed => gameObject.activeSelf;

        public virtual void SetGenericTooltip(TPGenericTooltip tooltip)
        {
            currentGenericTooltip = tooltip;
        }

        /// <summary>Shows the part for the client and fills it.</summary>
        public void Display(ITooltipClient client, List<string> tooltipTypes)
        {
            currentClient = client;
            currentTooltipTypes = tooltipTypes ?? new List<string>();
            SetShown(true);
            Refresh();
        }

        public void Hide() => SetShown(false);

        void SetShown(bool shown)
        {
            if (gameObject.activeSelf == shown)
                return;
            gameObject.SetActive(shown);
            OnDisplayChanged?.Invoke();
        }

        protected abstract void Refresh();

        /// <summary>Whether the part is shown for a client and belongs to these tooltip types.</summary>
        protected bool CanRefreshDisplay(List<string> tooltipTypes)
            => currentClient != null && tooltipTypes != null && tooltipTypes.Contains(partId) && gameObject.activeInHierarchy;

        /// <summary>
        /// Keeps count lines under the parent: missing ones are instantiated from the prefab (and kept in existingLines),
        /// the first count are activated and passed to onLineSet with their index, the others are deactivated and passed
        /// to onLineHidden.
        /// </summary>
        public static void PooledLineInstantiation<T>(T prefab, Transform parent, int count, Action<int, T> onLineSet, Action<T> onLineHidden,
            ref List<T> existingLines) where T : Component
        {
            existingLines ??= new List<T>();
            existingLines.RemoveAll(line => line == null);
            while (existingLines.Count < count)
                existingLines.Add(Instantiate(prefab, parent));

            for (int i = 0; i < existingLines.Count; i++)
            {
                T line = existingLines[i];
                if (i < count)
                {
                    line.gameObject.SetActive(true);
                    onLineSet?.Invoke(i, line);
                }
                else
                {
                    line.gameObject.SetActive(false);
                    onLineHidden?.Invoke(line);
                }
            }
        }
    }
}
