/*
 * Maps pairs of villagers, keyed by BothVillagers, to a float and adds lookups by two villagers,
 * matching any key whose Contains accepts both so argument order does not matter. Each lookup is a
 * linear scan over the keys.
 */
using System.Linq;
using Kingdom.Run.Villager;

namespace Kingdom.Run.Building
{
    public class ColleaguesRelationDictionary : System.Collections.Generic.Dictionary<BothVillagers, float>
    {
        public float this[Villager.Villager villagerA, Villager.Villager villagerB]
        {
            get
            {
                // Returns 0 when no key holds both villagers; passing the same villager twice
                // matches the first key containing it.
                return this.FirstOrDefault(x =>
                    x.Key.Contains(villagerA) && x.Key.Contains(villagerB)).Value;
            }
        }

        public bool ContainsKey(Villager.Villager villagerA, Villager.Villager villagerB)
        {
            var pair = this.FirstOrDefault(x => x.Key.Contains(villagerA) && x.Key.Contains(villagerB));
            // FirstOrDefault gives a default pair with a null key when nothing matches, so any
            // found entry differs from it.
            return !pair.Equals(default(System.Collections.Generic.KeyValuePair<BothVillagers, float>));
        }

        public BothVillagers GetKey(Villager.Villager villagerA, Villager.Villager villagerB)
        {
            foreach (var item in Keys)
            {
                if (item.Contains(villagerA) && item.Contains(villagerB))
                {
                    return item;
                }
            }

            return null;
        }

        public void Remove(Villager.Villager villagerA, Villager.Villager villagerB)
        {
            // Indexing backwards with ElementAt instead of enumerating Keys avoids changing the
            // dictionary inside a foreach over it.
            for (var i = Keys.Count - 1; i >= 0; i--)
            {
                if (Keys.ElementAt(i).Contains(villagerA) && Keys.ElementAt(i).Contains(villagerB))
                {
                    Remove(Keys.ElementAt(i));
                }
            }
        }

        public void RemoveAll(Villager.Villager villager)
        {
            for (var i = Keys.Count - 1; i >= 0; i--)
            {
                if (Keys.ElementAt(i).Contains(villager))
                {
                    Remove(Keys.ElementAt(i));
                }
            }
        }
    }
}
