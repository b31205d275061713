/*
 * Builds and orders the list of objective entries in the popup. On Start it copies the objectives
 * from the tracked-data owner, sorts them, and fills a pool of entries that only grows. It maps
 * each objective id to its entry, then listens for completions. A completion marks the order as
 * stale and reorders right away only if the popup is open; otherwise the work waits for the next
 * Refresh from the popup. ScrollToObjective uses the id map to move the content to an entry and
 * highlight it.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic;
using Kingdom.Run.Objective;
using Kingdom.Run.TrackedData;
using Sirenix.OdinInspector;
using TMPro;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Objective.ObjectivePopup
{
    public class ObjectivePopupObjectivesPanel : SerializedMonoBehaviour
    {
        [SerializeField] private List<ObjectivePopupEntry> currentEntries = new List<ObjectivePopupEntry>();
        [SerializeField] private ObjectivePopupEntry entryPrefab = default;
        [SerializeField] private RectTransform entriesParent = default;
        [SerializeField] private TextMeshProUGUI totalPrestigeEarnedText = default;
        [SerializeField] private float scrollToObjectiveOffset = -20f;
        
        private bool initialized = false;

        private bool mustRefreshObjectives = false;
        private List<Objective> reorderedObjectives = new List<Objective>();
        private Dictionary<string, ObjectivePopupEntry> dicoObjectivesEntries = new Dictionary<string, ObjectivePopupEntry>();
        
        public void Refresh()
        {
            // Does nothing unless a completion has happened since the last reorder.
            if (mustRefreshObjectives)
            {
                RefreshTotalPrestigeEarned();
                ReorderObjectives(true);

                mustRefreshObjectives = false;
            }
        }

        public void RefreshObjectivesOrder(Objective objectiveCompleted)
        {
            mustRefreshObjectives = true;
            // When the popup is closed, the reorder is deferred to the next Refresh, which
            // ObjectivePopup.Refresh calls.
            if (TPSingleton<UILinker>.Instance.ObjectivePopup.IsOpened)
            {
                Refresh();
            }
        }

        #region Scroll
        public void RepositionScrollBarTop()
        {
            entriesParent.anchoredPosition = new Vector2(entriesParent.anchoredPosition.x, 0);
        }

        public void ScrollToObjective(string objectiveId)
        {
            if (dicoObjectivesEntries.ContainsKey(objectiveId))
            {
                // Rebuilds the layout first so the entry's anchoredPosition reflects its current
                // sibling order.
                LayoutRebuilder.ForceRebuildLayoutImmediate(entriesParent);

                ObjectivePopupEntry objectivePopupEntry = dicoObjectivesEntries[objectiveId];
                // Moves the content up by the entry's offset. For example, an entry at y -300 with
                // an offset of -20 puts the content at y 280.
                entriesParent.anchoredPosition = new Vector2(entriesParent.anchoredPosition.x, -objectivePopupEntry.RectTransform.anchoredPosition.y + scrollToObjectiveOffset);
                objectivePopupEntry.Highlight();
            }
        }
        #endregion

        #region Core
        protected void CheckEnoughEntries(int requiredEntriesNb)
        {
            if(currentEntries.Count >= requiredEntriesNb)
            { return; }

            // Only adds entries. Surplus entries from a larger earlier list are kept and hidden by
            // InitObjectives.
            for(int i = currentEntries.Count; i < requiredEntriesNb; i++)
            {
                currentEntries.Add(Instantiate(entryPrefab, entriesParent));
            }
        }

        protected void Init()
        {
            if (initialized)
            {
                return;
            }

            mustRefreshObjectives = false;

            InitObjectives();

            initialized = true;
        }

        protected void InitObjectives()
        {
            dicoObjectivesEntries.Clear();
            
             // Works on a copied list, so sorting never changes the owner's array order.
             reorderedObjectives = new List<Objective>(TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner.Objectives);
             ReorderObjectives(false);
             
            int entriesCount = reorderedObjectives.Count;
            CheckEnoughEntries(entriesCount);
            
            for (int i = 0; i < currentEntries.Count; i++)
            {
                if (i < entriesCount)
                {
                    currentEntries[i].Show();
                    currentEntries[i].ChangeObjective(reorderedObjectives[i]);
                    currentEntries[i].Refresh();
                    
                    // Dictionary.Add throws on a repeated key, so objective ids must be unique.
                    dicoObjectivesEntries.Add(reorderedObjectives[i].Id, currentEntries[i]);
                }
                else
                {
                    currentEntries[i].Hide();
                }
            }

            RefreshTotalPrestigeEarned();
        }

        protected void RefreshTotalPrestigeEarned()
        {
            totalPrestigeEarnedText.text = TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner.TotalPrestigeEarned.ToString();
        }

        protected void ReorderObjectives(bool updateUIElements)
        {
            // Incomplete objectives come first (false sorts before true), then the lower
            // difficulty level first, and ties keep their previous order. For example, A(done, 1),
            // B(open, 3), C(open, 1) become C, B, A.
            reorderedObjectives = reorderedObjectives.OrderBy(objective => objective.IsCompleted).ThenBy(objective => objective.Difficulty.Level).ToList();
                
            if (updateUIElements)
            {
                int entriesCount = reorderedObjectives.Count;
                for (int i = 0; i < entriesCount; i++)
                {
                    // Relies on every reordered objective having an entry in the map, which
                    // InitObjectives guarantees because both come from the same list.
                    dicoObjectivesEntries[reorderedObjectives[i].Id].RectTransform.SetSiblingIndex(i);
                }
            }
        }

        protected void Start()
        {
            Init();
            
            // The manager or its owner may not exist, so the subscription is guarded. OnDestroy
            // applies the same check before unsubscribing.
            if (TPSingleton<TrackedDataManager>.Exist() && TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner != null)
            { 
                TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner.OnObjectiveCompleted += RefreshObjectivesOrder;
            }
        }

        protected void OnDestroy()
        {
            if (TPSingleton<TrackedDataManager>.Exist() && TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner != null)
            {
                TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner.OnObjectiveCompleted -= RefreshObjectivesOrder;
            }
        }
        #endregion
    }
}
