/*
 * Plays the construction emitter when the linked world building starts construction, and the
 * new-slot emitter when it starts an upgrade; the position argument is ignored.
 */
using FMODUnity;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.WorldClickable;
using Kingdom.Run.Building.BuildingWorld;
using UnityEngine;

namespace Kingdom.Run.Building.Sound
{
    [RequireComponent(typeof(BuildingWorld.BuildingWorld))]
    public class WorldBuildingSFXPlayer : WorldClickableSFXPlayer
    {
        [SerializeField]
        StudioEventEmitter constructionEmitter = default;
        [SerializeField]
        StudioEventEmitter newSlotEmitter = default;
        BuildingWorld.BuildingWorld LinkedBuildingWorld => LinkedWorldClickable as BuildingWorld.BuildingWorld;

        /// <summary>
        /// Unsubscribes the handlers added in Start; the null check covers a linked building that
        /// is missing at teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (LinkedBuildingWorld != null)
            {
                LinkedBuildingWorld.OnConstructionStarted -= PlayConstructionSFX;
                LinkedBuildingWorld.OnUpgradeStarted -= PlayNewSlotSFX;
            }
        }

        /// <summary>
        /// The linked BuildingWorld must exist by the time Start runs, since it is subscribed to
        /// without a null check.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            LinkedBuildingWorld.OnConstructionStarted += PlayConstructionSFX;
            LinkedBuildingWorld.OnUpgradeStarted += PlayNewSlotSFX;
        }

        void PlayConstructionSFX(Vector2 constructionPos)
        {
            PlayUISFX(constructionEmitter);
        }

        void PlayNewSlotSFX(Vector2 constructionPos)
        {
            PlayUISFX(newSlotEmitter);
        }
    }
}
