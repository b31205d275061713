/*
 * Tests two decree rules. A resource decree's new order fills only the slots that can be moved.
 * The decree owner raises OnVitalNeedFulfilled every third month, and a saved and reloaded owner
 * goes on counting months from where it stopped. Each test builds its decrees from bare
 * ScriptableObjects, setting private fields with World.Set, which returns the object it changes so
 * that calls can nest.
 */
using Kingdom.Run.Decree;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using UnityEngine;
using Xunit;
using static Kingdom.Run.Decree.Decree;

namespace Kingdom.Tests.Town
{
    public class DecreeTests : WorldTest
    {
        /// <summary>
        /// canBeMoved false pins the slot's class in place, so a reorder leaves that slot alone.
        /// </summary>
        private static DecreeClass Slot(ClassEnum classOrdered, bool canBeMoved = true)
            => World.Set(World.Set(new DecreeClass(), "classOrdered", classOrdered), "canBeMoved", canBeMoved);

        [Fact]
        public void A_new_order_keeps_the_locked_slots()
        {
            DecreeResource decree = World.Set(ScriptableObject.CreateInstance<DecreeResource>(), "classOrdered",
                new[] { Slot(ClassEnum.Noble, false), Slot(ClassEnum.Artisan), Slot(ClassEnum.Peasant), Slot(ClassEnum.Homeless, false) });

            // A slot that can move takes the entry at its own index in the new list, and a locked
            // slot ignores its entry. Here index 0 (Peasant) and index 3 (Noble) are dropped, and
            // indexes 1 and 2 give Peasant and Artisan.
            decree.ChangeOrder(new List<ClassEnum> { ClassEnum.Peasant, ClassEnum.Peasant, ClassEnum.Artisan, ClassEnum.Noble });

            Assert.Equal(new[] { ClassEnum.Noble, ClassEnum.Peasant, ClassEnum.Artisan, ClassEnum.Homeless }, decree.ClassOrdered.Select(slot => slot.ClassOrdered));
        }

        [Fact]
        public void The_vital_needs_are_checked_every_third_month_and_the_count_of_months_is_saved()
        {
            TimeManager time = TownWorld.Time(2, 31 * 24f);
            TownManager town = TownWorld.Town();
            TownWorld.Loader();
            World.Set(town, "<VillagerOwner>k__BackingField", ScriptableObject.CreateInstance<VillagersOwner>());
            DecreeOwner decrees = ScriptableObject.CreateInstance<DecreeOwner>();
            DecreeOwner template = World.Set(ScriptableObject.CreateInstance<DecreeOwner>(), "resourceDecree",
                World.Set(ScriptableObject.CreateInstance<DecreeResource>(), "classOrdered", new[] { Slot(ClassEnum.Peasant), Slot(ClassEnum.Homeless) }));
            // The combat decree is put on the template before Copy, so the owner's copy has both
            // decrees.
            decrees.Copy(World.Set(template, "combatDecree", ScriptableObject.CreateInstance<DecreeCombat>()));
            decrees.Init();
            int checks = 0;
            decrees.OnVitalNeedFulfilled += () => checks++;

            time.Play();
            World.Step(5, 1f); // a month a second: five months changed
            time.Play(false);
            // Five months have passed but only month three is a multiple of three, so there is one
            // check.
            Assert.Equal(1, checks);

            DecreeOwner.DecreeOwnerSerialized save = TownWorld.SaveAndLoad<DecreeOwner.DecreeOwnerSerialized>(decrees.Serialize());
            TownWorld.Restart();
            // Init with the save comes before Deserialize, the same order the run loader uses.
            decrees.Init(save);
            decrees.Deserialize(save);
            time.Play();
            // The restored count is five, so this month is the sixth and gives the second check.
            // If the count restarted, there would be no check here.
            World.Step(1, 1f); // the sixth month
            Assert.Equal(2, checks);
        }
    }
}
