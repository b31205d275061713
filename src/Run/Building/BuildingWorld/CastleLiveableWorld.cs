/*
 * Makes the castle's living quarters clickable and ties their visibility to whether the linked
 * castle building is built. Init takes the castle's linked building as an ILiveable and refreshes
 * the shown and hidden objects. A click, once the castle is built and no UI element or popup is in
 * the way, calls GoToLiveable on that liveable. LaunchScaleAnimation gives the same punch-scale
 * feedback as the building view.
 */
using DG.Tweening;
using Kingdom.Application.Generic.WorldClickable;
using Kingdom.Run.House;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Kingdom.Run.Building.BuildingWorld
{
    public class CastleLiveableWorld : WorldClickable
    {
        [SerializeField] private CastleWorld       castleWorld;
        [SerializeField] private BuildingAnimationSettings buildingAnimationSettings;

        [SerializeField] private Transform constructionPositionTarget;
        
        [SerializeField] private GameObject[] gameObjectsToShow;
        [SerializeField] private GameObject[] gameObjectsToHide;

        private Tween tweenScale;

        #region Getter
        public ILiveable LinkedLiveable { get; protected set; }

        public BuildingAnimationSettings BuildingAnimationSettings => buildingAnimationSettings;
        
        protected override bool CanClick =>
            castleWorld.IsBuildingBuilt()
            && !EventSystem.current.IsPointerOverGameObject()
            && Application.Generic.Popup.Popup.OpenedPopup.Count == 0;
        
        protected override bool CanHover =>
            castleWorld.IsBuildingBuilt()
            && !EventSystem.current.IsPointerOverGameObject()
            && Application.Generic.Popup.Popup.OpenedPopup.Count == 0;

        #endregion

        #region Monobehaviour Callbacks

        /// <summary>
        /// Reads the castle's built state on each call, so it must be called again after the castle
        /// is built for the objects to update.
        /// </summary>
        public virtual void Display()
        {
            if (gameObjectsToShow != null)
            {
                for (int i = 0; i < gameObjectsToShow.Length; i++)
                {
                    gameObjectsToShow[i].SetActive(castleWorld.IsBuildingBuilt());
                }
            }
            
            if(gameObjectsToHide != null)
            {
                for (int i = 0; i < gameObjectsToHide.Length; i++)
                {
                    gameObjectsToHide[i].SetActive(!castleWorld.IsBuildingBuilt());
                }
            }
        }

        /// <summary>
        /// Must run after castleWorld has its LinkedBuilding; if that building is not an ILiveable,
        /// the cast leaves LinkedLiveable null and clicks do nothing.
        /// </summary>
        public virtual void Init()
        {
            LinkedLiveable = castleWorld.LinkedBuilding as ILiveable;

            Display();
        }

        /// <summary>
        /// Does nothing without a target. Any running punch is completed first so tweens don't
        /// stack, and a negative x scale flips the x punch as it does for mirrored buildings.
        /// </summary>
        public void LaunchScaleAnimation()
        {
            if (constructionPositionTarget != null)
            {
                StopScaleAnimation();

                Vector3 finalPunch = BuildingAnimationSettings.ScalePower;

                if (constructionPositionTarget.localScale.x < 0)
                {
                    finalPunch.x *= -1;
                }
            
                tweenScale = constructionPositionTarget
                             .DOPunchScale(finalPunch,
                                           BuildingAnimationSettings.ScaleDuration,
                                           BuildingAnimationSettings.ScaleVibrato,
                                           BuildingAnimationSettings.ScaleElasticity)
                             .SetEase(Ease.OutQuad);
            }
        }

        public void StopScaleAnimation()
        {
            if(tweenScale != null)
            {
                tweenScale.Kill(true);
                tweenScale = null;
            }
        }

        protected override void OnMouseDown()
        {
            base.OnMouseDown();
            
            if (CanClick
                && LinkedLiveable != null)
            {
                LinkedLiveable.GoToLiveable(true, true);
            }
        }
        #endregion
    }
}
