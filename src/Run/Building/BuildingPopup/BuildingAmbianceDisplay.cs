/*
 * Shows a building's current ambiance state in a popup and acts as its tooltip client.
 * ChangeBuilding moves the OnAmbianceChanged subscription from the old building to the new one, so
 * later changes call Refresh. Refresh and the state-based tooltip getters work the state out again
 * from the building's total sympathy each time rather than caching it. Refresh tints an image,
 * sets each mapped sprite to active or inactive, sets the localized name and picks the box sprite.
 * The tooltip gives the state name, a production bonus with its computation lines and each
 * worker's sympathy, and leaves out effects and details while the state is Neutral.
 */
using System.Collections.Generic;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Villager;
using Sirenix.OdinInspector;
using System;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingAmbianceDisplay : SerializedMonoBehaviour, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipComputationClient, ITooltipEffectsClient, ITooltipValueClient
    {
        [SerializeField] private DataColorDictionary colors;
        [SerializeField] private Image ambianceImageColored;
        [SerializeField] private TextMeshProUGUI label;
        /// <summary>
        /// Keys are compared with the ambiance state's enum name, so a key must match a state name
        /// before its entry can ever show the active sprite.
        /// </summary>
        [SerializeField] private Dictionary<string, AmbianceImageSprites> ambianceImageSpritesMap;
        [SerializeField] private TPGenericTooltipDisplayer tpGenericTooltipDisplayer;
        [SerializeField] private Image boxImage;
        [SerializeField] private Sprite boxSpriteActive;
        [SerializeField] private Sprite boxSpriteInactive;

        public Building Building { get; set; }

        /// <summary>
        /// Does not call Refresh itself, so the display updates on the next ambiance change or on
        /// an explicit Refresh; passing null only detaches from the previous building.
        /// </summary>
        public void ChangeBuilding(Building building)
        {
            // Unsubscribing before the reference is replaced stops a previous building from still
            // driving Refresh on this display.
            if (Building != null)
            {
                Building.BuildingAmbiance.OnAmbianceChanged -= Refresh;
            }
            Building = building;
            if (Building != null)
            {
                Building.BuildingAmbiance.OnAmbianceChanged += Refresh;
            }
        }
        
        public void Refresh()
        {
            // Needs a non-null Building, because the state is derived each time from the
            // building's current total sympathy.
            var ambianceState = Building.BuildingAmbiance.GetAmbianceState(Building.ComputeTotalSympathy());

            var color = colors.GetColorById(ambianceState.ToString());
            // When no color is registered for the state, the image keeps its previous tint.
            if (color != null)
            {
                ambianceImageColored.color = (Color)color;
            }
            
            // Dictionary keys are unique, so at most one entry gets its active sprite and every
            // other entry is reset to inactive.
            foreach (string spriteImageAmbiance in ambianceImageSpritesMap.Keys)
            {
                if (spriteImageAmbiance == ambianceState.ToString()) 
                {
                    ambianceImageSpritesMap[spriteImageAmbiance].Image.sprite =
                        ambianceImageSpritesMap[spriteImageAmbiance].ActiveSprite;
                }
                else
                {
                    ambianceImageSpritesMap[spriteImageAmbiance].Image.sprite =
                        ambianceImageSpritesMap[spriteImageAmbiance].InactiveSprite;
                }
            }
            
            // The key is built from the enum name, so Neutral gives Building_AmbianceName_Neutral.
            label.text = Localizer.Get("Building_AmbianceName_" + ambianceState);

            boxImage.sprite = (ambianceState == BuildingAmbiance.AmbianceState.Neutral) ? boxSpriteInactive : boxSpriteActive;
        }

        [Serializable]
        public class AmbianceImageSprites
        {
            [SerializeField] private Image image;
            [SerializeField] private Sprite activeSprite;
            [SerializeField] private Sprite inactiveSprite;

            public Image Image => image;

            public Sprite ActiveSprite => activeSprite;

            public Sprite InactiveSprite => inactiveSprite;
        }

        private void Start()
        {
            // Registers this component as the tooltip client only when a displayer is assigned.
            tpGenericTooltipDisplayer?.SetTooltipClient(this, true);
        }

        /// <summary>
        /// The getters below use Building directly and need it to be set.
        /// </summary>
        public bool CanDisplayTooltip()
        {
            return Building != null;
        }
        
        public string GetTotalValueTooltipText()
        {
            var ambianceState = Building.BuildingAmbiance.GetAmbianceState(Building.ComputeTotalSympathy());
            return Localizer.Get("Building_AmbianceName_" + ambianceState);
        }
        
        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            var ambianceState = Building.BuildingAmbiance.GetAmbianceState(Building.ComputeTotalSympathy());

            // The Neutral state has no effects section, so null is returned instead of an array.
            if (ambianceState == BuildingAmbiance.AmbianceState.Neutral)
            {
                return null;
            }

            var sb = new StringBuilder();
            var floatBonus = Building.BuildingAmbiance.FindAmbianceData();
            // Positive bonuses get an explicit plus sign and negative ones keep their own minus,
            // so 2 shows as +2, -1 as -1 and 0 as 0.
            sb.AppendLocalised("Ambiance_Tooltip_BonusProdLabel").AppendSpace().Append(":")
                .AppendSpace()
                .AppendFormat("<style=\"Number\">{0}{1}</style>", floatBonus > 0 ? "+" : string.Empty, floatBonus)
                .AppendLocalised("BuildingPopupTitle_StatTooltip_ComputationDays");
            
            sb.AppendLine();

            // Each line is interpreted against the building's first slot cast to WorkerSlot, which
            // is null when that slot is another kind; the other arguments are fixed as
            // Vector2.zero, 0 and true.
            foreach (var linesInterpreters in Building.BuildingAmbiance.TooltipComputationLinesInterpreter.TooltipComputationLineInterpreters)
            {
                var importanceString = linesInterpreters.Interpret(Building.BuildingSlots[0] as WorkerSlot, Vector2.zero, 0, true);
                sb.AppendLine("\t" + importanceString);
            }
            
            return new EffectsTooltipData[]
            {
                new EffectsTooltipData(sb.ToString())
            };
        }
        
        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            var ambianceState = Building.BuildingAmbiance.GetAmbianceState(Building.ComputeTotalSympathy());

            if (ambianceState == BuildingAmbiance.AmbianceState.Neutral)
            {
                return null;
            }

            var importanceStrings = new List<ImportanceString>();

            StringBuilder sb = new StringBuilder();
            
            sb.AppendLocalised("Ambiance_Tooltip_IndicesSympathies");
            
            // The header gets importance 0 and each worker line gets importance 1.
            importanceStrings.Add(sb.ToImportanceString(0));
            
            foreach (var slot in Building.BuildingSlots)
            {
                var workerSlot = slot as WorkerSlot;
                // Only unlocked worker slots that hold a villager add a line.
                if (workerSlot is null || slot.IsLocked || slot.Villager == null)
                {
                    continue;
                }
                
                var sympathyIndices = workerSlot.WorkerSlotAmbiance.GetWorkerSympathyIndices();

                sb = new StringBuilder();
                sb.Append(workerSlot.Villager.Identity.FullName).AppendSpace().Append(":").AppendSpace();
                // Negative indices use one color and zero or positive indices use another; a plus
                // sign appears only above zero, so 15 gives +15%, -10 gives -10% and 0 gives 0%.
                sb.AppendFormat("<style=\"Number\"><color=#{0}>{1}{2}</color></style>", sympathyIndices < 0 ? "EE6150" : "C2A65E", sympathyIndices > 0 ? "+" : string.Empty, sympathyIndices + "%");

                importanceStrings.Add(sb.ToImportanceString(1));
            }

            return importanceStrings.ToArray();
        }
        
        /// <summary>
        /// Starts with a no-op handler, so invoking it needs no null check.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            // The null-conditional chain sends a building that lacks effects, productions or
            // service data to the general description.
            if (Building?.BuildingEffects?.ProductionsEffects?.ServiceModification?.ServiceEffect != null)
            {
                return Localizer.Get("Ambiance_Tooltip_Description_Services");
            }
            
            return Localizer.Get("Ambiance_Tooltip_Description");
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("Ambiance_Tooltip_Title");
        }
    }
}
