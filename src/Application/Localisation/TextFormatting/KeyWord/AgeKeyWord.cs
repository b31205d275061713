/*
 * Keyword that resolves to a villager's age as text, read through the physical aging of its
 * identity; any other actor, or null, gives an empty string.
 */
using System;
using Kingdom.Run.Villager;

namespace Kingdom.Application.Localisation.TextFormatting.KeyWord
{

    [Serializable]
    public class AgeKeyWord : TextFormatterKeyWord
    {
        public override string GetValue(ITextActor textActor)
        {
            if (textActor is Villager)
            {
                return (textActor as Villager).Identity.PhysicalIdentity.PhysicalAging.Age.ToString();
            }

            return string.Empty;
        }
    }
}
