/*
 * Keeps, for one slot, a set of candidate body parts keyed by layer id, such as work, unemployed,
 * heir or event clothes, and exposes the highest-priority one as the current part. Every add or
 * remove sorts the entries again by descending priority. CheckCurrentBodyPartChanged then compares
 * the top entry with currentBodyPart and reports whether the visible part changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdom.Run.Villager.Identity
{
    public class PortraitAgeStepWardrobe
    {
        #region Members
        /// <summary>
        /// Cached top of orderedDescBodyParts; null when the wardrobe is empty.
        /// </summary>
        private BodyPart currentBodyPart;
        private List<WardrobeBodyPart> bodyParts = new List<WardrobeBodyPart>();
        /// <summary>
        /// Rebuilt from bodyParts by SortWardrobe; index 0 is the winning entry.
        /// </summary>
        private List<WardrobeBodyPart> orderedDescBodyParts = new List<WardrobeBodyPart>();
        #endregion

        #region Event
        public event Action<BodyPart> OnCurrentBodyPartChanged = delegate (BodyPart a) { };
        #endregion

        #region Properties
        public int BodyPartsNb { get { return this.bodyParts.Count; } }
        #endregion

        #region Public
        /// <summary>
        /// Returns true only when the visible part changes. A layer that already holds the same
        /// part is left untouched, its priority included. Example: WorkClothes at 100, then
        /// EventClothes at 200, makes EventClothes current and returns true; adding WorkClothes
        /// again returns false.
        /// </summary>
        public bool AddBodyPart(string bodyPartLayerId, BodyPart newBodyPart, int priority = 100)
        {
            if (newBodyPart == null) return false;

            WardrobeBodyPart wardrobeBodyPart = this.GetWardrobeBodyPart(bodyPartLayerId);

            if (wardrobeBodyPart == null)
            {
                this.bodyParts.Add(new WardrobeBodyPart
                {
                    LayerId = bodyPartLayerId,
                    BodyPart = newBodyPart,
                    Priority = priority
                });
                this.SortWardrobe();
                return this.CheckCurrentBodyPartChanged();
            }
            else if (wardrobeBodyPart.BodyPart != newBodyPart)
            {
                wardrobeBodyPart.BodyPart = newBodyPart;
                wardrobeBodyPart.Priority = priority;
                // Clearing the cache makes CheckCurrentBodyPartChanged re-read the top and report
                // a change, even when the replaced layer is not the top one.
                this.currentBodyPart = null;
                this.SortWardrobe();
                return this.CheckCurrentBodyPartChanged();
            }

            return false;
        }

        /// <summary>
        /// Empties both lists without recomputing or reporting a change.
        /// </summary>
        public void Clear()
        {
            this.bodyParts.Clear();
            this.orderedDescBodyParts.Clear();
            this.currentBodyPart = null;
        }

        public BodyPart GetCurrentBodyPart() { return this.currentBodyPart; }
        public bool HasBodyPart(string bodyPartLayerId) { return this.GetWardrobeBodyPart(bodyPartLayerId) != null; }
        public BodyPart GetBodyPart(string bodyPartLayerId) { return this.GetWardrobeBodyPart(bodyPartLayerId)?.BodyPart; }

        /// <summary>
        /// Returns true only if the removed layer was the visible one or the last one; otherwise
        /// the top is unchanged.
        /// </summary>
        public bool RemoveBodyPart(string bodyPartLayerId)
        {
            WardrobeBodyPart wardrobeBodyPart = this.GetWardrobeBodyPart(bodyPartLayerId);

            if (wardrobeBodyPart != null)
            {
                this.bodyParts.Remove(wardrobeBodyPart);
                this.SortWardrobe();
                return this.CheckCurrentBodyPartChanged();
            }

            return false;
        }
        #endregion

        #region Main methods
        /// <summary>
        /// Four outcomes. A top entry with no cached part, or one that differs from the cache,
        /// refreshes the cache and returns true. A matching cache returns false. An empty wardrobe
        /// returns true only if a part was still cached, and clears it.
        /// </summary>
        protected bool CheckCurrentBodyPartChanged()
        {
            WardrobeBodyPart wardrobeBodyPart = null;
            
            if(this.orderedDescBodyParts.Count > 0)
            {
                wardrobeBodyPart = this.orderedDescBodyParts[0];
            }

            if(wardrobeBodyPart != null)
            {
                if(this.currentBodyPart == null)
                {
                    this.UpdateCurrentWardrobeBodyPart();
                    return true;
                }
                else if(wardrobeBodyPart.BodyPart != this.currentBodyPart)
                {
                    this.UpdateCurrentWardrobeBodyPart();
                    return true;
                }

                return false;
            }

            if(this.currentBodyPart == null)
            {
                return false;
            }

            this.UpdateCurrentWardrobeBodyPart();
            return true;
        }

        protected WardrobeBodyPart GetWardrobeBodyPart(string bodyPartLayerId) { return this.bodyParts.Find(aBodyPart => aBodyPart.LayerId == bodyPartLayerId); }

        /// <summary>
        /// OrderByDescending is a stable sort, so entries that share a priority keep their
        /// insertion order and the earliest-added one wins.
        /// </summary>
        protected void SortWardrobe()
        {
            if(this.bodyParts.Count > 0)
            {
                this.orderedDescBodyParts = 
                    this.bodyParts.OrderByDescending(aBodyPart => aBodyPart.Priority).ToList();
            }
            else if(this.orderedDescBodyParts.Count > 0)
            {
                this.orderedDescBodyParts.Clear();
            }
        }

        protected void UpdateCurrentWardrobeBodyPart()
        {
            if(this.orderedDescBodyParts.Count > 0)
            {
                this.currentBodyPart = this.orderedDescBodyParts[0].BodyPart;
                return;
            }

            this.currentBodyPart = null;
        }
        #endregion

        #region Internal classes
        [Serializable]
        public class WardrobeBodyPart
        {
            public BodyPart BodyPart { get; set; }
            public string LayerId { get; set; }
            public int Priority { get; set; }
        }

        public class Constants
        {
            public const string EventClothesLayerId = "EventClothes";
            public const string HeirClothesLayerId = "HeirClothes";
            public const string UnemployedClothesLayerId = "UnemployedClothes";
            public const string WorkClothesLayerId = "WorkClothes";
        }
        #endregion
    }
}
