/*
 * Abstract base for the panel of one building upgrade. ChangeUpgrade links an upgrade and moves
 * the OnCurrentLevelChanged handler onto it; Refresh then redraws level, title and availability in
 * that order. A level change plays a punch-scale animation and redraws the level part.
 * RefreshLevel treats a next level of -1 as fully upgraded, and subclasses extend RefreshLevel
 * with resource or stat lines.
 */
using Framework;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingUpgrade;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Resource.Display;

namespace Kingdom.Run.Building.Display {
    public abstract class BuildingUpgradeDisplay : DynamicLocalizedMonoBehaviour {
        [SerializeField, Range(0.1f, 3)] private float changeLevelPunchStrength = 0.2f;
        [SerializeField, Range(0.1f, 3)]
        private float changeLevelTweenDuration = 0.3f;
        [SerializeField, Range(0, 1)]
        private float fullUpgradedAlpha = 0.6f;

        [SerializeField] private TextMeshProUGUI upgradeTitle;

        [SerializeField] private Image upgradeLevelIcon;
        [SerializeField] private TextMeshProUGUI upgradeLevelText;
        [SerializeField] private RectTransform changeLevelRectTransform;
        [SerializeField] private CanvasGroup upgradeCanvasGroup;
        [SerializeField] private TextMeshProUGUI upgradeDescription;
        [SerializeField] private BuildingUpgradeButton upgradeButtonCostDisplay;
        [SerializeField] private Canvas upgradeButtonCanvas;

        public BuildingUpgrade.BuildingUpgrade LinkedUpgrade { get; protected set; }

        /// <summary>
        /// Kept so that a new level change can kill the running punch before starting another.
        /// </summary>
        private Tween changeLevelTween;

        protected CanvasGroup UpgradeCanvasGroup { get { return upgradeCanvasGroup; } }
        protected float FullUpgradedAlpha { get { return fullUpgradedAlpha; } }

        public virtual void ChangeUpgrade(BuildingUpgrade.BuildingUpgrade newUpgrade) {
            if (newUpgrade == LinkedUpgrade) return;

            // The old upgrade loses the handler before the new one gains it, so only the linked
            // upgrade's level changes animate this panel. Linking does not redraw; callers call
            // Refresh.
            if (LinkedUpgrade != null) LinkedUpgrade.OnCurrentLevelChanged -= RefreshOnLevelChanged;
            if (newUpgrade != null) newUpgrade.OnCurrentLevelChanged += RefreshOnLevelChanged;

            LinkedUpgrade = newUpgrade;
        }

        public virtual void Refresh() {
            if (LinkedUpgrade == null) return;

            RefreshLevel();
            RefreshText();
            // Runs last because it may override the alpha and raycast blocking that RefreshLevel
            // has just set.
            RefreshAvailability();
        }

        protected override void RefreshText() {
            if (LinkedUpgrade == null) return;

            // Efficiency panels put the localized name of the produced resource at their
            // ResourceIndex into the title's format string; other panels use the plain localized
            // name.
            if (this is EfficiencyUpgradeDisplay)
                upgradeTitle.text = Localizer.Format(LinkedUpgrade.NameLocaKey, Localizer.Get((LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce[(this as EfficiencyUpgradeDisplay).ResourceIndex].BaseResource.Resource.NameLocaKey)));
            else
                upgradeTitle.text = Localizer.Get(LinkedUpgrade.NameLocaKey);

            if (LinkedUpgrade.FindNextLevel() == -1) RefreshLevelMaxText();

            if (upgradeDescription != null) upgradeDescription.text = Localizer.Get(LinkedUpgrade.DescriptionLocaKey);
        }

        protected virtual void RefreshOnLevelChanged() {
            changeLevelTween?.Kill();

            if (changeLevelRectTransform != null) {
                // The scale is reset to one after the old tween is killed, so a punch that starts
                // mid-animation does not build on an already scaled size.
                changeLevelRectTransform.localScale = Vector3.one;
                changeLevelTween = changeLevelRectTransform.DOPunchScale(Vector3.one * changeLevelPunchStrength, changeLevelTweenDuration, 1, 0f);
            }

            RefreshLevel();
        }

        protected virtual void RefreshLevel() {
            if (LinkedUpgrade == null) return;

            int nextLevel = LinkedUpgrade.FindNextLevel();
            // Shows the next level while one exists, else the current one. Example: with 3 levels
            // and a next level of 1, the icon comes from UpgradeLevels[1] and the text reads
            // "2/3".
            int currentLevel = (nextLevel != -1) ? nextLevel : LinkedUpgrade.CurrentLevel;

            upgradeLevelIcon.sprite = LinkedUpgrade.UpgradeLevels[currentLevel].LevelIcon;

            if (nextLevel != -1) {
                upgradeLevelText.text = $"{currentLevel + 1}/{LinkedUpgrade.UpgradeLevels.Length}";
            }
            else {
                RefreshLevelMaxText();
            }

            // With no next level, the cost button is hidden and the panel is dimmed to
            // fullUpgradedAlpha and ignores clicks; otherwise full opacity and clicks are
            // restored.
            upgradeButtonCanvas.enabled = nextLevel != -1;

            upgradeCanvasGroup.alpha = (nextLevel != -1) ? 1 : fullUpgradedAlpha;
            upgradeCanvasGroup.blocksRaycasts = nextLevel != -1;

            if (nextLevel != -1) {
                // The button is bound to the next level, so it shows that level's cost and unlocks
                // it on click.
                upgradeButtonCostDisplay.ChangeLeveledUpgrade(LinkedUpgrade.UpgradeLevels[nextLevel]);
                upgradeButtonCostDisplay.Refresh();
            }
        }

        protected virtual void RefreshLevelMaxText() {
            if (LinkedUpgrade == null || LinkedUpgrade.FindNextLevel() != -1) return;

            upgradeLevelText.text = Localizer.Get("Building_Upgrade_LevelMax");
        }

        protected virtual void RefreshAvailability() {
            if (LinkedUpgrade == null) return;

            // An efficiency panel for the second produced resource (index 1) is dimmed and
            // unclickable until the production unlock state is set.
            if (this is EfficiencyUpgradeDisplay && (this as EfficiencyUpgradeDisplay).ResourceIndex == 1 && !LinkedUpgrade.BuildingUpgrades.UnlockProduction.UnlockProductionState) {
                upgradeCanvasGroup.alpha = fullUpgradedAlpha;
                upgradeCanvasGroup.blocksRaycasts = false;
            }
        }
    }
}
