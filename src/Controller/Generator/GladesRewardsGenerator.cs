/*
 * Fills each reward socket on the map model with an effect drawn by weight from the active config
 * rewards of the socket's level. The result goes into worldState.gladesRewards keyed by the socket
 * field, with rotation 0. Sockets with no active reward of their level are logged as errors and
 * left empty.
 */
using System;
using System.Linq;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine.Assertions;

namespace Rendania.Controller.Generator
{
    public class GladesRewardsGenerator : GladeObjectsGenerator
    {
        private readonly RewardsContainer config;

        public GladesRewardsGenerator(MapModel mapModel, GameWorldState worldState, RewardsContainer config, int seed) :
            base(mapModel, worldState, seed)
        {
            this.config = config;
        }

        public void GenerateGladesRewards()
        {
            foreach (RewardSocket socket in mapModel.rewards)
            {
                if (HasReward(socket, config))
                    CreateGladeReward(socket, GetRandomGladeRewardFor(socket, config));
            }
        }

        private EffectModel GetRandomGladeRewardFor(RewardSocket socket, RewardsContainer config)
        {
            // The assertion repeats the HasReward test and, when assertions are on, catches
            // callers that skip it.
            if (DebugModes.Assertions)
                Assert.IsTrue(
                    config.rewards.Any(r => r.isActive && r.level == socket.Level),
                    $"Can't find any reward with level {socket.Level} to fill socket on {socket.Field}");
            // Inactive rewards are excluded, as in HasReward, so the draw never sees an empty set
            // after that check passes.
            Predicate<RewardChance> predicate = r => r.isActive && r.level == socket.Level;
            IWeightable<EffectModel>[] rewards = Array.FindAll(config.rewards, predicate);
            return rewards.GetWeightedRandom(rng);
        }

        private void CreateGladeReward(RewardSocket socket, EffectModel model)
        {
            // Keyed by field, so a second socket on the same field overwrites the earlier reward.
            worldState.gladesRewards[socket.Field] = CreateGladeObject(socket.Field, model.Name, 0);
        }

        private bool HasReward(RewardSocket socket, RewardsContainer config)
        {
            if (config.rewards.Any(r => r.isActive && r.level == socket.Level)) return true;
            Log.Error($"[Gen] Can't find any reward with level {socket.Level} to fill socket on {socket.Field}");
            return false;
        }
    }
}
