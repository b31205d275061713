/*
 * Designer-created data asset for one meta unlock artwork: an id, high and low resolution sprites,
 * a localization key and a cost that defaults to 5, each exposed read-only through a property.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Kingdom.Application.MetaUnlock
{
    [CreateAssetMenu(fileName = "MetaUnlockArtwork 01", menuName = "Kingdom/MetaUnlock/New MetaUnlockArtwork")]
    public class MetaUnlockArtwork : SerializedScriptableObject
    {
        [SerializeField] string id;
        [SerializeField] Sprite refTextureHigh;
        [SerializeField] Sprite refTextureLow;
        [SerializeField] string textLocalization;
        [SerializeField] int cost = 5;

        public string Id => id;
        public Sprite RefTextureHigh => refTextureHigh;
        public Sprite RefTextureLow => refTextureLow;
        public string TextLocalization => textLocalization;
        public int Cost => cost;

        /// <summary>
        /// Overwrites the id, both sprites and the localization key with those of the given
        /// artwork.
        /// </summary>
        public virtual void Copy(MetaUnlockArtwork metaUnlockArtwork)
        {
            id = metaUnlockArtwork.id;
            refTextureHigh = metaUnlockArtwork.refTextureHigh;
            refTextureLow = metaUnlockArtwork.refTextureLow;
            textLocalization = metaUnlockArtwork.textLocalization;
        }
    }
}
