/*
 * An IGameService calendar that exposes the year, season, quarter and game date, each with an
 * observable that reports changes. It has setters for season and quarter, plus timing helpers for
 * season progress, season durations and seconds left until a given date.
 */
using System;
using Rendania.Model;
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Services
{
  public interface ICalendarService : IGameService
  {
    int Year { get; }
    Season Season { get; }
    SeasonQuarter Quarter { get; }
    GameDate GameDate { get; }
    IObservable<Season> OnSeasonChanged { get; }
    IObservable<SeasonQuarter> OnQuarterChanged { get; }
    IObservable<int> OnYearChanged { get; }

    void SetNewSeason(Season season);
    void SetNewQuarter(SeasonQuarter quarter);
    float GetCurrentSeasonProgress();
    float GetCurrentSeasonProgressInSec();
    float GetNextSeasonChangeTime();
    float GetTimeTillNextSeasonChange();
    float GetDuration(Season season);
    float GetSecondsLeftTo(GameDate date);
  }
}
