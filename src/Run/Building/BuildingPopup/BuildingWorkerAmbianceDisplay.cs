/*
 * Shows the ambiance of the villager in a worker slot as one of three icons, and supplies a
 * tooltip listing that villager's relations with each colleague. ChangeWorkerSlot moves the
 * OnAmbianceChanged subscription to the new slot's building. Refresh, called by that event or by
 * the popup card, picks the icon. The tooltip gives a title line, one signed percentage per
 * colleague, and a rounded total sympathy.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using Sirenix.OdinInspector;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using TPLib;
    using TPLib.Localization;
    using TPLib.UI.Tooltips;
    using TPLib.UI.Tooltips.TooltipClassInterface;
    using UnityEngine;
    using UnityEngine.UI;

    public class BuildingWorkerAmbianceDisplay : SerializedMonoBehaviour, ITooltipTitleClient, ITooltipComputationClient {
        public event Action OnRefreshTooltip = delegate { };

        [SerializeField] protected Image badIcon;
        [SerializeField] protected Image neutralIcon;
        [SerializeField] protected Image goodIcon;
        [SerializeField] protected TPGenericTooltipDisplayer tpGenericTooltipDisplayer;
        public Run.Building.BuildingProduction.WorkerSlot WorkerSlot {
            get;
            set;
        }

        /// <summary>
        /// Only rewires the subscription; the icons are drawn by the next Refresh. Buildings
        /// without an ambiance get no handler.
        /// </summary>
        public void ChangeWorkerSlot(Run.Building.BuildingProduction.WorkerSlot newWorkerSlot) {
            if (newWorkerSlot == WorkerSlot) {
                return;
            }

            if (WorkerSlot != null && WorkerSlot.Building.BuildingAmbiance != null) {
                WorkerSlot.Building.BuildingAmbiance.OnAmbianceChanged -= Refresh;
            }

            WorkerSlot = newWorkerSlot;

            if (WorkerSlot != null && WorkerSlot.Building.BuildingAmbiance != null) {
                WorkerSlot.Building.BuildingAmbiance.OnAmbianceChanged += Refresh;
            }
        } // ChangeWorkerSlot()

        /// <summary>
        /// Expects a WorkerSlot. At most one icon is active, and the whole object is hidden when
        /// the state is Nonexistent.
        /// </summary>
        public void Refresh() {
            var ambianceState = WorkerSlot.WorkerSlotAmbiance.GetWorkerWithColleagueAmbiance();

            badIcon.gameObject.SetActive(ambianceState == BuildingAmbiance.AmbianceState.Bad);
            neutralIcon.gameObject.SetActive(ambianceState == BuildingAmbiance.AmbianceState.Neutral);
            goodIcon.gameObject.SetActive(ambianceState == BuildingAmbiance.AmbianceState.Good);

            gameObject.SetActive(ambianceState != BuildingAmbiance.AmbianceState.Nonexistent);
        } // Refresh()

        private void Start() {
            tpGenericTooltipDisplayer?.SetTooltipClient(this);
        } // Start()

        public bool CanDisplayTooltip() {
            return WorkerSlot != null && WorkerSlot.Villager != null;
        } // CanDisplayTooltip()

        /// <summary>
        /// The title line comes first, then one line at importance 1 per relation pair, naming the
        /// other villager. Examples: -15 gives COLOR_NEG and "-15%"; 20 gives COLOR_POS and "+20%";
        /// 0 gives COLOR_POS and "0%" with no sign.
        /// </summary>
        public ImportanceString[] GetComputationDetailsTooltipTexts() {
            var tooltips = new List<ImportanceString>();
            var builder = new StringBuilder();
            builder.AppendLocalised("Ambiance_WorkerSlotTooltip_RelationsTitle");
            tooltips.Add(builder.ToImportanceString());

            var colleaguesRelationDictionary = WorkerSlot.Building.BuildingAmbiance.GetRelationsWith(WorkerSlot.Villager);

            foreach (var bothVillagers in colleaguesRelationDictionary.Keys) {
                var otherVillager = bothVillagers.GetOtherVillager(WorkerSlot.Villager);

                var tooltipBuilder = new StringBuilder();
                tooltipBuilder.Append(otherVillager.Identity.FullName).AppendSpace().Append(":").AppendSpace();
                const string COLOR_NEG = "EE6150";
                const string COLOR_POS = "C2A65E";
                tooltipBuilder.AppendFormat("<style=\"Number\"><color=#{0}>{1}{2}</color></style>",
                    colleaguesRelationDictionary[bothVillagers] < 0 ? COLOR_NEG : COLOR_POS,
                    colleaguesRelationDictionary[bothVillagers] > 0 ? "+" : string.Empty, // si positif, on ajoute un "+" devant
                    colleaguesRelationDictionary[bothVillagers] + "%"); // valeur + % à la fin
                tooltips.Add(tooltipBuilder.ToImportanceString(1));
            }

            return tooltips.ToArray();
        } // GetComputationDetailsTooltipTexts

        public string GetTotalValueTooltipText() {
            // The sympathy index is rounded to the nearest integer, so 12.6 is shown as 13%.
            return string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, Mathf.RoundToInt(WorkerSlot.WorkerSlotAmbiance.GetWorkerSympathyIndices()) + "%");
        }

        public string GetTitleTooltipText() {
            return Localizer.Get("Ambiance_WorkerSlotTooltip_Title");
        }
    } // class BuildingWorkerAmbianceDisplay
} // namespace Kingdom.Run.Building.BuildingPopup
