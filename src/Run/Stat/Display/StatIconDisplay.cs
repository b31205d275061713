/*
 * Shows the icon mapped to the linked stat's id in a sprite dictionary; a value change only
 * triggers the lookup.
 */
namespace Kingdom.Run.Stat.Display
{
    using UnityEngine;
    using UnityEngine.UI;
    using TPLib;

    public class StatIconDisplay : StatDisplay
    {
        [SerializeField]
        private Image statIcon = null;
        [SerializeField]
        private DataSpriteDictionary statIconSprites;

        protected override void RefreshValue( float newValue )
        {
            this.statIcon.sprite = this.statIconSprites.GetSpriteById( this.LinkedStat.Id );
        }
    }
}
