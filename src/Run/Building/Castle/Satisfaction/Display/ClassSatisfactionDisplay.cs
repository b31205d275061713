/*
 * Shows one class's satisfaction in the castle UI: a gauge filled by completion, a sprite per
 * step, a colored step name and a warning on the lowest step. Start links the display to the
 * castle's ClassSatisfaction for the configured class, subscribes Refresh to its changes and draws
 * once. OnDestroy removes that subscription.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Villager.Class.Display;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Kingdom.Run.Building.Castle.Satisfaction.Display
{
    public class ClassSatisfactionDisplay : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        [SerializeField] private Class classToLink;
        [SerializeField] private ClassDisplay classDisplay;
        [SerializeField] private Image satisfactionGauge;
        [SerializeField] private DataSpriteTable satisfactionGaugeSprites;
        [SerializeField] private TextMeshProUGUI satisfactionStepName;
        [SerializeField] private DataColorTable satisfactionNameColors;
        [SerializeField] private Image warningSprite;

        /// <summary>
        /// Looked up from the castle by classToLink's Id in Init, so it stays null until Start
        /// runs.
        /// </summary>
        private ClassSatisfaction classSatisfactionLinked;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (classSatisfactionLinked == null)
                return;

            classSatisfactionLinked.OnSatisfactionChanged -= Refresh;
        }

        protected override void RefreshText()
        {
            // The step name key is built from the step index, so index 2 reads
            // CastlePopupSatisfaction_LevelName_2.
            if (satisfactionStepName != null && classSatisfactionLinked != null)
                satisfactionStepName.text = Localizer.Get($"CastlePopupSatisfaction_LevelName_{classSatisfactionLinked.CurrentStepIndex}");
        }

        private void Init()
        {
            classSatisfactionLinked = TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classToLink.Id];

            // Registers the castle's own instance as the tooltip client, so the tooltip reads the
            // same values this display draws.
            tooltipDisplayer?.SetTooltipClient(classSatisfactionLinked, true);
            classDisplay?.ChangeClass(classToLink);
            classDisplay?.Refresh();
        }

        private void Refresh()
        {
            if (classSatisfactionLinked == null)
                return;

            if (satisfactionGauge != null)
            {
                satisfactionGauge.fillAmount = classSatisfactionLinked.GetCompletion();
                // The sprite and color tables are indexed by step position, counting from the
                // lowest step as 0.
                if (satisfactionGaugeSprites != null)
                    satisfactionGauge.sprite = satisfactionGaugeSprites.GetSpriteAt(classSatisfactionLinked.CurrentStepIndex);
            }

            if (satisfactionStepName != null)
            {
                RefreshText();
                
                if (satisfactionNameColors != null)
                    satisfactionStepName.color = satisfactionNameColors.GetColorAt(classSatisfactionLinked.CurrentStepIndex);
            }

            if (warningSprite != null)
            {
                // The warning shows only while the lowest step, index 0, is current.
                warningSprite.enabled = classSatisfactionLinked.CurrentStepIndex == 0;
            }
        }

        private void Start()
        {
            Init();
            if (classSatisfactionLinked == null)
                return;


            // Subscribing after Init matters: ClassSatisfaction.Init replaces
            // OnSatisfactionChanged, which drops any Refresh that was subscribed before it ran.
            classSatisfactionLinked.OnSatisfactionChanged += Refresh;

            Refresh();
        }
    }
}
