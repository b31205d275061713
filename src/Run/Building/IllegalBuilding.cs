/*
 * Building that builds itself once the number of living villagers reaches VillagerLimit, checked
 * on every change to the villager list from Init until Build unsubscribes.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Town;

namespace Kingdom.Run.Building
{
    [UnityEngine.CreateAssetMenu(fileName = "Illicit Building 01", menuName = "Kingdom/Building/New IllicitBuilding", order = 0)]
    public class IllegalBuilding : Building
    {
        public int VillagerLimit { get; set; }

        public override void Build(bool forceBuild = false)
        {
            base.Build(forceBuild);
            // Unsubscribed after any Build call, so the threshold is acted on once.
            TownManager.Instance.VillagerOwner.OnVillagerListChanged -= CheckBuild;
        }

        public override Building CreateInstance()
        {
            return CreateInstance<IllegalBuilding>();
        }

        public override void Init()
        {
            base.Init();
            TownManager.Instance.VillagerOwner.OnVillagerListChanged += CheckBuild;
        }

        private void CheckBuild()
        {
            // Example: a limit of 10 builds when the count first reaches 10; the default limit 0
            // builds on the first list change.
            if (TownManager.Instance.VillagerOwner.LivingVillagers.Count >= VillagerLimit)
            {
                // Outside the town view the build is forced.
                if (SceneLoader.Exist() && !SceneLoader.Instance.IsTownViewActive())
                    Build(true);
                else
                    Build();
            }
        }
    }
}
