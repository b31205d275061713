/*
 * Keyword that resolves to a villager's last name from its identity; an actor that is not a
 * Villager, including null, gives an empty string.
 */
using System;
using Kingdom.Run.Villager;

namespace Kingdom.Application.Localisation.TextFormatting.KeyWord
{
    [Serializable]
    public class LastNameKeyWord : TextFormatterKeyWord
    {
        public override string GetValue(ITextActor textActor)
        {
            if (textActor is Villager)
            {
                return (textActor as Villager).Identity.LastName;
            }

            return string.Empty;
        }
    }
}
