/*
 * Camera for the town view that can follow building work: unless DisableMoveOnNewBuilding is set,
 * it hooks each BuildingWorld's construction and upgrade start events to GoToPosition. Input
 * movement is first allowed in Awake according to whether the town view is active, and afterwards
 * through the town-loaded event. Losing application focus blocks the camera.
 */
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Application.Input;
using Kingdom.Run.Building.BuildingWorld;
using Kingdom.Run.Road;
using TPLib;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Camera
{
    public class TownCamera : CameraController
    {
        /// <summary>
        /// Filled from the scene on first use and then kept, so buildings created later are not in
        /// the array.
        /// </summary>
        BuildingWorld[] buildingWorlds;

        private bool disableMoveOnNewBuilding;
        [DevConsoleCommand("DisableMoveOnNewBuilding", Options = DevConsoleCommandOptions.NO_REPORT)]
        public bool DisableMoveOnNewBuilding
        {
            get => disableMoveOnNewBuilding;
            // A different value reruns the loop, which adds or removes the handlers according to
            // the new value.
            set
            {
                if(value != this.disableMoveOnNewBuilding)
                {
                    this.disableMoveOnNewBuilding = value;
                    this.AdaptMoveOnNewBuildingEvent();
                }
            }
        }

        protected override void AddMoveAllowingEvent()
        {
            SceneLoader.Instance.OnTownLoaded += this.AllowMovingWithInput;
        }
        protected override void Awake()
        {
            base.Awake();

            // Hooks are only added when following is enabled; when it is disabled there is nothing
            // to remove yet.
            if (!this.disableMoveOnNewBuilding)
                this.AdaptMoveOnNewBuildingEvent();

            this.AllowMovingWithInput(SceneLoader.Instance.IsTownViewActive());
        }

        private void AdaptMoveOnNewBuildingEvent()
        {
            if (this.buildingWorlds == null)
                this.buildingWorlds = FindObjectsOfType<BuildingWorld>();

            for(int i = 0; i < this.buildingWorlds.Length; i++) 
            {
                if (!this.disableMoveOnNewBuilding)
                {
                    this.buildingWorlds[i].OnConstructionStarted += GoToPosition;
                    this.buildingWorlds[i].OnUpgradeStarted += GoToPosition;
                }
                else
                {
                    this.buildingWorlds[i].OnConstructionStarted -= GoToPosition;
                    this.buildingWorlds[i].OnUpgradeStarted -= GoToPosition;
                }
            }
        }

        private void OnDestroy()
        {
            // RefreshInputDirection is unhooked only while the town view is active and both
            // managers still exist.
            if (SceneLoader.Exist() && InputActionManager.Exist() && SceneLoader.Instance.IsTownViewActive())
            {
                InputActionManager.Instance.OnMovePerformed -= RefreshInputDirection;
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            this.BlockCamera(!hasFocus);
        }
    }
}
