/*
 * Runs reward chases on glades. A request picks a random relic from the effect's possible rewards
 * and looks for a free spot, trying dangerous glades without a chase, nearest first. On success it
 * adds a relic flagged as a chase, records start and end times, may publish news and broadcasts
 * the start. Each frame, every glade with a chase is checked; once game time reaches its end, the
 * chase relics are removed, the fields reset and the end broadcast. Both paths read and change the
 * glade list held in StateService.World.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.Effects.Events;
using Rendania.Model.State;
using Rendania.Services.Monitors;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Events
{
    public class RewardsChaseController : GameMB
    {
        private List<GladeState> Glades => StateService.World.glades;

        private void Start()
        {
            SetUpUpdate(SelfUpdate);
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            GameBlackboardService.OnRewardChaseRequested
                .Subscribe(OnRewardChaseRequested)
                .AddTo(this);
        }

        private void SelfUpdate()
        {
            foreach (GladeState glade in Glades)
            {
                if (glade.hasRewardChase)
                {
                    CheckForChaseEnd(glade);
                }
            }
        }

        private void CheckForChaseEnd(GladeState glade)
        {
            // The end is inclusive: the chase ends on the first frame where GameTime is at or past
            // rewardChaseEnd.
            if (GameTime < glade.rewardChaseEnd)
            {
                return;
            }

            SetEndState(glade);
            DispatchEndEvent(glade);
        }

        private static void SetEndState(GladeState glade)
        {
            // Every relic flagged isRewardChase on the glade is removed, not only the one this
            // chase added.
            glade.relics.RemoveAll(r => r.isRewardChase);
            glade.hasRewardChase = false;
            glade.rewardChaseStart = 0f;
            glade.rewardChaseEnd = 0f;
        }

        private void OnRewardChaseRequested(RewardChaseRequest request)
        {
            RelicModel relic =
                request.effect.possibleRewards.RandomElement();

            RewardChasePosition position =
                GetPositionFor(relic, request.field);
            // With no position, no state changes, no news is published and no start event is sent.
            if (position == null)
            {
                Log.Warning($"Can't find any position to start chase" +
                            $" for {relic.Name} from field {request.field}");
                return;
            }

            SetStartingState(request, relic, position);
            PublishNews(request.effect, relic, position.field);
            DispatchStartEvent(position.glade);
        }

        private void SetStartingState(RewardChaseRequest request,
            RelicModel relic,
            RewardChasePosition position)
        {
            position.glade.relics.Add(
                CreateNewRelicState(relic, position));
            position.glade.rewardChaseStart = GameTime;
            // For example, GameTime 100 and effect time 60 give an end of 160.
            position.glade.rewardChaseEnd =
                GameTime + request.effect.time;
            position.glade.hasRewardChase = true;
        }

        private GladeRelicState CreateNewRelicState(
            RelicModel relic,
            RewardChasePosition position)
        {
            return new GladeRelicState
            {
                field = position.field,
                name = relic.Name,
                isRewardChase = true,
            };
        }

        /// <summary>
        /// Glades are tried in distance order, and a glade with no fitting spot is dropped before
        /// the next is tried. The result is null when every glade fails or none qualify.
        /// </summary>
        private RewardChasePosition GetPositionFor(RelicModel relic, Vector2Int field)
        {
            List<GladeState> glades = GetAllDangerousGlades(field);
            while (glades.Count > 0)
            {
                Vector2Int glade = GetFieldForRelicOn(relic, glades[0]);
                if (glade == Constants.Vector2IntNone)
                {
                    glades.RemoveAt(0);
                    continue;
                }

                return new RewardChasePosition(glades[0], glade);
            }

            return null;
        }

        private List<GladeState> GetAllDangerousGlades(Vector2Int field)
        {
            // The >= comparison relies on the order of DangerLevel values. Distance runs from each
            // glade's middle field to the request field.
            return Glades
                .Where(g => g.dangerLevel >= DangerLevel.Dangerous
                            && !g.hasRewardChase)
                .OrderBy(g => Vector2Int.Distance(
                    GladesService.GetFieldInTheMiddle(g), field))
                .ToList();
        }

        private Vector2Int GetFieldForRelicOn(
            RelicModel relic,
            GladeState glade)
        {
            // The relic footprint is padded by one field on every side. For example, a 2x3 relic
            // is tested as a 4x5 rectangle, and the returned field + (1,1) puts the relic inside
            // that border.
            Vector2Int relicSize =
                relic.size + new Vector2Int(2, 2);

            // Candidate anchors are shuffled, so the spot chosen within a glade is random.
            List<Vector2Int> fields =
                glade.fields.ShuffleToNew();
            List<RectInt> rects =
                GetAllRectsFor(glade);

            foreach (Vector2Int field in fields)
            {
                RectInt rect = new RectInt(field, relicSize);
                // A candidate is accepted only if the padded rectangle overlaps no deposit,
                // spring, building or relic of the glade and covers no natural resource field.
                if (rects.All(r => !r.Overlaps(rect))
                    && !OverlapsAnyNaturalResources(rect))
                {
                    return field + Constants.Vector2IntOne;
                }
            }

            return Constants.Vector2IntNone;
        }

        private bool OverlapsAnyNaturalResources(RectInt rect)
        {
            for (int x = rect.x;
                 x < rect.x + rect.width;
                 x++)
            {
                for (int y = rect.y;
                     y < rect.y + rect.height;
                     y++)
                {
                    if (ResourcesService.HasNaturalResource(
                        new(x, y)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The rectangles go into the shared rectsCache, so the returned list holds only until the
        /// next call. Sizes come from Settings by model name.
        /// </summary>
        private List<RectInt> GetAllRectsFor(GladeState glade)
        {
            rectsCache.Clear();
            foreach (ResourceDepositState deposit in
                     glade.deposits)
            {
                rectsCache.Add(new RectInt(deposit.position,
                    Settings.GetResourceDeposit(deposit.model).size));
            }

            foreach (SpringState spring in
                     glade.springs)
            {
                rectsCache.Add(new RectInt(spring.position,
                    Settings.GetSpring(spring.model).size));
            }

            foreach (GladeObjectState objectState in
                     glade.buildings)
            {
                rectsCache.Add(new RectInt(objectState.field,
                    Settings.GetBuilding(objectState.name).size));
            }

            foreach (GladeRelicState objectState in
                     glade.relics)
            {
                rectsCache.Add(new RectInt(objectState.field,
                    Settings.GetRelic(objectState.name).size));
            }

            return rectsCache;
        }

        private void DispatchStartEvent(GladeState glade)
        {
            GameBlackboardService.OnRewardChaseStarted.OnNext(glade);
        }

        private void DispatchEndEvent(GladeState glade)
        {
            GameBlackboardService.OnRewardChaseEnded.OnNext(glade);
        }

        private void PublishNews(RewardChaseEffectModel effect,
            RelicModel relic, Vector2Int field)
        {
            if (effect.publishNews)
            {
                // The news text is built from the effect's news key and the relic's display name.
                // The broadcaster's action requests focus on the relic's field.
                NewsService.PublishNews(GetText(effect.news.key, relic.displayName), AlertSeverity.Info, broadcaster: CreateBroadcaster(field));
            }
        }

        private RemoteBroadcaster CreateBroadcaster(Vector2Int field)
        {
            return new RemoteBroadcaster(() =>
            {
                GameBlackboardService.OnFocusRequested.OnNext(field);
            });
        }
        
        /// <summary>
        /// Pairs the chosen glade with the relic field, which is already offset inside the padding
        /// border.
        /// </summary>
        private class RewardChasePosition
        {
            public GladeState glade;
            public Vector2Int field;

            public RewardChasePosition(GladeState glade,
                Vector2Int field)
            {
                this.glade = glade;
                this.field = field;
            }
        }

        private List<RectInt> rectsCache = new(20);
    }
}
