/*
 * Static console helpers for engine time and the calendar. They read game time as whole seconds or
 * as hh:mm:ss, shift the scaled and unscaled clocks together, and set or advance the season and
 * quarter. Parsed names are checked with assertions before reaching CalendarService.
 */
using System;
using Rendania.Model;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
	public class TimeRuntimeTools : Serviceable
	{
		public static string GetGameTime() => Mathf.FloorToInt(GameTime).ToString();
		/// <summary>
		/// The hh specifier shows only the hours part of a TimeSpan, so whole days are dropped:
		/// 90061 seconds prints "01:01:01".
		/// </summary>
		public static string GetReadableTime() => TimeSpan.FromSeconds(GameTime).ToString(@"hh\:mm\:ss");
		public static string GetReadableUnscaledTime() => TimeSpan.FromSeconds(GameTimeService.UnscaledTime).ToString(@"hh\:mm\:ss");

		/// <summary>
		/// Both clocks move by the same amount, and a negative sec behaves like RemoveTime.
		/// </summary>
		public static void AddTime(float sec) {
			StateService.Engine.time += sec;
			StateService.Engine.unscaledTime += sec;
		}

		public static void RemoveTime(float sec) {
			StateService.Engine.time -= sec;
			StateService.Engine.unscaledTime -= sec;
		}

		public static string GetSeason() => CalendarService.Season.ToString();

		/// <summary>
		/// Enum.TryParse is case-sensitive; on failure s holds the default value, and that season
		/// is set if the assertion does not stop the call.
		/// </summary>
		public static void SetSeason(string season) {
			bool parsed = Enum.TryParse(season, out Season s);
			Assert.IsTrue(parsed, $"{season} does not exist!");
			CalendarService.SetNewSeason(s);
		}

		/// <summary>
		/// Cycles through enum values 0 to 2, so value 2 wraps back to 0.
		/// </summary>
		public static void SetNextSeason() { CalendarService.SetNewSeason((Season)(((int)CalendarService.Season + 1) % 3)); }

		public static string GetSeasonQuarter() => CalendarService.Quarter.ToString();

		public static void SetSeasonQuarter(string quarter) {
			bool parsed = Enum.TryParse(quarter, out SeasonQuarter q);
			Assert.IsTrue(parsed, $"{quarter} does not exist!");
			CalendarService.SetNewQuarter(q);
		}

		/// <summary>
		/// Cycles through four quarters, so value 3 wraps back to 0.
		/// </summary>
		public static void SetNextSeasonQuarter() { CalendarService.SetNewQuarter((SeasonQuarter)(((int)CalendarService.Quarter + 1) % 4)); }
	}
}
