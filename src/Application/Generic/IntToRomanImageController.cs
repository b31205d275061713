/*
 * Shows a number as groups of pooled image prefabs. A greedy pass over numberRomans counts how
 * many times each configured value fits. Then each value's pool under parent is resized through
 * Helpers.RefreshPooledInstantiation, which reuses, creates or deactivates images. The
 * context-menu entries call ToRoman with fixed values.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Application.Generic
{
    public class IntToRomanImageController : SerializedMonoBehaviour
    {
        #region Properties
        public Dictionary<int, List<RomanImage>> PooledRomanObjects => this.pooledRomanObjects;

        [ContextMenu("To3")]
        public void To3() => ToRoman(3);

        [ContextMenu("To4")]
        public void To4() => ToRoman(4);

        [ContextMenu("To6")]
        public void To6() => ToRoman(6);
        #endregion Properties

        #region Attributes
        [SerializeField] private Transform parent;

        /// <summary>
        /// The greedy pass subtracts in list order, so larger Numbers must come first. Each Number
        /// must be above zero for the subtraction loop to end. Example with [5, 1]: 6 gives one 5
        /// and one 1; 4 gives four 1s.
        /// </summary>
        [SerializeField] private List<NumberRoman> numberRomans = new List<NumberRoman>();

        /// <summary>
        /// Holds one image list per value, kept between calls so images are reused.
        /// </summary>
        [SerializeField] private Dictionary<int, List<RomanImage>> pooledRomanObjects = new Dictionary<int, List<RomanImage>>();
        #endregion Attributes

        #region Methods
        public void ToRoman(int value)
        {
            Dictionary<int, int> dicAmount = new Dictionary<int, int>();
            foreach (NumberRoman numberRoman in numberRomans)
            {
                while (value >= numberRoman.Number)
                {
                    if (!dicAmount.ContainsKey(numberRoman.Number))
                    {
                        dicAmount[numberRoman.Number] = 0;
                    }

                    dicAmount[numberRoman.Number]++;

                    value -= numberRoman.Number;
                }
            }

            // Unused values get a count of zero, so their earlier images are deactivated.
            for (int index = 0; index < this.numberRomans.Count; index++)
            {
                if (!dicAmount.ContainsKey(this.numberRomans[index].Number))
                {
                    dicAmount[this.numberRomans[index].Number] = 0;
                }
            }

            // Delete useless objects
            foreach (KeyValuePair<int, int> kv in dicAmount)
            {
                // Every key comes from numberRomans, so Find always matches. With duplicate
                // Numbers it returns the first entry's prefab.
                NumberRoman numberRoman = this.numberRomans.Find(x => x.Number == kv.Key);

                if (!this.pooledRomanObjects.ContainsKey(kv.Key))
                {
                    this.pooledRomanObjects[kv.Key] = new List<RomanImage>();
                }
                List<RomanImage> previousObjects = this.pooledRomanObjects[kv.Key];

                Helpers.RefreshPooledInstantiation(numberRoman.RomanObject, parent, kv.Value, ref previousObjects, 
                    createPrefabAction: (i, transform) =>
                    {
                        // Runs for reused and new images alike, moving each to the end of the
                        // parent's children in processing order.
                        transform.transform.SetAsLastSibling();
                    });

                this.pooledRomanObjects[kv.Key] = previousObjects;

            }

        }
        #endregion Methods

        #region Nested Types
        [System.Serializable]
        public struct NumberRoman
        {
            public int Number => this.number;
            public RomanImage RomanObject => this.romanObject;

            [SerializeField] private int number;
            [SerializeField] private RomanImage romanObject;
        }
        #endregion Nested Types
    }
}
