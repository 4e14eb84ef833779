/*
 * Console commands that list, apply, remove and test effects defined in Settings. The commands
 * that take a name resolve it through GetEffect, which tries the settings key first and then a
 * case-insensitive display-name match. AddRandomPerks draws effects from one random pickable
 * biome's random season reward table, and applies only perks that have a description. Every apply
 * or remove uses EffectContextType.None.
 */
using System;
using System.Linq;
using System.Security.Authentication;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Services;
using JetBrains.Annotations;
using QFSW.QC;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
    public class EffectsRuntimeTools : Serviceable
    {
        [Command("effects.ListRewards")]
        public static string ListRewards()
        {
            // Only effects flagged IsPerk are listed, each on its own line after the header.
            string res = "Rewards:";
            foreach (var eff in Settings.effects)
            {
                if (!eff.IsPerk)
                {
                    continue;
                }

                res += "\n" + eff.Name;
            }

            return res;
        }


        [Command("effects.AddEffect")]
        public static void AddEffect(string name)
        {
            Assert.IsTrue(IsValidEffect(name), $"{name} does not exist in settings!");

            GetEffect(name).Apply(EffectContextType.None);
        }

        [Command("effects.RemoveReward")]
        public static void RemoveReward(string name)
        {
            Assert.IsTrue(IsValidEffect(name), $"{name} does not exist in settings!");

            GetEffect(name).Remove(EffectContextType.None);
        }

        [Command("effects.add-random-perks")]
        public static void AddRandomPerks(int amount = 1)
        {
            // Chain: filter to pickable biomes, pick one at random, pick one of its season rewards
            // at random, take all effects of its table, and shuffle them.
            var shuffledEffects = Settings.biomes
                .Where(b => b.canBePicked)
                .RandomElement().seasons.SeasonRewards
                .RandomElement().effectsTable.GetAllEffects()
                .ToArray().Shuffle();

            // Stops when amount perks are applied or the array runs out. For example, with amount
            // 3 and only 2 qualifying effects, 2 are applied.
            for (int applied = 0, i = 0; applied < amount && i < shuffledEffects.Length; i++)
            {
                // Skipped effects do not count toward amount.
                if (!shuffledEffects[i].IsPerk ||
                    !shuffledEffects[i].Description.IsNotNone())
                {
                    continue;
                }

                shuffledEffects[i].Apply(EffectContextType.None);
                applied++;
            }
        }

        [Command("effects.add-all-hooked-perks")]
        public static void AddAllHookedEffects()
        {
            foreach (var eff in Settings.effects)
            {
                // Only HookedEffectModel instances are applied; every other effect in Settings is
                // skipped.
                if (eff is not HookedEffectModel)
                {
                    continue;
                }

                eff.Apply(EffectContextType.None);
            }
        }

        [Command("effects.cornerstone.pack")]
        public static void CreateRandomCornerstones(int year = 1)
        {
            // The year is passed straight through, with null as the second argument.
            CornerstonesService.GrantExtraPick(year, null);
        }

        [Command("effects.canbedrawn")]
        public static bool CanBeDrawn(string name)
        {
            Assert.IsTrue(IsValidEffect(name), $"{name} does not exist in settings!");

            return GetEffect(name).CanBeDrawn();
        }

        private static bool IsValidEffect(string name)
            => GetEffect(name) != null;

        /// <summary>
        /// Returns null when neither lookup matches. If several effects share a display name that
        /// differs only in case, Array.Find returns the first one in Settings order.
        /// </summary>
        private static EffectModel GetEffect(string name)
        {
            if (Settings.ContainsEffect(name))
            {
                return Settings.GetEffect(name);
            }

            // Both sides are lower-cased, so "Fire Perk", "fire perk" and "FIRE PERK" all match
            // the same display name.
            return Array.Find(Settings.effects,
                e => e.DisplayName.ToLowerInvariant() == name.ToLowerInvariant());
        }
    }
}
