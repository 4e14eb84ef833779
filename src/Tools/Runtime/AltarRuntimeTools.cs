/*
 * Debug helper that applies an altar effect by name. It first tries an exact settings key.
 * Otherwise it looks for a case-insensitive match on the upgraded effect's display name or, when
 * one exists, the regular effect's display name. A name that matches nothing fails the assertion
 * before anything is applied.
 */
using System;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Services;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
    public class AltarRuntimeTools : Serviceable
    {
        public static void AddAltarEffect(string name)
        {
            Assert.IsTrue(IsValidEffect(name), $"{name} does not exist in settings!");
            AltarService.DebugApply(GetAltarEffect(name));
        }

        private static bool IsValidEffect(string name)
        {
            return GetAltarEffect(name) != null;
        }

        private static AltarEffectModel GetAltarEffect(string name)
        {
            if (Settings.ContainsAltarEffect(name))
                return Settings.GetAltarEffect(name);

            // regularEffect may be null and is checked, while upgradedEffect is read directly.
            // When nothing matches, Array.Find returns null.
            return Array.Find(Settings.altarEffects, 
                e => e.upgradedEffect.DisplayName.ToLowerInvariant() == name.ToLowerInvariant()
                     || e.regularEffect != null && e.regularEffect.DisplayName.ToLowerInvariant() == name.ToLowerInvariant());
        }
    }
}
