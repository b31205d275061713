/*
 * Castle version of the building world. It forwards initialization, display, and the start and
 * stop of the scale animation to its liveable world part, each time after the base behaviour has
 * run.
 */
using Kingdom.Run.Building.Castle;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
    public class CastleWorld : BuildingWorld
    {
        [SerializeField] CastleLiveableWorld castleLiveableWorld;

        public override void Init()
        {
            base.Init();

            castleLiveableWorld.Init();
        }

        protected override void Display()
        {
            base.Display();
            castleLiveableWorld.Display();
        }

        protected override void LaunchBuildingScaleAnimation()
        {
            base.LaunchBuildingScaleAnimation();
            castleLiveableWorld.LaunchScaleAnimation();
        }

        protected override void StopBuildingScaleAnimation()
        {
            base.StopBuildingScaleAnimation();
            castleLiveableWorld.StopScaleAnimation();
        }
    }
}
