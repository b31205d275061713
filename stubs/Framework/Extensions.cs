// Replacement for the studio's Framework library (Framework.Extensions): small helpers on numbers, ranges, collections, text and transforms.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Framework
{
    public static class Extensions
    {
        #region Display of numbers
        // Numbers are written with at most two decimals, with the invariant culture ("12.35").

        /// <summary>The value with its sign when showSign is set: 8 gives "+8", -3 gives "-3", 0 gives "0".</summary>
        public static string ShowAsBonus(this int value, bool showSign = true) => ShowAsBonus((decimal)value, showSign);

        public static string ShowAsBonus(this float value, bool showSign = true) => ShowAsBonus((decimal)Math.Round(value, 2), showSign);

        public static string ShowAsBonus(this decimal value, bool showSign = true)
        {
            string text = value.ToString("0.##", CultureInfo.InvariantCulture);
            return showSign && value > 0 ? "+" + text : text;
        }

        /// <summary>A ratio as a percentage: 0.25 gives "25%".</summary>
        public static string ShowAsPercentage(this float ratio)
        {
            return ((decimal)Math.Round(ratio * 100d, 2)).ToString("0.##", CultureInfo.InvariantCulture) + "%";
        }

        /// <summary>A ratio as a signed percentage: -0.25 gives "-25%", 0.1 gives "+10%".</summary>
        public static string ShowAsBonusPercentage(this float ratio, bool showSign = true)
        {
            return ShowAsBonus((decimal)Math.Round(ratio * 100d, 2), showSign) + "%";
        }

        #endregion

        #region Rounding

        /// <summary>Rounds down to a multiple of 0.5: 2.75 gives 2.5, 2.4 gives 2.</summary>
        public static float RoundToLowestMid(this float value) => Mathf.Floor(value * 2f) / 2f;

        /// <summary>Rounds to the nearest multiple of step (a whole number by default).</summary>
        public static float RoundToNearest(this float value, float step = 1f) => Mathf.Round(value / step) * step;

        #endregion

        #region Ranges (x = min, y = max)

        public static float Length(this Vector2 range) => range.y - range.x;

        public static int Length(this Vector2Int range) => range.y - range.x;

        /// <summary>The value at the ratio (clamped to 0..1) between the range's min and max.</summary>
        public static float FindValueInRange(this Vector2 range, float ratio) => Mathf.Lerp(range.x, range.y, ratio);

        #endregion

        #region Random

        public static bool RandomBool() => Random.Range(0, 2) == 0;

        /// <summary>A random valid index of the list.</summary>
        public static int RandomIndex<T>(this IList<T> list) => Random.Range(0, list.Count);

        /// <summary>A random element of the collection (a key of a dictionary's Keys, an item of a list).</summary>
        public static T RandomKey<T>(this IEnumerable<T> collection)
        {
            IList<T> items = collection as IList<T> ?? collection.ToList();
            return items[Random.Range(0, items.Count)];
        }

        /// <summary>
        /// Picks a key at random, each with a chance proportional to its weight: with {a: 1, b: 3},
        /// b comes out three times in four. Keys of weight 0 or less are never picked; with none
        /// left to pick, the default value comes back.
        /// </summary>
        public static T PickElementWithWeight<T>(this Dictionary<T, int> weightedElements)
        {
            int totalWeight = weightedElements.Values.Where(weight => weight > 0).Sum();
            if (totalWeight <= 0)
                return default;

            int roll = Random.Range(0, totalWeight);
            foreach (KeyValuePair<T, int> element in weightedElements)
            {
                if (element.Value <= 0)
                    continue;
                if (roll < element.Value)
                    return element.Key;
                roll -= element.Value;
            }
            throw new InvalidOperationException("The weights changed while an element was picked.");
        }

        #endregion

        #region Text

        /// <summary>Appends a new line then the line, unless content is null or empty.</summary>
        public static StringBuilder AppendNotEmptyNewLine(this StringBuilder builder, string line, string content)
        {
            if (!string.IsNullOrEmpty(content))
                builder.AppendLine().Append(line);
            return builder;
        }

        #endregion

        #region UI

        /// <summary>
        /// Scrolls so that the target (a child of the scroll view's content) is at the top (and
        /// left) of the view, the padding's top (and left) above it, on each axis where the content
        /// is larger than the view, as far as the content allows.
        /// </summary>
        public static void ScrollTo(this ScrollRect scrollRect, RectTransform target, RectOffset padding = null)
        {
            RectTransform content = scrollRect.content;
            RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;
            Rect contentRect = content.rect;
            Rect targetRect = target.rect;
            Vector3 targetPivot = content.InverseTransformPoint(target.position);

            float scrollableHeight = contentRect.height - viewport.rect.height;
            if (scrollableHeight > 0f)
            {
                float targetTop = targetPivot.y + (1f - target.pivot.y) * targetRect.height;
                float fromTop = contentRect.yMax - targetTop - (padding?.top ?? 0);
                scrollRect.verticalNormalizedPosition = 1f - Mathf.Clamp01(fromTop / scrollableHeight);
            }

            float scrollableWidth = contentRect.width - viewport.rect.width;
            if (scrollableWidth > 0f)
            {
                float targetLeft = targetPivot.x - target.pivot.x * targetRect.width;
                float fromLeft = targetLeft - contentRect.xMin - (padding?.left ?? 0);
                scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(fromLeft / scrollableWidth);
            }
        }

        #endregion

        #region Transform

        public static void PositionX(this Transform transform, float x)
        {
            Vector3 position = transform.position;
            transform.position = new Vector3(x, position.y, position.z);
        }

        public static void PositionY(this Transform transform, float y)
        {
            Vector3 position = transform.position;
            transform.position = new Vector3(position.x, y, position.z);
        }

        #endregion

        #region Version encoding

        /// <summary>
        /// Encodes a number with a key (a plain reversible XOR, not a protection);
        /// <see cref="Decrypt"/> with the same key gives the number back.
        /// </summary>
        public static int Encrypt(this int value, int key) => value ^ key;

        public static int Decrypt(this int encryptedValue, int key) => encryptedValue ^ key;

        #endregion
    }
}
