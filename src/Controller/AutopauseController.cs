/*
 * Pauses the game on selected game events, with each kind of event gated by its own client
 * preference flag. Once the game is ready it subscribes to season, glade, newcomer and trader
 * streams, plus a per-frame update, and AddTo(this) ties every subscription to this component.
 * Trader departures have no event of their own, so each frame it checks the main visit and every
 * extra visit. A visit that has arrived and has less than 2 time units left pauses once, and is
 * then kept in pausedDepartures until the trade service reports that it departed or was removed.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Controller
{
    public class AutopauseController : GameMB
    {
        /// <summary>
        /// Visits that have already caused a departure pause. Without this list, Pause would fire
        /// on every frame of the final window. Entries leave only through RemovePausedDeparture.
        /// </summary>
        List<TraderVisitState> pausedDepartures = new List<TraderVisitState>();

        void Start()
        {
            // The subscriptions read game services, so they wait until the game is ready.
            CallWhenGameReady(PrepareForEvents);
        }

        void PrepareForEvents()
        {
            GameMB.CalendarService.OnSeasonChanged            .Subscribe(OnSeasonChanged )           .AddTo(this);
            GameMB.GladesService  .OnGladeRevealed            .Subscribe(OnGladeRevealed )           .AddTo(this);
            GameMB.NewcomersService.OnNewcomersArrival        .Subscribe(_ => OnNewcomersArrival() ) .AddTo(this);
            GameMB.TradeService   .OnTraderArrived            .Subscribe(_ => OnTraderArrived() )    .AddTo(this);
            // Both departure and extra-trader removal drop the visit, so the list does not keep
            // finished visits.
            GameMB.TradeService   .OnTraderDepartured         .Subscribe(RemovePausedDeparture )     .AddTo(this);
            GameMB.TradeService   .OnExtraTraderRemoved       .Subscribe(RemovePausedDeparture )     .AddTo(this);

            MB.RXService          .EveryUpdate()              .Subscribe(_ => SelfUpdate() )         .AddTo(this);
        }

        void OnGladeRevealed(GladeState glade)
        {
            // The else-if chain means a glade causes at most one Pause. The enum's ordering puts
            // every level below Dangerous under the regular-glade flag.
            if (glade.dangerLevel == DangerLevel.Forbidden && MB.ClientPrefsService.ForbiddenGladeAutopause.Value)
            {
                Pause();
            }
            else if (glade.dangerLevel == DangerLevel.Dangerous && MB.ClientPrefsService.DangerousGladeAutopause.Value)
            {
                Pause();
            }
            else if (glade.dangerLevel < DangerLevel.Dangerous && MB.ClientPrefsService.RegularGladeAutopause.Value)
            {
                Pause();
            }
        }

        void OnSeasonChanged(Season season)
        {
            // A season matches at most one of the three checks, so a change pauses once at most.
            if (season == Season.Drizzle && MB.ClientPrefsService.DrizzleAutopause.Value)
            {
                Pause();
            }
            if (season == Season.Clearance && MB.ClientPrefsService.ClearanceAutopause.Value)
            {
                Pause();
            }
            if (season == Season.Storm && MB.ClientPrefsService.StormAutopause.Value)
            {
                Pause();
            }

        }

        void OnNewcomersArrival()
        {
            if (MB.ClientPrefsService.NewcomersAutopause.Value)
            {
                Pause();
            }
        }

        void OnTraderArrived()
        {
            if (MB.ClientPrefsService.TraderArrivalAutopause.Value)
            {
                Pause();
            }
        }

        void SelfUpdate()
        {
            UpdateTradeDepartures();
        }

        void UpdateTradeDepartures()
        {
            // With the flag off nothing is checked or recorded, so turning it on later can pause
            // for a visit that is already inside its final window.
            if (!MB.ClientPrefsService.TraderDepartureAutopause.Value)
            {
                return;
            }

            CheckForDeparturePause(GameMB.TradeService.GetCurrentMainVisit());

            foreach (var visit in GameMB.StateService.Trade.extraVisits)
            {
                CheckForDeparturePause(visit);
            }

        }

        void CheckForDeparturePause(TraderVisitState visit)
        {
            if (visit == null)
            {
                return;
            }

            // An arrivalTime of zero or less counts as not arrived, as does one later than the
            // current game time.
            if( visit.arrivalTime <= 0 || visit.arrivalTime > GameMB.GameTime)
            {
                return;
            }

            // For example, 1.5 left pauses and 2.0 left does not.
            if(GameMB.TradeService.GetStayingTimeLeft(visit) >= 2f)
            {
                return;
            }

            if (pausedDepartures.Contains(visit))
            {
                return;
            }

            pausedDepartures.Add(visit);
            Pause();
        }

        void RemovePausedDeparture(TraderVisitState visit)
        {
            pausedDepartures.Remove(visit);
        }

        void Pause()
        {
            GameMB.TimeScaleService.Pause(false);
        }
    }
}
