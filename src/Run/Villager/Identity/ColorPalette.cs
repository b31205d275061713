/*
 * Asset holding the colours that BodyPart indexes into when tinting sprites, plus the traits tied
 * to this palette.
 */
using UnityEngine;
using Sirenix.OdinInspector;
namespace Kingdom.Run.Villager.Identity
{
    [CreateAssetMenu(fileName = "Palette 01", menuName = "Kingdom/Villager/Identity/New ColorPalette", order = 0)]
    public class ColorPalette : SerializedScriptableObject
    {
        [SerializeField]
        private Color[] colors;
        [SerializeField]
        private Run.Villager.Trait.Trait[] traits;

        public Color[] Colors => colors;
        public Run.Villager.Trait.Trait[] Traits => traits;
    }
}
