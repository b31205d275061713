/*
 * Passes an entry's villagers, in list order, as text actors to the TextFormattingManager, which
 * formats the content with them. Only the entry's own holder is read, not the sequence's.
 */
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using System.Collections.Generic;
using TPLib;

namespace Kingdom.Run.Tutorial.EntryTextFormatter
{
	public class TextActorTextFormatter : TutorialEntryTextFormatter
	{
		public override string FormatText(TutorialEntry tutorialEntry, string content)
		{
			List<ITextActor> actors = new List<ITextActor>();

			if (tutorialEntry.StaticDataList != null && tutorialEntry.StaticDataList.Villagers != null && tutorialEntry.StaticDataList.Villagers.Count > 0)
			{
				for (int i = 0; i < tutorialEntry.StaticDataList.Villagers.Count; i++)
				{
					actors.Add(tutorialEntry.StaticDataList.Villagers[i]);
				}
			}

			// When there are no villagers, an empty actor array is passed.
			return TPSingleton<TextFormattingManager>.Instance.Format(content, actors.ToArray());
		}
	}
}
