// Replacement for the studio's TPLib library (TPLib.UI.Tooltips.TooltipManager): the icons the tooltips show, by id.
using UnityEngine;

namespace TPLib.UI.Tooltips
{
    public class TooltipManager : TPSingleton<TooltipManager>
    {
        [SerializeField] private DataSpriteDictionary sprites;

        /// <summary>The icon of this id, or null (with a warning) when there is none.</summary>
        public Sprite GetSprite(string id) => sprites != null ? sprites.GetSpriteById(id) : null;
    }
}
