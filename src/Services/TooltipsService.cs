/*
 * Keeps at most one tooltip instance per runtime type, registering and unregistering each by its
 * own runtime type. Get<T> returns default unless something was registered under exactly T, so a
 * tooltip registered as a derived type is not found through its base type.
 */
using System;
using System.Collections.Generic;
using Rendania.Tooltips;

namespace Rendania.Services
{
    public class TooltipsService : GameService, ITooltipsService
    {
        private Dictionary<Type, object> tooltips = new();

        public void Register<T>(
            T tooltip)
        {
            if (DebugModes.Assertions)
            {
                UnityEngine.Assertions.Assert.IsFalse(
                    Contains(tooltip),
                    $"Already contains {tooltip.GetType().Name}");
            }

            // Dictionary.Add throws on a duplicate type even when assertions are off.
            tooltips.Add(tooltip.GetType(), tooltip);
        }

        public void Unregister<T>(
            T tooltip)
        {
            if (DebugModes.Assertions)
            {
                UnityEngine.Assertions.Assert.IsTrue(
                    Contains(tooltip),
                    $"Does not contain {tooltip.GetType().Name}");
            }

            tooltips.Remove(tooltip.GetType());
        }

        public T Get<T>()
        {
            if (!tooltips.ContainsKey(typeof(T)))
            {
                return default;
            }

            return (T) tooltips[typeof(T)];
        }

        private bool Contains<T>(T tooltip)
        {
            return tooltips.ContainsKey(tooltip.GetType());
        }
    }
}
