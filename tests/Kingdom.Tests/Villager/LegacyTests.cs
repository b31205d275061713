/*
 * Builds three generations of residents and checks the queen's heirs, the inheritance score of her
 * underage sister and the elder child's first predecessors.
 */
using Xunit;

namespace Kingdom.Tests.Villager
{
    public class LegacyTests : WorldTest
    {
        [Fact]
        public void Children_come_first_among_heirs_then_adult_siblings_oldest_first()
        {
            Folk.Clock();
            Folk.Kingdom();
            Run.Villager.Villager grandma = Folk.Resident("Grandma", 80);
            Run.Villager.Villager grandpa = Folk.Resident("Grandpa", 80, female: false);
            // Queen (50), Brother (45) and Sister (12) are children of Grandma and Grandpa;
            // Younger (10) and Elder (20) are children of Queen and King.
            Run.Villager.Villager queen = Folk.Child("Queen", 50, grandma, grandpa);
            Run.Villager.Villager brother = Folk.Child("Brother", 45, grandma, grandpa);
            Run.Villager.Villager youngSister = Folk.Child("Sister", 12, grandma, grandpa);
            Run.Villager.Villager king = Folk.Resident("King", 50, female: false);
            Run.Villager.Villager younger = Folk.Child("Younger", 10, queen, king);
            Run.Villager.Villager elder = Folk.Child("Elder", 20, queen, king);

            // Children come first, the 20-year-old ahead of the 10-year-old, then siblings, the
            // 45-year-old before the 12-year-old.
            Assert.Equal(new[] { elder, younger, brother, youngSister }, queen.Legacy.TitleHeredity.Heirs);
            // The 12-year-old sister is still listed as an heir, but her score toward the queen's
            // title is -1.
            Assert.Equal(-1, youngSister.Legacy.TitleHeredity.GetInheritanceScore(queen));
            Assert.Equal(new[] { queen, king }, elder.Legacy.TitleHeredity.Predecessors.Take(2));
        }
    }
}
