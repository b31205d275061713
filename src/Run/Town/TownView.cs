/*
 * Scene view for the town. It exposes the town world, camera and encounter spawner. On Awake it
 * shows itself unless only the road view is active, initialises the spawner, and then follows
 * SceneLoader.OnTownLoaded to show or hide, unsubscribing when destroyed.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingWorld;
using Kingdom.Run.Road;
using Kingdom.Run.Camera;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Town
{
    public class TownView : View<TownView>
    {
        [SerializeField]
        TownWorld townWorld;
        [SerializeField]
        TownCamera townCamera;
        [SerializeField]
        EncounterSpawner encounterSpawner;

        public TownWorld TownWorld => townWorld;
        public TownCamera TownCamera => townCamera;
        public EncounterSpawner EncounterSpawner => encounterSpawner;

        protected override void Awake()
        {
            base.Awake();

            // Shown when the town view is active or the road view isn't; hidden only when the road
            // is active and the town is not.
            Display(SceneLoader.Instance.IsTownViewActive() || !SceneLoader.Instance.IsRoadViewActive());

            EncounterSpawner.Init();
            SceneLoader.Instance.OnTownLoaded += Display;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (SceneLoader.Exist())
                SceneLoader.Instance.OnTownLoaded -= Display;
        }

        protected override void Refresh()
        {
        
        }
    }
}
