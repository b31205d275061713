/*
 * Keyword that resolves to a villager's localized work name, taken from its building slot. The
 * name is then run through the shared TextFormattingManager with that villager as actor 0, so it
 * may contain tags of its own.
 */
using System;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Work;
using TPLib;

namespace Kingdom.Application.Localisation.TextFormatting.KeyWord
{
    [Serializable]
    public class WorkKeyWord : TextFormatterKeyWord
    {
        public override string GetValue(ITextActor textActor)
        {
            if (textActor is Villager)
            {
                Villager aVillager = textActor as Villager;

                if (aVillager != null)
                {
                    return TPSingleton<TextFormattingManager>.Instance.Format(Work.GetLocalizedWorkName(aVillager.BuildingSlot), aVillager);
                }
            }

            return string.Empty;
        }
    }
}
