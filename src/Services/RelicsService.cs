/*
 * Finds relics for highlight requests by ranking them by distance from the village center. For a
 * request's tag, it selects the relics whose model lists that tag and orders them nearest first
 * from the first hearth's center. It returns the relic at the requested distance index, or null
 * when the index falls outside the list.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.View.HUD;
using UnityEngine;
using UniRx;

namespace Rendania.Services
{
    public class RelicsService : GameService, IRelicsService
    {
        public Subject<RelicsHighlightRequest> OnRelicsHighlightRequested { get; } = new Subject<RelicsHighlightRequest>();
        public Subject<RelicsHighlightRequest> OnRelicsHighlightReleased { get; } = new Subject<RelicsHighlightRequest>();

        private readonly Dictionary<ModelTag, List<GladeObjectState>> sortedRelicsCache =
            new Dictionary<ModelTag, List<GladeObjectState>>();

        public GladeObjectState FindRelicFor(RelicsHighlightRequest request)
        {
            var sorted = GetSortedRelics(request);

            // Negative indexes match no relic, so they yield null.
            if (request.distanceIndex < 0)
            {
                return null;
            }

            // Example: with relics 5, 12 and 30 units away, index 1 gives the 12-unit relic and
            // index 3 gives null.
            return ListShuffler.HasIndex(sorted, request.distanceIndex)
                ? sorted[request.distanceIndex]
                : null;
        }

        private List<GladeObjectState> GetSortedRelics(RelicsHighlightRequest request)
        {
            // A tag with no stored entry gets a fresh list on each call, built from the current
            // glade state.
            if (!sortedRelicsCache.ContainsKey(request.tag))
            {
                return CreateSortedRelicsFor(request.tag);
            }

            return sortedRelicsCache[request.tag];
        }

        private List<GladeObjectState> CreateSortedRelicsFor(ModelTag tag)
        {
            return Serviceable.StateService.World.gladesRelics.Values
                .Where(r => Serviceable.Settings.GetRelic(r.name).relicsTags.Contains(tag))
                .Select(r => new KeyValuePair<RelicModel, GladeObjectState>(Serviceable.Settings.GetRelic(r.name), r))
                .OrderBy(GetDistanceToCenter)
                .Select(p => p.Value)
                .ToList();
        }

        private float GetDistanceToCenter(KeyValuePair<RelicModel, GladeObjectState> pair)
        {
            return Vector3.Distance(pair.Value.field.ToWorld(), GetVillageCenter());
        }

        /// <summary>
        /// Uses the first hearth found; First throws if there are none.
        /// </summary>
        private Vector3 GetVillageCenter() => Serviceable.BuildingsService.Hearths.Values.First().Center;
    }
}
