/*
 * Staggers a tutorial highlight across need slots, but only for the first race in
 * RacesService.Races and only in the second tutorial of the current biome. When the tutorial phase
 * becomes Needs, it highlights after a delay that grows with the slot's sibling index. When the
 * phase becomes NeedsMany, it unhighlights.
 */
using System.Linq;
using Rendania.Model;
using Rendania.Services;
using Rendania.Tutorial.Model;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class RaceNeedSlotTutorialEffect : GameMB
    {
        [SerializeField] float initialDelay = 2f;
        [SerializeField] float delayPerSlot = 0.2f;
        [SerializeField] UIHighlight highlight;

        public void SetUp(RaceModel race)
        {
            if (ShouldSkip(race))
                return;

            TutorialService.Phase
                .Where(p => p == TutorialPhase.Needs)
                .Delay(System.TimeSpan.FromSeconds(GetDelay()))
                .Subscribe(_ => highlight.Highlight())
                .AddTo(this);
            TutorialService.Phase
                .Where(p => p == TutorialPhase.NeedsMany)
                .Subscribe(_ => highlight.Unhighlight())
                .AddTo(this);
        }

        /// <summary>
        /// E.g. with the default values, the fourth slot (index 3) waits 2 + 0.2 × 3 = 2.6 s.
        /// </summary>
        float GetDelay() => initialDelay + delayPerSlot * transform.GetSiblingIndex();

        bool ShouldSkip(RaceModel race) =>
            !TutorialService.IsSecondTutorial(Biome)
            || race != RacesService.Races.First();

        void EditorSetUp()
        {
            this.EnsureComponent(highlight, out highlight, "Icon/Highlight");
        }
    }
}
