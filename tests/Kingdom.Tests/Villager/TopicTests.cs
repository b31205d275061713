/*
 * Checks villager creation when the liked and disliked topic weights both have a base weight of 0.
 * The starting adult is still made, but with no topics, and each failed pick writes a warning to
 * standard error.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Topic;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Villager
{
    public class TopicTests : WorldTest
    {
        [Fact]
        public void A_villager_whose_topics_all_weigh_nothing_is_made_without_topics_with_a_warning()
        {
            Templates.Town();
            TopicGlobalSettings topics = SettingsLinker.Instance.TopicGlobalSettings;
            World.Set(topics.LikedTopicWeightSettings, "baseWeight", 0f);
            World.Set(topics.DislikedTopicWeightSettings, "baseWeight", 0f);
            // Standard error is redirected into a buffer and restored in the finally block. Later
            // tests then get the real stream back even if an assert inside fails.
            TextWriter errors = Console.Error;
            StringWriter warnings = new StringWriter();
            Console.SetError(warnings);
            try
            {
                VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), Templates.Villager("Adult", new Vector2Int(20, 20)));

                // Only the adult is generated at start; the baby is only the newborn template.
                Assert.Empty(Assert.Single(owner.LivingVillagers).TopicsOwner.Topics);
            }
            finally
            {
                Console.SetError(errors);
            }
            Assert.Contains("Couldn't pick a random liked topic !", warnings.ToString());
            Assert.Contains("Couldn't pick a random disliked topic !", warnings.ToString());
        }
    }
}
