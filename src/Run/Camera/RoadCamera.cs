/*
 * Moves the camera along the road one house lot at a time. ChangeFocusedLot keeps the focused
 * lot's index and the lot itself in step and raises OnFocusedLotChanged. Awake focuses lot 0 and
 * listens for the road view loading. When the road view is shown, the camera jumps to a targeted
 * house if one is set and the next/previous input actions are bound; when it is hidden, they are
 * unbound. OnDestroy unbinds input if the road view is still active.
 */
using System;
using Framework;
using Kingdom.Run.House;
using Kingdom.Run.Road;
using Kingdom.Run.Town;
using UnityEngine;
using TPLib;
using Kingdom.Application.Generic;
using Kingdom.Application.Input;
using TPLib.Debugging;

namespace Kingdom.Run.Camera
{
    public class RoadCamera : CameraController
    {
        public event Action OnFocusedLotChanged = () => { };

        public int CurrentLotIndex { get; private set; }



        private HouseLotWorld    currentFocusedLot;

        /// <summary>
        /// Moves are bounded by 0 and the road's last lot index, and both directions also need a
        /// focused lot and input movement to be allowed.
        /// </summary>
        public bool CanMoveToNextHouseLot =>
            currentFocusedLot != null && this.CanMoveWithInput() && this.CurrentLotIndex < TownManager.Instance.Road.LastHouseLotIndex;

        public bool CanMoveToPreviousHouseLot => 
            currentFocusedLot != null && this.CanMoveWithInput() && this.CurrentLotIndex > 0;

        /// <summary>
        /// The focus becomes the lot's index in RoadWorld.HouseLotWorlds, so the lot passed in must
        /// belong to that list.
        /// </summary>
        public void GoToHouseLot(HouseLotWorld houseLotWorld, bool teleport) 
        {
            ChangeFocusedLot(RoadView.Instance.RoadWorld.HouseLotWorlds.IndexOf(houseLotWorld));
            GoToPosition(currentFocusedLot.CamTargetPosition.position, teleport);
        }

        public void MoveToNextHouseLot()
        {
            if (!CanMoveToNextHouseLot)
                return;

            ChangeFocusedLot(this.CurrentLotIndex + 1);
            GoToPosition(currentFocusedLot.CamTargetPosition.position, false);
        }
        public void MoveToPreviousHouseLot()
        {
            if (!CanMoveToPreviousHouseLot)
                return;

            ChangeFocusedLot(this.CurrentLotIndex - 1);
            GoToPosition(currentFocusedLot.CamTargetPosition.position, false);
        }

        protected override void Awake()
        {
            base.Awake();

            this.ChangeFocusedLot(0);

            SceneLoader.Instance.OnRoadLoaded += this.CheckOnRoadViewLoaded;
        }

        protected override void AddMoveAllowingEvent()
        {
            //Do nothing, everything is handled in "CheckOnRoadViewLoaded".
        }
        protected void CheckOnRoadViewLoaded(bool shown)
        {
            if (shown && RoadWorld.TargetedHouse != null)
            {
                this.GoToHouseLot(RoadWorld.TargetedHouse.HouseLotWorld, true);
                // Cleared so that the targeted house only drives this one showing of the road
                // view.
                RoadWorld.TargetedHouse = null;
            }

            if (InputActionManager.Exist())
            {
                if (shown)
                {
                    InputActionManager.Instance.OnSelectNextPerformed += this.MoveToNextHouseLot;
                    InputActionManager.Instance.OnSelectPreviousPerformed += this.MoveToPreviousHouseLot;
                }
                else
                {
                    InputActionManager.Instance.OnSelectNextPerformed -= this.MoveToNextHouseLot;
                    InputActionManager.Instance.OnSelectPreviousPerformed -= this.MoveToPreviousHouseLot;
                }
            }
        }

        private void ChangeFocusedLot(int newFocusedLotIndex)
        {
            this.CurrentLotIndex = newFocusedLotIndex;

            // Callers keep the index in range, either through the CanMove checks or by passing lot
            // 0 from Awake.
            currentFocusedLot = RoadView.Instance.RoadWorld.HouseLotWorlds[this.CurrentLotIndex];

            this.OnFocusedLotChanged();
        }

        private void OnDestroy()
        {
            if (!SceneLoader.Exist())
                return;

            if (SceneLoader.Instance.IsRoadViewActive())
                this.CheckOnRoadViewLoaded(false);

            SceneLoader.Instance.OnRoadLoaded -= this.CheckOnRoadViewLoaded;
        }
    }
}
