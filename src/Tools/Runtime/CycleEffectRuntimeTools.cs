/*
 * Debug helpers for cycle effects: listing perk names, applying one effect by name, and applying
 * random perks. Name lookup tries the exact settings key first, then a case-insensitive
 * display-name match. A name that matches nothing fails the assertion.
 */
using System;
using System.Linq;
using Rendania.Model.Meta;
using Rendania.Services;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
    public class CycleEffectRuntimeTools : Serviceable
    {
        public static string ListRewards()
        {
            // Each perk name is appended on its own line after the header. With no perks, only
            // "Rewards:" is returned.
            var result = "Rewards:";
            
            foreach (var x in Settings.cycleEffects)
            {
                if (!x.IsPerk)
                    continue;

                result += "\n" + x.Name;
            }

            return result;
        }

        public static void AddcycleEffect(string name)
        {
            Assert.IsTrue(IsValidcycleEffect(name), $"{name} does not exist in settings!");
            GetcycleEffect(name).Apply();
        }

        public static void AddRandomPerks(int amount = 1)
        {
            // Perks come in shuffled order, and those whose Description fails IsNotNone are
            // skipped. The loop stops at amount or at the end of the list, so asking for 3 with
            // only 2 eligible perks applies 2.
            var perks = Settings.cycleEffects.Where(ce => ce.IsPerk).ToArray().Shuffle();
            for (int applied = 0, i = 0; applied < amount && i < perks.Length; i++)
            {
                if (!perks[i].Description.IsNotNone())
                    continue;

                perks[i].Apply();
                applied++;
            }
        }

        private static bool IsValidcycleEffect(string name)
        {
            return GetcycleEffect(name) != null;
        }

        private static CycleEffectModel GetcycleEffect(string name)
        {
            if (Settings.ContainsCycleEffect(name))
                return Settings.GetCycleEffect(name);

            // Array.Find returns null when no display name matches, which fails the assertion in
            // AddcycleEffect.
            return Array.Find(Settings.cycleEffects,
                e => e.DisplayName.ToLowerInvariant() == name.ToLowerInvariant());
        }
    }
}
