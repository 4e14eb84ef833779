/*
 * Keeps the world-space altar indicator in step with game state: once the game is ready it
 * subscribes to season changes, pick changes, altar completion and altar removal. Most of these
 * events re-run the same show/hide check. The indicator is visible only during the storm season,
 * while an altar pick is active and at least one altar exists.
 */
using System.Linq;
using Rendania.Buildings.View;
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings.Controllers
{
    public class AltarIndicatorController : GameMB
    {
        [SerializeField] AltarIndicator indicator;

        void Start()
        {
            CallWhenGameReady(SetUp);
        }

        void SetUp()
        {
            PrepareForEvents();
        }

        void PrepareForEvents()
        {
            CalendarService.OnSeasonChanged
                .Subscribe(_ => OnSeasonChanged())
                .AddTo(this);
             AltarService.OnPickChanged
                .Subscribe(_ => OnChargesChanged())
                .AddTo(this);
             // The re-check runs one frame after the notification rather than inside it.
             GameBlackboardService.AltarFinished
                .DelayFrame(1)
                .Subscribe(_ => OnChargesChanged())
                .AddTo(this);
             // If the altar list holds exactly one entry when removal is reported, the indicator
             // is hidden at once.
             GameBlackboardService.AltarRemoved
                .Where(_ => BuildingsService.Altars.Count == 1)
                .Subscribe(indicator.Hide)
                .AddTo(this);
             // With more altars present and the indicator up, Show runs a frame later, which
             // re-targets the indicator at whichever altar is now first in the list.
             GameBlackboardService.AltarRemoved
                .Where(_ => BuildingsService.Altars.Count > 1 && IsShown())
                .DelayFrame(1)
                .Subscribe(_ => Show())
                .AddTo(this);
        }

        void OnSeasonChanged()
        {
            if (ShouldShow() && !IsShown())
            {
                Show();
            }

            if (!ShouldShow() && IsShown())
            {
                Hide();
            }
        }

        void OnChargesChanged()
        {
            if (ShouldShow() && !IsShown())
            {
                Show();
            }

            if (!ShouldShow() && IsShown())
            {
                Hide();
            }
        }

        void Show()
        {
            indicator.Show();
        }

        void Hide()
        {
            indicator.Hide();
        }

        /// <summary>
        /// Both event handlers use this single condition; Show and Hide are only called when the
        /// current visibility differs from it.
        /// </summary>
        bool ShouldShow() =>
            CalendarService.Season == Season.Storm
            && AltarService.HasActivePick()
            && BuildingsService.Altars.Count > 0;

        bool IsShown() => indicator.IsShown();

        void EditorSetUp()
        {
            this.EnsureComponent(indicator, out indicator, "AltarIndicator");
        }
    }
}
