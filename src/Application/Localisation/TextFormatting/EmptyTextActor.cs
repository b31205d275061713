/*
 * A text actor that carries only a gender, so gendered text can be formatted without a villager;
 * keyword values such as names come back empty for it.
 */
using Kingdom.Run.TownEvent;

namespace Kingdom.Application.Localisation.TextFormatting
{
    public class EmptyTextActor : ITextActor
    {
        #region VARIABLES

        #region Properties

        private TextGender TextGender { get; set; }

        #endregion Properties


        #endregion VARIABLES

        public EmptyTextActor(TextGender textGender) => TextGender = textGender;

        public TextGender GetGender()
        {
            return TextGender;
        }
    }
}
