/*
 * A value type for an in-game date, ordered by year, then season, then quarter, with the operators
 * comparing field by field. AddSeason advances one season and rolls into the next year when the
 * season wraps.
 */
using System;
using Newtonsoft.Json;

namespace Rendania.Model.State
{
    [Serializable]
    public struct GameDate
    {
        public int year;
        public Season season;
        public SeasonQuarter quarter;

        public GameDate(int year, Season season) : this(year, season, SeasonQuarter.First)
        {
        }

        public GameDate(int year, Season season, SeasonQuarter quarter)
        {
            this.year = year;
            this.season = season;
            this.quarter = quarter;
        }

        /// <summary>
        /// Example: year 2 at season value 0 is greater than year 1 at season value 2, because the
        /// year decides first; the quarter is only read when year and season match.
        /// </summary>
        public static bool operator >(GameDate g1, GameDate g2)
        {
            if (g1.year > g2.year)
                return true;

            if (g1.year < g2.year)
                return false;

            if (g1.season > g2.season)
                return true;

            if (g1.season < g2.season)
                return false;

            return g1.quarter > g2.quarter;
        }

        public static bool operator <(GameDate g1, GameDate g2)
        {
            if (g1.year > g2.year)
                return false;

            if (g1.year < g2.year)
                return true;

            if (g1.season > g2.season)
                return false;

            if (g1.season < g2.season)
                return true;

            return g1.quarter < g2.quarter;
        }

        public static bool operator <=(GameDate g1, GameDate g2)
            => g1 < g2 || g1 == g2;

        public static bool operator >=(GameDate g1, GameDate g2)
            => g1 > g2 || g1 == g2;

        public static bool operator ==(GameDate g1, GameDate g2)
            => g1.year == g2.year && g1.season == g2.season && g1.quarter == g2.quarter;

        public static bool operator !=(GameDate g1, GameDate g2)
            => g1.year != g2.year || g1.season != g2.season || g1.quarter != g2.quarter;

        /// <summary>
        /// These defer to ValueType's defaults, which compare all fields directly rather than
        /// calling the == operator.
        /// </summary>
        public override bool Equals(object obj)
            => base.Equals(obj);

        public override int GetHashCode()
            => base.GetHashCode();

        public void AddSeason()
        {
            // Wraps modulo 3, so only season values 0 to 2 are reached; for example, year 4 at
            // value 2 becomes year 5 at value 0. The quarter is left unchanged.
            season = (Season)(((int)season + 1) % 3);
            if (season == 0)
                year++;
        }

        public override string ToString()
            => $"[{year}:{season}:{quarter}]";
    }
}
