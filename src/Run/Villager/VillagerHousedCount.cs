/*
 * Shows how many living villagers have a home out of all living villagers, and shows or hides an
 * optional canvas group depending on whether road view is active. The count is refreshed on the
 * static house, castle and family change events and on the villager owner's list change event.
 * Visibility is set once in Start from the scene loader and afterwards through its road loaded
 * event, which is hooked only when a canvas group is assigned. OnDestroy removes the static
 * handlers every time, and the singleton handlers only while those singletons still exist.
 */
using DG.Tweening;
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Family;
using Kingdom.Run.House;
using Kingdom.Run.Town;
using System.Linq;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager
{
    public class VillagerHousedCount : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI villagerCountText;
        /// <summary>
        /// Optional: when left unassigned, visibility is never changed and no road loaded handler
        /// is registered.
        /// </summary>
        [SerializeField] private CanvasGroup villagerCountCanvasGroup;

        #region Display
        private void RefreshDisplay(bool show)
        {
            villagerCountCanvasGroup?.Display(show);
        }

        private void RefreshCount()
        {
            if (TPSingleton<TownManager>.Exist() == false) return;
            if (TPSingleton<TownManager>.Instance.VillagerOwner == null) return;

            // Non-homeless living villagers over all living villagers; for example, 5 living
            // villagers of whom 2 are homeless display as "3 / 5".
            villagerCountText.text = $"{TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count(villager => !villager.IsHomeless)} / {TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count}";
        }
        #endregion Display


        #region Unity callbacks
        private void Start()
        {
            RefreshCount();
            RefreshDisplay(TPSingleton<SceneLoader>.Instance.IsRoadViewActive());

            // These are static events, so the handlers stay registered after this object is gone
            // unless OnDestroy removes them.
            House.House.OnHouseChanged += RefreshCount;
            Castle.OnCastleChanged    += RefreshCount;
            Family.Family.OnFamilyChanged      += RefreshCount;
            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged += RefreshCount;

            // Registering only with a canvas group matches the guarded removal in OnDestroy.
            if (villagerCountCanvasGroup != null)
            {
                TPSingleton<SceneLoader>.Instance.OnRoadLoaded += RefreshDisplay;
            }
        }

        private void OnDestroy()
        {
            // Static events need no singleton, so these are removed without any existence check.
            House.House.OnHouseChanged -= RefreshCount;
            Castle.OnCastleChanged -= RefreshCount;
            Family.Family.OnFamilyChanged -= RefreshCount;

            if (villagerCountCanvasGroup != null && TPSingleton<SceneLoader>.Exist())
            {
                TPSingleton<SceneLoader>.Instance.OnRoadLoaded -= RefreshDisplay;
            }

            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged -= RefreshCount;
            }
        }
        #endregion Unity callbacks
    }
}
