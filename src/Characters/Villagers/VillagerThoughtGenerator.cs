/*
 * Picks a thought key for a villager by trying topic generators tier by tier. Topics within a tier
 * are tried in random order, and the first non-null thought wins. Within ten seconds of the
 * villager's arrival, or when no topic produces anything, the default key is used. The chosen key
 * is passed through GetText before it is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Characters.Villagers.Thought;
using Rendania.Services;


namespace Rendania.Characters.Villagers
{
    public class VillagerThoughtGenerator : Serviceable
    {
        const float minSecForAnyThoughts = 10;
        private Villager villager;

        /// <summary>
        /// Tier order is priority: any thought from an earlier tier beats all later tiers. Food and
        /// house topics share a tier, so shuffling lets either one go first on each call.
        /// </summary>
        List<List<VillagerTopicGenerator>> topicTiers = new List<List<VillagerTopicGenerator>>()
        {
            new List<VillagerTopicGenerator>()
            {
                new DeathTopic(),
            },
            new List<VillagerTopicGenerator>()
            {
                new LeavingTopic(),
            },
            new List<VillagerTopicGenerator>()
            {
                new FoodTopic(),
                new BasicHouseTopic(),
            },
            new List<VillagerTopicGenerator>()
            {
                new ResolveTopic(),
            },
            new List<VillagerTopicGenerator>()
            {
                new NeedsTopic(),
            },
        };


        public string GetThought(Villager villager)
        {
            // The field must be set first because ToEarlyForAnyThoughts reads the field, not the
            // parameter.
            this.villager = villager;
            return GetText(GetThoughtFor(villager));
        }


        private string GetThoughtFor(Villager villager)
        {
            if (ToEarlyForAnyThoughts()) return "Villagers_Thoughts_Default";

            foreach (var tier in topicTiers)
            {
                foreach (var topic in tier.Shuffle())
                {
                    var thought = topic.GetTopicThought(villager);
                    if (thought != null) return thought;
                }
            }

            return "Villagers_Thoughts_Default";
        }


        /// <summary>
        /// A villager that arrived at game time 50 only gets the default thought until game time
        /// 60.
        /// </summary>
        private bool ToEarlyForAnyThoughts() => GameTime < villager.state.arrivalTime + minSecForAnyThoughts;
    }
}
