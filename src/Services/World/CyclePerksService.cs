/*
 * Tracks cycle perks in world state as a list of stack-counted entries, kept sorted by their
 * configured cycle effect. Adding an untimed perk that is already present stacks onto its entry,
 * while each timed add creates a separate entry with its own countdown of won games. VerifyPerks
 * runs after world loading and on every calendar change: it subtracts the games won since the last
 * check from timed entries, then removes the expired ones through their effect models. Every
 * change raises OnPerksChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UniRx;

namespace Rendania.Services.World
{
    public class CyclePerksService : Service, ICyclePerksService
    {
        /// <summary>
        /// Orders perk states by their cycle effect models using the models' own CompareTo;
        /// multiplying by -1 reverses it into descending order.
        /// </summary>
        private class CyclePerksStateComperer : IComparer<CyclePerkState>
        {
            private readonly Settings settings;

            public CyclePerksStateComperer(Settings settings)
            {
                this.settings = settings;
            }

            public int Compare(CyclePerkState state1, CyclePerkState state2)
            {
                var a = settings.GetCycleEffect(state1.model);
                var b = settings.GetCycleEffect(state2.model);
                return a.CompareTo(b) * -1;
            }
        }


        private CyclePerksStateComperer perksComperer;


        public List<CyclePerkState> Perks => Serviceable.WorldStateService.CycleEffects.perks;


        protected override Cysharp.Threading.Tasks.UniTask OnLoading()
        {
            // The comparer must exist before any Add, since adding a state sorts the list with it.
            CreateComperer();
            PrepareForEvents();
            // Registering VerifyPerks as a loading callback means wins counted past the stored
            // marker are applied at load, not only on calendar changes.
            Serviceable.WorldServices.AddLoadingCallback(VerifyPerks);
            return Cysharp.Threading.Tasks.UniTask.CompletedTask;
        }

        private void PrepareForEvents()
        {
            Serviceable.WorldBlackboardService.OnWorldCalendarChanged
                .Subscribe(_ => VerifyPerks())
                .AddTo(destroyDisposables);
        }

        private void CreateComperer()
        {
            perksComperer = new CyclePerksStateComperer(Serviceable.Settings);
        }

        public void Add(CycleEffectModel model)
        {
            // Timed perks never stack, so each copy keeps its own countdown. An untimed perk that
            // is already present only gains a stack and skips the re-sort, since its place in the
            // order does not change.
            if (HasPerk(model) == false || model.HasDuration)
            {
                AddToLists(CreatePerkState(model));
                return;
            }

            GetState(model).stacks++;
            DispatchEvent();
        }

        public void Remove(CycleEffectModel model)
        {
            if (HasPerk(model) == false)
            {
                Log.Warning($"Can't remove {model.Name} - it's not registred cycle perk!");
                return;
            }

            // Prefers an already expired state with this name, so an expiry removes that copy
            // instead of one still running; otherwise the first state with the name is used. A
            // state with several stacks loses one, and its last stack removes the state.
            var state = Perks.Find(p => p.model == model.Name && IsExpired(p)) ?? GetState(model);
            if (state.stacks > 1)
            {
                state.stacks--;
                DispatchEvent();
            }
            else
                RemoveFromLists(state);
        }

        private CyclePerkState CreatePerkState(CycleEffectModel model)
        {
            return new CyclePerkState
            {
                model = model.Name,
                hasDuration = model.HasDuration,
                wonGamesLeft = model.durationInWonGames
            };
        }

        private CyclePerkState GetState(CycleEffectModel model)
        {
            return Perks.Find(p => p.model == model.Name);
        }

        public bool HasPerk(string name)
        {
            return Perks.Any(p => p.model == name);
        }

        public bool HasPerk(CycleEffectModel model)
        {
            return HasPerk(model.Name);
        }

        private void AddToLists(CyclePerkState state)
        {
            Perks.Add(state);
            Sort();
            DispatchEvent();
        }

        private void RemoveFromLists(CyclePerkState state)
        {
            Perks.Remove(state);
            DispatchEvent();
        }

        public Subject<Unit> OnPerksChanged { get; } = new Subject<Unit>();

        private void DispatchEvent()
        {
            OnPerksChanged.OnNext();
        }

        private void Sort()
        {
            Perks.Sort(perksComperer);
        }

        private void VerifyPerks()
        {
            // Counts wins since the last update marker. With zero or a negative difference nothing
            // is decremented and the marker is left as it is. Example: 5 wins in the cycle and a
            // marker of 3 gives 2, so a perk with 2 games left reaches 0 and expires.
            var wonGamesThisSession = Serviceable.WorldStateService.Cycle.gamesWonInCycle -
                                      Serviceable.WorldStateService.CycleEffects.lastPerksUpdateInGamesWon;
            if (wonGamesThisSession <= 0) return;

            foreach (var perkStat in Perks)
            {
                if (perkStat.hasDuration)
                    perkStat.wonGamesLeft -= wonGamesThisSession;
            }

            // Expired states are gathered into a separate list before each effect's Remove is
            // called, so Perks is not being enumerated while those calls run.
            foreach (var perkState in GetExpiredPerks())
            {
                Serviceable.Settings.GetCycleEffect(perkState.model).Remove();
            }

            // Moving the marker to the current win count keeps the same wins from being subtracted
            // again at the next check.
            Serviceable.WorldStateService.CycleEffects.lastPerksUpdateInGamesWon =
                Serviceable.WorldStateService.Cycle.gamesWonInCycle;
            DispatchEvent();
        }

        private List<CyclePerkState> GetExpiredPerks()
        {
            return Perks.Where(IsExpired).ToList();
        }

        private bool IsExpired(CyclePerkState state)
        {
            // A timed state counts as expired once its remaining wins are zero or below; untimed
            // states never expire.
            return state.hasDuration && !(state.wonGamesLeft > 0);
        }
    }
}
