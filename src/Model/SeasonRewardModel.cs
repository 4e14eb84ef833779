/*
 * Ties an effects table to the game date, built from year, season and quarter, at which the reward
 * is offered.
 */
using System;
using Rendania.Model.Effects;
using Rendania.Model.State;

namespace Rendania.Model
{
    [Serializable]
    public class SeasonRewardModel
    {
        public int year;
        public Season season;
        public SeasonQuarter quarter;


        public EffectsTable effectsTable;

        public GameDate Date => new GameDate (year, season, quarter);
    }
}
