/*
 * Reads and changes the cycle's year counters in world state and handles the end of an ironman
 * run. At the MapGenerationRequested cycle-end phase it resets the per-cycle counters,
 * recalculates the cycle length and records the player's best won difficulty and seal as the
 * cycle's starting point. The storm counts as coming, and the cycle as finishable, once the year
 * reaches the cycle length. Ironman results are checked after world loading and on forfeit.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Services.World;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;

namespace Rendania.Services.World
{
    public class WorldCalendarService : Service, IWorldCalendarService
    {
        public int Year => Cycle.year;
        public int YearsInCycle => Cycle.yearsInCycle;
        private CycleState Cycle => Serviceable.WorldStateService.Cycle;

        protected override UniTask OnLoading()
        {
            PrepareForEvents();

            return base.OnLoading();
        }

        private void PrepareForEvents()
        {
            Serviceable.WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.MapGenerationRequested)
                .Subscribe(_ => OnCycleEnded())
                .AddTo(destroyDisposables);
            Serviceable.WorldBlackboardService.OnIronmanForfeitRequested
                .Subscribe(_ => ForfeitIronman())
                .AddTo(destroyDisposables);
            Serviceable.WorldServices.AddLoadingCallback(CheckForIronmanResult);
        }

        private void ForfeitIronman()
        {
            Serviceable.MetaStateService.Ironman.forfeited = true;
            CheckForIronmanResult();
        }

        /// <summary>
        /// An ironman run ends once it is lost, or won with its cutscene seen. The profile records
        /// the result once; the popup shows on every world map load after that.
        /// </summary>
        private void CheckForIronmanResult()
        {
            var ironman = Serviceable.IronmanService;
            var hasWon = ironman.IsIronmanWon();
            // Returns early unless the game is in ironman mode and the run is either lost or both
            // won and its cutscene seen; && binds tighter than ||, so a win counts only after the
            // cutscene.
            if (!ironman.IsIronmanMode || !ironman.IsIronmanLost() && !(hasWon && ironman.HasSeenCutscene()))
                return;

            if (!Serviceable.MetaStateService.Ironman.resultSaved)
                Serviceable.ProfilesService.SetIronmanResult(hasWon);
            Serviceable.MetaStateService.Ironman.resultSaved = true;
            Serviceable.WorldBlackboardService.OnIronmanResultPopupRequested.OnNext(hasWon);
        }

        public bool IsStormAboutToCome()
        {
            // True once the year is at or past the cycle length; with 8 years in a cycle, year 8
            // qualifies and year 7 does not.
            return Year > YearsInCycle - 1;
        }

        public bool HasPlayedFinalGame()
        {
            return Cycle.sealTried.IsNotNone();
        }

        public bool CanCycleBeFinished()
        {
            return IsStormAboutToCome();
        }

        private void OnCycleEnded()
        {
            Cycle.gamesPlayedInCycle = 0;
            Cycle.gamesWonInCycle = 0;
            Cycle.year = 0;
            Cycle.yearsInCycle = Serviceable.WorldStateService.CalculateYearsInCycle();
            Serviceable.GoalsService.ResetUncompletedGoals();
            Cycle.cycleStartHighestWonDifficulty = Serviceable.MetaStateService.Stats.highestWonDifficulty;
            Cycle.cycleStartHighestWonSeal = Serviceable.MetaStateService.Stats.highestWonSeal;
        }

        public void ForceCycleEnd(bool dispatchEvent = true)
        {
            // Setting the year to the cycle length makes IsStormAboutToCome and CanCycleBeFinished
            // return true.
            Cycle.year = Cycle.yearsInCycle;

            if (dispatchEvent)
            {
                OnCycleEndForced.OnNext();
            }
        }

        public void ChangeCycleYears(int amount)
        {
            // Keeps the year between 0 and the cycle length; with 8 years, year 6 plus 5 gives 8
            // and year 2 minus 5 gives 0.
            Cycle.year = Mathf.Clamp(Cycle.year + amount, 0, Cycle.yearsInCycle);
            Serviceable.WorldBlackboardService.OnWorldCalendarChanged.OnNext();
        }

        public Subject<Unit> OnCycleEndForced { get; } = new Subject<Unit>();
    }
}
