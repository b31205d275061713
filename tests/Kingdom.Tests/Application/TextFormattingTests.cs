/*
 * Formats localised texts whose placeholders name actors by key. A formatter asset maps the keys A
 * to D onto actor ids, and a manager takes the actors for one call in order. The theory rows cover
 * single actors, grouped actors, and the red error texts for an actor not passed, a key with no
 * actor and an unknown key word.
 */
using System.Collections.Generic;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.TownEvent;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The localised texts' actor placeholders ("[A.he|she|they]"), filled by the TextFormattingManager
    /// with the gender of the actors given in order.
    /// </summary>
    public class TextFormattingTests : WorldTest
    {
        static TextFormatterActor Actor(ActorId id, string key)
        {
            var actor = new TextFormatterActor();
            World.Set(actor, "id", id);
            return World.Set(actor, "textKeyWords", new[] { key });
        }

        [Theory]
        [InlineData("[A.he|she|they] left.", "she left.")]
        [InlineData("[B.he|she|they] stays", "they stays")]
        [InlineData("[A,C.he|she] and [A,B.he|she|they]", "she and he")]
        [InlineData("Hi [D.he|she]!", "Hi <color=red>missing character (he|she)</color>!")]
        [InlineData("[E.he|she]", "<color=red>missing actor for E.he|she</color>")]
        [InlineData("[A.Title]", "<color=red>missing key word (Title)</color>")]
        public void ActorPlaceholdersTakeTheActorsGenderedVariant(string text, string formatted)
        {
            TextFormatter formatter = AppWorld.Asset<TextFormatter>("actors", new List<TextFormatterActor> { Actor(ActorId.ActorA, "A"), Actor(ActorId.ActorB, "B"), Actor(ActorId.ActorC, "C"), Actor(ActorId.ActorD, "D") },
                "keyWords", new TextFormatterKeyWord[0]);
            TextFormattingManager manager = AppWorld.Add<TextFormattingManager>("textFormatter", formatter);

            // The actors given are female, neutral and female, so A is female, B neutral and C
            // female, while D has no actor passed. A group of female A and neutral B gives the
            // first variant.
            Assert.Equal(formatted, manager.Format(text, new EmptyTextActor(TextGender.Female), new EmptyTextActor(TextGender.Neutral), new EmptyTextActor(TextGender.Female)));
            // The pooled actor lists are handed back after each text.
            Assert.Equal("he", manager.Format("[A.he|she]", new EmptyTextActor(TextGender.Male)));
        }
    }
}
