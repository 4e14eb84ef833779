/*
 * Keeps a pool of indicator views in step with the glade explorations stored in world state.
 * Revealing a non-initial glade appends an exploration entry and rebuilds the pool. Each frame
 * every entry's hidingProgress grows, and entries that reach 1 are removed. Because the list lives
 * in StateService, RebuildIndicators also runs once the game is ready, so the indicators are
 * restored from that state.
 */
using System;
using System.Collections.Generic;
using Rendania.Controller.Generator;
using Rendania.Glades.View;
using Rendania.Model.State;
using UniRx;
using UnityEngine;

namespace Rendania.Glades.Controller
{
    public class GladesIndicatorsController : GameMB
    {
        [SerializeField] private List<GladeIndicator> indicators;

        //shortcut
        private List<GladeExplorationState> Explorations => StateService.World.gladesExploration;

        private void Start()
        {
            GladesService.OnGladeRevealed
                .Where((GladeState glade) => !GladesService.IsInitialGlade(glade))
                .Subscribe(OnGladeRevealed)
                .AddTo(this);

            CallWhenGameReady(RebuildIndicators);
            SetUpUpdate(SelfUpdate);
        }

        private void SelfUpdate()
        {
            UpdateHidingTimers();
            DismissOldIndicators();
        }

        private void OnGladeRevealed(GladeState glade)
        {
            SetAsExplored(glade);
            RebuildIndicators();
        }

        private void SetAsExplored(GladeState glade)
        {
            // A new entry starts with the default hidingProgress, so its hiding timer starts from
            // zero.
            Explorations.Add(new GladeExplorationState { glade = glade });
        }

        private void RebuildIndicators()
        {
            var i = 0;
            // Indicator i always shows entry i. Removing an entry shifts later entries onto
            // earlier indicators, and HideRest hides the surplus ones.
            foreach (var exploration in Explorations)
                GetOrCreate(indicators, i++).Show(exploration, DismissIndicator);

            HideRest(indicators, i);
        }

        private void DismissIndicator(GladeExplorationState state)
        {
            Explorations.Remove(state);
            RebuildIndicators();
        }

        private void UpdateHidingTimers()
        {
            // With a speed of 0.25, an entry reaches 1 after four units of clamped delta time and
            // is dropped by DismissOldIndicators.
            foreach (var exploration in Explorations)
                exploration.hidingProgress += GameTimeService.ClampedDeltaTime * Settings.GladesIndicatorHidingSpeed;
        }

        private void DismissOldIndicators()
        {
            var before = Explorations.Count;
            // The loop walks backwards so that RemoveAt never shifts an entry that has not been
            // checked yet.
            for (var i = before - 1; i >= 0; i--)
                if (Explorations[i].hidingProgress >= 1)
                    Explorations.RemoveAt(i);

            //to avoid rebuilding when there were no indicators dismissed
            if (before > Explorations.Count)
                RebuildIndicators();
        }

        private void EditorSetUp()
        {
            EnsureArray(indicators, out indicators);
        }
    }
}
