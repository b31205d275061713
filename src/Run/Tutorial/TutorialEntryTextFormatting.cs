/*
 * Holds a formatter chain and flags saying whether an entry's description and click-to-continue
 * text are to be parsed. FormatText runs the content through every formatter in array order.
 */
using System;
using Kingdom.Run.Tutorial.EntryData;
using Kingdom.Run.Tutorial.EntryTextFormatter;
using Newtonsoft.Json;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using static Kingdom.Run.Tutorial.EntryTextFormatter.TutorialEntryTextFormatter;
using Object = System.Object;

namespace Kingdom.Run.Tutorial
{
    public class TutorialEntryTextFormatting
    {
        [SerializeField] private bool parseClickToContinue;
        [SerializeField] private bool parseDescription = true;

        [SerializeField] private EntryTextFormatter.TutorialEntryTextFormatter[] textFormatters;

        public bool ParseClickToContinue => parseClickToContinue;
        public bool ParseDescription => parseDescription;
        public TutorialEntry LinkedTutorialEntry { get; set; }

        /// <summary>
        /// Each formatter receives the previous one's output, so formatters A then B yield
        /// B(A(content)). Without a linked entry the result is an empty string, not the unformatted
        /// content, and with no formatters the content comes back unchanged.
        /// </summary>
        public string FormatText(string content)
        {
            if (LinkedTutorialEntry == null) return String.Empty;

            string result = content;

            if (textFormatters != null && textFormatters.Length > 0)
            {
                for (int tf = 0; tf < textFormatters.Length; tf++)
                {
                    result = textFormatters[tf].FormatText(LinkedTutorialEntry, result);
                }
            }

            return result;
        }
    }
}
