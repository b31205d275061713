/*
 * Builds each resource display on its own object, filling the fields its prefab would wire, then
 * drives the town's resources and checks the text and colour the display shows. The colours come
 * from the table Ui.Colored sets up. There, white, red, green and orange stand for the styles and
 * production statuses named in that table.
 */
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.Misc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Kingdom.Run.Resource.ResourceProduction;

namespace Kingdom.Tests.Building
{
    public class ResourceDisplayTests : WorldTest
    {
        [Fact]
        public void ValueDisplay_ShowsTheTownsResource_FollowsIt_AndWarnsAtFullStockOrEmpty()
        {
            Resource food = Fixture.Resource("Food", 40, 100);
            ResourcesOwner owner = Fixture.Resources(Fixture.Town(), food);
            TextMeshProUGUI text = Ui.Text();
            ColoredTextMeshProUGUI colored = Ui.Colored();
            Ui.Display<ResourceValueDisplay>(("refResource", food), ("valueText", text), ("coloredValueText", colored));

            Assert.Equal("40", text.text);
            Assert.Equal(Color.white, colored.Label().color);
            // Adding 80 to 40 stops at the 100 stock, and a full stock turns the text red. At 50
            // the text is white again, and at 0 it is red.
            owner.IncreaseResource("Food", 80);
            Assert.Equal("100", text.text);
            Assert.Equal(Color.red, colored.Label().color);
            owner.UseResource("Food", 50);
            Assert.Equal(("50", Color.white), (colored.Label().text, colored.Label().color));
            owner.UseResource("Food", 50);
            Assert.Equal(Color.red, colored.Label().color);
        }

        [Fact]
        public void IncreaseStockButton_ShowsThePriceInItsCurrency_AndAfterAPurchaseAnimatesAndLocksUntilAffordable()
        {
            Resource gold = Fixture.Resource("Gold", 80);
            // The food stock is priced in gold by "CurrentMaxStock / 2", so the first raise of a
            // 100 stock costs 50.
            Resource food = Fixture.Resource("Food", 0, 100, gold, "CurrentMaxStock / 2");
            ResourcesOwner owner = Fixture.Resources(Fixture.Town(), gold, food);
            Button button = new GameObject("Button").AddComponent<Button>();
            ColoredTextMeshProUGUI price = Ui.Colored();
            Animator animator = new GameObject("Upgrade").AddComponent<Animator>();
            ResourceIncreaseStockButton display = Ui.Display<ResourceIncreaseStockButton>(("refResource", food), ("button", button), ("valueText", price), ("goUpgradeAnimator", animator));

            Assert.Equal("50 <sprite name=\"Gold\">", price.Label().text);
            Assert.True(button.interactable);
            Assert.False(animator.gameObject.activeSelf);

            // The purchase pays 50 of the 80 gold and raises the stock to 125. The next price is
            // then 62 against 30 gold left, so the price is red, the button is locked and the
            // upgrade animator is shown.
            display.IncreaseMaxStock();
            Assert.Equal(("62 <sprite name=\"Gold\">", Color.red), (price.Label().text, price.Label().color));
            Assert.False(button.interactable);
            Assert.True(animator.gameObject.activeSelf);

            // 30 + 40 = 70 gold covers the price of 62, which unlocks the button and turns the
            // price white.
            owner.IncreaseResource("Gold", 40);
            Assert.True(button.interactable);
            Assert.Equal(Color.white, price.Label().color);
        }
    
        [Fact]
        public void TotalProduction_ShowsTheSignedYearlySum_InTheStyleOfItsStatus()
        {
            ResourcesOwner owner = Fixture.Resources(Fixture.Town(), Fixture.Resource("Food", 10, 100));
            Resource food = owner.GetResourceById("Food");
            ColoredTextMeshProUGUI label = Ui.Colored();
            // The display is given a separate Food asset, yet its label follows the owner's Food,
            // so the display reads the town's resource rather than that asset's values.
            Ui.Display<ResourceTotalProductionDisplay>(("refResource", Fixture.Resource("Food", 0)), ("valueLabel", label));

            // +30 a year with 10 in stock is Sufficient, shown green.
            food.ChangeProduction(ResourceTests.Slot("Mill", 0), ResourceProductionType.BuildingProduction, 30);
            Assert.Equal(("+30", Color.green), (label.Label().text, label.Label().color));
            // Consumption of 38 leaves −8 a year. While the stock of 10 exceeds that deficit the
            // status is Pending; once the stock falls to 5 it is Insufficient and red.
            food.ChangeProduction(ResourceTests.Slot("Bakery", 1), ResourceProductionType.BuildingConsumption, -38);
            Assert.Equal(("-8", Ui.Orange), (label.Label().text, label.Label().color));
            owner.UseResource("Food", 5);
            Assert.Equal(("-8", Color.red), (label.Label().text, label.Label().color));
        }
    }
}
