/*
 * Test harness that builds a fresh villager copied from villagerToCopy on Awake and again on each
 * P key press, then shows it in the assigned portrait renderer.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;


namespace Kingdom.Run.Villager.Identity.Portrait
{
    public class VillagerPortraitTester : SerializedMonoBehaviour
    {
        [SerializeField] private Villager villagerToCopy;
        [SerializeField] private VillagerPortraitRenderer villagerPortrait;

        private Villager villager;

        public event Action<Villager> OnVillagerChanged = new(static (a) => { });

        private void Awake()
        {
            Generate();
        }

        private void Generate()
        {
            // Each generation creates a new ScriptableObject instance, so the template villager is
            // never changed.
            villager = ScriptableObject.CreateInstance<Villager>();
            villager.Copy(villagerToCopy);
            villager.Init(null, true);

            villagerPortrait.Refresh(villager.Identity);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.P))
            {
                Generate();
            }
        }
    }
}
