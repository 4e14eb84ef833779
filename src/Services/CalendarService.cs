/*
 * Tracks the in-game calendar by reading and writing the year, season, quarter and time of the
 * last season change in the gameplay state, and publishes each change through UniRx subjects.
 * Season lengths start from the run's conditions and pass through the effects service, so every
 * duration query reflects current effects. Progress and countdown values are all measured from the
 * stored last season change against Serviceable.GameTime.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services.World;
using UniRx;

namespace Rendania.Services
{
    public class CalendarService : GameService, ICalendarService
    {
        public int Year => Serviceable.StateService.Gameplay.year;
        public Season Season => Serviceable.StateService.Gameplay.season;
        public SeasonQuarter Quarter => Serviceable.StateService.Gameplay.quarter;
        public GameDate GameDate => new GameDate(Year, Season, Quarter);

        public IObservable<Season> OnSeasonChanged => seasonChangedSubject;
        public IObservable<SeasonQuarter> OnQuarterChanged => quarterChangeSubject;
        public IObservable<int> OnYearChanged => newYearChangedSubject;

        readonly Subject<Season> seasonChangedSubject = new Subject<Season>();
        readonly Subject<SeasonQuarter> quarterChangeSubject = new Subject<SeasonQuarter>();
        readonly Subject<int> newYearChangedSubject = new Subject<int>();

        float LastChange => Serviceable.StateService.Gameplay.lastSeasonChange;

        public void SetNewSeason(Season newSeason)
        {
            // Stamping the change time before publishing means subscribers already see zero
            // progress for the new season.
            Serviceable.StateService.Gameplay.lastSeasonChange = Serviceable.GameTime;
            Serviceable.StateService.Gameplay.season = newSeason;
            // Drizzle opens a new year, and the year event fires before the season event, so year
            // subscribers run first.
            if (newSeason == Season.Drizzle)
            {
                NewYear();
            }

            seasonChangedSubject.OnNext(newSeason);
        }

        void NewYear()
        {
            Serviceable.StateService.Gameplay.year++;
            newYearChangedSubject.OnNext(Year);
        }

        public void SetNewQuarter(SeasonQuarter newQuarter)
        {
            Log.Info($"[CAL] Moved to {Year}:{Season}:{newQuarter}");
            Serviceable.StateService.Gameplay.quarter = newQuarter;
            quarterChangeSubject.OnNext(newQuarter);
        }

        public float GetCurrentSeasonProgress()
        {
            // Gives the fraction of the current season that has elapsed: 30 seconds into a
            // 60-second season gives 0.5. The value exceeds 1 if the season runs past its length.
            return (Serviceable.GameTime - LastChange) / GetDuration(Serviceable.CalendarService.Season);
        }

        public float GetCurrentSeasonProgressInSec()
        {
            return Serviceable.GameTime - LastChange;
        }

        public float GetNextSeasonChangeTime()
        {
            return LastChange + GetDuration(Serviceable.CalendarService.Season);
        }

        public float GetTimeTillNextSeasonChange()
        {
            return GetNextSeasonChangeTime() - Serviceable.GameTime;
        }

        public float GetDuration(Season season)
        {
            // The base length from conditions is passed to the effects service, which returns the
            // adjusted length.
            return Serviceable.EffectsService.GetSeasonLenght(season, GetBaseTimeFor(season));
        }

        float GetBaseTimeFor(Season season)
        {
            switch (season)
            {
                case Season.Drizzle: return Serviceable.StateService.Conditions.drizzleDuration;
                case Season.Clearance: return Serviceable.StateService.Conditions.clearanceDuration;
                case Season.Storm: return Serviceable.StateService.Conditions.stormDuration;
                // Only the three listed seasons have a base duration; any other value throws.
                default: throw new NotImplementedException($"{season}");
            }
        }

        public float GetSecondsLeftTo(GameDate date)
        {
            // A date that is the current date or already past takes no time.
            if (GameDate >= date)
            {
                return 0;
            }

            float secondsLeft = GetTimeTillNextSeasonChange();

            // tempDate starts at the next season without a quarter, and the loop adds whole
            // seasons until tempDate reaches date. The result is the time to the first season
            // start at or after date. With 20 seconds left and a target two seasons ahead, it
            // returns 20 plus the next season's duration.
            GameDate tempDate = new GameDate(GameDate.year, GameDate.season);
            tempDate.AddSeason();
            
            while (tempDate < date)
            {
                secondsLeft += GetDuration(tempDate.season);
                tempDate.AddSeason();
            }

            return secondsLeft;
        }
    }
}
