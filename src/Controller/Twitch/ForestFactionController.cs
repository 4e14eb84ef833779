/*
 * Places forest-faction chat-game actors on the map. Each new actor gets the free dangerous glade
 * closest to the origin; when that glade is revealed, the actor moves to the dangerous relic in
 * it. When that relic is resolved, or no relic object is found on its field, the actor is killed
 * through the chat game service. The two dictionaries hold the current glade and relic
 * assignments, and every change to them rebuilds the pooled name plates that show each user's name
 * over its glade or relic.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Model.Twitch;
using Rendania.View;
using UniRx;

namespace Rendania.Controller.Twitch
{
    public class ForestFactionController : GameMB
    {
        private TwitchFactionModel Faction => MB.Settings.twitchConfig.forestFaction;
        /// <summary>
        /// An actor is in at most one of these dictionaries: it leaves glades before it is added to
        /// relics.
        /// </summary>
        Dictionary<ChatGameActorState, GladeState> glades = new Dictionary<ChatGameActorState, GladeState>();
        Dictionary<ChatGameActorState, Relic> relics = new Dictionary<ChatGameActorState, Relic>();

        void Start()
        {
            TwitchChatGameService.OnActorAdded
                .Where(IsMatchingFaction)
                .Subscribe(OnActorAdded)
                .AddTo(this);

            TwitchChatGameService.OnActorRemoved
                .Where(IsMatchingFaction)
                .Subscribe(OnActorRemoved)
                .AddTo(this);

            // Reveals are handled one frame later, before the relic object is looked up on the
            // map.
            GladesService.OnGladeRevealed
                .DelayFrame(1)
                .Subscribe(OnGladeRevealed)
                .AddTo(this);

            GameBlackboardService.OnRelicResolved
                .Subscribe(OnRelicResolved)
                .AddTo(this);
        }

        void OnActorAdded(ChatGameActorState actor) => SetGladeFor(actor, FindGladeFor());

        void SetGladeFor(ChatGameActorState actor, GladeState glade)
        {
            // With no free glade the actor stays unassigned and has no name plate, but is not
            // killed.
            if (glade == null)
            {
                Log.Error($"[TW][CHAT] Can't find free glade to represent {actor.user}");
                return;
            }

            glades.Add(actor, glade);
            RebuildTexts();
        }

        void OnGladeRevealed(GladeState glade)
        {
            if (glades.ContainsValue(glade) == false)
                return;

            // Reverse lookup by value; FindGladeFor never hands out a glade already held, so
            // exactly one actor matches.
            var actor = glades.First(g => g.Value == glade).Key;
            // Expects the revealed glade's state to list a relic whose model is dangerous; the
            // first such relic's field is used.
            var relicState = glade.relics.First(r => MB.Settings.GetRelic(r.name).IsDangerous);
            glades.Remove(actor);

            SetRelicFor(actor, FindRelicOn(relicState.field));
        }

        /// <summary>
        /// Returns null when the field is empty or its object is not a Relic.
        /// </summary>
        Relic FindRelicOn(UnityEngine.Vector2Int field)
        {
            if (MapService.IsFieldEmpty(field))
                return null;

            return MapService.GetObjectOn(field) as Relic;
        }

        void SetRelicFor(ChatGameActorState actor, Relic relic)
        {
            if (relic == null)
            {
                Log.Error($"[TW][CHAT] Can't find free relic to represent {actor.user}");
                // An actor with no relic to follow is killed at once.
                KillActor(actor);
                return;
            }

            relics.Add(actor, relic);
            RebuildTexts();
        }

        void OnRelicResolved(Relic relic)
        {
            if (relics.ContainsValue(relic) == false)
                return;

            var actor = relics.First(g => g.Value == relic).Key;
            KillActor(actor);
        }

        void KillActor(ChatGameActorState actor) => TwitchChatGameService.KillActor(actor.user, Faction);

        /// <summary>
        /// Plates are reused by index, glade plates first and relic plates after, and those past
        /// the last index are hidden; with 2 glades and 1 relic, plates 0 to 2 are shown.
        /// </summary>
        void RebuildTexts()
        {
            int namePlateId = 0;

            foreach (var pair in glades)
            {
                this.GetOrCreate(namePlates, namePlateId++).Show(pair.Key.user, pair.Value);
            }

            foreach (var pair in relics)
            {
                this.GetOrCreate(namePlates, namePlateId++).Show(pair.Key.user, pair.Value);
            }

            this.HideRest(namePlates, namePlateId);
        }

        GladeState FindGladeFor()
        {
            // Drops glades already held by an actor, keeps the dangerous ones and orders them by
            // distance to the origin, so First is the closest free one.
            var glades = GladesService.Glades.Except(this.glades.Values).Where(GladesService.IsDangerous).OrderBy(GetDistanceToOrigin);
            if (glades.Count() <= 0)
                return null;

            return glades.First();
        }

        float GetDistanceToOrigin(GladeState glade) => GladesService.GetDistanceToOrigin(glade);

        /// <summary>
        /// Works whether the actor is in the glade dictionary, the relic dictionary or neither.
        /// </summary>
        void OnActorRemoved(ChatGameActorState actor)
        {
            if(glades.ContainsKey(actor))
                glades.Remove(actor);
            if(relics.ContainsKey(actor))
                relics.Remove(actor);
            
            RebuildTexts();
        }

        bool IsMatchingFaction(ChatGameActorState actor) => actor.faction == Faction;

        void EditorSetUp()
        {
            this.EnsureArray(namePlates, out namePlates);
        }

        [UnityEngine.SerializeField] List<ForestFactionNamePlate> namePlates;
    }
}
