/*
 * A serializable list of neighbours that is either generated from settings or rebuilt from save
 * data. Init first destroys and clears any existing neighbours. Without save data it then creates
 * AmountToGenerate copies of each configured neighbour template; with save data it recreates each
 * neighbour through its save entry's CreateInstance and Deserialize. Neighbours are found by
 * villager id and recruited only if they are in this list. Serialize stores one entry per
 * neighbour, in list order.
 */
namespace Kingdom.Run.Neighbourhood.Neighbour
{
    using System;
    using System.Collections.Generic;
    using Framework.Save;
    using Kingdom.Run.Villager;
    using TPLib;
    using UnityEngine;

    [Serializable]
    public class NeighboursPool : ISerializable
    {
        [SerializeField] private NeighbourGenerationSettings neighbourGenerationSettings;

        public List<Neighbour> Neighbours { get; protected set; } = new List<Neighbour>();

        public void Init(NeighbourPoolSerialized neighboursPoolSave = null)
        {
            if (Neighbours != null
                && Neighbours.Count > 0)
            {
                // Neighbours are Unity objects passed to Object.Destroy, so re-initialising
                // destroys the old instances rather than just dropping them from the list.
                for (int i = 0; i < Neighbours.Count; i++)
                {
                    if (Neighbours[i] != null)
                        UnityEngine.Object.Destroy(Neighbours[i]);
                }
                Neighbours.Clear();
            }

            if (neighboursPoolSave == null)
            {
                int amountToGenerate = 0;
                int amountCurrent = 0;
                Neighbour newItem = null;
                for (int i = 0; i < neighbourGenerationSettings.Neighbours.Count; i++)
                {
                    amountToGenerate = neighbourGenerationSettings.Neighbours[i].AmountToGenerate;
                    amountCurrent = 0;

                    // Example: a template entry with AmountToGenerate 3 yields three separate
                    // instances, while 0 or less yields none.
                    while (amountCurrent < amountToGenerate)
                    {
                        // NewInstance gives an object of the template's own type. It is then
                        // copied from the template and initialised before being added.
                        newItem = neighbourGenerationSettings.Neighbours[i].Neighbour.NewInstance;
                        newItem.Copy(neighbourGenerationSettings.Neighbours[i].Neighbour);
                        newItem.Init();

                        AddNeighbour(newItem);
                        amountCurrent++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < neighboursPoolSave.NeighboursSerialized.Length; i++)
                {
                    // The save entry decides which concrete type to create before its data is
                    // applied.
                    Neighbour neighbour = neighboursPoolSave.NeighboursSerialized[i].CreateInstance();
                    neighbour.Deserialize(neighboursPoolSave.NeighboursSerialized[i]);

                    AddNeighbour(neighbour);
                }
            }
        }

        public Neighbour GetNeighbour(string villagerId)
        {
            // Returns the first match only; neighbours with no villager never match.
            return Neighbours.Find(aNeighbour => aNeighbour.Villager != null && aNeighbour.Villager.Id == villagerId);
        }

        public Run.Villager.Villager RecruitVillager(Neighbour neighbour)
        {
            if (neighbour == null)
                return null;

            // Only a neighbour held by this pool is recruited; any other neighbour returns null.
            int neighbourIndex = Neighbours.IndexOf(neighbour);
            if (neighbourIndex != -1)
            {
                return Neighbours[neighbourIndex].Recruit();
            }
            return null;
        }

        protected void AddNeighbour(Neighbour neighbour)
        {
            Neighbours.Add(neighbour);
        }

        public ISerializedData Serialize()
        {
            Neighbour.NeighbourSerialized[] neighboursSave = new Neighbour.NeighbourSerialized[Neighbours.Count];
            for (int i = 0; i < Neighbours.Count; i++)
            {
                neighboursSave[i] = (Neighbours[i].Serialize() as Neighbour.NeighbourSerialized);
            }
            return new NeighbourPoolSerialized()
            {
                NeighboursSerialized = neighboursSave
            };
        }

        public void Deserialize(ISerializedData serializedData)
        {
            NeighbourPoolSerialized serializedAsExpected = serializedData as NeighbourPoolSerialized;
            // Loading goes through Init, so the current neighbours are destroyed before the saved
            // ones are recreated.
            Init(serializedAsExpected);
        }

        public class NeighbourPoolSerialized : ISerializedData
        {
            public Neighbour.NeighbourSerialized[] NeighboursSerialized { get; set; }
        }
    }
}
