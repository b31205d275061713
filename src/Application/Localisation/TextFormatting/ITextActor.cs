/*
 * Contract for anything that text formatting can ask for a grammatical gender.
 */
namespace Kingdom.Application.Localisation.TextFormatting
{
    public interface ITextActor
    {
        TextGender GetGender();
    }
}
