/*
 * Draws one building timeline as a vertical list in the construction popup. The list starts with
 * the already-built buildings, then one active entry for the next building to construct, then the
 * buildings that are still locked, plus a separate row of chain visuals. ChangeTimeline only
 * stores the timeline, and Refresh rebuilds the whole view from it. The built and locked entries
 * come from reusable pools, while the active entry is a single fixed display. Refresh reads the
 * popup's CurrentTimelineIndex and LinkedBuilding through UILinker, so the popup has to set those
 * before it refreshes its timeline displays.
 */
using System.Collections.Generic;
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.Display;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.Construction.ConstructionPopup
{
    public class BuildingTimelineDisplay : DynamicLocalizedMonoBehaviour
    {
        public BuildingConstructionDisplay ActiveBuildingConstructionDisplay => activeBuildingConstructionDisplay;

        [SerializeField] RectTransform prefabChains;
        [SerializeField] BuildingConstructionDisplay prefabBuilt;
        [SerializeField] BuildingConstructionDisplay prefabInactive;
        [SerializeField] List<BuildingConstructionDisplay> pooledBuiltObjects;
        [SerializeField] List<BuildingConstructionDisplay> pooledInactiveObjects;
        [SerializeField] List<RectTransform> pooledChains;
        [SerializeField] BuildingConstructionDisplay activeBuildingConstructionDisplay;
        [SerializeField] Transform parent;
        [SerializeField] Transform chainsParent;
        [SerializeField] TMPro.TextMeshProUGUI title;
        [SerializeField] TMPro.TextMeshProUGUI constructionStepDisplay;
        [SerializeField] ScrollRect scrollRect;
        [SerializeField] VerticalLayoutGroup verticalLayoutGroup;
        [SerializeField] TPLib.Localization.Fonts.SimpleFontLocalizedParent simpleFontLocalizedParent;

        BuildingsTimeline buildingsTimeline;
        /// <summary>
        /// A running sibling position during Refresh. It orders the built entries, then the active
        /// entry, then the locked entries under the same parent.
        /// </summary>
        int buildingIndex = 0;

        public void ChangeTimeline(BuildingsTimeline newBuildingsTimeline)
        {
            buildingsTimeline = newBuildingsTimeline;
        }

        public void Refresh()
        {
            // Formats the level and total as two digits each; for example, level 2 of 5 buildings
            // shows "02/05". This text is updated even when the early return below skips the
            // rebuild.
            constructionStepDisplay.text = buildingsTimeline.CurrentBuildingLevel.ToString("00") + "/" +
                                           buildingsTimeline.Buildings.Count.ToString("00");

            bool sameTimeline = TPSingleton<TownManager>.Instance.BuildingOwner.BuildingsTimelines[TPSingleton<UILinker>.Instance.ConstructionPopup.CurrentTimelineIndex] == buildingsTimeline;
            bool sameBuilding = activeBuildingConstructionDisplay.LinkedBuilding == TPSingleton<UILinker>.Instance.ConstructionPopup.LinkedBuilding;
            bool isActive = activeBuildingConstructionDisplay.Toggle.isOn;

            // Skips the rebuild when this timeline is the popup's current one, the active entry
            // already shows the popup's building, and its toggle is on.
            if (sameTimeline && sameBuilding && isActive)
            {
                return;
            }

            List<Kingdom.Run.Building.Building> builtBuildings = new List<Kingdom.Run.Building.Building>();
            List<Kingdom.Run.Building.Building> inactiveBuildings = new List<Kingdom.Run.Building.Building>();

            // With CurrentBuildingLevel 2 and 5 buildings, the built list gets indices 0 and 1,
            // and the locked list below gets 3 and 4. Index 2 goes into neither list; the active
            // display shows whatever GetNextBuilding returns.
            for (int i = 0; i < buildingsTimeline.CurrentBuildingLevel; i++)
            {
                builtBuildings.Add(buildingsTimeline.Buildings[i]);
            }

            for (int i = buildingsTimeline.CurrentBuildingLevel + 1; i < buildingsTimeline.Buildings.Count; i++)
            {
                inactiveBuildings.Add(buildingsTimeline.Buildings[i]);
            }

            // Reset before any display is placed, so the sibling order starts at the top each
            // time.
            buildingIndex = 0;

            // Passes the font parent only to displays that are newly created, so that pooled
            // displays are not given it twice.
            System.Action<int, BuildingConstructionDisplay> onFirstInstantiation = (buildingIndex, display) =>
            {
                display.TransmitSimpleFontLocalizedParent(simpleFontLocalizedParent);
            };

            // Binds the display at a given index to a built building and moves it to the next
            // sibling slot. For built entries this places them at positions 0 to n-1.
            void ToReturn(int index, BuildingConstructionDisplay display)
            {
                display.ChangeBuilding(builtBuildings[index], buildingsTimeline);
                display.Refresh();

                display.transform.SetSiblingIndex(buildingIndex);
                buildingIndex++;
            }

            Helpers.RefreshPooledInstantiation(prefabBuilt, parent, builtBuildings.Count, ref pooledBuiltObjects,
                ToReturn, onFirstInstantiation);

            // Looks up the timeline's next building inside its building list. Null means no
            // building was found, and then the active entry is hidden.
            Kingdom.Run.Building.Building currentBuilding =
                buildingsTimeline.Buildings.Find(x => buildingsTimeline.GetNextBuilding() == x);

            if (currentBuilding != null)
            {
                activeBuildingConstructionDisplay.gameObject.SetActive(true);
                activeBuildingConstructionDisplay.ChangeBuilding(currentBuilding, buildingsTimeline);
                activeBuildingConstructionDisplay.Refresh();

                // Placed right after the built entries, so it sits between them and the locked
                // ones.
                activeBuildingConstructionDisplay.transform.SetSiblingIndex(buildingIndex);
                buildingIndex++;
            }
            else
            {
                activeBuildingConstructionDisplay.gameObject.SetActive(false);
            }

            void ToReturnInactive(int index, BuildingConstructionDisplay display)
            {
                display.ChangeBuilding(inactiveBuildings[index], buildingsTimeline);
                display.Refresh();

                display.transform.SetSiblingIndex(buildingIndex);
                buildingIndex++;
            }

            Helpers.RefreshPooledInstantiation(prefabInactive, parent, inactiveBuildings.Count, ref pooledInactiveObjects,
                ToReturnInactive,
                onFirstInstantiation);

            // One chain element for each building in the timeline, whatever its state.
            Helpers.RefreshPooledInstantiation(prefabChains, chainsParent, buildingsTimeline.Buildings.Count,
                ref pooledChains);

            // Scrolls so the active entry is in view. When it is hidden, scrolls to the last
            // visible built entry instead, which assumes at least one built display is active.
            if (activeBuildingConstructionDisplay.gameObject.activeSelf)
            {
                scrollRect.ScrollTo(activeBuildingConstructionDisplay.RectTransform, verticalLayoutGroup.padding);
            }
            else
            {
                BuildingConstructionDisplay lastActiveDisplay =
                    pooledBuiltObjects.FindLast(x => x.gameObject.activeSelf);
                scrollRect.ScrollTo(lastActiveDisplay.RectTransform, verticalLayoutGroup.padding);
            }

            RefreshText();
            // Runs after the pooled displays are placed, so newly created text objects are
            // included in the font conversion.
            simpleFontLocalizedParent?.TurnObjectsToILocalizedFont();
        }

        protected override void RefreshText()
        {
            // Guards against localization events that arrive before any timeline has been
            // assigned.
            if (buildingsTimeline != null)
            {
                title.text = Localizer.Get(buildingsTimeline.NameLocaKey);
            }
        }
    }
}
