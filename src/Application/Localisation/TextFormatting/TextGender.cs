/*
 * Grammatical genders used in localised text, where None (-1) means no gender.
 */
namespace Kingdom.Application.Localisation.TextFormatting
{
    public enum TextGender
    {
        None   = -1,

        Female = 0,
        Male   = 1,
        Neutral = 2
    }
}
