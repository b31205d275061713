/*
 * Portrait slot in the genealogy view that shows one villager or an empty placeholder.
 * ChangeVillager moves a birthday subscription to the new villager so the portrait refreshes as
 * the villager ages, and OnDestroy removes it. Refresh pushes the villager to the portrait panel
 * and colours the frame by whether the villager is dead. Each time the slot is set to null, its
 * empty background gets a random offset and tilt.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager.Identity.Portrait;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopupGenealogyPortrait : MonoBehaviour,
        IVillagerPortraitPanelContainer,
        IHideable
    {
        [SerializeField] VillagerPortraitPanel portraitPanel = default;
        [SerializeField] DataColor defaultColor = default;
        [SerializeField] DataColor diedColor = default;

        [SerializeField] Image coloredFrame = default;
        [SerializeField] GameObject frame = default;
        [SerializeField] GameObject decoration = default;
        [SerializeField] RectTransform emptyBackground = default;        

        public Villager VillagerDisplayed { get; private set; }

        public VillagerPortraitPanel VillagerPortraitPanel => portraitPanel;
        public GameObject GameObject => this.gameObject;

        public void ChangeVillager(Villager newVillagerDisplayed)
        {
            // Runs before the equality check, so passing null again still re-randomizes the empty
            // background even though nothing else changes.
            if (newVillagerDisplayed == null) { this.RandomizeEmptyBackground(); }

            // Changing the villager does not update the display; Refresh has to run for the change
            // to show.
            if (newVillagerDisplayed == VillagerDisplayed) { return; }

            if (VillagerDisplayed != null)
            {
                VillagerDisplayed.Identity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
            }

            if (newVillagerDisplayed != null)
            {
                newVillagerDisplayed.Identity.PhysicalIdentity.PhysicalAging.OnBirthday += Refresh;
            }

            VillagerDisplayed = newVillagerDisplayed;
        }

        public void Hide()
        {
            portraitPanel.Hide();
        }

        public void Refresh()
        {
            portraitPanel.ChangeVillager(VillagerDisplayed);
            portraitPanel.Refresh();

            // With a villager, the frame, decoration and coloured frame are shown, and diedColor
            // is used for a dead villager. With no villager, all three are hidden.
            if (VillagerDisplayed != null)
            {
                coloredFrame.color = VillagerDisplayed.IsDead ? diedColor._Color : defaultColor._Color;
                coloredFrame.gameObject.SetActive(true);
                frame.SetActive(true);
                decoration.SetActive(true);
            }
            else
            {
                coloredFrame.gameObject.SetActive(false);
                frame.SetActive(false);
                decoration.SetActive(false);
            }
        }

        public void Show()
        {
            portraitPanel.Show();
        }

        /// <summary>
        /// Unity's int Random.Range excludes its maximum, so the Y position is picked from 35 to 74
        /// and the Z rotation from -3 to 2 whole degrees. The X position and the other rotation
        /// axes are kept.
        /// </summary>
        void RandomizeEmptyBackground()
        {
            //Y
            const int valueAMin = 35;
            const int valueBMax = 75;
            var valueY = UnityEngine.Random.Range(valueAMin, valueBMax);
            emptyBackground.anchoredPosition = new Vector2(emptyBackground.anchoredPosition.x, valueY);

            //Rotation
            const int valueCMin = -3;
            const int valueDMax = 3;
            var valueR = UnityEngine.Random.Range(valueCMin, valueDMax);
            var currentRotation = emptyBackground.localEulerAngles;
            currentRotation = new Vector3(currentRotation.x, currentRotation.y, valueR);
            emptyBackground.localEulerAngles = currentRotation;
        }

        void OnDestroy() {

            // Drops the birthday subscription so a destroyed portrait is not called back.
            if (VillagerDisplayed != null)
            {
                VillagerDisplayed.Identity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
            }
        }
    }
}
