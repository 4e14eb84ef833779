/*
 * Applies each revealed race's reveal effect at most once per race, checking right after the game
 * is ready and again on every race reveal. Tutorials skip this entirely.
 */
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.State;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Villagers
{
    public class RaceRevealEffectsController : GameMB
    {
        /// <summary>
        /// Names of races already handled, kept in the actors state so they are not handled again.
        /// </summary>
        List<string> State => GameMB.StateService.Actors.racesWithRevealEffectApplied;

        void Start()
        {
            CallWhenGameReady(SetUp);
        }

        void SetUp()
        {
            if (IsAnyTutorial())
                return;

            CheckForEffectsToApply();
            RacesService.OnRaceRevealed
                .Subscribe(_ => CheckForEffectsToApply())
                .AddTo(this);
        }

        void CheckForEffectsToApply()
        {
            foreach (var race in RacesService.ReaveledRaces)
                if (!State.Contains(race.Name))
                    ApplyEffectFor(race);
        }

        void ApplyEffectFor(RaceModel race)
        {
            // The name is recorded before the unlock check, so a race whose reveal effect is
            // locked when checked is marked anyway and not applied later.
            State.Add(race.Name);
            if (race.revealEffect != null && MB.MetaPerksService.IsRevealEffectUnlocked(race.Name))
                race.revealEffect.Apply(EffectContextType.None, 0);
        }
    }
}
