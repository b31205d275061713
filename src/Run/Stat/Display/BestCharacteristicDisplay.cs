/*
 * Shows the sprite of a stat group's best stat: on each value refresh it looks up the linked
 * StatGroup's BestStat id in the sprite dictionary, ignoring the value itself.
 */
namespace Kingdom.Run.Stat.Display
{
    using UnityEngine;
    using UnityEngine.UI;
    using TPLib;
    using Kingdom.Run.Stat;
    using Kingdom.Run.Villager;

    public class BestCharacteristicDisplay : StatDisplay
    {
        [SerializeField]
        private DataSpriteDictionary spriteDictionary;
        [SerializeField]
        private Image image;
        private Villager villager;

        public void ChangeVillager( Villager newVillager )
        {
            if ( newVillager == villager ) return;
            villager = newVillager;
        }

        protected override void RefreshValue( float newValue )
        {
            // Any linked stat that is not a StatGroup leaves the image unchanged.
            if( !( LinkedStat is StatGroup statGroup ) )return;

            image.sprite = spriteDictionary.GetSpriteById( statGroup.BestStat.Id );
        }
    }
}
